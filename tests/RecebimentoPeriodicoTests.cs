/*
 * Exercises the periodic receivable model against the library's storage. Salvo builds one with
 * competence "MA", the base class's ContatoId and a due day, then saves it, and the tests read it
 * back, check and edit the due day, launch a credit from a list row for a chosen month, and
 * search, total and bulk-edit several. Each test saves its own account through ContaTests.Salva
 * and passes names through Unico, and the Single() calls on description or id filters expect
 * exactly that test's rows. Launching takes a row read through RecebimentoPeriodicoViewListInfo
 * rather than the model, so that row has to be read after the last save it must reflect.
 */
using System;
using System.Linq;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Contas.RecebimentosPeriodicos;
using FinanceiroLibrary.Lancamentos;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class RecebimentoPeriodicoTests : Banco
    {
        /// <summary>
        /// Fills every field the tests rely on; the due day is 10 unless given, and the same
        /// account can serve as both control and destination.
        /// </summary>
        public static RecebimentoPeriodico Salvo(string descricao, Conta conta, Conta destino, decimal valor, int dia = 10)
        {
            RecebimentoPeriodico recebimento;
            Assert.True(RecebimentoPeriodico.TryNew(out recebimento).Sucesso);
            recebimento.Competencia = "MA";
            recebimento.ContaControleId = conta.Id;
            recebimento.ContaControleDestinoId = destino.Id;
            recebimento.Descricao = descricao;
            recebimento.ContatoId = ContatoId;
            recebimento.VencimentoDia = dia;
            recebimento.ValorBruto = valor;
            // Passed by ref because TrySave can hand back another instance; the returned one
            // carries the saved Id, and the assertion shows the save's own description when it is
            // refused.
            var mensagem = RecebimentoPeriodico.TrySave(ref recebimento);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return recebimento;
        }

        /// <summary>
        /// The read model exposes joined names for the account and contact, and Valor matches the
        /// saved ValorBruto of 300; after deletion the model can't be read and a launch from the
        /// older row fails.
        /// </summary>
        [Fact]
        public void RegistrarRecebimentoPeriodico_SalvaObtemAlteraEExclui()
        {
            var conta = ContaTests.Salva(Unico("Receber "));
            var recebimento = Salvo("Mensalidade", conta, conta, 300m);

            RecebimentoPeriodico lido;
            Assert.True(RecebimentoPeriodico.TryGet(recebimento.Id, out lido).Sucesso);
            Assert.Equal(300m, lido.Valor);
            Assert.Equal(conta.ContaNome, lido.ContaNome);
            // This expected name belongs to the record behind the base class's ContatoId, so the
            // test depends on that fixture.
            Assert.Equal("Cliente Exemplo S/A", lido.ContatoNome);
            lido.VencimentoDia = 31;
            // Setting 31 doesn't throw; the rule shows up in BrokenRulesCollection, and the 30 set
            // next is the value that gets saved.
            Assert.Contains("Vencimento deve estar entre 1 e 30", lido.BrokenRulesCollection.ToString());
            lido.VencimentoDia = 30;
            Assert.True(RecebimentoPeriodico.TrySave(ref lido).Sucesso);
            Assert.Equal(30, RecebimentoPeriodico.Get(recebimento.Id).VencimentoDia);

            // Read while the model still exists; the filter is a preformatted string, and Single()
            // asserts exactly one row.
            var item = RecebimentoPeriodicoViewListInfo.Get(string.Format("Id = '{0}'", recebimento.Id), "").Single();
            Assert.True(RecebimentoPeriodico.TryDelete(recebimento.Id).Sucesso);
            Assert.False(RecebimentoPeriodico.TryGet(recebimento.Id, out lido).Sucesso);
            // Launched from a list read before the deletion: the model can't be marked, so no credit is kept.
            Assert.False(RecebimentoPeriodico.LancarParaRecebimento(2026, 3, item).Sucesso);
            // Checks that the failed launch left no entry on the account, not only that it
            // reported failure.
            Assert.Empty(LancamentoViewListInfo.Get(string.Format("ContaControleId = '{0}'", conta.Id), true));
        }

        /// <summary>
        /// Cases traced: "MA" launched in month 3 gives competence 2026-02-28, the last day of the
        /// previous month, and reference 2026/02; "ML" gives 2026-03-31 and 2026/03, the launch
        /// month itself; "MA" with due day 30 in February gives date 2026-02-28, so a day past the
        /// month's end falls on its last day, and competence 2026-01-31.
        /// </summary>
        [Theory]
        [InlineData("MA", "2026-02-28", "2026/02")]
        [InlineData("ML", "2026-03-31", "2026/03")]
        [InlineData("MA", "2026-01-31", "2026/01", 30, 2, "2026-02-28")]
        public void LancarRecebimentoPeriodico_CriaOCreditoEMarcaOModelo(string competencia, string competenciaData, string referencia, int dia = 5, int mes = 3, string data = "2026-03-05")
        {
            var conta = ContaTests.Salva(Unico("Receber "));
            var descricao = Unico("Aluguel recebido ");
            var recebimento = Salvo(descricao, conta, conta, 900m, dia);
            // Competence is changed after Salvo's first save and saved again, so the launch sees
            // the theory's value instead of "MA".
            recebimento.Competencia = competencia;
            Assert.True(RecebimentoPeriodico.TrySave(ref recebimento).Sucesso);
            // The list row is read after that second save so it carries the updated competence.
            var item = RecebimentoPeriodicoViewListInfo.Get(string.Format("Id = '{0}'", recebimento.Id), "").Single();

            var mensagem = RecebimentoPeriodico.LancarParaRecebimento(2026, mes, item);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);

            // Found through the description from Unico; Single() fails whether the launch created
            // none or more than one entry.
            var lancamento = LancamentoViewListInfo.Get(string.Format("Descricao = '{0}'", descricao), true).Single();
            Assert.Equal(LancamentoTipoEnum.Credito, lancamento.LancamentoTipo);
            Assert.Equal(900m, lancamento.Valor);
            Assert.Equal(DateTime.Parse(competenciaData), lancamento.CompetenciaData);
            Assert.Equal(referencia, lancamento.Referencia);
            Assert.Equal(DateTime.Parse(data), lancamento.Data);
            // Launching also stamps the model; only the date part is compared with today.
            Assert.Equal(DateTime.Today, RecebimentoPeriodico.Get(recebimento.Id).UltimoLancamento.Date);
        }

        /// <summary>
        /// Two models share one description so the generic filter finds both: 100 + 150.50 totals
        /// 250.50. The bulk edit flags ValorBruto as differing but not VencimentoDia, which Salvo
        /// set to 10 on both, and saving all applies the new competence to each.
        /// </summary>
        [Fact]
        public void PesquisaListaTotaisEEdicaoMultipla()
        {
            var conta = ContaTests.Salva(Unico("Receber "));
            var descricao = Unico("Condomínio ");
            var ids = new[] { 100m, 150.50m }.Select(valor => Salvo(descricao, conta, conta, valor).Id).ToList();

            var pesquisa = RecebimentoPeriodicoPesquisa.New();
            pesquisa.GenericFilter = descricao;
            var lista = RecebimentoPeriodicoViewListInfo.Get(pesquisa.GetFilter(), "Valor");
            Assert.Equal(2, lista.Totalizadores.NumeroRegistros);
            Assert.Equal(250.50m, lista.Totalizadores.ValorTotal);
            Assert.Equal(conta.ContaNome, lista[0].ContaControleNome);
            // Takes no arguments; it is checked right after two models were saved with no launch
            // made from them.
            Assert.True(RecebimentoPeriodico.VerificarLancamentoPendente());

            var edicao = RecebimentoPeriodicoEdicaoMultipla.New(lista.ToList());
            Assert.True(edicao.ValorBrutoDiff);
            Assert.False(edicao.VencimentoDiaDiff);
            Assert.Equal(10, edicao.VencimentoDia);
            edicao.Competencia = "ML";
            var mensagem = edicao.SalvarTodos();
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            Assert.All(ids, id => Assert.Equal("ML", RecebimentoPeriodico.Get(id).Competencia));
            // ids keeps Salvo's order, so ids[0] is the 100 model; its unchanged ValorBruto shows
            // that saving all doesn't overwrite a field that differs across the selection.
            Assert.Equal(100m, RecebimentoPeriodico.Get(ids[0]).ValorBruto);
        }
    }
}
