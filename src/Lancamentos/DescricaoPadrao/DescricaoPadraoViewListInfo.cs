/*
 * Loads read-only lists of standard-description rows from the
 * dbo.Financeiro_LancamentosDescricaoPadrao_View view, optionally filtered, sorted and paged, and
 * reports how many rows the whole result holds. Every public Get overload ends in one
 * DataPortal.Fetch with a FilterCriteria. DataPortal_Fetch opens the connection and unlocks the
 * list. ExecuteFetch then builds the SQL text, adds one DescricaoPadraoViewChildInfo per row and
 * works out _totalRowCount, which TotalRowCount exposes. When a page comes back full, the total is
 * counted with the nested GetCountCommand, so the same filter text feeds both queries.
 */
using System;
using OtimizaCsla;
using Csla;
using Csla.Data;
using System.Windows.Forms;
using System.Data;
using CoreLibrary;

namespace FinanceiroLibrary.Lancamentos.DescricaoPadrao
{
    [Serializable()]
    public class DescricaoPadraoViewListInfo : ReadOnlyListBase<DescricaoPadraoViewListInfo, DescricaoPadraoViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        #region Factory Methods

        /// <summary>
        /// Private, so instances only come from the static Get overloads through the data portal.
        /// </summary>
        private DescricaoPadraoViewListInfo()
        { /* require use of factory methods */ }

        public static DescricaoPadraoViewListInfo Get(string filter)
        {
            // An empty sort order means ExecuteFetch adds no ORDER BY clause.
            return Get(filter, string.Empty);
        }

        public static DescricaoPadraoViewListInfo Get(string filter, string sortOrder)
        {
            // Row bounds 0 and 0 select the unpaged query, and TotalRowCount then equals the
            // number of rows read.
            return Get(filter, sortOrder, 0, 0);
        }

        public static DescricaoPadraoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // The sort order goes through FilterParser.Parse before it is stored, while the filter
            // text is passed as given and later appended after WHERE. RetrieveTotalRowCount is
            // always true from here, so a full page triggers a count query.
            return DataPortal.Fetch<DescricaoPadraoViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        public static DescricaoPadraoViewListInfo GetByDescricao(string descricao, int rowStart, int rowEnd)
        {
            // Matches rows whose Descricao contains the given text anywhere, ordered by Descricao
            // ascending; rowStart and rowEnd are the inclusive row numbers used for paging in
            // ExecuteFetch.
            return Get(FilterParser.Format("Descricao LIKE '%{0}%'", descricao), "Descricao ASC", rowStart, rowEnd);
        }

        public static DescricaoPadraoViewListInfo GetByDescricao(string descricao)
        {
            return Get(FilterParser.Format("Descricao LIKE '%{0}%'", descricao), "Descricao ASC");
        }

        /// <summary>
        /// Runs a separate count query with the same WHERE text; an empty filter counts every row
        /// of the view.
        /// </summary>
        public static int GetCount(string filter)
        {
            GetCountCommand cmd = new GetCountCommand(filter);
                        // Execute hands back the command instance that ran DataPortal_Execute, so
                        // Count must be read from the returned object and not from the one passed
                        // in.
                        cmd = DataPortal.Execute<GetCountCommand>(cmd);
            return cmd.Count;
        }




        #endregion

        /// <summary>
        /// Retorna Lista com o SortedBindingList.
        /// </summary>
        public Csla.SortedBindingList<DescricaoPadraoViewChildInfo> GetSortedList()
        {
            // The sorted list wraps this list instead of copying it, so sorting it leaves the
            // order of this list unchanged.
            return new Csla.SortedBindingList<DescricaoPadraoViewChildInfo>(this);
        }

        #region Data Access


