/*
 * Represents one chart-of-accounts entry as a CSLA editable object: its code, name, description,
 * type, order, level, parent, active flag and row version. Setters normalize input and mark the
 * object dirty only on real changes, and validation rules then check required fields, lengths and
 * duplicate codes. Data moves through the DataPortal into stored procedures: a fetch or a
 * successful insert stores a connection string that later updates reuse. Each write sends the
 * stored version bytes and keeps the new ones returned. The static Try methods wrap the factories
 * and Save, so exceptions come back as Mensagem results instead of being thrown.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;
using CoreLibrary;
using Mensagens;
using OtimizaCsla;
using PrincipalLibrary.Historicos;
using Csla.Validation;

namespace FinanceiroLibrary.PlanosContas
{

    /// <summary>
    /// PlanoConta (editable root object).
    /// </summary>
    [Serializable()]
    public class PlanoConta : HistoricoBusinessBase<PlanoConta>
    {
        #region Declarations


        /// <summary>
        /// A new object gets its key at construction, so inserts already know the Id; FetchObject
        /// overwrites it with the stored value, and there is no public setter.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// Marks Id as the primary key and identity column for data-binding designers.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, true)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        /// New entries default to Despesa; ContaTipo, ContaTipoEnum and ContaTipoString all read
        /// and write this single field.
        /// </summary>
        private PlanoContaTipoEnum _contaTipo = PlanoContaTipoEnum.Despesa;
        /// <summary>
        /// A contaTipo deve ser D, R ou T!
        /// Para despesa = D,
        /// Para receitas = R
        /// Para transferencia = T       
        /// </summary>
        [NotNotifyPropertyChange]
        public string ContaTipo
        {
            get
            {
                // Returns the code form from GetCodigo, which is the same form sent as @ContaTipo
                // and parsed back by FetchObject.
                return PlanoContaTipoListValue.GetCodigo(_contaTipo);
            }
            set
            {
                // The incoming text is converted before comparing, so assigning a code that maps
                // to the current enum value raises no change and does not dirty the object.
                PlanoContaTipoEnum contaTipoValue = PlanoContaTipoListValue.GetEnum(value);
                if (!_contaTipo.Equals(contaTipoValue))
                {
                    _contaTipo = contaTipoValue;
                    PropertyHasChanged("ContaTipo");
                }
            }
        }
        [NotNotifyPropertyChange]
        public PlanoContaTipoEnum ContaTipoEnum
        {
            get { return _contaTipo; }
            set
            {
                // Only a real change marks the object dirty, and it then notifies both string
                // views of the same field.
                if (!_contaTipo.Equals(value))
                {
                    _contaTipo = value;
                    PropertyHasChanged("ContaTipo");
                    PropertyHasChanged("ContaTipoString");
                }
            }
        }

        /// <summary>
        /// Formata o campo ContaTipo. (Necessária para inclusão no designer)
        /// </summary>
        [System.ComponentModel.DisplayName("Conta Tipo")]
        public string ContaTipoString
        {
            get
            {
                // Gives the display form from GetValor rather than the code; the setter below
                // turns it back into the enum through GetEnum.
                return PlanoContaTipoListValue.GetValor(_contaTipo);
            }
            set
            {
                PlanoContaTipoEnum contaTipoValue = PlanoContaTipoListValue.GetEnum(value);
                if (!_contaTipo.Equals(contaTipoValue))
                {
                    _contaTipo = contaTipoValue;
                    PropertyHasChanged("ContaTipo");
                    PropertyHasChanged("ContaTipoString");
                }
            }
        }

        private string _codigo = string.Empty;

        public string Codigo
        {
            get { return _codigo; }
            set
            {
                // Null becomes empty and whitespace is trimmed before comparing, so assigning " A1
                // " when the code is "A1" changes nothing, and the rule lengths apply to the
                // trimmed text.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_codigo.Equals(value))
                {
                    _codigo = value;
                    PropertyHasChanged("Codigo");
                }
            }
        }

        private string _nome = string.Empty;

        public string Nome
        {
            get { return _nome; }
            set
            {
                // Same normalization as Codigo; a name of only spaces becomes empty and then fails
                // the StringRequired rule.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        public string CodigoENomeFormatado
        {
            get
            {
                // Builds "Codigo - Nome": with code "1.01", name "Caixa" and level 2 the result is
                // "1.01 - Caixa" preceded by 8 spaces. With no code it is just the name, and with
                // both empty it is an empty string.
                string codigoENomeFormatado = _codigo;

                // The separator depends only on the code, so a code without a name yields "1.01 -
                // " with the trailing separator.
                if (!string.IsNullOrEmpty(codigoENomeFormatado))
                    codigoENomeFormatado += " - ";

                if (!string.IsNullOrEmpty(_nome))
                    codigoENomeFormatado += _nome;

                // Indents by the level, four spaces per level, through IndentarTexto.
                return IndentarTexto(codigoENomeFormatado, _nivel);
            }
        }

        string _descricao = string.Empty;

        public string Descricao
        {
            get { return _descricao; }
            set
            {
                // Description is optional; only the 255-character limit applies to it after
                // trimming.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        int _ordem;

        [NotNotifyPropertyChange]
        public int Ordem
        {
            get { return _ordem; }
            set
            {
                // Stored as given, with no range check; OrdenarGrupo rewrites order values in the
                // database, not in this object.
                if (!_ordem.Equals(value))
                {
                    _ordem = value;
                    PropertyHasChanged("Ordem");
                }
            }
        }

        int _nivel;

        [NotNotifyPropertyChange]
        public int Nivel
        {
            get { return _nivel; }
            set
            {
                // Nivel also drives the indentation of CodigoENomeFormatado.
                if (!_nivel.Equals(value))
                {
                    _nivel = value;
                    PropertyHasChanged("Nivel");
                }
            }
        }

        /// <summary>
        /// Guid.Empty means the entry has no parent; insert and update send DBNull for it, and a
        /// null column read back through SafeDataReader comes back as Guid.Empty.
        /// </summary>
        Guid _parentId = Guid.Empty;
        /// <summary>
        /// Id do plano de conta pai (coluna ParentId da tabela do plano de conta).
        /// </summary>
        [NotNotifyPropertyChange]
        public Guid ParentId
        {
            get { return _parentId; }
            set
            {
                if (!_parentId.Equals(value))
                {
                    _parentId = value;
                    PropertyHasChanged("ParentId");
                }
            }
        }

        /// <summary>
        /// Connection string captured on fetch or on a successful insert; DataPortal_Update opens
        /// this one instead of CoreDatabase.PrincipalConnections.
        /// </summary>
        private string _databaseConnection;
        byte[] _registroVersao;
        [NotNotifyPropertyChange]
        public byte[] RegistroVersao
        {
            get { return _registroVersao; }
        }

        /// <summary>
        /// CSLA uses this value as the object's identity, so two instances with the same Id are
        /// treated as the same entry.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        private bool
            _ativo = true;

        [System.ComponentModel.DisplayName("Ativo")]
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

        #endregion

        #region Rules
        /// <summary>
        /// Intentionally empty hook; AddBusinessRules calls it after the common rules.
        /// </summary>
        private void AddCustomRules()
        {

        }

        private void AddCommonRules()
        {
            // Codigo is required and at most 20 characters, Nome is required and at most 50, and
            // Descricao is at most 255, all measured after the setters trim the text.
            ValidationRules.AddRule(CommonRules.StringRequired, "Codigo");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Codigo", 20));

            ValidationRules.AddRule(CommonRules.StringRequired, "Nome");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Nome", 50));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 255));
        }

        protected override void AddInstanceBusinessRules()
        {
            // Registered per instance because the rule reads this object's own fields instead of
            // working through the target argument.
            ValidationRules.AddInstanceRule(CodigoDataRule, "Codigo");
        }

        private bool CodigoDataRule(object target, RuleArgs e)
        {
            // An empty code is not looked up here; StringRequired already reports it.
            if (string.IsNullOrEmpty(_codigo))
                return true;

            PlanoContaViewListInfo listaPlanoContaPorFiltro;
            // The return value of TryGetByCodigo is ignored, and only the out list is inspected; a
            // null list counts as no duplicate.
            PlanoContaViewListInfo.TryGetByCodigo(_codigo, out listaPlanoContaPorFiltro);

            // A match counts as a duplicate only when its Id differs from this one, so an entry
            // re-validated with its own saved code passes. Only the first row returned is
            // compared.
            if (listaPlanoContaPorFiltro != null && listaPlanoContaPorFiltro.Count > 0 && listaPlanoContaPorFiltro[0].Id != _id)
            {
                e.Description = "Atenção, este código já existe! Favor informar outro código";
                return false;
            }

            return true;
        }

        protected override void AddBusinessRules()
        {
            // Common rules are added first, then the custom ones.
            AddCommonRules();
            AddCustomRules();
        }
        #endregion

        #region Authorization Rules

        /// <summary>
        /// Gets a value indicating whether the current user can get an existing <see cref="PlanoConta" /> object.
        /// </summary>
        /// <value>
        /// <c>true</c> if the current user can get an existing <see cref="PlanoConta" /> object; otherwise, <c>false</c>.
        /// </value>
        public static bool CanGetObject()
        {
            // Each Can method checks a single role name against the CSLA ApplicationContext user.
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PlanoContaGet");
        }

        /// <summary>
        /// Gets a value indicating whether the current user can create a new <see cref="PlanoConta" /> object.
        /// </summary>
        /// <value>
        /// <c>true</c> if the current user can create a new <see cref="PlanoConta" /> object; otherwise, <c>false</c>.
        /// </value>
        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PlanoContaAdd");
        }

        /// <summary>
        /// Gets a value indicating whether the current user can update an existing <see cref="PlanoConta" /> object.
        /// </summary>
        /// <value>
        /// <c>true</c> if the current user can update an existing <see cref="PlanoConta" /> object; otherwise, <c>false</c>.
        /// </value>
        public static bool CanUpdateObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PlanoContaUpdate");
        }

        /// <summary>
        /// Gets a value indicating whether the current user can delete an existing <see cref="PlanoConta" /> object.
        /// </summary>
        /// <value>
        /// <c>true</c> if the current user can delete an existing <see cref="PlanoConta" /> object; otherwise, <c>false</c>.
        /// </value>
        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_PlanoContaDelete");
        }

        #endregion
        #region Factory Methods

        /// <summary>
        /// Protected so instances are created through New, Get or NewChild.
        /// </summary>
        protected PlanoConta() { }

        /// <summary>
        /// Factory method. Creates a new <see cref="PlanoConta" /> object.
        /// </summary>
        /// <returns>Um objeto recém criado</returns>
        public static PlanoConta New()
        {
            // DataPortal_Create runs locally and only checks rules, so a new object starts
            // invalid, with empty Codigo and Nome broken.
            return DataPortal.Create<PlanoConta>();
        }

        /// <summary>
        /// Factory method. Busca um objeto <see cref="PlanoConta" /> pelo Id informado.
        /// </summary>
        /// <param name="id">Codigo do objeto desejado.</param>
        /// <returns>Um objeto</returns>
        public static PlanoConta Get(Guid id)
        {
            // DataPortal routes the Criteria to DataPortal_Fetch(Criteria).
            return DataPortal.Fetch<PlanoConta>(new Criteria(id));
        }

        /// <summary>
        /// Factory method. Deletes, a <see cref="PlanoConta" /> object, based on given parameters.
        /// </summary>
        /// <param name="id">The Id parameter of the PlanoConta to delete.</param>
        public static int Delete(Guid id)
        {
            // Returns the RowCount that ExecuteDelete stores on the criteria from ExecuteNonQuery.
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        internal static PlanoConta NewChild()
        {
            // Built directly, without the DataPortal, so no connection string is stored; rules are
            // checked right away to report the empty required fields.
            PlanoConta planoConta = new PlanoConta();
            planoConta.ValidationRules.CheckRules();
            return planoConta;
        }

        internal static PlanoConta Get(string databaseConnection, SafeDataReader dr)
        {
            // Used to load an entry from a row another reader is already on; the given connection
            // string is kept for later updates.
            PlanoConta info = new PlanoConta();
            info._databaseConnection = databaseConnection;
            info.Fetch(dr);
            return info;
        }

        private void Fetch(SafeDataReader dr)
        {
            // Children load after the object, and MarkOld runs last so that Save treats the entry
            // as existing and goes to update rather than insert.
            FetchObject(dr);
            FetchChildren(dr);

            MarkOld();
        }

        #endregion

        #region Data Access

        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Only validation happens here; default values come from the field initializers.
            ValidationRules.CheckRules();
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            // A fetch by id always uses the principal connection, and a failure to open is wrapped
            // in DatabaseConnectionException.
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;

                cm.CommandText = "Financeiro_PlanoContas_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // When ReadData reports no row, the object keeps its defaults, its rules are
                    // re-checked and no connection string is stored; TryGet can then report the
                    // record as not found.
                    if (!ReadData(dr))
                    {
                        ValidationRules.CheckRules();
                        return;
                    }
                    
                    // Stored before reading fields, so a later update of this object goes to the
                    // same database.
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // Column names must match the result of the Get procedure, and any read or cast
                // failure is rethrown as DataReaderException.
                _id = dr.GetGuid("Id");
                // The column holds the code form, parsed the same way as the ContaTipo setter.
                _contaTipo = PlanoContaTipoListValue.GetEnum(dr.GetString("ContaTipo"));
                _codigo = dr.GetString("Codigo");
                _nome = dr.GetString("Nome");
                _descricao = dr.GetString("Descricao");
                _ordem = dr.GetInt32("Ordem");
                _nivel = dr.GetInt32("Nivel");
                _parentId = dr.GetGuid("ParentId");
                // Read through the indexer and cast, so a DBNull value fails the cast and surfaces
                // as DataReaderException.
                _registroVersao = (byte[])dr["RegistroVersao"];
                _ativo = dr.GetBoolean("Ativo");
            }
            catch (Exception ex)
            { throw new DataReaderException(ex); }
        }
        /// <summary>
        /// No child collections exist, so this is empty, but Fetch and ExecuteFetch still call it
        /// in order.
        /// </summary>
        private void FetchChildren(SafeDataReader dr) 
        {
        }

        protected override void DataPortal_Insert()
        {
            // Inserts always use the principal connection and then run UpdateChildren, which is
            // empty.
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                ExecuteInsert(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;

                cm.CommandText = "Financeiro_PlanoContas_Add";
                // Also adds the @NewRegistroVersao output parameter read below.
                AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                    // The connection string is kept only after a successful insert, so later
                    // updates reuse it.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // CheckDataBaseRules throws in every branch, so the version read below only
                    // happens after the insert succeeds.
                    CheckDataBaseRules(ex);
                }
                // Keeps the row version the procedure returns for use in the next update.
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@ContaTipo", PlanoContaTipoListValue.GetCodigo(_contaTipo));
            cm.Parameters.AddWithValue("@Codigo", _codigo);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            cm.Parameters.AddWithValue("@Ordem", _ordem);
            cm.Parameters.AddWithValue("@Nivel", _nivel);
            cm.Parameters.AddWithValue("@Ativo", _ativo);

            // Empty parent goes out as a typed UniqueIdentifier DBNull; otherwise the Guid is sent
            // as is.
            if (_parentId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@ParentId", _parentId);
            }
            else
            {
                cm.Parameters.Add("@ParentId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }

            // Output-only SQL Server timestamp parameter that carries back the row's new version.
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }

        protected override void DataPortal_Update()
        {
            // Uses the connection string stored at fetch or insert, not the principal connection.
            using (OtmSqlConnection cn = new OtmSqlConnection(_databaseConnection))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

                // A clean object skips the update procedure, but UpdateChildren still runs.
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
                cm.CommandText = "Financeiro_PlanoContas_Update";

                AddUpdateParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
                // Same as insert: reached only after success, and the stored version is replaced
                // with the new one.
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        private void AddUpdateParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@ContaTipo", PlanoContaTipoListValue.GetCodigo(_contaTipo));
            cm.Parameters.AddWithValue("@Codigo", _codigo);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            cm.Parameters.AddWithValue("@Ordem", _ordem);
            cm.Parameters.AddWithValue("@Nivel", _nivel);
            cm.Parameters.AddWithValue("@Ativo", _ativo);

            if (_parentId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@ParentId", _parentId);
            }
            else
            {
                cm.Parameters.Add("@ParentId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }

            // Sends the version last read or saved, while @NewRegistroVersao brings back the one
            // that replaces it.
            cm.Parameters.AddWithValue("@RegistroVersao", _registroVersao);
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {

        }

        /// <summary>
        /// Self deletes the <see cref="PlanoConta" /> object.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            // Reuses the delete-by-criteria path with this object's Id; the row count is not
            // returned from here.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                ExecuteDelete(cn, criteria);
            }
        }

        private void ExecuteDelete(OtmSqlConnection cn, DeleteCriteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;

                cm.CommandText = "Financeiro_PlanoContas_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                try
                {
                    // The affected-row count is kept on the criteria so Delete can return it.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // Delete failures pass through the same constraint mapping, so a delete
                    // blocked by a referencing table gets that table's message.
                    CheckDataBaseRules(ex);
                }
            }
        }

        #endregion

        #region Save() variants

        /// <summary>
        /// Salva as mudanças desse objeto no banco de dados.
        /// </summary>
        /// <returns>
        /// Um novo este objeto após as mudanças serem salvas.
        /// </returns>
        public override PlanoConta Save()
        {
            // The saved instance CSLA returns may be a different object, so callers must use the
            // return value; TrySave assigns it back through ref.
            return base.Save();
        }

        #endregion

        #region DataPortal Hooks
        private void CheckDataBaseRules(System.Data.SqlClient.SqlException ex)
        {
            // Matches constraint names inside the SQL error text, and the first match wins,
            // mapping each referencing table to its own MensagemRestricao text.
            if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Financeiro_PlanoContas"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_PagamentosPeriodicos_Financeiro_PlanoContas);
            }
            else if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Financeiro_PlanoContas"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_RecebimentosPeriodicos_Financeiro_PlanoContas);
            }
            else if (ex.Message.Contains("FK_Financeiro_Transferencias_Financeiro_PlanoContas_PlanoConta"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Transferencias_Financeiro_PlanoContas_PlanoConta);
            }
            else if (ex.Message.Contains("FK_Financeiro_ConciliacaoCriacaoLancamentos_Financeiro_PlanoContas"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Financeiro_PlanoContas_ConciliacaoCriacaoLancamentos);
            }           
            else if (ex.Number == 50000)
            {
                // Error number 50000 is SQL Server's number for ad-hoc RAISERROR messages, so the
                // procedure's own message is shown as a validation error.
                throw new DatabaseValidationException(ex.Message);
            }
            else
            {
                // Any other SQL error is rethrown unchanged.
                throw ex;
            }
        }
        #endregion


        #region TryMethods

        /// <summary>
        /// Factory method wrapper. Busca um objeto <see cref="PlanoConta" /> pelo Id informado.
        /// </summary>
        /// <param name="id">Codigo do objeto desejado.</param>
        /// <param name="businessObject">Objeto de retorno.</param>
        /// <param name="verificarHasData">Busca true para verificar se o objeto voltou vazio.</param>
        /// <returns>Uma mensagem de sucesso/erro.</returns>
        public static OtimizaCoreSF.Mensagem TryGet
            (Guid id
            , out PlanoConta businessObject
            , bool verificarHasData)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            // Cleared first so the caller receives null whenever the fetch throws.
            businessObject = null;

            #region Get
            try
            {
                businessObject = Get(id);
            }
            catch (Exception ex)
            {
                // The exception becomes the returned message, and the method returns early with
                // businessObject still null.
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
                return retorno;
            }
            // With the check on, a fetch that found no row is reported as an error naming the
            // type, for example "PlanoConta", while businessObject still holds the empty instance.
            if (verificarHasData)
            {
                if (!businessObject.HasData)
                {
                    retorno = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                    return retorno;
                }
            }

            #endregion Get

            return retorno;
        }

        /// <summary>
        /// Factory method wrapper. Busca um objeto <see cref="PlanoConta" /> pelo Id informado.
        /// </summary>
        /// <param name="id">Codigo do objeto desejado.</param>
        /// <param name="businessObject">Objeto de retorno.</param>
        /// <returns>Uma mensagem de sucesso/erro.</returns>
        public static OtimizaCoreSF.Mensagem TryGet
            (Guid id
            , out PlanoConta businessObject)
        {
            // This overload always asks for the empty-record check.
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// Factory method wrapper. Creates a new <see cref="PlanoConta" /> object.
        /// </summary>
        /// <param name="businessObject">Retorna a businessObject criada.</param>
        /// <returns>Uma mensagem de sucesso/erro.</returns>
        public static OtimizaCoreSF.Mensagem TryNew
            (out PlanoConta businessObject)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            #region New
            try
            {
                businessObject = New();
            }
            catch (Exception ex)
            {
                // On failure businessObject stays null and the handled message is returned.
                OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref retorno);
            }
            #endregion New

            return retorno;
        }

        /// <summary>
        /// Factory method wrapper. Deleta a businessObject from the database.
        /// </summary>
        /// <param name="id">Id do PlanoConta a ser excluído.</param>
        /// <returns>Uma mensagem de sucesso/erro.</returns>
        public static OtimizaCoreSF.Mensagem TryDelete
            (Guid id)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();

            #region Delete
            try
            {
                // The returned row count is ignored, so deleting an Id that matches no row is not
                // turned into an error.
                Delete(id);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchDeleteBlock(ex, ref retorno);
                // The message is rebuilt as FalhaAoExcluir around the exception message that
                // CatchDeleteBlock left in retorno.
                retorno = new OtimizaCoreSF.Mensagem(string.Format(MensagemErro.FalhaAoExcluir, retorno.Exception.Message));
            }
            #endregion Delete

            return retorno;
        }

        /// <summary>
        /// Factory method. Salva a businessObject no banco de dados.
        /// </summary>
        /// <returns>Objeto salvo</returns>
        public static OtimizaCoreSF.Mensagem TrySave
            (ref PlanoConta businessObject)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            #region NullPlanoConta

            try
            {
                // A null argument is thrown and caught here so the returned message can carry the
                // stack trace.
                if (businessObject == null)
                {
                    throw new ArgumentNullException("businessObject");
                }
            }
            catch (Exception ex)
            {
                retorno = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return retorno;
            }

            #endregion NullPlanoConta

            #region Save
            try
            {
                // An invalid object is not saved; the broken rules are listed in the message and
                // the object is left as it was.
                if (!businessObject.IsValid)
                {
                    retorno = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return retorno;
                }

                // Commits pending edit levels before saving.
                businessObject.ApplyEdit();

                // Assigned back through ref so the caller holds the saved instance with its new
                // row version.
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(ex, ref retorno);
                // Same pattern as TryDelete: the handled exception message is wrapped in
                // FalhaAoSalvar.
                retorno = new OtimizaCoreSF.Mensagem(string.Format(MensagemErro.FalhaAoSalvar, retorno.Exception.Message));
            }
            #endregion Save

            return retorno;
        }

        #endregion TryMethods

        #region Commands
        /// <summary>
        /// Esse método irá desvincular o plano de conta verificado nas contas de posição zero.
        /// </summary>
        /// <param name="id">Id do plano de conta</param>
        public static void DesvincularPlanoConta(Guid id)
        {
            // Runs directly against the database without loading the object or checking rules; SQL
            // errors propagate without the CheckDataBaseRules mapping.
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                using (OtmSqlCommand cm = new OtmSqlCommand(cn))
                {
                    cm.CommandType = CommandType.StoredProcedure;

                    cm.CommandText = "Financeiro_PlanoContas_Desvincular";
                    cm.Parameters.AddWithValue("@Id", id);

                    cm.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Ordena o grupo de um plano de conta
        /// </summary>
        /// <param name="parentId">Id do plano de conta pai</param>
        /// <param name="colunaOrdenacao">Nome da coluna que será utilizada para ordenar o grupo.</param>
        public static void OrdenarGrupo(Guid parentId, string colunaOrdenacao)
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                using (OtmSqlCommand cm = new OtmSqlCommand(cn))
                {
                    cm.CommandType = CommandType.StoredProcedure;

                    // The column name is passed as a plain parameter and the procedure does the
                    // reordering, so loaded objects keep their old Ordem values until they are
                    // fetched again.
                    cm.CommandText = "Financeiro_PlanoContas_OrdenarGrupo";
                    cm.Parameters.AddWithValue("@ParentId", parentId);
                    cm.Parameters.AddWithValue("@ColunaOrdenacao", colunaOrdenacao);

                    cm.ExecuteNonQuery();
                }
            }
        }
        #endregion

        #region Auxiliares

        /// <summary>
        /// Busca o nome do plano de conta referente ao Id informado
        /// </summary>
        /// <param name="planoContaId">Id do plano de conta</param>
        /// <returns>Nome do plano de conta</returns>
        public static string ObterNome(Guid planoContaId)
        {
            string nome = string.Empty;

            // An empty Id returns an empty name without touching the database.
            if (planoContaId == Guid.Empty)
                return nome;

            PlanoConta planoConta;
            // Uses TryGet with the not-found check, so a failed fetch, an error or a missing row
            // all yield an empty string instead of an exception.
            if (TryGet(planoContaId, out planoConta).Sucesso)
                nome = planoConta.Nome;

            return nome;
        }

        /// <summary>
        /// Metodo para realizar a identação do texto.
        /// </summary>
        /// <param name="texto">Texto a ser indentado</param>
        /// <param name="nivel">Nivel de identação</param>
        /// <returns>Texto indentado</returns>
        private string IndentarTexto(string texto, int nivel)
        {
            if (string.IsNullOrEmpty(texto))
                return string.Empty;

            // The width is the length plus nivel times 4, which adds exactly that many spaces:
            // "Caixa" at level 2 gets 8. A negative level leaves the text unchanged unless the
            // width drops below zero, and then PadLeft throws.
            return texto.PadLeft(texto.Length + nivel * 4, ' ');
        }
        #endregion

        internal void MarkSaved()
        {
            // Records the object as persisted without any database call, and only when it is dirty
            // and savable; StoreFields runs before the clean and old marks are set.
            if (IsDirty && IsSavable)
            {
                NotifyUpdated();

                StoreFields();
                MarkClean();
                MarkOld();
            }
        }

        #region Criteria

        /// <summary>
        /// Carries the Id in and RowCount out of the delete; it is serializable so it can cross the
        /// DataPortal.
        /// </summary>
        [Serializable()]
        protected class DeleteCriteria
        {

            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
            public Guid Id;
            public int RowCount;
        }

        /// <summary>
        /// Fetch criteria holding only the Id passed to the Get procedure.
        /// </summary>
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
