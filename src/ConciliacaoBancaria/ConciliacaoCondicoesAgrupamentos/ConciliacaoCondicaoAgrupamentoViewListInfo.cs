/*
 * Loads read-only lists of rows from the view dbo.Financeiro_ConciliacaoCondicoesAgrupamento_View
 * through the CSLA data portal, with optional filtering, sorting and paging. Every static Get
 * overload ends in one FilterCriteria fetch. DataPortal_Fetch opens the connection, and
 * ExecuteFetch builds the SQL text from the caller's filter and sort clause, reads each row into a
 * child object and sets the total row count. Two nested commands run scalar queries on the same
 * view, one for a count and one for a single Id. The TryGet family wraps these calls so that
 * failures come back as a Mensagem instead of an exception.
 */
using System;
using System.Linq;
using System.Data;
using Csla;
using Csla.Data;
using CoreLibrary;
using TalberiaCsla = OtimizaCsla;
using TalberiaCoreSF = OtimizaCoreSF;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCondicoesAgrupamentos
{
    /// <summary>
    /// The list is read-only after loading and also reports TotalRowCount, so paging callers can
    /// see the full number of matching rows even when it exceeds the rows held.
    /// </summary>
    [Serializable()]
    public class ConciliacaoCondicaoAgrupamentoViewListInfo : ReadOnlyListBase<ConciliacaoCondicaoAgrupamentoViewListInfo, ConciliacaoCondicaoAgrupamentoViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        #region Attributes

        /// <summary>
        /// Set only by ExecuteFetch; it equals the loaded row count unless the paging rules there
        /// replace it.
        /// </summary>
        private int _totalRowCount = 0;

        #endregion

        #region Criteria
        /// <summary>
        /// Carries the fetch parameters to DataPortal_Fetch and is Serializable so it can travel
        /// through the data portal.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            /// <summary>
            /// RowStart and RowEnd are 1-based and inclusive; a RowEnd of zero or less means no
            /// paging.
            /// </summary>
            public int RowStart;
            public int RowEnd;
            public bool RetrieveTotalRowCount;

            /// <summary>
            /// Raw SQL predicate without the WHERE keyword; an empty value means all rows.
            /// </summary>
            public string Filter = string.Empty;

            // Clausula "order by" sem as palavras reservadas "order by"
            public string SortOrder = string.Empty;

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
        /// Runs SELECT count(*) over the view with the same filter text as a fetch; ExecuteFetch
        /// uses it to learn the total when a page comes back full.
        /// </summary>
        [Serializable()]
        private class GetCountCommand : CommandBase
        {
            private int _count;
            public int Count { get { return _count; } }

            private string _filter = string.Empty;

            public GetCountCommand(string filter)
            {
                this._filter = filter;
            }

            /// <summary>
            /// Opens its own connection; if opening fails, the error is rethrown as
            /// DatabaseConnectionException wrapping the original exception.
            /// </summary>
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
                        string tempString = "SELECT count(*) FROM dbo.Financeiro_ConciliacaoCondicoesAgrupamento_View WITH (NOLOCK)";

                        // An empty filter leaves the query unfiltered; otherwise the filter text
                        // is appended unchanged after WHERE.
                        if (this._filter != string.Empty)
                        {
                            tempString += " WHERE " + this._filter;
                        }

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = tempString;

                        // count(*) yields an int, so the cast matches; if no value comes back,
                        // _count stays 0.
                        object val = cm.ExecuteScalar();

                        if (val != null)
                            _count = (int)val;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Id of one row matching the filter, or Guid.Empty when no row matches.
        /// </summary>
        [Serializable()]
        private class GetIdCommand : CommandBase
        {
            private Guid _id = Guid.Empty;
            public Guid Id { get { return _id; } }

            private string _filter;

            public GetIdCommand(string filter)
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
                        throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                    }
                    using (OtmSqlCommand cm = cn.CreateCommand())
                    {
                        string tempString = "SELECT Id FROM dbo.Financeiro_ConciliacaoCondicoesAgrupamento_View WITH (NOLOCK)";

                        if (this._filter != string.Empty)
                        {
                            tempString += " WHERE " + this._filter;
                        }

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = tempString;

                        // ExecuteScalar reads only the first column of the first row. The query
                        // has no ORDER BY, so with several matches it takes whichever row the
                        // server returns first; with no matches val is null and _id keeps
                        // Guid.Empty.
                        object val = cm.ExecuteScalar();

                        if (val != null)
                            _id = (Guid)val;
                    }
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Private so that instances come only from the static factories, through the data portal.
        /// </summary>
        private ConciliacaoCondicaoAgrupamentoViewListInfo()
        { /* require use of factory methods */ }

        #endregion

        #region Find Methods

        public static ConciliacaoCondicaoAgrupamentoViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        /// <summary>
        /// Loads without paging: rowStart and rowEnd of 0 make ExecuteFetch skip both paged
        /// queries.
        /// </summary>
        public static ConciliacaoCondicaoAgrupamentoViewListInfo Get(string filter, string sortOrder)
        {
            return Get(filter, sortOrder, 0, 0);
        }

        public static ConciliacaoCondicaoAgrupamentoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // The sort order passes through FilterParser.Parse before it is stored, while the
            // filter is stored as given; RetrieveTotalRowCount is always true from here.
            return DataPortal.Fetch<ConciliacaoCondicaoAgrupamentoViewListInfo>(new FilterCriteria(filter, TalberiaCsla.FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        /// <summary>
        /// Builds an Id equality filter with FilterParser.Format and returns a list, not a single
        /// child.
        /// </summary>
        public static ConciliacaoCondicaoAgrupamentoViewListInfo GetById(Guid id)
        {
            return Get(TalberiaCsla.FilterParser.Format("Id = '{0}'",id.ToString()));
        }

        public static Guid GetId(string filter)
        {
            return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
        }

        public static int GetCount(string filter)
        {
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        /// <summary>
        /// Wraps this list in a CSLA SortedBindingList so callers can sort a view of it without
        /// changing the list's own order.
        /// </summary>
        public SortedBindingList<ConciliacaoCondicaoAgrupamentoViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<ConciliacaoCondicaoAgrupamentoViewChildInfo>(this);
        }
        #endregion

        #region Data Access
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Change notifications are suppressed and the list is made writable only for the load,
            // because a read-only list rejects Add; both settings are restored after the fetch
            // completes.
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
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }
                ExecuteFetch(cn, criteria);
            }
            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Builds one of three queries from the criteria, runs it on the already open connection,
        /// adds one child per row and then works out TotalRowCount.
        /// </summary>
        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            string whereClause = string.Empty;

            if (criteria.Filter != string.Empty)
            {
                whereClause = " WHERE " + criteria.Filter;
            }

            string orderByClause = string.Empty;

            if (criteria.SortOrder != string.Empty)
            {
                orderByClause = " ORDER BY " + criteria.SortOrder;
            }

            /* 
            * Final result
            */

            string tempString = string.Empty;

            // With paging, RowStart 1 and RowEnd 20 become SELECT TOP 20 with the caller's order;
            // any other start uses the ROW_NUMBER form.
            if (criteria.RowEnd > 0)
            {
                // With paging
                if (criteria.RowStart == 1)
                {
                    tempString = String.Format("SELECT TOP {0} * " +
                                               "FROM dbo.Financeiro_ConciliacaoCondicoesAgrupamento_View WITH (NOLOCK) " +
                                               "{1}{2}",
                                               criteria.RowEnd, whereClause, orderByClause);
                }
                else
                {
                    // ROW_NUMBER needs an ordering inside OVER, so ORDER BY Id is used when no
                    // sort order was given. For rows 21 to 30, the Row filter passes at most ten
                    // rows and TOP 30 is only an upper bound; the outer ORDER BY Row keeps them in
                    // ranked order.
                    tempString = String.Format("SELECT TOP {3} * " +
                                               "FROM (" +
                                                 "SELECT ROW_NUMBER() OVER ({0}) AS Row, * " +
                                                 "FROM dbo.Financeiro_ConciliacaoCondicoesAgrupamento_View WITH (NOLOCK) " +
                                                 "{1}" +
                                               ") as Result " +
                                               "WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
                                               (orderByClause != string.Empty ? orderByClause : " ORDER BY Id"), whereClause, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                // Without paging
                tempString = String.Format(@"SELECT * FROM dbo.Financeiro_ConciliacaoCondicoesAgrupamento_View WITH (NOLOCK) {0}{1}",
                    whereClause, orderByClause);
            }
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                cm.CommandText = tempString;
                // The reader is wrapped in SafeDataReader, which the child's Get reads from; each
                // row becomes one child, in query order.
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        this.Add(ConciliacaoCondicaoAgrupamentoViewChildInfo.Get(dr));
                    }
                }
            }

            // Starts from the rows actually loaded; this stays the final value for unpaged fetches
            // and for fetches where RowStart equals RowEnd.
            _totalRowCount = this.Count;

            /*
            * Indica que o número total de registros (TotalRowCount) pode ser diferente do que foi retornado na consulta!!
            */
            if ((criteria.RowStart > 0) && (criteria.RowEnd > 0) && (criteria.RowStart != criteria.RowEnd))
            {
                // A full page means more rows may follow, so a separate GetCount data portal
                // command, with its own connection, gives the real total. A short page means the
                // data ended there. For example, rows 11 to 20 returning 10 rows triggers
                // GetCount, while returning 4 rows gives 4 + 11 - 1 = 14.
                if ((criteria.RowEnd - criteria.RowStart + 1) == this.Count)
                {
                    // Resultset pode ser o mesmo do count
                    if (criteria.RetrieveTotalRowCount)
                        _totalRowCount = ConciliacaoCondicaoAgrupamentoViewListInfo.GetCount(criteria.Filter);
                }
                else
                {
                    // Counting records
                    _totalRowCount = this.Count + criteria.RowStart - 1;
                }
            }
        }
        #endregion

        #region Business Methods

        /// <summary>
        /// Searches linearly by Id, returns the first match and throws ArgumentException when
        /// nothing matches.
        /// </summary>
        public ConciliacaoCondicaoAgrupamentoViewChildInfo FindBy(Guid id)
        {
            foreach (ConciliacaoCondicaoAgrupamentoViewChildInfo item in this)
            {
                // Is this the item?
                if (item.Id.Equals(id))
                {
                    return item;
                }
            }

            throw new ArgumentException("Elemento não encontrado na lista");
        }

        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #endregion

        #region Talberia

        /// <summary>
        /// Same as Get(filter) but does not throw: on any exception businessObject stays null and
        /// CatchGetBlock fills the returned Mensagem.
        /// </summary>
        public static TalberiaCoreSF.Mensagem TryGet(string filter, out ConciliacaoCondicaoAgrupamentoViewListInfo businessObject)
        {
            TalberiaCoreSF.Mensagem mensagem = new TalberiaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                businessObject = ConciliacaoCondicaoAgrupamentoViewListInfo.Get(filter);
            }
            catch (Exception exc)
            {
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(exc, ref mensagem);
            }

            return mensagem;
        }


        /// <summary>
        /// Sorted counterpart of the Try pattern; on failure businessObject is left null.
        /// </summary>
        public static TalberiaCoreSF.Mensagem TryGet(string filter, string sortOrder, out ConciliacaoCondicaoAgrupamentoViewListInfo businessObject)
        {
            TalberiaCoreSF.Mensagem mensagem = new TalberiaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                businessObject = ConciliacaoCondicaoAgrupamentoViewListInfo.Get(filter, sortOrder);
            }
            catch (Exception exc)
            {
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(exc, ref mensagem);
            }

            return mensagem;
        }


        /// <summary>
        /// Paged Try variant; TotalRowCount on the result follows the rules in ExecuteFetch.
        /// </summary>
        public static TalberiaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out ConciliacaoCondicaoAgrupamentoViewListInfo businessObject)
        {
            TalberiaCoreSF.Mensagem mensagem = new TalberiaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                businessObject = ConciliacaoCondicaoAgrupamentoViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception exc)
            {
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(exc, ref mensagem);
            }

            return mensagem;
        }


        /// <summary>
        /// Try variant of GetById; an Id that matches nothing yields an empty list rather than an
        /// exception.
        /// </summary>
        public static TalberiaCoreSF.Mensagem TryGetById(Guid id, out ConciliacaoCondicaoAgrupamentoViewListInfo businessObject)
        {
            TalberiaCoreSF.Mensagem mensagem = new TalberiaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                businessObject = ConciliacaoCondicaoAgrupamentoViewListInfo.GetById(id);
            }
            catch (Exception exc)
            {
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(exc, ref mensagem);
            }

            return mensagem;
        }


        /// <summary>
        /// count is 0 both when nothing matches and when the query fails, so the caller must check
        /// the returned Mensagem to tell these cases apart.
        /// </summary>
        public static TalberiaCoreSF.Mensagem TryGetCount(string filter, out int count)
        {
            TalberiaCoreSF.Mensagem mensagem = new TalberiaCoreSF.Mensagem();

            count = 0;

            try
            {
                count = ConciliacaoCondicaoAgrupamentoViewListInfo.GetCount(filter);
            }
            catch (Exception exc)
            {
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(exc, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// Loads the rows whose GrupoGerencialId equals the given Guid and whose Ativo is 1, with
        /// no sort order and no paging.
        /// </summary>
        public static TalberiaCoreSF.Mensagem TryGetAtivosByGrupoGerencial(Guid grupoGerencialId, out ConciliacaoCondicaoAgrupamentoViewListInfo businessObject)
        {
            TalberiaCoreSF.Mensagem mensagem = new TalberiaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                // The Guid is written in its default hyphenated form between quotes, so SQL
                // compares it as a string literal against the column.
                businessObject = ConciliacaoCondicaoAgrupamentoViewListInfo.Get(String.Format("GrupoGerencialId = '{0}' AND Ativo = 1", grupoGerencialId));
            }
            catch (Exception exc)
            {
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(exc, ref mensagem);
            }

            return mensagem;
        }

        #endregion
    }
}
