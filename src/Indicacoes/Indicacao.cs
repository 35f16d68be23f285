/*
 * Represents one referral record (Indicacao) as a CSLA editable business object: it holds contact,
 * address and commission data, validates it, and loads or saves it through the
 * Principal_Indicacoes_* stored procedures. Callers create, load or delete it through the static
 * factories New, Get and Delete, or through the Try* wrappers, which turn exceptions into a
 * Mensagem result. The factories reach DataPortal_Create, DataPortal_Fetch and DataPortal_Delete
 * through CSLA's DataPortal. Save reaches DataPortal_Insert or DataPortal_Update. Commission is
 * stored as two amounts, a percentage and a money value. The in-memory commission type is worked
 * out from whichever of the two is non-zero, and switching that type moves the amount from one
 * field to the other. The connection string captured on fetch or insert is the one later updates
 * reopen.
 */
using System;
using System.Linq;
using System.Text;
using Csla;
using Csla.Data;
using OtimizaCsla.Validation;
using CoreLibrary;
using PrincipalLibrary;
using PrincipalLibrary.Historicos;
using Mensagens;
using Talberia = Otimiza;
using TalberiaCoreSF = OtimizaCoreSF;
using CytatorSqlConnection = CoreLibrary.OtmSqlConnection;
using CytatorSqlCommand = CoreLibrary.OtmSqlCommand;

namespace FinanceiroLibrary.Indicacoes
{
    /// <summary>
    /// Serializable so CSLA's DataPortal can move the object between client and server and clone it
    /// for n-level undo.
    /// </summary>
    [Serializable()]
    public class Indicacao : HistoricoBusinessBase<Indicacao>
    {
        #region Variáveis de instância

        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// Set by ExecuteFetch and by ExecuteInsert after a successful insert. DataPortal_Update
        /// opens this string rather than CoreDatabase.PrincipalConnections, so an update depends on
        /// one of those two having run on this instance first.
        /// </summary>
        private string _databaseConnection;
        /// <summary>
        /// Guid.Empty means "not set" for every Guid field here. The insert and update parameter
        /// builders send that value as SQL NULL for the type fields, but not for the company id.
        /// </summary>
        private Guid _principal_EmpresasId = Guid.Empty;
        private Guid _principal_TiposIndicacaoId = Guid.Empty;
        private string _cpf_CNPJ = string.Empty;
        private string _nome_RazaoSocial = string.Empty;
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
        private Guid _telefoneTipo3 = Guid.Empty;
        private string _telefone3DDD = string.Empty;
        private string _telefone3 = string.Empty;
        private string _email = string.Empty;
        private string _observacao = string.Empty;
        /// <summary>
        /// Only one of the two commission amounts is meant to be non-zero at a time.
        /// ComissaoTipoString's setter moves the amount between them and zeroes the other.
        /// </summary>
        private decimal _comissaoPorc = decimal.Zero;
        private decimal _comissaoValor = decimal.Zero;
        private bool _pagamentoFatura = false;
        /// <summary>
        /// New records start active (true).
        /// </summary>
        private bool _situacao = true;

        /// <summary>
        /// Never read from or written to the database. It is recomputed from the two amounts by the
        /// ComissaoTipoString getter, which FetchObject calls after loading.
        /// </summary>
        private IndicacaoComissaoTipo _comissaoTipo = IndicacaoComissaoTipo.NI;

        #endregion

        #region Propriedades

        /// <summary>
        /// Id
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Principal_EmpresasId
        /// </summary>
        public Guid Principal_EmpresasId
        {
            get { return _principal_EmpresasId; }
            set
            {
                // The setter only calls PropertyHasChanged when the value really differs. In CSLA
                // that call marks the object dirty and re-runs the rules attached to that
                // property.
                if (!_principal_EmpresasId.Equals(value))
                {
                    _principal_EmpresasId = value;
                    PropertyHasChanged("Principal_EmpresasId");
                }
            }
        }

        /// <summary>
        /// Principal_TiposIndicacaoId
        /// </summary>
        public Guid Principal_TiposIndicacaoId
        {
            get { return _principal_TiposIndicacaoId; }
            set
            {
                if (!_principal_TiposIndicacaoId.Equals(value))
                {
                    _principal_TiposIndicacaoId = value;
                    PropertyHasChanged("Principal_TiposIndicacaoId");
                }
            }
        }

        /// <summary>
        /// CPF_CNPJ
        /// </summary>
        public string CPF_CNPJ
        {
            get { return _cpf_CNPJ; }
            set
            {
                // Every string setter follows the same steps: null becomes empty, then the value
                // is trimmed, then it is compared. For example, assigning " 123 " over "123" does
                // not mark the object dirty.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_cpf_CNPJ.Equals(value))
                {
                    _cpf_CNPJ = value;
                    PropertyHasChanged("CPF_CNPJ");
                }
            }
        }

