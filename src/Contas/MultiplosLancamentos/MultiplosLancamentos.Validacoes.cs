using System;

namespace FinanceiroLibrary.Contas.MultiplosLancamentos
{
	public partial class MultiplosLancamentos
	{
		/// <summary>
		/// A new Guid for each instance serves as the CSLA identity, since this object has no
		/// database key.
		/// </summary>
		private Guid _idAux = Guid.NewGuid();
		private int _numeroParcelas = 2;
		private int _intervaloPeriodo = 1;
		private bool _cobrancaInicioPeriodo = true;
		private int _numeroParcelaInicial = 1;
		private bool _montarCampoReferencia = true;
		private bool _distribuirDescontoEntreParcelas = true;

		protected override object GetIdValue()
		{
			return _idAux;
		}

		/// <summary>
		/// Metodo utilizado para adicionar regras personalizadas. Neste método deve ser 
		/// chamado ValidationRules.AddRule() referenciando os métodos que possuem as regras e demais 
		/// validações.
		/// </summary>
		private void AddCustomRules()
		{			
		}
		
		/// <summary>
		/// Sobrescrito para ser adicionado regras de negócio de instancia.
		/// </summary>
		protected override void AddInstanceBusinessRules()
		{
        	// Changing NumeroParcelas rechecks NumeroParcelaInicial, because the starting
        	// installment is bounded by the installment count.
        	ValidationRules.AddInstanceRule(ParcelaInicialRule, "NumeroParcelaInicial");       	
        	ValidationRules.AddDependantProperty("NumeroParcelas", "NumeroParcelaInicial", true);
        	
        	ValidationRules.AddInstanceRule(NumeroParcelasRule, "NumeroParcelas");
        	// The dependency works both ways, so toggling UnificarLancamentos rechecks the minimum
        	// installment count.
        	ValidationRules.AddDependantProperty("NumeroParcelas", "UnificarLancamentos", true);
		}
		
		/// <summary>
		/// Verifica o número da parcela inicial
		/// </summary>
		private bool ParcelaInicialRule(object target, Csla.Validation.RuleArgs e)
		{			
			// Starting at 1 is always allowed. Otherwise the start must be below the count; for
			// example, with 5 installments a start of 4 passes and 5 fails.
			if(NumeroParcelaInicial != 1 && NumeroParcelaInicial >= NumeroParcelas)
			{
				e.Description = "O número da parcela inicial deve ser menor que o número de parcelas";
				return false;				
			}
			
			return true;
		}
		
		/// <summary>
		/// Verifica o número de parcelas
		/// </summary>
		private bool NumeroParcelasRule(object target, Csla.Validation.RuleArgs e)
		{
			// At least 2 installments are required unless the entries are unified, in which case a
			// single one is allowed by this rule (the common rule still requires 1 or more).
			if ((!UnificarLancamentos) && NumeroParcelas < 2)
			{
				e.Description = "O número de parcelas não pode ser menor que 2";
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Metodo utilizado para adicionar regras comuns como required e min/maxlength.
		/// </summary>
		private void AddCommonRules()
		{				
			// NumeroParcelas must be between 1 and 999, and IntervaloPeriodo must be at least 1.
			ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMinValue, new Csla.Validation.CommonRules.IntegerMinValueRuleArgs("NumeroParcelas", 1));ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMaxValue, new Csla.Validation.CommonRules.IntegerMaxValueRuleArgs("NumeroParcelas", 999));ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMinValue, new Csla.Validation.CommonRules.IntegerMinValueRuleArgs("IntervaloPeriodo", 1));
			// IntervaloPeriodo is capped at 60 and NumeroParcelaInicial must be at least 1. The
			// decimal built from (1, 0, 0, false, 2) is 0.01, the smallest accepted Valor.
			ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMaxValue, new Csla.Validation.CommonRules.IntegerMaxValueRuleArgs("IntervaloPeriodo", 60));ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMinValue, new Csla.Validation.CommonRules.IntegerMinValueRuleArgs("NumeroParcelaInicial", 1));ValidationRules.AddRule(Csla.Validation.CommonRules.DecimalMinValue, new Csla.Validation.CommonRules.DecimalMinValueRuleArgs("Valor", new decimal(1, 0, 0, false, 2), "Valor requerido"));			
		}
		
		/// <summary>
		/// Metodo utilizado para adicionar regras personalizadas. Neste método deve ser feito o 
		/// AddCustomRules e o AddCommonRules.
		/// </summary>
		protected override void AddBusinessRules()
		{
			AddCommonRules();
			AddCustomRules();
		}

		#region Factory Methods

		/// <summary>
		/// Cria um novo(a) MultiplosLancamentos.
		/// </summary>
		/// <example>
		///	<code>[TestMethod]
		///public void New()
		///{
		///	MultiplosLancamentos.MultiplosLancamentos target;
		///	try
		///	{
		///		target = MultiplosLancamentos.New();
		///		target.Save();
		///	}
		///	catch (DataPortalException ex)
		///	{
		///		Assert.Fail(ex.BusinessException.ToString());
		///	}
		///}
		/// </code>
		///</example>
        public static MultiplosLancamentos New()
        {
        	return Csla.DataPortal.Create<MultiplosLancamentos>();
        }

        /// <summary>
        /// Cria um(a) novo(a) MultiplosLancamentos.
        /// </summary>
        [Csla.RunLocalAttribute]
        protected override void DataPortal_Create()
        {
			// Rules run on create so a new object reports its broken rules before the user edits
			// anything.
			ValidationRules.CheckRules();
        }
		
		/// <summary>
		/// Adiciona status da operação ao retorno do New
		/// 
		/// <example><code>
		/// Mensagem mensagemAux;
		/// MultiplosLancamentos testaCarregar;
		/// mensagemAux = MultiplosLancamentos.TryNew(out testaCarregar);
		/// </code></example>
		/// </summary>
		public static OtimizaCoreSF.Mensagem TryNew(out MultiplosLancamentos businessObject)
		{
            // Never throws. On failure businessObject stays null and status holds the result of
            // CatchNewBlock.
            OtimizaCoreSF.Mensagem status = new OtimizaCoreSF.Mensagem(); businessObject = null;
			try
			{
				businessObject = MultiplosLancamentos.New();
			}
			catch(Exception ex)
			{ OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref status); }
			return status;
		}

        #endregion
	}
}
