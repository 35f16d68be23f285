using System;
using System.Data.SqlClient;
using CoreLibrary;
using Csla;

namespace FinanceiroLibrary.Indicacoes
{
    #region Lista

    [Serializable]
    public class ComissaoListValue : NameValueListBase<string, string>
    {
        #region Construtores

        private ComissaoListValue(string inicial)
        {
            AddItems(inicial);
        }
        #endregion
        #region Buscar Valores

        /// <summary>
        /// Busca todos os elementos do ComissaoList
        /// </summary>
        /// <example>ComissaoListValue.Get();</example>
        /// <returns>Retorna objeto ComissaoListValue preenchido</returns>
        public static ComissaoListValue Get()
        {
            return new ComissaoListValue(string.Empty);
        }

        /// <summary>
        /// Busca todos os elementos do ComissaoList
        /// </summary>
        /// <param name="inicial">Item inicial</param>
        /// <example>ComissaoListValue.Get("Selecione");</example>
        /// <returns>Retorna objeto ComissaoListValue preenchido</returns>
        public static ComissaoListValue Get(string inicial)
        {
            return new ComissaoListValue(inicial);
        }

        /// <summary>
        /// Add os itens na lista
        /// </summary>
        private void AddItems(string inicial)
        {
            RaiseListChangedEvents = false;
            // The list must be writable while the items are added, then locked again.
            IsReadOnly = false;
            // A non-empty label adds a first item with an empty key, which shifts every later item
            // by one index.
            if (inicial != string.Empty)
            {
                Add(new NameValuePair(string.Empty, inicial));
            }

            // The order of these items is what GetCodigo, GetValor and GetEnum rely on, because
            // they convert between position and IndicacaoComissaoTipo. Each enum value must equal
            // its item's index here.
            Add(new NameValuePair("D", "DINHEIRO"));
            Add(new NameValuePair("P", "PERCENTUAL"));
            Add(new NameValuePair("NI", "NAO INFORMADO"));
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        #endregion
        #region Buscar Código
        /// <summary>
        ///Busca o codigo selecionado
        /// </summary>
        /// <returns>String com codigo selecionado</returns>
        public static string GetCodigo(IndicacaoComissaoTipo comissao)
        {
            // Get() adds no initial item, so index 0 is "D". An enum value at or beyond Count
            // throws.
            return Get()[(int)comissao].Key;
        }

        #endregion
        #region Buscar Valor

        /// <summary>
        /// Busca o valor selecionado
        /// </summary>
        /// <returns>String com valor selecionado</returns>
        public static string GetValor(IndicacaoComissaoTipo comissao)
        {
            return Get()[(int)comissao].Value;
        }

        #endregion
        #region Buscar Código pelo Valor
        /// <summary>
        /// Metodo usado para buscar o codigo a partir do valor selecionado
        /// </summary>
        public static IndicacaoComissaoTipo GetEnum(string comissao)
        {
            ComissaoListValue converter = Get();

            for (int i = 0; i < converter.Count; i++)
                if (converter[i].Key == comissao)
                    return (IndicacaoComissaoTipo)i;

            // An unknown or null code falls back to Dinheiro instead of failing.
            return IndicacaoComissaoTipo.Dinheiro;
        }
        #endregion
    }
    #endregion
}
