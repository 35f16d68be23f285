/*
 * Loads read-only lists of Financeiro_ContasCobranca_View rows with an optional filter, sort order
 * and page range. It builds a SQL text command and adds one ContaCobrancaViewChildInfo per
 * returned row. Every Get overload ends in the four-argument Get, which passes a FilterCriteria to
 * DataPortal_Fetch; that method unlocks the list, delegates to ExecuteFetch and locks it again.
 * TotalRowCount is worked out after the rows load and may need a separate GetCount query.
 * GetCountCommand and GetIdCommand run single-value queries on the same view, and the Try* methods
 * wrap the getters, returning false with a Mensagem instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Principal;
using System.Security;
using Csla;
using Csla.Data;
using OtimizaCsla;
using OtimizaCoreSF;
using CoreLibrary;
using Mensagens;
namespace FinanceiroLibrary.Contas.ContasCobranca
{
	[Serializable()]
	public class ContaCobrancaViewListInfo : ReadOnlyListBase<ContaCobrancaViewListInfo, ContaCobrancaViewChildInfo>
    , Csla.Core.IReportTotalRowCount
	{
	    #region Atributos
		private int _totalRowCount;
		#endregion


		#region Factory Methods
		private ContaCobrancaViewListInfo() { }
		/// <summary>
		/// The filter text is placed after WHERE as given, so it must be a valid SQL predicate over
		/// the view's columns, or empty for all rows.
		/// </summary>
		public static ContaCobrancaViewListInfo Get(string filter)
		{
			// Obtém lista sem ordenação 
			return Get(filter, string.Empty);
		}

		/// <summary>
		/// A RowEnd of 0 turns off paging in ExecuteFetch.
		/// </summary>
		public static ContaCobrancaViewListInfo Get(string filter, string sortOrder)
		{
			// Obtém lista sem paginação 
			return Get(filter, sortOrder, 0, 0);
		}

		/// <summary>
		/// The sort string passes through FilterParser.Parse before use, and the total row count is
		/// always requested, so a full page triggers an extra count query.
		/// </summary>
		public static ContaCobrancaViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
		{
			return DataPortal.Fetch<ContaCobrancaViewListInfo>(new FilterCriteria(filter, OtimizaCsla.FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
		}

		public static ContaCobrancaViewListInfo GetById(Guid id)
		{
			return ContaCobrancaViewListInfo.Get(FilterParser.Format("Id = '{0}'", id.ToString()));
		}

		/// <summary>
		/// Returns Guid.Empty when no row matches; with several matches ExecuteScalar returns the
		/// Id of the first row the query yields.
		/// </summary>
		public static Guid GetId(string filter)
		{
			return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}

		public static int GetCount(string filter)
		{
			return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}
        #endregion


		#region Métodos
		public SortedBindingList<ContaCobrancaViewChildInfo> GetSortedList()
		{
			return new SortedBindingList<ContaCobrancaViewChildInfo>(this);
		}

		/// <summary>
		/// Scans the loaded items in order; an absent Id throws ArgumentException instead of
		/// returning null.
		/// </summary>
		public ContaCobrancaViewChildInfo FindBy(Guid id)
		{
			foreach (ContaCobrancaViewChildInfo item in this)
			{
				if (item.Id.Equals(id))
					return item;
			}
			throw new ArgumentException("Elemento não encontrado na lista");
		}

		public int TotalRowCount
		{
			get { return _totalRowCount; }
		}
		#endregion


		#region Data Access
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
            // With events off and the read-only flag lifted, Add can load rows without raising a
            // change event for each one; both flags are set back after the connection is disposed.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

			using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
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
			RaiseListChangedEvents = true;
		}
		private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
		{
			string filterWhere = string.Empty;
			string sortOrder = string.Empty;
			string commandText = string.Empty;
			// Monta a Filtro
			if (criteria.Filter != string.Empty)
				filterWhere = " WHERE " + criteria.Filter;
			// Monta a Classificação
			if (criteria.SortOrder != string.Empty)
				sortOrder = " ORDER BY " + criteria.SortOrder;
			// Monta a paginação
			if (criteria.RowEnd > 0)
			{
				// Example: RowStart 1 and RowEnd 20 give SELECT TOP 20. RowStart 21 and RowEnd 40
				// number the rows with ROW_NUMBER in sort order and keep rows 21 to 40. RowStart 0
				// also takes the ROW_NUMBER branch and keeps rows 1 to RowEnd. With no sort order,
				// ORDER BY (SELECT NULL) fills the OVER clause that ROW_NUMBER requires, so the
				// row order is then not defined.
				if (criteria.RowStart == 1)
					// Para a primeira página
					commandText = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_ContasCobranca_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filterWhere, sortOrder);
				else
					// Para as páginas seguintes
					commandText = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_ContasCobranca_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sortOrder != string.Empty ? sortOrder : " ORDER BY (SELECT NULL)", filterWhere, criteria.RowStart, criteria.RowEnd);
			}
			else
			{
				commandText = string.Format("SELECT * FROM dbo.Financeiro_ContasCobranca_View WITH (NOLOCK) {0}{1}", filterWhere, sortOrder);
			}

			using (var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.Text;
				cm.CommandText = commandText;

				using (var dr = new SafeDataReader(cm.ExecuteReader()))
				{
					while (dr.Read())
					{
						this.Add(ContaCobrancaViewChildInfo.Get(dr));
					}
				}
			}

			// Starts as the number of loaded rows, and stays there when paging is off, when
			// RowStart is 0 or when RowStart equals RowEnd.
			_totalRowCount = this.Count;
			// Verifica se um dos parametros de paginação é diferente de 0 e se a paginação está ativa
			if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
			{
				// A full page means more rows may exist, so the real total is counted: RowStart 21
				// and RowEnd 40 returning 20 rows runs GetCount. A short page must be the last
				// one, so 7 rows from RowStart 21 give 7 + 21 - 1 = 27.
				if ((criteria.RowEnd - criteria.RowStart + 1) == this.Count)
				{
					// Retorna normal a contagem dos registros total na base com a filtragem ativa
					if (criteria.RetrieveTotalRowCount)
						_totalRowCount = GetCount(criteria.Filter);
				}
				else
				{
					// Calcula a contagem total dos registro com base na quantidade de registros retornados na consulta com a paginação
					_totalRowCount = this.Count + criteria.RowStart - 1;
				}
			}
		}
		#endregion


		#region GetCount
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
			/// Counts with the same WHERE text as the list but ignores sort and paging; if
			/// ExecuteScalar returns null, Count stays 0.
			/// </summary>
			protected override void DataPortal_Execute()
			{
				using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
				{
					try
					{
						cn.Open();
					}
					catch (Exception ex)
					{
						throw new DatabaseConnectionException(cn.SqlConnection, ex);
					}
					using (var cm = cn.CreateCommand())
					{
						string commandText = "SELECT count(*) FROM dbo.Financeiro_ContasCobranca_View WITH (NOLOCK)";
						if (_filter != string.Empty)
							commandText = commandText + " WHERE " + _filter;
						cm.CommandType = CommandType.Text;
						cm.CommandText = commandText;

						object obj = cm.ExecuteScalar();
						if (obj != null)
							_count = (int)obj;
					}
				}
           	}
		}
		#endregion


		#region Get Id
		[Serializable()]
		private class GetIdCommand : CommandBase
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

			/// <summary>
			/// Selects Id with the same filter; Id stays Guid.Empty when no row is returned.
			/// </summary>
			protected override void DataPortal_Execute()
			{
				using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
				{
					try
					{
						cn.Open();
					}
					catch (Exception ex)
					{
						throw new DatabaseConnectionException(cn.SqlConnection, ex);
					}

					using (var cm = cn.CreateCommand())
					{
						string commandText = "SELECT Id FROM dbo.Financeiro_ContasCobranca_View WITH (NOLOCK)";
						if (_filter != string.Empty)
							commandText = commandText + " WHERE " + _filter;
						cm.CommandType = CommandType.Text;
						cm.CommandText = commandText;

						object obj = cm.ExecuteScalar();
						if (obj != null)
							_id = (Guid)obj;
					}
				}
			}
		}
		#endregion


		#region Chamadas seguras
		/// <summary>
		/// These Try* methods set mensagem to null first, so on success it is null rather than an
		/// empty Mensagem as in ContaCobranca; on failure it is passed by ref to CatchGetBlock.
		/// </summary>
		public static bool TryGet(string filter, out ContaCobrancaViewListInfo businessObject, out Mensagem mensagem)
		{
			mensagem = null;
			businessObject = null;
			try
			{
				businessObject = Get(filter);
				return true;
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
				return false;
			}
		}

		public static bool TryGet(string filter, string sortOrder, out ContaCobrancaViewListInfo businessObject, out Mensagem mensagem)
		{
			mensagem = null;
			businessObject = null;
			try
			{
				businessObject = Get(filter, sortOrder);
				return true;
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
				return false;
			}
		}

		public static bool TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out ContaCobrancaViewListInfo businessObject, out Mensagem mensagem)
		{
			mensagem = null;
			businessObject = null;
			try
			{
				businessObject = Get(filter, sortOrder, rowStart, rowEnd);
				return true;
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
				return false;
			}
		}

		public static bool TryGetById(Guid id, out ContaCobrancaViewListInfo businessObject, out Mensagem mensagem)
		{
			mensagem = null;
			businessObject = null;
			try
			{
				businessObject = GetById(id);
				return true;
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
				return false;
			}
		}

		/// <summary>
		/// count stays 0 when the query throws.
		/// </summary>
		public static bool TryGetCount(string filter, out int count, out Mensagem mensagem)
		{
			mensagem = null;
			count = 0;
			try
			{
				count = GetCount(filter);
				return true;
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
				return false;
			}
		}
        #endregion
	}
}
