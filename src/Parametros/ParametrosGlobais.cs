using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using Csla.Validation;
using CoreLibrary;
using OtimizaCoreSF;
using OtimizaCsla;
using PrincipalLibrary.Historicos;

namespace FinanceiroLibrary.Parametros
{
  /// <summary>
  /// Global parameters kept per organizational unit. Fetch and create are both keyed by the unit
  /// id.
  /// </summary>
  [Serializable()]
  public class ParametrosGlobais : HistoricoBusinessBase<ParametrosGlobais>
  {

  #region " Atributos da Classe "

    private Guid _id = Guid.NewGuid();
    private Guid _principal_UnidadeOrganizacionalId = Guid.Empty;
    /// <summary>
    /// Update opens this connection string and not CoreDatabase.PrincipalConnections. It is only
    /// set by a fetch or by a successful insert.
    /// </summary>
    private string _databaseConnection;
    private bool _numeracaoServicoUnificada;
    
    #endregion

    #region " Propriedades da Classe "

    [System.ComponentModel.DataObjectField(true, false)]
    public Guid Id
    {
      get { return _id; }
    }

    public Guid Principal_UnidadeOrganizacionalId
    {
      get { return _principal_UnidadeOrganizacionalId; }
    }

    public bool NumeracaoServicoUnificada
    {
      get
      {
        return _numeracaoServicoUnificada;
      }
      set
      {
        // A change is only reported when the value really differs, so setting the same value does
        // not mark the object dirty.
        if (!_numeracaoServicoUnificada.Equals(value))
        {
          _numeracaoServicoUnificada = value;
          PropertyHasChanged("NumeracaoServicoUnificada");
        }

      }
    }
  
    #endregion

    #region " Métodos "

    protected override object GetIdValue()
    {
      return _id;
    }

    private void AddCustomRules()
    {



    }

    private void AddCommonRules()
    {


    }

    protected override void AddBusinessRules()
    {
      AddCommonRules();
      AddCustomRules();
    }

    #endregion

    #region " Authorization "

    public static bool CanGetObject()
    {
      return Csla.ApplicationContext.User.IsInRole("Principal_ParametrosGlobaisGet");
    }

    public static bool CanAddObject()
    {
      return Csla.ApplicationContext.User.IsInRole("Principal_ParametrosGlobaisAdd");
    }

    public static bool CanUpdateObject()
    {
      return Csla.ApplicationContext.User.IsInRole("Principal_ParametrosGlobaisUpdate");
    }

   public static bool CanDeleteObject()
    {
      return Csla.ApplicationContext.User.IsInRole("Principal_ParametrosGlobaisDelete");
    }

    #endregion

    #region " Construtores "

    protected ParametrosGlobais()
    {
       //require use of factory methods
    }

    #endregion

    #region " Factory Methods "

    /// <summary>
    /// Create runs locally, see RunLocal, and only stores the unit id and runs validation. Nothing
    /// is written until Save.
    /// </summary>
    public static ParametrosGlobais New(Guid unidadeId)
    {
    return DataPortal.Create<ParametrosGlobais>(new Criteria(unidadeId));

    }

    public static ParametrosGlobais Get(Guid id)
    {
      return DataPortal.Fetch<ParametrosGlobais> (new Criteria(id));

    }

    public static void Delete(Guid id)
    {
      DataPortal.Delete(new Criteria(id));
    }

    [RunLocal()]
    private void DataPortal_Create(Criteria createCriteria)
    {
      _principal_UnidadeOrganizacionalId = createCriteria.UnidadeId;
      ValidationRules.CheckRules();
    }

    #endregion    

    #region " Data Access "

    [Serializable()]
    protected class Criteria
    {
        public Guid UnidadeId;

      public Criteria(Guid unidadeId)
      {
        UnidadeId = unidadeId;
      }
    }

    /// <summary>
    /// Obtem um objeto ParametrosGlobais existente.
    /// Esse metodo usa a nova uma nova conexao com o database.
    /// </summary>
    private void DataPortal_Fetch(Criteria criteria)
    {
      using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
      {
        try
        {
          cn.Open();
        }
        catch (Exception ex)
        {
          throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
        }
        ExecuteFetch(cn, criteria);
      }
    }

    private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
    {
      using (OtmSqlCommand cm = cn.CreateCommand())
      {
        cm.CommandType = CommandType.StoredProcedure;
        cm.CommandText = "Principal_ParametrosGlobais_Get";

        cm.Parameters.AddWithValue("@Principal_UnidadeOrganizacionalId", criteria.UnidadeId); 

        using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
        {
          // The connection string is kept before reading, so a later Update goes to the same
          // database this object came from.
          _databaseConnection = cn.ConnectionString; //Necessario para o Update
          // When ReadData finds no row, the fields keep their constructor values and only
          // validation runs.
          if (ReadData(dr))
          {
            FetchObject(dr);
            FetchChildren(dr);
          }
          else
          {
            ValidationRules.CheckRules();
          }
        }
      }
    }

