/*
 * Reads rows of the Financeiro_UsuariosDadosAdicionais_View database view into read-only CSLA
 * objects. The list's static Get overloads pack the filter, sort and row range into a
 * FilterCriteria and call DataPortal.Fetch. DataPortal_Fetch opens a connection, and ExecuteFetch
 * builds the SQL text, creates one child per reader row through the child's Get and Fetch, and
 * then works out TotalRowCount for paging. Two command objects run single-value queries on the
 * same view, one for a row count and one for a UsuarioId. The Try methods wrap these calls and
 * return a Mensagem instead of letting exceptions escape.
 */
using Csla;
using Csla.Data;
using System;

namespace FinanceiroLibrary.Usuarios.UsuariosDadosAdicionais
{
    /// <summary>
    /// A read-only copy of one view row. Its constructor is private, so instances come only from
    /// Get, which needs a SafeDataReader already positioned on a row.
    /// </summary>
    [Serializable()]
    public class UsuarioDadoAdicionalViewChildInfo : ReadOnlyBase<UsuarioDadoAdicionalViewChildInfo>
    {
        #region Variáveis

        /// <summary>
        /// Each field keeps its empty default until FetchObject overwrites it from the reader, so
        /// an object never holds null strings.
        /// </summary>
        private Guid _id = Guid.Empty;
        private Guid _pagamentoIdPadrao = Guid.Empty;
        private Guid _recebimentoIdPadrao = Guid.Empty;
        private Guid _cobrancaIdPadrao = Guid.Empty;
        private Guid _grupoGerencialId = Guid.Empty;
        private Guid _perfil = Guid.Empty;
        private string _nome = string.Empty;
        private string _nomeCompleto = string.Empty;
        private string _email = string.Empty;
        private string _senha = string.Empty;
        private string _descricao = string.Empty;
        /// <summary>
        /// SmartDate(true) treats an empty date as the minimum date. FetchObject passes this
        /// EmptyIsMin setting back to GetSmartDate so that an empty column keeps the same meaning.
        /// </summary>
        private SmartDate _dataCriacao = new SmartDate(true);
        private SmartDate _ultimaVisita = new SmartDate(true);
        private bool _ativo = false;
        private int _contadorLogin = 0;

        #endregion

        #region Proprieades

        /// <summary>
        /// Marks Id as the primary key and not an identity column, for designers that bind to data
        /// objects.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        public Guid PagamentoIdPadrao
        {
            get { return _pagamentoIdPadrao; }
        }

        public Guid RecebimentoIdPadrao
        {
            get { return _recebimentoIdPadrao; }
        }

        public Guid CobrancaIdPadrao
        {
            get { return _cobrancaIdPadrao; }
        }        
        
        public Guid GrupoGerencialId
        {
            get { return _grupoGerencialId; }
        }

        public Guid Perfil
        {
            get { return _perfil; }
        }

        public string Nome
        {
            get { return _nome; }
        }

        public string NomeCompleto
        {
            get { return _nomeCompleto; }
        }

        public string Email
        {
            get { return _email; }
        }

        public string Senha
        {
            get { return _senha; }
        }

        public string Descricao
        {
            get { return _descricao; }
        }

        public DateTime DataCriacao
        {
            get { return _dataCriacao.Date; }
        }

        /// <summary>
        /// Text gives the date as a string, while DataCriacao gives the raw DateTime. For an empty
        /// SmartDate with EmptyIsMin set, DataCriacao returns DateTime.MinValue.
        /// </summary>
        public string DataCriacaoString
        {
            get { return _dataCriacao.Text; }
        }

        public DateTime UltimaVisita
        {
            get { return _ultimaVisita.Date; }
        }

        public string UltimaVisitaString
        {
            get { return _ultimaVisita.Text; }
        }

        public bool Ativo
        {
            get { return _ativo; }
        }

        public int ContadorLogin
        {
            get { return _contadorLogin; }
        }

        #endregion

        #region Métodos de Negócio

        /// <summary>
        /// Gives CSLA the value that identifies this object, taken from the view's Id column.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Construtor

        private UsuarioDadoAdicionalViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        /// <summary>
        /// Called by the list's ExecuteFetch once for each row that the reader returns.
        /// </summary>
        internal static UsuarioDadoAdicionalViewChildInfo Get(SafeDataReader dr)
        {
            return new UsuarioDadoAdicionalViewChildInfo(dr);
        }

        #endregion

        #region Acesso a Dados - Fetch

