using System;
using Csla;

namespace FinanceiroLibrary.Lancamentos
{
    [Serializable()]
    public class LancamentoSistemasListValue : NameValueListBase<string, string>
    {
        #region [Factory Method]

        private static LancamentoSistemasListValue _instance;

        private LancamentoSistemasListValue(string initialValue)
        {
            AddItems(initialValue);
        }
        
        /// <summary>
        /// The shared instance is built without a leading blank item, so item indexes line up with
        /// LancamentoSistemasEnum values.
        /// </summary>
        public static LancamentoSistemasListValue Get()
        {
            if (_instance == null)
            {
                _instance = new LancamentoSistemasListValue(string.Empty);
            }
            return _instance;
        }
        
        /// <summary>
        /// Returns a new list each call; with a non-empty initialValue the first item is the blank
        /// entry, which shifts every index by one, so it must not be used for enum lookups.
        /// </summary>
        public static LancamentoSistemasListValue Get(string initialValue)
        {
            return new LancamentoSistemasListValue(initialValue);
        }

        #endregion

        #region [Private Methods]

        private void AddItems(string initialValue)
        {
            // Events are suspended and the read-only list is unlocked only while the fixed items
            // are added, and both are restored at the end.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            if (!string.IsNullOrEmpty(initialValue))
            {
                // Blank item with an empty key and the caller's text as value, always placed
                // before the fixed items.
                Add(new NameValuePair(string.Empty, initialValue));
            }

            // Financeiro has a mixed-case key and an empty value, while the other systems use the
            // same upper-case text for key and value.
            Add(new NameValuePair("Financeiro", string.Empty));
            Add(new NameValuePair("SIVPP", "SIVPP"));
            Add(new NameValuePair("SIVWIN", "SIVWIN"));
            Add(new NameValuePair("QUAMEVEX", "QUAMEVEX"));

            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        #endregion

        /// <summary>
        /// Sobrecarga do método geral
        /// </summary>
        /// <param name="tipo"></param>
        /// <returns></returns>
        public static string GetCodigo(LancamentoSistemasEnum tipo)
        {
            // Index lookup on the shared list: Sivpp (1) gives "SIVPP", Financeiro (0) gives
            // "Financeiro".
            return Get()[(int)tipo].Key;
        }
        /// <summary>
        /// Traz os dados descritivos associados à enum LancamentoSistemasEnum passada como parâmetro
        /// </summary>
        /// <param name="tipo">enum deve ser do tipo LancamentoSistemasEnum</param>
        /// <returns>Descrição equivalente a enum</returns>
        public static string GetValor(LancamentoSistemasEnum tipo)
        {
            // Financeiro gives an empty string, because its value is empty.
            return Get()[(int)tipo].Value;
        }
        /// <summary>
        /// Traz a enumASSOCIADA a classe enumerada
        /// </summary>
        /// <param name="tipo">deve conter o valor da chave do dictionary</param>
        /// <returns>LancamentoSistemasEnum correspondente a chave</returns>
        public static LancamentoSistemasEnum GetEnum(string tipo)
        {
            var lista = Get();
            for (int i = 0; i < lista.Count; i++)
            { //retorna o indice equivalente ao dictionary
                // The argument is upper-cased before an exact comparison, so "sivwin" matches
                // "SIVWIN". A null argument throws here.
                if (lista[i].Key == tipo.ToUpper()) return (LancamentoSistemasEnum)(i);
            }
            // Any key that does not match, including "Financeiro" once upper-cased, maps to
            // Financeiro.
            return LancamentoSistemasEnum.Financeiro;
        }
    }
}
