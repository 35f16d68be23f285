namespace FinanceiroLibrary.Indicacoes
{
    /// <summary>
    /// Tipo de comissão da indicação, na ordem dos códigos de ComissaoListValue (D, P, NI).
    /// </summary>
    public enum IndicacaoComissaoTipo
    {
        Dinheiro,
        /// <summary>
        /// Values are implicit: Dinheiro is 0, Percentual 1 and NI 2, so inserting a member
        /// renumbers the ones after it.
        /// </summary>
        Percentual,
        NI
    }
}
