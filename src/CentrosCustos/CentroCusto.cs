/*
 * Loads, edits, saves and deletes one cost-centre record as a CSLA editable business object, using
 * stored procedures. The static factories go through DataPortal, which calls DataPortal_Create,
 * DataPortal_Fetch, DataPortal_Insert, DataPortal_Update or DataPortal_DeleteSelf. Fetch copies
 * one reader row into the private fields. Insert and update send those fields as parameters and
 * keep the new row version from an output parameter. SQL errors from writes and deletes pass
 * through CheckDataBaseRules, which turns known foreign-key names and error 50000 into
 * DatabaseValidationException, and the Try* wrappers turn exceptions into a returned Mensagem. An
 * update opens the connection string saved by an earlier fetch or insert, so an object must go
 * through one of those before it can be updated.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using Csla.Core;
using Csla.Validation;
using CoreLibrary;
using Mensagens;
using OtimizaCoreSF;
using PrincipalLibrary.Historicos;

namespace FinanceiroLibrary.CentrosCustos
{
    [global::System.Serializable]
    public class CentroCusto : HistoricoBusinessBase<CentroCusto>
    {
        #region Business Properties and Methods

        #region Properties

        /// <summary>
        /// Read-only; the value comes from the _id initialiser or from the fetched row.
        /// </summary>
        [global::System.ComponentModel.DataObjectField(true, true)]
        [OtimizaCsla.NotNotifyPropertyChange]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        public string Nome
        {
            get { return _nome; }
            // Null becomes empty and the value is trimmed before comparing, so a whitespace-only
            // name is stored as "" and fails the StringRequired rule. Setting " ABC " stores
            // "ABC", and setting "ABC " again afterwards does not mark the object dirty.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        [DisplayName("Código")]
        public string Codigo
        {
            get { return _codigo; }
            // Same normalisation as Nome: null becomes "", the value is trimmed, and
            // PropertyHasChanged runs only when the stored value really changes.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_codigo.Equals(value))
                {
                    _codigo = value;
                    PropertyHasChanged("Codigo");
                }
            }
        }

        [DisplayName("Descrição")]
        public string Descricao
        {
            get { return _descricao; }
            // Same null-to-empty and trim handling as Nome; an empty description is allowed
            // because only a max-length rule applies to it.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        [OtimizaCsla.NotNotifyPropertyChange]
        public int Ordem
        {
            get { return _ordem; }
            // PropertyHasChanged runs only when the value differs, so assigning the current value
            // leaves IsDirty unchanged.
            set
            {
                if (!_ordem.Equals(value))
                {
                    _ordem = value;
                    PropertyHasChanged("Ordem");
                }
            }
        }

        [OtimizaCsla.NotNotifyPropertyChange]
        [DisplayName("Nível")]
        public int Nivel
        {
            get { return _nivel; }
            set
            {
                if (!_nivel.Equals(value))
                {
                    _nivel = value;
                    PropertyHasChanged("Nivel");
                }
            }
        }

        [OtimizaCsla.NotNotifyPropertyChange]
        public Guid ParentId
        {
            get { return _parentId; }
            // Guid.Empty means no parent; insert and update then send @ParentId as a typed NULL
            // instead of the empty Guid.
            set
            {
                if (!_parentId.Equals(value))
                {
                    _parentId = value;
                    PropertyHasChanged("ParentId");
                }
            }
        }

        [DisplayName("Ativo")]
        public bool Ativo
        {
            get { return _ativo; }
            set
            {
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        [OtimizaCsla.NotNotifyPropertyChange]
        public byte[] RegistroVersao
        {
            get
            {
                return _registroVersao;
            }
        }
    
        #endregion

        /// <summary>
        /// Returns _id as the identity value that the base class uses for this object.
        /// </summary>
        protected override object GetIdValue() { return _id; }

        #region Validation Rules

        protected override void AddBusinessRules() 
        {
            AddCommonRules();
            AddCustomRules();
        }

        private void AddCustomRules() { }

        /// <summary>
        /// Nome and Codigo are required with limits of 50 and 20 characters; Descricao is optional
        /// with a limit of 255. Because the setters trim, these lengths apply to the trimmed text.
        /// </summary>
        private void AddCommonRules()
        {
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringRequired, "Nome");
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Nome", 50));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringRequired, "Codigo");
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Codigo", 20));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Descricao", 255));
        }

        #endregion

        #region Authorization Rules

        /// <summary>
        /// Each check asks whether the current CSLA user is in one fixed role; nothing in this
        /// class calls these checks before data access.
        /// </summary>
        public static bool CanGetObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_CentroCustoGet");
        }

        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_CentroCustoAdd");
        }

        public static bool CanUpdateObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_CentroCustoUpdate");
        }

        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_CentroCustoDelete");
        }

        #endregion

        #endregion

        #region Factory Methods

        /// <summary>
        /// Private, so instances come only from the DataPortal factories below.
        /// </summary>
        private CentroCusto() { /* Require use of factory methods */ }

        public static CentroCusto New()
        {
            return DataPortal.Create<CentroCusto>();
        }

        /// <summary>
        /// The Criteria carries only the Id; DataPortal routes it to DataPortal_Fetch.
        /// </summary>
        public static CentroCusto Get(Guid id)
        {
            return DataPortal.Fetch<CentroCusto>(new Criteria(id));
        }

        /// <summary>
        /// Loads the record first and deletes it only if the fetch found data; an unknown id
        /// returns without error. Save on an object marked for deletion reaches
        /// DataPortal_DeleteSelf.
        /// </summary>
        public static void Delete(Guid id)
        {
            CentroCusto objeto = CentroCusto.Get(id);
            if (objeto.HasData)
            {
                objeto.Delete();
                objeto.ApplyEdit();
                objeto.Save();
            }
        }

        #endregion

        #region Childs

        #endregion

        #region Data Access

        #region DataPortal_Create

        [NotUndoable]
        private Guid _id = Guid.NewGuid();
        private string _nome = string.Empty;
        private string _codigo = string.Empty;
        private string _descricao = string.Empty;
        /// <summary>
        /// New cost centres start active.
        /// </summary>
        private bool _ativo = true;

        [NotUndoable]
        private Guid _parentId = Guid.Empty;
        private int _ordem;
        private int _nivel;
        /// <summary>
        /// Set by fetch and by a successful insert; DataPortal_Update opens this connection string.
        /// </summary>
        private string _databaseConnection;
        private byte[] _registroVersao;
    
        /// <summary>
        /// RunLocal keeps creation on the client. CheckRules runs here, so a new object is invalid
        /// until Nome and Codigo are filled.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        #endregion

        #region DataPortal_Fetch

        /// <summary>
        /// Serializable so it can cross the data portal to DataPortal_Fetch or DataPortal_Delete.
        /// </summary>
        [global::System.Serializable]
        private class Criteria
        {
            public Guid Id;
            public Criteria(Guid id)
            {
                Id = id;
            }
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            // A failure to open is wrapped in DatabaseConnectionException together with the
            // underlying SqlConnection.
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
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

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_CentrosCustos_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                { 
                    // FetchObject runs before CheckRules so the rules evaluate the loaded values
                    // rather than the defaults.
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    ValidationRules.CheckRules();
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // If ReadData returns false, the fields keep their initial values, including the
            // random _id, and the method returns without error.
            if (!ReadData(dr)) return;

            try
            {
                _id = dr.GetGuid("Id");
                _nome = dr.GetString("Nome");
                _codigo = dr.GetString("Codigo");
                _descricao = dr.GetString("Descricao");
                _ordem = dr.GetInt32("Ordem");
                _nivel = dr.GetInt32("Nivel");
                _parentId = dr.GetGuid("ParentId");
                _ativo = dr.GetBoolean("Ativo");
                // Read through the indexer and cast directly to byte[], unlike the typed getters
                // above.
                _registroVersao = (byte[])dr["RegistroVersao"];
            }
            catch (Exception ex)
            {
                // Any read or cast failure is wrapped in DataReaderException.
                throw new DataReaderException(ex);
            }
        }
        private void FetchChildren(SafeDataReader dr)
        {
        }
    
        #endregion

        #region DataPortal_Insert

        /// <summary>
        /// Inserts always use PrincipalConnections; UpdateChildren runs after the row is written.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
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

        private void ExecuteInsert(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_CentrosCustos_Add";
                AddInsertParameters(cm);
                try
                {
                    // The connection string is saved only when the procedure succeeds.
                    cm.ExecuteNonQuery();
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules throws on every path, so the next line runs only after a
                    // successful insert.
                    CheckDataBaseRules(ex);
                }
                // Stores the timestamp the procedure returns, so a later update sends the current
                // version.
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@Codigo", _codigo);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            cm.Parameters.AddWithValue("@Ordem", _ordem);
            cm.Parameters.AddWithValue("@Nivel", _nivel);
            if (_parentId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@ParentId", _parentId);
            }
            else
            {
                // A NULL is added with an explicit UniqueIdentifier type because AddWithValue with
                // DBNull carries no SQL type.
                cm.Parameters.Add("@ParentId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            // Output parameter that receives the row's new timestamp from the procedure.
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }
    
        #endregion

        #region DataPortal_Update

        protected override void DataPortal_Update()
        {
            // Uses the connection string saved at fetch or insert, not PrincipalConnections.
            using (OtmSqlConnection cn = new OtmSqlConnection(_databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                // The update procedure runs only when something changed; UpdateChildren runs
                // either way.
                if (base.IsDirty)
                {
                    ExecuteUpdate(cn);
                }
                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_CentrosCustos_Update";
                AddUpdateParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    // Always throws, so a failed update leaves _registroVersao unchanged.
                    CheckDataBaseRules(ex);
                }
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        private void AddUpdateParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@Codigo", _codigo);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            cm.Parameters.AddWithValue("@Ordem", _ordem);
            cm.Parameters.AddWithValue("@Nivel", _nivel);
            if (_parentId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@ParentId", _parentId);
            }
            else
            {
                cm.Parameters.Add("@ParentId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            // Sends the version read at fetch or at the last save, next to the output parameter
            // that receives the new one.
            cm.Parameters.AddWithValue("@RegistroVersao", _registroVersao);
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {
        }
    
        #endregion

        #region DataPortal_DeleteSelf

        /// <summary>
        /// Deletes by this object's own _id through the same path as a delete by criteria.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new Criteria(_id));
        }
    
        #endregion

        #region DataPortal_Delete

        private void DataPortal_Delete(Criteria criteria)
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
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
        private void ExecuteDelete(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_CentrosCustos_Delete";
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

        /// <summary>
        /// Compares the error text against foreign-key constraint names to choose a user-facing
        /// restriction message. Error number 50000 is SQL Server's number for a RAISERROR with a
        /// custom message, so that text is passed through as a validation message. Any other
        /// SqlException is rethrown, which means every path throws.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            if (ex.Message.Contains("FK_Financeiro_Contratos_Financeiro_CentrosCustos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Contratos_Financeiro_CentrosCustos);
            }
            else if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Financeiro_CentrosCustos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_PagamentosPeriodicos_Financeiro_CentrosCustos);
            }
            else if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Financeiro_CentrosCustos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_RecebimentosPeriodicos_Financeiro_CentrosCustos);
            }
            else if (ex.Message.Contains("FK_Financeiro_Transferencias_Financeiro_CentrosCustos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Transferencias_Financeiro_CentrosCustos);
            }
            else if (ex.Message.Contains("FK_Financeiro_ConciliacaoCriacaoLancamentos_Financeiro_CentrosCustos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Financeiro_CentrosCustos_ConciliacaoCriacaoLancamentos);
            }
            else if (ex.Number == 50000)
            {
                throw new DatabaseValidationException(ex.Message);
            }
            else
            {
                throw ex;
            }
        }

        #endregion
    
        #endregion

        #region TryMethods

        /// <summary>
        /// Returns a Mensagem instead of throwing. On a fetch exception CatchGetBlock fills the
        /// message and businessObject stays null. With verificarHasData, a missing record yields a
        /// RegistroNaoEncontrado message formatted with "CentroCusto", and businessObject still
        /// points to the empty object that was fetched.
        /// </summary>
        public static Mensagem TryGet(Guid id, out CentroCusto businessObject, bool verificarHasData)
        {
            Mensagem msgNegocio = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msgNegocio);
                return msgNegocio;
            }
            if (verificarHasData)
            {
                if (!businessObject.HasData)
                {
                    msgNegocio = new Mensagem(
                          string.Format(
                              MensagemErroSF.RegistroNaoEncontrado,
                              businessObject.GetType().Name)
                          );
                    return msgNegocio;
                }
            }
            return msgNegocio;
        }

        /// <summary>
        /// Same as the three-argument overload with verificarHasData set to true, so a missing
        /// record is reported as a message.
        /// </summary>
        public static Mensagem TryGet(Guid id, out CentroCusto businessObject)
        {
            return TryGet(id, out businessObject, true);
        }
        /// <summary>
        /// On failure CatchNewBlock fills the message and businessObject stays null.
        /// </summary>
        public static Mensagem TryNew(out CentroCusto businessObject)
        {
            Mensagem msgNegocio = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref msgNegocio);
            }
            return msgNegocio;
        }
        /// <summary>
        /// A missing id is not an error, because Delete returns quietly when there is no data.
        /// </summary>
        public static Mensagem TryDelete(Guid id)
        {
            Mensagem msgNegocio = new Mensagem();
            try
            {
                Delete(id);
            }
            catch (Exception ex)
            { 
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref msgNegocio);
                // Builds the FalhaAoExcluir text from the exception that CatchDeleteBlock stored
                // in msgNegocio.Exception.
                msgNegocio = new Mensagem(
                    string.Format(
                        Mensagens.MensagemErro.FalhaAoExcluir,
                        msgNegocio.Exception.Message));
            }
            return msgNegocio;
        }

        /// <summary>
        /// Taken by ref because CSLA Save returns a new instance carrying the new row version; on
        /// any failure the caller keeps the original reference.
        /// </summary>
        public static Mensagem TrySave(ref CentroCusto businessObject)
        {
            Mensagem msgNegocio = new Mensagem();
            try
            {
                // The null check sits inside a try so the stack trace can be formatted into the
                // ArgumentoNulo message.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                msgNegocio = new Mensagem(
                    string.Format(
                        MensagemDefeitoSF.ArgumentoNulo,
                        ex.StackTrace));
                return msgNegocio;
            }
            try
            {
                // An invalid object is not sent to the database; the message lists the broken
                // rules instead.
                if (!businessObject.IsValid)
                {
                    msgNegocio = new Mensagem(
                            string.Format(
                                MensagemErroSF.ObjetoNaoValido,
                                businessObject.BrokenRulesCollection.ToString()));
                    return msgNegocio;
                }
                // ApplyEdit closes any open edit level before Save.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            { 
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref msgNegocio);
                msgNegocio = new Mensagem(
                    string.Format(
                        Mensagens.MensagemErro.FalhaAoSalvar,
                        msgNegocio.Exception.Message));
            }
            return msgNegocio;
        }
        #endregion

        /// <summary>
        /// Returns "" without a database call for Guid.Empty, and also returns "" when the record
        /// is missing or the fetch fails, because TryGet then reports no Sucesso.
        /// </summary>
        public static String ObterNome(Guid centroCustoId)
        {
            String nome = String.Empty;
            if (centroCustoId == Guid.Empty) return nome;
            CentroCusto centroCusto;
            if (TryGet(centroCustoId, out centroCusto).Sucesso)
            {
                nome = centroCusto.Nome;
            }
            return nome;
        }

        /// <summary>
        /// Runs the procedure directly by id without loading the object. SQL errors are not passed
        /// through CheckDataBaseRules and propagate as they are.
        /// </summary>
        public static void DesvincularCentroCusto(Guid id)
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                using (OtmSqlCommand cmd = new OtmSqlCommand(cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "Financeiro_CentrosCustos_Desvincular";

                    cmd.Parameters.AddWithValue("@Id", id);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// parentId is sent as given, so Guid.Empty goes as a Guid value, not as NULL the way
        /// insert and update send it. colunaOrdenacao is passed as a parameter value.
        /// </summary>
        public static void OrdenarGrupo(Guid parentId, string colunaOrdenacao)
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                using (OtmSqlCommand cmd = new OtmSqlCommand(cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "Financeiro_CentrosCustos_OrdenarGrupo";

                    cmd.Parameters.AddWithValue("@ParentId", parentId);
                    cmd.Parameters.AddWithValue("@ColunaOrdenacao", colunaOrdenacao);

                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
