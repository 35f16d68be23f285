// Stand-in for the maker's Mensagens library: the texts of the financial entries (Lancamentos) and transfers.
namespace Mensagens
{
    public static partial class MensagemAlerta
    {
        public const string LacamentoDescricaoCamposNaoInformados = "Informe a descrição a localizar e a descrição que a substituirá.";
        public const string TransferenciaContaDesativada = "A transferência não pode ser feita: a conta de origem ou de destino está desativada.";
        public const string TransferenciaUnidadeOrganizacionalDesativada = "A transferência não pode ser feita: a unidade organizacional de origem ou de destino está desativada.";
    }

    public static partial class MensagemRestricao
    {
        public const string IX_Financeiro_Transferencias_GrupoGerencial_Nome = "Já existe uma transferência com este nome no grupo gerencial.";
        public const string FK_Financeiro_CentrosCustos_Financeiro_Transferencias = "O centro de custo informado na transferência não existe.";
        public const string FK_Financeiro_Contas_Financeiro_Transferencias = "A conta informada na transferência não existe.";
        public const string FK_Financeiro_PlanoContas_Financeiro_Transferencias = "O plano de contas informado na transferência não existe.";
        public const string FK_Principal_GruposGerenciais_Financeiro_Transferencias = "O grupo gerencial informado na transferência não existe.";
        public const string FK_UnidadesOrganizacionais_Financeiro_Transferencias_Principal = "A unidade organizacional informada na transferência não existe.";
    }
}
