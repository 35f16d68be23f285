/*
 * Holds one saved funds transfer between two accounts: source and destination account, cost
 * centre, chart-of-accounts entry, description and organisational unit. It uses the CSLA pattern.
 * Static factories and the Try* wrappers go through DataPortal to the DataPortal_* methods, which
 * call the Financeiro_Transferencias_* stored procedures. A row-version byte array is read on
 * fetch and replaced after every insert or update. Validation rules check required fields, and
 * that the cost centres differ when both sides use the same account. Transferir does not save the
 * transfer itself; it posts a debit and a credit Lancamento for a given amount inside one
 * transaction scope.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Validation;
using CoreLibrary;
using Mensagens;
using OtimizaCoreSF;
using OtimizaCsla;
using PrincipalLibrary.Historicos;
using PrincipalLibrary.UnidadesOrganizacionais;
using FinanceiroLibrary.CentrosCustos;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.PlanosContas;
using FinanceiroLibrary.Tabelas.DocumentosTipos;

namespace FinanceiroLibrary.Contas.Transferencias
{ 
  [Serializable()]
  public class Transferencia : 
    HistoricoBusinessBase<Transferencia>
  {
  #region Business Properties and Methods
    /// <summary>
    /// Set in ExecuteFetch, after a successful ExecuteInsert, and in GetChild. DataPortal_Update
    /// reuses it, so an update goes to the same database the object came from; on a fresh object
    /// that was never saved it is still null.
    /// </summary>
    private string _databaseConnection;                                         // CONEXÃO ATUAL

    //PROPRIEDADE POS GRAVAÇÃO PARA INDICAR SE A TRANSFERENCIA PODE SER FEITA
    private bool _transferenciaRealizada;
    /// <summary>
    /// False until Transferir has saved both lancamentos, then true for the rest of the instance's
    /// life. Nothing here resets it or persists it.
    /// </summary>
    [NotNotifyPropertyChange]
    public bool TransferenciaRealizada
    {
      get
      {
        return _transferenciaRealizada;
      }
    }

    //Handle a biblioteca de controles de revisão ("Concorrencia")
    private Byte[] _registroVersao;

    /// <summary>
    /// Gets a new Guid on construction, so New() already has a key for the insert. FetchObject
    /// overwrites it, and NotUndoable keeps edit rollback from reverting it.
    /// </summary>
    [NotUndoable()]
    private Guid _id = Guid.NewGuid();          // PK
    [DataObjectField(true, true)]
    [NotNotifyPropertyChange()]
    public Guid Id
    {
      get
      {
        return _id;
      }
    }

    /// <summary>
    /// Unique together with Nome, per the IX_Financeiro_Transferencias_GrupoGerencial_Nome mapping
    /// in CheckDataBaseRules; GuidRequired rejects Guid.Empty.
    /// </summary>
    private Guid _grupoGerencialId = Guid.Empty;  // UQ
    [DisplayName("Grupo Gerencial")]
    public Guid GrupoGerencialId
    {
      get
      {
        return _grupoGerencialId;
      }
      set
      {
        if (!(_grupoGerencialId.Equals(value)))
        {
          _grupoGerencialId = value;
          PropertyHasChanged("GrupoGerencialId");
        }
      }
    }

    /// <summary>
    /// The non-empty default lets StringRequired pass on a new object until the user assigns a
    /// name. Assigning null or spaces trims to empty, which then breaks the rule.
    /// </summary>
    private string _nome = "_temp_";  // UQ
    public string Nome
    {
      get
      {
        return _nome;
      }
      set
      {
      if (value == null) value = string.Empty;
      value = value.Trim();
        if (!(_nome.Equals(value)))
        {
          _nome = value;
          PropertyHasChanged("Nome");
        }
      }
    }

    /// <summary>
    /// The setter looks up the account name before PropertyHasChanged, so ContaDeString is already
    /// current when change listeners and dependent rules run. An empty Guid is still passed to
    /// Conta.ObterNome.
    /// </summary>
    private Guid _contaDe = Guid.Empty; // FK
    [NotNotifyPropertyChange()]
    public Guid ContaDe
    {
      get
      {
        return _contaDe;
      }
      set
      {
        if (!_contaDe.Equals(value))
        {
          _contaDe = value;
          _contaDeString = Conta.ObterNome(_contaDe);
          PropertyHasChanged("ContaDe");
        }
      }
    }

    private string _contaDeString = string.Empty;
    [DisplayName("Conta De")]
    public string ContaDeString
    {
      get
      {
        return _contaDeString;
      }
    }

    /// <summary>
    /// Optional: Guid.Empty means no cost centre and is sent to the database as NULL. A change also
    /// re-runs VerificacaoCentroCusto through the dependency added in AddCustomRules.
    /// </summary>
    private Guid _centroCustoDeId = Guid.Empty; // FK NULO
    [NotNotifyPropertyChange()]
    public Guid CentroCustoDeId
    {
      get
      {
        return _centroCustoDeId;
      }
      set
      {
        if (!(_centroCustoDeId.Equals(value)))
        {
          _centroCustoDeId = value;
          _centroCustoDe = CentroCusto.ObterNome(_centroCustoDeId);
          PropertyHasChanged("CentroCustoDeId");
        }
      }
    }

    private string _centroCustoDe = string.Empty;
    [DisplayName("Centro Custo De")]
    public string CentroCustoDe
    {
      get
      {
        return _centroCustoDe;
      }
    }

    /// <summary>
    /// Optional like the cost centre: Guid.Empty is stored as NULL. The setter refreshes
    /// PlanoContaDe from PlanoConta.ObterNome.
    /// </summary>
    private Guid _planoContaDeId = Guid.Empty; // FK NULO
    [NotNotifyPropertyChange()]
    public Guid PlanoContaDeId
    {
      get
      {
        return _planoContaDeId;
      }
      set
      {
        if (!(_planoContaDeId.Equals(value)))
        {
          _planoContaDeId = value;
          _planoContaDe = PlanoConta.ObterNome(_planoContaDeId);
          PropertyHasChanged("PlanoContaDeId");
        }
      }
    }

    private string _planoContaDe = string.Empty;
    [DisplayName("Plano Conta De")]
    public string PlanoContaDe
    {
      get
      {
        return _planoContaDe;
      }
    }

    /// <summary>
    /// Trimmed before comparison, so "  Aluguel " and "Aluguel" count as the same value and raise
    /// no change.
    /// </summary>
    private string _descricaoDe = string.Empty;
    [DisplayName("Descrição De")]
    public string DescricaoDe
    {
      get
      {
        return _descricaoDe;
      }
      set
      {
        if (value == null) value = string.Empty;
        value = value.Trim();
        if (!(_descricaoDe.Equals(value)))
        {
          _descricaoDe = value;
          PropertyHasChanged("DescricaoDe");

          // Copies the source description only while DescricaoPara is empty. Example: on a new
          // object DescricaoDe = " Aluguel " sets both to "Aluguel". A later DescricaoDe = "Luz"
          // leaves DescricaoPara as "Aluguel", because it is no longer empty.
          if (DescricaoPara == string.Empty) DescricaoPara = _descricaoDe;
        }
      }
    }

    /// <summary>
    /// Same lookup-then-notify order as ContaDe. A change re-runs the cost-centre rule, because the
    /// same account on both sides is what makes that rule apply.
    /// </summary>
    private Guid _contaPara = Guid.Empty; // FK
    [NotNotifyPropertyChange()]
    public Guid ContaPara
    {
      get
      {
        return _contaPara;
      }
      set
      {
        if (!_contaPara.Equals(value))
        {
          _contaPara = value;
          _contaParaString = Conta.ObterNome(_contaPara);
          PropertyHasChanged("ContaPara");
        }
      }
    }

    private string _contaParaString = string.Empty;
    [DisplayName("Conta Para")]
    public string ContaParaString
    {
      get
      {
        return _contaParaString;
      }
    }

    private Guid _centroCustoParaId = Guid.Empty; // FK NULO
    [NotNotifyPropertyChange()]
    public Guid CentroCustoParaId
    {
      get
      {
        return _centroCustoParaId;
      }
      set
      {
        if (!(_centroCustoParaId.Equals(value)))
        {
          _centroCustoParaId = value;
          _centroCustoPara= CentroCusto.ObterNome(_centroCustoParaId);
          PropertyHasChanged("CentroCustoParaId");
        }
      }
    }

    private string _centroCustoPara = string.Empty;
    [DisplayName("Centro Custo Para")]
    public string CentroCustoPara
    {
      get
      {
        return _centroCustoPara;
      }
    }
    
    /// <summary>
    /// Destination chart-of-accounts entry. Guid.Empty means none and becomes NULL in the insert
    /// and update parameters.
    /// </summary>
    private Guid _planoContaParaId = Guid.Empty; // FK NULO
    [NotNotifyPropertyChange()]
    public Guid PlanoContaParaId
    {
      get
      {
        return _planoContaParaId;
      }
      set
      {
        if (!(_planoContaParaId.Equals(value)))
        {
          _planoContaParaId = value;
          _planoContaPara = PlanoConta.ObterNome(_planoContaParaId);
          PropertyHasChanged("PlanoContaParaId");
        }
      }
    }

    private string _planoContaPara = string.Empty;
    [DisplayName("Plano Conta Para")]
    public string PlanoContaPara
    {
      get
      {
        return _planoContaPara;
      }
    }
    
    private string _descricaoPara = string.Empty;
    [DisplayName("Descrição Para")]
    public string DescricaoPara
    {
      get
      {
        return _descricaoPara;
      }
      set
      {
        if (value == null) value = string.Empty;
        value = value.Trim();
        if (!(_descricaoPara.Equals(value)))
        {
          _descricaoPara = value;
          PropertyHasChanged("DescricaoPara");
        }
      }
    }

    [NotNotifyPropertyChange()]
    public Byte[] RegistroVersao
    {
      get
      {
        return _registroVersao;
      }
    }

    /// <summary>
    /// GuidRequired makes both organisational units mandatory. Transferir also requires each to be
    /// active before it posts anything.
    /// </summary>
    private Guid _unidadeOrganizacionalOrigem = Guid.Empty;
    [NotNotifyPropertyChange()]
    public Guid UnidadeOrganizacionalOrigem
    {
      get
      {
        return _unidadeOrganizacionalOrigem;
      }
      set
      {
        if (!(_unidadeOrganizacionalOrigem.Equals(value)))
        {
          _unidadeOrganizacionalOrigem = value;
          PropertyHasChanged("UnidadeOrganizacionalOrigem");
        }
      }
    }

    private Guid _unidadeOrganizacionalDestino = Guid.Empty;
    [NotNotifyPropertyChange()]
    public Guid UnidadeOrganizacionalDestino
    {
      get
      {
        return _unidadeOrganizacionalDestino;
      }
      set
      {
        if (!(_unidadeOrganizacionalDestino.Equals(value)))
        {
          _unidadeOrganizacionalDestino = value;
          PropertyHasChanged("UnidadeOrganizacionalDestino");
        }
      }
    }

    /// <summary>
    /// Both lancamento properties stay null until Transferir succeeds. They hold the saved debit
    /// and credit objects, not reloaded copies.
    /// </summary>
    private Lancamento _lancamentoTransferenciaOrigem;
    [NotNotifyPropertyChange()]
    public Lancamento LancamentoTransferenciaOrigem
    {
      get
      {
        return _lancamentoTransferenciaOrigem;
      }
    }

    private Lancamento _lancamentoTransferenciaDestino;
    [NotNotifyPropertyChange()]
    public Lancamento LancamentoTransferenciaDestino
    {
      get
      {
        return _lancamentoTransferenciaDestino;
      }
    }

    protected override object GetIdValue()
    {
      return _id;
    }

    #endregion // Business Properties and Methods

    #region Business and Validation Rules

    /// <summary>
    /// Each dependency makes a change to ContaDe, ContaPara or CentroCustoDeId re-run the rules
    /// attached to CentroCustoParaId. That is where VerificacaoCentroCusto is registered, so
    /// changing any input of that check re-evaluates it.
    /// </summary>
    private void AddCustomRules()
    {
      //**Especifico por objeto
      ValidationRules.AddDependantProperty("ContaDe", "CentroCustoParaId");
      ValidationRules.AddDependantProperty("ContaPara", "CentroCustoParaId");
      ValidationRules.AddDependantProperty("CentroCustoDeId", "CentroCustoParaId");
      //**
    }

    private void AddCommonRules()
    {
      // Rules applied to every instance. The custom text on the description and unit rules
      // replaces the default broken-rule message.
      ValidationRules.AddRule(CommonRules.GuidRequired, "GrupoGerencialId");
      ValidationRules.AddRule(CommonRules.StringRequired, "Nome");
      ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Nome", 50));
      ValidationRules.AddRule(CommonRules.StringRequired, "DescricaoDe", "Descrição requerida");
      ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("DescricaoDe", 255));
      ValidationRules.AddRule(CommonRules.StringRequired, "DescricaoPara", "Descrição requerida");
      ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("DescricaoPara", 255));
      ValidationRules.AddRule(CommonRules.GuidRequired, "UnidadeOrganizacionalOrigem", "Unidade Organizacional de Origem requerida");
      ValidationRules.AddRule(CommonRules.GuidRequired, "UnidadeOrganizacionalDestino", "Unidade Organizacional de Destino requerida");
    }

    /// <summary>
    /// Common rules must exist before the dependencies in AddCustomRules point to
    /// CentroCustoParaId.
    /// </summary>
    protected override void AddBusinessRules()
    {
      AddCommonRules();
      AddCustomRules();
    }

    /// <summary>
    /// Instance rules are bound to this object's fields, which lets ContaDeDataRule and
    /// ContaParaDataRule read _contaDe and _contaPara directly.
    /// </summary>
    protected override void AddInstanceBusinessRules()
    {
      //**Especifico por objeto
      ValidationRules.AddInstanceRule(VerificacaoCentroCusto, "CentroCustoParaId");
      ValidationRules.AddInstanceRule(ContaDeDataRule, "ContaDe");
      ValidationRules.AddInstanceRule(ContaParaDataRule, "ContaPara");
      //**
    }

    private bool ContaDeDataRule(object target, RuleArgs e)
    {
      // Checks the raw field. Guid.Empty is the only failing value; whether the account exists is
      // left to the foreign key, reported through CheckDataBaseRules.
      if (_contaDe == Guid.Empty)
      {
        e.Description = "A conta de origem deve ser informada";
        return false;
      }
      return true;
    }

    private bool ContaParaDataRule(object target, RuleArgs e)
    {
      if (_contaPara == Guid.Empty)
      {
        e.Description = "A conta de destino deve ser informada";
        return false;
      }
      return true;
    }

    /// <summary>
    /// Flags only a same-account move that uses one cost centre on both sides. Example: ContaDe =
    /// ContaPara = A, both cost centres = X, gives false. If the cost centres are X and Y, or one
    /// is empty, it returns true. Different accounts always pass.
    /// </summary>
    private bool VerificacaoCentroCusto(object target, RuleArgs e)
    {
        // An empty source account passes here; ContaDeDataRule reports that case instead.
        if ((ContaDe == Guid.Empty) || (ContaDe != ContaPara))
            return true;

        if ((CentroCustoDeId == Guid.Empty) || (CentroCustoParaId == Guid.Empty))
            return true;

        if (CentroCustoDeId == CentroCustoParaId)
        {
            e.Description = "Os Centros de Custos de origem e destino devem ser diferentes para movimentação na mesma conta.";
            return false;
        }

        return true;
    }
    #endregion // Business and Validation Rules

    #region Authorization Rules

    /// <summary>
    /// Each static check tests one role of the current CSLA principal. Nothing in this class calls
    /// them, so callers decide when to enforce them.
    /// </summary>
    public static bool CanGetObject()
    {
      return ApplicationContext.User.IsInRole("Financeiro_TransfFreqGet");
    }

    public static bool CanAddObject()
    {
      return ApplicationContext.User.IsInRole("Financeiro_TransfFreqCreate");
    }

    public static bool CanEditObject()
    {
      return ApplicationContext.User.IsInRole("Financeiro_TransfFreqUpdate");
    }

    public static bool CanDeleteObject()
    {
      return ApplicationContext.User.IsInRole("Financeiro_TransfFreqDelete");
    }

    public static bool CanConfirmTransferencia()
    {
        return ApplicationContext.User.IsInRole("Financeiro_ConfirmarTransferencia");
    }

    #endregion // Authorization Rules

    #region Factory Methods

    /// <summary>
    /// Initializes a new instance of the <see cref="Transferencia"/> class.
    /// </summary>
    private Transferencia()
    { /* Prevent direct creation */ }

    /// <summary>
    /// DataPortal_Create is marked RunLocal, so creation skips the server portal. It only runs the
    /// rules, leaving required fields broken until filled in.
    /// </summary>
    public static Transferencia New()
    {
      return DataPortal.Create<Transferencia>();
    }

    public static Transferencia Get(Guid id)
    {
      // Fetch goes through DataPortal_Fetch with Criteria. If no row matches, the object comes
      // back without data instead of throwing, and callers test HasData.
      return DataPortal.Fetch<Transferencia>(new Criteria(id));
    }

    public static void Delete(Guid id)
    {
      // Loads first so that a missing id is a no-op. When data exists, marking for deletion,
      // ending the edit and saving routes through DataPortal_DeleteSelf.
      Transferencia obj = Transferencia.Get(id);
      if (obj.HasData)
      {
        obj.Delete();
        obj.ApplyEdit();
        obj.Save();
      }
    }

    public override Transferencia Save()
    {
      return base.Save();
    }

    #endregion // Factory Methods

    #region Data Access Portal

    /// <summary>
    /// Serializable so the portal can carry it to a remote server. It carries only the key used by
    /// fetch and delete.
    /// </summary>
    [Serializable()]
    private class Criteria
    {
      public Guid Id;
      public Criteria(Guid id)
      { Id = id; }
    }

    [RunLocal()]
    protected override void DataPortal_Create()
    {
      ValidationRules.CheckRules();
    }

    private void DataPortal_Fetch(Criteria criteria)
    {
      // Always opens against CoreDatabase.PrincipalConnections. Any open failure is wrapped in
      // DatabaseConnectionException, carrying the SqlConnection.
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
        cm.CommandText = "Financeiro_Transferencias_Get";
        cm.Parameters.AddWithValue("@Id", criteria.Id);
        using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
        {
          // Connection string is recorded before reading, so a later update reuses it even if the
          // row is empty.
          _databaseConnection = cn.ConnectionString;                            // DEFINE CONEXÃO ATUAL
          FetchObject(dr);
          // Rules run on the raw fields before FetchChildren fills the display names. That order
          // works because the rules read only ids and strings.
          ValidationRules.CheckRules();
          FetchChildren(dr);
        }
      }
    }

    private void FetchObject(SafeDataReader dr)
    {
      // When ReadData returns false, every field keeps its constructor default, including the new
      // Guid and "_temp_".
      if (!ReadData(dr))
        return;

      try
      {
        _id = dr.GetGuid("Id");
        _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
        _nome = dr.GetString("Nome");
        _contaDe = dr.GetGuid("ContaDe");
        _centroCustoDeId = dr.GetGuid("CentroCustoDeId");
        _planoContaDeId = dr.GetGuid("PlanoContaDeId");
        _descricaoDe = dr.GetString("DescricaoDe");
        _contaPara = dr.GetGuid("ContaPara");
        _centroCustoParaId = dr.GetGuid("CentroCustoParaId");
        _planoContaParaId = dr.GetGuid("PlanoContaParaId");
        _descricaoPara = dr.GetString("DescricaoPara");

        // Cast straight from the reader indexer, with no null test, as a byte array of the row
        // version.
        _registroVersao = (Byte[])dr["RegistroVersao"];
        _unidadeOrganizacionalOrigem = dr.GetGuid("UnidadeOrganizacionalOrigem");
        _unidadeOrganizacionalDestino = dr.GetGuid("UnidadeOrganizacionalDestino");
      }
      catch (Exception ex)
      {
        // Any read or cast failure, such as a missing column, surfaces as DataReaderException with
        // the cause inside.
        throw new DataReaderException(ex);
      }
    }

    /// <summary>
    /// The reader argument is not used. Names are looked up again through the static ObterNome
    /// helpers, one call per id, each for both sides.
    /// </summary>
    private void FetchChildren(SafeDataReader dr)
    {
      _contaDeString = Conta.ObterNome(_contaDe);
      _centroCustoDe = CentroCusto.ObterNome(_centroCustoDeId);
      _planoContaDe = PlanoConta.ObterNome(_planoContaDeId);

      _contaParaString = Conta.ObterNome(_contaPara);
      _centroCustoPara = CentroCusto.ObterNome(_centroCustoParaId);
      _planoContaPara = PlanoConta.ObterNome(_planoContaParaId);
    }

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
        // Insert runs on the principal connection. UpdateChildren is called afterwards but has no
        // body.
        ExecuteInsert(cn);
        UpdateChildren(cn);
      }
    }

    private void ExecuteInsert(OtmSqlConnection cn)
    {
      using (OtmSqlCommand cm = cn.CreateCommand())
      {
        cm.CommandType = CommandType.StoredProcedure;
        cm.CommandText = "Financeiro_Transferencias_Add";
        AddInsertParameters(cm);
        try
        {
          // On success the connection string is stored, so a following update targets this
          // database.
          cm.ExecuteNonQuery();
          _databaseConnection = cn.ConnectionString;                            // DEFINE CONEXÃO ATUAL
        }
        catch (SqlException ex)
        {
          // CheckDataBaseRules throws on every branch. The row-version read below runs only after
          // a successful ExecuteNonQuery.
          CheckDataBaseRules(ex);
        }
        //Controle de revisões ("Concorrencia")
        _registroVersao = (Byte[])cm.Parameters["@NewRegistroVersao"].Value;
      }
    }

    /// <summary>
    /// Required ids and texts are always sent. Each optional cost centre or chart entry becomes
    /// DBNull when it is Guid.Empty, so an unset Guid is stored as NULL instead of a zero Guid.
    /// </summary>
    private void AddInsertParameters(OtmSqlCommand cm)
    {
      cm.Parameters.AddWithValue("@Id", _id);
      cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
      cm.Parameters.AddWithValue("@Nome", _nome);
      cm.Parameters.AddWithValue("@ContaDe", _contaDe);
      if (_centroCustoDeId != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@CentroCustoDeId", _centroCustoDeId);
      }
      else
      {
        cm.Parameters.Add("@CentroCustoDeId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
      }
      if (_planoContaDeId != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@PlanoContaDeId", _planoContaDeId);
      }
      else
      {
        cm.Parameters.Add("@PlanoContaDeId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
      }
      cm.Parameters.AddWithValue("@DescricaoDe", _descricaoDe);
      cm.Parameters.AddWithValue("@ContaPara", _contaPara);
      if (_centroCustoParaId != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@CentroCustoParaId", _centroCustoParaId);
      }
      else
      {
        cm.Parameters.Add("@CentroCustoParaId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
      }
      if (_planoContaParaId != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@PlanoContaParaId", _planoContaParaId);
      }
      else
      {
        cm.Parameters.Add("@PlanoContaParaId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
      }
      cm.Parameters.AddWithValue("@DescricaoPara", _descricaoPara);

      cm.Parameters.AddWithValue("@UnidadeOrganizacionalOrigem", _unidadeOrganizacionalOrigem);
      cm.Parameters.AddWithValue("@UnidadeOrganizacionalDestino", _unidadeOrganizacionalDestino);

      //Controle de revisões ("Concorrencia")
      cm.Parameters.Add("@NewRegistroVersao", System.Data.SqlDbType.Timestamp);
      // Output-only Timestamp parameter. ExecuteInsert reads the row version the database assigned
      // to the new row from it.
      cm.Parameters["@NewRegistroVersao"].Direction = System.Data.ParameterDirection.Output;
    }

    protected override void DataPortal_Update()
    {
      // Uses the connection recorded at fetch or insert, not PrincipalConnections. The update
      // reaches the database the object was read from.
      using (OtmSqlConnection cn = new OtmSqlConnection(_databaseConnection))   // DEFINE CONEXÃO ATIVA! BASE VERIFICAÇÃO
      {
        try
        {
          cn.Open();
        }
        catch (Exception ex)
        {
          throw new DatabaseConnectionException(cn.SqlConnection, ex);
        }

        // A clean object skips the stored procedure entirely and keeps its current RegistroVersao.
        if (base.IsDirty)
        {
          ExecuteUpdate(cn);
        }
        UpdateChildren(cn);
      }
    }

    private void ExecuteUpdate(OtmSqlConnection cn)
    {
      using (OtmSqlCommand cm = cn.CreateCommand())
      {
        cm.CommandType = CommandType.StoredProcedure;
        cm.CommandText = "Financeiro_Transferencias_Update";
        AddUpdateParameters(cm);
        try
        {
          cm.ExecuteNonQuery();
        }
        catch (SqlException ex)
        {
          CheckDataBaseRules(ex);
        }
        //Controle de revisões ("Concorrencia")
        _registroVersao = (Byte[])cm.Parameters["@NewRegistroVersao"].Value;
      }
    }

    /// <summary>
    /// Same parameter layout and NULL handling as AddInsertParameters, plus the stored row version
    /// as input and a new one as output.
    /// </summary>
    private void AddUpdateParameters(OtmSqlCommand cm)
    {
      cm.Parameters.AddWithValue("@Id", _id);
      cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
      cm.Parameters.AddWithValue("@Nome", _nome);
      cm.Parameters.AddWithValue("@ContaDe", _contaDe);
      if (_centroCustoDeId != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@CentroCustoDeId", _centroCustoDeId);
      }
      else
      {
        cm.Parameters.Add("@CentroCustoDeId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
      }
      if (_planoContaDeId != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@PlanoContaDeId", _planoContaDeId);
      }
      else
      {
        cm.Parameters.Add("@PlanoContaDeId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
      }
      cm.Parameters.AddWithValue("@DescricaoDe", _descricaoDe);
      cm.Parameters.AddWithValue("@ContaPara", _contaPara);
      if (_centroCustoParaId != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@CentroCustoParaId", _centroCustoParaId);
      }
      else
      {
        cm.Parameters.Add("@CentroCustoParaId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
      }
      if (_planoContaParaId != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@PlanoContaParaId", _planoContaParaId);
      }
      else
      {
        cm.Parameters.Add("@PlanoContaParaId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
      }
      cm.Parameters.AddWithValue("@DescricaoPara", _descricaoPara);

      cm.Parameters.AddWithValue("@UnidadeOrganizacionalOrigem", _unidadeOrganizacionalOrigem);
      cm.Parameters.AddWithValue("@UnidadeOrganizacionalDestino", _unidadeOrganizacionalDestino);

      //Controle de revisões ("Concorrencia")
      cm.Parameters.AddWithValue("@RegistroVersao", _registroVersao);
      cm.Parameters.Add("@NewRegistroVersao", System.Data.SqlDbType.Timestamp);
      cm.Parameters["@NewRegistroVersao"].Direction = System.Data.ParameterDirection.Output;
    }

    private void UpdateChildren(OtmSqlConnection cn)
    {
    }

    /// <summary>
    /// Reached through Save on an object marked deleted, as Delete(Guid) does. It deletes by the
    /// object's own id.
    /// </summary>
    protected override void DataPortal_DeleteSelf()
    {
      DataPortal_Delete(new Criteria(_id));
    }

    private void DataPortal_Delete(Criteria criteria)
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

    /// <summary>
    /// Uses whatever connection is passed: DataPortal_Delete passes the principal one, DeleteChild
    /// the caller's.
    /// </summary>
    private void ExecuteDelete(OtmSqlConnection cn, Criteria criteria)
    {
      using (OtmSqlCommand cm = cn.CreateCommand())
      {
        cm.CommandType = CommandType.StoredProcedure;
        cm.CommandText = "Financeiro_Transferencias_Delete";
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
    /// Turns SQL errors into DatabaseValidationException by searching the message for constraint
    /// names. The first match wins, so checks run top to bottom. Error number 50000 is SQL Server's
    /// number for RAISERROR with a message text, and its text is passed through. Any other error is
    /// rethrown unchanged.
    /// </summary>
    private void CheckDataBaseRules(SqlException ex)
    {
      if (ex.Message.Contains("IX_Financeiro_Transferencias_GrupoGerencial_Nome"))
      {
        throw new DatabaseValidationException(MensagemRestricao.IX_Financeiro_Transferencias_GrupoGerencial_Nome);
      }
      else if (ex.Message.Contains("FK_Financeiro_Transferencias_Financeiro_CentrosCustos"))
      {
        throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_CentrosCustos_Financeiro_Transferencias);
      }
      else if (ex.Message.Contains("FK_Financeiro_Transferencias_Financeiro_Contas"))
      {
        throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Contas_Financeiro_Transferencias);
      }
      else if (ex.Message.Contains("FK_Financeiro_Transferencias_Financeiro_PlanoContas"))
      {
        throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_PlanoContas_Financeiro_Transferencias);
      }
      else if (ex.Message.Contains("FK_Financeiro_Transferencias_Principal_GruposGerenciais"))
      {
        throw new DatabaseValidationException(MensagemRestricao.FK_Principal_GruposGerenciais_Financeiro_Transferencias);
      }
      else if (ex.Message.Contains("FK_Financeiro_Transferencias_Principal_UnidadesOrganizacionais"))
      {
        throw new DatabaseValidationException(MensagemRestricao.FK_UnidadesOrganizacionais_Financeiro_Transferencias_Principal);
      }
      else if (ex.Number == 50000)
      {
        throw new DatabaseValidationException(ex.Message);
      }
      else
      {
        throw ex;
      }
    }

    /// <summary>
    /// Builds an object from a reader row a caller has already positioned. The OtmSqlConnection is
    /// created only to read its connection string and is never opened. MarkOld makes the next save
    /// an update, and StoreFields comes last, after every field is set.
    /// </summary>
    internal static Transferencia GetChild(SafeDataReader dr)
    {
      Transferencia child = new Transferencia();
      child.FetchObject(dr); 
      using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
      {
        child._databaseConnection = cn.ConnectionString;                        // DEFINE CONEXÃO ATUAL
      }
      child.FetchChildren(dr);
      child.MarkOld();
      child.StoreFields();
      return child;
    }

    /// <summary>
    /// Returns without action unless the object is dirty and already persisted. After deleting it
    /// marks itself new, so a later save would insert it again.
    /// </summary>
    internal void DeleteChild(OtmSqlConnection cn)
    {
      if (!IsDirty) return; //Não esta sujo
      if (IsNew) //Não esta já criado...
      {
        return;
      }

      ExecuteDelete(cn, new Criteria(_id));
      MarkNew();
      NotifyDeleted();
      StoreFields();
    }

    #endregion // Data Access Portal

    #region Exception Handlers

    /// <summary>
    /// Never throws for fetch failures: exceptions become a Mensagem from CatchGetBlock with
    /// businessObject left null. With verificarHasData, a missing row gives the "not found" text
    /// built from the type name. A default Mensagem means success.
    /// </summary>
    public static Mensagem TryGet(Guid id, out Transferencia businessObject, bool verificarHasData)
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
      if (verificarHasData && !businessObject.HasData)
      {
        mensagem = new Mensagem(String.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
        return mensagem;
      }
      return mensagem;
    }

    public static Mensagem TryGet(Guid id, out Transferencia businessObject)
    {
      return TryGet(id, out businessObject, true);
    }

    /// <summary>
    /// Failures are reported through the returned Mensagem; businessObject stays null in that case.
    /// </summary>
    public static Mensagem TryNew(out Transferencia businessObject)
    {
      Mensagem mensagem = new Mensagem();
      businessObject = null;
      try
      {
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
        Delete(id);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
        // The message returned wraps the handled exception's text in FalhaAoExcluir, replacing the
        // one CatchDeleteBlock filled.
        mensagem = new Mensagem(String.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
      }
      return mensagem;
    }

    /// <summary>
    /// Passed by ref because CSLA Save returns the saved instance; the caller's variable is
    /// replaced with it on success.
    /// </summary>
    public static Mensagem TrySave(ref Transferencia businessObject)
    {
      Mensagem mensagem = new Mensagem();
      try
      {
        // The null check sits in its own try so a null argument becomes an ArgumentoNulo message
        // with the stack trace, not an exception.
        if (businessObject == null) throw new ArgumentNullException("businessObject");
      }
      catch (Exception ex)
      {
        mensagem = new Mensagem(String.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
        return mensagem;
      }
      try
      {
        // Invalid objects are not sent to the database. The message lists the broken rules.
        if (!businessObject.IsValid)
        {
          mensagem = new Mensagem(String.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
          return mensagem;
        }
        // ApplyEdit closes any open edit level first; Save is expected to reject an object still
        // in an edit.
        businessObject.ApplyEdit();
        businessObject = businessObject.Save();
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
        mensagem = new Mensagem(String.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
      }
      return mensagem;
    }
    #endregion //Exception Handlers

    #region Regras de Negócio

    /// <summary>
    /// Posts the transfer as two lancamentos for the same valor and date without changing this
    /// object's own data. The checks run in order: both accounts active, then both organisational
    /// units active. The first failure returns its alert Mensagem, and no lancamento is created. On
    /// success it returns an empty Mensagem.
    /// </summary>
    public OtimizaCoreSF.Mensagem Transferir(decimal valor, DateTime dataTransferencia, Guid grupoGerencialId)
    {
      //VERIFICA SE ALGUMA CONTA DA TRANSFERENCIA PODE SER ALTERADA
      Conta contaOrigem = Conta.Get(_contaDe);
      Conta contaDestino = Conta.Get(_contaPara);
      if (!contaOrigem.Ativo || !contaDestino.Ativo)
      {
        return new OtimizaCoreSF.Mensagem(MensagemAlerta.TransferenciaContaDesativada);
      }

      if (!UnidadeOrganizacional.Get(_unidadeOrganizacionalOrigem).Ativo || !UnidadeOrganizacional.Get(_unidadeOrganizacionalDestino).Ativo)
      {
        return new OtimizaCoreSF.Mensagem(MensagemAlerta.TransferenciaUnidadeOrganizacionalDesativada);
      }

      //Cria os lançamentos
      Lancamento objLancamentoDe = Lancamento.New();
      Lancamento objLancamentoPara = Lancamento.New();

      #region MyRegion

      // The debit sits on the source account and the credit on the destination. Both carry the
      // same origin and destination capital accounts, so either entry identifies the whole move.
      objLancamentoDe.ContaControleId = contaOrigem.Id;
      objLancamentoDe.ContaControleDestinoId = contaOrigem.Id;
      objLancamentoDe.CentroCustoId = _centroCustoDeId;
      objLancamentoDe.LancamentoTipo = LancamentoTipoEnum.Debito;
      objLancamentoDe.Verificado = true;
      objLancamentoDe.ValorBruto = valor;
      objLancamentoDe.Data = dataTransferencia;
      // Both entries get the transfer document type for the grupoGerencialId passed in, which can
      // differ from this object's GrupoGerencialId.
      objLancamentoDe.DocumentoTipo = DocumentoTipo.RetornaIdDocumentoDeTransferencia(grupoGerencialId);
      objLancamentoDe.Descricao = _descricaoDe;
      objLancamentoDe.PlanoContaId = _planoContaDeId;
      objLancamentoDe.ContaCapitalOrigemId = contaOrigem.Id;
      objLancamentoDe.ContaCapitalDestinoId = contaDestino.Id;
      objLancamentoDe.Confirmado = true;

      objLancamentoPara.ContaControleId = contaDestino.Id;
      objLancamentoPara.ContaControleDestinoId = contaDestino.Id;
      objLancamentoPara.CentroCustoId = _centroCustoParaId;
      objLancamentoPara.LancamentoTipo = LancamentoTipoEnum.Credito;
      objLancamentoPara.Verificado = true;
      objLancamentoPara.ValorBruto = valor;
      objLancamentoPara.Data = dataTransferencia;
      objLancamentoPara.DocumentoTipo = DocumentoTipo.RetornaIdDocumentoDeTransferencia(grupoGerencialId);
      objLancamentoPara.Descricao = _descricaoPara;
      objLancamentoPara.PlanoContaId = _planoContaParaId;
      objLancamentoPara.ContaCapitalOrigemId = contaOrigem.Id;
      objLancamentoPara.ContaCapitalDestinoId = contaDestino.Id;
      objLancamentoPara.Confirmado = true;

      //Se for movimentação interna
      if (contaOrigem.Id == contaDestino.Id)
      {
        // Source and destination are the same account only when ContaDe equals ContaPara. The
        // validation rule then requires different cost centres, so the two entries differ by
        // centre.
        objLancamentoDe.MovimentacaoInterna = objLancamentoPara.MovimentacaoInterna = true;
      }

      //COMPLETA OS DOIS LANÇAMENTOS COM O MESMO NÚMERO DE TRANSFERÊNCIA
      Guid numero = Guid.NewGuid();
      objLancamentoDe.TransferenciaNumero = numero;
      objLancamentoPara.TransferenciaNumero = numero;

      // Both saves share one ambient transaction. If either Save throws, Complete is skipped and
      // disposing the scope rolls back what was enlisted, so the pair is not left half posted.
      using (var transacao = new System.Transactions.TransactionScope())
      {
        objLancamentoDe.Save();
        objLancamentoPara.Save();
        transacao.Complete();
      }

      #endregion

      // Stored only after the transaction completed. When Transferir returns early or throws,
      // these stay null and TransferenciaRealizada stays false.
      _lancamentoTransferenciaOrigem = objLancamentoDe;
      _lancamentoTransferenciaDestino = objLancamentoPara;

      _transferenciaRealizada = true;

      return new OtimizaCoreSF.Mensagem();
    }

    #endregion //Regras de Negócio
  }
}
