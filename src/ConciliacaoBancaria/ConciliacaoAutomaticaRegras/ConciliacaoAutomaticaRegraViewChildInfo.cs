/*
 * A read-only snapshot of one automatic reconciliation rule, with the same eight fields as the
 * editable rule. The internal Get builds it directly from the current row of a SafeDataReader
 * supplied by the caller. There is no DataPortal call, no validation and no setter, so its values
 * come only from that row.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Mensagens;
using OtimizaCsla;
using Csla;
using Csla.Data;
using CoreLibrary;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoAutomaticaRegras
{
    [Serializable()]
	public class ConciliacaoAutomaticaRegraViewChildInfo : ReadOnlyBase<ConciliacaoAutomaticaRegraViewChildInfo> 
	{
		#region Attributes and Properties

		#region Attributes

		private Guid _id = Guid.Empty;
		private Guid _grupoGerencialId = Guid.Empty;
		private bool _ativo = false;
		private string _nome = string.Empty;
		private string _condicaoExtrato = string.Empty;
		private string _condicaoLancamento = string.Empty;
		private bool _agruparLancamentos = false;
		private int _ordem;

		#endregion

		#region Properties

		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}

		public Guid GrupoGerencialId
		{
			get { return _grupoGerencialId; }
		}

		public bool Ativo
		{
			get { return _ativo; }
		}

		public string Nome
		{
			get { return _nome; }
		}

		public string CondicaoExtrato
		{
			get { return _condicaoExtrato; }
		}

		public string CondicaoLancamento
		{
			get { return _condicaoLancamento; }
		}

		public bool AgruparLancamentos
		{
			get { return _agruparLancamentos; }
		}

		public int Ordem
		{
			get { return _ordem; }
		}
		
		#endregion

        #endregion

        #region System.Object Overrides

        /// <summary>
        /// CSLA compares read-only objects by this id.
        /// </summary>
        protected override object GetIdValue()
		{
			return _id;
		}

		#endregion

		#region Factory Methods

		internal static ConciliacaoAutomaticaRegraViewChildInfo Get(SafeDataReader dr)
		{
			return new ConciliacaoAutomaticaRegraViewChildInfo(dr);
		}

		#endregion

		#region Data Access

			#region Construtor

			private ConciliacaoAutomaticaRegraViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}

		#endregion

		#region Fetch filhos

		private void Fetch(SafeDataReader dr)
		{
			//// fetch entity

			FetchObject(dr);
			FetchChildren(dr);
		}

		#endregion
		
		#region FetchObject

		/// <summary>
		/// Reads the same columns as the editable rule's FetchObject; any read error, such as a
		/// missing column, is wrapped in DataReaderException, and no rules are checked.
		/// </summary>
		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				_id = dr.GetGuid("Id");
				_grupoGerencialId = dr.GetGuid("GrupoGerencialId");
				_ativo = dr.GetBoolean("Ativo");
				_nome = dr.GetString("Nome");
				_condicaoExtrato = dr.GetString("CondicaoExtrato");
				_condicaoLancamento = dr.GetString("CondicaoLancamento");
				_agruparLancamentos = dr.GetBoolean("AgruparLancamentos");
				_ordem = dr.GetInt32("Ordem");
			}
			catch (Exception ex)
			{
				throw new DataReaderException(ex);
			}
		}

		#endregion

		#region FetchChildren

		/// <summary>
		/// Loads nothing; it stays in the Fetch sequence after FetchObject.
		/// </summary>
		private void FetchChildren(SafeDataReader dr)
		{
		}
		
		#endregion

		#endregion
    }
}
