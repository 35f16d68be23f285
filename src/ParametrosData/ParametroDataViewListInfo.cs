using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using OtimizaCsla;
using System.Data;
using System.Data.SqlClient;
using Csla.Data;
using CoreLibrary;
using OtimizaCoreSF;


namespace FinanceiroLibrary.ParametrosData
{
	/// <summary>
	/// Class ParametroDataViewListInfo (read only list object).<br/>
	/// This is a generated <see cref="ParametroDataViewListInfo"/> business object.
	/// </summary>
	/// <remarks>
	/// This class contains one child of type <see cref="ParametroDataViewChildInfo"/> objects.<br/>
	/// The items of the collection are <see cref="ParametroDataViewChildInfo"/> objects.
	/// </remarks>
	[Serializable()]
	public class ParametroDataViewListInfo : ReadOnlyListBase<ParametroDataViewListInfo, ParametroDataViewChildInfo>, Csla.Core.IReportTotalRowCount
	{
		#region Attribute fields
		/// <summary>
		/// This holds the value exposed by TotalRowCount. It is the number of rows loaded, adjusted
		/// when paging is used, as worked out at the end of ExecuteFetch.
		/// </summary>
		private int _totalRowCount;
		#endregion

		#region Constructors

		/// <summary>
		/// Private constructor to prevent direct creation of instances of this type.
		/// This should be used for conforming to object-oriented principle and it is still possible to create instance of this type
		/// by reflection. (Changing to private access modifier hides the object from developers using OO design tools as well. Hence all public constructors are retained.)
		/// </summary>
		private ParametroDataViewListInfo()
		{
		}

		#endregion

		#region Factory Methods

		#region Get List

		/// <summary>
		/// Factory method. Supports paging. Loads a <see cref="ParametroDataViewListInfo"/> list from the database. Set filter as 'field1 = 'value1' and field2 = 'value2'' to use filtering.
		/// </summary>
		/// <param name="filter">Filter clause from database query. No filtering is performed if argument is empty.</param>
		/// <returns>A list of <see cref="ParametroDataViewListInfo"/> objects.</returns>
		public static ParametroDataViewListInfo Get(string filter)
		{
			return Get(filter, string.Empty);
		}

		/// <summary>
		/// Factory method. Supports paging. Loads a <see cref="ParametroDataViewListInfo"/> list from the database. Set filter as 'field1 = 'value1' and field2 = 'value2'' to use filtering.
		/// </summary>
		/// <param name="filter">Filter clause from database query. No filtering is performed if argument is empty.</param>
		/// <param name="sortOrder">Sort order clause from database query. No sorting is performed if argument is empty.</param>
		/// <returns>A list of <see cref="ParametroDataViewListInfo"/> objects.</returns>
		public static ParametroDataViewListInfo Get(string filter, string sortOrder)
		{
			// RowStart and RowEnd of 0 turn paging off, so every matching row is loaded.
			return Get(filter, sortOrder, 0, 0);
		}

		/// <summary>
		/// Factory method. Supports paging. Loads a <see cref="ParametroDataViewListInfo"/> list from the database. Set filter as 'field1 = 'value1' and field2 = 'value2'' to use filtering.
		/// </summary>
		/// <param name="filter">Filter clause from database query. No filtering is performed if argument is empty.</param>
		/// <param name="sortOrder">Sort order clause from database query. No sorting is performed if argument is empty.</param>
		/// <param name="rowStart">Index of the first row of the query. Starts with 1.</param>
		/// <param name="rowEnd">Index of the last row of the query.</param>
		/// <returns>A list of <see cref="ParametroDataViewListInfo"/> objects.</returns>
		public static ParametroDataViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
		{
			// RetrieveTotalRowCount is always true from here. The sort text passes through
			// FilterParser.Parse, but the filter goes in as given.
			return DataPortal.Fetch<ParametroDataViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
		}

		/// <summary>
		/// Factory method. Loads a <see cref="ParametroDataViewListInfo"/> list from the database from a specific identifier.
		/// </summary>
		/// <param name="id">The <see cref="ParametroDataViewListInfo"/> identifier.</param>
		/// <returns>A <see cref="ParametroDataViewListInfo"/> array that contains relatory data from the specific identifier.</returns>
		public static ParametroDataViewListInfo GetById(Guid id)
		{
	        // The resulting list holds zero or one item.
	        return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
		}

		#endregion

