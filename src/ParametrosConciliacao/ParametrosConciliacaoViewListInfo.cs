/*
 * Loads rows of the dbo.Financeiro_ParametrosConciliacao_View view into a read-only CSLA list,
 * with an optional filter, sort order and row window. Every static Get overload ends in
 * DataPortal.Fetch with a FilterCriteria. That reaches DataPortal_Fetch, which opens a connection
 * and hands it to ExecuteFetch; ExecuteFetch builds the SELECT text, turns each row into a child
 * item and works out TotalRowCount. GetCount and GetId run separate single-value queries through
 * nested CommandBase classes. The Try methods wrap the getters so that an exception is turned into
 * a Mensagem by ExceptionHandlerBlock, and the out value stays null or zero.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Security.Principal;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCsla;
using OtimizaCoreSF;
using CytatorSqlConnection = CoreLibrary.OtmSqlConnection;
using CytatorSqlCommand = CoreLibrary.OtmSqlCommand;

namespace FinanceiroLibrary.ParametrosConciliacao
{
    /// <summary>
    /// Read-only collection of view rows; through IReportTotalRowCount it reports the full size of
    /// a paged result, not just the rows loaded.
    /// </summary>
    [global::System.Serializable]
    public class ParametrosConciliacaoViewListInfo : ReadOnlyListBase<ParametrosConciliacaoViewListInfo, ParametrosConciliacaoViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        /// <summary>
        /// Set only by ExecuteFetch. It holds the loaded count, the database count for the filter,
        /// or a total derived from the row window.
        /// </summary>
        private int _totalRowCount;

        #region Construtores

        /// <summary>
        /// Private, so instances come only from the static getters through the data portal.
        /// </summary>
        private ParametrosConciliacaoViewListInfo()
        {
        }

        #endregion

        #region Busca

        public static ParametrosConciliacaoViewListInfo Get(string filter)
        {
            return Get(filter, String.Empty);
        }

        public static ParametrosConciliacaoViewListInfo Get(string filter, string sortOrder)
        {
            // Row bounds of zero mean no paging, because ExecuteFetch fetches everything when
            // RowEnd is 0.
            return Get(filter, sortOrder, 0, 0);
        }

        public static ParametrosConciliacaoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // The sort text goes through FilterParser.Parse before use, and the total row count is
            // always requested from this entry point.
            return DataPortal.Fetch<ParametrosConciliacaoViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        public static ParametrosConciliacaoViewListInfo GetById(Guid id)
        {
            // Returns a list, not a single item; use FindBy or an index to reach the matching
            // element.
            return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
        }

        public static Guid GetId(string filter)
        {
            // Returns Guid.Empty when the query yields no row. When several rows match,
            // ExecuteScalar takes the Id of the first row returned.
            return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
        }

        public static int GetCount(string filter)
        {
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        public SortedBindingList<ParametrosConciliacaoViewChildInfo> GetSortedList()
        {
            // Gives a sorting view that wraps this list rather than a copied list.
            return new SortedBindingList<ParametrosConciliacaoViewChildInfo>(this);
        }

        #endregion

        #region Data Access

        #region Fetch

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // List events are suppressed and read-only is lifted so Add can fill the list; both
            // are restored once loading ends.
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // A failed Open is rethrown as DatabaseConnectionException carrying the
                    // connection, so callers see the connection context.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }
            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
        {
            string whereClause = string.Empty;
            // The filter text is appended verbatim after WHERE, so it must be a valid SQL
            // predicate over the view's columns.
            if (criteria.Filter != string.Empty)
            {
                whereClause = " WHERE " + criteria.Filter;
            }

            string orderClause = string.Empty;
            if (criteria.SortOrder != string.Empty)
            {
                orderClause = " ORDER BY " + criteria.SortOrder;
            }

            string commandText = string.Empty;
            // A positive RowEnd turns on paging; RowStart and RowEnd are 1-based and inclusive.
            if (criteria.RowEnd > 0)
            {
                // From row 1 a plain TOP RowEnd is enough. Otherwise ROW_NUMBER is taken over the
                // sort order, or over Id when none is given. For example, RowStart 11 and RowEnd
                // 20 keep Row 11 to 20. A RowStart of 0 also takes this branch and returns the
                // first RowEnd rows.
                if (criteria.RowStart == 1)
                    commandText = String.Format("SELECT TOP {0} * FROM dbo.Financeiro_ParametrosConciliacao_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, whereClause, orderClause);
                else
                    commandText = String.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_ParametrosConciliacao_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", (orderClause != string.Empty ? orderClause : " ORDER BY Id"), whereClause, criteria.RowStart, criteria.RowEnd);
            }
            else
            {
                // Without a row window the whole filtered, sorted view is read.
                commandText = String.Format("SELECT * FROM dbo.Financeiro_ParametrosConciliacao_View WITH (NOLOCK) {0}{1}", whereClause, orderClause);
            }

            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                cm.CommandText = commandText;
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Each row is turned into a child item by the child class's Get, reading
                        // from the current reader position.
                        Add(ParametrosConciliacaoViewChildInfo.Get(dr));
                    }
                }
            }

            // By default the total is simply the number of rows loaded. This holds when there is
            // no window or when RowStart equals RowEnd.
            _totalRowCount = Count;
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                // A full page means more rows may exist. For example, window 11 to 20 returning 10
                // rows sends a separate count query when RetrieveTotalRowCount is set; if it is
                // not set, the total stays at the loaded count.
                if (criteria.RowEnd - criteria.RowStart + 1 == Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                        _totalRowCount = GetCount(criteria.Filter);
                }
                else
                {
                    // A short page must be the last one, so the total is derived without another
                    // query. For example, window 11 to 20 returning 4 rows gives 4 + 11 - 1 = 14.
                    _totalRowCount = Count + criteria.RowStart - 1;
                }
            }
        }

        #endregion

        #endregion

        #region Find

        /// <summary>
        /// Linear scan over the loaded items. When nothing matches it throws ArgumentException
        /// instead of returning null.
        /// </summary>
        public ParametrosConciliacaoViewChildInfo FindBy(Guid id)
        {
            foreach (ParametrosConciliacaoViewChildInfo item in this)
            {
                if (item.Id.Equals(id))
                {
                    return item;
                }
            }
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #endregion

        #region IReportTotalRowCount

        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #endregion

        #region Try Methods

        #region TryGet
        
        /// <summary>
        /// On success the returned Mensagem is left as constructed. On any exception,
        /// businessObject stays null and ExceptionHandlerBlock fills the message.
        /// </summary>
        public static Mensagem TryGet(string filter,
               out ParametrosConciliacaoViewListInfo businessObject)
        {
            Mensagem result = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ParametrosConciliacaoViewListInfo.Get(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref result);
            }

            return result;
        }

        public static Mensagem TryGet(string filter, string sortOrder,
               out ParametrosConciliacaoViewListInfo businessObject)
        {
            Mensagem result = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ParametrosConciliacaoViewListInfo.Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref result);
            }

            return result;
        }

        public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd,
               out ParametrosConciliacaoViewListInfo businessObject)
        {
            Mensagem result = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ParametrosConciliacaoViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref result);
            }

            return result;
        }

        public static Mensagem TryGetById(Guid id,
               out ParametrosConciliacaoViewListInfo businessObject)
        {
            Mensagem result = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ParametrosConciliacaoViewListInfo.GetById(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref result);
            }

            return result;
        }
        #endregion

        #region TryGetCount

        /// <summary>
        /// count stays 0 when the query throws, so check the returned Mensagem before trusting a
        /// zero.
        /// </summary>
        public static Mensagem TryGetCount(string filter, out int count)
        {
            Mensagem result = new Mensagem();
            count = 0;
            try
            {
                count = ParametrosConciliacaoViewListInfo.GetCount(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref result);
            }

            return result;
        }

        #endregion

        #region TryGetByGrupoGerencialId

        public static Mensagem TryGetByGrupoGerencialId(Guid grupoGerencialId, out ParametrosConciliacaoViewListInfo businessObject)
        {
            Mensagem result = new Mensagem();
            businessObject = null;
            try
            {
                // The filter is built with String.Format directly, whereas GetById goes through
                // FilterParser.Format.
                businessObject = ParametrosConciliacaoViewListInfo.Get(String.Format("GrupoGerencialId = '{0}'", grupoGerencialId));
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref result);
            }

            return result;
        }

        #endregion

        #endregion

        #region Criteria

        /// <summary>
        /// Serializable so it can travel through the data portal to DataPortal_Fetch; the filter
        /// and sort default to empty, which ExecuteFetch reads as no clause.
        /// </summary>
        [Serializable]
        private class FilterCriteria
        {
            public int RowStart;
            public int RowEnd;
            public bool RetrieveTotalRowCount;
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;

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

        #region Commands

        [Serializable]
        private class GetCountCommand : CommandBase
        {
            /// <summary>
            /// Stays 0 when ExecuteScalar returns null.
            /// </summary>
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

                    using (CytatorSqlCommand cm = cn.CreateCommand())
                    {
                        string commandText = "SELECT count(*) FROM dbo.Financeiro_ParametrosConciliacao_View WITH (NOLOCK)";
                        // Uses the same verbatim WHERE rule as ExecuteFetch, so the count matches
                        // the rows a fetch with this filter would return.
                        if (_filter != string.Empty)
                        {
                            commandText = commandText + " WHERE " + _filter;
                        }
                        cm.CommandType = CommandType.Text;
                        cm.CommandText = commandText;
                        object result = cm.ExecuteScalar();
                        if (result != null)
                        {
                            // The direct int cast relies on SQL Server returning count(*) as int.
                            _count = (int)result;
                        }
                    }
                }
            }
        }

        [Serializable]
        private class GetIdCommand : CommandBase
        {
            private string _filter;

            public Guid Id
            {
                get { return _id; }
            }

            /// <summary>
            /// Keeps Guid.Empty when no row matches, which GetId passes back to the caller.
            /// </summary>
            private Guid _id = Guid.Empty;

            public GetIdCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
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

                    using (CytatorSqlCommand cm = cn.CreateCommand())
                    {
                        string commandText = "SELECT Id FROM dbo.Financeiro_ParametrosConciliacao_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            commandText = commandText + " WHERE " + _filter;
                        }
                        cm.CommandType = CommandType.Text;
                        cm.CommandText = commandText;
                        // ExecuteScalar gives null when the query returns no rows, and the value
                        // of the first column of the first row otherwise.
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
    }
}
