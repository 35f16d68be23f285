/*
 * Loads read-only lists of rows from the dbo.Financeiro_Versoes_View view through the CSLA data
 * portal, with an optional filter, sort and row-window paging. Every static Get overload ends in
 * DataPortal.Fetch with a FilterCriteria, which the portal passes to DataPortal_Fetch. That method
 * opens a connection, and ExecuteFetch builds the SELECT text, adds one VersaoViewChildInfo per
 * row and sets the total row count. Lookups of a single Id or a row count run as CommandBase
 * objects through DataPortal.Execute. The Try methods wrap the getters and turn any exception into
 * a Mensagem through ExceptionHandlerBlock instead of throwing.
 */
using System;
using System.Linq;
using CoreLibrary;
using Csla;
using Csla.Data;
using System.Data;
using OtimizaCoreSF;
using OtimizaCsla;

namespace FinanceiroLibrary.Versoes
{
    [Serializable()]
    public class VersaoViewListInfo : ReadOnlyListBase<VersaoViewListInfo, VersaoViewChildInfo>, Csla.Core.IReportTotalRowCount
    {

        #region Factory Methods

        /// <summary>
        /// Private so that instances come only from the data portal through the static getters.
        /// </summary>
        private VersaoViewListInfo()
        { /* require use of factory methods */ }

        /// <summary>
        /// Fetches every matching row with no paging, passing an empty sort string on.
        /// </summary>
        public static VersaoViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        public static VersaoViewListInfo Get(string filter, string sortOrder)
        {
            return Get(filter, sortOrder, 0, 0);
        }

        /// <summary>
        /// Always passes RetrieveTotalRowCount as true, so a full page makes ExecuteFetch run an
        /// extra count query. A rowEnd of 0 turns paging off, and sortOrder goes through
        /// FilterParser.Parse before it reaches the criteria.
        /// </summary>
        public static VersaoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            return DataPortal.Fetch<VersaoViewListInfo>(new FilterCriteria(filter, OtimizaCsla.FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        /// <summary>
        /// Returns a list, not a single item, and the list is empty when no row has that Id.
        /// </summary>
        public static VersaoViewListInfo GetById(Guid id)
        {
            return VersaoViewListInfo.Get(FilterParser.Format("Id = '{0}'", id.ToString()));
        }

        /// <summary>
        /// Returns Guid.Empty when the filter matches no row. When several rows match, it returns
        /// the Id of whichever row the server sends first.
        /// </summary>
        public static Guid GetId(string filter)
        {
            return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
        }

        public static int GetCount(string filter)
        {
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        #region Command Objects

        /// <summary>
        /// Serializable so the data portal can carry it to DataPortal_Fetch. Filter and SortOrder
        /// are put into the SQL text as they are, and ExecuteFetch adds the WHERE and ORDER BY
        /// keywords.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            /// <summary>
            /// RowStart and RowEnd form a 1-based inclusive row window, and a RowEnd of 0 turns
            /// paging off.
            /// </summary>
            public int RowStart = 0;
            public int RowEnd = 0;
            public bool RetrieveTotalRowCount = false;

            public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount)
            {
                this.Filter = filter;
                this.SortOrder = sortOrder;
                this.RowStart = rowStart;
                this.RowEnd = rowEnd;
                this.RetrieveTotalRowCount = retrieveTotalRowCount;
            }
        }

        [Serializable()]
        private class GetIdCommand : CommandBase
        {
            private string _filter;
            private Guid _id = Guid.Empty;

            public Guid Id
            {
                get { return _id; }
            }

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
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (OtmSqlCommand cmd = cn.CreateCommand())
                    {
                        string sqlCommand = "SELECT Id FROM dbo.Financeiro_Versoes_View WITH (NOLOCK)";

                        // An empty filter queries the whole view.
                        if (_filter != string.Empty)
                            sqlCommand = sqlCommand + " WHERE " + _filter;

                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = sqlCommand;

                        // ExecuteScalar returns the first column of the first row, or null when
                        // there are no rows, which leaves _id at Guid.Empty.
                        object result = cmd.ExecuteScalar();
                        if (result != null)
                            _id = (Guid)result;
                    }
                }
            }
        }

        [Serializable()]
        private class GetCountCommand : CommandBase
        {
            private string _filter = string.Empty;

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

                    using (OtmSqlCommand cmd = cn.CreateCommand())
                    {
                        string sqlCommand = "SELECT count(*) FROM dbo.Financeiro_Versoes_View WITH (NOLOCK)";

                        if (_filter != string.Empty)
                            sqlCommand = sqlCommand + " WHERE " + _filter;

                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = sqlCommand;

                        // A count(*) with no GROUP BY always yields one int row, so the cast
                        // unboxes it directly.
                        object result = cmd.ExecuteScalar();
                        if (result != null)
                            _count = (int)result;
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Wraps this list in a sorted view, and the order of the list itself stays unchanged.
        /// </summary>
        public Csla.SortedBindingList<VersaoViewChildInfo> GetSortedList()
        {
            return new Csla.SortedBindingList<VersaoViewChildInfo>(this);
        }

        #endregion

        #region Data Access

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // ReadOnlyListBase refuses Add while IsReadOnly is true, so both flags are lowered for
            // the load and restored afterwards. Lowering RaiseListChangedEvents also stops a
            // ListChanged event from firing for each added row.
            this.RaiseListChangedEvents = false;
            this.IsReadOnly = false;

            using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreDatabase.PrincipalConnections))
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

