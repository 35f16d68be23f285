using System;
using System.Data;
using Csla;
using Csla.Data;
using OtimizaCoreSF;
using OtimizaCsla;
using System.Data.SqlClient;
using CoreLibrary;

namespace FinanceiroLibrary.Parametros
{
  /// <summary>
  /// Read-only list of rows from dbo.Financeiro_Parametros_View, loaded by filter, sort order and
  /// an optional row window. TotalRowCount lets bound controls page over the full result and not
  /// just the loaded rows.
  /// </summary>
  [Serializable()]
  public class ParametroViewListInfo : ReadOnlyListBase<ParametroViewListInfo, ParametroViewChildInfo>, Csla.Core.IReportTotalRowCount
  {
    #region " Atributos "

    private int _totalRowCount = 0;

    #endregion

    #region " Propriedades "

    public int TotalRowCount
    {
      get { return _totalRowCount; }
    }

    #endregion

    #region " Construtores "

    private ParametroViewListInfo()
    {

    }

    #endregion

    #region " Factory Methods "

    public static ParametroViewListInfo Get(string filter)
    {
      // An empty sort order means no ORDER BY is added.
      return Get(filter, string.Empty);
    }

    public static ParametroViewListInfo Get(string filter, string sortOrder)
    {
      // A rowEnd of 0 turns paging off, so every matching row is loaded.
      return Get(filter, sortOrder, 0, 0);
    }

    public static ParametroViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
    {
      // The sort text goes through FilterParser.Parse first. The total row count is always
      // requested here, so a full page costs one extra count query.
      return DataPortal.Fetch<ParametroViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
    }

    /// <summary>
    /// This returns a list and not a single item. It holds zero or one rows when Id is unique in
    /// the view.
    /// </summary>
    public static ParametroViewListInfo GetById(Guid id)
    {
      return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
    }

    public static Guid GetId(string filter)
    {
      // Returns Guid.Empty when no row matches the filter.
      return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
    }

    public static int GetCount(string filter)
    {
      return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
    }

    public SortedBindingList<ParametroViewChildInfo> GetSortedList()
    {
      // The sorted view wraps this list, so sorting it leaves the list's own order unchanged.
      return new SortedBindingList<ParametroViewChildInfo>(this);
    }

    #endregion
    
    #region " Data Access "

    /// <summary>
    /// The criteria are serializable so the data portal can pass them to wherever the fetch runs.
    /// </summary>
    [Serializable()]
    private class FilterCriteria
    {
      public string Filter = string.Empty;
      public string SortOrder = string.Empty;
      public int RowStart;
      public int RowEnd;
      public bool RetrieveTotalRowCount;

      public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount)
      {
        this.Filter = filter;
        this.SortOrder = sortOrder;
        this.RowStart = rowStart;
        this.RowEnd = rowEnd;
        this.RetrieveTotalRowCount = retrieveTotalRowCount;
      }
    }

    /// <summary>
    /// Obtem os dados, porem sem realizar nenhum controle de sincronismo e bloqueios.
    /// Esse metodo usa a nova uma nova conexao com o database.
    /// </summary>
    private void DataPortal_Fetch(FilterCriteria criteria)
    {
      // List-changed events are held back and the list is opened for Add while it loads, then both
      // are restored. Bound controls see one finished list and not one event per row.
      this.RaiseListChangedEvents = false;

      IsReadOnly = false;

      // Each fetch opens its own connection. A failure to open is rethrown as
      // DatabaseConnectionException, which keeps the connection for context.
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

      IsReadOnly = true;

      this.RaiseListChangedEvents = true;
    }

