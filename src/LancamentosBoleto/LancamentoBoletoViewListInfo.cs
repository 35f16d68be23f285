/*
 * Loads read-only lists of rows from the dbo.Financeiro_LancamentosBoletos_View database view
 * through the CSLA DataPortal. Callers supply a SQL WHERE fragment, and optionally an ORDER BY and
 * a row range. Every public Get overload ends in one DataPortal.Fetch with a FilterCriteria. That
 * runs DataPortal_Fetch and then ExecuteFetch, which builds the SELECT, adds one child item per
 * row and sets TotalRowCount. Single-value lookups of an Id or a row count go through the nested
 * GetIdCommand and GetCountCommand via DataPortal.Execute. The TryGet family wraps these calls and
 * returns any exception as a Mensagem, and the remaining helpers build specific filters on top of
 * TryGet.
 */
using System;
using System.Data;
using System.Linq;
using Otimiza;
using Csla;
using Csla.Core;
using Csla.Data;
using CoreLibrary;
using OtimizaCoreSF;
using OtimizaCsla;

namespace FinanceiroLibrary.LancamentosBoleto
{
    [Serializable()]
    public class LancamentoBoletoViewListInfo :
        ReadOnlyListBase<LancamentoBoletoViewListInfo, LancamentoBoletoViewChildInfo>,
        IReportTotalRowCount
    {
        #region Business Methods



        /// <summary>
        /// Backs TotalRowCount; it is set only at the end of ExecuteFetch.
        /// </summary>
        private int _totalRowCount = 0;

        #endregion


        #region Criteria

        /// <summary>
        /// Carries the fetch arguments from the factory methods to DataPortal_Fetch; it is
        /// Serializable so the DataPortal can pass it to the server side.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {

            public string Filter = string.Empty;
            public string SortOrder = string.Empty;

            /// <summary>
            /// RowStart and RowEnd are inclusive, 1-based row numbers; ExecuteFetch treats a RowEnd
            /// of 0 as no paging and returns every matching row.
            /// </summary>
            public int RowStart = 0;

            public int RowEnd = 0;

            public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount)
            {
                Filter = filter;
                SortOrder = sortOrder;
                RowStart = rowStart;
                RowEnd = rowEnd;
                RetrieveTotalRowCount = retrieveTotalRowCount;
            }

