using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Windows.Forms;
using Csla;
using Csla.Core;
using Csla.Data;
using OtimizaCoreSF;
using OtimizaCsla;
using CoreLibrary;

namespace FinanceiroLibrary.Contratos
{
    /// <summary>
    /// Read-only list of rows from dbo.Financeiro_Contratos_View, with optional server-side paging.
    /// TotalRowCount reports the full result size for pagers.
    /// </summary>
    [Serializable]
    public class ContratoViewListInfo : ReadOnlyListBase<ContratoViewListInfo, ContratoViewChildInfo>, IReportTotalRowCount
	{

        #region Construtores

		private ContratoViewListInfo()
		{ /* require use of factory methods */ }

		/// <summary>
		/// Busca todos os itens de acordo com os parametros fornecidos e formatados
        /// na ordem ID, Descricao
		/// </summary>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
		public static ContratoViewListInfo Get(Guid unidadeOrganizacionalId)
		{
            // Guid.Empty for the current item and 0 for rowStart and rowEnd mean no extra item and
            // no paging, so every row of the unit is returned.
            return Get(Guid.Empty, unidadeOrganizacionalId, string.Empty, string.Empty, 0, 0);
		}

		/// <summary>
		/// Busca todos os itens filtrados de acordo com o parametro fornecido e formatados
        /// na ordem ID, Descricao
		/// </summary>
		/// <param name="filter">A condicao SQL WHERE</param>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
		public static ContratoViewListInfo Get(string filter, Guid unidadeOrganizacionalId)
		{
            return Get(Guid.Empty, unidadeOrganizacionalId, filter, string.Empty, 0, 0);
		}

		/// <summary>
		/// Busca os itens filtrados com paginacao de acordo com os parametros fornecidos e formatados
		/// na ordem ID, Descricao
		/// </summary>
		/// <param name="filter">A condicao SQL WHERE</param>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
		/// <param name="rowStart">Indica a linha inicial</param>
		/// <param name="rowEnd">Indica a linha final</param>
		public static ContratoViewListInfo Get(string filter, Guid unidadeOrganizacionalId, int rowStart, int rowEnd)
		{
            return Get(Guid.Empty, unidadeOrganizacionalId, filter, string.Empty, rowStart, rowEnd);
		}

		/// <summary>
		/// Busca todos os itens filtrados e ordenados de acordo com os parametros fornecidos e formatados
		/// na ordem Descricao, ID
		/// </summary>
		/// <param name="filter">A condicao SQL WHERE</param>
		/// <param name="sortOrder">A condicao SQL ORDER</param>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
		public static ContratoViewListInfo Get(string filter, string sortOrder, Guid unidadeOrganizacionalId)
		{
            return Get(Guid.Empty, unidadeOrganizacionalId, filter, sortOrder, 0, 0);
		}

        /// <summary>
		/// Busca todos os itens filtrados e ordenados de acordo com os parametros fornecidos e formatados
		/// na ordem Descricao, ID
		/// </summary>
        /// <param name="itemAtualId">Indica o ID do item aberto atualmente na tela</param>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
		/// <param name="filter">A condicao SQL WHERE</param>
		/// <param name="sortOrder">A condicao SQL ORDER</param>
        /// <param name="rowStart">Indica a linha inicial</param>
        /// <param name="rowEnd">Indica a linha final</param>
        public static ContratoViewListInfo Get(Guid itemAtualId, Guid unidadeOrganizacionalId, string filter,
            string sortOrder, int rowStart, int rowEnd)
        {
            // The final WHERE text is built from up to three parts in this order: current item,
            // unit, caller filter.
            string newFilter = string.Empty;

            // The current item's Id is placed before an OR. SQL gives AND precedence over OR, so
            // that row is returned even if it is outside the unit or the caller's filter.
            if (itemAtualId != Guid.Empty)
            {
                newFilter += string.Format("Id = '{0}' OR ", itemAtualId.ToString());
            }

            // This part always ends in " AND ". It relies on a following caller filter, or on the
            // trim below, to form a complete condition.
            if (unidadeOrganizacionalId != Guid.Empty)
            {
                newFilter += FilterParser.Format("UnidadeOrganizacionalId = '{0}' AND ", unidadeOrganizacionalId.ToString());
            }

            if (filter != string.Empty)
            {
                newFilter += filter;
            }

            // Removes the dangling " AND " (5 characters) left when no caller filter follows. For
            // example, "UnidadeOrganizacionalId = 'x' AND " becomes "UnidadeOrganizacionalId =
            // 'x'".
            if (newFilter.EndsWith(" AND "))
            {
                newFilter = newFilter.Remove(newFilter.Length - 5, 5);
            }

            // Every fetch from here asks for an accurate total count, which can cost a second
            // COUNT query when a page comes back full.
            return DataPortal.Fetch<ContratoViewListInfo>(new FilterCriteria(
                newFilter, sortOrder, rowStart, rowEnd, true));
        }

