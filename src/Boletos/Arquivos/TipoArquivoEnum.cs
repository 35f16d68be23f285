namespace FinanceiroLibrary.Boletos.Arquivos
{
    /// <summary>
    /// Tipo de um arquivo de boletos; o nome é a chave de BoletoTipoArquivoListValue (Remessa = R, Retorno = T).
    /// </summary>
    public enum TipoArquivoEnum
    {
        /// <summary>
        /// Declaration order gives Remessa the value 0 and Retorno the value 1.
        /// </summary>
        Remessa,
        Retorno
    }
}
