/*
 * Holds an email message record with a managerial group, name, subject, description and three
 * attachment flags, as a CSLA business object persisted through stored procedures. The static New,
 * Get and Delete methods go through DataPortal, which routes to the DataPortal_* overrides. Those
 * methods open a connection and delegate to Execute* helpers that add parameters and map SQL
 * constraint errors into validation exceptions. The Try* wrappers turn exceptions into a returned
 * Mensagem instead of throwing. Fetch and insert record the connection string in
 * _databaseConnection, and DataPortal_Update reopens that same connection, so an update needs a
 * prior fetch or insert.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;

using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;

using System.Data.SqlClient;
using Csla;
using Csla.Validation;
using Csla.Data;

using OtimizaCsla;

using CoreLibrary;

using PrincipalLibrary.Historicos;
using OtimizaCoreSF;
using Mensagens;

namespace FinanceiroLibrary.Email
{
    [Serializable]
    public class MensagemEmail : HistoricoBusinessBase<MensagemEmail>
    {
        #region Métodos Membro
        
        /// <summary>
        /// Propriedade associada ao campo "Id" da tabela equivalente no banco de dados.
        /// Restrição: PK, Not Null.
        /// </summary>
        [NotUndoable]
        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// Read-only. A new object gets a fresh Guid when constructed, and FetchObject overwrites
        /// it with the stored key. The attribute marks it as primary key and identity for data
        /// binding.
        /// </summary>
        [DataObjectFieldAttribute(true, true)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Starts as Guid.Empty, which fails the GuidRequired rule until a group is assigned.
        /// </summary>
        private Guid _grupoGerencialId = Guid.Empty;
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

        /// <summary>
        /// The placeholder value passes both the required rule and the 50-character rule until a
        /// real name replaces it.
        /// </summary>
        private string _nome = "__TEMP__";
        [NotNotifyPropertyChange]
        public string Nome
        {
            get { return _nome; }
            set
            {
                // Null becomes empty, and the value is trimmed before comparing. So setting "
                // Aviso " over "Aviso" raises no change notification.
                if (value == null) { value = String.Empty; }
                value = value.Trim();
                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        private string _assunto = String.Empty;
        public string Assunto
        {
            get { return _assunto; }
            set
            {
                // Same normalization as Nome. The rules require this value and cap it at 255
                // characters.
                if (value == null) { value = String.Empty; }
                value = value.Trim();
                if (!_assunto.Equals(value))
                {
                    _assunto = value;
                    PropertyHasChanged("Assunto");
                }
            }
        }

        private string _descricao = String.Empty;
        [NotNotifyPropertyChange]
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                // Same normalization as Nome. Descricao is required but has no length rule.
                if (value == null) { value = String.Empty; }
                value = value.Trim();
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        /// <summary>
        /// Connection string captured after a fetch or a successful insert. DataPortal_Update opens
        /// with it, and it stays null on an object that was only created.
        /// </summary>
        string _databaseConnection = null;

        #endregion

        #region Status Anexar

        /// <summary>
        /// The three attachment flags are saved and loaded as-is, with no validation rule attached.
        /// </summary>
        private bool _anexarBoleto = false;
        public bool AnexarBoleto
        {
            get { return _anexarBoleto; }
            set
            {
                if (!_anexarBoleto.Equals(value))
                {
                    _anexarBoleto = value;
                    PropertyHasChanged("AnexarBoleto");
                }
            }
        }

        private bool _anexarNotaFiscal = false;
        public bool AnexarNotaFiscal
        {
            get { return _anexarNotaFiscal; }
            set
            {
                if (!_anexarNotaFiscal.Equals(value))
                {
                    _anexarNotaFiscal = value;
                    PropertyHasChanged("AnexarNotaFiscal");
                }
            }
        }

        private bool _anexarResumoCobranca = false;
        public bool AnexarResumoCobranca
        {
            get { return _anexarResumoCobranca; }
            set
            {
                if (!_anexarResumoCobranca.Equals(value))
                {
                    _anexarResumoCobranca = value;
                    PropertyHasChanged("AnexarResumoCobranca");
                }
            }
        }

        #endregion Status Anexar

        #region Construtor
        /// <summary>
        /// Construtor da classe.
        /// </summary>
        /// 
        private MensagemEmail()
        { /* Nada a fazer */ }
        #endregion

        #region Métodos
        /// <summary>
        /// Método necessário para colocar erros no objeto de usuário (UI), por que o BindingList não
        /// permite chamar o método DataPortal_Create com parâmetros, pois não usa os argumentos 
        /// e não bate com o método existente.
        /// Evita que o objeto se transforme em somente de leitura.
        /// </summary>
        public static MensagemEmail New()
        {
            // Runs DataPortal_Create locally, which checks rules at once. A new object therefore
            // already reports broken rules, such as the empty GrupoGerencialId.
            return DataPortal.Create<MensagemEmail>();
        }
        public static MensagemEmail Get(Guid id)
        {
            // The Criteria is routed by the data portal to the private DataPortal_Fetch(Criteria).
            return DataPortal.Fetch<MensagemEmail>(new Criteria(id));
        }

        public static void Delete(Guid id)
        {
            // Deletes only if the fetch found a row. Delete marks the object, ApplyEdit commits
            // pending edits, and Save then runs DataPortal_DeleteSelf.
            MensagemEmail obj = MensagemEmail.Get(id);
            if (obj.HasData)
            {
                obj.Delete();
                obj.ApplyEdit();
                obj.Save();
            }
        }
        
        
        /// <summary>
        /// Exceptions from Get are converted by CatchGetBlock and returned. When verificarHasData
        /// is set and no row exists, it returns a not-found message naming the type, while
        /// businessObject still holds the empty fetched object.
        /// </summary>
        public static Mensagem TryGet(Guid id, out MensagemEmail businessObject, bool verificarHasData)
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

            if (verificarHasData)
            {
                if (!businessObject.HasData)
                {
                    mensagem = new Mensagem(String.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                    return mensagem;
                }
            }

            return mensagem;
        }
        public static Mensagem TryGet(Guid id, out MensagemEmail businessObject)
        {
            // The short overload always checks HasData.
            return MensagemEmail.TryGet(id, out businessObject, true);
        }
        public static Mensagem TryNew(out MensagemEmail businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                // On failure, businessObject stays null, and only the handler's message reports
                // the error.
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
                // On failure, the handler's message is replaced by FalhaAoExcluir formatted with
                // the exception message that the handler recorded.
                MensagemEmail.Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                mensagem = new Mensagem(String.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }

            return mensagem;
        }
        /// <summary>
        /// Passed by ref because Save returns the saved instance, which replaces the caller's
        /// reference. An invalid object is never saved, and the result lists its broken rules.
        /// </summary>
        public static Mensagem TrySave(ref MensagemEmail businessObject)
        {
            Mensagem mensagem = new Mensagem();

            try { if (businessObject == null) { throw new ArgumentNullException("businessObject"); } }
            catch (Exception ex) { mensagem = new Mensagem(String.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace)); return mensagem; }

            try
            {
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(String.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }
                businessObject.ApplyEdit();
                // Callers must keep using this returned instance, not the one they passed in.
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                // Like TryDelete, wraps the recorded exception message in FalhaAoSalvar.
                mensagem = new Mensagem(String.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }

        #endregion Métodos

        #region Regras de Negócio e Validação

        protected override object GetIdValue()
        {
            // CSLA uses this value for object identity and equality.
            return _id;
        }

        private void AddCustomRules() { /* Nada a fazer */ }

        /// <summary>
        /// Método que aguarda a execução do método apenas no servidor, 
        /// evitando a chamada do mesmo no cliente (UI).
        /// </summary>
        private void AddCommonRules()
        {
            // Campos obrigatórios
            this.ValidationRules.AddRule(CommonRules.GuidRequired, "GrupoGerencialId");

            // Nome is required and limited to 50 characters after trimming.
            this.ValidationRules.AddRule(CommonRules.StringRequired, "Nome");
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Nome", 50));

            this.ValidationRules.AddRule(CommonRules.StringRequired, "Assunto");
            // Assunto is limited to 255 characters.
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Assunto", 255));

            this.ValidationRules.AddRule(CommonRules.StringRequired, "Descricao");
        }

        /// <summary>
        /// Regras de negócio.
        /// </summary>
        protected override void AddBusinessRules()
        {
            // Common rules are registered before custom ones. AddCustomRules adds none.
            AddCommonRules();
            AddCustomRules();
        }

        #endregion Regras de Negócio e Validação

        #region Database

        /// <summary>
        /// Método que aguarda a execução do método no cliente e no servidor, 
        /// sempre que a mesma classe é criada tanto no cliente (UI) como no servidor (DataPortal).
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Evaluates all rules on creation so the UI sees broken rules before any edit.
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Serializable so that it can cross the data portal to the server.
        /// </summary>
        [Serializable()]
        private class Criteria
        {
            public Guid Id;
            public Criteria(Guid id)
            {
                this.Id = id;
            }
        }

        #endregion Database

        #region Métodos de Leitura, Inserção, Atualização e Exclusão de dados no "Database"

        /// <summary>
        /// Método que aguarda a execução do método no cliente e no servidor, 
        /// sempre que a consulta estiver apontada para o Stored Procedure.
        /// Assim, sem chamar o método "DataPortal_Fetch" de uma outra forma, a
        /// consulta do objeto criado com o banco de dados sempre ocorrerá.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                // A failed open is wrapped in DatabaseConnectionException along with the
                // connection.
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
                // Loads a single message by its Id through the Get stored procedure.
                cm.CommandText = "Financeiro_Mensagens_Get";
                
                cm.Parameters.AddWithValue("@Id", criteria.Id);


                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // The connection string is stored even when no row comes back.
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    // Rules run after the fields are loaded, so broken rules reflect the stored
                    // values. FetchChildren does nothing.
                    ValidationRules.CheckRules();
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // When ReadData reports no row, the fields keep their defaults, including the fresh Id
            // and the "__TEMP__" name.
            if (!ReadData(dr)) { return; }

            try
            {
                this._id = dr.GetGuid("Id");
                this._grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                this._nome = dr.GetString("Nome");
                this._assunto = dr.GetString("Assunto");
                this._descricao = dr.GetString("Descricao");
                this._anexarBoleto = dr.GetBoolean("AnexarBoleto");
                this._anexarNotaFiscal = dr.GetBoolean("AnexarNotaFiscal");
                this._anexarResumoCobranca = dr.GetBoolean("AnexarResumoCobranca");
            }
            catch (Exception ex)
            {
                // Any failure reading a column is wrapped in DataReaderException.
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        { }

        /// <summary>
        /// Método que executa a inserção de dados no banco e aguarda a
        /// execução do método apenas no servidor.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            // Inserts always use the principal connections, not _databaseConnection.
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
                cm.CommandText = "Financeiro_Mensagens_Add";

                AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                    // Captured only after the insert succeeds, so a following update runs against
                    // the same database.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules throws in every branch, so no SQL error is swallowed
                    // here.
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", this._id);
            cm.Parameters.AddWithValue("@GrupoGerencialId", this._grupoGerencialId);
            cm.Parameters.AddWithValue("@Nome", this._nome);
            cm.Parameters.AddWithValue("@Assunto", this._assunto);
            cm.Parameters.AddWithValue("@Descricao", this._descricao);
            cm.Parameters.AddWithValue("@AnexarBoleto", this._anexarBoleto);
            cm.Parameters.AddWithValue("@AnexarNotaFiscal", this._anexarNotaFiscal);
            cm.Parameters.AddWithValue("@AnexarResumoCobranca", this._anexarResumoCobranca);
        }

        /// <summary>
        /// Método que executa a atualização de dados no banco e aguarda a
        /// execução do método apenas no servidor.
        /// </summary>
        protected override void DataPortal_Update()
        {
            // Depends on _databaseConnection having been set by a fetch or insert on this object.
            using (OtmSqlConnection cn = new OtmSqlConnection(this._databaseConnection))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

                // The update runs only when something changed. UpdateChildren runs regardless and
                // does nothing.
                if (this.IsDirty) { ExecuteUpdate(cn); }

                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Mensagens_Update";
                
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
            // The parameters match the insert list one for one.
            cm.Parameters.AddWithValue("@GrupoGerencialId", this._grupoGerencialId);
            cm.Parameters.AddWithValue("@Nome", this._nome);
            cm.Parameters.AddWithValue("@Assunto", this._assunto);
            cm.Parameters.AddWithValue("@Descricao", this._descricao);
            cm.Parameters.AddWithValue("@AnexarBoleto", this._anexarBoleto);
            cm.Parameters.AddWithValue("@AnexarNotaFiscal", this._anexarNotaFiscal);
            cm.Parameters.AddWithValue("@AnexarResumoCobranca", this._anexarResumoCobranca);
        }

        private void UpdateChildren(OtmSqlConnection cn)
        { }

        protected override void DataPortal_DeleteSelf()
        {
            // Delegates with the object's own Id, so deleting self and deleting by criteria share
            // one path.
            DataPortal_Delete(new Criteria(this._id));
        }

        /// <summary>
        /// Método que executa a exclusão de dados no banco e aguarda a
        /// execução do método apenas no servidor.
        /// </summary>
        /// <param name="criteria">Critério (ID) da exclusão.</param>
        private void DataPortal_Delete(Criteria criteria)
        {
            // Delete uses the principal connections, like fetch and insert.
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

                ExecuteDelete(cn, criteria);
            }
        }

        private void ExecuteDelete(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {           
                cm.CommandType = CommandType.StoredProcedure; 
                cm.CommandText = "Financeiro_Mensagens_Delete";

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
        #endregion Métodos de Leitura, Inserção, Atualização e Exclusão de dados no "Database"

        #region Auxiliares

        /// <summary>
        /// Método que verifica as regras de restrições do banco, como PK, FK, índices e regras.
        /// 
        /// O método internamente faz o seguinte:
        ///     Verificar se "ex.Message" contém o nome da restrição.
        ///     Então, lançar uma exceção de validação com a mensagem da restrição.
        ///     Fazer tratamento não informando que houve erro de cadastro, mas de restrição.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            // Maps known constraint names found in the error text to friendly messages. Hitting
            // the unique index on group and name means the name already exists in that group, and
            // hitting the FK means the group does not exist. SQL Server gives RAISERROR messages
            // without a message id the number 50000, so their text is surfaced as a validation
            // error. Any other error is rethrown.
            if(ex.Message.Contains("IX_Financeiro_Mensagens_GrupoGerencial_Nome")) {
                throw new Csla.DatabaseValidationException(MensagemRestricao.IX_Financeiro_Mensagens_GrupoGerencial_Nome);
            }
            else if (ex.Message.Contains("FK_Financeiro_Mensagens_Principal_GruposGerenciais"))
            {
                throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Principal_GruposGerenciais_Financeiro_Mensagens);
            }
            else if (ex.Number == 50000) { throw new Csla.DatabaseValidationException(ex.Message); }
            else { throw ex; }
        }

        #endregion Auxiliares

    }
}
