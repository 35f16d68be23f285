/*
 * Holds a contract's fiscal settings as a CSLA business object and saves them through stored
 * procedures keyed only by the contract id. These settings are the operation-nature code, service
 * municipality and state, ISS retention, CNAE ids, which documents to issue, and cost centre and
 * chart-of-accounts ids. Setters store trimmed values, refresh cached display names and trigger
 * rule checks. When the operation code leaves a fixed set of six values, the setter clears the
 * location and retention fields, and the instance rules require those fields only inside that same
 * set. Factory methods go through DataPortal into the DataPortal_* methods, each opening its own
 * connection and handing it to an Execute method. Fetch turns a missing row into a new object for
 * that contract, prefilled from the contract's organizational unit, while the Try* wrappers
 * convert exceptions into Mensagem results.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using Csla.Validation;
using Mensagens;
using OtimizaCoreSF;
using OtimizaCsla;
using PrincipalLibrary.Historicos;
using CoreLibrary;

namespace FinanceiroLibrary.ContratosDadosFiscais
{
    /// <summary>
    /// Serializable lets CSLA copy the object, as its DataPortal and n-level undo support require.
    /// </summary>
    [Serializable()]
    public class ContratoDadoFiscal : HistoricoBusinessBase<ContratoDadoFiscal>
    {
        #region Attributes

        /// <summary>
        /// Receives the connection string after a fetch reads its reader, or after an insert
        /// succeeds.
        /// </summary>
        private string _databaseConnection;

        // controle de referência interno
        private Guid _contratoId = Guid.Empty;
        /// <summary>
        /// Drives which location and retention fields are required. Values in the six-code set
        /// checked by the setter and the rules make them mandatory.
        /// </summary>
        private int _codigoNaturezaOperacao;
        private int _municipioCodigoIBGE;
        /// <summary>
        /// String fields start as empty rather than null, so the setters' Equals calls and the
        /// rules' comparisons with string.Empty never meet a null.
        /// </summary>
        private string _municipioServico = string.Empty;
        private string _ufServico = string.Empty;
        private bool _tomadorRetemISS;
        /// <summary>
        /// A value of 0 counts as "not informed" for the retention rule.
        /// </summary>
        private double _aliquotaISSRetencao;
        /// <summary>
        /// Guid.Empty means no CNAE chosen, and insert and update send it to the database as NULL.
        /// </summary>
        private Guid _cnaeId = Guid.Empty;
        private Guid _cnaeServicoId = Guid.Empty;
        private bool _emitirNotaFiscal;
        private bool _emitirRecibo;
        private bool _emitirBoleto;
        private string _observacaoBoleto = string.Empty;
        private Guid _centroCustoId = Guid.Empty;
        private string _planoContaTipo = string.Empty;
        /// <summary>
        /// Guid.Empty here is still sent as a value on save, unlike the CNAE and cost centre ids.
        /// </summary>
        private Guid _planoContaId = Guid.Empty;

        //CamposPara ListaPesquisa
        private string _centroCusto = string.Empty;
        /// <summary>
        /// Cached display name of the chart-of-accounts entry, refreshed by the PlanoContaId setter
        /// and by FetchChildren rather than on each read.
        /// </summary>
        private string _planoConta = string.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// Marks ContratoId as the key for data-bound controls. The same value is returned by
        /// GetIdValue and sent to every stored procedure.
        /// </summary>
        [DataObjectField(true, false)]
        [NotNotifyPropertyChange]
        public Guid ContratoId
        {
            get { return _contratoId; }
            set
            {
                // The equality guard makes assigning an unchanged value a no-op, so the object is
                // not marked dirty and rules are not rerun.
                if (!_contratoId.Equals(value))
                {
                    _contratoId = value;
                    // In CSLA this marks the object dirty, rechecks the rules bound to this
                    // property and raises the change notification.
                    this.PropertyHasChanged("ContratoId");
                }
            }
        }

        [DisplayName("Código Natureza Operação")]
        public int CodigoNaturezaOperacao
        {
            get { return _codigoNaturezaOperacao; }
            set
            {
                if (!_codigoNaturezaOperacao.Equals(value))
                {
                    _codigoNaturezaOperacao = value;

                    // Codes outside the set {TributacaoForaMunicipio, 63, 64, 611, 612, 615} wipe
                    // the location and retention data. For example, moving from 611 to 63 keeps
                    // them, while moving from 611 to a code outside the set empties them.
                    if (_codigoNaturezaOperacao != (int)Financeiro.CodigoNaturezaOperacaoEnum.TributacaoForaMunicipio
                        && _codigoNaturezaOperacao != 63
                        && _codigoNaturezaOperacao != 64
                        && _codigoNaturezaOperacao != 611
                        && _codigoNaturezaOperacao != 612
                        && _codigoNaturezaOperacao != 615)
                    {
                        // Writes the backing fields directly, so their own setters, and the rule
                        // checks those setters would trigger, do not run here.
                        _municipioServico = string.Empty;
                        _ufServico = string.Empty;
                        _municipioCodigoIBGE = 0;
                        _aliquotaISSRetencao = 0;
                    }
                    // neste caso está sem essa propriedade pois pode interferir nas chamadas de validações posteriores
                    this.AttributesHaveChanged();
                }
            }
        }

        [DisplayName("Município Código IBGE")]
        public int MunicipioCodigoIBGE
        {
            get { return _municipioCodigoIBGE; }
            set
            {
                if (!_municipioCodigoIBGE.Equals(value))
                {
                    _municipioCodigoIBGE = value;
                    this.PropertyHasChanged("MunicipioCodigoIBGE");
                }
            }
        }

        [DisplayName("Município Serviço")]
        public string MunicipioServico
        {
            get { return _municipioServico; }
            set
            {
                // Null becomes empty and the value is trimmed before comparison. For example, "
                // Campinas " is stored as "Campinas", and a whitespace-only entry becomes empty,
                // which fails the required rule when the code is in the set.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_municipioServico.Equals(value))
                {
                    _municipioServico = value;
                    this.PropertyHasChanged("MunicipioServico");
                }
            }
        }

        /// <summary>
        /// Trimming happens before the two-character maximum rule runs, so " SP " is stored as "SP"
        /// and passes.
        /// </summary>
        public string UfServico
        {
            get { return _ufServico; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_ufServico.Equals(value))
                {
                    _ufServico = value;
                    this.PropertyHasChanged("UfServico");
                }
            }
        }

        public bool TomadorRetemISS
        {
            get { return _tomadorRetemISS; }
            set
            {
                if (!_tomadorRetemISS.Equals(value))
                {
                    _tomadorRetemISS = value;
                    this.PropertyHasChanged("TomadorRetemISS");
                }
            }
        }

        /// <summary>
        /// Compared with double.Equals, so only an exact match counts as unchanged. Only 0 is
        /// treated as missing, and negative rates pass the retention rule.
        /// </summary>
        public double AliquotaISSRetencao
        {
            get { return _aliquotaISSRetencao; }
            set
            {
                if (!_aliquotaISSRetencao.Equals(value))
                {
                    _aliquotaISSRetencao = value;
                    this.PropertyHasChanged("AliquotaISSRetencao");
                }
            }
        }


        /// <summary>
        /// An empty value is sent as NULL on save, so the database does not receive an empty Guid
        /// for this reference.
        /// </summary>
        [NotNotifyPropertyChange]
        public Guid CnaeId
        {
            get { return _cnaeId; }
            set
            {
                if (!_cnaeId.Equals(value))
                {
                    _cnaeId = value;
                    this.PropertyHasChanged("CnaeId");
                }
            }
        }

        [NotNotifyPropertyChange]
        public Guid CnaeServicoId
        {
            get { return _cnaeServicoId; }
            set
            {
                if (!_cnaeServicoId.Equals(value))
                {
                    _cnaeServicoId = value;
                    this.PropertyHasChanged("CnaeServicoId");
                }
            }
        }

        public bool EmitirNotaFiscal
        {
            get { return _emitirNotaFiscal; }
            set
            {
                if (!_emitirNotaFiscal.Equals(value))
                {
                    _emitirNotaFiscal = value;
                    this.PropertyHasChanged("EmitirNotaFiscal");
                }
            }
        }

        public bool EmitirRecibo
        {
            get { return _emitirRecibo; }
            set
            {
                if (!_emitirRecibo.Equals(value))
                {
                    _emitirRecibo = value;
                    this.PropertyHasChanged("EmitirRecibo");
                }
            }
        }

        public bool EmitirBoleto
        {
            get { return _emitirBoleto; }
            set
            {
                if (!_emitirBoleto.Equals(value))
                {
                    _emitirBoleto = value;
                    this.PropertyHasChanged("EmitirBoleto");
                }
            }
        }

        public String ObservacaoBoleto
        {
            get { return _observacaoBoleto; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_observacaoBoleto.Equals(value))
                {
                    _observacaoBoleto = value;
                    this.PropertyHasChanged("ObservacaoBoleto");
                }
            }
        }

        [NotNotifyPropertyChange]
        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
            set
            {
                if (!_centroCustoId.Equals(value))
                {
                    _centroCustoId = value;
                    // The cached name is refreshed before PropertyHasChanged runs, so listeners
                    // reacting to the notification already see the new CentroCusto.
                    _centroCusto = CentrosCustos.CentroCusto.ObterNome(_centroCustoId);
                    this.PropertyHasChanged("CentroCustoId");
                }
            }
        }

        [NotNotifyPropertyChange]
        public string PlanoContaTipo
        {
            get { return _planoContaTipo; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_planoContaTipo.Equals(value))
                {
                    _planoContaTipo = value;
                    this.PropertyHasChanged("PlanoContaTipo");
                }
            }
        }

        [NotNotifyPropertyChange]
        public string PlanoContaTipoString
        {
            // Has no backing field: it converts the stored type code to its enum with GetEnum,
            // then to its label with GetValor, on every read.
            get { return PlanosContas.PlanoContaTipoListValue.GetValor(PlanosContas.PlanoContaTipoListValue.GetEnum(_planoContaTipo)); }
        }

        /// <summary>
        /// Read-only, and set only by the CentroCustoId setter and FetchChildren.
        /// </summary>
        [DisplayName("Centro Custo")]
        public String CentroCusto
        {
            get { return _centroCusto; }
        }

        [NotNotifyPropertyChange]
        public Guid PlanoContaId
        {
            get { return _planoContaId; }
            set
            {
                if (!_planoContaId.Equals(value))
                {
                    _planoContaId = value;
                    // Same pattern as CentroCustoId: the name lookup runs on each real change,
                    // before the notification.
                    _planoConta = PlanosContas.PlanoConta.ObterNome(_planoContaId);
                    this.PropertyHasChanged("PlanoContaId");
                }
            }
        }

        [DisplayName("Plano Conta")]
        public String PlanoConta
        {
            get { return _planoConta; }
        }

        /// <summary>
        /// CSLA uses this value for object identity, so two instances with the same contract id are
        /// treated as the same object.
        /// </summary>
        protected override object GetIdValue()
        {
            return _contratoId;
        }

        #endregion

        #region Validation Logic

        private void AddCustomRules()
        {

        }

        /// <summary>
        /// Per-type rules: maximum lengths of 72, 2 and 255 characters, plus dependencies that make
        /// a check of CodigoNaturezaOperacao also recheck the four location and retention
        /// properties.
        /// </summary>
        private void AddCommonRules()
        {
            ValidationRules.AddRule(CommonRules.StringMaxLength,
                                     new CommonRules.MaxLengthRuleArgs("MunicipioServico", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength,
                                     new CommonRules.MaxLengthRuleArgs("UfServico", 2));
            ValidationRules.AddRule(CommonRules.StringMaxLength,
                                     new CommonRules.MaxLengthRuleArgs("ObservacaoBoleto", 255));

            // Without these dependencies, changing the operation code would leave stale
            // broken-rule results on the fields it makes required or optional.
            ValidationRules.AddDependantProperty("CodigoNaturezaOperacao", "MunicipioServico");
            ValidationRules.AddDependantProperty("CodigoNaturezaOperacao", "UfServico");
            ValidationRules.AddDependantProperty("CodigoNaturezaOperacao", "MunicipioCodigoIBGE");
            ValidationRules.AddDependantProperty("CodigoNaturezaOperacao", "AliquotaISSRetencao");
        }

        /// <summary>
        /// CSLA calls this once per type. The rules added here are shared by all instances.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        /// <summary>
        /// The data rules are instance methods reading private fields, so they are registered per
        /// object here instead of in AddBusinessRules.
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            ValidationRules.AddInstanceRule(MunicipioServicoDataRule, "MunicipioServico");
            ValidationRules.AddInstanceRule(UfServicoDataRule, "UfServico");
            ValidationRules.AddInstanceRule(MunicipioCodigoIBGEDataRule, "MunicipioCodigoIBGE");
            ValidationRules.AddInstanceRule(AliquotaISSRetencaoDataRule, "AliquotaISSRetencao");
        }

        #region Rules

        /// <summary>
        /// Ignores target and reads this instance's fields. It fails with a description only when
        /// the code is in the six-code set and the municipality is empty.
        /// </summary>
        private bool MunicipioServicoDataRule(object target, RuleArgs e)
        {
            // This set must stay identical to the one in the CodigoNaturezaOperacao setter and the
            // other three rules, or fields could be cleared while still required.
            if (_codigoNaturezaOperacao == (int)Financeiro.CodigoNaturezaOperacaoEnum.TributacaoForaMunicipio
                        || _codigoNaturezaOperacao == 63
                        || _codigoNaturezaOperacao == 64
                        || _codigoNaturezaOperacao == 611
                        || _codigoNaturezaOperacao == 612
                        || _codigoNaturezaOperacao == 615)
            {
                // A direct comparison with string.Empty is enough because the setter maps null to
                // empty and trims, and SafeDataReader returns empty for a NULL column.
                if (_municipioServico == string.Empty)
                {
                    e.Description = "O município do serviço deve ser informado";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same structure as the municipality rule, applied to the state field.
        /// </summary>
        private bool UfServicoDataRule(object target, RuleArgs e)
        {
            if (_codigoNaturezaOperacao == (int)Financeiro.CodigoNaturezaOperacaoEnum.TributacaoForaMunicipio
                       || _codigoNaturezaOperacao == 63
                       || _codigoNaturezaOperacao == 64
                       || _codigoNaturezaOperacao == 611
                       || _codigoNaturezaOperacao == 612
                       || _codigoNaturezaOperacao == 615)
            {
                if (_ufServico == string.Empty)
                {
                    e.Description = "A UF do serviço deve ser informado";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The IBGE code counts as missing only when it is exactly 0.
        /// </summary>
        private bool MunicipioCodigoIBGEDataRule(object target, RuleArgs e)
        {
            if (_codigoNaturezaOperacao == (int)Financeiro.CodigoNaturezaOperacaoEnum.TributacaoForaMunicipio
                       || _codigoNaturezaOperacao == 63
                       || _codigoNaturezaOperacao == 64
                       || _codigoNaturezaOperacao == 611
                       || _codigoNaturezaOperacao == 612
                       || _codigoNaturezaOperacao == 615)
            {
                if (_municipioCodigoIBGE == 0)
                {
                    e.Description = "O código IBGE do Município deve ser informado";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The rate counts as missing only when it is exactly 0.
        /// </summary>
        private bool AliquotaISSRetencaoDataRule(object target, RuleArgs e)
        {
            if (_codigoNaturezaOperacao == (int)Financeiro.CodigoNaturezaOperacaoEnum.TributacaoForaMunicipio
                       || _codigoNaturezaOperacao == 63
                       || _codigoNaturezaOperacao == 64
                       || _codigoNaturezaOperacao == 611
                       || _codigoNaturezaOperacao == 612
                       || _codigoNaturezaOperacao == 615)
            {
                if (_aliquotaISSRetencao == 0)
                {
                    e.Description = "A alíquota de retenção do ISS deve ser informada";
                    return false;
                }
            }
            return true;
        }

        #endregion

        #endregion

        #region Factory Methods

        /// <summary>
        /// Construtor protegido
        /// </summary>
        protected ContratoDadoFiscal()
        { /* require use of factory methods */ }

        /// <summary>
        /// Factory Method para a criação de um novo objeto desta classe.
        /// </summary>
        /// <returns></returns>
        public static ContratoDadoFiscal New()
        {
            // DataPortal.Create runs DataPortal_Create, which is marked RunLocal, so creation
            // stays on the calling side.
            return DataPortal.Create<ContratoDadoFiscal>();
        }

        /// <summary>
        /// Factory Method para a recuperação de um objeto desta classe.
        /// </summary>
        /// <returns></returns>
        public static ContratoDadoFiscal Get(Guid contratoId)
        {
            // The Criteria type routes the call to DataPortal_Fetch(Criteria). A contract without
            // a stored row still yields an object, marked new.
            return DataPortal.Fetch<ContratoDadoFiscal>(new Criteria(contratoId));
        }

        /// <summary>
        /// Factory Method para exclusão de um objeto desta classe.
        /// </summary>
        /// <returns></returns>
        public static void Delete(Guid contratoId)
        {
            // Deletes by key without loading the object first. The Criteria type routes to
            // DataPortal_Delete(Criteria).
            DataPortal.Delete(new Criteria(contratoId));
        }

        #endregion

        #region Criteria

        /// <summary>
        /// Criteria da classe. Classe responsável apenas 
        /// por "marcar" que um objeto desta classe deve ser 
        /// carregado a partir de valores considerados como chave.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            /// <summary>
            /// The only key used to locate a record.
            /// </summary>
            public Guid ContratoId;

            public Criteria(Guid contratoId)
            {
                ContratoId = contratoId;
            }
        }

        #endregion

        #region DataAccess

        /// <summary>
        /// Inicializa os valores default de um objeto desta classe.
        /// Chamado pelo "factory method" DataPortal.Create.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Runs all rules right away, so a freshly created object already reports its broken
            // rules.
            ValidationRules.CheckRules();
        }

        #region Fetch

        /// <summary>
        /// Recupera as informações de um objeto desta classe.
        /// Chamado pelo "factory method" DataPortal.Fetch.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            // Each DataPortal operation opens its own connection and disposes it when the using
            // block ends.
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // An open failure is rethrown with the underlying SqlConnection attached, so
                    // callers see which connection failed.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                // The stored procedure returns at most the single record for this contract, read
                // by FetchObject.
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ContratosDadosFiscais_Get";

                cm.Parameters.AddWithValue("@ContratoId", criteria.ContratoId);

                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    _databaseConnection = cn.ConnectionString;
                    // When the base class reports no data, the object becomes new for this
                    // contract. Its key comes from the criteria, and MarkNew makes the next Save
                    // insert. MarkNew must come before ObterDadosDaUnidadeOrganizacional, which
                    // copies defaults only while IsNew is true.
                    if (!base.ReadData(dr))
                    {
                        _contratoId = criteria.ContratoId;
                        MarkNew();
                        ObterDadosDaUnidadeOrganizacional();
                        ValidationRules.CheckRules();
                        return;
                    }
                    // FetchChildren depends on the ids that FetchObject has just loaded, so this
                    // order is required.
                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// Assigns fields directly, bypassing the setters, so loading neither marks the object
        /// dirty nor clears location fields. GetChild uses it as well.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                _contratoId = dr.GetGuid("ContratoId");
                _codigoNaturezaOperacao = dr.GetInt32("CodigoNaturezaOperacao");
                _municipioCodigoIBGE = dr.GetInt32("MunicipioCodigoIBGE");
                _municipioServico = dr.GetString("MunicipioServico");
                _ufServico = dr.GetString("UfServico");
                _tomadorRetemISS = dr.GetBoolean("TomadorRetemISS");
                _aliquotaISSRetencao = dr.GetDouble("AliquotaISSRetencao");
                _cnaeId = dr.GetGuid("CnaeId");
                _cnaeServicoId = dr.GetGuid("CnaeServicoId");
                _emitirNotaFiscal = dr.GetBoolean("EmitirNotaFiscal");
                _emitirRecibo = dr.GetBoolean("EmitirRecibo");
                _emitirBoleto = dr.GetBoolean("EmitirBoleto");
                _observacaoBoleto = dr.GetString("ObservacaoBoleto");
                _centroCustoId = dr.GetGuid("CentroCustoId");
                _planoContaId = dr.GetGuid("PlanoContaId");
                _planoContaTipo = dr.GetString("PlanoContaTipo");
            }
            catch (Exception ex)
            {
                // Any read or conversion error is wrapped in DataReaderException, hiding which
                // column failed behind the inner exception.
                throw new DataReaderException(ex);
            }

            // Rules are rechecked after the load because the fields were filled without the
            // setters.
            ValidationRules.CheckRules();
        }

        private void FetchChildren(SafeDataReader dr)
        {
            // Changes fields only when the object currently reports IsNew, then the cached names
            // are rebuilt from the loaded ids.
            ObterDadosDaUnidadeOrganizacional();

            _centroCusto = FinanceiroLibrary.CentrosCustos.CentroCusto.ObterNome(_centroCustoId);
            _planoConta = FinanceiroLibrary.PlanosContas.PlanoConta.ObterNome(_planoContaId);
        }
        #endregion

        #region Update

        /// <summary>
        /// Inclui os dados de um objeto desta classe.
        /// Chamado pelo "factory method" DataPortal.Update.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            // An insert is the Save path for a new object: the row is written first, then
            // UpdateChildren runs on the same open connection.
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
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ContratosDadosFiscais_Add";
                AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                    // Stored only after ExecuteNonQuery succeeds. A failed insert leaves the
                    // previous value in place.
                    this._databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules ends in a throw on every path, so a SQL error during
                    // insert always propagates.
                    CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// The parameter names and order must match the Add stored procedure. The CNAE,
        /// CNAE-service and cost centre ids become NULL when empty.
        /// </summary>
        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@ContratoId", _contratoId);
            cm.Parameters.AddWithValue("@CodigoNaturezaOperacao", _codigoNaturezaOperacao);
            cm.Parameters.AddWithValue("@MunicipioCodigoIBGE", _municipioCodigoIBGE);
            cm.Parameters.AddWithValue("@MunicipioServico", _municipioServico);
            cm.Parameters.AddWithValue("@UfServico", _ufServico);
            cm.Parameters.AddWithValue("@TomadorRetemISS", _tomadorRetemISS);
            cm.Parameters.AddWithValue("@AliquotaISSRetencao", _aliquotaISSRetencao);
            if (_cnaeId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@CnaeId", _cnaeId);
            }
            else
            {
                // Typed explicitly as UniqueIdentifier so the NULL reaches the procedure with the
                // column's type instead of one inferred from DBNull.
                cm.Parameters.Add("@CnaeId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            if (_cnaeServicoId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@CnaeServicoId", _cnaeServicoId);
            }
            else
            {
                cm.Parameters.Add("@CnaeServicoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@EmitirNotaFiscal", _emitirNotaFiscal);
            cm.Parameters.AddWithValue("@EmitirRecibo", _emitirRecibo);
            cm.Parameters.AddWithValue("@EmitirBoleto", _emitirBoleto);
            cm.Parameters.AddWithValue("@ObservacaoBoleto", _observacaoBoleto);
            if (_centroCustoId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@CentroCustoId", _centroCustoId);
            }
            else
            {
                cm.Parameters.Add("@CentroCustoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@PlanoContaId", _planoContaId);
        }

        /// <summary>
        /// Atualiza um objeto desta classe.
        /// Chamado pelo "factory method" DataPortal.Update.
        /// </summary>
        protected override void DataPortal_Update()
        {
            // Update follows the same connection pattern as insert.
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

                // A clean object skips the stored procedure, but UpdateChildren still runs.
                if (this.IsDirty)
                {
                    ExecuteUpdate(cn);
                }

                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ContratosDadosFiscais_Update";
                AddUpdateParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    // Same translation as in insert: foreign-key and user-raised errors become
                    // DatabaseValidationException, and others are rethrown.
                    CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// Mirrors AddInsertParameters, and must be kept in step with it and with the Update stored
        /// procedure.
        /// </summary>
        private void AddUpdateParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@ContratoId", _contratoId);
            cm.Parameters.AddWithValue("@CodigoNaturezaOperacao", _codigoNaturezaOperacao);
            cm.Parameters.AddWithValue("@MunicipioCodigoIBGE", _municipioCodigoIBGE);
            cm.Parameters.AddWithValue("@MunicipioServico", _municipioServico);
            cm.Parameters.AddWithValue("@UfServico", _ufServico);
            cm.Parameters.AddWithValue("@TomadorRetemISS", _tomadorRetemISS);
            cm.Parameters.AddWithValue("@AliquotaISSRetencao", _aliquotaISSRetencao);
            if (_cnaeId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@CnaeId", _cnaeId);
            }
            else
            {
                cm.Parameters.Add("@CnaeId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            if (_cnaeServicoId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@CnaeServicoId", _cnaeServicoId);
            }
            else
            {
                cm.Parameters.Add("@CnaeServicoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@EmitirNotaFiscal", _emitirNotaFiscal);
            cm.Parameters.AddWithValue("@EmitirRecibo", _emitirRecibo);
            cm.Parameters.AddWithValue("@EmitirBoleto", _emitirBoleto);
            cm.Parameters.AddWithValue("@ObservacaoBoleto", _observacaoBoleto);
            if (_centroCustoId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@CentroCustoId", _centroCustoId);
            }
            else
            {
                cm.Parameters.Add("@CentroCustoId", System.Data.SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@PlanoContaId", _planoContaId);
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {

        }
        #endregion

        #region Delete

        /// <summary>
        /// Exclui um objeto desta classe.
        /// Chamado pelo "factory method" DataPortal.Delete.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            // Builds a Criteria from the object's own key, so deleting a loaded object and
            // Delete(contratoId) run the same code.
            DataPortal_Delete(new Criteria(_contratoId));
        }

        /// <summary>
        /// Exclui a informação de um objeto desta classe.
        /// Chamado pelo "factory method" DataPortal.Delete.
        /// </summary>
        private void DataPortal_Delete(Criteria criteria)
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

        private void ExecuteDelete(OtmSqlConnection cn, Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_ContratosDadosFiscais_Delete";

                // Removes the record by contract id only, as the other procedures do.
                cm.Parameters.AddWithValue("@ContratoId", criteria.ContratoId);

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    // Delete errors go through the same translation, so a user-raised error from
                    // the procedure reaches the caller as its message.
                    CheckDataBaseRules(ex);
                }
            }
        }
        #endregion

        #region Child

        /// <summary>
        /// Loads from a reader already positioned by its caller, without DataPortal. It does not
        /// run FetchChildren, so the cached names and unit defaults are not filled. MarkOld makes a
        /// later save update rather than insert.
        /// </summary>
        internal static ContratoDadoFiscal GetChild(SafeDataReader dr)
        {
            ContratoDadoFiscal obj = new ContratoDadoFiscal();
            obj.FetchObject(dr);

            obj.MarkOld();

            return obj;
        }

        #endregion

        #region CloudActions

        #endregion

        #region Internals

        /// <summary>
        /// Returns early for a clean object or one never saved, so a loaded object with no pending
        /// changes is left untouched. Otherwise it deletes by key on the caller's connection.
        /// </summary>
        internal void DeleteChild(OtmSqlConnection cn)
        {
            if (!this.IsDirty) return;

            if (this.IsNew) return;

            ExecuteDelete(cn, new Criteria(_contratoId));
            // Marks the object new after deletion, so saving it again would insert a fresh row.
            MarkNew();
        }

        #endregion
        #endregion

        #region Métodos

        /// <summary>
        /// Atualiza o objeto.
        /// </summary>
        /// <returns>A instância atualizada do objeto.</returns>
        public override ContratoDadoFiscal Save()
        {
            // CSLA's Save can return a different instance from the one it was called on. Callers
            // must keep the returned object, as TrySave does through its ref parameter.
            return base.Save();
        }

        #region Exceptions

        /// <summary>
        /// Maps known constraint names found in the SQL message to localized messages and ends by
        /// rethrowing, so every path throws.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            // FK com [Financeiro_CentrosCustos] - centroCustoId
            if (ex.Message.Contains("FK_Financeiro_ContratosDadosFiscais_Financeiro_CentrosCustos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_CentrosCustos_Financeiro_Contratos);
            }

            // FK com [Empresas_EmpresasCnaes] - cnaeId
            if (ex.Message.Contains("FK_Financeiro_ContratosDadosFiscais_Financeiro_EmpresaCnae")
                && !ex.Message.Contains("FK_Financeiro_ContratosDadosFiscais_Financeiro_EmpresaCnaeServicos"))
            {
                // The CNAE-service constraint name contains this name as a prefix. Without the
                // exclusion, an error on "..._EmpresaCnaeServicos" would match here and get the
                // CNAE message.
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_EmpresaCnae_Financeiro_Contratos);
            }

            // FK com [Empresas_EmpresasCnaes] - cnaeServicoId
            if (ex.Message.Contains("FK_Financeiro_ContratosDadosFiscais_Financeiro_EmpresaCnaeServicos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_EmpresaCnaeServicos_Financeiro_Contratos);
            }

            // SQL Server gives number 50000 to errors raised with an ad hoc message, so the
            // procedure's own text is passed on as a validation message.
            if (ex.Number == 50000)
            {
                throw new DatabaseValidationException(ex.Message);
            }

            // Any other SQL error, such as a timeout or an unmapped constraint, is rethrown
            // unchanged.
            throw ex;
        }

        #endregion

        #region TryActions

        /// <summary>
        /// Cria uma referência a um objeto através o método "factory" "Get".
        /// Retorna uma mensagem com o resultado da operação, onde: verifica se recuperou um objeto válido. 
        /// </summary>
        /// <param name="contratoId">Chave para recuperar um objeto da base de dados.</param>
        /// <param name="businessObject">Referência que será definida com a instância de um objeto da base de dados.</param>
        /// <returns>Uma Mensagem de indicando o resultado da operação.</returns>
        public static Mensagem TryGet(Guid contratoId, out ContratoDadoFiscal businessObject, bool verificarHasData)
        {
            // msg starts as a fresh Mensagem and is returned unchanged when nothing fails. On an
            // exception, businessObject stays null and CatchGetBlock fills msg.
            Mensagem msg = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(contratoId);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
                return msg;
            }

            // With verificarHasData set, an object without data yields a not-found message, yet
            // businessObject is still returned to the caller.
            if (verificarHasData && !businessObject.HasData)
            {
                // Valida se o objeto contém dados.
                msg = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return msg;
            }

            return msg;
        }

        /// <summary>
        /// Cria uma referência a um objeto através o método "factory" "Get".
        /// Retorna uma mensagem com o resultado da operação, onde: verifica se recuperou um objeto válido. 
        /// </summary>
        /// <param name="contratoId">Chave para recuperar um objeto da base de dados.</param>
        /// <param name="businessObject">Referência que será definida com a instância de um objeto da base de dados.</param>
        /// <returns>Uma Mensagem de indicando o resultado da operação.</returns>
        public static Mensagem TryGet(Guid contratoId, out ContratoDadoFiscal businessObject)
        {
            // Defaults to checking HasData, so callers of this overload get a not-found message
            // for a contract without data.
            return TryGet(contratoId, out businessObject, true);
        }

        /// <summary>
        /// Cria uma referência a um objeto através o método "factory" "New".
        /// Retorna uma mensagem com o resultado da operação. 
        /// </summary>
        /// <param name="businessObject">Referência que será definida com a nova instância do objeto.</param>
        /// <returns>Uma Mensagem de indicando o resultado da operação.</returns>
        public static Mensagem TryNew(out ContratoDadoFiscal businessObject)
        {
            // If New throws, businessObject stays null and CatchNewBlock describes the failure in
            // msg.
            Mensagem msg = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref msg);
            }

            return msg;
        }

        /// <summary>
        /// Exclui um objeto.
        /// Retorna uma mensagem com o resultado da operação. 
        /// </summary>
        /// <param name="contratoId">Chave para identificar o objeto a ser excluído.</param>
        /// <returns>Uma Mensagem de indicando o resultado da operação.</returns>
        public static Mensagem TryDelete(Guid contratoId)
        {
            // Delete errors, including those translated by CheckDataBaseRules, are reported
            // through CatchDeleteBlock instead of being thrown.
            Mensagem msg = new Mensagem();

            try
            {
                Delete(contratoId);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref msg);
            }

            return msg;
        }

        /// <summary>
        /// Atualiza um objeto.
        /// Retorna uma mensagem com o resultado da operação.
        /// </summary>
        /// <param name="businessObject">Referência que será Atualizada/Incluida.</param>
        /// <returns>Uma Mensagem de indicando o resultado da operação.</returns>
        public static Mensagem TrySave(ref ContratoDadoFiscal businessObject)
        {
            // A null argument becomes an ArgumentoNulo message right away, before any validation
            // or database work.
            Mensagem msg = new Mensagem();

            try
            {
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                msg = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return msg;
            }

            try
            {
                // An invalid object is not saved. The message lists its broken rules, and the
                // reference is left as it was.
                if (!businessObject.IsValid)
                {
                    // Valida os campos obrigatórios.
                    msg = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return msg;
                }

                // CSLA refuses to save a root object with open edit levels, so pending edits are
                // committed first.
                businessObject.ApplyEdit();

                // The ref parameter gets the instance returned by Save only on success. If Save
                // throws, the caller keeps the old reference and CatchSaveBlock fills msg.
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref msg);
            }

            return msg;
        }

        #endregion
        #endregion

        #region Métodos Auxiliares

        /// <summary>
        /// Reads the contract by _contratoId and then the fiscal data of that contract's
        /// organizational unit. If either lookup does not report Sucesso, nothing changes and no
        /// error is raised. _contratoId must be set before the call, as ExecuteFetch does.
        /// </summary>
        private void ObterDadosDaUnidadeOrganizacional()
        {
            //Padrão para percorrer o objeto inteiro e verificar se existem valores, para situações onde a empresa setada não está completamente preenchida
            FinanceiroLibrary.Contratos.Contrato contrato;
            if (FinanceiroLibrary.Contratos.Contrato.TryGet(_contratoId, out contrato).Sucesso)
            {
                FiscalLibrary.UnidadesOrganizacionaisDadosFiscais.UnidadeOrganizacionalDadoFiscal dadoFiscalUnidade;
                if (FiscalLibrary.UnidadesOrganizacionaisDadosFiscais.UnidadeOrganizacionalDadoFiscal.TryGet(contrato.UnidadeOrganizacionalId, out dadoFiscalUnidade).Sucesso)
                {
                    // Defaults are copied only while the object is new, straight into the fields,
                    // so the CodigoNaturezaOperacao setter does not run and its clearing logic is
                    // skipped.
                    if (this.IsNew)
                    {
                        _cnaeId = dadoFiscalUnidade.CnaeId;
                        _cnaeServicoId = dadoFiscalUnidade.CnaeServicoId;
                        _codigoNaturezaOperacao = dadoFiscalUnidade.CodigoNaturezaOperacaoPrincipal;

                        // neste caso está sem essa propriedade pois pode interferir nas chamadas de validações posteriores
                        this.AttributesHaveChanged();
                    }
                }
            }
        }
        #endregion


    }
}
