/*
 * Runs the boleto lifecycle against the database through the library's static calls, which return
 * a message whose Sucesso and Descricao the tests assert. ContaBoleto builds and saves an account
 * configured for collection. Novo fills an unsaved boleto that takes its nosso número from that
 * account, Salvo persists it and Vincular links a new credit entry to it. Tests chain these in
 * that order, because a boleto needs its account and a link needs a saved boleto. Nfse inserts
 * fiscal rows by raw SQL so that boleto data and entry searches can see registered and cancelled
 * NFS-e.
 */
using System;
using System.IO;
using System.Linq;
using BoletoNet;
using FinanceiroLibrary.Boletos;
using FinanceiroLibrary.Boletos.Ocorrencias;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.LancamentosBoleto;
using FinanceiroLibrary.LancamentosNfse;
using Xunit;
using Boleto = FinanceiroLibrary.Boletos.Boleto;

namespace FinanceiroLibrary.Tests
{
    /// <summary>
    /// Derives from Banco, whose members Unico, Sql, ContatoId and UnidadeId the helpers and tests
    /// below use.
    /// </summary>
    public class BoletoTests : Banco
    {
        /// <summary>A bank account set up to issue boletos (Bradesco, CNAB 400 by default).</summary>
        public static Conta ContaBoleto(int banco = 237, int cnab = 400, long inicio = 1000, long fim = 1999, string carteira = "09")
        {
            // The account is first saved as a capital account with a unique name. Its collection
            // fields are then filled and it is saved again, so each test gets its own nosso número
            // range.
            var conta = ContaTests.Salva(Unico("Cobrança "), ContaTipoEnum.Capital);
            conta.BancoCodigo = banco;
            conta.Cnab = cnab;
            conta.Agencia = "1234";
            conta.AgenciaDV = "5";
            conta.ContaNumero = "67890";
            conta.ContaDV = "1";
            conta.Carteira = carteira;
            conta.CodigoCedente = "123456";
            conta.CodigoConvenio = "4321";
            conta.Especie = "DM";
            // These two values bound the numbers ObterProximoNossoNumero may hand out; with the
            // defaults that is 1000 through 1999.
            conta.InicioNossoNumero = inicio;
            conta.FimNossoNumero = fim;
            conta.PastaArquivoRemessa = "remessa";
            conta.PastaArquivoRetorno = "retorno";
            // TrySave takes conta by ref, so the method returns whatever instance the save leaves
            // in the variable.
            var mensagem = Conta.TrySave(ref conta);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return conta;
        }

        public static Boleto Novo(Conta conta, DateTime vencimento)
        {
            Boleto boleto;
            Assert.True(Boleto.TryNew(out boleto).Sucesso);
            long nossoNumero;
            // The next nosso número is requested before the boleto is saved; on a fresh account
            // the first call yields inicio, 1000 by default, as the first test asserts.
            Assert.True(Boleto.ObterProximoNossoNumero(conta.Id, out nossoNumero).Sucesso);
            boleto.ContaBancariaId = conta.Id;
            boleto.ClienteId = ContatoId;
            boleto.NossoNumero = nossoNumero;
            boleto.NumeroDocumento = Unico("").Substring(0, 8);
            boleto.Especie = "DM";
            // The fixed value of 200 is the base for the discount, interest and fine amounts the
            // tests check.
            boleto.ValorDocumento = 200m;
            boleto.VencimentoData = vencimento;
            return boleto;
        }

        public static Boleto Salvo(Conta conta, DateTime vencimento)
        {
            var boleto = Novo(conta, vencimento);
            var mensagem = Boleto.TrySave(ref boleto);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return boleto;
        }

        /// <summary>An entry of the account linked to the boleto.</summary>
        public static Guid Vincular(Boleto boleto, string referencia = "")
        {
            // The entry is a credit on the boleto's own account for the same value, saved first so
            // that it has an Id. Referencia is then stored on it and later shows up as a boleto
            // instruction, as "Parcela 1/3" does.
            var lancamento = LancamentoTests.Salvo(boleto.ContaBancariaId, LancamentoTipoEnum.Credito, boleto.ValorDocumento, Unico("Mensalidade "));
            lancamento.Referencia = referencia;
            Assert.True(lancamento.TrySave().Sucesso);
            LancamentoBoleto vinculo;
            Assert.True(LancamentoBoleto.TryNew(out vinculo).Sucesso);
            vinculo.LancamentoId = lancamento.Id;
            vinculo.BoletoId = boleto.Id;
            // Saving this link record ties the entry to the boleto; a second link for the same
            // pair is refused in VincularLancamento_BoletoEncontradoPeloLancamento.
            var mensagem = LancamentoBoleto.TrySave(ref vinculo);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return lancamento.Id;
        }

