/*
 * Reads periodic receipts from dbo.Financeiro_RecebimentosPeriodicos_View into a read-only list,
 * with optional server-side paging, a total row count and totals of the rows loaded. Every Get
 * overload ends in the four-argument one, which passes a FilterCriteria to the data portal.
 * DataPortal_Fetch opens the connection and lets ExecuteFetch build and run the SELECT and set
 * TotalRowCount, then calls ProcessarTotalizadores on the rows now in the list. TryGet reports
 * errors through a Mensagem, and GetCount runs count(*) on the same filter.
 */
using System;
using System.Data;
using Csla;
using Csla.Core;
using Csla.Data;
using OtimizaCoreSF;
using CoreLibrary;

namespace FinanceiroLibrary.Contas.RecebimentosPeriodicos
{
    [Serializable]
    public class RecebimentoPeriodicoViewListInfo : ReadOnlyListBase<RecebimentoPeriodicoViewListInfo, RecebimentoPeriodicoViewChildInfo>, IReportTotalRowCount
    {
        #region Construtores

        private RecebimentoPeriodicoViewListInfo()
        { /* require use of factory methods */ }

        /// <summary>
        /// Busca todos os itens
        /// </summary>
        public static RecebimentoPeriodicoViewListInfo Get()
        {
            // With both bounds at 0, ExecuteFetch takes the unpaged branch and reads the whole
            // view.
            return Get(string.Empty, string.Empty, 0, 0);
        }

        /// <summary>
        /// Busca todos os itens filtrados e ordenados de acordo com os parametros fornecidos
        /// </summary>
        /// <param name="filter">A condicao SQL WHERE</param>
        /// <param name="sortOrder">A condicao SQL ORDER</param>
        public static RecebimentoPeriodicoViewListInfo Get(string filter, string sortOrder)
        {
            return Get(filter, sortOrder, 0, 0);
        }

        /// <summary>
        /// Busca os itens filtrados e ordenados com paginacao de acordo com os parametros fornecidos
        /// </summary>
        /// <param name="filter">A condicao SQL WHERE</param>
        /// <param name="sortOrder">A condicao SQL ORDER</param>
        /// <param name="rowStart">Indica a linha inicial</param>
        /// <param name="rowEnd">Indica a linha final</param>
        public static RecebimentoPeriodicoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // Get always asks for the total, so a full page triggers a GetCount query.
            return DataPortal.Fetch<RecebimentoPeriodicoViewListInfo>(new FilterCriteria(filter, sortOrder, rowStart, rowEnd, true));
        }

