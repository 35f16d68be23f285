// Stand-in for the formula calculator of the maker's Otimiza library (also called Talberia): evaluates the conditions
// and values of the e-mail templates' [SE(...)] formulas with System.Data's expression evaluator.
using System;
using System.Data;
using System.Globalization;

namespace Otimiza
{
    public static class Calculator
    {
        /// <summary>The value of an arithmetic or logical expression; a true condition is 1, a false one 0.</summary>
        public static double Evaluate(string expressao)
        {
            object valor = Calcular(expressao);
            if (valor is bool) return (bool)valor ? 1 : 0;
            try
            {
                return Convert.ToDouble(valor, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new CalculatorFormatException(string.Format("A expressão {0} não resulta em um número.", expressao), ex);
            }
        }

        /// <summary>The text of an expression's value; a text that is not an expression is its own value.</summary>
        public static string EvaluateTextExpression(string texto)
        {
            try
            {
                return Convert.ToString(Calcular(texto), CultureInfo.InvariantCulture);
            }
            catch (CalculatorFormatException)
            {
                return texto;
            }
        }

        private static object Calcular(string expressao)
        {
            try
            {
                using (DataTable tabela = new DataTable())
                {
                    tabela.Locale = CultureInfo.InvariantCulture;
                    return tabela.Compute(expressao, string.Empty);
                }
            }
            catch (Exception ex)
            {
                throw new CalculatorFormatException(string.Format("A expressão {0} está formatada de forma incorreta.", expressao), ex);
            }
        }
    }

    [Serializable]
    public class CalculatorFormatException : Exception
    {
        public CalculatorFormatException(string message) : base(message) { }
        public CalculatorFormatException(string message, Exception innerException) : base(message, innerException) { }
    }
}
