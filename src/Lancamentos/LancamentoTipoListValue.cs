using System;
using Csla;

namespace FinanceiroLibrary.Lancamentos
{
    [Serializable()]
    public class LancamentoTipoListValue : NameValueListBase<string, string>
    {
        #region [Factory Method]

        private static LancamentoTipoListValue _instance;

        private LancamentoTipoListValue(string initialValue)
        {
            AddItems(initialValue);
        }

        public static LancamentoTipoListValue Get()
        {
            if (_instance == null)
            {
                _instance = new LancamentoTipoListValue(string.Empty);
            }
            return _instance;
        }   

        /// <summary>
        /// Returns a new list; a non-empty initialValue puts a blank item first and shifts the
        /// indexes by one.
        /// </summary>
        public static LancamentoTipoListValue Get(string initialValue)
        {
            return new LancamentoTipoListValue(initialValue);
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

            // The order must match LancamentoTipoEnum, because GetEnum casts the matching index to
            // the enum.
            Add(new NameValuePair("C", "CRÉDITO"));
            Add(new NameValuePair("D", "DÉBITO"));

            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        #endregion

      
        /// <summary>
        /// Traz os dados descritivos associados à enum LancamentoTipoEnum passada como parâmetro
        /// Sobrecarga do método geral
        /// </summary>
        /// <param name="tipo"></param>
        /// <returns></returns>
        public static string GetCodigo(LancamentoTipoEnum tipo)
        {
            switch (tipo)
            {
                case LancamentoTipoEnum.Credito: return "C";
                case  LancamentoTipoEnum.Debito : return "D";
            }
            // Reached only by values cast from integers outside the enum.
            return "";
        }
        /// <summary>
        /// Traz os dados descritivos associados à enum LancamentoTipoEnum passada como parâmetro
        /// </summary>
        /// <param name="tipo">enum deve ser do tipo LancamentoTipoEnum</param>
        /// <returns>Descrição equivalente a enum</returns>
        public static string GetValor(LancamentoTipoEnum tipo)
        {
            switch (tipo)
            {
                // Returns mixed-case text, unlike the upper-case values stored in the list.
                case LancamentoTipoEnum.Credito:return "Crédito"; 
                case LancamentoTipoEnum.Debito: return "Débito";    
            }
            return "";
        }
        /// <summary>
        /// Traz a enum ASSOCIADA a classe enumerada
        /// </summary>
        /// <param name="tipo">deve conter o valor da chave do dictionary</param>
        /// <returns>LancamentoTipoEnum correspondente a chave</returns>
        public static LancamentoTipoEnum GetEnum(string tipo)
        {
            var lista = Get();
            for (int i = 0; i < lista.Count; i++)
            { //retorna o indice equivalente ao dictionary
                // The comparison is exact and case-sensitive. Null, "c" or any unknown code falls
                // through to Credito, so an unrecognized code is reported as a credit.
                if (lista[i].Key == tipo) return (LancamentoTipoEnum)(i);
            }
            return LancamentoTipoEnum.Credito;
        }

        
    }
}
