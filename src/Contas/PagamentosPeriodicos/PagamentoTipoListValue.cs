/*
 * Supplies a read-only list pairing payment-type codes with display names, cached in static fields
 * so each variant is built once and reused. Get returns the plain list, and Get(true) returns a
 * second list that starts with an empty code and name.
 */
using System;
using Csla;

namespace FinanceiroLibrary.Contas.PagamentosPeriodicos
{
    [Serializable()]
    public class PagamentoTipoListValue : NameValueListBase<string, string>
    {

        private static PagamentoTipoListValue _instance;
        /// <summary>
        /// Separate cache for the variant with the leading empty pair, so the plain cached list
        /// stays without it.
        /// </summary>
        private static PagamentoTipoListValue _instanceVazio;

        private PagamentoTipoListValue()
        {
            AddItems(false);
        }

        private PagamentoTipoListValue(bool permiteVazio)
        {
            AddItems(permiteVazio);
        }

        public static PagamentoTipoListValue Get()
        {
            if (_instance == null)
            {
                _instance = new PagamentoTipoListValue();
            }
            
            return _instance;
        }

        public static PagamentoTipoListValue Get(bool permiteVazio)
        {
            if (!permiteVazio)
            {
                return Get();
            }

            if (_instanceVazio == null)
            {
                _instanceVazio = new PagamentoTipoListValue(permiteVazio);
            }

            return _instanceVazio;
        }

        private void AddItems(bool permiteVazio)
        {
            this.RaiseListChangedEvents = false;
            // Adding needs the list writable; it is locked again after filling so callers cannot
            // change the shared cached instance.
            IsReadOnly = false;
            if (permiteVazio)
            { 
                this.Add(new NameValuePair("", ""));
            }
            this.Add(new NameValuePair("M", "Mensal"));
            this.Add(new NameValuePair("A", "Anual"));
            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }
    }
}