        /// <summary>
        /// Busca a quantidade de itens filtrados
        /// </summary>
        /// <param name="filter">A condicao SQL WHERE</param>
        public static int GetCount(string filter)
        {
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        #endregion

        #region Paginação no Lado Servidor

        /// <summary>
        /// RowStart and RowEnd are inclusive, 1-based ROW_NUMBER positions, and a RowEnd of 0 turns
        /// paging off. Filter and SortOrder hold bare clause text without keywords.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            public int RowStart;
            public int RowEnd;
            public bool RetrieveTotalRowCount;
            public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd,
                bool retrieveTotalRowCount)
            {
                this.Filter = filter;
                this.SortOrder = sortOrder;
                this.RowStart = rowStart;
                this.RowEnd = rowEnd;
                this.RetrieveTotalRowCount = retrieveTotalRowCount;
            }
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Add throws on a read-only list, so loading happens with the lock off and ListChanged
            // events silenced.
            this.RaiseListChangedEvents = false;
            this.IsReadOnly = false;
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception e)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, e);
                }
                ExecuteFetch(cn, criteria);
            }
            this.IsReadOnly = true;
            this.RaiseListChangedEvents = true;

            // Runs after the list is locked again, because it only reads the items. It must come
            // after ExecuteFetch so that the sums cover the loaded rows.
            this.ProcessarTotalizadores();
        }

        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            string filter = string.Empty;
            string sortOrder = string.Empty;
            string fetchSql = string.Empty;

            // The keyword prefixes carry a leading space so the pieces join directly after the
            // view name.
            if (criteria.Filter != string.Empty)
                filter = " WHERE " + criteria.Filter;

            if (criteria.SortOrder != string.Empty)
                sortOrder = " ORDER BY " + criteria.SortOrder;

            if (criteria.RowEnd > 0)
            {
                // Starting at row 1 needs no numbering: TOP RowEnd with the caller's sort gives
                // the first page, for example rows 1 to 25.
                if (criteria.RowStart == 1)
                {
                    fetchSql =
                        string.Format("SELECT TOP {0} * FROM dbo.Financeiro_RecebimentosPeriodicos_View{1}{2}",
                                      criteria.RowEnd, filter, sortOrder);
                }
                else
                {
                    // Rows are numbered in a derived table and filtered by range. With no sort,
                    // ORDER BY (SELECT NULL) satisfies OVER() without fixing any order, so the row
                    // numbers follow no set order. For rows 51 to 75, Row 51 through 75 are kept.
                    fetchSql =
                        string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_RecebimentosPeriodicos_View{1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
                                      sortOrder != string.Empty ? sortOrder : " ORDER BY (SELECT NULL)", filter, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                // This is the unpaged read; an empty filter and sort give the bare view.
                fetchSql =
                    string.Format("SELECT * FROM dbo.Financeiro_RecebimentosPeriodicos_View{0}{1}",
                                  filter, sortOrder);
            }

            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                cm.CommandText = fetchSql;
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        this.Add(RecebimentoPeriodicoViewChildInfo.Get(dr));
                    }
                }
            }

            // The default total is the number of rows read, and it stands when paging is off or
            // RowStart equals RowEnd.
            _totalRowCount = this.Count;

            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                // A page filled to its size may not be the last one, so the total comes from
                // GetCount. For example, asking for rows 1 to 25 and getting 25 rows runs the
                // count.
                if ((criteria.RowEnd - criteria.RowStart + 1) == this.Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                        _totalRowCount = GetCount(criteria.Filter);
                }
                else
                {
                    // A short page is the last one: asking for rows 51 to 75 and getting 10 gives
                    // 10 + 51 - 1 = 60.
                    _totalRowCount = this.Count + criteria.RowStart - 1;
                }
            }
        }

        /// <summary>
        /// Exposed through IReportTotalRowCount for pagers and filled only in ExecuteFetch.
        /// </summary>
        int _totalRowCount;
        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }
        #endregion

        #region Totalizadores
        /// <summary>
        /// Created with the list, so each fetched list gets its own totals object.
        /// </summary>
        private RecebimentoPeriodicoTotalizadoresChildInfo _totalizadores = new RecebimentoPeriodicoTotalizadoresChildInfo();

        public RecebimentoPeriodicoTotalizadoresChildInfo Totalizadores
        {
            get { return this._totalizadores; }
        }

        /// <summary>
        /// Counts and sums only the rows in this list, so on a paged fetch the totals cover the
        /// page, not TotalRowCount. ValorTotal is added to, so this method is meant to run once per
        /// load.
        /// </summary>
        private void ProcessarTotalizadores()
        {
            this._totalizadores.NumeroRegistros = this.Count;

            foreach (RecebimentoPeriodicoViewChildInfo item in this)
            {
                this._totalizadores.ValorTotal += item.Valor;
            }
        }
        #endregion

        #region Métodos Try

        /// <summary>
        /// Tenta buscar todos os itens com paginação, com filtro e com ordenação
        /// </summary>
        /// <param name="filter">A condicao SQL WHERE</param>
        /// <param name="sortOrder">Ordenação dos dados</param>
        /// <param name="rowStart">Row start</param>
        /// <param name="rowEnd">Row End</param>
        /// <param name="businessObject">Objeto retornado</param>
        public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd,
            out RecebimentoPeriodicoViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;
            // On any exception the out list stays null, and the error goes into msg through
            // CatchGetBlock.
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
        #endregion

        #region Commands

        [Serializable()]
        private class GetCountCommand : CommandBase
        {
            private int _count;
            public int Count { get { return _count; } }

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
                    catch (Exception e)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, e);
                    }

                    using (OtmSqlCommand cm = cn.CreateCommand())
                    {
                        string getCountQuery = "SELECT count(*) FROM dbo.Financeiro_RecebimentosPeriodicos_View";

                        // Without a filter, the count covers the whole view.
                        if (_filter != string.Empty)
                            getCountQuery = getCountQuery + " WHERE " + _filter;

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = getCountQuery;
                        // count(*) yields an int, which the unboxing cast expects; a null result
                        // keeps the count at 0.
                        object result = cm.ExecuteScalar();
                        if (result != null)
                            _count = (int)result;
                    }
                }
            }
        }

        #endregion
    }
}