		#region Try Get List

		/// <summary>
		/// Factory method. Try to load a list of <see cref="ParametroDataViewListInfo"/> from the database. Supports paging. Set filter as 'field1 = 'value1' and field2 = 'value2'' to use filtering.
		/// </summary>
		/// <param name="filter">Filter clause from database query. No filtering is performed if argument is empty.</param>
		/// <param name="businessObject">A list of <see cref="ParametroDataViewListInfo"/> objects.</param>
		/// <returns>A <see cref="Mensagem"/> object with information about the exception.</returns>
		public static Mensagem TryGet(string filter, out ParametroDataViewListInfo businessObject)
		{
			// On failure the out list stays null and the message carries the exception. Callers
			// must check Sucesso before using the list.
			Mensagem mensagem = new Mensagem();
			businessObject = null;

			try
			{
				businessObject = Get(filter);
			}
			catch (Exception ex)
			{
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}

			return mensagem;
		}

		/// <summary>
        /// Factory method. Try to load a list of <see cref="ParametroDataViewListInfo"/> from the database. Supports paging. Set filter as 'field1 = 'value1' and field2 = 'value2'' to use filtering.
		/// </summary>
		/// <param name="filter">Filter clause from database query. No filtering is performed if argument is empty.</param>
		/// <param name="sortOrder">Sort order clause from database query. No sorting is performed if argument is empty.</param>
		/// <param name="businessObject">A list of <see cref="ParametroDataViewListInfo"/> objects.</param>
		/// <returns>A <see cref="Mensagem"/> object with information about the exception.</returns>
		public static Mensagem TryGet(string filter, string sortOrder, out ParametroDataViewListInfo businessObject)
		{
			Mensagem mensagem = new Mensagem();
			businessObject = null;

			try
			{
				businessObject = Get(filter, sortOrder);
			}
			catch (Exception ex)
			{
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}

			return mensagem;
		}

		/// <summary>
        /// Factory method. Try to load a list of <see cref="ParametroDataViewListInfo"/> from the database. Supports paging. Set filter as 'field1 = 'value1' and field2 = 'value2'' to use filtering.
		/// </summary>
		/// <param name="filter">Filter clause from database query. No filtering is performed if argument is empty.</param>
		/// <param name="sortOrder">Sort order clause from database query. No sorting is performed if argument is empty.</param>
		/// <param name="rowStart">Index of the first row of the query. Starts with 1.</param>
		/// <param name="rowEnd">Index of the last row of the query.</param>
		/// <param name="businessObject">A list of <see cref="ParametroDataViewListInfo"/> objects.</param>
		/// <returns>A <see cref="Mensagem"/> object with information about the exception.</returns>
		public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out ParametroDataViewListInfo businessObject)
		{
			Mensagem mensagem = new Mensagem();
			businessObject = null;

			try
			{
				businessObject = Get(filter, sortOrder, rowStart, rowEnd);
			}
			catch (Exception ex)
			{
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}

			return mensagem;
		}

		/// <summary>
        /// Factory method. Try to load a list of <see cref="ParametroDataViewListInfo"/> from the database from a specific Id.
		/// </summary>
		/// <param name="id">The <see cref="ParametroDataViewListInfo"/> Id.</param>
		/// <param name="businessObject">A <see cref="ParametroDataViewListInfo"/> object that contains relatory data from the specific Id.</param>
		/// <returns>A <see cref="Mensagem"/> object with information about the exception.</returns>
		public static Mensagem TryGetById(Guid id, out ParametroDataViewListInfo businessObject)
		{
			Mensagem mensagem = new Mensagem();
			businessObject = null;

			try
			{
                businessObject = GetById(id);
			}
			catch (Exception ex)
			{
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}

			return mensagem;
		}

		#endregion        

        #region Try Get Count

		/// <summary>
        /// Factory method. Try to Get List Count of <see cref="ParametroDataViewListInfo"/> from the database. Supports paging. Set filter as 'field1 = 'value1' and field2 = 'value2'' to use filtering. 
        /// </summary>
        /// <param name="filter">Filter clause from database query. No filtering is performed if argument is empty.</param>
        /// <param name="count">List Count of <see cref="ParametroDataViewListInfo"/> objects.</param>
		/// <returns>A <see cref="Mensagem"/> object with information about the exception.</returns>
		public static Mensagem TryGetCount(string filter, out int count)
		{
			Mensagem mensagem = new Mensagem();
            count = 0;

			try
			{
                count = GetCount(filter);
			}
			catch (Exception ex)
			{
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}

			return mensagem;
		}
        #endregion

