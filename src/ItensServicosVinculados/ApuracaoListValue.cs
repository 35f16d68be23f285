/*
 * Builds a fixed, read-only list of apuração period codes paired with display texts, and maps
 * between code, text and the ApuracaoTipos enum by row position. Each lookup builds a fresh list
 * through Get(), which adds no blank row, so an enum's integer value is read directly as a row
 * index.
 */
using System;
using System.Data.SqlClient;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.ItensServicosVinculados
{
	#region Lista de valores

    [Serializable]
    public class ApuracaoListValue : Csla.NameValueListBase<string, string>
    {
		#region Factory Methods

		public static ApuracaoListValue Get()
		{
			return new ApuracaoListValue(string.Empty);
		}

		public static ApuracaoListValue Get(string initialValue)
		{
			return new ApuracaoListValue(initialValue);
		}

		#endregion Factory Methods

		#region Private Methods

		private ApuracaoListValue(string initialValue)
		{
			this.AddItems(initialValue);
		}
        
        private void AddItems(string initialValue)
        {
            // Editing is opened only while the rows are added, then locked again so callers
            // receive a read-only list.
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;

			// A non-empty initialValue puts an extra row with an empty key at the top and shifts
			// the fixed rows down by one; the lookups below rely on Get() never adding it.
			if (initialValue != string.Empty)
			{
				this.Add(new NameValuePair(string.Empty, initialValue));
			}

			this.Add(new NameValuePair("A", "ANUAL"));
			this.Add(new NameValuePair("ME", "MENSAL"));
			this.Add(new NameValuePair("QU", "QUINZENAL"));

            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

		#endregion // Private Methods

		#region Expose Methods

        public static string GetCodigo(ApuracaoTipos tipo)
        {
			return ApuracaoListValue.Get()[(int)tipo].Key;
        }
        public static string GetValor(ApuracaoTipos tipo)
        {
			return ApuracaoListValue.Get()[(int)tipo].Value;
        }
        /// <summary>
        /// Returns the enum whose integer equals the index of the row with this code; e.g. "ME"
        /// sits at index 1 and yields (ApuracaoTipos)1.
        /// </summary>
        public static ApuracaoTipos GetEnum(string tipo)
        {
			ApuracaoListValue listaTipos = ApuracaoListValue.Get();
			for (int i = 0; i < listaTipos.Count; i++)
			{
				if (listaTipos[i].Key == tipo)
				{
					return (ApuracaoTipos)i;
				}
			}

			// An unknown code falls back to Anual instead of failing.
			return ApuracaoTipos.Anual;
        }
        /// <summary>
        /// Reverse lookup by display text; e.g. "QUINZENAL" gives "QU", and an unmatched text gives
        /// an empty string.
        /// </summary>
        public static string GetCodigo(string valor)
        {
			ApuracaoListValue listaTipos = ApuracaoListValue.Get();
			for (int i = 0; i < listaTipos.Count; i++)
			{
				if (listaTipos[i].Value == valor)
				{
					return listaTipos[i].Key;
				}
			}

			return string.Empty;
        }

		#endregion // Expose Methods
    }

	#endregion // Lista de valores
}
