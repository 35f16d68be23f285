// Stand-in for the maker's Mensagens library (see Mensagens.cs): the texts of the parameters, users and profiles.
namespace Mensagens
{
    public static partial class MensagemRestricao
    {
        public const string FK_Financeiro_Parametros_Principal_GruposGerenciais = "O grupo gerencial informado nos parâmetros não existe.";
        public const string IX_Financeiro_ParametrosData_GrupoGerencialId = "Já existem parâmetros de datas para este grupo gerencial.";
        public const string FK_Principal_GruposGerenciais_Financeiro_ParametrosData = "O grupo gerencial informado nos parâmetros de datas não existe.";
        public const string IX_Usuarios_Nome = "Já existe um usuário com o login {0}.";
        public const string FK_Financeiro_UsuariosAparencia_Financeiro_Usuarios = "O usuário não pode ser excluído: há aparências de grade salvas para ele.";
    }
}
