/*
 * Keeps one inspection-responsible record: a company link, a function link, personal and address
 * data, two phones and a set of flags, loaded from and saved to the database through stored
 * procedures. It is a CSLA business object, so callers go through the static factories (New, Get,
 * Delete) or the Try* wrappers, and the data portal routes the work to the DataPortal_* methods.
 * Property setters normalize input, mark the object dirty and rerun validation rules, which
 * TrySave checks before calling Save. The connection string captured on fetch, insert or child
 * load is the one DataPortal_Update later reuses, and SQL errors on write are translated into
 * validation exceptions with readable messages.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using Csla.Validation;
using CoreLibrary;
using PrincipalLibrary.Historicos;
using Otimiza;
using OtimizaCsla;
using OtimizaCsla.Validation;

namespace FinanceiroLibrary.ResponsaveisInspecao
{
    /// <summary>
    /// Marked serializable so the CSLA data portal can copy the object between client and server.
    /// </summary>
    [Serializable()]
    public class ResponsavelInspecao : HistoricoBusinessBase<ResponsavelInspecao>
    {
        /// <summary>
        /// A fresh key is generated at construction so a new object already has its Id before
        /// insert; FetchObject overwrites it with the stored value.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        private Guid _principalEmpresasId = Guid.Empty;
        /// <summary>
        /// Connection string remembered after a fetch, a successful insert or a child load;
        /// DataPortal_Update opens this string instead of CoreDatabase.PrincipalConnections, so an
        /// object that has never been fetched or inserted has none to update with.
        /// </summary>
        private string _databaseConnection;
        private Guid _principalFuncaoId = Guid.Empty;
        private string _nome = string.Empty;
        private string _cpf = string.Empty;
        private string _rg = string.Empty;
        private string _crea = string.Empty;
        /// <summary>
        /// Defaults to the moment of construction, so a new record starts with today's date rather
        /// than an empty date.
        /// </summary>
        private SmartDate _dataExpedicaoCrea = new SmartDate(DateTime.Now);
        /// <summary>
        /// Display name of the function, filled by ObterFuncao after a fetch; it is neither read
        /// from the reader in FetchObject nor sent in any insert or update parameter.
        /// </summary>
        private string _funcao = string.Empty;
        private string _cep = string.Empty;
        private string _logradouro = string.Empty;
        private string _numero = string.Empty;
        private string _complemento = string.Empty;
        private string _bairro = string.Empty;
        private string _municipio = string.Empty;
        private string _uf = string.Empty;
        private Guid _telefoneTipo1 = Guid.Empty;
        private string _telefone1DDD = string.Empty;
        private string _telefone1 = string.Empty;
        private Guid _telefoneTipo2 = Guid.Empty;
        private string _telefone2DDD = string.Empty;
        private string _telefone2 = string.Empty;
        private string _email = string.Empty;
        private string _carimbo = string.Empty;
        private string _sexo = string.Empty;
        /// <summary>
        /// New records start active; the three inspector flags below start off.
        /// </summary>
        private bool _situacao = true;
        private bool _inspetorCipp = false;
        private bool _inspetorCiv = false;
        private bool _inspetorSegurancaVeicular = false;


        /// <summary>
        /// Flags Id as primary key and not an identity column for data-bound controls, since the
        /// key is a Guid assigned in code.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            // Read-only: the key changes only through construction or FetchObject.
            get { return this._id; }
        }

        public Guid PrincipalEmpresasId
        {
            get { return this._principalEmpresasId; }
            set
            {
                // Setting the same value is a no-op, so the object is not marked dirty and no
                // rules rerun; PropertyHasChanged does both for the named property when the value
                // really differs.
                if (!this._principalEmpresasId.Equals(value))
                {
                    this._principalEmpresasId = value;
                    this.PropertyHasChanged("PrincipalEmpresasId");
                }
            }
        }

        public Guid PrincipalFuncaoId
        {
            get { return this._principalFuncaoId; }
            set
            {
                if (!this._principalFuncaoId.Equals(value))
                {
                    this._principalFuncaoId = value;
                    this.PropertyHasChanged("PrincipalFuncaoId");
                }
            }
        }

        public string Nome
        {
            get { return this._nome; }
            set
            {
                // Null becomes empty and the value is trimmed before comparison, so "  Ana " and
                // "Ana" count as the same value and the StringRequired rule sees blanks as empty.
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._nome.Equals(value))
                {
                    this._nome = value;
                    this.PropertyHasChanged("Nome");
                }
            }
        }

        public string CPF
        {
            get { return this._cpf; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();

                // Empty input is left empty so the required rule can flag it; anything else is
                // stripped of its current mask and re-rendered with the pattern, which is 14
                // characters long (11 placeholders plus three separators) and matches the
                // 14-character maximum rule.
                if (!string.IsNullOrEmpty(value))
                {
                    // Because the stored form is always the masked one, the equality check below
                    // compares masked to masked and typing the same number with or without
                    // punctuation is not treated as a change.
                    value = MaskedString.RenderMask(MaskedString.RemoveMask(value), "###.###.###-##");
                }

                if (!this._cpf.Equals(value))
                {
                    this._cpf = value;
                    this.PropertyHasChanged("CPF");
                }
            }
        }

        public string RG
        {
            get { return this._rg; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._rg.Equals(value))
                {
                    this._rg = value;
                    this.PropertyHasChanged("RG");
                }
            }
        }

        public string Crea
        {
            get { return this._crea; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._crea.Equals(value))
                {
                    this._crea = value;
                    this.PropertyHasChanged("Crea");
                }
            }
        }

        public DateTime DataExpedicaoCrea
        {
            // Exposes the SmartDate as a plain DateTime; setting it replaces the SmartDate
            // instance, while DataExpedicaoCreaString below edits its text in place.
            get { return this._dataExpedicaoCrea.Date; }
            set
            {
                if (!this._dataExpedicaoCrea.Date.Equals(value))
                {
                    this._dataExpedicaoCrea = new SmartDate(value);
                    this.PropertyHasChanged("DataExpedicaoCrea");
                }
            }
        }

        /// <summary>
        /// String view of the same date for text inputs; assigning Text lets SmartDate parse the
        /// string, and null is turned into an empty string first.
        /// </summary>
        public string DataExpedicaoCreaString
        {
            get { return this._dataExpedicaoCrea.Text; }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (!this._dataExpedicaoCrea.Equals(value))
                {
                    this._dataExpedicaoCrea.Text = value;
                    this.PropertyHasChanged("DataExpedicaoCreaString");
                }
            }
        }

        public string Funcao
        {
            get { return this._funcao; }
            set
            {
                // Unlike the other string setters this one does not trim.
                if (value == null) { value = string.Empty; }
                if (!this._funcao.Equals(value))
                {
                    this._funcao = value;
                    this.PropertyHasChanged("Funcao");
                }
            }
        }
        
        public string CEP
        {
            get { return this._cep; }
            set
            {
                // Stored as typed apart from trimming; the mask is removed only when the value is
                // sent to the database in the parameter builders.
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._cep.Equals(value))
                {
                    this._cep = value;
                    this.PropertyHasChanged("CEP");
                }
            }
        }

        public string Logradouro
        {
            get { return this._logradouro; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._logradouro.Equals(value))
                {
                    this._logradouro = value;
                    this.PropertyHasChanged("Logradouro");
                }
            }
        }

        public string Numero
        {
            get { return this._numero; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._numero.Equals(value))
                {
                    this._numero = value;
                    this.PropertyHasChanged("Numero");
                }
            }
        }

        public string Complemento
        {
            get { return this._complemento; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._complemento.Equals(value))
                {
                    this._complemento = value;
                    this.PropertyHasChanged("Complemento");
                }
            }
        }

        public string Bairro
        {
            get { return this._bairro; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._bairro.Equals(value))
                {
                    this._bairro = value;
                    this.PropertyHasChanged("Bairro");
                }
            }
        }

        public string Municipio
        {
            get { return this._municipio; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._municipio.Equals(value))
                {
                    this._municipio = value;
                    this.PropertyHasChanged("Municipio");
                }
            }
        }

        public string UF
        {
            get { return this._uf; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._uf.Equals(value))
                {
                    this._uf = value;
                    this.PropertyHasChanged("UF");
                }
            }
        }

        public Guid TelefoneTipo1
        {
            get { return this._telefoneTipo1; }
            set
            {
                if (!this._telefoneTipo1.Equals(value))
                {
                    this._telefoneTipo1 = value;
                    this.PropertyHasChanged("TelefoneTipo1");
                }
            }
        }

        public string Telefone1DDD
        {
            get { return this._telefone1DDD; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._telefone1DDD.Equals(value))
                {
                    this._telefone1DDD = value;
                    this.PropertyHasChanged("Telefone1DDD");
                }
            }
        }

        public string Telefone1
        {
            get { return this._telefone1; }
            set
            {
                if (value == null) { value = string.Empty; }
                // Unlike CPF there is no empty check, so even an empty string passes through
                // RemoveMask and RenderMask before comparison.
                value = value.Trim();

                string telefone = MaskedString.RemoveMask(value);
                // Two patterns are offered, 9 characters ("####-####") and 10 characters
                // ("#####-####"); the longer one is why the maximum-length rule for this property
                // is 10.
                telefone = MaskedString.RenderMask(telefone, new string[] { "####-####", "#####-####" });

                if (!this._telefone1.Equals(telefone))
                {
                    this._telefone1 = telefone;
                    this.PropertyHasChanged("Telefone1");
                }
            }
        }

        public Guid TelefoneTipo2
        {
            get { return this._telefoneTipo2; }
            set
            {
                if (!this._telefoneTipo2.Equals(value))
                {
                    this._telefoneTipo2 = value;
                    this.PropertyHasChanged("TelefoneTipo2");
                }
            }
        }

        public string Telefone2DDD
        {
            get { return this._telefone2DDD; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._telefone2DDD.Equals(value))
                {
                    this._telefone2DDD = value;
                    this.PropertyHasChanged("Telefone2DDD");
                }
            }
        }

        public string Telefone2
        {
            get { return this._telefone2; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();

                string telefone = MaskedString.RemoveMask(value);
                // Same normalization as Telefone1, with the same two patterns and the same
                // 10-character limit in AddCommonRules.
                telefone = MaskedString.RenderMask(telefone, new string[] { "####-####", "#####-####" });

                if (!this._telefone2.Equals(telefone))
                {
                    this._telefone2 = telefone;
                    this.PropertyHasChanged("Telefone2");
                }
            }
        }

        public string Email
        {
            get { return this._email; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._email.Equals(value))
                {
                    this._email = value;
                    this.PropertyHasChanged("Email");
                }
            }
        }

        public string Carimbo
        {
            get { return this._carimbo; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._carimbo.Equals(value))
                {
                    this._carimbo = value;
                    this.PropertyHasChanged("Carimbo");
                }
            }
        }

        public string Sexo
        {
            get { return this._sexo; }
            set
            {
                if (value == null) { value = string.Empty; }
                value = value.Trim();
                if (!this._sexo.Equals(value))
                {
                    this._sexo = value;
                    this.PropertyHasChanged("Sexo");
                }
            }
        }

        /// <summary>
        /// Active flag of the record; persisted as the Situacao column.
        /// </summary>
        public bool Situacao
        {
            get { return this._situacao; }
            set
            {
                if (!this._situacao.Equals(value))
                {
                    this._situacao = value;
                    this.PropertyHasChanged("Situacao");
                }
            }
        }

        public bool InspetorCipp
        {
            get { return this._inspetorCipp; }
            set
            {
                if (!this._inspetorCipp.Equals(value))
                {
                    this._inspetorCipp = value;
                    this.PropertyHasChanged("InspetorCipp");
                }
            }
        }

        public bool InspetorCiv
        {
            get { return this._inspetorCiv; }
            set
            {
                if (!this._inspetorCiv.Equals(value))
                {
                    this._inspetorCiv = value;
                    this.PropertyHasChanged("InspetorCiv");
                }
            }
        }

        public bool InspetorSegurancaVeicular
        {
            get { return this._inspetorSegurancaVeicular; }
            set
            {
                if (!this._inspetorSegurancaVeicular.Equals(value))
                {
                    this._inspetorSegurancaVeicular = value;
                    this.PropertyHasChanged("InspetorSegurancaVeicular");
                }
            }
        }

        #region Common

        /// <summary>
        /// CSLA uses this value to identify the object for equality and hashing, so two instances
        /// with the same Id compare equal.
        /// </summary>
        protected override object GetIdValue()
        {
            return this._id;
        }

        #endregion

        #region ConcreteRules

        /// <summary>
        /// Format rules from the OtimizaCsla library: the CPF property is checked by the CPF/CNPJ
        /// validator and Email by the e-mail validator.
        /// </summary>
        private void AddCustomRules()
        {
            ValidationRules.AddRule(Rules.CpfCnpjValidate, new RuleArgs("CPF"));
            ValidationRules.AddRule(Rules.EmailValidate, new RuleArgs("Email"));
        }

        #endregion

        #region AbstractRules

        private void AddCommonRules()
        {
            // Each required rule is paired with a maximum-length rule; the lengths match what the
            // setters produce, e.g. 14 for the masked CPF.
            ValidationRules.AddRule(CommonRules.StringRequired, "Nome", "O campo 'Nome' é obrigatório");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Nome", 50));
            
            ValidationRules.AddRule(CommonRules.StringRequired, "CPF", "O campo 'CPF' é obrigatório");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CPF", 14));
            
            ValidationRules.AddRule(CommonRules.StringRequired, "Crea", "O campo 'Crea' é obrigatório");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Crea", 20));
            
            // GuidRequired rejects Guid.Empty, which is the field's initial value, so a new object
            // is invalid until a function is chosen.
            ValidationRules.AddRule(CommonRules.GuidRequired, "PrincipalFuncaoId", "A 'Função' é obrigatória");
            
            // Phone fields are optional; only their lengths are limited, two characters for each
            // area code and ten for each masked number.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone1DDD", 2));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone1", 10));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone2DDD", 2));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone2", 10));
            
            // The lower bound 1753-01-01 and upper bound 9999-12-31 are the limits of the SQL
            // Server datetime type, so a date that passes here can be stored by the procedures.
            ValidationRules.AddRule(CommonRules.MinValue<DateTime>, new CommonRules.MinValueRuleArgs<DateTime>("DataExpedicaoCrea", new DateTime(1753, 1, 1), "A data de expedição do CREA deve ser maior que 01/01/1753"));
            ValidationRules.AddRule(CommonRules.MaxValue<DateTime>, new CommonRules.MaxValueRuleArgs<DateTime>("DataExpedicaoCrea", new DateTime(9999, 12, 31), "A data de expedição do CREA deve ser menor que 31/12/9999"));
        }

        #endregion

        #region Rules

        /// <summary>
        /// CSLA calls this once to register rules; common rules are added before the custom format
        /// rules.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        /// <summary>
        /// Authorization checks for the four operations; each one only asks whether the current
        /// CSLA user is in the matching role and is not called by the factories in this class.
        /// </summary>
        public static bool CanGetObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ResponsavelInspecaoViewGroup");
        }

        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ResponsavelInspecaoAddGroup");
        }

        public static bool CanUpdateObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ResponsavelInspecaoEditGroup");
        }

        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ResponsavelInspecaoDeleteGroup");
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Protected so instances come from the factories or the data portal rather than from
        /// callers directly.
        /// </summary>
        protected ResponsavelInspecao()
        { }

        /// <summary>
        /// The Guid is the owning company's id, not the record id; the data portal calls
        /// DataPortal_Create with it.
        /// </summary>
        public static ResponsavelInspecao New(Guid empresaId)
        {
            return Csla.DataPortal.Create<ResponsavelInspecao>(new CreateCriteria(empresaId));
        }

        public static ResponsavelInspecao Get(Guid id)
        {
            // Routed by the data portal to DataPortal_Fetch through the Criteria type.
            return Csla.DataPortal.Fetch<ResponsavelInspecao>(new Criteria(id));
        }

        /// <summary>
        /// Loads the record, marks it for deletion, commits the edit level and saves; CSLA's Save
        /// on a deleted object ends in DataPortal_DeleteSelf, so the record is read once before it
        /// is removed.
        /// </summary>
        public static void Delete(Guid id)
        {
            ResponsavelInspecao obj = ResponsavelInspecao.Get(id);
            obj.Delete();
            obj.ApplyEdit();
            obj.Save();
        }

        /// <summary>
        /// Separate criteria type so the data portal can pick DataPortal_Create by parameter type,
        /// apart from the Criteria used for fetch and delete.
        /// </summary>
        [Serializable()]
        protected class CreateCriteria
        {
            public Guid EmpresaId;

            public CreateCriteria(Guid empresaId)
            {
                EmpresaId = empresaId;
            }
        }

        /// <summary>
        /// RunLocal keeps creation on the client side: no database call is needed because only the
        /// company id is set.
        /// </summary>
        [RunLocal()]
        private void DataPortal_Create(CreateCriteria criteria)
        {
            _principalEmpresasId = criteria.EmpresaId;
            
            // ApplyEdit commits the initial state, then CheckRules runs every rule so a new object
            // reports its missing fields (Nome, CPF, Crea, function) at once.
            ApplyEdit ();
            ValidationRules.CheckRules();
        }

        [Serializable()]
        protected class Criteria
        {
            public Guid Id;
            
            public Criteria(Guid id)
            {
                this.Id = id;
            }
        }

        /// <summary>
        /// Opens the shared connection; an open failure is wrapped in DatabaseConnectionException
        /// carrying the SqlConnection, and any failure in ExecuteFetch propagates unchanged.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ResponsaveisInspecao_Get";
                // The only parameter of the get procedure is the record key.
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Captured before reading so the object keeps the connection string even when
                    // no row comes back.
                    this._databaseConnection = cn.ConnectionString;
                    
                    // When ReadData reports false the fields keep their constructor defaults and
                    // only the rules are run, so the caller receives an object rather than an
                    // exception; TryGet relies on HasData to detect this case.
                    if (!ReadData(dr))
                    {
                        ValidationRules.CheckRules();
                        return;
                    }

                    // Scalar fields are read first because FetchChildren looks up the function
                    // name by the _principalFuncaoId just loaded.
                    this.FetchObject(dr);
                    this.FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// Reads every persisted column straight into the backing fields, bypassing the setters, so
        /// no masking, trimming or dirty marking happens on load; any reader error becomes a
        /// Csla.DataReaderException.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                this._id = dr.GetGuid("Id");
                this._principalEmpresasId = dr.GetGuid("Principal_EmpresasId");
                this._principalFuncaoId = dr.GetGuid("Principal_FuncaoId");
                this._nome = dr.GetString("Nome");
                this._cpf = dr.GetString("CPF");
                this._rg = dr.GetString("RG");
                this._crea = dr.GetString("Crea");
                // Keeps the current SmartDate's EmptyIsMin setting and reads the value as local
                // time.
                this._dataExpedicaoCrea = dr.GetSmartDate("DataExpedicaoCrea", this._dataExpedicaoCrea.EmptyIsMin, DateTimeKind.Local);
                this._cep = dr.GetString("CEP");
                this._logradouro = dr.GetString("Logradouro");
                this._numero = dr.GetString("Numero");
                this._complemento = dr.GetString("Complemento");
                this._bairro = dr.GetString("Bairro");
                this._municipio = dr.GetString("Municipio");
                this._uf = dr.GetString("UF");
                this._telefoneTipo1 = dr.GetGuid("TelefoneTipo1");
                this._telefone1DDD = dr.GetString("Telefone1DDD");
                this._telefone1 = dr.GetString("Telefone1");
                this._telefoneTipo2 = dr.GetGuid("TelefoneTipo2");
                this._telefone2DDD = dr.GetString("Telefone2DDD");
                this._telefone2 = dr.GetString("Telefone2");
                this._email = dr.GetString("Email");
                this._carimbo = dr.GetString("Carimbo");
                this._sexo = dr.GetString("Sexo");
                this._situacao = dr.GetBoolean("Situacao");
                this._inspetorCipp = dr.GetBoolean("InspetorCipp");
                this._inspetorCiv = dr.GetBoolean("InspetorCiv");
                this._inspetorSegurancaVeicular = dr.GetBoolean("InspetorSegurancaVeicular");
            }
            catch (Exception ex)
            {
                throw new Csla.DataReaderException(ex);
            }

            // Rules are rerun after loading so an object stored with values that now break a rule
            // shows as invalid.
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// The only dependent data is the function's display name; GetChild does not call this, so
        /// objects loaded as children keep an empty Funcao.
        /// </summary>
        private void FetchChildren(SafeDataReader dr)
        {
            this.ObterFuncao();
        }

        /// <summary>
        /// Insert and children share one connection; UpdateChildren currently does nothing with it.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

                ExecuteInsert(cn);
                this.UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(OtmSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ResponsaveisInspecao_Add";
                AddInsertParameters(cm);

                try
                {
                    // The connection string is kept only after the procedure succeeds, so a failed
                    // insert leaves the object without one.
                    cm.ExecuteNonQuery();
                    this._databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules always throws, either a validation exception or the
                    // original SqlException, so a failed insert never continues silently.
                    this.CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// Builds the parameter set of the add procedure; the names must match the procedure's
        /// parameters because they are bound by name.
        /// </summary>
        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", this._id);
            cm.Parameters.AddWithValue("@Principal_EmpresasId", this._principalEmpresasId);
            cm.Parameters.AddWithValue("@Principal_FuncaoId", this._principalFuncaoId);
            cm.Parameters.AddWithValue("@Nome", this._nome);

            // Re-renders the CPF in the masked form and writes it back into the field before
            // sending, so the stored value and the object agree even if the field was set without
            // the setter.
            string cpf = MaskedString.RemoveMask(this._cpf);
            this._cpf = MaskedString.RenderMask(cpf, "###.###.###-##");
            cm.Parameters.AddWithValue("@CPF", this._cpf);

            cm.Parameters.AddWithValue("@RG", this._rg);
            cm.Parameters.AddWithValue("@Crea", this._crea);
            cm.Parameters.AddWithValue("@DataExpedicaoCrea", this._dataExpedicaoCrea.DBValue);
            // CEP is the one field whose mask is removed before storing; e.g. a value typed with a
            // hyphen reaches the database as digits only.
            cm.Parameters.AddWithValue("@CEP", MaskedString.RemoveMask(this._cep));
            cm.Parameters.AddWithValue("@Logradouro", this._logradouro);
            cm.Parameters.AddWithValue("@Numero", this._numero);
            cm.Parameters.AddWithValue("@Complemento", this._complemento);
            cm.Parameters.AddWithValue("@Bairro", this._bairro);
            cm.Parameters.AddWithValue("@Municipio", this._municipio);
            cm.Parameters.AddWithValue("@UF", this._uf);
            
            // An unset phone type (Guid.Empty) is sent as SQL NULL rather than an all-zero Guid,
            // so the column can stay empty for optional phones.
            if (this._telefoneTipo1 != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@TelefoneTipo1", this._telefoneTipo1);
            }
            else
            {
                // The parameter is added with an explicit UniqueIdentifier type because
                // AddWithValue cannot infer a type from DBNull.
                cm.Parameters.Add("@TelefoneTipo1", SqlDbType.UniqueIdentifier, -1).Value = System.DBNull.Value;
            }

            cm.Parameters.AddWithValue("@Telefone1DDD", this._telefone1DDD);
            cm.Parameters.AddWithValue("@Telefone1", this._telefone1);
            
            if (this._telefoneTipo2 != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@TelefoneTipo2", this._telefoneTipo2);
            }
            else
            {
                cm.Parameters.Add("@TelefoneTipo2", SqlDbType.UniqueIdentifier, -1).Value = System.DBNull.Value;
            }

            cm.Parameters.AddWithValue("@Telefone2DDD", this._telefone2DDD);
            cm.Parameters.AddWithValue("@Telefone2", this._telefone2);
            cm.Parameters.AddWithValue("@Email", this._email);
            cm.Parameters.AddWithValue("@Carimbo", this._carimbo);
            cm.Parameters.AddWithValue("@Sexo", this._sexo);
            cm.Parameters.AddWithValue("@Situacao", this._situacao);
            cm.Parameters.AddWithValue("@InspetorCipp", this._inspetorCipp);
            cm.Parameters.AddWithValue("@InspetorCiv", this._inspetorCiv);
            cm.Parameters.AddWithValue("@InspetorSegurancaVeicular", this._inspetorSegurancaVeicular);
        }

        /// <summary>
        /// Uses the connection string remembered by fetch, insert or GetChild rather than the
        /// shared one.
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (var cn = new OtmSqlConnection(this._databaseConnection))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

                // A clean object skips the update procedure entirely, but UpdateChildren still
                // runs.
                if (this.IsDirty)
                    ExecuteUpdate(cn);

                this.UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ResponsaveisInspecao_Update";
                AddUpdateParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    // As in insert, constraint violations are translated and rethrown by
                    // CheckDataBaseRules.
                    this.CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// Same parameter list as AddInsertParameters with the same CEP unmasking and NULL phone
        /// types, except that the CPF is sent as held in the field without being re-rendered.
        /// </summary>
        private void AddUpdateParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", this._id);
            cm.Parameters.AddWithValue("@Principal_EmpresasId", this._principalEmpresasId);
            cm.Parameters.AddWithValue("@Principal_FuncaoId", this._principalFuncaoId);
            cm.Parameters.AddWithValue("@Nome", this._nome);
            cm.Parameters.AddWithValue("@CPF", this._cpf);
            cm.Parameters.AddWithValue("@RG", this._rg);
            cm.Parameters.AddWithValue("@Crea", this._crea);
            cm.Parameters.AddWithValue("@DataExpedicaoCrea", this._dataExpedicaoCrea.DBValue);
            cm.Parameters.AddWithValue("@CEP", MaskedString.RemoveMask(this._cep));
            cm.Parameters.AddWithValue("@Logradouro", this._logradouro);
            cm.Parameters.AddWithValue("@Numero", this._numero);
            cm.Parameters.AddWithValue("@Complemento", this._complemento);
            cm.Parameters.AddWithValue("@Bairro", this._bairro);
            cm.Parameters.AddWithValue("@Municipio", this._municipio);
            cm.Parameters.AddWithValue("@UF", this._uf);
            
            if (this._telefoneTipo1 != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@TelefoneTipo1", this._telefoneTipo1);
            }
            else
            {
                cm.Parameters.Add("@TelefoneTipo1", SqlDbType.UniqueIdentifier, -1).Value = System.DBNull.Value;
            }

            cm.Parameters.AddWithValue("@Telefone1DDD", this._telefone1DDD);
            cm.Parameters.AddWithValue("@Telefone1", this._telefone1);
            
            if (this._telefoneTipo2 != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@TelefoneTipo2", this._telefoneTipo2);
            }
            else
            {
                cm.Parameters.Add("@TelefoneTipo2", SqlDbType.UniqueIdentifier, -1).Value = System.DBNull.Value;
            }
            
            cm.Parameters.AddWithValue("@Telefone2DDD", this._telefone2DDD);
            cm.Parameters.AddWithValue("@Telefone2", this._telefone2);
            cm.Parameters.AddWithValue("@Email", this._email);
            cm.Parameters.AddWithValue("@Carimbo", this._carimbo);
            cm.Parameters.AddWithValue("@Sexo", this._sexo);
            cm.Parameters.AddWithValue("@Situacao", this._situacao);
            cm.Parameters.AddWithValue("@InspetorCipp", this._inspetorCipp);
            cm.Parameters.AddWithValue("@InspetorCiv", this._inspetorCiv);
            cm.Parameters.AddWithValue("@InspetorSegurancaVeicular", this._inspetorSegurancaVeicular);
        }

        /// <summary>
        /// Called after insert and update with the open connection; it has no body, so there are no
        /// dependent rows to save.
        /// </summary>
        private void UpdateChildren(OtmSqlConnection cn)
        {
        }

        /// <summary>
        /// Reached through Save on an object marked deleted; it reuses the criteria-based delete
        /// with this object's key.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            this.DataPortal_Delete(new Criteria(this._id));
        }

        /// <summary>
        /// Deletes by key on the shared connection, not on the remembered _databaseConnection.
        /// </summary>
        private void DataPortal_Delete(Criteria criteria)
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

                ExecuteDelete(cn, criteria);
            }
        }

        private void ExecuteDelete(OtmSqlConnection cn, Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ResponsaveisInspecao_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    // Deletion failures caused by other tables still pointing at this record are
                    // matched by constraint name in CheckDataBaseRules and reported with a
                    // specific message.
                    this.CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// Builds an instance from a reader row owned by a parent list; the parent is responsible
        /// for positioning the reader on the row.
        /// </summary>
        internal static ResponsavelInspecao GetChild(SafeDataReader dr)
        {
            ResponsavelInspecao obj = new ResponsavelInspecao();
            obj.FetchObject(dr);
            // The connection is created only to read its connection string for later updates; it
            // is never opened.
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                obj._databaseConnection = cn.ConnectionString;
            }
            // MarkOld flags the object as existing and clean, so a later save runs an update
            // rather than an insert.
            obj.MarkOld();
            return obj;
        }

        /// <summary>
        /// Only a persisted object with pending changes is deleted; CSLA counts an object marked
        /// for deletion as dirty, and a new object has no row to remove.
        /// </summary>
        internal void DeleteChild(OtmSqlConnection cn)
        {
            if (!this.IsDirty)
                return;

            if (this.IsNew)
                return;

            ExecuteDelete(cn, new Criteria(this._id));
            // After the row is gone the object is marked new, so saving it again would insert
            // rather than update.
            this.MarkNew();
        }

        /// <summary>
        /// Returns the object produced by CSLA's save, which can be a different instance from the
        /// one called on; callers must keep the returned reference.
        /// </summary>
        public override ResponsavelInspecao Save()
        {
            return base.Save();
        }

        /// <summary>
        /// Turns a SqlException into a readable error by searching its message for constraint
        /// names; the first name found decides the message, and the CPF, Crea or Nome value is
        /// inserted where the message format expects it.
        /// </summary>
        private void CheckDataBaseRules(System.Data.SqlClient.SqlException ex)
        {
            if (ex.Message.Contains("IX_Principal_ResponsaveisInspecao_Cpf"))
                throw new Csla.DatabaseValidationException(string.Format(Mensagens.MensagemRestricao.IX_Principal_ResponsaveisInspecao_Cpf, this._cpf));
            if (ex.Message.Contains("IX_Principal_ResponsaveisInspecao_Crea"))
                throw new Csla.DatabaseValidationException(string.Format(Mensagens.MensagemRestricao.IX_Principal_ResponsaveisInspecao_Crea, this._crea));
            if (ex.Message.Contains("FK_Principal_ResponsaveisInspecao_Principal_Funcoes"))
                throw new Csla.DatabaseValidationException(string.Format(Mensagens.MensagemRestricao.FK_Principal_ResponsaveisInspecao_Principal_Funcoes_Cadastro, this._nome));
            // These foreign keys belong to other tables that reference this record, so they
            // surface when a delete is blocked by existing dependent rows.
            if (ex.Message.Contains("FK_SIVPP_CIPP_Principal_ResponsaveisInspecao"))
                throw new Csla.DatabaseValidationException(Mensagens.MensagemRestricao.FK_SIVPP_CIPP_Principal_ResponsaveisInspecao);
            if (ex.Message.Contains("FK_SIVPP_CIV_Principal_ResponsaveisInspecao"))
                throw new Csla.DatabaseValidationException(Mensagens.MensagemRestricao.FK_SIVPP_CIV_Principal_ResponsaveisInspecao);
            if (ex.Message.Contains("FK_SIVPP_ControlesCIPP_Principal_ResponsaveisInspecao"))
                throw new Csla.DatabaseValidationException(Mensagens.MensagemRestricao.FK_SIVPP_ControlesCIPP_Principal_ResponsaveisInspecao);
            if (ex.Message.Contains("FK_SIVPP_ControlesCIV_Principal_ResponsaveisInspecao"))
                throw new Csla.DatabaseValidationException(Mensagens.MensagemRestricao.FK_SIVPP_ControlesCIV_Principal_ResponsaveisInspecao);
            if (ex.Message.Contains("FK_SIVPP_ControlesFilme_Principal_ResponsaveisInspecao"))
                throw new Csla.DatabaseValidationException(Mensagens.MensagemRestricao.FK_SIVPP_ControlesFilme_Principal_ResponsaveisInspecao);
            if (ex.Message.Contains("FK_SIVPP_ControlesLacre_Principal_ResponsaveisInspecao"))
                throw new Csla.DatabaseValidationException(Mensagens.MensagemRestricao.FK_SIVPP_ControlesLacre_Principal_ResponsaveisInspecao);
            if (ex.Message.Contains("FK_SIVPP_ControlesNumerosEquipamento_Principal_ResponsaveisInspecao"))
                throw new Csla.DatabaseValidationException(Mensagens.MensagemRestricao.FK_SIVPP_ControlesNumerosEquipamento_Principal_ResponsaveisInspecao);
            if (ex.Message.Contains("FK_SIVPP_Descontaminacao_Principal_ResponsaveisInspecao"))
                throw new Csla.DatabaseValidationException(Mensagens.MensagemRestricao.FK_SIVPP_Descontaminacao_Principal_ResponsaveisInspecao);
            if (ex.Message.Contains("FK_Principal_ResponsaveisInspecao_Principal_Funcoes"))
                throw new Csla.DatabaseValidationException(Mensagens.MensagemRestricao.FK_Principal_Funcoes_Principal_ResponsaveisInspecao);
            if (ex.Message.Contains("FK_Principal_ResponsaveisInspecao_Principal_UnidadesOrganizacionais"))
                throw new Csla.DatabaseValidationException(Mensagens.MensagemRestricao.FK_Principal_UnidadesOrganizacionais_Principal_ResponsaveisInspecao);

            // Error number 50000 is what SQL Server assigns to a RAISERROR issued with message
            // text, so a procedure's own error text is passed through as a validation message.
            if (ex.Number == 50000)
                throw new Csla.DatabaseValidationException(ex.Message);

            // Any other SQL error is rethrown unchanged to the caller.
            throw ex;
        }

        #endregion

        #region Métodos customizaveis

        /// <summary>
        /// Wraps Get so no exception escapes: load failures are converted into the returned
        /// Mensagem by CatchGetBlock, and businessObject stays null in that case.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(Guid id, out ResponsavelInspecao businessObject, bool verificarHasData)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                businessObject = FinanceiroLibrary.ResponsaveisInspecao.ResponsavelInspecao.Get(id);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }

            // With verificarHasData set, a fetch that found no row is reported as a not-found
            // message naming the type, while businessObject still holds the empty instance.
            if (verificarHasData)
                if (!businessObject.HasData)
                {
                    mensagem = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                    return mensagem;
                }

            // On success the caller gets the freshly constructed Mensagem and a loaded object.
            return mensagem;
        }

        /// <summary>
        /// Default overload treats a missing record as an error.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(Guid id, out ResponsavelInspecao businessObject)
        {
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// The Guid passed in is forwarded to New as the owning company id, not as the record's own
        /// Id.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryNew(Guid id, out ResponsavelInspecao businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = ResponsavelInspecao.New(id);
            }
            catch (Exception ex)
            {
                // On failure the message is filled by CatchNewBlock and businessObject stays null.
                OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// Errors from loading or deleting are caught, first filled into the message by
        /// CatchDeleteBlock, then replaced by a message that embeds the caught exception's text
        /// into the delete-failure format.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryDelete(Guid id)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

            try
            {
                Delete(id);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                mensagem = new OtimizaCoreSF.Mensagem(string.Format (Mensagens.MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }
            return mensagem;
        }

        /// <summary>
        /// Passed by ref because the saved object returned by CSLA replaces the caller's reference
        /// on success.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TrySave(ref ResponsavelInspecao businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

            try
            {
                // Null is turned into an exception and caught at once so the result message
                // carries its stack trace instead of the call throwing.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                mensagem = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {
                // An invalid object is never sent to the database; the message lists the broken
                // rules as text and the reference is left unchanged.
                if (!businessObject.IsValid)
                {
                    mensagem = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                // ApplyEdit commits any open edit level, which CSLA requires before Save.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                // As in TryDelete, the handler fills the message and it is then rebuilt with the
                // save-failure format and the exception text; businessObject keeps the unsaved
                // instance.
                mensagem = new OtimizaCoreSF.Mensagem(string.Format (Mensagens.MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }

        #region Métodos externos

        /// <summary>
        /// Looks up the function list by the stored function id and copies the first entry's name;
        /// with no match _funcao keeps its previous value.
        /// </summary>
        private void ObterFuncao()
        {
            Funcoes.FuncaoViewListInfo viewListInfo = Funcoes.FuncaoViewListInfo.GetById(this._principalFuncaoId);

            if (viewListInfo.Count > 0)
            {
                this._funcao = viewListInfo[0].Nome;
            }
        }

        #endregion

        #endregion
    }
}
