using System;
using System.Data;
using TalberiaCsla = OtimizaCsla;
using TalberiaCoreSF = OtimizaCoreSF;


namespace FinanceiroLibrary.OrdensServicos
{
	/// <summary>
	/// Lista de informações para <see cref="OrdemServicoViewChildInfo" />.
	/// </summary>
	[global::System.Serializable]
	public class OrdemServicoViewListInfo : Csla.ReadOnlyListBase<OrdemServicoViewListInfo, OrdemServicoViewChildInfo>, Csla.Core.IReportTotalRowCount
	{

		#region Construtores
		#region Construtores privados
		/// <summary>
		/// Construtor privado; deve ser usado o método Get com parâmetros.
		/// </summary>
		private OrdemServicoViewListInfo()
			: base()
		{
		}
		#endregion
		#endregion
		#region Métodos públicos


		#region Métodos estáticos de recuperação de lista
		/// <summary>
		/// Recupera os itens da lista.
		/// </summary>
		/// <param name="filter">Critério de busca.</param>
		/// <returns>Lista de itens <see cref="OrdemServicoViewChildInfo" />.</returns>
		public static OrdemServicoViewListInfo Get(string filter)
		{
			return Get(filter, string.Empty);
		}


		/// <summary>
		/// Recupera os itens da lista.
		/// </summary>
		/// <param name="filter">Critério de busca.</param>
		/// <param name="sortOrder">Critério de ordenação.</param>
		/// <returns>Lista de itens <see cref="OrdemServicoViewChildInfo" />.</returns>
		public static OrdemServicoViewListInfo Get(string filter, string sortOrder)
		{
			// A row range of 0,0 means no paging.
			return Get(filter, sortOrder, 0, 0);
		}


		/// <summary>
		/// Recupera os itens da lista.
		/// </summary>
		/// <param name="filter">Critério de busca.</param>
		/// <param name="sortOrder">Critérios de Ordenação.</param>
		/// <param name="rowStart">Linha inicial (utilizada para paginação).</param>
		/// <param name="rowEnd">Linha Final (utilizada para paginação).</param>
		/// <returns>Lista de itens <see cref="OrdemServicoViewChildInfo" />.</returns>
		public static OrdemServicoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
		{
			// Only sortOrder goes through FilterParser.Parse here. The filter is used as given.
			// TotalRowCount is always requested.
			return Csla.DataPortal.Fetch<OrdemServicoViewListInfo>(new FilterCriteria(filter, TalberiaCsla.FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
		}
		#endregion


		#region Métodos estáticos de recuperação de objetos específicos
		/// <summary>
		/// Recupera um item da lista.
		/// </summary>
		/// <param name="id">Id do item.</param>
		/// <returns>Um item <see cref="OrdemServicoViewChildInfo" />.</returns>
		public static OrdemServicoViewListInfo GetById(Guid id)
		{
			return Get(TalberiaCsla.FilterParser.Format("Id = '{0}'", id.ToString()));
		}


		/// <summary>
		/// Retorna o Id de um objeto com base no filtro.
		/// </summary>
		/// <param name="filter">Filtro da pesquisa.</param>
		/// <returns>Id do objeto</returns>
		public static Guid GetId(string filter)
		{
			// Returns the Id of the first row the filter returns, or Guid.Empty when nothing
			// matches.
			return Csla.DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}


		/// <summary>
		/// Retorna o número de registros referente a pesquisa.
		/// </summary>
		/// <param name="filter">Filtro da pesquisa.</param>
		/// <returns>Quantidade de registros encontrados com base no filtro passado.</returns>
		public static int GetCount(string filter)
		{
			return Csla.DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}
		#endregion


		#region GetSortedList
		/// <summary>
		/// Get a sorted list of the items in the collection. 
		/// </summary>
		/// <returns>Lista ordenada de itens <see cref="OrdemServicoViewChildInfo" />.</returns>
		public Csla.SortedBindingList<OrdemServicoViewChildInfo> GetSortedList()
		{
			return new Csla.SortedBindingList<OrdemServicoViewChildInfo>(this);
		}
		#endregion
		#endregion
		#region Métodos privados


		#region Data Portal
		/// <summary>
		/// Recupera o objeto do banco de dados.
		/// </summary>
		/// <param name="criteria">Critério.</param>
		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// Adding items needs the list writable with events off. Both are restored after
			// loading.
			RaiseListChangedEvents = false;
			IsReadOnly = false;

			using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					// A failed Open is wrapped so callers receive the connection details with the
					// cause.
					throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
				}

				ExecuteFetch(cn, criteria);
			}

			IsReadOnly = true;
			RaiseListChangedEvents = true;
		}


