/*
 * Holds one recurring payment, meaning a template for a debit that repeats monthly or yearly, as a
 * CSLA editable business object backed by the Financeiro_PagamentosPeriodicos stored procedures.
 * Setters on the foreign-key Id properties also resolve and cache the matching display name, which
 * fetch repeats in FetchChildren. Validation rules are registered before any data is loaded, and
 * static role checks gate each operation. Update writes only to the connection string saved by the
 * last fetch or insert. The Try* wrappers turn exceptions into Mensagem results, and
 * LancarPagamentoPeriodicoParaLancamentos posts one occurrence as a Lancamento and stamps
 * UltimoLancamento in a single transaction.
 */
using System;
using System.Linq;
using System.Text;
using Csla;
using Csla.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Csla.Validation;
using System.Data.SqlTypes;
using Mensagens;
using OtimizaCoreSF;
using PrincipalLibrary.Historicos;
using OtimizaCsla;
using CoreLibrary.Business;

namespace FinanceiroLibrary.Contas.PagamentosPeriodicos
{
    /// <summary>
    /// Serializable so the DataPortal can move the whole object between client and server,
    /// including the cached name strings and the row version.
    /// </summary>
    [Serializable]
    public class PagamentoPeriodico : HistoricoBusinessBase<PagamentoPeriodico>
    {
        #region Atributos
        /// <summary>
        /// Excluded from CSLA n-level undo, so CancelEdit never rolls the key back. A fresh Guid is
        /// assigned on construction, and FetchObject overwrites it from the row when the record
        /// exists.
        /// </summary>
        [NotUndoable]
        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// Each Guid field below is paired with a string field holding the display name looked up
        /// for it. Guid.Empty means "not set": insert and update send it as NULL, except for
        /// ContaControleId, which the instance rule requires.
        /// </summary>
        private Guid _contaControleId = Guid.Empty;
        private String _contaControleNome = String.Empty;
        private Guid _contaControleDestinoId = Guid.Empty;
        private String _contaControleDestinoNome = String.Empty;
        private String _descricao = String.Empty;
        private Guid _documentoTipo = Guid.Empty;
        private String _documentoTipoString = String.Empty;
        private Guid _planoContaId = Guid.Empty;
        private String _planoConta = String.Empty;
        private Guid _centroCustoId = Guid.Empty;
        private String _centroCusto = String.Empty;
        private Guid _contatoId = Guid.Empty;
        private String _contato = String.Empty;
        private Guid _contratoId = Guid.Empty;
        private String _contrato = String.Empty;
        /// <summary>
        /// Defaults to 1 so a new object already satisfies the 1 to 31 range rule on this field.
        /// </summary>
        private Int32 _vencimentoDia = 1;
        private Decimal _valorBruto = 0;
        private Decimal _valor = 0;
        private bool _valorBrutoPrevisto = false;
        private bool _valorPrevisto = false;
        private String _competencia = String.Empty;
        /// <summary>
        /// Created with emptyIsMin set to true, so an empty date reads back as DateTime.MinValue
        /// through UltimoLancamento. DBValue turns it into a database null when written.
        /// </summary>
        private SmartDate _ultimoLancamento = new SmartDate(true);
        private String _observacoes = String.Empty;
        /// <summary>
        /// This single letter is also the key passed to CompetenciaListValue.Get in
        /// DataPortal_Create, and validation limits it to one character.
        /// </summary>
        private String _periodoPagamento = "M"; //{M=Mensalmente; A=Anualmente}
        private Int32 _vencimentoMes = 1;
        /// <summary>
        /// Set by ExecuteFetch and by a successful ExecuteInsert. DataPortal_Update opens exactly
        /// this connection string rather than PrincipalConnections, so an object must be fetched or
        /// inserted before it can be updated.
        /// </summary>
        private string _databaseConnection;
        private Byte[] _registroVersao;

        #endregion

        #region propriedades de view

        /// <summary>
        /// Gets the value of Id
        /// property.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, true)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            // Read-only. The DataObjectField attribute marks it as the primary key and identity
            // for data-bound controls.
            get { return _id; }
        }

        [NotNotifyPropertyChange]
        public Guid ContaControleId
        {
            get { return _contaControleId; }
            // This setter is the pattern for every foreign-key Id property: nothing happens when
            // the value is unchanged, otherwise the Guid is stored, its name is fetched through
            // ObterNome, and a change is raised for the Id property only. The paired name property
            // has no setter, so the name changes only through this path or FetchChildren.
            set
            {
                if(!_contaControleId.Equals(value))
                {
                    _contaControleId = value;
                    _contaControleNome = Conta.ObterNome(_contaControleId);
                    PropertyHasChanged("ContaControleId");
                }
            }
        }

        [DisplayName("Conta Controle")]
        public String ContaControleNome
        {
            get { return _contaControleNome; }
        }

