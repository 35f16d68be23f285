/*
 * Holds one read-only row of the Financeiro_ContasCobranca_View, including the plan name
 * PlanoContaNome that the editable ContaCobranca does not carry. ContaCobrancaViewListInfo creates
 * one per row through the internal Get, passing a reader already positioned on that row.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Security.Principal;
using System.Security;
using Csla;
using Csla.Data;
using OtimizaCsla;
using OtimizaCoreSF;
using CoreLibrary;
using Mensagens;

namespace FinanceiroLibrary.Contas.ContasCobranca
{
	[Serializable()]
	public class ContaCobrancaViewChildInfo : ReadOnlyBase<ContaCobrancaViewChildInfo>
	{
		#region Atributos
		private Guid _id = Guid.Empty;
		private Guid _contaId = Guid.Empty;
		private string _ocorrenciaCodigo = string.Empty;
		private string _motivoCodigo = string.Empty;
		private string _descricao = string.Empty;
		private decimal _valorUnitario = decimal.Zero;
		private Guid _planoContaId = Guid.Empty;
		private string _planoContaNome = string.Empty;
		#endregion


		#region Propriedades
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}
		public Guid ContaId
		{
			get { return _contaId; }
		}
		public string OcorrenciaCodigo
		{
			get { return _ocorrenciaCodigo; }
		}
		public string MotivoCodigo
		{
			get { return _motivoCodigo; }
		}
		public string Descricao
		{
			get { return _descricao; }
		}
		public decimal ValorUnitario
		{
			get { return _valorUnitario; }
		}
		public Guid PlanoContaId
		{
			get { return _planoContaId; }
		}
		public string PlanoContaNome
		{
			get { return _planoContaNome; }
		}
		#endregion


		#region Métodos de Negócios básicos
		protected override object GetIdValue()
		{
			return _id;
		}
		#endregion


		#region Factory Methods
		/// <summary>
		/// Internal, so only code in this assembly, such as the list's fetch loop, builds
		/// instances. The reader must already be on a row, because Fetch never calls Read.
		/// </summary>
		internal static ContaCobrancaViewChildInfo Get(SafeDataReader dr)
		{
			return new ContaCobrancaViewChildInfo(dr);
		}
		#endregion


		#region Construtores
		private ContaCobrancaViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}
		#endregion


		#region Data Access
		private void Fetch(SafeDataReader dr)
		{
			// Recupera os dados do objeto
			FetchObject(dr);
			// Recupera os dados do objetos filhos
			FetchChildren(dr);
		}

		/// <summary>
		/// Each column is read by name from the current row. A column missing from the view, or of
		/// the wrong type, becomes DataReaderException, and SafeDataReader yields empty or default
		/// values for nulls.
		/// </summary>
		private void FetchObject(SafeDataReader dr)
		{
			// Recupera os valores do registro
			try
			{

					_id = dr.GetGuid("Id");
					_contaId = dr.GetGuid("ContaId");
					_ocorrenciaCodigo = dr.GetString("OcorrenciaCodigo");
					_motivoCodigo = dr.GetString("MotivoCodigo");
					_descricao = dr.GetString("Descricao");
					_valorUnitario = dr.GetDecimal("ValorUnitario");
					_planoContaId = dr.GetGuid("PlanoContaId");
					_planoContaNome = dr.GetString("PlanoContaNome");
			}
			catch (Exception ex)
			{
				throw new DataReaderException(ex);
			}
		}

		private void FetchChildren(SafeDataReader dr)
		{
		}
		#endregion
	}
}
