using System;

namespace FinanceiroLibrary.Contas.Recebimentos.Cobranca
{
	public partial class CobrancaDados
	{
		/// <summary>
		/// A fresh random id per instance, so two CobrancaDados objects never share a GetIdValue.
		/// </summary>
		private Guid _idAux = Guid.NewGuid();
		/// <summary>
		/// Defaults to tomorrow, so a new object passes ProximoContatoDataRule, which rejects today
		/// and earlier.
		/// </summary>
		private Csla.SmartDate _proximoContatoData = new Csla.SmartDate(System.DateTime.Today.AddDays(1));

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
			// The same rule is attached to both the date and its string form, so the error shows
			// on whichever one is bound.
			ValidationRules.AddInstanceRule(ProximoContatoDataRule, "ProximoContatoData");ValidationRules.AddInstanceRule(ProximoContatoDataRule, "ProximoContatoDataString");
		}
		
		private bool ProximoContatoDataRule(object target, Csla.Validation.RuleArgs e)
		{
			// The date must be strictly after today's midnight, so midnight today itself is
			// rejected.
			if(_proximoContatoData.Date <= System.DateTime.Today)
			{
				e.Description = "A data do próximo contato deve estar no futuro.";
				return false;
			}
			return true;
		}

		/// <summary>
		/// Metodo utilizado para adicionar regras comuns como required e min/maxlength.
		/// </summary>
		private void AddCommonRules()
		{				
			// Dependent in both directions, so a change to either property rechecks the rules of
			// the other. The range 1753-01-01 to 9999-12-31 is the SQL Server datetime range.
			ValidationRules.AddRule(Csla.Validation.CommonRules.StringRequired, new Csla.Validation.RuleArgs("Situacao"));ValidationRules.AddDependantProperty("ProximoContatoData", "ProximoContatoDataString", true);ValidationRules.AddRule(Csla.Validation.CommonRules.MinValue<DateTime>, new Csla.Validation.CommonRules.MinValueRuleArgs<DateTime>("ProximoContatoData", new DateTime(1753, 1, 1), "O próximo contato data/hora deve ser maior que 01/01/1753"));
			ValidationRules.AddRule(Csla.Validation.CommonRules.MaxValue<DateTime>, new Csla.Validation.CommonRules.MaxValueRuleArgs<DateTime>("ProximoContatoData", new DateTime(9999, 12, 31), "O próximo contato data/hora deve ser menor que 31/12/9999"));		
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
		/// Cria um novo(a) CobrancaDados.
		/// </summary>
		/// <example>
		///	<code>[TestMethod]
		///public void New()
		///{
		///	CobrancaDados target;
		///	try
		///	{
		///		target = CobrancaDados.New();
		///		target.Save();
		///	}
		///	catch (DataPortalException ex)
		///	{
		///		Assert.Fail(ex.BusinessException.ToString());
		///	}
		///}
		/// </code>
		///</example>
        public static CobrancaDados New()
        {
        	return Csla.DataPortal.Create<CobrancaDados>();
        }

        /// <summary>
        /// Cria um(a) novo(a) CobrancaDados.
        /// </summary>
        [Csla.RunLocalAttribute]
        protected override void DataPortal_Create()
        {
			// Checking the rules on create makes the missing Situacao show as a broken rule right
			// away.
			ValidationRules.CheckRules();
        }
		
		/// <summary>
		/// Adiciona status da operação ao retorno do New
		/// 
		/// <example><code>
		/// Mensagem mensagemAux;
		/// CobrancaDados testaCarregar;
		/// mensagemAux = CobrancaDados.TryNew(out testaCarregar);
		/// </code></example>
		/// </summary>
		public static OtimizaCoreSF.Mensagem TryNew(out CobrancaDados businessObject)
		{
            // On failure businessObject stays null and the exception is described in the returned
            // Mensagem instead of being thrown.
            OtimizaCoreSF.Mensagem status = new OtimizaCoreSF.Mensagem(); businessObject = null;
			try
			{
				businessObject = CobrancaDados.New();
			}
			catch(Exception ex)
			{ OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref status); }
			return status;
		}

        #endregion
	}
}
