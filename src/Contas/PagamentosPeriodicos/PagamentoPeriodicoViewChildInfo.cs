/*
 * Holds a read-only snapshot of one periodic payment row, filled once from a SafeDataReader and
 * exposed only through getters. Get is the internal entry point: it runs the private constructor,
 * which calls Fetch, which reads every column in FetchObject and then calls FetchChildren.
 * CompetenciaString, PeriodoPagamentoString and VencimentoMesString are computed on each read,
 * turning stored codes into display text, and UltimoLancamentoString turns an empty date into
 * null. GetIdValue hands Id to CSLA as the object's identity.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Security.Principal;
using System.Data;
using System.ComponentModel;
using Otimiza;
using Csla;
using Csla.Data;
using PrincipalLibrary;
using UtilLibrary;
using FinanceiroLibrary.Tabelas.Competencias;
using FinanceiroLibrary.Boletos;

namespace FinanceiroLibrary.Contas.PagamentosPeriodicos
{
    /// <summary>
    /// PagamentoPeriodicoViewChildInfo (read only object).<br/>
    /// This is a generated <see cref="PagamentoPeriodicoViewChildInfo"/> business object.
    /// </summary>
    [Serializable]
    public class PagamentoPeriodicoViewChildInfo : ReadOnlyBase<PagamentoPeriodicoViewChildInfo>
    {
        #region Properties

        #region Id

        private Guid _id = Guid.Empty;

        /// <summary>
        /// DataObjectField(true, false) marks Id as the primary key and as not an identity column,
        /// for data-binding tools that read this attribute.
        /// </summary>
        [DataObjectField(true, false)]
        public Guid Id
		{
            get { return _id; }
		}

        #endregion

        #region ContaControleId

        private Guid _contaControleId = Guid.Empty;

        public Guid ContaControleId
        {
            get { return _contaControleId; }
        }

        #endregion

        #region ContaControleDestinoId

        private Guid _contaControleDestinoId = Guid.Empty;

        public Guid ContaControleDestinoId
        {
            get { return _contaControleDestinoId; }
        }

        #endregion

        #region Descricao

        private string _descricao = string.Empty;

        public string Descricao
        {
            get { return _descricao; }
        }

        #endregion

        #region DocumentoTipo

        private Guid _documentoTipo = Guid.Empty;

        public Guid DocumentoTipo
        {
            get { return _documentoTipo; }
        }

        #endregion

        #region DocumentoTipoNome

        private string _documentoTipoNome = string.Empty;

        public string DocumentoTipoNome
        {
            get { return _documentoTipoNome; }
        }

        #endregion

        #region PlanoContaId

        private Guid _planoContaId = Guid.Empty;

        public Guid PlanoContaId
        {
            get { return _planoContaId; }
        }

        #endregion

        #region PlanoConta

        private string _planoConta = string.Empty;

        public string PlanoConta
        {
            get { return _planoConta; }
        }

        #endregion

        #region CentroCustoId

        private Guid _centroCustoId = Guid.Empty;

        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
        }

        #endregion

        #region CentroCusto

        private string _centroCusto = string.Empty;

        public string CentroCusto
        {
            get { return _centroCusto; }
        }

        #endregion

        #region ContatoId

        private Guid _contatoId = Guid.Empty;

        public Guid ContatoId
        {
            get { return _contatoId; }
        }

        #endregion

        #region ContratoId

        private Guid _contratoId = Guid.Empty;

        public Guid ContratoId
        {
            get { return _contratoId; }
        }

        #endregion

        #region VencimentoDia

        private int _vencimentoDia;

        public int VencimentoDia
        {
            get { return _vencimentoDia; }
        }

        #endregion

        #region ValorBruto

        private decimal _valorBruto = 0;

        public decimal ValorBruto
        {
            get { return _valorBruto; }
        }

        #endregion

        #region Valor

        private decimal _valor = 0;

        public decimal Valor
        {
            get { return _valor; }
        }

        #endregion

        #region ValorBrutoPrevisto

        private bool _valorBrutoPrevisto = false;

        public bool ValorBrutoPrevisto
        {
            get { return _valorBrutoPrevisto; }
        }

        #endregion

        #region ValorPrevisto

        private bool _valorPrevisto = false;

        public bool ValorPrevisto
        {
            get { return _valorPrevisto; }
        }

        #endregion

        #region Competencia

        private string _competencia = string.Empty;

        public string Competencia
        {
            get { return _competencia; }
        }

        #endregion

        #region CompetenciaString

        public string CompetenciaString
        {
            // Computed on each read from Competencia and PeriodoPagamento through
            // CompetenciaListValue.GetNome. Both inputs are filled in FetchObject, so the result
            // is meaningful once the object exists.
            get { return CompetenciaListValue.GetNome(Competencia, this.PeriodoPagamento); }
        }

        #endregion

        #region UltimoLancamento

        /// <summary>
        /// SmartDate(true) treats an empty date as the minimum value. FetchObject passes the same
        /// EmptyIsMin setting to GetSmartDate, so a null column keeps that meaning.
        /// </summary>
        private SmartDate _ultimoLancamento = new SmartDate(true);

        public DateTime UltimoLancamento
        {
            // An empty date still returns a DateTime here, namely DateTime.MinValue because of
            // EmptyIsMin.
            get { return _ultimoLancamento.Date; }
        }

        public DateTime? UltimoLancamentoString
        {
            get
            {
                // An empty SmartDate has empty Text, so a missing last posting comes back as null
                // here instead of DateTime.MinValue.
                if (String.IsNullOrEmpty(_ultimoLancamento.Text))
                {
                    return null;
                }
                else
                {
                    return _ultimoLancamento.Date;
                }
            }
        }

        #endregion

        #region Observacoes

        private string _observacoes = string.Empty;

        public string Observacoes
        {
            get { return _observacoes; }
        }

        #endregion

        #region ContaControleNome

        private string _contaControleNome = string.Empty;

        public string ContaControleNome
        {
            get { return _contaControleNome; }
        }

        #endregion

        #region ContratoNumero

        private string _contratoNumero = string.Empty;

        public string ContratoNumero
        {
            get { return _contratoNumero; }
        }

        #endregion

        #region ContatoCpfCnpj

        private string _contatoCpfCnpj = string.Empty;

        public string ContatoCpfCnpj
        {
            get { return _contatoCpfCnpj; }
        }

        #endregion

        #region ContatoNomeRazaoSocial

        private string _contatoNomeRazaoSocial = string.Empty;

        public string ContatoNomeRazaoSocial
        {
            get { return _contatoNomeRazaoSocial; }
        }

        #endregion

        #region ContatoNomeFantasia

        private string _contatoNomeFantasia = string.Empty;

        public string ContatoNomeFantasia
        {
            get { return _contatoNomeFantasia; }
        }

        #endregion

        #region NomeIdentificacaoRapida

        private string _nomeIdentificacaoRapida = string.Empty;

        public string NomeIdentificacaoRapida
        {
            get { return _nomeIdentificacaoRapida; }
        }

        #endregion

        #region UnidadeOrganizacionalId

        private Guid _unidadeOrganizacionalId = Guid.Empty;

        public Guid UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
        }

        #endregion

        #region PeriodoPagamento

        private string _periodoPagamento = String.Empty;

        public string PeriodoPagamento
        {
            get { return _periodoPagamento; }
        }

        #endregion

        #region PeriodoPagamentoString

        public string PeriodoPagamentoString
        {
            get 
            {
                // Only the codes "M" and "A" are mapped, and the == comparison is case-sensitive.
                // Any other value, including empty or lowercase, gives String.Empty.
                if (this.PeriodoPagamento == "M")
                {
                    return "Mensal";
                }
                else if (this.PeriodoPagamento == "A")
                {
                    return "Anual";
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        #endregion

        #region VencimentoMes

        private int _vencimentoMes = 0;

        public int VencimentoMes
        {
            get { return _vencimentoMes; }
        }

        #endregion

        #region VencimentoMesString

        public string VencimentoMesString
        {
            get
            {
                // The stored month number is converted through MesesListValue.GetNome each time
                // the property is read.
                return MesesListValue.GetNome(this.VencimentoMes);
            }
        }

        #endregion

        #region ContaControleDestinoNome

        private string _contaControleDestinoNome = string.Empty;

        public string ContaControleDestinoNome
        {
            get { return _contaControleDestinoNome; }
        }

        #endregion

        #endregion
        
        /// <summary>
        /// Id is the identity CSLA uses for this object.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        /// <summary>
        /// Being internal, only code in this assembly can build instances. The reader must already
        /// be positioned on a row that holds every column FetchObject reads.
        /// </summary>
        internal static PagamentoPeriodicoViewChildInfo Get(SafeDataReader dr)
        {
            return new PagamentoPeriodicoViewChildInfo(dr);
        }
        
        private PagamentoPeriodicoViewChildInfo(SafeDataReader dr)
        {
            // Construction and loading are one step, so an instance either has every field read
            // from the row or is never handed out.
            Fetch(dr);
        }
        
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }
        
        private void FetchObject(SafeDataReader dr)
        {
            // Any failure while reading, such as a missing column or an incompatible type, is
            // rethrown as a DataReaderException built from the original exception. Because the
            // constructor then throws, the partly filled object never reaches the caller.
            try
            {
                // SafeDataReader returns default values for database nulls, such as an empty
                // string, Guid.Empty, 0 or false. Null columns therefore leave these fields in
                // their empty forms rather than null.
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
                // GetSmartDate receives the field's current EmptyIsMin, which is true from the
                // initializer. A null column therefore yields an empty SmartDate that keeps the
                // minimum-value meaning.
                _ultimoLancamento = dr.GetSmartDate("UltimoLancamento", _ultimoLancamento.EmptyIsMin);
                _observacoes = dr.GetString("Observacoes");
                _contaControleNome = dr.GetString("ContaControleNome");
                _contratoNumero = dr.GetString("ContratoNumero");
                _contatoCpfCnpj = dr.GetString("ContatoCpfCnpj");
                _contatoNomeRazaoSocial = dr.GetString("ContatoNomeRazaoSocial");
                _contatoNomeFantasia = dr.GetString("ContatoNomeFantasia");
                _contaControleDestinoId = dr.GetGuid("ContaControleDestinoId");
                _nomeIdentificacaoRapida = dr.GetString("NomeIdentificacaoRapida");
                _unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
                _periodoPagamento = dr.GetString("PeriodoPagamento");
                _vencimentoMes = dr.GetInt32("VencimentoMes");
                _contaControleDestinoNome = dr.GetString("ContaControleDestinoNome");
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