        /// <summary>
        /// Busca um item na coleção através do seu Id. Não preenche a coleção.
        /// Filtro: Id = '{0}'
        /// </summary>
        /// <param name="id">ID da entidade buscada</param>
        public static ContratoViewListInfo GetById(Guid id, Guid unidadeOrganizacionalId)
        {
            // The Id condition is combined with the unit restriction, so an Id from another unit
            // returns an empty list.
            return Get(FilterParser.Format(@"Id = '{0}'", id), unidadeOrganizacionalId);
        }

        /// <summary>
        /// Busca a coleçao inteira já ordenada
        /// </summary>
        public SortedBindingList<ContratoViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<ContratoViewChildInfo>(this);
        }

		/// <summary>
		/// Busca a quantidade de itens cadastrados
		/// </summary>
		public static int GetCount()
		{
			return GetCount(string.Empty);
		}

		/// <summary>
		/// Busca a quantidade de itens filtrados
		/// </summary>
		/// <param name="filter">A condicao SQL WHERE</param>
		public static int GetCount(string filter)
		{
			// The filter is applied as given, with no unit restriction added, so the count spans
			// all units unless the filter limits it.
			return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}
		#endregion

		#region Métodos

        /// <summary>
		/// Busca o id a partir do filtro
		/// </summary>
		/// <param name="filter">A condicao SQL WHERE</param>
		public static Guid GetId(string filter)
		{
			return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}

        /// <summary>
		/// Busca um item na coleção através do seu Id. Não preenche a coleção.
		/// Filtro: Id = Id
		/// </summary>
		/// <param name="id">ID da entidade buscada</param>
        public static ContratoViewListInfo GetById(Guid id)
        {
            // No unit restriction is added, so the contract is found whatever unit it belongs to.
            return Get(FilterParser.Format(@"Id='{0}'", id.ToString()), Guid.Empty);
        }

        /// <summary>
        /// Busca os itens a partir do número fornecido para
        /// rolar a página procurando o Id informado
        /// </summary>
        /// <param name="itemAtualId">Indica o ID do item aberto atualmente na tela</param>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
        /// <param name="contatoId">Indica o ID do contato informado para pesquisa</param>
        /// <param name="filter">A condicao SQL WHERE</param>
        public static ContratoViewListInfo GetByNumero(Guid itemAtualId, Guid unidadeOrganizacionalId, Guid contatoId, string filter)
        {
            return GetByNumero(itemAtualId, unidadeOrganizacionalId, contatoId, filter, 0, 0);
        }

        /// <summary>
        /// Busca os itens a partir do número fornecido para
        /// rolar a página procurando o número informado
        /// Filtro: Numero like '%{0}%' and ContatoId = '{1}' and Ativo = 1
        /// </summary>
        /// <param name="itemAtualId">Indica o ID do item aberto atualmente na tela</param>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
        /// <param name="contatoId">Indica o ID do contato informado para pesquisa</param>
        /// <param name="numero">Numero da busca</param>
        /// <param name="rowStart">Indica a linha inicial</param>
        /// <param name="rowEnd">Indica a linha final</param>
        public static ContratoViewListInfo GetByNumero(Guid itemAtualId, Guid unidadeOrganizacionalId, Guid contatoId, string numero, int rowStart, int rowEnd)
        {
            string filter = string.Empty;

            if (numero != string.Empty)
            {
                // The number matches as a substring anywhere in Numero.
                filter += FilterParser.Format(@"Numero LIKE '%{0}%' AND ", numero);
            }

            if (contatoId != Guid.Empty)
            {
                filter += FilterParser.Format(@" ContatoId = '{0}' AND ", contatoId.ToString());
            }

            // Appended last and always present, so the conditions above never leave a trailing AND
            // and only active contracts are returned.
            filter += FilterParser.Format(@" Ativo = 1");

            return Get(itemAtualId, unidadeOrganizacionalId, filter, string.Empty, rowStart, rowEnd);
        }

