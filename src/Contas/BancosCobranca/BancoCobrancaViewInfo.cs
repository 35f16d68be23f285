/*
 * Reads rows of dbo.Financeiro_BancosCobranca_View into a read-only CSLA list, with optional
 * filter, sort order and paging. The static Get overloads build a FilterCriteria and go through
 * the DataPortal to DataPortal_Fetch, which builds the SELECT text and turns each reader row into
 * a BancoCobrancaViewChildInfo. After loading, TotalRowCount is worked out from the size of the
 * page, with a separate count query when the page is full. Two command objects run scalar queries
 * for one Id and for a count, and the Try* overloads return a message object instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Core;
using Csla.Data;
using CoreLibrary;
using OtimizaCsla;

namespace FinanceiroLibrary.Contas.BancosCobranca
{
	/// <summary>
	/// One row of the view that cannot be changed; only the private constructor, through Get, fills
	/// it from the reader's current row.
	/// </summary>
	[Serializable]
	public class BancoCobrancaViewChildInfo : ReadOnlyBase<BancoCobrancaViewChildInfo>
	{
		//declarar membros
		private Guid _id = Guid.Empty;
		private string _ocorrenciaCodigo = string.Empty;
		private string _motivoCodigo = string.Empty;
		private string _descricao = string.Empty;
		private int _bancoCodigo = 0;

		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get
			{
				return _id;
			}
		}

		public int BancoCodigo
		{
			get
			{
				return _bancoCodigo;
			}
		}

		public string OcorrenciaCodigo
		{
			get
			{
				return _ocorrenciaCodigo;
			}
		}

		public string MotivoCodigo
		{
			get
			{
				return _motivoCodigo;
			}
		}

		public string Descricao
		{
			get
			{
				return _descricao;
			}
		}

		protected override object GetIdValue()
		{
			return _id;
		}

		internal static BancoCobrancaViewChildInfo Get(SafeDataReader dr)
		{
			return new BancoCobrancaViewChildInfo(dr);
		}
		
		private BancoCobrancaViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}
		
		private void Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}
		
		/// <summary>
		/// Any reader failure is rethrown as DataReaderException; no validation runs on this
		/// read-only object.
		/// </summary>
		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				_id = dr.GetGuid("Id");
				_bancoCodigo = dr.GetInt32("BancoCodigo");
				_ocorrenciaCodigo = dr.GetString("OcorrenciaCodigo");
				_motivoCodigo = dr.GetString("MotivoCodigo");
				_descricao = dr.GetString("Descricao");
			}
			catch (Exception ex)
			{
				throw new DataReaderException(ex);
			}
		}
		
		private void FetchChildren(SafeDataReader dr)
		{
		}
	}
	
	[Serializable]
    public class BancoCobrancaViewListInfo : ReadOnlyListBase<BancoCobrancaViewListInfo, BancoCobrancaViewChildInfo>, IReportTotalRowCount
	{
        /// <summary>
        /// Stays 0 until a fetch, then holds either the number of rows loaded or the total number
        /// of matches; see ExecuteFetch.
        /// </summary>
        int _totalRowCount = 0;

		private BancoCobrancaViewListInfo()
		{ /* require use of factory method */ }
		
		public static BancoCobrancaViewListInfo Get(string filter)
		{
			return Get(filter, string.Empty);
		}
		
		public static BancoCobrancaViewListInfo Get(string filter, string sortOrder)
		{
			return Get(filter, sortOrder, 0, 0);
		}

		/// <summary>
		/// A rowStart and rowEnd of 0 mean no paging; the sort order goes through
		/// FilterParser.Parse, and a total row count is always requested.
		/// </summary>
		public static BancoCobrancaViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
		{
            return DataPortal.Fetch<BancoCobrancaViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
		}

		public static BancoCobrancaViewListInfo GetById(Guid id)
		{
			// Filters the view by Id through FilterParser.Format; the result is still a list, not
			// a single item.
			return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
		}

        /// <summary>
		/// Busca informação do banco de dados pelo id informado do registro
		/// </summary>
        public static Guid GetId(string filter)
        {
            // Gives Guid.Empty when no row matches; when several match, ExecuteScalar takes the Id
            // of the first row returned.
            return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}

		public static int GetCount(string filter)
		{
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}

		/// <summary>
		/// Wraps this list in a SortedBindingList that callers can sort; the list itself keeps its
		/// order.
		/// </summary>
		public SortedBindingList<BancoCobrancaViewChildInfo> GetSortedList()
		{
			return new SortedBindingList<BancoCobrancaViewChildInfo>(this);
		}
		
		[Serializable]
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
			// Change events are turned off and IsReadOnly is lifted only while rows are added,
			// then both are restored so callers get a locked list.
			RaiseListChangedEvents = false;
			IsReadOnly = false;
            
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
			 
                ExecuteFetch(cn, criteria);
            }

            IsReadOnly = true;
		    RaiseListChangedEvents = true;
		}

        /// <summary>
        /// Filter and SortOrder are put into the SQL text as given, after WHERE and ORDER BY, so
        /// each must already be a valid SQL fragment; empty values leave the clause out.
        /// </summary>
        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
		{
            string whereClause = string.Empty;
            if (criteria.Filter != string.Empty)
                whereClause = " WHERE " + criteria.Filter;

            string orderByClause = string.Empty;
            if (criteria.SortOrder != string.Empty)
                orderByClause = " ORDER BY " + criteria.SortOrder;

            string cmdText;
            // A RowEnd of 0 loads every row. A RowStart of 1 uses TOP RowEnd, and any other start
            // numbers rows with ROW_NUMBER over the sort order (Id if none is given). For example,
            // RowStart 11 and RowEnd 20 return rows 11 to 20, while RowStart 0 and RowEnd 10
            // return rows 1 to 10.
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                {
                    // Evita a função ROW_NUMBER para melhorar o desempenho da consulta
                    // Mas exige que o sortorder esteja entre as colunas selecionadas

                    cmdText =
                        string.Format("SELECT TOP {0} * FROM dbo.Financeiro_BancosCobranca_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, whereClause, orderByClause);
                }
                else
                {
                    cmdText =
                        string.Format(
                        "SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_BancosCobranca_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", orderByClause != string.Empty ? orderByClause : " ORDER BY Id", whereClause, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                cmdText =
                    string.Format("SELECT * FROM dbo.Financeiro_BancosCobranca_View WITH (NOLOCK) {0}{1}", whereClause, orderByClause);
            }
            
            using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.Text;
                cm.CommandText = cmdText;

				using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
				{
				    // Each row goes into the list through BancoCobrancaViewChildInfo.Get while the
				    // list is writable.
				    while (dr.Read())
				    {
				        Add(BancoCobrancaViewChildInfo.Get(dr));
				    }
                }
			}

            // The total starts as the number of rows loaded. With paging and RowStart different
            // from RowEnd, a full page means more rows may exist, so the matches are counted again
            // with GetCount. A short page means the end was reached: RowStart 21 and RowEnd 30
            // returning 4 rows gives 4 + 21 - 1 = 24.
            _totalRowCount = Count;
            if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
            {
                if ((criteria.RowEnd - criteria.RowStart + 1) == Count)
                {
                    // GetCount runs as a separate DataPortal command on its own connection, with
                    // the same filter.
                    if (criteria.RetrieveTotalRowCount)
                        _totalRowCount = GetCount(criteria.Filter);
                }
                else
                {
                    _totalRowCount = Count + criteria.RowStart - 1;
                }
            }
		}
		
		/// <summary>
		/// Scans the loaded items in order and throws ArgumentException, rather than returning
		/// null, when no item has the Id.
		/// </summary>
		public BancoCobrancaViewChildInfo FindBy(Guid id)
        {
            foreach (BancoCobrancaViewChildInfo item in this)
            {
                if (item.Id.Equals(id))
                {
                    return item;
                }
            }
			
			throw new ArgumentException("Elemento não encontrado na lista");
		}

        [Serializable]
        private class GetIdCommand : CommandBase
        {
            private Guid _id = Guid.Empty;
            public Guid Id
            {
                get
                {
                    return _id;
                }
            }

            private string _filter;

            public GetIdCommand(string filter)
            {
                _filter = filter;
            }

            /// <summary>
            /// Appends the filter only when it is not empty, so an empty filter selects from the
            /// whole view.
            /// </summary>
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
                        string cmdText = "SELECT Id FROM dbo.Financeiro_BancosCobranca_View WITH (NOLOCK)";
                        if (_filter != String.Empty)
                            cmdText += " WHERE " + _filter;

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = cmdText;
                        object ret = cm.ExecuteScalar();
                        // ExecuteScalar gives null when no row matches, which leaves _id as
                        // Guid.Empty.
                        if (ret != null)
                            _id = (Guid)ret;
                    }
                }
            }
        }
        [Serializable]
        private class GetCountCommand : CommandBase
        {
            private int _count;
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
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (OtmSqlCommand cm = cn.CreateCommand())
                    {
                        string cmdText = "SELECT count(*) FROM dbo.Financeiro_BancosCobranca_View WITH (NOLOCK)";
                        if (_filter != String.Empty)
                            cmdText += " WHERE " + _filter;

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = cmdText;
                        object ret = cm.ExecuteScalar();
                        // count(*) returns an int, which this cast expects; with no matching rows
                        // it is 0, not null.
                        if (ret != null)
                            _count = (int)ret;
                    }
                }
            }
        }

        #region Indicações de paginação
        /// <summary>
        /// Reports the total worked out in ExecuteFetch for pagers that use IReportTotalRowCount.
        /// </summary>
        public int TotalRowCount
        {
            get
            {
                return _totalRowCount;
            }

        }
        #endregion

        #region Overloaded methods with message exceptions
        /// <summary>
        /// Each Try* overload returns an empty message on success; on failure the handler fills the
        /// message, and the out value stays null, or 0 for the count.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, out BancoCobrancaViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = BancoCobrancaViewListInfo.Get(filter);
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
            
        }
       
        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out BancoCobrancaViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = BancoCobrancaViewListInfo.Get(filter, sortOrder);
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }
        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out BancoCobrancaViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = BancoCobrancaViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }
        public static OtimizaCoreSF.Mensagem TryGetById(Guid id, out BancoCobrancaViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = BancoCobrancaViewListInfo.GetById(id);
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }
      
        public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            count = 0;

            try
            {
                count = BancoCobrancaViewListInfo.GetCount(filter);
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;

        }
        #endregion
    }
}
