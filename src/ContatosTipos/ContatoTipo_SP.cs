/*
 * Implements data access for a single contact type through stored procedures, in two roles. As a
 * root object it goes through the data portal; as a child, ContatoTipoList saves it on a shared
 * connection. Fetch reads one row into the fields and runs the rules. Insert, update and delete
 * each run one procedure, and SqlExceptions from insert, update and delete pass through
 * CheckDataBaseRules. Root update opens the connection string recorded by a fetch or insert, so it
 * depends on one of those having run first.
 */
using System;
using Csla;
using System.Data;
using CoreLibrary;
using System.Data.SqlClient;
using OtimizaCoreSF;
using Csla.Data;

namespace FinanceiroLibrary.ContatosTipos
{
    public partial class ContatoTipo
    {
        #region Variáveis
        /// <summary>
        /// Set by fetch, by insert and by GetChild. DataPortal_Update opens its connection with
        /// this value instead of the shared setting.
        /// </summary>
        private string _databaseConnection;
        #endregion
       
        #region Factory Methods

            public static ContatoTipo New()
            {
                // DataPortal_Create is marked RunLocal, so the object is built locally and its
                // rules are checked at once. It stays invalid until code and description are
                // filled.
                return DataPortal.Create<ContatoTipo>();
            }

            public static ContatoTipo Get(Guid id)
            {
                return DataPortal.Fetch<ContatoTipo>(new Criteria(id));
            }

            /// <summary>
            /// Returns the RowCount field of the criteria instance created here.
            /// </summary>
            public static int Delete(Guid id)
            {
                DeleteCriteria criteria = new DeleteCriteria(id);
                DataPortal.Delete(criteria);
                return criteria.RowCount;
            }
        #endregion

        #region DataPortal

        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    // A connection failure is wrapped in DatabaseConnectionException together with
                    // the SqlConnection.
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }
                this.ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ContatosTipos_Get";

                cm.Parameters.AddWithValue("@Id", criteria.id);

                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // The connection string is recorded before reading, so a later root update
                    // reuses it.
                    _databaseConnection = cn.ConnectionString;
                    // When the base ReadData returns false, the fields are not loaded. The rules
                    // still run on the defaults, so the required rules break; TryGet then reports
                    // HasData as false.
                    if (!base.ReadData(dr))
                    {
                        this.ValidationRules.CheckRules();
                        return;
                    }
                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            try
            {

                // Column names must match what the Get and GetList procedures return. Any read
                // failure is rethrown as DataReaderException.
                _id = dr.GetGuid("Id");
                _codigo = dr.GetString("Codigo");
                _descricao = dr.GetString("Descricao");

            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
            // Rules are checked again on the loaded values, so stored data longer than the current
            // limits shows up as broken rules.
            ValidationRules.CheckRules();
        }

        private void FetchChildren(SafeDataReader dr) { }

        /// <summary>
        /// Insert uses the shared connection setting, because _databaseConnection is only known
        /// after an insert or fetch.
        /// </summary>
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
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }

                this.ExecuteInsert(cn);
                UpdateChildren(cn);
            }
        }
        private void ExecuteInsert(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ContatosTipos_Add";

                this.AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                    // The connection string is recorded only when the insert succeeds.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules always throws, so a failed statement never returns
                    // normally from here.
                    CheckDataBaseRules(ex);
                }
            }
        }
        //Métodos para inserir parametros nas stored procedures
        private void AddInsertParameters(OtmSqlCommand cm)
        {
         
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Codigo", _codigo);
            cm.Parameters.AddWithValue("@Descricao",_descricao);
    }
        //Editar o registro

        protected override void DataPortal_Update()
        {
            using (var cn = new OtmSqlConnection(_databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }
            
                // The update procedure runs only when there are pending changes. UpdateChildren
                // runs either way.
                if (IsDirty)
                    this.ExecuteUpdate(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ContatosTipos_Update";

                this.AddUpdateParameters(cm);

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
            cm.Parameters.AddWithValue("@Codigo", _codigo);
            cm.Parameters.AddWithValue("@Descricao",_descricao);
    }

        private void UpdateChildren(OtmSqlConnection cn) { }

        protected override void DataPortal_DeleteSelf()
        {
            // Self-delete takes the same criteria path as the static Delete, using the object's
            // own key.
            DataPortal_Delete(new DeleteCriteria(this._id));
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }

                this.ExecuteDelete(cn, criteria);
            }
        }

        private void ExecuteDelete(OtmSqlConnection cn, DeleteCriteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ContatosTipos_Delete";

                cm.Parameters.AddWithValue("@Id", criteria.Id);

                try
                {
                    // The affected row count is stored on the criteria for the static Delete to
                    // return.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// A child is created through the full New path, including the data portal create and the
        /// rule check.
        /// </summary>
        internal static ContatoTipo NewChild()
        {
            return New();
        }
        /// <summary>
        /// Builds a child straight from an open reader, without the data portal; FetchObject also
        /// runs the rules. The connection object is created only to copy its connection string and
        /// is disposed unopened. MarkOld flags the object as existing, so the list updates it on
        /// save.
        /// </summary>
        internal static ContatoTipo GetChild(SafeDataReader dr)
        {
            ContatoTipo obj = new ContatoTipo();
            obj.FetchObject(dr);
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                obj._databaseConnection = cn.ConnectionString;
            }
            obj.MarkOld();
            obj.StoreFields();
            return obj;
        }

        internal void InsertChild(OtmSqlConnection cn)
        {
            // Reuses the caller's connection. MarkOld afterwards makes the next list save update
            // the row instead of inserting it again.
            this.ExecuteInsert(cn);
            MarkOld();
        }
        internal void UpdateChild(OtmSqlConnection cn)
        {
            ExecuteUpdate(cn);
            MarkOld();
        }
        internal void DeleteChild(OtmSqlConnection cn)
        {
            if (!IsDirty) return;
            // A new item was never inserted, so there is nothing to delete.
            if (IsNew) return;

            ExecuteDelete(cn, new DeleteCriteria(_id));
            // After the delete the object is flagged as new again, so saving it once more would
            // insert it.
            MarkNew();
            NotifyDeleted();
            StoreFields();
        }

        #region Override
            /// <summary>
            /// Exposes the typed Save and adds no behaviour to the base.
            /// </summary>
            public override ContatoTipo Save()
            {
                return base.Save();
            }
        #endregion

        #endregion

        #region Dados

            #region Critérios
            [Serializable]
            protected class DeleteCriteria
            {
                public Guid Id;
                public int RowCount;

                public DeleteCriteria(Guid id) { Id = id; }
            }

            [Serializable]
            protected class Criteria
            {
                public Guid id;
                public Criteria(Guid id) { this.id = id; }
            }
            #endregion

        #endregion

        /// <summary>
        /// SQL Server reports a RAISERROR with message text as error number 50000. Those messages
        /// from the procedures become DatabaseValidationException with the same text, and every
        /// other SqlException is rethrown.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);
            else
                throw ex;
        }
    }
}
