namespace FinanceiroLibrary.PlanosContas
{
    /// <summary>
    /// Tipos de plano de conta (coluna ContaTipo): D = despesa, R = receita, T = transferência.
    /// </summary>
    public enum PlanoContaTipoEnum
    {
        /// <summary>
        /// Member order must match the item order in PlanoContaTipoListValue, which is looked up by
        /// ordinal.
        /// </summary>
        Despesa,
        Receita,
        Transferencia
    }
}
