namespace FinanceiroLibrary.ItensServicosVinculados
{
    /// <summary>
    /// Tipo de apuração do serviço, na ordem dos códigos de ApuracaoListValue (A, ME, QU).
    /// </summary>
    public enum ApuracaoTipos
    {
        /// <summary>
        /// Underlying values are 0, 1 and 2. Reordering the members changes any value stored or
        /// cast as an integer.
        /// </summary>
        Anual,
        Mensal,
        Quinzenal
    }
}
