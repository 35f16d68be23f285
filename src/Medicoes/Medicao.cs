/*
 * Represents a measurement header persisted through named stored procedures. It holds a competence
 * period, a reference, a due date, a status, and links to a contact, a contract, a cost centre, an
 * account plan, a document type and a Lancamento. DefinirContato, DefinirContrato and
 * DefinirDocumentoTipo each fill a related group of backing fields directly and then call
 * AttributesHaveChanged once. Several Ignore properties build display text from those fields.
 * Setting LancamentoReferencia triggers VerificaMedicaoPaga, which may load the linked Lancamento
 * records to set MedicaoPaga to "Sim", "Parcelado" or "Não". TrySelectMotivosCancelamento runs a
 * separate procedure that lists cancellation reasons.
 */
using System;
using CoreLibrary;
using CoreLibrary.Business;
using CoreLibrary.Connector;
using System.ComponentModel;
using System.Collections.Generic;
using CoreLibrary.Connector.Core;
using OtimizaCoreSF;
using Otimiza;
using Csla;
using OtimizaCsla;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.PlanosContas;
using FinanceiroLibrary.Contratos;

namespace FinanceiroLibrary.Medicoes
{
    /// <summary>
    /// The Procedures and View attributes name the stored procedure for each add, get, update and
    /// delete operation, and the view tied to this type.
    /// </summary>
    [Serializable]
    [Procedures(Add = "Servicos_Medicoes_Add", Get = "Servicos_Medicoes_Get", Update = "Servicos_Medicoes_Update", Delete = "Servicos_Medicoes_Delete"), View("Servicos_Medicoes_View")]
    public class Medicao : PrincipalLibrary.Historicos.HistoricoOtmBusinessBase<Medicao>
    {
        #region Atributes

        #pragma warning disable 0414
        /// <summary>
        /// A new key is generated for each instance. GetIdValue returns it, and VerificaMedicaoPaga
        /// uses it to load the linked Lancamento records.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        [DataObjectField(true, false), PrimaryKey, NotNotifyPropertyChange]
        public Guid Id
        {
            get
            {
                return _id;
            }
            protected set
            {
                SetValue(value, ref _id, "Id");
            }
        }
        #pragma warning restore 0414

        private long _sequencia;
        [OutputParameter(OutputParameterType.None)]
        public long Sequencia
        {
            get
            {
                return _sequencia;
            }
            set
            {
                SetValue(value, ref _sequencia, "Sequencia");
            }
        }
        /// <summary>
        /// Both competence dates default to today's date when the object is built. Each one has a
        /// string twin that shares the same SmartDate field, so setting either form changes both.
        /// </summary>
        private SmartDate _competenciaDataInicial = new SmartDate(DateTime.Today);
        [ValueRequired]
        public DateTime CompetenciaDataInicial
        {
            get
            {
                return _competenciaDataInicial.Date;
            }
            set
            {
                SetValue(value, ref _competenciaDataInicial, "CompetenciaDataInicial");
            }
        }
        [NotNotifyPropertyChange, Ignore]
        public string CompetenciaDataInicialString
        {
            get
            {
                return _competenciaDataInicial.Text;
            }
            set
            {
                SetValue(value, ref _competenciaDataInicial, "CompetenciaDataInicialString");
            }
        }

        private SmartDate _competenciaDataFinal = new SmartDate(DateTime.Today);
        [ValueRequired]
        public DateTime CompetenciaDataFinal
        {
            get
            {
                return _competenciaDataFinal.Date;
            }
            set
            {
                SetValue(value, ref _competenciaDataFinal, "CompetenciaDataFinal");
            }
        }
        [NotNotifyPropertyChange, Ignore]
        public string CompetenciaDataFinalString
        {
            get
            {
                return _competenciaDataFinal.Text;
            }
            set
            {
                SetValue(value, ref _competenciaDataFinal, "CompetenciaDataFinalString");
            }
        }

