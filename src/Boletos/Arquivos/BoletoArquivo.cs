/*
 * Holds one stored file record (key, account id, date and time, file name, one-letter type,
 * affected count, user, full file text and processing message) as a CSLA editable object. The
 * static factories go through DataPortal, which calls the DataPortal_* methods; each opens its own
 * connection and runs one stored procedure. Fetch and Insert store the connection string in
 * _databaseConnection, and Update opens that string again, so an object must be fetched or
 * inserted before it can be updated. SQL errors numbered 50000 become DatabaseValidationException.
 * The Try* methods wrap the factories and report failures through Mensagem instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using Csla.Validation;
using CoreLibrary;
using CytatorSqlConnection = CoreLibrary.OtmSqlConnection;
using CytatorSqlCommand = CoreLibrary.OtmSqlCommand;
using Mensagens;
using OtimizaCoreSF;
using OtimizaCsla;
using System.IO;

namespace FinanceiroLibrary.Boletos.Arquivos
{
    [Serializable()]
    public class BoletoArquivo : BusinessBase<BoletoArquivo>
    {
        #region Atributos
        /// <summary>
        /// Set only after a successful fetch or insert, and used by DataPortal_Update to reach the
        /// same database the record came from or went to.
        /// </summary>
        private string _databaseConnection;
        /// <summary>
        /// A new object gets its key here, before any insert, so AddInsertParameters can send it;
        /// FetchObject overwrites it with the stored key.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        private Guid _contaCapitalId = Guid.Empty;
        /// <summary>
        /// A new object starts with the local time at construction, which satisfies the
        /// DataHoraString required rule from the start.
        /// </summary>
        private SmartDate _dataHora = new SmartDate(DateTime.Now);
        private string _nomeArquivo = string.Empty;
        private string _tipo = string.Empty;
        private int _qtdeBoletosAfetados;
        private string _usuario = string.Empty;
        private string _arquivo = string.Empty;
        private string _msgProcessamento = string.Empty;
        #endregion

        #region Propriedades de Negócio

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        public Guid ContaCapitalId
        {
            get { return _contaCapitalId; }
            set
            {
                // Assigning only on a real change means PropertyHasChanged, which marks the object
                // dirty and rechecks that property's rules, is not raised for a repeated value.
                if (!_contaCapitalId.Equals(value))
                {
                    _contaCapitalId = value;
                    PropertyHasChanged("ContaCapitalId");
                }
            }
        }

        public DateTime DataHora
        {
            get { return _dataHora.Date; }
            set
            {
                if (!_dataHora.Date.Equals(value))
                {
                    // A new SmartDate replaces the old one, so DataHoraString reads the new value
                    // through the same field.
                    _dataHora = new SmartDate(value);
                    PropertyHasChanged("DataHora");
                }
            }
        }

        public string DataHoraString
        {
            get { return _dataHora.Text; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_dataHora.Equals(value))
                {
                    // Setting Text makes the SmartDate parse the string; only DataHoraString is
                    // notified, but the dependency added in AddCommonRules also rechecks
                    // DataHora's range rules.
                    _dataHora.Text = value;
                    PropertyHasChanged("DataHoraString");
                }
            }
        }

        public string NomeArquivo
        {
            get { return _nomeArquivo; }
            set
            {
                if (value == null) value = string.Empty;
                // Trimming happens before the comparison and before the 50-character rule, so
                // leading and trailing spaces never count toward the limit.
                value = value.Trim();
                if (!_nomeArquivo.Equals(value))
                {
                    _nomeArquivo = value;
                    PropertyHasChanged("NomeArquivo");
                }
            }
        }

        public string Tipo
        {
            get { return _tipo; }
            set
            {
                if (value == null) value = string.Empty;
                // Trimmed like NomeArquivo; after trimming the value must be exactly one character
                // to pass both rules on Tipo.
                value = value.Trim();
                if (!_tipo.Equals(value))
                {
                    _tipo = value;
                    PropertyHasChanged("Tipo");
                }
            }
        }

        public int QtdeBoletosAfetados
        {
            get { return _qtdeBoletosAfetados; }
            set
            {
                if (!_qtdeBoletosAfetados.Equals(value))
                {
                    _qtdeBoletosAfetados = value;
                    PropertyHasChanged("QtdeBoletosAfetados");
                }
            }
        }

        public string Usuario
        {
            get { return _usuario; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_usuario.Equals(value))
                {
                    _usuario = value;
                    PropertyHasChanged("Usuario");
                }
            }
        }

        [NotNotifyPropertyChange]
        public string Arquivo
        {
            get { return _arquivo; }
            set
            {
                // Unlike the other text properties, the file content is not trimmed, so it is
                // stored exactly as given.
                if (value == null) value = string.Empty;
                if (!_arquivo.Equals(value))
                {
                    _arquivo = value;
                    PropertyHasChanged("Arquivo");
                }
            }
        }

        [NotNotifyPropertyChange]
        public MemoryStream ArquivoStream
        {
            get
            {
                // Callers get null, not an empty stream, when there is no content.
                if (string.IsNullOrEmpty(Arquivo))
                    return null;

                // Each read builds a fresh stream over the UTF-8 bytes, so the caller owns and
                // disposes it; for example "Aé" gives three bytes, one for A and two for é.
                return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Arquivo));
            }
        }

        [NotNotifyPropertyChange]
        public string MsgProcessamento
        {
            get { return _msgProcessamento; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_msgProcessamento.Equals(value))
                {
                    _msgProcessamento = value;
                    PropertyHasChanged("MsgProcessamento");
                }
            }
        }
        #endregion

        #region Instance Chave Primaria
        /// <summary>
        /// CSLA uses this value as the object's identity, so two instances with the same _id are
        /// treated as the same record.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }
        #endregion

        #region ValidationRules

        /// <summary>
        /// Adiciona as regras de validação das propriedades
        /// </summary>
        private void AddCustomRules()
        {
        }

        /// <summary>
        /// Adiciona as regras de validação das propriedades
        /// </summary>
        private void AddCommonRules()
        {
            ValidationRules.AddRule(CommonRules.StringRequired, "DataHoraString");
            // The bidirectional flag makes a change to either DataHora or DataHoraString recheck
            // the rules of the other.
            ValidationRules.AddDependantProperty("DataHora", "DataHoraString", true);
            // The lower bound is the smallest value a SQL Server datetime column accepts, so a
            // date that passes here can be sent in AddInsertParameters.
            ValidationRules.AddRule(
                CommonRules.MinValue<DateTime>,
                new CommonRules.MinValueRuleArgs<DateTime>("DataHora", new DateTime(1753, 1, 1), "A data deve ser maior que 01/01/1753"));
            ValidationRules.AddRule(
                CommonRules.MaxValue<DateTime>,
                new CommonRules.MaxValueRuleArgs<DateTime>("DataHora", new DateTime(9999, 12, 31), "A data deve ser menor que 31/12/9999"));

            ValidationRules.AddRule(CommonRules.StringRequired, "NomeArquivo");
            // These limits run on the trimmed values: 50 characters for the file name, 1 for the
            // type, 50 for the user.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NomeArquivo", 50));

            ValidationRules.AddRule(CommonRules.StringRequired, "Tipo");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Tipo", 1));

            ValidationRules.AddRule(CommonRules.StringRequired, "Usuario");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Usuario", 50));

            // Arquivo is required but has no length rule, so content of any size passes
            // validation.
            ValidationRules.AddRule(CommonRules.StringRequired, "Arquivo");
            
        }
        #endregion

        #region Business Rules

        /// <summary>
        /// Common rules are registered before custom ones; AddCustomRules currently adds none.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        #region Métodos de Autorização
        /// <summary>
        /// Each Can* method returns true only when the current CSLA principal is in the named role;
        /// nothing in this class calls them.
        /// </summary>
        public static bool CanGetObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_BoletoArquivoViewGroup");
        }

        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_BoletoArquivoAddGroup");
        }

        public static bool CanEditObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_BoletoArquivoEditGroup");
        }

        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_BoletoArquivoDeleteGroup");
        }

        public static bool CanExportarRetorno()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_BoletoArquivoExportarRetorno");
        }

        public static bool CanListarArquivoRemessaERetorno()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_BoletoListarRemessaERetorno");
        }
        #endregion

        #region Construtor

        protected BoletoArquivo()
        {
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Create is marked RunLocal and only runs the rules, so a new object starts with broken
        /// rules for the empty NomeArquivo, Tipo, Usuario and Arquivo.
        /// </summary>
        public static BoletoArquivo New()
        {
            return DataPortal.Create<BoletoArquivo>();
        }

        public static BoletoArquivo Get(Guid id)
        {
            return DataPortal.Fetch<BoletoArquivo>(new Criteria(id));
        }

        /// <summary>
        /// The returned count is the criteria's RowCount, which ExecuteDelete sets from the delete
        /// procedure's ExecuteNonQuery result.
        /// </summary>
        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        #endregion

        #region Data Access Portal

        #region Create

        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        #endregion

        #region Fetch

        [Serializable]
        protected class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            {
                Id = id;
            }
        }

        /// <summary>
        /// A failure to open the principal connection is rethrown as DatabaseConnectionException,
        /// carrying the connection, before any command runs.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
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

        private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_BoletosArquivos_Get";

                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // The connection string is kept before loading so a later Save of this object
                    // updates the same database.
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    // Rules are checked after loading so IsValid and the broken rules describe the
                    // stored values, not the defaults.
                    ValidationRules.CheckRules();
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // When ReadData reports no row for the id, RowNotFoundException is thrown, so Get
            // never returns an object with default fields.
            if (!ReadData(dr)) throw new RowNotFoundException();

            try
            {
                _id = dr.GetGuid("Id");
                _contaCapitalId = dr.GetGuid("ContaCapitalId");
                // The current EmptyIsMin setting is passed on, so an empty stored date is read
                // back with the same empty-date meaning the field already had.
                _dataHora = dr.GetSmartDate("DataHora", _dataHora.EmptyIsMin, DateTimeKind.Local);
                _nomeArquivo = dr.GetString("NomeArquivo");
                _tipo = dr.GetString("Tipo");
                _qtdeBoletosAfetados = dr.GetInt32("QtdeBoletosAfetados");
                _usuario = dr.GetString("Usuario");
                _arquivo = dr.GetString("Arquivo");
                _msgProcessamento = dr.GetString("MsgProcessamento");

            }
            catch (Exception ex)
            {
                // Any read failure, such as a missing column or a type mismatch, is wrapped in
                // DataReaderException, leaving the object partly filled.
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion

        #region Insert

        protected override void DataPortal_Insert()
        {
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                // The row is inserted before UpdateChildren runs on the same open connection;
                // UpdateChildren currently does nothing.
                ExecuteInsert(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_BoletosArquivos_Add";

                AddInsertParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                    // Recorded only after the insert succeeds; if the insert throws,
                    // _databaseConnection keeps its earlier value.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules always throws, so a failed insert never returns normally.
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@ContaCapitalId", _contaCapitalId);
            // DBValue sends the date itself, or DBNull when the SmartDate is empty.
            cm.Parameters.AddWithValue("@DataHora", _dataHora.DBValue);
            cm.Parameters.AddWithValue("@NomeArquivo", _nomeArquivo);
            cm.Parameters.AddWithValue("@Tipo", _tipo);
            cm.Parameters.AddWithValue("@QtdeBoletosAfetados", _qtdeBoletosAfetados);
            cm.Parameters.AddWithValue("@Usuario", _usuario);
            cm.Parameters.AddWithValue("@Arquivo", _arquivo);
            cm.Parameters.AddWithValue("@MsgProcessamento", _msgProcessamento);
        }

        #endregion

        #region Update

        protected override void DataPortal_Update()
        {
            // Unlike Fetch, Insert and Delete, Update opens the connection string saved by a
            // previous fetch or insert rather than the principal connections.
            using (CytatorSqlConnection cn = new CytatorSqlConnection(_databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                // When nothing has changed, the update procedure is skipped but UpdateChildren
                // still runs.
                if (base.IsDirty)
                {
                    ExecuteUpdate(cn);
                }
                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_BoletosArquivos_Update";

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

        private void AddUpdateParameters(CytatorSqlCommand cm)
        {
            // These are the same nine parameters, in the same order, as AddInsertParameters; the
            // update procedure receives every field, not only the changed ones.
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@ContaCapitalId", _contaCapitalId);
            cm.Parameters.AddWithValue("@DataHora", _dataHora.DBValue);
            cm.Parameters.AddWithValue("@NomeArquivo", _nomeArquivo);
            cm.Parameters.AddWithValue("@Tipo", _tipo);
            cm.Parameters.AddWithValue("@QtdeBoletosAfetados", _qtdeBoletosAfetados);
            cm.Parameters.AddWithValue("@Usuario", _usuario);
            cm.Parameters.AddWithValue("@Arquivo", _arquivo);
            cm.Parameters.AddWithValue("@MsgProcessamento", _msgProcessamento);
        }

        private void UpdateChildren(CytatorSqlConnection cn)
        {
        }

        #endregion

        #region Self Delete

        protected override void DataPortal_DeleteSelf()
        {
            // Self-delete uses the criteria path with this object's own key; the row count it
            // produces is discarded.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        #endregion

        #region Delete

        [Serializable]
        protected class DeleteCriteria
        {
            public Guid Id;
            /// <summary>
            /// Filled by ExecuteDelete with the affected-row count the delete procedure reports, 0
            /// when no row matched.
            /// </summary>
            public int RowCount;

            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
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

        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_BoletosArquivos_Delete";

                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try
                {
                    // The count is stored on the criteria so Delete can return it to its caller.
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

        public override BoletoArquivo Save()
        {
            // Saving goes through CSLA, which picks DataPortal_Insert for a new object,
            // DataPortal_Update for an existing one and the delete path for one marked deleted.
            return base.Save();
        }
        #endregion

        #region Verificação de Regras do Banco de Dados

        private void CheckDataBaseRules(SqlException ex)
        {
            // 50000 is the number SQL Server gives to RAISERROR with a message text, so a
            // procedure's own business-rule message reaches the caller as
            // DatabaseValidationException; any other SQL error is rethrown.
            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);
            else
                throw ex;
        }

        #endregion

        #region Metodos Chance

        public static Mensagem TryGet(Guid id, out BoletoArquivo businessObject)
        {
            // On success the returned Mensagem is the default one built here; callers must inspect
            // its content because there is no boolean result.
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = BoletoArquivo.Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }

            // Reached only when Get did not throw; if HasData is false, a not-found message naming
            // the type is returned together with the loaded object.
            if (!businessObject.HasData)
            {
                mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            return mensagem;
        }

        public static bool TryNew(out BoletoArquivo businessObject, out Mensagem mensagem)
        {
            businessObject = null;
            // On success mensagem stays null and the method returns true.
            mensagem = null;

            try
            {
                businessObject = BoletoArquivo.New();
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryDelete(Guid id, out Mensagem mensagem)
        {
            mensagem = null;

            try
            {
                // The affected-row count is ignored, so deleting an id with no row still returns
                // true.
                BoletoArquivo.Delete(id);
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                // The handler's message is replaced by FalhaAoExcluir formatted with its exception
                // text, so this line relies on CatchDeleteBlock leaving a Mensagem whose Exception
                // is set.
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
                return false;
            }
        }

        public static bool TrySave(ref BoletoArquivo businessObject, out Mensagem mensagem)
        {
            mensagem = null;

            try
            {
                // A null argument is thrown and caught at once only to build the ArgumentoNulo
                // message from its stack trace; no save is attempted.
                if (businessObject == null) throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return false;
            }

            try
            {
                // An invalid object is rejected with its broken rules listed, before any database
                // work.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return false;
                }

                // Working on a clone means a failed save leaves the caller's object unchanged;
                // only on success is the reference replaced by the object Save returns.
                BoletoArquivo businessObjectClone = businessObject.Clone();

                businessObjectClone.ApplyEdit();
                businessObject = businessObjectClone.Save();

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                // As in TryDelete, this relies on CatchSaveBlock setting mensagem with an
                // Exception before it is reformatted.
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
                return false;
            }
        }

        #endregion
    }
}
