namespace FinanceiroLibrary.Contas.PagamentosPeriodicos
{
    /// <summary>
    /// Periodicidade de um pagamento periódico (coluna PeriodoPagamento): M = mensal, A = anual.
    /// </summary>
    public enum PagamentoTipoEnum
    {
        /// <summary>
        /// Values 0 and 1. The column itself stores the letters listed in PagamentoTipoListValue.
        /// </summary>
        Mensal,
        Anual
    }
}
