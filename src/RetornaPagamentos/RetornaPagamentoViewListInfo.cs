/*
 * Loads a read-only list of rows from the payment-return view in SQL Server, filtered by a SQL
 * condition string and optionally sorted and limited to a row range. The static Get overloads all
 * end in one DataPortal.Fetch call, whose DataPortal_Fetch opens a connection, builds the SELECT
 * in ExecuteFetch and adds only the rows whose control account passes Conta.CanGetObject.
 * GetCountCommand and GetIdCommand run separate scalar queries against the same view. After a
 * paged fetch, TotalRowCount holds either the loaded count, a total computed from a short page, or
 * a separate count query. The TryGet methods wrap the getters and turn exceptions into a Mensagem
 * and a false result.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Core;
using Csla.Data;
using OtimizaCsla;
using OtimizaCoreSF;
using CoreLibrary;
using FinanceiroLibrary.Contas;

namespace FinanceiroLibrary.RetornaPagamentos
{
  /// <summary>
  /// Items can only be added inside ExecuteFetch, while DataPortal_Fetch has lifted IsReadOnly.
  /// </summary>
  [Serializable]
  public class RetornaPagamentoViewListInfo : ReadOnlyListBase<RetornaPagamentoViewListInfo, RetornarPagamentoViewChildInfo>, IReportTotalRowCount
  {
    #region Business Methods

    /// <summary>
    /// Set only by ExecuteFetch and exposed through TotalRowCount.
    /// </summary>
    private int _totalRowCount;

    /// <summary>
    /// Private so that instances come only from the data portal through the static getters.
    /// </summary>
    private RetornaPagamentoViewListInfo()
    { /* require use of factory methods */ }

    public static RetornaPagamentoViewListInfo Get(string filter)
    {
      return Get(filter, string.Empty);
    }

    public static RetornaPagamentoViewListInfo Get(string filter, string sortOrder)
    {
      return Get(filter, sortOrder, 0, 0);
    }

    /// <summary>
    /// rowStart and rowEnd of 0 mean no range, so every matching row is read; this path always asks
    /// for the total row count.
    /// </summary>
    public static RetornaPagamentoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
    {
      return DataPortal.Fetch<RetornaPagamentoViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
    }

    /// <summary>
    /// Returns a list rather than an item, and the list is empty when no row matches or the row's
    /// account fails the permission check.
    /// </summary>
    public static RetornaPagamentoViewListInfo GetById(Guid id)
    {
      return Get(FilterParser.Format("Id = '{0}'", id));
    }

    public static RetornaPagamentoViewListInfo GetByPlanoconta(Guid planoContaId)
    {
      return Get(FilterParser.Format("PlanoContaId = '{0}'", planoContaId));
    }

    /// <summary>
    /// Yields the Id in the first row that the filter returns, or Guid.Empty when no row matches.
    /// </summary>
    public static Guid GetId(string filter)
    {
      return DataPortal.Execute(new GetIdCommand(filter)).Id;
    }

    public static int GetCount(string filter)
    {
      return DataPortal.Execute(new GetCountCommand(filter)).Count;
    }

    /// <summary>
    /// Wraps this list in a sortable view, leaving the list's own order unchanged.
    /// </summary>
    public SortedBindingList<RetornarPagamentoViewChildInfo> GetSortedList()
    {
      return new SortedBindingList<RetornarPagamentoViewChildInfo>(this);
    }

    /// <summary>
    /// List-change events stay off and IsReadOnly stays false while rows are added, and both are
    /// restored after the connection is disposed.
    /// </summary>
    private void DataPortal_Fetch(FilterCriteria criteria)
    {
      RaiseListChangedEvents = false;
      IsReadOnly = false;
      using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
      {
        try
        {
          cn.Open();
        }
        catch (Exception ex)
        {
          // Wraps the open failure together with the connection it was opening.
          throw new DatabaseConnectionException(cn.SqlConnection, ex);
        }

        ExecuteFetch(cn, criteria);
      }
      IsReadOnly = true;
      RaiseListChangedEvents = true;
    }

    private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
    {
      string sqlWhere = string.Empty;
      // The filter string is placed verbatim after WHERE, and an empty filter adds no WHERE
      // clause.
      if (criteria.Filter != string.Empty)
        sqlWhere = " WHERE " + criteria.Filter;

      string sqlSort = string.Empty;
      if (criteria.SortOrder != string.Empty)
        sqlSort = " ORDER BY " + criteria.SortOrder;

      string sqlSelect;

      //Caso seja passada uma faixa de registros
      if (criteria.RowEnd > 0)
      {
        //Caso seja passada a faixa no inicio do SELECT
        if (criteria.RowStart == 1)
        {
          // A range that starts at row 1 needs only TOP RowEnd; for example 1..20 becomes TOP 20.
          sqlSelect = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_LancamentosRetornaPagamentos_View WITH (NOLOCK) {1}{2}"
            , criteria.RowEnd
            , sqlWhere
            , sqlSort);
        }
        //Caso seja passda a faixa no meio do SELECT
        else
        {
          // Rows are numbered inside a subquery and the outer query keeps Row between RowStart and
          // RowEnd; for example 21..40 keeps rows 21 to 40, ordered by Row.
          sqlSelect = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_LancamentosRetornaPagamentos_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row"
            , sqlSort != string.Empty ? sqlSort : " ORDER BY Id"
            , sqlWhere
            , criteria.RowStart
            , criteria.RowEnd);
        }
      }
      else
      {
        sqlSelect = string.Format("SELECT * FROM dbo.Financeiro_LancamentosRetornaPagamentos_View WITH (NOLOCK) {0}{1}"
          , sqlWhere
          , sqlSort);
      }

      int rowsRead = 0;
      using (var cmd = cn.CreateCommand())
      {
        cmd.CommandType = CommandType.Text;
        cmd.CommandText = sqlSelect;
        using (var dr = new SafeDataReader(cmd.ExecuteReader()))
        {
          while (dr.Read())
          {
            // rowsRead counts every row returned, including rows later skipped by the permission
            // check, so it can be larger than Count.
            rowsRead++;
            // A row is added only when Conta.CanGetObject accepts its ContaControleId.
            if (Conta.CanGetObject(RetornarPagamentoViewChildInfo.Get(dr).ContaControleId))
              Add(RetornarPagamentoViewChildInfo.Get(dr));
          }
        }
      }

      // Without a range the total is simply the number of rows kept.
      _totalRowCount = Count;

      // A range whose start and end are the same row, or one that starts at 0, keeps Count as the
      // total.
      if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
      {
        // we got a subset of the data, but need the full count
        if (criteria.RowEnd - criteria.RowStart + 1 == rowsRead)
        {
          // we got a full page, so we need to get the full count
          if (criteria.RetrieveTotalRowCount)
            _totalRowCount = GetCount(criteria.Filter);
        }
        else
        {
          // we got a partial page, so we can compute the count
          _totalRowCount = rowsRead + criteria.RowStart - 1;
        }
      }
    }

    #endregion

    #region Extend Business Methods

    /// <summary>
    /// Scans the loaded items in order and returns the first whose Id matches.
    /// </summary>
    public RetornarPagamentoViewChildInfo FindBy(Guid id)
    {
      foreach (var item in this)
      {
        if (item.Id.Equals(id))
          return item;
      }
      // A missing id throws instead of returning null.
      throw new ArgumentException("Elemento não encontrado na lista");
    }

    #endregion

    #region IReportTotalRowCount Members

    public int TotalRowCount
    {
      get { return _totalRowCount; }
    }

    #endregion

    #region Filter Criteria

    [Serializable]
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

    #endregion

    #region Count

    [Serializable]
    private class GetCountCommand : CommandBase
    {
      private int _count;

      public int Count
      {
        get { return _count; }
      }

      private string _filter = string.Empty;

      public GetCountCommand(string filter)
        : base()
      {
        _filter = filter;
      }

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
            string sqlBase = "SELECT count(*) FROM dbo.Financeiro_LancamentosRetornaPagamentos_View WITH (NOLOCK)";
            if (_filter != string.Empty)
              sqlBase = sqlBase + " WHERE " + _filter;

            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlBase;
            object result = cmd.ExecuteScalar();
            // A null scalar leaves the count at 0.
            if (result != null)
              _count = (int)result;
          }
        }
      }
    }

    #endregion

    #region Id

    [Serializable]
    private class GetIdCommand : CommandBase
    {
      public Guid Id
      {
        get { return _id; }
      }

      private Guid _id = Guid.Empty;

      private string _filter;

      public GetIdCommand(string filter)
        : base()
      {
        _filter = filter;
      }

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
            string sqlBase = "SELECT Id FROM dbo.Financeiro_LancamentosRetornaPagamentos_View WITH (NOLOCK)";
            if (_filter != string.Empty)
              sqlBase = sqlBase + " WHERE " + _filter;

            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlBase;
            object result = cmd.ExecuteScalar();
            // With no row, ExecuteScalar returns null and Id stays Guid.Empty.
            if (result != null)
              _id = (System.Guid)result;
          }
        }
      }
    }

    #endregion

    #region TryRetrievers

    /// <summary>
    /// Each TryGet sets its out values to null or 0 first, so a caller sees them cleared when false
    /// is returned.
    /// </summary>
    public static bool TryGet(string filter, out RetornaPagamentoViewListInfo businessObject, out Mensagem mensagem)
    {
      mensagem = null;
      businessObject = null;
      try
      {
        businessObject = RetornaPagamentoViewListInfo.Get(filter);
        return true;
      }
      catch (Exception e)
      {
        // The handler fills mensagem through the ref parameter with details of the caught
        // exception.
        ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
        return false;
      }
    }

    public static bool TryGet(string filter, string sortOrder, out RetornaPagamentoViewListInfo businessObject, out Mensagem mensagem)
    {
      mensagem = null;
      businessObject = null;
      try
      {
        businessObject = RetornaPagamentoViewListInfo.Get(filter, sortOrder);
        return true;
      }
      catch (Exception e)
      {
        ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
        return false;
      }
    }

    public static bool TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out RetornaPagamentoViewListInfo businessObject, out Mensagem mensagem)
    {
      mensagem = null;
      businessObject = null;
      try
      {
        businessObject = RetornaPagamentoViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
        return true;
      }
      catch (Exception e)
      {
        ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
        return false;
      }
    }

    public static bool TryGetById(Guid id, out RetornaPagamentoViewListInfo businessObject, out Mensagem mensagem)
    {
      mensagem = null;
      businessObject = null;
      try
      {
        businessObject = RetornaPagamentoViewListInfo.GetById(id);
        return true;
      }
      catch (Exception e)
      {
        ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
        return false;
      }
    }

    /// <summary>
    /// On failure count stays 0 and mensagem holds the error.
    /// </summary>
    public static bool TryGetCount(string filter, out int count, out Mensagem mensagem)
    {
      mensagem = null;
      count = 0;
      try
      {
        count = RetornaPagamentoViewListInfo.GetCount(filter);
        return true;
      }
      catch (Exception e)
      {
        ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
        return false;
      }
    }

    #endregion
  }
}
