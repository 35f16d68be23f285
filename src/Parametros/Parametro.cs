/*
 * Parametro is an editable CSLA business object that holds one settings record per
 * GrupoGerencialId and persists it through the Financeiro_Parametros_Get, _Add, _Update and
 * _Delete stored procedures. Callers use the static factories (New, Get, Delete, or their Try*
 * wrappers). These go through Csla.DataPortal, which calls the DataPortal_* methods here to open a
 * connection, run one procedure and copy columns to and from the private fields. Each property
 * setter changes its field only when the value differs and then calls PropertyHasChanged, so the
 * object becomes dirty and its validation rules run again. Two string properties are kept
 * AES-encrypted in memory and in the database. The Parametros helper finds or creates the record
 * for a GrupoGerencialId.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Csla;
using Csla.Data;
using Csla.Validation;
using OtimizaCsla;

namespace FinanceiroLibrary.Parametros
{
    /// <summary>
    /// Parametro
    /// </summary>
    [System.Serializable]
    public class Parametro : PrincipalLibrary.Historicos.HistoricoBusinessBase<Parametro>
    {
        #region Properties

        /// <summary>
        /// Connection string captured by a successful fetch or insert; DataPortal_Update opens its
        /// connection with this value rather than PrincipalConnections, so an update reaches the
        /// same database the object was loaded from or first written to.
        /// </summary>
        private string _databaseConnection;

        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// Id
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        /// Guid _grupoGerencialId
        private Guid _grupoGerencialId = Guid.Empty;
        /// <summary>
        /// Id do Grupo Gerencial
        /// </summary>
        public Guid GrupoGerencialId
        {
            get
            {
                return _grupoGerencialId;
            }
            set
            {
                if (!_grupoGerencialId.Equals(value))
                {
                    _grupoGerencialId = value;
                    // PropertyHasChanged marks the object dirty, re-runs the rules for this
                    // property and raises PropertyChanged; IsDirty is what DataPortal_Update
                    // checks before deciding whether to run the update procedure.
                    PropertyHasChanged("GrupoGerencialId");
                }
            }
        }

        private bool _emailCopiaOculta = false;
        /// <summary>
        /// Indica que todos os e-mails enviados possuirão uma cópia para o Usuario que enviou
        /// </summary>
        [System.ComponentModel.DisplayName("Cópia oculta de emails para remetente")]
        public bool EmailCopiaOculta
        {
            get { return _emailCopiaOculta; }
            set
            {
                if (!_emailCopiaOculta.Equals(value))
                {
                    _emailCopiaOculta = value;
                    PropertyHasChanged("EmailCopiaOculta");
                }
            }
        }

        private int _tamanhoLogoBoleto = 0;
        /// <summary>
        /// Tamanho Logomarca Boleto
        /// </summary>
        [System.ComponentModel.DisplayName("Tamanho Logomarca Boleto")]
        public int TamanhoLogoBoleto
        {
            get { return _tamanhoLogoBoleto; }
            set
            {
                if (!_tamanhoLogoBoleto.Equals(value))
                {
                    _tamanhoLogoBoleto = value;
                    PropertyHasChanged("TamanhoLogoBoleto");
                }
            }
        }

        private int _larguraLogoBoleto = 0;
        /// <summary>
        /// Larguta Logomarca Boleto
        /// </summary>
        [System.ComponentModel.DisplayName("Largura Logomarca Boleto")]
        public int LarguraLogoBoleto
        {
            get { return _larguraLogoBoleto; }
            set
            {
                if (!_larguraLogoBoleto.Equals(value))
                {
                    _larguraLogoBoleto = value;
                    PropertyHasChanged("LarguraLogoBoleto");
                }
            }
        }

        private int _alturaLogoBoleto = 0;
        /// <summary>
        /// Altura Logomarca Boleto
        /// </summary>
        [System.ComponentModel.DisplayName("Altura Logomarca Boleto")]
        public int AlturaLogoBoleto
        {
            get { return _alturaLogoBoleto; }
            set
            {
                if (!_alturaLogoBoleto.Equals(value))
                {
                    _alturaLogoBoleto = value;
                    PropertyHasChanged("AlturaLogoBoleto");
                }
            }
        }

        private int _quantidadeMaximaRegistrosGrid = 0;
        /// <summary>
        /// Quantidade Máxima Registros Grid
        /// </summary>
        [System.ComponentModel.DisplayName("Quantidade Máxima Registros Grid")]
        public int QuantidadeMaximaRegistrosGrid
        {
            get { return _quantidadeMaximaRegistrosGrid; }
            set
            {
                if (!_quantidadeMaximaRegistrosGrid.Equals(value))
                {
                    _quantidadeMaximaRegistrosGrid = value;
                    PropertyHasChanged("QuantidadeMaximaRegistrosGrid");
                }
            }
        }

        private int _diasAlertaCertificadoVencido = 0;
        /// <summary>
        /// Quantidade de dias para antes do termino do certificado, utilizado para envio de email de alerta
        /// de vencimento, também utilizado em algumas telas a título de alerta
        /// </summary>
        [System.ComponentModel.DisplayName("Dias Alerta para Certificado Vencido")]
        public int DiasAlertaCertificadoVencido
        {
            get { return _diasAlertaCertificadoVencido; }
            set
            {
                if (!_diasAlertaCertificadoVencido.Equals(value))
                {
                    _diasAlertaCertificadoVencido = value;
                    PropertyHasChanged("DiasAlertaCertificadoVencido");
                }
            }
        }

        private string _chamadoEmail = string.Empty;
        /// <summary>
        /// Email
        /// </summary>
        [System.ComponentModel.DisplayName("E-mail")]
        public string ChamadoEmail
        {
            get { return _chamadoEmail; }
            set
            {
                // A null field is normalised to empty before the comparison, so Equals is never
                // called on a null reference when the stored value came from the database as null.
                if (String.IsNullOrEmpty(_chamadoEmail))
                {
                    _chamadoEmail = String.Empty;
                }

                // A null value does not equal the empty field, so the field can become null here;
                // the next set then resets it to empty before comparing.
                if (!_chamadoEmail.Equals(value))
                {
                    _chamadoEmail = value;
                    PropertyHasChanged("ChamadoEmail");
                }
            }
        }

        private string _chamadoSenha = string.Empty;
        /// <summary>
        /// Senha
        /// </summary>
        [System.ComponentModel.DisplayName("Senha")]
        public string ChamadoSenha
        {
            get { return _chamadoSenha; }
            set
            {
                // Same null handling as ChamadoEmail: the stored field is made non-null first so
                // the Equals call below cannot fail on a null field.
                if (String.IsNullOrEmpty(_chamadoSenha))
                {
                    _chamadoSenha = String.Empty;
                }

                if (!_chamadoSenha.Equals(value))
                {
                    _chamadoSenha = value;
                    PropertyHasChanged("ChamadoSenha");
                }
            }
        }

        private bool _chamadoAtivo = false;
        /// <summary>
        /// Parâmetro que indica se utiliza os dados cadastrados para acessar o sistema de chamados
        /// </summary>
        [System.ComponentModel.DisplayName("Utilizar os dados cadastrados para acessar o sistema de chamados")]
        public bool ChamadoAtivo
        {
            get { return _chamadoAtivo; }
            set
            {
                if (!_chamadoAtivo.Equals(value))
                {
                    _chamadoAtivo = value;
                    PropertyHasChanged("ChamadoAtivo");
                }
            }
        }

        private string _urlChamadoComAutenticacao = string.Empty;
        public string UrlChamadoComAutenticacao
        {
            get
            {
                return _urlChamadoComAutenticacao;
            }
            set
            {
                if (!_urlChamadoComAutenticacao.Equals(value))
                {
                    _urlChamadoComAutenticacao = value;
                    PropertyHasChanged("UrlChamadoComAutenticacao");
                }
            }
        }

        private string _urlChamado = string.Empty;
        public string UrlChamado
        {
            get
            {
                return _urlChamado;
            }
            set
            {
                if (!_urlChamado.Equals(value))
                {
                    _urlChamado = value;
                    PropertyHasChanged("UrlChamado");
                }
            }
        }

        private string _urlSuporteOnline = string.Empty;
        public string UrlSuporteOnline
        {
            get
            {
                return _urlSuporteOnline;
            }
            set
            {
                if (!_urlSuporteOnline.Equals(value))
                {
                    _urlSuporteOnline = value;
                    PropertyHasChanged("UrlSuporteOnline");
                }
            }
        }

        private int _limiteRegistrosAutoComplete = 0;
        public int LimiteRegistrosAutoComplete
        {
            get
            {
                return _limiteRegistrosAutoComplete;
            }
            set
            {
                if (!_limiteRegistrosAutoComplete.Equals(value))
                {
                    _limiteRegistrosAutoComplete = value;
                    PropertyHasChanged("LimiteRegistrosAutoComplete");

                }
            }
        }

        private Guid _financeiroAcessoId = Guid.Empty;
        public Guid FinanceiroAcessoId
        {
            get
            {
                return _financeiroAcessoId;
            }
            set
            {
                if (!_financeiroAcessoId.Equals(value))
                {
                    _financeiroAcessoId = value;
                    PropertyHasChanged("FinanceiroAcessoId");

                }
            }
        }

        private string _ultimaConsultaWebServiceDataHora = string.Empty;
        [NotNotifyPropertyChange]
        public string UltimaConsultaWebServiceDataHora
        {
            get
            {
                // An empty stored cipher text maps to an empty string without calling Decrypt,
                // which is the state of a new object and of a record saved with an empty column.
                if (String.IsNullOrEmpty(_ultimaConsultaWebServiceDataHora))
                {
                    return String.Empty;
                }
                // The field holds the cipher text, and the plain value exists only as the return
                // of this getter; it is decrypted with _tokenCriptografia at AES128 on every read.
                return Otimiza.Ciphering.AES.Decrypt(_ultimaConsultaWebServiceDataHora, _tokenCriptografia, Otimiza.Ciphering.AES.AESCryptographyLevel.AES128);
            }
            set
            {
                // The new value is encrypted first, and the comparison below is made between
                // cipher texts, so the object is marked changed only when the encrypted form
                // differs from the stored one.
                string encryptedValue = Otimiza.Ciphering.AES.Encrypt(value, _tokenCriptografia, Otimiza.Ciphering.AES.AESCryptographyLevel.AES128);

                if (!_ultimaConsultaWebServiceDataHora.Equals(encryptedValue))
                {
                    // The cipher text, not the plain value, is what AddInsertParameters and
                    // AddUpdateParameters send, so the database column stores the encrypted
                    // string.
                    _ultimaConsultaWebServiceDataHora = encryptedValue;
                    PropertyHasChanged("UltimaConsultaWebServiceDataHora");

                }
            }
        }

        private string _diasLimiteUtilizacao = string.Empty;
        [NotNotifyPropertyChange]
        public string DiasLimiteUtilizacao
        {
            get
            {
                if (String.IsNullOrEmpty(_diasLimiteUtilizacao))
                {
                    return String.Empty;
                }
                // Stored the same way as UltimaConsultaWebServiceDataHora: the getter decrypts
                // with the shared token, and an empty stored value returns empty without
                // decrypting.
                return Otimiza.Ciphering.AES.Decrypt(_diasLimiteUtilizacao, _tokenCriptografia, Otimiza.Ciphering.AES.AESCryptographyLevel.AES128);
            }
            set
            {
                // Encrypting before comparing means the plain value never reaches the field or the
                // database.
                string encryptedValue = Otimiza.Ciphering.AES.Encrypt(value, _tokenCriptografia, Otimiza.Ciphering.AES.AESCryptographyLevel.AES128);

                if (!_diasLimiteUtilizacao.Equals(encryptedValue))
                {
                    _diasLimiteUtilizacao = encryptedValue;
                    PropertyHasChanged("DiasLimiteUtilizacao");

                }
            }
        }

        private bool _registrarLogSql = false;
        public bool RegistrarLogSql
        {
            get
            {
                return _registrarLogSql;
            }
            set
            {
                if (!_registrarLogSql.Equals(value))
                {
                    _registrarLogSql = value;
                    PropertyHasChanged("RegistrarLogSql");

                }
            }
        }

        private bool _limparLogSql = false;
        public bool LimparLogSql
        {
            get { return _limparLogSql; }
            set
            {
                if (!_limparLogSql.Equals(value))
                {
                    _limparLogSql = value;
                    PropertyHasChanged("LimparLogSql");

                }
            }
        }

        /// <summary>
        /// A default of 30 days keeps VerificaValidadeLogSqlRules satisfied when LimparLogSql is
        /// later switched on for a new object.
        /// </summary>
        private int _validadeLogSql = 30;
        public int ValidadeLogSql
        {
            get { return _validadeLogSql; }
            set
            {
                if (!_validadeLogSql.Equals(value))
                {
                    _validadeLogSql = value;
                    PropertyHasChanged("ValidadeLogSql");
                }
            }
        }

        
        #endregion

        #region Methods

        /// <summary>
        /// CSLA uses this value as the object's identity in Equals and GetHashCode, so two
        /// instances with the same Id compare equal.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Validation Rules

        /// <summary>
        /// Both encrypted properties use this key to encrypt on set and decrypt on get. Values
        /// already stored were encrypted with it, so changing it leaves them unreadable through
        /// those getters.
        /// </summary>
        private string _tokenCriptografia = "<encryption-token>";
        private void AddCustomRules()
        {
        }

        private void AddCommonRules()
        {
            // This is a shared rule on LimiteRegistrosAutoComplete with a minimum of 1. The field
            // starts at 0, so a freshly created object is invalid until New assigns 20.
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs(
                "LimiteRegistrosAutoComplete", 1, "Os campos AutoComplete devem trazer pelo menos 1 registro."));

            // The dependency is two-way (true), so changing LimparLogSql re-runs the
            // ValidadeLogSql rules. This matters because VerificaValidadeLogSqlRules is registered
            // under ValidadeLogSql but also reads _limparLogSql.
            ValidationRules.AddDependantProperty("ValidadeLogSql", "LimparLogSql", true);
        }

        protected override void AddInstanceBusinessRules()
        {
            // This is registered per instance because the rule method reads this object's private
            // fields rather than the target argument. The broken-rule message is attached to
            // ValidadeLogSql.
            ValidationRules.AddInstanceRule(VerificaValidadeLogSqlRules, new RuleArgs("ValidadeLogSql",
                "A validade do Log Sql precisa ser maior ou igual a '1' dia."));
        }

        /// <summary>
        /// Fails only when cleaning is on and the retention is below one day. For example,
        /// LimparLogSql = true with ValidadeLogSql = 0 is broken, while LimparLogSql = false with
        /// ValidadeLogSql = 0 passes.
        /// </summary>
        private bool VerificaValidadeLogSqlRules(object target, RuleArgs e)
        {
            if (_limparLogSql && _validadeLogSql < 1)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Shared rules are registered here, and the instance rule is registered in
        /// AddInstanceBusinessRules.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        /// <summary>
        /// Checa as permissões de pesquisa
        /// </summary>
        /// <returns></returns>
        public static bool CanGetObject()
        {
            // The three permission checks each test a single role of the current CSLA principal.
            // They are static so a screen can query them before any instance exists.
            return Csla.ApplicationContext.User.IsInRole("Financeiro_ParametroViewGroup");
        }

        /// <summary>
        /// Checa as permissões de inclusão
        /// </summary>
        /// <returns></returns>
        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_ParametroAddGroup");
        }

        /// <summary>
        /// Checa as permissões e edição
        /// </summary>
        /// <returns></returns>
        public static bool CanEditObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_ParametroEditGroup");
        }

        /// <summary>
        /// Factory Method
        /// Creates a new <see cref="Parametro"/> object.
        /// </summary>
        /// <returns>A reference to the created <see cref="Parametro"/>.</returns>
        public static Parametro New()
        {
            // DataPortal.Create runs DataPortal_Create below, which checks the rules while every
            // field still holds its initial value; at that point the auto-complete limit of 0 is
            // broken.
            Parametro obj = Csla.DataPortal.Create<Parametro>();

            /// Valores Default
            obj.TamanhoLogoBoleto = 300;
            // Each default goes through its setter, so the new object is dirty. Setting
            // LimiteRegistrosAutoComplete to 20 re-runs its minimum rule and clears the broken
            // rule left by DataPortal_Create.
            obj.LarguraLogoBoleto = 500;
            obj.AlturaLogoBoleto = 200;
            obj.QuantidadeMaximaRegistrosGrid = 500;
            obj.DiasAlertaCertificadoVencido = 30;
            obj.LimiteRegistrosAutoComplete = 20;

            return obj;
        }

        /// <summary>
        /// Factory Method
        /// Gets an existing <see cref="Parametro"/> object.
        /// </summary>
        /// <param name="id">The Id property of the <see cref="Parametro"/> to retrieve.</param>
        /// <returns>A reference to the fetched <see cref="Parametro"/>.</returns>
        public static Parametro Get(Guid id)
        {
            // The fetch goes through DataPortal_Fetch, which raises RowNotFoundException when the
            // procedure returns no row for the Id.
            return Csla.DataPortal.Fetch<Parametro>(new Criteria(id));
        }

        /// <summary>
        /// Factory Method
        /// Deletes an existing <see cref="Parametro"/> object.
        /// </summary>
        /// <param name="id">The Id property of the <see cref="Parametro"/> to delete.</param>
        public static int Delete(Guid id)
        {
            // The criteria object carries the Id in and the affected row count out; ExecuteDelete
            // writes RowCount from ExecuteNonQuery.
            DeleteCriteria criteria = new DeleteCriteria(id);
            Csla.DataPortal.Delete(criteria);
            // Returns the count stored on this criteria instance, which is the number reported by
            // the delete procedure when the portal runs in process.
            return criteria.RowCount;
        }

        /// <summary>
        /// Factory Method
        /// Constructor protegido por segurança, para utilizar esta instancia utilize o 
        /// New() ou Get(id)
        /// </summary>
        protected Parametro()
        {
        }

        /// <summary>
        /// Called when a new <see cref="Parametro"/> object is being created.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Marked RunLocal, so creation never reaches the database; it only evaluates the rules
            // so broken rules are visible at once.
            ValidationRules.CheckRules();
        }

        #endregion Factory Methods

        #region Data Access Portal

        #region Criteria

        // used by private DataPortal methods DataPortal_Fetch
        [Serializable]
        protected class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            { Id = id; }
        }


        // used by private DataPortal methods DataPortal_Delete
        [Serializable]
        protected class DeleteCriteria
        {
            public Guid Id;
            /// <summary>
            /// Filled after the delete procedure runs; it stays 0 if the procedure reports no
            /// affected rows.
            /// </summary>
            public int RowCount;

            public DeleteCriteria(Guid id)
            {
                this.Id = id;
            }
        }

        #endregion

        /// <summary>
        /// Procedimento de busca com critério
        /// </summary>
        /// <param name="criteria"></param>
        private void DataPortal_Fetch(Criteria criteria)
        {
            // Fetches always read from PrincipalConnections; the connection string used here is
            // then stored for later updates.
            using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // A failure to open is wrapped with the connection so the caller receives a
                    // connection-specific exception instead of the raw one.
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, Criteria criteria)
        {
            using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                // The procedure is expected to return one row whose column names match the names
                // read in FetchObject.
                cm.CommandText = "Financeiro_Parametros_Get";

                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Recorded before reading so DataPortal_Update can reopen the same database
                    // even when this object is saved later on another call.
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    // Rules are checked after the fields are loaded directly, since loading
                    // bypasses the setters and would otherwise leave broken rules out of date.
                    ValidationRules.CheckRules();
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Only the first row is read; an empty result raises RowNotFoundException, and any
            // extra rows are ignored.
            if (!dr.Read())
            {
                throw new RowNotFoundException();
            }

            // Fields are assigned directly so loading does not mark the object dirty. Any read
            // failure, such as a missing column or a wrong type, is wrapped in
            // DataReaderException.
            try
            {
                _id = dr.GetGuid("Id");
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                _emailCopiaOculta = dr.GetBoolean("EmailCopiaOculta");
                _tamanhoLogoBoleto = dr.GetInt32("TamanhoLogoBoleto");
                _larguraLogoBoleto = dr.GetInt32("LarguraLogoBoleto");
                _alturaLogoBoleto = dr.GetInt32("AlturaLogoBoleto");
                _quantidadeMaximaRegistrosGrid = dr.GetInt32("QuantidadeMaximaRegistrosGrid");
                _diasAlertaCertificadoVencido = dr.GetInt32("DiasAlertaCertificadoVencido");
                _chamadoEmail = dr.GetString("ChamadoEmail");
                _chamadoSenha = dr.GetString("ChamadoSenha");
                _chamadoAtivo = dr.GetBoolean("ChamadoAtivo");
                _urlChamado = dr.GetString("UrlChamado");
                _urlChamadoComAutenticacao = dr.GetString("UrlChamadoComAutenticacao");
                _urlSuporteOnline = dr.GetString("UrlSuporteOnline");
                _limiteRegistrosAutoComplete = dr.GetInt32("LimiteRegistrosAutoComplete");
                // Both encrypted columns are loaded as stored cipher text and are decrypted only
                // by their property getters.
                _ultimaConsultaWebServiceDataHora = dr.GetString("UltimaConsultaWebServiceDataHora");
                _diasLimiteUtilizacao = dr.GetString("DiasLimiteUtilizacao");
                _financeiroAcessoId = dr.GetGuid("FinanceiroAcessoId");
                _registrarLogSql = dr.GetBoolean("RegistrarLogSql");
                _limparLogSql = dr.GetBoolean("LimparLogSql");
                _validadeLogSql = dr.GetInt32("ValidadeLogSql");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        #region Insert

        /// <summary>
        /// Insere um objeto na base de dados
        /// </summary>
        protected override void DataPortal_Insert()
        {
            // A new record is always written through PrincipalConnections; the connection string
            // is captured only after the insert succeeds.
            using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }

                // Insert runs before UpdateChildren on the same open connection.
                ExecuteInsert(cn);

                UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(CoreLibrary.OtmSqlConnection cn)
        {
            using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Parametros_Add";

                AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                    // Assigned only after ExecuteNonQuery returns, so a failed insert leaves the
                    // stored connection string unchanged.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules always throws, so a SqlException never lets the insert
                    // complete silently.
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(CoreLibrary.OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@EmailCopiaOculta", _emailCopiaOculta);
            cm.Parameters.AddWithValue("@TamanhoLogoBoleto", _tamanhoLogoBoleto);
            cm.Parameters.AddWithValue("@LarguraLogoBoleto", _larguraLogoBoleto);
            cm.Parameters.AddWithValue("@AlturaLogoBoleto", _alturaLogoBoleto);
            cm.Parameters.AddWithValue("@QuantidadeMaximaRegistrosGrid", _quantidadeMaximaRegistrosGrid);
            cm.Parameters.AddWithValue("@DiasAlertaCertificadoVencido", _diasAlertaCertificadoVencido);
            cm.Parameters.AddWithValue("@ChamadoEmail", _chamadoEmail);
            cm.Parameters.AddWithValue("@ChamadoSenha", _chamadoSenha);
            cm.Parameters.AddWithValue("@ChamadoAtivo", _chamadoAtivo);
            cm.Parameters.AddWithValue("@UrlChamado", _urlChamado);
            cm.Parameters.AddWithValue("@UrlChamadoComAutenticacao", _urlChamadoComAutenticacao);
            cm.Parameters.AddWithValue("@UrlSuporteOnline", _urlSuporteOnline);
            cm.Parameters.AddWithValue("@LimiteRegistrosAutoComplete", _limiteRegistrosAutoComplete);
            cm.Parameters.AddWithValue("@UltimaConsultaWebServiceDataHora", _ultimaConsultaWebServiceDataHora);
            cm.Parameters.AddWithValue("@DiasLimiteUtilizacao", _diasLimiteUtilizacao);
            cm.Parameters.AddWithValue("@FinanceiroAcessoId", _financeiroAcessoId);
            cm.Parameters.AddWithValue("@RegistrarLogSql",_registrarLogSql);
            cm.Parameters.AddWithValue("@LimparLogSql", _limparLogSql);
            cm.Parameters.AddWithValue("@ValidadeLogSql ", _validadeLogSql);
        }
        #endregion

        #region Update
        protected override void DataPortal_Update()
        {
            // The connection comes from the string captured at fetch or insert, not from
            // PrincipalConnections.
            using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(_databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }

                // A clean object skips the update procedure, but the connection is still opened
                // and UpdateChildren still runs.
                if (IsDirty)
                {
                    ExecuteUpdate(cn);
                }

                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(CoreLibrary.OtmSqlConnection cn)
        {
            using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Parametros_Update";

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
        /// Every column is sent on each update, not just the properties that changed.
        /// </summary>
        private void AddUpdateParameters(CoreLibrary.OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@EmailCopiaOculta", _emailCopiaOculta);
            cm.Parameters.AddWithValue("@TamanhoLogoBoleto", _tamanhoLogoBoleto);
            cm.Parameters.AddWithValue("@LarguraLogoBoleto", _larguraLogoBoleto);
            cm.Parameters.AddWithValue("@AlturaLogoBoleto", _alturaLogoBoleto);
            cm.Parameters.AddWithValue("@QuantidadeMaximaRegistrosGrid", _quantidadeMaximaRegistrosGrid);
            cm.Parameters.AddWithValue("@DiasAlertaCertificadoVencido", _diasAlertaCertificadoVencido);
            cm.Parameters.AddWithValue("@ChamadoEmail", _chamadoEmail);
            cm.Parameters.AddWithValue("@ChamadoSenha", _chamadoSenha);
            cm.Parameters.AddWithValue("@ChamadoAtivo", _chamadoAtivo);
            cm.Parameters.AddWithValue("@UrlChamado", _urlChamado);
            cm.Parameters.AddWithValue("@UrlChamadoComAutenticacao", _urlChamadoComAutenticacao);
            cm.Parameters.AddWithValue("@UrlSuporteOnline", _urlSuporteOnline);
            cm.Parameters.AddWithValue("@LimiteRegistrosAutoComplete", _limiteRegistrosAutoComplete);
            cm.Parameters.AddWithValue("@UltimaConsultaWebServiceDataHora", _ultimaConsultaWebServiceDataHora);
            cm.Parameters.AddWithValue("@DiasLimiteUtilizacao", _diasLimiteUtilizacao);
            cm.Parameters.AddWithValue("@FinanceiroAcessoId", _financeiroAcessoId);
            cm.Parameters.AddWithValue("@RegistrarLogSql",_registrarLogSql);
            cm.Parameters.AddWithValue("@LimparLogSql", _limparLogSql);
            cm.Parameters.AddWithValue("@ValidadeLogSql ", _validadeLogSql);
        }
        #endregion

        private void UpdateChildren(CoreLibrary.OtmSqlConnection cn)
        {
        }

        #region Delete

        /// <summary>
        /// Self explanatory... deletes an object from de database
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            // Self-deletion reuses the criteria path with this object's Id; the row count it
            // produces is discarded.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteDelete(cn, criteria);
            }
        }

        private void ExecuteDelete(CoreLibrary.OtmSqlConnection cn, DeleteCriteria criteria)
        {
            using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Parametros_Delete";

                cm.Parameters.AddWithValue("@Id", criteria.Id);

                try
                {
                    // The affected row count from ExecuteNonQuery is written back so Delete can
                    // return it.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }
        #endregion

        /// <summary>
        /// Saves the object to the database.
        /// </summary>
        public override Parametro Save()
        {
            // CSLA's Save returns a new instance after the portal call, so callers must replace
            // their reference with the returned object, as TrySave does.
            return base.Save();
        }

        /// <summary>
        /// Checks for rule violation messages trapped by
        /// the db.
        /// </summary>
        private void CheckDataBaseRules(System.Data.SqlClient.SqlException ex)
        {
            // A foreign-key violation on GrupoGerencialId is detected by the constraint name in
            // the message and turned into a validation exception with a readable message.
            if (ex.Message.Contains("FK_Financeiro_Parametros_Principal_GruposGerenciais"))
            {
                throw new DatabaseValidationException(Mensagens.MensagemRestricao.FK_Financeiro_Parametros_Principal_GruposGerenciais);
            }

            // SQL Server uses error number 50000 for RAISERROR calls with a message string, so
            // procedure-raised messages pass through as validation errors.
            if (ex.Number == 50000)
            {
                throw new DatabaseValidationException(ex.Message);
            }
            else
            {
                // Any other database error is rethrown, so this method never returns normally.
                throw ex;
            }
        }


        #endregion

        #region Try Methods

        /// <summary>
        /// Factory Method
        /// Gets an existing <see cref="Parametro"/> object.
        /// </summary>
        /// <param name="id">The Id property of the <see cref="Parametro"/> to retrieve.</param>
        /// <param name="businessObject">Busness Object</param>
        /// <returns>A reference to the fetched <see cref="Parametro"/>.</returns>
        public static OtimizaCoreSF.Mensagem TryGet(Guid id, out Parametro businessObject)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                // On any exception the out parameter stays null and the exception is recorded in
                // the returned message by CatchGetBlock.
                businessObject = Get(id);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }

            return retorno;
        }

        /// <summary>
        /// Tenta obter os parametros por grupo gerencial
        /// </summary>
        /// <param name="grupoGerencialId"></param>
        /// <param name="businessObject"></param>
        /// <returns></returns>
        public static OtimizaCoreSF.Mensagem TryGetPorGrupoGerencial(Guid grupoGerencialId, out Parametro businessObject)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            ParametroViewListInfo listInfo;
            // The lookup result replaces the message created above, so a failed lookup is returned
            // as is with a null object.
            retorno = ParametroViewListInfo.TryGetByGrupoGerencialId(grupoGerencialId, out listInfo);

            // When the lookup succeeds but finds nothing, the message still reports success and
            // businessObject stays null, so callers must check both.
            if (retorno.Sucesso && listInfo.Count > 0)
            {
                try
                {
                    // Only the first listed record is loaded; any further records for the same
                    // group are ignored.
                    businessObject = Get(listInfo[0].Id);
                }
                catch (Exception ex)
                {
                    OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
                }
            }

            return retorno;
        }

        /// <summary>
        /// Factory Method
        /// Creates a new <see cref="Parametro"/> object.
        /// </summary>
        /// <param name="businessObject">Busness Object</param>
        /// <returns>A reference to the created <see cref="Parametro"/>.</returns>
        public static OtimizaCoreSF.Mensagem TryNew(out Parametro businessObject)
        {
            businessObject = null;
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();

            try
            {
                // On failure businessObject stays null, and CatchNewBlock records the error in the
                // returned message.
                businessObject = New();
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref retorno);
            }

            return retorno;
        }

        /// <summary>
        /// Factory Method
        /// Deletes an existing <see cref="Parametro"/> object.
        /// </summary>
        /// <param name="id">The Id property of the <see cref="Parametro"/> to delete.</param>
        public static OtimizaCoreSF.Mensagem TryDelete(Guid id)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            try
            {

                // The deleted row count is not returned by this wrapper.
                Delete(id);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchDeleteBlock(ex, ref retorno);
                // The message is rebuilt from the exception that CatchDeleteBlock stored in
                // retorno, so that call must set retorno.Exception before this line runs.
                retorno = new OtimizaCoreSF.Mensagem(string.Format(Mensagens.MensagemErro.FalhaAoExcluir, retorno.Exception.Message));
            }

            return retorno;
        }

        /// <summary>
        /// Factory Method
        /// Saves an existing <see cref="Parametro"/> object.
        /// </summary>
        /// <param name="businessObject">Busness Object</param>
        public static OtimizaCoreSF.Mensagem TrySave(ref Parametro businessObject)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();

            try
            {
                // The null check is thrown and caught at once so the caller gets a message, built
                // from the stack trace, instead of an exception.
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

            try
            {
                // An invalid object is not saved; the message carries the broken-rules text, and
                // businessObject keeps the unsaved instance.
                if (!businessObject.IsValid)
                {
                    retorno = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return retorno;
                }

                // ApplyEdit closes any pending edit level before Save, since CSLA refuses to save
                // an object still in an edit.
                businessObject.ApplyEdit();
                // On success the ref parameter is replaced with the instance returned by Save; on
                // failure it keeps pointing to the original object.
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(ex, ref retorno);
                // The message is rebuilt from the exception that CatchSaveBlock stored in retorno.
                retorno = new OtimizaCoreSF.Mensagem(string.Format(Mensagens.MensagemErro.FalhaAoSalvar, retorno.Exception.Message));
            }

            return retorno;
        }

        #endregion           

        #region AppSettings
        public static string CertificadoDigitalSerie
        {
            get
            {
                // Read from the running application's appSettings; returns null when the key is
                // absent.
                return System.Configuration.ConfigurationManager.AppSettings["CertificadoDigitalSerie"];
            }
            set
            {
                // Opens the executable's own configuration file on disk rather than the in-memory
                // copy.
                System.Configuration.Configuration appconfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                // The key must already exist in the file, because the indexer result is
                // dereferenced directly.
                appconfig.AppSettings.Settings["CertificadoDigitalSerie"].Value = value;
                appconfig.Save(System.Configuration.ConfigurationSaveMode.Modified, true);
                // Refreshing the section makes the getter see the saved value; without it
                // ConfigurationManager would keep returning the cached value.
                System.Configuration.ConfigurationManager.RefreshSection("appSettings");
            }
        }
        #endregion

        #region Métodos Auxiliares

        /// <summary>
        /// Static field shared by every caller; each call to Parametros overwrites it before
        /// returning it.
        /// </summary>
        private static Parametro _parametros = null;
        public static Parametro Parametros(Guid grupoGerencialId)
        {
            // An empty group id skips the lookup and always yields a new, unsaved object.
            if (grupoGerencialId != Guid.Empty)
            {
                ParametroViewListInfo parametroViewListInfo;
                OtimizaCoreSF.Mensagem retorno = ParametroViewListInfo.TryGetByGrupoGerencialId(grupoGerencialId, out parametroViewListInfo);
                // Unlike TryGetPorGrupoGerencial, a failed lookup here raises
                // InvalidOperationException and keeps the original exception as the inner one.
                if (!retorno.Sucesso)
                    throw new InvalidOperationException(retorno.Descricao, retorno.Exception);

                // When the group has at least one record, the first one is loaded; otherwise a new
                // object with the defaults from New is returned.
                if (parametroViewListInfo.Count > 0)
                {
                    _parametros = Parametro.Get(parametroViewListInfo[0].Id);
                }
                else
                {
                    _parametros = Parametro.New();
                }
            }
            else
            {
                _parametros = Parametro.New();
            }

            // For a fetched record with the same group this changes nothing; for a new object it
            // sets the group and marks it dirty, so saving it inserts a record for that group.
            _parametros.GrupoGerencialId = grupoGerencialId;
            return _parametros;
        }

        #endregion
    }
}
