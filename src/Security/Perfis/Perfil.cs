/*
 * Perfil is an editable profile record (name, observation, active flag, administrator flag) kept
 * through the CSLA data portal and stored procedures. The static factories hand off to DataPortal,
 * which calls the matching DataPortal_* method. Each of those opens an OtmSqlConnection, wraps an
 * open failure in DatabaseConnectionException and passes the open connection to an Execute* helper
 * that runs one procedure. Fetch and Insert store the connection string in _databaseConnection,
 * and Update reopens that string, so an object is fetched or inserted before it is ever updated.
 * The Try* methods wrap the factories and Save, returning a Mensagem instead of throwing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Validation;
using FinanceiroLibrary;
using System.Data.SqlClient;
using Otimiza;
using OtimizaCoreSF;
using OtimizaCsla;
using CoreLibrary;
using PrincipalLibrary;
using PrincipalLibrary.Historicos;

namespace FinanceiroLibrary.Security.Perfis
{
    [Serializable()]
    public class Perfil : HistoricoBusinessBase<Perfil>
    {
        #region Business Methods

        /// <summary>
        /// Connection string stored after a successful fetch or insert. DataPortal_Update opens
        /// this string instead of CoreDatabase.PrincipalConnections, so edits go back through the
        /// connection the row was read from or written with.
        /// </summary>
        private string _databaseConnection;

        /// <summary>
        /// A chave primária do objeto
        /// </summary>
        /// <value>Guid.</value>
        [System.ComponentModel.DataObjectField(true, false)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            // Starts as a new Guid from the field initializer and is replaced only by FetchObject.
            // A new object therefore already has its key when AddInsertParameters sends it as @Id.
            get { return _id; }
        }

        /// <summary>
        /// Nome do Perfil
        /// </summary>
        public string Nome 
        { 
            get { return _nome; }
            set { 
                // Null becomes empty and the text is trimmed before comparing. Setting "  Gestor "
                // on an object named "Gestor" changes nothing and does not mark it dirty;
                // PropertyHasChanged runs only on a real change.
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        /// <summary>
        /// Uma observação a respeito do Perfil
        /// </summary>
        [DisplayName("Observação")]
        public string Observacao 
        { 
            get { return _observacao; }
            set
            {
                // Same normalization as Nome. An empty observation is later written as NULL by the
                // insert and update parameter builders.
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!_observacao.Equals(value))
                {
                    _observacao = value;
                    PropertyHasChanged("Observacao");
                }
            }
        }

        /// <summary>
        /// Verdadeiro caso esse Perfil possa ser associado a um usuário, falso caso contrário.
        /// </summary>
        public bool Ativo 
        {
            get { return _ativo; }
            set
            {
                // Assigning the current value raises no change notification, so IsDirty stays as
                // it was.
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        /// <summary>
        /// False for new objects; FetchObject overwrites it from the Administrador column.
        /// PerfilListValue hides profiles with this flag from callers that are not administrators.
        /// </summary>
        private bool _administrador = false;
        public bool Administrador
        {
            get { return _administrador; }
            set
            {
                if (!_administrador.Equals(value))
                {
                    _administrador = value;
                    PropertyHasChanged("Administrador");
                }
            }
        }

        /// <summary>
        /// Retorna um valor que identifica o objeto
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion // Business Methods

        #region Validation Rules

        /// <summary>
        /// Adiciona regras de autorizações no objeto
        /// </summary>
        private void AddCustomRules()
        {
        }

        /// <summary>
        /// Adiciona regras de validação de propriedades
        /// </summary>
        private void AddCommonRules()
        {
            // Because the setters trim first, a name made only of spaces becomes empty and breaks
            // the required rule. A 21-character name breaks the 20-character limit, and Observacao
            // is capped at 2000.
            ValidationRules.AddRule(CommonRules.StringRequired, "Nome");
            ValidationRules.AddRule(CommonRules.StringMaxLength,
              new CommonRules.MaxLengthRuleArgs("Nome", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength,
              new CommonRules.MaxLengthRuleArgs("Observacao", 2000));
        }

        /// <summary>
        /// Adiciona regras de validação
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion // Validation Rules

        #region Authorization Rules

        /// <summary>
        /// Pode retornar objeto?
        /// </summary>
        public static bool CanGetObject()
        {
            // Each Can* method asks only whether the current CSLA user holds one named role. The
            // factories in this class do not consult them, so callers check before acting.
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PerfilViewGroup");
        }

        /// <summary>
        /// Pode adicionar objeto?
        /// </summary>
        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PerfilAddGroup");
        }

        /// <summary>
        /// Pode editar objeto?
        /// </summary>
        public static bool CanEditObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PerfilEditGroup");
        }

        public static bool CanGetPermissoes()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PermissoesGet");
        }

        public static bool CanEditPermissoes()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PermissoesUpdate");
        }

        public static bool CanConfigBancodeDados()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_ConfigBancoDeDados");
        }

        #endregion // Authorization Rules

        #region Factory Methods

        /// <summary>
        /// Cria um objeto Perfil.
        /// </summary>
        /// <returns>A reference to the created <see cref="Perfil"/> object.</returns>
        public static Perfil New()
        {
            // Ends in DataPortal_Create, which runs locally and only checks rules.
            return Csla.DataPortal.Create<Perfil>();
        }

        /// <summary>
        /// Busca um objeto Perfil dada sua chave.
        /// </summary>
        /// <returns>A reference to the fetched <see cref="Perfil"/> object.</returns>
        public static Perfil Get(Guid id)
        {
            // Ends in DataPortal_Fetch. When no row has this id, FetchObject raises
            // RowNotFoundException.
            return Csla.DataPortal.Fetch<Perfil>(new Criteria(id));
        }

        /// <summary>
        /// Apaga o objeto Perfil dada sua chave.
        /// </summary>
        /// <returns>Número de registros apagados com essa chave.</returns>
        public static int Delete(Guid id)
        {
            // The criteria carries the id in and the affected row count out. ExecuteDelete stores
            // ExecuteNonQuery's result in RowCount, so the caller gets the count the procedure
            // reports, for example 1 when one row was removed.
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Protected so instances come from the factories and the data portal rather than from
        /// direct construction.
        /// </summary>
        protected Perfil()
        {
        }

        #endregion

        #region Data Access

        #region Data Access - Create
        // Creates new object
        private Guid _id = Guid.NewGuid();
        private string _nome = string.Empty;
        private string _observacao = string.Empty;
        /// <summary>
        /// New profiles start active.
        /// </summary>
        private bool _ativo = true;

        /// <summary>
        /// RunLocal keeps creation on the client with no database work. The rule check makes a new
        /// object with an empty Nome report IsValid false until a name is set.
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
            // Reads through the principal connections, since this instance has no stored
            // connection string yet.
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                // Runs while the connection is still open inside this using block; the connection
                // is disposed when ExecuteFetch returns or throws.
                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Perfis_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Stored here so that a later Save of this fetched object updates through the
                    // same connection string.
                    _databaseConnection = cn.ConnectionString; 
                    FetchObject(dr);
                    // Rules are checked after loading so that the broken-rule list reflects the
                    // stored values. For example, a stored name longer than 20 characters makes
                    // the fetched object invalid.
                    ValidationRules.CheckRules();
                    FetchChildren(dr);
                    return;
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            
            // Only the first row is read; an empty result means no profile has this id.
            if (!dr.Read())
            {
                throw new RowNotFoundException();
            }

            try
            {
                _id = dr.GetGuid("Id");
                _nome = dr.GetString("Nome");
                _observacao = dr.GetString("Observacao");
                _ativo = dr.GetBoolean("Ativo");
                _administrador = dr.GetBoolean("Administrador");
            }
            catch (Exception ex)
            {
                // Any column read failure, such as a missing column or a wrong type, is rethrown
                // wrapped in DataReaderException.
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion

        #region Data Access - Insert
        // Called when writing a new object to the database
        protected override void DataPortal_Insert()
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                // The insert and then the children update run on the same open connection.
                ExecuteInsert(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(OtmSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Perfis_Add";
                AddInsertParameters(cm);
                try 
                { 
                    cm.ExecuteNonQuery();
                    // Set only after the insert command succeeds; a failed insert never reaches
                    // this line.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex) 
                {
                    // CheckDataBaseRules throws in every case, so a SqlException here never ends
                    // as a silent success.
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Nome", _nome);
            // A non-empty observation is sent as its text. An empty one is sent as NULL typed
            // VarChar with size -1 (varchar(max)). For example, "" becomes NULL and "ver nota"
            // stays "ver nota".
            if (_observacao.Length > 0) { cm.Parameters.AddWithValue("@Observacao", _observacao); }
            else { cm.Parameters.Add("@Observacao", SqlDbType.VarChar, -1).Value = DBNull.Value; }
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Administrador", _administrador);
        }
        #endregion

        #region Data Access - Update
        // Called when updating an existing object in the database
        protected override void DataPortal_Update()
        {
            // Opens the connection string stored by ExecuteFetch or ExecuteInsert.
            using (var cn = new OtmSqlConnection(_databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                // When no property changed, the update procedure is skipped, but UpdateChildren
                // still runs.
                if (base.IsDirty)
                {
                    ExecuteUpdate(cn);
                }
                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Perfis_Update";
                AddUpdateParameters(cm);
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

        private void AddUpdateParameters(OtmSqlCommand cm)
        {
            // Sends every field, not only the changed ones, keyed by @Id; the observation gets the
            // same empty-to-NULL rule as the insert.
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Nome", _nome);
            if (_observacao.Length > 0) { cm.Parameters.AddWithValue("@Observacao", _observacao); }
            else { cm.Parameters.Add("@Observacao", SqlDbType.VarChar, -1).Value = DBNull.Value; }
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Administrador", _administrador);
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {
        }
        #endregion

        #region Data Access - Delete
        // Called when self deleting the object from the database
        protected override void DataPortal_DeleteSelf()
        {
            // Self-deletion goes down the same criteria path using this object's own key, and the
            // resulting RowCount is discarded.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            // Deletion uses the principal connections rather than _databaseConnection.
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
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

        private void ExecuteDelete(OtmSqlConnection cn, DeleteCriteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Perfis_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try 
                {
                    // Writing RowCount onto the criteria is how the delete result reaches the
                    // static Delete method.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex) 
                {
                    CheckDataBaseRules(ex);
                }
            }
        }
        #endregion
        #endregion
        #region Save
        public override Perfil Save()
        {
            // Save can return a different instance from this one. Callers must keep the returned
            // reference, as TrySave does through its ref parameter.
            return base.Save();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Envia uma mensagem específica caso detecte uma trigger de validação na base de dados.
        /// </summary>
        /// <param name="ex">The exception.</param>
        private void CheckDataBaseRules(SqlException ex)
        {
            // SQL Server gives number 50000 to errors raised with an ad hoc message through
            // RAISERROR. Those become DatabaseValidationException with the same text, and any
            // other SqlException is rethrown.
            if (ex.Number == 50000)
                throw new Csla.DatabaseValidationException(ex.Message);
            else
                throw ex;
        }

        #endregion  // Private Methods

        #region Operações

        /// <summary>
        /// Never throws for a failed fetch: the handler block fills mensagem and businessObject
        /// stays null, so callers test both the message and the out value.
        /// </summary>
        public static Mensagem TryGet(Guid id, out Perfil businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static Mensagem TryNew(out Perfil businessObject)
        {
            businessObject = null;
            var mensagem = new Mensagem();
            try
            {
                businessObject = Perfil.New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }
            return mensagem;

        }

        /// <summary>
        /// The parameter is ref so the caller's variable receives the instance that Save returns.
        /// </summary>
        public static Mensagem TrySave(ref Perfil businessObject)
        {
            var mensagem = new Mensagem();
            try
            {
                if(businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch(Exception ex)
            {
                // A null argument returns at once with a message built from the stack trace; the
                // handler blocks are not used.
                mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }
            try
            {
                // Invalid objects are not sent to the database. The message lists the broken
                // rules, for example the Nome required rule when the name is empty.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }
                // ApplyEdit commits any pending edit level before saving.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();

            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                // Replaces the handler's message with a save-failure message built from the
                // Exception that mensagem holds once the handler has run.
                mensagem = new Mensagem(string.Format(Mensagens.MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;

        }
        #endregion

        #region Criteria

        /// <summary>
        /// Serializable so the data portal can carry the criteria to the server side.
        /// </summary>
        [Serializable()]
        protected class DeleteCriteria
        {
            public Guid Id;
            /// <summary>
            /// Filled by ExecuteDelete and read back by the static Delete.
            /// </summary>
            public int RowCount;
            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
        }

        [Serializable()]
        protected class Criteria
        {
            public Guid Id;
            public Criteria(Guid id)
            {
                Id = id;
            }
        }

        #endregion
    }

}
