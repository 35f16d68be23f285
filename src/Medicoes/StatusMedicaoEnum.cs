namespace FinanceiroLibrary.Medicoes
{
    /// <summary>
    /// Situação da medição (coluna Status), na ordem dos códigos de StatusMedicaoListValue (A, F, C).
    /// </summary>
    public enum StatusMedicaoEnum
    {
        /// <summary>
        /// Order must match StatusMedicaoListValue.AddItems, because GetCodigo and GetEnum convert
        /// by position.
        /// </summary>
        Aberta,
        Faturada,
        Cancelada
    }
}
