/*
 * Loads read-only lists of document type rows from the Financeiro_DocumentosTipos_View database
 * view, with optional filtering, sorting and row-range paging. The static Get overloads all end in
 * one data portal fetch that carries a FilterCriteria. DataPortal_Fetch opens the connection, and
 * ExecuteFetch builds the SQL, reads each row into a child item and works out TotalRowCount.
 * Separate command objects run the count query and the single-Id query. Filter strings are raw SQL
 * predicates appended after WHERE, and the TryGet methods wrap the getters so that failures come
 * back as a Mensagem.
 */
using System;
using Csla;
using CoreLibrary;
using OtimizaCsla;

namespace FinanceiroLibrary.Tabelas.DocumentosTipos
{
	[Serializable]
	public class DocumentoTipoViewListInfo : ReadOnlyListBase<DocumentoTipoViewListInfo, DocumentoTipoViewChildInfo>, Csla.Core.IReportTotalRowCount
	{
		#region " Factory Methods "
		
		private DocumentoTipoViewListInfo() { /* require use of factory method */ }

		public static DocumentoTipoViewListInfo Get(string filter)
		{
			// Defaults to no sort order.
			return Get(filter, String.Empty);
		}

		public static DocumentoTipoViewListInfo Get(string filter, string sortOrder)
		{
			// Row bounds of 0 and 0 turn paging off and return every matching row.
			return Get(filter, sortOrder, 0, 0);
		}

		public static DocumentoTipoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
		{
			// The sort order goes through FilterParser.Parse before it is stored.
			// RetrieveTotalRowCount is always true from here, so a full page triggers an extra
			// count query in ExecuteFetch.
			return DataPortal.Fetch<DocumentoTipoViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
		}
		
		public static DocumentoTipoViewListInfo GetById(Guid id)
		{
			return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
		}

		public static Guid GetId(string filter)
		{
			// Returns Guid.Empty when the query yields no value.
			return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}

		public static int GetCount(string filter)
		{
			return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}

		public static DocumentoTipoViewListInfo GetByNome(Guid itemAtualId, Guid grupoGerencialId, string filter)
		{
			// With no current item, only active rows whose name contains the text match. Otherwise
			// the current item is also included even when it is inactive or its name doesn't
			// match. Both branches stay limited to the given group.
			if (itemAtualId == Guid.Empty)
			{
				return Get(
					FilterParser.Format(
						"(Nome LIKE '%{0}%') AND (Ativo=1) AND (GrupoGerencialId LIKE '{1}')",
						filter,
						grupoGerencialId));
			}
			else
			{
				return Get(
					FilterParser.Format(
						"(((Nome LIKE '%{0}%' AND Ativo=1) OR (Id LIKE '{1}')) AND GrupoGerencialId LIKE '{2}')",
						filter,
						itemAtualId,
						grupoGerencialId));				
			}
		}

		/// <summary>
		/// Same filters as the overload above, with paging bounds added and no sort order.
		/// </summary>
		public static DocumentoTipoViewListInfo GetByNome(Guid itemAtualId, Guid grupoGerencialId, string filter, int rowStart, int rowEnd)
		{
			if (itemAtualId == Guid.Empty)
			{
				return Get(
					FilterParser.Format(
						"(Nome LIKE '%{0}%') AND (Ativo=1) AND (GrupoGerencialId LIKE '{1}')", 
						filter, 						
						grupoGerencialId),
					String.Empty,
					rowStart,
					rowEnd);
			}
			else
			{
				return Get(
					FilterParser.Format(
						"(((Nome LIKE '%{0}%' AND Ativo=1) OR (Id LIKE '{1}')) AND GrupoGerencialId LIKE '{2}')", 
						filter, 
						itemAtualId, 
						grupoGerencialId),
					String.Empty,
					rowStart, 
					rowEnd);
			}
		}
		
		public static DocumentoTipoViewListInfo GetByGrupoGerencialId(Guid grupoGerencialId)
		{
			return
				Get(
					FilterParser.Format(
						"Ativo=1 AND (GrupoGerencialId LIKE '{0}')", 
						grupoGerencialId));
		}
		
		/// <summary>
		/// Returns a SortedBindingList built over this list for sorted display.
		/// </summary>
		public SortedBindingList<DocumentoTipoViewChildInfo> GetSortedList()
		{
			return new SortedBindingList<DocumentoTipoViewChildInfo>(this);
		}

		#endregion

		#region " Data Access "

		[Serializable]
		private class FilterCriteria
		{
			public string Filter = string.Empty;
			public string SortOrder = string.Empty;
			public int RowStart;
			public int RowEnd;
			/// <summary>
			/// When true, ExecuteFetch may run a separate count query to fill TotalRowCount after a
			/// full page comes back.
			/// </summary>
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

		[Serializable]
		private class GetCountCommand : CommandBase
		{
			#region " Properties "

			private int _count;

			public int Count
			{
				get { return _count; }
			}

			#endregion

			#region " Privates "

			private string _filter = string.Empty;

			#endregion
			
			#region " Factory methods "

			public GetCountCommand(string filter)
			{
				_filter = filter;
			}

			#endregion

			#region " Server-side code "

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

					using (OtmSqlCommand cm = cn.CreateCommand())
					{
						// An empty filter counts every row in the view.
						string sql = "SELECT count(*) FROM dbo.Financeiro_DocumentosTipos_View WITH (NOLOCK)";

						if (_filter != String.Empty)
						{
							sql += " WHERE " + _filter;
						}

						cm.CommandType = System.Data.CommandType.Text;
						cm.CommandText = sql;

						object result = cm.ExecuteScalar();
						// Count stays 0 when the scalar comes back null.
						if (result != null)
						{
							_count = (int)result;
						}
					}
				}
			}

