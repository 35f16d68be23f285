/*
 * Represents a user of the financial module as a CSLA editable business object that holds the
 * user's fields, validates them, and loads, inserts, updates and deletes its row through stored
 * procedures. Callers get instances from the static factories New, Get and Delete, or from the Try
 * wrappers that turn exceptions into Mensagem results. The data portal then routes each call to
 * DataPortal_Create, Fetch, Insert, Update or DeleteSelf. Fetch and Insert store the connection
 * string in _databaseConnection, and Update opens that string, so an object must have been fetched
 * or inserted before it can be updated. Passwords are never read from the database and are cleared
 * on the instance each Save returns. RegistrarLogin combines Get and Save to record a login.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using Csla.Validation;
using CoreLibrary;
using Otimiza;
using OtimizaCoreSF;
using OtimizaCsla;
using Mensagens;
using PrincipalLibrary.Historicos;
using PrincipalLibrary;
using PrincipalLibrary.GruposGerenciais;

namespace FinanceiroLibrary.Usuarios
{
    [Serializable]
    public class Usuario : HistoricoBusinessBase<Usuario>
    {
        /// <summary>
        /// Connection string set by ExecuteFetch and ExecuteInsert. DataPortal_Update opens this
        /// string, while fetch, insert and delete open CoreDatabase.PrincipalConnections instead.
        /// </summary>
        private String _databaseConnection;

        #region Atributos

        [NotUndoable]
        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// Guid.Empty means nothing was chosen, and GrupoGerencialDataRule and PerfilDataRule
        /// report it as a broken rule.
        /// </summary>
        private Guid _grupoGerencialId = Guid.Empty;
        private Guid _perfil = Guid.Empty;
        /// <summary>
        /// Display-only name derived from _grupoGerencialId. It is refreshed by the
        /// GrupoGerencialId setter and by FetchChildren, and it is never written to the database.
        /// </summary>
        private String _grupoGerencialNome = String.Empty;
        private String _nome = String.Empty;
        private String _nomeCompleto = String.Empty;
        private String _email = String.Empty;
        /// <summary>
        /// Plain text typed by the user. FetchObject never fills _senha or _senhaConfirmacao, so
        /// both are empty on a fetched user.
        /// </summary>
        private String _senha = String.Empty;
        private String _senhaConfirmacao = String.Empty;
        private String _descricao = String.Empty;
        /// <summary>
        /// Both dates start at the time of construction. On insert, AddInsertParameters sends
        /// DateTime.Now as the creation date instead of this value.
        /// </summary>
        private SmartDate _dataCriacao = new SmartDate(DateTime.Now);
        private SmartDate _ultimaVisita = new SmartDate(DateTime.Now);
        private bool _ativo = true;
        /// <summary>
        /// Raised by one on each call to RegistrarLogin.
        /// </summary>
        private int _contadorLogin = 0;

        #endregion

        #region Propriedades

        /// <summary>
        /// Marks Id as the primary key and identity field for data-bound controls. The property is
        /// read-only, so only FetchObject can change the value after construction.
        /// </summary>
        [DataObjectField(true, true)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        [NotNotifyPropertyChange]
        public Guid GrupoGerencialId
        {
            get
            {
                return _grupoGerencialId;
            }
            set
            {
                // Assigning the same Guid does nothing. A different Guid, including Guid.Empty,
                // triggers an immediate call to GrupoGerencial.ObterNome, so each real change
                // costs one name lookup.
                if (!_grupoGerencialId.Equals(value))
                {
                    _grupoGerencialId = value;
                    _grupoGerencialNome = GrupoGerencial.ObterNome(_grupoGerencialId);
                    PropertyHasChanged("GrupoGerencialId");
                }
            }
        }

        [NotNotifyPropertyChange]
        public Guid Perfil
        {
            get
            {
                return _perfil;
            }
            set
            {
                if (!_perfil.Equals(value))
                {
                    _perfil = value;
                    PropertyHasChanged("Perfil");
                }
            }
        }

        [DisplayName("Grupo Gerencial")]
        public String GrupoGerencialNome
        {
            get { return _grupoGerencialNome; }
        }

        public String Nome
        {
            get
            {
                return _nome;
            }
            set
            {
                // A null value becomes empty and surrounding spaces are removed before the
                // comparison, so assigning " Ana " when the value is already "Ana" raises no
                // change. Every string setter in this class follows the same pattern.
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        [DisplayName("Nome Completo")]
        public String NomeCompleto
        {
            get
            {
                return _nomeCompleto;
            }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_nomeCompleto.Equals(value))
                {
                    _nomeCompleto = value;
                    PropertyHasChanged("NomeCompleto");
                }
            }
        }

        public String Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_email.Equals(value))
                {
                    _email = value;
                    PropertyHasChanged("Email");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String Senha
        {
            get
            {
                return _senha;
            }
            set
            {
                // Spaces at either end of a password are dropped before storage. The confirmation
                // setter trims the same way, so the two values can still compare equal.
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_senha.Equals(value))
                {
                    _senha = value;
                    PropertyHasChanged("Senha");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String SenhaConfirmacao
        {
            get
            {
                return _senhaConfirmacao;
            }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_senhaConfirmacao.Equals(value))
                {
                    _senhaConfirmacao = value;
                    PropertyHasChanged("SenhaConfirmacao");
                }
            }
        }

        [DisplayName("Descrição")]
        public String Descricao
        {
            get
            {
                return _descricao;
            }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        [DisplayName("Data Criação")]
        public DateTime DataCriacao
        {
            get
            {
                return _dataCriacao.Date;
            }
            set
            {
                // Only the DateTime value is compared. A change replaces the whole SmartDate and
                // notifies both the DateTime form and the string form, because both read
                // _dataCriacao.
                if (!_dataCriacao.Date.Equals(value))
                {
                    _dataCriacao = new SmartDate(value);
                    PropertyHasChanged("DataCriacaoString");
                    PropertyHasChanged("DataCriacao");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String DataCriacaoString
        {
            get
            {
                return _dataCriacao.Text;
            }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_dataCriacao.Equals(value))
                {
                    // Setting Text makes SmartDate parse the string into the same field that
                    // DataCriacao reads. Both property names are then notified so bound controls
                    // for either form refresh.
                    _dataCriacao.Text = value;
                    PropertyHasChanged("DataCriacaoString");
                    PropertyHasChanged("DataCriacao");
                }
            }
        }

        [DisplayName("Última Visita")]
        public DateTime UltimaVisita
        {
            get
            {
                return _ultimaVisita.Date;
            }
            set
            {
                if (!_ultimaVisita.Date.Equals(value))
                {
                    _ultimaVisita = new SmartDate(value);
                    PropertyHasChanged("UltimaVisitaString");
                    PropertyHasChanged("UltimaVisita");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String UltimaVisitaString
        {
            get
            {
                return _ultimaVisita.Text;
            }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_ultimaVisita.Equals(value))
                {
                    // Shares _ultimaVisita with UltimaVisita, so a string written here is what
                    // UltimaVisita returns and what is saved.
                    _ultimaVisita.Text = value;
                    PropertyHasChanged("UltimaVisitaString");
                    PropertyHasChanged("UltimaVisita");
                }
            }
        }

        public bool Ativo
        {
            get
            {
                return _ativo;
            }
            set
            {
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        [NotNotifyPropertyChange]
        public int ContadorLogin
        {
            get
            {
                return _contadorLogin;
            }
            set
            {
                if (!_contadorLogin.Equals(value))
                {
                    _contadorLogin = value;
                    PropertyHasChanged("ContadorLogin");
                }
            }
        }

        #endregion

        #region Metodos de Sobrecarga

        /// <summary>
        /// CSLA uses this value to identify the object.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        /// <summary>
        /// Contém regras de negócio adicionais
        /// </summary>
        private void AddCustomRules()
        { }

        /// <summary>
        /// Contém regras de negócio básicas
        /// </summary>
        private void AddCommonRules()
        {
            // Nome is required and limited to 32 characters, NomeCompleto is required and limited
            // to 64, Email and both password fields are optional with a limit of 64, and Descricao
            // is limited to 255. Lengths are measured after the setters trim.
            ValidationRules.AddRule(CommonRules.StringRequired, "Nome");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Nome", 32));

            ValidationRules.AddRule(CommonRules.StringRequired, "NomeCompleto");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NomeCompleto", 64));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Email", 64));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Senha", 64));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("SenhaConfirmacao", 64));
            // Links the two password fields so that a change to either one re-runs the other's
            // rules. Without this link, editing Senha after the confirmation would leave an
            // outdated mismatch result on SenhaConfirmacao.
            ValidationRules.AddDependantProperty("SenhaConfirmacao", "Senha", true);

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 255));

            // Both date strings are required, so clearing the text of either date makes the object
            // invalid.
            ValidationRules.AddRule(CommonRules.StringRequired, "DataCriacaoString");

            ValidationRules.AddRule(CommonRules.StringRequired, "UltimaVisitaString");
        }

        /// <summary>
        /// Adicionar regras de validação de negócios. Este método é invocado para um objeto em particular o seu construtor ser chamado.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }
        /// <summary>
        /// These rules read this object's fields directly and ignore the target argument. They
        /// cover the checks CommonRules cannot express: a password on new users, matching
        /// passwords, and the two required Guids.
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            ValidationRules.AddInstanceRule(SenhaValidationRule, "Senha");
            ValidationRules.AddInstanceRule(SenhaConfirmacaoValidationRule, "SenhaConfirmacao");
            ValidationRules.AddInstanceRule(GrupoGerencialDataRule, "GrupoGerencialId");
            ValidationRules.AddInstanceRule(PerfilDataRule, "Perfil");
        }

        private bool GrupoGerencialDataRule(object target, RuleArgs e)
        {
            if (_grupoGerencialId == Guid.Empty)
            {
                e.Description = "Informe o Grupo Gerencial";
                return false;
            }
            return true;
        }

        private bool PerfilDataRule(object target, RuleArgs e)
        {
            if (_perfil == Guid.Empty)
            {
                e.Description = "Informe o Perfil";
                return false;
            }
            return true;
        }

        private bool SenhaValidationRule(object target, RuleArgs e)
        {
            if (String.IsNullOrEmpty(Senha) && IsNew)
            {
                e.Description = "O campo Senha é de preenchimento obrigatório";
                return false;
            }
            return true;
        }

        private bool SenhaConfirmacaoValidationRule(object target, RuleArgs e)
        {
            // The comparison runs only when at least one field has text. Two empty fields pass;
            // "abc"/"abc" passes; "abc"/"" and ""/"x" fail.
            if (!String.IsNullOrEmpty(Senha) || !String.IsNullOrEmpty(SenhaConfirmacao))
            {
                if (Senha != SenhaConfirmacao)
                {
                    e.Description = "Os campos Senha e Confirmação de Senha não conferem.";
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Metodos de Autenticação Csla

        /// <summary>
        /// Each check asks the current CSLA principal about a fixed role name. The factories below
        /// do not call these checks themselves.
        /// </summary>
        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_UsuarioGet");
        }

        public static bool CanAddObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_UsuarioAdd");
        }

        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_UsuarioUpdate");
        }

        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_UsuarioDelete");
        }

        #endregion

        #region Construtor, factory methods

        private Usuario()
        { /* Utilizar métodos de factory, respeitando as regras de autenticação Csla.*/ }

        /// <summary>
        /// Retorna um novo objeto, que é adicionado ao banco de dados quando Update() é chamado.
        /// </summary>
        public static Usuario New()
        {
            // Ends in DataPortal_Create, so a fresh object starts with broken rules until Nome,
            // NomeCompleto, Senha, the group and the profile are filled in.
            return DataPortal.Create<Usuario>();
        }

        public static Usuario Get(Guid id)
        {
            return DataPortal.Fetch<Usuario>(new Criteria(id));
        }

        public static void Delete(Guid id)
        {
            // Loads the row first. When HasData reports no row, the method does nothing and raises
            // no error. Otherwise the object is marked deleted, its edit is applied and it is
            // saved, which the data portal routes to DataPortal_DeleteSelf.
            Usuario userBusinessObject = Usuario.Get(id);
            if (userBusinessObject.HasData)
            {
                userBusinessObject.Delete();
                userBusinessObject.ApplyEdit();
                userBusinessObject.Save();
            }
        }

        #endregion

        #region Criteria

        /// <summary>
        /// Serializable so the data portal can carry it to wherever the fetch or delete runs.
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

        #endregion

        #region Data Access - Create

        /// <summary>
        /// RunLocal keeps creation on the calling side because no database access is needed.
        /// CheckRules marks the still-empty required fields as broken.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        #endregion

        #region Data Access - Fetch

        private void DataPortal_Fetch(Criteria criteria)
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                // Wrapping an open failure in DatabaseConnectionException keeps connection errors
                // distinct from query errors. Insert, update and delete follow the same pattern.
                try
                { cn.Open(); }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Usuarios_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Stored only after the reader opens, so a failing query leaves the previous
                    // connection string in place.
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr); // Extrair um objeto proveniente do banco de dados (optional)
                    ValidationRules.CheckRules(); // valida antes da atribuição de eventos.
                    FetchChildren(dr); // Carrega objetos aninhados (optional)
                }
            }
        }

        /// <summary>
        /// Carrega as propriedades a partir do objeto SafeDataReader passado como parâmetro.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            // When ReadData returns false the method stops, and every field keeps its constructor
            // default, including the newly generated _id.
            if (!ReadData(dr)) return;

            try
            {
                // A read failure, such as a missing column or an unexpected type, is rethrown as
                // DataReaderException. Senha is not read here.
                _id = dr.GetGuid("Id");
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                _perfil = dr.GetGuid("Perfil");
                _nome = dr.GetString("Nome");
                _nomeCompleto = dr.GetString("NomeCompleto");
                _email = dr.GetString("Email");
                _descricao = dr.GetString("Descricao");
                // Passing each field's own EmptyIsMin keeps the meaning of an empty date unchanged
                // when the column is null.
                _dataCriacao = dr.GetSmartDate("DataCriacao", _dataCriacao.EmptyIsMin);
                _ultimaVisita = dr.GetSmartDate("UltimaVisita", _ultimaVisita.EmptyIsMin);
                _ativo = dr.GetBoolean("Ativo");
                _contadorLogin = dr.GetInt32("ContadorLogin");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        /// <summary>
        /// Percorre os objetos filhos a partir do objeto SafeDataReader passado como parâmetro
        /// </summary>
        private void FetchChildren(SafeDataReader dr)
        {
            // Needs _grupoGerencialId, so it must run after FetchObject has filled that field.
            _grupoGerencialNome = GrupoGerencial.ObterNome(_grupoGerencialId);
        }

        #endregion

        #region Data Access - Insert

        protected override void DataPortal_Insert()
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                { cn.Open(); }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                // Both steps share the open connection. UpdateChildren has an empty body.
                ExecuteInsert(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Usuarios_Add";
                AddInsertParameters(cm);
                try
                {
                    // The connection string is recorded only if the insert succeeds. A
                    // SqlException goes to CheckDataBaseRules, where every branch throws, so no
                    // database error is silently swallowed.
                    cm.ExecuteNonQuery();
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                { CheckDataBaseRules(ex); }
            }
        }

        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@Perfil", _perfil);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@NomeCompleto", _nomeCompleto);
            cm.Parameters.AddWithValue("@Email", _email);
            // Only the output of Cryptography.EncodePassword is sent, never the typed text.
            cm.Parameters.AddWithValue("@Senha", Cryptography.EncodePassword(_senha));
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            // The _dataCriacao field on this object is not updated to match, so it keeps its
            // construction time until the user is fetched again.
            cm.Parameters.AddWithValue("@DataCriacao", DateTime.Now); // Pega um novo valor para obj. inserido
            // DBValue turns an empty SmartDate into a database null.
            cm.Parameters.AddWithValue("@UltimaVisita", _ultimaVisita.DBValue);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@ContadorLogin", _contadorLogin);
        }

        #endregion

        #region Data Access - Update

        protected override void DataPortal_Update()
        {
            // Opens the connection string recorded by ExecuteFetch or ExecuteInsert rather than
            // CoreDatabase.PrincipalConnections.
            using (OtmSqlConnection cn = new OtmSqlConnection(_databaseConnection))
            {
                try
                { cn.Open(); }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                // A clean object skips the update command, but UpdateChildren still runs.
                if (IsDirty) { ExecuteUpdate(cn); }
                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Usuarios_Update";
                AddUpdateParameters(cm);
                try
                { cm.ExecuteNonQuery(); }
                catch (SqlException ex)
                { CheckDataBaseRules(ex); }
            }
        }

        private void AddUpdateParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@Perfil", _perfil);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@NomeCompleto", _nomeCompleto);
            cm.Parameters.AddWithValue("@Email", _email);

            // A user edited without retyping the password, or saved again after Save cleared it,
            // sends an empty string instead of an encoded value. How an empty @Senha is handled is
            // up to Financeiro_Usuarios_Update.
            if (!String.IsNullOrEmpty(_senha))
            {
                cm.Parameters.AddWithValue("@Senha", Cryptography.EncodePassword(_senha));
            }
            else
            {
                cm.Parameters.AddWithValue("@Senha", String.Empty);
            }

            cm.Parameters.AddWithValue("@Descricao", _descricao);
            // Unlike insert, the stored creation date is sent back unchanged.
            cm.Parameters.AddWithValue("@DataCriacao", _dataCriacao.DBValue);
            cm.Parameters.AddWithValue("@UltimaVisita", _ultimaVisita.DBValue);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@ContadorLogin", _contadorLogin);
        }

        #endregion

        #region Data Access - Update&Insert Child

        /// <summary>
        /// Extension point for nested objects, called after insert and after update.
        /// </summary>
        private void UpdateChildren(OtmSqlConnection cn)
        {
        }

        #endregion

        #region Data Access - Delete

        /// <summary>
        /// Auto-remoção do objeto, chamado pelo método Delete.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            // Reuses the criteria-based delete with this object's own Id.
            DataPortal_Delete(new Criteria(_id));
        }

        private void DataPortal_Delete(Criteria criteria)
        {
            // Opens CoreDatabase.PrincipalConnections rather than _databaseConnection.
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                { cn.Open(); }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteDelete(cn, criteria);
            }
        }

        private void ExecuteDelete(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Usuarios_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                try
                { cm.ExecuteNonQuery(); }
                catch (SqlException ex)
                { CheckDataBaseRules(ex); }
            }
        }

        #endregion

        #region Save (update & insert & delete&selfdelete) Override

        /// <summary>
        /// Deixa em branco os campos das senhas no BusinessObject onde temos acesso a ele.
        /// Opcional, é um detalhe visual que não prejudica metodos de negócio que utilizam este BO.
        /// </summary>
        public override Usuario Save()
        {
            // Callers should keep the instance base.Save returns, and the passwords are cleared on
            // that instance. Because both fields are then empty, saving the same object again
            // sends an empty @Senha.
            Usuario saved = base.Save();

            //Limpa os campos por detalhe visual.
            saved._senha = String.Empty;
            saved._senhaConfirmacao = String.Empty;

            return saved;
        }

        #endregion

        #region Tratamento de Desvios

        /// <summary>
        /// Maps SQL errors to DatabaseValidationException by searching the message for constraint
        /// names. A duplicate on IX_Usuarios_Nome reports the Nome value, and the appearance-table
        /// foreign key reports a fixed message. Error number 50000, which SQL Server assigns to
        /// RAISERROR with a text message, passes that text through. Any other SqlException is
        /// rethrown.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            if (ex.Message.Contains("IX_Usuarios_Nome"))
            {
                throw new DatabaseValidationException(String.Format(MensagemRestricao.IX_Usuarios_Nome, _nome));
            }
            else if (ex.Message.Contains("FK_Financeiro_UsuariosAparencia_Financeiro_Usuarios"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_UsuariosAparencia_Financeiro_Usuarios);
            }
            else if (ex.Number == 50000)
            {
                throw new DatabaseValidationException(ex.Message);
            }
            else throw ex;
        }

        #endregion

        #region TryFunctions

        public static Mensagem TryGet(Guid id, out Usuario businessObject, bool verificarHasData)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;

            try
            {
                // A failed fetch is handed to CatchGetBlock, which fills msg, and businessObject
                // stays null.
                businessObject = Usuario.Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
                return msg;
            }

            // When no row was found, the empty object is still returned through businessObject,
            // together with a not-found message that names the type.
            if (verificarHasData && !businessObject.HasData)
            {
                msg = new Mensagem(String.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return msg;
            }

            return msg;
        }

        public static Mensagem TryGet(Guid id, out Usuario businessObject)
        {
            // The short overload always checks HasData.
            return TryGet(id, out businessObject, true);
        }

        public static Mensagem TryNew(out Usuario businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;

            try
            {
                // On failure, businessObject stays null and msg holds what CatchNewBlock recorded.
                // On success, msg is the empty Mensagem created at the start.
                businessObject = Usuario.New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref msg);
            }
            return msg;
        }

        public static Mensagem TryDelete(Guid id)
        {
            Mensagem msg = new Mensagem();

            try
            {
                Usuario.Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref msg);
                // Replaces what CatchDeleteBlock produced with a FalhaAoExcluir message built from
                // msg.Exception, so that block has to leave Exception set.
                msg = new Mensagem(String.Format(MensagemErro.FalhaAoExcluir, msg.Exception.Message));
            }
            return msg;
        }

        public static Mensagem TrySave(ref Usuario businessObject)
        {
            Mensagem msg = new Mensagem();

            try
            {
                // Throwing and catching its own ArgumentNullException lets the returned message
                // include a stack trace.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                msg = new Mensagem(String.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return msg;
            }

            try
            {
                // An invalid object is not saved. The message lists the broken rules, for example
                // a missing Nome or passwords that do not match.
                if (!businessObject.IsValid)
                {
                    msg = new Mensagem(String.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return msg;
                }

                // ApplyEdit commits any pending edit level before saving. Assigning the result to
                // the ref parameter gives the caller the saved instance with its passwords
                // cleared, and if Save throws, the caller keeps the original object.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref msg);
                msg = new Mensagem(String.Format(MensagemErro.FalhaAoSalvar, msg.Exception.Message));
            }

            return msg;
        }

        #endregion

        /// <summary>
        /// Records a login for an existing user and silently ignores an unknown id. Unlike the Try
        /// methods, it lets exceptions propagate.
        /// </summary>
        public static void RegistrarLogin(Guid id)
        {
            var usuario = Get(id);
            if (!usuario.HasData)
                return;

            usuario.UltimaVisita = DateTime.Now;
            // Going through the setter marks the object as changed, so DataPortal_Update runs
            // ExecuteUpdate. For example, a count of 4 is saved as 5. Since a fetch leaves Senha
            // empty, this update sends an empty @Senha.
            usuario.ContadorLogin++;

            usuario.Save();
        }

    }
}
