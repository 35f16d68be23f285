/*
 * Holds one read-only row of periodic receivable data loaded from a CSLA SafeDataReader. Get is
 * the only way to create an instance: it calls the private constructor, which runs Fetch, and
 * FetchObject then copies each named column into its backing field. Properties have getters only,
 * so values do not change after loading. Any error while reading columns, such as a column name
 * absent from the result, is caught in FetchObject and rethrown as a DataReaderException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Security.Principal;
using System.Security.Permissions;
using Csla;
using Csla.Validation;
using Csla.Data;
using DynamicExpresso;
using System.Web.Security;

namespace FinanceiroLibrary.Contas.RecebimentosPeriodicos
{
	[global::System.Serializable]
	public class RecebimentoPeriodicoViewChildInfo : ReadOnlyBase<RecebimentoPeriodicoViewChildInfo>
	{
        #region Atributos

        /// <summary>
        /// Marks Id as the key, not database-generated, for data-binding components; GetIdValue
        /// returns the same value as the CSLA identity.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }
        private Guid _id = Guid.Empty;

        public Guid ContaControleId
        {
            get { return _contaControleId; }
        }
        private Guid _contaControleId = Guid.Empty;

        public Guid ContaControleDestinoId
        {
            get { return _contaControleDestinoId; }
        }
        private Guid _contaControleDestinoId = Guid.Empty;

        public string Descricao
        {
            get { return _descricao; }
        }
        private string _descricao = string.Empty;

        public Guid DocumentoTipo
        {
            get { return _documentoTipo; }
        }
        private Guid _documentoTipo = Guid.Empty;

        public string DocumentoTipoNome
        {
            get { return _documentoTipoNome; }
        }
        private string _documentoTipoNome = string.Empty;

        public Guid PlanoContaId
        {
            get { return _planoContaId; }
        }
        private Guid _planoContaId = Guid.Empty;

        public string PlanoConta
        {
            get { return _planoConta; }
        }
        private string _planoConta = string.Empty;

        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
        }
        private Guid _centroCustoId = Guid.Empty;

        public string CentroCusto
        {
            get { return _centroCusto; }
        }
        private string _centroCusto = string.Empty;

        public Guid ContatoId
        {
            get { return _contatoId; }
        }
        private Guid _contatoId = Guid.Empty;

        public Guid ContratoId
        {
            get { return _contratoId; }
        }
        private Guid _contratoId = Guid.Empty;

        /// <summary>
        /// Unlike the search object's text criteria, the day and the amounts here are typed values,
        /// read with GetInt32 and GetDecimal.
        /// </summary>
        public int VencimentoDia
        {
            get { return _vencimentoDia; }
        }
        private int _vencimentoDia;

        public decimal ValorBruto
        {
            get { return _valorBruto; }
        }
        private decimal _valorBruto;

        public decimal Valor
        {
            get { return _valor; }
        }
        private decimal _valor;

        /// <summary>
        /// These two flags are booleans, read with GetBoolean, even though the search criteria with
        /// the same names are text.
        /// </summary>
        public bool ValorBrutoPrevisto
        {
            get { return _valorBrutoPrevisto; }
        }
        private bool _valorBrutoPrevisto;

        public bool ValorPrevisto
        {
            get { return _valorPrevisto; }
        }
        private bool _valorPrevisto;

        public string Competencia
        {
            get { return _competencia; }
        }
        private string _competencia = string.Empty;

        public DateTime UltimoLancamento
        {
            // Returns the underlying DateTime even when no date was loaded; with the empty-is-min
            // setting, that is DateTime.MinValue.
            get { return _ultimoLancamento.Date; }
        }
        /// <summary>
        /// new SmartDate(true) starts empty, with empty meaning the minimum date. FetchObject
        /// passes this same EmptyIsMin setting to GetSmartDate, so a null column keeps that
        /// meaning.
        /// </summary>
        private SmartDate _ultimoLancamento = new SmartDate(true);

        public DateTime? UltimoLancamentoString
        {
            // Gives null instead of DateTime.MinValue when the date is empty (its Text is empty),
            // so callers can show a blank rather than the minimum date.
            get { if (!string.IsNullOrEmpty(_ultimoLancamento.Text)) return _ultimoLancamento.Date; else return null; }
        }

        public string Observacoes
        {
            get { return _observacoes; }
        }
        private string _observacoes = string.Empty;

        public string ContaControleNome
        {
            get { return _contaControleNome; }
        }
        private string _contaControleNome = string.Empty;

        public string ContratoNumero
        {
            get { return _contratoNumero; }
        }
        private string _contratoNumero = string.Empty;

        public string ContatoCpfCnpj
        {
            get { return _contatoCpfCnpj; }
        }
        private string _contatoCpfCnpj = string.Empty;

        public string ContatoNomeRazaoSocial
        {
            get { return _contatoNomeRazaoSocial; }
        }
        private string _contatoNomeRazaoSocial = string.Empty;

        public string ContatoNomeFantasia
        {
            get { return _contatoNomeFantasia; }
        }
        private string _contatoNomeFantasia = string.Empty;

        public string NomeIdentificacaoRapida
        {
            get { return _nomeIdentificacaoRapida; }
        }
        private string _nomeIdentificacaoRapida = string.Empty;

        #endregion //Atributos

        #region Métodos Core

        /// <summary>
        /// CSLA's read-only base uses this value as the object's identity in equality and hash
        /// code, so two instances with the same Id compare equal.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        public Guid UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
        }
        private Guid _unidadeOrganizacionalId = Guid.Empty;

        #endregion

        #region Factory Methods

        /// <summary>
        /// Internal factory used by code in this assembly; the reader must already be positioned on
        /// the row to load.
        /// </summary>
        internal static RecebimentoPeriodicoViewChildInfo Get(SafeDataReader dr)
        {
            return new RecebimentoPeriodicoViewChildInfo(dr);
        }

        private RecebimentoPeriodicoViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        /// <summary>
        /// Loads the current reader row into this object.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // SafeDataReader replaces database nulls with defaults (Guid.Empty, empty string,
                // 0, false), so a null column leaves the matching property at that default instead
                // of throwing.
                _id = dr.GetGuid("Id");
                _contaControleId = dr.GetGuid("ContaControleId");
                _descricao = dr.GetString("Descricao");
                _documentoTipo = dr.GetGuid("DocumentoTipo");
                _documentoTipoNome = dr.GetString("DocumentoTipoNome");
                _planoContaId = dr.GetGuid("PlanoContaId");
                _planoConta = dr.GetString("PlanoConta");
                _centroCustoId = dr.GetGuid("CentroCustoId");
                _centroCusto = dr.GetString("CentroCusto");
                _contatoId = dr.GetGuid("ContatoId");
                _contratoId = dr.GetGuid("ContratoId");
                _vencimentoDia = dr.GetInt32("VencimentoDia");
                _valorBruto = dr.GetDecimal("ValorBruto");
                _valor = dr.GetDecimal("Valor");
                _valorBrutoPrevisto = dr.GetBoolean("ValorBrutoPrevisto");
                _valorPrevisto = dr.GetBoolean("ValorPrevisto");
                _competencia = dr.GetString("Competencia");
                _ultimoLancamento = dr.GetSmartDate("UltimoLancamento", _ultimoLancamento.EmptyIsMin);
                _observacoes = dr.GetString("Observacoes");
                _contaControleNome = dr.GetString("ContaControleNome");
                _contratoNumero = dr.GetString("ContratoNumero");
                _contatoCpfCnpj = dr.GetString("ContatoCpfCnpj");
                _contatoNomeRazaoSocial = dr.GetString("ContatoNomeRazaoSocial");
                _contatoNomeFantasia = dr.GetString("ContatoNomeFantasia");
                // Columns are looked up by name, so their order in the result set does not matter,
                // but every name read here must exist in the query's result.
                _contaControleDestinoId = dr.GetGuid("ContaControleDestinoId");
                _nomeIdentificacaoRapida = dr.GetString("NomeIdentificacaoRapida");
                _unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
            }
            catch (Exception ex)
            {
                // Gives callers one exception type for any failure in this block, whichever column
                // caused it.
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion
    }
}