        [Fact]
        public void RegistrarBoleto_SalvaObtemImprimeBaixaEExclui()
        {
            // With no document value set, a discount value of 5 leaves the percentage at 0.
            Boleto semValor;
            Assert.True(Boleto.TryNew(out semValor).Sucesso);
            semValor.ValorDesconto = 5m;
            Assert.Equal(0m, semValor.PercentualDesconto);

            var conta = ContaBoleto();
            // 7 March 2026 is a Saturday, and the assertion expects the due date to come back as
            // Monday 9 March.
            var boleto = Novo(conta, new DateTime(2026, 3, 7));
            Assert.Equal(new DateTime(2026, 3, 9), boleto.VencimentoData);
            // Discount value and percentage follow each other against the 200 document value: 10%
            // gives 20, and a value of 50 gives 25%.
            boleto.PercentualDesconto = 10m;
            Assert.Equal(20m, boleto.ValorDesconto);
            boleto.ValorDesconto = 50m;
            Assert.Equal(25m, boleto.PercentualDesconto);
            // The discount deadline counts back from the adjusted due date: 9 March minus 5 days
            // is 4 March.
            boleto.DiasLimiteDesconto = 5;
            Assert.Equal(new DateTime(2026, 3, 4), boleto.LimiteDescontoData);
            Assert.True(Boleto.TrySave(ref boleto).Sucesso);

            Boleto lido;
            Assert.True(Boleto.TryGet(boleto.Id, out lido).Sucesso);
            // The first number from the account's range is 1000. The client name, account name and
            // entry user are filled in when the boleto is read back.
            Assert.Equal(1000L, lido.NossoNumero);
            Assert.Equal("Cliente Exemplo S/A", lido.ClienteNomeRazaoSocial);
            Assert.Equal(conta.ContaNome, lido.ContaNome);
            Assert.Equal("teste", lido.EntradaUsuario);
            Assert.True(lido.BoletoGeradoEAtivo());

            // Marking the boleto as printed also sets Emitido and RemessaPendente, per the
            // assertion below.
            Assert.True(Boleto.MarcarBoletoComoImpresso(boleto.Id).Sucesso);
            lido = Boleto.Get(boleto.Id);
            Assert.True(lido.Impresso && lido.Emitido && lido.RemessaPendente);

            // A write-off stores its reason and makes BoletoGeradoEAtivo return false.
            Assert.True(Boleto.BaixarBoleto(boleto.Id, "Pago em dinheiro").Sucesso);
            lido = Boleto.Get(boleto.Id);
            Assert.True(lido.Baixado);
            Assert.Equal("Pago em dinheiro", lido.BaixadoMotivo);
            Assert.False(lido.BoletoGeradoEAtivo());

            // Deletion succeeds here because nothing is linked to the boleto; afterwards TryGet
            // reports failure.
            Assert.True(Boleto.TryDelete(boleto.Id).Sucesso);
            Assert.False(Boleto.TryGet(boleto.Id, out lido).Sucesso);
        }

        [Fact]
        public void NossoNumero_ProximoDaContaDentroDaFaixaERepetidoRecusado()
        {
            // With fim set to 1001 the account has exactly two numbers, 1000 and 1001.
            var conta = ContaBoleto(fim: 1001);
            var primeiro = Salvo(conta, DateTime.Today.AddDays(10));
            // The copy reuses number 1000 on the same account, so its save is refused with a
            // message naming that number.
            var repetido = Novo(conta, DateTime.Today.AddDays(10));
            repetido.NossoNumero = primeiro.NossoNumero;
            Assert.Equal("Falha ao salvar: Já existe um boleto com o nosso número 1000 nesta conta.", Boleto.TrySave(ref repetido).Descricao);

            // The second saved boleto takes 1001, the last number of the range, so any further
            // request reports the range as exhausted.
            var segundo = Salvo(conta, DateTime.Today.AddDays(10));
            Assert.Equal(primeiro.NossoNumero + 1, segundo.NossoNumero);
            long proximo;
            Assert.Equal("O nosso número está fora da faixa permitida para a conta.", Boleto.ObterProximoNossoNumero(conta.Id, out proximo).Descricao);

            // The duplicate document-number check ignores the boleto whose Id is passed: it is
            // true for any other Id and false for the boleto's own.
            Assert.True(Boleto.VerificarSeNumeroDocumentoExiste(conta.Id, Guid.NewGuid(), primeiro.NumeroDocumento));
            Assert.False(Boleto.VerificarSeNumeroDocumentoExiste(conta.Id, primeiro.Id, primeiro.NumeroDocumento));
        }

