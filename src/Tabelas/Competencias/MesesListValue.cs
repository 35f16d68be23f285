using System;

using Csla;

namespace FinanceiroLibrary.Tabelas.Competencias
{
	/// <summary>
	/// Os meses do ano (1 a 12) e seus nomes.
	/// </summary>
	[Serializable]
	public class MesesListValue : NameValueListBase<int, string>
	{
		/// <summary>
		/// The list is unlocked only while the twelve month pairs are added, then locked again;
		/// change notifications stay off during the load.
		/// </summary>
		private MesesListValue()
		{
			this.RaiseListChangedEvents = false;
			IsReadOnly = false;

			string[] nomes = { "Janeiro", "Fevereiro", "Março", "Abril", "Maio", "Junho",
				"Julho", "Agosto", "Setembro", "Outubro", "Novembro", "Dezembro" };
			for (int mes = 1; mes <= 12; mes++)
			{
				Add(new NameValuePair(mes, nomes[mes - 1]));
			}

			IsReadOnly = true;
			this.RaiseListChangedEvents = true;
		}

		/// <summary>
		/// O nome do mês (1 a 12); vazio para outro número.
		/// </summary>
		public static string GetNome(int mes)
		{
			// A new list is built on every call, and any number outside 1 to 12 falls through to
			// the empty string.
			foreach (NameValuePair item in new MesesListValue())
			{
				if (item.Key == mes)
				{
					return item.Value;
				}
			}

			return string.Empty;
		}
	}
}
