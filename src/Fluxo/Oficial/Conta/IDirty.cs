namespace FinanceiroLibrary.Fluxo.Oficial.Conta
{
    /// <summary>
    /// Linha de permissão editada em tela que ainda não foi gravada no banco de dados
    /// </summary>
    public interface IDirty
    {
        /// <summary>
        /// Se esta instância não foi atualizada no banco de dados
        /// </summary>
        bool IsDirty { get; set; }
    }
}
