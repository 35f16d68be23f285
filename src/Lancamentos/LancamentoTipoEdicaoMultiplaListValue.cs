using Csla;

namespace FinanceiroLibrary.Lancamentos
{
    public class LancamentoTipoEdicaoMultiplaListValue : NameValueListBase<string, string>
    {
        #region [Factory Method]

        private static LancamentoTipoEdicaoMultiplaListValue _instance;

        private LancamentoTipoEdicaoMultiplaListValue(string initialValue)
        {
            AddItems(initialValue);
        }

        public static LancamentoTipoEdicaoMultiplaListValue Get()
        {
            if (_instance == null)
            {
                _instance = new LancamentoTipoEdicaoMultiplaListValue(string.Empty);
            }
            return _instance;
        }

        /// <summary>
        /// Returns a new list; a non-empty initialValue puts a blank item first, so the indexes no
        /// longer match the enum.
        /// </summary>
        public static LancamentoTipoEdicaoMultiplaListValue Get(string initialValue)
        {
            return new LancamentoTipoEdicaoMultiplaListValue(initialValue);
        }

        #endregion

        #region [Private Methods]

        private void AddItems(string initialValue)
        {
            // Events are suspended and the list is unlocked only while the fixed items are added,
            // then both are restored.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            if (!string.IsNullOrEmpty(initialValue))
            {
                Add(new NameValuePair(string.Empty, initialValue));
            }

            // "C" must stay before "D", because GetEnum casts the matching index straight to the
            // enum.
            Add(new NameValuePair("C", "CRÉDITO"));
            Add(new NameValuePair("D", "DÉBITO"));

            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        #endregion

        /// <summary>
        /// Sobrecarga do método geral
        /// </summary>
        /// <param name="tipo"></param>
        /// <returns></returns>
        public static string GetCodigo(LancamentoTipoEdicaoMultiplaEnum tipo)
        {
            // The codes are hard-coded here rather than read from the list. Default, or any other
            // value, gives an empty string.
            switch (tipo)
            {
                case LancamentoTipoEdicaoMultiplaEnum.Credito: return "C";
                case LancamentoTipoEdicaoMultiplaEnum.Debito: return "D";
            }
            return "";
        }
        /// <summary>
        /// Traz os dados descritivos associados à enum LancamentoTipoEdicaoMultiplaEnum passada como parâmetro
        /// </summary>
        /// <param name="tipo">enum deve ser do tipo LancamentoTipoEdicaoMultiplaEnum</param>
        /// <returns>Descrição equivalente a enum</returns>
        public static string GetValor(LancamentoTipoEdicaoMultiplaEnum tipo)
        {
            switch (tipo)
            {
                // Returns mixed-case text, not the upper-case values stored in the list
                // ("CRÉDITO").
                case LancamentoTipoEdicaoMultiplaEnum.Credito: return "Crédito"; 
                case LancamentoTipoEdicaoMultiplaEnum.Debito: return "Débito"; 
            }
            return "";
        }
        /// <summary>
        /// Traz a enum ASSOCIADA a classe enumerada
        /// </summary>
        /// <param name="tipo">deve conter o valor da chave do dictionary</param>
        /// <returns>LancamentoTipoEdicaoMultiplaEnum correspondente a chave</returns>
        public static LancamentoTipoEdicaoMultiplaEnum GetEnum(string tipo)
        {
            var lista = Get();
            for (int i = 0; i < lista.Count; i++)
            { //retorna o indice equivalente ao dictionary
                // The comparison is exact and case-sensitive, so "c" or null falls through to
                // Default.
                if (lista[i].Key == tipo) return (LancamentoTipoEdicaoMultiplaEnum)(i);
            }
            return LancamentoTipoEdicaoMultiplaEnum.Default;
        }
    }
}
