/*
 * Loads read-only, optionally sorted and paged lists of lancamento descriptions from a database
 * view through the CSLA data portal, and also offers scalar lookups and a bulk rename of
 * lancamento descriptions. Every Get overload ends in the four-argument Get, which packs its
 * arguments into FilterCriteria; DataPortal_Fetch opens the connection, and ExecuteFetch builds
 * the SQL text, adds one child per row and works out TotalRowCount. The private command classes
 * run single scalar queries against the same view, and the Try methods turn thrown exceptions into
 * a Mensagem plus a false result.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using OtimizaCoreSF;
using Csla;
using Csla.Data;
using OtimizaCsla;
using Mensagens;
using CoreLibrary;

namespace FinanceiroLibrary.Lancamentos.LancamentosDescricao
{
	[Serializable()]
	public class LancamentoDescricaoViewListInfo : ReadOnlyListBase<LancamentoDescricaoViewListInfo, LancamentoDescricaoViewChildInfo>, Csla.Core.IReportTotalRowCount
	{

		#region Business Methods

		/// <summary>
		/// Total rows matching the filter, not just the rows loaded; ExecuteFetch sets it and
		/// TotalRowCount exposes it for paged display.
		/// </summary>
		private int _totalRowCount = 0;

		#endregion

		#region Factory Methods

		private LancamentoDescricaoViewListInfo()
		{
            /* require use of factory methods */ 
		}

		/// <summary>
		/// No sort order and no paging: rowStart and rowEnd of 0 load every matching row.
		/// </summary>
		public static LancamentoDescricaoViewListInfo Get(string filter)
		{
			return Get(filter, String.Empty);
		}

		public static LancamentoDescricaoViewListInfo Get(string filter, string sortOrder)
		{
			return Get(filter, sortOrder, 0, 0);
		}

		public static LancamentoDescricaoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
		{
            // Only the sort text goes through FilterParser.Parse; the filter reaches the criteria
            // unchanged.
            sortOrder = OtimizaCsla.FilterParser.Parse(sortOrder);
            // These factories always ask for the total row count.
            return DataPortal.Fetch<LancamentoDescricaoViewListInfo>(new FilterCriteria(filter, sortOrder, rowStart, rowEnd, true));
		}

        /// <summary>
        /// Substring match on the description, sorted ascending; the value is inserted through
        /// FilterParser.Format into a LIKE pattern with wildcards on both sides.
        /// </summary>
        public static LancamentoDescricaoViewListInfo GetByDescricao(string descricao, int rowStart, int rowEnd)
        {
            return LancamentoDescricaoViewListInfo.Get(OtimizaCsla.FilterParser.Format("Descricao LIKE '%{0}%'", descricao), "Descricao ASC", rowStart, rowEnd);
        }

        /// <summary>
        /// Returns the Descricao of the first row the filter selects, or an empty string when no
        /// row matches.
        /// </summary>
        public static string GetDescricao(string filter)
        {
            GetDescricaoCommand cmd = new GetDescricaoCommand(filter);
            cmd = DataPortal.Execute(cmd);
            return cmd.Descricao;
        }

        /// <summary>
        /// Counts view rows matching the filter; an empty filter counts every row.
        /// </summary>
        public static int GetCount(string filter)
        {
            GetCountCommand cmd = new GetCountCommand(filter);
            cmd = DataPortal.Execute(cmd);
            return cmd.Count;
        }

		/// <summary>
		/// Wraps this list in a sortable binding view for UI controls.
		/// </summary>
		public SortedBindingList<LancamentoDescricaoViewChildInfo> GetSortedList()
		{
			return new SortedBindingList<LancamentoDescricaoViewChildInfo>(this);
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
			/// Row positions are 1-based and inclusive; a RowEnd of 0 means no paging.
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
			// Change events stay off and the list is editable only while it is being filled; both
			// are restored once the connection closes.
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
					// Connection failures are rethrown as DatabaseConnectionException carrying the
					// SQL connection.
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
			// Filter and sort texts are placed into the SQL exactly as given; an empty string
			// leaves that clause out.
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
			// Paging applies only when RowEnd is positive; otherwise the plain query loads all
			// matching rows.
			if (criteria.RowEnd > 0)
			{
				// Starting at row 1 needs only TOP RowEnd; e.g. RowStart 1, RowEnd 20 reads the
				// first 20 rows in the requested order.
				if (criteria.RowStart == 1)
				{
					commandText = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_LancamentosDescricao_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filter, sortOrder);
				}
				else
				{
					// Any other start numbers rows with ROW_NUMBER and keeps RowStart..RowEnd,
					// e.g. 21..40 returns rows 21 to 40. ROW_NUMBER requires an ORDER BY, so an
					// unsorted call uses ORDER BY (SELECT NULL), which sets no fixed order. A
					// RowStart of 0 also lands here and returns rows 1..RowEnd.
					commandText = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_LancamentosDescricao_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", (sortOrder != string.Empty) ? sortOrder : " ORDER BY (SELECT NULL)", filter, criteria.RowStart, criteria.RowEnd);
				}
			}
			else
			{
				commandText = string.Format("SELECT * FROM dbo.Financeiro_LancamentosDescricao_View WITH (NOLOCK) {0}{1}", filter, sortOrder);
			}

			using (OtmSqlCommand cmd = cn.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = commandText;
				using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dr.Read())
					{
						// Each reader row becomes one child, which copies its fields while the
						// reader is on that row.
						this.Add(LancamentoDescricaoViewChildInfo.Get(dr));
					}
				}
			}

			// Without paging, the number of rows loaded is the total.
			this._totalRowCount = this.Count;
			// Worked cases for RowStart 21, RowEnd 40: 20 rows loaded fills the page, so more rows
			// may exist and the total comes from a count query; 7 rows loaded means the range ran
			// past the end, so the total is 7 + 21 - 1 = 27. When RowStart equals RowEnd the total
			// stays the loaded count.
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
		/// Linear search for an exact, case-sensitive match on the description; a missing item
		/// throws ArgumentException rather than returning null.
		/// </summary>
		public LancamentoDescricaoViewChildInfo FindBy(string descricao)
		{
            foreach (LancamentoDescricaoViewChildInfo item in this)
			{
                if (item.Descricao.Equals(descricao))
				{
					return item;
				}
			}
            throw new ArgumentException("Elemento não encontrado na lista");
		}

		#endregion

		#region IReportTotalRowCount implementation

		/// <summary>
		/// Implements CSLA's IReportTotalRowCount so paged data sources can show the full count
		/// instead of the page size.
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
		/// Server-side command that fetches one description; the caller reads the result from the
		/// command object that DataPortal.Execute returns.
		/// </summary>
		[Serializable()]
		private class GetDescricaoCommand : CommandBase
		{
			private string _descricao = string.Empty;
			public string Descricao
			{
				get
				{
					return _descricao;
				}
			}
			private string _filter = string.Empty;

			public GetDescricaoCommand(string filter)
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
						string commandText = "SELECT Descricao FROM dbo.Financeiro_LancamentosDescricao_View WITH (NOLOCK)" + ((this._filter != string.Empty) ? " WHERE " + this._filter : string.Empty);
						cmd.CommandType = CommandType.Text;
						cmd.CommandText = commandText;
						// ExecuteScalar gives the first column of the first row, or null when the
						// query returns no rows, in which case the description stays empty.
						object descricao = cmd.ExecuteScalar();
						if (descricao != null)
						{
							this._descricao = (string)descricao;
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
						// count(*) with no GROUP BY always yields one row, read below as an int.
						string commandText = "SELECT count(*) FROM dbo.Financeiro_LancamentosDescricao_View WITH (NOLOCK)" + ((this._filter != string.Empty) ? " WHERE " + this._filter : string.Empty);
						cmd.CommandType = CommandType.Text;
						cmd.CommandText = commandText;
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
        /// Same as Get, but exceptions are caught: the result is false, businessObject stays null
        /// and CatchGetBlock fills mensagem.
        /// </summary>
        public static bool TryGet(string filter, out LancamentoDescricaoViewListInfo businessObject, out Mensagem mensagem)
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

        public static bool TryGet(string filter, string sortOrder, out LancamentoDescricaoViewListInfo businessObject, out Mensagem mensagem)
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

        public static bool TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out LancamentoDescricaoViewListInfo businessObject, out Mensagem mensagem)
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
        /// Note that the out list parameter comes before the paging arguments here.
        /// </summary>
        public static bool TryGetByDescricao(string descricao, out LancamentoDescricaoViewListInfo businessObject, int rowStart, int rowEnd, out Mensagem mensagem)
        {
            mensagem = null;
            businessObject = null;
            try
            {
                businessObject = GetByDescricao(descricao, rowStart, rowEnd);
                return true;
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
                return false;
            }
        }

        /// <summary>
        /// On failure count stays 0 and mensagem describes the error.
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

        #region Atualizar

        /// <summary>
        /// Gives every non-deleted lancamento whose description matches descricaoLocalizar as a
        /// LIKE pattern the new text, so the caller supplies any wildcards. qtdeAlterado reports
        /// how many saves succeeded.
        /// </summary>
        public static Mensagem SubstituirDescricaoDeLancamentos(string descricaoLocalizar, string descricaoSubstituir, out int qtdeAlterado)
        {
            qtdeAlterado = 0;
            Mensagem mensagem = new Mensagem();

            // A null or empty search or replacement text stops the call with an alert message and
            // changes nothing.
            if (string.IsNullOrEmpty(descricaoLocalizar) || string.IsNullOrEmpty(descricaoSubstituir))
            {
                return new Mensagem(MensagemAlerta.LacamentoDescricaoCamposNaoInformados);
            }

            // The search text is passed as the value for the ? placeholder rather than being
            // joined into the filter string.
            List<Lancamento> listaLancamentos = Lancamento.Select(false, "Descricao LIKE ? AND Excluido=0", descricaoLocalizar);

            for (int i = 0; i < listaLancamentos.Count; i++)
            {
                Lancamento lancamentoEdit = listaLancamentos[i];
                lancamentoEdit.Descricao = descricaoSubstituir;
                // Each lancamento is saved on its own; a failed save neither stops the loop nor
                // undoes earlier saves.
                mensagem = lancamentoEdit.TrySave();

                if (mensagem.Sucesso)
                {
                    qtdeAlterado++;
                }
            }

            // The result is the message from the last save attempted, or the fresh Mensagem from
            // the start when nothing matched, so earlier failures show only through qtdeAlterado.
            return mensagem;
        }

        #endregion
    }
}
