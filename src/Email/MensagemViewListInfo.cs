/*
 * Loads read-only rows of the SQL view dbo.Financeiro_Mensagens_View into a CSLA list of
 * MensagemViewChildInfo items. Static factory overloads build a FilterCriteria and pass it to
 * DataPortal.Fetch. The criteria hold a SQL fragment appended after WHERE, a sort order, an
 * optional row window and a flag for the total count. DataPortal_Fetch opens a connection, and
 * ExecuteFetch builds the SELECT, turns each row into a child and works out TotalRowCount. Two
 * private commands run through DataPortal.Execute to return a count or the first Id for a filter,
 * and the TryGet wrappers turn exceptions into false plus a message object.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Csla;
using Csla.Data;
using OtimizaCsla;

using CoreLibrary;

namespace FinanceiroLibrary.Email
{
    /// <summary>
    /// MensagemViewChildInfo
    /// </summary>
    [Serializable()]
    public class MensagemViewChildInfo: ReadOnlyBase<MensagemViewChildInfo>
    {
        #region Business Methods

        private System.Guid _id = System.Guid.Empty;

        /// <summary>
        /// Marks Id as the primary key and not an identity column, for designers that bind to this
        /// type.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public System.Guid Id
        {
            get { return _id; }
        }

        private string _nome = string.Empty;

        public string Nome
        {
            get { return _nome; }
        }

        private string _assunto = string.Empty;

        public string Assunto
        {
            get { return _assunto; }
        }

        private string _descricao = string.Empty;

        public string Descricao
        {
            get { return _descricao; }
        }

        private System.Guid _grupoGerencialId = System.Guid.Empty;

        public System.Guid GrupoGerencialId
        {
            get { return _grupoGerencialId; }
        }

        /// <summary>
        /// CSLA's ReadOnlyBase uses this value as the item's identity, so two items read from the
        /// same view row compare by their Id.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }
       
        #endregion

        #region Factory Methods

        /// <summary>
        /// Reads only the reader's current row, so the caller must already have called Read on it;
        /// internal so that items come only from the list's ExecuteFetch.
        /// </summary>
        internal static MensagemViewChildInfo Get(SafeDataReader dr)
        {
            return new MensagemViewChildInfo(dr);
        }

        private MensagemViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }
        #endregion

        #region Data Access

        /// <summary>
        /// FetchChildren is empty, so only the column values are loaded.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            // Value properties
            FetchObject(dr);
            // get child objects
            FetchChildren(dr);
        }

        /// <summary>
        /// Every column named here must be present in the view's result set. A missing column or
        /// wrong type is wrapped in DataReaderException, which nothing in ExecuteFetch catches, so
        /// the whole list fetch fails. SafeDataReader maps database NULLs to default values, so a
        /// NULL Nome becomes an empty string.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                _id = dr.GetGuid("Id");
                _nome = dr.GetString("Nome");
                _assunto = dr.GetString("Assunto");
                _descricao = dr.GetString("Descricao");
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }
        #endregion
    }

    /// <summary>
    /// MensagemViewListInfo (read only list).
    /// </summary>
    [Serializable()]
    public class MensagemViewListInfo : ReadOnlyListBase<MensagemViewListInfo, MensagemViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        #region Factory Methods

        /// <summary>
        /// Set by ExecuteFetch and exposed through IReportTotalRowCount. For a paged fetch it can
        /// be larger than the number of items loaded.
        /// </summary>
        private int _totalRowCount = 0;

        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }


        /// <summary>
        /// CSLA's data portal creates the instance through this non-public constructor before it
        /// calls DataPortal_Fetch.
        /// </summary>
        private MensagemViewListInfo()
        { /* require use of factory methods */
        }

        public static MensagemViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        /// <summary>
        /// Gets the mensagem_ view list info of specificied criteria.
        /// </summary>
        /// <returns>A MensagemViewListInfo object containing the items.</returns>
        public static MensagemViewListInfo Get(string filter, string sortOrder)
        {
            // A window of 0 and 0 means no row limit, so every row that matches is loaded. The
            // total-count flag is true here but has no effect, because that logic needs RowStart
            // greater than 0.
            return Get(filter, sortOrder, 0, 0);
        }

        public static MensagemViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // The sort text goes through FilterParser.Parse before it becomes the ORDER BY or the
            // OVER clause. The total count is requested.
            return DataPortal.Fetch<MensagemViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        public static MensagemViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount)
        {
            // With retrieveTotalRowCount false, a full page skips the extra COUNT query, and
            // TotalRowCount is then the number of rows read.
            return DataPortal.Fetch<MensagemViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, retrieveTotalRowCount));
        }

        public static MensagemViewListInfo GetById(Guid id)
        {
            // Puts the Guid text in quotes inside the filter. If no row matches, the result is an
            // empty list, not an exception.
            return Get(FilterParser.Format("Id = '{0}'", id.ToString()), string.Empty);
        }

        public static System.Guid GetId(string filter)
        {
            // Returns Guid.Empty when no row matches the filter.
            return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
        }

        public static int GetCount(string filter)
        {
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        public static MensagemViewListInfo GetByGrupoGerencial(Guid grupoGerencialId)
        {
            // The ORDER BY sits inside the filter because this path has no window, and
            // ExecuteFetch places the filter at the end of a plain SELECT. The query becomes
            // "SELECT * FROM ... WHERE GrupoGerencialId LIKE '…' ORDER BY Nome".
            return Get(FilterParser.Format("GrupoGerencialId LIKE '{0}' ORDER BY Nome", grupoGerencialId));
        }

        public static MensagemViewListInfo GetByGrupoGerencial(Guid grupoGerencialId, int rowStart, int rowEnd)
        {
            // In the paged form, ordering is passed as the sort "Nome" and kept out of the filter.
            // For windows that do not start at 1, the filter is placed inside a ROW_NUMBER
            // subquery, and the order goes in its OVER clause. The total-count query is skipped.
            return Get(FilterParser.Format("GrupoGerencialId LIKE '{0}'", grupoGerencialId), "Nome", rowStart, rowEnd, false);
        }

        public static MensagemViewListInfo GetByNome(Guid grupoGerencialId, string filter)
        {
            // The '%{0}%' pattern matches names that contain the text anywhere.
            return Get(FilterParser.Format("(Nome LIKE '%{0}%') AND (GrupoGerencialId LIKE '{1}') ORDER BY Nome", filter, grupoGerencialId));
        }

        public static MensagemViewListInfo GetByNome(Guid grupoGerencialId, string filter, int rowStart, int rowEnd)
        {
            return Get(FilterParser.Format("(Nome LIKE '%{0}%') AND (GrupoGerencialId LIKE '{1}')", filter, grupoGerencialId), "Nome", rowStart, rowEnd, false);
        }

        public static MensagemViewListInfo GetByNomeExato(Guid grupoGerencialId, string filter)
        {
            // No wildcards are added, so the whole Nome must match the text, unless the text
            // itself holds % or _. The window 1..1 takes the TOP path, so at most one item comes
            // back.
            return Get(FilterParser.Format("(Nome LIKE '{0}') AND (GrupoGerencialId LIKE '{1}')", filter, grupoGerencialId), string.Empty, 1, 1);
        }

        public SortedBindingList<MensagemViewChildInfo> GetSortedList()
        {
            // Wraps this list so the caller can sort it for display without changing the order of
            // the list itself.
            return new SortedBindingList<MensagemViewChildInfo>(this);
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Carries the fetch arguments through the data portal. It is Serializable so it can be
        /// sent to an application server when one is configured.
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

            /// <summary>
            /// Opens its own connection, separate from any fetch in progress, and counts the rows
            /// that match the filter. An empty filter counts the whole view.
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

                    using (OtmSqlCommand command = cn.CreateCommand())
                    {
                        // WITH (NOLOCK) makes the read skip shared locks, so it does not wait on
                        // rows that other transactions are writing.
                        string sqlCommand = "SELECT count(*) FROM dbo.Financeiro_Mensagens_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            sqlCommand = sqlCommand + " WHERE " + _filter;
                        }

                        command.CommandType = CommandType.Text;
                        command.CommandText = sqlCommand;

                        // ExecuteScalar returns the first column of the first row. COUNT(*)
                        // returns an int, so the cast matches. A null result leaves _count at 0.
                        object result = command.ExecuteScalar();
                        if (result != null)
                        {
                            _count = (int)result;
                        }
                    }
                }
            }
        }

        [Serializable()]
        private class GetIdCommand : CommandBase
        {
            private string _filter;

            private System.Guid _id = System.Guid.Empty;

            public System.Guid Id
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

                    using (OtmSqlCommand command = cn.CreateCommand())
                    {
                        string sqlCommand = "SELECT Id FROM dbo.Financeiro_Mensagens_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            sqlCommand = sqlCommand + " WHERE " + _filter;
                        }

                        command.CommandType = CommandType.Text;
                        command.CommandText = sqlCommand;

                        // With several matching rows, the Id is from whichever row the server
                        // returns first, since no order is given. With no row the result is null,
                        // and _id stays Guid.Empty.
                        object result = command.ExecuteScalar();
                        if (result != null)
                        {
                            _id = (System.Guid)result;
                        }
                    }
                }
            }
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // ReadOnlyListBase rejects Add while IsReadOnly is true, so the lock is lifted for the
            // load and set back afterwards. Turning events off avoids a ListChanged event for
            // every row added.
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
                // The connection stays open only while ExecuteFetch reads; the using block
                // disposes it right after.
                ExecuteFetch(cn, criteria);
            }
            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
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

            string sqlCommand = string.Empty;

            // There are three query shapes. TOP N is used when the window starts at 1, a
            // ROW_NUMBER window for other starts, and a plain SELECT when RowEnd is 0 or less.
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                {
                    // For example, RowStart 1 and RowEnd 25 gives "SELECT TOP 25 * ... WHERE …
                    // ORDER BY …", which is the first 25 rows.
                    sqlCommand = string.Format(@"SELECT TOP {0} * FROM dbo.Financeiro_Mensagens_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filter, sortOrder);
                }
                else
                {
                    // For example, RowStart 11, RowEnd 20 and sort Nome number the filtered rows
                    // by Nome and keep rows 11 to 20. Without a sort, the rows are numbered by Id.
                    // RowStart 0 also lands here, and with RowEnd 5 it gives rows 1 to 5.
                    sqlCommand = string.Format(@"SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_Mensagens_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", (sortOrder != string.Empty ? sortOrder : " ORDER BY Id"), filter, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                // This path has no window, so the filter and the sort are simply appended after
                // the view name.
                sqlCommand = string.Format(@"SELECT * FROM dbo.Financeiro_Mensagens_View WITH (NOLOCK) {0}{1}", filter, sortOrder);
            }

            using (OtmSqlCommand command = cn.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = sqlCommand;

                using (SafeDataReader dr = new SafeDataReader(command.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Each row becomes one child item, added in the order the server returns
                        // the rows.
                        this.Add(MensagemViewChildInfo.Get(dr));
                    }
                }
            }

            // Valor do total de registros na tabela
            _totalRowCount = this.Count;

            // Só quando a indicação de quantidade de registros entre colchetes foi executada
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                // Runs only for windows wider than one row with both bounds positive. A full page,
                // such as 10 rows for the window 11..20, means more rows may follow. So the true
                // total comes from GetCount, but only when the caller asked for it.
                if (criteria.RowEnd - criteria.RowStart + 1 == this.Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                        _totalRowCount = GetCount(criteria.Filter);
                }
                else
                {
                    // A short page is the last one. For example, 7 rows in the window 11..20 give
                    // 7 + 11 - 1 = 17, and an empty page starting at 11 gives 10.
                    _totalRowCount = this.Count + criteria.RowStart - 1;
                }
            }
        }

        #endregion

        #region Framework Helper Methods

        /// <summary>
        /// Searches the loaded items one by one. It throws ArgumentException instead of returning
        /// null when no item has that Id.
        /// </summary>
        public MensagemViewChildInfo FindBy(Guid id)
        {
            foreach (MensagemViewChildInfo item in this)
            {
                if (item.Id.Equals(id))
                    return item;
            }
            throw new ArgumentException("Elemento não encontrado na lista");
        }
        #endregion

        #region Auxiliar Methods

        public static bool TryGet(string filter, out MensagemViewListInfo businessObject, out OtimizaCoreSF.Mensagem mensagem)
        {
            // The out parameters are set first because C# requires them on every path. On failure,
            // businessObject stays null.
            mensagem = null;
            businessObject = null;

            try
            {
                businessObject = MensagemViewListInfo.Get(filter);
                return true;
            }
            catch (Exception ex)
            {
                // Passes the exception and mensagem by reference to CatchGetBlock, and the method
                // then reports failure with false.
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryGet(string filter, string sortOrder, out MensagemViewListInfo businessObject, out OtimizaCoreSF.Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;

            try
            {
                // Same pattern as the filter-only TryGet, with the sort order passed on to Get.
                businessObject = MensagemViewListInfo.Get(filter, sortOrder);
                return true;
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out MensagemViewListInfo businessObject, out OtimizaCoreSF.Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;

            try
            {
                // Same pattern as the other TryGet overloads, with the row window passed on, so
                // the total count is requested.
                businessObject = MensagemViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
                return true;
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryGetById(Guid id, out MensagemViewListInfo businessObject, out OtimizaCoreSF.Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;

            try
            {
                // An Id that matches no row still returns true, with an empty list.
                businessObject = MensagemViewListInfo.GetById(id);
                return true;
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryGetCount(string filter, out int count, out OtimizaCoreSF.Mensagem mensagem)
        {
            mensagem = null;
            // count starts at 0, so a failed call reports false with a count of 0.
            count = 0;

            try
            {
                count = GetCount(filter);
                return true;
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }
        #endregion
    }
} 
