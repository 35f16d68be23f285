using System;

namespace FinanceiroLibrary.Contas.MultiplosLancamentos
{
	[Serializable]
	public partial class MultiplosLancamentos : Csla.BusinessBase<MultiplosLancamentos>
	{		

		#region Propriedades

		/// <summary>
		/// No setter. CalcularParcelas fills this, so it goes stale after Valor, NumeroParcelas or
		/// ValorInformadoComoParcela change until that method runs again.
		/// </summary>
		private decimal _valorParcela;
		/// <summary>
		/// Valor das parcelas deste plano de fatura
		/// </summary>
		public decimal ValorParcela {
			get { return _valorParcela; }
		}				
		
		private decimal _valorPrimeiraParcela;
		/// <summary>
		/// Valor da primeira parcela deste plano de fatura
		/// </summary>
		public decimal ValorPrimeiraParcela {
			get { return _valorPrimeiraParcela; }
		}
		
		/// <summary>
		/// Indica o número da parcela inicial
		/// </summary>
		public int NumeroParcelaInicial {
			get { return _numeroParcelaInicial; }							
			set
			{
				// The Equals guard keeps PropertyHasChanged, and with it the object's dirty state
				// and its notification, from firing when the same value is assigned again. The
				// other setters follow the same pattern.
				if(!_numeroParcelaInicial.Equals(value))
				{
					_numeroParcelaInicial = value;
					PropertyHasChanged("NumeroParcelaInicial");
				}
			}
		}

		/// <summary>
		/// Indica o número de parcelas.
		/// </summary>
		public int NumeroParcelas {
			get { return _numeroParcelas; }							
			set
			{
				if(!_numeroParcelas.Equals(value))
				{
					_numeroParcelas = value;
					PropertyHasChanged("NumeroParcelas");
				}
			}
		}
		
		private PeriodoTipo _tipoIntervaloParcela;
		/// <summary>
		/// Indica o tipo de intervalo de parcelas
		/// </summary>
		public PeriodoTipo TipoIntervaloParcela {
			get { return _tipoIntervaloParcela; }
			set
			{
				if(!_tipoIntervaloParcela.Equals(value))
				{
					_tipoIntervaloParcela = value;
					// Both names are raised because TipoIntervaloParcelaString is derived from
					// this field, so anything bound to either one refreshes.
					PropertyHasChanged("TipoIntervaloParcela");
					PropertyHasChanged("TipoIntervaloParcelaString");
				}
			}
		}
		/// <summary>
		/// Indica o tipo de intervalo de parcelas
		/// </summary>
		public string TipoIntervaloParcelaString {
			// The string form is the code from LancamentoPeriodoListValue, not the enum name.
			get { return LancamentoPeriodoListValue.GetCodigo(_tipoIntervaloParcela); }
			set
			{
				// Null and whitespace are both reduced to an empty string before the lookup, so
				// GetEnum never receives null.
				if(string.IsNullOrEmpty(value))
					value = string.Empty;
				
				value = value.Trim();

				PeriodoTipo tipoIntervaloParcela = LancamentoPeriodoListValue.GetEnum(value);
				
				// The comparison is made on the mapped enum, so two codes that map to the same
				// value raise no change.
				if(!_tipoIntervaloParcela.Equals(tipoIntervaloParcela))
				{
					_tipoIntervaloParcela = tipoIntervaloParcela;
					PropertyHasChanged("TipoIntervaloParcela");
					PropertyHasChanged("TipoIntervaloParcelaString");
				}
			}
		}
		
		/// <summary>
		/// Indica o intervalo do período.
		/// </summary>
		public int IntervaloPeriodo {
			get { return _intervaloPeriodo; }
			set
			{
				if(!_intervaloPeriodo.Equals(value))
				{
					_intervaloPeriodo = value;
					PropertyHasChanged("IntervaloPeriodo");
				}
			}
		}
		
		/// <summary>
		/// Indica se o vencimento é cobrado no 
		/// inicio do período.
		/// </summary>
		public bool CobrancaInicioPeriodo {
			get { return _cobrancaInicioPeriodo; }							
			set
			{
				if(!_cobrancaInicioPeriodo.Equals(value))
				{
					_cobrancaInicioPeriodo = value;
					PropertyHasChanged("CobrancaInicioPeriodo");
				}
			}
		}

		private decimal _valor;
		/// <summary>
		/// Valor total do plano de fatura ou valor das parcelas 
		/// caso ValorInformadoComoParcela seja true
		/// </summary>
		public decimal Valor {
			get { return _valor; }
			set
			{
				if(!_valor.Equals(value))
				{
					_valor = value;
					PropertyHasChanged("Valor");
				}
			}
		}
		
