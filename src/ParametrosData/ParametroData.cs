/*
 * Loads, creates, saves and deletes a CSLA business object that holds integer day settings tied to
 * one management group, stored through the Financeiro_ParametrosData_* stored procedures. New, Get
 * and Delete go through Csla.DataPortal, which calls the DataPortal_* methods; those open a
 * connection and hand it to the Execute* helpers, which build the command from the private fields.
 * The connection string is saved into _databaseConnection on fetch and after a successful insert,
 * and DataPortal_Update reads it back, so an update depends on one of those having run first.
 * Every SqlException from a write or delete goes through CheckDataBaseRules, which always throws.
 * The static Try* methods wrap the factories and Save, turning exceptions into a Mensagem instead
 * of throwing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using CoreLibrary;
using Csla;
using Csla.Data;
using Mensagens;
using OtimizaCoreSF;
using OtimizaCsla;
using PrincipalLibrary;
using FiscalLibrary;
using DynamicExpresso;
using Otimiza;
namespace FinanceiroLibrary.ParametrosData
{
    #region ParametroData
    /// <summary>
    /// Parâmetro ParametroData configurável por grupo gerencial
    /// </summary>
    [Serializable()]
    public class ParametroData : PrincipalLibrary.Historicos.HistoricoBusinessBase<ParametroData>
    {
        #region Atributos
        private Guid _id = Guid.NewGuid();
        private Guid _principal_GruposGerenciaisId = Guid.Empty;
        /// <summary>
        /// Set by ExecuteFetch and, only after a successful ExecuteNonQuery, by ExecuteInsert.
        /// DataPortal_Update opens its connection with this string, not with
        /// CoreDatabase.PrincipalConnections.
        /// </summary>
        private string _databaseConnection;
        /// <summary>
        /// Every int field below starts at 0, passes its IntegerMinValue rule, and gets its
        /// non-zero default only in New.
        /// </summary>
        private int _pesquisaAvancadaLancamentoVencimentoInicial;
        private int _pesquisaAvancadaLancamentoVencimentoFinal;
        private int _movimentacaoContaInicial;
        private int _listagemDeBoletoVencimentoInicial;
        private int _listagemDeArquivoBoletoInicial;
        private int _listagemDeNfseGeracaoRpsInicial;
        private int _listagemDeLotesRpsInicial;
        #endregion
        #region Construtores
        /// <summary>
        /// Protected, so outside code cannot call new directly; instances come from New, Get or
        /// GetChild.
        /// </summary>
        protected ParametroData()
        {

        }
        #endregion
        #region Propriedades
        /// <summary>
        /// In System.ComponentModel, DataObjectField(true, false) marks Id as the primary key and
        /// not as a database identity. That fits, because the Guid is generated in the class.
        /// </summary>
        [DataObjectField(true, false)]
        [NotNotifyPropertyChangeAttribute]        
        public Guid Id
        {
            // Read-only: the only ways to change it are the field initializer and FetchObject.
            get { return _id; }
        }

        /// <summary>
        /// Obtém ou define o valor para a propriedade Principal_GruposGerenciaisId.        
        /// Grupo gerencial
        /// </summary>
        [NotNotifyPropertyChangeAttribute]
        public Guid Principal_GruposGerenciaisId
        {
            get { return _principal_GruposGerenciaisId; }
            set
            {
                // The equality check means assigning the current value neither marks the object
                // dirty nor reruns rules. This keeps IsDirty false, and DataPortal_Update then
                // skips the UPDATE call.
                if (!_principal_GruposGerenciaisId.Equals(value))
                {
                    _principal_GruposGerenciaisId = value;
                    // In CSLA, PropertyHasChanged rechecks the rules for the named property and
                    // marks the object dirty. The string must match the property name exactly, or
                    // the rules for this property are not rechecked.
                    PropertyHasChanged("Principal_GruposGerenciaisId");
                }
            }
        }

        /// <summary>
        /// Obtém ou define o valor para a propriedade PesquisaAvancadaLancamentoVencimentoInicial.        
        /// Idias para o início do preenchimento do campo avançado de vencimento do lançamento.
        /// </summary>
        public int PesquisaAvancadaLancamentoVencimentoInicial
        {
            get { return _pesquisaAvancadaLancamentoVencimentoInicial; }
            set
            {
                // The setters for the seven int properties all follow the same pattern. The change
                // check is what stops dirtiness, and the IntegerMinValue rule added in
                // AddCommonRules is rechecked through PropertyHasChanged.
                if (!_pesquisaAvancadaLancamentoVencimentoInicial.Equals(value))
                {
                    _pesquisaAvancadaLancamentoVencimentoInicial = value;
                    PropertyHasChanged("PesquisaAvancadaLancamentoVencimentoInicial");
                }
            }
        }

        /// <summary>
        /// Obtém ou define o valor para a propriedade PesquisaAvancadaLancamentoVencimentoFinal.        
        /// Idias para o fim do preenchimento do campo avançado de vencimento do lançamento.
        /// </summary>
        public int PesquisaAvancadaLancamentoVencimentoFinal
        {
            get { return _pesquisaAvancadaLancamentoVencimentoFinal; }
            set
            {
                if (!_pesquisaAvancadaLancamentoVencimentoFinal.Equals(value))
                {
                    _pesquisaAvancadaLancamentoVencimentoFinal = value;
                    PropertyHasChanged("PesquisaAvancadaLancamentoVencimentoFinal");
                }
            }
        }

        /// <summary>
        /// Obtém ou define o valor para a propriedade MovimentacaoContaInicial.        
        /// Idias para o início do preenchimento do campo avançado de vencimento do lançamento.
        /// </summary>
        public int MovimentacaoContaInicial
        {
            get { return _movimentacaoContaInicial; }
            set
            {
                if (!_movimentacaoContaInicial.Equals(value))
                {
                    _movimentacaoContaInicial = value;
                    PropertyHasChanged("MovimentacaoContaInicial");
                }
            }
        }

        /// <summary>
        /// Obtém ou define o valor para a propriedade ListagemDeBoletoVencimentoInicial.        
        /// Idias para o início do fim do vencimento para a listagem de boleto
        /// </summary>
        public int ListagemDeBoletoVencimentoInicial
        {
            get { return _listagemDeBoletoVencimentoInicial; }
            set
            {
                if (!_listagemDeBoletoVencimentoInicial.Equals(value))
                {
                    _listagemDeBoletoVencimentoInicial = value;
                    PropertyHasChanged("ListagemDeBoletoVencimentoInicial");
                }
            }
        }

        /// <summary>
        /// Obtém ou define o valor para a propriedade ListagemDeArquivoBoletoInicial.        
        /// Idias para o início do fim do vencimento para a listagem de arquivo de boleto
        /// </summary>
        public int ListagemDeArquivoBoletoInicial
        {
            get { return _listagemDeArquivoBoletoInicial; }
            set
            {
                if (!_listagemDeArquivoBoletoInicial.Equals(value))
                {
                    _listagemDeArquivoBoletoInicial = value;
                    PropertyHasChanged("ListagemDeArquivoBoletoInicial");
                }
            }
        }
	    
        /// <summary>
        /// Obtém ou define o valor para a propriedade ListagemDeNfseGeracaoRpsInicial.        
        /// Idias para o início do fim do vencimento para a listagem de NFS-e antes do gerar RPS
        /// </summary>
        public int ListagemDeNfseGeracaoRpsInicial
        {
            get { return _listagemDeNfseGeracaoRpsInicial; }
            set
            {
                if (!_listagemDeNfseGeracaoRpsInicial.Equals(value))
                {
                    _listagemDeNfseGeracaoRpsInicial = value;
                    PropertyHasChanged("ListagemDeNfseGeracaoRpsInicial");
                }
            }
        }

        /// <summary>
        /// Obtém ou define o valor para a propriedade ListagemDeLotesRpsInicial.        
        /// Idias para o início do fim do vencimento para a listagem de lotes RPS
        /// </summary>
        public int ListagemDeLotesRpsInicial
        {
            get { return _listagemDeLotesRpsInicial; }
            set
            {
                if (!_listagemDeLotesRpsInicial.Equals(value))
                {
                    _listagemDeLotesRpsInicial = value;
                    PropertyHasChanged("ListagemDeLotesRpsInicial");
                }
            }
        }
        #endregion
        #region Métodos
        /// <summary>
        /// CSLA uses this value as the object's identity, so two instances with the same Guid count
        /// as the same object.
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
            // Each of the seven int properties must be 0 or more. For example, setting
            // ListagemDeLotesRpsInicial to -1 breaks the rule, IsValid becomes false, and TrySave
            // returns ObjetoNaoValido without calling Save.
            ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMinValue, new Csla.Validation.CommonRules.IntegerMinValueRuleArgs("PesquisaAvancadaLancamentoVencimentoInicial", 0));
            ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMinValue, new Csla.Validation.CommonRules.IntegerMinValueRuleArgs("PesquisaAvancadaLancamentoVencimentoFinal", 0));
            ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMinValue, new Csla.Validation.CommonRules.IntegerMinValueRuleArgs("MovimentacaoContaInicial", 0));
            ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMinValue, new Csla.Validation.CommonRules.IntegerMinValueRuleArgs("ListagemDeBoletoVencimentoInicial", 0));
            ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMinValue, new Csla.Validation.CommonRules.IntegerMinValueRuleArgs("ListagemDeArquivoBoletoInicial", 0));
            ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMinValue, new Csla.Validation.CommonRules.IntegerMinValueRuleArgs("ListagemDeNfseGeracaoRpsInicial", 0));
            ValidationRules.AddRule(Csla.Validation.CommonRules.IntegerMinValue, new Csla.Validation.CommonRules.IntegerMinValueRuleArgs("ListagemDeLotesRpsInicial", 0));
        }

        /// <summary>
        /// CSLA calls this once to register the rules. The common minimum-value rules are added
        /// before the custom ones.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        /// <summary>
        /// Each Can* method checks one role of the current CSLA user. The role names are literal
        /// strings, so they must match the roles exactly as the security setup spells them.
        /// </summary>
        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ParametroDataGet");
        }

        public static bool CanAddObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ParametroDataAdd");
        }

        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ParametroDataUpdate");
        }

        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ParametroDataDelete");
        }

        /// <summary>
        /// DataPortal.Create runs DataPortal_Create, which checks rules while all fields are still
        /// 0. The defaults are then assigned through the properties, so each goes through
        /// PropertyHasChanged. The result is new, dirty and valid: 15, 15, 7, 7, 30, 5 and 7 are
        /// all ≥ 0.
        /// </summary>
        public static ParametroData New()
        {
            ParametroData parametroData = Csla.DataPortal.Create<ParametroData>();
            parametroData.PesquisaAvancadaLancamentoVencimentoInicial = 15;
            parametroData.PesquisaAvancadaLancamentoVencimentoFinal = 15;
            parametroData.MovimentacaoContaInicial = 7;
            parametroData.ListagemDeBoletoVencimentoInicial = 7;
            parametroData.ListagemDeArquivoBoletoInicial = 30;
            parametroData.ListagemDeNfseGeracaoRpsInicial = 5;
            parametroData.ListagemDeLotesRpsInicial = 7;
            return parametroData;
        }

        /// <summary>
        /// When ReadData in ExecuteFetch returns false, this still returns an object. It keeps its
        /// fresh Guid and zero values, so callers that need a real row should use TryGet with
        /// verificarHasData.
        /// </summary>
        public static ParametroData Get(Guid id)
        {
            return Csla.DataPortal.Fetch<ParametroData>(new Criteria(id));
        }

        /// <summary>
        /// Returns the RowCount that ExecuteDelete sets from ExecuteNonQuery; for example, 0 when
        /// the procedure touched no row.
        /// </summary>
        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            Csla.DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        /// <summary>
        /// RunLocal makes the data portal run this on the client. Creation needs no database, only
        /// a rule check.
        /// </summary>
        [RunLocal()]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// The fetch always uses CoreDatabase.PrincipalConnections. A failed Open is wrapped in
        /// DatabaseConnectionException together with the SqlConnection, and the using block
        /// disposes the connection on every path.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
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
                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ParametrosData_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Saved before the row is read, so even an object with no data remembers which
                    // database to update later.
                    this._databaseConnection = cn.ConnectionString;
                    // On a false result the fields keep their construction values and only the
                    // rules are checked; FetchObject and FetchChildren are skipped.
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
        /// Column names must match the result set exactly. Any read failure, such as a missing
        /// column or a DBNull that GetGuid or GetInt32 cannot convert, becomes a
        /// DataReaderException. Rules run afterwards, so a negative value already stored shows up
        /// as a broken rule, not as an error.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                this._id = dr.GetGuid("Id");
                this._principal_GruposGerenciaisId = dr.GetGuid("Principal_GruposGerenciaisId");
                this._pesquisaAvancadaLancamentoVencimentoInicial = dr.GetInt32("PesquisaAvancadaLancamentoVencimentoInicial");
                this._pesquisaAvancadaLancamentoVencimentoFinal = dr.GetInt32("PesquisaAvancadaLancamentoVencimentoFinal");
                this._movimentacaoContaInicial = dr.GetInt32("MovimentacaoContaInicial");
                this._listagemDeBoletoVencimentoInicial = dr.GetInt32("ListagemDeBoletoVencimentoInicial");
                this._listagemDeArquivoBoletoInicial = dr.GetInt32("ListagemDeArquivoBoletoInicial");
                this._listagemDeNfseGeracaoRpsInicial = dr.GetInt32("ListagemDeNfseGeracaoRpsInicial");
                this._listagemDeLotesRpsInicial = dr.GetInt32("ListagemDeLotesRpsInicial");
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
        /// Reached when Save is called on a new object. It opens the principal connection, inserts,
        /// then runs UpdateChildren on the same connection.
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
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                ExecuteInsert(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(OtmSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ParametrosData_Add";
                AddInsertParameters(cm);
                try
                {
                    // A SqlException skips the assignment below and is turned into an exception by
                    // CheckDataBaseRules. The insert therefore either succeeds and records the
                    // connection string, or it throws.
                    cm.ExecuteNonQuery();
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
            cm.Parameters.AddWithValue("@Id", this._id);
            cm.Parameters.AddWithValue("@Principal_GruposGerenciaisId", this._principal_GruposGerenciaisId);
            cm.Parameters.AddWithValue("@PesquisaAvancadaLancamentoVencimentoInicial", this._pesquisaAvancadaLancamentoVencimentoInicial);
            cm.Parameters.AddWithValue("@PesquisaAvancadaLancamentoVencimentoFinal", this._pesquisaAvancadaLancamentoVencimentoFinal);
            cm.Parameters.AddWithValue("@MovimentacaoContaInicial", this._movimentacaoContaInicial);
            cm.Parameters.AddWithValue("@ListagemDeBoletoVencimentoInicial", this._listagemDeBoletoVencimentoInicial);
            cm.Parameters.AddWithValue("@ListagemDeArquivoBoletoInicial", this._listagemDeArquivoBoletoInicial);
            cm.Parameters.AddWithValue("@ListagemDeNfseGeracaoRpsInicial", this._listagemDeNfseGeracaoRpsInicial);
            cm.Parameters.AddWithValue("@ListagemDeLotesRpsInicial", this._listagemDeLotesRpsInicial);
        }

        /// <summary>
        /// Reached when Save is called on an existing object that is not marked for deletion. It
        /// uses the connection string from the last fetch or insert.
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (var cn = new OtmSqlConnection(this._databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                // When nothing changed, the UPDATE call is skipped, but UpdateChildren still runs.
                if (this.IsDirty)
                    ExecuteUpdate(cn);
                UpdateChildren(cn);
            }
        }

        /// <summary>
        /// Same error path as the insert: a constraint violation or a RAISERROR from the procedure
        /// reaches the caller through CheckDataBaseRules.
        /// </summary>
        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ParametrosData_Update";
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
            cm.Parameters.AddWithValue("@Id", this._id);
            cm.Parameters.AddWithValue("@Principal_GruposGerenciaisId", this._principal_GruposGerenciaisId);
            cm.Parameters.AddWithValue("@PesquisaAvancadaLancamentoVencimentoInicial", this._pesquisaAvancadaLancamentoVencimentoInicial);
            cm.Parameters.AddWithValue("@PesquisaAvancadaLancamentoVencimentoFinal", this._pesquisaAvancadaLancamentoVencimentoFinal);
            cm.Parameters.AddWithValue("@MovimentacaoContaInicial", this._movimentacaoContaInicial);
            cm.Parameters.AddWithValue("@ListagemDeBoletoVencimentoInicial", this._listagemDeBoletoVencimentoInicial);
            cm.Parameters.AddWithValue("@ListagemDeArquivoBoletoInicial", this._listagemDeArquivoBoletoInicial);
            cm.Parameters.AddWithValue("@ListagemDeNfseGeracaoRpsInicial", this._listagemDeNfseGeracaoRpsInicial);
            cm.Parameters.AddWithValue("@ListagemDeLotesRpsInicial", this._listagemDeLotesRpsInicial);
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {
        }

        /// <summary>
        /// Reached when Save is called on an object marked for deletion. It reuses the same path as
        /// the static Delete, keyed by this object's Id.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteCriteria(this._id));
        }

        /// <summary>
        /// Like fetch and insert, the delete uses CoreDatabase.PrincipalConnections and wraps a
        /// failed Open in DatabaseConnectionException.
        /// </summary>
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
                cm.CommandText = "Financeiro_ParametrosData_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try
                {
                    // ExecuteNonQuery returns the number of rows affected. That count is stored in
                    // the criteria and is what the static Delete returns.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }
         
        /// <summary>
        /// Builds an object from a row the caller has already placed the reader on. MarkOld sets it
        /// as existing and not dirty, so a later save takes the update path, not the insert path.
        /// </summary>
        internal static ParametroData GetChild(SafeDataReader dr)
        {
            ParametroData child = new ParametroData();
            child.FetchObject(dr);
            child.MarkOld();
            return child;
        }

        /// <summary>
        /// Does nothing unless the object is both dirty and already stored. After the delete,
        /// MarkNew sets it as new again, so a later save would insert it instead of updating a
        /// missing row.
        /// </summary>
        internal void DeleteChild(OtmSqlConnection cn)
        {
            if (!this.IsDirty) return;
            if (this.IsNew) return;
            ExecuteDelete(cn, new DeleteCriteria(this._id));
            this.MarkNew();
        }
        #endregion
        #region Save Override

        /// <summary>
        /// In CSLA, Save returns the saved object, which can be a different instance from the one
        /// it was called on. Callers must keep the returned object, as TrySave does.
        /// </summary>
        public override ParametroData Save()
        {
            return base.Save();

        }
        #endregion
        #region Métodos privados
        /// <summary>
        /// Checa mensagens de erro de constraints
        /// </summary>
        /// <param name="ex">Exceção</param>
        private void CheckDataBaseRules(SqlException ex)
        {
            // Índice não permite cadastro de dois parâmetros para o mesmo grupo gerencial
            if (ex.Message.Contains("IX_Financeiro_ParametrosData_GrupoGerencialId"))
                throw new DatabaseValidationException(MensagemRestricao.IX_Financeiro_ParametrosData_GrupoGerencialId);

            // Constraint violations are found by searching the SqlException message for the
            // constraint name. Renaming the index or foreign key in the database stops the match,
            // and the error then falls through to the checks below.
            if (ex.Message.Contains("FK_Financeiro_ParametrosData_Principal_GruposGerenciais"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_GruposGerenciais_Financeiro_ParametrosData);

            // 50000 is the number SQL Server gives a RAISERROR raised with message text. The text
            // the procedure raised is passed to the user as a validation message. Any other number
            // is rethrown, so this method never returns normally.
            if (ex.Number == 50000)
            {
                throw new DatabaseValidationException(ex.Message);
            }
            else
                throw ex;
        }
        #endregion
        #region TryMethods

        /// <summary>
        /// Tenta obter ParametroData através de seu identificador
        /// </summary>
        /// <param name="id">Identificador do ParametroData</param>
        /// <param name="businessObject">ParametroData retornado por referência</param>
        /// <param name="verificarHasData">Executar verificação para busca de registro</param>
        /// <returns>Mensagem</returns>
        public static Mensagem TryGet(Guid id, out ParametroData businessObject, bool verificarHasData)
        {
            Mensagem mensagem = new Mensagem();

            // An out parameter must be assigned before the try, so on any failure the caller
            // receives null together with the error message.
            businessObject = null;
            try
            {
                businessObject = ParametroData.Get(id);            
            }
            catch (Exception e)
            {
                // CatchGetBlock fills the message from the exception; the caller then gets that
                // message and a null object.
                ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
                return mensagem;
            }

            if (verificarHasData)
            {
                // Covers the case where Get found no row and returned a shell object. The message
                // is built from the type name, here "ParametroData", while businessObject stays
                // non-null.
                if (!businessObject.HasData)
                {
                    mensagem = new Mensagem(String.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                    return mensagem;
                }
            }

            return mensagem;
        }

        /// <summary>
        /// The two-argument form always checks HasData.
        /// </summary>
        public static Mensagem TryGet(Guid id, out ParametroData businessObject)
        {
            return TryGet(id, out businessObject, true);
        }

		
        /// <summary>
        /// Tenta obter ParametroData através de grupoGerencial
        /// </summary>
        /// <param name="grupoGerencialId">Grupo gerencial do ParametroData</param>
        /// <param name="businessObject">ParametroData retornado por referência</param>
        /// <returns>Mensagem</returns>
        public static Mensagem TryGetByGrupoGerencial(Guid grupoGerencialId, out ParametroData businessObject)
        {
            Mensagem mensagem = new Mensagem();

            businessObject = null;
            ParametroDataViewListInfo listInfo;
            // Looks up the rows for the group through the list class. A failed lookup returns its
            // message with businessObject still null.
            mensagem = ParametroDataViewListInfo.TryGetByGrupoGerencialId(grupoGerencialId, out listInfo);
            if (!mensagem.Sucesso) 
                return mensagem;

            // When no parameters exist for the group, the lookup's message is returned unchanged
            // and businessObject is null. Callers must test for null as well as Sucesso.
            if (listInfo.Count == 0) 
                return mensagem;

            try
            {
                // Only the first entry is loaded. The unique index named in CheckDataBaseRules
                // allows at most one parameter set per group.
                businessObject = ParametroData.Get(listInfo[0].Id);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
                return mensagem;
            }

            return mensagem;
        }

        /// <summary>
        /// Tenta criar ParametroData
        /// </summary>
        /// <param name="businessObject">ParametroData retornado por referência</param>
        /// <returns>Mensagem</returns>
        public static Mensagem TryNew(out ParametroData businessObject)
        {
            Mensagem mensagem = new Mensagem();

            businessObject = null;

            try
            {
                // New can throw, for example from DataPortal.Create; CatchNewBlock then turns that
                // into the returned message.
                businessObject = ParametroData.New();
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchNewBlock(e, ref mensagem);
                return mensagem;
            }

            return mensagem;
        }

        /// <summary>
        /// Tenta deletar ParametroData através de seu identificador
        /// </summary>
        /// <param name="id">Identificador do ParametroData</param>
        /// <returns>Mensagem</returns>
        public static Mensagem TryDelete(Guid id)
        {
            Mensagem mensagem = new Mensagem();
            
            try
            {
                // The row count returned by Delete is ignored, so deleting an Id with no row still
                // counts as success.
                ParametroData.Delete(id);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(e, ref mensagem);
                // Replaces the message from CatchDeleteBlock with FalhaAoExcluir, formatted with
                // mensagem.Exception.Message. This relies on CatchDeleteBlock having filled
                // Exception.
                mensagem = new Mensagem(String.Format(Mensagens.MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
                return mensagem;
            }

            return mensagem;
        }

        /// <summary>
        /// Tenta Salvar o ParametroData
        /// </summary>
        /// <param name="businessObject">ParametroData retornado por referência</param>
        /// <returns>Mensagem</returns>
        public static Mensagem TrySave(ref ParametroData businessObject)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                // The null check throws and is caught at once, so a null argument becomes an
                // ArgumentoNulo message holding the stack trace, not an exception.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception e)
            {
                mensagem = new Mensagem(String.Format(MensagemDefeitoSF.ArgumentoNulo, e.StackTrace));
                return mensagem;
            }

            try
            {
                // Invalid objects are not sent to the database; the broken rules text goes into
                // the ObjetoNaoValido message.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(String.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                // CSLA refuses to save an object still in an edit session. ApplyEdit commits any
                // open BeginEdit level before Save.
                businessObject.ApplyEdit();
                // The reference is replaced with the object Save returns, which carries the saved
                // state. On an exception the caller keeps the original object.
                businessObject = businessObject.Save();
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchSaveBlock(e, ref mensagem);
                // Like TryDelete, the message from CatchSaveBlock is replaced with FalhaAoSalvar,
                // formatted with the message of the exception it recorded.
                mensagem = new Mensagem(String.Format(Mensagens.MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
                return mensagem;
            }

            return mensagem;
        }
        #endregion
        #region Data Transfer Object

        /// <summary>
        /// Serializable so the data portal can pass it to DataPortal_Delete. Id selects the row,
        /// and RowCount is written by ExecuteDelete and read by Delete.
        /// </summary>
        [Serializable()]
        protected class DeleteCriteria
        {
            public Guid Id;
            public int RowCount;
            public DeleteCriteria(Guid id)
            {
                this.Id = id;
            }
        }

        /// <summary>
        /// Fetch criteria carrying only the Id passed to Get. The data portal uses its type to
        /// choose DataPortal_Fetch(Criteria).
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
        #endregion
    }
    #endregion
}
