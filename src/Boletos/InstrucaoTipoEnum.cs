namespace FinanceiroLibrary.Boletos
{
    /// <summary>
    /// Instrução enviada ao banco na remessa de um boleto (BoletoInstrucoes dá o código de ocorrência de cada banco).
    /// </summary>
    public enum InstrucaoTipoEnum
    {
        /// <summary>
        /// Members take their numeric values from their order, starting at Remessa = 0, so
        /// reordering changes every value.
        /// </summary>
        Remessa,
        Baixa,
        ConcederAbatimento,
        CancelarAbatimento,
        Vencimento,
        Protestar,
        SustarProtesto,
        NrDocumento,
        ConcederDesconto,
        CancelarDesconto
    }
}