    /// <summary>
    /// Also used by GetChild on a reader already positioned on a row. Column errors are wrapped in
    /// DataReaderException. Rules run after loading so broken rules reflect the stored values.
    /// </summary>
    private void FetchObject(SafeDataReader dr)
    {
      try
      {
        _id = dr.GetGuid("Id");
        _principal_UnidadeOrganizacionalId = dr.GetGuid("Principal_UnidadeOrganizacionalId");
       _numeracaoServicoUnificada = dr.GetBoolean("NumeracaoServicoUnificada");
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
    /// Insere um novo objeto ParametrosGlobais no database.
    /// Esse metodo usa a nova uma nova conexao com o database.
    /// </summary>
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
          throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
        }
        ExecuteInsert(cn);
        // Children are written on the same connection right after the parent row.
        UpdateChildren(cn);
      }
    }

    private void ExecuteInsert(OtmSqlConnection cn)
    {
      using (OtmSqlCommand cm = cn.CreateCommand())
      {
        cm.CommandType = CommandType.StoredProcedure;
        cm.CommandText = "Principal_ParametrosGlobais_Add";

        AddInsertParameters(cm);
        
        try
        {
          cm.ExecuteNonQuery();
          // Only set after the insert succeeds, so a failed insert leaves Update without a
          // connection string.
          _databaseConnection = cn.ConnectionString;//Necessario para o Update
        }
        catch (SqlException ex)
        {
          // CheckDataBaseRules only returns by throwing, so a failed insert always throws.
          CheckDataBaseRules(ex);
        }
      }
    }

    private void AddInsertParameters(OtmSqlCommand cm)
    {
      cm.Parameters.AddWithValue("@Id", _id);
      cm.Parameters.AddWithValue("@Principal_UnidadeOrganizacionalId", _principal_UnidadeOrganizacionalId);
      cm.Parameters.AddWithValue("@NumeracaoServicoUnificada", _numeracaoServicoUnificada);
    }