        #region Specific Methods

        public static Mensagem TryGetByGrupoGerencialId(Guid grupoGerencialId, out ParametroDataViewListInfo businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                // This builds the filter with string.Format rather than FilterParser.Format. The
                // Guid renders in its default hyphenated form inside quotes.
                businessObject = Get(string.Format("Principal_GruposGerenciaisId = '{0}'", grupoGerencialId));
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        #endregion
		#endregion

		#region Filter Criteria

		/// <summary>
		/// These criteria are serializable because DataPortal may send them to where the fetch
		/// runs.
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

		#endregion

		#region Command Get Count

		[Serializable()]
        private class GetCountCommand : CommandBase
        {
        	private int _count = 0;
			public int Count
        	{
				get { return _count; }
			}
            
            private string _filter = string.Empty;

            /// <param name="filter">Filter clause from database query. No filtering is performed if argument is empty.</param>
            public GetCountCommand(string filter)
            {
                _filter = filter;
            }

            /// <summary>
            /// Data manipulation method.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                // Get a database connection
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
						string commandText;
						// The filter is placed after WHERE as SQL text, so it must be a valid
						// predicate over the view's columns. An empty filter counts every row.
						commandText = "SELECT count(*) FROM dbo.Financeiro_ParametrosData_View WITH (NOLOCK)";
						if (_filter != string.Empty)
						{
							commandText = commandText + " WHERE " + _filter;
						}

						cm.CommandType = CommandType.Text;
						cm.CommandText = commandText;
						// count(*) always returns one row whose value is an int, which matches the
						// cast.
						object result = cm.ExecuteScalar();
						if (result != null)
							_count = (int)result;
					}
				}
            }
        }

		#endregion

		#region Command Get Id

		[Serializable()]
        private class GetIdCommand : CommandBase
        {
			private string _filter;
            private Guid _id = Guid.Empty;

			public Guid Id
			{
				get { return _id; }
			}

            /// <param name="filter">Filter clause from database query. No filtering is performed if argument is empty.</param>
            public GetIdCommand(string filter)
            {
                _filter = filter;
            }

            /// <summary>
            /// Data manipulation method.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                // Get a database connection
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
						string commandText;
						
						// With no ORDER BY, the row whose Id comes back is not fixed when several
						// rows match.
						commandText = "SELECT Id FROM dbo.Financeiro_ParametrosData_View WITH (NOLOCK)";
						if (_filter != string.Empty)
						{
							commandText = commandText + " WHERE " + _filter;
						}

						cm.CommandType = CommandType.Text;
						cm.CommandText = commandText;
						// ExecuteScalar returns the first column of the first row. With no
						// matching row it returns null, and Id stays Guid.Empty.
						object result = cm.ExecuteScalar();
						if (result != null)
							_id = (Guid)result;
					}
				}
            }
        }

		#endregion

		#region Data Access
    
		#region Retrieve list
		/// <summary>
		/// Loads a <see cref="ParametroDataViewListInfo"/> collection from a <see cref="FilterCriteria"/> object.
		/// </summary>
		/// <param name="criteria">The <see cref="FilterCriteria"/> object that contains atributes to filter the query and parameterized values for the query.</param>
		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// A read-only list rejects Add, and bulk filling would raise one change event per
			// item. Both settings are restored once the fill completes.
			this.RaiseListChangedEvents = false;
            IsReadOnly = false;

            // Get a database connection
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

				// Fill list
				ExecuteFetch(cn, criteria);
			}

            IsReadOnly = true;
			this.RaiseListChangedEvents = true;
		}

		/// <summary>
		/// Fills the list of <see cref="ParametroDataViewListInfo"/> from the <see cref="OtmSqlConnection"/> database.
		/// </summary>
		/// <param name="cn">The <see cref="OtmSqlConnection"/> database to be filled.</param>
		/// <param name="criteria">The <see cref="FilterCriteria"/> object that contains atributes to filter the query and parameterized values for the query.</param>
		/// <remarks>
		/// Stored procedure... [None]
		/// </remarks>
    	private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
		{
			string whereClause = string.Empty;
			string orderClause = string.Empty;
			string commandText;

			if (criteria.Filter != string.Empty)
			{
				whereClause = " WHERE " + criteria.Filter;
			}

			if (criteria.SortOrder != string.Empty)
			{
				orderClause = " ORDER BY " + criteria.SortOrder;
			}

			// RowEnd of 0 or less loads every matching row. RowStart of 1 uses a plain TOP. Any
			// other start numbers the rows and keeps the requested window.
			if (criteria.RowEnd > 0)
			{
				if (criteria.RowStart == 1)
				{
					// Here ORDER BY applies before TOP. For example, RowEnd 10 returns the first
					// 10 rows in the requested order.
					commandText = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_ParametrosData_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, whereClause, orderClause);
				}
				else
				{
					// ROW_NUMBER requires an ORDER BY inside OVER. When none is given, (SELECT
					// NULL) is used and the numbering follows no set order. For example, RowStart
					// 21 and RowEnd 30 keep rows 21 through 30. TOP 30 is never smaller than that
					// window.
					commandText = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_ParametrosData_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", orderClause != string.Empty ? orderClause : " ORDER BY (SELECT NULL)", whereClause, criteria.RowStart, criteria.RowEnd);
				}
			}
			else
			{
				commandText = string.Format("SELECT * FROM dbo.Financeiro_ParametrosData_View WITH (NOLOCK) {0}{1}", whereClause, orderClause);
			}

		    using (OtmSqlCommand cm = cn.CreateCommand())
		    {   
			    cm.CommandType = CommandType.Text;
			    cm.CommandText = commandText;

				using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
				{
					while (dr.Read())
					{
						Add(ParametroDataViewChildInfo.Get(dr));
					}
				}
			}
            

			// Without paging, the total is simply the number of rows loaded.
			_totalRowCount = this.Count;

			// When RowStart equals RowEnd, the page holds a single row and the total stays at the
			// loaded count.
			if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
			{
				// A full page may be followed by more rows, so the real total comes from a
				// separate count query with the same filter. For example, 11 to 20 returning 10
				// rows triggers the count.
				if (criteria.RowEnd - criteria.RowStart + 1 == this.Count)
				{
					if (criteria.RetrieveTotalRowCount)
						_totalRowCount = GetCount(criteria.Filter);
				}
				else
				{
					// A short page must be the last one. For example, asking for 11 to 20 and
					// getting 4 rows gives 4 + 11 - 1 = 14 rows in total.
					_totalRowCount = this.Count + criteria.RowStart - 1;
				}
			}
		}
		#endregion

        #region Get Id
		/// <summary>
		/// Gets the Id of the first <see cref="ParametroDataViewChildInfo"/> object that matches the filter.
		/// </summary>
		/// <param name="filter">Filter clause from database query. No filtering is performed if argument is empty.</param>
		public static Guid GetId(string filter)
		{
			// Returns Guid.Empty when no row matches the filter.
			return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}
		#endregion Get Id

        #region Get Count
		/// <summary>
		/// Gets the total count of <see cref="ParametroDataViewListInfo"/> objects.
		/// </summary>
		/// <param name="filter">Filter clause from database query. No filtering is performed if argument is empty.</param>
		public static int GetCount(string filter)
		{
			return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}
		#endregion Get Count

		#endregion Data Access

		#region object Find
        /// <summary>
        /// Finds a <see cref="ParametroDataViewChildInfo"/> object from the given Identifier.
        /// </summary>
		/// <param name="id">The parameter's Id.</param>
        /// <returns>A <see cref="ParametroDataViewChildInfo"/> object reference.</returns>
		public ParametroDataViewChildInfo FindBy(Guid id)
		{
			// This is a linear search over the loaded items. A missing Id throws ArgumentException
			// rather than returning null.
			foreach (ParametroDataViewChildInfo obj in this)
			{
				if (obj.Id.Equals(id))
					return obj;
			}

			throw new ArgumentException("Elemento não encontrado na lista");
		}
        #endregion

		#region Collection Indexer

        /// <summary>
        /// Get the total count of records.
        /// </summary>
	    public int TotalRowCount
	    {
	        get { return _totalRowCount; }
	    }

	    #endregion
        
        #region GetSortedList

        public SortedBindingList<ParametroDataViewChildInfo> GetSortedList()
        {
            // The sorted list wraps this list, so sorting through it does not reorder this list
            // itself.
            return new SortedBindingList<ParametroDataViewChildInfo>(this);
        }

		#endregion
    }
}
