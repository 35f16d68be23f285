/*
 * Defines an editable record that ties a name and a statement-matching condition text to a
 * management group id, with an active flag, and stores it through stored procedures. The static
 * factories New, Get and Delete go through the CSLA DataPortal, which calls the matching
 * DataPortal_ method; each of those opens a connection, runs one stored procedure and sends any
 * SqlException to CheckDataBaseRules, which turns it into a validation exception. The connection
 * string saved after a fetch or an insert is the one DataPortal_Update later opens, so an update
 * must follow one of those. The Try methods wrap the factories and Save and return a Mensagem
 * instead of throwing.
 */
using System;
using System.ComponentModel;
using Csla;
using Csla.Data;
using Csla.Validation;
using System.Security.Principal;
using FinanceiroLibrary.ConciliacaoBancaria;
using CoreLibrary;
using System.Data.SqlClient;
using OtimizaCsla;
using PrincipalLibrary.Historicos;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCondicoesAgrupamentos
{
    [Serializable()]
    public class ConciliacaoCondicaoAgrupamento : HistoricoBusinessBase<ConciliacaoCondicaoAgrupamento>
    {
        #region Variáveis
        /// <summary>
        /// Set only after a successful fetch or insert and opened by DataPortal_Update, so an
        /// object that was only created has no string here for an update to use.
        /// </summary>
        private string _databaseConnection;

        private Guid _id = Guid.NewGuid();
        private Guid _grupoGerencialId = Guid.Empty;
        private bool _ativo = false;
        private string _nome = string.Empty;
        private string _condicaoExtrato = string.Empty;
        #endregion

        #region Propriedades

        /// <summary>
        /// Read-only: only FetchObject replaces the generated key.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            get { return _id; }
        }
        /// <summary>
        /// Like the other setters, it compares before assigning, so setting the same value does not
        /// call PropertyHasChanged and does not mark the object dirty.
        /// </summary>
        [NotNotifyPropertyChange]
        public Guid GrupoGerencialId
        {
            get { return _grupoGerencialId; }
            set
            {
                if (!_grupoGerencialId.Equals(value))
                {
                    _grupoGerencialId = value;
                    PropertyHasChanged("GrupoGerencialId");
                }
            }
        }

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

        public string Nome
        {
            get { return _nome; }
            set
            {
                // Null becomes empty and the value is trimmed before the compare, so "  Tarifa "
                // and "Tarifa" count as equal, and a name of only spaces is stored as empty and
                // then fails StringRequired.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        public string CondicaoExtrato
        {
            get { return _condicaoExtrato; }
            set
            {
                // Same null and trim handling as Nome, so the 2000-character limit applies to the
                // trimmed text.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_condicaoExtrato.Equals(value))
                {
                    _condicaoExtrato = value;
                    PropertyHasChanged("CondicaoExtrato");
                }
            }
        }
        #endregion

        #region ToString

        /// <summary>
        /// CSLA uses this key as the object's identity for comparisons and ToString.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Validação

        private void AddCustomRules()
        {
        }

        /// <summary>
        /// Both texts are required. Nome is limited to 255 characters and CondicaoExtrato to 2000,
        /// so a freshly created object, with both empty, is invalid until both are filled.
        /// </summary>
        private void AddCommonRules()
        {
            ValidationRules.AddRule(CommonRules.StringRequired, "Nome");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Nome", 255));
            ValidationRules.AddRule(CommonRules.StringRequired, "CondicaoExtrato");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CondicaoExtrato", 2000));

        }

        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        #region Autorizações

        /// <summary>
        /// Each of these four checks only whether the current ApplicationContext user is in the
        /// named role; nothing in this class calls them itself.
        /// </summary>
        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole("ConciliacaoCondicaoAgrupamentoGet");
        }

        public static bool CanAddObject()
        {
            return ApplicationContext.User.IsInRole("ConciliacaoCondicaoAgrupamentoAdd");
        }

        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole("ConciliacaoCondicaoAgrupamentoUpdate");
        }

        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("ConciliacaoCondicaoAgrupamentoDelete");
        }

        #endregion

        #region Programação Factory

        /// <summary>
        /// Protected so that instances come from the DataPortal factories or from GetChild.
        /// </summary>
        protected ConciliacaoCondicaoAgrupamento() { }

        /// <summary>
        /// DataPortal_Create checks the rules first, and then the group id is written to the field
        /// directly, bypassing the setter, so the new object is not marked dirty by it.
        /// </summary>
        public static ConciliacaoCondicaoAgrupamento New(Guid grupoGerencialId)
        {
            var objeto = DataPortal.Create<ConciliacaoCondicaoAgrupamento>();
            objeto._grupoGerencialId = grupoGerencialId;
            return objeto;
        }

        public static ConciliacaoCondicaoAgrupamento Get(Guid id)
        {
            return DataPortal.Fetch<ConciliacaoCondicaoAgrupamento>(new Criteria(id));
        }

        /// <summary>
        /// ExecuteDelete writes the affected row count into this criteria object, and that field is
        /// what is returned.
        /// </summary>
        public static int Delete(Guid id)
        {
            DeleteCriteria deleteCriteria = new DeleteCriteria(id);
            DataPortal.Delete(deleteCriteria);
            return deleteCriteria.RowCount;
        }

        #endregion

        #region Métodos Factory

        /// <summary>
        /// RunLocal keeps creation on the client with no database access; the only work is running
        /// the rules so that BrokenRulesCollection is filled from the start.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Opens the principal connection; a failure to open is wrapped with the connection in a
        /// DatabaseConnectionException before any command runs.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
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

                ExecuteFetch(cn,criteria);
            }
        }
 
        private void ExecuteFetch(OtmSqlConnection cn,  Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ConciliacaoCondicoesAgrupamentos_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // The string is saved before the row is read so that a later DataPortal_Update
                    // goes to the same database the record came from.
                    _databaseConnection = cn.ConnectionString;
                    // When ReadData returns false, no columns are read and the fields keep their
                    // initial values, including the generated Id; only the rules are run.
                    if (!ReadData(dr))
                    {
                        ValidationRules.CheckRules();
                        return;
                    }

                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// The fields are assigned directly, bypassing the setters, so the rules are re-run at the
        /// end. Any reader error, such as a missing column, becomes a DataReaderException. GetChild
        /// also uses this for rows read by other code.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {

            try
            {
                _id = dr.GetGuid("Id");
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                _ativo = dr.GetBoolean("Ativo");
                _nome = dr.GetString("Nome");
                _condicaoExtrato = dr.GetString("CondicaoExtrato");

            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }

            ValidationRules.CheckRules();
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        /// <summary>
        /// The insert runs on the principal connection, and UpdateChildren then gets the same open
        /// connection.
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
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ConciliacaoCondicoesAgrupamentos_Add";

                AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                    // The connection string is saved only when the insert succeeds, so a failed
                    // insert leaves an object that still cannot be updated.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // Every path in CheckDataBaseRules ends in a throw, so a failed insert never
                    // returns normally.
                    CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// Sends the client-generated _id together with all four editable fields; the update uses
        /// the same parameter set.
        /// </summary>
        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@CondicaoExtrato", _condicaoExtrato);
        }

        /// <summary>
        /// Opens the connection string saved by the fetch or insert, not PrincipalConnections. When
        /// IsDirty is false, the stored procedure is skipped, but UpdateChildren still runs.
        /// </summary>
        protected override void DataPortal_Update()
        {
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

                if (IsDirty)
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
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ConciliacaoCondicoesAgrupamentos_Update";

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
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@CondicaoExtrato", _condicaoExtrato);
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {
        }

        /// <summary>
        /// Deletes by the object's own Id through the same path that the static Delete uses.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        /// <summary>
        /// Unlike the update, the delete always uses PrincipalConnections.
        /// </summary>
        private void DataPortal_Delete(DeleteCriteria criteria)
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

        private void ExecuteDelete(OtmSqlConnection cn, DeleteCriteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ConciliacaoCondicoesAgrupamentos_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try
                {
                    // The count reported by ExecuteNonQuery is written into the criteria, where
                    // the static Delete reads it.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// The caller must already have the reader on a row. MarkOld flags the object as existing,
        /// so a later Save runs DataPortal_Update rather than an insert.
        /// </summary>
        internal static ConciliacaoCondicaoAgrupamento GetChild(SafeDataReader dr)
        {
            ConciliacaoCondicaoAgrupamento child = new ConciliacaoCondicaoAgrupamento();
            child.FetchObject(dr);
            child.MarkOld();
            return child;
        }

        /// <summary>
        /// Returns without touching the database when the object is unchanged or was never saved.
        /// Otherwise it deletes by Id on the caller's connection, and MarkNew then flags the object
        /// as not yet stored.
        /// </summary>
        internal void DeleteChild(OtmSqlConnection cn)
        {
            if (!IsDirty)
            {
                return;
            }

            if (IsNew)
            {
                return;
            }

            ExecuteDelete(cn, new DeleteCriteria(_id));
            MarkNew();
        }
        #endregion

        #region Save
        /// <summary>
        /// CSLA's Save returns a new instance, so callers must keep the returned object, as TrySave
        /// does through its ref parameter.
        /// </summary>
        public override ConciliacaoCondicaoAgrupamento Save()
        {
            return base.Save();
        }
        #endregion

        #region Database Rules

        /// <summary>
        /// Método de tratamento de erro das regras de banco
        /// </summary>
        /// <param name="ex"></param>
        private void CheckDataBaseRules(SqlException ex)
        {
            //-----> Foreign Keys <-------------------------------------------------------------------------------------                

            if (ex.Message.Contains("FK_Financeiro_ConciliacaoCondicoesAgrupamento_Principal_GruposGerenciais"))
                throw new DatabaseValidationException(Mensagens.MensagemRestricao.FK_Financeiro_ConciliacaoCondicoesAgrupamento_Principal_GruposGerenciais);

            //----> Indexes <-------------------------------------------------------------------------------    

            if (ex.Message.Contains("IX_Financeiro_ConciliacaoCondicoesAgrupamento"))
                throw new DatabaseValidationException(string.Format(Mensagens.MensagemRestricao.IX_Financeiro_ConciliacaoCondicoesAgrupamento, _nome));

            // ----> Mensagens Customizadas (das próprias StoredProcedures) <--------------------------------------
            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);

            // ----> Não achou? Então Estoura o erro mesmo... <---------------------------------------------------
            throw ex;
        }

        #endregion

        #region TryGet, TryNew, TrySave, TryDelete
        /// <summary>
        /// If Get throws, CatchGetBlock fills the message and businessObject stays null. If
        /// verificarHasData is set and HasData is false, the object is still returned, along with a
        /// RegistroNaoEncontrado message naming the type. Otherwise the message is the default one.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(Guid id, out ConciliacaoCondicaoAgrupamento businessObject, bool verificarHasData)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(id);
            }
            catch (Exception e)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
                return mensagem;
            }

            if (verificarHasData && (!businessObject.HasData))
            {
                mensagem = new OtimizaCoreSF.Mensagem(String.Format(OtimizaCoreSF.MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            return mensagem;
        }

        /// <summary>
        /// This overload always asks for the HasData check.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(Guid id, out ConciliacaoCondicaoAgrupamento businessObject)
        {
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// If New throws, businessObject stays null and CatchNewBlock fills the message; there is
        /// no other check.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryNew(Guid grupoGerencialId, out ConciliacaoCondicaoAgrupamento businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = New(grupoGerencialId);
            }
            catch (Exception e)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(e, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// The row count returned by Delete is not inspected, so only an exception yields a failure
        /// message. That message is rebuilt as FalhaAoExcluir from the exception that
        /// CatchDeleteBlock stored.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryDelete(Guid id)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

            try
            {
                Delete(id);
            }
            catch (Exception e)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchDeleteBlock(e, ref mensagem);
                mensagem = new OtimizaCoreSF.Mensagem(string.Format(Mensagens.MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }

            return mensagem;
        }

        /// <summary>
        /// The order is a null check, then IsValid, then ApplyEdit, then Save. On success, the
        /// caller's reference is replaced by the saved instance. On any failure, the reference is
        /// left as it was and only the message reports the problem.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TrySave(ref ConciliacaoCondicaoAgrupamento businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

            try
            {
                // The exception is thrown and caught here only so that its StackTrace can be put
                // into the ArgumentoNulo message.
                if (businessObject == null) { throw new ArgumentNullException("businessObject"); }
            }
            catch (Exception e)
            {
                // Tratamento de Argumento Nulo
                mensagem = new OtimizaCoreSF.Mensagem(String.Format(OtimizaCoreSF.MensagemDefeitoSF.ArgumentoNulo, e.StackTrace));
                return mensagem;
            }

            try
            {
                // An invalid object never reaches Save; its broken-rule text is returned in the
                // ObjetoNaoValido message.
                if (!businessObject.IsValid)
                {
                    // Valida se o objeto é válido.
                    mensagem = new OtimizaCoreSF.Mensagem(String.Format(OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception e)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(e, ref mensagem);
                mensagem = new OtimizaCoreSF.Mensagem(string.Format(Mensagens.MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }
        #endregion

        #region Criteria

        /// <summary>
        /// Carries the Id into ExecuteDelete and brings the affected row count back out for the
        /// static Delete.
        /// </summary>
        [Serializable()]
        protected class DeleteCriteria
        {
            public Guid Id;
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
