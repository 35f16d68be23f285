/*
 * Loads rows of the dbo.Financeiro_Contas_View view into a read-only list of Conta objects through
 * the CSLA data portal, with an optional SQL filter, sort order and row-range paging. Each Get
 * overload packs its arguments into FilterCriteria, and DataPortal_Fetch builds the SELECT in
 * ExecuteFetch. The fetch keeps only rows that pass a per-account permission check unless
 * VerTodasAsContas is set, works out TotalRowCount, and finally sums balances into Totalizadores.
 * Separate command objects return a row count or a single Id for a filter, and the TryGet methods
 * return a Mensagem instead of throwing.
 */
using System;
using OtimizaCsla;
using OtimizaCoreSF;
using CoreLibrary;
using Csla;
using Csla.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Data.Common;
using System.Data;

namespace FinanceiroLibrary.Contas
{
  [Serializable()]
  public class ContaViewListInfo : ReadOnlyListBase<ContaViewListInfo, Conta>, Csla.Core.IReportTotalRowCount
  {
    /// <summary>
    /// Set by ExecuteFetch and exposed through TotalRowCount. For paged fetches it can exceed the
    /// number of items in the list.
    /// </summary>
    private int _totalRowCount;

    /// <summary>
    /// Accumulated once by ProcessarTotalizadores at the end of DataPortal_Fetch.
    /// </summary>
    private ContaTotalizadoresChildInfo _totalizadores = new ContaTotalizadoresChildInfo();
    public ContaTotalizadoresChildInfo Totalizadores
    {
      get { return _totalizadores; }
    }

    /// <summary>
    /// Carries every fetch option through DataPortal.Fetch, which routes it to DataPortal_Fetch by
    /// its type. A RowEnd of 0 means no paging.
    /// </summary>
    [Serializable()]
    private class FilterCriteria
    {
      public int RowStart = 0;
      public int RowEnd = 0;
      public bool RetrieveTotalRowCount = false;
      public bool VerTodasAsContas = false;
      public bool VisualizandoMovimentacao = false;

      public string Filter = string.Empty;
      public string SortOrder = string.Empty;
      public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount, bool visualizandoMovimentacao, bool verTodasAsContas)
      {
        Filter = filter;
        SortOrder = sortOrder;
        RowStart = rowStart;
        RowEnd = rowEnd;
        RetrieveTotalRowCount = retrieveTotalRowCount;
        VerTodasAsContas = verTodasAsContas;
        VisualizandoMovimentacao = visualizandoMovimentacao;
      }
    }
    #region " Construtores "
    private ContaViewListInfo()
    { }

    public static ContaViewListInfo Get(string filter, string sortOrder, bool visualizandoMovimentacao)
    {
      return DataPortal.Fetch<ContaViewListInfo>(new FilterCriteria(filter, sortOrder, 0, 0, false, visualizandoMovimentacao, false));
    }

    /// <summary>
    /// Paged variant that skips both the range checks and the total count query, so TotalRowCount
    /// comes only from the rows read.
    /// </summary>
    public static ContaViewListInfo Get(string filter, string sortOrder, bool visualizandoMovimentacao, int rowStart, int rowEnd)
    {
      return DataPortal.Fetch<ContaViewListInfo>(new FilterCriteria(filter, sortOrder, rowStart, rowEnd, false, visualizandoMovimentacao, false));
    }

    /// <summary>
    /// Applies no sort order and no movement check. When verTodasAsContas is true, every matching
    /// row is added regardless of permission.
    /// </summary>
    public static ContaViewListInfo Get(string filter, bool verTodasAsContas)
    {
      return DataPortal.Fetch<ContaViewListInfo>(new FilterCriteria(filter, string.Empty, 0, 0, false, false, verTodasAsContas));
    }

    public static ContaViewListInfo Get(string filter, bool verTodasAsContas, string sortOrder)
    {
      return DataPortal.Fetch<ContaViewListInfo>(new FilterCriteria(filter, sortOrder, 0, 0, false, false, verTodasAsContas));
    }