        /// <summary>
        /// Carries the query arguments through the data portal, hence Serializable. RowStart and
        /// RowEnd are inclusive row numbers, and a RowEnd of 0 means no paging.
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
                Filter = filter;
                SortOrder = sortOrder;
                RowStart = rowStart;
                RowEnd = rowEnd;
                RetrieveTotalRowCount = retrieveTotalRowCount;
            }
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Events are muted and the read-only flag is lifted so that ExecuteFetch can call Add;
            // both are set back only after the connection block finishes.
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try {
                    cn.Open();
                }
                catch (Exception ex) {
                    // An open failure is wrapped together with the underlying connection, so the
                    // caller gets a DatabaseConnectionException; errors raised later by the query
                    // propagate as thrown.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }

            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            string stringSQL = string.Empty;
            string filter = string.Empty;
            string sortOrder = string.Empty;

            // filter
            if (criteria.Filter != string.Empty)
            {
                filter = " WHERE " + criteria.Filter;
            }

            // sort order
            if (criteria.SortOrder != string.Empty)
            {
                sortOrder = " ORDER BY " + criteria.SortOrder;
            }
            // stringSQL
            if (criteria.RowEnd > 0)
            {
                // A page that starts at row 1 is a plain TOP query: RowStart 1 and RowEnd 25 give
                // SELECT TOP 25 with the filter and order appended. Any other start, including 0,
                // numbers the filtered rows with ROW_NUMBER over the sort order, or over an
                // arbitrary order when none is given, and keeps rows RowStart to RowEnd, for
                // example 26 to 50. A RowEnd of 0 or less reads the whole filtered, sorted view.
                if (criteria.RowStart == 1)
                {
                    // pegando primeiro lastro
                    stringSQL = string.Format(
                        "SELECT TOP {0} * FROM dbo.Financeiro_LancamentosDescricaoPadrao_View WITH (NOLOCK) {1}{2}",
                        criteria.RowEnd, filter, sortOrder);
                }
                else
                {
                    // pegando valores de meio e fim
                    stringSQL = string.Format(
                        "SELECT TOP {3} * FROM (" +
                        " SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_LancamentosDescricaoPadrao_View WITH (NOLOCK) {1})" +
                        " AS Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
                        sortOrder != string.Empty ? sortOrder : " ORDER BY (SELECT NULL)", filter, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                // pegando tudo
                stringSQL = string.Format(
                    "SELECT * FROM dbo.Financeiro_LancamentosDescricaoPadrao_View WITH (NOLOCK) {0}{1}",
                    filter, sortOrder);
            }

            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                cm.CommandText = stringSQL;
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Each row becomes one child. A read or conversion error in any row
                        // surfaces as DataReaderException and stops the load.
                        this.Add(DescricaoPadraoViewChildInfo.Get(dr));
                    }
                }
            }

            // The total starts as the number of rows read and is changed only for a real page,
            // where both bounds are positive and differ.
            _totalRowCount = this.Count;
            // se necessario, recuperar o total de linhas naum-filtradas
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                // A full page may have more rows after it, so the total comes from GetCount with
                // the same filter. Example: RowStart 11, RowEnd 20 and 10 rows read gives 20 - 11
                // + 1 = 10, so the count query runs. A short page means the end was reached: 4
                // rows read from RowStart 11 give 4 + 11 - 1 = 14.
                if (criteria.RowEnd - criteria.RowStart + 1 == this.Count)
                {
                    // linhas reTornadas soh precisam ser consultada quando um nummero de total de linha maxima for especificado
                    if (criteria.RetrieveTotalRowCount)
                    {
                        _totalRowCount = GetCount(criteria.Filter);
                    }
                }
                else
                {
                    // ajusta o numero total de linhas sabendo o que leu o numero de ultima linha e a contagem foi menor que numero maximo de linhas
                    _totalRowCount = this.Count + criteria.RowStart - 1;
                }
            }
        }

        #region Find item by index(es)

        /// <summary>
        /// Scans the list in order and returns the first item whose Descricao equals the argument
        /// exactly (case-sensitive). When nothing matches it throws ArgumentException instead of
        /// returning null.
        /// </summary>
        public DescricaoPadraoViewChildInfo FindBy(string descricao)
        {
            foreach (DescricaoPadraoViewChildInfo Item in this)
            {
                if (Item.Descricao.Equals(descricao))
                    return Item;
            }
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #endregion

        #region IReportTotalRowCount Members

        private int _totalRowCount = 0;

        /// <summary>
        /// Holds the row count of the whole filtered result when ExecuteFetch could determine it,
        /// and otherwise the number of rows loaded.
        /// </summary>
        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #endregion Members

        #region GetCountCommand

        [Serializable()]
        private class GetCountCommand : CommandBase
        {
            private int _count = 0;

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
                using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    try {
                        cn.Open();
                    }
                    catch (Exception ex) {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (var cm = cn.CreateCommand())
                    {
                        string stringSQL = "SELECT count(*) FROM dbo.Financeiro_LancamentosDescricaoPadrao_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                            stringSQL += " WHERE " + _filter;

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = stringSQL;
                        // ExecuteScalar returns the single count value, which is cast directly to
                        // int; if it returns null, Count stays 0.
                        object retorno = cm.ExecuteScalar();
                        if (retorno != null)
                            _count = (int)retorno;
                    }
                }
            }

        }
        #endregion

        #region GetDescricaoCommand

        [Serializable()]
        private class GetDescricaoCommand : CommandBase
        {
            private string _descricao = string.Empty;

            public string Descricao
            {
                get { return _descricao; }
            }

            private string _filter;

            public GetDescricaoCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    try {
                        cn.Open();
                    }
                    catch (Exception ex) {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (var cm = cn.CreateCommand())
                    {
                        string stringSQL = "SELECT Descricao FROM dbo.Financeiro_LancamentosDescricaoPadrao_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                            stringSQL += " WHERE " + _filter;

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = stringSQL;
                        object retorno = cm.ExecuteScalar();
                        if (retorno != null)
                            _descricao = (string)retorno;
                    }
                }
            }
        }
        #endregion

        #endregion

    }
}
