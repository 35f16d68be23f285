namespace FinanceiroLibrary.Lancamentos
{
    using CoreLibrary;
    using OtimizaCoreSF;
    using OtimizaCsla;
    using System;
    using System.Data;

    /// <summary>
    /// List of Lancamento rows read from dbo.Financeiro_Lancamentos_View. The filter and sort
    /// strings go into the SQL as raw text, so callers must quote and escape the values they embed.
    /// Totals are computed after each fetch.
    /// </summary>
    [Serializable]
    public class LancamentoViewListInfo : Csla.BusinessListBase<LancamentoViewListInfo, Lancamento>, Csla.Core.IReportTotalRowCount
    {
        /// <summary>
        /// Construtor protegido
        /// </summary>
        /// <remarks>
        /// Obriga uso de métodos de fábrica para instanciar o objeto de negócio.
        /// </remarks>
        private LancamentoViewListInfo()
        { /* require use of factory methods */ }

        /// <summary>
        /// Busca todos os dados e aplica um filtro do lado do servidor.
        /// </summary>
        /// <remarks>
        /// Objetos retornados por esse método devem ser atribuídos as
        /// datasource dos componentes de tela.
        /// </remarks>
        /// <returns> Nova lista do tipo <see cref="Lancamento"/>.</returns>
        public static LancamentoViewListInfo Get(string filter, bool verTodosLancamentos)
        {
            return Get(filter, string.Empty, verTodosLancamentos);
        }

        /// <summary>
        /// Busca todos os dados e aplica um filtro e uma ordenação do lado do servidor.
        /// </summary>
        /// <remarks>
        /// Objetos retornados por esse método devem ser atribuídos as
        /// datasource dos componentes de tela.
        /// </remarks>
        /// <param name="filter">Expressão utilizada como filtro no where do comando SQL.</param>
        /// <param name="sortOrder">Expressão utilizada na ordenação do resultado do comando SQL.</param>
        /// <returns> Nova instância de <see cref="Lancamento"/>.</returns>
        public static LancamentoViewListInfo Get(string filter, string sortOrder, bool verTodosLancamentos)
        {
            // Zero for both rowStart and rowEnd means no paging: every matching row is read.
            return Get(filter, sortOrder, 0, 0, verTodosLancamentos);
        }

        /// <summary>
        /// Busca todos os dados e aplica um filtro e uma ordenação do lado do servidor.
        /// </summary>
        /// <remarks>
        /// Utilizar esse método para resultados muito grandes, usar como critério
        /// de filtragem dos valores os números de linha, o qual compões essa função.
        /// Objetos retornados por esse método devem ser atribuídos as
        /// datasource dos componentes de tela.
        /// </remarks>
        /// <param name="filter">Expressão utilizada como filtro no where do comando SQL.</param>
        /// <param name="sortOrder">Expressão utilizada na ordenação do resultado do comando SQL.</param>
        /// <param name="rowStart">Número da linha que iniciará o conjunto de resultados.</param>
        /// <param name="rowEnd">Número da linha que finalizará o conjunto de resultados.</param>
        /// <returns> Nova instância de <see cref="Lancamento"/>.</returns>
        public static LancamentoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd, bool verTodosLancamentos)
        {
            // This factory always asks for the total row count. The sort expression goes through
            // FilterParser.Parse, while the filter is passed unchanged.
            return Csla.DataPortal.Fetch<LancamentoViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true, verTodosLancamentos));
        }

        /// <summary>
        /// Busca no servidor um objeto negócio pelo campo ID.
        /// </summary>
        /// <param name="id">Identificador do lançamento.</param>
        public static LancamentoViewListInfo GetById(Guid id, bool verTodosLancamentos)
        {
            // The result can be empty even when the Id exists, if the access check drops the row
            // and verTodosLancamentos is false.
            return Get(FilterParser.Format("Id = '{0}'", id), verTodosLancamentos);
        }

        /// <summary>
        /// Busca a ID associada ao filtro informado.
        /// </summary>
        /// <param name="filter">Expressão utilizada como filtro no where do comando SQL.</param>
        public static Guid GetId(string filter)
        {
            // Returns Guid.Empty when no row matches. With several matches ExecuteScalar takes the
            // first row, and with no ORDER BY that row is unspecified.
            return Csla.DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
        }

        /// <summary>
        /// Busca a quantidade associada ao filtro informado.
        /// </summary>
        /// <param name="filter">Expressão utilizada como filtro no where do comando SQL.</param>
        public static int GetCount(string filter)
        {
            return Csla.DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        /// <summary>
        /// Retorna uma versão ordenável do BindingList.
        /// </summary>
        public Csla.SortedBindingList<Lancamento> GetSortedList()
        {
            return new Csla.SortedBindingList<Lancamento>(this);
        }

        /// <summary>
        /// Executa a busca das informações dentro do banco de dados.
        /// </summary>
        /// <param name="criteria">Parâmetros necessários para uma validação na busca das informações do banco de dados.</param>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Change events stay off while rows are added in bulk and are turned back on before
            // the totals are computed.
            this.RaiseListChangedEvents = false;

            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // Only a failure to open the connection is wrapped. Errors from the query
                    // itself reach the caller unchanged.
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }

                this.ExecuteFetch(cn, criteria);
            }

            this.RaiseListChangedEvents = true;
            // The totals cover only the items kept after the access check, not every row the query
            // returned.
            this.ProcessarTotalizadores();
        }

        /// <summary>
        /// Executa a busca das informações nas tabelas e preenche o objeto de negócio.
        /// </summary>
        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            //usamos o where para filtrar os resultados
            string where = string.Empty;
            // The filter text is appended as raw SQL after WHERE.
            if (criteria.Filter != string.Empty)
                where = " WHERE " + criteria.Filter;

            //usamos o order by para ordenarmos os resultados
            string orderBy = string.Empty;
            if (criteria.SortOrder != string.Empty)
                orderBy = " ORDER BY " + criteria.SortOrder;

            //criação do sql
            string sql;
            // There are three query shapes. RowEnd <= 0 reads all rows. RowStart 1 reads the first
            // RowEnd rows with TOP. Any other start uses ROW_NUMBER; for example, 21..40 keeps
            // rows with Row between 21 and 40.
            if (criteria.RowEnd > 0)
            {
                // ROW_NUMBER requires an ORDER BY inside OVER. Without a sort, "(SELECT NULL)" is
                // used, and row order between pages is then unspecified.
                if (criteria.RowStart == 1)
                    sql = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_Lancamentos_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, where, orderBy);
                else
                    //paginação de resultados, "Row" é o valor retornado indexado de 1 em 1, então fazemos o filtro desses resultados para recuperar o intervalo selecionado
                    sql = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_Lancamentos_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", orderBy != string.Empty ? orderBy : " ORDER BY (SELECT NULL)", where, criteria.RowStart, criteria.RowEnd);
            }
            else
                //todos os resultados sem paginação
                sql = string.Format("SELECT * FROM dbo.Financeiro_Lancamentos_View WITH (NOLOCK) {0}{1}", where, orderBy);

            // Counts every row the query returned, including rows later dropped by the access
            // check. The paging total is based on this count.
            int rowsRead = 0;
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                cm.CommandText = sql;

                using (Csla.Data.SafeDataReader dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        rowsRead++;
                        var item = Lancamento.Get(cn.ConnectionString, dr);

                        // Rows whose ContaControleId the current user cannot read are skipped
                        // unless VerTodosLancamentos is set, so a page may hold fewer items than
                        // rows read.
                        if (FinanceiroLibrary.Contas.Conta.CanGetObject(item.ContaControleId) || criteria.VerTodosLancamentos)
                        {
                            this.Add(item);
                        }
                    }
                }
            }

            // Without paging the total is the number of items kept.
            this._totalRowCount = this.Count;
            // Adjusted only for real ranges. A single-row page such as 1..1 keeps Count and never
            // runs the count query.
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                // A full page means more rows may follow, so the total comes from GetCount. That
                // count covers every matching row in the view, with no access check.
                if (((criteria.RowEnd - criteria.RowStart) + 1) == rowsRead)
                {
                    //capturar total da paginação
                    if (criteria.RetrieveTotalRowCount)
                        this._totalRowCount = GetCount(criteria.Filter);
                }
                else
                {
                    // A short page is the last one. For example, RowStart 21 with 7 rows read
                    // gives a total of 27.
                    this._totalRowCount = rowsRead + criteria.RowStart - 1;
                }
            }
        }

        /// <summary>
        /// Busca um objeto do tipo "LancamentoViewInfo" na lista com o ID correspondente.
        /// </summary>
        /// <param name="id">ID do objeto a ser encontrado na lista.</param>
        public Lancamento FindBy(Guid id)
        {
            foreach (Lancamento item in this)
            {
                if (item.Id.Equals(id))
                    return item;
            }

            // Throws instead of returning null when the Id is not in the list.
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #region Implementação da interface IReportTotalRowCount
        private int _totalRowCount;

        public int TotalRowCount
        {
            get { return this._totalRowCount; }
        }
        #endregion

        #region TryMethods

        /// <summary>
        /// The Try methods turn any exception into the returned Mensagem through CatchGetBlock. On
        /// failure the out list stays null. This overload never bypasses the access check.
        /// </summary>
        public static Mensagem TryGet(string filter, out LancamentoViewListInfo businessObject)
        {
            Mensagem mensagemRetorno = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(filter, false);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
                return mensagemRetorno;
            }

            return mensagemRetorno;
        }

        /// <summary>
        /// Busca todos os dados e aplica um filtro e uma ordenação do lado do servidor.
        /// </summary>
        /// <remarks>
        /// Objetos retornados por esse método devem ser atribuídos as
        /// datasource dos componentes de tela.
        /// </remarks>
        /// <param name="filter">Expressão utilizada como filtro no where do comando SQL.</param>
        /// <param name="sortOrder">Expressão utilizada na ordenação do resultado do comando SQL.</param>
        /// <returns>Nova instância de <see cref="Lancamento"/>.</returns>
        public static Mensagem TryGet(string filter, string sortOrder, out LancamentoViewListInfo businessObject, bool verTodosLancamentos)
        {
            Mensagem mensagemRetorno = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(filter, sortOrder, verTodosLancamentos);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
                return mensagemRetorno;
            }

            return mensagemRetorno;
        }

        /// <summary>
        /// Busca todos os dados e aplica um filtro e uma ordenação do lado do servidor.
        /// </summary>
        /// <remarks>
        /// Utilizar esse método para resultados muito grandes, usar como critério
        /// de filtragem dos valores os números de linha, o qual compões essa função.
        /// Objetos retornados por esse método devem ser atribuídos as
        /// datasource dos componentes de tela.
        /// </remarks>
        /// <param name="filter">Expressão utilizada como filtro no where do comando SQL.</param>
        /// <param name="sortOrder">Expressão utilizada na ordenação do resultado do comando SQL.</param>
        /// <param name="rowStart">Número da linha que iniciará o conjunto de resultados.</param>
        /// <param name="rowEnd">Número da linha que finalizará o conjunto de resultados.</param>
        /// <returns>Nova instância de <see cref="Lancamento"/>.</returns>
        public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, bool verTodosLancamentos, out LancamentoViewListInfo businessObject)
        {
            Mensagem mensagemRetorno = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(filter, sortOrder, rowStart, rowEnd, verTodosLancamentos);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
                return mensagemRetorno;
            }

            return mensagemRetorno;
        }

        /// <summary>
        /// Busca no servidor um objeto negócio pelo campo ID.
        /// </summary>
        /// <param name="id">Identificador do lançamento.</param>
        public static Mensagem TryGetById(Guid id, out LancamentoViewListInfo viewListInfo, bool verTodosLancamentos)
        {
            Mensagem mensagemRetorno = new Mensagem();
            viewListInfo = null;

            try
            {
                viewListInfo = GetById(id, verTodosLancamentos);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
                return mensagemRetorno;
            }

            return mensagemRetorno;
        }

        public static Mensagem TryGetByFormaPagamentoId(Guid formaPagamentoId, out LancamentoViewListInfo viewListInfo, bool verTodosLancamentos)
        {
            Mensagem mensagemRetorno = new Mensagem();
            viewListInfo = null;

            try
            {
                // The forma de pagamento Id is compared with the DocumentoTipo column.
                viewListInfo = Get(string.Format("DocumentoTipo='{0}'", formaPagamentoId), verTodosLancamentos);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
                return mensagemRetorno;
            }

            return mensagemRetorno;
        }

        /// <summary>
        /// Busca a quantidade associada ao filtro informado.
        /// </summary>
        /// <param name="filter">Expressão utilizada como filtro no where do comando SQL.</param>
        public static Mensagem TryGetCount(string filter, out int count)
        {
            Mensagem mensagemRetorno = new Mensagem();
            count = 0;

            try
            {
                count = GetCount(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
                return mensagemRetorno;
            }

            return mensagemRetorno;
        }

        /// <summary>
        /// Busca uma tarifa ou abatimento de um boleto.
        /// </summary>
        /// <param name="data">Data do abatimento no boleto.</param>
        /// <param name="valor">Valor da tarifa ou abatimento no boleto.</param>
        /// <param name="descricao">Descrição contida no abatimento.</param>
        /// <param name="observacoes">Observações contidas nos boleto. Já urlencoded.</param>
        public static Mensagem TryGetTarifaOuAbatimentoDeBoleto(DateTime data, decimal valor, string descricao, string observacoes, out LancamentoViewListInfo businessObject)
        {
            Mensagem mensagemRetorno = new Mensagem();
            businessObject = null;

            try
            {
                // Only non-deleted debits match. Valor is compared with LIKE, and observacoes must
                // already be URL-encoded so it matches the stored text.
                businessObject = Get(FilterParser.Format("Descricao='{0}' AND Data='{1}' AND Valor LIKE {2} AND Observacoes LIKE '{3}' AND LancamentoTipo='D' AND Excluido=0", descricao, data, valor, observacoes), false);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
                return mensagemRetorno;
            }

            return mensagemRetorno;
        }

        /// <summary>
        /// Busca o último lançamento conciliado.
        /// </summary>
        public static Mensagem TryGetUltimoConciliado(Guid contaId, out LancamentoViewListInfo businessObject)
        {
            Mensagem mensagemRetorno = new Mensagem();

            businessObject = null;
            try
            {
                // Range 1..1 with "Data DESC" becomes TOP 1, which returns the newest reconciled
                // launch of the account. Because start equals end, no count query runs. The access
                // check is bypassed.
                businessObject = LancamentoViewListInfo.Get(string.Format("ContaControleId = '{0}' AND ConciliacaoTransacaoHash <> '' AND Excluido=0", contaId), "Data DESC", 1, 1, true);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
                return mensagemRetorno;
            }

            return mensagemRetorno;
        }
        #endregion

        #region Classes

        /// <summary>
        /// Critério de pesquisa no banco de dados.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            /// <summary>
            /// Both row numbers at zero mean no paging.
            /// </summary>
            public int RowStart;
            public int RowEnd;
            public bool RetrieveTotalRowCount;
            public bool VerTodosLancamentos;

            /// <summary>
            /// Construtor.
            /// </summary>
            /// <param name="filter">Where da consulta.</param>
            /// <param name="rowStart">Número da linha que iniciará o conjunto de resultados.</param>
            /// <param name="rowEnd">Número da linha que finalizará o conjunto de resultados.</param>
            /// <param name="retrieveTotalRowCount">Indica se a contagem das linhas devem ser retornadas.</param>
            public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount, bool verTodosLancamentos)
            {
                this.Filter = filter;
                this.SortOrder = sortOrder;
                this.RowStart = rowStart;
                this.RowEnd = rowEnd;
                this.RetrieveTotalRowCount = retrieveTotalRowCount;
                this.VerTodosLancamentos = verTodosLancamentos;
            }
        }

        /// <summary>
        /// Comando de contagem em btach dentro do servidor.
        /// </summary>
        [Serializable()]
        private class GetCountCommand : Csla.CommandBase
        {
            private string _filter = string.Empty;

            /// <summary>
            /// Stays 0 when ExecuteScalar returns null.
            /// </summary>
            private int _count;
            public int Count
            {
                get { return this._count; }
            }

            public GetCountCommand(string filter)
            {
                this._filter = filter;
            }

            /// <summary>
            /// Envio e recebimento do comando de execução para o servidor.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                //abrindo a conexão com o banco de dados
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
                        //usamos o where para filtrar os resultados
                        string commandText = "SELECT count(*) FROM dbo.Financeiro_Lancamentos_View WITH (NOLOCK)";
                        if (this._filter != string.Empty)
                            commandText += " WHERE " + this._filter;

                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = commandText;

                        //FYI, o método ExecuteScalar retornará null caso seja passado WHERE com resultado vazio...
                        object result = cm.ExecuteScalar();
                        if (result != null)
                            this._count = (int)result;
                    }
                }
            }
        }

        /// <summary>
        /// Comando de busca de Id em batch dentro do servidor
        /// </summary>
        [Serializable()]
        private class GetIdCommand : Csla.CommandBase
        {
            private string _filter;

            /// <summary>
            /// Stays Guid.Empty when no row matches.
            /// </summary>
            private Guid _id = Guid.Empty;
            public Guid Id
            {
                get { return this._id; }
            }

            public GetIdCommand(string filter)
            {
                this._filter = filter;
            }

            /// <summary>
            /// Envio e recebimento do comando de execução para o servidor.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                //abrindo a conexão com o banco de dados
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
                        //usamos o where para filtrar os resultados
                        string commandText = "SELECT Id FROM dbo.Financeiro_Lancamentos_View WITH (NOLOCK)";
                        if (this._filter != string.Empty)
                            commandText += " WHERE " + this._filter;

                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = commandText;

                        //FYI, o método ExecuteScalar retornará null caso seja passado WHERE com resultado vazio...
                        object result = cm.ExecuteScalar();
                        if (result != null)
                            this._id = (Guid)result;
                    }
                }
            }
        }

        #endregion

        #region Totalizadores
        /// <summary>
        /// Created once per list instance; ProcessarTotalizadores adds to it, so it must run only
        /// once per fetch.
        /// </summary>
        private LancamentoTotalizadoresChildInfo _totalizadores = new LancamentoTotalizadoresChildInfo();

        public LancamentoTotalizadoresChildInfo Totalizadores
        {
            get { return this._totalizadores; }
        }

        private void ProcessarTotalizadores()
        {
            // Counts the items kept after the access check, which can differ from TotalRowCount.
            this._totalizadores.NumeroRegistros = this.Count;

            foreach (Lancamento item in this)
            {
                // ValorTotal adds every item regardless of its type.
                this._totalizadores.ValorTotal += item.Valor;

                if (item.LancamentoTipo == LancamentoTipoEnum.Credito)
                    this._totalizadores.ValorTotalCreditos += item.Valor;
                else if (item.LancamentoTipo == LancamentoTipoEnum.Debito)
                    this._totalizadores.ValorTotalDebitos += item.Valor;

                // Exact equality with today's date counts an item only if Data has no time part.
                // Dates after today go into neither total.
                if (item.Data == DateTime.Today)
                    this._totalizadores.ValorTotalVencimentoHoje += item.Valor;
                else if (item.Data < DateTime.Today)
                    this._totalizadores.ValorTotalVencido += item.Valor;
            }

            // Credits minus debits: for example, 500 in credits and 200 in debits give 300.
            this._totalizadores.ValorTotalMovimentacaoBancaria = this._totalizadores.ValorTotalCreditos - this._totalizadores.ValorTotalDebitos;
        }
        #endregion

        #region Busca por NumeroOS

        /// <summary>
        /// Doubles single quotes so the value stays inside a SQL string literal. Null stays null
        /// and is formatted as an empty string.
        /// </summary>
        private static string EscaparAspas(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        public static Mensagem GetByNumeroOS(string numeroOS, out LancamentoViewListInfo list, LancamentoSistemasEnum sistemaRemoto, bool verTodosLancamentos)
        {
            Mensagem msg = new Mensagem();
            // The default member is Financeiro. Its own launches have SistemaRemoto NULL, while
            // other systems are matched by code, such as "SIVPP".
            if (sistemaRemoto != default(LancamentoSistemasEnum))
            {
                msg = LancamentoViewListInfo.TryGet(string.Format("NumeroPedido='{0}' AND SistemaRemoto='{1}' AND Excluido=0", EscaparAspas(numeroOS), LancamentoSistemasListValue.GetCodigo(sistemaRemoto)), "Sequencia, Data", out list, verTodosLancamentos);
            }
            else
            {
                msg = LancamentoViewListInfo.TryGet(string.Format("NumeroPedido='{0}' AND SistemaRemoto is NULL AND Excluido=0", EscaparAspas(numeroOS)), "Sequencia, Data", out list, verTodosLancamentos);
            }
            return msg;
        }

        public static LancamentoViewListInfo GetReceberOsSemDinheiro(string servicoNumero)
        {
            // Always bypasses the access check.
            return Get(string.Format("LancamentoTipo = 'C' AND NumeroPedido = '{0}' AND DocumentoTipoNome <> 'DINHEIRO'", EscaparAspas(servicoNumero)), true);
        }

        public static LancamentoViewListInfo GetLancamentosDinheiro(string servicoNumero, string lancamentoTipo)
        {
            // Both the type and the number are escaped, because each sits inside quotes in the
            // filter.
            return Get(string.Format("LancamentoTipo = '{0}' AND NumeroPedido = '{1}' AND DocumentoTipoNome = 'DINHEIRO'", EscaparAspas(lancamentoTipo), EscaparAspas(servicoNumero)), true);
        }

        #endregion

        #region GETS ÚTEIS

        public static Mensagem ValorPendenteOSSivpp(decimal valorTotalServicos, string numeroOs, out decimal valor, bool verTodosLancamentos)
        {
            Mensagem retorno = new Mensagem();
            LancamentoViewListInfo listaLancamentosSivpp;
            // If the fetch fails, the list stays null and valor equals valorTotalServicos; the
            // error is in the returned Mensagem.
            retorno = GetByNumeroOS(numeroOs, out listaLancamentosSivpp, LancamentoSistemasEnum.Sivpp, verTodosLancamentos);
            decimal valorTotalLancamentos = 0.00M;
            if (listaLancamentosSivpp != null)
            foreach (Lancamento lancamento in listaLancamentosSivpp)
            {
                valorTotalLancamentos += lancamento.Valor;
            }
            // For example, services worth 1000 with launches of 300 and 200 leave 500 pending.
            valor = valorTotalServicos - valorTotalLancamentos;
            return retorno;
        }

        /// <summary>
        /// Calcula o valor total de todos os registros
        /// </summary>
        public decimal ObterValorTotalRegistros()
        {
            // Gives the same sum as Totalizadores.ValorTotal, but it is computed again from the
            // current items, so later additions or removals are included.
            decimal valorTotal = 0;
            foreach (Lancamento lancamento in this)
            {
                valorTotal += lancamento.Valor;
            }
            return valorTotal;
        }

        #endregion
    }
}