        private string _referencia = string.Empty;
        [StringMaxLength(50), ValueRequired]
        public string Referencia
        {
            get
            {
                return _referencia;
            }
            set
            {
                SetValue(value, ref _referencia, true, "Referencia");
            }
        }

        /// <summary>
        /// Stores a one-character code; PlanoContaTipoString turns it into display text through
        /// PlanoContaTipoListValue.
        /// </summary>
        private string _planoContaTipo = string.Empty;
        [StringMaxLength(1)]
        public string PlanoContaTipo
        {
            get
            {
                return _planoContaTipo;
            }
            set
            {
                SetValue(value, ref _planoContaTipo, true, "PlanoContaTipo");
            }
        }
        [Ignore]
        public string PlanoContaTipoString
        {
            get
            {
                return PlanoContaTipoListValue.GetValor(_planoContaTipo);
            }
        }

        private SmartDate _incluidoDataHora = new SmartDate(DateTime.Now);
        [GetOnly, NotNotifyPropertyChange]
        public DateTime IncluidoDataHora
        {
            get
            {
                return _incluidoDataHora.Date;
            }
            set
            {
                SetValue(value, ref _incluidoDataHora, "IncluidoDataHora");
            }
        }
        [NotNotifyPropertyChange, Ignore]
        public string IncluidoDataHoraString
        {
            get
            {
                return _incluidoDataHora.Text;
            }
            set
            {
                SetValue(value, ref _incluidoDataHora, "IncluidoDataHoraString");
            }
        }
        private SmartDate _ultimaAlteracaoDataHora = new SmartDate(DateTime.Now);
        [GetOnly, NotNotifyPropertyChange]
        public DateTime UltimaAlteracaoDataHora
        {
            get
            {
                return _ultimaAlteracaoDataHora.Date;
            }
            set
            {
                SetValue(value, ref _ultimaAlteracaoDataHora, "UltimaAlteracaoDataHora");
            }
        }
        [NotNotifyPropertyChange, Ignore]
        public string UltimaAlteracaoDataHoraString
        {
            get
            {
                return _ultimaAlteracaoDataHora.Text;
            }
            set
            {
                SetValue(value, ref _ultimaAlteracaoDataHora, "UltimaAlteracaoDataHoraString");
            }
        }
        private string _ultimaAlteracaoUsuario = string.Empty;
        [StringMaxLength(50), NotNotifyPropertyChange]
        public string UltimaAlteracaoUsuario
        {
            get
            {
                return _ultimaAlteracaoUsuario;
            }
            set
            {
                SetValue(value, ref _ultimaAlteracaoUsuario, true, "UltimaAlteracaoUsuario");
            }
        }

        private Guid _contatoId = Guid.Empty;
        [NotNotifyPropertyChange]
        [ValueRequired]
        public Guid ContatoId
        {
            get
            {
                return _contatoId;
            }
            set
            {
                SetValue(value, ref _contatoId, "ContatoId");
            }
        }

        private Guid _contratoId = Guid.Empty;
        [NotNotifyPropertyChange]
        [ValueRequired]
        public Guid ContratoId
        {
            get
            {
                return _contratoId;
            }
            set
            {
                SetValue(value, ref _contratoId, "ContratoId");
            }
        }

