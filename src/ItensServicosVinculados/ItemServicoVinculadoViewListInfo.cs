/*
 * Reads rows of dbo.Servicos_ItensServicosVinculados_View into a read-only list of
 * ItemServicoVinculado, with an optional filter, sort order and row-range paging. Every Get
 * overload funnels into one FilterCriteria sent through DataPortal. DataPortal_Fetch opens the
 * connection, and ExecuteFetch builds a text SQL query from the criteria, fills the list and works
 * out TotalRowCount. The nested GetCountCommand and GetIdCommand run scalar queries over the same
 * view with the same filter text. The Try methods wrap the getters and report failures as a
 * Mensagem instead of throwing.
 */
using System;
using System.Data;
using Csla;
using Csla.Core;
using Csla.Data;
using OtimizaCsla;
using OtimizaCoreSF;
using Otimiza;
using Mensagens;
using CoreLibrary;
using PrincipalLibrary;

namespace FinanceiroLibrary.ItensServicosVinculados
{
    [Serializable()]
    public class ItemServicoVinculadoViewListInfo : ReadOnlyListBase<ItemServicoVinculadoViewListInfo, ItemServicoVinculado>, IReportTotalRowCount
    {
        #region Business Methods
        /// <summary>
        /// Holds the total number of rows matching the filter as far as the fetch can work it out;
        /// with paging it can exceed Count. Only ExecuteFetch sets it.
        /// </summary>
        private int _totalRowCount = 0;

        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }
        #endregion

        #region Factory Methods

        private ItemServicoVinculadoViewListInfo() { /* require use of factory methods */ }

        #region Factory Methods

        public static ItemServicoVinculadoViewListInfo Get(string filter)
        {
            // Passes an empty sort order and a row range of 0 to 0, so ExecuteFetch runs an
            // unpaged SELECT and TotalRowCount ends up equal to Count.
            return Get(filter, string.Empty);
        }

        public static ItemServicoVinculadoViewListInfo Get(string filter, string sortOrder)
        {
            return Get(filter, sortOrder, 0, 0);
        }

