// Stand-in for the maker's Mensagens library: the texts of the periodic payments and receipts.
namespace Mensagens
{
    public static partial class MensagemErro
    {
        public const string ErroSalvarPagamentoPeriodicoEdicaoMultipla = "Erro ao salvar o pagamento periódico na edição múltipla: {0}";
        public const string ErroSalvarRecebimentoPeriodicoEdicaoMultipla = "Erro ao salvar o recebimento periódico na edição múltipla: {0}";
    }

    public static partial class MensagemRestricao
    {
        public const string FK_Financeiro_CentrosCustos_Financeiro_PagamentosPeriodicos = "O centro de custo informado no pagamento periódico não existe.";
        public const string FK_Financeiro_Contas_Financeiro_PagamentosPeriodicos = "A conta informada no pagamento periódico não existe.";
        public const string FK_Financeiro_Contratos_Financeiro_PagamentosPeriodicos = "O contrato informado no pagamento periódico não existe.";
        public const string FK_Financeiro_DocumentosTipos_Financeiro_PagamentosPeriodicos = "O tipo de documento informado no pagamento periódico não existe.";
        public const string FK_Financeiro_PlanoContas_Financeiro_PagamentosPeriodicos = "O plano de conta informado no pagamento periódico não existe.";
        public const string FK_Principal_Contatos_Financeiro_PagamentosPeriodicos = "O contato informado no pagamento periódico não existe.";
        public const string FK_Financeiro_CentrosCustos_Financeiro_RecebimentosPeriodicos = "O centro de custo informado no recebimento periódico não existe.";
        public const string FK_Financeiro_Contas_Financeiro_RecebimentosPeriodicos = "A conta informada no recebimento periódico não existe.";
        public const string FK_Financeiro_Contratos_Financeiro_RecebimentosPeriodicos = "O contrato informado no recebimento periódico não existe.";
        public const string FK_Financeiro_DocumentosTipos_Financeiro_RecebimentosPeriodicos = "O tipo de documento informado no recebimento periódico não existe.";
        public const string FK_Financeiro_PlanoContas_Financeiro_RecebimentosPeriodicos = "O plano de conta informado no recebimento periódico não existe.";
        public const string FK_Principal_Contatos_Financeiro_RecebimentosPeriodicos = "O contato informado no recebimento periódico não existe.";
    }
}
