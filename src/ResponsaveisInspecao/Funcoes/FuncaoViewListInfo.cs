/*
 * Loads a read-only list of rows from dbo.Principal_Funcoes_View, each wrapped by
 * FuncaoViewChildInfo.Get. Static Get overloads feed a FilterCriteria to DataPortal.Fetch, which
 * opens a connection and hands it to ExecuteFetch. ExecuteFetch builds SELECT text from the raw
 * filter and sort strings, with optional row-range paging. After paging it works out
 * TotalRowCount, sometimes by running GetCountCommand for a separate count query. TryGet wrappers
 * catch exceptions and report them through a Mensagem object instead of throwing. Instance helpers
 * then search the loaded items by name.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Csla;
using Csla.Data;
using OtimizaCsla;

namespace FinanceiroLibrary.ResponsaveisInspecao.Funcoes
{
    /// <summary>
    /// Read-only list; it reports TotalRowCount so paged callers can tell how many rows match
    /// beyond the loaded page.
    /// </summary>
    [Serializable()]
    public class FuncaoViewListInfo : ReadOnlyListBase<FuncaoViewListInfo, FuncaoViewChildInfo>, Csla.Core.IReportTotalRowCount
    {

        #region Business Methods

        /// <summary>
        /// Set only by ExecuteFetch. It is either the number of loaded rows or a larger total
        /// inferred or queried for paging.
        /// </summary>
        int _totalRowCount = 0;

        #endregion

        #region Factory Methods

        private FuncaoViewListInfo()
        { /* require use of factory methods */ }

        /// <summary>
        /// Shorter overloads chain down to the four-argument Get. Empty sort and rowStart = rowEnd
        /// = 0 mean no ordering and no paging.
        /// </summary>
        public static FuncaoViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        public static FuncaoViewListInfo Get(string filter, string sortOrder)
        {
            return Get(filter, sortOrder, 0, 0);
        }

        /// <summary>
        /// The filter is used as given, while sortOrder goes through FilterParser.Parse.
        /// RetrieveTotalRowCount is always passed as true, so a full page triggers the count query.
        /// </summary>
        public static FuncaoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            return DataPortal.Fetch<FuncaoViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        public static FuncaoViewListInfo GetByPrincipal_UnidadeOrganizacionalId(Guid principal_UnidadeOrganizacionalId)
        {
            // The Guid becomes an equality condition on Principal_UnidadeOrganizacionalId and is
            // loaded without sorting or paging.
            return Get(FilterParser.Format("Principal_UnidadeOrganizacionalId = '{0}'", principal_UnidadeOrganizacionalId.ToString()));
        }

        public static System.Guid GetPrincipal_UnidadeOrganizacionalId(string filter)
        {
            // Returns the id from the first matching row, or Guid.Empty when no row matches.
            return DataPortal.Execute<GetPrincipal_UnidadeOrganizacionalIdCommand>(new GetPrincipal_UnidadeOrganizacionalIdCommand(filter)).Principal_UnidadeOrganizacionalId;
        }

        public static int GetCount(string filter)
        {
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        /// <summary>
        /// Carries the fetch parameters through the data portal; it is serializable for that
        /// reason.
        /// </summary>
        [Serializable]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            public bool RetrieveTotalRowCount;
            public int RowStart;
            public int RowEnd;

            public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount)
            {
                Filter = filter;
                SortOrder = sortOrder;
                RowStart = rowStart;
                RowEnd = rowEnd;
                RetrieveTotalRowCount = retrieveTotalRowCount;
            }
        }

        /// <summary>
        /// Wraps this list for sorting instead of copying its items.
        /// </summary>
        public SortedBindingList<FuncaoViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<FuncaoViewChildInfo>(this);
        }

        #endregion

        #region Data Access
        /// <summary>
        /// Lifts read-only mode and list-change events while rows are added, then restores both
        /// after ExecuteFetch returns.
        /// </summary>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (var ctx = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
            {
                try
                {
                    ctx.Open();
                }
                catch (Exception ex)
                {
                    // Connection failures are rethrown as DatabaseConnectionException with the
                    // original exception attached; query errors later are not wrapped.
                    throw new DatabaseConnectionException(ctx.SqlConnection, ex);
                }

                ExecuteFetch(ctx, criteria);
            }
            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// The filter and sort strings are placed in the SQL text without parameters; a non-empty
        /// value adds its WHERE or ORDER BY keyword.
        /// </summary>
        private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, FilterCriteria criteria)
        {
            string where = string.Empty;
            if (criteria.Filter != string.Empty)
            {
                where = " WHERE " + criteria.Filter;
            }
            string sortOrder = string.Empty;
            if (criteria.SortOrder != string.Empty)
            {
                sortOrder = " ORDER BY " + criteria.SortOrder;
            }

            string SQL = string.Empty;

            // RowEnd = 0 disables paging. RowStart = 1 needs only TOP RowEnd; any other start uses
            // ROW_NUMBER.
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                {
                    SQL = string.Format("SELECT TOP {0} * FROM dbo.Principal_Funcoes_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, where, sortOrder);
                }
                else
                {
                    // ROW_NUMBER requires an ORDER BY in OVER, hence the "(SELECT NULL)" fallback.
                    // Example: RowStart 11 and RowEnd 20 keep rows numbered 11 to 20, in Row
                    // order.
                    SQL = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Principal_Funcoes_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
                            sortOrder != string.Empty ? sortOrder : " ORDER BY (SELECT NULL)",
                            where,
                            criteria.RowStart,
                            criteria.RowEnd);
                }
            }
            else
            {
                SQL = string.Format("SELECT * FROM dbo.Principal_Funcoes_View WITH (NOLOCK) {0}{1}",
                        where,
                        sortOrder);
            }


            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = SQL;
                using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    // Every reader row becomes one child through FuncaoViewChildInfo.Get.
                    while (dr.Read())
                        this.Add(FuncaoViewChildInfo.Get(dr));
                }
            }

            // Default total: the rows actually loaded, which is correct when no paging applies.
            _totalRowCount = this.Count;

            // Only for a range with RowStart > 0 and RowStart != RowEnd. A full page (11..20
            // returning 10 rows) may have more rows after it, so the count is queried. A short
            // page (7 rows) must be the last one, so the total is inferred as 7 + 11 − 1 = 17.
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
                if (criteria.RowEnd - criteria.RowStart + 1 == this.Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                        _totalRowCount = GetCount(criteria.Filter);
                }
                else
                    _totalRowCount = this.Count + criteria.RowStart - 1;
        }

        /// <summary>
        /// Exact, case-sensitive match on Nome. Unlike ObterIdPorNome, it throws ArgumentException
        /// when no item matches.
        /// </summary>
        public FuncaoViewChildInfo FindBy(string nome)
        {
            foreach (FuncaoViewChildInfo item in this)
            {
                if (item.Nome.Equals(nome))
                {
                    return item;
                }
            }
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        /// <summary>
        /// Counts the view rows matching the same filter text on its own connection. GetCount and
        /// the paging logic use it.
        /// </summary>
        [Serializable()]
        private class GetCountCommand : CommandBase
        {
            private string _filter = string.Empty;
            private int _count = 0;
            public int Count { get { return _count; } }

            public GetCountCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (var ctx = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        ctx.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(ctx.SqlConnection, ex);
                    }

                    using (var cmd = ctx.CreateCommand())
                    {
                        string sqlString = "SELECT count(*) FROM dbo.Principal_Funcoes_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            sqlString += " WHERE " + _filter;
                        }
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = sqlString;

                        object count = cmd.ExecuteScalar();
                        // ExecuteScalar returns null when there is no result row, which leaves the
                        // count at 0; COUNT(*) itself comes back as an int.
                        if (count != null)
                        {
                            _count = (int)count;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads Principal_UnidadeOrganizacionalId from the first row matching the filter.
        /// </summary>
        [Serializable()]
        private class GetPrincipal_UnidadeOrganizacionalIdCommand : CommandBase
        {
            private string _filter = string.Empty;
            private System.Guid _principal_UnidadeOrganizacionalId = Guid.Empty;
            public System.Guid Principal_UnidadeOrganizacionalId { get { return _principal_UnidadeOrganizacionalId; } }

            public GetPrincipal_UnidadeOrganizacionalIdCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (var ctx = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        ctx.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(ctx.SqlConnection, ex);
                    }

                    using (var cmd = ctx.CreateCommand())
                    {
                        string sqlString = "SELECT Principal_UnidadeOrganizacionalId FROM dbo.Principal_Funcoes_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            sqlString += " WHERE " + _filter;
                        }
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = sqlString;

                        object uuid = cmd.ExecuteScalar();
                        // No row leaves the default Guid.Empty.
                        if (uuid != null)
                        {
                            _principal_UnidadeOrganizacionalId = (Guid)uuid;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Each TryGet variant sets its out value to null (or 0 for the count) first. Any exception
        /// goes to CatchGetBlock to fill the returned Mensagem, so on failure the caller gets that
        /// default instead of an exception.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, out FuncaoViewListInfo businessObject)
        {
            var mensagem = new OtimizaCoreSF.Mensagem();
            (businessObject) = null;
            try
            {
                businessObject = (FuncaoViewListInfo.Get(filter));
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out FuncaoViewListInfo businessObject)
        {
            var mensagem = new OtimizaCoreSF.Mensagem();
            (businessObject) = null;
            try
            {
                businessObject = (FuncaoViewListInfo.Get(filter, sortOrder));
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out FuncaoViewListInfo businessObject)
        {
            var mensagem = new OtimizaCoreSF.Mensagem();
            (businessObject) = null;
            try
            {
                businessObject = (FuncaoViewListInfo.Get(filter, sortOrder, rowStart, rowEnd));
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static OtimizaCoreSF.Mensagem TryGetByPrincipal_UnidadeOrganizacionalId(System.Guid principal_UnidadeOrganizacionalId, out FuncaoViewListInfo businessObject)
        {
            var mensagem = new OtimizaCoreSF.Mensagem();
            (businessObject) = null;
            try
            {
                businessObject = (FuncaoViewListInfo.GetByPrincipal_UnidadeOrganizacionalId(principal_UnidadeOrganizacionalId));
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
        {
            var mensagem = new OtimizaCoreSF.Mensagem();
            (count) = 0;
            try
            {
                (count) = FuncaoViewListInfo.GetCount(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Name lookup through UtilLibrary.Strings.Comparar. It returns Guid.Empty rather than
        /// throwing when nothing matches.
        /// </summary>
        public System.Guid ObterIdPorNome(string nome)
        {
            foreach (FuncaoViewChildInfo item in this)
            {
                if (UtilLibrary.Strings.Comparar(item.Nome, nome))
                {
                    return item.Id;
                }
            }
            return System.Guid.Empty;
        }

        /// <summary>
        /// Meaningful after a fetch; see ExecuteFetch for how it is derived when paging.
        /// </summary>
        public int TotalRowCount
        {
            get
            {
                return _totalRowCount;
            }
        }

        public static FuncaoViewListInfo GetById(System.Guid id)
        {
            // Filters by the Guid's string form, with no sort or paging.
            return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
        }

        public static FuncaoViewListInfo GetByNome(string filtro)
        {
            // Single quotes are doubled and the term is wrapped in '%'. For example, O'Neil
            // becomes Nome like '%O''Neil%'. The results are sorted by Nome.
            string filter = string.Format(" Nome like '%{0}%' ", (filtro ?? string.Empty).Replace("'", "''"));
            string sortOrder = "Nome";

            return Get(filter, sortOrder);
        }
    }
}
