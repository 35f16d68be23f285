/*
 * Reads rows of dbo.Financeiro_GruposGerenciaisDadosAdicionais_View into a read-only CSLA list of
 * GrupoGerencialDadoAdicionalViewChildInfo, with an optional filter, sort order and row range.
 * Every Get overload ends in one DataPortal.Fetch with a FilterCriteria. DataPortal_Fetch opens
 * the connection, and ExecuteFetch builds the SQL, fills the list and works out TotalRowCount,
 * sometimes by calling GetCount. GetId and GetCount run single-value queries through private
 * command objects. The TryGet wrappers catch any exception and report it in a returned Mensagem
 * instead of throwing.
 */
using System;
using Csla;
using Csla.Data;
using CoreLibrary;
using OtimizaCsla;

namespace FinanceiroLibrary.GruposGerenciaisDadosAdicionais
{
    [Serializable()]
    public class GrupoGerencialDadoAdicionalViewListInfo : ReadOnlyListBase<GrupoGerencialDadoAdicionalViewListInfo, GrupoGerencialDadoAdicionalViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        #region FilterCriteria

        [Serializable()]
        private class FilterCriteria
        {
            /// <summary>
            /// Filter is appended as given after WHERE, and SortOrder after ORDER BY; an empty
            /// string drops that clause.
            /// </summary>
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            /// <summary>
            /// RowStart and RowEnd are one-based and inclusive. A RowEnd of 0 or less turns paging
            /// off, so the whole filtered view is returned.
            /// </summary>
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

        #region Propriedades

        int _totalRowCount;

        #endregion

        #region Construtoras

        private GrupoGerencialDadoAdicionalViewListInfo() { /* require use of factory method */ }

        public static GrupoGerencialDadoAdicionalViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        public static GrupoGerencialDadoAdicionalViewListInfo Get(string filter, string sortOrder)
        {
            // Rows 0 to 0 means no paging, and TotalRowCount then equals the number of rows
            // loaded.
            return Get(filter, sortOrder, 0, 0);
        }

        public static GrupoGerencialDadoAdicionalViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // Only the sort order goes through FilterParser.Parse; the filter is passed on
            // unchanged. RetrieveTotalRowCount is always true on this path, so a full page also
            // triggers a count query.
            return DataPortal.Fetch<GrupoGerencialDadoAdicionalViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        public static GrupoGerencialDadoAdicionalViewListInfo GetById(Guid id)
        {
            return GrupoGerencialDadoAdicionalViewListInfo.Get(FilterParser.Format("Id = '{0}'", id.ToString()));
        }

        #endregion

        #region GetId

