/*
 * Holds a read-only copy of one grouping-condition row: the key, group id, active flag, name and
 * condition text. Other code passes in a data reader already on a row, the private constructor
 * reads the five columns once, and after that the values can only be read. No database connection
 * or rule check happens here.
 */
using System;
using System.ComponentModel;
using Csla;
using Csla.Data;
using Csla.Validation;
using System.Security.Principal;
using System.Data.SqlClient;
using System.Data;
using CoreLibrary;
using System.Data.Common;
using System.Data.SqlTypes;
using PrincipalLibrary;
using FinanceiroLibrary.ConciliacaoBancaria;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCondicoesAgrupamentos
{
    [Serializable()]
    public class ConciliacaoCondicaoAgrupamentoViewChildInfo : ReadOnlyBase<ConciliacaoCondicaoAgrupamentoViewChildInfo>
    {

        #region Variáveis
        /// <summary>
        /// These defaults never survive construction, because the constructor always reads every
        /// field from the row or throws.
        /// </summary>
        private Guid _id = Guid.Empty;
        private Guid _grupoGerencialId = Guid.Empty;
        private bool _ativo = false;
        private string _nome = string.Empty;
        private string _condicaoExtrato = string.Empty;
        #endregion

        #region Propriedades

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
        #endregion

        #region ToString

        /// <summary>
        /// The row's key serves as the identity that CSLA uses for comparisons and ToString.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// The caller owns the reader and its position; this reads the current row and does not
        /// advance it.
        /// </summary>
        internal static ConciliacaoCondicaoAgrupamentoViewChildInfo Get(SafeDataReader dr)
        {
            return new ConciliacaoCondicaoAgrupamentoViewChildInfo(dr);
        }

        private ConciliacaoCondicaoAgrupamentoViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #endregion

        #region Métodos Factory

        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        /// <summary>
        /// Any failure reading a column is wrapped in a DataReaderException, so a missing column
        /// aborts the construction.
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