			#endregion

		}

		[Serializable]
		private class GetIdCommand : CommandBase
		{
			#region " Properties "

			private Guid _id = Guid.Empty;

			public Guid Id
			{
				get { return _id; }
			}

			#endregion

			#region " Privates "

			private string _filter;

			#endregion

			#region " Factory Methods "

			public GetIdCommand(string filter)
			{
				_filter = filter;
			}

			#endregion

			#region " Server-side code "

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

					using (OtmSqlCommand cm = cn.CreateCommand())
					{
						// ExecuteScalar yields the first row's Id, so a filter matching several
						// rows returns whichever row comes first.
						string sql = "SELECT Id FROM dbo.Financeiro_DocumentosTipos_View WITH (NOLOCK)";

						if (_filter != String.Empty)
						{
							sql += " WHERE " + _filter;
						}

						cm.CommandType = System.Data.CommandType.Text;
						cm.CommandText = sql;

						object result = cm.ExecuteScalar();						
						// With no matching row the result is null, and Id stays Guid.Empty.
						if (result != null)
						{
							_id = (Guid)result;
						}
					}
				}
			}

			#endregion
		}	

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// Change events are paused and the read-only flag is lifted so ExecuteFetch can Add
			// rows; both are restored once loading finishes.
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
					// Connection failures are rethrown as DatabaseConnectionException wrapping the
					// original error.
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}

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

			string sql = string.Empty;
			// Paging applies only when RowEnd is positive. Starting at row 1, a plain TOP RowEnd
			// is enough. Any other start numbers the rows with ROW_NUMBER over the sort order, or
			// over Id when none is given, and keeps Row between RowStart and RowEnd; for example
			// 11 and 20 give rows 11 through 20.
			if (criteria.RowEnd > 0)
			{
				if (criteria.RowStart == 1)
				{
					sql = String.Format("SELECT TOP {0} * FROM dbo.Financeiro_DocumentosTipos_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filter, sortOrder);
				}
				else
				{
					// The sortOrder text already carries the ORDER BY keyword, so it fits directly
					// inside the OVER clause.
					sql = String.Format(@"SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_DocumentosTipos_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sortOrder == string.Empty ? " ORDER BY Id" : sortOrder, filter, criteria.RowStart, criteria.RowEnd);	
				}
			}
			else
			{
				sql = String.Format("SELECT * FROM dbo.Financeiro_DocumentosTipos_View WITH (NOLOCK) {0}{1}", filter, sortOrder);				
			}

			using (OtmSqlCommand cm  = cn.CreateCommand())
			{
				cm.CommandType = System.Data.CommandType.Text;
				cm.CommandText = sql;
				using (Csla.Data.SafeDataReader dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
				{
					while (dr.Read())
					{
						Add(DocumentoTipoViewChildInfo.Get(dr));
					}
				}
			}

			// TotalRowCount defaults to the number of rows read. Take a range of 11 to 20. If all
			// 10 rows came back there may be more, so the filter's full count is queried. If only
			// 4 came back the end was reached, and the total is 4 + 11 - 1 = 14. A single-row
			// range or no paging keeps the plain count.
			_totalRowCount = this.Count;
			if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
			{
				if (((criteria.RowEnd - criteria.RowStart) + 1) == this.Count)
				{
					if (criteria.RetrieveTotalRowCount)
					{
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

		#region " Find "
		
		/// <summary>
		/// Linear search that throws ArgumentException, rather than returning null, when no item
		/// has the Id.
		/// </summary>
		public DocumentoTipoViewChildInfo FindBy(Guid id)
		{
			foreach (DocumentoTipoViewChildInfo item in this)
			{
				if (item.Id.Equals(id))
				{
					return item;
				}
			}

			throw new ArgumentException("Elemento não encontrado na lista");
		}
		#endregion

		#region " Report Methods "
		
		private int _totalRowCount;

		public int TotalRowCount
		{
			get { return _totalRowCount; }
		}
		
		#endregion

		#region [ Business Methods ]

		/// <summary>
		/// On any exception businessObject stays null and the error is recorded in the returned
		/// Mensagem; the TryGet methods below follow the same pattern.
		/// </summary>
		public static OtimizaCoreSF.Mensagem TryGet(string filter, out DocumentoTipoViewListInfo businessObject)
		{
			OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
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

		public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out DocumentoTipoViewListInfo businessObject)
		{
			OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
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

		public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out DocumentoTipoViewListInfo businessObject)
		{
			OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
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

		public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
		{
			OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
			// count stays 0 when the query fails.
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


		public static OtimizaCoreSF.Mensagem TryGetById(Guid id, out DocumentoTipoViewListInfo businessObject)
		{
			OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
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

		public static OtimizaCoreSF.Mensagem TryGetByFiltroDeEmissaoBoleto(Guid grupoGerencialId, out DocumentoTipoViewListInfo businessObject)
		{
			OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
			businessObject = null;

			try
			{
				businessObject = GetByFiltroDeEmissaoBoleto( grupoGerencialId );

			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}

			return mensagem;
		}

		/// <summary>
		/// Selects active types in the group that are flagged to emit boletos.
		/// </summary>
		public static DocumentoTipoViewListInfo GetByFiltroDeEmissaoBoleto(Guid grupoGerencialId)
		{
			return Get(string.Format("GrupoGerencialId='{0}' AND Ativo=1 AND EmitirBoleto=1", grupoGerencialId));
		}

		#endregion
		
		#region [ Custom ]
		#endregion
	}
}