        /// <summary>
        /// Busca os itens pertencentes a um determinado contato
        /// </summary>
        /// <param name="contatoId">ID do contato</param>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
        public static ContratoViewListInfo GetByContato(Guid contatoId, Guid unidadeOrganizacionalId)
        {
            // With no contact, this falls back to every contract of the unit, inactive ones
            // included. That differs from GetByContatoeAtivo, which keeps the Ativo filter.
            if (contatoId != Guid.Empty)
                return Get(FilterParser.Format("ContatoId = '{0}' AND Ativo = 1", contatoId), unidadeOrganizacionalId);
            else
                return Get(unidadeOrganizacionalId);
        }
        public static ContratoViewListInfo GetByContatoeAtivo(Guid contatoId,Guid unidadeOrganizacionalId)
        {
            if (contatoId != Guid.Empty)
            {
                return Get(FilterParser.Format("(ContatoId = '{0}') AND Ativo = 1", contatoId), unidadeOrganizacionalId);
                
            }
            else
            {
                // With no contact, this still restricts the result to active contracts of the
                // unit.
                return Get("Ativo = 1", unidadeOrganizacionalId);
            }
        }
        public static ContratoViewListInfo GetByContatoeAtivo(Guid contatoId, Guid unidadeOrganizacionalId,Int32 rowstart,Int32 rowend)
        {
            if (contatoId != Guid.Empty)
            {
                return Get(FilterParser.Format("(ContatoId = '{0}') AND Ativo = 1", contatoId), unidadeOrganizacionalId,rowstart,rowend);

            }
            else
            {
                return Get("Ativo = 1", unidadeOrganizacionalId,rowstart,rowend);
            }
        }
		#endregion

		#region Paginação no Lado Servidor

        /// <summary>
        /// Must stay serializable so it can cross the data portal to the server side.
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

