/*
 * Loads a read-only list of rows from the dbo.Financeiro_Perfis_View database view, with an
 * optional filter, sort order and row window. Every Get overload ends in one DataPortal.Fetch,
 * which hands a FilterCriteria to DataPortal_Fetch. DataPortal_Fetch opens a connection and lets
 * ExecuteFetch build the SELECT text, turn each row into a child item and work out TotalRowCount.
 * GetId and GetCount run small command objects through the data portal to get a single scalar
 * value. The TryGet methods wrap these calls so that errors come back in a message object instead
 * of as exceptions.
 */
using OtimizaCoreSF;
using OtimizaCsla;
using System;
using System.Data.SqlClient;
namespace FinanceiroLibrary.Security.Perfis
{
    [Serializable()]
    public class PerfilViewListInfo : Csla.ReadOnlyListBase<PerfilViewListInfo, PerfilViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        #region Propriedades

        /// <summary>
        /// Set only in ExecuteFetch. It equals the number of rows read unless a row window was
        /// asked for, in which case it holds the queried or derived count of all matching rows.
        /// </summary>
        private int _totalRowCount;
        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #endregion

        #region Construtores
        /// <summary>
        /// Private, so instances come only from the static Get methods through the data portal.
        /// </summary>
        private PerfilViewListInfo()
        { /* Require use of factory methods */ }
        #endregion

        #region Métodos

        public static PerfilViewListInfo Get(string filter)
        {
            // An empty sort order means ExecuteFetch adds no ORDER BY clause.
            return Get(filter, string.Empty);
        }

        public static PerfilViewListInfo Get(string filter, string sortOrder)
        {
            // Row bounds of 0 make ExecuteFetch skip paging and return every matching row.
            return Get(filter, sortOrder, 0, 0);
        }

