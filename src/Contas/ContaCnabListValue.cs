/*
 * Read-only singleton list of the two CNAB layouts, 240 and 400, each keyed by its number with the
 * same text as value. Get builds the list on the first call and returns that instance afterwards.
 */
using System;

namespace FinanceiroLibrary.Contas
{
	/// <summary>
	/// lista dos layouts CNAB.
	/// </summary>
	[Serializable()]
	public class ContaCnabListValue : Csla.NameValueListBase<int, string>
	{
		#region Singleton

		static ContaCnabListValue _instance;
		private ContaCnabListValue()
		{
			AddItems();
		}
		#endregion
		public static ContaCnabListValue Get()
		{
			if (_instance == null)
			{
				_instance = new ContaCnabListValue();
			}
			return _instance;
		}
		#region Métodos Privados
		void AddItems()
		{
			// The read-only flag is lifted only while items are added, and change events stay off
			// during the fill.
			RaiseListChangedEvents = false;
			IsReadOnly = false;
			this.Add(new NameValuePair(240, "240"));
			this.Add(new NameValuePair(400, "400"));
			IsReadOnly = true;
			RaiseListChangedEvents = true;
		}
		#endregion
	}
}
