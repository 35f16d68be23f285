/*
 * Defines a CSLA editable business object that holds a name, a condition text, an active flag, a
 * group id and optional plan and cost-center ids. The display names for those two ids are looked
 * up whenever an id changes. The static factories (New, Get, Delete) and their Try wrappers go
 * through the CSLA DataPortal, which calls the DataPortal_* methods here. Each of those methods
 * opens a SQL connection and runs one stored procedure for fetch, insert, update or delete. Fetch
 * copies columns straight into the backing fields, so the names are resolved afterwards by
 * FetchChildren. SQL errors raised by the write procedures are turned into validation exceptions
 * by CheckDataBaseRules.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using Csla.Validation;
using System.Data.SqlClient;
using OtimizaCoreSF;
using CoreLibrary;
using Mensagens;
using System.ComponentModel;
using OtimizaCsla;
using PrincipalLibrary.Historicos;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCriacaoLancamentos
{
    /// <summary>
    /// Can be used as a root object through the factory methods or as a child through the internal
    /// GetChild and DeleteChild, which work on a reader or connection supplied by the caller.
    /// </summary>
    [Serializable()]
    public class ConciliacaoCriacaoLancamento : HistoricoBusinessBase<ConciliacaoCriacaoLancamento> 
    {
        #region Atributos

        /// <summary>
        /// The key is generated when the object is constructed, so a new object already has the Id
        /// it will be inserted with; FetchObject overwrites it with the stored value.
        /// </summary>
        private Guid _id = Guid.NewGuid();
		private Guid _grupoGerencialId = Guid.Empty;
		/// <summary>
		/// Stays null until a fetch or a successful insert records the connection string;
		/// DataPortal_Update opens its connection with this value.
		/// </summary>
		private string _databaseConnection = null;
        private bool _ativo = false;
        private string _nome = string.Empty;
        private string _condicaoExtrato = string.Empty;
        private Guid _planoContaId = Guid.Empty;
        private Guid _centroCustoId = Guid.Empty;
        private string _planoContaNome = string.Empty;
        private string _centroCustoNome = string.Empty;
		

        #endregion
        #region Propriedades

        /// <summary>
        /// Read-only key; the DataObjectField attribute flags it as the primary key for
        /// data-binding tools.
        /// </summary>
        [OtimizaCsla.NotNotifyPropertyChange()]
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        [OtimizaCsla.NotNotifyPropertyChange()]
        public Guid GrupoGerencialId
        {
            get { return _grupoGerencialId; }
            set
            {
                // PropertyHasChanged runs only when the value really differs, so assigning the
                // current value leaves the object clean and its rules are not re-run.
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
                // A null becomes empty and the text is trimmed before the comparison. Setting "
                // " therefore stores "" and breaks the StringRequired rule, and " abc " compared
                // against a stored "abc" counts as no change.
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
                // Normalised the same way as Nome, so surrounding whitespace never reaches the
                // database.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_condicaoExtrato.Equals(value))
                {
                    _condicaoExtrato = value;
                    PropertyHasChanged("CondicaoExtrato");
                }
            }
        }

        [OtimizaCsla.NotNotifyPropertyChange()]
        public Guid PlanoContaId
        {
            get { return _planoContaId; }
            set
            {
                if (!_planoContaId.Equals(value))
                {
                    _planoContaId = value;
                    // The name lookup runs on every real change of id, before the change is
                    // signalled, so bindings that refresh on PropertyHasChanged already see the
                    // matching PlanoContaNome.
                    _planoContaNome = FinanceiroLibrary.PlanosContas.PlanoConta.ObterNome(_planoContaId);
                    PropertyHasChanged("PlanoContaId");
                }
            }
        }

        /// <summary>
        /// Has no setter; it changes only through PlanoContaId or FetchChildren.
        /// </summary>
        [DisplayName("Plano Conta")]
        public string PlanoContaNome
        {
            get { return _planoContaNome; }
        }

        [OtimizaCsla.NotNotifyPropertyChange()]
        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
            set
            {
                if (!_centroCustoId.Equals(value))
                {
                    _centroCustoId = value;
                    // Same pattern as PlanoContaId: the cached name is refreshed before the change
                    // notification is raised.
                    _centroCustoNome = FinanceiroLibrary.CentrosCustos.CentroCusto.ObterNome(_centroCustoId);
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

		#region Métodos de Instância

        /// <summary>
        /// CSLA uses this value as the object's identity, so two instances with the same Id are
        /// treated as the same object.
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
        /// Este método adiciona regras de validação considerando campos do dicionário de dados
        /// </summary>
        private void AddCommonRules()
        {
            // Nome and CondicaoExtrato are both required. A 256-character Nome or a 2001-character
            // condition breaks its length rule, IsValid becomes false, and TrySave rejects the
            // object before any database call.
            ValidationRules.AddRule(CommonRules.StringRequired, "Nome");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Nome", 255));
            ValidationRules.AddRule(CommonRules.StringRequired, "CondicaoExtrato");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CondicaoExtrato", 2000));
        }

        protected override void AddBusinessRules()
        {
            // Called by CSLA when it builds the rule set, so every rule added here is checked by
            // ValidationRules.CheckRules and by PropertyHasChanged.
            AddCommonRules();
            AddCustomRules();
        }
		#endregion
        #region Autorização
        /// <summary>
        /// Este método indica se o usuário corrente tem autorização para pelo menos um método da classe
        /// </summary>
        /// <returns></returns>
        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole("ConciliacaoCriacaoLancamentoGet");
        }

        public static bool CanAddObject()
        {
            // Each operation has its own role name, so a user may, for example, be allowed to read
            // objects without being allowed to add them.
            return ApplicationContext.User.IsInRole("ConciliacaoCriacaoLancamentoAdd");
        }
        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole("ConciliacaoCriacaoLancamentoUpdate");
        }

        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("ConciliacaoCriacaoLancamentoDelete");
        }
        #endregion
        #region Factory Methods

        /// <summary>
        /// Protected so that instances come only from New, Get or GetChild, which load or
        /// initialise the state.
        /// </summary>
        protected ConciliacaoCriacaoLancamento(){ }

        /// <summary>
        /// Cria um novo objeto
        /// </summary>
        /// <remarks>Este método pode ser utilizado através do .NET Remoting</remarks>
		/// <returns></returns>
        public static ConciliacaoCriacaoLancamento New(Guid grupoGerencialId)
        {
            // DataPortal.Create calls DataPortal_Create on the client because it is marked
            // RunLocal. The group id is then written straight to the field, so it raises no
            // PropertyHasChanged.
            ConciliacaoCriacaoLancamento businessObject = DataPortal.Create<ConciliacaoCriacaoLancamento>();
            businessObject._grupoGerencialId = grupoGerencialId;
            return businessObject;
        }


        /// <summary>
        /// Recupera um objeto
        /// </summary>
        /// <remarks>Este método pode ser utilizado através do .NET Remoting</remarks>
		/// <returns></returns>
        public static ConciliacaoCriacaoLancamento Get(Guid id)
        {
            // The DataPortal routes the Criteria instance to the DataPortal_Fetch overload that
            // takes that type.
            return DataPortal.Fetch<ConciliacaoCriacaoLancamento>(new Criteria(id));
        }
        /// <summary>
        /// Exclui um objeto
        /// </summary>
        /// <remarks>Este método pode ser utilizado através do .NET Remoting</remarks>
		/// <returns></returns>
        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            // RowCount is filled in by ExecuteDelete on the same criteria instance and is read
            // back here as the result.
            return criteria.RowCount;
        }

        [RunLocal()]
        protected override void DataPortal_Create()
        {
            // Rules are checked on the empty object, so a new instance starts with Nome and
            // CondicaoExtrato broken and IsValid false until both are filled.
            ValidationRules.CheckRules();
        }
        #endregion

		#region Data Access - Fetch

        private void DataPortal_Fetch(Criteria criteria)
        {
            
            // Fetch always uses the principal connections. A failure to open is wrapped together
            // with the connection, so the caller can tell it apart from a query error.
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (System.Exception ex)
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
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ConciliacaoCriacaoLancamentos_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Recorded before the row check, so an object whose fetch found no row still
                    // has a connection string for a later update.
                    _databaseConnection = cn.ConnectionString;
                    // When ReadData returns false, no columns are copied. The object keeps its
                    // defaults, with its fresh Id and empty strings, and only its rules are
                    // evaluated.
                    if (!ReadData(dr))
                    {
                        ValidationRules.CheckRules();
                        return;
                    }
                    // The order matters: FetchChildren resolves names from the ids that
                    // FetchObject has just loaded.
                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// Este método lê registros da tabela e preenche as propriedades do objeto
        /// </summary>
        /// <param name="dr"></param>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // Any reader error, such as a missing column or a type mismatch, is rethrown as
                // DataReaderException. SafeDataReader returns Guid.Empty for NULL columns, so an
                // absent plan or cost center comes back as an empty id.
                _id = dr.GetGuid("Id");
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                _ativo = dr.GetBoolean("Ativo");
                _nome = dr.GetString("Nome");
                _condicaoExtrato = dr.GetString("CondicaoExtrato");
                _planoContaId = dr.GetGuid("PlanoContaId");
                _centroCustoId = dr.GetGuid("CentroCustoId");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
            // Rules are re-run so the broken-rule state reflects the stored values and not the
            // defaults.
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Recupera as tabelas dependentes
        /// </summary>
        /// <param name="dr"></param>
        private void FetchChildren(SafeDataReader dr)
        {
            // Needed because FetchObject fills the id fields directly and bypasses the setters
            // that normally look up these names.
            _planoContaNome = FinanceiroLibrary.PlanosContas.PlanoConta.ObterNome(_planoContaId);
            _centroCustoNome = FinanceiroLibrary.CentrosCustos.CentroCusto.ObterNome(_centroCustoId);
        }
		#endregion
		
		#region Data Access - Insert

        protected override void DataPortal_Insert()
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (System.Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                ExecuteInsert(cn);
                // The child step runs on the same open connection, after the row exists.
                UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(OtmSqlConnection cn)
        {

            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ConciliacaoCriacaoLancamentos_Add";
                AddInsertParameters(cm);
                try
                {
                    // The connection string is recorded only after the procedure succeeds, so a
                    // failed insert leaves the object without one.
                    cm.ExecuteNonQuery();
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules always throws, so a SQL error is never swallowed here.
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@CondicaoExtrato", _condicaoExtrato);
            // An unset id is sent as DBNull, so the column is stored as NULL. Reading the row back
            // through SafeDataReader yields Guid.Empty again.
            if (_planoContaId != Guid.Empty)
                cm.Parameters.AddWithValue("@PlanoContaId", _planoContaId);
            else
                cm.Parameters.AddWithValue("@PlanoContaId", DBNull.Value);
            if (_centroCustoId != Guid.Empty)
                cm.Parameters.AddWithValue("@CentroCustoId", _centroCustoId);
            else
                cm.Parameters.AddWithValue("@CentroCustoId", DBNull.Value);
        }
		#endregion
		#region Data Access - Update

        protected override void DataPortal_Update()
        {
            // Uses the connection string recorded by the fetch or insert rather than the principal
            // connections.
            using (OtmSqlConnection cn = new OtmSqlConnection(_databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (System.Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                // Runs the update procedure only for dirty objects, but UpdateChildren is called
                // either way.
                if (base.IsDirty)
                    ExecuteUpdate(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ConciliacaoCriacaoLancamentos_Update";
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

        /// <summary>
        /// Sends the same parameters as the insert, with the same NULL mapping for empty ids.
        /// </summary>
        private void AddUpdateParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@CondicaoExtrato", _condicaoExtrato);
            if (_planoContaId != Guid.Empty)
                cm.Parameters.AddWithValue("@PlanoContaId", _planoContaId);
            else
                cm.Parameters.AddWithValue("@PlanoContaId", DBNull.Value);
            if (_centroCustoId != Guid.Empty)
                cm.Parameters.AddWithValue("@CentroCustoId", _centroCustoId);
            else
                cm.Parameters.AddWithValue("@CentroCustoId", DBNull.Value);
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {
        }

		#endregion
		
		#region Data Access - DeleteSelf

        protected override void DataPortal_DeleteSelf()
        {
            // Deleting a loaded object reuses the criteria-based delete with the object's own Id.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (System.Exception ex)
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
                cm.CommandText = "Financeiro_ConciliacaoCriacaoLancamentos_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try
                {
                    // The affected-row count reported by the command becomes the value returned by
                    // Delete.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }
        #endregion
		
		#region Classes auxiliares e Data Access Specific

        /// <summary>
        /// Marked serializable so it can travel through the DataPortal.
        /// </summary>
        [Serializable()]
        protected class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            {
                this.Id = id;
            }
        }

        [Serializable()]
        protected class DeleteCriteria
        {
            public Guid Id;
            /// <summary>
            /// Written by ExecuteDelete and read back by the caller of DataPortal.Delete.
            /// </summary>
            public int RowCount;

            public DeleteCriteria(Guid id)
            {
                this.Id = id;
            }
        }

		#endregion

        #region Chamadas Filhas

        /// <summary>
        /// Builds a child from the current row of a reader the caller has already positioned.
        /// MarkOld makes a later save run an update instead of an insert.
        /// </summary>
        internal static ConciliacaoCriacaoLancamento GetChild(SafeDataReader dr)
        {
            ConciliacaoCriacaoLancamento child = new ConciliacaoCriacaoLancamento();
            child.FetchObject(dr);
            child.FetchChildren(dr);
            child.MarkOld();
            return child;

        }

        internal void DeleteChild(OtmSqlConnection cn)
        {
            // Clean children are left alone; only dirty ones reach the delete.
            if (!IsDirty) return;

            // só deleta do banco se tiver registro original
            if (IsNew) return;
            ExecuteDelete(cn, new DeleteCriteria(_id));
            // After the row is removed the object is marked new again, so it no longer counts as
            // stored.
            MarkNew();
        }

        #endregion
        #region Overrides

        public override ConciliacaoCriacaoLancamento Save()
        {
            return base.Save();
        }

        /// <summary>
        /// Este método verifica se o objeto de execessão tem que tratar alguma regra de banco de dados
        /// </summary>
        /// <param name="ex"></param>
        private void CheckDataBaseRules(SqlException ex)
        {
            // Constraint names are looked for in the message text and the first match wins. For
            // example, a second object with the same group and Nome violates the unique index and
            // produces the message formatted with that Nome.
            if (ex.Message.Contains("FK_Financeiro_ConciliacaoCriacaoLancamentos_Principal_GruposGerenciais"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_ConciliacaoCriacaoLancamentos_Principal_GruposGerenciais);
            if (ex.Message.Contains("FK_Financeiro_ConciliacaoCriacaoLancamentos_Financeiro_CentrosCustos"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_ConciliacaoCriacaoLancamentos_Financeiro_CentrosCustos);
            if (ex.Message.Contains("FK_Financeiro_ConciliacaoCriacaoLancamentos_Financeiro_PlanoContas"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_ConciliacaoCriacaoLancamentos_Financeiro_PlanoContas);
            if (ex.Message.Contains("IX_Financeiro_ConciliacaoCriacaoLancamentos_GrupoGerencialId_Nome"))
                throw new DatabaseValidationException(string.Format(MensagemRestricao.IX_Financeiro_ConciliacaoCriacaoLancamentos_GrupoGerencialId_Nome, _nome));
            // SQL Server uses 50000 as the number of a RAISERROR raised with plain text, so the
            // procedure's own text is passed on as the validation message.
            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);

            // Any other SQL error is rethrown as it is.
            throw ex;
        }
        #endregion

        #region TryMethods

        /// <summary>
        /// Recupera um objeto
        /// </summary>
        /// <remarks>Este método pode ser utilizado através do .NET Remoting</remarks>
        /// <returns></returns>
        public static Mensagem TryGet(Guid id, out ConciliacaoCriacaoLancamento businessObject, bool verificarHasData)
        {
            // On success the returned Mensagem is the one created here. On failure businessObject
            // stays null and the message comes from CatchGetBlock.
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ConciliacaoCriacaoLancamento.Get(id);
            }
            catch (System.Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }
            // The optional HasData check turns a missing record into a "record not found" message
            // instead of returning a blank object; the two-argument overload always performs it.
            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }
            return mensagem;

        }

        public static Mensagem TryGet(Guid id, out ConciliacaoCriacaoLancamento businessObject)
        {
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// Cria um novo objeto
        /// </summary>
        /// <remarks>Este método pode ser utilizado através do .NET Remoting</remarks>
        /// <returns></returns>
        public static Mensagem TryNew(Guid grupoGerencialId, out ConciliacaoCriacaoLancamento businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                // Any failure in New is reported through CatchNewBlock and businessObject stays
                // null.
                businessObject = ConciliacaoCriacaoLancamento.New(grupoGerencialId);
            }
            catch (System.Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// Exclui um objeto
        /// </summary>
        /// <returns></returns>
        public static Mensagem TryDelete(Guid id)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                ConciliacaoCriacaoLancamento.Delete(id);
            }
            catch (System.Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                // The handler's result is replaced by a "failed to delete" message built from the
                // caught exception's text; the deleted row count is not reported.
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }
            return mensagem;
        }

        /// <summary>
        /// Salva um objeto
        /// </summary>
        /// <returns></returns>
        public static Mensagem TrySave(ref ConciliacaoCriacaoLancamento businessObject)
        {
            Mensagem mensagem = new Mensagem();
            try
            {
                // A null argument is returned as a message that includes the stack trace, instead
                // of propagating as an exception.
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
                // An invalid object is rejected with its broken-rules text before any database
                // work.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                // salva a instância do objeto de negócio
                businessObject.ApplyEdit();
                // CSLA Save returns a new instance, which is written back through ref. If Save
                // throws, the caller keeps its original reference.
                businessObject = businessObject.Save();
            }
            catch (System.Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }
        #endregion
    }
}
