namespace FinanceiroLibrary.Financeiro
{
    /// <summary>
    /// Códigos de natureza da operação da nota fiscal de serviço.
    /// </summary>
    public enum CodigoNaturezaOperacaoEnum
    {
        /// <summary>
        /// The numeric value is the code itself, so it must not be renumbered.
        /// </summary>
        TributacaoForaMunicipio = 2
    }
}
