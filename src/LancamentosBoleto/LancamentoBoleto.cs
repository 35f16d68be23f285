/*
 * Stores one link between a lancamento and a boleto as a CSLA editable business object keyed by
 * its own Guid. The static New, Get and Delete methods go through DataPortal, which calls the
 * matching DataPortal_ method. Each of those opens an OtmSqlConnection, runs one
 * Financeiro_LancamentosBoletos stored procedure, and passes any SqlException to
 * CheckDataBaseRules. Fetch and insert record the connection string in _databaseConnection, and
 * DataPortal_Update reopens that same connection, so an update follows a fetch or an insert. The
 * Try* helpers wrap the factories and Save and report failures as a Mensagem instead of throwing.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using CoreLibrary;
using Mensagens;
using OtimizaCoreSF;


namespace FinanceiroLibrary.LancamentosBoleto
{
    [Serializable()]
    public class LancamentoBoleto : BusinessBase<LancamentoBoleto>
    {
        /// <summary>
        /// Connection string captured after a successful fetch or insert. DataPortal_Update opens
        /// this one instead of CoreDatabase.PrincipalConnections, and it stays null until one of
        /// those two has run on this instance.
        /// </summary>
        private string _databaseConnection;

        /// <summary>
        /// Generated when the object is constructed, so a new link has its key before it is
        /// inserted. FetchObject overwrites it with the stored row's Id.
        /// </summary>
        Guid _id = Guid.NewGuid();
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        Guid _lancamentoId = Guid.Empty;
        public Guid LancamentoId
        {
            get
            {
                return _lancamentoId;
            }
            set
            {
                // Only a real change calls PropertyHasChanged, so assigning the current Guid again
                // leaves IsDirty unchanged and does not cause an update.
                if (!_lancamentoId.Equals(value))
                {
                    _lancamentoId = value;
                    PropertyHasChanged("LancamentoId");
                }
            }
        }

        Guid _boletoId = Guid.Empty;
        public Guid BoletoId
        {
            get
            {
                return _boletoId;
            }
            set
            {
                if (!_boletoId.Equals(value))
                {
                    _boletoId = value;
                    PropertyHasChanged("BoletoId");
                }
            }
        }

        /// <summary>
        /// CSLA uses this value to identify the object, so two instances with the same _id count as
        /// the same link.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        private void AddCustomRules()
        {
        
        }
                
        private void AddCommonRules()
        {
        
        }

        /// <summary>
        /// Both rule methods are empty, so no validation rules are registered, and CheckRules in
        /// create and fetch finds nothing broken.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #region Construtores

        #region Construtores Criar e Excluir

        protected LancamentoBoleto()
        { }

        /// <summary>
        /// DataPortal_Create is marked RunLocal, so creation runs on the client without a database
        /// call and only gives the object a fresh Guid.
        /// </summary>
        public static LancamentoBoleto New()
        {
            return DataPortal.Create<LancamentoBoleto>();
        }

        public static LancamentoBoleto Get(Guid id)
        {
            return DataPortal.Fetch<LancamentoBoleto>(new Criteria(id));
        }

        /// <summary>
        /// The row count is read back from the criteria object after DataPortal.Delete fills it in
        /// ExecuteDelete.
        /// </summary>
        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }
        #endregion

        #region Construtores Consultar

        [Serializable()]
        protected class Criteria
        {
            public Guid Id;
            public Criteria(Guid id)
            {
                Id = id;
            }
        }

        /// <summary>
        /// CSLA calls this for Criteria. A failure to open the connection is wrapped in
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

                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_LancamentosBoletos_Get";

                cm.Parameters.AddWithValue("@Id", criteria.Id);

                // The connection string is recorded before the fields are loaded, so a fetched
                // object can be updated later. Rules are checked after the fields are loaded so
                // they see the stored values.
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    ValidationRules.CheckRules();
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // If ReadData reports no row, a RowNotFoundException is thrown and no field is
            // changed.
            if (!ReadData(dr))
                throw new RowNotFoundException();

            try
            {
                //Campos
                _id = dr.GetGuid("Id");
                _lancamentoId = dr.GetGuid("LancamentoId");
                _boletoId = dr.GetGuid("BoletoId");

            }
            catch (Exception ex)
            {
                // Any reader error, such as a missing column or a bad type, is wrapped in
                // DataReaderException.
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }
        #endregion

        #region Construtores Incluir

        /// <summary>
        /// Insert uses the principal connections and, after the row is added, runs UpdateChildren,
        /// which does nothing yet.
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
                cm.CommandText = "Financeiro_LancamentosBoletos_Add";

                AddInsertParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                    // Set only after the procedure succeeds. A SqlException goes to
                    // CheckDataBaseRules, which always throws, so a failed insert leaves this
                    // field unset.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@LancamentoId", _lancamentoId);
            cm.Parameters.AddWithValue("@BoletoId", _boletoId);
        }
        #endregion

        #region Construtores Alterar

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

                // When nothing changed, the update procedure is skipped, but UpdateChildren still
                // runs.
                if (IsDirty)
                    ExecuteUpdate(cn);

                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_LancamentosBoletos_Update";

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
            cm.Parameters.AddWithValue("@LancamentoId", _lancamentoId);
            cm.Parameters.AddWithValue("@BoletoId", _boletoId);
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {
        }
        #endregion

        #region Construtores Excluir

        /// <summary>
        /// Deleting through Save reuses the criteria-based delete with this object's own Id, and
        /// the row count is discarded.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteCriteria(_id));
        }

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
                cm.CommandText = "Financeiro_LancamentosBoletos_Delete";

                cm.Parameters.AddWithValue("@Id", criteria.Id);
                
                try
                {
                    // The number of rows affected is stored on the criteria so that Delete can
                    // return it to the caller.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }
        #endregion

        public override LancamentoBoleto Save()
        {
            return base.Save();
        }
        #endregion

        #region CheckDataBaseRules

        /// <summary>
        /// Turns an SqlException into a DatabaseValidationException by looking for known constraint
        /// names in its message: the unique index on the LancamentoId and BoletoId pair, and the
        /// two foreign keys to boletos and lancamentos. SQL Server gives error number 50000 to a
        /// RAISERROR called with a message text, so that text is passed on as it is. Every other
        /// error is rethrown, so no path of this method returns normally.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            if (ex.Message.Contains("IX_Financeiro_LancamentosBoletos_LancamentoId_BoletoId"))
                throw new DatabaseValidationException(MensagemRestricao.IX_Financeiro_LancamentosBoletos_LancamentoId_BoletoId);

            if (ex.Message.Contains("FK_Financeiro_LancamentosBoletos_Financeiro_Boletos"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Boletos_Financeiro_LancamentosBoletos);

            if (ex.Message.Contains("FK_Financeiro_LancamentosBoletos_Financeiro_Lancamentos"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Lancamentos_Financeiro_LancamentosBoletos);

            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);
            
            throw ex;
        }

        #endregion

        #region Auxiliares

        /// <summary>
        /// Returns an empty Mensagem on success. Any exception from Get becomes a message through
        /// CatchGetBlock, and businessObject is then null. When verificarHasData is true and the
        /// loaded object has no data, a RegistroNaoEncontrado message naming the type is returned,
        /// but businessObject still holds the loaded instance.
        /// </summary>
        public static Mensagem TryGet(Guid id, out LancamentoBoleto businessObject, bool verificarHasData)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = LancamentoBoleto.Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);

                return mensagem;
            }

            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));

                return mensagem;
            }

            return mensagem;
        }

        /// <summary>
        /// This overload always asks for the HasData check.
        /// </summary>
        public static Mensagem TryGet(Guid id, out LancamentoBoleto businessObject)
        {
            return TryGet(id, out businessObject, true);
        }

        public static Mensagem TryNew(out LancamentoBoleto businessObject)
        {
            businessObject = null;
            Mensagem mensagem = new Mensagem();

            try
            {
                businessObject = LancamentoBoleto.New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);

                return mensagem;
            }

            return mensagem;
        }

        /// <summary>
        /// The row count from Delete is ignored, so an Id that matches no row still returns an
        /// empty message. On failure, the message built by CatchDeleteBlock is replaced by
        /// FalhaAoExcluir, formatted with the message of its Exception.
        /// </summary>
        public static Mensagem TryDelete(Guid id)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                LancamentoBoleto.Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);

                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }

            return mensagem;
        }


        /// <summary>
        /// Checks for null, then checks IsValid, then calls ApplyEdit and Save. Because CSLA Save
        /// returns a new instance, the ref argument is replaced with it, and callers must keep
        /// using that returned reference. An invalid object returns ObjetoNaoValido with the broken
        /// rules as text and is not saved.
        /// </summary>
        public static Mensagem TrySave(ref LancamentoBoleto businessObject)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                // The exception is thrown and caught at once only so that its stack trace can be
                // put into the ArgumentoNulo message.
                if(businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));

                return mensagem;
            }

            try
            {
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(
                        MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);

                // Replaces the message set by CatchSaveBlock with FalhaAoSalvar, formatted with
                // the message of that block's Exception.
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }



        #endregion

    }
}