        public static PerfilViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // The sort text passes through FilterParser.Parse before it is stored in the criteria.
            // The final true asks ExecuteFetch to query the real total when a fetched window comes
            // back full.
            return Csla.DataPortal.Fetch<PerfilViewListInfo>(
                                                              new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        public static PerfilViewListInfo GetById(Guid id)
        {
            // The Guid is formatted into a quoted equality filter. The result is still a list, and
            // a missing id gives an empty list rather than an exception.
            return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
        }

        public static Guid GetId(string filter)
        {
            // Returns Guid.Empty when the query yields no row. With several matching rows, only
            // the first Id the server returns is used.
            return Csla.DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
        }

        public static int GetCount(string filter)
        {
            // Counts every row of the view that matches the filter, ignoring any paging.
            return Csla.DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        public Csla.SortedBindingList<PerfilViewChildInfo> GetSortedList()
        {
            // Gives a sortable binding view over the items of this list.
            return new Csla.SortedBindingList<PerfilViewChildInfo>(this);
        }
        #endregion

        #region  Implementação do IOtmBusinessObject

        #region Data Access

        /// <summary>
        /// Serializable because the data portal carries criteria objects to DataPortal_Fetch.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            public int RowStart;
            public int RowEnd;
            /// <summary>
            /// Consulted only when the fetched window is full. Every Get overload passes true.
            /// </summary>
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

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Turns off change notification and lifts read-only so that Add can be called while
            // loading. Both settings are restored after ExecuteFetch returns.
            RaiseListChangedEvents = false;
            IsReadOnly = false;
            using (var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // Wraps any failure to open in a connection exception that carries the
                    // SqlConnection.
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, FilterCriteria criteria)
        {
            string filter = string.Empty;
            // The filter and sort texts are used exactly as given, with only the WHERE or ORDER BY
            // keyword prepended. An empty string leaves the clause out.
            if (criteria.Filter != string.Empty)
            { filter = " WHERE " + criteria.Filter; }

            string sortOrder = string.Empty;
            if (criteria.SortOrder != string.Empty)
            { sortOrder = " ORDER BY " + criteria.SortOrder; }
            string commandText = string.Empty;
            // Paging applies only when RowEnd is positive. A start of 1 uses a plain TOP. Any
            // other start numbers the rows with ROW_NUMBER in the requested order, or by Id when
            // no order is given, and keeps rows RowStart through RowEnd. For example, RowStart 21
            // and RowEnd 40 return the rows numbered 21 to 40.
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                    commandText = string.Format(@"SELECT TOP {0} * FROM dbo.Financeiro_Perfis_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filter, sortOrder);
                else
                    commandText = string.Format(@"SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_Perfis_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sortOrder != string.Empty ? sortOrder : " ORDER BY Id", filter, criteria.RowStart, criteria.RowEnd);
            }
            else
            {
                // Without a positive RowEnd, all matching rows are read, in the given order if
                // there is one.
                commandText = string.Format(@"SELECT * FROM dbo.Financeiro_Perfis_View WITH (NOLOCK) {0}{1}", filter, sortOrder);
            }

            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.Text;
                cm.CommandText = commandText;

                using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
                {
                    // Each reader row becomes one child item through PerfilViewChildInfo.Get.
                    while (dr.Read())
                        Add(PerfilViewChildInfo.Get(dr));
                }
            }

            // The default total is the number of rows read; the block below adjusts it when a
            // window was requested.
            _totalRowCount = Count;

            // Example with window 21–40: if 20 rows were read, the page is full and the real total
            // is queried with GetCount. If only 7 rows were read, this is the last page and the
            // total becomes 7 + 21 - 1 = 27. A window whose start equals its end, or with a bound
            // of 0, keeps the value Count.
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                if ((criteria.RowEnd - criteria.RowStart) + 1 == Count)
                {
                    if (criteria.RetrieveTotalRowCount == true)
                        _totalRowCount = GetCount(criteria.Filter);
                }
                else
                    _totalRowCount = Count + criteria.RowStart - 1;
            }
        }

        #region Busca

        /// <summary>
        /// Searches the items one by one by Id. A missing id throws ArgumentException rather than
        /// returning null.
        /// </summary>
        public PerfilViewChildInfo FindBy(Guid id)
        {
            foreach (PerfilViewChildInfo item in this)
                if (item.Id.Equals(id))
                    return item;
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #endregion


        #region Get Id Command
        [Serializable()]
        private class GetIdCommand : Csla.CommandBase
        {

            /// <summary>
            /// Stays Guid.Empty when the query returns no row.
            /// </summary>
            private Guid _id = Guid.Empty;

            public Guid Id
            {
                get { return _id; }
            }

            private string _filter;

            public GetIdCommand(string filter)
            {
                this._filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (var cm = cn.CreateCommand())
                    {
                        string commandText = @"SELECT Id FROM dbo.Financeiro_Perfis_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        { commandText = commandText + " WHERE " + this._filter; }

                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = commandText;
                        // ExecuteScalar gives the first column of the first row, or null when
                        // there is no row.
                        object id = cm.ExecuteScalar();
                        if (id != null)
                        {
                            this._id = (Guid)id;
                        }
                    }
                }
            }
        }
        #endregion

        #region Get Count Command
        [Serializable()]
        private class GetCountCommand : Csla.CommandBase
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
                using (var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (var cm = cn.CreateCommand())
                    {
                        // count(*) always yields one row, so a filter with no matches sets _count
                        // to 0.
                        string commandText = @"SELECT count(*) FROM dbo.Financeiro_Perfis_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        { commandText = commandText + " WHERE " + _filter; }

                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = commandText;
                        object count = cm.ExecuteScalar();
                        if (count != null)
                        {
                            // SQL Server returns count(*) as int, which matches this unboxing
                            // cast.
                            _count = (int)count;
                        }
                    }
                }
            }
        }
        #endregion

        #endregion

        #region TryMethods

        public static OtimizaCoreSF.Mensagem TryGet(string filter, out PerfilViewListInfo businessObject)
        {
            // Exceptions from the fetch are not rethrown. CatchGetBlock records them in msg and
            // businessObject stays null, so the returned message must be checked before the out
            // value is used.
            var msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out PerfilViewListInfo businessObject)
        {
            var msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out PerfilViewListInfo businessObject)
        {
            var msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        public static OtimizaCoreSF.Mensagem TryGetById(Guid id, out PerfilViewListInfo businessObject)
        {
            var msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = GetById(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
        {
            var msg = new Mensagem();
            // On failure the out count stays 0, and the error is reported only through the
            // returned message.
            count = 0;
            try
            {
                count = GetCount(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        #endregion

        #endregion      
    }
}