        [NotNotifyPropertyChange]
        public Guid ContaControleDestinoId
        {
            get { return _contaControleDestinoId; }
            set
            {
                if (!_contaControleDestinoId.Equals(value))
                {
                    _contaControleDestinoId = value;
                    _contaControleDestinoNome = Conta.ObterNome(_contaControleDestinoId);
                    PropertyHasChanged("ContaControleDestinoId");
                }
            }
        }
        [DisplayName("Conta Controle Destino")]

        public String ContaControleDestinoNome
        {
            get { return _contaControleDestinoNome; }
        }

        [DisplayName("Descrição")]
        public String Descricao
        {
            get { return _descricao; }
            set
            {
                // Null becomes empty and the value is trimmed before comparing, so "  abc " and
                // "abc" count as the same value and raise no change.
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        [NotNotifyPropertyChange]
        public Guid DocumentoTipo
        {
            get { return _documentoTipo; }
            set
            {
                if (!_documentoTipo.Equals(value))
                {
                    _documentoTipo = value;
                    _documentoTipoString = FinanceiroLibrary.Tabelas.DocumentosTipos.DocumentoTipo.ObterNome(_documentoTipo);
                    PropertyHasChanged("DocumentoTipo");
                }
            }
        }

        [DisplayName("Documento Tipo")]
        public String DocumentoTipoString
        {
            get { return _documentoTipoString; }
        }

        [NotNotifyPropertyChange]
        public Guid PlanoContaId
        {
            get { return _planoContaId; }
            set
            {
                if (!_planoContaId.Equals(value))
                {
                    _planoContaId = value;
                    _planoConta = FinanceiroLibrary.PlanosContas.PlanoConta.ObterNome(_planoContaId);
                    PropertyHasChanged("PlanoContaId");
                }
            }
        }

        [DisplayName("Plano de Conta")]
        public String PlanoConta
        {
            get { return _planoConta; }
        }

        [NotNotifyPropertyChange]
        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
            set
            {
                if (!_centroCustoId.Equals(value))
                {
                    _centroCustoId = value;
                    _centroCusto = FinanceiroLibrary.CentrosCustos.CentroCusto.ObterNome(_centroCustoId);
                    PropertyHasChanged("CentroCustoId");
                }

            }
        }

        [DisplayName("Centro de Custo")]
        public String CentroCusto
        {
            get { return _centroCusto; }
        }

        [NotNotifyPropertyChange]
        public Guid ContatoId
        {
            get { return _contatoId; }
            set
            {
                if (!_contatoId.Equals(value))
                {
                    _contatoId = value;
                    _contato = PrincipalLibrary.Contatos.Contato.ObterNome(_contatoId);
                    PropertyHasChanged("ContatoId");
                }
            }
        }

        public String Contato
        {
            get { return _contato; }
        }
        
        [NotNotifyPropertyChange]
        public Guid ContratoId
        {
            get { return _contratoId; }
            set
            {
                if (!_contratoId.Equals(value))
                {
                    _contratoId = value;
                    _contrato = FinanceiroLibrary.Contratos.Contrato.ObterNome(_contratoId);
                    PropertyHasChanged("ContratoId");
                }
            }
        }

        public String Contrato
        {
            get { return _contrato; }
        }
        
        [DisplayName("Vencimento Dia")]
        public Int32 VencimentoDia
        {
            get { return _vencimentoDia; }
            set
            {
                if (!_vencimentoDia.Equals(value))
                {
                    _vencimentoDia = value;
                    PropertyHasChanged("VencimentoDia");
                }
            }
        }

        [DisplayName("Valor Bruto")]
        public Decimal ValorBruto
        {
            get { return _valorBruto; }
            set
            {
                if (!_valorBruto.Equals(value))
                {
                    // Writing ValorBruto also overwrites _valor. Valor has no setter, so after any
                    // edit the two always match. Only a fetched row can carry a different Valor.
                    _valorBruto = value;
                    _valor = value;
                    PropertyHasChanged("ValorBruto");
                }
            }
        }

        [NotNotifyPropertyChange]
        public Decimal Valor
        {
            get { return _valor; }
        }

        [DisplayName("Valor Bruto Previsto")]
        public Boolean ValorBrutoPrevisto
        {
            get { return _valorBrutoPrevisto; }
            set
            {
                if (!_valorBrutoPrevisto.Equals(value))
                {
                    _valorBrutoPrevisto = value;
                    PropertyHasChanged("ValorBrutoPrevisto");
                }
            }
        }

        [DisplayName("Valor Previsto")]
        public Boolean ValorPrevisto
        {
            get { return _valorPrevisto; }
            set
            {
                if (!_valorPrevisto.Equals(value))
                {
                    _valorPrevisto = value;
                    PropertyHasChanged("ValorPrevisto");
                }
            }
        }

        [DisplayName("Competência")]
        public String Competencia
        {
            get { return _competencia; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_competencia.Equals(value))
                {
                    _competencia = value;
                    PropertyHasChanged("Competencia");
                }
            }
        }

