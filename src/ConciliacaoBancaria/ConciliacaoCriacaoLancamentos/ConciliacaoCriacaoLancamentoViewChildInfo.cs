/*
 * Holds one read-only row of the conciliation lancamento view, filled from the current record of a
 * SafeDataReader. The list class calls Get once per row, and Get runs the private constructor. The
 * constructor reads every column in FetchObject and then calls FetchChildren, which reads nothing.
 * Any failure while reading is rethrown as a DataReaderException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using CoreLibrary;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCriacaoLancamentos
{
	[Serializable]
	public class ConciliacaoCriacaoLancamentoViewChildInfo : Csla.ReadOnlyBase<ConciliacaoCriacaoLancamentoViewChildInfo>
	{
        private Guid _id = Guid.Empty;
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}

        private Guid _grupoGerencialId = Guid.Empty;
		public Guid GrupoGerencialId
		{
			get { return _grupoGerencialId; }
		}

        /// <summary>
        /// Stored as a bool here, while the search object's Ativo is a string matched with LIKE.
        /// </summary>
        private bool _ativo = false;
		public bool Ativo
		{
			get { return _ativo; }
		}

        private string _nome = string.Empty;
		public string Nome
		{
			get { return _nome; }
		}

        private string _condicaoExtrato = string.Empty;
		public string CondicaoExtrato
		{
			get { return _condicaoExtrato; }
		}

        private Guid _planoContaId = Guid.Empty;
		public Guid PlanoContaId
		{
			get { return _planoContaId; }
		}

        private Guid _centroCustoId = Guid.Empty;
		public Guid CentroCustoId
		{
			get { return _centroCustoId; }
		}

        private string _centroCustoNome = string.Empty;
		public string CentroCustoNome
		{
			get { return _centroCustoNome; }
		}

        private string _planoContaNome = string.Empty;
		public string PlanoContaNome
		{
			get { return _planoContaNome; }
		}


        /// <summary>
        /// Supplies Id as the identity value that the CSLA base class asks for.
        /// </summary>
        protected override object GetIdValue()
		{
			return _id;
		}

        /// <summary>
        /// Expects the caller to have already moved the reader onto a row; Read is never called
        /// here.
        /// </summary>
        internal static ConciliacaoCriacaoLancamentoViewChildInfo Get(SafeDataReader dr)
		{
            return new ConciliacaoCriacaoLancamentoViewChildInfo(dr);
		}

        private ConciliacaoCriacaoLancamentoViewChildInfo(SafeDataReader dr)
		{
            Fetch(dr);
		}

        private void Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}

		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				// Column names must match the view; a missing column or a wrong type raises an
				// exception, which the catch below wraps in DataReaderException.
				_id = dr.GetGuid("Id");
				_grupoGerencialId = dr.GetGuid("GrupoGerencialId");
				_ativo = dr.GetBoolean("Ativo");
				_nome = dr.GetString("Nome");
				_condicaoExtrato = dr.GetString("CondicaoExtrato");
				_planoContaId = dr.GetGuid("PlanoContaId");
				_centroCustoId = dr.GetGuid("CentroCustoId");
				_centroCustoNome = dr.GetString("CentroCustoNome");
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
	}
}
