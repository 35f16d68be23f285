using System;
using System.Data;
using System.Data.SqlClient;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoAutomaticaRegras
{
	/// <summary>
	/// Classe de lista ConciliacaoAutomaticaRegraViewListInfo
	/// Exibe a lista de todos os registros da ConciliacaoAutomaticaRegraViewChildInfo em uma busca completa ou informando um filtro,
    /// Permite obter informações referente a quantidade de linhas existentes  com o filtro informado.
	/// </summary>
    [Serializable]
    public class ConciliacaoAutomaticaRegraViewListInfo : Csla.ReadOnlyListBase<ConciliacaoAutomaticaRegraViewListInfo, ConciliacaoAutomaticaRegraViewChildInfo>, Csla.Core.IReportTotalRowCount
	{
		#region [ Propriedades ]

        /// <summary>
        /// Can exceed Count when the list holds one page of a larger result.
        /// </summary>
        private int _totalRowCount = 0;
        /// <summary>
        /// Informa a quantidade de linhas existentes no filtro.
        /// </summary>
		public int TotalRowCount
		{
			get { return _totalRowCount; }
		}
		
		#endregion

        #region [ Métodos ]

		private ConciliacaoAutomaticaRegraViewListInfo()
		{
		}

        /// <summary>
        /// Retorna a lista de regras de conciliação automática de acordo com a pesquisa que foi mandada
        /// </summary>
        /// <param name="filter">Pesquisa para trazer na lista</param>
        /// <returns></returns>
        public static ConciliacaoAutomaticaRegraViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        /// <summary>
        /// Retorna a lista de regras de conciliação automática de acordo com a pesquisa que foi mandada e com a ordenação desejada
        /// </summary>
        /// <param name="filter">Pesquisa para trazer na lista</param>
        /// <param name="sortOrder">Ordenação da pesquisa</param>
        /// <returns></returns>
        public static ConciliacaoAutomaticaRegraViewListInfo Get(string filter, string sortOrder)
        {
            // Zero for both bounds reads every matching row.
            return Get(filter, sortOrder, 0, 0);
        }

        /// <summary>
        /// Retorna a lista de regras de conciliação automática de acordo com a pesquisa que foi mandada, ordenação e com o início e fim da pesquisa
        /// </summary>
        /// <param name="filter">Pesquisa para trazer na lista</param>
        /// <param name="sortOrder">Ordenação da pesquisa</param>
        /// <param name="rowStart">Início da pesquisa</param>
        /// <param name="rowEnd">Fim da pesquisa</param>
        /// <returns></returns>
        public static ConciliacaoAutomaticaRegraViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // Only sortOrder goes through FilterParser.Parse here. The filter text is placed after
            // WHERE as given, and GetCount and GetId do the same.
            return Csla.DataPortal.Fetch<ConciliacaoAutomaticaRegraViewListInfo>(new FilterCriteria(filter, OtimizaCsla.FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        /// <summary>
        /// Retorna a lista de regras de conciliação automática de acordo com o Id que foi mandado
        /// </summary>
        /// <param name="id">Id da pesquisa</param>
        /// <returns></returns>
		public static ConciliacaoAutomaticaRegraViewListInfo GetById(Guid id)
		{
			// An Id with no match gives an empty list, not an exception.
			return Get(OtimizaCsla.FilterParser.Format("Id = '{0}'", id.ToString()));
		}

        /// <summary>
        /// Retorna o elemento Id do primeiro elemento da lista de acordo com o filtro.
        /// </summary>
        /// <param name="filter">Filtro</param>
        /// <returns></returns>
        public static Guid GetId(string filter)
        {
            // ExecuteScalar reads the first column of the first row, and the query has no ORDER
            // BY. With several matches, the query does not fix which Id comes back. Guid.Empty is
            // returned when nothing matches.
            return Csla.DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
        }

        /// <summary>
        /// Retorna a quantidade de linhas que a lista possui de acordo com o filtro.
        /// </summary>
        /// <param name="filter">Filtro</param>
        /// <returns></returns>
        public static int GetCount(string filter)
        {
            return Csla.DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        /// <summary>
        /// Retorna a lista Sortable da ConciliacaoAutomaticaRegraViewChildInfo
        /// </summary>
        /// <returns></returns>
        public Csla.SortedBindingList<ConciliacaoAutomaticaRegraViewChildInfo> GetSortedList()
        {
            // The sorted list is a view over this list, and sorting it does not reorder this list.
            return new Csla.SortedBindingList<ConciliacaoAutomaticaRegraViewChildInfo>(this);
        }

        #region [ DataPortal_Fetch ]

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
            // Add is refused on a read-only list, so the flag is lifted only while rows load.
            // Change events are held back so bound views are not notified once per row.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection (CoreLibrary.CoreDatabase.PrincipalConnections))
			{
				try { cn.Open(); }
				catch (Exception ex)
				{
					// Open failures are rethrown as DatabaseConnectionException with the
					// connection, kept apart from query errors.
					throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
				}
                ExecuteFetch(cn, criteria);
			}

			IsReadOnly = true;
            RaiseListChangedEvents = true;
		}

        private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, FilterCriteria criteria)
        {
            var whereClause = string.Empty;
            // An empty filter reads the whole view.
            if (criteria.Filter != string.Empty)
            {
                whereClause = " WHERE " + criteria.Filter;
            }

            var resultSort = string.Empty;
            if (criteria.SortOrder != string.Empty)
            {
                resultSort = " ORDER BY " + criteria.SortOrder;
            }

            // Every query on this view uses WITH (NOLOCK), so rows from uncommitted transactions
            // can appear.
            string cmdText = string.Empty;
			// RowEnd 0 means no paging: every matching row is read, whatever RowStart is.
			if(criteria.RowEnd > 0)
			{
                // The first page needs no numbering, because TOP RowEnd with the sort already
                // gives rows 1 to RowEnd.
                if (criteria.RowStart == 1)
                    cmdText = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_ConciliacaoAutomaticaRegras_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, whereClause, resultSort);
                else
                    cmdText = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_ConciliacaoAutomaticaRegras_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", resultSort != string.Empty ? resultSort : " ORDER BY Id", whereClause, criteria.RowStart, criteria.RowEnd);
            }
            else
            {
                cmdText = string.Format("SELECT * FROM dbo.Financeiro_ConciliacaoAutomaticaRegras_View WITH (NOLOCK) {0}{1}", whereClause, resultSort);
            }            

            using (CoreLibrary.OtmSqlCommand cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = cmdText;
                using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        Add(ConciliacaoAutomaticaRegraViewChildInfo.Get(dr));
                    }
                }
            }

            _totalRowCount = this.Count;
            // TotalRowCount is corrected only for a paged range wider than one row. A full page
            // (RowEnd - RowStart + 1 rows loaded) may have more rows after it, so the total is
            // counted in the database. A shorter page is the last one, so the total is the rows
            // before it plus those loaded: RowStart 21, RowEnd 30 with 4 rows loaded gives 4 + 21
            // - 1 = 24.
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                if ((criteria.RowEnd - criteria.RowStart + 1) == this.Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        // Get always passes true for RetrieveTotalRowCount, so a full page always
                        // costs a second query with the same filter.
                        _totalRowCount = GetCount(criteria.Filter);
                    }
                }
                else
                {
                    _totalRowCount = this.Count + criteria.RowStart - 1;
                }
            }
        }
		#endregion

        /// <summary>
        /// Pesquisa o item pelo seu identificador
        /// </summary>
        public ConciliacaoAutomaticaRegraViewChildInfo FindBy(Guid id)
        {
            foreach (var item in this)
            {
                if (item.Id.Equals(id))
                {
                    return item;
                }
            }
            // Only rows already loaded are searched, and a missing Id throws instead of returning
            // null.
            throw new ArgumentException("Elemento não encontrado na lista");
        }
		#endregion

        #region [ Métodos TRY ]

        /// <summary>
        /// Tenta selecionar a lista de  ConciliacaoAutomaticaRegraViewChildInfo de acordo com a pesquisa desejada
        /// </summary>
        /// <param name="filter">Pesquisa para trazer na lista</param>
        /// <param name="businessObject">Lista ConciliacaoAutomaticaRegraViewListInfo</param>
        /// <returns></returns>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, out ConciliacaoAutomaticaRegraViewListInfo businessObject)
        {
            // Any exception, including a connection failure, is turned into the returned Mensagem
            // by CatchGetBlock. On failure businessObject stays null, so the message has to be
            // checked before the list is used.
            var mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Tenta selecionar a lista de  ConciliacaoAutomaticaRegraViewChildInfo de acordo com a pesquisa desejada, juntamente com a ordenação
        /// </summary>
        /// <param name="filter">Pesquisa para trazer na lista</param>
        /// <param name="sortOrder">Ordenação da pesquisa</param>
        /// <param name="businessObject">Lista ConciliacaoAutomaticaRegraViewListInfo</param>
        /// <returns></returns>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out ConciliacaoAutomaticaRegraViewListInfo businessObject)
        {
            var mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Tenta selecionar a lista de  ConciliacaoAutomaticaRegraViewChildInfo de acordo com a pesquisa desejada, juntamente com as opções de ordenação, início e fim da pesquisa
        /// </summary>
        /// <param name="filter">Pesquisa para trazer na lista</param>
        /// <param name="sortOrder">Ordenação da pesquisa</param>
        /// <param name="rowStart">Início da pesquisa</param>
        /// <param name="rowEnd">Fim da pesquisa</param>
        /// <param name="businessObject">Lista ConciliacaoAutomaticaRegraViewListInfo</param>
        /// <returns></returns>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out ConciliacaoAutomaticaRegraViewListInfo businessObject)
        {
            var mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Tenta selecionar a lista de  ConciliacaoAutomaticaRegraViewChildInfo de acordo com a pesquisa desejada pelo seu Id
        /// </summary>
        /// <param name="id">Id da pesquisa</param>
        /// <param name="businessObject">Lista ConciliacaoAutomaticaRegraViewListInfo</param>
        /// <returns></returns>
        public static OtimizaCoreSF.Mensagem TryGetById(Guid id, out ConciliacaoAutomaticaRegraViewListInfo businessObject)
        {
            var mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = GetById(id);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Tenta selecionar a lista de  ConciliacaoAutomaticaRegraViewChildInfo de acordo com a pesquisa desejada, retornando a quantidade de linhas existente na pesquisa
        /// </summary>
        /// <param name="filter">Pesquisa para trazer na lista</param>
        /// <param name="count">Quantidade de linhas da lista</param>
        /// <returns></returns>
        public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
        {
            var mensagem = new OtimizaCoreSF.Mensagem();
            // On failure count stays 0, which cannot be told apart from an empty result without
            // the message.
            count = 0;
            try
            {
                count = GetCount(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Tenta selecionar a lista de  ConciliacaoAutomaticaRegraViewChildInfo ativos de acordo com a grupo gerencial desejada
        /// </summary>
        /// <param name="grupoGerencialId">Grupo gerencial ativo desejado</param>
        /// <param name="businessObject">Lista ConciliacaoAutomaticaRegraViewListInfo</param>
        /// <returns></returns>
        public static OtimizaCoreSF.Mensagem TryGetAtivosByGrupoGerencial(Guid grupoGerencialId, out ConciliacaoAutomaticaRegraViewListInfo businessObject)
        {
            var mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                // Active rules of one group, ordered by Ordem ascending through the sort path of
                // Get.
                businessObject = Get(string.Format("GrupoGerencialId = '{0}' AND Ativo = 1", grupoGerencialId), "Ordem asc");
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        #endregion

        #region [ Critérios ]

        /// <summary>
        /// Criteria pass through the data portal, which may serialize them.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            public int RowStart = 0;
            public int RowEnd = 0;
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
        private class GetCountCommand : Csla.CommandBase
        {
            public int Count
            {
                get { return _count; }
            }

            private int _count = 0;
            private string _filter = string.Empty;
            
            public GetCountCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
                {
                    try { cn.Open(); }
                    catch (Exception ex)
                    {
                        throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (CoreLibrary.OtmSqlCommand cmd = cn.CreateCommand())
                    {
                        string cmdText = "SELECT count(*) FROM dbo.Financeiro_ConciliacaoAutomaticaRegras_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            cmdText += " WHERE " + _filter;
                        }

                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = cmdText;
                        object obj = cmd.ExecuteScalar();
                        if (obj != null)
                        {
                            // count(*) yields an int, so the direct cast matches the column type.
                            _count = (int)obj;
                        }
                    }
                }
            }
        }

        [Serializable()]
        private class GetIdCommand : Csla.CommandBase
        {
            public Guid Id
            {
                get { return _id; }
            }

            private Guid _id = Guid.Empty;
            private string _filter;
            public GetIdCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
                {
                    try { cn.Open(); }
                    catch (Exception ex)
                    {
                        throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (CoreLibrary.OtmSqlCommand cmd = cn.CreateCommand())
                    {
                        string cmdText = "SELECT Id FROM dbo.Financeiro_ConciliacaoAutomaticaRegras_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            cmdText += " WHERE " + _filter;
                        }

                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = cmdText;
                        object obj = cmd.ExecuteScalar();
                        if (obj != null)
                        {
                            _id = (Guid)obj;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
