/*
 * Serializable holder of six values, a record count and five decimal totals, that outside code can
 * only read, while only code in the same assembly can create it and assign its values.
 */
using System;
using System.Web;
using System.Web.UI;
using Csla;
using Csla.Data;
using Otimiza;
namespace FinanceiroLibrary.Contas
{
	/// <summary>
	/// Serializable lets formatters that copy private fields persist or transfer instances, so
	/// renaming these fields changes what they produce.
	/// </summary>
	[Serializable()]
	public class ContaTotalizadoresChildInfo
	{
		/// <summary>
		/// Internal constructor limits creation to this assembly; every field starts at zero until
		/// assigned.
		/// </summary>
		internal ContaTotalizadoresChildInfo()
		{
			
		}
		
		#region NumeroRegistros 
		/// <summary>
		/// Campo calculado
		/// </summary>
		private int _numeroRegistros;
		/// <summary>
		/// Internal setters make each total read-only to callers outside this assembly.
		/// </summary>
		public int NumeroRegistros {
			get {
				return _numeroRegistros;
			} internal set {
				_numeroRegistros = value;
			}
		}
		#endregion
		
		#region ValorTotal 
		/// <summary>
		/// Campo calculado
		/// </summary>
		private decimal _valorTotal;
		/// <summary>
		/// Decimal keeps these sums free of binary floating-point rounding.
		/// </summary>
		public decimal ValorTotal {
			get {
				return _valorTotal;
			} internal set {
				_valorTotal = value;
			}
		}
		#endregion
		
		#region TotalContasCapital
		/// <summary>
		/// Campo calculado
		/// </summary>
		private decimal _totalContasCapital;
		public decimal TotalContasCapital {
			get {
				return _totalContasCapital;
			} internal set {
				_totalContasCapital = value;
			}
		}
		#endregion
		
		#region TotalContasPagamento 
		/// <summary>
		/// Campo calculado
		/// </summary>
		private decimal _totalContasPagamento;
		public decimal TotalContasPagamento {
			get {
				return _totalContasPagamento;
			} internal set {
				_totalContasPagamento = value;
			}
		}
		#endregion
		
		#region TotalContasRecebimento 
		/// <summary>
		/// Campo calculado
		/// </summary>
		private decimal _totalContasRecebimento;
		public decimal TotalContasRecebimento {
			get {
				return _totalContasRecebimento;
			} internal set {
				_totalContasRecebimento = value;
			}
		}
		#endregion
		
		#region TotalContasCobranca 
		/// <summary>
		/// Campo calculado
		/// </summary>
		private decimal _totalContasCobranca;
		public decimal TotalContasCobranca {
			get {
				return _totalContasCobranca;
			} internal set {
				_totalContasCobranca = value;
			}
		}
		#endregion
	}
}
