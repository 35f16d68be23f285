/*
 * Loads read-only lists of rows from the dbo.Principal_ResponsaveisInspecao_View database view and
 * answers lookups over the loaded rows. Every public Get overload and named filter method goes
 * through the four-argument Get. That method sends a FilterCriteria through the CSLA DataPortal to
 * DataPortal_Fetch, which opens a connection and hands off to ExecuteFetch. ExecuteFetch builds
 * the SELECT, adds one child per row and works out TotalRowCount. GetCount and GetId run their own
 * single-value queries through command objects, and the TryGet methods wrap the loaders so that
 * failures come back as a Mensagem instead of an exception.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using OtimizaCsla;
using Csla;
using Csla.Core;
using Csla.Data;

using OtimizaCoreSF;
using PrincipalLibrary;
using UtilLibrary;
using CoreLibrary;

using System.ComponentModel.DataAnnotations;

#pragma warning disable 1591 // Ignore XML Comment warning messages

namespace FinanceiroLibrary.ResponsaveisInspecao
{
	/// <summary>
	/// Read-only CSLA list of ResponsavelInspecaoViewChildInfo rows. Instances come only from the
	/// static factories, and TotalRowCount tells paged callers how many rows the whole filter
	/// matches.
	/// </summary>
	[Serializable()]
	public class ResponsavelInspecaoViewListInfo : ReadOnlyListBase<ResponsavelInspecaoViewListInfo, ResponsavelInspecaoViewChildInfo>, IReportTotalRowCount
	{
		#region Factory Methods

		/// <summary>
		/// Reported through IReportTotalRowCount and set by ExecuteFetch. It can exceed Count when
		/// only one page was loaded.
		/// </summary>
		private int _totalRowCount;

		/// <summary>
		/// Serializable because the DataPortal carries it to DataPortal_Fetch. RowStart and RowEnd
		/// are inclusive 1-based row bounds, and a RowEnd of 0 means no paging.
		/// </summary>
		[Serializable()]
		private class FilterCriteria
		{
			public String Filter = String.Empty;
			public String SortOrder = String.Empty;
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
		
		private ResponsavelInspecaoViewListInfo()
		{ /* require use of factory methods */ 
		}
		
		public static ResponsavelInspecaoViewListInfo Get(String filter)
		{
			return Get(filter, String.Empty);
		}
		
		public static ResponsavelInspecaoViewListInfo Get(String filter, String sortOrder)
		{
			// Row bounds of 0 and 0 make ExecuteFetch load every matching row with no TOP clause.
			return Get(filter, sortOrder, 0, 0);
		}
		
		public static ResponsavelInspecaoViewListInfo Get(String filter, String sortOrder, int rowStart, int rowEnd)
		{
		    // The sort text passes through FilterParser.Parse, the filter goes in as given, and a
		    // total count is always requested.
		    return DataPortal.Fetch<ResponsavelInspecaoViewListInfo>(
				new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
		}
		
		public static ResponsavelInspecaoViewListInfo GetById(Guid id)
		{
			// Returns a list, not an item; the list is empty when no row has that Id.
			return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
		}
		
		public static Guid GetId(String filter)
		{
			// Guid.Empty comes back when no row matches.
			return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}
		
		public SortedBindingList<ResponsavelInspecaoViewChildInfo> GetSortedList()
		{
			// Gives a sortable view for binding without reordering this list.
			return new SortedBindingList<ResponsavelInspecaoViewChildInfo>(this);
		}

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// Change events are muted and the read-only flag is lifted so that ExecuteFetch can
			// Add rows. Both are restored once the connection is disposed.
			this.RaiseListChangedEvents = false;
			this.IsReadOnly = false;
			using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
			   
			    try
			    {
			        cn.Open();
			    }
			    catch (Exception ex)
			    {
			        // Open failures are rethrown wrapped with the connection, so callers see a
			        // DatabaseConnectionException.
			        throw new DatabaseConnectionException(cn.SqlConnection, ex);
			    } 			
		
				ExecuteFetch(cn, criteria);
			}
			this.IsReadOnly = true;
			this.RaiseListChangedEvents = true;
		}
		
		void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
		{
			// Empty filter or sort text adds no WHERE or ORDER BY clause at all.
			string filter = String.Empty;
			if (criteria.Filter != String.Empty)
			{
				filter = " WHERE " + criteria.Filter;
			}
			
			string sort = String.Empty;
			if(criteria.SortOrder != String.Empty)
			{
				sort = " ORDER BY " + criteria.SortOrder;
			}

			String safeSQL = String.Empty;
			if(criteria.RowEnd > 0)
			{
				// Starting at row 1 needs no numbering: TOP RowEnd with the normal filter and sort
				// gives rows 1 to RowEnd.
				if(criteria.RowStart == 1)
				{
					safeSQL = string.Format("SELECT TOP {0} * FROM dbo.Principal_ResponsaveisInspecao_View WITH (NOLOCK) {1}{2}", 
						criteria.RowEnd, filter, sort);
				}
				else
				{
					// Other windows number the filtered rows with ROW_NUMBER, ordered by the
					// requested sort or by Id when none is given, and keep Row between RowStart
					// and RowEnd. For example, rowStart 21 and rowEnd 40 return rows 21 to 40, at
					// most 20 rows. The sort text already begins with ORDER BY, so it fits
					// directly inside OVER().
					safeSQL = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Principal_ResponsaveisInspecao_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", 
						sort != String.Empty ? sort : " ORDER BY Id", filter, criteria.RowStart, criteria.RowEnd);					
				}
			}
			else
			{
				// A RowEnd of 0 or less loads every matching row.
				safeSQL = string.Format("SELECT * FROM dbo.Principal_ResponsaveisInspecao_View WITH (NOLOCK) {0}{1}", 
						filter, sort);								
			}
			
			using (var cmd = cn.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = safeSQL;
				
				using (var dr = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dr.Read())
					{
						// Each reader row becomes one child through
						// ResponsavelInspecaoViewChildInfo.Get, reading through the SafeDataReader
						// wrapper.
						Add(ResponsavelInspecaoViewChildInfo.Get(dr));
					}
				}
			}
			
			// Without a real page window, the loaded count is the total.
			_totalRowCount = this.Count;
			
			if(criteria.RowStart > 0 &&	criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
			{
				// A full page means more rows may follow, so the total comes from a second count
				// query on the same raw filter.
				if(criteria.RowEnd - criteria.RowStart + 1 == this.Count)
				{
					if(criteria.RetrieveTotalRowCount)
					{
						_totalRowCount = GetCount(criteria.Filter);
					}
				}
				else
				{
					// A short page must be the last one, so the total is the rows before it plus
					// those loaded. For example, rowStart 21, rowEnd 40 and 7 loaded rows give 7 +
					// 21 - 1 = 27.
					_totalRowCount = this.Count + criteria.RowStart-1;
				}
			}
		}

		/// <summary>
		/// Linear search in list order. A missing Id throws ArgumentException, while ObterIdPorNome
		/// and ObterIdPorCpf return Guid.Empty instead.
		/// </summary>
		public ResponsavelInspecaoViewChildInfo FindBy(Guid id)
		{
			foreach (var item in this)
			{
				if(item.Id.Equals(id))
					return item;
			}	
			throw new ArgumentException("Elemento não encontrado na lista");	
		}	
		
		public int TotalRowCount
		{
		    get { return _totalRowCount; }
		}
		
		/// <summary>
		/// Any failure is handed to ExceptionHandlerBlock.CatchGetBlock together with the Mensagem
		/// by reference. On failure businessObject stays null, so callers should check the returned
		/// Mensagem before using it.
		/// </summary>
		public static Mensagem TryGet(String filter, out ResponsavelInspecaoViewListInfo businessObject)
		{
			var retorno = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(filter);
			}
			catch (Exception ex)
			{
                ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
			}
			
			return retorno;
		}

		public static Mensagem TryGet(String filter, String sortOrder, out ResponsavelInspecaoViewListInfo businessObject)
		{
			var retorno = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(filter, sortOrder);
			}
			catch (Exception ex)
			{
                ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
			}
			
			return retorno;
		}
		
		public static Mensagem TryGet(String filter, String sortOrder, int rowStart, int rowEnd, out ResponsavelInspecaoViewListInfo businessObject)
		{
			var retorno = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(filter, sortOrder, rowStart, rowEnd);
			}
			catch (Exception ex)
			{
                ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
			}
			
			return retorno;
		}		
		
		public static Mensagem TryGetById(Guid id, out ResponsavelInspecaoViewListInfo businessObject)
		{
			var retorno = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = GetById(id);
			}
			catch (Exception ex)
			{
                ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
			}
			
			return retorno;
		}
		
		/// <summary>
		/// count stays 0 when the query fails, so a zero alone does not show whether the call
		/// succeeded.
		/// </summary>
		public static Mensagem TryGetCount(string filter, out int count)
		{
			var retorno = new Mensagem();
			count = 0;
			try
			{
				count = GetCount(filter);
			}
			catch (Exception ex)
			{
                ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
			}
			
			return retorno;
		}
		
		#region Get Count
		
		/// <summary>
		/// The filter is appended to the count query as given, without FilterParser.
		/// </summary>
		public static int GetCount(string filter)
		{
		    return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}

		/// <summary>
		/// A serializable CommandBase, so the DataPortal can run it and return it with _count
		/// filled.
		/// </summary>
		[Serializable()]
		private class GetCountCommand : CommandBase
		{
			public int Count
			{
				get { return _count; }
			}
			private int _count;
			private string _filter = string.Empty;			
			
			public GetCountCommand(string filter)
			{
				_filter = filter;			
			}
			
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
				
					using (var cmd = cn.CreateCommand())
					{
						
						string cmdText = @"SELECT count(*) FROM dbo.Principal_ResponsaveisInspecao_View WITH (NOLOCK)";
                        
						if (_filter != string.Empty)
						{
							cmdText += " WHERE " + _filter; 
						}
						
						cmd.CommandType = CommandType.Text;
						cmd.CommandText = cmdText;
									        
						var result = cmd.ExecuteScalar();
			            // A null scalar leaves _count at 0. The int cast matches the int type that
			            // SQL Server gives count(*).
			            if (result != null)
			            {
			                _count = (int)result;
			            }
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
				
					using (var cmd = cn.CreateCommand())
					{
						
						string cmdText = @"SELECT Id FROM dbo.Principal_ResponsaveisInspecao_View WITH (NOLOCK)";
                        
						if (_filter != string.Empty) {
							cmdText += " WHERE " + _filter; 
						}
						
						cmd.CommandType = CommandType.Text;
						cmd.CommandText = cmdText;

						// ExecuteScalar reads the first column of the first row, and the query has
						// no ORDER BY, so with several matches the database decides which Id comes
						// first. With no rows it returns null, leaving Guid.Empty.
						var result = cmd.ExecuteScalar();
						if (result != null)
						{
						    _id = (Guid) result;
						}
					}
				}		        
            }			
		}
		#endregion

		/// <summary>
		/// Returns the first item in list order whose Nome Strings.Comparar accepts against nome,
		/// or Guid.Empty when none does.
		/// </summary>
		public Guid ObterIdPorNome(string nome) 
		{
		    foreach (var item in this)
		    {
		        if (Strings.Comparar(item.Nome, nome))
		        {
		            return item.Id;
		        }
		    }
			
			return Guid.Empty;
		}
		
		/// <summary>
		/// Matches CPF ignoring case under the current culture. The first match wins, and
		/// Guid.Empty means no item matched.
		/// </summary>
		public Guid ObterIdPorCpf(string cpf) 
		{
		    foreach (var item in this)
		        if (item.CPF.Equals(cpf, StringComparison.CurrentCultureIgnoreCase))
				{
					return item.Id;
					}
			
			return Guid.Empty;
		}

		              /// <summary>
		              /// Matches Nome as a substring through LIKE with wildcards on both sides.
		              /// Results are limited to one Principal_EmpresasId and Situacao = 1, and
		              /// sorted by Nome.
		              /// </summary>
		              public static ResponsavelInspecaoViewListInfo GetByNome(Guid empresaId,string filtro)
            {
            	return Get(FilterParser.Format("Principal_EmpresasId = '{0}' and Nome like '%{1}%' and Situacao = 1", empresaId,filtro),"Nome");
 			}

                               /// <summary>
                               /// The role lookups below all require Principal_EmpresasId, Situacao
                               /// = 1 and FuncaoAtiva = 1. Each then pairs one of the
                               /// InspetorSegurancaVeicular, InspetorCIPP or InspetorCiv flags with
                               /// either ResponsavelTecnico = 1 or Inspetor = 1, and sorts by Nome.
                               /// </summary>
                               public static ResponsavelInspecaoViewListInfo GetByResponsavelTecnicoSegurancaVeicular(Guid empresaId)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorSegurancaVeicular = 1 and Situacao = 1 and  FuncaoAtiva = 1 and ResponsavelTecnico = 1", empresaId), "Nome");
                            }

                              public static ResponsavelInspecaoViewListInfo GetByInspetorSegurancaVeicular(Guid empresaId)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorSegurancaVeicular = 1 and Situacao = 1 and  FuncaoAtiva = 1 and Inspetor = 1", empresaId), "Nome");
                            }
                              public static ResponsavelInspecaoViewListInfo GetByResponsavelTecnicoCIPP(Guid empresaId)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorCIPP = 1 and Situacao = 1 and  FuncaoAtiva = 1 and ResponsavelTecnico = 1", empresaId), "Nome");
                            }
                              public static ResponsavelInspecaoViewListInfo GetByInspetorCIPP(Guid empresaId)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorCIPP = 1 and Situacao = 1 and  FuncaoAtiva = 1 and Inspetor = 1", empresaId), "Nome");
                            }
                              public static ResponsavelInspecaoViewListInfo GetByResponsavelTecnicoCIV(Guid empresaId)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorCiv = 1 and Situacao = 1 and  FuncaoAtiva = 1 and ResponsavelTecnico = 1", empresaId), "Nome");
                            }

                              public static ResponsavelInspecaoViewListInfo GetByInspetorCIV(Guid empresaId)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorCiv = 1 and Situacao = 1 and  FuncaoAtiva = 1 and Inspetor = 1", empresaId), "Nome");
                            }

                              /// <summary>
                              /// The GetByNome role variants add the same Nome substring match as
                              /// GetByNome to the matching role filter.
                              /// </summary>
                              public static ResponsavelInspecaoViewListInfo GetByNomeResponsavelTecnicoSegurancaVeicular(Guid empresaId, string nome)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorSegurancaVeicular = 1 and Situacao = 1 and  FuncaoAtiva = 1 and ResponsavelTecnico = 1 and Nome like '%{1}%'", empresaId, nome), "Nome");
                            }

                              public static ResponsavelInspecaoViewListInfo GetByNomeInspetorSegurancaVeicular(Guid empresaId, string nome)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorSegurancaVeicular = 1 and Situacao = 1 and  FuncaoAtiva = 1 and Inspetor = 1 and Nome like '%{1}%'", empresaId, nome), "Nome");
                            }
                              public static ResponsavelInspecaoViewListInfo GetByNomeResponsavelTecnicoCIPP(Guid empresaId, string nome)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorCIPP = 1 and Situacao = 1 and  FuncaoAtiva = 1 and ResponsavelTecnico = 1 and Nome like '%{1}%'", empresaId, nome), "Nome");
                            }
                              public static ResponsavelInspecaoViewListInfo GetByNomeInspetorCIPP(Guid empresaId, string nome)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorCIPP = 1 and Situacao = 1 and  FuncaoAtiva = 1 and Inspetor = 1 and Nome like '%{1}%'", empresaId, nome), "Nome");
                            }
                              public static ResponsavelInspecaoViewListInfo GetByNomeResponsavelTecnicoCIV(Guid empresaId, string nome)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorCiv = 1 and Situacao = 1 and  FuncaoAtiva = 1 and ResponsavelTecnico = 1 and Nome like '%{1}%'", empresaId, nome), "Nome");
                            }

                              public static ResponsavelInspecaoViewListInfo GetByNomeInspetorCIV(Guid empresaId, string nome)
                            {
                                return Get(FilterParser.Format("Principal_EmpresasId = '{0}'  and InspetorCiv = 1 and Situacao = 1 and  FuncaoAtiva = 1 and Inspetor = 1 and Nome like '%{1}%'", empresaId, nome), "Nome");
                            }
		#endregion
		
	}

}
