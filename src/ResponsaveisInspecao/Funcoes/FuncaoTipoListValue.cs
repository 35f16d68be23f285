/*
 * Loads a read-only list that pairs each function Id with its Nome, optionally headed by a
 * caller-supplied entry. The Get overloads choose a FilterCriteria, and DataPortal.Fetch runs
 * DataPortal_Fetch. That method unlocks the list, fills it in reader order and locks it again.
 */
using System;
using System.Data;
using Csla;
using CoreLibrary;
using Otimiza;

namespace FinanceiroLibrary.ResponsaveisInspecao.Funcoes
{
	/// <summary>
	/// NameValueListBase genérico.
	/// </summary>
	[Serializable]
    public class FuncaoTipoListValue : Csla.NameValueListBase<Guid, string>
	{
		#region Construtores

		private FuncaoTipoListValue()
		{ }

		#endregion

		#region Factory Methods

		/// <summary>
		/// Retrieves list of all valid FuncaoTipoListValue instances.
		/// </summary>
		public static FuncaoTipoListValue Get()
		{
			return DataPortal.Fetch<FuncaoTipoListValue>(new FilterCriteria());
		}

		/// <summary>
		/// Retrieves list of all valid FuncaoTipoListValue instances.
		/// </summary>
		public static FuncaoTipoListValue Get(string initialValue)
		{
			return DataPortal.Fetch<FuncaoTipoListValue>(new FilterCriteria(initialValue));
		}

		/// <summary>
		/// Carrega a lista de objetos do banco de dados.
		/// </summary>
		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// List-changed events stay off during the fill so that bound consumers are not
			// notified once per row.
			this.RaiseListChangedEvents = false;
			using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cn.Open();
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Principal_Funcoes_GetList_Value";

				using (Csla.Data.SafeDataReader dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
				{
					#region Initial Value

					// Adding to a NameValueListBase requires IsReadOnly to be false; the list is
					// locked again once every row has been added.
					IsReadOnly = false;
					// The initial entry uses Guid.Empty as its key and is placed before all
					// database rows. It is added whenever the string overload was used, even if
					// that text is empty.
					if (criteria.InitialValueEnabled)
					{
						this.Add(new NameValuePair(Guid.Empty, criteria.InitialValue));
					}

					#endregion
					while (dr.Read())
					{
						this.Add(new NameValuePair(dr.GetGuid("Id"), dr.GetString("Nome")));
					}
					IsReadOnly = true;
				}
			}
			this.RaiseListChangedEvents = true;
		}

		#endregion

		#region FilterCriteria class

		[Serializable()]
		private class FilterCriteria
		{
			public bool InitialValueEnabled = false;
			public string InitialValue = string.Empty;

			public FilterCriteria(string initialValue)
			{
				this.InitialValue = initialValue;
				this.InitialValueEnabled = true;
			}

			/// <summary>
			/// Leaves InitialValueEnabled false, so no initial entry is added.
			/// </summary>
			public FilterCriteria() { }
		}

		#endregion
	}
}
