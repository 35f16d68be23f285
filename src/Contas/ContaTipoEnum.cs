namespace FinanceiroLibrary.Contas
{
    /// <summary>
    /// Tipo da conta, na ordem dos códigos de ContaTipoListValue (ND, CA, CO, P, R).
    /// NULL: nenhum tipo escolhido (ContaListValue traz então todas as contas).
    /// </summary>
    public enum ContaTipoEnum
    {
        /// <summary>
        /// ND is the zero value, so an unset ContaTipoEnum reads as ND.
        /// </summary>
        ND,
        Capital,
        Cobranca,
        Pagamento,
        Recebimento,
        NULL
    }
}