		/// <summary>
		/// SQL para recuperação do objeto do banco de dados.
		/// </summary>
		/// <param name="cn">Objeto de conexão com o banco de dados.</param>
		/// <param name="criteria">Critério.</param>
		private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, FilterCriteria criteria)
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


			string commText = string.Empty;
			// Paging applies only when RowEnd > 0, and both limits are inclusive, 1-based row
			// numbers.
			if (criteria.RowEnd > 0)
			{
				// The first page needs no row numbering, so TOP RowEnd is enough.
				if (criteria.RowStart == 1)
				{
					commText = string.Format("SELECT TOP {0} * FROM dbo.Principal_OrdensServicos_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filter, sortOrder);
				}
				else
				{
					// ROW_NUMBER needs an ORDER BY, so ORDER BY Id is used when none is given.
					// RowStart 21 and RowEnd 40 give rows 21 to 40. TOP RowEnd only caps the
					// result.
					commText = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Principal_OrdensServicos_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sortOrder != string.Empty ? sortOrder : " ORDER BY Id", filter, criteria.RowStart, criteria.RowEnd);
				}
			}
			else
			{
				commText = string.Format("SELECT * FROM dbo.Principal_OrdensServicos_View WITH (NOLOCK) {0}{1}", filter, sortOrder);
			}

			using (CoreLibrary.OtmSqlCommand cmd = cn.CreateCommand())
			{
				cmd.CommandType = System.Data.CommandType.Text;
				cmd.CommandText = commText;
				using (Csla.Data.SafeDataReader dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
				{
					while (dr.Read())
					{
						Add(OrdemServicoViewChildInfo.Get(dr));
					}
				}
			}

			// A full page means more rows may exist, so a separate count query runs. A short page
			// is the last one, so its size gives the total. RowStart 21, RowEnd 40 and 7 rows give
			// 27. When RowStart equals RowEnd the total stays at Count.
			_totalRowCount = Count;
			if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
			{
				if (criteria.RowEnd - criteria.RowStart + 1 == Count)
				{
					if (criteria.RetrieveTotalRowCount)
					{
						_totalRowCount = GetCount(criteria.Filter);
					}
				}
				else
				{
					_totalRowCount = Count + criteria.RowStart - 1;
				}
			}
		}
		#endregion


		#region FindBy
		/// <summary>
		/// Este método busca em memória todos os itens retornados da lista.
		/// </summary>
		/// <param name="id">Id do item.</param>
		/// <returns>Um item <see cref="OrdemServicoViewChildInfo" />.</returns>
		public OrdemServicoViewChildInfo FindBy(Guid id)
		{
			// Searches only the rows already loaded, one by one. A missing Id throws
			// ArgumentException rather than returning null.
			foreach (OrdemServicoViewChildInfo item in this)
			{
				if (item.Id.Equals(id))
				{
					return item;
				}
			}

			throw new ArgumentException("Elemento não encontrado na lista");
		}
		#endregion
		#endregion
		#region Propriedades


		int _totalRowCount = 0;
		/// <summary>
		/// Número total de registros da pesquisa sem paginação.
		/// </summary>
		/// <value>Número de registros.</value>
		public int TotalRowCount
		{
			get { return _totalRowCount; }
		}
		#endregion


		#region Métodos públicos estáticos
		#region TryGet
		/// <summary>
		/// Tenta recuperar os itens da lista.
		/// </summary>
		/// <param name="filter">Critério de busca.</param>
		/// <param name="businessObject">Objeto de negócio a ser passado como parâmetro out.</param>
		/// <returns>Mensagem de resultado.</returns>
		public static TalberiaCoreSF.Mensagem TryGet(string filter, out OrdemServicoViewListInfo businessObject)
		{
			// TryGet never throws. Any exception is turned into the returned Mensagem and
			// businessObject stays null.
			TalberiaCoreSF.Mensagem message = new TalberiaCoreSF.Mensagem();
			businessObject = null;

			try
			{
				businessObject = Get(filter);
			}
			catch (Exception ex)
			{
				TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
			}

			return message;
		}


		/// <summary>
		/// Tenta recuperar os itens da lista.
		/// </summary>
		/// <param name="filter">Critério de busca.</param>
		/// <param name="sortOrder">Critério de ordenação.</param>
		/// <param name="businessObject">Objeto de negócio a ser passado como parâmetro out.</param>
		/// <returns>Mensagem de resultado.</returns>
		public static TalberiaCoreSF.Mensagem TryGet(string filter, string sortOrder, out OrdemServicoViewListInfo businessObject)
		{
			TalberiaCoreSF.Mensagem message = new TalberiaCoreSF.Mensagem();
			businessObject = null;

			try
			{
				businessObject = Get(filter, sortOrder);
			}
			catch (Exception ex)
			{
				TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
			}

			return message;
		}


		/// <summary>
		/// Tenta recuperar os itens da lista.
		/// </summary>
		/// <param name="filter">Critério de busca.</param>
		/// <param name="sortOrder">Critério de ordenação.</param>
        /// <param name="rowStart">Linha inicial (utilizada para paginação).</param>
		/// <param name="rowEnd">Linha Final (utilizada para paginação).</param>
		/// <param name="businessObject">Objeto de negócio a ser passado como parâmetro out.</param>
		/// <returns>Mensagem de resultado.</returns>
		public static TalberiaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out OrdemServicoViewListInfo businessObject)
		{
			TalberiaCoreSF.Mensagem message = new TalberiaCoreSF.Mensagem();
			businessObject = null;

			try
			{
				businessObject = Get(filter, sortOrder, rowStart, rowEnd);
			}
			catch (Exception ex)
			{
				TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
			}

			return message;
		}


		/// <summary>
		/// Tenta recuperar um item da lista.
		/// </summary>
		/// <param name="id">Id do item.</param>
		/// <param name="businessObject">Objeto de negócio a ser passado como parâmetro out.</param>
		/// <returns>Mensagem de resultado.</returns>
		public static TalberiaCoreSF.Mensagem TryGetById(Guid id, out OrdemServicoViewListInfo businessObject)
		{
			// Failure leaves businessObject null and the error in the Mensagem.
			TalberiaCoreSF.Mensagem message = new TalberiaCoreSF.Mensagem();
			businessObject = null;

			try
			{
				businessObject = GetById(id);
			}
			catch (Exception ex)
			{
				TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
			}

			return message;
		}


		/// <summary>
		/// Tenta retornar número de registros referente a pesquisa.
		/// </summary>
		/// <param name="filter">Condições que a busca deve retornar.</param>
		/// <param name="count">Retorna o número de registros.</param>
		/// <returns>Mensagem de resultado.</returns>
		public static TalberiaCoreSF.Mensagem TryGetCount(string filter, out int count)
		{
			// On failure count stays 0, so callers must check the Mensagem to tell "no rows" from
			// an error.
			TalberiaCoreSF.Mensagem message = new TalberiaCoreSF.Mensagem();
			count = 0;

			try
			{
				count = GetCount(filter);
			}
			catch (Exception ex)
			{
				TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
			}

			return message;
		}
		#endregion
		#endregion


		#region Private Classes

		/// <summary>
		/// Sent through the DataPortal, so it must stay serializable.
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
		private class GetCountCommand
			: Csla.CommandBase
		{

			string _filter = string.Empty;
			public GetCountCommand(string filter)
			{
				_filter = filter;
			}

			int _count = 0;
			public int Count
			{
				get
				{
					return _count;
				}
			}


			protected override void DataPortal_Execute()
			{
				// Obtém a string de conexão com o Banco de Dados
				using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
				{
					try
					{
						cn.Open();
					}
					catch (Exception ex)
					{
						throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
					}

					using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
					{
						string sql = "SELECT count(*) FROM dbo.Principal_OrdensServicos_View WITH (NOLOCK)";
						if (_filter != string.Empty)
						{
							sql += " WHERE " + _filter;
						}

						cm.CommandType = System.Data.CommandType.Text;
						cm.CommandText = sql;

						// count(*) always returns one int row, so the cast holds. The null check
						// only guards against no result.
						object o = cm.ExecuteScalar();

						if (o != null)
						{
							_count = (int)o;
						}
					}
				}
			}
		}


		[Serializable()]
		private class GetIdCommand
			: Csla.CommandBase
		{

			string _filter;
			public GetIdCommand(string filter)
			{
				_filter = filter;
			}

			Guid _id = System.Guid.Empty;
			public Guid Id
			{
				get { return _id; }
			}


			protected override void DataPortal_Execute()
			{
				// Obtém a string de conexão com o Banco de Dados
				using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
				{
					try
					{
						cn.Open();
					}
					catch (Exception ex)
					{
						throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
					}

					using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
					{
						string sql = "SELECT Id FROM dbo.Principal_OrdensServicos_View WITH (NOLOCK)";
						if (_filter != string.Empty)
						{
							sql += " WHERE " + _filter;
						}

						cm.CommandType = System.Data.CommandType.Text;
						cm.CommandText = sql;

						// ExecuteScalar reads the first column of the first row. With several
						// matches the Id depends on the row order the database returns, and with
						// none it stays Guid.Empty.
						object o = cm.ExecuteScalar();

						if (o != null)
						{
							_id = (Guid)o;
						}
					}
				}
			}
		}
		#endregion
	}
}