        [DisplayName("Último Lançamento")]
        public DateTime UltimoLancamento
        {
            // Returns the SmartDate's Date, so an empty last-posting date comes back as
            // DateTime.MinValue, because the field was created with emptyIsMin.
            get { return _ultimoLancamento.Date; }
            set
            {
                if (!_ultimoLancamento.Date.Equals(value))
                {
                    // Replaces the SmartDate instead of mutating it, and raises notifications for
                    // both the DateTime and the string views, since both read the same field.
                    _ultimoLancamento = new SmartDate(value);
                    PropertyHasChanged("UltimoLancamentoString");
                    PropertyHasChanged("UltimoLancamento");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String UltimoLancamentoString
        {
            get { return _ultimoLancamento.Text; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_ultimoLancamento.Equals(value))
                {
                    _ultimoLancamento.Text = value;
                    PropertyHasChanged("UltimoLancamentoString");
                    PropertyHasChanged("UltimoLancamento");
                }
            }
        }

        [DisplayName("Observações")]
        public String Observacoes
        {
            get { return _observacoes; }
            set
            {
                if (value == null) value = String.Empty;
                // Unlike Descricao and Competencia, this value is not trimmed, so leading and
                // trailing spaces in the notes are kept and count as a change.
                if (!_observacoes.Equals(value))
                {
                    _observacoes = value;
                    PropertyHasChanged("Observacoes");
                }
            }
        }

        [DisplayName("Período Pagamento")]
        public String PeriodoPagamento
        {
            get { return _periodoPagamento; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_periodoPagamento.Equals(value))
                {
                    _periodoPagamento = value;
                    PropertyHasChanged("PeriodoPagamento");
                }
            }
        }

        [DisplayName("Vencimento Mês")]
        public Int32 VencimentoMes
        {
            get { return _vencimentoMes; }
            set
            {
                if (!_vencimentoMes.Equals(value))
                {
                    _vencimentoMes = value;
                    PropertyHasChanged("VencimentoMes");
                }
            }
        }

        [NotNotifyPropertyChange]
        public Byte[] RegistroVersao
        {
            get { return _registroVersao; }
        }

        /// <summary>
        /// CSLA uses this value for the object's identity in Equals and GetHashCode.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }
        #endregion

        #region Regras de negócio
        /// <summary>
        /// Métodos para definição de regras de negócio customizadas.
        /// Podem ser métodos estáticos (para evitar verificações a 
        /// variáveis de instância) ou podem ser métodos de instância 
        /// para criar casos especiais:
        /// CommonRules.MaxValue ou AnotherRule; PropertyRules.MaxValue 
        /// ou PropertyRules.AnotherRule; property.MaxValue ou Another
        /// Rule.
        /// </summary>
        private void AddCustomRules()
        {
            // The minimum and maximum rules together hold VencimentoDia to 1 to 31 with the same
            // message. The day is clamped again to the real month length when a posting date is
            // built in LancarPagamentoPeriodicoParaLancamentos.
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs("VencimentoDia", 1, "Vencimento deve estar entre 1 e 31"));
            ValidationRules.AddRule(CommonRules.IntegerMaxValue, new CommonRules.IntegerMaxValueRuleArgs("VencimentoDia", 31, "Vencimento deve estar entre 1 e 31"));
            // A minimum of 0.01 makes a zero or negative gross amount invalid, which a freshly
            // created object has until ValorBruto is set.
            ValidationRules.AddRule(CommonRules.DecimalMinValue, new CommonRules.DecimalMinValueRuleArgs("ValorBruto", 0.01m, "Valor Bruto requerido")); 
        }
        private void AddCommonRules()
        {
            // Each text field gets a required rule and a length cap: Descricao up to 255
            // characters, Competencia up to 2 (codes such as "MA", "ML", "AA", "AT"), and
            // PeriodoPagamento exactly one.
            ValidationRules.AddRule(CommonRules.StringRequired, "Descricao");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 255));

            ValidationRules.AddRule(CommonRules.StringRequired, "Competencia");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Competencia", 2));

            ValidationRules.AddRule(CommonRules.StringRequired, "PeriodoPagamento");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("PeriodoPagamento", 1));
        }

        /// <summary>
        /// Instance rules, unlike the shared rules above, are bound per object, which lets the two
        /// checks read this object's private Guid fields directly.
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            ValidationRules.AddInstanceRule(ContaControleIdDataRule, "ContaControleId");
            ValidationRules.AddInstanceRule(ContaControleDestinoIdDataRule, "ContaControleDestinoId");
        }

        /// <summary>
        /// Fails with a message while the source control account is Guid.Empty. The target argument
        /// is not used because the rule reads the field of the instance it was registered on.
        /// </summary>
        bool ContaControleIdDataRule(object target, RuleArgs e)
        {
            if (_contaControleId == Guid.Empty)
            {
                e.Description = "A conta de controle deve ser informada";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same check for the destination control account, so both accounts must be set before
        /// IsValid becomes true.
        /// </summary>
        bool ContaControleDestinoIdDataRule(object target, RuleArgs e)
        {
            if (_contaControleDestinoId == Guid.Empty)
            {
                e.Description = "A conta de Controle Destino deve ser informada";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Registers the shared string rules first, then the numeric range and minimum rules.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }
        #endregion

        #region Autorizações
        /// <summary>
        /// Propriedades e métodos para autorizações de acesso de usuários neste 
        /// Business Object:
        /// 
        /// bool CanReadProperty(string) e bool CanWriteProperty(string)
        /// Para verificar propriedades individualmente por tipo de usuário. 
        /// 
        /// void AuthorizationRules.AllowRead(string, params string[]) e void AuthorizationRules.AllowWrite(string, params string[])
        /// Para definir individualmente o tipo de usuário que pode ler ou escrever 
        /// uma determinada propriedade
        /// 
        /// static bool CanGetObject()
        /// Para definir se um determinado tipo de usuário pode instanciar uma 
        /// classe derivada da ReadOnlyBase
        /// 
        /// static bool CanDeleteObject()
        /// static bool CanEditObject()
        /// static bool CanAddObject()
        /// Para definir se um determinado tipo de usuário pode incluir, remover e/ou 
        /// alterar um objeto da classe derivada da BusinessBase 
        /// </summary>
        public static bool CanGetObject()
        {
            // Each static check asks the current CSLA principal for one role. Callers are expected
            // to test these before the matching factory or save call, because the factory methods
            // shown do not test them themselves.
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PagPeriodicoGet");
        }
        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PagPeriodicoAdd");
        }
        public static bool CanUpdateObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PagPeriodicoUpdate");
        }
        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PagPeriodicoDelete");
        }
        
        /// <summary>
        /// Guards posting an occurrence into Lancamentos, a separate permission from plain add,
        /// update and delete.
        /// </summary>
        public static bool CanThrowPagamento()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_LancarPagPeriodico");
        }

        public static bool CanEdicaoMultipla()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PagPeriodico_EdicaoMultipla");
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Private so instances come only from New or Get through the DataPortal, which runs the
        /// matching DataPortal_* method.
        /// </summary>
        private PagamentoPeriodico()
        { /* Require use of factory methods */ }

        public static PagamentoPeriodico New()
        {
            return DataPortal.Create<PagamentoPeriodico>();
        }

        /// <summary>
        /// Goes through DataPortal_Fetch. When the row does not exist the object still comes back,
        /// and callers test HasData, as TryGet and Delete do.
        /// </summary>
        public static PagamentoPeriodico Get(Guid id)
        {
            return DataPortal.Fetch<PagamentoPeriodico>(new Criteria(id));
        }

        /// <summary>
        /// With registrarHistorico the record is loaded, marked deleted and saved as an object, so
        /// the save pipeline of the HistoricoBusinessBase base class runs. A missing id (HasData
        /// false) is silently skipped. Without it, the DataPortal calls DataPortal_Delete directly
        /// with only the id, and nothing is loaded.
        /// </summary>
        public static void Delete(Guid id, Boolean registrarHistorico)
        {
            if (registrarHistorico)
            {
                PagamentoPeriodico obj = Get(id);
                if (obj.HasData)
                {
                    obj.Delete();
                    obj.ApplyEdit();
                    obj.Save();
                }
            }
            else
                DataPortal.Delete(new Criteria(id));
        }

        /// <summary>
        /// RunLocal keeps creation on the client, since it needs no database writes of its own.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Seeds Competencia with the first key of the list matching the current
            // PeriodoPagamento, which at this point is the default "M". The field is set directly,
            // so no change notification fires.
            _competencia = Tabelas.Competencias.CompetenciaListValue.Get(PeriodoPagamento)[0].Key;                

            // Running the rules at once makes the new object report its broken rules (empty
            // description, zero ValorBruto, unset accounts) before the user edits anything.
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Always reads from PrincipalConnections. An open failure is rethrown as
        /// DatabaseConnectionException with the connection attached, and the using block disposes
        /// the connection on every path.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            using (var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }
        }

        /// <summary>
        /// Order matters: the connection string is remembered for later updates, the row is copied
        /// into fields, rules run against the loaded values, and only then are display names
        /// resolved from the loaded ids.
        /// </summary>
        private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, Criteria criteria)
        {
            using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_PagamentosPeriodicos_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    ValidationRules.CheckRules();
                    FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// When ReadData finds no row the method returns early and every field keeps its initial
        /// default. Any column read or cast failure is wrapped in DataReaderException so the caller
        /// sees one exception type for mapping errors.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            if (!ReadData(dr))
                return;
            
            try
            {
                _id = dr.GetGuid("Id");
                _contaControleId = dr.GetGuid("ContaControleId");
                _descricao = dr.GetString("Descricao");
                _documentoTipo = dr.GetGuid("DocumentoTipo");
                _planoContaId = dr.GetGuid("PlanoContaId");
                _centroCustoId = dr.GetGuid("CentroCustoId");
                _contatoId = dr.GetGuid("ContatoId");
                _contratoId = dr.GetGuid("ContratoId");
                _vencimentoDia = dr.GetInt32("VencimentoDia");
                _valorBruto = dr.GetDecimal("ValorBruto");
                _valor = dr.GetDecimal("Valor");
                _valorBrutoPrevisto = dr.GetBoolean("ValorBrutoPrevisto");
                _valorPrevisto = dr.GetBoolean("ValorPrevisto");
                _competencia = dr.GetString("Competencia");
                _observacoes = dr.GetString("Observacoes");
                // Passing the field's own EmptyIsMin keeps the same empty-date convention the
                // field was created with when the column is null.
                _ultimoLancamento = dr.GetSmartDate("UltimoLancamento", _ultimoLancamento.EmptyIsMin);
                _contaControleDestinoId = dr.GetGuid("ContaControleDestinoId");
                _periodoPagamento = dr.GetString("PeriodoPagamento");
                _vencimentoMes = dr.GetInt32("VencimentoMes");
                // Read by indexer and cast, not through a typed SafeDataReader getter, because the
                // timestamp arrives as a byte array.
                _registroVersao = (Byte[])dr["RegistroVersao"];
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        /// <summary>
        /// Resolves all seven display names through each entity's ObterNome, one lookup per id,
        /// including ids left at Guid.Empty when no row was read. The reader argument is not used.
        /// </summary>
        private void FetchChildren(SafeDataReader dr)
        {
            _contaControleNome = Conta.ObterNome(_contaControleId);
            _contaControleDestinoNome = Conta.ObterNome(_contaControleDestinoId);
            _documentoTipoString = FinanceiroLibrary.Tabelas.DocumentosTipos.DocumentoTipo.ObterNome(_documentoTipo);
            _planoConta = FinanceiroLibrary.PlanosContas.PlanoConta.ObterNome(_planoContaId);
            _centroCusto = FinanceiroLibrary.CentrosCustos.CentroCusto.ObterNome(_centroCustoId);
            _contato = global::PrincipalLibrary.Contatos.Contato.ObterNome(_contatoId);
            _contrato = FinanceiroLibrary.Contratos.Contrato.ObterNome(_contratoId);
        }

        /// <summary>
        /// Inserts always go to PrincipalConnections, and the connection string used becomes the
        /// one later updates reuse.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            using (var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteInsert(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(CoreLibrary.OtmSqlConnection cn)
        {
            using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_PagamentosPeriodicos_Add";
                AddInsertParameters(cm);
                
                try
                {
                    cm.ExecuteNonQuery();
                    // The connection string is stored only after ExecuteNonQuery succeeds, so a
                    // failed insert leaves it unset.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules throws on every path, so execution never falls through to
                    // the row-version read below after a SQL error.
                    CheckDataBaseRules(ex);
                }
                // The new row version comes from the output parameter that AddInsertParameters
                // declared, so a later update carries the value the database just assigned.
                _registroVersao = (Byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        /// <summary>
        /// Parameter names must match the Add procedure. Optional references equal to Guid.Empty
        /// are sent as an explicit UniqueIdentifier DBNull instead of the empty Guid, so the
        /// foreign keys stay null rather than pointing at a missing row.
        /// </summary>
        private void AddInsertParameters(CoreLibrary.OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@ContaControleId", _contaControleId);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            if (_documentoTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@DocumentoTipo", _documentoTipo);
            else
                cm.Parameters.Add("@DocumentoTipo", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            if (_planoContaId != Guid.Empty)
                cm.Parameters.AddWithValue("@PlanoContaId", _planoContaId);
            else
                cm.Parameters.Add("@PlanoContaId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            if (_centroCustoId != Guid.Empty)
                cm.Parameters.AddWithValue("@CentroCustoId", _centroCustoId);
            else
                cm.Parameters.Add("@CentroCustoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            if (_contatoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContatoId", _contatoId);
            else
                cm.Parameters.Add("@ContatoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            if (_contratoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContratoId", _contratoId);
            else
                cm.Parameters.Add("@ContratoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@VencimentoDia", _vencimentoDia);
            cm.Parameters.AddWithValue("@ValorBruto", _valorBruto);
            cm.Parameters.AddWithValue("@Valor", _valor);
            cm.Parameters.AddWithValue("@ValorBrutoPrevisto", _valorBrutoPrevisto);
            cm.Parameters.AddWithValue("@ValorPrevisto", _valorPrevisto);
            cm.Parameters.AddWithValue("@Competencia", _competencia);
            // DBValue yields a database null for an empty SmartDate, so a payment that was never
            // posted stores no date.
            cm.Parameters.AddWithValue("@UltimoLancamento", _ultimoLancamento.DBValue);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            if (_contaControleDestinoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContaControleDestinoId", _contaControleDestinoId);
            else
                cm.Parameters.Add("@ContaControleDestinoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@PeriodoPagamento", _periodoPagamento);
            cm.Parameters.AddWithValue("@VencimentoMes", _vencimentoMes);
            // Declared as an output Timestamp so the procedure can return the row version it
            // wrote.
            cm.Parameters.Add("@NewRegistroVersao", System.Data.SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = System.Data.ParameterDirection.Output;
        }

        /// <summary>
        /// Uses _databaseConnection, not PrincipalConnections, so the update reaches the same
        /// database the row was read from or inserted into.
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (var cn = new CoreLibrary.OtmSqlConnection(_databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                // The update procedure runs only when the object itself is dirty. UpdateChildren
                // is called either way, so a clean object opens a connection and writes nothing.
                if (base.IsDirty)
                    ExecuteUpdate(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(CoreLibrary.OtmSqlConnection cn)
        {
            using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_PagamentosPeriodicos_Update";
                AddUpdateParameters(cm);
                
                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
                // Reached only on success, because CheckDataBaseRules always throws. The stored
                // version is replaced so that a second save of this instance sends the current
                // value.
                _registroVersao = (Byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        private void AddUpdateParameters(CoreLibrary.OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@ContaControleId", _contaControleId);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            if (_documentoTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@DocumentoTipo", _documentoTipo);
            else
                cm.Parameters.Add("@DocumentoTipo", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            if (_planoContaId != Guid.Empty)
                cm.Parameters.AddWithValue("@PlanoContaId", _planoContaId);
            else
                cm.Parameters.Add("@PlanoContaId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            if (_centroCustoId != Guid.Empty)
                cm.Parameters.AddWithValue("@CentroCustoId", _centroCustoId);
            else
                cm.Parameters.Add("@CentroCustoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            if (_contatoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContatoId", _contatoId);
            else
                cm.Parameters.Add("@ContatoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            if (_contratoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContratoId", _contratoId);
            else
                cm.Parameters.Add("@ContratoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@VencimentoDia", _vencimentoDia);
            cm.Parameters.AddWithValue("@ValorBruto", _valorBruto);
            cm.Parameters.AddWithValue("@Valor", _valor);
            cm.Parameters.AddWithValue("@ValorBrutoPrevisto", _valorBrutoPrevisto);
            cm.Parameters.AddWithValue("@ValorPrevisto", _valorPrevisto);
            cm.Parameters.AddWithValue("@Competencia", _competencia);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            cm.Parameters.AddWithValue("@UltimoLancamento", _ultimoLancamento.DBValue);
            // Unlike insert, update sends the previously read row version along with the new
            // values.
            cm.Parameters.AddWithValue("@RegistroVersao", _registroVersao);
            if (_contaControleDestinoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContaControleDestinoId", _contaControleDestinoId);
            else
                cm.Parameters.Add("@ContaControleDestinoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@PeriodoPagamento", _periodoPagamento);
            cm.Parameters.AddWithValue("@VencimentoMes", _vencimentoMes);
            cm.Parameters.Add("@NewRegistroVersao", System.Data.SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = System.Data.ParameterDirection.Output;
        }

        private void UpdateChildren(CoreLibrary.OtmSqlConnection cn)
        {
        }

        /// <summary>
        /// Deleting a loaded object reuses the criteria path with this object's own key.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new Criteria(_id));
        }

        /// <summary>
        /// Both delete paths end here and always use PrincipalConnections, whichever connection the
        /// object was loaded from.
        /// </summary>
        private void DataPortal_Delete(Criteria criteria)
        {
            using (var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteDelete(cn, criteria);
            }
        }

        /// <summary>
        /// Runs the Delete procedure by id alone. SQL errors go through CheckDataBaseRules, so a
        /// foreign-key violation surfaces as a DatabaseValidationException with a readable message.
        /// </summary>
        private void ExecuteDelete(CoreLibrary.OtmSqlConnection cn, Criteria criteria)
        {
            using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_PagamentosPeriodicos_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                
                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }
        #endregion

        #region Controle de erros recorrentes
        /// <summary>
        /// Maps SQL errors to user-facing exceptions by searching the message for each foreign-key
        /// constraint name and throwing the matching MensagemRestricao text. The first name found
        /// wins. The checks run in order: centro de custo, contas, contratos, documento tipo, plano
        /// de contas, contatos.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Financeiro_CentrosCustos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_CentrosCustos_Financeiro_PagamentosPeriodicos);
            }
            if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Financeiro_Contas"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Contas_Financeiro_PagamentosPeriodicos);
            }
            if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Financeiro_Contratos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Contratos_Financeiro_PagamentosPeriodicos);
            }
            if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Financeiro_DocumentosTipos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_DocumentosTipos_Financeiro_PagamentosPeriodicos);
            }
            if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Financeiro_PlanoContas"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_PlanoContas_Financeiro_PagamentosPeriodicos);
            }
            if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Principal_Contatos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_Contatos_Financeiro_PagamentosPeriodicos);
            }
            // SQL Server assigns error number 50000 to messages raised by RAISERROR without an
            // explicit id, so such a procedure message is passed to the user unchanged.
            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);

            // Any other SQL error is rethrown, so this method never returns normally.
            throw ex;
        }

        #endregion

        #region Métodos utilitários
        /// <summary>
        /// Obtém um tipo de negócio e retorna mensagem sobre a operação
        /// </summary>
        /// <param name="businessObject">Objeto do tipo de negócio que será retornado</param>
        /// <returns>Mensagem Sobre a Operação</returns>
        public static Mensagem TryGet(Guid id, out PagamentoPeriodico businessObject, bool verificarHasData)
        {
            // Starts from a default Mensagem, which counts as success. On a fetch exception,
            // CatchGetBlock fills the message and businessObject stays null.
            Mensagem msgRetorno = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = PagamentoPeriodico.Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msgRetorno);
                return msgRetorno;
            }

            // With verificarHasData, a fetch that found no row is reported as a not-found message
            // naming the type, but businessObject still refers to the empty instance.
            if (verificarHasData && !businessObject.HasData)
            {
                msgRetorno = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return msgRetorno;
            }


            return msgRetorno;
        }

        /// <summary>
        /// Convenience overload that always treats a missing row as an error.
        /// </summary>
        public static Mensagem TryGet(Guid id, out PagamentoPeriodico businessObject)
        {
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// Cria um Novo Tipo de Negócio e retorna mensagem sobre a operação
        /// </summary>
        /// <param name="businessObject">Objeto do tipo de negócio que será retornado</param>
        /// <returns>Mensagem Sobre a Operação</returns>
        public static Mensagem TryNew(out PagamentoPeriodico businessObject)
        {
            // On failure CatchNewBlock fills the message and businessObject is left null, so
            // callers must check the message before using the object.
            Mensagem msgRetorno = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = PagamentoPeriodico.New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref msgRetorno);
            }
            return msgRetorno;
        }

        /// <summary>
        /// Exclui um Tipo de Negócio da Base de Dados e retorna mensagem sobre a operação
        /// </summary>
        /// <param name="id">Id do registro</param>
        public static Mensagem TryDelete(Guid id, Boolean registro)
        {
            // Forwards registro as Delete's registrarHistorico flag, choosing between the
            // object-based delete and the direct criteria delete.
            Mensagem msgRetorno = new Mensagem();
            try
            {
                PagamentoPeriodico.Delete(id, registro);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref msgRetorno);
                // Replaces the handled message with a FalhaAoExcluir text built from the exception
                // that CatchDeleteBlock recorded in msgRetorno.
                msgRetorno = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, msgRetorno.Exception.Message));
            }
            return msgRetorno;
        }

        /// <summary>
        /// Persiste um Tipo de Negócio na Base de Dados e retorna mensagem sobre a operação
        /// </summary>
        /// <param name="businessObject">Objeto do tipo de negócio que será persistido</param>
        public static Mensagem TrySave(ref PagamentoPeriodico businessObject)
        {
            // Null input is reported through a message carrying the exception's stack trace, not
            // thrown to the caller.
            Mensagem msgRetorno = new Mensagem();
            try
            {
                if (businessObject == null) throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                msgRetorno = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return msgRetorno;
            }

            try
            {
                // An invalid object is not saved. The message lists the broken rules, and the
                // caller's reference is left unchanged.
                if (!businessObject.IsValid)
                {
                    msgRetorno = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return msgRetorno;
                }
                // ApplyEdit closes any open edit level before saving. The ref parameter receives
                // the instance returned by Save, so callers keep the object holding the new row
                // version and connection string.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref msgRetorno);
                // Like TryDelete, this rebuilds the message as FalhaAoSalvar from the exception
                // CatchSaveBlock stored in msgRetorno.
                msgRetorno = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, msgRetorno.Exception.Message));
            }
            return msgRetorno;
        }

        #endregion


        /// <summary>
        /// Returns true as soon as any listed payment was last posted before the first day of the
        /// current month. A payment never posted also counts when its UltimoLancamento reads as a
        /// minimum date.
        /// </summary>
        public static Boolean VerificarLancamentoPendente()
        {
            
            foreach(PagamentoPeriodicoViewChildInfo item in PagamentoPeriodicoViewListInfo.Get())
            {
                // The cutoff is day 1 of the current month at midnight, so a posting made on any
                // day of this month, even the first, keeps the item from counting as pending.
                if (item.UltimoLancamento.Date < new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1))
                    return true;
            }
            return false;
            
        }

        /// <summary>
        /// Builds one debit Lancamento from the view item and saves it, then stamps the payment's
        /// UltimoLancamento, all inside one TransactionScope. The Competencia code decides the
        /// competence date, the reference and the due date, and the month-based codes treat
        /// vencimentoData as day 1 of the due month.
        /// </summary>
        public static OtimizaCoreSF.Mensagem LancarPagamentoPeriodicoParaLancamentos(DateTime vencimentoData, PagamentoPeriodicoViewChildInfo item)
        {
            // Fields copied here come from the view item, not from a loaded PagamentoPeriodico, so
            // they reflect the list's values when it was read.
            var lancamentoPagto = FinanceiroLibrary.Lancamentos.Lancamento.New();

            lancamentoPagto.LancamentoTipo = FinanceiroLibrary.Lancamentos.LancamentoTipoEnum.Debito;
            lancamentoPagto.CentroCustoId = item.CentroCustoId;
            lancamentoPagto.ContaControleId = item.ContaControleId;
            lancamentoPagto.ContaControleDestinoId = item.ContaControleDestinoId;
            lancamentoPagto.ContatoId = item.ContatoId;
            lancamentoPagto.ContratoId = item.ContratoId;
            lancamentoPagto.DocumentoTipo = item.DocumentoTipo;
            lancamentoPagto.Descricao = item.Descricao;
            lancamentoPagto.DescricaoPadrao = false;
            lancamentoPagto.Observacoes = item.Observacoes;
            lancamentoPagto.PlanoContaId = item.PlanoContaId;
            lancamentoPagto.ValorBruto = item.ValorBruto;
            lancamentoPagto.ValorPrevisto = item.ValorPrevisto;

            // When Competencia is none of the four codes handled below, CompetenciaData,
            // Referencia and Data are left as Lancamento.New set them.
            if (item.Competencia == "MA") //MA = Mês Anterior
            {
                // Subtracting one day from vencimentoData gives the previous day. When
                // vencimentoData is day 1 that is the last day of the prior month, and Referencia
                // then names that prior month.
                lancamentoPagto.CompetenciaData = vencimentoData.AddDays(-1);
                lancamentoPagto.Referencia = lancamentoPagto.CompetenciaData.Value.ToString("yyyy/MM");
                // Adds VencimentoDia minus 1 days, clamped to the month length. With VencimentoDia
                // 31 in a 30-day month, Min gives 30 and adding 29 days from day 1 lands on day
                // 30.
                lancamentoPagto.Data = vencimentoData.AddDays(Math.Min(item.VencimentoDia, DateTime.DaysInMonth(vencimentoData.Year, vencimentoData.Month)) - 1);
            }
            else if (item.Competencia == "ML") //ML = Mês Lançamento 
            {
                // AddMonths(1) then AddDays(-1) gives the day before the same date next month,
                // which is the last day of the current month when vencimentoData is day 1.
                // Referencia is the month of vencimentoData itself.
                lancamentoPagto.CompetenciaData = vencimentoData.AddMonths(1).AddDays(-1);
                lancamentoPagto.Referencia = vencimentoData.ToString("yyyy/MM");
                lancamentoPagto.Data = vencimentoData.AddDays(Math.Min(item.VencimentoDia, DateTime.DaysInMonth(vencimentoData.Year, vencimentoData.Month)) - 1);
            }
            else if (item.Competencia == "AA") //AA = Ano Anterior 
            {
                // Yearly codes ignore vencimentoData's month: competence is day 1 of VencimentoMes
                // in the previous year. The due date below is in vencimentoData's own year.
                lancamentoPagto.CompetenciaData = new DateTime(vencimentoData.AddYears(-1).Year, item.VencimentoMes, 1);
                lancamentoPagto.Referencia = lancamentoPagto.CompetenciaData.Value.ToString("yyyy/MM");
                // The day is clamped to that month's length in vencimentoData's year. With
                // VencimentoDia 31 and VencimentoMes 2, DaysInMonth returns 28 or 29, so the date
                // is still valid.
                lancamentoPagto.Data = new DateTime(vencimentoData.Year, item.VencimentoMes, Math.Min(item.VencimentoDia, DateTime.DaysInMonth(vencimentoData.Year, item.VencimentoMes)));
            }
            else if (item.Competencia == "AT") //AT = Ano Atual 
            {
                // Same as "AA" except that competence falls in vencimentoData's own year.
                lancamentoPagto.CompetenciaData = new DateTime(vencimentoData.Year, item.VencimentoMes, 1);
                lancamentoPagto.Referencia = lancamentoPagto.CompetenciaData.Value.ToString("yyyy/MM");
                lancamentoPagto.Data = new DateTime(vencimentoData.Year, item.VencimentoMes, Math.Min(item.VencimentoDia, DateTime.DaysInMonth(vencimentoData.Year, item.VencimentoMes)));
            }

            // Both saves share this scope. Returning before Complete disposes the scope without
            // completing it, so a failure at either step rolls back both writes.
            using (var transacao = new System.Transactions.TransactionScope())
            {
                var msg = FinanceiroLibrary.Lancamentos.Lancamento.TrySave(ref lancamentoPagto);
                // When the posting fails, its message is returned at once and the payment's
                // UltimoLancamento is left as it was.
                if (!msg.Sucesso)
                {
                    return msg;
                }

                // atualizar Pagamento Periodico
                var businessObject = PagamentoPeriodico.Get(item.Id);
                // Stamps the current date and time, not the posting's due date, which is what
                // VerificarLancamentoPendente later compares with the first day of the month.
                businessObject.UltimoLancamento = DateTime.Now;                        
                msg = PagamentoPeriodico.TrySave(ref businessObject);
                // The transaction is completed only when the payment saves as well, so the new
                // Lancamento and the updated UltimoLancamento commit together or not at all.
                if (msg.Sucesso)
                    transacao.Complete();

                return msg;
            }
        }

        /// <summary>
        /// Serializable because the DataPortal may carry the criteria to a remote server for fetch
        /// and delete.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            {
                Id = id;
            }
        }
    }
}
