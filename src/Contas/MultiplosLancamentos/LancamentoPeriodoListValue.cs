/*
 * Lists the period units M, D, S and A with their display names, and maps them to and from
 * PeriodoTipo by position. Get() keeps one shared list with no leading item, and the two mapping
 * methods use it. Get(initialValue) builds a new list whose first item has an empty key whenever
 * initialValue is not empty.
 */
using System;
using Csla;

namespace FinanceiroLibrary.Contas.MultiplosLancamentos
{
    [Serializable()]
    public class LancamentoPeriodoListValue : NameValueListBase<string, string>
    {
        #region [Factory Method]

        /// <summary>
        /// Built on the first call to Get() and reused afterwards.
        /// </summary>
        private static LancamentoPeriodoListValue _instance;

        private LancamentoPeriodoListValue(string initialValue)
        {
            AddItems(initialValue);
        }

        public static LancamentoPeriodoListValue Get()
        {
            if (_instance == null)
            {
                _instance = new LancamentoPeriodoListValue(string.Empty);
            }
            return _instance;
        }

        public static LancamentoPeriodoListValue Get(string initialValue)
        {
            return new LancamentoPeriodoListValue(initialValue);
        }

        #endregion

        #region [Private Methods]

        private void AddItems(string initialValue)
        {
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            if (!string.IsNullOrEmpty(initialValue))
            {
                Add(new NameValuePair(string.Empty, initialValue));
            }

            // This order must stay in step with PeriodoTipo, because GetCodigo and GetEnum use an
            // item's position as the enum value.
            Add(new NameValuePair("M", "MÊS"));
            Add(new NameValuePair("D", "DIA"));
            Add(new NameValuePair("S", "SEMANA"));
            Add(new NameValuePair("A", "ANO"));

            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        #endregion

        /// <summary>
        /// Traz o código associado à enum PeriodoTipo passada como parâmetro
        /// </summary>
        public static string GetCodigo(PeriodoTipo tipo)
        {
            // For example, PeriodoTipo.Semana is 2, which selects the item keyed "S".
            return Get()[(int)tipo].Key;
        }

        /// <summary>
        /// Traz a enum associada ao código
        /// </summary>
        /// <returns>PeriodoTipo correspondente ao código; Mes quando não encontrado</returns>
        public static PeriodoTipo GetEnum(string tipo)
        {
            var lista = Get();
            for (int i = 0; i < lista.Count; i++)
            {
                // GetEnum("A") stops at index 3 and returns Ano; an unknown or null key falls
                // through to Mes.
                if (lista[i].Key == tipo) return (PeriodoTipo)i;
            }
            return PeriodoTipo.Mes;
        }
    }
}