        public static ItemServicoVinculadoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // RetrieveTotalRowCount is always true from here, so a full page of results triggers
            // an extra count query in ExecuteFetch.
            return DataPortal.Fetch<ItemServicoVinculadoViewListInfo>(new FilterCriteria(filter, sortOrder, rowStart, rowEnd, true));
        }

        public static ItemServicoVinculadoViewListInfo GetById(Guid id)
        {
            // The Id filter is built through FilterParser.Format. The result is still a list, and
            // it is empty when no row matches.
            return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
        }

        public static Guid GetId(string filter)
        {
            // Runs GetIdCommand through DataPortal and reads its Id afterward; Guid.Empty means
            // the query returned no row.
            return DataPortal.Execute<GetIdCommand>(new GetIdCommand (filter)).Id;
        }

        public static int GetCount(string filter)
        {
            // Runs GetCountCommand through DataPortal. ExecuteFetch also calls this to get the
            // unpaged total.
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        #endregion

        /// <summary>
        /// Escopo: Encapsula a classe genérica SortedBindingList
        /// </summary>
        public SortedBindingList<ItemServicoVinculado> GetSortedList()
        {
            // SortedBindingList gives a sortable view over this list for binding, without
            // reordering the list itself.
            return new SortedBindingList<ItemServicoVinculado>(this);
        }

        #endregion

        #region Data Access

        [Serializable()]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            public int RowStart = 0;
            /// <summary>
            /// RowStart and RowEnd are 1-based inclusive row numbers, matching ROW_NUMBER in
            /// ExecuteFetch. A RowEnd of 0 turns paging off.
            /// </summary>
            public int RowEnd = 0;
            public bool RetrieveTotalRowCount = false;

            public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount)
            {
                Filter = filter;
                SortOrder = sortOrder;
                RowStart = rowStart;
                RowEnd = rowEnd;
                RetrieveTotalRowCount = retrieveTotalRowCount;
            }
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            this.RaiseListChangedEvents = false;
            // ReadOnlyListBase refuses Add while IsReadOnly is true, so the flag is lifted for the
            // fetch and set again once the rows are loaded.
            this.IsReadOnly = false;
            using (OtmSqlConnection cn = new OtmSqlConnection(Database.PrincipalConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // A failure to open is rethrown as DatabaseConnectionException built with the
                    // underlying SqlConnection, so it can be told apart from query errors.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                this.ExecuteFetch(cn, criteria);
            }
            this.IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            string whereClause = string.Empty;

            // Filter and SortOrder are SQL fragments placed as-is after WHERE and ORDER BY; an
            // empty string drops the clause.
            if (criteria.Filter != string.Empty)
            {
                whereClause = " WHERE " + criteria.Filter;
            }

            string orderByClause = string.Empty;

            if (criteria.SortOrder != string.Empty)
            {
                orderByClause = " ORDER BY " + criteria.SortOrder;
            }

            string sqlCommand = string.Empty;

            // A RowEnd above zero turns paging on. A RowEnd of 0, the default from the shorter Get
            // overloads, returns every matching row.
            if (criteria.RowEnd > 0)
            {
                // A range starting at row 1 needs only TOP RowEnd with the normal filter and
                // order; rows 1 to 10 become SELECT TOP 10.
                if (criteria.RowStart == 1)
                {
                    sqlCommand = string.Format("SELECT TOP {0} * FROM dbo.Servicos_ItensServicosVinculados_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, whereClause, orderByClause);
                }
                else
                {
                    // Any other start numbers the filtered rows with ROW_NUMBER over the sort
                    // order, or over Id when none is given, and keeps rows RowStart through
                    // RowEnd. For rows 21 to 30 that is Row >= 21 AND Row <= 30. A RowStart of 0
                    // also lands here and returns rows 1 to RowEnd.
                    sqlCommand = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Servicos_ItensServicosVinculados_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", orderByClause != string.Empty ? orderByClause : " ORDER BY Id", whereClause, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                sqlCommand = string.Format("SELECT * FROM dbo.Servicos_ItensServicosVinculados_View WITH (NOLOCK) {0}{1}", whereClause, orderByClause);
            }

            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.Text;
                cm.CommandText = sqlCommand;

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Each row becomes one child through ItemServicoVinculado.Get, and the
                        // list keeps the query's order.
                        this.Add(ItemServicoVinculado.Get(cn.ConnectionString, dr));
                    }
                }
            }
            // Starts as the number of rows loaded. This stays the total when paging was off or the
            // range had the same start and end.
            _totalRowCount = this.Count;

            // The total is adjusted only when RowStart and RowEnd are both set and differ.
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                // A full page means more rows may follow; for rows 11 to 20 with ten rows
                // returned, the total comes from a separate GetCount over the same filter.
                if (((criteria.RowEnd - criteria.RowStart) + 1) == this.Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        _totalRowCount = ItemServicoVinculadoViewListInfo.GetCount(criteria.Filter);
                    }
                }
                else
                {
                    // A short page means the range ran past the last row. With RowStart 11 and 4
                    // rows returned, the total is 4 + 11 - 1 = 14.
                    _totalRowCount = this.Count + criteria.RowStart - 1;
                }
            }
        }
        #endregion

        #region Nested Levels
        #endregion

        #region Class Methods

        public ItemServicoVinculado FindBy(Guid id)
        {
            // Linear scan in list order; the first matching Id wins, and no match throws
            // ArgumentException instead of returning null.
            foreach (ItemServicoVinculado item in this)
            {
                if (item.Id.Equals(id))
                {
                    return item;
                }
            }
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #endregion

        #region Exception Handlers

        public static Mensagem TryGet(string filter, out ItemServicoVinculadoViewListInfo businessObject)
        {
            // m starts as an empty Mensagem. If an exception occurs, CatchGetBlock fills it by ref
            // and the out list stays null.
            Mensagem m = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ItemServicoVinculadoViewListInfo.Get(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
            }
            return m;
        }

        public static Mensagem TryGet(string filter, string sortOrder, out ItemServicoVinculadoViewListInfo businessObject)
        {
            Mensagem m = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ItemServicoVinculadoViewListInfo.Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
            }
            return m;
        }

        public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out ItemServicoVinculadoViewListInfo businessObject)
        {
            Mensagem m = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ItemServicoVinculadoViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
            }
            return m;
        }

        public static Mensagem TryGetById(Guid id, out ItemServicoVinculadoViewListInfo businessObject)
        {
            Mensagem m = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ItemServicoVinculadoViewListInfo.GetById(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
            }
            return m;
        }

        public static Mensagem TryGetCount(string filter, out int count)
        {
            Mensagem m = new Mensagem();
            count = 0;
            try
            {
                // count stays 0 whenever GetCount throws.
                count = ItemServicoVinculadoViewListInfo.GetCount(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
            }
            return m;
        }
        #endregion
               
        /// <summary>
        /// Counts the view rows matching the filter inside DataPortal_Execute on its own
        /// connection; the caller reads Count from the command that DataPortal.Execute returns.
        /// </summary>
        [Serializable()]
        private class GetCountCommand : CommandBase
        {
            string _filter = string.Empty;

            private int _count = 0;
            public int Count
            {
                get { return _count; }
            }

            public GetCountCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (OtmSqlConnection cn = new OtmSqlConnection(Database.PrincipalConnection))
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
                        // There is no ORDER BY or paging here, so the count covers every filtered
                        // row regardless of any page being shown.
                        string sqlText = "SELECT count(*) FROM dbo.Servicos_ItensServicosVinculados_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            sqlText = sqlText + " WHERE " + _filter;
                        }

                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = sqlText;
                        object result = cm.ExecuteScalar();

                        if (result != null)
                        {
                            // SQL COUNT(*) returns an int, so the unboxing matches; a null result
                            // leaves Count at 0.
                            _count = (int)result;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the Id column of the view for the filter. ExecuteScalar yields only the first
        /// column of the first row, so with several matches the Id of whichever row comes back
        /// first is used, since no order is applied.
        /// </summary>
        [Serializable()]
        private class GetIdCommand : CommandBase
        {
            string _filter;

            private Guid _id = Guid.Empty;
            public Guid Id
            {
                get  { return _id; }
            }

            public GetIdCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (OtmSqlConnection cn = new OtmSqlConnection(Database.PrincipalConnection))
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
                        string sqlText = "SELECT Id FROM dbo.Servicos_ItensServicosVinculados_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            sqlText = sqlText + " WHERE " + _filter;
                        }

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = sqlText;
                        object result = cm.ExecuteScalar();

                        if (result != null)
                        {
                            // _id stays Guid.Empty when no row comes back.
                            _id = (Guid)result;
                        }
                    }
                }
            }
        }
    }
}
