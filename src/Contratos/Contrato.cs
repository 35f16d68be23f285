/*
 * Represents one financial contract record as a CSLA business object: it holds editable and
 * display-only fields, validates them, and persists them through SQL Server stored procedures. New
 * goes through DataPortal_Create, which runs every rule at once. Get goes through
 * DataPortal_Fetch, then ExecuteFetch, then FetchObject. Save stamps the audit fields and lets the
 * base Save dispatch to insert, update or delete, and every SqlException passes through
 * CheckDataBaseRules. Two pieces of state link the calls: the connection string captured on fetch
 * or insert, which update reuses, and the row-version bytes refreshed after each write. Static
 * Try* wrappers turn exceptions into Mensagem results, and the billing helpers compute the next
 * billing date from the preferred days or the payment term.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using CoreLibrary;
using Csla;
using Csla.Data;
using Csla.Validation;
using OtimizaCsla;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.ComponentModel;

namespace FinanceiroLibrary.Contratos
{
    /// <summary>
    /// Members such as PropertyHasChanged, ValidationRules, IsNew, IsDirty, HasData and the base
    /// Save come from the generic base type, which receives this class as its type argument.
    /// </summary>
    [Serializable]
    public class Contrato : PrincipalLibrary.Historicos.HistoricoBusinessBase<Contrato>
    {
        #region attributes

        /// <summary>
        /// Connection string captured after a successful fetch or insert. DataPortal_Update opens
        /// this one instead of CoreDatabase.PrincipalConnections, so an update only works on an
        /// object that was fetched or inserted first.
        /// </summary>
        private string _databaseConnection;
        /// <summary>
        /// Kept out of CSLA n-level undo, so CancelEdit never rolls back the identifier. It gets a
        /// fresh Guid at construction, and FetchObject overwrites it with the stored value.
        /// </summary>
        [NotUndoable]
        private Guid _id = Guid.NewGuid();
        private Guid _unidadeOrganizacionalId = Guid.NewGuid();
        private String _unidadeOrganizacionalNome = String.Empty;
        private String _numero = String.Empty;
        private String _resumo = String.Empty;
        private String _descricao = String.Empty;
        private Guid _contatoId = Guid.Empty;
        private String _contato = String.Empty;
        private String _contatoCpfCnpj = String.Empty;
        private String _contatoNomeRazaoSocial = String.Empty;
        private String _tipoApuracao = String.Empty;
        private String _faturamentoDatasPreferenciais = String.Empty;
        private bool _ativo = true;
        private String _observacoes = String.Empty;
        /// <summary>
        /// SmartDate(true) starts empty and treats empty as DateTime.MinValue. Its Text stays empty
        /// until a date is assigned, and the date rules and the nullable date properties test that
        /// emptiness.
        /// </summary>
        private SmartDate _ultimaAlteracaoDataHora = new SmartDate(true);
        private String _ultimaAlteracaoUsuario = String.Empty;
        private SmartDate _entradaDataHora = new SmartDate(true);
        private String _entradaUsuario = String.Empty;
        private SmartDate _dataEmissao = new SmartDate(true);
        private SmartDate _dataVencimento = new SmartDate(true);
        private Guid _indicacaoContatoId = Guid.Empty;

        #endregion

        #region properties

        /// <summary>
        /// DataObjectField(true, true) marks Id as primary key and identity for data-binding
        /// designers. It is read-only because the value is set only at construction or from the
        /// database.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, true)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            get { return _id; }
        }

        [NotNotifyPropertyChange]
        public Guid UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
            // Only a different Guid raises PropertyHasChanged. Assigning the same value neither
            // marks the object dirty nor re-runs its rules.
            set
            {
                if (!_unidadeOrganizacionalId.Equals(value))
                {
                    _unidadeOrganizacionalId = value;
                    PropertyHasChanged("UnidadeOrganizacionalId");
                }
            }
        }

        [DisplayName("Unidade Organizacional")]
        public String UnidadeOrganizacionalNome
        {
            get { return _unidadeOrganizacionalNome; }
        }

        [DisplayName("Número")]
        public String Numero
        {
            get { return _numero; }
            set
            {
                // Null becomes empty and the value is trimmed before the comparison. " A1 " and
                // "A1" therefore count as equal and do not dirty the object, and the
                // StringRequired rule sees the trimmed text.
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_numero.Equals(value))
                {
                    _numero = value;
                    PropertyHasChanged("Numero");
                }
            }
        }

        public String Resumo
        {
            get { return _resumo; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_resumo.Equals(value))
                {
                    _resumo = value;
                    PropertyHasChanged("Resumo");
                }
            }
        }

        [DisplayName("Descrição")]
        public String Descricao
        {
            get { return _descricao; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        [NotNotifyPropertyChange]
        public Guid ContatoId
        {
            get { return _contatoId; }
            set
            {
                if (!_contatoId.Equals(value))
                {
                    _contatoId = value;
                    PropertyHasChanged("ContatoId");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String Contato
        {
            get { return _contato; }
        }

        [DisplayName("Contato CPF/CNPJ")]
        public String ContatoCpfCnpj
        {
            get { return _contatoCpfCnpj; }
        }

        [DisplayName("Contato Nome/Razão Social")]
        public String ContatoNomeRazaoSocial
        {
            get { return _contatoNomeRazaoSocial; }
        }

        [NotNotifyPropertyChange]
        public String TipoApuracao
        {
            get { return _tipoApuracao; }
            set
            {
                // The value is stored as given, with no null or trim normalisation.
                // MesFaturamentoRule compares it to "A", so the code must match exactly.
                if (!_tipoApuracao.Equals(value))
                {
                    _tipoApuracao = value;
                    PropertyHasChanged("TipoApuracao");
                }
            }
        }

        [DisplayName("Tipo Apuração")]
        public String TipoApuracaoText
        {
            // Display-only text: the stored code is mapped through ApuracaoTipoListValue on every
            // read, not cached in a field.
            get { return ApuracaoTipoListValue.Get().Value(_tipoApuracao); }
        }

        /// <summary>
        /// Used by the billing-date calculation only when no usable preferred days exist. A value
        /// of zero or less falls back to 15 days there.
        /// </summary>
        [DisplayName("Prazo Pagamento")]
        public int PrazoPagamento
        {
            get { return _prazoPagamento; }
            set
            {
                if (!_prazoPagamento.Equals(value))
                {
                    _prazoPagamento = value;
                    PropertyHasChanged("PrazoPagamento");
                }
            }
        }

        [DisplayName("Faturamento Datas Preferenciais")]
        public String FaturamentoDatasPreferenciais
        {
            get { return _faturamentoDatasPreferenciais; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_faturamentoDatasPreferenciais.Equals(value))
                {
                    _faturamentoDatasPreferenciais = value;
                    PropertyHasChanged("FaturamentoDatasPreferenciais");
                }
            }
        }
        private Int32 _prazoPagamento;

        /// <summary>
        /// Backing field for Valor. No validation rule limits its range.
        /// </summary>
        private decimal _valor;
        public decimal Valor
        {
            get { return _valor; }
            set
            {
                if (!_valor.Equals(value))
                {
                    _valor = value;
                    PropertyHasChanged("Valor");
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

        [DisplayName("Observações")]
        public String Observacoes
        {
            get { return _observacoes; }
            set
            {
                // Unlike the other text setters, this one only replaces null with empty and does
                // not trim, so leading or trailing spaces are stored and count as a change.
                if (value == null) value = String.Empty;
                if (!_observacoes.Equals(value))
                {
                    _observacoes = value;
                    PropertyHasChanged("Observacoes");
                }
            }
        }

        [NotNotifyPropertyChange]
        public DateTime UltimaAlteracaoDataHora
        {
            get { return _ultimaAlteracaoDataHora.Date; }
            set
            {
                if (!_ultimaAlteracaoDataHora.Date.Equals(value))
                {
                    _ultimaAlteracaoDataHora = new SmartDate(value);
                    PropertyHasChanged("UltimaAlteracaoDataHora");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String UltimaAlteracaoDataHoraString
        {
            get { return _ultimaAlteracaoDataHora.Text; }
            set
            {
                if (value == null) value = String.Empty;
                if (!_ultimaAlteracaoDataHora.Equals(value))
                {
                    _ultimaAlteracaoDataHora.Text = value;
                    PropertyHasChanged("UltimaAlteracaoDataHoraString");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String UltimaAlteracaoUsuario
        {
            get { return _ultimaAlteracaoUsuario; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_ultimaAlteracaoUsuario.Equals(value))
                {
                    _ultimaAlteracaoUsuario = value;
                    PropertyHasChanged("UltimaAlteracaoUsuario");
                }
            }
        }

        private byte[] _registroVersao;
        [NotNotifyPropertyChange]
        public byte[] RegistroVersao
        {
            get { return _registroVersao; }
        }

        [NotNotifyPropertyChange]
        public DateTime EntradaDataHora
        {
            get { return _entradaDataHora.Date; }
            set
            {
                if (!_entradaDataHora.Date.Equals(value))
                {
                    _entradaDataHora = new SmartDate(value);
                    PropertyHasChanged("EntradaDataHora");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String EntradaDataHoraString
        {
            get { return _entradaDataHora.Text; }
            set
            {
                if (value == null) value = String.Empty;
                if (!_entradaDataHora.Equals(value))
                {
                    _entradaDataHora.Text = value;
                    PropertyHasChanged("EntradaDataHoraString");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String EntradaUsuario
        {
            get { return _entradaUsuario; }
            set
            {
                if (value == null) value = String.Empty;
                value = value.Trim();
                if (!_entradaUsuario.Equals(value))
                {
                    _entradaUsuario = value;
                    PropertyHasChanged("EntradaUsuario");
                }
            }
        }

        [NotNotifyPropertyChange]
        public DateTime DataEmissao
        {
            get { return _dataEmissao.Date; }
            set
            {
                if (!_dataEmissao.Date.Equals(value))
                {
                    _dataEmissao = new SmartDate(value);
                    PropertyHasChanged("DataEmissao");
                }
            }
        }

        [NotNotifyPropertyChange]
        public DateTime DataVencimento
        {
            get { return _dataVencimento.Date; }
            set
            {
                if (!_dataVencimento.Date.Equals(value))
                {
                    _dataVencimento = new SmartDate(value);
                    PropertyHasChanged("DataVencimento");
                }
            }
        }


        /// <summary>
        /// Nullable view of the emission date for binding. An empty SmartDate reads as null rather
        /// than DateTime.MinValue.
        /// </summary>
        [DisplayName("Data Emissão")]
        public DateTime? DataEmissaoString
        {
            get
            {
                return (string.IsNullOrEmpty(_dataEmissao.Text)) ? (DateTime?)null : _dataEmissao.Date;
            }
            set
            {
                // The new date is written through SmartDate.Text as a short date string, so it is
                // parsed back with the current culture. Null clears the Text, which the date rules
                // treat as "no date".
                if (!_dataEmissao.Equals(value))
                {
                    if (value.HasValue)
                        _dataEmissao.Text = value.Value.ToShortDateString();
                    else
                        _dataEmissao.Text = String.Empty;

                    // Both names are raised so that bindings and rules attached to DataEmissao
                    // also refresh when the date is edited through this nullable property.
                    this.PropertyHasChanged("DataEmissaoString");
                    this.PropertyHasChanged("DataEmissao");
                }
            }
        }

        [DisplayName("Data Vencimento")]
        public DateTime? DataVencimentoString
        {
            get
            {
                // Same shape as DataEmissaoString: an empty Text yields null, otherwise the stored
                // date.
                return (string.IsNullOrEmpty(_dataVencimento.Text)) ? (DateTime?)null : _dataVencimento.Date;
            }
            set
            {
                if (!_dataVencimento.Equals(value))
                {
                    if (value.HasValue)
                        _dataVencimento.Text = value.Value.ToShortDateString();
                    else
                        _dataVencimento.Text = String.Empty;

                    // Raising DataVencimento as well triggers the rules registered on that name,
                    // and through the dependant link the emission-date rule too.
                    this.PropertyHasChanged("DataVencimentoString");
                    this.PropertyHasChanged("DataVencimento");
                }
            }
        }

        [NotNotifyPropertyChange]
        public Guid IndicacaoContatoId
        {
            get { return _indicacaoContatoId; }
            set
            {
                if (!_indicacaoContatoId.Equals(value))
                {
                    _indicacaoContatoId = value;
                    PropertyHasChanged("IndicacaoContatoId");
                }
            }
        }

        /// <summary>
        /// Backing field for MesFaturamento. Zero stands for "not informed", which
        /// MesFaturamentoRule rejects when the assessment type is "A".
        /// </summary>
        private Int32 _mesFaturamento;

        public int MesFaturamento
        {
            get { return _mesFaturamento; }
            set
            {
                if (!_mesFaturamento.Equals(value))
                {
                    _mesFaturamento = value;
                    PropertyHasChanged("MesFaturamento");
                }
            }
        }
        #endregion

        #region Identidade do objeto

        /// <summary>
        /// CSLA uses this value for object identity and equality, so two instances with the same Id
        /// compare equal.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region validation rules

        private void AddCustomRules()
        {

        }

        private void AddCommonRules()
        {
            // Preferred billing days are limited to 50 characters. Their content is checked
            // separately by ValidarFaturamentoDatasPreferenciais.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("FaturamentoDatasPreferenciais", 50));
            // Numero is the only text field that is required, so an empty or all-space number
            // leaves the object invalid.
            ValidationRules.AddRule(CommonRules.StringRequired, "Numero");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Numero", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Resumo", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("UltimaAlteracaoUsuario", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("EntradaUsuario", 50));
            // Links the two dates in both directions, so changing either one re-runs the rules of
            // the other and an order conflict is shown on both fields.
            ValidationRules.AddDependantProperty("DataEmissao", "DataVencimento", true);
            // Bidirectional as well: changing TipoApuracao re-runs MesFaturamentoRule, so
            // switching to "A" with month 0 breaks the rule immediately.
            ValidationRules.AddDependantProperty("MesFaturamento", "TipoApuracao", true);
        }

        /// <summary>
        /// Runs the shared rules, which are registered per type, before the custom ones.
        /// AddCustomRules currently registers nothing.
        /// </summary>
        protected override void AddBusinessRules()
        {
            #region helper methods

            this.AddCommonRules();
            this.AddCustomRules();

            #endregion
        }

        /// <summary>
        /// Instance rules are bound to this object's private methods, because they read the fields
        /// directly instead of going through the target argument.
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            ValidationRules.AddInstanceRule(ValidarFaturamentoDatasPreferenciais, "FaturamentoDatasPreferenciais");
            ValidationRules.AddInstanceRule(ContatoIdDataRule, "ContatoId");
            ValidationRules.AddInstanceRule(DataVencimentoDataRule, "DataVencimento");
            ValidationRules.AddInstanceRule(DataEmissaoDataRule, "DataEmissao");
            ValidationRules.AddInstanceRule(MesFaturamentoRule, "MesFaturamento");
        }

        /// <summary>
        /// Guid.Empty means no contact was chosen. A new object starts in that state, so it is
        /// invalid until a contact is set.
        /// </summary>
        bool ContatoIdDataRule(object target, RuleArgs e)
        {
            if (_contatoId == Guid.Empty)
            {
                e.Description = "O contato deve ser informado!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empty text is accepted. Otherwise only digits, spaces and semicolons may appear, and
        /// each number must lie from 1 to 30. For example, "5; 15;20" passes, "5,10" fails on the
        /// comma, "31" fails the maximum, and "0" fails the minimum.
        /// </summary>
        private bool ValidarFaturamentoDatasPreferenciais(object target, RuleArgs e)
        {
            if (_faturamentoDatasPreferenciais == string.Empty)
            {
                return true;
            }

            Regex regex;
            // Matches any character outside digits, semicolon and space. A single match is enough
            // to reject the whole string.
            regex = new Regex("[^0-9; ]");
            if (regex.Matches(_faturamentoDatasPreferenciais).Count > 0)
            {
                e.Description = "Somente números, espaço e ponto-e-virgula é permitido";
                return false;
            }
            // Each run of digits is read as one day number, so "1 5" counts as two days, 1 and 5,
            // not as 15.
            regex = new Regex("[0-9]+");
            foreach (Match match in regex.Matches(_faturamentoDatasPreferenciais))
            {
                // The digit runs contain no sign, so the conversion can only yield zero or a
                // positive number, which the two checks below bound.
                Int32 valor = Convert.ToInt32(match.Value.Trim());
                if (valor < 1)
                {
                    e.Description = "O dia do mês deve ser no mínimo 1";
                    return false;
                }
                if (valor > 30)
                {
                    e.Description = "O dia do mês pode ser no máximo 30.";
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// The rule applies only when a due date is present. A due date earlier than the emission
        /// date fails, while equal dates pass. A due date at or below DateTime.MinValue, which is
        /// how an empty date reads, also fails.
        /// </summary>
        bool DataVencimentoDataRule(object target, RuleArgs e)
        {
            if (!String.IsNullOrEmpty(_dataVencimento.Text))
            {
                if (!String.IsNullOrEmpty(_dataEmissao.Text))
                {
                    // The order check is skipped when the emission date is empty, so a due date on
                    // its own is judged only by the minimum check below.
                    if (_dataVencimento.Date.CompareTo(_dataEmissao.Date) == -1)
                    {
                        e.Description = "A data de vencimento deve ser posterior à data de emissão";
                        return false;
                    }
                }
                if (_dataVencimento.Date <= DateTime.MinValue)
                {
                    e.Description = "A data de vencimento não pode ser menor que 01/01/1743";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Mirror of DataVencimentoDataRule from the emission side: the rule fails when the
        /// emission date is later than the due date, and same-day dates pass.
        /// </summary>
        bool DataEmissaoDataRule(object target, RuleArgs e)
        {
            if (!String.IsNullOrEmpty(_dataEmissao.Text))
            {
                if (!String.IsNullOrEmpty(_dataVencimento.Text))
                {
                    if (_dataEmissao.Date.CompareTo(_dataVencimento.Date) == 1)
                    {
                        e.Description = "A data de emissão deve ser menor que a data de vencimento";
                        return false;
                    }
                }
                if (_dataEmissao.Date <= DateTime.MinValue)
                {
                    e.Description = "A data de Emissão não pode ser menor que 01/01/1743";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only the annual assessment type "A" needs a billing month. For other types, month 0 is
        /// accepted.
        /// </summary>
        private bool MesFaturamentoRule(object target, RuleArgs e)
        {
            if (_tipoApuracao == "A" && _mesFaturamento == 0)
            {
                e.Description = "O mês de faturamento do contrato deve ser informado para apuração anual";
                return false;
            }
            return true;
        }

        #endregion

        #region Authorization Rules

        /// <summary>
        /// Each of these static checks asks only whether the current CSLA principal holds one fixed
        /// role name. None of them looks at a specific contract.
        /// </summary>
        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ContratoGet");
        }

        public static bool CanAddObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ContratoAdd");
        }

        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ContratoUpdate");
        }

        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ContratoDelete");
        }

        /// <summary>
        /// Separate role for editing several contracts at once, checked the same way as the
        /// single-record permissions.
        /// </summary>
        public static bool CanEdicaoMultipla()
        {
            return ApplicationContext.User.IsInRole("Financeiro_Contrato_EdicaoMultipla");
        }

        #endregion

        #region factory methods

        private Contrato()
        { /* require use of factory methods */ }

        /// <summary>
        /// DataPortal.Create ends in DataPortal_Create, so the returned object already carries
        /// broken rules such as the missing Numero and contact.
        /// </summary>
        public static Contrato New()
        {
            return DataPortal.Create<Contrato>();
        }

        /// <summary>
        /// Goes through DataPortal_Fetch. When no row matches, the object comes back with default
        /// field values instead of an exception, and callers check HasData.
        /// </summary>
        public static Contrato Get(Guid id)
        {
            return DataPortal.Fetch<Contrato>(new Criteria(id));
        }

        /// <summary>
        /// Deletion loads the record first. A missing record is silently ignored, and for an
        /// existing one the Delete, ApplyEdit and Save sequence ends in DataPortal_DeleteSelf.
        /// </summary>
        public static void Delete(Guid id)
        {
            Contrato record = Contrato.Get(id);
            if (record.HasData)
            {
                record.Delete();
                record.ApplyEdit();
                // This calls the overridden Save, so the last-change user and time are stamped
                // even on the object being deleted.
                record.Save();
            }
        }

        #endregion

        #region Criteria

        /// <summary>
        /// Serializable because the data portal may carry the criteria across a process boundary.
        /// It only wraps the Id.
        /// </summary>
        [Serializable()]
        private class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            {
                Id = id;
            }
        }

        #endregion

        #region Data Access

        /// <summary>
        /// RunLocal keeps creation on the calling side, with no database trip. Only the rules are
        /// evaluated, so a new object reports its broken rules immediately.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// The connection opens against the principal database. An opening failure is wrapped in
        /// DatabaseConnectionException with the connection attached, before any query runs.
        /// </summary>
        private void DataPortal_Fetch(Contrato.Criteria criteria)
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                ExecuteFetch(cn, criteria);
            }
        }

        /// <summary>
        /// The steps run in this order: read the row, capture the connection string for later
        /// updates, run the empty child hook, then run every rule so a loaded record shows any
        /// invalid stored data.
        /// </summary>
        private void ExecuteFetch(OtmSqlConnection cn, Contrato.Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Contratos_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    FetchChildren(dr);
                    ValidationRules.CheckRules();
                }
            }
        }

        /// <summary>
        /// When ReadData reports no row, every field keeps its construction default and nothing is
        /// thrown. Any read or cast failure is rewrapped as DataReaderException.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            if (!ReadData(dr)) return;
            try
            {
                _id = dr.GetGuid("Id");
                _unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
                _unidadeOrganizacionalNome = dr.GetString("UnidadeOrganizacionalNome");
                _numero = dr.GetString("Numero");
                _resumo = dr.GetString("Resumo");
                _descricao = dr.GetString("Descricao");
                _contatoId = dr.GetGuid("ContatoId");
                _contatoCpfCnpj = dr.GetString("ContatoCpfCnpj");
                _contatoNomeRazaoSocial = dr.GetString("ContatoNomeRazaoSocial");
                _tipoApuracao = dr.GetString("TipoApuracao");
                _prazoPagamento = dr.GetInt32("PrazoPagamento");
                _faturamentoDatasPreferenciais = dr.GetString("FaturamentoDatasPreferenciais");
                _valor = dr.GetDecimal("Valor");
                _ativo = dr.GetBoolean("Ativo");
                _observacoes = dr.GetString("Observacoes");
                // SafeDataReader.GetSmartDate keeps each date's empty-is-min setting and reads it
                // as local time, so a database null becomes an empty SmartDate rather than an
                // error.
                _ultimaAlteracaoDataHora = dr.GetSmartDate("UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.EmptyIsMin, DateTimeKind.Local);
                _ultimaAlteracaoUsuario = dr.GetString("UltimaAlteracaoUsuario");
                _entradaDataHora = dr.GetSmartDate("EntradaDataHora", _entradaDataHora.EmptyIsMin, DateTimeKind.Local);
                _entradaUsuario = dr.GetString("EntradaUsuario");
                _dataEmissao = dr.GetSmartDate("DataEmissao", _dataEmissao.EmptyIsMin, DateTimeKind.Local);
                _dataVencimento = dr.GetSmartDate("DataVencimento", _dataEmissao.EmptyIsMin, DateTimeKind.Local);
                _indicacaoContatoId = dr.GetGuid("IndicacaoContatoId");
                // The version column is read through the indexer and cast directly to a byte
                // array, not through a typed getter.
                _registroVersao = (byte[])dr["RegistroVersao"];
                _mesFaturamento = dr.GetInt32("MesFaturamento");

                // Contato has no column of its own: it is built from the CPF/CNPJ and name just
                // read, so it must come after those two assignments.
                _contato = ObterContatoNome();
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {

        }

        /// <summary>
        /// Inserts always use the principal connection string. ExecuteInsert stores that string so
        /// later updates reuse it.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                ExecuteInsert(cn);
                UpdateChildren(cn);
            }
        }

        /// <summary>
        /// CheckDataBaseRules throws on every path, so the version read at the end of this method
        /// is only reached after ExecuteNonQuery succeeds.
        /// </summary>
        private void ExecuteInsert(OtmSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Contratos_Add";
                AddInsertParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        /// <summary>
        /// Sends every persisted field. Empty SmartDates are sent through DBValue, which yields a
        /// database null instead of DateTime.MinValue.
        /// </summary>
        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@UnidadeOrganizacionalId", _unidadeOrganizacionalId);
            cm.Parameters.AddWithValue("@Numero", _numero);
            cm.Parameters.AddWithValue("@Resumo", _resumo);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            cm.Parameters.AddWithValue("@ContatoId", _contatoId);
            cm.Parameters.AddWithValue("@TipoApuracao", _tipoApuracao);
            cm.Parameters.AddWithValue("@PrazoPagamento", _prazoPagamento);
            cm.Parameters.AddWithValue("@FaturamentoDatasPreferenciais", _faturamentoDatasPreferenciais);
            cm.Parameters.AddWithValue("@Valor", _valor);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            cm.Parameters.AddWithValue("@UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.DBValue);
            cm.Parameters.AddWithValue("@UltimaAlteracaoUsuario", _ultimaAlteracaoUsuario);
            cm.Parameters.AddWithValue("@EntradaDataHora", _entradaDataHora.DBValue);
            cm.Parameters.AddWithValue("@EntradaUsuario", _entradaUsuario);
            cm.Parameters.AddWithValue("@DataEmissao", _dataEmissao.DBValue);
            cm.Parameters.AddWithValue("@DataVencimento", _dataVencimento.DBValue);
            cm.Parameters.AddWithValue("@IndicacaoContatoId", _indicacaoContatoId);
            cm.Parameters.AddWithValue("@MesFaturamento", _mesFaturamento);
            // Output timestamp parameter through which the procedure returns the new row version.
            // ExecuteInsert reads it after the call.
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// Opens the connection captured at fetch or insert time. The update command runs only when
        /// the object is dirty, while UpdateChildren runs every time.
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (var cn = new OtmSqlConnection(_databaseConnection))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                if (base.IsDirty)
                    ExecuteUpdate(cn);
                UpdateChildren(cn);
            }
        }

        /// <summary>
        /// Same flow as ExecuteInsert: SQL errors become validation exceptions, and the returned
        /// timestamp replaces _registroVersao only after success.
        /// </summary>
        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Contratos_Update";
                AddUpdateParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        private void AddUpdateParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@UnidadeOrganizacionalId", _unidadeOrganizacionalId);
            cm.Parameters.AddWithValue("@Numero", _numero);
            cm.Parameters.AddWithValue("@Resumo", _resumo);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            cm.Parameters.AddWithValue("@ContatoId", _contatoId);
            cm.Parameters.AddWithValue("@TipoApuracao", _tipoApuracao);
            cm.Parameters.AddWithValue("@PrazoPagamento", _prazoPagamento);
            cm.Parameters.AddWithValue("@FaturamentoDatasPreferenciais", _faturamentoDatasPreferenciais);
            cm.Parameters.AddWithValue("@Valor", _valor);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            // Unlike insert, the update passes the last known row version together with the new
            // values. The procedure receives both.
            cm.Parameters.AddWithValue("@RegistroVersao", _registroVersao);
            cm.Parameters.AddWithValue("@UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.DBValue);
            cm.Parameters.AddWithValue("@UltimaAlteracaoUsuario", _ultimaAlteracaoUsuario);
            cm.Parameters.AddWithValue("@EntradaDataHora", _entradaDataHora.DBValue);
            cm.Parameters.AddWithValue("@EntradaUsuario", _entradaUsuario);
            cm.Parameters.AddWithValue("@DataEmissao", _dataEmissao.DBValue);
            cm.Parameters.AddWithValue("@DataVencimento", _dataVencimento.DBValue);
            cm.Parameters.AddWithValue("@IndicacaoContatoId", _indicacaoContatoId);
            cm.Parameters.AddWithValue("@MesFaturamento", _mesFaturamento);
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {

        }

        /// <summary>
        /// Self-deletion reuses the criteria path with this object's own Id, so the same delete
        /// procedure runs for both routes.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new Criteria(_id));
        }

        private void DataPortal_Delete(Contrato.Criteria criteria)
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                ExecuteDelete(cn, criteria);
            }
        }

        /// <summary>
        /// SQL errors such as a blocking foreign key from periodic payments or receipts are
        /// translated by CheckDataBaseRules into readable validation messages.
        /// </summary>
        private void ExecuteDelete(OtmSqlConnection cn, Contrato.Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Contratos_Delete";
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

        /// <summary>
        /// Stamps the audit fields from the current principal and the local clock before the base
        /// Save picks insert, update or delete. The fields are assigned directly, so no
        /// property-change event or rule run happens here.
        /// </summary>
        public override Contrato Save()
        {
            // A new record gets both the entry and last-change stamps with the same user. An
            // existing record only refreshes the last-change pair, so its entry data stays as
            // loaded.
            if (base.IsNew)
            {
                _entradaUsuario = Csla.ApplicationContext.User.Identity.Name;
                _entradaDataHora = new SmartDate(DateTime.Now);
                _ultimaAlteracaoUsuario = ApplicationContext.User.Identity.Name;
                _ultimaAlteracaoDataHora = new SmartDate(DateTime.Now);
            }
            else
            {
                _ultimaAlteracaoUsuario = ApplicationContext.User.Identity.Name;
                _ultimaAlteracaoDataHora = new SmartDate(DateTime.Now);
            }
            return base.Save();
        }

        /// <summary>
        /// Maps known constraint names found in the SQL message to DatabaseValidationException with
        /// a friendly text. The unique-index message is formatted with the current Numero. Every
        /// path ends in a throw, so callers never continue after it.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            if (ex.Message.Contains("IX_Financeiro_Contratos_Numero_UnidadeOrganizacionalId"))
            {
                throw new DatabaseValidationException(String.Format(Mensagens.MensagemRestricao.IX_Financeiro_Contratos_Numero_UnidadeOrganizacionalId, Numero));
            }
            if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Financeiro_Contratos"))
            {
                throw new DatabaseValidationException(Mensagens.MensagemRestricao.FK_Financeiro_PagamentosPeriodicos_Financeiro_Contratos);
            }
            if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contratos"))
            {
                throw new DatabaseValidationException(Mensagens.MensagemRestricao.FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contratos);
            }
            if (ex.Message.Contains("FK_Financeiro_Contratos_Principal_Contatos"))
            {
                throw new DatabaseValidationException(Mensagens.MensagemRestricao.FK_Principal_Contatos_Financeiro_Contratos);
            }
            if (ex.Message.Contains("FK_Financeiro_Contratos_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(Mensagens.MensagemRestricao.FK_Principal_UnidadesOrganizacionais_Financeiro_Contratos);
            }
            // 50000 is the error number SQL Server assigns to RAISERROR calls with a message
            // string, so such procedure messages are passed through as validation errors.
            if (ex.Number == 50000)
            {
                throw new DatabaseValidationException(ex.Message);
            }
            throw ex;
        }

        #endregion

        #region Otimiza

        /// <summary>
        /// Obtém uma instância da classe de modelo de negócios através da propriedade identificadora.
        /// </summary>
        /// <param name="id">Valor da propriedade.</param>
        /// <param name="businessObject">Objeto a ser instanciado.</param>
        /// <param name="verificarHasData">Informar se o obtem algo e verifica se vazio.</param>
        /// <returns>Objeto resposta da solicitação.</returns>
        public static OtimizaCoreSF.Mensagem TryGet(Guid id, out Contrato businessObject, bool verificarHasData)
        {
            // The result message starts as new. Only a failure path replaces it, and
            // businessObject stays null unless Get returns.
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = Contrato.Get(id);
            }
            catch (Exception ex)
            {
                // Any exception from Get is turned into the message by the shared handler, and the
                // method returns with businessObject still null.
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }

            // When verificarHasData is true, an empty fetch turns into a not-found message built
            // from the type name, though businessObject still refers to the empty instance.
            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            return mensagem;
        }

        /// <summary>
        /// Obtém uma instância da classe de modelo de negócios através da propriedade identificadora.
        /// </summary>
        /// <param name="id">Valor da propriedade.</param>
        /// <param name="businessObject">Objeto a ser instanciado.</param>
        /// <returns>Objeto resposta da solicitação.</returns>
        public static OtimizaCoreSF.Mensagem TryGet(Guid id, out Contrato businessObject)
        {
            // The short overload always asks for the HasData check, so a missing record is
            // reported as a failure.
            return Contrato.TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// Instancia nova classe de Contrato.
        /// </summary>
        /// <param name="businessObject">Nova classe Contrato.</param>
        /// <returns>Objeto resposta da solicitação.</returns>
        public static OtimizaCoreSF.Mensagem TryNew(out Contrato businessObject)
        {
            // Wraps New. On failure the handler fills the message and businessObject remains null.
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = Contrato.New();
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Persistir objeto de Contrato.
        /// </summary>
        /// <param name="businessObject">Objeto negócio da classe Contrato.</param>
        /// <returns>Objeto resposta da solicitação.</returns>
        public static OtimizaCoreSF.Mensagem TrySave(ref Contrato businessObject)
        {
            // The argument is passed by ref because the base Save returns a new instance, and the
            // caller's variable is replaced with it on success.
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            try
            {
                // The null check is thrown inside a try only so that the exception's stack trace
                // can be formatted into the returned message.
                if (null == businessObject)
                {
                    throw new ArgumentNullException("businessObject");
                }
            }
            catch (Exception ex)
            {
                mensagem = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {
                // An invalid object is never sent to the database. The message lists the broken
                // rules, and businessObject is left unchanged.
                if (!businessObject.IsValid)
                {
                    mensagem = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                // ApplyEdit commits any open edit level before Save.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                // The shared handler first records the exception in the message. Its Exception
                // text is then wrapped in the save-failure template, replacing that message.
                OtimizaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                mensagem = new OtimizaCoreSF.Mensagem(string.Format(Mensagens.MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }

        /// <summary>
        /// Excluir objeto de Contrato.
        /// </summary>
        /// <param name="id">Valor da propriedade.</param>
        /// <returns>Objeto resposta da solicitação.</returns>
        public static OtimizaCoreSF.Mensagem TryDelete(Guid id)
        {
            // Wraps the static Delete. Deleting a missing Id counts as success, because Delete
            // skips records without data.
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

            try
            {
                Contrato.Delete(id);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                // As in TrySave, the handler's captured exception text is re-formatted into the
                // delete-failure template.
                mensagem = new OtimizaCoreSF.Mensagem(string.Format(Mensagens.MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }

            return mensagem;
        }

        /// <summary>
        /// Uses this contract's own payment term and preferred days, and moves a weekend result to
        /// Monday.
        /// </summary>
        public DateTime ObterProximoFaturamentoDiaUtil(DateTime dataEmissao)
        {
            return ObterDataProximoFaturamentoDiaUtil(dataEmissao, _prazoPagamento, _faturamentoDatasPreferenciais);
        }

        /// <summary>
        /// Without preferred days, the date is the emission date plus the payment term, or plus 15
        /// days when the term is zero or negative. With preferred days, it is the first preferred
        /// day strictly after the emission day in the same month, otherwise the smallest preferred
        /// day of the next month, in both cases capped at the month's length.
        /// </summary>
        public static DateTime ObterDataProximoFaturamento(DateTime dataEmissao, Int32 prazoPagamento, String faturamentoDatasPreferenciais)
        {
            DateTime dataFaturamento = dataEmissao;

            // Only an exactly empty string skips the day list. A string of spaces goes on to the
            // split and ends in the dias.Count == 0 fallback.
            if (faturamentoDatasPreferenciais == string.Empty)
            {
                if (prazoPagamento > 0)
                    dataFaturamento = dataEmissao.AddDays(prazoPagamento);
                else
                    dataFaturamento = dataEmissao.AddDays(15);
                return dataFaturamento;
            }

            // Splits only on semicolons. Entries that are empty, not numeric, or above 30 are
            // dropped silently instead of failing.
            String[] datas = faturamentoDatasPreferenciais.Split(';');
            List<int> dias = new List<int>();

            foreach (string valor in datas)
            {
                string s = valor.Trim();
                int i;
                if (s != string.Empty && Int32.TryParse(s, out i) && i <= 30)
                {
                    dias.Add(i);
                }
            }

            // Same fallback as the empty-string case, used when every entry was dropped.
            if (dias.Count == 0)
            {
                if (prazoPagamento > 0)
                    dataFaturamento = dataEmissao.AddDays(prazoPagamento);
                else
                    dataFaturamento = dataEmissao.AddDays(15);
            }
            else
            {
                // Sorting makes Find return the earliest qualifying day and makes dias[0] the
                // smallest day for the next-month case.
                dias.Sort();
                // Find returns 0 when no day is strictly greater than the emission day. Emission
                // on day 10 with "5;20" finds 20, while emission on day 20 finds nothing, because
                // equality does not count.
                int dia = dias.Find((a) => { return a > dataFaturamento.Day; });
                if (dia > 0)
                {
                    // Caps the chosen day at the month's length: "30" with an emission on day 10
                    // of a 28-day month gives day 28.
                    int maximoDias = DateTime.DaysInMonth(dataFaturamento.Year, dataFaturamento.Month);
                    if (dia > maximoDias)
                        dia = maximoDias;
                    // Moves within the same month by the day difference. Emission day 10 and
                    // preferred day 20 add 10 days.
                    dataFaturamento = dataFaturamento.AddDays(dia - dataFaturamento.Day);
                }
                else
                {
                    dia = dias[0];
                    // AddMonths already clamps the day to the next month's length, for example day
                    // 31 becomes day 30. The next two lines then re-target the smallest preferred
                    // day within that month.
                    dataFaturamento = dataFaturamento.AddMonths(1);
                    // With emission on day 25 and "5;20", the result is day 5 of the following
                    // month. A preferred 30 in a 28-day month becomes day 28.
                    dia = Math.Min(dia, DateTime.DaysInMonth(dataFaturamento.Year, dataFaturamento.Month));
                    dataFaturamento = dataFaturamento.AddDays(dia - dataFaturamento.Day);
                }
            }
            return dataFaturamento;
        }

        /// <summary>
        /// Wraps ObterDataProximoFaturamento and only shifts weekend results: Saturday moves
        /// forward two days and Sunday one, both landing on Monday. Weekdays are returned
        /// unchanged.
        /// </summary>
        public static DateTime ObterDataProximoFaturamentoDiaUtil(DateTime dataEmissao, Int32 prazoPagamento, String faturamentoDatasPreferenciais)
        {
            DateTime dataFaturamento = ObterDataProximoFaturamento(dataEmissao, prazoPagamento, faturamentoDatasPreferenciais);
            DayOfWeek diaSemana = dataFaturamento.DayOfWeek;

            if (diaSemana == DayOfWeek.Sunday)
            {
                dataFaturamento = dataFaturamento.AddDays(1);
            }
            else if (diaSemana == DayOfWeek.Saturday)
            {
                dataFaturamento = dataFaturamento.AddDays(2);
            }

            return dataFaturamento;
        }

        /// <summary>
        /// Returns the contract's Numero as its display name. An empty Id returns an empty string
        /// at once, and a failed or empty lookup also returns an empty string.
        /// </summary>
        public static String ObterNome(Guid contratoId)
        {
            String nome = String.Empty;
            if (contratoId == Guid.Empty) return nome;
            Contrato objeto;
            if (TryGet(contratoId, out objeto).Sucesso)
            {
                nome = objeto.Numero;
            }
            return nome;
        }

        /// <summary>
        /// Fills the unit's display name from its NomeRazaoSocial. When the lookup does not
        /// succeed, the current name is kept.
        /// </summary>
        private void ObterDadosDaUnidadeOrganizacional()
        {
            PrincipalLibrary.UnidadesOrganizacionais.UnidadeOrganizacional objeto;
            if (!PrincipalLibrary.UnidadesOrganizacionais.UnidadeOrganizacional.TryGet(_unidadeOrganizacionalId, out objeto).Sucesso)
                return;
            _unidadeOrganizacionalNome = objeto.NomeRazaoSocial;
        }

        /// <summary>
        /// Builds the contact label as "CPF/CNPJ - name", or the name alone when the CPF/CNPJ is
        /// empty. An empty contact Id yields an empty string.
        /// </summary>
        private String ObterContatoNome()
        {
            String nome = String.Empty;
            if (_contatoId == Guid.Empty) return nome;

            if (String.IsNullOrEmpty(_contatoCpfCnpj))
                nome = _contatoNomeRazaoSocial;
            else
                nome = _contatoCpfCnpj + " - " + _contatoNomeRazaoSocial;

            return nome;
        }

        /// <summary>
        /// Sets the contact Id and its display data in one step. The fields are written directly,
        /// not through property setters, and the label is rebuilt from them.
        /// </summary>
        public void DefinirContato(Guid contatoId, String contatoCpfCnpj, String contatoNomeRazaoSocial)
        {
            // Nothing happens when the Id is unchanged, so new CPF/CNPJ or name values for the
            // same contact are ignored.
            if (_contatoId != contatoId)
            {
                _contatoId = contatoId;
                _contatoCpfCnpj = contatoCpfCnpj;
                _contatoNomeRazaoSocial = contatoNomeRazaoSocial;
                _contato = ObterContatoNome();
                // Called last, after every contact field and the rebuilt label have been written.
                AttributesHaveChanged();
            }
        }
        #endregion
    }
}