    /// <summary>
    /// Atualiza um objeto ParametrosGlobais existente no database.
    /// Esse metodo usa a nova uma nova conexao com o database.
    /// </summary>
    protected override void DataPortal_Update()
    {
      using (OtmSqlConnection cn = new OtmSqlConnection(_databaseConnection))
      {
        try
        {
          cn.Open();
        }
        catch (Exception ex)
        {
          throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
        }

        // The update procedure is skipped when nothing changed, but children are still processed.
        if (IsDirty)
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
        cm.CommandText = "Principal_ParametrosGlobais_Update";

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
      // No @Id is sent. The procedure receives only the unit id and the flag.
      cm.Parameters.AddWithValue("@Principal_UnidadeOrganizacionalId", _principal_UnidadeOrganizacionalId);
      cm.Parameters.AddWithValue("@NumeracaoServicoUnificada", _numeracaoServicoUnificada);
    }

    /// <summary>
    /// Autualiza os Childs de um objeto ParametrosGlobais existente no database.
    /// Esse metodo usa uma conexao informada como parametro.
    /// </summary>
    private void UpdateChildren(OtmSqlConnection cn)
    {




    }

    /// <summary>
    /// Exclui um objeto ParametrosGlobais existente do database.
    /// Esse metodo usa a nova uma nova conexao com o database.
    /// </summary>
      protected override void DataPortal_DeleteSelf()
      {
          // Deleting through the data portal always ends in NotImplementedException, whether it
          // goes through Delete or through saving a deleted object.
          DataPortal_Delete(new Criteria(_id));
      }

      private void DataPortal_Delete(Criteria criteria)
      {
          throw new NotImplementedException("Operação não permitida");
      }

    private void ExecuteDelete(OtmSqlConnection cn, Criteria criteria)
    {
      using (OtmSqlCommand cm = cn.CreateCommand())
      {
        cm.CommandType = CommandType.StoredProcedure;
        cm.CommandText = "Principal_ParametrosGlobais_Delete";

        // The Guid here comes from criteria.UnidadeId, which DeleteChild fills with _id.
        cm.Parameters.AddWithValue("@Id", criteria.UnidadeId);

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

    #endregion

    #region " Criar objeto Child (Sem bloqueio) "
    internal static ParametrosGlobais GetChild(SafeDataReader dr)
    {
      ParametrosGlobais child = new ParametrosGlobais();
      child.FetchObject(dr);

      // MarkOld makes a later Save run an update and not an insert.
      child.MarkOld();

      return child;
    }

    /// <summary>
    /// Exclui um objeto ParametrosGlobais existente do database.
    /// Esse metodo usa uma conexao informada como parametro.
    /// </summary>
    internal void DeleteChild(OtmSqlConnection cn)
    {
      // The delete only runs for an object that is dirty and already stored. New or unchanged
      // objects are left alone.
      if (!IsDirty)
        return;
      if (IsNew)
        return;
      
      ExecuteDelete(cn, new Criteria(_id));

	  // After the row is removed the object counts as new again, so saving it would insert it
	  // again.
	  MarkNew();
    }
    #endregion

    #region " SAVE OVERRIDES "

    public override ParametrosGlobais Save()
    {
      return base.Save();
    }

    #endregion

    #region " Manager Exception "

    private void CheckDataBaseRules(SqlException ex)
    {
      // 50000 is the SQL Server error number of a RAISERROR given only a message text. Those
      // errors become DatabaseValidationException carrying the database message, and every other
      // error is thrown again.
      if (ex.Number == 50000)
      {
        throw new Csla.DatabaseValidationException(ex.Message);
      }
      else
        throw ex;
    }

    #endregion

    #region " IsParametrosGlobais "

    /// <summary>
    /// Método responsável por encapsular a chamada do Get(), capturando as exceptions e retornando uma Mensagem
    /// </summary>
    /// <param name="id">Representa o Id do ParametrosGlobais a ser retornado.</param>
    /// <param name="businessObject">Representa o objeto recuperado do datasource. Caso ocorra uma exception este será nulo.</param>
    /// <param name="verificarHasData">Informa se deve verificar se a propriedade HasData do objeto é false, se for deve retornar a mensagem "não encontrado". Caso onjetor false a mensagem retornada será nula.</param>
    /// <returns>Mensagem type Error com a lista de erros da exceção. Caso o procedimento ocorra normalmente, será nula.</returns>
    public static Mensagem TryGet(Guid id, out ParametrosGlobais businessObject, bool verificarHasData)
    {
      Mensagem retorno = new Mensagem();
      businessObject = null;
      try
      {
        businessObject = ParametrosGlobais.Get(id);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
        // Returning here keeps HasData from being read on a null object.
        return retorno;
      }

      // With verificarHasData, a fetch that found nothing returns a "record not found" message for
      // this type.
      if (verificarHasData && !businessObject.HasData)
      {
        retorno = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
        return retorno;
      }

      return retorno;
    }

    /// <summary>
    /// Método responsável por encapsular a chamada do Get(), capturando as exceptions e retornando uma Mensagem. 
    /// Verifica se a propriedade HasData do objeto é false, se for retorna a mensagem "não encontrado". 
    /// </summary>
    /// <param name="id">Representa o Id do ParametrosGlobais a ser retornado.</param>
    /// <param name="businessObject">Representa o objeto recuperado do datasource. Caso ocorra uma exception este será nulo.</param>
    /// <returns>Mensagem type Error com a lista de erros da exceção. Caso o procedimento ocorra normalmente, será nula.</returns>
    public static Mensagem TryGet(Guid id, out ParametrosGlobais businessObject)
    {
      // The short overload always checks HasData.
      return TryGet(id, out businessObject, true);
    }

    /// <summary>
    /// Método responsável por encapsular a chamada do New(), capturando as exceptions e retornando uma Mensagem
    /// </summary>
    /// <param name="businessObject">Representa o objeto retornado pelo New. Caso ocorra uma exception este será nulo.</param>
    /// <returns>Mensagem type Error com a lista de erros da exceção. Caso o procedimento ocorra normalmente, será nula.</returns>
    public static Mensagem TryNew(Guid unidadeId, out ParametrosGlobais businessObject)
    {
      Mensagem retorno = new Mensagem();
      businessObject = null;

      try
      {
        businessObject = ParametrosGlobais.New(unidadeId);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchNewBlock(ex, ref retorno);
      }
      return retorno;
    }

    /// <summary>
    /// Método responsável por encapsular a chamada do Delete(), capturando as exceptions e retornando uma Mensagem
    /// </summary>
    /// <param name="id">Representa o Id do ParametrosGlobais a ser excluído.</param>
    /// <returns>Mensagem type Error com a lista de erros da exceção. Caso o procedimento ocorra normalmente, será nula.</returns>
    public static Mensagem TryDelete(Guid id)
    {
      Mensagem retorno = new Mensagem();
      try
      {
        ParametrosGlobais.Delete(id);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchDeleteBlock(ex, ref retorno);
      }
      return retorno;
    }

    /// <summary>
    /// Método responsável por encapsular a chamada do Save(), capturando as exceptions e retornando uma Mensagem
    /// </summary>
    /// <param name="businessObject">Representa o objeto a ser salvo.</param>
    /// <returns>Mensagem type Error com a lista de erros da exceção. Caso o procedimento ocorra normalmente, será nula.</returns>
    public static Mensagem TrySave(ref ParametrosGlobais businessObject)
    {
      Mensagem retorno = new Mensagem();
      //Validação do Objeto
      try
      {
        // The null check throws and catches so the returned message can carry the stack trace.
        if (businessObject == null)
          throw new ArgumentNullException("businessObject");
      }
      catch (Exception ex)
      {
        retorno = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
        return retorno;
      }
      try
      {
        // An invalid object is never saved. The message lists its broken rules.
        if (!businessObject.IsValid)
        {
          retorno = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
          return retorno;
        }

        // Pending edits are committed before Save. Save returns a new instance, and the ref
        // parameter hands it back to the caller. When Save throws, the caller keeps the old
        // object.
        businessObject.ApplyEdit();
        businessObject = businessObject.Save();
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchSaveBlock(ex, ref retorno);
      }
      return retorno;
    }

    #endregion

  }
}
