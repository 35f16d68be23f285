namespace FinanceiroLibrary.Lancamentos
{
    /// <summary>
    /// Tipo do lançamento na edição múltipla, na ordem de LancamentoTipoEdicaoMultiplaListValue; Default mantém o tipo de cada lançamento.
    /// </summary>
    public enum LancamentoTipoEdicaoMultiplaEnum
    {
        /// <summary>
        /// Credito (0) and Debito (1) are the list indexes of "C" and "D". Default has no list item
        /// and is what GetEnum returns for any unknown key.
        /// </summary>
        Credito,
        Debito,
        Default
    }
}
