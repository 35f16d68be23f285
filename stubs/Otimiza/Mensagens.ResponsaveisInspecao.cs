// Stand-in for the maker's Mensagens library: the texts of the inspection staff and their functions.
namespace Mensagens
{
    public static partial class MensagemRestricao
    {
        public const string IX_Principal_ResponsaveisInspecao_Cpf = "Já existe um responsável pela inspeção com o CPF {0}.";
        public const string IX_Principal_ResponsaveisInspecao_Crea = "Já existe um responsável pela inspeção com o CREA {0}.";
        public const string FK_Principal_ResponsaveisInspecao_Principal_Funcoes_Cadastro = "A função informada para o responsável pela inspeção {0} não existe.";
        public const string FK_Principal_ResponsaveisInspecao_Principal_Funcoes_Exclusao = "A função {0} não pode ser excluída: há responsáveis pela inspeção vinculados a ela.";
        public const string FK_Principal_Funcoes_Principal_ResponsaveisInspecao = "A função informada para o responsável pela inspeção não existe.";
        public const string FK_Principal_UnidadesOrganizacionais_Principal_ResponsaveisInspecao = "A empresa informada para o responsável pela inspeção não existe.";
        public const string FK_SIVPP_CIPP_Principal_ResponsaveisInspecao = "O responsável pela inspeção não pode ser excluído: há CIPPs vinculados a ele.";
        public const string FK_SIVPP_CIV_Principal_ResponsaveisInspecao = "O responsável pela inspeção não pode ser excluído: há CIVs vinculados a ele.";
        public const string FK_SIVPP_ControlesCIPP_Principal_ResponsaveisInspecao = "O responsável pela inspeção não pode ser excluído: há controles de CIPP vinculados a ele.";
        public const string FK_SIVPP_ControlesCIV_Principal_ResponsaveisInspecao = "O responsável pela inspeção não pode ser excluído: há controles de CIV vinculados a ele.";
        public const string FK_SIVPP_ControlesFilme_Principal_ResponsaveisInspecao = "O responsável pela inspeção não pode ser excluído: há controles de filme vinculados a ele.";
        public const string FK_SIVPP_ControlesLacre_Principal_ResponsaveisInspecao = "O responsável pela inspeção não pode ser excluído: há controles de lacre vinculados a ele.";
        public const string FK_SIVPP_ControlesNumerosEquipamento_Principal_ResponsaveisInspecao = "O responsável pela inspeção não pode ser excluído: há controles de números de equipamento vinculados a ele.";
        public const string FK_SIVPP_Descontaminacao_Principal_ResponsaveisInspecao = "O responsável pela inspeção não pode ser excluído: há descontaminações vinculadas a ele.";
        public const string IX_Principal_Funcoes_Nome = "Já existe uma função com o nome {0}.";
    }
}