            /// <summary>
            /// Read only in ExecuteFetch, after a page came back full; every factory path in this
            /// class passes true.
            /// </summary>
            public bool RetrieveTotalRowCount = false;

        }


        #endregion

        #region Factory Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="LancamentoBoletoViewListInfo"/> class.
        /// </summary>
        /// <remarks> Do not use to create a Csla object. Use factory methods instead.</remarks>
        private LancamentoBoletoViewListInfo() { }

        public static LancamentoBoletoViewListInfo Get(string filter)
        {
            // Convenience overload with no sort order and no paging.
            return Get(filter, string.Empty);
        }

        public static LancamentoBoletoViewListInfo Get(string filter, string sortOrder)
        {
            // A row range of 0 to 0 leaves RowEnd at zero, so ExecuteFetch builds the unpaged
            // SELECT.
            return Get(filter, sortOrder, 0, 0);
        }

        public static LancamentoBoletoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // Only the sort text goes through FilterParser.Parse; the filter reaches the query as
            // given. Fetch runs DataPortal_Fetch with this criteria.
            return DataPortal.Fetch<LancamentoBoletoViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        public static LancamentoBoletoViewListInfo GetById(Guid id)
        {
            // The result is still a list, which is empty when no row has this Id.
            return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
        }

        public static Guid GetId(string filter)
        {
            var command = new GetIdCommand(filter);
            // The returned command is used rather than the one created above, because the
            // DataPortal hands back the instance that ran DataPortal_Execute and holds the filled
            // result.
            command = DataPortal.Execute<GetIdCommand>(command);
            return command.Id;
        }


        public static int GetCount(string filter)
        {
            var command = new GetCountCommand(filter);
            command = DataPortal.Execute<GetCountCommand>(command);
            return command.Count;
        }

        /// <summary>
        /// The sorted view is built over this list, so sorting it does not reorder the list itself.
        /// </summary>
        public SortedBindingList<LancamentoBoletoViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<LancamentoBoletoViewChildInfo>(this);
        }

        #endregion

        #region Private Methods

        [Serializable()]
        private class GetIdCommand : CommandBase
        {

            private Guid _id = Guid.Empty;
            public Guid Id
            {
                get
                {
                    return _id;
                }
            }

            private string _filter;

            public GetIdCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    // Stops processing if could not connect to database
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        // Turns any failure to open into a DatabaseConnectionException tied to the
                        // connection, so callers do not get a raw provider error.
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (var cm = cn.CreateCommand())
                    {

                        string commandText = "SELECT Id FROM dbo.Financeiro_LancamentosBoletos_View WITH (NOLOCK)";

                        // An empty filter leaves the query unfiltered; otherwise the filter text
                        // is appended as raw SQL after WHERE.
                        if (_filter != string.Empty)
                            commandText = commandText + " WHERE " + _filter;

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = commandText;

                        // ExecuteScalar yields the first column of the first row. With several
                        // matches only the first row's Id is kept; with none, _id stays
                        // Guid.Empty.
                        object result = cm.ExecuteScalar();
                        if (result != null)
                            _id = (System.Guid)result;

                    }

                }

            }

        }

        [Serializable()]
        private class GetCountCommand : CommandBase
        {

            private int _count = 0;
            public int Count
            {
                get
                {
                    return _count;
                }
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
                    // Stops processing if could not connect to database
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
                        string commandText = "SELECT count(*) FROM dbo.Financeiro_LancamentosBoletos_View WITH (NOLOCK)";

                        // Same rule as in GetIdCommand: the filter is appended after WHERE only
                        // when it is not empty.
                        if (_filter != string.Empty)
                            commandText = commandText + " WHERE " + _filter;

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = commandText;

                        // count(*) returns one row, so result holds the count as an int; if result
                        // is null, _count stays 0.
                        object result = cm.ExecuteScalar();
                        if (result != null)
                            _count = (int)result;

                    }


                }

            }

        }


        /// <summary>
        /// Called by the server-side DataPortal to create a collection of business objects of type LancamentoBoletoViewChildInfo.
        /// </summary>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Notifications are turned off and the read-only flag is lifted so that Add can fill
            // the list, since ReadOnlyListBase rejects changes while IsReadOnly is true.
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                // Stops processing if could not connect to database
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

            // Restores the read-only state and turns notifications back on once the load has
            // finished.
            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            string whereCondition = string.Empty;

            if (criteria.Filter != string.Empty)
            {
                whereCondition = " WHERE " + criteria.Filter;
            }

            string orderByCondition = string.Empty;

            if (criteria.SortOrder != string.Empty)
            {
                orderByCondition = " ORDER BY " + criteria.SortOrder;
            }

            string commandText = string.Empty;

            // A RowEnd above zero selects paging. A RowStart of 1 can use a plain TOP, because the
            // first RowEnd rows are exactly the wanted range.
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                {
                    commandText = string.Format(@"SELECT TOP {0} * FROM dbo.Financeiro_LancamentosBoletos_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, whereCondition, orderByCondition);
                }
                else
                {
                    // Otherwise rows are numbered with ROW_NUMBER over the sort order and the
                    // range is cut from the numbered set. For RowStart 11 and RowEnd 20, the outer
                    // query keeps Row 11 through 20, ordered by Row. ROW_NUMBER requires an OVER
                    // ordering, so with no sort ORDER BY (SELECT NULL) is used, which gives no
                    // defined order. A RowStart of 0 behaves like 1 here.
                    commandText = string.Format(@"SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_LancamentosBoletos_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", orderByCondition != string.Empty ? orderByCondition : " ORDER BY (SELECT NULL)", whereCondition, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                // Without paging, all rows matching the filter are returned, in the given sort
                // order if there is one.
                commandText = string.Format(@"SELECT * FROM dbo.Financeiro_LancamentosBoletos_View WITH (NOLOCK) {0}{1}", whereCondition, orderByCondition);
            }

            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;

                cm.CommandText = commandText;

                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Each reader row becomes one child item, added in the order the query
                    // returned it.
                    while (dr.Read())
                    {
                        LancamentoBoletoViewChildInfo.Get(dr);
                        Add(LancamentoBoletoViewChildInfo.Get(dr));
                    }
                }
            }


            //Atualiza a propriedade TotalRowCount da lista
            _totalRowCount = this.Count;

            // TotalRowCount stays equal to the number of rows loaded when there is no paging, when
            // RowStart is 0 or when RowStart equals RowEnd. A page that came back full may have
            // more rows after it, so a count query is run. A shorter page was the last one, so the
            // total is derived: RowStart 11, RowEnd 20 and 4 rows give 4 + 11 - 1 = 14.
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                if (criteria.RowEnd - criteria.RowStart + 1 == this.Count)
                {
                    //Significa que pode existir mais linhas, então tenta recuperar a contagem realizando um select count(*)
                    if (criteria.RetrieveTotalRowCount)
                        _totalRowCount = LancamentoBoletoViewListInfo.GetCount(criteria.Filter);
                }
                else
                    _totalRowCount = (this.Count + criteria.RowStart - 1);
            }

        }



        /// <summary>
        /// Scans the list in order and returns the first item with the Id; throws ArgumentException
        /// when none matches, so callers that may miss must expect it.
        /// </summary>
        public LancamentoBoletoViewChildInfo FindBy(System.Guid id)
        {
            foreach (var item in this)
            {
                if (item.Id.Equals(id))
                {
                    return item;
                }
            }

            throw new ArgumentException("Elemento não encontrado na lista");
        }
        #endregion

        #region Implements Interface IReportTotalRowCount

        /// <summary>
        /// Propriedade que retorna a quantidade de registros sem aplicar o filtro de paginação : TOP ou ROW_NUMBER
        /// </summary>
        public int TotalRowCount
        {
            get
            {
                return _totalRowCount;
            }
        }

        #endregion

        #region Métodos estáticos para recuperar LancamentoBoletoViewListInfo de forma segura - sem lançar exceptions!!!

        /// <summary>
        /// The fetch does not throw out of this method. On failure viewListInfo stays null and
        /// ExceptionHandlerBlock.CatchGetBlock fills the returned Mensagem, so callers check
        /// Sucesso before using the list.
        /// </summary>
        public static Mensagem TryGet(string filter, out LancamentoBoletoViewListInfo viewListInfo)
        {
            var retorno = new Mensagem();
            viewListInfo = null;
            try
            {
                viewListInfo = LancamentoBoletoViewListInfo.Get(filter);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref retorno);
                return retorno;
            }
            return retorno;
        }


        /// <summary>
        /// Same contract as the filter-only TryGet, with a sort order added.
        /// </summary>
        public static Mensagem TryGet(string filter, string sortOrder, out LancamentoBoletoViewListInfo viewListInfo)
        {
            var retorno = new Mensagem();
            viewListInfo = null;
            try
            {
                viewListInfo = LancamentoBoletoViewListInfo.Get(filter, sortOrder);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref retorno);
                return retorno;
            }
            return retorno;
        }

        /// <summary>
        /// Same contract, passing the row range through to the paged Get.
        /// </summary>
        public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out LancamentoBoletoViewListInfo viewListInfo)
        {
            var retorno = new Mensagem();
            viewListInfo = null;

            try
            {
                viewListInfo = LancamentoBoletoViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref retorno);
                return retorno;
            }
            return retorno;
        }

        /// <summary>
        /// Same contract around GetById; on success the list may still be empty.
        /// </summary>
        public static Mensagem TryGetById(Guid id, out LancamentoBoletoViewListInfo viewListInfo)
        {
            var retorno = new Mensagem();
            viewListInfo = null;
            try
            {
                viewListInfo = LancamentoBoletoViewListInfo.GetById(id);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref retorno);
                return retorno;
            }
            return retorno;
        }

        /// <summary>
        /// On failure count stays 0, so the returned Mensagem, not count, tells failure apart from
        /// an empty result.
        /// </summary>
        public static Mensagem TryGetCount(string filter, out int count)
        {
            count = 0;
            var retorno = new Mensagem();
            try
            {
                count = LancamentoBoletoViewListInfo.GetCount(filter);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref retorno);
                return retorno;
            }
            return retorno;
        }

        public static Mensagem GetByLancamentoId(Guid lancamentoId, out LancamentoBoletoViewListInfo viewListInfo)
        {
            viewListInfo = null;
            // Selects every row linked to the given LancamentoId; the Guid is written in its
            // default string form inside quotes.
            return LancamentoBoletoViewListInfo.TryGet(string.Format("LancamentoId='{0}'", lancamentoId), out viewListInfo);
        }

        public static Mensagem GetByBoletoVinculadoNaoBaixadoPorLancamentoId(Guid lancamentoId, out LancamentoBoletoViewListInfo viewListInfo)
        {
            viewListInfo = null;
            // Narrows the LancamentoId rows to those where Baixado and BaixaGerada are both 0.
            return LancamentoBoletoViewListInfo.TryGet(string.Format("LancamentoId='{0}' AND Baixado=0 AND BaixaGerada=0", lancamentoId), out viewListInfo);
        }

        public static Mensagem GetByBoletoId(Guid boletoId, out LancamentoBoletoViewListInfo viewListInfo)
        {
            viewListInfo = null;
            // Selects every row for the given BoletoId through TryGet, so failures come back in
            // the Mensagem.
            return LancamentoBoletoViewListInfo.TryGet(string.Format("BoletoId='{0}'", boletoId), out viewListInfo);
        }


        #endregion

        /// <summary>
        /// Unlike the Try methods, this throws InvalidOperationException with the Mensagem's
        /// description and exception when the fetch fails. It looks at rows where Baixado,
        /// BaixaGerada and Pago are all 0, returns true at the first one whose BoletoGeradoEAtivo
        /// is true, and returns false when no row qualifies.
        /// </summary>
        public static bool VerificaSeTemBoletoGeradoEAtivo(Guid lancamentoId)
        {
            LancamentoBoletoViewListInfo boletosNaoBaixados;

            var retornoBoletos = LancamentoBoletoViewListInfo.TryGet(string.Format("LancamentoId='{0}' AND Baixado=0 AND BaixaGerada=0 AND Pago=0",
                lancamentoId), out boletosNaoBaixados);

            if (!retornoBoletos.Sucesso)
                throw new InvalidOperationException(retornoBoletos.Descricao, retornoBoletos.Exception);

            foreach (LancamentoBoletoViewChildInfo boleto in boletosNaoBaixados)
            {
                if (boleto.BoletoGeradoEAtivo())
                    return true;
            }

            return false;

        }

        /// <summary>
        /// On a failed fetch the failed Mensagem is returned and existeVinculo stays false, so
        /// callers must check the message before trusting the flag. On success, any matching row
        /// counts as a link.
        /// </summary>
        public static Mensagem VerificarSeExisteVinculoEntreLancamentoEBoleto(Guid lancamentoId, Guid boletoId, out bool existeVinculo)
        {
            existeVinculo = false;

            LancamentoBoletoViewListInfo lancamentoBoletoViewList;
            var tryGetLancamentoBoletoViewList = TryGet(String.Format("LancamentoId='{0}' AND BoletoId='{1}'", lancamentoId, boletoId), out lancamentoBoletoViewList);

            if (!tryGetLancamentoBoletoViewList.Sucesso)
                return tryGetLancamentoBoletoViewList;

            existeVinculo = (lancamentoBoletoViewList.Count > 0);
            return tryGetLancamentoBoletoViewList;
        }

        /// <summary>
        /// Selects rows for the boleto whose LancamentoTipo is 'C' and whose PagamentoDuplicado is
        /// 0, with failures reported through the Mensagem.
        /// </summary>
        public static Mensagem GetByTipoLancamentoCredito(Guid boletoId, out LancamentoBoletoViewListInfo viewListInfo)
        {
            viewListInfo = null;
            return LancamentoBoletoViewListInfo.TryGet(String.Format
                ("BoletoId='{0}' AND LancamentoTipo = 'C' AND PagamentoDuplicado = 0", boletoId), out viewListInfo);
        }

    }
}
