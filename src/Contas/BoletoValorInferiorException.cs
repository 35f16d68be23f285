/*
 * Exception type carrying only a caller-supplied message, adding no data or behavior beyond
 * Exception.
 */
using System;

namespace FinanceiroLibrary.Contas
{
    public class BoletoValorInferiorException : Exception
    {
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="message"></param>
        public BoletoValorInferiorException(string message)
            : base(message)
        {
        }
    }
}
