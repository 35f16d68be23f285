// Stand-in for the maker's Mensagens library: the texts of the services module (measurements, linked services,
// service types, referrals).
namespace Mensagens
{
    public static partial class MensagemRestricao
    {
        public const string FK_Principal_TiposIndicacao_Principal_Indicacoes = "O tipo de indicação informado não existe.";
        public const string FK_Principal_UnidadesOrganizacionais_Principal_Indicacoes = "A unidade organizacional informada na indicação não existe.";
    }
}
