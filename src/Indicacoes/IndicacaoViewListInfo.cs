namespace FinanceiroLibrary.Indicacoes
{
	/// <summary>
	/// Nome da classe: IndicacaoViewListInfo.<br/>
	/// Descrição da classe: Listagem de visualização de indicações.<br/>
	/// Lista para apenas leitura.<br/>
	/// Retorno simples de um objeto <see cref="IndicacaoViewChildInfo">IndicacaoViewChildInfo</see>.<br/>
	/// Utilizado para otimizar uma consulta em tela.<br/>
	/// Pode ser utilizado para outros programas.<br/>
	/// <see cref="IndicacaoViewChildInfo">IndicacaoViewChildInfo</see>
	/// </summary>
	[global::System.Serializable]
	public class IndicacaoViewListInfo : global::Csla.ReadOnlyListBase<IndicacaoViewListInfo, IndicacaoViewChildInfo>, global::Csla.Core.IReportTotalRowCount
	{
		#region Propriedades

		private int _totalRowCount = 0;

		#endregion

		#region Construtores

		/// <summary>
		/// Construtor.<br/>
		/// Construtor privado, pois está sendo utilizado apenas pelo DataPortal.<br/>
		/// Através do DataPortal:<br/>
		/// Método Fetch.
		/// </summary>
		private IndicacaoViewListInfo()
		{
			// require use of factory methods
		}

		#endregion

		#region Factory Methods

public static IndicacaoViewListInfo Get(string filter)
		{
			return Get(filter, string.Empty);
		}
public static IndicacaoViewListInfo Get(string filter, string sortOrder)
		{
			// rowStart and rowEnd of 0 mean no paging, so every matching row is read.
			return Get(filter, sortOrder, 0, 0);
		}
public static IndicacaoViewListInfo GetByCpfCnpj(string cpfCnpj)
		{
			// Single quotes are doubled so the value stays inside the SQL literal; for example a'b
			// becomes a''b.
			return Get(string.Format(" CPF_CNPJ = '{0}' ", (cpfCnpj ?? string.Empty).Replace("'", "''")));
		}
public static IndicacaoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
		{
			// These factories always ask for the total row count, which costs a second query when
			// a page comes back full.
			return global::Csla.DataPortal.Fetch<IndicacaoViewListInfo>(new FilterCriteria(filter, OtimizaCsla.FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
		}
public static IndicacaoViewListInfo GetById(global::System.Guid id)
		{
			return Get(OtimizaCsla.FilterParser.Format("Id = '{0}'", id.ToString()));
		}
public static global::System.Guid GetId(string filter)
		{
			// Returns Guid.Empty when no row matches; with several matches and no ORDER BY, which
			// row's Id is returned is unspecified.
			return global::Csla.DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}
public static int GetCount(string filter)
		{
			return global::Csla.DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}

		#endregion

		#region Método Get List Sorted

		/// <summary>
		/// Nome do método: GetSortedList<br/>
		/// Descrição do método: Método que retorna uma lista ordenada.<br/>
		/// Caso este método seja removido a ordenação não irá ocorrer.<br/>
		/// Este método geralmente é utilizado no código da tela afim de listar os registro de uma forma ordenada.
		/// Ele melhora a experiência do usuário quando está visualizando uma lista de registros.<br/>
		/// <see cref="Csla.SortedBindingList">SortedBindingList</see>
		/// </summary>
		/// <returns>SortedBindingList.</returns>
		public Csla.SortedBindingList<IndicacaoViewChildInfo> GetSortedList()
		{
			// Retorna a lista.
			return new Csla.SortedBindingList<IndicacaoViewChildInfo>(this);
		}

		#endregion

		#region Métodos DataPortal

		/// <summary>
		/// Nome do método: DataPortal_Fetch<br/>
		/// Descrição do método: Método chamado a partir do método de fábrica Get, anteriormente neste documento.<br/>
		/// Alimenta as propriedades de pesquisa deste objeto.
		/// </summary>
		/// <param name="criteria">Critério para pesquisa.</param>
		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// RaiseListChangedEvents = false; desativa a propriedade de lista modificada.
			RaiseListChangedEvents = false;
			// IsReadOnly = false; "aceita modificar ReadOnly".
			IsReadOnly = false;

			// Bloco de finalização para fechamento da conexão com o banco de dados.
			using (var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
			{
				// Bloco try para abertura da conexão com o banco de dados.
				try
				{
					// Abre conexão com o banco de dados.
					cn.Open();
				}
				catch (global::System.Exception ex)
				{
					// Envia para o método de captura de erro de conexão com um banco de dados.
					throw new global::Csla.DatabaseConnectionException(cn.SqlConnection, ex);
				}
				// Executa o método de pesquisa passando a referência de conexão e o critério da pesquisa.
				ExecuteFetch(cn, criteria);
			}

			// IsReadOnly = true; "Seta modificar Readl para verdadeiro novamente".
			IsReadOnly = true;
			// RaiseListChangedEvents = true; Ativa a propriedade de lista modificada.
			RaiseListChangedEvents = true;

		}

		/// <summary>
		/// Nome do método: ExecuteFetch<br/>
		/// Descrição do método: Método chamado a partir do método Fetch, para executar realizar a pesquisa.<br/>
		/// Este método popula as propriedades de pesquisa, e alimenta com base na quantidade que é solicitada.
		/// </summary>
		/// <param name="cn">OtmSqlConnection.Conexão OTM.</param>
		/// <param name="criteria">Critério a ser enviado via parâmetro.</param>
		private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, FilterCriteria criteria)
		{
			var filtro = string.Empty;
			if (criteria.Filter != string.Empty)
			{
				filtro = " WHERE " + criteria.Filter;
			}

			var ordenar = string.Empty;
			if (criteria.SortOrder != string.Empty)
			{
				ordenar = " ORDER BY " + criteria.SortOrder;
			}

			var sql = string.Empty;
			// Rows are numbered from 1 and both ends are inclusive; RowStart 11 with RowEnd 20
			// returns up to 10 rows.
			if (criteria.RowEnd > 0)
			{
				// A page starting at row 1 needs only TOP, which avoids the ROW_NUMBER subquery.
				if (criteria.RowStart == 1)
				{
					sql = string.Format("SELECT TOP {0} * FROM dbo.Principal_Indicacoes_View WITH (NOLOCK) {1}{2}",
						criteria.RowEnd, filtro, ordenar);
				}
				else
				{
					sql = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Principal_Indicacoes_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
						ordenar == string.Empty ? " ORDER BY (SELECT NULL)" : ordenar, filtro, criteria.RowStart, criteria.RowEnd);
				}
			}
			else
			{
				sql = string.Format("SELECT * FROM dbo.Principal_Indicacoes_View WITH (NOLOCK) {0}{1}",
					filtro, ordenar);
			}

			// Bloco Using que serve como bloco de finalização.
			using (var cm = cn.CreateCommand())
			{
				// Alimenta propriedade CommandType com Text.
				cm.CommandType = global::System.Data.CommandType.Text;
				// Alimenta propriedade CommandText com a consulta montada.
				cm.CommandText = sql;

				// Bloco Using que serve como bloco de finalização.
				using (var dr = new global::Csla.Data.SafeDataReader(cm.ExecuteReader()))
				{
					// Loop enquanto dr for capaz de ler o registro.
					while (dr.Read())
					{
						// Adiciona na lista.
						Add(IndicacaoViewChildInfo.Get(dr));
					}
				}
			}

			// Total de linhas lidas.
			_totalRowCount = this.Count;
			// Verifica as regras para o total de linhas
			if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
			{
				// A full page means more rows may exist, so the real total comes from a separate
				// count query.
				if (criteria.RowEnd - criteria.RowStart + 1 == this.Count)
				{
					if (criteria.RetrieveTotalRowCount)
					{
						_totalRowCount = GetCount(criteria.Filter);
					}
				}
				else
				{
					// A short page is the last one, so the total is the rows before it plus those
					// read; RowStart 21 with 4 rows read gives 24.
					_totalRowCount = this.Count + criteria.RowStart - 1;
				}
			}
		}

		#region Criteria

		/// <summary>
		/// Nome da classe: FilterCriteria<br/>
		/// Descrição da classe: Implementa informação para alimentar a consulta.<br/>
		/// </summary>
		[global::System.Serializable]
		private class FilterCriteria
		{
			public int RowStart;
			public int RowEnd;
			public string Filter = string.Empty;
			public string SortOrder = string.Empty;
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

		#endregion

		#region Commands

		/// <summary>
		/// Nome da classe: GetCountCommand<br/>
		/// Descrição da classe: Comando que retorna a quantidade de registros da view conforme o filtro.
		/// </summary>
		[global::System.Serializable]
		private class GetCountCommand : global::Csla.CommandBase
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

			protected override void DataPortal_Execute()
			{
				using (var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
				{
					try
					{
						cn.Open();
					}
					catch (global::System.Exception ex)
					{
						throw new global::Csla.DatabaseConnectionException(cn.SqlConnection, ex);
					}
					using (var cm = cn.CreateCommand())
					{
						var sql = "SELECT count(*) FROM dbo.Principal_Indicacoes_View WITH (NOLOCK)";
						if (_filter != string.Empty)
						{
							sql = sql + " WHERE " + _filter;
						}
						cm.CommandType = global::System.Data.CommandType.Text;
						cm.CommandText = sql;
						var result = cm.ExecuteScalar();
						if (result != null)
						{
							// count(*) comes back as int; the value stays 0 if nothing is
							// returned.
							_count = (int)result;
						}
					}
				}
			}
		}

		/// <summary>
		/// Nome da classe: GetIdCommand<br/>
		/// Descrição da classe: Comando que retorna o Id do registro da view conforme o filtro.
		/// </summary>
		[global::System.Serializable]
		private class GetIdCommand : global::Csla.CommandBase
		{
			private string _filter;

			public global::System.Guid Id
			{
				get { return _id; }
			}

			private global::System.Guid _id = global::System.Guid.Empty;

			public GetIdCommand(string filter)
			{
				_filter = filter;
			}

			protected override void DataPortal_Execute()
			{
				using (var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
				{
					try
					{
						cn.Open();
					}
					catch (global::System.Exception ex)
					{
						throw new global::Csla.DatabaseConnectionException(cn.SqlConnection, ex);
					}
					using (var cm = cn.CreateCommand())
					{
						var sql = "SELECT Id FROM dbo.Principal_Indicacoes_View WITH (NOLOCK)";
						if (_filter != string.Empty)
						{
							sql = sql + " WHERE " + _filter;
						}
						cm.CommandType = global::System.Data.CommandType.Text;
						cm.CommandText = sql;
						var result = cm.ExecuteScalar();
						if (result != null)
						{
							_id = (global::System.Guid)result;
						}
					}
				}
			}
		}

		#endregion

		#endregion

		#region FindBy

		/// <summary>
		/// Nome do método: FindBy<br/>
		/// Descrição do método: Método que permite localizar um registro nesta lista.<br/>
		/// Recebe a propriedade <see cref="IndicacaoViewChildInfo.Id">Id</see> como parâmetro.<br/>
		/// A busca é realizada em memória.
		/// </summary>
		/// <param name="id">Guid.Chave única da tabela Principal_Indicacoes_View.</param>
		/// <returns>Objeto IndicacaoViewChildInfo, caso não encontre retorna uma exceção.</returns>
		public IndicacaoViewChildInfo FindBy(global::System.Guid id)
		{
			// Loop que percorre todos os itens da lista, a busca está sendo realizada em memória.
			foreach(IndicacaoViewChildInfo item in this)
			{
				// Verifica se o campo informado é igual a propriedade no objeto na lista.
				if(item.Id.Equals(id))
				{
					// Retorna o item pesquisado.
					return item;
				}
			}
			// Dispara uma exceção para informar que o objeto não foi localizado.
			throw new global::System.ArgumentException("Elemento não encontrado na lista");
		}

		#endregion

/// <summary>
/// Exposed through IReportTotalRowCount so paged binding can show the full total and not just the
/// rows loaded.
/// </summary>
public int TotalRowCount {
			get {
				return _totalRowCount;
			}
		}
/// <summary>
/// On any exception businessObject stays null and the error is only in the returned message.
/// </summary>
public static OtimizaCoreSF.Mensagem TryGet(string filter, out IndicacaoViewListInfo businessObject)
		{
			var m = new OtimizaCoreSF.Mensagem();
			businessObject = null;
			try
			{
				businessObject = IndicacaoViewListInfo.Get(filter);
			}
			catch (global::System.Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
			}
			return m;
		}
public static OtimizaCoreSF.Mensagem TryGetByCpfCnpj(string cpfCnpj, out IndicacaoViewListInfo businessObject)
		{
			var m = new OtimizaCoreSF.Mensagem();
			businessObject = null;
			try
			{
				businessObject = IndicacaoViewListInfo.GetByCpfCnpj(cpfCnpj);
			}
			catch (global::System.Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
			}
			return m;
		}
public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out IndicacaoViewListInfo businessObject)
		{
			var m = new OtimizaCoreSF.Mensagem();
			businessObject = null;
			try
			{
				businessObject = IndicacaoViewListInfo.Get(filter, sortOrder);
			}
			catch (global::System.Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
			}
			return m;
		}
public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out IndicacaoViewListInfo businessObject)
		{
			var m = new OtimizaCoreSF.Mensagem();
			businessObject = null;
			try
			{
				businessObject = IndicacaoViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
			}
			catch (global::System.Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
			}
			return m;
		}
public static OtimizaCoreSF.Mensagem TryGetById(global::System.Guid id, out IndicacaoViewListInfo businessObject)
		{
			var m = new OtimizaCoreSF.Mensagem();
			businessObject = null;
			try
			{
				businessObject = IndicacaoViewListInfo.GetById(id);
			}
			catch (global::System.Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
			}
			return m;
		}
public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
		{
			var m = new OtimizaCoreSF.Mensagem();
			// count stays 0 when the query fails.
			count = 0;
			try
			{
				count = IndicacaoViewListInfo.GetCount(filter);
			}
			catch (global::System.Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
			}
			return m;
		}
public static IndicacaoViewListInfo GetByNome(string nome)
			{
				// Quotes are doubled as in GetByCpfCnpj, and the comparison is an exact match, not
				// a partial one.
				return Get(string.Format(" Nome_RazaoSocial = '{0}' ", (nome ?? string.Empty).Replace("'", "''")));
			}
	}
}