        [Fact]
        public void Regras_DiasDeProtestoEBaixaPorBancoEVencimentoSicredi()
        {
            var boleto = Novo(ContaBoleto(), DateTime.Today.AddDays(10));
            // For Bradesco (237), fewer than 5 protest days is refused. Setting return days as
            // well then trips the rule that only one of the two may be given.
            boleto.DiasProtesto = 3;
            Assert.Equal("Dias de protesto inválido para o banco Bradesco. Informar no mínimo 5 dias.", Boleto.TrySave(ref boleto).Descricao);
            boleto.DiasBaixaDevolucao = 10;
            Assert.Equal("Informe dias de baixa/devolução ou dias de protesto, não os dois.", Boleto.TrySave(ref boleto).Descricao);

            // Caixa (104) on CNAB 240 refuses a boleto that has neither protest days nor return
            // days.
            var caixa = Novo(ContaBoleto(104, 240), DateTime.Today.AddDays(10));
            Assert.Contains("A Caixa obriga informar Dias Protesto ou Dias Baixa Devolução", Boleto.TrySave(ref caixa).Descricao);

            // For Sicredi (748), a due date one day out is pushed to at least seven days from
            // today and the save succeeds. Moving the issue date five days ahead then breaks the
            // seven-day gap.
            var sicredi = Novo(ContaBoleto(748), DateTime.Today.AddDays(1));
            Assert.True(sicredi.VencimentoData >= DateTime.Today.AddDays(7));
            Assert.True(Boleto.TrySave(ref sicredi).Sucesso);
            sicredi.DocumentoData = DateTime.Today.AddDays(5);
            Assert.Contains("A Data de Vencimento de ser no mínimo sete dias MAIOR que a Data de Emissão", Boleto.TrySave(ref sicredi).Descricao);
        }

        [Fact]
        public void PesquisarBoletos_FiltroDaPesquisaEncontraPorNossoNumero()
        {
            var conta = ContaBoleto();
            var boleto = Salvo(conta, DateTime.Today.AddDays(10));

            // Several search fields are combined, including the client CPF/CNPJ expected for the
            // fixture client, and TryGetId must resolve them to this one boleto.
            var pesquisa = BoletoPesquisa.New();
            pesquisa.ContaBancariaId = conta.Id;
            pesquisa.NumeroDocumento = boleto.NumeroDocumento;
            pesquisa.ClienteCpfCnpj = "12345678000195";
            Guid id;
            Assert.True(BoletoViewListInfo.TryGetId(pesquisa.GetFilter(), out id).Sucesso);
            Assert.Equal(boleto.Id, id);

            Boleto achado;
            Assert.True(Boleto.ObterPorNossoNumero(boleto.NossoNumero, conta.Id, out achado).Sucesso);
            // A number with no boleto in the account returns a failure whose message names that
            // number.
            Assert.Equal("Nenhum boleto encontrado com o nosso número 99999.", Boleto.ObterPorNossoNumero(99999, conta.Id, out achado).Descricao);
        }

