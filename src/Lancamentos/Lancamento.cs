/*
 * Lancamento is a persisted financial entry whose fields use Guid.Empty, empty strings or defaults
 * until set, and whose setters go through SetValue. Stored procedure names for add, get, update
 * and delete, plus a view name, are given in the class attributes. The entry type and the control
 * account type are stored as short codes and turned into enums on each read by the ListValue
 * helpers. New and loaded instances come from the inherited TryNew, TryGet and TrySelect, and are
 * saved with TrySave, as the boleto methods of this partial class do. Before saving,
 * AddBusinessRules requires a gross value of at least one cent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CoreLibrary;
using CoreLibrary.Business;
using CoreLibrary.Connector;
using Csla;
using FinanceiroLibrary.Contas;
using OtimizaCoreSF;
using OtimizaCsla;

namespace FinanceiroLibrary.Lancamentos
{
    /// <summary>
    /// Lançamento financeiro: um crédito ou débito numa conta.
    /// </summary>
    [Serializable]
    [Procedures(Add = "Financeiro_Lancamentos_Add", Get = "Financeiro_Lancamentos_Get", Update = "Financeiro_Lancamentos_Update", Delete = "Financeiro_Lancamentos_Delete"), View("Financeiro_Lancamentos_View")]
    public partial class Lancamento : PrincipalLibrary.Historicos.HistoricoOtmBusinessBase<Lancamento>
    {
        #region Attributes

        /// <summary>
        /// The key is a fresh Guid as soon as the object is built, so a new entry already has its
        /// identity before its first save; GetIdValue returns this same field.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// DataObjectField(true, false) marks Id as a primary key that is not an identity column;
        /// the setter is protected, so outside code cannot replace the key.
        /// </summary>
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

        private int _sequencia;
        /// <summary>
        /// Sequencia is an output parameter with a protected setter, so no public code in this
        /// class assigns it.
        /// </summary>
        [OutputParameter(OutputParameterType.None), NotNotifyPropertyChange]
        public int Sequencia
        {
            get
            {
                return _sequencia;
            }
            protected set
            {
                SetValue(value, ref _sequencia, "Sequencia");
            }
        }

        private Guid _contaControleId = Guid.Empty;
        /// <summary>
        /// ValueRequired makes the control account mandatory; the default Guid.Empty stands for an
        /// unset account, and the boleto complement copies this value from the first linked entry.
        /// </summary>
        [ValueRequired]
        public Guid ContaControleId
        {
            get
            {
                return _contaControleId;
            }
            set
            {
                SetValue(value, ref _contaControleId, "ContaControleId");
            }
        }

        private string _contaControleTipo = string.Empty;
        /// <summary>
        /// Only the short code of the control account type is kept; the setter is protected and the
        /// property is marked GetOnly, so callers read the type but never assign it.
        /// </summary>
        [GetOnly, NotNotifyPropertyChange]
        public string ContaControleTipoAbreviado
        {
            get
            {
                return _contaControleTipo;
            }
            protected set
            {
                SetValue(value, ref _contaControleTipo, true, "ContaControleTipoAbreviado");
            }
        }
        /// <summary>
        /// Converted from the stored code on every read, with no setter, so it always matches
        /// ContaControleTipoAbreviado.
        /// </summary>
        [Ignore]
        public ContaTipoEnum ContaControleTipo
        {
            get
            {
                return ContaTipoListValue.GetEnum(_contaControleTipo);
            }
        }

        private Guid _contaControleDestinoId = Guid.Empty;
        /// <summary>
        /// Unlike ContaControleId, the destination control account has no ValueRequired, so
        /// Guid.Empty is accepted here.
        /// </summary>
        public Guid ContaControleDestinoId
        {
            get
            {
                return _contaControleDestinoId;
            }
            set
            {
                SetValue(value, ref _contaControleDestinoId, "ContaControleDestinoId");
            }
        }

        private string _lancamentoTipo = string.Empty;
        /// <summary>
        /// StringMaxLength(1) and ValueRequired both apply to the code, so an entry with no type
        /// set fails validation.
        /// </summary>
        [StringMaxLength(1), ValueRequired]
        public string LancamentoTipoAbreviado
        {
            get
            {
                return _lancamentoTipo;
            }
            set
            {
                SetValue(value, ref _lancamentoTipo, true, "LancamentoTipoAbreviado");
            }
        }
        /// <summary>
        /// The setter writes through LancamentoTipoAbreviado rather than the field, so the code
        /// passes through that property's SetValue call and its one-character limit.
        /// </summary>
        [Ignore]
        public LancamentoTipoEnum LancamentoTipo
        {
            get
            {
                return LancamentoTipoListValue.GetEnum(_lancamentoTipo);
            }
            set
            {
                LancamentoTipoAbreviado = LancamentoTipoListValue.GetCodigo(value);
            }
        }

        /// <summary>
        /// Defaults to the day the object is built; MovimentarRecebimentoParaConta replaces it with
        /// the boleto payment date unless the caller asks to keep the entry date.
        /// </summary>
        private DateTime? _data = DateTime.Today;
        [ValueRequired]
        public DateTime? Data
        {
            get
            {
                return _data;
            }
            set
            {
                SetValue(value, ref _data, "Data");
            }
        }

        private DateTime? _competenciaData;
        /// <summary>
        /// Unlike Data, the competence date starts as null and has no ValueRequired, so it may stay
        /// empty.
        /// </summary>
        public DateTime? CompetenciaData
        {
            get
            {
                return _competenciaData;
            }
            set
            {
                SetValue(value, ref _competenciaData, "CompetenciaData");
            }
        }

        private string _descricao = string.Empty;
        [StringMaxLength(255), ValueRequired]
        public string Descricao
        {
            get
            {
                return _descricao;
            }
            set
            {
                SetValue(value, ref _descricao, true, "Descricao");
            }
        }

        private bool _descricaoPadrao;
        public bool DescricaoPadrao
        {
            get
            {
                return _descricaoPadrao;
            }
            set
            {
                SetValue(value, ref _descricaoPadrao, "DescricaoPadrao");
            }
        }

        private string _referencia = string.Empty;
        [StringMaxLength(50)]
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

        private string _observacoes = string.Empty;
        /// <summary>
        /// Observacoes passes false to SetValue, while the other string setters in this class pass
        /// true; it also has no length limit.
        /// </summary>
        public string Observacoes
        {
            get
            {
                return _observacoes;
            }
            set
            {
                SetValue(value, ref _observacoes, false, "Observacoes");
            }
        }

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

        private string _documentoNumero = string.Empty;
        [StringMaxLength(50)]
        public string DocumentoNumero
        {
            get
            {
                return _documentoNumero;
            }
            set
            {
                SetValue(value, ref _documentoNumero, true, "DocumentoNumero");
            }
        }

        private decimal _valorBruto;
        /// <summary>
        /// ValorBruto is the amount callers assign and the one the business rule checks; the boleto
        /// complement sets it to the amount due minus the amount paid, for example 150.00 - 120.00
        /// = 30.00.
        /// </summary>
        public decimal ValorBruto
        {
            get
            {
                return _valorBruto;
            }
            set
            {
                SetValue(value, ref _valorBruto, "ValorBruto");
            }
        }

        private decimal _valor;
        /// <summary>
        /// Valor is an output parameter with a protected setter, so callers set ValorBruto instead;
        /// the tariff lookup in the boleto partial matches on Valor.
        /// </summary>
        [OutputParameter(OutputParameterType.None)]
        public decimal Valor
        {
            get
            {
                return _valor;
            }
            protected set
            {
                SetValue(value, ref _valor, "Valor");
            }
        }

        private bool _valorPrevisto;
        public bool ValorPrevisto
        {
            get
            {
                return _valorPrevisto;
            }
            set
            {
                SetValue(value, ref _valorPrevisto, "ValorPrevisto");
            }
        }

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

        private Guid _centroCustoId = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid CentroCustoId
        {
            get
            {
                return _centroCustoId;
            }
            set
            {
                SetValue(value, ref _centroCustoId, "CentroCustoId");
            }
        }

        private Guid _contatoId = Guid.Empty;
        [NotNotifyPropertyChange]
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

        private Guid _medicaoId = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid MedicaoId
        {
            get
            {
                return _medicaoId;
            }
            set
            {
                SetValue(value, ref _medicaoId, "MedicaoId");
            }
        }

        private bool _verificado;
        public bool Verificado
        {
            get
            {
                return _verificado;
            }
            set
            {
                SetValue(value, ref _verificado, "Verificado");
            }
        }

        private bool _confirmado;
        /// <summary>
        /// The boleto duplicate check treats a linked entry with Confirmado already true as
        /// received, and MovimentarRecebimentoParaConta sets it to true when the boleto is paid.
        /// </summary>
        public bool Confirmado
        {
            get
            {
                return _confirmado;
            }
            set
            {
                SetValue(value, ref _confirmado, "Confirmado");
            }
        }

        private bool _movimentacaoInterna;
        public bool MovimentacaoInterna
        {
            get
            {
                return _movimentacaoInterna;
            }
            set
            {
                SetValue(value, ref _movimentacaoInterna, "MovimentacaoInterna");
            }
        }

        private Guid _contaCapitalOrigemId = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid ContaCapitalOrigemId
        {
            get
            {
                return _contaCapitalOrigemId;
            }
            set
            {
                SetValue(value, ref _contaCapitalOrigemId, "ContaCapitalOrigemId");
            }
        }

        private Guid _contaCapitalDestinoId = Guid.Empty;
        /// <summary>
        /// Set to the boleto's bank account when a paid boleto moves its linked entries, so this is
        /// the account that receives the money.
        /// </summary>
        [NotNotifyPropertyChange]
        public Guid ContaCapitalDestinoId
        {
            get
            {
                return _contaCapitalDestinoId;
            }
            set
            {
                SetValue(value, ref _contaCapitalDestinoId, "ContaCapitalDestinoId");
            }
        }

        private Guid _transferenciaNumero = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid TransferenciaNumero
        {
            get
            {
                return _transferenciaNumero;
            }
            set
            {
                SetValue(value, ref _transferenciaNumero, "TransferenciaNumero");
            }
        }

        private string _motivoExclusao = string.Empty;
        [StringMaxLength(255)]
        public string MotivoExclusao
        {
            get
            {
                return _motivoExclusao;
            }
            set
            {
                SetValue(value, ref _motivoExclusao, true, "MotivoExclusao");
            }
        }

        private bool _motivoExclusaoPadrao;
        public bool MotivoExclusaoPadrao
        {
            get
            {
                return _motivoExclusaoPadrao;
            }
            set
            {
                SetValue(value, ref _motivoExclusaoPadrao, "MotivoExclusaoPadrao");
            }
        }

        private bool _excluido;
        /// <summary>
        /// Excluido has a protected setter, and the queries in this class filter on Excluido = 0,
        /// so entries marked this way are left out of GetByMedicao and of the tariff lookup.
        /// </summary>
        [GetOnly, NotNotifyPropertyChange]
        public bool Excluido
        {
            get
            {
                return _excluido;
            }
            protected set
            {
                SetValue(value, ref _excluido, "Excluido");
            }
        }

        private string _banco = string.Empty;
        /// <summary>
        /// Banco and the following get-only strings up to CentroCustoNome all have protected
        /// setters and NotNotifyPropertyChange, so no public code assigns them and they raise no
        /// change notification.
        /// </summary>
        [GetOnly, NotNotifyPropertyChange]
        public string Banco
        {
            get
            {
                return _banco;
            }
            protected set
            {
                SetValue(value, ref _banco, true, "Banco");
            }
        }

        private string _agencia = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public string Agencia
        {
            get
            {
                return _agencia;
            }
            protected set
            {
                SetValue(value, ref _agencia, true, "Agencia");
            }
        }

        private string _conta = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public string Conta
        {
            get
            {
                return _conta;
            }
            protected set
            {
                SetValue(value, ref _conta, true, "Conta");
            }
        }

        private string _chequeNumero = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public string ChequeNumero
        {
            get
            {
                return _chequeNumero;
            }
            protected set
            {
                SetValue(value, ref _chequeNumero, true, "ChequeNumero");
            }
        }

        private string _notaFiscalNumero = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public string NotaFiscalNumero
        {
            get
            {
                return _notaFiscalNumero;
            }
            protected set
            {
                SetValue(value, ref _notaFiscalNumero, true, "NotaFiscalNumero");
            }
        }

        private string _numeroPedido = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public string NumeroPedido
        {
            get
            {
                return _numeroPedido;
            }
            protected set
            {
                SetValue(value, ref _numeroPedido, true, "NumeroPedido");
            }
        }

        private string _informacaoFaturamento = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public string InformacaoFaturamento
        {
            get
            {
                return _informacaoFaturamento;
            }
            protected set
            {
                SetValue(value, ref _informacaoFaturamento, true, "InformacaoFaturamento");
            }
        }

        private string _contaControleNome = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public string ContaControleNome
        {
            get
            {
                return _contaControleNome;
            }
            protected set
            {
                SetValue(value, ref _contaControleNome, true, "ContaControleNome");
            }
        }

        private string _contaCapitalDestinoNome = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
        public string ContaCapitalDestinoNome
        {
            get
            {
                return _contaCapitalDestinoNome;
            }
            protected set
            {
                SetValue(value, ref _contaCapitalDestinoNome, true, "ContaCapitalDestinoNome");
            }
        }

        private string _documentoTipoNome = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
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

        private string _contatoCpfCnpj = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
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

        private string _contatoNomeRazaoSocial = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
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

        private string _contratoNumero = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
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

        private string _planoContaNome = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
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

        private string _centroCustoNome = string.Empty;
        [GetOnly, NotNotifyPropertyChange]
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
        /// <summary>
        /// Like ContaControleTipo, it is derived from the stored code on each read, here as the
        /// description text from ContaTipoListValue.GetValor.
        /// </summary>
        [Ignore]
        public string ContaControleTipoDescricao
        {
            get
            {
                return ContaTipoListValue.GetValor(_contaControleTipo);
            }
        }

        private string _conciliacaoTransacaoHash = string.Empty;
        /// <summary>
        /// Limited to 255 characters and, unlike the get-only strings above, assignable by callers.
        /// </summary>
        [StringMaxLength(255)]
        public string ConciliacaoTransacaoHash
        {
            get
            {
                return _conciliacaoTransacaoHash;
            }
            set
            {
                SetValue(value, ref _conciliacaoTransacaoHash, true, "ConciliacaoTransacaoHash");
            }
        }
        #endregion

        #region Construtores
        /// <summary>
        /// The protected constructor keeps callers from using new; instances come from the
        /// inherited TryNew and TryGet, as the boleto methods show.
        /// </summary>
        protected Lancamento() { }
        #endregion

        #region GetConnector
        /// <summary>
        /// Every instance, new or loaded, reads and writes through CoreDatabase.Principal.
        /// </summary>
        public override OtmSqlConnector GetConnector()
        {
            return CoreDatabase.Principal;
        }
        #endregion

        #region GetIdValue
        /// <summary>
        /// Returns the key field directly, so the value the base class uses as identity is the same
        /// as Id.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }
        #endregion

        #region Select
        /// <summary>
        /// Os lançamentos (não excluídos) gerados por uma medição; sem verTodosLancamentos, só os das contas que o usuário pode ver.
        /// </summary>
        public static Mensagem GetByMedicao(Guid medicaoId, out List<Lancamento> lancamentos, bool verTodosLancamentos)
        {
            // The condition uses a ? placeholder filled with medicaoId, and entries marked as
            // excluded are skipped at the query.
            Mensagem mensagem = TrySelect(out lancamentos, "MedicaoId = ? AND Excluido = 0", medicaoId);
            // The permission filter runs only when the select succeeded and the caller did not ask
            // for all entries; the returned message is always the select's own.
            if (mensagem.Sucesso && !verTodosLancamentos)
            {
                // Each entry whose control account fails Conta.CanGetObject is removed in place;
                // for example, if 5 entries are found and 2 belong to accounts the user cannot
                // read, the list ends with 3 and the message still reports success.
                lancamentos.RemoveAll(lancamento => !Contas.Conta.CanGetObject(lancamento.ContaControleId));
            }
            return mensagem;
        }
        #endregion

        #region Regras de Negócio
        protected override void AddBusinessRules()
        {
            // Validation fails when ValorBruto is below 0.01, so 0.00 or any negative value is
            // rejected and 0.01 is the smallest valid amount; a boleto complement whose payment
            // covers the amount due would come out as zero or less and fail this rule.
            ValidationRules.AddRule(Csla.Validation.CommonRules.DecimalMinValue, new Csla.Validation.CommonRules.DecimalMinValueRuleArgs("ValorBruto", 0.01m, "O valor do lançamento deve ser maior que zero"));
        }
        #endregion
    }
}