		private bool _valorInformadoComoParcela;
		/// <summary>
		/// Informa se o valor foi informado como valor da parcela.
		/// </summary>
		public bool ValorInformadoComoParcela {
			get { return _valorInformadoComoParcela; }
			set
			{
				if(!_valorInformadoComoParcela.Equals(value))
				{
					_valorInformadoComoParcela = value;
					PropertyHasChanged("ValorInformadoComoParcela");
				}
			}
		}
		
		/// <summary>
		/// Indica se o desconto/retenção deve ser distribuido entre todas as parcelas ou 
		/// apenas na primeira parcela
		/// </summary>
		public bool DistribuirDescontoEntreParcelas {
			get { return _distribuirDescontoEntreParcelas; }							
			set
			{
				if(!_distribuirDescontoEntreParcelas.Equals(value))
				{
					_distribuirDescontoEntreParcelas = value;
					PropertyHasChanged("DistribuirDescontoEntreParcelas");
				}
			}
		}
		
		/// <summary>
		/// Indica se deve ser montado o campo referência para o lançamento.
		/// </summary>
		public bool MontarCampoReferencia {
			get { return _montarCampoReferencia; }							
			set
			{
				if(!_montarCampoReferencia.Equals(value))
				{
					_montarCampoReferencia = value;
					PropertyHasChanged("MontarCampoReferencia");
				}
			}
		}

		private decimal _valorAcrescimo;
		/// <summary>
		/// Indica o valor do acrescimo.
		/// </summary>
		public decimal ValorAcrescimo {
			get { return _valorAcrescimo; }
			set
			{
				if(!_valorAcrescimo.Equals(value))
				{
					_valorAcrescimo = value;
					PropertyHasChanged("ValorAcrescimo");
				}
			}
		}
		
		private decimal _valorMultaJuros;
		/// <summary>
		/// Indica o valor da mora.
		/// </summary>
		public decimal ValorMultaJuros {
			get { return _valorMultaJuros; }
			set
			{
				if(!_valorMultaJuros.Equals(value))
				{
					_valorMultaJuros = value;
					PropertyHasChanged("ValorMultaJuros");
				}
			}
		}
		
		private decimal _valorDesconto;
		/// <summary>
		/// Indica o valor do desconto.
		/// </summary>
		public decimal ValorDesconto {
			get { return _valorDesconto; }
			set
			{
				if(!_valorDesconto.Equals(value))
				{
					_valorDesconto = value;
					PropertyHasChanged("ValorDesconto");
				}
			}
		}
		
		private decimal _valorRetencao;
		/// <summary>
		/// Indica o valor da retencao.
		/// </summary>
		public decimal ValorRetencao {
			get { return _valorRetencao; }
			set
			{
				if(!_valorRetencao.Equals(value))
				{
					_valorRetencao = value;
					PropertyHasChanged("ValorRetencao");
				}
			}
		}
		
		private decimal _valorAbatimento;
		/// <summary>
		/// Indica o valor do abatimento.
		/// </summary>
		public decimal ValorAbatimento {
			get { return _valorAbatimento; }
			set
			{
				if(!_valorAbatimento.Equals(value))
				{
					_valorAbatimento = value;
					PropertyHasChanged("ValorAbatimento");
				}
			}
		}
		
		private bool _unificarLancamentos;
		/// <summary>
		/// Indica se deve ser gerado um único lançamento
		/// </summary>
		public bool UnificarLancamentos {
			get { return _unificarLancamentos; }
			set
			{
				if(!_unificarLancamentos.Equals(value))
				{
					_unificarLancamentos = value;
					PropertyHasChanged("UnificarLancamentos");
				}
			}
		}

		/// <summary>
		/// Indica se foram informados acrescimos, mora, juros, multa, retencao ou abatimento.
		/// </summary>
		public bool IncluiValoresAdicionais {
			// Absolute values keep positive and negative amounts from cancelling out. For example,
			// an acrescimo of 10 and a desconto of -10 still return true. ValorDesconto also
			// counts here.
			get { return (Math.Abs(_valorAcrescimo)
				+ Math.Abs(_valorMultaJuros)
				+ Math.Abs(_valorDesconto)
				+ Math.Abs(_valorRetencao)
				+ Math.Abs(_valorAbatimento)) != 0; }
		}

		#endregion

		#region Construtores

		private MultiplosLancamentos() { /* require use of factory method */ }

		#endregion
	}
}
