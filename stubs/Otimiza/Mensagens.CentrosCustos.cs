// Stand-in for the maker's Mensagens library: the texts that the cost centres, the chart of accounts, the contracts'
// fiscal data and the contracts' multi-edit use.
namespace Mensagens
{
    public static partial class MensagemErro
    {
        public const string ErroSalvarContratoEdicaoMultipla = "Erro ao salvar a edição múltipla de contratos: {0}";
    }

    public static partial class MensagemRestricao
    {
        public const string FK_Financeiro_Contratos_Financeiro_CentrosCustos = "O centro de custo não pode ser excluído: há contratos vinculados a ele.";
        public const string FK_Financeiro_PagamentosPeriodicos_Financeiro_CentrosCustos = "O centro de custo não pode ser excluído: há pagamentos periódicos vinculados a ele.";
        public const string FK_Financeiro_RecebimentosPeriodicos_Financeiro_CentrosCustos = "O centro de custo não pode ser excluído: há recebimentos periódicos vinculados a ele.";
        public const string FK_Financeiro_Transferencias_Financeiro_CentrosCustos = "O centro de custo não pode ser excluído: há transferências vinculadas a ele.";
        public const string FK_Financeiro_Financeiro_CentrosCustos_ConciliacaoCriacaoLancamentos = "O centro de custo não pode ser excluído: há regras de criação de lançamentos da conciliação vinculadas a ele.";
        public const string FK_Financeiro_PagamentosPeriodicos_Financeiro_PlanoContas = "O plano de conta não pode ser excluído: há pagamentos periódicos vinculados a ele.";
        public const string FK_Financeiro_RecebimentosPeriodicos_Financeiro_PlanoContas = "O plano de conta não pode ser excluído: há recebimentos periódicos vinculados a ele.";
        public const string FK_Financeiro_Transferencias_Financeiro_PlanoContas_PlanoConta = "O plano de conta não pode ser excluído: há transferências vinculadas a ele.";
        public const string FK_Financeiro_Financeiro_PlanoContas_ConciliacaoCriacaoLancamentos = "O plano de conta não pode ser excluído: há regras de criação de lançamentos da conciliação vinculadas a ele.";
        public const string FK_Financeiro_CentrosCustos_Financeiro_Contratos = "O centro de custo informado nos dados fiscais do contrato não existe.";
        public const string FK_Financeiro_EmpresaCnae_Financeiro_Contratos = "O CNAE informado nos dados fiscais do contrato não existe.";
        public const string FK_Financeiro_EmpresaCnaeServicos_Financeiro_Contratos = "O CNAE de serviço informado nos dados fiscais do contrato não existe.";
    }
}