        /// <summary>
        /// ReadOnlyListBase rejects Add while IsReadOnly is true, so it is lifted for the load.
        /// List-changed events are also suppressed, so bindings are not notified once per row.
        /// </summary>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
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
                    // Connection failures are rethrown as DatabaseConnectionException carrying the
                    // connection, so callers can tell them apart from query errors.
                    throw new DatabaseConnectionException(cn.SqlConnection, e);
                }
                ExecuteFetch(cn, criteria);
            }
            this.IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            string filter = string.Empty;
            string sortOrder = string.Empty;
            string fetchSql = string.Empty;

            // criteria.Filter and criteria.SortOrder are inserted verbatim after WHERE and ORDER
            // BY, so they must be complete SQL fragments without those keywords.
            if (criteria.Filter != string.Empty)
                filter = " WHERE " + criteria.Filter;

            if (criteria.SortOrder != string.Empty)
                sortOrder = " ORDER BY " + criteria.SortOrder;

            // RowEnd of 0 or less disables paging and returns all matching rows.
            if (criteria.RowEnd > 0)
            {
                // A page starting at row 1 needs only TOP, avoiding the ROW_NUMBER subquery.
                if (criteria.RowStart == 1)
                {
                    fetchSql =
                        string.Format("SELECT TOP {0} * FROM dbo.Financeiro_Contratos_View{1}{2}",
                                      criteria.RowEnd, filter, sortOrder);
                }
                else
                {
                    // ROW_NUMBER requires an ORDER BY inside OVER, so Id is used when no sort
                    // order was given. The filter goes in the inner query, so numbering counts
                    // only matching rows. For example, rows 21 to 40 take Row values 21 through 40
                    // of the filtered, sorted set.
                    fetchSql =
                        string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_Contratos_View{1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
                                      sortOrder != string.Empty ? sortOrder : " ORDER BY Id", filter, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                fetchSql =
                    string.Format("SELECT * FROM dbo.Financeiro_Contratos_View{0}{1}",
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
                        this.Add(ContratoViewChildInfo.Get(dr));
                    }
                }
            }

            // Without paging, the rows loaded are the total.
            _totalRowCount = this.Count;

            // Single-row requests (RowStart equal to RowEnd) keep the loaded count as the total.
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                // A full page, for example 20 rows for rows 21 to 40, may have more rows after it,
                // so only a separate count gives the real total.
                if ((criteria.RowEnd - criteria.RowStart + 1) == this.Count)
                {
                    // If we have a full page then we need to do another query to get an accurate
                    // record count...

                    if (criteria.RetrieveTotalRowCount)
                        _totalRowCount = GetCount(criteria.Filter);
                }
                else
                {
                    // A short page is the last one, so the total is derivable. For example, rows
                    // 21 to 40 returning 7 rows give 7 + 21 - 1 = 27.
                    _totalRowCount = this.Count + criteria.RowStart - 1;
                }
            }
        }
        /// <summary>
        /// Linear scan that returns the first item with that Id. It throws rather than returning
        /// null when none matches.
        /// </summary>
        public ContratoViewChildInfo FindBy(Guid id)
        {
            foreach (ContratoViewChildInfo item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }

            throw new IndexOutOfRangeException("Elemento não encontrado na lista");
        }
        int _totalRowCount;
        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }
        #endregion

        #region Métodos Try

        /// <summary>
        /// Tenta buscar todos os itens
        /// </summary>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
        /// <param name="businessObject">Objeto retornado</param>
        public static Mensagem TryGet(Guid unidadeOrganizacionalId, out
            ContratoViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            // On failure this stays null and the error details go into the returned Mensagem, so
            // callers must check the message before using the list.
            businessObject = null;
            try
            {
                businessObject = Get(unidadeOrganizacionalId);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        /// <summary>
        /// Tenta buscar todos os itens com filtro
        /// </summary>
        /// <param name="filter">A condicao SQL WHERE</param>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
        /// <param name="businessObject">Objeto retornado</param>
        public static Mensagem TryGet(string filter, Guid unidadeOrganizacionalId, out
            ContratoViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, unidadeOrganizacionalId);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        /// <summary>
        /// Tenta buscar todos os itens com filtro e com ordenação
        /// </summary>
        /// <param name="filter">A condicao SQL WHERE</param>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
        /// <param name="sortOrder">Ordenação dos dados</param>
        /// <param name="businessObject">Objeto retornado</param>
        public static Mensagem TryGet(string filter, Guid unidadeOrganizacionalId,
            string sortOrder, out ContratoViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder, unidadeOrganizacionalId);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        /// <summary>
        /// Tenta buscar todos os itens com paginação, com filtro e com ordenação
        /// </summary>
        /// <param name="filter">A condicao SQL WHERE</param>
        /// <param name="unidadeOrganizacionalId">Indica o ID da unidade organizacional atual</param>
        /// <param name="sortOrder">Ordenação dos dados</param>
        /// <param name="rowStart">Row start</param>
        /// <param name="rowEnd">Row End</param>
        /// <param name="businessObject">Objeto retornado</param>
        public static Mensagem TryGet(string filter, Guid unidadeOrganizacionalId,
            string sortOrder, int rowStart, int rowEnd, out ContratoViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(Guid.Empty,unidadeOrganizacionalId, filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        /// <summary>
        /// Tenta buscar o contador de itens
        /// </summary>
        /// <param name="count">Resultado da busca</param>
        public static Mensagem TryGetCount(out int count)
        {
            Mensagem msg = new Mensagem();
            // Stays 0 when the count fails; the returned Mensagem tells a failure apart from an
            // empty table.
            count = 0;
            try
            {
                count = GetCount();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        /// <summary>
        /// Tenta buscar o contador de itens com filtro
        /// </summary>
        /// <param name="filter">A condicao SQL WHERE</param>
        /// <param name="count">Resultado da busca</param>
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

        /// <summary>
        /// Tenta buscar um item
        /// </summary>
        /// <param name="id">ID do item</param>
        /// <param name="obj">Resultado da busca</param>
        public static Mensagem TryGetById(Guid id, out ContratoViewListInfo obj)
        {
            Mensagem msg = new Mensagem();
            // Stays null on failure; a missing Id is not a failure and yields an empty list.
            obj = null;
            try
            {
                obj = GetById(id);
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
                        string getCountQuery = "SELECT count(*) FROM dbo.Financeiro_Contratos_View";

                        // The filter is appended verbatim and gets no unit restriction.
                        if (_filter != string.Empty)
                            getCountQuery = getCountQuery + " WHERE " + _filter;
                       
                        cm.CommandType = CommandType.Text;
                        cm.CommandText = getCountQuery;
                        object result = cm.ExecuteScalar();
                        // COUNT(*) always returns one row of SQL int, which is why the direct cast
                        // to int holds.
                        if (result != null)
                            _count = (int)result;
                    }
                }
            }
        }

        [Serializable()]
        private class GetIdCommand : CommandBase
        {
            private Guid _id = Guid.Empty;
            public Guid Id { get { return _id; } }

            private string _filter;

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
                    catch (Exception e)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, e);
                    }

                    using (OtmSqlCommand cm = cn.CreateCommand())
                    {
                        // When several rows match, ExecuteScalar returns the Id from the first row
                        // only.
                        string getIdQuery = "SELECT Id FROM dbo.Financeiro_Contratos_View";

                        if (_filter != string.Empty)
                            getIdQuery = getIdQuery + " WHERE " + _filter;

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = getIdQuery;
                        object result = cm.ExecuteScalar();
                        // No matching row gives null, which leaves Id as Guid.Empty.
                        if (result != null)
                            _id = (Guid)result;
                    }
                }
            }
        }

        #endregion
    }
}
