// Stand-in for the maker's Mensagens library: the message texts shown to the user, one clear Portuguese text for
// each name that the library uses.
namespace Mensagens
{
    public static partial class MensagemErro
    {
        public const string FalhaAoSalvar = "Falha ao salvar: {0}";
        public const string FalhaAoExcluir = "Falha ao excluir: {0}";
    }

    public static partial class MensagemRestricao
    {
        public const string IX_Financeiro_Contratos_Numero_UnidadeOrganizacionalId = "Já existe um contrato com o número {0} nesta unidade organizacional.";
        public const string FK_Financeiro_PagamentosPeriodicos_Financeiro_Contratos = "O contrato não pode ser excluído: há pagamentos periódicos vinculados a ele.";
        public const string FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contratos = "O contrato não pode ser excluído: há recebimentos periódicos vinculados a ele.";
        public const string FK_Principal_Contatos_Financeiro_Contratos = "O contato informado no contrato não existe.";
        public const string FK_Principal_UnidadesOrganizacionais_Financeiro_Contratos = "A unidade organizacional informada no contrato não existe.";
    }
}
