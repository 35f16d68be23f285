namespace FinanceiroLibrary.Lancamentos
{
    /// <summary>
    /// Sistema de origem do lançamento, na ordem de LancamentoSistemasListValue (Financeiro é o próprio sistema).
    /// </summary>
    public enum LancamentoSistemasEnum
    {
        /// <summary>
        /// The numeric value of each member is used as an index into LancamentoSistemasListValue,
        /// so reordering members shifts every lookup.
        /// </summary>
        Financeiro,
        Sivpp,
        Sivwin,
        Quamevex
    }
}
