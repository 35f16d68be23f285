// Stand-in for the maker's Mensagens library: the texts of the bank reconciliation module (FinanceiroLibrary.ConciliacaoBancaria,
// FinanceiroLibrary.ParametrosConciliacao).
namespace Mensagens
{
    public static partial class MensagemErro
    {
        public const string FalhaAoInterpretarRegra = "Falha ao interpretar a regra \"{0}\": {1}";
    }

    public static partial class MensagemRestricao
    {
        public const string FK_Financeiro_ConciliacaoAutomaticaRegras_Principal_GruposGerenciais = "O grupo gerencial informado na regra de conciliação automática não existe.";
        public const string IX_Financeiro_ConciliacaoAutomaticaRegras = "Já existe uma regra de conciliação automática com o nome {0} neste grupo gerencial.";
        public const string FK_Financeiro_ConciliacaoCondicoesAgrupamento_Principal_GruposGerenciais = "O grupo gerencial informado na condição de agrupamento não existe.";
        public const string IX_Financeiro_ConciliacaoCondicoesAgrupamento = "Já existe uma condição de agrupamento com o nome {0} neste grupo gerencial.";
        public const string FK_Financeiro_ConciliacaoCriacaoLancamentos_Principal_GruposGerenciais = "O grupo gerencial informado na regra de criação de lançamentos não existe.";
        public const string FK_Financeiro_ConciliacaoCriacaoLancamentos_Financeiro_CentrosCustos = "O centro de custo informado na regra de criação de lançamentos não existe.";
        public const string FK_Financeiro_ConciliacaoCriacaoLancamentos_Financeiro_PlanoContas = "O plano de contas informado na regra de criação de lançamentos não existe.";
        public const string IX_Financeiro_ConciliacaoCriacaoLancamentos_GrupoGerencialId_Nome = "Já existe uma regra de criação de lançamentos com o nome {0} neste grupo gerencial.";
        public const string FK_Financeiro_ParametrosConciliacao_Principal_GruposGerenciais = "O grupo gerencial informado nos parâmetros de conciliação não existe.";
    }
}
