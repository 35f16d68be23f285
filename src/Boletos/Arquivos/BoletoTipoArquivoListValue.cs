/*
 * Maps boleto file types between display names and one-letter codes, "Remessa" to "R" and
 * "Retorno" to "T". Get builds a new read-only name/value list, optionally headed by an entry
 * named by initialValue with an empty value. GetKey and GetValue convert between the codes and
 * TipoArquivoEnum members.
 */
using System;
using CoreLibrary;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.Boletos.Arquivos
{
	[Serializable]
	public class BoletoTipoArquivoListValue : NameValueListBase<string, string>
	{
		private static BoletoTipoArquivoListValue _instance;

		private BoletoTipoArquivoListValue(string initialValue)
		{
			AddItems(initialValue);
		}
		
		public static BoletoTipoArquivoListValue Get(string initialValue)
		{
			return new BoletoTipoArquivoListValue(initialValue);
		}


		private void AddItems(string initialValue)
		{
			RaiseListChangedEvents = false;
			IsReadOnly = false;

			// A null or empty initialValue adds no leading entry, so the list holds only the two
			// fixed pairs.
			if (!string.IsNullOrEmpty(initialValue))
				Add(new NameValuePair(initialValue, ""));

            Add(new NameValuePair("Remessa", "R"));
			Add(new NameValuePair("Retorno", "T"));

			IsReadOnly = true;
			RaiseListChangedEvents = true;
		}

		public static string GetKey(string value)
		{
			if (value == "R")
				return TipoArquivoEnum.Remessa.ToString();
			if (value == "T")
				return TipoArquivoEnum.Retorno.ToString();

			return string.Empty;
		}

	    public static string GetValue(TipoArquivoEnum key)
	    {
            // The cached instance is built lazily with no leading entry, so only the two fixed
            // pairs are searched.
            if (_instance == null)
            {
                _instance = Get(string.Empty);
            }
            foreach (var nameValuePair in _instance)
	        {
                if (nameValuePair.Key == key.ToString())
                    return nameValuePair.Value;
	        }
            // Reached for any enum member whose name is neither Remessa nor Retorno.
            throw new Exception("Tipo não suportado");
	    }
	}
}
