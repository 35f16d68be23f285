/*
 * Loads read-only, optionally sorted and paged lists of deletion reasons from a database view
 * through the CSLA data portal, plus scalar lookups for one reason and a row count. Every Get
 * overload funnels into the four-argument Get and its FilterCriteria; DataPortal_Fetch opens the
 * connection, and ExecuteFetch builds the query, adds one MotivoExclusaoViewChildInfo per row and
 * sets TotalRowCount. The private commands run single scalar queries on the same view, and the Try
 * methods report failures through a Mensagem instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using OtimizaCoreSF;
using Csla;
using Csla.Data;
using OtimizaCsla;
using Mensagens;
using CoreLibrary;

namespace FinanceiroLibrary.Lancamentos.MotivoExclusaoPadrao
{
	[Serializable()]
	public class MotivoExclusaoViewListInfo : ReadOnlyListBase<MotivoExclusaoViewListInfo, MotivoExclusaoViewChildInfo>, Csla.Core.IReportTotalRowCount
	{

		#region Business Methods

		/// <summary>
		/// Count of all rows matching the filter, which can exceed the rows loaded when paging;
		/// exposed through TotalRowCount.
		/// </summary>
		private int _totalRowCount = 0;

		#endregion

		#region Factory Methods

		private MotivoExclusaoViewListInfo()
		{
            /* require use of factory methods */ 
		}

		/// <summary>
		/// Unsorted and unpaged: rowStart and rowEnd of 0 load every matching row.
		/// </summary>
		public static MotivoExclusaoViewListInfo Get(string filter)
		{
			return Get(filter, String.Empty);
		}

		public static MotivoExclusaoViewListInfo Get(string filter, string sortOrder)
		{
			return Get(filter, sortOrder, 0, 0);
		}

		public static MotivoExclusaoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
		{
            // Only the sort text is run through FilterParser.Parse; the filter is passed on as
            // given.
            sortOrder = OtimizaCsla.FilterParser.Parse(sortOrder);
            return DataPortal.Fetch<MotivoExclusaoViewListInfo>(new FilterCriteria(filter, sortOrder, rowStart, rowEnd, true));
		}

        /// <summary>
        /// Exact match on the reason text with no sort and no paging; the value goes through
        /// FilterParser.Format into a quoted equality test.
        /// </summary>
        public static MotivoExclusaoViewListInfo GetByMotivoExclusao(string motivoExclusao)
        {
            return MotivoExclusaoViewListInfo.Get(OtimizaCsla.FilterParser.Format("MotivoExclusao = '{0}'", motivoExclusao));
        }

        /// <summary>
        /// Returns the reason text of the first row the filter selects, or an empty string if none
        /// matches.
        /// </summary>
        public static string GetMotivoExclusao(string filter)
        {
            GetMotivoExclusaoCommand cmd = new GetMotivoExclusaoCommand(filter);
            cmd = DataPortal.Execute(cmd);
            return cmd.MotivoExclusao;
        }

        /// <summary>
        /// Counts matching view rows; an empty filter counts them all.
        /// </summary>
        public static int GetCount(string filter)
        {
            GetCountCommand cmd = new GetCountCommand(filter);
            cmd = DataPortal.Execute(cmd);
            return cmd.Count;
        }

		/// <summary>
		/// Wraps this list in a sortable view for data binding.
		/// </summary>
		public SortedBindingList<MotivoExclusaoViewChildInfo> GetSortedList()
		{
			return new SortedBindingList<MotivoExclusaoViewChildInfo>(this);
		}

		#endregion

		#region Data Access

		// The [Serializable] attribute is required for all objects
		// that perform data access server-side. This allows the 
		// object to be serialized when marshaled by value.
		[Serializable()]
		private class FilterCriteria
		{
			/// <summary>
			/// Row positions are 1-based and inclusive; a RowEnd of 0 disables paging.
			/// </summary>
			public int RowStart = 0;
			public int RowEnd = 0;
			public bool RetrieveTotalRowCount = false;
			public string Filter = string.Empty;
			public string SortOrder = string.Empty;
			public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount)
			{
				this.Filter = filter;
				this.SortOrder = sortOrder;
				this.RowStart = rowStart;
				this.RowEnd = rowEnd;
				this.RetrieveTotalRowCount = retrieveTotalRowCount;
			}
		}

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// The list is opened for edits with change events off only while rows are added, then
			// locked again.
			this.RaiseListChangedEvents = false;
			// allow new list to be populated
			IsReadOnly = false;
			using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					// A failed open is rethrown as DatabaseConnectionException holding the SQL
					// connection.
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}
				ExecuteFetch(cn, criteria);
			}
			// make sure the object is marked as read-only
			IsReadOnly = true;
			this.RaiseListChangedEvents = true;
		}

		private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
		{
			string filter = string.Empty;
			// Filter and sort texts go into the SQL verbatim; empty strings omit the clause.
			if (criteria.Filter != string.Empty)
			{
				filter = " WHERE " + criteria.Filter;
			}

			string sortOrder = string.Empty;
			if (criteria.SortOrder != string.Empty)
			{
				sortOrder = " ORDER BY " + criteria.SortOrder;
			}

			string commandText = string.Empty;
			// Paging happens only for a positive RowEnd; otherwise the plain SELECT loads every
			// match.
			if (criteria.RowEnd > 0)
			{
				// From row 1 a TOP RowEnd is enough; e.g. RowStart 1, RowEnd 5 reads the first
				// five rows.
				if (criteria.RowStart == 1)
				{
					commandText = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_LancamentosMotivoExclusaoPadrao_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filter, sortOrder);
				}
				else
				{
					// Other starts number rows with ROW_NUMBER and keep RowStart..RowEnd, e.g.
					// 6..10 gives rows 6 to 10. Because ROW_NUMBER needs an ORDER BY, an unsorted
					// call uses ORDER BY (SELECT NULL), which gives no fixed order. RowStart 0
					// also lands here and returns rows 1..RowEnd.
					commandText = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_LancamentosMotivoExclusaoPadrao_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", (sortOrder != string.Empty ? sortOrder : " ORDER BY (SELECT NULL)"), filter, criteria.RowStart, criteria.RowEnd);
				}
			}
			else
			{
				commandText = string.Format("SELECT * FROM dbo.Financeiro_LancamentosMotivoExclusaoPadrao_View WITH (NOLOCK) {0}{1}", filter, sortOrder);
			}

			using (OtmSqlCommand cmd = cn.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = commandText;
				using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dr.Read())
					{
						// One child per reader row, filled from the reader's current position.
						this.Add(MotivoExclusaoViewChildInfo.Get(dr));
					}
				}
			}

			// With no paging the loaded count is already the total.
			this._totalRowCount = this.Count;
			// For RowStart 6, RowEnd 10: five rows loaded fills the page, so the total comes from
			// a count query; three rows loaded means the end was reached, so the total is 3 + 6 -
			// 1 = 8. Equal RowStart and RowEnd skip this and keep the loaded count.
			if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
			{
				if (((criteria.RowEnd - criteria.RowStart) + 1) == this.Count)
				{
					// Existem mais elementos no banco..., precisamos encontrar a quantidade total de elementos correspondente ao critério
					if (criteria.RetrieveTotalRowCount)
					{
						this._totalRowCount = GetCount(criteria.Filter);
					}
				}
				else
				{
					// Quantidade total de elementos do critério = linhas carregadas + indice inicial da sequencia de carga
					this._totalRowCount = this.Count + criteria.RowStart - 1;
				}
			}
		}

		#endregion
		
		#region Find

		/// <summary>
		/// Exact, case-sensitive linear search on the reason text; no match throws
		/// ArgumentException rather than returning null.
		/// </summary>
		public MotivoExclusaoViewChildInfo FindBy(string motivoExclusao)
		{
            foreach (MotivoExclusaoViewChildInfo item in this)
			{
                if (item.MotivoExclusao.Equals(motivoExclusao))
				{
					return item;
				}
			}
            throw new ArgumentException("Elemento não encontrado na lista");
		}

		#endregion

		#region IReportTotalRowCount implementation

		/// <summary>
		/// CSLA's IReportTotalRowCount member, letting paged data sources show the full count.
		/// </summary>
		public int TotalRowCount
		{
			get
			{
				return this._totalRowCount;
			}
		}

		#endregion

		#region Commands

		/// <summary>
		/// Server-side command returning one reason text, which the caller reads from the command
		/// object DataPortal.Execute returns.
		/// </summary>
		[Serializable()]
		private class GetMotivoExclusaoCommand : CommandBase
		{
			private string _motivoExclusao = string.Empty;
			public string MotivoExclusao
			{
				get
				{
					return _motivoExclusao;
				}
			}
			private string _filter = string.Empty;

			public GetMotivoExclusaoCommand(string filter)
			{
                this._filter = filter;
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
					using (OtmSqlCommand cmd = cn.CreateCommand())
					{
                        string commandText = "SELECT MotivoExclusao FROM dbo.Financeiro_LancamentosMotivoExclusaoPadrao_View WITH (NOLOCK)" + ((this._filter != string.Empty) ? " WHERE " + this._filter : string.Empty);
						cmd.CommandType = CommandType.Text;
						cmd.CommandText = commandText;
						// ExecuteScalar gives the first column of the first row, or null for no
						// rows, leaving the text empty.
						object motivoExclusao = cmd.ExecuteScalar();
						if (motivoExclusao != null)
						{
							this._motivoExclusao = (string)motivoExclusao;
						}
					}
				}
			}
		}

		[Serializable()]
        private class GetCountCommand : CommandBase
        {
			private int _count = default(int);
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
				this._filter = filter;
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
					using (OtmSqlCommand cmd = cn.CreateCommand())
					{
						string commandText = "SELECT count(*) FROM dbo.Financeiro_LancamentosMotivoExclusaoPadrao_View WITH (NOLOCK)" + ((this._filter != string.Empty) ? " WHERE " + this._filter : string.Empty);
						cmd.CommandType = CommandType.Text;
						cmd.CommandText = commandText;
						// count(*) without GROUP BY always returns one row, read as an int.
						object count = cmd.ExecuteScalar();
						if (count != null)
						{
							this._count = (int) count;
						}
					}
				}
			}
        }

        #endregion

        #region Try Methods

        /// <summary>
        /// Wraps Get so failures return false with businessObject null and mensagem filled by
        /// CatchGetBlock.
        /// </summary>
        public static bool TryGet(string filter, out MotivoExclusaoViewListInfo businessObject, out Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;
            try
            {
                businessObject = Get(filter);
                return true;
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
                return false;
            }
        }

        public static bool TryGet(string filter, string sortOrder, out MotivoExclusaoViewListInfo businessObject, out Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder);
                return true;
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
                return false;
            }
        }

        public static bool TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out MotivoExclusaoViewListInfo businessObject, out Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder, rowStart, rowEnd);
                return true;
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
                return false;
            }
        }

        /// <summary>
        /// Same pattern for the exact-reason lookup.
        /// </summary>
        public static bool TryGetByMotivoExclusao(string motivoExclusao, out MotivoExclusaoViewListInfo businessObject, out Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;
            try
            {
                businessObject = GetByMotivoExclusao(motivoExclusao);
                return true;
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
                return false;
            }
        }

        /// <summary>
        /// On failure count stays 0 and mensagem carries the error.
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
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
                return false;
            }
        }

        #endregion
    }
}
