/*
 * Builds a small read-only list of competence choices keyed by short codes. The exact code "M"
 * gets one pair of entries and any other code gets the other pair. Get maps the code to the
 * payment type enum and sends a criteria object through the CSLA data portal, and DataPortal_Fetch
 * fills the list. TryGet and GetNome both go through Get, so every call fetches a new list and
 * overwrites the static _instance.
 */
using System;

using Csla;
using CoreLibrary;

namespace FinanceiroLibrary.Tabelas.Competencias
{
	[Serializable]
	public class CompetenciaListValue : NameValueListBase<string, string>
	{
		#region " Factory Methods "

		/// <summary>
		/// Holds the list from the most recent Get call; each call replaces it, and nothing here
		/// reads it back as a cache.
		/// </summary>
		private static CompetenciaListValue _instance;

		private CompetenciaListValue() { /* require use of factory method */ }

		public static CompetenciaListValue Get(string tipoPagamento)
		{
			// Only the exact string "M" selects monthly; null, lowercase "m" or any other value
			// falls to annual.
			FinanceiroLibrary.Contas.PagamentosPeriodicos.PagamentoTipoEnum pagamentoTipo =
				tipoPagamento == "M"
				? FinanceiroLibrary.Contas.PagamentosPeriodicos.PagamentoTipoEnum.Mensal
				: FinanceiroLibrary.Contas.PagamentosPeriodicos.PagamentoTipoEnum.Anual;

			_instance = DataPortal.Fetch<CompetenciaListValue>(new FilterCriteria(string.Empty, pagamentoTipo));
			return _instance;
		}
		
		#endregion

		#region " Data Access "

		[Serializable]
		private class FilterCriteria
		{
			public bool InitialValueEnabled;
			public string InitialValue = string.Empty;
			public FinanceiroLibrary.Contas.PagamentosPeriodicos.PagamentoTipoEnum TipoPagamento;

			public FilterCriteria(string initialValue, FinanceiroLibrary.Contas.PagamentosPeriodicos.PagamentoTipoEnum tipoPagamento)
			{
				InitialValue = initialValue;
				InitialValueEnabled = true;
				TipoPagamento = tipoPagamento;
			}

			public FilterCriteria()
			{ }
		}

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// Change events are paused and the read-only flag is lifted so Add works while
			// loading; both are restored at the end.
			this.RaiseListChangedEvents = false;
			IsReadOnly = false;

			if (criteria.InitialValueEnabled)
			{
				// Get always passes an empty initial value, so the list starts with an entry whose
				// key and text are both empty.
				Add(new NameValuePair(string.Empty, criteria.InitialValue));
			}

			if (criteria.TipoPagamento == FinanceiroLibrary.Contas.PagamentosPeriodicos.PagamentoTipoEnum.Mensal)
			{
				Add(new NameValuePair("MA", "MÊS ANTERIOR"));
				Add(new NameValuePair("ML", "MÊS DO LANÇAMENTO"));
			}
			else
			{
				Add(new NameValuePair("AA", "ANO ANTERIOR"));
				Add(new NameValuePair("AT", "ANO ATUAL"));
			}

			IsReadOnly = true;
			this.RaiseListChangedEvents = true;
		}
		#endregion

		#region [ Business Methods ]

		public static OtimizaCoreSF.Mensagem TryGet(int id, string tipoPagamento, out CompetenciaListValue businessObject)
		{
			OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
			businessObject = null;

			try
			{
				businessObject = Get(tipoPagamento);

			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}

			return mensagem;
		}

		#endregion

		#region [ Custom ]
		/// <summary>
		/// Returns the display text for a code, or an empty string when the code is empty or no key
		/// matches; each call fetches the list again through Get.
		/// </summary>
		public static string GetNome(string valor, string tipoPagamento)
		{
			if (valor != string.Empty)
			{
				CompetenciaListValue list = Get(tipoPagamento);

				foreach (NameValuePair item in list)
				{
					if (item.Key == valor)
					{
						return item.Value;
					}
				}
			}

			return string.Empty;
		}

		#endregion

	}
}