        /// <summary>
        /// Copies the columns first and then handles children. The reader stays on the same row for
        /// both steps.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            // SafeDataReader turns database NULLs into defaults such as Guid.Empty, an empty
            // string, false or 0. Any other read error, such as a missing column or a type
            // mismatch, is wrapped in a DataReaderException.
            try
            {
                _id = dr.GetGuid("Id");
                _pagamentoIdPadrao = dr.GetGuid("PagamentoIdPadrao");
                _recebimentoIdPadrao = dr.GetGuid("RecebimentoIdPadrao");
                _cobrancaIdPadrao = dr.GetGuid("CobrancaIdPadrao");
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                _perfil = dr.GetGuid("Perfil");
                _nome = dr.GetString("Nome");
                _nomeCompleto = dr.GetString("NomeCompleto");
                _email = dr.GetString("Email");
                _senha = dr.GetString("Senha");
                _descricao = dr.GetString("Descricao");
                // DateTimeKind.Local marks the stored date as local time.
                _dataCriacao = dr.GetSmartDate("DataCriacao", _dataCriacao.EmptyIsMin, DateTimeKind.Local);
                _ultimaVisita = dr.GetSmartDate("UltimaVisita", _ultimaVisita.EmptyIsMin, DateTimeKind.Local);
                _ativo = dr.GetBoolean("Ativo");
                _contadorLogin = dr.GetInt32("ContadorLogin");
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
    /// A read-only list of view rows. It implements IReportTotalRowCount so that paging controls
    /// can read the full result size through TotalRowCount, even when only one page was loaded.
    /// </summary>
    [Serializable()]
    public class UsuarioDadoAdicionalViewListInfo : ReadOnlyListBase<UsuarioDadoAdicionalViewListInfo, UsuarioDadoAdicionalViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        #region Variáveis

        /// <summary>
        /// Set at the end of ExecuteFetch. It holds either the number of rows loaded or the size of
        /// the whole filtered set.
        /// </summary>
        private int _totalRowCount = 0;

        #endregion

        #region Métodos

        /// <summary>
        /// The private constructor means lists are only built through DataPortal.Fetch via the
        /// static Get methods.
        /// </summary>
        private UsuarioDadoAdicionalViewListInfo() { }

        /// <summary>
        /// An empty sort order and a row range of 0, 0 load every matching row in no set order.
        /// </summary>
        public static UsuarioDadoAdicionalViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        public static UsuarioDadoAdicionalViewListInfo Get(string filter, string sortOrder)
        {
            return Get(filter, sortOrder, 0, 0);
        }

        /// <summary>
        /// The sort text goes through FilterParser.Parse before it is placed after ORDER BY. The
        /// filter is sent unchanged as a WHERE expression. RetrieveTotalRowCount is always true on
        /// this path.
        /// </summary>
        public static UsuarioDadoAdicionalViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            return DataPortal.Fetch<UsuarioDadoAdicionalViewListInfo>(new FilterCriteria(filter, OtimizaCsla.FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        public static UsuarioDadoAdicionalViewListInfo GetByUsuarioId(Guid usuarioId)
        {
            // Filters on the view's Id column, so the result holds zero or one matching row rather
            // than throwing when nothing is found.
            return Get(OtimizaCsla.FilterParser.Format("Id = '{0}'", usuarioId.ToString()));
        }

        /// <summary>
        /// Returns the UsuarioId of the first row the query yields, or Guid.Empty when no row
        /// matches.
        /// </summary>
        public static Guid GetUsuarioId(string filter)
        {
            return DataPortal.Execute<GetUsuarioIdCommand>(new GetUsuarioIdCommand(filter)).UsuarioId;
        }

        public static int GetCount(string filter)
        {
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        /// <summary>
        /// Wraps this list in a sortable view that can be bound and sorted without changing this
        /// list.
        /// </summary>
        public SortedBindingList<UsuarioDadoAdicionalViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<UsuarioDadoAdicionalViewChildInfo>(this);
        }

        #endregion

        #region Acesso a Dados - DataPortal

        /// <summary>
        /// Marked Serializable so the data portal can pass it to DataPortal_Fetch.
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

        /// <summary>
        /// Runs its query inside DataPortal_Execute. The caller reads Count once DataPortal.Execute
        /// returns the command.
        /// </summary>
        [Serializable()]
        private class GetCountCommand : CommandBase
        {
            private string _filter = string.Empty;
            private int _count;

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
                using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
                    {
                        // With NOLOCK the query takes no shared locks, so the count can include
                        // rows from transactions that have not committed.
                        string commandText = "SELECT count(*) FROM dbo.Financeiro_UsuariosDadosAdicionais_View WITH (NOLOCK)";
                        // An empty filter counts the whole view. Any other filter is added
                        // unchanged as the WHERE expression.
                        if (_filter != string.Empty)
                        {
                            commandText += " WHERE " + _filter;
                        }

                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = commandText;

                        object ret = cm.ExecuteScalar();
                        // count(*) returns an int, so the unboxing cast matches. If nothing comes
                        // back, _count stays 0.
                        if (ret != null)
                        {
                            _count = (int)ret;
                        }
                    }
                }
            }
        }

        [Serializable()]
        private class GetUsuarioIdCommand : CommandBase
        {
            private string _filter;
            private Guid _usuarioId = Guid.Empty;

            public Guid UsuarioId
            {
                get { return _usuarioId; }
            }

            public GetUsuarioIdCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
                    {
                        // Has no ORDER BY, so when several rows match, which UsuarioId comes first
                        // depends on the database.
                        string commandText = "SELECT UsuarioId FROM dbo.Financeiro_UsuariosDadosAdicionais_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            commandText += " WHERE " + _filter;
                        }

                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = commandText;

                        object ret = cm.ExecuteScalar();
                        // ExecuteScalar takes the first column of the first row. It returns null
                        // when no row matches, and then _usuarioId stays Guid.Empty.
                        if (ret != null)
                        {
                            _usuarioId = (Guid)ret;
                        }
                    }
                }
            }
        }

        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        /// <summary>
        /// Turns off change notifications and unlocks the list while rows are added, then locks the
        /// list and turns notifications back on once loading ends.
        /// </summary>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;

            // The using block closes the connection after ExecuteFetch, including when
            // ExecuteFetch throws.
            using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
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
        /// Builds one of three SELECT shapes from the criteria, loads every row it returns, and
        /// then sets _totalRowCount.
        /// </summary>
        private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, FilterCriteria criteria)
        {
            string filterString = string.Empty;
            if (criteria.Filter != string.Empty)
            {
                filterString = " WHERE " + criteria.Filter;
            }

            string sortOrderString = string.Empty;
            if (criteria.SortOrder != string.Empty)
            {
                sortOrderString = " ORDER BY " + criteria.SortOrder;
            }

            string commandText = string.Empty;
            // With a RowEnd of 0 or less there is no paging. With a RowStart of 1, TOP alone cuts
            // the result, so rows 1 to 20 become SELECT TOP 20.
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                {
                    commandText = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_UsuariosDadosAdicionais_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filterString, sortOrderString);
                }
                else
                {
                    // For other ranges, ROW_NUMBER numbers the filtered rows in sort order and the
                    // outer query keeps rows RowStart to RowEnd. For example, rows 21 to 40 keep
                    // Row 21 to 40. ROW_NUMBER needs an ORDER BY, so ORDER BY (SELECT NULL) is
                    // used when no sort is given, and the numbering order then depends on the
                    // database.
                    commandText = string.Format("SELECT TOP {3} * " +
                                                            "FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_UsuariosDadosAdicionais_View WITH (NOLOCK) {1}) as Result " +
                                                            "WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sortOrderString != string.Empty ? sortOrderString : " ORDER BY (SELECT NULL)", filterString, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                // Loads the whole filtered and sorted result.
                commandText = string.Format("SELECT * FROM dbo.Financeiro_UsuariosDadosAdicionais_View WITH (NOLOCK) {0}{1}", filterString, sortOrderString);
            }

            using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.Text;
                cm.CommandText = commandText;

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        Add(UsuarioDadoAdicionalViewChildInfo.Get(dr));
                    }
                }
            }

            // By default the total is the number of rows loaded. This value also holds when there
            // is no range or the range is a single row.
            _totalRowCount = Count;
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                // A full page, such as 20 rows for the range 21 to 40, means more rows may follow,
                // so the real total is taken from GetCount. A shorter page must be the last one,
                // so 7 rows for the range 21 to 40 give a total of 7 + 21 - 1 = 27.
                if (criteria.RowEnd - criteria.RowStart + 1 == Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        _totalRowCount = GetCount(criteria.Filter);
                    }
                }
                else
                {
                    //Deduz a subtração, para que seja possível retornar o total da lista e alimentar corretamente a paginação.
                    _totalRowCount = Count + criteria.RowStart - 1;
                }
            }
        }

        #endregion

        /// <summary>
        /// Scans the loaded rows in order, comparing each Id. It throws an ArgumentException when
        /// no row matches instead of returning null.
        /// </summary>
        public UsuarioDadoAdicionalViewChildInfo FindBy(Guid usuarioId)
        {
            foreach (UsuarioDadoAdicionalViewChildInfo info in this)
            {
                if (info.Id.Equals(usuarioId))
                {
                    return info;
                }
            }

            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #region TryMethods

        /// <summary>
        /// On failure, businessObject stays null, and the exception and the message are passed to
        /// CatchGetBlock. Callers should check the returned message before using the list.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, out UsuarioDadoAdicionalViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out UsuarioDadoAdicionalViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        /// <summary>
        /// Passes rowStart and rowEnd through to Get unchanged, so the same paging rules and the
        /// same TotalRowCount rules apply.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out UsuarioDadoAdicionalViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        /// <summary>
        /// On success, businessObject holds a list with zero or one row. On failure it stays null.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGetByUsuarioId(Guid usuarioId, out UsuarioDadoAdicionalViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = GetByUsuarioId(usuarioId);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        /// <summary>
        /// count stays 0 when GetCount throws, so a 0 count means nothing until the returned
        /// message has been checked.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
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
