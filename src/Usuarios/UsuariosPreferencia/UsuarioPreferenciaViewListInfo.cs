/*
 * Reads rows of `dbo.Financeiro_UsuariosPreferencia_View` into a read-only CSLA list of
 * `UsuarioPreferenciaViewChildInfo`. It builds SQL text from a caller-supplied WHERE filter, an
 * optional sort order and an optional inclusive row range. Every `Get` overload ends in one
 * `FilterCriteria` fetched through the `DataPortal`. `ExecuteFetch` picks one of three query
 * shapes, adds one child per row, then works out `TotalRowCount`, sometimes with a second count
 * query. Two nested commands run scalar queries against the same view, and the `Try*` wrappers
 * turn exceptions into messages.
 */
using System;
using System.Linq;
using Csla;
using Csla.Core;
using Csla.Data;
using OtimizaCsla;
using CoreLibrary;
using System.Data;
using System.Data.SqlClient;

namespace FinanceiroLibrary.Usuarios.UsuariosPreferencia
{
  [Serializable()]
  public class
             UsuarioPreferenciaViewListInfo : ReadOnlyListBase<UsuarioPreferenciaViewListInfo, UsuarioPreferenciaViewChildInfo>, IReportTotalRowCount
  {
    #region Properties Fields

    #region TotalRowCount
              /// <summary>
              /// For an unpaged fetch this equals `Count`. For paged fetches `ExecuteFetch` may
              /// replace it with a full count or an estimate.
              /// </summary>
              int _totalRowCount;
        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }
    #endregion

    #endregion

    #region Constructors
    private UsuarioPreferenciaViewListInfo()
    {
      /* require use of factory method */
    }
    #endregion

    #region Factory Methods

    public static UsuarioPreferenciaViewListInfo Get(string filter)
    {
      
      return Get(filter, string.Empty);
      
    }

    public static UsuarioPreferenciaViewListInfo Get(string filter, string sortOrder)
    {
      
      // A `rowStart` and `rowEnd` of 0 mean no paging, so every matching row is read.
      return Get(filter, sortOrder, 0, 0);
      
    }

    public static UsuarioPreferenciaViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
    {
      // The sort order goes through `FilterParser.Parse` before reaching the criteria, while the
      // filter is passed unchanged into the WHERE clause. Requests from here always ask for the
      // total row count.
      return DataPortal.Fetch<UsuarioPreferenciaViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
     }

    public static UsuarioPreferenciaViewListInfo GetByUsuarioId(Guid usuarioId)
    {
      
      // The id is placed into the filter text by `FilterParser.Format`, giving a WHERE clause on
      // `UsuarioId`.
      return Get(FilterParser.Format("UsuarioId = '{0}'", usuarioId.ToString()));
      
    }

    public static Guid GetUsuarioId(string filter)
    {
      
      // Returns the `UsuarioId` of the first row matching the filter, or `Guid.Empty` when no row
      // matches.
      return DataPortal.Execute<GetUsuarioIdCommand>(new GetUsuarioIdCommand(filter)).UsuarioId;
      
    }

    public static int GetCount(string filter)
    {
      return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
    }

    public SortedBindingList<UsuarioPreferenciaViewChildInfo> GetSortedList()
    {   
      // Returns a sorted view over this list.
      return new SortedBindingList<UsuarioPreferenciaViewChildInfo>(this);
    }
    #endregion

    #region Data Access
    private void DataPortal_Fetch(FilterCriteria criteria)
    {
      // `Add` is refused while the list is read-only, so the flag is lifted during loading.
      // List-change events are held back until every row is in.
      this.RaiseListChangedEvents = false;
      IsReadOnly = false;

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
      IsReadOnly = true;
      this.RaiseListChangedEvents = true;
    }

    private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
    {
      string sqlWhere = String.Empty;
      // An empty filter or sort adds no clause, giving a plain SELECT over the whole view.
      if (criteria.Filter != String.Empty)
      {
        sqlWhere = " WHERE " + criteria.Filter;
      }

      string sqlOrder = string.Empty;
      if (criteria.SortOrder != string.Empty)
      {
        sqlOrder = " ORDER BY " + criteria.SortOrder;
      }

      string strSQL;
      // `RowEnd` of 0 or less reads everything. `RowStart` equal to 1 uses `TOP RowEnd`. Any other
      // start uses a `ROW_NUMBER` window with inclusive bounds, so 21 and 40 return rows 21 to 40.
      // Without a sort, it orders by `(SELECT NULL)`, because `ROW_NUMBER` requires an ORDER BY.
      if (criteria.RowEnd > 0)
      {
        if (criteria.RowStart == 1)
        {
          strSQL = String.Format("SELECT TOP {0} * FROM dbo.Financeiro_UsuariosPreferencia_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, sqlWhere, sqlOrder);
        }
        else
        {
          strSQL = String.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_UsuariosPreferencia_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sqlOrder != string.Empty ? sqlOrder : " ORDER BY (SELECT NULL)", sqlWhere, criteria.RowStart, criteria.RowEnd);
        }
      }
      else
      {
        strSQL = String.Format("SELECT * FROM dbo.Financeiro_UsuariosPreferencia_View WITH (NOLOCK) {0}{1}", sqlWhere, sqlOrder);
      }

      using (var cmd = cn.CreateCommand())
      {
        cmd.CommandType = CommandType.Text;
        cmd.CommandText = strSQL;
        using (var dr = new SafeDataReader(cmd.ExecuteReader()))
        {
          while (dr.Read())
          {
            Add(UsuarioPreferenciaViewChildInfo.Get(dr));
          }
        }
      }

      // Example with rows 21 to 40: if 20 rows come back, the page is full and `GetCount` queries
      // the real total. If only 15 come back, the total is taken as 15 + 20 = 35. When `RowStart`
      // equals `RowEnd`, it stays equal to `Count`.
      _totalRowCount = this.Count;

      if (criteria.RowStart > 0 && criteria.RowEnd > 0)
      {
        if (criteria.RowStart != criteria.RowEnd)
        {
          if (criteria.RowEnd - criteria.RowStart + 1 == this.Count)
          {
            if (criteria.RetrieveTotalRowCount)
            {
              // Runs a separate count through its own `DataPortal` command and connection, using
              // the same filter text.
              _totalRowCount = GetCount(criteria.Filter);
            }
          }
          else
          {
            _totalRowCount = this.Count + (criteria.RowStart - 1);
          }
        }
      }
    }
    #endregion

