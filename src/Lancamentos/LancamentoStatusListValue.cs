using System;
using Csla;

namespace FinanceiroLibrary.Lancamentos
{
    /// <summary>
    /// Read-only list of status filter options whose keys are the strings of bool.FalseString and
    /// bool.TrueString, so a chosen key can be parsed back to a bool.
    /// </summary>
    [Serializable()]
    public class LancamentoStatusListValue : NameValueListBase<string, string>
    {
        #region [Factory Method]

        private LancamentoStatusListValue(string inicial)
        {
            AddItems(inicial);
        }
                
        public static LancamentoStatusListValue GetStatusListValue()
        {
            // Builds the list with no leading blank entry.
            return new LancamentoStatusListValue(string.Empty);
        }

        public static LancamentoStatusListValue GetStatusListValue(string inicial)
        {
            return new LancamentoStatusListValue(inicial);
        }

        #endregion

        #region [Private Methods]

        private void AddItems(string inicial)
        {
            // Notifications are off and the list is made writable only while filling, then it is
            // locked read-only again.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            //inicial não será usado em condições normais de consulta, pois o usuáro não deve escolher entre
            //os valores ' ', ou 'Em Aberto' ou 'Fechado' ou 'Todos'
            //logo, o teste abaixo é para verificar se ele está REALMENTE vazio
            if (inicial != string.Empty) Add(new NameValuePair(string.Empty, inicial));
                        
            // The key False means active entries and True means excluded ones.
            Add(new NameValuePair(bool.FalseString, "ATIVOS"));
            Add(new NameValuePair(bool.TrueString, "EXCLUÍDOS"));

            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        #endregion
    }
}