        public static Guid GetId(string filter)
        {
            // Returns Guid.Empty when no row matches the filter.
            return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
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
                        // Connection failures are rethrown as DatabaseConnectionException, with
                        // the connection attached.
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (OtmSqlCommand cm = cn.CreateCommand())
                    {
                        // There is no ORDER BY, so when several rows match, ExecuteScalar returns
                        // the Id of whichever row the server yields first.
                        string sql = "SELECT Id FROM dbo.Financeiro_GruposGerenciaisDadosAdicionais_View WITH (NOLOCK)";
                        if (_filter != string.Empty) { sql += " WHERE " + _filter; }

                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = sql;

                        object obj = cm.ExecuteScalar();
                        // A null result means no row was found, and _id keeps its Guid.Empty
                        // default.
                        if (obj != null) { _id = (Guid)obj; }
                    }
                }
            }
        }

        #endregion

        #region GetCount

        public static int GetCount(string filter)
        {
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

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
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (OtmSqlCommand cm = cn.CreateCommand())
                    {
                        string sql = "SELECT count(*) FROM dbo.Financeiro_GruposGerenciaisDadosAdicionais_View WITH (NOLOCK)";
                        if (_filter != string.Empty) { sql += " WHERE " + _filter; }

                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = sql;

                        object obj = cm.ExecuteScalar();
                        // On SQL Server, count(*) returns an int, which matches this cast; _count
                        // stays 0 if no value comes back.
                        if (obj != null) { _count = (int)obj; }
                    }
                }
            }
        }

        #endregion

        #region GetSortedList

        public SortedBindingList<GrupoGerencialDadoAdicionalViewChildInfo> GetSortedList()
        {
            // Gives a sorted view over this list; the list's own order is left as it is.
            return new SortedBindingList<GrupoGerencialDadoAdicionalViewChildInfo>(this);
        }

        #endregion

        #region DataAccess

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Change notifications are suppressed while rows are added. IsReadOnly has to be
            // lifted because the read-only base list rejects Add, and both flags are restored once
            // loading ends.
            this.RaiseListChangedEvents = false;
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
            
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            string whereClause = string.Empty;
            if (criteria.Filter != string.Empty) { whereClause = " WHERE " + criteria.Filter; }

            string orderClause = string.Empty;
            if (criteria.SortOrder != string.Empty) { orderClause = " ORDER BY " + criteria.SortOrder; }

            string sql = string.Empty;
            // For example, with rows 1 to 20 the query is TOP 20 with the filter and order. With
            // rows 21 to 40, the ROW_NUMBER form numbers every filtered row and keeps rows 21 to
            // 40.
            if (criteria.RowEnd > 0)
            {
                // A RowStart of 0 with RowEnd above 0 takes the ROW_NUMBER branch, where Row >= 0
                // keeps every row up to RowEnd.
                if (criteria.RowStart == 1)
                {
                    sql = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_GruposGerenciaisDadosAdicionais_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, whereClause, orderClause);
                }
                else
                {
                    // ROW_NUMBER needs an ORDER BY inside OVER, so ORDER BY Id is used when no
                    // sort is given. The WHERE filter sits inside the subquery, so row numbers
                    // count only matching rows. The extra Row column is part of each result row.
                    sql = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_GruposGerenciaisDadosAdicionais_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", orderClause != string.Empty ? orderClause : " ORDER BY Id", whereClause, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                // Unpaged query: every row that passes the filter, in the requested order if one
                // was given.
                sql = string.Format("SELECT * FROM dbo.Financeiro_GruposGerenciaisDadosAdicionais_View WITH (NOLOCK) {0}{1}", whereClause, orderClause);
            }

            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.Text;
                cm.CommandText = sql;

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Each reader row becomes one child through
                        // GrupoGerencialDadoAdicionalViewChildInfo.Get, which reads from the
                        // current reader position.
                        this.Add(GrupoGerencialDadoAdicionalViewChildInfo.Get(dr));
                    }
                }
            }

            // This default stands when there is no paging, or when RowStart equals RowEnd.
            _totalRowCount = this.Count;

            // Example with rows 21 to 40. If 20 rows come back, the page is full, so the real
            // total is read with GetCount using the same filter. If only 12 come back, the last
            // page has been reached, and the total is 12 + 21 - 1 = 32.
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                if (criteria.RowEnd - criteria.RowStart + 1 == this.Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        _totalRowCount = GetCount(criteria.Filter);
                    }
                }
                else
                {
                    _totalRowCount = this.Count + criteria.RowStart - 1;
                }
            }
        }

        #endregion

        #region Object Kind Functions

        public GrupoGerencialDadoAdicionalViewChildInfo FindBy(Guid id)
        {
            // Linear scan in list order; the first child whose Id matches is returned.
            foreach (GrupoGerencialDadoAdicionalViewChildInfo businessObject in this)
            {
                if (businessObject.Id.Equals(id))
                {
                    return businessObject;
                }
            }

            // A missing Id raises ArgumentException rather than returning null.
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #endregion

        #region IReportTotalRowCount Members

        /// <summary>
        /// Filled only by ExecuteFetch; holds the size of the whole filtered result, not just the
        /// loaded page, when paging applies.
        /// </summary>
        public int TotalRowCount
        {
            get
            {
                return _totalRowCount;
            }
        }

        #endregion

        #region Get Methods

        /// <summary>
        /// On any exception businessObject stays null, and CatchGetBlock writes the error into msg.
        /// Callers must check the message rather than catch.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, out GrupoGerencialDadoAdicionalViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = GrupoGerencialDadoAdicionalViewListInfo.Get(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        public static OtimizaCoreSF.Mensagem TryGetByGrupoGerencial(Guid grupoGerencialId, out GrupoGerencialDadoAdicionalViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                // Filters on the view's Id column with the id inserted directly in the text,
                // without FilterParser.Format as GetById uses.
                businessObject = GrupoGerencialDadoAdicionalViewListInfo.Get(string.Format("Id='{0}'", grupoGerencialId));
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out GrupoGerencialDadoAdicionalViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = GrupoGerencialDadoAdicionalViewListInfo.Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        /// <summary>
        /// Same paging rules as Get with a row range, so a full page also runs the count query.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out GrupoGerencialDadoAdicionalViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = GrupoGerencialDadoAdicionalViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }
        public static OtimizaCoreSF.Mensagem TryGetById(Guid id, out GrupoGerencialDadoAdicionalViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                // Still a list, possibly empty, not a single child.
                businessObject = GrupoGerencialDadoAdicionalViewListInfo.GetById(id);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        #endregion

        #region Get Methods

        public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            // count stays 0 when GetCount throws, so 0 alone does not mean no rows matched.
            count = 0;
            try
            {
                count = GetCount(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        #endregion
    }
}
