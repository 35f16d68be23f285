/*
 * Loads read-only lists of rows from dbo.Financeiro_ConciliacaoCriacaoLancamentos_View through the
 * CSLA DataPortal, with an optional filter, sort and row-range paging. The static Get overloads
 * wrap their arguments in FilterCriteria, and DataPortal.Fetch hands it to DataPortal_Fetch.
 * DataPortal_Fetch opens the connection and lets ExecuteFetch build the SQL, turn each row into a
 * child item and work out TotalRowCount. GetIdCommand and GetCountCommand run single-value queries
 * on the same view. The Try methods call the matching getter and return any exception as a
 * Mensagem instead of letting it propagate.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using OtimizaCoreSF;
using TalberiaCsla = OtimizaCsla;
using CoreLibrary;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCriacaoLancamentos
{
    [Serializable]
	public class ConciliacaoCriacaoLancamentoViewListInfo : Csla.ReadOnlyListBase<ConciliacaoCriacaoLancamentoViewListInfo, ConciliacaoCriacaoLancamentoViewChildInfo>, Csla.Core.IReportTotalRowCount
	{
        #region Atributos

        /// <summary>
        /// Rows matching the filter across all pages; set at the end of ExecuteFetch and exposed
        /// through TotalRowCount.
        /// </summary>
        private int _totalRowCount;

        /// <summary>
        /// Serializable so it can pass through the DataPortal to DataPortal_Fetch; a RowEnd of zero
        /// or less means no paging.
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
                this.Filter = filter;
                this.SortOrder = sortOrder;
                this.RowStart = rowStart;
                this.RowEnd = rowEnd;
                this.RetrieveTotalRowCount = retrieveTotalRowCount;
            }
        }

        #endregion

        #region Construtores

        private ConciliacaoCriacaoLancamentoViewListInfo() { }

        #endregion

        #region Métodos

        /// <summary>
        /// No sort and no paging, since rowStart and rowEnd both become 0.
        /// </summary>
        public static ConciliacaoCriacaoLancamentoViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        public static ConciliacaoCriacaoLancamentoViewListInfo Get(string filter, string sortOrder)
        {
            return Get(filter, sortOrder, 0, 0);
        }

        /// <summary>
        /// The sort order goes through FilterParser.Parse while the filter is used as given, and
        /// RetrieveTotalRowCount is always true from this path.
        /// </summary>
        public static ConciliacaoCriacaoLancamentoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            return DataPortal.Fetch<ConciliacaoCriacaoLancamentoViewListInfo>(new
                ConciliacaoCriacaoLancamentoViewListInfo.FilterCriteria(filter, TalberiaCsla.FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        /// <summary>
        /// Returns a list rather than a single item; use FindBy or the first element to reach the
        /// row.
        /// </summary>
        public static ConciliacaoCriacaoLancamentoViewListInfo GetById(Guid id)
        {
            return Get(TalberiaCsla.FilterParser.Format("Id = '{0}'", id.ToString()));
        }

   
        [Serializable()]
        private class GetIdCommand : CommandBase
        {
            #region Parâmetros ao Servidor

            private string _filter;

            #endregion

            #region Parâmetros do Servidor

            private Guid _id = Guid.Empty;
            public Guid Id
            {
                get { return _id; }
            }

            #endregion

            public GetIdCommand(string filter)
            {
                this._filter = filter;
            }

            /// <summary>
            /// ExecuteScalar reads only the first column of the first row. With no matching row the
            /// result is null and Id stays Guid.Empty. There is no ORDER BY, so when several rows
            /// match, the server decides which one comes first.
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
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (OtmSqlCommand cm = cn.CreateCommand())
                    {
                        string strSQL = @"SELECT Id FROM dbo.Financeiro_ConciliacaoCriacaoLancamentos_View WITH (NOLOCK)";

                        // An empty filter queries the whole view.
                        if (this._filter != string.Empty) strSQL = string.Concat(strSQL, " WHERE ", this._filter);

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = strSQL;

                        object obj = cm.ExecuteScalar();
                        if (obj != null) _id = (Guid)obj;
                    }
                }
            }
        }

        /// <summary>
        /// Returns Guid.Empty when no row matches the filter.
        /// </summary>
        public static Guid GetId(string filter)
        {
            return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
        }

        [Serializable()]
        private class GetCountCommand : CommandBase
        {
            #region Parâmetros ao Servidor

            private string _filter = string.Empty;

            #endregion

            #region Parâmetros do Servidor

            private int _count;
            public int Count
            {
                get { return _count; }
            }

            #endregion

            public GetCountCommand(string filter)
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
                        string strSQL = @"SELECT count(*) FROM dbo.Financeiro_ConciliacaoCriacaoLancamentos_View WITH (NOLOCK)";

                        if (this._filter != string.Empty) strSQL = string.Concat(strSQL, " WHERE ", this._filter);

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = strSQL;

                        object obj = cm.ExecuteScalar();
                        // count(*) returns an int, so the unboxing cast fits, and with no matching
                        // rows it yields 0 rather than null.
                        if (obj != null) _count = (int)obj;
                    }
                }
            }
        }

        public static int GetCount(string filter)
        {
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        /// <summary>
        /// Gives a sortable view over this list; the list itself keeps its load order.
        /// </summary>
        public SortedBindingList<ConciliacaoCriacaoLancamentoViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<ConciliacaoCriacaoLancamentoViewChildInfo>(this);
        }

        #endregion

        #region Data Access

        /// <summary>
        /// The read-only list rejects Add while IsReadOnly is true, so the flag is lifted for the
        /// load and set back afterwards. List-changed events are suspended so bound controls are
        /// not notified once for every added row.
        /// </summary>
        private void DataPortal_Fetch(ConciliacaoCriacaoLancamentoViewListInfo.FilterCriteria criteria)
        {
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

        /// <summary>
        /// Builds one of three queries: all rows, a TOP query for a page starting at row 1, or a
        /// ROW_NUMBER window for a later page. It then adds one child per reader row and computes
        /// the total row count.
        /// </summary>
        private void ExecuteFetch(OtmSqlConnection cn, ConciliacaoCriacaoLancamentoViewListInfo.FilterCriteria criteria)
        {
            string filter = string.Empty;
            if (criteria.Filter != string.Empty)
            {
                filter = " WHERE " + criteria.Filter;
            }

            string sortOrder = string.Empty;
            if (criteria.SortOrder != string.Empty)
            {
                sortOrder = " ORDER BY " + criteria.SortOrder;
            }

            string strSQL = string.Empty;
            if (criteria.RowEnd > 0)
            {
                // A page starting at row 1 needs only TOP RowEnd, with no ROW_NUMBER subquery.
                if (criteria.RowStart == 1)
                {
                    strSQL = @"SELECT TOP {0} * FROM dbo.Financeiro_ConciliacaoCriacaoLancamentos_View WITH (NOLOCK) {1}{2}";
                    strSQL = string.Format(strSQL, criteria.RowEnd, filter, sortOrder);
                }
                else
                {
                    // ROW_NUMBER needs an OVER clause with ORDER BY, so when no sort is given
                    // ORDER BY (SELECT NULL) is used and the row order is left to the server.
                    // Example: RowStart 11 and RowEnd 20 return the rows numbered 11 to 20, and
                    // TOP 20 never cuts any row inside that range.
                    strSQL = @"SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_ConciliacaoCriacaoLancamentos_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row";
                    strSQL = string.Format(strSQL, sortOrder != string.Empty ? sortOrder : " ORDER BY (SELECT NULL)", filter, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                // A RowEnd of zero or less returns every matching row, sorted only if a sort order
                // was given.
                strSQL = @"SELECT * FROM dbo.Financeiro_ConciliacaoCriacaoLancamentos_View WITH (NOLOCK) {0}{1}";
                strSQL = string.Format(strSQL, filter, sortOrder);
            }

            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                cm.CommandText = strSQL;

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        Add(ConciliacaoCriacaoLancamentoViewChildInfo.Get(dr));
                    }
                }
            }

            // Starts as the number of rows loaded; only paged reads whose start and end rows
            // differ change it.
            _totalRowCount = this.Count;
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                
                // A full page means more rows may follow, so the real total is fetched with a
                // second query. Example: with RowStart 11 and RowEnd 20, loading 10 rows runs
                // GetCount, while loading 4 rows means the data ends there, giving 4 + 10 = 14.
                if (criteria.RowEnd - criteria.RowStart + 1 == this.Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        _totalRowCount = GetCount(criteria.Filter);
                    }
                }
                else
                {
                    _totalRowCount = this.Count + (criteria.RowStart - 1);
                }
            }
        }

        #endregion

        #region Find

        /// <summary>
        /// Scans the loaded rows one by one and throws ArgumentException, instead of returning
        /// null, when no item has the id.
        /// </summary>
        public ConciliacaoCriacaoLancamentoViewChildInfo FindBy(Guid id)
        {
            foreach (ConciliacaoCriacaoLancamentoViewChildInfo item in this)
            {
				if (item.Id.Equals(id))
                {
                    return item;
                }
            }

            throw new System.ArgumentException("Elemento não encontrado na lista");
        }
		
        #endregion

        #region IReportTotalRowCount Members

        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #endregion

        #region TryMethods

        /// <summary>
        /// On failure businessObject stays null and CatchGetBlock fills the returned Mensagem; the
        /// other Try methods follow the same pattern with their matching getter.
        /// </summary>
        public static Mensagem TryGet(string filter, out ConciliacaoCriacaoLancamentoViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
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

        public static Mensagem TryGet(string filter, string sortOrder, out ConciliacaoCriacaoLancamentoViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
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

        public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out ConciliacaoCriacaoLancamentoViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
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

        public static Mensagem TryGetById(Guid id, out ConciliacaoCriacaoLancamentoViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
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

        /// <summary>
        /// count is 0 both when nothing matches and when the query fails, so the returned Mensagem
        /// is what tells the two cases apart.
        /// </summary>
        public static Mensagem TryGetCount(string filter, out int count)
        {
            Mensagem msg = new Mensagem();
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

        #region MétodosAuxiliares

        public static Mensagem TryGetAtivosByGrupoGerencial(Guid grupoGerencialId, out ConciliacaoCriacaoLancamentoViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;
            try
            {
                // Ativo is compared with 1 because the view column is read as a bool; no sort or
                // paging is applied.
                businessObject = Get(string.Format("GrupoGerencialId = '{0}' AND Ativo = 1", grupoGerencialId));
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
