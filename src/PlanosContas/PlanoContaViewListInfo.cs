/*
 * Reads rows of Financeiro_PlanoContas_View into a read-only Csla list of PlanoContaViewChildInfo.
 * Get passes a SQL condition to DataPortal.Fetch, and the data portal then calls DataPortal_Fetch.
 * GetByCodigo builds the condition for one Codigo, and TryGetByCodigo wraps that call so it
 * returns a Mensagem instead of throwing.
 */
using System;
using Csla;
using CoreLibrary;
using OtimizaCsla;

namespace FinanceiroLibrary.PlanosContas
{
	[Serializable]
	public class PlanoContaViewListInfo : ReadOnlyListBase<PlanoContaViewListInfo, PlanoContaViewChildInfo>
	{
		#region " Factory Methods "

		private PlanoContaViewListInfo() { /* require use of factory method */ }

		public static PlanoContaViewListInfo Get(string filter)
		{
			return DataPortal.Fetch<PlanoContaViewListInfo>(new FilterCriteria(filter));
		}

		public static PlanoContaViewListInfo GetByCodigo(string codigo)
		{
			return Get(FilterParser.Format("Codigo = '{0}'", codigo));
		}

		#endregion

		#region " Data Access "

		[Serializable]
		private class FilterCriteria
		{
			public string Filter = string.Empty;

			public FilterCriteria(string filter)
			{
				Filter = filter;
			}
		}

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// Change events stay off and the list stays writable only while rows are added, and
			// both are restored at the end.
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
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}

				string sql = "SELECT * FROM dbo.Financeiro_PlanoContas_View WITH (NOLOCK)";
				// An empty filter drops the WHERE clause, so every row of the view is returned.
				if (criteria.Filter != string.Empty)
				{
					sql += " WHERE " + criteria.Filter;
				}

				using (OtmSqlCommand cm = cn.CreateCommand())
				{
					cm.CommandType = System.Data.CommandType.Text;
					cm.CommandText = sql;
					using (Csla.Data.SafeDataReader dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
					{
						while (dr.Read())
						{
							Add(PlanoContaViewChildInfo.Get(dr));
						}
					}
				}
			}

			IsReadOnly = true;
			this.RaiseListChangedEvents = true;
		}

		#endregion

		#region [ Business Methods ]

		public static OtimizaCoreSF.Mensagem TryGetByCodigo(string codigo, out PlanoContaViewListInfo businessObject)
		{
			OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
			businessObject = null;

			try
			{
				// When GetByCodigo throws, the exception goes into the returned Mensagem and
				// businessObject stays null, so callers check the Mensagem before using the list.
				businessObject = GetByCodigo(codigo);
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}

			return mensagem;
		}

		#endregion
	}
}
