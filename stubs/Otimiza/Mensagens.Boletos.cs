// Stand-in for the maker's Mensagens library (see Mensagens.cs): the texts of the boletos module (FinanceiroLibrary.Boletos,
// their files, occurrences and links to entries).
namespace Mensagens
{
    public static partial class MensagemAlerta
    {
        public const string OcorrenciaJaProcessadaNoBoleto = "Esta ocorrência do arquivo de retorno já foi processada para o boleto.";
        public const string BancoNaoHomologadoParaBoletos = "O banco {0} não está homologado para a emissão de boletos.";
        public const string BoletoAbertoEmOutraJanela = "O boleto está aberto em outra janela; feche-o e tente novamente. {0}";
        public const string BoletoPagoComValorInferior = "O boleto de nosso número {0} foi pago com valor inferior ao cobrado.";
        public const string BoletoPagoEmDuplicidade = "O boleto de nosso número {0} foi pago em duplicidade.";
        public const string DadosEmissaoBoletoInformadosIncorretamente = "Os dados de emissão de boletos da conta {0} estão incorretos; confira a configuração de boletos da conta.";
        public const string DadosEmissaoBoletoNaoInformados = "Configuração de boletos da conta incompleta: {0}";
    }

    public static partial class MensagemInformacao
    {
        public const string ArquivoRemessaBoletoGeradoOK = "Arquivo de remessa de boletos gerado com sucesso.";
    }

    public static partial class MensagemErro
    {
        public const string BoletoContaNaoPossuiAgenciaEContaNecessaria = "A agência e a conta do arquivo de retorno não são as da conta do boleto.";
        public const string BoletoNaoEncontrado = "Nenhum boleto encontrado com o nosso número {0}.";
        public const string DiasBaixaInvalido = "Dias de baixa/devolução inválido para o banco {0}. {1}";
        public const string DiasBaixaNaoPodeSerUsadoComProtesto = "Informe dias de baixa/devolução ou dias de protesto, não os dois.";
        public const string DiasProtestoInvalido = "Dias de protesto inválido para o banco {0}. {1}";
        public const string ErroConfiguracaoBoleto = "Erro na configuração de boletos: {0}";
        public const string ProblemaNaGeracaoDeArquivoRemessa = "Problema na geração do arquivo de remessa: {0}";
        public const string VencimentoBoletoInvalido = "Vencimento do boleto inválido para o banco {0}. {1}";
    }

    public static partial class MensagemRestricao
    {
        public const string IX_Financeiro_Boletos_ContaBancariaId_NossoNumero = "Já existe um boleto com o nosso número {0} nesta conta.";
        public const string FK_Financeiro_Contas_Financeiro_Boletos = "A conta bancária informada no boleto não existe.";
        public const string FK_Principal_Contatos_Financeiro_Boletos = "O cliente informado no boleto não existe.";
        public const string FK_Financeiro_BoletosOcorrencias_Financeiro_Boletos = "O boleto não pode ser excluído: há ocorrências registradas para ele.";
        public const string FK_Financeiro_Boletos_Financeiro_BoletosOcorrencias = "O boleto informado na ocorrência não existe.";
        public const string FK_Financeiro_LancamentosBoletos_Financeiro_Boletos = "O boleto não pode ser excluído: há lançamentos vinculados a ele.";
        public const string FK_Financeiro_Boletos_Financeiro_LancamentosBoletos = "O boleto informado no vínculo com o lançamento não existe.";
        public const string FK_Financeiro_Lancamentos_Financeiro_LancamentosBoletos = "O lançamento informado no vínculo com o boleto não existe.";
        public const string IX_Financeiro_LancamentosBoletos_LancamentoId_BoletoId = "Este lançamento já está vinculado a este boleto.";
    }
}
