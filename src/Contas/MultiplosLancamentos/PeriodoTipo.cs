namespace FinanceiroLibrary.Contas.MultiplosLancamentos
{
    /// <summary>
    /// Unidade do intervalo entre as parcelas, na ordem de LancamentoPeriodoListValue.
    /// </summary>
    public enum PeriodoTipo
    {
        /// <summary>
        /// Each value is the index of its code in LancamentoPeriodoListValue, so reordering these
        /// values changes which code is stored and read back.
        /// </summary>
        Mes,
        Dia,
        Semana,
        Ano
    }
}
