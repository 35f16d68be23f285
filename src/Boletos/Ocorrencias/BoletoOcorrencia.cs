/*
 * Holds one occurrence record tied to a boleto as a CSLA editable object, and loads, inserts,
 * updates and deletes it through stored procedures. The static factories go through the CSLA
 * DataPortal, which calls the DataPortal_* methods; these open a connection and hand it to the
 * Execute* helpers. Fetch and insert record the connection string they used in
 * _databaseConnection, and update reopens that same string, so an object has to be fetched or
 * inserted before it can be updated. The Try* methods wrap the factories and Save, and turn
 * exceptions into a Mensagem instead of letting them propagate.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;

using Csla;
using Csla.Data;
using Csla.Validation;

using Mensagens;
using CoreLibrary;
using CytatorSqlConnection = CoreLibrary.OtmSqlConnection;
using CytatorSqlCommand = CoreLibrary.OtmSqlCommand;
using OtimizaCoreSF;

namespace FinanceiroLibrary.Boletos.Ocorrencias
{
    [Serializable]
    public class BoletoOcorrencia : BusinessBase<BoletoOcorrencia>
    {
        /// <summary>
        /// Connection string captured by ExecuteFetch or by a successful ExecuteInsert;
        /// DataPortal_Update connects with it instead of CoreDatabase.PrincipalConnections. It
        /// stays null on an object that has only been created.
        /// </summary>
        private String _databaseConnection;
        #region Instance Variables

        /// <summary>
        /// The identity is generated when the object is built, so an insert sends a key chosen on
        /// the client; FetchObject overwrites it with the stored Id.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        private Guid _boletoId = Guid.Empty;
        /// <summary>
        /// Defaults to today at midnight, with no time part, until it is set or fetched.
        /// </summary>
        private DateTime _dataHora = DateTime.Today;
        private string _ocorrenciaCodigo = string.Empty;
        private string _ocorrenciaDescricao = string.Empty;
        private string _arquivoRetornoPasta = string.Empty;
        private string _arquivoRetornoNome = string.Empty;
        private decimal _tarifa;
        private string _arquivoRemessaNome = string.Empty;
        private string _usuario = string.Empty;
        private string _motivo = string.Empty;
        /// <summary>
        /// Guid.Empty stands for "no file"; the insert and update parameter builders send it as SQL
        /// NULL.
        /// </summary>
        private Guid _arquivoId = System.Guid.Empty;

        #endregion

        #region Properties

        [System.ComponentModel.DataObjectField(true, true)]
        public Guid Id
        {
            get { return _id; }
        }

        public Guid BoletoId
        {
            get { return _boletoId; }
            // Assigns and calls PropertyHasChanged only when the value really differs, so setting
            // the same value again leaves the object clean; every value-typed property follows
            // this pattern.
            set 
            {
                if (!_boletoId.Equals(value))
                {
                    _boletoId = value;
                    PropertyHasChanged("BoletoId");
                }
            }
        }

        public DateTime DataHora
        {
            get { return _dataHora; }
            set
            {
                if (!_dataHora.Equals(value))
                {
                    _dataHora = value;
                    PropertyHasChanged("DataHora");
                }
            }
        }

        public string OcorrenciaCodigo
        {
            get { return _ocorrenciaCodigo; }
            set
            {
                // Null becomes empty and the value is trimmed before comparing, so the field is
                // never null; setting "  06 " stores "06", and setting "06 " afterwards counts as
                // no change. The other string properties do the same.
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_ocorrenciaCodigo.Equals(value))
                {
                    _ocorrenciaCodigo = value;
                    PropertyHasChanged("OcorrenciaCodigo");
                }
            }
        }

        public string OcorrenciaDescricao
        {
            get { return _ocorrenciaDescricao; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_ocorrenciaDescricao.Equals(value))
                {
                    _ocorrenciaDescricao = value;
                    PropertyHasChanged("OcorrenciaDescricao");
                }
            }
        }

        public string ArquivoRetornoPasta
        {
            get { return _arquivoRetornoPasta; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_arquivoRetornoPasta.Equals(value))
                {
                    _arquivoRetornoPasta = value;
                    PropertyHasChanged("ArquivoRetornoPasta");
                }
            }
        }

        public string ArquivoRetornoNome
        {
            get { return _arquivoRetornoNome; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_arquivoRetornoNome.Equals(value))
                {
                    _arquivoRetornoNome = value;
                    PropertyHasChanged("ArquivoRetornoNome");
                }
            }
        }

        public decimal Tarifa
        {
            get { return _tarifa; }
            set
            {
                if (!_tarifa.Equals(value))
                {
                    _tarifa = value;
                    PropertyHasChanged("Tarifa");
                }
            }
        }

        public string ArquivoRemessaNome
        {
            get { return _arquivoRemessaNome; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_arquivoRemessaNome.Equals(value))
                {
                    _arquivoRemessaNome = value;
                    PropertyHasChanged("ArquivoRemessaNome");
                }
            }
        }

        public string Usuario
        {
            get { return _usuario; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_usuario.Equals(value))
                {
                    _usuario = value;
                    PropertyHasChanged("Usuario");
                }
            }
        }

        public string Motivo
        {
            get { return _motivo; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_motivo.Equals(value))
                {
                    _motivo = value;
                    PropertyHasChanged("Motivo");
                }
            }
        }

        public Guid ArquivoId
        {
            get { return _arquivoId; }
            set
            {
                if (!_arquivoId.Equals(value))
                {
                    _arquivoId = value;
                    PropertyHasChanged("ArquivoId");
                }
            }
        }

        /// <summary>
        /// CSLA uses this value for object identity and equality, so two instances with the same
        /// _id compare equal.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }
        #endregion

        #region ValidationRules
        private void AddCustomRules()
        {
        }

        private void AddCommonRules()
        {
            // Code and description are the only required fields; the remaining lengths are upper
            // limits, and an empty string passes them.
            ValidationRules.AddRule(CommonRules.StringRequired, "OcorrenciaCodigo");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("OcorrenciaCodigo", 50));
            ValidationRules.AddRule(CommonRules.StringRequired, "OcorrenciaDescricao");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("OcorrenciaDescricao", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ArquivoRetornoPasta", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ArquivoRetornoNome", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ArquivoRemessaNome", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Usuario", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Motivo", 500));
            // The lower bound is the minimum of SQL Server's datetime type, so a value that the
            // column would reject is flagged before saving.
            ValidationRules.AddRule(CommonRules.MinValue<DateTime>, new CommonRules.MinValueRuleArgs<DateTime>("DataHora", new DateTime(1753, 1, 1), "A data deve ser maior que 01/01/1753"));
            ValidationRules.AddRule(CommonRules.MaxValue<DateTime>, new CommonRules.MaxValueRuleArgs<DateTime>("DataHora", new DateTime(9999, 12, 31), "A data deve ser menor que 31/12/9999"));
        }

        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }
        #endregion

        #region Authorization Rules

        /// <summary>
        /// Each of these checks only whether the current CSLA user is in the named role.
        /// </summary>
        public static bool CanGetObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_BoletoOcorrenciaGet");
        }

        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_BoletoOcorrenciaAdd");
        }

        public static bool CanUpdateObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_BoletoOcorrenciaUpdate");
        }

        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_BoletoOcorrenciaDelete");
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Private so that instances come from New, Get or the data portal, and not from direct
        /// construction.
        /// </summary>
        private BoletoOcorrencia()
        { 
        }

        public static BoletoOcorrencia New()
        {
            // The DataPortal runs DataPortal_Create, which only evaluates the rules; a new object
            // therefore starts invalid until OcorrenciaCodigo and OcorrenciaDescricao are filled
            // in.
            return DataPortal.Create<BoletoOcorrencia>();
        }

        public static BoletoOcorrencia Get(Guid id)
        {
            return DataPortal.Fetch<BoletoOcorrencia>(new Criteria(id));
        }

        /// <summary>
        /// Returns the row count that ExecuteDelete writes into the criteria object.
        /// </summary>
        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }
        #endregion
        #region Data Access

        /// <summary>
        /// RunLocal keeps creation on the client, since it touches no database.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        [Serializable]
        private class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            {
                this.Id = id;
            }
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            // A failure to open is wrapped in DatabaseConnectionException; errors during the query
            // propagate from ExecuteFetch.
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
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
                cm.CommandText = "Financeiro_BoletosOcorrencias_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                // The order matters: the connection string is saved so that a later update goes to
                // the same database, the fields are loaded, and only then are the rules checked,
                // so broken rules describe the stored values and not the defaults.
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    //guarda no objeto a conexão que buscou os dados.
                    //usado para fazer update na mesma conexão.
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    ValidationRules.CheckRules();
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // If ReadData returns false, every field keeps its constructor default, including the
            // freshly generated _id.
            if (!ReadData(dr)) return;
            try
            {
                _id = dr.GetGuid("Id");
                _boletoId = dr.GetGuid("BoletoId");
                _dataHora = dr.GetDateTime("DataHora");
                _ocorrenciaCodigo = dr.GetString("OcorrenciaCodigo");
                _ocorrenciaDescricao = dr.GetString("OcorrenciaDescricao");
                _arquivoRetornoPasta = dr.GetString("ArquivoRetornoPasta");
                _arquivoRetornoNome = dr.GetString("ArquivoRetornoNome");
                _tarifa = dr.GetDecimal("Tarifa");
                _arquivoRemessaNome = dr.GetString("ArquivoRemessaNome");
                _usuario = dr.GetString("Usuario");
                _motivo = dr.GetString("Motivo");
                _arquivoId = dr.GetGuid("ArquivoId");
            }
            catch (Exception ex)
            {
                // Any read or cast failure, such as a missing column, is rethrown as
                // DataReaderException with the original as its cause.
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        protected override void DataPortal_Insert()
        {
            // Inserts always use the principal connection; only update reuses the stored string.
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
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

        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_BoletosOcorrencias_Add";
                AddInsertParameters(cm);
                try
                {
                    // The connection string is stored only after ExecuteNonQuery succeeds, so a
                    // failed insert leaves _databaseConnection unchanged.
                    cm.ExecuteNonQuery();
                    //guarda no objeto a conexão que buscou os dados.
                    //usado para fazer update na mesma conexão.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules throws on every path, so a SqlException never returns
                    // normally from here.
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@BoletoId", _boletoId);
            cm.Parameters.AddWithValue("@DataHora", _dataHora);
            cm.Parameters.AddWithValue("@OcorrenciaCodigo", _ocorrenciaCodigo);
            cm.Parameters.AddWithValue("@OcorrenciaDescricao", _ocorrenciaDescricao);
            cm.Parameters.AddWithValue("@ArquivoRetornoPasta", _arquivoRetornoPasta);
            cm.Parameters.AddWithValue("@ArquivoRetornoNome", _arquivoRetornoNome);
            cm.Parameters.AddWithValue("@Tarifa", _tarifa); 
            cm.Parameters.AddWithValue("@ArquivoRemessaNome", _arquivoRemessaNome);
            cm.Parameters.AddWithValue("@Usuario", _usuario);
            cm.Parameters.AddWithValue("@Motivo", _motivo);
            // A typed UniqueIdentifier parameter carrying DBNull is added because AddWithValue
            // cannot infer a SQL type from DBNull; an empty Guid therefore goes in as NULL, not as
            // a zero Guid.
            if (_arquivoId != System.Guid.Empty)
                cm.Parameters.AddWithValue("@ArquivoId", _arquivoId);
            else
                cm.Parameters.Add("@ArquivoId", SqlDbType.UniqueIdentifier).Value = System.DBNull.Value;
        }

        protected override void DataPortal_Update()
        {
            
            // Reuses the connection string saved by fetch or insert; if the object was never
            // fetched or inserted, this string is still null.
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
                // A clean object sends no UPDATE, but UpdateChildren still runs either way.
                if (base.IsDirty)
                    ExecuteUpdate(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_BoletosOcorrencias_Update";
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
            cm.Parameters.AddWithValue("@Id", _id); 
            cm.Parameters.AddWithValue("@BoletoId", _boletoId);
            cm.Parameters.AddWithValue("@DataHora", _dataHora); 
            cm.Parameters.AddWithValue("@OcorrenciaCodigo", _ocorrenciaCodigo);
            cm.Parameters.AddWithValue("@OcorrenciaDescricao", _ocorrenciaDescricao);
            cm.Parameters.AddWithValue("@ArquivoRetornoPasta", _arquivoRetornoPasta);
            cm.Parameters.AddWithValue("@ArquivoRetornoNome", _arquivoRetornoNome);
            cm.Parameters.AddWithValue("@Tarifa", _tarifa);
            cm.Parameters.AddWithValue("@ArquivoRemessaNome", _arquivoRemessaNome);
            cm.Parameters.AddWithValue("@Usuario", _usuario);
            cm.Parameters.AddWithValue("@Motivo", _motivo);
            if (_arquivoId != System.Guid.Empty)
                cm.Parameters.AddWithValue("@ArquivoId", _arquivoId);
            else
                cm.Parameters.Add("@ArquivoId", SqlDbType.UniqueIdentifier).Value = System.DBNull.Value;
        }

        private void UpdateChildren(CytatorSqlConnection cn)
        {
        }

        /// <summary>
        /// Deletes using the object's own _id; the row count is set on a temporary criteria object
        /// and then discarded.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        [Serializable]
        protected class DeleteCriteria
        {
            public Guid Id;
            public int RowCount;
            public DeleteCriteria(Guid id)
            {
                this.Id = id;
            }
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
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
                cm.CommandText = "Financeiro_BoletosOcorrencias_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try
                {
                    // The affected-row count goes back through the criteria, and Delete returns
                    // it; 0 means no row had that Id.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }
        private void CheckDataBaseRules(SqlException ex)
        {
            // A foreign-key violation whose message names this constraint becomes a validation
            // error with a fixed message. Number 50000 is what SQL Server assigns to RAISERROR
            // called with message text, so those messages are passed on as they are; anything else
            // is rethrown.
            if (ex.Message.Contains("FK_Financeiro_BoletosOcorrencias_Financeiro_Boletos"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Boletos_Financeiro_BoletosOcorrencias);
            else if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);
            else
                throw ex;
        }

        #endregion
        #region Try Methods

        /// <summary>
        /// Returns an empty Mensagem on success. On an exception, businessObject stays null and the
        /// message comes from CatchGetBlock.
        /// </summary>
        public static Mensagem TryGet(Guid id, out BoletoOcorrencia businessObject, bool verificarHasData)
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
                return mensagem;
            }

            // With verificarHasData set, an object whose HasData is false yields a "record not
            // found" message built from the type name, while businessObject is still returned.
            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            return mensagem;
        }

        public static Mensagem TryNew(out BoletoOcorrencia businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                // If New throws, businessObject stays null and the error is described in the
                // returned Mensagem.
                businessObject = New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        public static Mensagem TryDelete(Guid id)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                // The message built by CatchDeleteBlock is replaced, and its Exception.Message is
                // embedded into FalhaAoExcluir, so this depends on the handler having set
                // Exception.
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }

            return mensagem;
        }

        public static Mensagem TrySave(ref BoletoOcorrencia businessObject)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                // The null argument is thrown and caught immediately, so the caller receives a
                // message containing the stack trace and not an exception.
                if (businessObject == null) 
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {
                // Invalid objects are never sent to the portal; the text of the broken rules is
                // placed into the message.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }
                businessObject.ApplyEdit();
                // Save returns a new instance, which replaces the caller's reference through ref;
                // on failure the caller keeps the old one.
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }

        #endregion
    }
}
