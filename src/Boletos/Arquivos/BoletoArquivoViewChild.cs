/*
 * Loads rows of the boleto file view into a read-only, optionally paged CSLA list and exposes each
 * row as an immutable child object. A static Get packs filter, sort and row range into a
 * FilterCriteria and sends it through DataPortal.Fetch. The fetch handler opens a connection,
 * composes a SELECT from the raw filter and sort text, and turns every reader row into a child. It
 * then works out TotalRowCount, running a separate count command only when a full page came back.
 * Nested commands return a single Id or a count for a filter, and the TryGet wrappers turn
 * exceptions into a Mensagem instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCsla;
using TalberiaCoreSF = OtimizaCoreSF;

namespace FinanceiroLibrary.Boletos.Arquivos
{
	[Serializable]
	public class BoletoArquivoViewChildInfo : ReadOnlyBase<BoletoArquivoViewChildInfo>
	{
	    #region variáveis membro
	    private Guid _id = Guid.Empty;
		private Guid _contaCapitalId = Guid.Empty;
		private string _nomeArquivo = string.Empty;
		private DateTime _dataHora = DateTime.MinValue;
		private string _tipo = string.Empty;
		private int _qtdeBoletosAfetados = 0;
		private string _usuario = string.Empty;
	    private string _msgProcessamento = string.Empty;
	    #endregion

		#region propriedades de objeto de negócio
		/// <summary>
		/// Retorna o valor 
		/// </summary>
		/// <value>Id do arquivo</value>
		[DataObjectField(true, false)]
		public Guid Id
		{
            get { return _id; }
		}
		/// <summary>
		/// Retorna o valor 
		/// </summary>
		/// <value>Id da conta de capital</value>
		public Guid ContaCapitalId
		{
			get { return _contaCapitalId; }
		}
		/// <summary>
		/// Retorna o valor 
		/// </summary>
		/// <value>Data e hora quando o arquivo foi processado</value>
		public DateTime DataHora
		{
			get { return _dataHora; }
		}
		/// <summary>
		/// Retorna o valor 
		/// </summary>
		/// <value>Data e hora quando o arquivo foi processado</value>
		public DateTime? DataHoraString
		{
			// Gives null instead of DateTime.MinValue, so a row whose DataHora came back as the
			// default value shows as empty; any other date is returned unchanged.
			get { return _dataHora == DateTime.MinValue ? null : (DateTime?) _dataHora; }
		}
		/// <summary>
		/// Retorna o valor 
		/// </summary>
		/// <value>Nome do arquivo que foi processado</value>
		public string NomeArquivo
		{
			get { return _nomeArquivo; }
		}
		/// <summary>
		/// Retorna o valor 
		/// </summary>
		/// <value>Tipo do arquivo</value>
		public string Tipo
		{
			get { return _tipo; }
		}
		/// <summary>
		/// Retorna o valor 
		/// </summary>
		/// <value>Tipo do arquivo</value>
		public string TipoString
		{
			// Translates the stored code through the static map: "R" gives "Remessa", "T" gives
			// "Retorno", and any other code gives an empty string.
			get { return BoletoTipoArquivoListValue.GetKey(_tipo); }
		}
		/// <summary>
		/// Retorna o valor 
		/// </summary>
		/// <value>Quantidade de boletos que foram afetados</value>
		public int QtdeBoletosAfetados
		{
			get { return _qtdeBoletosAfetados; }
		}
		/// <summary>
		/// Retorna o valor 
		/// </summary>
		public string Usuario
		{
			get { return _usuario; }
		}
		/// <summary>
		/// Retorna o valor 
		/// </summary>
		public string MsgProcessamento
		{
			get { return _msgProcessamento; }
        }
        #endregion

        #region métodos

        protected override object GetIdValue()
		{
			return _id;
		}

        #endregion
        #region factory methods
        /// <summary>
        /// Internal entry point used by ExecuteFetch once per row; the reader must already be
        /// positioned on a row by Read.
        /// </summary>
        internal static BoletoArquivoViewChildInfo Get(SafeDataReader dr)
		{
			return new BoletoArquivoViewChildInfo(dr);
        }

		private BoletoArquivoViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}
		private void Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}

		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				// Column names must match the view exactly; a missing column or incompatible type
				// aborts the whole row, and the error surfaces wrapped in DataReaderException.
				_id = dr.GetGuid("Id");
				_contaCapitalId = dr.GetGuid("ContaCapitalId");
				_dataHora = dr.GetDateTime("DataHora");
				_nomeArquivo = dr.GetString("NomeArquivo");
				_tipo = dr.GetString("Tipo");
				_qtdeBoletosAfetados = dr.GetInt32("QtdeBoletosAfetados");
				_usuario = dr.GetString("Usuario");
				_msgProcessamento = dr.GetString("MsgProcessamento");
			}
			catch (Exception ex)
			{
				throw new DataReaderException(ex);
			}
		}

		private void FetchChildren(SafeDataReader dr)
		{}

		#endregion
	}

	[Serializable]
	public class BoletoArquivoViewListInfo : ReadOnlyListBase<BoletoArquivoViewListInfo, BoletoArquivoViewChildInfo>, Csla.Core.IReportTotalRowCount
	{
		/// <summary>
		/// Number of rows matching the filter, not just the rows loaded; set at the end of
		/// ExecuteFetch and exposed through IReportTotalRowCount.
		/// </summary>
		private int _totalRowCount;
		private BoletoArquivoViewListInfo()
		{ /* nao permitir que usuarios criem esta classe... */ }

		#region factory methods

	    /// <summary>
	    /// No sort and no paging: delegates with an empty sort order, which ends in the unpaged
	    /// SELECT.
	    /// </summary>
	    public static BoletoArquivoViewListInfo Get(string filter)
	    {
	        return Get(filter, string.Empty);
	    }
	    public static BoletoArquivoViewListInfo Get(string filter, string sortOrder)
	    {
	        return Get(filter, sortOrder, 0, 0);
	    }

	    /// <summary>
	    /// rowStart and rowEnd are 1-based inclusive positions, and a rowEnd of 0 loads every
	    /// matching row. The sort text passes through FilterParser.Parse before reaching the query,
	    /// and the total row count is always requested.
	    /// </summary>
	    public static BoletoArquivoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
	    {
	        return
	            DataPortal.Fetch<BoletoArquivoViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder),
	                                                                           rowStart, rowEnd, true));
	    }
	    public static BoletoArquivoViewListInfo GetById(Guid id)
		{
				// The Guid is formatted into the filter text, so the result is a list holding the
				// rows whose Id matches rather than a single child.
				return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
        }
		public static Guid GetId(string filter)
		{
			// Returns the Id of the first row the server yields for the filter, or Guid.Empty when
			// no row matches.
			return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}
		public static int GetCount(string filter)
		{
			// Runs count(*) with the same WHERE syntax that Get uses, which is how a full page
			// learns the overall total.
			return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}

		public SortedBindingList<BoletoArquivoViewChildInfo> GetSortedList()
		{
			// Wraps this list in a CSLA sortable view; the rows are not fetched again.
			return new SortedBindingList<BoletoArquivoViewChildInfo>(this);
		}
		#endregion

		#region criteria
		[Serializable]
		private class FilterCriteria
		{
			public string Filter = string.Empty;
			public string SortOrder = string.Empty;
			public int RowStart;
			public int RowEnd;
			/// <summary>
			/// When true, a full page triggers the extra count query in ExecuteFetch.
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
	    #endregion

		#region data access

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// Notifications are suppressed and the list is unlocked only while rows are added;
			// both flags are set back once the connection block ends.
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
					// A failed Open is rethrown together with the underlying SqlConnection, so the
					// caller gets connection details.
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}
				ExecuteFetch(cn, criteria);
			}

			IsReadOnly = true;
			RaiseListChangedEvents = true;
		}
		private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
		{
			string filterString = string.Empty;
			// Filter and sort are raw SQL fragments appended after WHERE and ORDER BY; an empty
			// string adds nothing to the query.
			if (criteria.Filter != string.Empty)
			{
				filterString = ' ' + "WHERE" + ' ' + criteria.Filter;
			}

			string sortString = string.Empty;
			if (criteria.SortOrder != string.Empty)
			{
				sortString = ' ' + "ORDER BY" + ' ' + criteria.SortOrder;
			}

			string commandText = string.Empty;



			// Paging applies only when RowEnd is positive; otherwise every matching row is
			// selected.
			if (criteria.RowEnd > 0)
			{

				// For the first page a plain TOP is enough: rows 1 to 20 become SELECT TOP 20.
				if (criteria.RowStart == 1)
				{
					commandText = String.Format("SELECT TOP {0} * FROM dbo.Financeiro_BoletosArquivos_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filterString, sortString);
				}
				else
				{
					// Other pages number the rows with ROW_NUMBER over the requested order,
					// falling back to ORDER BY Id so the window always has an order, and keep Row
					// from RowStart to RowEnd; e.g. 21 to 40 keeps those twenty rows. A RowStart
					// of 0 also lands here and acts like rows 1 to RowEnd.
					commandText = String.Format("SELECT TOP {3} * FROM " +
					                            "(SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_BoletosArquivos_View WITH (NOLOCK) {1}) as Result " +
					                            "WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sortString != string.Empty ? sortString : " ORDER BY Id", filterString, criteria.RowStart,
					                            criteria.RowEnd);
				}
			}
			else
			{
				commandText = String.Format("SELECT * FROM dbo.Financeiro_BoletosArquivos_View WITH (NOLOCK) {0}{1}", filterString, sortString);
			}

			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.Text;
				cm.CommandText = commandText;
				using (var dr = new SafeDataReader(cm.ExecuteReader()))
				{
					// Each row becomes one child in reader order, which follows the ORDER BY when
					// one was given.
					while (dr.Read())
					{
						Add(BoletoArquivoViewChildInfo.Get(dr));
					}
				}
			}
			// Without a page range the total is simply the number of rows loaded.
			_totalRowCount = this.Count;

			// Only a real range, with both bounds positive and different, adjusts the total.
			if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
			{
				// A full page means more rows may exist, so the total comes from a count query;
				// e.g. rows 11 to 20 returning 10 rows runs GetCount.
				if ((criteria.RowEnd - criteria.RowStart + 1) == this.Count)
				{
					if (criteria.RetrieveTotalRowCount)
						_totalRowCount = GetCount(criteria.Filter);
				}
				else
				{
					// A short page must be the last one, so the total follows from its position:
					// rows 11 to 20 returning 7 rows gives 7 + 11 - 1 = 17.
					_totalRowCount = this.Count + criteria.RowStart - 1;
				}
			}
		}

		[Serializable]
		private class GetCountCommand : CommandBase
		{
			private string _filter = string.Empty;
			private int _count;

			public int Count
			{
				get { return _count; }
			}

			public GetCountCommand(string filter)
			{
				_filter = filter;
			}

			/// <summary>
			/// Uses the same connection source as the list fetch; _count stays 0 when the scalar
			/// comes back null.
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
						string commandText = "SELECT count(*) FROM dbo.Financeiro_BoletosArquivos_View WITH (NOLOCK)";

						if (_filter != string.Empty)
						{
							commandText += " WHERE " + _filter;
						}

						cm.CommandType = CommandType.Text;
						cm.CommandText = commandText;
						object count = cm.ExecuteScalar();
						if (count != null)
						{
							// count(*) yields a SQL int, so the unboxing cast to int matches the
							// returned type.
							_count = (int)count;
						}
					}
				}
			}
		}

		[Serializable]
		private class GetIdCommand : CommandBase
		{
			private string _filter;

			public Guid Id
			{
				get { return _id; }
			}
			private Guid _id = Guid.Empty;
			public GetIdCommand(string filter)
			{
				_filter = filter;
			}
			/// <summary>
			/// ExecuteScalar reads only the first column of the first row, so with several matches
			/// the server's row order decides which Id comes back, and no rows leaves Guid.Empty.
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
						string commandText = "SELECT Id FROM dbo.Financeiro_BoletosArquivos_View WITH (NOLOCK)";

						if (_filter != string.Empty)
						{
							commandText += " WHERE " + _filter;
						}

						cm.CommandType = CommandType.Text;
						cm.CommandText = commandText;
						object id = cm.ExecuteScalar();
						if (id != null)
						{
							_id = (Guid)id;
						}
					}
				}
			}
		}