        /// <summary>
        /// Nome_RazaoSocial
        /// </summary>
        public string Nome_RazaoSocial
        {
            get { return _nome_RazaoSocial; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_nome_RazaoSocial.Equals(value))
                {
                    _nome_RazaoSocial = value;
                    PropertyHasChanged("Nome_RazaoSocial");
                }
            }
        }

        /// <summary>
        /// Cep
        /// </summary>
        public string Cep
        {
            get { return _cep; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_cep.Equals(value))
                {
                    _cep = value;
                    PropertyHasChanged("Cep");
                }
            }
        }

        /// <summary>
        /// Logradouro
        /// </summary>
        public string Logradouro
        {
            get { return _logradouro; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_logradouro.Equals(value))
                {
                    _logradouro = value;
                    PropertyHasChanged("Logradouro");
                }
            }
        }

        /// <summary>
        /// Numero
        /// </summary>
        public string Numero
        {
            get { return _numero; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_numero.Equals(value))
                {
                    _numero = value;
                    PropertyHasChanged("Numero");
                }
            }
        }

        /// <summary>
        /// Complemento
        /// </summary>
        public string Complemento
        {
            get { return _complemento; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_complemento.Equals(value))
                {
                    _complemento = value;
                    PropertyHasChanged("Complemento");
                }
            }
        }

        /// <summary>
        /// Bairro
        /// </summary>
        public string Bairro
        {
            get { return _bairro; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_bairro.Equals(value))
                {
                    _bairro = value;
                    PropertyHasChanged("Bairro");
                }
            }
        }

        /// <summary>
        /// Municipio
        /// </summary>
        public string Municipio
        {
            get { return _municipio; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_municipio.Equals(value))
                {
                    _municipio = value;
                    PropertyHasChanged("Municipio");
                }
            }
        }

        /// <summary>
        /// UF
        /// </summary>
        public string UF
        {
            get { return _uf; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_uf.Equals(value))
                {
                    _uf = value;
                    PropertyHasChanged("UF");
                }
            }
        }

        /// <summary>
        /// TelefoneTipo1
        /// </summary>
        public Guid TelefoneTipo1
        {
            get { return _telefoneTipo1; }
            set
            {
                if (!_telefoneTipo1.Equals(value))
                {
                    _telefoneTipo1 = value;
                    PropertyHasChanged("TelefoneTipo1");
                }
            }
        }

        /// <summary>
        /// Telefone1DDD
        /// </summary>
        public string Telefone1DDD
        {
            get { return _telefone1DDD; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                // Telefone1DDD and Telefone1 also pass through MaskedString.RemoveMask after
                // trimming, so the value stored and length-checked is the unmasked one. The
                // Telefone2 and Telefone3 setters only trim.
                value = Talberia.MaskedString.RemoveMask(value);
                if (!_telefone1DDD.Equals(value))
                {
                    _telefone1DDD = value;
                    PropertyHasChanged("Telefone1DDD");
                }
            }
        }

        /// <summary>
        /// Telefone1
        /// </summary>
        public string Telefone1
        {
            get { return _telefone1; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                value = Talberia.MaskedString.RemoveMask(value);
                if (!_telefone1.Equals(value))
                {
                    _telefone1 = value;
                    PropertyHasChanged("Telefone1");
                }
            }
        }

        /// <summary>
        /// TelefoneTipo2
        /// </summary>
        public Guid TelefoneTipo2
        {
            get { return _telefoneTipo2; }
            set
            {
                if (!_telefoneTipo2.Equals(value))
                {
                    _telefoneTipo2 = value;
                    PropertyHasChanged("TelefoneTipo2");
                }
            }
        }

        /// <summary>
        /// Telefone2DDD
        /// </summary>
        public string Telefone2DDD
        {
            get { return _telefone2DDD; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                // Unlike Telefone1DDD, this value keeps whatever formatting the caller supplied.
                // It is still limited to 2 characters by AddCommonRules.
                if (!_telefone2DDD.Equals(value))
                {
                    _telefone2DDD = value;
                    PropertyHasChanged("Telefone2DDD");
                }
            }
        }

        /// <summary>
        /// Telefone2
        /// </summary>
        public string Telefone2
        {
            get { return _telefone2; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_telefone2.Equals(value))
                {
                    _telefone2 = value;
                    PropertyHasChanged("Telefone2");
                }
            }
        }

        /// <summary>
        /// TelefoneTipo3
        /// </summary>
        public Guid TelefoneTipo3
        {
            get { return _telefoneTipo3; }
            set
            {
                if (!_telefoneTipo3.Equals(value))
                {
                    _telefoneTipo3 = value;
                    PropertyHasChanged("TelefoneTipo3");
                }
            }
        }

        /// <summary>
        /// Telefone3DDD
        /// </summary>
        public string Telefone3DDD
        {
            get { return _telefone3DDD; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_telefone3DDD.Equals(value))
                {
                    _telefone3DDD = value;
                    PropertyHasChanged("Telefone3DDD");
                }
            }
        }

        /// <summary>
        /// Telefone3
        /// </summary>
        public string Telefone3
        {
            get { return _telefone3; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_telefone3.Equals(value))
                {
                    _telefone3 = value;
                    PropertyHasChanged("Telefone3");
                }
            }
        }

        /// <summary>
        /// Email
        /// </summary>
        public string Email
        {
            get { return _email; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_email.Equals(value))
                {
                    _email = value;
                    PropertyHasChanged("Email");
                }
            }
        }

        /// <summary>
        /// Observacao
        /// </summary>
        public string Observacao
        {
            get { return _observacao; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_observacao.Equals(value))
                {
                    _observacao = value;
                    PropertyHasChanged("Observacao");
                }
            }
        }

        /// <summary>
        /// ComissaoPorc
        /// </summary>
        public decimal ComissaoPorc
        {
            get { return _comissaoPorc; }
            set
            {
                // Assigning this directly does not update _comissaoTipo. That field is refreshed
                // the next time ComissaoTipoString is read.
                if (!_comissaoPorc.Equals(value))
                {
                    _comissaoPorc = value;
                    PropertyHasChanged("ComissaoPorc");
                }
            }
        }

        /// <summary>
        /// ComissaoValor
        /// </summary>
        public decimal ComissaoValor
        {
            get { return _comissaoValor; }
            set
            {
                if (!_comissaoValor.Equals(value))
                {
                    _comissaoValor = value;
                    PropertyHasChanged("ComissaoValor");
                }
            }
        }

        /// <summary>
        /// Tipo de Comissao
        /// </summary>
        public string ComissaoTipoString
        {
            // The getter both reports and updates _comissaoTipo. A non-zero money amount wins over
            // a non-zero percentage. When both are zero, a previously chosen Percentual or
            // Dinheiro is kept, and anything else becomes NI. For example, with Valor 0 and Porc 5
            // the result is Percentual. With both at 0 after the user picked Dinheiro, it stays
            // Dinheiro.
            get
            {
                if (this._comissaoValor != decimal.Zero)
                {
                    this._comissaoTipo = IndicacaoComissaoTipo.Dinheiro;
                }
                else if (this._comissaoPorc != decimal.Zero)
                {
                    this._comissaoTipo = IndicacaoComissaoTipo.Percentual;
                }
                else if (this._comissaoTipo != IndicacaoComissaoTipo.Percentual && this._comissaoTipo != IndicacaoComissaoTipo.Dinheiro)
                {
                    this._comissaoTipo = IndicacaoComissaoTipo.NI;
                }

                // ComissaoListValue converts between the enum and the code string. GetEnum in the
                // setter and in FetchObject is the inverse step.
                return ComissaoListValue.GetCodigo(this._comissaoTipo);
            }

            set
            {
                // The code string is turned back into the enum first. Nothing happens unless the
                // resulting type differs from the current one.
                var tipo = ComissaoListValue.GetEnum(value);

                if (!this._comissaoTipo.Equals(tipo))
                {
                    this._comissaoTipo = tipo;

                    // The current amount is carried over to the new type instead of being lost.
                    // For example, Valor 150 switched to Percentual gives Porc 150 and Valor 0.
                    // Switching to NI zeroes both amounts.
                    if (this._comissaoTipo == IndicacaoComissaoTipo.Percentual)
                    {
                        // The backing fields are written directly, so PropertyHasChanged fires
                        // only for ComissaoTipoString and not for ComissaoPorc or ComissaoValor.
                        this._comissaoPorc = this._comissaoValor;
                        this._comissaoValor = default(decimal);
                    }
                    else if (this._comissaoTipo == IndicacaoComissaoTipo.Dinheiro)
                    {
                        this._comissaoValor = this._comissaoPorc;
                        this._comissaoPorc = default(decimal);
                    }
                    else
                    {
                        this._comissaoValor = default(decimal);
                        this._comissaoPorc  = default(decimal);
                    }

                    PropertyHasChanged("ComissaoTipoString");
                }
            }
        }

        /// <summary>
        /// Comissao
        /// </summary>
        public decimal Comissao
        {
            // Exposes a single amount whose meaning depends on _comissaoTipo: ComissaoValor for
            // Dinheiro, ComissaoPorc for Percentual, and zero for NI.
            get
            {
                if (this._comissaoTipo == IndicacaoComissaoTipo.Dinheiro)
                {
                    return this.ComissaoValor;
                }
                else if (this._comissaoTipo == IndicacaoComissaoTipo.Percentual)
                {
                    return this.ComissaoPorc;
                }
                else
                {
                    return decimal.Zero;
                }
            }

            // This goes through the public ComissaoPorc and ComissaoValor setters, so dirty
            // tracking and rules run. When the type is NI the assigned value is dropped without
            // effect.
            set
            {
                if (this._comissaoTipo == IndicacaoComissaoTipo.Dinheiro)
                {
                    this.ComissaoValor = value;
                }
                else if (this._comissaoTipo == IndicacaoComissaoTipo.Percentual)
                {
                    this.ComissaoPorc = value;
                }
            }
        }

        /// <summary>
        /// PagamentoFatura
        /// </summary>
        public bool PagamentoFatura
        {
            get { return _pagamentoFatura; }
            set
            {
                if (!_pagamentoFatura.Equals(value))
                {
                    _pagamentoFatura = value;
                    PropertyHasChanged("PagamentoFatura");
                }
            }
        }

        /// <summary>
        /// Situacao
        /// </summary>
        public bool Situacao
        {
            get { return _situacao; }
            set
            {
                if (!_situacao.Equals(value))
                {
                    _situacao = value;
                    PropertyHasChanged("Situacao");
                }
            }
        }

        #endregion

        #region IBusinessObject

        /// <summary>
        /// CSLA uses this value for object identity and equality, so two instances with the same
        /// _id are treated as the same business object.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Regras

        private void AddCustomRules()
        {

        }

        /// <summary>
        /// EmailRule reads this._email from the instance, so it is registered per instance rather
        /// than in the per-type AddBusinessRules list. base is called first so inherited instance
        /// rules stay in place.
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            base.AddInstanceBusinessRules();
            ValidationRules.AddInstanceRule(EmailRule, "Email");
        }

        private void AddCommonRules()
        {
            // 18 characters fits a CNPJ written with its punctuation (00.000.000/0000-00).
            // CpfCnpjValidate on the next line applies the document check itself.
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("CPF_CNPJ", 18, "CPF/CNPJ não pode ter mais de 18 caracteres"));
            ValidationRules.AddRule(Rules.CpfCnpjValidate, new Csla.Validation.RuleArgs("CPF_CNPJ"));
            // Nome_RazaoSocial is the only required field. A new object therefore starts invalid
            // until a name is set, because DataPortal_Create runs CheckRules.
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringRequired, "Nome_RazaoSocial");
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Nome_RazaoSocial", 72));
            // 9 characters fits a CEP with its hyphen (00000-000). UF allows 2 characters, for a
            // state abbreviation.
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Cep", 9));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Logradouro", 72));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Numero", 15));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Complemento", 40));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Bairro", 72));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Municipio", 72));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("UF", 2));
            // The phone limits are 2 characters for the area code and 9 for the number. For
            // Telefone1 they apply to the unmasked value, and for Telefone2 and Telefone3 to the
            // trimmed input.
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Telefone1DDD", 2));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Telefone1", 9));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Telefone2DDD", 2));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Telefone2", 9));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Telefone3DDD", 2));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Telefone3", 9));
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Email", 40));
        }
        /// <summary>
        /// Ignores target and the property named in e, and validates this._email through
        /// Validations.EmailValid. Whether an empty email passes is decided by that library call.
        /// </summary>
        private bool EmailRule(object target, Csla.Validation.RuleArgs e)
        {
            if (!Talberia.Validations.EmailValid(this._email))
            {
                e.Description = "O email informado não é válido";
                return false;
            }
            return true;
        }

        /// <summary>
        /// CSLA calls this once per type to build the shared rule list: the common length and
        /// required rules, then any custom ones.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Each Can* check asks the current CSLA user principal for the matching
        /// Financeiro_Indicacao* role. The factory methods below do not call these checks
        /// themselves.
        /// </summary>
        public static bool CanGetObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_IndicacaoGet");
        }

        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_IndicacaoAdd");
        }

        public static bool CanUpdateObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_IndicacaoUpdate");
        }

        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_IndicacaoDelete");
        }

        /// <summary>
        /// Protected so instances come only from the factories, from CSLA's DataPortal or from
        /// GetChild.
        /// </summary>
        protected Indicacao() { /* Força uso dos métodos de fábrica. */ }

        /// <summary>
        /// Goes through DataPortal.Create, which lands in DataPortal_Create with the company id
        /// carried in CreateCriteria.
        /// </summary>
        public static Indicacao New(Guid empresaId)
        {
            return DataPortal.Create<Indicacao>(new CreateCriteria(empresaId));
        }

        public static Indicacao Get(Guid id)
        {
            return DataPortal.Fetch<Indicacao>(new Criteria(id));
        }

        /// <summary>
        /// DataPortal.Delete is routed to DataPortal_Delete, and ExecuteDelete stores
        /// ExecuteNonQuery's result in criteria.RowCount. That value is what this method returns.
        /// </summary>
        public static int Delete(Guid id)
        {
            var criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        #endregion

        #region Métodos de fábrica de data access.

        /// <summary>
        /// Carries only the key for Get. It is Serializable so it can travel through the
        /// DataPortal.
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
        protected class CreateCriteria
        {
            public Guid EmpresaId;

            public CreateCriteria(Guid empresaId)
            {
                EmpresaId = empresaId;
            }
        }

        /// <summary>
        /// RunLocal keeps creation on the calling side, since no database access is needed. The
        /// company id is the only field taken from the criteria, and the rest keep their field
        /// initializers.
        /// </summary>
        [RunLocal()]
        protected void DataPortal_Create(CreateCriteria criteria)
        {
            /* Cria um objeto em seu estado "padrão". */

            this._principal_EmpresasId = criteria.EmpresaId;

            // Rules are checked right away, so a new object already reports its broken rules, such
            // as the empty required name.
            this.ValidationRules.CheckRules();
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            // Fetch always reads from CoreDatabase.PrincipalConnections. Open failures are wrapped
            // in DatabaseConnectionException along with the underlying connection.
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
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

        private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Principal_Indicacoes_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // The connection string is recorded before the row is read, so a later
                    // DataPortal_Update reuses the same database even when no row was found.
                    this._databaseConnection = cn.ConnectionString;
                    // When base.ReadData returns false, the fields keep their defaults and only
                    // the rules run. TryGet with verificarHasData then reports the record as not
                    // found.
                    if (!base.ReadData(dr))
                    {
                        ValidationRules.CheckRules();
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
                // Columns are read by name through SafeDataReader. Any read failure is rethrown as
                // DataReaderException, and the rules are not checked in that case.
                this._id = dr.GetGuid("Id");
                this._principal_EmpresasId = dr.GetGuid("Principal_EmpresasId");
                this._principal_TiposIndicacaoId = dr.GetGuid("Principal_TiposIndicacaoId");
                this._cpf_CNPJ = dr.GetString("CPF_CNPJ");
                this._nome_RazaoSocial = dr.GetString("Nome_RazaoSocial");
                this._cep = dr.GetString("Cep");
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
                this._telefoneTipo3 = dr.GetGuid("TelefoneTipo3");
                this._telefone3DDD = dr.GetString("Telefone3DDD");
                this._telefone3 = dr.GetString("Telefone3");
                this._email = dr.GetString("Email");
                this._observacao = dr.GetString("Observacao");
                this._comissaoPorc = dr.GetDecimal("ComissaoPorc");
                this._comissaoValor = dr.GetDecimal("ComissaoValor");
                this._pagamentoFatura = dr.GetBoolean("PagamentoFatura");
                this._situacao = dr.GetBoolean("Situacao");
                // Runs after both amounts are loaded: the getter derives the type from them and
                // the result is converted back to the enum. For example, stored Valor 0 and Porc
                // 10 give Percentual.
                this._comissaoTipo = ComissaoListValue.GetEnum(this.ComissaoTipoString);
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
        /// Insert opens PrincipalConnections, runs the add procedure, then UpdateChildren on the
        /// same open connection.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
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

        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Principal_Indicacoes_Add";
                AddInsertParameters(cm);

                try
                {
                    // _databaseConnection is only recorded after ExecuteNonQuery succeeds. Every
                    // path of CheckDataBaseRules throws, so a failed insert never continues past
                    // this block.
                    cm.ExecuteNonQuery();
                    this._databaseConnection = cn.ConnectionString;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// The parameter list matches AddUpdateParameters one for one, so a column added to one
        /// should be added to the other.
        /// </summary>
        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Principal_EmpresasId", _principal_EmpresasId);

            if (_principal_TiposIndicacaoId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@Principal_TiposIndicacaoId", _principal_TiposIndicacaoId);
            }
            else
            {
                // A Guid.Empty type id is sent as NULL with an explicit UniqueIdentifier type. The
                // three TelefoneTipo parameters follow the same pattern. Principal_EmpresasId has
                // no such branch and is always sent as a Guid.
                cm.Parameters.Add("@Principal_TiposIndicacaoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }

            cm.Parameters.AddWithValue("@CPF_CNPJ", _cpf_CNPJ);
            cm.Parameters.AddWithValue("@Nome_RazaoSocial", _nome_RazaoSocial);
            cm.Parameters.AddWithValue("@Cep", _cep);
            cm.Parameters.AddWithValue("@Logradouro", _logradouro);
            cm.Parameters.AddWithValue("@Numero", _numero);
            cm.Parameters.AddWithValue("@Complemento", _complemento);
            cm.Parameters.AddWithValue("@Bairro", _bairro);
            cm.Parameters.AddWithValue("@Municipio", _municipio);
            cm.Parameters.AddWithValue("@UF", _uf);
            
            if (_telefoneTipo1 != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@TelefoneTipo1", _telefoneTipo1);
            }
            else
            {
                cm.Parameters.Add("@TelefoneTipo1", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }

            cm.Parameters.AddWithValue("@Telefone1DDD", _telefone1DDD);
            cm.Parameters.AddWithValue("@Telefone1", _telefone1);
            
            if (_telefoneTipo2 != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@TelefoneTipo2", _telefoneTipo2);
            }
            else
            {
                cm.Parameters.Add("@TelefoneTipo2", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }

            cm.Parameters.AddWithValue("@Telefone2DDD", _telefone2DDD);
            cm.Parameters.AddWithValue("@Telefone2", _telefone2);
            
            if (_telefoneTipo3 != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@TelefoneTipo3", _telefoneTipo3);
            }
            else
            {
                cm.Parameters.Add("@TelefoneTipo3", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }

            cm.Parameters.AddWithValue("@Telefone3DDD", _telefone3DDD);
            cm.Parameters.AddWithValue("@Telefone3", _telefone3);

            cm.Parameters.AddWithValue("@Email", _email);
            cm.Parameters.AddWithValue("@Observacao", _observacao);

            // Both commission amounts are sent as stored. The derived _comissaoTipo is not sent,
            // and FetchObject rebuilds it.
            cm.Parameters.AddWithValue("@ComissaoPorc", _comissaoPorc);
            cm.Parameters.AddWithValue("@ComissaoValor", _comissaoValor);

            cm.Parameters.AddWithValue("@PagamentoFatura", _pagamentoFatura);
            cm.Parameters.AddWithValue("@Situacao", _situacao);
        }

        protected override void DataPortal_Update()
        {
            // Reopens the connection string captured during fetch or insert instead of the default
            // connection.
            using (CytatorSqlConnection cn = new CytatorSqlConnection(this._databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                // The update procedure only runs when the object is dirty, but UpdateChildren runs
                // either way.
                if (this.IsDirty)
                {
                    ExecuteUpdate(cn);
                }

                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Principal_Indicacoes_Update";
                AddUpdateParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddUpdateParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Principal_EmpresasId", _principal_EmpresasId);

            if (_principal_TiposIndicacaoId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@Principal_TiposIndicacaoId", _principal_TiposIndicacaoId);
            }
            else
            {
                cm.Parameters.Add("@Principal_TiposIndicacaoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }

            cm.Parameters.AddWithValue("@CPF_CNPJ", _cpf_CNPJ);
            cm.Parameters.AddWithValue("@Nome_RazaoSocial", _nome_RazaoSocial);
            cm.Parameters.AddWithValue("@Cep", _cep);
            cm.Parameters.AddWithValue("@Logradouro", _logradouro);
            cm.Parameters.AddWithValue("@Numero", _numero);
            cm.Parameters.AddWithValue("@Complemento", _complemento);
            cm.Parameters.AddWithValue("@Bairro", _bairro);
            cm.Parameters.AddWithValue("@Municipio", _municipio);
            cm.Parameters.AddWithValue("@UF", _uf);
            
            if (_telefoneTipo1 != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@TelefoneTipo1", _telefoneTipo1);
            }
            else
            {
                cm.Parameters.Add("@TelefoneTipo1", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }

            cm.Parameters.AddWithValue("@Telefone1DDD", _telefone1DDD);
            cm.Parameters.AddWithValue("@Telefone1", _telefone1);
            
            if (_telefoneTipo2 != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@TelefoneTipo2", _telefoneTipo2);
            }
            else
            {
                cm.Parameters.Add("@TelefoneTipo2", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }

            cm.Parameters.AddWithValue("@Telefone2DDD", _telefone2DDD);
            cm.Parameters.AddWithValue("@Telefone2", _telefone2);

            if (_telefoneTipo3 != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@TelefoneTipo3", _telefoneTipo3);
            }
            else
            {
                cm.Parameters.Add("@TelefoneTipo3", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }

            cm.Parameters.AddWithValue("@Telefone3DDD", _telefone3DDD);
            cm.Parameters.AddWithValue("@Telefone3", _telefone3);

            cm.Parameters.AddWithValue("@Email", _email);
            cm.Parameters.AddWithValue("@Observacao", _observacao);

            cm.Parameters.AddWithValue("@ComissaoPorc", _comissaoPorc);
            cm.Parameters.AddWithValue("@ComissaoValor", _comissaoValor);

            cm.Parameters.AddWithValue("@PagamentoFatura", _pagamentoFatura);
            cm.Parameters.AddWithValue("@Situacao", _situacao);
        }

        private void UpdateChildren(CytatorSqlConnection cn)
        {

        }

        /// <summary>
        /// Called by CSLA when a deleted-marked object is saved. It reuses the criteria-based
        /// delete with this object's own _id.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        [Serializable()]
        protected class DeleteCriteria
        {
            public Guid Id;
            /// <summary>
            /// Filled by ExecuteDelete from ExecuteNonQuery's count, so it stays 0 if the delete
            /// procedure throws.
            /// </summary>
            public int RowCount;

            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            // Deletes always use CoreDatabase.PrincipalConnections, not the captured
            // _databaseConnection.
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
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

        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Principal_Indicacoes_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                try
                {
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (System.Data.SqlClient.SqlException ex)
                {

                    CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// Builds an instance from a reader row that a parent collection has already positioned. It
        /// skips the DataPortal and connection handling. MarkOld flags the row as existing and
        /// clean, so a later save updates it instead of inserting it.
        /// </summary>
        internal static Indicacao GetChild(SafeDataReader dr)
        {
            Indicacao obj = new Indicacao();
            obj.FetchObject(dr);
            obj.MarkOld();
            return obj;
        }

        /// <summary>
        /// Uses the caller's open connection. It does nothing for a clean object or one never
        /// saved. Afterwards MarkNew flags the object as new, matching that its row no longer
        /// exists.
        /// </summary>
        internal void DeleteChild(CytatorSqlConnection cn)
        {
            if (!this.IsDirty) return;
            if (this.IsNew) return;
            ExecuteDelete(cn, new DeleteCriteria(_id));
            this.MarkNew();
        }

        #endregion

        #region Save

        /// <summary>
        /// Only narrows the return type of base.Save. Callers should keep the returned instance
        /// rather than the one they called Save on.
        /// </summary>
        public override Indicacao Save()
        {
            return base.Save();
        }

        #endregion;

        /// <summary>
        /// Converts SQL errors into user-facing exceptions. The two named foreign-key constraints
        /// are detected by a substring match on the message. Error number 50000 is what SQL Server
        /// uses for RAISERROR with an ad-hoc message, so that message text is passed on. Anything
        /// else is rethrown, so this method never returns normally.
        /// </summary>
        private void CheckDataBaseRules(System.Data.SqlClient.SqlException ex)
        {
            if (ex.Message.Contains("FK_Principal_Indicacoes_Principal_TiposIndicacao"))
            {
                throw new DatabaseValidationException(Mensagens.MensagemRestricao.FK_Principal_TiposIndicacao_Principal_Indicacoes);
            }
            if (ex.Message.Contains("FK_Principal_Indicacoes_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(Mensagens.MensagemRestricao.FK_Principal_UnidadesOrganizacionais_Principal_Indicacoes);
            }
            if (ex.Number == 50000)
            {
                throw new DatabaseValidationException(ex.Message);
            }
            else
            {
                throw ex;
            }
        }

        #region Métodos SF

        /// <summary>
        /// Verifica se a busca foi efetuada com sucesso.
        /// </summary>
        /// <param name="id"> id para validacao.</param>
        /// <param name="businessObject">businessObject de retorno com veificação.</param>
        /// <param name="verificarHasData">verificarHasData de retorno com veificação.</param>
        /// <returns>Verifica se a busca foi efetuada com sucesso.</returns>
        public static TalberiaCoreSF.Mensagem TryGet(Guid id, out Indicacao businessObject, bool verificarHasData)
        {
            // A default Mensagem is returned untouched when the fetch succeeds and the data check
            // passes.
            TalberiaCoreSF.Mensagem ret = new TalberiaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                businessObject = Indicacao.Get(id);
            }
            catch (Exception e)
            {
                // CatchGetBlock fills ret from the exception. businessObject stays null on this
                // path.
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(e, ref ret);
                return ret;
            }

            // A missing row does not throw: Get returns an empty object. This check turns that
            // case into a not-found message naming the type. businessObject is still set to that
            // empty instance.
            if (verificarHasData && !businessObject.HasData)
            {
                ret = new TalberiaCoreSF.Mensagem(
                    string.Format(
                        TalberiaCoreSF.MensagemErroSF.RegistroNaoEncontrado,
                        businessObject.GetType().Name));

                return ret;
            }

            return ret;
        }

        /// <summary>
        /// Verifica se a busca foi efetuada com sucesso.
        /// </summary>
        /// <param name="id"> id para validacao.</param>
        /// <param name="businessObject">businessObject de retorno com veificação.</param>
        /// <returns>Verifica se a busca foi efetuada com sucesso.</returns>
        public static TalberiaCoreSF.Mensagem TryGet(Guid id, out Indicacao businessObject)
        {
            // The two-argument overload always requires data, so a missing id is reported as not
            // found.
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// Verifica se o novo foi efetuado com sucesso.
        /// </summary>
        /// <param name="empresaId"> Empresa para validacao.</param>
        /// <param name="businessObject">businessObject de retorno com veificação.</param>
        /// <returns>Verifica se o new efetuado com sucesso.</returns>
        public static TalberiaCoreSF.Mensagem TryNew(Guid empresaId, out Indicacao businessObject)
        {
            TalberiaCoreSF.Mensagem ret = new TalberiaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                businessObject = Indicacao.New(empresaId);
            }
            catch (Exception e)
            {
                // On failure businessObject stays null, and ret carries whatever CatchNewBlock put
                // in it.
                TalberiaCoreSF.ExceptionHandlerBlock.CatchNewBlock(e, ref ret);
                return ret;
            }

            return ret;
        }

        /// <summary>
        /// Verifica se o delete foi efetuado com sucesso.
        /// </summary>
        /// <param name="id"> Indicacao para validacao.</param>
        /// <returns>Verifica se o delete efetuado com sucesso.</returns>
        public static TalberiaCoreSF.Mensagem TryDelete(Guid id)
        {
            TalberiaCoreSF.Mensagem ret = new TalberiaCoreSF.Mensagem();

            try
            {
                // The returned row count is ignored, so deleting an id that does not exist is not
                // reported as an error here.
                Indicacao.Delete(id);
            }
            catch (Exception e)
            {
                TalberiaCoreSF.ExceptionHandlerBlock.CatchDeleteBlock(e, ref ret);

                // The message built by CatchDeleteBlock is replaced with FalhaAoExcluir formatted
                // with ret.Exception.Message. This depends on CatchDeleteBlock having set
                // ret.Exception.
                ret = new TalberiaCoreSF.Mensagem(
                    string.Format(
                        MensagemErro.FalhaAoExcluir,
                        ret.Exception.Message));

                return ret;
            }

            return ret;
        }

        /// <summary>
        /// Verifica se a operacao de salvar foi efetuada com sucesso.
        /// </summary>
        /// <param name="businessObject">businessObject para validacao.</param>
        /// <returns >se a operacao de salvar foi efetuada com sucesso</returns>
        public static TalberiaCoreSF.Mensagem TrySave(ref Indicacao businessObject)
        {
            TalberiaCoreSF.Mensagem ret = new TalberiaCoreSF.Mensagem();

            try
            {
                // The null check is thrown and caught locally so the result carries an
                // ArgumentoNulo message with the stack trace, instead of an exception reaching the
                // caller.
                if (businessObject == null)
                {
                    throw new ArgumentNullException("businessObject");
                }
            }
            catch (Exception e)
            {
                ret = new TalberiaCoreSF.Mensagem(
                    string.Format(
                        TalberiaCoreSF.MensagemDefeitoSF.ArgumentoNulo,
                        e.StackTrace));

                return ret;
            }

            try
            {
                // Validity is checked before saving. The broken-rules text goes into
                // ObjetoNaoValido, and nothing is written to the database.
                if (!businessObject.IsValid)
                {
                    ret = new TalberiaCoreSF.Mensagem(
                        string.Format(TalberiaCoreSF.MensagemErroSF.ObjetoNaoValido,
                        businessObject.BrokenRulesCollection.ToString()));

                    return ret;
                }

                // ApplyEdit commits any open BeginEdit level first, because CSLA refuses to save
                // an object that is still being edited.
                businessObject.ApplyEdit();

                // The caller's reference is replaced with the instance Save returns. On an
                // exception it keeps pointing at the object as it was before the save.
                businessObject = businessObject.Save();
            }
            catch (Exception e)
            {
                TalberiaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(e, ref ret);

                // As in TryDelete, the handler's message is replaced with FalhaAoSalvar built from
                // ret.Exception.Message, which CatchSaveBlock is expected to have set.
                ret = new TalberiaCoreSF.Mensagem(
                    string.Format(
                        MensagemErro.FalhaAoSalvar,
                        ret.Exception.Message));
            }

            return ret;
        }

        #endregion   
    }
}
