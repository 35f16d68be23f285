/*
 * Models one recurring receivable: a template holding the accounts, classification, contact,
 * contract, due day and amount from which a monthly credit entry is produced. It is a CSLA
 * editable object: property setters track changes and refresh cached display names, validation
 * rules gate saving, and the DataPortal methods load and persist it through stored procedures,
 * passing a row version on update. Static Try methods wrap creation, loading, saving and deletion
 * so callers get a Mensagem instead of an exception. LancarParaRecebimento turns a list item into
 * a Lancamento for a given month and stamps the template's last-launch date in the same
 * transaction, and VerificarLancamentoPendente reports whether any template has not been launched
 * in the current month.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Text;
using OtimizaCsla;
using Mensagens;
using OtimizaCoreSF;
using PrincipalLibrary;
using PrincipalLibrary.Contatos;
using PrincipalLibrary.Historicos;
using CoreLibrary;
using CoreLibrary.Business;
using Csla;
using Csla.Validation;
using Csla.Data;
using FinanceiroLibrary;
using FinanceiroLibrary.Contratos;
using FinanceiroLibrary.CentrosCustos;
using FinanceiroLibrary.Tabelas.DocumentosTipos;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.PlanosContas;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Tabelas.Competencias;

namespace FinanceiroLibrary.Contas.RecebimentosPeriodicos
{
    /// <summary>
    /// Each reference held as a Guid is paired with a cached name string: the setters and
    /// FetchChildren refresh that name, so the name fields are never written directly and are not
    /// persisted.
    /// </summary>
    [Serializable()]
    public class RecebimentoPeriodico : HistoricoBusinessBase<RecebimentoPeriodico>
    {
        #region Attributes

        /// <summary>
        /// Assigned a new Guid at construction so an unsaved object already has the key that
        /// ExecuteInsert sends. NotUndoable keeps it out of CSLA's undo snapshots, so CancelEdit
        /// cannot roll the key back.
        /// </summary>
        [NotUndoable]
        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// Set after a successful fetch or insert and used by DataPortal_Update to reconnect.
        /// Fetch, insert and delete instead open CoreDatabase.PrincipalConnections.
        /// </summary>
        private string _databaseConnection = String.Empty;
        /// <summary>
        /// Empty Guid means "not set": the two account ids fail validation while empty, and the
        /// optional references are sent to the database as NULL.
        /// </summary>
        private Guid _contaControleId = Guid.Empty;
        private string _contaNome = String.Empty;
        private Guid _contaControleDestinoId = Guid.Empty;
        private string _contaControleDestinoNome = String.Empty;
        private string _descricao = String.Empty;
        private Guid _documentoTipo = Guid.Empty;
        private string _documentoTipoNome = String.Empty;
        private Guid _planoContaId = Guid.Empty;
        private string _planoContaNome = String.Empty;
        private Guid _centroCustoId = Guid.Empty;
        private string _centroCustoNome = String.Empty;
        private Guid _contatoId = Guid.Empty;
        private string _contatoNome = String.Empty;
        private Guid _contratoId = Guid.Empty;
        private string _contratoNome = String.Empty;
        /// <summary>
        /// Starts at 1, the lowest value the VencimentoDia rules accept, so a new object does not
        /// break that rule by default.
        /// </summary>
        private int _vencimentoDia = 1;
        private decimal _valorBruto = 0;
        /// <summary>
        /// Has no public setter and is overwritten whenever ValorBruto changes. Only a fetch can
        /// load a value that differs from ValorBruto.
        /// </summary>
        private decimal _valor = 0;
        private bool _valorBrutoPrevisto = false;
        private bool _valorPrevisto = false;
        /// <summary>
        /// Limited to two characters by AddCommonRules. LancarParaRecebimento treats "MA" specially
        /// and handles every other value as the same month.
        /// </summary>
        private string _competencia = String.Empty;
        /// <summary>
        /// SmartDate built with emptyIsMin = true, so an empty date reads as DateTime.MinValue
        /// through UltimoLancamento.
        /// </summary>
        private SmartDate _ultimoLancamento = new SmartDate( true );
        private string _observacoes = String.Empty;
        /// <summary>
        /// Row version returned by the stored procedures as an output parameter. It is sent back on
        /// update and replaced after every successful insert or update.
        /// </summary>
        private byte[] _registroVersao;

        #endregion

        #region Properties

        #region PK
        [DataObjectField(true, true)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            get { return _id; }
        }
        #endregion

        #region ContaControle (Conta)

        [NotNotifyPropertyChange]
        public Guid ContaControleId
        {
            get { return _contaControleId; }
            // Looks up the account name on each real change, so ContaNome always matches the id
            // without a separate fetch. Setting the same id again skips both the lookup and the
            // change notification.
            set
            {
                if (!(_contaControleId.Equals(value)))
                {
                    _contaControleId = value;
                    _contaNome = Conta.ObterNome(_contaControleId);
                    PropertyHasChanged("ContaControleId");
                }
            }
        }

        [DisplayName("Conta Nome")]
        public string ContaNome
        {
            get { return _contaNome; }
        }
        #endregion

        #region ContaControleDestino (Conta)

        [NotNotifyPropertyChange]
        public Guid ContaControleDestinoId
        {
            get { return _contaControleDestinoId; }
            // Same pattern as ContaControleId: the destination name is refreshed by lookup before
            // the change is reported.
            set
            {
                if (!(_contaControleDestinoId.Equals(value)))
                {
                    _contaControleDestinoId = value;
                    _contaControleDestinoNome = Conta.ObterNome(_contaControleDestinoId);
                    PropertyHasChanged("ContaControleDestinoId");
                }
            }
        }

        [DisplayName("Conta Destino Nome")]
        public string ContaControleDestinoNome
        {
            get { return _contaControleDestinoNome; }
        }
        #endregion

        #region Descricao

        [DisplayName("Descrição")]
        public string Descricao
        {
            get
            {
                return _descricao;
            }
            set
            {
                // Null is normalized to empty and whitespace is trimmed before comparing. For
                // example, setting "  Aluguel " stores "Aluguel", and then setting "Aluguel"
                // raises no change.
                if (value == null) value = string.Empty;

                value = value.Trim();
                if (!(_descricao.Equals(value)))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }
        #endregion

        #region DocumentoTipo (DocumentoTipo)

        [NotNotifyPropertyChange]
        public Guid DocumentoTipo
        {
            get { return _documentoTipo; }
            set
            {
                if (!(_documentoTipo.Equals(value)))
                {
                    _documentoTipo = value;
                    // Fully qualified because inside this class the simple name DocumentoTipo
                    // resolves to this property, not to the type that provides ObterNome.
                    _documentoTipoNome = FinanceiroLibrary.Tabelas.DocumentosTipos.DocumentoTipo.ObterNome(_documentoTipo);
                    PropertyHasChanged("DocumentoTipo");
                }
            }
        }

        [DisplayName("Documento Tipo Nome")]
        public string DocumentoTipoNome
        {
            get { return _documentoTipoNome; }
        }
        #endregion

        #region PlanoConta (PlanoConta)

        [NotNotifyPropertyChange]
        public Guid PlanoContaId
        {
            get { return _planoContaId; }
            set
            {
                if (!(_planoContaId.Equals(value)))
                {
                    _planoContaId = value;
                    _planoContaNome = PlanoConta.ObterNome(_planoContaId);
                    PropertyHasChanged("PlanoContaId");
                }
            }
        }

        [DisplayName("Plano Conta")]
        public string PlanoContaNome
        {
            get { return _planoContaNome; }
        }
        #endregion

        #region CentroCusto (Nome)

        [NotNotifyPropertyChange]
        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
            set
            {
                if (!(_centroCustoId.Equals(value)))
                {
                    _centroCustoId = value;
                    _centroCustoNome = CentroCusto.ObterNome(_centroCustoId);
                    PropertyHasChanged("CentroCustoId");
                }
            }
        }

        [DisplayName("Centro Custo")]
        public string CentroCustoNome
        {
            get { return _centroCustoNome; }
        }
        #endregion

        #region Contato (Nome)

        [NotNotifyPropertyChange]
        public Guid ContatoId
        {
            get { return _contatoId; }
            set
            {
                if (!(_contatoId.Equals(value)))
                {
                    _contatoId = value;
                    _contatoNome = Contato.ObterNome(_contatoId);
                    PropertyHasChanged("ContatoId");
                }
            }
        }

        [DisplayName("Contato")]
        public string ContatoNome
        {
            get { return _contatoNome; }
        }
        #endregion

        #region Contrato (Referencia)

        [NotNotifyPropertyChange]
        public Guid ContratoId
        {
            get { return _contratoId; }
            set
            {
                if (!(_contratoId.Equals(value)))
                {
                    _contratoId = value;
                    _contratoNome = Contrato.ObterNome(_contratoId);
                    PropertyHasChanged("ContratoId");
                }
            }
        }

        [DisplayName("Contrato")]
        public string ContratoNome
        {
            get { return _contratoNome; }
        }
        #endregion

        #region VencimentoDia

        [DisplayName("Vencimento Dia")]
        public int VencimentoDia
        {
            get
            {
                return _vencimentoDia;
            }
            set
            {
                if (!(_vencimentoDia.Equals(value)))
                {
                    _vencimentoDia = value;
                    PropertyHasChanged("VencimentoDia");
                }
            }
        }
        #endregion

        #region ValorBruto

        [DisplayName("Valor Bruto")]
        public decimal ValorBruto
        {
            get
            {
                return _valorBruto;
            }
            set
            {
                // Writing ValorBruto also copies the value into _valor, but the change is reported
                // only under "ValorBruto".
                if (!(_valorBruto.Equals(value)))
                {
                    _valorBruto = value;
                    _valor = value;
                    PropertyHasChanged("ValorBruto");
                }
            }
        }
        #endregion

        #region Valor

        [NotNotifyPropertyChange]
        public decimal Valor
        {
            // Read-only. It follows ValorBruto after each edit, or holds the stored column after a
            // fetch.
            get
            {
                return _valor;
            }
        }
        #endregion

        #region ValorBrutoPrevisto

        [DisplayName("Valor Bruto Previsto")]
        public bool ValorBrutoPrevisto
        {
            get
            {
                return _valorBrutoPrevisto;
            }
            set
            {
                if (!(_valorBrutoPrevisto.Equals(value)))
                {
                    _valorBrutoPrevisto = value;
                    PropertyHasChanged("ValorBrutoPrevisto");
                }
            }
        }
        #endregion

        #region ValorPrevisto

        [DisplayName("Valor Previsto")]
        public bool ValorPrevisto
        {
            get
            {
                return _valorPrevisto;
            }
            set
            {
                if (!(_valorPrevisto.Equals(value)))
                {
                    _valorPrevisto = value;
                    PropertyHasChanged("ValorPrevisto");
                }
            }
        }
        #endregion

        #region Competencia

        [DisplayName("Competência")]
        public string Competencia
        {
            get
            {
                return _competencia;
            }
            set
            {
                if (value == null) value = string.Empty;

                value = value.Trim();
                if (!(_competencia.Equals(value)))
                {
                    _competencia = value;
                    PropertyHasChanged("Competencia");
                }
            }
        }
        #endregion

        #region UltimoLancamento
        [DisplayName("Último Lançamento")]
        public DateTime UltimoLancamento
        {
            get
            {
                return _ultimoLancamento.Date;
            }
            // Replaces the SmartDate and raises change events for both the DateTime and the string
            // view, because both read the same field.
            set
            {
                if (!_ultimoLancamento.Date.Equals(value))
                {
                    _ultimoLancamento = new SmartDate(value);
                    PropertyHasChanged("UltimoLancamentoString");
                    PropertyHasChanged("UltimoLancamento");
                }
            }
        }
        [NotNotifyPropertyChange]
        public string UltimoLancamentoString
        {
            get
            {
                // Text of an empty SmartDate is an empty string, whereas the DateTime getter
                // returns the minimum date.
                return _ultimoLancamento.Text;
            }
            set
            {
                if (value == null) value = string.Empty;

                value = value.Trim();
                if (!_ultimoLancamento.Equals(value))
                {
                    // Assigning Text makes SmartDate parse the string; an empty string yields an
                    // empty date.
                    _ultimoLancamento.Text = value;
                    PropertyHasChanged("UltimoLancamentoString");
                    PropertyHasChanged("UltimoLancamento");
                }
            }
        }
        #endregion

        #region Observacoes

        [DisplayName("Observações")]
        public string Observacoes
        {
            get
            {
                return _observacoes;
            }
            set
            {
                // Unlike Descricao and Competencia, the value is not trimmed, so leading and
                // trailing whitespace is kept and counts as a change.
                if (value == null) value = string.Empty;

                if (!(_observacoes.Equals(value)))
                {
                    _observacoes = value;
                    PropertyHasChanged("Observacoes");
                }
            }
        }
        #endregion

        #region RegistroVersao
        [NotNotifyPropertyChange]
        public byte[] RegistroVersao
        {
            get
            {
                // Exposes the version bytes without a setter; only fetch, insert and update assign
                // them.
                return _registroVersao;
            }
        }
        #endregion

        #region GetIdValue
        protected override object GetIdValue()
        {
            // CSLA uses this value as the object's identity, so two instances with the same _id
            // are treated as the same object.
            return _id;
        }
        #endregion

        #region Rules

        private void AddCustomRules()
        {
            // Min and max together give the inclusive range 1–30 for the due day. Months with
            // fewer days are handled later by clamping in LancarParaRecebimento.
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs("VencimentoDia", 1, "Vencimento deve estar entre 1 e 30"));
            ValidationRules.AddRule(CommonRules.IntegerMaxValue, new CommonRules.IntegerMaxValueRuleArgs("VencimentoDia", 30, "Vencimento deve estar entre 1 e 30"));
            // Requires ValorBruto to be at least 0.01, so zero and negative amounts leave the
            // object invalid.
            ValidationRules.AddRule(CommonRules.DecimalMinValue, new CommonRules.DecimalMinValueRuleArgs("ValorBruto", 0.01M, "Valor Bruto requerido"));
        }

        private void AddCommonRules()
        {
            // Descricao must be non-empty and at most 255 characters. Competencia must be
            // non-empty and at most 2 characters.
            ValidationRules.AddRule(CommonRules.StringRequired, "Descricao");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 255));
            ValidationRules.AddRule(CommonRules.StringRequired, "Competencia");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Competencia", 2));
        }

        protected override void AddInstanceBusinessRules()
        {
            // Instance rules, because they read this object's fields directly instead of using the
            // target argument.
            ValidationRules.AddInstanceRule(ContaControleIdDataRule, "ContaControleId");
            ValidationRules.AddInstanceRule(ContaControleDestinoIdDataRule, "ContaControleDestinoId");
        }

        private bool ContaControleIdDataRule(object target, RuleArgs e)
        {
            // Fails while no control account is chosen and puts the message into the broken-rule
            // description.
            if (_contaControleId == Guid.Empty)
            {
                e.Description = "A conta de controle deve ser informada";
                return false;
            }
            return true;
        }

        private bool ContaControleDestinoIdDataRule(object target, RuleArgs e)
        {
            // Same check for the destination account; it must also be filled before IsValid can be
            // true.
            if (_contaControleDestinoId == Guid.Empty)
            {
                e.Description = "A conta de destino deve ser informada";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Common rules are registered first, then the custom range and amount rules; both sets are
        /// per-type rules.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }
        #endregion

        #endregion

        #region Contructor

        /// <summary>
        /// Private so instances come only from New, Get or the data portal.
        /// </summary>
        private RecebimentoPeriodico()
        { /* require use of factory methods */ 
        }
        #endregion

        #region Factory Methods
        public static RecebimentoPeriodico New()
        {
            // Goes through DataPortal.Create, which runs DataPortal_Create to set the default
            // competence and check the rules.
            return DataPortal.Create<RecebimentoPeriodico>();
        }

        public static RecebimentoPeriodico Get(Guid id)
        {
            // Wraps the id in Criteria so the data portal routes the call to
            // DataPortal_Fetch(Criteria).
            return DataPortal.Fetch<RecebimentoPeriodico>(new Criteria(id));
        }

        public static void Delete(Guid id)
        {
            // Loads the object first so the delete goes through the normal save path. When HasData
            // is false nothing is deleted and no error is raised.
            RecebimentoPeriodico recebimentoPeriodico = RecebimentoPeriodico.Get(id);
            if (recebimentoPeriodico.HasData)
            {
                // Delete only marks the object. Save then runs DataPortal_DeleteSelf, and
                // ApplyEdit first closes any open edit level.
                recebimentoPeriodico.Delete();
                recebimentoPeriodico.ApplyEdit();
                recebimentoPeriodico.Save();
            }
        }

        public static bool CanGetObject()
        {
            // Each of these permission checks tests one role on the current CSLA user and does
            // nothing else.
            return ApplicationContext.User.IsInRole("Financeiro_RecebPeriodicoGet");
        }

        public static bool CanAddObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_RecebPeriodicoAdd");
        }

        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_RecebPeriodicoUpdate");
        }

        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_RecebPeriodicoDelete");
        }

        public static bool CanThrowRecebimento()
        {
            // Permission for launching a receivable through LancarParaRecebimento, which does not
            // call this check itself.
            return ApplicationContext.User.IsInRole("Financeiro_LancarRecebPeriodico");
        }

        public static bool CanEdicaoMultipla()
        {
            // Role check for editing several records at once; nothing else in this class uses it.
            return ApplicationContext.User.IsInRole("Financeiro_RecebPeriodico_EdicaoMultipla");
        }
        #endregion

        #region DataPortal methods

        #region Create
        /// <summary>
        /// RunLocal keeps creation on the client side; no database is opened here.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Takes the key of the first entry of the list returned for "M" as the default
            // competence. This fails if that list is empty.
            _competencia = CompetenciaListValue.Get("M")[0].Key;
            // Checking rules right away marks a new object invalid until Descricao, ValorBruto and
            // both accounts are filled.
            ValidationRules.CheckRules();
        }
        #endregion

        #region Fetch
        private void DataPortal_Fetch(Criteria criteria)
        {
            // The connection is opened in its own try so that connection failures surface as
            // DatabaseConnectionException, separate from reader errors.
            using (OtmSqlConnection conn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    conn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(conn.SqlConnection, ex);
                }
                // Runs inside the using block so the connection stays open while the reader is
                // consumed.
                ExecuteFetch(conn, criteria);
            }
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_RecebimentosPeriodicos_Get";

                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Records the connection string so a later DataPortal_Update reconnects to the
                    // same database.
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    // Runs after FetchObject so broken rules reflect the stored values, and before
                    // FetchChildren because no rule depends on the names.
                    ValidationRules.CheckRules();
                    // Resolves display names from the loaded ids; the reader argument is not read
                    // there.
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // If ReadData finds no row, the fields keep their initial values, including the
            // freshly generated _id.
            if (!ReadData(dr)) return;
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
                // The current field's EmptyIsMin setting (true) is passed so a NULL column gives
                // an empty date with the same behaviour as a new object.
                _ultimoLancamento = dr.GetSmartDate("UltimoLancamento", _ultimoLancamento.EmptyIsMin);
                _observacoes = dr.GetString("Observacoes");
                // Read through the indexer and cast directly, so a NULL version column makes the
                // cast produce null.
                _registroVersao = (byte[])dr["RegistroVersao"];
                _contaControleDestinoId = dr.GetGuid("ContaControleDestinoId");
            }
            catch (Exception ex)
            {
                // Any failure while reading a column is rethrown wrapped in DataReaderException,
                // with the original as the inner exception.
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
            // One name lookup per reference id; FetchObject reads only the ids.
            _contaNome = Conta.ObterNome(_contaControleId);
            _contaControleDestinoNome = Conta.ObterNome(_contaControleDestinoId);
            _documentoTipoNome = FinanceiroLibrary.Tabelas.DocumentosTipos.DocumentoTipo.ObterNome(_documentoTipo);
            _planoContaNome = PlanoConta.ObterNome(_planoContaId);
            _centroCustoNome = CentroCusto.ObterNome(_centroCustoId);
            _contatoNome = Contato.ObterNome(_contatoId);
            _contratoNome = Contrato.ObterNome(_contratoId);
        }
        #endregion

        #region Insert
        protected override void DataPortal_Insert()
        {
            // Insert always uses the principal connection; only a successful insert then sets
            // _databaseConnection.
            using (OtmSqlConnection conn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    conn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(conn.SqlConnection, ex);
                }
                // The row is inserted before UpdateChildren runs on the same open connection.
                ExecuteInsert(conn);
                UpdateChildren(conn);
            }
        }

        private void ExecuteInsert(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_RecebimentosPeriodicos_Add";

                AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                    // Only reached when the command succeeds, so a failed insert leaves
                    // _databaseConnection unchanged.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules throws in every branch, so control never falls through to
                    // read the version after a SQL error.
                    CheckDataBaseRules(ex);
                }

                // Reads the row version produced by the insert so the next update can send it
                // back.
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@ContaControleId", _contaControleId);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            // Each optional reference is sent as a typed NULL when empty. The type is given
            // explicitly because AddWithValue cannot infer it from DBNull.
            if (_documentoTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@DocumentoTipo", _documentoTipo);
            else
                cm.Parameters.Add("@DocumentoTipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            if (_planoContaId != Guid.Empty)
                cm.Parameters.AddWithValue("@PlanoContaId", _planoContaId);
            else
                cm.Parameters.Add("@PlanoContaId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            if (_centroCustoId != Guid.Empty)
                cm.Parameters.AddWithValue("@CentroCustoId", _centroCustoId);
            else
                cm.Parameters.Add("@CentroCustoId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            if (_contatoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContatoId", _contatoId);
            else
                cm.Parameters.Add("@ContatoId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            if (_contratoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContratoId", _contratoId);
            else
                cm.Parameters.Add("@ContratoId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@VencimentoDia", _vencimentoDia);
            cm.Parameters.AddWithValue("@ValorBruto", _valorBruto);
            cm.Parameters.AddWithValue("@Valor", _valor);
            cm.Parameters.AddWithValue("@ValorBrutoPrevisto", _valorBrutoPrevisto);
            cm.Parameters.AddWithValue("@ValorPrevisto", _valorPrevisto);
            cm.Parameters.AddWithValue("@Competencia", _competencia);
            // DBValue gives DBNull for an empty date, so a never-launched template is stored with
            // NULL.
            cm.Parameters.AddWithValue("@UltimoLancamento", _ultimoLancamento.DBValue);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            if (_contaControleDestinoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContaControleDestinoId", _contaControleDestinoId);
            else
                cm.Parameters.Add("@ContaControleDestinoId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;

            // Timestamp output parameter; the stored procedure fills it with the new row version.
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }
        #endregion

        #region Update
        protected override void DataPortal_Update()
        {
            // Uses the connection string saved by fetch or insert; unlike the other operations it
            // does not read CoreDatabase.PrincipalConnections.
            using (OtmSqlConnection conn = new OtmSqlConnection(_databaseConnection))
            {
                try
                {
                    conn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(conn.SqlConnection, ex);
                }
                // Skips the UPDATE when nothing changed but still calls UpdateChildren.
                if (base.IsDirty)
                    ExecuteUpdate(conn);

                UpdateChildren(conn);
            }
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_RecebimentosPeriodicos_Update";

                AddUpdateParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }

                // Replaces the version only after a successful update, since a SQL error has
                // already been rethrown.
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        private void AddUpdateParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@ContaControleId", _contaControleId);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            if (_documentoTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@DocumentoTipo", _documentoTipo);
            else
                cm.Parameters.Add("@DocumentoTipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            if (_planoContaId != Guid.Empty)
                cm.Parameters.AddWithValue("@PlanoContaId", _planoContaId);
            else
                cm.Parameters.Add("@PlanoContaId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            if (_centroCustoId != Guid.Empty)
                cm.Parameters.AddWithValue("@CentroCustoId", _centroCustoId);
            else
                cm.Parameters.Add("@CentroCustoId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            if (_contatoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContatoId", _contatoId);
            else
                cm.Parameters.Add("@ContatoId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            if (_contratoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContratoId", _contratoId);
            else
                cm.Parameters.Add("@ContratoId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@VencimentoDia", _vencimentoDia);
            cm.Parameters.AddWithValue("@ValorBruto", _valorBruto);
            cm.Parameters.AddWithValue("@Valor", _valor);
            cm.Parameters.AddWithValue("@ValorBrutoPrevisto", _valorBrutoPrevisto);
            cm.Parameters.AddWithValue("@ValorPrevisto", _valorPrevisto);
            cm.Parameters.AddWithValue("@Competencia", _competencia);
            cm.Parameters.AddWithValue("@UltimoLancamento", _ultimoLancamento.DBValue);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            // Sends the version held since the last fetch or save, and @NewRegistroVersao returns
            // the one produced by this update.
            cm.Parameters.AddWithValue("@RegistroVersao", _registroVersao);
            if (_contaControleDestinoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContaControleDestinoId", _contaControleDestinoId);
            else
                cm.Parameters.Add("@ContaControleDestinoId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;

            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {

        }
        #endregion

        #region DeleteSelf
        protected override void DataPortal_DeleteSelf()
        {
            // Deletes by this instance's _id through the same path as a criteria delete.
            DataPortal_Delete(new Criteria(_id));
        }
        #endregion

        #region Delete
        private void DataPortal_Delete(Criteria criteria)
        {
            // Opened separately from the fetch connection; a connection failure is wrapped as in
            // the other operations.
            using (OtmSqlConnection conn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    conn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(conn.SqlConnection, ex);
                }
                ExecuteDelete(conn, criteria);
            }
        }

        private void ExecuteDelete(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_RecebimentosPeriodicos_Delete";

                /* primary key */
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

        #region Métodos Auxiliares
        /// <summary>
        /// Turns SQL errors into DatabaseValidationException. Each foreign-key violation is found
        /// by its constraint name inside the message and mapped to its restriction text. Error
        /// number 50000, which SQL Server uses for RAISERROR with a message string, passes that
        /// message through unchanged. Any other SqlException is rethrown.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            // The centro de custo constraint is tested before the shorter Contas name, and each
            // name is a plain substring match on the message.
            if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Financeiro_CentrosCustos_CentroCustoId"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_CentrosCustos_Financeiro_RecebimentosPeriodicos);
            else if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contas"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Contas_Financeiro_RecebimentosPeriodicos);
            else if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contratos"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Contratos_Financeiro_RecebimentosPeriodicos);
            else if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Financeiro_DocumentosTipos"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_DocumentosTipos_Financeiro_RecebimentosPeriodicos);
            else if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Financeiro_PlanoContas"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_PlanoContas_Financeiro_RecebimentosPeriodicos);
            else if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Principal_Contatos"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_Contatos_Financeiro_RecebimentosPeriodicos);
            else if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);
            else
                throw ex;
        }
        #endregion
        #endregion

        #region Asynchronous Factory Methods

        #region TryGet
        /// <summary>
        /// Never throws for load failures: errors become a Mensagem through CatchGetBlock, and
        /// businessObject stays null in that case.
        /// </summary>
        public static Mensagem TryGet(Guid id, out RecebimentoPeriodico businessObject, bool verificarHasData)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = RecebimentoPeriodico.Get(id);
            }
            catch (Exception ex)
            {
                // Returns at once on failure; the HasData check below would otherwise dereference
                // a null object.
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }

            // With verificarHasData true, a missing row yields a "not found" message naming the
            // type, while businessObject still holds the empty instance.
            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new Mensagem(String.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            return mensagem;
        }

        public static Mensagem TryGet(Guid id, out RecebimentoPeriodico businessObject)
        {
            // Convenience overload that always checks HasData.
            return RecebimentoPeriodico.TryGet(id, out businessObject, true);
        }
        #endregion

        #region TryNew
        public static Mensagem TryNew(out RecebimentoPeriodico businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                // On failure CatchNewBlock fills the message and businessObject is left null.
                businessObject = RecebimentoPeriodico.New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }
            return mensagem;
        }
        #endregion

        #region TryDelete
        public static Mensagem TryDelete(Guid id)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                RecebimentoPeriodico.Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                // Builds the final text from mensagem.Exception, so this relies on
                // CatchDeleteBlock having set that exception.
                mensagem = new Mensagem(String.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }
            return mensagem;
        }
        #endregion

        #region TrySave
        public static Mensagem TrySave(ref RecebimentoPeriodico businessObject)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                // Null is detected by throwing and catching, and the message reports the stack
                // trace of that throw.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                mensagem = new Mensagem(String.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {
                // Invalid objects are not saved; the message lists the broken rules and the
                // caller's reference is left unchanged.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(String.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }
                // ApplyEdit closes any pending edit level before Save. Save returns a new instance
                // in CSLA, which is why the parameter is passed by ref and reassigned.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                // The save failure text is built from the exception that CatchSaveBlock stored in
                // the message.
                mensagem = new Mensagem(String.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }
            return mensagem;
        }
        #endregion

        #region LancarParaRecebimento
        /// <summary>
        /// Creates a credit Lancamento for the given year and month from a list item, then updates
        /// that template's UltimoLancamento inside one transaction.
        /// </summary>
        public static Mensagem LancarParaRecebimento(Int32 Ano, Int32 Mes, RecebimentoPeriodicoViewChildInfo item)
        {
            // First day of the target month; the due date and the competence date are both derived
            // from it. Invalid year or month values throw here.
            DateTime data = new DateTime(Ano, Mes, 1);
            Lancamento lancamento = Lancamento.New();
            lancamento.LancamentoTipo = LancamentoTipoEnum.Credito;
            lancamento.CentroCustoId = item.CentroCustoId;
            lancamento.ContaControleId = item.ContaControleId;
            lancamento.ContaControleDestinoId = item.ContaControleDestinoId;
            lancamento.ContatoId = item.ContatoId;
            lancamento.ContratoId = item.ContratoId;
            lancamento.DocumentoTipo = item.DocumentoTipo;
            lancamento.Descricao = item.Descricao;
            lancamento.DescricaoPadrao = false;
            lancamento.Observacoes = item.Observacoes;
            lancamento.PlanoContaId = item.PlanoContaId;
            lancamento.ValorBruto = item.ValorBruto;
            lancamento.ValorPrevisto = item.ValorPrevisto;
            // "MA" puts the competence in the month before. For Ano=2024, Mes=3: CompetenciaData =
            // 29/02/2024 and Referencia uses year 2024 and month 02.
            if (item.Competencia == "MA")
            {
                // Mês Anterior
                lancamento.CompetenciaData = data.AddDays(-1);
                // In a custom format, "/" is replaced by the current culture's date separator, so
                // Referencia follows the current culture.
                lancamento.Referencia = lancamento.CompetenciaData.Value.ToString("yyyy/MM");
            }
            else
            {
                // Mesmo Mês
                lancamento.CompetenciaData = data.AddMonths(1).AddDays(-1);
                lancamento.Referencia = data.ToString("yyyy/MM");
            }

            // Clamps the due day to the month length. For VencimentoDia=30 in Feb 2023: Min(30,
            // 28)=28, and 01/02 plus 27 days gives 28/02/2023.
            lancamento.Data = data.AddDays(Math.Min(item.VencimentoDia, DateTime.DaysInMonth(Ano, Mes)) - 1);

            // Disposing the scope without Complete rolls back, so the entry and the timestamp
            // update are kept or discarded together.
            using (var transacao = new System.Transactions.TransactionScope())
            {
                Mensagem mensagemLancamento = Lancamento.TrySave(ref lancamento);

                // If the entry cannot be saved, the method returns its message and the template is
                // not touched.
                if (!mensagemLancamento.Sucesso)
                {
                    return mensagemLancamento;
                }

                // Reloads the template by id instead of using the list item, so its current row
                // version is sent on save.
                RecebimentoPeriodico recebimentoPeriodico = RecebimentoPeriodico.Get(item.Id);
                // Records the launch moment, not the entry's due date; VerificarLancamentoPendente
                // compares this value with the current month.
                recebimentoPeriodico.UltimoLancamento = DateTime.Now;
                Mensagem mensagem = TrySave(ref recebimentoPeriodico);
                // Commits only when the template save also succeeds; a failed save rolls back the
                // entry created above.
                if (mensagem.Sucesso)
                    transacao.Complete();
                return mensagem;
            }
        }

        #endregion

        #region

        /// <summary>
        /// Returns true on the first template whose last launch falls before the first day of the
        /// current month. For example, on 15/03/2024 an item last launched on 28/02/2024 counts as
        /// pending. An empty list returns false.
        /// </summary>
        public static Boolean VerificarLancamentoPendente()
        {
            RecebimentoPeriodicoViewListInfo lista = RecebimentoPeriodicoViewListInfo.Get();

            foreach (RecebimentoPeriodicoViewChildInfo item in lista)
            {
                // Compares dates only; any launch on or after the 1st of this month counts as
                // done.
                if (item.UltimoLancamento.Date < new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1))
                    return true;
            }

            return false;
        }

        #endregion
        #endregion

        #region Serialization

        #region Criteria
        [Serializable()]
        private class Criteria
        {
            /// <summary>
            /// The only data the data portal needs to fetch or delete a row. The class is
            /// Serializable so it can be sent to a remote data portal.
            /// </summary>
            public Guid Id;
            public Criteria(Guid id)
            {
                Id = id;
            }
        }
        #endregion

        #endregion
    }
}
