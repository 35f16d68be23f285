/*
 * Drives boleto billing through the library and BoletoNet: tests build remittance files for
 * accounts with their own nosso número range, overwrite fixed columns to turn remittance details
 * into bank return lines, store those as return files, parse them with BoletoNet's CNAB 400 or 240
 * reader and feed each detail to Boleto's processing methods. Those methods report through a set
 * of ref accumulators (alert, already-processed and duplicate text, counters, a short-payment list
 * and a tariff dictionary), which a test declares once and reads after all its calls. Other tests
 * cover remittance numbering from a folder's contents, entries of one client without an active
 * boleto, and which payment entries show for the roles Papeis puts in ApplicationContext.User.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using BoletoNet;
using Csla;
using FinanceiroLibrary.Boletos;
using FinanceiroLibrary.Boletos.Arquivos;
using FinanceiroLibrary.Boletos.Ocorrencias;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Contas.ContasCobranca;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.Lancamentos.RetornaComBoletos;
using FinanceiroLibrary.Lancamentos.RetornaPagamentos;
using FinanceiroLibrary.RetornaPagamentos;
using OtimizaCoreSF;
using Xunit;
using Boleto = FinanceiroLibrary.Boletos.Boleto;

namespace FinanceiroLibrary.Tests
{
    public class RetornoBoletoTests : Banco
    {
        /// <summary>
        /// Replaces the CSLA user with a principal whose roles are Conta.STR_ContaGet joined by "_"
        /// to each given account id; each call drops the roles set by the one before, and the last
        /// test shows lists follow these roles.
        /// </summary>
        private static void Papeis(params Guid[] contas)
        {
            ApplicationContext.User = new GenericPrincipal(new GenericIdentity("teste"), contas.Select(id => Conta.STR_ContaGet + "_" + id).ToArray());
        }

        /// <summary>
        /// A boleto account of its own nosso número range; the Caixa's has 17 digits, starting with 14 for the carteira RG.
        /// </summary>
        private static Conta ContaBoleto(int banco, int cnab, string carteira = "09")
        {
            // Next(1, 90000) gives 1 to 89,999, so the block starts at a multiple of 1000 from
            // 1,000 to 89,999,000 and spans 1000 numbers; for bank 104 it sits on top of 14
            // followed by fifteen zeros, e.g. Next = 5 gives 14000000000005000 to
            // 14000000000005999.
            long inicio = (banco == 104 ? 14000000000000000L : 0L) + new Random().Next(1, 90000) * 1000L;
            return BoletoTests.ContaBoleto(banco, cnab, inicio, inicio + 999, carteira);
        }

        private static string[] Remessa(Conta conta, TipoArquivo tipo, params Boleto[] itens)
        {
            // All boletos gather into one BoletoNet collection under the fixed name CB000000.REM,
            // which later appears as the occurrence's remittance file name.
            var boletos = new BoletoNet.Boletos();
            foreach (var item in itens)
            {
                var mensagem = Boleto.AcumularBoletosDaRemessa(conta, boletos, item, "CB000000.REM", UnidadeId);
                Assert.True(mensagem.Sucesso, mensagem.Descricao);
            }
            var arquivo = new MemoryStream();
            // Numbered one past the account's last stored remittance number; the first test stores
            // that number itself afterwards through SalvarNumeroRemessa.
            Assert.True(Boleto.GerarArquivoRemessa(boletos, conta.CodigoConvenio, conta.ObterUltimoNumeroRemessa() + 1, arquivo, tipo), Boleto.MensagemBoleto);
            // Decoded as ASCII and split on CRLF with empty pieces dropped, so a trailing line
            // break adds no empty line; index 0 is the header and the last index the trailer.
            return Encoding.ASCII.GetString(arquivo.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>Writes a value over the line from the column (1-based) of the stand-in's layout.</summary>
        private static string Campo(string linha, int coluna, string valor)
        {
            // Keeps the line's length: it removes as many characters as the value has, starting at
            // coluna - 1, and inserts the value there; coluna 53 with "06" replaces indices 52 and
            // 53.
            return linha.Remove(coluna - 1, valor.Length).Insert(coluna - 1, valor);
        }

        /// <summary>A remittance detail turned into the bank's answer: occurrence, motive, dates, value paid and fee.</summary>
        private static string Resposta(string linha, string ocorrencia, string motivo, decimal pago, decimal tarifa)
        {
            // Occurrence at column 53 and the motive padded to ten characters at 133; both date
            // fields, at 143 and 149, get today as ddMMyy.
            linha = Campo(Campo(linha, 53, ocorrencia), 133, motivo.PadRight(10));
            linha = Campo(Campo(linha, 143, DateTime.Today.ToString("ddMMyy")), 149, DateTime.Today.ToString("ddMMyy"));
            // Money is written in cents, zero-padded to 13 digits: 2.5m becomes 250 and then
            // 0000000000250; the cast to long drops any fraction of a cent.
            return Campo(Campo(linha, 155, ((long)(pago * 100)).ToString("D13")), 181, ((long)(tarifa * 100)).ToString("D13"));
        }

        /// <summary>
        /// Stores the lines joined by CRLF as a return-type file on the account; its ArquivoStream
        /// is what the CNAB 400 reader parses, and its NomeArquivo is what a rejection's occurrence
        /// records.
        /// </summary>
        private static BoletoArquivo ArquivoRetorno(Conta conta, string[] linhas)
        {
            BoletoArquivo arquivo;
            Mensagem mensagem;
            Assert.True(BoletoArquivo.TryNew(out arquivo, out mensagem));
            arquivo.ContaCapitalId = conta.Id;
            arquivo.NomeArquivo = Unico("CB") + ".RET";
            arquivo.Tipo = BoletoTipoArquivoListValue.GetValue(TipoArquivoEnum.Retorno);
            arquivo.Usuario = "teste";
            arquivo.Arquivo = string.Join("\r\n", linhas);
            // The guard covers a null mensagem, which the assertion message would otherwise
            // dereference.
            Assert.True(BoletoArquivo.TrySave(ref arquivo, out mensagem), mensagem == null ? "" : mensagem.Descricao);
            return arquivo;
        }

        /// <summary>
        /// Registers on the account a unit charge for an occurrence code and motive pair; the first
        /// test shows how these combine with the fee written in the return line.
        /// </summary>
        private static void Tarifa(Conta conta, string ocorrencia, string motivo, decimal valorUnitario)
        {
            ContaCobranca tarifa;
            Mensagem mensagem;
            Assert.True(ContaCobranca.TryNew(out tarifa, out mensagem));
            tarifa.ContaId = conta.Id;
            tarifa.OcorrenciaCodigo = ocorrencia;
            tarifa.MotivoCodigo = motivo;
            tarifa.Descricao = "Tarifa " + ocorrencia;
            tarifa.ValorUnitario = valorUnitario;
            Assert.True(ContaCobranca.TrySave(ref tarifa, out mensagem), mensagem.Descricao);
        }

        /// <summary>
        /// Two boletos of one account go out in a CNAB 400 remittance; the return pays one
        /// (occurrence 06, 200 paid, 2.50 fee) and rejects the other (03, motive 08). A second
        /// account shares the nosso número range, so its boleto gets the same number, and its own
        /// return must pay its own boleto. Tariffs go automatically to a payment account under a
        /// description pattern.
        /// </summary>
        [Fact]
        public void RemessaERetornoCnab400_PagoBaixaOLancamentoRejeitadoRegistraOcorrenciaETarifasLancadas()
        {
            var pagamento = ContaTests.Salva(Unico("Tarifas "), ContaTipoEnum.Pagamento);
            var conta = ContaBoleto(237, 400);
            // Automatic tariff launching is switched on, with entries going to the payment account
            // and descriptions built from this pattern, whose {DescricaoTarifa} part is left for
            // the library to fill.
            conta.LancarTarifaAutomaticamente = true;
            conta.ContaPagamentoEstornoId = pagamento.Id;
            conta.DescricaoPadraoTarifa = Unico("TARIFA ") + " {DescricaoTarifa}";
            Assert.True(Conta.TrySave(ref conta).Sucesso);
            // Worked result: the paid line's fee of 2.50 is what gets launched, not this 9; the
            // rejected line carries no fee, and the 1.10 of the 03/08 tariff is launched for it.
            Tarifa(conta, "06", "", 9m);
            Tarifa(conta, "03", "08", 1.1m);
            var pago = BoletoTests.Salvo(conta, DateTime.Today.AddDays(10));
            var rejeitado = BoletoTests.Salvo(conta, DateTime.Today.AddDays(10));
            // BoletoTests.Vincular links each boleto to an entry; only the paid boleto's entry id
            // is kept, to check its confirmation later.
            var lancamentoId = BoletoTests.Vincular(pago);
            BoletoTests.Vincular(rejeitado);
            // Same range as conta, so the first number issued here equals pago's, as the next
            // assertion checks.
            var outra = BoletoTests.ContaBoleto(237, 400, conta.InicioNossoNumero, conta.FimNossoNumero);
            var mesmoNumero = BoletoTests.Salvo(outra, DateTime.Today.AddDays(10));
            Assert.Equal(pago.NossoNumero, mesmoNumero.NossoNumero);
            BoletoTests.Vincular(mesmoNumero);

            var linhas = Remessa(conta, TipoArquivo.CNAB400, pago, rejeitado);
            // Record types: header 0, two details 1 and trailer 9, each line exactly 400
            // characters.
            Assert.Equal(new[] { '0', '1', '1', '9' }, linhas.Select(l => l[0]));
            Assert.All(linhas, l => Assert.Equal(400, l.Length));
            Assert.Contains(pago.NumeroDocumento.ToUpperInvariant(), linhas[1]);
            // Storing the number is a step apart from generating the file, while generating does
            // mark the boletos, as RemessaGerada shows.
            var numero = conta.ObterUltimoNumeroRemessa() + 1;
            conta.SalvarNumeroRemessa(numero);
            Assert.Equal(numero, conta.ObterUltimoNumeroRemessa());
            Assert.True(Boleto.Get(pago.Id).RemessaGerada);

            // From column 2 the header reads "2RETORNO", turning the remittance header into a
            // return header.
            linhas[0] = Campo(linhas[0], 2, "2RETORNO");
            linhas[1] = Resposta(linhas[1], "06", "", 200m, 2.5m);
            linhas[2] = Resposta(linhas[2], "03", "08", 0m, 0m);
            var arquivo = ArquivoRetorno(conta, linhas);
            var banco = new BoletoNet.Banco(237);
            var retorno = new ArquivoRetornoCNAB400();
            retorno.LerArquivoRetorno(banco, arquivo.ArquivoStream);

            // These accumulators last for the whole file; each detail call adds to them by ref,
            // and the same set carries on into the second account's return below.
            string alertas = "", jaProcessadas = "", duplicados = "";
            int processados = 0, pagos = 0, registrados = 0, semRegistro = 0;
            var valorInferior = new StringBuilder();
            var tarifas = new Dictionary<string, TarifaBoleto>();
            foreach (var detalhe in retorno.ListaDetalhe)
                Boleto.ProcessarRetornoCNAB400(banco, detalhe, conta, ref alertas, ref jaProcessadas, ref duplicados, ref processados, ref pagos,
                    ref registrados, ref semRegistro, ref valorInferior, ref tarifas, "retorno", arquivo);
            Assert.Equal("", alertas);
            // 2 processed and 1 paid: the rejection counts as processed but not paid, and with
            // valorInferior empty nothing follows the two counts.
            Assert.Equal("Número de boletos processados: 2 \n Número de boletos pagos: 1", Boleto.MontarMensagemFinalDoRetorno(pagos, processados, valorInferior));
            // Tariffs gathered into the dictionary by the detail calls are launched only by this
            // separate call, with the return file's name and today's date.
            var mensagem = Boleto.LancarTarifaBoleto(arquivo.NomeArquivo, DateTime.Today, conta, tarifas);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);

            var lido = Boleto.Get(pago.Id);
            Assert.True(lido.Pago);
            Assert.Equal(200m, lido.ValorPago);
            Assert.Equal(DateTime.Today, lido.PagoData);
            var lancamento = Lancamento.Get(lancamentoId);
            Assert.True(lancamento.Confirmado);
            // Payment confirms the linked entry and sets the boleto account as its destination.
            Assert.Equal(conta.Id, lancamento.ContaCapitalDestinoId);
            Assert.True(Boleto.Get(rejeitado.Id).EntradaRejeitada);
            // The rejection leaves exactly one occurrence, naming the return file it came from.
            var ocorrencia = Assert.Single(Boleto.Get(rejeitado.Id).ObterOcorrencias());
            Assert.Equal("03", ocorrencia.OcorrenciaCodigo);
            Assert.Equal(arquivo.NomeArquivo, ocorrencia.ArquivoRetornoNome);

            // The other account's return pays its own boleto of the same nosso número.
            var daOutra = Remessa(outra, TipoArquivo.CNAB400, mesmoNumero);
            daOutra[0] = Campo(daOutra[0], 2, "2RETORNO");
            daOutra[1] = Resposta(daOutra[1], "06", "", 200m, 0m);
            var arquivoDaOutra = ArquivoRetorno(outra, daOutra);
            retorno = new ArquivoRetornoCNAB400();
            retorno.LerArquivoRetorno(banco, arquivoDaOutra.ArquivoStream);
            // Same accumulators: the second account's file must add neither an alert nor an
            // already-processed note, even though pago, with the same nosso número, was paid
            // already.
            Boleto.ProcessarRetornoCNAB400(banco, retorno.ListaDetalhe.Single(), outra, ref alertas, ref jaProcessadas, ref duplicados, ref processados, ref pagos,
                ref registrados, ref semRegistro, ref valorInferior, ref tarifas, "retorno", arquivoDaOutra);
            Assert.Equal("", alertas + jaProcessadas);
            Assert.True(Boleto.Get(mesmoNumero.Id).Pago);

            // Only the payment account is in the roles when its payment list is queried.
            Papeis(pagamento.Id);
            var pesquisa = RetornaPagamentoPesquisa.New();
            pesquisa.ContaControleId = pagamento.Id;
            // Each tariff is launched a day after the one before, on a working day: the payment's first, then the rejection's.
            Assert.Equal(new[] { Tuple.Create(1.1m, Boleto.CalcularDiaUtil(DateTime.Today.AddDays(2))), Tuple.Create(2.5m, Boleto.CalcularDiaUtil(DateTime.Today.AddDays(1))) },
                RetornaPagamentoViewListInfo.Get(pesquisa.GetFilter(), "Valor").Select(t => Tuple.Create(t.Valor, (DateTime)t.Data)));
        }

        /// <summary>
        /// The first file pays two boletos, with 200 and with 150; the second repeats only the
        /// first detail, so that boleto is paid twice. The duplicate and the short payment are then
        /// found through the link views and through entry search filters.
        /// </summary>
        [Fact]
        public void RetornoCnab400_PagoDuasVezesEPagoAMenorNaPesquisaDeLancamentos()
        {
            var conta = ContaBoleto(237, 400);
            var duplicado = BoletoTests.Salvo(conta, DateTime.Today.AddDays(10));
            var inferior = BoletoTests.Salvo(conta, DateTime.Today.AddDays(10));
            var lancamentoDuplicado = BoletoTests.Vincular(duplicado);
            var lancamentoInferior = BoletoTests.Vincular(inferior);
            var linhas = Remessa(conta, TipoArquivo.CNAB400, duplicado, inferior);
            linhas[0] = Campo(linhas[0], 2, "2RETORNO");
            linhas[1] = Resposta(linhas[1], "06", "", 200m, 0m);
            linhas[2] = Resposta(linhas[2], "06", "", 150m, 0m);

            string alertas = "", jaProcessadas = "", duplicados = "";
            int processados = 0, pagos = 0, registrados = 0, semRegistro = 0;
            var valorInferior = new StringBuilder();
            var tarifas = new Dictionary<string, TarifaBoleto>();
            var banco = new BoletoNet.Banco(237);
            // The second array keeps indices 0, 1 and 3, header, first detail and trailer,
            // dropping the 150 detail so only the 200 payment repeats.
            foreach (var retornadas in new[] { linhas, linhas.Take(2).Concat(linhas.Skip(3)).ToArray() })
            {
                var arquivo = ArquivoRetorno(conta, retornadas);
                var retorno = new ArquivoRetornoCNAB400();
                retorno.LerArquivoRetorno(banco, arquivo.ArquivoStream);
                foreach (var detalhe in retorno.ListaDetalhe)
                    Boleto.ProcessarRetornoCNAB400(banco, detalhe, conta, ref alertas, ref jaProcessadas, ref duplicados, ref processados, ref pagos,
                        ref registrados, ref semRegistro, ref valorInferior, ref tarifas, "retorno", arquivo);
            }
            Assert.Equal("", alertas);
            // Each list entry ends with ", "; duplicates are named by NumeroDocumento, while the
            // CNAB 240 test's already-processed list uses NossoNumero.
            Assert.Equal(duplicado.NumeroDocumento + ", ", duplicados);
            Assert.Equal(inferior.NumeroDocumento + ", ", valorInferior.ToString());

            LancamentosBoleto.LancamentoBoletoViewListInfo vinculos;
            Assert.True(LancamentosBoleto.LancamentoBoletoViewListInfo.GetByBoletoId(duplicado.Id, out vinculos).Sucesso);
            // The duplicate payment is flagged on the boleto's single link; the credit lookup
            // finds nothing for that boleto, while the short-paid boleto still resolves to its own
            // entry.
            Assert.True(vinculos.Single().PagamentoDuplicado);
            Assert.True(LancamentosBoleto.LancamentoBoletoViewListInfo.GetByTipoLancamentoCredito(duplicado.Id, out vinculos).Sucesso);
            Assert.Empty(vinculos);
            Assert.True(LancamentosBoleto.LancamentoBoletoViewListInfo.GetByTipoLancamentoCredito(inferior.Id, out vinculos).Sucesso);
            Assert.Equal(lancamentoInferior, vinculos.Single().LancamentoId);

            var pesquisa = LancamentoPesquisa.New();
            pesquisa.ContaControleId = conta.Id;
            pesquisa.PagamentoDuplicado = "1";
            // Search values are strings: "1" for a flag and a dotted decimal for the paid value.
            pesquisa.BoletoValorPago = "200.00";
            Assert.Equal(lancamentoDuplicado, LancamentoViewListInfo.Get(pesquisa.GetFilter(), true).Single().Id);
            pesquisa = LancamentoPesquisa.New();
            pesquisa.ContaControleId = conta.Id;
            pesquisa.PagamentoValorInferior = "1";
            Assert.Equal(lancamentoInferior, LancamentoViewListInfo.Get(pesquisa.GetFilter(), true).Single().Id);
        }

        /// <summary>
        /// A bank 104 account with carteira RG uses CNAB 240. Occurrence 02 with nothing paid and a
        /// 1.00 fee registers the boleto; processing the same file twice registers it once and
        /// lists its nosso número as already processed. A header with another agency is then
        /// refused with an alert.
        /// </summary>
        [Fact]
        public void RetornoCnab240_EntradaConfirmadaUmaVezEContaDeOutraAgenciaRecusada()
        {
            var conta = ContaBoleto(104, 240, "RG");
            var boleto = BoletoTests.Novo(conta, DateTime.Today.AddDays(10));
            boleto.DiasBaixaDevolucao = 30;
            Assert.True(Boleto.TrySave(ref boleto).Sucesso);
            BoletoTests.Vincular(boleto);
            var linhas = Remessa(conta, TipoArquivo.CNAB240, boleto);
            Assert.All(linhas, l => Assert.Equal(240, l.Length));
            // Same helper on a 240-character line: occurrence 02, nothing paid and a 1.00 fee.
            linhas[1] = Resposta(linhas[1], "02", "", 0m, 1m);
            var arquivo = ArquivoRetorno(conta, linhas);
            var banco = new BoletoNet.Banco(104);

            string alertas = "", jaProcessadas = "", duplicados = "";
            int processados = 0, pagos = 0, registrados = 0, semRegistro = 0;
            var valorInferior = new StringBuilder();
            var tarifas = new Dictionary<string, TarifaBoleto>();
            for (var vez = 0; vez < 2; vez++)
            {
                var retorno = new ArquivoRetornoCNAB240();
                // Each pass parses a fresh stream built from the lines; the CNAB 240 processing
                // takes the reader itself as well as its detail.
                retorno.LerArquivoRetorno(banco, new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\r\n", linhas))));
                Boleto.ProcessarRetornoCNAB240(banco, retorno.ListaDetalhes.Single(), conta, ref alertas, ref jaProcessadas, ref duplicados, ref processados,
                    ref pagos, ref registrados, ref semRegistro, ref valorInferior, ref tarifas, "retorno", arquivo, retorno);
            }
            Assert.Equal("", alertas);
            Assert.Equal(boleto.NossoNumero + ", ", jaProcessadas);
            Assert.Equal(1, registrados);
            Assert.True(Boleto.Get(boleto.Id).Registrado);
            // The tariff key is occurrence and motive joined by a dash, so 02 with an empty motive
            // gives "02-"; its total stays 1.00 although the detail was seen twice.
            Assert.Equal(1m, tarifas["02-"].ValorTotal);

            // The header gets "9999 " at column 111, and the processing then reports that the
            // file's agency and account are not the boleto account's.
            linhas[0] = Campo(linhas[0], 111, "9999 ");
            var outraAgencia = new ArquivoRetornoCNAB240();
            outraAgencia.LerArquivoRetorno(banco, new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\r\n", linhas))));
            Boleto.ProcessarRetornoCNAB240(banco, outraAgencia.ListaDetalhes.Single(), conta, ref alertas, ref jaProcessadas, ref duplicados, ref processados,
                ref pagos, ref registrados, ref semRegistro, ref valorInferior, ref tarifas, "retorno", arquivo, outraAgencia);
            Assert.Contains("A agência e a conta do arquivo de retorno não são as da conta do boleto.", alertas);
        }

        /// <summary>
        /// A boleto cancelled before any remittance goes out carrying the bank's baixa code and
        /// records a remittance occurrence. Remittance names are then numbered from a folder's
        /// contents: "CB", ddMM and a two-digit sequence, and for bank 748 the cedente code,
        /// ObterMesConformeSicredi's month code and the day, with .CRM first and .RM2 second.
        /// </summary>
        [Fact]
        public void Remessa_BoletoBaixadoVaiComABaixaEArquivosNumeradosPelaPasta()
        {
            var conta = ContaBoleto(237, 400);
            var boleto = BoletoTests.Salvo(conta, DateTime.Today.AddDays(10));
            Assert.True(Boleto.BaixarBoleto(boleto.Id, "Cancelado").Sucesso);
            var linhas = Remessa(conta, TipoArquivo.CNAB400, boleto);
            var baixa = BoletoInstrucoes.ObterOcorrenciaPorBanco(conta, InstrucaoTipoEnum.Baixa);
            // Substring(52, 3) is columns 53 to 55, trimmed so that a shorter code compares equal.
            Assert.Equal(baixa, linhas[1].Substring(52, 3).Trim());
            var ocorrencia = Assert.Single(Boleto.Get(boleto.Id).ObterOcorrencias());
            Assert.Equal("CB000000.REM", BoletoOcorrencia.Get(ocorrencia.Id).ArquivoRemessaNome);

            var pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Unico("remessas"))).FullName;
            // An empty folder gives 00; one file for today with sequence 00 moves it to 01.
            Assert.Equal("00", Boleto.ProximoNumeroRemessa(pasta));
            File.WriteAllText(Path.Combine(pasta, "CB" + DateTime.Today.ToString("ddMM") + "00.rem"), "");
            Assert.Equal("01", Boleto.ProximoNumeroRemessa(pasta));

            var sicredi = ContaBoleto(748, 400);
            sicredi.CodigoCedente = "12345";
            var prefixo = "12345" + Boleto.ObterMesConformeSicredi(DateTime.Today) + DateTime.Today.ToString("dd");
            int numero;
            Assert.Equal(prefixo + ".CRM", Boleto.ProximoArquivoRemessaSicredi(pasta, out numero, sicredi));
            File.WriteAllText(Path.Combine(pasta, prefixo + ".CRM"), "");
            Assert.Equal(prefixo + ".RM2", Boleto.ProximoArquivoRemessaSicredi(pasta, out numero, sicredi));
            // The out number follows the extension: .RM2 comes with 2.
            Assert.Equal(2, numero);
            // conta is a bank 237 account; Assert.Throws matches the exact type, so the Sicredi
            // naming must throw a plain Exception for it, not a subclass.
            Assert.Throws<Exception>(() => Boleto.ProximoArquivoRemessaSicredi(pasta, out numero, conta));
        }

        /// <summary>
        /// Three credit entries of one contact and boleto account: one without a boleto, one linked
        /// to an active boleto and one linked to a boleto cancelled afterwards. Both lookups return
        /// the two without an active boleto, while the count by destination covers all three.
        /// </summary>
        [Fact]
        public void LancamentosComBoletos_DoMesmoClienteSemBoletoAtivo()
        {
            var recebimento = ContaTests.Salva(Unico("Recebimento "), ContaTipoEnum.Recebimento);
            var conta = ContaBoleto(237, 400);
            Papeis(recebimento.Id);
            // Each call saves a new credit on the receiving account, then sets contact and
            // destination, saves again and returns the id.
            Func<Guid> lancamento = () =>
            {
                var novo = LancamentoTests.Salvo(recebimento.Id, LancamentoTipoEnum.Credito, 200m, Unico("Mensalidade "), DateTime.Today);
                novo.ContatoId = ContatoId;
                novo.ContaControleDestinoId = conta.Id;
                Assert.True(novo.TrySave().Sucesso);
                return novo.Id;
            };
            var semBoleto = lancamento();
            var ativo = BoletoTests.Salvo(conta, DateTime.Today.AddDays(10));
            var comBoletoAtivo = Vincular(ativo, lancamento());
            var baixado = BoletoTests.Salvo(conta, DateTime.Today.AddDays(10));
            var comBoletoBaixado = Vincular(baixado, lancamento());
            // Cancelled after linking, so the link stays while the boleto is no longer active.
            Boleto.BaixarBoleto(baixado.Id, "Cancelado");

            List<Guid> ids;
            // Neither lookup fixes an order, so both sides are sorted before comparing.
            Assert.True(RetornaComBoletosViewListInfo.RetornarListaLancamentosParaMesmoClienteNaData(Guid.Empty, ContatoId, conta.Id, DateTime.Today, out ids).Sucesso);
            Assert.Equal(new[] { semBoleto, comBoletoBaixado }.OrderBy(i => i), ids.OrderBy(i => i));
            Assert.True(RetornaComBoletosViewListInfo.RetornarListaLancamentosParaMesmoCliente(comBoletoAtivo, ContatoId, conta.Id, UnidadeId, out ids).Sucesso);
            Assert.Equal(new[] { semBoleto, comBoletoBaixado }.OrderBy(i => i), ids.OrderBy(i => i));
            var filtro = "ContaControleDestinoId = '" + conta.Id + "'";
            Assert.Equal(3, RetornaComBoletosViewListInfo.GetCount(filtro));
            Assert.Equal(ativo.Id, RetornaComBoletosViewListInfo.GetById(comBoletoAtivo).Single().BoletoId);
        }

        /// <summary>
        /// Saves a link from an existing entry to a boleto and hands the entry id back, so it can
        /// wrap the lancamento call.
        /// </summary>
        private static Guid Vincular(Boleto boleto, Guid lancamentoId)
        {
            var vinculo = LancamentosBoleto.LancamentoBoleto.New();
            vinculo.LancamentoId = lancamentoId;
            vinculo.BoletoId = boleto.Id;
            Assert.True(LancamentosBoleto.LancamentoBoleto.TrySave(ref vinculo).Sucesso);
            return lancamentoId;
        }

        /// <summary>
        /// A debit on a payment account and an equal one on a plain account share a description;
        /// with roles on both only the payment account's debit shows, and with a role on the plain
        /// account alone none does.
        /// </summary>
        [Fact]
        public void PagamentosARetornar_LancamentosDasContasDePagamentoQueOUsuarioVe()
        {
            var pagamento = ContaTests.Salva(Unico("Pagamento "), ContaTipoEnum.Pagamento);
            var capital = ContaTests.Salva(Unico("Capital "));
            var descricao = Unico("Fornecedor ");
            var debito = LancamentoTests.Salvo(pagamento.Id, LancamentoTipoEnum.Debito, 80m, descricao);
            LancamentoTests.Salvo(capital.Id, LancamentoTipoEnum.Debito, 80m, descricao);
            Papeis(pagamento.Id, capital.Id);

            var pesquisa = RetornaPagamentoPesquisa.New();
            pesquisa.Descricao = descricao;
            pesquisa.LancamentoTipo = "D";
            var filtro = pesquisa.GetFilter();
            var item = RetornaPagamentoViewListInfo.Get(filtro, "Data").Single();
            Assert.Equal(debito.Id, item.Id);
            Assert.Equal(80m, item.Valor);
            Assert.Equal(GrupoId, item.GrupoGerencialId);
            Assert.Equal(1, RetornaPagamentoViewListInfo.GetCount(filtro));

            // Dropping the payment account's role empties the same filter's result.
            Papeis(capital.Id);
            Assert.Empty(RetornaPagamentoViewListInfo.Get(filtro));
        }
    }
}