    #region FindBy

    /// <summary>
    /// Scans the list in order and returns the first match. When nothing matches it throws
    /// `ArgumentException` instead of returning null.
    /// </summary>
    public UsuarioPreferenciaViewChildInfo FindBy(Guid usuarioId)
    {
        foreach (UsuarioPreferenciaViewChildInfo item in this)
        {
            if (item.UsuarioId.Equals(usuarioId))
            {
                return item;
            }
        }
        throw new ArgumentException("Elemento não encontrado na lista");
    }

    #endregion


    #region TryGet

    /// <summary>
    /// Each wrapper leaves `businessObject` null on failure and reports through `CatchGetBlock`. An
    /// empty list is not treated as an error here.
    /// </summary>
    public static OtimizaCoreSF.Mensagem TryGet(string filter, out UsuarioPreferenciaViewListInfo businessObject)
    {
        OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
        businessObject = null;

        try
        {
            businessObject = Get(filter);
        }
        catch (Exception ex)
        {
            OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
        }

        return mensagem;
    }

    public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out UsuarioPreferenciaViewListInfo businessObject)
    {
        OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
        businessObject = null;

        try
        {
            businessObject = Get(filter, sortOrder);
        }
        catch (Exception ex)
        {
            OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
        }

        return mensagem;
    }

    public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out UsuarioPreferenciaViewListInfo businessObject)
    {
        OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
        businessObject = null;

        try
        {
            businessObject = Get(filter, sortOrder, rowStart, rowEnd);
        }
        catch (Exception ex)
        {
            OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
        }

        return mensagem;
    }

    public static OtimizaCoreSF.Mensagem TryGetByUsuarioId(Guid usuarioId, out UsuarioPreferenciaViewListInfo businessObject)
    {
        OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
        businessObject = null;

        try
        {
            businessObject = GetByUsuarioId(usuarioId);
        }
        catch (Exception ex)
        {
            OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
        }

        return mensagem;
    }

    public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
    {
        OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
        // Stays 0 when the count query fails, so callers must check the message before trusting
        // it.
        count = 0;

        try
        {
            count = GetCount(filter);
        }
        catch (Exception ex)
        {
            OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
        }

        return mensagem;
    }

    #endregion

    #region Nested Classes

    /// <summary>
    /// Carries the query options through the `DataPortal`. `RetrieveTotalRowCount` only matters for
    /// a full page of a paged fetch.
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
        Filter = filter;
        SortOrder = sortOrder;
        RowStart = rowStart;
        RowEnd = rowEnd;
        RetrieveTotalRowCount = retrieveTotalRowCount;
      }
    }


    [Serializable()]
    private class GetCountCommand : CommandBase
    {
      private int _count;
      public int Count
      {
        get
        {
          return _count;
        }
      }

      private string _filter = string.Empty;

      public GetCountCommand(string filter)
      {
        _filter = filter;
      }

      /// <summary>
      /// Counts with the same WHERE text as the fetch, so the total matches the rows the list query
      /// selects.
      /// </summary>
      protected override void DataPortal_Execute()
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

          using (var cmd = cn.CreateCommand())
          {
            string strSQL = "SELECT count(*) FROM dbo.Financeiro_UsuariosPreferencia_View WITH (NOLOCK)";
            if (_filter != string.Empty)
            {
              strSQL = strSQL + " WHERE " + _filter;
            }

            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSQL;

            // A null scalar leaves `_count` at 0. Any other value is unboxed as an `int`.
            object result = cmd.ExecuteScalar();
            if (result != null)
            {
              _count = (int)result;
            }
          }
        }
      }
    }


    [Serializable()]
    private class GetUsuarioIdCommand : CommandBase
    {
      private Guid _usuarioId = Guid.Empty;
      public Guid UsuarioId
      {
        get
        {
          return _usuarioId;
        }
      }

      private string _filter;

      public GetUsuarioIdCommand(string filter)
      {
        _filter = filter;
      }

      /// <summary>
      /// Without an ORDER BY, which of several matching rows supplies the id depends on the server.
      /// </summary>
      protected override void DataPortal_Execute()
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

          using (var cmd = cn.CreateCommand())
          {
            string strSQL = "SELECT UsuarioId FROM dbo.Financeiro_UsuariosPreferencia_View WITH (NOLOCK)";
            if (_filter != string.Empty)
            {
              strSQL = strSQL + " WHERE " + _filter;
            }

            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSQL;

            object result = cmd.ExecuteScalar();
            if (result != null)
            {
              // A null scalar, meaning no matching row, leaves `_usuarioId` as `Guid.Empty`.
              _usuarioId = (Guid)result;
            }
          }
        }
      }
    }

    #endregion
  }
}
