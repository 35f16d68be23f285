/*
 * Holds one read-only row of a cost-centre listing, built from the current row of a SafeDataReader
 * that another class supplies. CodigoENomeFormatado joins code and name and indents the result by
 * level so a flat list reads as a tree.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using CoreLibrary;

namespace FinanceiroLibrary.CentrosCustos
{
    [global::System.Serializable]
    public class CentroCustoViewChildInfo : ReadOnlyBase<CentroCustoViewChildInfo>
    {
        #region Business Properties and Methods

        #region Properties

        [global::System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }
        public string Nome
        {
            get
            {
                return _nome;
            }
        }
        public string Codigo
        {
            get
            {
                return _codigo;
            }
        }
        /// <summary>
        /// Computed on each call from _codigo, _nome and _nivel. For example, Codigo "1.2", Nome
        /// "Vendas" and Nivel 2 give eight spaces followed by "1.2 - Vendas".
        /// </summary>
        public string CodigoENomeFormatado
        {
            get
            {
                return IndentarCentroCusto(string.Format("{0} - {1}", _codigo, _nome), _nivel);
            }
        }
        public string Descricao
        {
            get
            {
                return _descricao;
            }
        }
        public int Ordem
        {
            get
            {
                return _ordem;
            }
        }
        public int Nivel
        {
            get
            {
                return _nivel;
            }
        }
        public bool Ativo
        {
            get
            {
                return _ativo;
            }
        }
        public Guid ParentId
        {
            get
            {
                return _parentId;
            }
        }

        #endregion

        protected override object GetIdValue() { return _id; }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Reads only the reader's current row and does not advance it, so the caller must position
        /// the reader first.
        /// </summary>
        internal static CentroCustoViewChildInfo Get(SafeDataReader dr)
        {
            return new CentroCustoViewChildInfo(dr);
        }

        #endregion

        #region Data Access

        #region Fetch

        private Guid _id = Guid.Empty;
        private string _nome = string.Empty;
        private string _codigo = string.Empty;
        private string _descricao = string.Empty;      
        private string _codigoENomeFormatado = string.Empty;
        private Guid _parentId = Guid.Empty;  
        private int _ordem;
        private int _nivel;
        private bool _ativo;

        private CentroCustoViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        /// <summary>
        /// Any column or type failure is wrapped in DataReaderException.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                _id = dr.GetGuid("Id");
                _nome = dr.GetString("Nome");
                _codigo = dr.GetString("Codigo");
                _descricao = dr.GetString("Descricao");
                _ordem = dr.GetInt32("Ordem");
                _nivel = dr.GetInt32("Nivel");
                _ativo = dr.GetBoolean("Ativo");
                _parentId = dr.GetGuid("ParentId");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        /// <summary>
        /// Prepends four spaces for each level; a level of zero or less returns the text unchanged,
        /// and null or empty text returns "".
        /// </summary>
        private string IndentarCentroCusto(string desc, int nivel)
        {
            if (string.IsNullOrEmpty(desc)) return string.Empty;
            for (int i = 0; i < nivel; i++)
            {
                desc = "    " + desc;
            }
            return desc;
        }

        #endregion

        #endregion
    }
}