#endregion

		#region métodos de pesquisa na lista
		/// <summary>
		/// Linear scan over the rows already loaded; it never queries the database, and a missing
		/// Id raises ArgumentException rather than returning null.
		/// </summary>
		public BoletoArquivoViewChildInfo FindBy(Guid id)
	    {
	        using (var enumerator = GetEnumerator())
	        {
	            while (enumerator.MoveNext())
	            {
	                var child = enumerator.Current;
	                if (child.Id.Equals(id))
	                {
	                    return child;
	                }
                }
            }
        throw new ArgumentException("Elemento não encontrado na lista");
        }
        #endregion
		#region métodos de IReportTotalRowCount
		public int TotalRowCount
		{
			get { return _totalRowCount; }
		}
		#endregion
        #region métodos de try

        /// <summary>
        /// Same as Get(filter), but a failure returns false, leaves businessObject null and has
        /// CatchGetBlock fill mensagem.
        /// </summary>
        public static bool TryGet(string filter,
        out BoletoArquivoViewListInfo businessObject, out TalberiaCoreSF.Mensagem mensagem)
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
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }
        /// <summary>
        /// Sorted variant of the same pattern; mensagem stays null on success.
        /// </summary>
        public static bool TryGet(string filter, string sortOrder,
        out BoletoArquivoViewListInfo businessObject, out TalberiaCoreSF.Mensagem mensagem)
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
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }
        /// <summary>
        /// Paged variant; rowStart and rowEnd follow the rules of the matching Get overload.
        /// </summary>
        public static bool TryGet(string filter, string sortOrder, int rowStart, int rowEnd,
        out BoletoArquivoViewListInfo businessObject, out TalberiaCoreSF.Mensagem mensagem)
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
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        /// <summary>
        /// Unlike the other wrappers this returns the Mensagem itself: a fresh one on success, the
        /// one filled by CatchGetBlock on failure. A null file name becomes empty and single quotes
        /// are doubled before it enters the filter, e.g. a'b.rem becomes a''b.rem.
        /// </summary>
        public static TalberiaCoreSF.Mensagem TryGetByArquivoNomeEConta(String nomeArquivo, Guid contaId,
                                                                       out BoletoArquivoViewListInfo businessObject)
        {
            TalberiaCoreSF.Mensagem mensagem = new TalberiaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(string.Format("NomeArquivo = '{0}' AND ContaCapitalId = '{1}'", (nomeArquivo ?? string.Empty).Replace("'", "''"), contaId));

                return mensagem;
            }
            catch (Exception ex)
            {
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }
        }

        /// <summary>
        /// Wraps GetById, so success can still hand back an empty list when no row has that Id.
        /// </summary>
        public static bool TryGetById(System.Guid id,
        out BoletoArquivoViewListInfo businessObject, out TalberiaCoreSF.Mensagem mensagem)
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
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }
        /// <summary>
        /// count stays 0 whenever the query fails.
        /// </summary>
        public static bool TryGetCount(string filter,
        out int count, out TalberiaCoreSF.Mensagem mensagem)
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
                TalberiaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }
        #endregion
    }
}
