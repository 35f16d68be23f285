// Stand-in for the maker's Mensagens library: the texts of the financial entries (Lancamentos) and transfers.
namespace Mensagens
{
    public static partial class MensagemAlerta
    {
        public const string LacamentoDescricaoCamposNaoInformados = "Informe a descrição a localizar e a descrição que a substituirá.";
    }
}