        [Fact]
        public void DadosDoBoleto_InstrucoesParcelaENfseDosLancamentos()
        {
            var conta = ContaBoleto();
            var boleto = Novo(conta, DateTime.Today.AddDays(10));
            // Each of these settings becomes one instruction line, in the order asserted below.
            boleto.EnviarProtesto = true;
            boleto.DiasProtesto = 5;
            boleto.PercentualJurosDiaAtraso = 1m;
            boleto.PercentualMultaAtraso = 2m;
            boleto.ValorAbatimento = 15m;
            boleto.InstrucaoCobranca1 = "Não aceitar cheque";
            Assert.True(Boleto.TrySave(ref boleto).Sucesso);
            var lancamentoId = Vincular(boleto, "Parcela 1/3");
            // Two NFS-e are linked to the entry, one with status R and one with C. Only the R one
            // is named in the instructions and returned by the active-NFS-e query.
            Nfse(lancamentoId, "2026/123", "R");
            Nfse(lancamentoId, "2026/124", "C");

            BoletoBancario bancario;
            var mensagem = BoletoDados.TryGet(boleto.Id, UnidadeId, out bancario);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            Assert.Equal(237, bancario.Banco.Codigo);
            Assert.Equal("11.444.777/0001-61", bancario.Cedente.CPFCNPJ);
            Assert.Equal("Cliente Exemplo S/A", bancario.Sacado.Nome);
            Assert.Equal("Avenida Brasil, 500", bancario.Sacado.Endereco.End);
            // Interest of 1% and a fine of 2% on 200 give R$ 2,00 per day and R$ 4,00. The lines
            // follow this order: protest, interest, fine, abatement, free text, entry reference,
            // then NFS-e.
            Assert.Equal(new[]
            {
                "Protestar após 5 dias do vencimento",
                "Após o vencimento cobrar juros de R$ 2,00 por dia de atraso",
                "Após o vencimento cobrar multa de R$ 4,00",
                "Conceder abatimento de R$ 15,00 reais no ato do pagamento.",
                "Não aceitar cheque",
                "Parcela 1/3",
                "Boleto referente à(s) NFS-e: 2026/123"
            }, bancario.Boleto.Instrucoes.Select(i => i.Descricao));

            LancamentoNfseViewListInfo nfses;
            Assert.True(LancamentoNfseViewListInfo.GetByLancamentoIdComNfAtiva(lancamentoId, false, out nfses).Sucesso);
            Assert.Equal(FiscalLibrary.NotaFiscal.NfseStatusRegistro.Registrado, Assert.Single(nfses).StatusRegistro);
            // ValorLiquidoLancamento equals the entry's 200 credit.
            Assert.Equal(200m, nfses[0].ValorLiquidoLancamento);

            // An empty unit Id still yields the same cedente CNPJ.
            mensagem = BoletoDados.TryGet(boleto.Id, Guid.Empty, out bancario);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            Assert.Equal("11.444.777/0001-61", bancario.Cedente.CPFCNPJ);
        }

        /// <summary>
        /// Inserts an NFS-e with the given number in both number columns, RPS 7, competence 1 March
        /// 2026 and the given status, then a row linking it to the entry. The entry search test
        /// filters on those same RPS and competence values.
        /// </summary>
        private static void Nfse(Guid lancamentoId, string numero, string status)
        {
            var nfseId = Guid.NewGuid();
            Sql("INSERT INTO Fiscal_Nfse (Id, NfseNumero, NfseNumeroAbreviado, RpsNumero, Competencia, StatusRegistro) VALUES (@p0, @p1, @p1, 7, '2026-03-01', @p2)",
                nfseId, numero, status);
            Sql("INSERT INTO Financeiro_LancamentosNfse (Id, LancamentoId, NfseId) VALUES (@p0, @p1, @p2)", Guid.NewGuid(), lancamentoId, nfseId);
        }

        [Fact]
        public void PesquisarLancamentos_PeloBoletoEPelaNfseAtivos()
        {
            var boleto = Salvo(ContaBoleto(), DateTime.Today.AddDays(10));
            var lancamentoId = Vincular(boleto);
            var numero = Unico("NF");
            Nfse(lancamentoId, numero, "R");
            var pesquisa = LancamentoPesquisa.New();
            // Every filter points at this entry: the active boleto number, zero paid, the active
            // NFS-e number and RPS, the competence day, no duplicate or short payment, and a 200
            // balance.
            pesquisa.BoletoNossoNumeroAtivo = boleto.NossoNumero.ToString();
            pesquisa.BoletoValorPago = "0.00";
            pesquisa.NumeroNfseAtiva = numero;
            pesquisa.NumeroRPSAtivo = "7";
            pesquisa.NfseCompetenciaDataDe_Edit = pesquisa.NfseCompetenciaDataAte_Edit = new DateTime(2026, 3, 1);
            pesquisa.PagamentoDuplicado = pesquisa.PagamentoValorInferior = "0";
            pesquisa.Saldo = "200.00";
            Assert.Equal(lancamentoId, LancamentoViewListInfo.Get(pesquisa.GetFilter(), true).Single().Id);

            // After the write-off the boleto is no longer active, so the same filter finds
            // nothing.
            Boleto.BaixarBoleto(boleto.Id, "Cancelado");
            Assert.Empty(LancamentoViewListInfo.Get(pesquisa.GetFilter(), true));
        }