    private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
    {
      string filter = string.Empty;
      
      // The filter is placed into the statement as SQL text after WHERE, so callers must pass a
      // valid condition. An empty filter selects every row.
      if (criteria.Filter != string.Empty)
        filter = " WHERE " + criteria.Filter;

      string sortOrder = string.Empty;

      if (criteria.SortOrder != string.Empty)
        sortOrder = " ORDER BY " + criteria.SortOrder;

      string Command = string.Empty;

      // The row window is 1-based and inclusive, and it applies only when RowEnd > 0. A window
      // that starts at 1 becomes a plain TOP RowEnd. Any other start numbers the rows with
      // ROW_NUMBER. That needs an ORDER BY, so "(SELECT NULL)" stands in when no sort is given.
      // For example, RowStart 11 and RowEnd 20 return rows 11 to 20, which is at most 10 rows.
      if (criteria.RowEnd > 0)
        if (criteria.RowStart == 1)
          Command = string.Format("SELECT TOP {0} * " +
                                  "FROM dbo.Financeiro_Parametros_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filter, sortOrder);
        else
          Command = string.Format("SELECT TOP {3} * " +
                                  "FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * " +
                                        "FROM dbo.Financeiro_Parametros_View WITH (NOLOCK) {1}) as Result " +
                                        "WHERE Row >= {2} AND Row <= {3} ORDER BY Row", (sortOrder != string.Empty ? sortOrder : " ORDER BY (SELECT NULL)"), filter, criteria.RowStart, criteria.RowEnd);
          else
            Command = string.Format("SELECT * " +
                                    "FROM dbo.Financeiro_Parametros_View WITH (NOLOCK) {0}{1}", filter, sortOrder);

      using (OtmSqlCommand cm = cn.CreateCommand())
      {
        cm.CommandType = CommandType.Text;
        cm.CommandText = Command;
        using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
        {
          while (dr.Read())
          {
            Add(ParametroViewChildInfo.Get(dr));
          }
        }
      }

      // By default the total is the number of rows loaded. It is only changed for a real window,
      // where the start is above 0 and differs from the end.
      _totalRowCount = Count;
      if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
      {
        // A full page means more rows may follow, so the count is queried again. A short page must
        // be the last page, so the total is worked out from it. For example, RowStart 21 and
        // RowEnd 30 with 4 rows loaded give 24.
        if (criteria.RowEnd - criteria.RowStart + 1 == Count)
        {
          // total row count could have changed - so force the refresh
          if (criteria.RetrieveTotalRowCount)
            _totalRowCount = ParametroViewListInfo.GetCount(criteria.Filter);
        }
        else
          _totalRowCount = Count + criteria.RowStart - 1;
      }
    }

    /// <summary>
    /// Obtém o objeto que contem a chave passada como parametro
    /// </summary>
    public ParametroViewChildInfo FindBy(Guid id)
    {
      // Linear search. A missing id throws ArgumentException and never returns null.
      foreach (var item in this)
        if (item.Id.Equals(id))
          return item;

      throw new ArgumentException("Elemento não encontrado na lista");
    }

    #region " Criteria "

    [Serializable()]
    private class GetCountCommand : CommandBase
    {
      private int _count;
      public int Count
      {
        get { return _count; }
      }

      private string _filter = string.Empty;

      public GetCountCommand(string filter)
      {
        _filter = filter;
      }

      protected override void DataPortal_Execute()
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

          using (OtmSqlCommand cm = cn.CreateCommand())
          {
            // The count uses the same filter text and the same view as the list, so TotalRowCount
            // matches the rows the list can load.
            string sql = "SELECT count(*) FROM dbo.Financeiro_Parametros_View WITH (NOLOCK)";

            if (_filter != string.Empty)
              sql += " WHERE " + _filter;

            cm.CommandType = CommandType.Text;
            cm.CommandText = sql;
            object count = cm.ExecuteScalar();
            if (count != null)
            {
              // _count stays 0 when no value comes back.
              _count = (int)count;
            }
          }
        }
      }
    }

    [Serializable()]
    private class GetIdCommand : CommandBase
    {
      private Guid _id = Guid.Empty;
      public Guid Id
      {
        get { return _id; }
      }

      private string _filter;

      public GetIdCommand(string filter)
      {
        _filter = filter;
      }

      protected override void DataPortal_Execute()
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

          using (OtmSqlCommand cm = cn.CreateCommand())
          {
            string sql = "SELECT Id FROM dbo.Financeiro_Parametros_View WITH (NOLOCK)";

            if (_filter != string.Empty)
              sql += " WHERE " + _filter;

            cm.CommandType = CommandType.Text;
            cm.CommandText = sql;
            // ExecuteScalar takes the Id of the first row only. With several matching rows and no
            // ORDER BY, which row comes first is not defined.
            object id = cm.ExecuteScalar();
            if (id != null)
            {
              // _id stays Guid.Empty when no row matches.
              _id = (Guid)id;
            }
          }
        }
      }
    }

    #endregion

    #endregion

    #region " IsParametroViewListInfo "

    /// <summary>
    /// Método responsável por encapsular a chamada do Get(), capturando as exceptions e retornando uma Mensagem
    /// </summary>
    /// <param name="businessObject">Representa o objeto recuperado do datasource. Caso ocorra uma exception este será nulo.</param>
    /// <returns>Mensagem type Error com a lista de erros da exceção. Caso o procedimento ocorra normalmente, esta será nula.</returns>
    public static Mensagem TryGet(string filter, out ParametroViewListInfo businessObject)
    {
      // A Mensagem is always returned. On failure the handler fills it and businessObject stays
      // null.
      Mensagem retorno = new Mensagem();
      businessObject = null;
      try
      {
        businessObject = ParametroViewListInfo.Get(filter);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
      }
      return retorno;
    }

    /// <summary>
    /// Método responsável por encapsular a chamada do Get(), capturando as exceptions e retornando uma Mensagem
    /// </summary>
    /// <param name="businessObject">Representa o objeto recuperado do datasource. Caso ocorra uma exception este será nulo.</param>
    /// <returns>Mensagem type Error com a lista de erros da exceção. Caso o procedimento ocorra normalmente, poderá será nula.</returns>
    public static Mensagem TryGet(string filter, string sortOrder, out ParametroViewListInfo businessObject)
    {
      Mensagem retorno = new Mensagem();
      businessObject = null;
      try
      {
        businessObject = ParametroViewListInfo.Get(filter, sortOrder);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
      }
      return retorno;
    }

    /// <summary>
    /// Método responsável por encapsular a chamada do Get(), capturando as exceptions e retornando uma Mensagem
    /// </summary>
    /// <param name="businessObject">Representa o objeto recuperado do datasource. Caso ocorra uma exception este será nulo.</param>
    /// <returns>Mensagem type Error com a lista de erros da exceção. Caso o procedimento ocorra normalmente, poderá será nula.</returns>
    public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out ParametroViewListInfo businessObject)
    {
      Mensagem retorno = new Mensagem();
      businessObject = null;
      try
      {
        businessObject = ParametroViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
      }
      return retorno;
    }

    /// <summary>
    /// Método responsável por encapsular a chamada do Get(), capturando as exceptions e retornando uma Mensagem
    /// </summary>
    /// <param name="id">Representa o Id do ParametroViewListInfo a ser pesquisado.</param>
    /// <param name="businessObject">Representa o objeto recuperado do datasource. Caso ocorra uma exception este será nulo.</param>
    /// <returns>Mensagem type Error com a lista de erros da exceção. Caso o procedimento ocorra normalmente, poderá será nula.</returns>
    public static Mensagem TryGetById(Guid id, out ParametroViewListInfo businessObject)
    {
      Mensagem retorno = new Mensagem();
      businessObject = null;
      try
      {
        businessObject = ParametroViewListInfo.GetById(id);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
      }
      return retorno;
    }

    /// <summary>
    /// Método responsável por encapsular a chamada do Get(), capturando as exceptions e retornando uma Mensagem
    /// </summary>
    /// <param name="grupoGerencialId">Representa o GrupoGerencialId do ParametroViewListInfo a ser pesquisado.</param>
    /// <param name="businessObject">Representa o objeto recuperado do datasource. Caso ocorra uma exception este será nulo.</param>
    /// <returns>Mensagem type Error com a lista de erros da exceção. Caso o procedimento ocorra normalmente, poderá será nula.</returns>
    public static Mensagem TryGetByGrupoGerencialId(Guid grupoGerencialId, out ParametroViewListInfo businessObject)
    {
      Mensagem retorno = new Mensagem();
      businessObject = null;
      try
      {
        // The Guid is formatted into a quoted literal, unlike GetById, which goes through
        // FilterParser.Format.
        businessObject = ParametroViewListInfo.Get(string.Format("GrupoGerencialId='{0}'", grupoGerencialId));
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
      }
      return retorno;
    }

    /// <summary>
    /// Método responsável por encapsular a chamada do GetCount(), capturando as exceptions e retornando uma Mensagem
    /// </summary>
    /// <param name="filter">Representa o filtro a ser aplicado.</param>
    /// <param name="count">Representa a contagem do filtro aplicado. Caso ocorra uma exception este será 0.</param>
    public static Mensagem TryGetCount(string filter, out int count)
    {
      Mensagem retorno = new Mensagem();
      count = 0;
      try
      {
        // count stays 0 when GetCount throws.
        count = ParametroViewListInfo.GetCount(filter);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
      }
      return retorno;
    }

    #endregion
  }
}
