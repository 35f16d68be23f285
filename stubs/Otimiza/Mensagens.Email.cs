// Stand-in for the maker's Mensagens library: the texts of the e-mail templates (MensagemEmail).
namespace Mensagens
{
    public static partial class MensagemRestricao
    {
        public const string IX_Financeiro_Mensagens_GrupoGerencial_Nome = "Já existe uma mensagem de e-mail com este nome neste grupo gerencial.";
        public const string FK_Principal_GruposGerenciais_Financeiro_Mensagens = "O grupo gerencial informado na mensagem de e-mail não existe.";
    }
}