        [Fact]
        public void ValidacaoBoleto_ConfiguracaoDaContaEOcorrenciasPorBanco()
        {
            var conta = ContaBoleto();
            // Validation names the problem setting in its message: first an empty Carteira, then
            // Bradesco on CNAB 240.
            Assert.True(Boleto.ValidarConfiguracaoDeBoleto(conta).Sucesso);
            conta.Carteira = "";
            Assert.Equal("Configuração de boletos da conta incompleta: O campo Carteira deve ser informado", Boleto.ValidarConfiguracaoDeBoleto(conta).Descricao);
            conta.Carteira = "09";
            conta.Cnab = 240;
            Assert.Equal("Configuração de boletos da conta incompleta: O Banco Bradesco não está homologado com o CNAB 240", Boleto.ValidarConfiguracaoDeBoleto(conta).Descricao);

            // Occurrence codes depend on bank and CNAB. Bradesco on 240 gives an empty code for
            // stopping a protest; on 400 it gives 19 for that and 02 for a write-off. Bank 1 on
            // 240 gives 07 for a discount.
            Assert.Equal("", BoletoInstrucoes.ObterOcorrenciaPorBanco(conta, InstrucaoTipoEnum.SustarProtesto));
            conta.Cnab = 400;
            Assert.Equal("19", BoletoInstrucoes.ObterOcorrenciaPorBanco(conta, InstrucaoTipoEnum.SustarProtesto));
            Assert.Equal("02", BoletoInstrucoes.ObterOcorrenciaPorBanco(conta, InstrucaoTipoEnum.Baixa));
            conta.BancoCodigo = 1;
            conta.Cnab = 240;
            Assert.Equal("07", BoletoInstrucoes.ObterOcorrenciaPorBanco(conta, InstrucaoTipoEnum.ConcederDesconto));
            Assert.Equal("Concessão de Desconto", BoletoInstrucoes.ObterDescricaoOcorrencia(InstrucaoTipoEnum.ConcederDesconto));
        }

        [Fact]
        public void ImprimirBoleto_ArquivoComOsDadosDoBoleto()
        {
            var boleto = Salvo(ContaBoleto(), new DateTime(2026, 4, 10));
            string arquivo;
            // The report is written to a file whose path comes back in arquivo. The test reads the
            // number, due date, value and payer lines from it, then deletes it.
            var mensagem = Boleto.GerarRelatorioEmArquivo(boleto.Id, boleto.NumeroDocumento, UnidadeId, out arquivo);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            var texto = File.ReadAllText(arquivo);
            Assert.Contains("Nosso número: " + boleto.NossoNumero, texto);
            Assert.Contains("Vencimento: 10/04/2026", texto);
            Assert.Contains("Valor do documento: R$ 200,00", texto);
            Assert.Contains("Sacado: Cliente Exemplo S/A", texto);
            File.Delete(arquivo);
        }

