// Stand-in for the maker's Mensagens library: the texts of the accounts module (FinanceiroLibrary.Contas).
namespace Mensagens
{
    public static partial class MensagemErro
    {
        public const string BoletoNossoNumeroForaFaixaPermitida = "O nosso número está fora da faixa permitida para a conta.";
    }

    public static partial class MensagemRestricao
    {
        public const string FK_Financeiro_Boletos_Financeiro_Contas = "A conta não pode ser excluída: há boletos emitidos por ela.";
        public const string FK_Financeiro_BoletosRemessas_Financeiro_Contas = "A conta não pode ser excluída: há remessas de boletos geradas para ela.";
        public const string FK_Financeiro_Contas_Principal_UnidadesOrganizacionais = "A unidade organizacional informada na conta não existe.";
        public const string FK_Financeiro_Lancamentos_Financeiro_Contas_ContaControleId = "A conta não pode ser excluída: há lançamentos nela.";
        public const string FK_Financeiro_PagamentosPeriodicos_Financeiro_Contas = "A conta não pode ser excluída: há pagamentos periódicos vinculados a ela.";
        public const string FK_Financeiro_PagamentosPeriodicos_Financeiro_Contas_ContaControleDestinoId = "A conta não pode ser excluída: ela é a conta de destino de pagamentos periódicos.";
        public const string FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contas_ContaBancariaId = "A conta não pode ser excluída: há recebimentos periódicos vinculados a ela.";
        public const string FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contas_ContaControleDestinoId = "A conta não pode ser excluída: ela é a conta de destino de recebimentos periódicos.";
        public const string FK_Financeiro_Transferencias_Financeiro_Contas_ContaDe = "A conta não pode ser excluída: há transferências saindo dela.";
        public const string FK_Financeiro_Transferencias_Financeiro_Contas_ContaPara = "A conta não pode ser excluída: há transferências entrando nela.";
    }
}
