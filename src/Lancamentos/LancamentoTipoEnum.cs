namespace FinanceiroLibrary.Lancamentos
{
    /// <summary>
    /// Tipo do lançamento, na ordem dos códigos de LancamentoTipoListValue (C, D).
    /// </summary>
    public enum LancamentoTipoEnum
    {
        /// <summary>
        /// The numeric values are the list indexes used by GetEnum: 0 is "C" and 1 is "D".
        /// </summary>
        Credito,
        Debito
    }
}
