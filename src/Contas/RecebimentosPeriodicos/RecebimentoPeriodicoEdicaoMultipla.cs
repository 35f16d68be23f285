/*
 * Holds one shared set of field values for editing many periodic receivables at once. New passes
 * the selected list through Criteria to DataPortal_Create. That method compares the items field by
 * field, marks the fields that disagree with a Diff flag and a yellow background, copies the
 * agreed values from the first item into the backing fields, and then runs validation. Each
 * property setter the user touches records a Changed flag and an orange background, and IsDirty
 * and IsSavable read only those Changed flags. SalvarTodos then loads every listed receivable by
 * Id, copies over just the changed fields and saves each one; Salvar does the same for a single
 * object passed in.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Validation;
using CoreLibrary;
using OtimizaCoreSF;
using System.Drawing;
using OtimizaCsla.HistoryLogging;


namespace FinanceiroLibrary.Contas.RecebimentosPeriodicos
{
    /// <summary>
    /// Serializable lets the object, with its flags, colors and list, be carried by the Csla data
    /// portal.
    /// </summary>
    [Serializable()]
    public class RecebimentoPeriodicoEdicaoMultipla : BusinessBase<RecebimentoPeriodicoEdicaoMultipla>
    {
        #region Busines Methods

        /// <summary>
        /// The selected receivables, stored as given by Criteria. Comparison, defaults and
        /// SalvarTodos all read this same list, so replacing it after creation changes what
        /// SalvarTodos saves but not the Diff flags or defaults already computed.
        /// </summary>
        private List<RecebimentoPeriodicoViewChildInfo> _listaRecebimentosPeriodicos;

        public List<RecebimentoPeriodicoViewChildInfo> ListaRecebimentosPeriodicos
        {
            get { return _listaRecebimentosPeriodicos; }
            set { _listaRecebimentosPeriodicos = value; }
        }

        /// <summary>
        /// Changed flags are set to true by the property setters only when a value really differs,
        /// and no setter clears them. Toggling ValorPrevisto on and back off therefore still leaves
        /// it marked changed. Diff flags are written only during creation and are independent of
        /// Changed, so a field can be both.
        /// </summary>
        private bool _competenciaChanged;
        private bool _competenciaDiff;
        private bool _vencimentoDiaChanged;
        private bool _vencimentoDiaDiff;
        private bool _descricaoChanged;
        private bool _descricaoDiff;
        /// <summary>
        /// Valor has no setter. It is filled from the first item when all items agree, and
        /// afterwards it follows whatever ValorBruto or ValorBrutoString last stored.
        /// </summary>
        private decimal _valor = 0;
        private bool _valorChanged;
        private bool _valorDiff;
        private bool _valorPrevisto;
        private bool _valorPrevistoChanged;
        private bool _valorPrevistoDiff;
        private decimal _valorBruto;
        private bool _valorBrutoChanged;
        private bool _valorBrutoDiff;
        private bool _documentoTipoChanged;
        private bool _documentoTipoDiff;
        private bool _contaControleIdChanged;
        private bool _contaControleIdDiff;
        private bool _contaControleDestinoIdChanged;
        private bool _contaControleDestinoIdDiff;
        private bool _centroCustoIdChanged;
        private bool _centroCustoIdDiff;
        private bool _planoContaIdChanged;
        private bool _planoContaIdDiff;
        private bool _contatoIdChanged;
        private bool _contatoIdDiff;
        private bool _contratoIdChanged;
        private bool _contratoIdDiff;
        private bool _observacoesChanged;
        private bool _observacoesDiff;

        /// <summary>
        /// Each field exposes a flag pair and a background color for the view: yellow means the
        /// selected items disagree and orange means the user edited it. These setters are public,
        /// so a caller can reset them, and IsDirty sees any Changed flag set this way too.
        /// </summary>
        public bool CompetenciaChanged { get { return _competenciaChanged; } set { _competenciaChanged = value; } }
        public bool CompetenciaDiff { get { return _competenciaDiff; } set { _competenciaDiff = value; } }
        public Color CompetenciaBkColor { get { return _competenciaBkColor; } set { _competenciaBkColor = value; } }

        public bool VencimentoDiaChanged { get { return _vencimentoDiaChanged; } set { _vencimentoDiaChanged = value; } }
        public bool VencimentoDiaDiff { get { return _vencimentoDiaDiff; } set { _vencimentoDiaDiff = value; } }
        public Color VencimentoDiaBkColor { get { return _vencimentoDiaBkColor; } set { _vencimentoDiaBkColor = value; } }

        public bool DescricaoChanged { get { return _descricaoChanged; } set { _descricaoChanged = value; } }
        public bool DescricaoDiff { get { return _descricaoDiff; } set { _descricaoDiff = value; } }
        public Color DescricaoBkColor { get { return _descricaoBkColor; } set { _descricaoBkColor = value; } }

        public bool ValorChanged { get { return _valorChanged; } set { _valorChanged = value; } }
        public bool ValorDiff { get { return _valorDiff; } set { _valorDiff = value; } }
        public Color ValorBkColor { get { return _valorBkColor; } set { _valorBkColor = value; } }

        public bool ValorPrevistoChanged { get { return _valorPrevistoChanged; } set { _valorPrevistoChanged = value; } }
        public bool ValorPrevistoDiff { get { return _valorPrevistoDiff; } set { _valorPrevistoDiff = value; } }
        public Color ValorPrevistoBkColor { get { return _valorPrevistoBkColor; } set { _valorPrevistoBkColor = value; } }

        public bool ValorBrutoChanged { get { return _valorBrutoChanged; } set { _valorBrutoChanged = value; } }
        public bool ValorBrutoDiff { get { return _valorBrutoDiff; } set { _valorBrutoDiff = value; } }
        public Color ValorBrutoBkColor { get { return _valorBrutoBkColor; } set { _valorBrutoBkColor = value; } }

        public bool DocumentoTipoChanged { get { return _documentoTipoChanged; } set { _documentoTipoChanged = value; } }
        public bool DocumentoTipoDiff { get { return _documentoTipoDiff; } set { _documentoTipoDiff = value; } }
        public Color DocumentoTipoBkColor { get { return _documentoTipoBkColor; } set { _documentoTipoBkColor = value; } }

        public bool ContaControleIdChanged { get { return _contaControleIdChanged; } set { _contaControleIdChanged = value; } }
        public bool ContaControleIdDiff { get { return _contaControleIdDiff; } set { _contaControleIdDiff = value; } }
        public Color ContaControleIdBkColor { get { return _contaControleIdBkColor; } set { _contaControleIdBkColor = value; } }

        public bool ContaControleDestinoIdChanged { get { return _contaControleDestinoIdChanged; } set { _contaControleDestinoIdChanged = value; } }
        public bool ContaControleDestinoIdDiff { get { return _contaControleDestinoIdDiff; } set { _contaControleDestinoIdDiff = value; } }
        public Color ContaControleDestinoIdBkColor { get { return _contaControleDestinoIdBkColor; } set { _contaControleDestinoIdBkColor = value; } }

        public bool CentroCustoIdChanged { get { return _centroCustoIdChanged; } set { _centroCustoIdChanged = value; } }
        public bool CentroCustoIdDiff { get { return _centroCustoIdDiff; } set { _centroCustoIdDiff = value; } }
        public Color CentroCustoIdBkColor { get { return _centroCustoIdBkColor; } set { _centroCustoIdBkColor = value; } }

        public bool PlanoContaIdChanged { get { return _planoContaIdChanged; } set { _planoContaIdChanged = value; } }
        public bool PlanoContaIdDiff { get { return _planoContaIdDiff; } set { _planoContaIdDiff = value; } }
        public Color PlanoContaIdBkColor { get { return _planoContaIdBkColor; } set { _planoContaIdBkColor = value; } }

        public bool ContatoIdChanged { get { return _contatoIdChanged; } set { _contatoIdChanged = value; } }
        public bool ContatoIdDiff { get { return _contatoIdDiff; } set { _contatoIdDiff = value; } }
        public Color ContatoIdBkColor { get { return _contatoIdBkColor; } set { _contatoIdBkColor = value; } }

        public bool ContratoIdChanged { get { return _contratoIdChanged; } set { _contratoIdChanged = value; } }
        public bool ContratoIdDiff { get { return _contratoIdDiff; } set { _contratoIdDiff = value; } }
        public Color ContratoIdBkColor { get { return _contratoIdBkColor; } set { _contratoIdBkColor = value; } }       

        public bool ObservacoesChanged { get { return _observacoesChanged; } set { _observacoesChanged = value; } }
        public bool ObservacoesDiff { get { return _observacoesDiff; } set { _observacoesDiff = value; } }
        public Color ObservacoesBkColor { get { return _observacoesBkColor; } set { _observacoesBkColor = value; } }

        /// <summary>
        /// Null becomes empty and whitespace is trimmed before the comparison. Setting " 05 " over
        /// "05" therefore changes nothing and leaves the flag clear. The two-character limit from
        /// AddCommonRules applies to the trimmed text.
        /// </summary>
        private string _competencia = string.Empty;
        public string Competencia
        {
            get { return _competencia; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_competencia.Equals(value))
                {
                    _competencia = value;
                    _competenciaChanged = true;
                    _competenciaBkColor = Color.Orange; 
                    PropertyHasChanged("Competencia");
                }
            }
        }

        /// <summary>
        /// Starts at 1 and keeps that value when the selected items disagree on the due day,
        /// because SetarValoresDefaultDeCamposIguais then skips it. The rules in AddCustomRules
        /// limit it to 1 through 30.
        /// </summary>
        private int _vencimentoDia = 1;
        public int VencimentoDia
        {
            get { return _vencimentoDia; }
            set
            {
                // Only a different number counts as an edit, so assigning the current day again
                // leaves VencimentoDiaChanged and its color untouched.
                if (!_vencimentoDia.Equals(value))
                {
                    _vencimentoDia = value;
                    _vencimentoDiaChanged = true;
                    _vencimentoDiaBkColor = Color.Orange; 
                    PropertyHasChanged("VencimentoDia");
                }
            }
        }

        /// <summary>
        /// Same null-to-empty and trim handling as Competencia, with a 255-character limit
        /// registered in AddCommonRules.
        /// </summary>
        private string _descricao = string.Empty;
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    _descricaoChanged = true;
                    _descricaoBkColor = Color.Orange; 
                    PropertyHasChanged("Descricao");
                }
            }
        }

        /// <summary>
        /// Read-only mirror of the amount. The ValorBruto setter, the ValorBrutoString setter and
        /// the default copy from the first item are the only places that write it.
        /// </summary>
        public decimal Valor
        {
            get { return _valor; }
        }

        /// <summary>
        /// Zero is shown as empty text so the field appears blank instead of showing 0. Any other
        /// value is formatted with decimal.ToString under the current culture.
        /// </summary>
        public string ValorString
        {
            get
            {
                if (_valor.Equals(0))
                    return string.Empty;
                else
                    return _valor.ToString();
            }
        }

        /// <summary>
        /// Boolean field. Unlike the strings, it needs no normalisation, so any flip of the value
        /// marks it changed and orange.
        /// </summary>
        public bool ValorPrevisto
        {
            get { return _valorPrevisto; }
            set
            {
                if (!_valorPrevisto.Equals(value))
                {
                    _valorPrevisto = value;
                    _valorPrevistoChanged = true;
                    _valorPrevistoBkColor = Color.Orange; 
                    PropertyHasChanged("ValorPrevisto");
                }
            }
        }

        /// <summary>
        /// Setting the gross amount also overwrites _valor, keeping Valor equal to the last gross
        /// amount entered. For example, setting 150 leaves both ValorBruto and Valor at 150 and
        /// marks only the gross amount as changed.
        /// </summary>
        public decimal ValorBruto
        {
            get { return _valorBruto; }
            set
            {
                if (!_valorBruto.Equals(value))
                {
                    _valorBruto = value;
                    _valor = value;
                    _valorBrutoChanged = true;
                    _valorBrutoBkColor = Color.Orange; 
                    PropertyHasChanged("ValorBruto");
                }
            }
        }

        /// <summary>
        /// Text view of the gross amount used for editing. Zero reads as empty text, matching
        /// ValorString.
        /// </summary>
        public string ValorBrutoString
        {
            get
            {
                if (_valorBruto.Equals(0))
                    return string.Empty;
                else
                    return _valorBruto.ToString();
            }
            set
            {
                // Null is treated as empty text, which later parses to zero.
                if (value == null) value = string.Empty;
                // The comparison is against the formatted text, not the number. With ValorBruto at
                // 0 the getter gives empty text, so entering "0" counts as different, parses to 0
                // and still marks the field changed and orange.
                if (!ValorBrutoString.Equals(value))
                {
                    decimal valorDecimal = 0;

                    // Empty text skips parsing and stores 0. Non-empty text must parse with
                    // decimal.TryParse under the current culture; otherwise a ValidationException
                    // stops the set before any field is written.
                    if (value.Length > 0 && !decimal.TryParse(value, out valorDecimal))
                        throw new Csla.Validation.ValidationException("O valor informado não é valido! Informe apenas valores numéricos.");

                    // Both the gross amount and Valor take the parsed number, as in the ValorBruto
                    // setter, so the two entry paths leave the same state.
                    _valorBruto = valorDecimal;
                    _valor = valorDecimal;

                    _valorBrutoChanged = true;
                    _valorBrutoBkColor = Color.Orange; 

                    // Reports the change under the text property's name. The dependency registered
                    // in AddCommonRules ties the rule checks for this name to ValorBruto.
                    PropertyHasChanged("ValorBrutoString");
                }
            }
        }
   
        /// <summary>
        /// Guid.Empty means no document type was chosen. It stays empty when the selected items use
        /// different types, and no rule requires a value.
        /// </summary>
        private Guid _documentoTipo = Guid.Empty;
        public Guid DocumentoTipo
        {
            get { return _documentoTipo; }
            set
            {
                if (!_documentoTipo.Equals(value))
                {
                    _documentoTipo = value;
                    _documentoTipoChanged = true;
                    _documentoTipoBkColor = Color.Orange; 
                    PropertyHasChanged("DocumentoTipo");
                }
            }
        }

        /// <summary>
        /// Stays Guid.Empty when the selected items use different control accounts. That breaks
        /// ContaControleIdDataRule right after creation, until the user picks one.
        /// </summary>
        private Guid _contaControleId = Guid.Empty;
        public Guid ContaControleId
        {
            get { return _contaControleId; }
            set
            {
                if (!_contaControleId.Equals(value))
                {
                    _contaControleId = value;
                    _contaControleIdChanged = true;
                    _contaControleIdBkColor = Color.Orange; 
                    PropertyHasChanged("ContaControleId");
                }
            }
        }

        /// <summary>
        /// Same pattern as ContaControleId. An empty value breaks ContaControleDestinoIdDataRule,
        /// so differing destination accounts leave the object invalid at first.
        /// </summary>
        private Guid _contaControleDestinoId = Guid.Empty;
        public Guid ContaControleDestinoId
        {
            get { return _contaControleDestinoId; }
            set
            {
                if (!_contaControleDestinoId.Equals(value))
                {
                    _contaControleDestinoId = value;
                    _contaControleDestinoIdChanged = true;
                    _contaControleDestinoIdBkColor = Color.Orange; 
                    PropertyHasChanged("ContaControleDestinoId");
                }
            }
        }

        /// <summary>
        /// CentroCustoId, PlanoContaId, ContatoId and ContratoId follow the same setter pattern as
        /// the accounts above. No rule requires a value for these four, so Guid.Empty is accepted
        /// for them.
        /// </summary>
        private Guid _centroCustoId = Guid.Empty;
        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
            set
            {
                if (!_centroCustoId.Equals(value))
                {
                    _centroCustoId = value;
                    _centroCustoIdChanged = true;
                    _centroCustoIdBkColor = Color.Orange; 
                    PropertyHasChanged("CentroCustoId");
                }
            }
        }

        private Guid _planoContaId = Guid.Empty;
        public Guid PlanoContaId
        {
            get { return _planoContaId; }
            set
            {
                if (!_planoContaId.Equals(value))
                {
                    _planoContaId = value;
                    _planoContaIdChanged = true;
                    _planoContaIdBkColor = Color.Orange; 
                    PropertyHasChanged("PlanoContaId");
                }
            }
        }

        private Guid _contatoId = Guid.Empty;
        public Guid ContatoId
        {
            get { return _contatoId; }
            set
            {
                if (!_contatoId.Equals(value))
                {
                    _contatoId = value;
                    _contatoIdChanged = true;
                    _contatoIdBkColor = Color.Orange; 
                    PropertyHasChanged("ContatoId");
                }
            }
        }
        
        private Guid _contratoId = Guid.Empty;
        public Guid ContratoId
        {
            get { return _contratoId; }
            set
            {
                if (!_contratoId.Equals(value))
                {
                    _contratoId = value;
                    _contratoIdChanged = true;
                    _contratoIdBkColor = Color.Orange; 
                    PropertyHasChanged("ContratoId");
                }
            }
        }

        /// <summary>
        /// Trimmed and null-normalised like the other strings. No length rule is registered for it
        /// here.
        /// </summary>
        private string _observacoes = string.Empty;
        public string Observacoes
        {
            get { return _observacoes; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_observacoes.Equals(value))
                {
                    _observacoes = value;
                    _observacoesChanged = true;
                    _observacoesBkColor = Color.Orange; 
                    PropertyHasChanged("Observacoes");
                }
            }
        }        
     
        /// <summary>
		/// Retornar o Id
		/// </summary>
        protected override object GetIdValue()
        {
			// Returns the constant 0, so identity is not drawn from any data, and every instance
			// reports the same id value to Csla.
			return 0;
        }
              
        #endregion

        #region ValidationRules

        /// <summary>
        /// The due day must fall within 1 to 30, checked by two separate rules that share one
        /// message. For example, 31 breaks only the maximum rule and 0 only the minimum, but both
        /// show the same text.
        /// </summary>
        private void AddCustomRules()
        {
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs("VencimentoDia", 1, "Vencimento deve estar entre 1 e 30"));
            ValidationRules.AddRule(CommonRules.IntegerMaxValue, new CommonRules.IntegerMaxValueRuleArgs("VencimentoDia", 30, "Vencimento deve estar entre 1 e 30"));
        }

        private void AddCommonRules()
        {
            // Length limits apply to the trimmed strings stored by the setters: 255 for Descricao
            // and 2 for Competencia.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Competencia", 2));

            // Declares ValorBruto and ValorBrutoString as dependent in both directions, so
            // checking rules for either name rechecks the other. This is needed because the text
            // setter reports its own name.
            ValidationRules.AddDependantProperty("ValorBruto", "ValorBrutoString", true);
        }

        /// <summary>
        /// Per-instance rules. They read this object's private fields, so they are registered per
        /// instance rather than shared.
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            ValidationRules.AddInstanceRule(ContaControleIdDataRule, "ContaControleId");
            ValidationRules.AddInstanceRule(ContaControleDestinoIdDataRule, "ContaControleDestinoId");
        }
        
        /// <summary>
        /// Ignores the target argument and reads the field directly. It fails only for Guid.Empty,
        /// for example right after creation from items that disagree on the control account.
        /// </summary>
        private bool ContaControleIdDataRule(object target, RuleArgs e)
        {
            if (_contaControleId == Guid.Empty)
            {
                e.Description = "A conta de controle deve ser informada";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same test as ContaControleIdDataRule, applied to the destination account with its own
        /// message.
        /// </summary>
        private bool ContaControleDestinoIdDataRule(object target, RuleArgs e)
        {
            if (_contaControleDestinoId == Guid.Empty)
            {
                e.Description = "A conta de destino deve ser informada";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Csla calls this to register the shared rules: the length limits and the value dependency
        /// first, then the due-day range.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        /// <summary>
        /// All backgrounds start white. SetarValoresDefaultDeCamposIguais treats white as "all
        /// items agree", so these starting values must be white for the shared defaults to be
        /// copied.
        /// </summary>
        private Color _competenciaBkColor = Color.White;
        private Color _vencimentoDiaBkColor = Color.White;
        private Color _descricaoBkColor = Color.White;
        private Color _valorBkColor = Color.White;
        private Color _valorPrevistoBkColor = Color.White;
        private Color _valorBrutoBkColor = Color.White;
        private Color _documentoTipoBkColor = Color.White;
        private Color _contaControleIdBkColor = Color.White;
        private Color _contaControleDestinoIdBkColor = Color.White;
        private Color _centroCustoIdBkColor = Color.White;
        private Color _planoContaIdBkColor = Color.White;
        private Color _contatoIdBkColor = Color.White;
        private Color _contratoIdBkColor = Color.White;        
        private Color _observacoesBkColor = Color.White;

        #region Factory Methods

        /// <summary>
        /// Protected so that instances come only from New through the data portal, which runs the
        /// comparison and the defaults.
        /// </summary>
        protected RecebimentoPeriodicoEdicaoMultipla() { /* require use of factory method */ }

        /// <summary>
        /// Wraps the caller's list in Criteria for DataPortal.Create, which ends in
        /// DataPortal_Create below. An empty list yields an object with every field at its default.
        /// </summary>
        public static RecebimentoPeriodicoEdicaoMultipla New(List<RecebimentoPeriodicoViewChildInfo> listaRecebimentoPeriodicosSelecionados)
        {
            return DataPortal.Create<RecebimentoPeriodicoEdicaoMultipla>(new Criteria(listaRecebimentoPeriodicosSelecionados));
        }
        
        /// <summary>
        /// RunLocal makes Csla run this create on the calling side without going to a remote data
        /// portal.
        /// </summary>
        [RunLocal()]
        private void DataPortal_Create(Criteria criteria)
        {
            // The list must be assigned before processing, because both helpers read
            // ListaRecebimentosPeriodicos.
            ListaRecebimentosPeriodicos = criteria.ListaRecebimentoPeriodico;
            ProcessarRecebimentosPeriodicos();
            // Rules run last, after the defaults are in place, so broken rules reflect the loaded
            // values. For example, a missing control account appears when the items disagreed on
            // it.
            ValidationRules.CheckRules();
        }
        
        /// <summary>
        /// Returns early on an empty list, since both helpers index element 0. The comparison must
        /// run before the defaults, because the defaults rely on the colors the comparison sets.
        /// </summary>
        private void ProcessarRecebimentosPeriodicos()
        {
            if (ListaRecebimentosPeriodicos.Count == 0)
                return;

            CompararCamposDiferentesDosRecebimentosPeriodicos();
            SetarValoresDefaultDeCamposIguais();
            // Commits the loaded state at the current Csla edit level once the defaults have been
            // written.
            ApplyEdit();
        }

        /// <summary>
        /// Compares each neighbouring pair only, (0,1), (1,2) and so on. If every neighbour matches
        /// then all items match, so n-1 comparisons suffice; with three items the pairs are (0,1)
        /// and (1,2).
        /// </summary>
        private void CompararCamposDiferentesDosRecebimentosPeriodicos()
        {
            int indice = 0;
            int indiceComparacao = 1;
            // With one item the pair is (0,0): the item is compared with itself, so nothing
            // differs, and the do-while runs once without going out of range.
            if (ListaRecebimentosPeriodicos.Count == 1)
                indiceComparacao = 0;

            do
            {
                // Each check marks the field yellow with its Diff flag on the first mismatch.
                // Nothing in the loop resets them, so one differing pair anywhere in the list is
                // enough.
                if (ListaRecebimentosPeriodicos[indice].Competencia != ListaRecebimentosPeriodicos[indiceComparacao].Competencia)
                {
                    CompetenciaBkColor = Color.Yellow;
                    CompetenciaDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].VencimentoDia != ListaRecebimentosPeriodicos[indiceComparacao].VencimentoDia)
                {
                    VencimentoDiaBkColor = Color.Yellow;
                    VencimentoDiaDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].Descricao != ListaRecebimentosPeriodicos[indiceComparacao].Descricao)
                {
                    DescricaoBkColor = Color.Yellow;
                    DescricaoDiff = true;
                }
                // Valor and ValorBruto are compared separately, so either can be flagged without
                // the other.
                if (ListaRecebimentosPeriodicos[indice].Valor != ListaRecebimentosPeriodicos[indiceComparacao].Valor)
                {
                    ValorBkColor = Color.Yellow;
                    ValorDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].ValorPrevisto != ListaRecebimentosPeriodicos[indiceComparacao].ValorPrevisto)
                {
                    ValorPrevistoBkColor = Color.Yellow;
                    ValorPrevistoDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].ValorBruto != ListaRecebimentosPeriodicos[indiceComparacao].ValorBruto)
                {
                    ValorBrutoBkColor = Color.Yellow;
                    ValorBrutoDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].DocumentoTipo != ListaRecebimentosPeriodicos[indiceComparacao].DocumentoTipo)
                {
                    DocumentoTipoBkColor = Color.Yellow;
                    DocumentoTipoDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].ContaControleId != ListaRecebimentosPeriodicos[indiceComparacao].ContaControleId)
                {
                    ContaControleIdBkColor = Color.Yellow;
                    ContaControleIdDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].ContaControleDestinoId != ListaRecebimentosPeriodicos[indiceComparacao].ContaControleDestinoId)
                {
                    ContaControleDestinoIdBkColor = Color.Yellow;
                    ContaControleDestinoIdDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].CentroCustoId != ListaRecebimentosPeriodicos[indiceComparacao].CentroCustoId)
                {
                    CentroCustoIdBkColor = Color.Yellow;
                    CentroCustoIdDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].PlanoContaId != ListaRecebimentosPeriodicos[indiceComparacao].PlanoContaId)
                {
                    PlanoContaIdBkColor = Color.Yellow;
                    PlanoContaIdDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].ContatoId != ListaRecebimentosPeriodicos[indiceComparacao].ContatoId)
                {
                    ContatoIdBkColor = Color.Yellow;
                    ContatoIdDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].ContratoId != ListaRecebimentosPeriodicos[indiceComparacao].ContratoId)
                {
                    ContratoIdBkColor = Color.Yellow;
                    ContratoIdDiff = true;
                }
                if (ListaRecebimentosPeriodicos[indice].Observacoes != ListaRecebimentosPeriodicos[indiceComparacao].Observacoes)
                {
                    ObservacoesBkColor = Color.Yellow;
                    ObservacoesDiff = true;
                }

                // Both indices advance together, keeping them one apart except in the single-item
                // case. The loop ends when the comparison index reaches Count.
                indice++;
                indiceComparacao++;
            } while (indiceComparacao < ListaRecebimentosPeriodicos.Count);
        }

        /// <summary>
        /// Copies the first item's value only where the color is still white, meaning all items
        /// agree. It writes the backing fields directly, bypassing the setters, so Changed flags
        /// stay false and no orange is set; loaded defaults therefore do not count as edits.
        /// </summary>
        private void SetarValoresDefaultDeCamposIguais()
        {
            if (CompetenciaBkColor == Color.White)
            {
                _competencia = ListaRecebimentosPeriodicos[0].Competencia;
            }

            if (VencimentoDiaBkColor == Color.White)
            {
                _vencimentoDia = ListaRecebimentosPeriodicos[0].VencimentoDia;
            }

            if (DescricaoBkColor == Color.White)
            {
                _descricao = ListaRecebimentosPeriodicos[0].Descricao;
            }

            // Valor is copied on its own test, independent of ValorBruto. For example, items that
            // share Valor but differ in ValorBruto get Valor loaded while ValorBruto stays 0.
            if (ValorBkColor == Color.White)
            {
                _valor = ListaRecebimentosPeriodicos[0].Valor;
            }

            if (ValorPrevistoBkColor == Color.White)
            {
                _valorPrevisto = ListaRecebimentosPeriodicos[0].ValorPrevisto;
            }

            if (ValorBrutoBkColor == Color.White)
            {
                _valorBruto = ListaRecebimentosPeriodicos[0].ValorBruto;
            }

            if (DocumentoTipoBkColor == Color.White)
            {
                _documentoTipo = ListaRecebimentosPeriodicos[0].DocumentoTipo;
            }

            if (ContaControleIdBkColor == Color.White)
            {
                _contaControleId = ListaRecebimentosPeriodicos[0].ContaControleId;
            }

            if (ContaControleDestinoIdBkColor == Color.White)
            {
                _contaControleDestinoId = ListaRecebimentosPeriodicos[0].ContaControleDestinoId;
            }

            if (CentroCustoIdBkColor == Color.White)
            {
                _centroCustoId = ListaRecebimentosPeriodicos[0].CentroCustoId;
            }

            if (PlanoContaIdBkColor == Color.White)
            {
                _planoContaId = ListaRecebimentosPeriodicos[0].PlanoContaId;
            }

            if (ContatoIdBkColor == Color.White)
            {
                _contatoId = ListaRecebimentosPeriodicos[0].ContatoId;
            }

            if (ContratoIdBkColor == Color.White)
            {
                _contratoId = ListaRecebimentosPeriodicos[0].ContratoId;
            }

            if (ObservacoesBkColor == Color.White)
            {
                _observacoes = ListaRecebimentosPeriodicos[0].Observacoes;
            }
        }
        
        #endregion
        
        #region Data Access

		protected override void DataPortal_Insert()
		{
		}

        private void ExecuteInsert(OtmSqlConnection cn)
        {
        }

        private void AddInsertParameters(OtmSqlCommand cm)
        {
        }


        protected override void DataPortal_Update()
        {
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
        }

        private void AddUpdateParameters(OtmSqlCommand cm)
        {
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {
        }

        /// <summary>
        /// Delegates to Csla's base Save with no extra steps. The bulk changes are written by
        /// SalvarTodos or Salvar instead.
        /// </summary>
        public override RecebimentoPeriodicoEdicaoMultipla Save()
        {
            return base.Save();
        }

        /// <summary>
        /// Writes the edits to every listed receivable, one by one, stopping at the first failure.
        /// Receivables saved before the failure stay saved, because each TrySave is a separate
        /// call. With an empty list the freshly constructed message is returned unchanged.
        /// </summary>
        public OtimizaCoreSF.Mensagem SalvarTodos()
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

            foreach (RecebimentoPeriodicoViewChildInfo recebimentoPeriodicoViewChildInfo in ListaRecebimentosPeriodicos)
            {
                RecebimentoPeriodico recebimentoPeriodico;
                // Reloads each receivable by its Id, so the edits are applied to the current
                // stored state rather than to the view data held in the list.
                mensagem = RecebimentoPeriodico.TryGet(recebimentoPeriodicoViewChildInfo.Id, out recebimentoPeriodico);
                if (mensagem.Sucesso)
                {
                    // Only fields whose Changed flag is set are copied. Untouched fields,
                    // including those shown yellow because the items differ, keep each
                    // receivable's own value.
                    if (CompetenciaChanged)
                    {
                        recebimentoPeriodico.Competencia = Competencia;
                    }
                    if (VencimentoDiaChanged)
                    {
                        recebimentoPeriodico.VencimentoDia = VencimentoDia;
                    }
                    if (DescricaoChanged)
                    {
                        recebimentoPeriodico.Descricao = Descricao;
                    }
                    if (ValorPrevistoChanged)
                    {
                        recebimentoPeriodico.ValorPrevisto = ValorPrevisto;
                    }
                    if (ValorBrutoChanged)
                    {
                        recebimentoPeriodico.ValorBruto = ValorBruto;
                    }
                    if (DocumentoTipoChanged)
                    {
                        recebimentoPeriodico.DocumentoTipo = DocumentoTipo;
                    }
                    if (ContaControleIdChanged)
                    {
                        recebimentoPeriodico.ContaControleId = ContaControleId;
                    }
                    if (ValorBrutoChanged)
                    {
                        recebimentoPeriodico.ValorBruto = ValorBruto;
                    }
                    if (ContaControleDestinoIdChanged)
                    {
                        recebimentoPeriodico.ContaControleDestinoId = ContaControleDestinoId;
                    }
                    if (CentroCustoIdChanged)
                    {
                        recebimentoPeriodico.CentroCustoId = CentroCustoId;
                    }
                    if (PlanoContaIdChanged)
                    {
                        recebimentoPeriodico.PlanoContaId = PlanoContaId;
                    }
                    if (ContatoIdChanged)
                    {
                        recebimentoPeriodico.ContatoId = ContatoId;
                    }
                    if (ContratoIdChanged)
                    {
                        recebimentoPeriodico.ContratoId = ContratoId;
                    }
                    if (ObservacoesChanged)
                    {
                        recebimentoPeriodico.Observacoes = Observacoes;
                    }

                    // Attaches a custom history entry marked as an update with a fixed text before
                    // saving, so bulk edits can be told apart in the log.
                    recebimentoPeriodico.LogCustomInfo(OperationTypes.Update, string.Empty, "ALTERADO COM EDIÇÃO MÚLTIPLA");

                    // On a failed save, the error description is wrapped in the bulk-edit error
                    // message and returned, ending the loop.
                    mensagem = RecebimentoPeriodico.TrySave(ref recebimentoPeriodico);
                    if (!mensagem.Sucesso)
                        return new OtimizaCoreSF.Mensagem(string.Format(Mensagens.MensagemErro.ErroSalvarRecebimentoPeriodicoEdicaoMultipla, mensagem.Descricao));
                }
                else
                    return mensagem;
            }
            // After the loop this is the message from the last TrySave.
            return mensagem;
        }

        /// <summary>
        /// Single-object version of SalvarTodos: it applies the same Changed-only copy, log entry
        /// and wrapped error message to the receivable passed in, without loading it by Id.
        /// </summary>
        public OtimizaCoreSF.Mensagem Salvar(RecebimentoPeriodico recebimentoPeriodico)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

            if (CompetenciaChanged)
            {
                recebimentoPeriodico.Competencia = Competencia;
            }
            if (VencimentoDiaChanged)
            {
                recebimentoPeriodico.VencimentoDia = VencimentoDia;
            }
            if (DescricaoChanged)
            {
                recebimentoPeriodico.Descricao = Descricao;
            }
            if (ValorPrevistoChanged)
            {
                recebimentoPeriodico.ValorPrevisto = ValorPrevisto;
            }
            if (ValorBrutoChanged)
            {
                recebimentoPeriodico.ValorBruto = ValorBruto;
            }
            if (DocumentoTipoChanged)
            {
                recebimentoPeriodico.DocumentoTipo = DocumentoTipo;
            }
            if (ContaControleIdChanged)
            {
                recebimentoPeriodico.ContaControleId = ContaControleId;
            }
            if (ValorBrutoChanged)
            {
                recebimentoPeriodico.ValorBruto = ValorBruto;
            }
            if (ContaControleDestinoIdChanged)
            {
                recebimentoPeriodico.ContaControleDestinoId = ContaControleDestinoId;
            }
            if (CentroCustoIdChanged)
            {
                recebimentoPeriodico.CentroCustoId = CentroCustoId;
            }
            if (PlanoContaIdChanged)
            {
                recebimentoPeriodico.PlanoContaId = PlanoContaId;
            }
            if (ContatoIdChanged)
            {
                recebimentoPeriodico.ContatoId = ContatoId;
            }
            if (ContratoIdChanged)
            {
                recebimentoPeriodico.ContratoId = ContratoId;
            }
            if (ObservacoesChanged)
            {
                recebimentoPeriodico.Observacoes = Observacoes;
            }

            recebimentoPeriodico.LogCustomInfo(OperationTypes.Update, string.Empty, "ALTERADO COM EDIÇÃO MÚLTIPLA");

            mensagem = RecebimentoPeriodico.TrySave(ref recebimentoPeriodico);
            if (!mensagem.Sucesso)
                return new OtimizaCoreSF.Mensagem(string.Format(Mensagens.MensagemErro.ErroSalvarRecebimentoPeriodicoEdicaoMultipla, mensagem.Descricao));

            return mensagem;
        }

        /// <summary>
        /// Dirty means any Changed flag is true, found by reflection over this type's instance
        /// properties. Edits to non-flagged state, such as the Diff flags or the list, do not
        /// count.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                foreach (System.Reflection.PropertyInfo pi in typeof(RecebimentoPeriodicoEdicaoMultipla).GetProperties(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {                    
                    // The bool cast relies on every property whose name contains "Changed" being
                    // bool, as each one declared in this class is. The first true flag ends the
                    // scan.
                    if (pi.Name.Contains("Changed") && (bool)pi.GetValue(this, null) == true)
                        return true;                                      
                }
                return false;
            }
        }

        /// <summary>
        /// Gives the same answer as IsDirty by the same reflection scan, so the object counts as
        /// savable as soon as any field has been edited.
        /// </summary>
        public override bool IsSavable
        {
            get
            {
                foreach (System.Reflection.PropertyInfo pi in typeof(RecebimentoPeriodicoEdicaoMultipla).GetProperties(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    if (pi.Name.Contains("Changed") && (bool)pi.GetValue(this, null) == true)
                        return true;
                }
                return false;
            }
        }
        #endregion
      
        #region Criteria

        /// <summary>
        /// Carries the selected list through DataPortal.Create. It is Serializable so it can travel
        /// with the portal call, and it keeps the list reference as given.
        /// </summary>
        [Serializable()]
        protected class Criteria
        {
            public List<RecebimentoPeriodicoViewChildInfo> ListaRecebimentoPeriodico;

            public Criteria(List<RecebimentoPeriodicoViewChildInfo> lista)
            {
                ListaRecebimentoPeriodico = lista;
            }
        }
        #endregion
    }
}
