/*
 * Builds a fixed list of four code/description pairs for apuração types on the CSLA name-value
 * list base. Get creates the single instance on its first call and then returns it, and the
 * constructor fills and locks the list.
 */
using Csla;
using System;

namespace FinanceiroLibrary.Contratos
{
    /// <summary>
    /// Representa os tipos de apuração.
    /// </summary>
    [Serializable()]
    public class ApuracaoTipoListValue : NameValueListBase<string, string>
    {
        #region Construtores

        private ApuracaoTipoListValue()
        {
            AddItems();
        }

        #endregion

        #region Métodos static

        private static ApuracaoTipoListValue _instance;

        public static ApuracaoTipoListValue Get()
        {
            if (_instance == null)
            {
                _instance = new ApuracaoTipoListValue();
            }

            return _instance;
        }

        #endregion

        /// <summary>
        /// Adiciona os codigos e descricoes aos itens da lista
        /// </summary>
        private void AddItems()
        {
            // Unlock the list and silence change notifications so the items can be added.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            Add(new NameValuePair("NA", "N/A"));
            Add(new NameValuePair("Q", "QUINZENAL"));
            Add(new NameValuePair("M", "MENSAL"));
            Add(new NameValuePair("A", "ANUAL"));
            
            // Relock the list so callers cannot modify it.
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }
    }
}