            this.IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, FilterCriteria criteria)
        {
            string whereClause = string.Empty;
            if (criteria.Filter != string.Empty)
                whereClause = " WHERE " + criteria.Filter;
            string orderBy = string.Empty;
            if (criteria.SortOrder != string.Empty)
                orderBy = " ORDER BY " + criteria.SortOrder;

            string query = string.Empty;
            // A RowEnd above 0 turns paging on. With a RowStart of 1, TOP RowEnd with the caller's
            // WHERE and ORDER BY is enough, for example 1..20 gives SELECT TOP 20. For any other
            // start, ROW_NUMBER numbers the filtered rows in sort order and keeps only those with
            // Row between RowStart and RowEnd, for example 11..20 returns rows 11 to 20. With no
            // sort, ORDER BY (SELECT NULL) is used because ROW_NUMBER needs an ORDER BY inside
            // OVER, and the server then decides the numbering order.
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                    query = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_Versoes_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, whereClause, orderBy);
                else
                    query = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_Versoes_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", orderBy != string.Empty ? orderBy : " ORDER BY (SELECT NULL)", whereClause, criteria.RowStart, criteria.RowEnd);
            }
            else
            {
                // A RowEnd of 0 or less loads all matching rows in a single query.
                query = string.Format("SELECT * FROM dbo.Financeiro_Versoes_View WITH (NOLOCK) {0}{1}", whereClause, orderBy);
            }

            using (CoreLibrary.OtmSqlCommand cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = query;

                // VersaoViewChildInfo.Get reads the reader's current row, so it must be called
                // only after Read returns true.
                using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    while (dr.Read())
                        this.Add(VersaoViewChildInfo.Get(dr));
                }
            }

            // By default the total is the number of rows loaded. That value is kept when paging is
            // off or when RowStart equals RowEnd.
            _totalRowCount = this.Count;
            if ((criteria.RowStart > 0) && (criteria.RowEnd > 0) &&
                (criteria.RowStart != criteria.RowEnd))
            {
                // A full page means more rows may follow, so finding the true total needs a count
                // query. For example, a 11..20 window that returns 10 rows calls GetCount(filter).
                // A short page means the end was reached, so 4 rows from 11..20 give 4 + (11 - 1)
                // = 14.
                if (((criteria.RowEnd - criteria.RowStart) + 1) == this.Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                        _totalRowCount = GetCount(criteria.Filter);
                }
                else
                {
                    _totalRowCount = this.Count + (criteria.RowStart - 1);
                }
            }
        }

        #endregion

        #region Find methods

        /// <summary>
        /// Scans the list one item at a time by Id and throws ArgumentException, rather than
        /// returning null, when no item has that Id.
        /// </summary>
        public VersaoViewChildInfo FindBy(Guid id)
        {
            foreach (VersaoViewChildInfo item in this)
            {
                if (item.Id.Equals(id))
                {
                    return item;
                }
            }
            throw new System.ArgumentException("Elemento não encontrado na lista");
        }

        #endregion

        #region IReportRowCount

        /// <summary>
        /// Set only by ExecuteFetch and exposed as TotalRowCount for IReportTotalRowCount.
        /// </summary>
        int _totalRowCount = 0;

        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #endregion

        #region Try Methods

        /// <summary>
        /// Every TryGet overload works the same way. On success it returns true with the list. On
        /// any exception it returns false, leaves businessObject null and lets CatchGetBlock fill
        /// mensagem.
        /// </summary>
        public static bool TryGet(string filter, out VersaoViewListInfo businessObject, out Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;

            try
            {
                businessObject = VersaoViewListInfo.Get(filter);
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryGet(string filter, string sortOrder, out VersaoViewListInfo businessObject, out Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;

            try
            {
                businessObject = VersaoViewListInfo.Get(filter, sortOrder);
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out VersaoViewListInfo businessObject, out Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;

            try
            {
                businessObject = VersaoViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryGetById(Guid id, out VersaoViewListInfo businessObject, out Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;

            try
            {
                businessObject = VersaoViewListInfo.GetById(id);
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        /// <summary>
        /// count stays 0 when the query fails.
        /// </summary>
        public static bool TryGetCount(string filter, out int count, out Mensagem mensagem)
        {
            mensagem = null;
            count = 0;

            try
            {
                count = VersaoViewListInfo.GetCount(filter);
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        /// <summary>
        /// Unlike the other Try methods, this returns no bool. It always returns a Mensagem, a new
        /// one that CatchGetBlock may update, and businessObject stays null on failure. It finds
        /// the highest version by sorting the four version parts in descending order and taking the
        /// 1..1 window. That window goes down the TOP 1 path and leaves TotalRowCount equal to the
        /// number of rows loaded.
        /// </summary>
        public static Mensagem TryGetUltimaVersao(out VersaoViewListInfo businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = VersaoViewListInfo.Get(string.Empty, "MajorVersion DESC, MinorVersion DESC, BuildNumber DESC, RevisionVersion DESC", 1, 1);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        #endregion
    }
}
