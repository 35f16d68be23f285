/*
 * Editable CSLA business object that holds four reconciliation day counts for a management group:
 * days before and after for the capital account, and days before and after for other accounts. The
 * static factories and the Try* wrappers go through the CSLA DataPortal, which calls the
 * DataPortal_* methods here; each of those opens a SQL connection and runs one
 * Financeiro_ParametrosConciliacao_* stored procedure. Fetch and insert store the connection
 * string in _databaseConnection, and update reopens that same connection, so an object is expected
 * to be fetched or inserted before it is updated. SqlExceptions from writes go through
 * CheckDataBaseRules, and the Try* methods turn exceptions into Mensagem results instead of
 * throwing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Csla;
using Csla.Data;
using Csla.Validation;
using System.Data;
using System.Data.SqlClient;
using PrincipalLibrary.Historicos;
using CoreLibrary;
using OtimizaCoreSF;
using PrincipalLibrary;
using Mensagens;

namespace FinanceiroLibrary.ParametrosConciliacao
{
    [Serializable]
    public class ParametrosConciliacao : HistoricoBusinessBase<ParametrosConciliacao>
    {
        #region Attributes
        /// <summary>
        /// A new object gets a fresh Guid here, so the insert procedure receives a ready-made key;
        /// FetchObject overwrites it with the stored Id.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        private Guid _grupoGerencialId = Guid.Empty;
        /// <summary>
        /// A new object starts at 0 days before and 3 after for the capital account, and 15 before
        /// and 3 after for other accounts; a fetched row replaces all four values.
        /// </summary>
        private int _diasAnterioresContaCapital;
        private int _diasPosterioresContaCapital = 3;
        private int _diasAnterioresOutrasContas = 15;
        private int _diasPosterioresOutrasContas = 3;
        /// <summary>
        /// Set only after a successful fetch or insert, and opened by DataPortal_Update instead of
        /// CoreDatabase.PrincipalConnections; on an object that was neither fetched nor inserted it
        /// is still null.
        /// </summary>
        private String _databaseConnection;
        #endregion

        #region Properties

        [System.ComponentModel.DataObjectField(true, false)]
        [OtimizaCsla.NotNotifyPropertyChangeAttribute]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        [OtimizaCsla.NotNotifyPropertyChangeAttribute]
        public Guid GrupoGerencialId
        {
            get
            {
                return _grupoGerencialId;
            }
            set
            {
                // Only a real change assigns the field and calls PropertyHasChanged, so assigning
                // the current value again leaves the dirty state untouched.
                if ((_grupoGerencialId.Equals(value) == false))
                {
                    _grupoGerencialId = value;
                    PropertyHasChanged("GrupoGerencialId");
                }
            }
        }

        public int DiasAnterioresContaCapital
        {
            get
            {
                return _diasAnterioresContaCapital;
            }
            set
            {
                // Uses the same change guard as GrupoGerencialId; PropertyHasChanged also lets the
                // minimum-zero rule from AddCommonRules be checked again for this property.
                if ((_diasAnterioresContaCapital.Equals(value) == false))
                {
                    _diasAnterioresContaCapital = value;
                    PropertyHasChanged("DiasAnterioresContaCapital");
                }
            }
        }

        public int DiasPosterioresContaCapital
        {
            get
            {
                return _diasPosterioresContaCapital;
            }
            set
            {
                if ((_diasPosterioresContaCapital.Equals(value) == false))
                {
                    _diasPosterioresContaCapital = value;
                    PropertyHasChanged("DiasPosterioresContaCapital");
                }
            }
        }

        public int DiasAnterioresOutrasContas
        {
            get
            {
                return _diasAnterioresOutrasContas;
            }
            set
            {
                if ((_diasAnterioresOutrasContas.Equals(value) == false))
                {
                    _diasAnterioresOutrasContas = value;
                    PropertyHasChanged("DiasAnterioresOutrasContas");
                }
            }
        }

        public int DiasPosterioresOutrasContas
        {
            get
            {
                return _diasPosterioresOutrasContas;
            }
            set
            {
                if ((_diasPosterioresOutrasContas.Equals(value) == false))
                {
                    _diasPosterioresOutrasContas = value;
                    PropertyHasChanged("DiasPosterioresOutrasContas");
                }
            }
        }

        #endregion

        #region Accessible Methods
        protected override object GetIdValue()
        {
            return _id;
        }

        private void AddCustomRules()
        {
        }
        /// <summary>
        /// Each of the four day counts must be at least 0. For example, DiasAnterioresOutrasContas
        /// = -1 breaks its rule and makes IsValid false, which TrySave reports before any database
        /// call, while 0 passes.
        /// </summary>
        private void AddCommonRules()
        {
            #region Campos Inteiros
            ValidationRules.AddRule(CommonRules.IntegerMinValue,
                new CommonRules.IntegerMinValueRuleArgs("DiasAnterioresContaCapital", 0));
            ValidationRules.AddRule(CommonRules.IntegerMinValue,
                new CommonRules.IntegerMinValueRuleArgs("DiasPosterioresContaCapital", 0));
            ValidationRules.AddRule(CommonRules.IntegerMinValue,
                new CommonRules.IntegerMinValueRuleArgs("DiasAnterioresOutrasContas", 0));
            ValidationRules.AddRule(CommonRules.IntegerMinValue,
                new CommonRules.IntegerMinValueRuleArgs("DiasPosterioresOutrasContas", 0));
            #endregion

        }
        /// <summary>
        /// CSLA calls this to register rules: the common rules go first, then AddCustomRules, which
        /// adds none.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();

        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Protected, so instances come from New, Get or GetChild rather than from outside callers.
        /// </summary>
        protected ParametrosConciliacao()
        {
        }

        /// <summary>
        /// DataPortal.Create ends in DataPortal_Create, which keeps the field defaults and only
        /// checks rules.
        /// </summary>
        public static ParametrosConciliacao New()
        {
            return DataPortal.Create<ParametrosConciliacao>();
        }

        /// <summary>
        /// The id is wrapped in Criteria so the DataPortal routes the call to
        /// DataPortal_Fetch(Criteria).
        /// </summary>
        public static ParametrosConciliacao Get(Guid id)
        {
            return DataPortal.Fetch<ParametrosConciliacao>(new Criteria(id));
        }

        /// <summary>
        /// Each permission check is a plain role-membership test on the current CSLA user, with one
        /// role name per operation.
        /// </summary>
        public static bool CanGetObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ParametrosConciliacaoGet");
        }
        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ParametrosConciliacaoAdd");
        }
        public static bool CanUpdateObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ParametrosConciliacaoUpdate");
        }
        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ParametrosConciliacaoDelete");
        }

        /// <summary>
        /// Runs DataPortal_Delete(DeleteCriteria) and returns the value ExecuteDelete stored in the
        /// criteria from ExecuteNonQuery.
        /// </summary>
        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        /// <summary>
        /// RunLocal keeps creation on the client because no database access is needed; checking
        /// rules here means IsValid reflects the rules from the start.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        #endregion

        #region Data Access

        [Serializable]
        protected class Criteria
        {
            public Guid Id;
            public Criteria(Guid id)
            { Id = id; }
        }

        /// <summary>
        /// A failure to open the connection is rethrown as DatabaseConnectionException carrying the
        /// SqlConnection; the using block disposes the connection after ExecuteFetch, whether it
        /// succeeds or throws.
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
                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ParametrosConciliacao_Get";
                // The procedure receives only the id; column names read later must match its
                // result set.
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Stored even when no row comes back, so a later update still has a connection
                    // string to open.
                    _databaseConnection = cn.ConnectionString;
                    // When ReadData returns false, the fields keep their initial values, including
                    // the freshly generated _id, and only the rules are checked.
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
        /// Any exception while reading the six columns surfaces as DataReaderException; rules are
        /// checked only after every field has loaded.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                _id = dr.GetGuid("Id");
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                _diasAnterioresContaCapital = dr.GetInt32("DiasAnterioresContaCapital");
                _diasPosterioresContaCapital = dr.GetInt32("DiasPosterioresContaCapital");
                _diasAnterioresOutrasContas = dr.GetInt32("DiasAnterioresOutrasContas");
                _diasPosterioresOutrasContas = dr.GetInt32("DiasPosterioresOutrasContas");
            }
            catch (Exception e)
            {
                throw new DataReaderException(e);
            }
            ValidationRules.CheckRules();
        }
        private void FetchChildren(SafeDataReader dr)
        {

        }


        /// <summary>
        /// Inserts through a connection to CoreDatabase.PrincipalConnections, then calls
        /// UpdateChildren, which has an empty body, so only the main row is written.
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
                cm.CommandText = "Financeiro_ParametrosConciliacao_Add";
                AddInsertParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                    // Reached only after the procedure succeeds; on a SqlException,
                    // CheckDataBaseRules always throws, so the connection string is not stored.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }
        #region Cria‡Æo dos Parametros
        /// <summary>
        /// With a stored procedure, SqlClient binds these parameters by name, so the names must
        /// match the procedure's parameters while their order does not matter.
        /// </summary>
        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@DiasAnterioresContaCapital", _diasAnterioresContaCapital);
            cm.Parameters.AddWithValue("@DiasPosterioresContaCapital", _diasPosterioresContaCapital);
            cm.Parameters.AddWithValue("@DiasAnterioresOutrasContas", _diasAnterioresOutrasContas);
            cm.Parameters.AddWithValue("@DiasPosterioresOutrasContas", _diasPosterioresOutrasContas);
        }
        #endregion

        /// <summary>
        /// Opens the connection remembered by fetch or insert, not PrincipalConnections.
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
                // The update procedure runs only when IsDirty, so an unchanged object causes no
                // write.
                if (this.IsDirty)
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
                cm.CommandText = "Financeiro_ParametrosConciliacao_Update";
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
        #region Atualiza‡Æo dos Parametros
        private void AddUpdateParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@DiasAnterioresContaCapital", _diasAnterioresContaCapital);
            cm.Parameters.AddWithValue("@DiasPosterioresContaCapital", _diasPosterioresContaCapital);
            cm.Parameters.AddWithValue("@DiasAnterioresOutrasContas", _diasAnterioresOutrasContas);
            cm.Parameters.AddWithValue("@DiasPosterioresOutrasContas", _diasPosterioresOutrasContas);
        }
        #endregion


        private void UpdateChildren(OtmSqlConnection cn)
        {

        }

        /// <summary>
        /// Deleting a loaded object reuses the criteria-based delete with its own Id; the row count
        /// stays in that temporary criteria object.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        /// <summary>
        /// RowCount carries ExecuteDelete's result back to the static Delete method.
        /// </summary>
        [Serializable]
        protected class DeleteCriteria
        {
            public Guid Id;
            public int RowCount;
            public DeleteCriteria(Guid id)
            { Id = id; }
        }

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
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ParametrosConciliacao_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try
                {
                    // Stores whatever ExecuteNonQuery reports for the procedure.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                    return;
                }
            }
        }

        /// <summary>
        /// Builds an instance from the reader's current row without moving the reader; MarkOld
        /// flags it as existing, so a later save takes the update path instead of insert.
        /// </summary>
        internal static ParametrosConciliacao GetChild(SafeDataReader dr)
        {
            ParametrosConciliacao child = new ParametrosConciliacao();
            child.FetchObject(dr);
            child.MarkOld();
            return child;
        }

        /// <summary>
        /// Writes nothing unless the object is dirty and already stored, because a new object has
        /// no row to remove.
        /// </summary>
        internal void DeleteChild(OtmSqlConnection cn)
		{
            if (!IsDirty)
                return;

            if (this.IsNew)//Não requer acesso a base
                return;

            ExecuteDelete(cn, new DeleteCriteria(_id));
            // After the row is deleted the object is marked new, so saving it again would insert
            // it.
            MarkNew();
        }

        #endregion

        #region Save Overrides
        public override ParametrosConciliacao Save()
        {

            return base.Save();
        }
        #endregion

        #region Data Access - Check Database

        /// <summary>
        /// Always throws. A message naming the GruposGerenciais foreign key becomes a
        /// DatabaseValidationException with the matching MensagemRestricao text. Error number
        /// 50000, which SQL Server assigns to text messages raised with RAISERROR, keeps the
        /// server's message. Any other SqlException is rethrown.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            if (ex.Message.Contains("FK_Financeiro_ParametrosConciliacao_Principal_GruposGerenciais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_ParametrosConciliacao_Principal_GruposGerenciais);
            }
            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);
            else
                throw ex;
        }
        #endregion

        #region Métodos de Criação dos Objetos

        /// <summary>
        /// Returns the default Mensagem when loading succeeds. On any exception, CatchGetBlock
        /// fills the message and businessObject stays null. With verificarHasData true and HasData
        /// false, the result is a not-found message naming the type, while the loaded object is
        /// still handed back.
        /// </summary>
        public static Mensagem TryGet(Guid id, out ParametrosConciliacao businessObject, bool verificarHasData)
        {
            Mensagem resposta = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ParametrosConciliacao.Get(id);

            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref resposta);
                return resposta;
            }
            if (verificarHasData)
                if (businessObject.HasData == false)
                {
                    resposta = new Mensagem(String.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                    return resposta;
                }
            return resposta;
        }

        /// <summary>
        /// Shorthand that always checks HasData.
        /// </summary>
        public static Mensagem TryGet(Guid id, out ParametrosConciliacao businessObject)
        {
            return TryGet(id, out businessObject, true);

        }

        /// <summary>
        /// Finds the id through the view list filtered by group, then loads the full object. A
        /// failed lookup or an empty list returns the lookup's own message with businessObject
        /// null; in the empty case that message reports success, so callers must also test for
        /// null.
        /// </summary>
        public static Mensagem TryGetByGrupoGerencial(Guid grupoGerencialId, out ParametrosConciliacao businessObject)
        {
            Mensagem resposta = new Mensagem();
            businessObject = null;
            ParametrosConciliacaoViewListInfo conciliacaoViewListInfo = null;

            resposta = ParametrosConciliacaoViewListInfo.TryGetByGrupoGerencialId(grupoGerencialId, out conciliacaoViewListInfo);
            if (!resposta.Sucesso || conciliacaoViewListInfo.Count == 0)
            {
                return resposta;
            }

            // If several rows share the group, only the first entry in the list is loaded.
            Guid id = conciliacaoViewListInfo[0].Id;

            try
            {
                businessObject = ParametrosConciliacao.Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref resposta);
            }

            return resposta;
        }

        /// <summary>
        /// Creation errors are turned into a message by CatchNewBlock, and businessObject stays
        /// null in that case.
        /// </summary>
        public static Mensagem TryNew(out ParametrosConciliacao businessObject)
        {
            Mensagem resposta = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ParametrosConciliacao.New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref resposta);
            }
            return resposta;
        }

        /// <summary>
        /// The row count from Delete is discarded; the message only shows whether an exception
        /// occurred.
        /// </summary>
        public static Mensagem TryDelete(Guid id)
        {
            Mensagem resposta = new Mensagem();
            try
            {
                ParametrosConciliacao.Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref resposta);
            }
            return resposta;
        }

        /// <summary>
        /// Validation runs before any database access: an invalid object returns its broken rules
        /// as text and is not saved.
        /// </summary>
        public static Mensagem TrySave(ref ParametrosConciliacao businessObject)
        {
            Mensagem resposta = new Mensagem();
            try
            {
                // The null check throws and catches at once so that the message can include a
                // stack trace.
                if (businessObject == null)
                {
                    throw new ArgumentNullException("businessObject");
                }
            }
            catch (Exception ex)
            {
                resposta = new Mensagem(String.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return resposta;
            }
            try
            {
                if (!businessObject.IsValid)
                {
                    resposta = new Mensagem(String.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return resposta;
                }
                // ApplyEdit commits pending edits, and the object returned by Save replaces the
                // caller's reference, since CSLA Save returns the saved instance.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref resposta);
            }
            return resposta;
        }
        #endregion
    }
}