    /// <summary>
    /// Particionar os registros a serem trazidos.
    /// </summary>
    public static ContaViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
    {
      // Only this overload validates its arguments and requests the full total count. It throws
      // when rowStart is 0, when rowEnd is below rowStart, or when sortOrder is empty, all before
      // touching the database.
      if (rowStart == 0)
      {
        throw new Exception("RowStart deve ser maior que 0");
      }
      if (rowEnd < rowStart)
      {
        throw new Exception("RowEnd deve ser maior que RowStart");
      }
      if (sortOrder == string.Empty)
      {
        throw new Exception("SortOrder deve ser informado");
      }

      return DataPortal.Fetch<ContaViewListInfo>(new FilterCriteria(filter, sortOrder, rowStart, rowEnd, true, false, false));
    }

    /// <summary>
    /// Passes the range through unchecked and never requests the total count.
    /// </summary>
    public static ContaViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd, bool verTodasAsContas)
    {
      return DataPortal.Fetch<ContaViewListInfo>(new FilterCriteria(filter, sortOrder, rowStart, rowEnd, false, false, verTodasAsContas));
    }
    #endregion

    #region " SORT "

    /// <summary>
    /// Returns a sortable view over this list rather than a copy, so the view and the list share
    /// the same items.
    /// </summary>
    public SortedBindingList<Conta> GetSortedList()
    {
      return new SortedBindingList<Conta>(this);
    }
    #endregion

    #region " Count "

    public static int GetCount()
    {
      return GetCount(string.Empty);
    }

    public static int GetCount(string filter)
    {
      // Runs GetCountCommand through the data portal. An empty filter counts every row of the
      // view, and no permission check of the kind ExecuteFetch applies is made here.
      return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
    }
    
    [Serializable()]
    private class GetCountCommand : CommandBase
    {
      public int Count { get { return _count; } }
      private int _count;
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
            throw new DatabaseConnectionException(cn.SqlConnection, ex);
          }

          using (OtmSqlCommand cm = cn.CreateCommand())
          {
            // The filter is appended verbatim after WHERE, so it must be a complete SQL predicate
            // over the view's columns.
            string commandText = "SELECT count(*) FROM dbo.Financeiro_Contas_View";
            if (_filter != string.Empty)
            {
              commandText += " WHERE " + _filter;
            }

            cm.CommandType = CommandType.Text;
            cm.CommandText = commandText;

            object result = cm.ExecuteScalar();
            if (result != null)
            {
              // count(*) comes back as an int, so the direct cast matches the scalar type.
              _count = (int)result;
            }
          }
        }
      }
    }

    #endregion

    #region " Id "
    
    public static Guid GetId(String filter)
    {
      return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
    }
    
    [Serializable()]
    private class GetIdCommand : CommandBase
    {
      public Guid Id { get { return _id; } }
      private Guid _id;
      private string _filter;

      public GetIdCommand(String filter)
      {
        this._filter = filter;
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
            throw new DatabaseConnectionException(cn.SqlConnection, ex);
          }

          using (OtmSqlCommand cm = cn.CreateCommand())
          {
            string commandText = "SELECT Id FROM dbo.Financeiro_Contas_View";
            if (_filter != string.Empty)
            {
              commandText += " WHERE " + _filter;
            }

            cm.CommandType = CommandType.Text;
            cm.CommandText = commandText;

            // ExecuteScalar reads only the first column of the first row. If several rows match,
            // the first one wins; if the result is null, Id stays Guid.Empty.
            object result = cm.ExecuteScalar();
            if (result != null)
            {
              _id = (Guid)result;
            }
          }
        }
      }
    }

    #endregion


    public static ContaViewListInfo GetById(Guid id)
    {
      // Passes verTodasAsContas as true, so the matching account is returned without the
      // CanGetObject permission check.
      return Get(FilterParser.Format("Id = '{0}'", id), true);
    }
    
    #region " Data Access "

    private void DataPortal_Fetch(FilterCriteria criteria)
    {
      // List change events are switched off and the read-only lock is lifted so that Add works
      // while loading. Both are restored after the connection closes.
      RaiseListChangedEvents = false;
      IsReadOnly = false;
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
      IsReadOnly = true;
      RaiseListChangedEvents = true;


      // Runs after the lock is restored and reads only the items that passed the permission check.
      ProcessarTotalizadores();
    }

    private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
    {
      string selectFilter = string.Empty;
      if (criteria.Filter != string.Empty)
        selectFilter = " WHERE " + criteria.Filter;

      string selectOrder = string.Empty;
      if (criteria.SortOrder != string.Empty)
        selectOrder = " ORDER BY " + criteria.SortOrder;

      string select = string.Empty;
      // A RowEnd above zero turns on paging. From row 1 a plain TOP is enough; otherwise
      // ROW_NUMBER numbers the rows in the requested order, or by Id when none is given. Example:
      // RowStart 11 and RowEnd 20 return rows 11 to 20, while RowStart 0 and RowEnd 5 take the
      // second branch and return rows 1 to 5.
      if (criteria.RowEnd > 0)
      {
        if (criteria.RowStart == 1)
        {
          select = String.Format("SELECT TOP {0} * FROM dbo.Financeiro_Contas_View{1}{2}", criteria.RowEnd, selectFilter, selectOrder);
        }
        else
        {
          select = String.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_Contas_View{1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", selectOrder != string.Empty ? selectOrder : " ORDER BY Id", selectFilter, criteria.RowStart, criteria.RowEnd);
        }
      }
      else
      {
        // A RowEnd of 0 loads every matching row.
        select = String.Format("SELECT * FROM dbo.Financeiro_Contas_View{0}{1}", selectFilter, selectOrder);
      }

      int rowsRead = 0;
      using (OtmSqlCommand cmd = cn.CreateCommand())
      {
        cmd.CommandType = CommandType.Text;
        cmd.CommandText = select;

        using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
        {
          while (dr.Read())
          {
            // rowsRead counts every row the SQL returns, including rows the permission check
            // drops, so the paging math below follows database rows, not list items.
            rowsRead++;
            Conta result = Conta.Get(cn.ConnectionString, dr);
            // Movement views test CanMovimentacaoObject and other views test CanGetObject. Setting
            // VerTodasAsContas bypasses either check.
            if (criteria.VisualizandoMovimentacao)
            {
              if (Conta.CanMovimentacaoObject(result.Id) || criteria.VerTodasAsContas)
                Add(result);
            }
            else
            {
              if (Conta.CanGetObject(result.Id) || criteria.VerTodasAsContas)
                Add(result);
            }
          }
        }
      }

      // Defaults to the number of items kept. For a page range with distinct ends, a full page
      // keeps that value unless a total was requested, in which case GetCount(filter) runs a
      // second query. A short page means the end of the data was reached, so the total is computed
      // from it. Example: RowStart 11, RowEnd 20 and 4 rows read give 4 + 11 - 1 = 14.
      _totalRowCount = this.Count;
      if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
      {
        if (criteria.RowEnd - criteria.RowStart + 1 == rowsRead)
        {
          if (criteria.RetrieveTotalRowCount)
          {
            _totalRowCount = GetCount(criteria.Filter);
          }
        }
        else
        {
          _totalRowCount = rowsRead + criteria.RowStart - 1;
        }
      }
    }
    #endregion

    #region " Methods "
    
    /// <summary>
    /// Scans the list linearly by Id and throws IndexOutOfRangeException, rather than returning
    /// null, when the Id is missing.
    /// </summary>
    public Conta FindBy(Guid id)
    {
      foreach (Conta item in this)
      {
        if (item.Id == id)
        {
          return item;
        }
      }

      throw new IndexOutOfRangeException("Elemento não encontrado na lista");
    }

    /// <summary>
    /// Implements IReportTotalRowCount so that paging data sources can read the total that
    /// ExecuteFetch set.
    /// </summary>
    public int TotalRowCount
    {
      get { return _totalRowCount; }
    }
    #endregion

    #region " Mensagens "
    
    /// <summary>
    /// Turns any exception from Get into a Mensagem through ExceptionHandlerBlock.CatchGetBlock.
    /// businessObject stays null on failure, so check the Mensagem before using it; the other Try
    /// methods follow the same pattern.
    /// </summary>
    public static OtimizaCoreSF.Mensagem TryGet(string filter, out ContaViewListInfo businessObject, bool verTodasAsContas)
    {
      OtimizaCoreSF.Mensagem m = new OtimizaCoreSF.Mensagem();
      businessObject = null;
      try
      {
        businessObject = Get(filter, verTodasAsContas);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
      }
      return m;
    }

    public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out ContaViewListInfo businessObject)
    {
      OtimizaCoreSF.Mensagem m = new OtimizaCoreSF.Mensagem();
      businessObject = null;
      try
      {
        // Passes visualizandoMovimentacao as false, so rows are kept by CanGetObject.
        businessObject = Get(filter, sortOrder, false);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
      }
      return m;
    }

    public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out ContaViewListInfo businessObject, bool visualizandoMovimentacao)
    {
      OtimizaCoreSF.Mensagem m = new OtimizaCoreSF.Mensagem();
      businessObject = null;
      try
      {
        // The argument order here differs from this method's own signature, and this path does no
        // range validation.
        businessObject = Get(filter, sortOrder, visualizandoMovimentacao, rowStart, rowEnd);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
      }
      return m;
    }

    public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out ContaViewListInfo businessObject)
    {
      OtimizaCoreSF.Mensagem m = new OtimizaCoreSF.Mensagem();
      businessObject = null;
      try
      {
        // Goes through the validating overload, so a bad range or an empty sort order comes back
        // as a Mensagem.
        businessObject = Get(filter, sortOrder, rowStart, rowEnd);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
      }
      return m;
    }

    public static OtimizaCoreSF.Mensagem TryGetCount(out int count)
    {
      OtimizaCoreSF.Mensagem m = new OtimizaCoreSF.Mensagem();
      count = 0;
      try
      {
        count = GetCount();
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
      }
      return m;
    }

    public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
    {
      OtimizaCoreSF.Mensagem m = new OtimizaCoreSF.Mensagem();
      count = 0;
      try
      {
        count = GetCount(filter);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
      }
      return m;
    }

    public static OtimizaCoreSF.Mensagem TryGetById(string filter, out Guid id)
    {
      Mensagem m = new OtimizaCoreSF.Mensagem();
      id = Guid.Empty;
      try
      {
        // id stays Guid.Empty both on failure and when no row matches.
        id = GetId(filter);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
      }
      return m;
    }
    #endregion
    #region " Saldos "

		/// <summary>
		/// Only active accounts count. Each adds to NumeroRegistros and ValorTotal, and also to one
		/// per-type total for Capital, Pagamento, Recebimento or Cobranca; other types reach only
		/// the overall sums. Example: active Capital 100, active Pagamento -30 and inactive
		/// Recebimento 50 give 2 records, a total of 70, Capital 100 and Pagamento -30.
		/// </summary>
		private void ProcessarTotalizadores()
		{
      foreach (var item in this)
      {
        if (item.Ativo)
        {
          _totalizadores.NumeroRegistros++;
          _totalizadores.ValorTotal += item.Saldo;
          if (item.ContaTipo == ContaTipoEnum.Capital)
          {
            _totalizadores.TotalContasCapital += item.Saldo;
          }
          else if (item.ContaTipo == ContaTipoEnum.Pagamento)
          {
            _totalizadores.TotalContasPagamento += item.Saldo;
          }
          else if (item.ContaTipo == ContaTipoEnum.Recebimento)
          {
            _totalizadores.TotalContasRecebimento += item.Saldo;
          }
          else if (item.ContaTipo == ContaTipoEnum.Cobranca)
          {
            _totalizadores.TotalContasCobranca += item.Saldo;
          }
        }
      }
    }
    #endregion
  }
}