        [Fact]
        public void VincularLancamento_BoletoEncontradoPeloLancamento()
        {
            var boleto = Salvo(ContaBoleto(), DateTime.Today.AddDays(10));
            var lancamentoId = Vincular(boleto);

            Boleto achado;
            bool encontrado;
            // The linked entry leads back to the boleto, and the link is reported both as existing
            // and as an active boleto.
            Assert.True(Boleto.ObterPorLancamentoId(lancamentoId, out achado, out encontrado).Sucesso);
            Assert.True(encontrado);
            Assert.Equal(boleto.Id, achado.Id);
            Assert.True(LancamentoBoletoViewListInfo.VerificaSeTemBoletoGeradoEAtivo(lancamentoId));
            bool existe;
            LancamentoBoletoViewListInfo.VerificarSeExisteVinculoEntreLancamentoEBoleto(lancamentoId, boleto.Id, out existe);
            Assert.True(existe);

            LancamentoBoleto repetido;
            LancamentoBoleto.TryNew(out repetido);
            repetido.LancamentoId = lancamentoId;
            repetido.BoletoId = boleto.Id;
            // Linking the same pair again is refused, and a boleto with links cannot be deleted.
            Assert.Equal("Falha ao salvar: Este lançamento já está vinculado a este boleto.", LancamentoBoleto.TrySave(ref repetido).Descricao);
            Assert.Equal("Falha ao excluir: O boleto não pode ser excluído: há lançamentos vinculados a ele.", Boleto.TryDelete(boleto.Id).Descricao);

            // After the write-off the lookup still succeeds but sets encontrado to false, so a
            // caller must check the flag and not only Sucesso.
            Boleto.BaixarBoleto(boleto.Id, "Cancelado");
            Assert.True(Boleto.ObterPorLancamentoId(lancamentoId, out achado, out encontrado).Sucesso);
            Assert.False(encontrado);
        }
    
        [Fact]
        public void RegistrarOcorrencia_ListaPorBoletoPesquisaEProcessadaNoRetorno()
        {
            var boleto = Salvo(ContaBoleto(), DateTime.Today.AddDays(10));
            BoletoOcorrencia ocorrencia;
            Assert.True(BoletoOcorrencia.TryNew(out ocorrencia).Sucesso);
            ocorrencia.BoletoId = boleto.Id;
            ocorrencia.DataHora = DateTime.Now;
            ocorrencia.OcorrenciaCodigo = "02";
            ocorrencia.OcorrenciaDescricao = "ENTRADA CONFIRMADA";
            ocorrencia.ArquivoRetornoNome = "CB010101.RET";
            ocorrencia.Tarifa = 1.5m;
            Assert.True(BoletoOcorrencia.TrySave(ref ocorrencia).Sucesso);
            BoletoOcorrencia lida;
            // Read back with the extra true argument, the occurrence keeps its 1.5 fee.
            Assert.True(BoletoOcorrencia.TryGet(ocorrencia.Id, out lida, true).Sucesso);
            Assert.Equal(1.5m, lida.Tarifa);

            Assert.Equal("CB010101.RET", Assert.Single(boleto.ObterOcorrencias()).ArquivoRetornoNome);
            BoletoOcorrenciaViewListInfo ocorrencias;
            // This lookup matches boleto, file name and an integer: 2 finds the saved "02"
            // occurrence, while 6 finds none.
            Assert.True(BoletoOcorrenciaViewListInfo.TryGetPorOcorrenciaProcessada(boleto.Id, "CB010101.RET", 2, out ocorrencias).Sucesso);
            Assert.Equal("02", Assert.Single(ocorrencias).OcorrenciaCodigo);
            BoletoOcorrenciaViewListInfo.TryGetPorOcorrenciaProcessada(boleto.Id, "CB010101.RET", 6, out ocorrencias);
            Assert.Empty(ocorrencias);
            var pesquisa = BoletoOcorrenciaPesquisa.New();
            pesquisa.BoletoId = boleto.Id;
            // GenericFilter "02" together with the boleto Id finds the single occurrence when
            // ordered by DataHora.
            pesquisa.GenericFilter = "02";
            Assert.Single(BoletoOcorrenciaViewListInfo.Get(pesquisa.GetFilter(), "DataHora"));

            // A boleto with occurrences cannot be deleted. After the occurrence is removed, a new
            // occurrence pointing at a random boleto Id is refused on save.
            Assert.Equal("Falha ao excluir: O boleto não pode ser excluído: há ocorrências registradas para ele.", Boleto.TryDelete(boleto.Id).Descricao);
            Assert.True(BoletoOcorrencia.TryDelete(ocorrencia.Id).Sucesso);
            ocorrencia = BoletoOcorrencia.New();
            ocorrencia.BoletoId = Guid.NewGuid();
            ocorrencia.OcorrenciaCodigo = "01";
            ocorrencia.OcorrenciaDescricao = "REMESSA";
            Assert.Equal("Falha ao salvar: O boleto informado na ocorrência não existe.", BoletoOcorrencia.TrySave(ref ocorrencia).Descricao);
        }
    }
}