        /// <summary>
        /// Stores a two-character status code; StatusString turns it into display text through
        /// StatusMedicaoListValue.
        /// </summary>
        private string _status = string.Empty;
        [StringMaxLength(2), NotNotifyPropertyChange]
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                SetValue(value, ref _status, true, "Status");
            }
        }
        [Ignore]
        public string StatusString
        {
            get
            {
                return StatusMedicaoListValue.GetValue(_status);
            }
        }

        /// <summary>
        /// Defaults to today's date and, like the competence dates, shares its SmartDate field with
        /// a string twin.
        /// </summary>
        private SmartDate _vencimentoData = new SmartDate(DateTime.Today);
        public DateTime VencimentoData
        {
            get
            {
                return _vencimentoData.Date;
            }
            set
            {
                SetValue(value, ref _vencimentoData, "VencimentoData");
            }
        }
        [NotNotifyPropertyChange, Ignore]
        public string VencimentoDataString
        {
            get
            {
                return _vencimentoData.Text;
            }
            set
            {
                SetValue(value, ref _vencimentoData, "VencimentoDataString");
            }
        }

        private Guid _lancamentoId = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid LancamentoId
        {
            get
            {
                return _lancamentoId;
            }
            set
            {
                SetValue(value, ref _lancamentoId, "LancamentoId");
            }
        }

        /// <summary>
        /// The contact fields below have protected setters. Outside code fills them through
        /// DefinirContato, which sets all six at once.
        /// </summary>
        private string _contatoCpfCnpj = string.Empty;
        [GetOnly]
        public string ContatoCpfCnpj
        {
            get
            {
                return _contatoCpfCnpj;
            }
            protected set
            {
                SetValue(value, ref _contatoCpfCnpj, true, "ContatoCpfCnpj");
            }
        }

        private string _contatoNomeFantasia = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public string ContatoNomeFantasia
        {
            get
            {
                return _contatoNomeFantasia;
            }
            protected set
            {
                SetValue(value, ref _contatoNomeFantasia, true, "ContatoNomeFantasia");
            }
        }
        private string _contatoNomeRazaoSocial = string.Empty;
        [GetOnly]
        public string ContatoNomeRazaoSocial
        {
            get
            {
                return _contatoNomeRazaoSocial;
            }
            protected set
            {
                SetValue(value, ref _contatoNomeRazaoSocial, true, "ContatoNomeRazaoSocial");
            }
        }

        private string _contatoMunicipio = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public string ContatoMunicipio
        {
            get
            {
                return _contatoMunicipio;
            }
            protected set
            {
                SetValue(value, ref _contatoMunicipio, true, "ContatoMunicipio");
            }
        }

        private string _contatoUf = string.Empty;        
        [GetOnly, NotNotifyPropertyChange]
        public string ContatoUf
        {
            get
            {
                return _contatoUf;
            }
            protected set
            {
                SetValue(value, ref _contatoUf, true, "ContatoUf");
            }
        }

        /// <summary>
        /// Returns an empty string when there is no CPF/CNPJ and otherwise prefers the trade name.
        /// For example, a CPF/CNPJ "X" with trade name "Y" gives "X - Y". With an empty trade name,
        /// the legal name is used in its place.
        /// </summary>
        [Ignore, NotNotifyPropertyChange]
        public string ContatoCpfCnpjNomeRazaoSocial
        {
            get
            {
                if (String.IsNullOrEmpty(_contatoCpfCnpj))
                {
                    return ""; ;
                }
                if (!String.IsNullOrEmpty(_contatoNomeFantasia))
                {
                    return string.Format("{0} - {1}", _contatoCpfCnpj, _contatoNomeFantasia);
                }
                return string.Format("{0} - {1}", _contatoCpfCnpj, _contatoNomeRazaoSocial);
            }
        }

        private string _contratoNumero = string.Empty;
        [GetOnly]
        public string ContratoNumero
        {
            get
            {
                return _contratoNumero;
            }
            protected set
            {
                SetValue(value, ref _contratoNumero, true, "ContratoNumero");
            }
        }

        private Guid _indicacaoId = Guid.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public Guid IndicacaoId
        {
            get
            {
                return _indicacaoId;
            }
            protected set
            {
                SetValue(value, ref _indicacaoId, "IndicacaoId");
            }
        }
        private string _indicacaoCpfCnpj = string.Empty;
        [GetOnly]
        public string IndicacaoCpfCnpj
        {
            get
            {
                return _indicacaoCpfCnpj;
            }
            protected set
            {
                SetValue(value, ref _indicacaoCpfCnpj, true, "IndicacaoCpfCnpj");
            }
        }
        private string _indicacaoNomeRazaoSocial = string.Empty;
        [GetOnly]
        public string IndicacaoNomeRazaoSocial
        {
            get
            {
                return _indicacaoNomeRazaoSocial;
            }
            protected set
            {
                SetValue(value, ref _indicacaoNomeRazaoSocial, true, "IndicacaoNomeRazaoSocial");
            }
        }

        /// <summary>
        /// DefinirContrato copies the cost-centre id and name from the contract; it does not set
        /// CentroCustoCodigo.
        /// </summary>
        private Guid _centroCustoId = Guid.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public Guid CentroCustoId
        {
            get
            {
                return _centroCustoId;
            }
            protected set
            {
                SetValue(value, ref _centroCustoId, "CentroCustoId");
            }
        }
        private string _centroCustoNome = string.Empty;
        [GetOnly]
        public string CentroCustoNome
        {
            get
            {
                return _centroCustoNome;
            }
            protected set
            {
                SetValue(value, ref _centroCustoNome, true, "CentroCustoNome");
            }
        }

        private string _centroCustoCodigo = string.Empty;
        [GetOnly]
        public string CentroCustoCodigo
        {
            get
            {
                return _centroCustoCodigo;
            }
            protected set
            {
                SetValue(value, ref _centroCustoCodigo, true, "CentroCustoCodigo");
            }
        }

        /// <summary>
        /// Empty unless a name is present. For example, code "10" and name "Obras" give "10 -
        /// Obras", an empty code with name "Obras" gives " - Obras", and code "10" with no name
        /// gives "".
        /// </summary>
        [Ignore]
        public string CentroCustoNomeFormatado
        {
            get
            {
                if(!String.IsNullOrEmpty(_centroCustoNome))
                {
                    return _centroCustoCodigo + " - " + _centroCustoNome;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Has a public setter, but DefinirDocumentoTipo sets this id together with
        /// DocumentoTipoNome.
        /// </summary>
        private Guid _documentoTipo = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid DocumentoTipo
        {
            get
            {
                return _documentoTipo;
            }
            set
            {
                SetValue(value, ref _documentoTipo, "DocumentoTipo");
            }
        }
        private string _documentoTipoNome = string.Empty;
        [GetOnly]
        public string DocumentoTipoNome
        {
            get
            {
                return _documentoTipoNome;
            }
            protected set
            {
                SetValue(value, ref _documentoTipoNome, true, "DocumentoTipoNome");
            }
        }

        private int _lancamentoNumero;
        [GetOnly]
        public int LancamentoNumero
        {
            get
            {
                return _lancamentoNumero;
            }
            protected set
            {
                SetValue(value, ref _lancamentoNumero, "LancamentoNumero");
            }
        }

        /// <summary>
        /// DefinirContrato fills this id and PlanoContaNome from the chosen contract.
        /// </summary>
        private Guid _planoContaId = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid PlanoContaId
        {
            get
            {
                return _planoContaId;
            }
            set
            {
                SetValue(value, ref _planoContaId, "PlanoContaId");
            }
        }
        private string _planoContaNome = string.Empty;
        [GetOnly]
        public string PlanoContaNome
        {
            get
            {
                return _planoContaNome;
            }
            protected set
            {
                SetValue(value, ref _planoContaNome, true, "PlanoContaNome");
            }
        }

        private string _motivoCancelamento = string.Empty;
        public string MotivoCancelamento
        {
            get
            {
                return _motivoCancelamento;
            }
            set
            {
                SetValue(value, ref _motivoCancelamento, true, "MotivoCancelamento");
            }
        }

        /// <summary>
        /// VerificaMedicaoPaga reads this code in its fallback branch to decide between "Sim" and
        /// "Não".
        /// </summary>
        private string _contaTipo = string.Empty;
        [GetOnly , NotNotifyPropertyChange]
        public string ContaTipo
        {
            get
            {
                return _contaTipo;
            }
            protected set
            {
                SetValue(value, ref _contaTipo, true, "ContaTipo");
            }
        }

        /// <summary>
        /// Every assignment reruns VerificaMedicaoPaga. That method reads _contaTipo and _id, so
        /// those fields must already hold their values when this setter runs, or MedicaoPaga is
        /// computed from stale data.
        /// </summary>
        private string _lancamentoReferencia = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public string LancamentoReferencia
        {
            get
            {
                return _lancamentoReferencia;
            }
            protected set
            {
                SetValue(value, ref _lancamentoReferencia, true, "LancamentoReferencia");
                VerificaMedicaoPaga();
            }
        }

        /// <summary>
        /// Starts as "Não" and has no setter; only VerificaMedicaoPaga changes it.
        /// </summary>
        private string _medicaoPaga = "Não";
        [Ignore]
        public string MedicaoPaga
        {
            get
            {
                return _medicaoPaga;
            }
        }
        #endregion

        #region Construtores
        /// <summary>
        /// The constructor is protected, so code outside the class hierarchy cannot create
        /// instances with new.
        /// </summary>
        protected Medicao() { }
        #endregion

        #region GetConnector
        public override OtmSqlConnector GetConnector()
        {
            return CoreDatabase.Principal;
        }
        #endregion

        #region GetIdValue
        protected override object GetIdValue()
        {
            return _id;
        }
        #endregion

        #region Save
        public override int Save()
        {
            // The user name is written to the backing field before the base save, so the stamp is
            // persisted with the row.
            _ultimaAlteracaoUsuario = ApplicationContext.User.Identity.Name;

            return base.Save();
        }
        #endregion

        #region DataBaseRules
        protected override void CheckDataBaseRules(CheckDatabaseRulesEventArgs e)
        {
            // Errors numbered 50000 are rethrown as DatabaseValidationException carrying the
            // database message; every other error is thrown again unchanged.
            if (e.Exception.Number == 50000)
            {
                throw new DatabaseValidationException(e.Exception.Message);
            }
            else
            {
                throw e.Exception;
            }
        }
        #endregion

        #region Roles
        /// <summary>
        /// Each check asks the current principal for a role named after the operation and returns
        /// false without it. Cancelling is guarded by a role of its own, separate from update.
        /// </summary>
        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole("MedicaoGet");
        }
        public static bool CanAddObject()
        {
            return ApplicationContext.User.IsInRole("MedicaoAdd");
        }
        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole("MedicaoUpdate");
        }
        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("MedicaoDelete");
        }
        public static bool CanCancelar()
        {
            return ApplicationContext.User.IsInRole("MedicaoCancelamento");
        }
        #endregion

        #region Regras de Negócio

        /// <summary>
        /// Writes the six contact fields straight to their backing fields instead of going through
        /// SetValue, then calls AttributesHaveChanged once for the whole group.
        /// </summary>
        public void DefinirContato(Guid contatoId, string contatoCpfCnpj, string contatoNomeFantasia, string contatoNomeRazaoSocial, string contatoMunicipio, string contatoUf)
        {
            _contatoId = contatoId;
            _contatoCpfCnpj = contatoCpfCnpj;
            _contatoNomeFantasia = contatoNomeFantasia;
            _contatoNomeRazaoSocial = contatoNomeRazaoSocial;
            _contatoMunicipio = contatoMunicipio;
            _contatoUf = contatoUf;

            AttributesHaveChanged();
        }

        /// <summary>
        /// Copies the contract id, the account plan and the cost centre from the contract in one
        /// step. Passing a null contrato throws NullReferenceException on the first access.
        /// </summary>
        public void DefinirContrato(ContratoViewChildInfo contrato, string contratoNumero)
        {
            _contratoId = contrato.Id;
            _contratoNumero = contratoNumero;

            _planoContaId = contrato.PlanoContaId;
            _planoContaNome = contrato.PlanoContaNome;

            _centroCustoId = contrato.CentroCustoId;
            _centroCustoNome = contrato.CentroCustoNome;

            AttributesHaveChanged();
        }

        public void DefinirDocumentoTipo(Guid documentoTipo, string documentoTipoNome)
        {
            _documentoTipo = documentoTipo;
            _documentoTipoNome = documentoTipoNome;

            AttributesHaveChanged();
        }

        /// <summary>
        /// The out list is created before the query runs, so callers always receive a list. It
        /// stays empty when the procedure throws, and the error is then carried in the returned
        /// Mensagem.
        /// </summary>
        public static Mensagem TrySelectMotivosCancelamento(out List<MotivoCancelamentoItem> motivosCancelamento, string filter, StatusMedicaoEnum status)
        {
            Mensagem mensagem = new Mensagem();
            motivosCancelamento = new List<MotivoCancelamentoItem>();

            try
            {
                var parameters = new OtmSqlSchemaParameterCollection();
                // The filter is wrapped in % wildcards. For example, "atraso" becomes "%atraso%",
                // and an empty or null filter becomes "%%", because string concatenation treats
                // null as empty.
                parameters.Add("@Filter", "%" + filter + "%");
                // The enum is converted to its stored status code before being sent as @Status.
                parameters.Add("@Status", StatusMedicaoListValue.GetCodigo(status));
                    

                motivosCancelamento = CoreDatabase.Principal.ProcedureQuery<MotivoCancelamentoItem>("Servicos_Medicoes_GetMotivosCancelamento", parameters);
            }
            catch (Exception erro)
            {
                mensagem = new Mensagem(erro.Message, erro);
            }

            return mensagem;
        }

        /// <summary>
        /// Decides the MedicaoPaga text. Only a reference containing "Parcela" with more than one
        /// Lancamento takes the first branch. Everything else falls through to the ContaTipo check.
        /// </summary>
        public void VerificaMedicaoPaga()
        {
            // Contains is an ordinal, case-sensitive match, so a reference containing only
            // "parcela" skips the Lancamento lookup.
            if(!string.IsNullOrEmpty(_lancamentoReferencia) && _lancamentoReferencia.Contains(@"Parcela"))
            {
                List<Lancamento> lancamentos;
                // This call may query the database, and it runs on every LancamentoReferencia
                // assignment whose text contains "Parcela".
                Lancamento.GetByMedicao(_id, out lancamentos, true);
                bool existeParcelados = false;
                // A single Lancamento, or a null or empty list, skips this block and falls through
                // to the ContaTipo check.
                if(lancamentos != null && lancamentos.Count > 1)
                {
                    foreach(Lancamento lancamento in lancamentos)
                    {
                        // One Lancamento whose control account is not Capital is enough to mark
                        // the measurement as "Parcelado". For example, three records with one
                        // non-Capital give "Parcelado", and three Capital records give "Sim".
                        if(lancamento.ContaControleTipo != Contas.ContaTipoEnum.Capital)
                        {
                            existeParcelados = true;
                        }
                    }
                    _medicaoPaga = existeParcelados ? "Parcelado" : "Sim";
                    return;
                }
            }
            // Fallback: "Sim" when the stored ContaTipo code maps to Capital, otherwise "Não".
            _medicaoPaga = Contas.ContaTipoListValue.GetEnum(_contaTipo) == Contas.ContaTipoEnum.Capital ? "Sim" : "Não";
        }

        #endregion
    }

    /// <summary>
    /// Row type for TrySelectMotivosCancelamento; each row returned by the procedure fills
    /// MotivoCancelamento.
    /// </summary>
    public class MotivoCancelamentoItem
    {
        public string MotivoCancelamento { get; set; }
    }
}
