/*
 * Tests for bank reconciliation. Each test saves rules and entries for its own management group
 * and builds a one-day statement from transaction lines. It loads the statement and the account's
 * non-deleted entries into a Conciliacao, then runs automatic or manual matching. It checks which
 * lines end up matched, what the saved entries hold afterwards, and that the same lines loaded
 * again are found already matched. NovaConciliacao only sees entries saved before it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using FinanceiroLibrary.ConciliacaoBancaria;
using FinanceiroLibrary.Lancamentos;
using OfxLibrary.Entities;
using PrincipalLibrary.Security;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    /// <summary>Reconciling a bank statement with the entries of an account, by the rules of the user's management group.</summary>
    public class ConciliacaoTests : Banco
    {
        /// <summary>
        /// Posting day of every statement line. Entries saved a few days earlier still match, and a
        /// matched entry's date is moved to this day.
        /// </summary>
        private static readonly DateTime Dia = new DateTime(2026, 3, 5);
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own group and the rules
        /// one test saves never reach another.
        /// </summary>
        private readonly Guid _grupo = ConciliacaoRegrasTests.NovoGrupo();
        private readonly Guid _contaId = ContaTests.Salva(Unico("Banco ")).Id;

        public ConciliacaoTests()
        {
            // The current user carries the test's group, so reconciliations built later in the
            // test run under that group.
            ApplicationContext.User = new Principal(new UserIdentity("teste") { GrupoGerencialId = _grupo });
        }

        private static Transaction Linha(string fitId, string memo, TransactionType tipo, decimal valor)
        {
            // CheckNum reuses the FitID, so lines differ only by id, memo, type and amount.
            return new Transaction { FitID = fitId, DatePosted = Dia, Memo = memo, Type = tipo, TransactionAmount = valor, CheckNum = fitId };
        }

        private Conciliacao NovaConciliacao(params Transaction[] linhas)
        {
            // Start and end are the same day, so the statement spans only Dia.
            var extrato = new Extract { DateStart = Dia, DateEnd = Dia };
            extrato.BankInfo.BankID = "341";
            extrato.BankInfo.AccountID = "12345-6";
            foreach (var linha in linhas) extrato.Transactions.Add(linha);
            var conciliacao = new Conciliacao(UnidadeId, _contaId);
            // Statement lines are loaded first, and the test stops here if the statement is
            // refused.
            Assert.True(conciliacao.AdicionarLancamentosExtrato(extrato).Sucesso);
            List<Lancamento> lancamentos;
            // Only the account's entries with Excluido = 0 are offered for matching; the ? takes
            // _contaId.
            Assert.True(Lancamento.TrySelect(out lancamentos, "ContaControleId = ? AND Excluido = 0", _contaId).Sucesso);
            conciliacao.AdicionarLancamentosFinanceiro(lancamentos);
            return conciliacao;
        }

        [Fact]
        public void ConciliarExtrato_RegraAgrupamentoECriacaoSalvamEReencontramPeloHash()
        {
            // Creates a revenue plan that only the creation rule below uses.
            var plano = CentroCustoPlanoContaTests.PlanoSalvo(Unico("8."), "R", Guid.Empty, 0);
            // Match rule: an entry pairs with a line of equal description.
            ConciliacaoRegrasTests.RegraSalva(_grupo, "Mesma descrição", "", "Lancamento.Descricao == Extrato.Descricao", false);
            // Grouping condition: statement lines described "TARIFA BANCARIA" are merged into one
            // item.
            ConciliacaoRegrasTests.CondicaoSalva(_grupo, "Tarifas", "TARIFA BANCARIA");
            // Creation rule: a line starting with RENDIMENTO gets a new entry on plano.
            ConciliacaoRegrasTests.CriacaoSalva(_grupo, "Rendimentos", "Extrato.Descricao.StartsWith(\"RENDIMENTO\")", plano.Id, Guid.Empty);
            var aluguel = LancamentoTests.Salvo(_contaId, LancamentoTipoEnum.Debito, 1000m, "ALUGUEL", Dia.AddDays(-2));
            // The fee entry is 15, which equals neither fee line alone but matches their merged
            // item, 10 + 5.
            var tarifa = LancamentoTests.Salvo(_contaId, LancamentoTipoEnum.Debito, 15m, "TARIFA BANCARIA", Dia.AddDays(-1));
            var linhas = new[]
            {
                Linha("1", "ALUGUEL", TransactionType.DEBIT, 1000m),
                Linha("2", "TARIFA BANCARIA", TransactionType.DEBIT, 10m),
                Linha("3", "TARIFA BANCARIA", TransactionType.DEBIT, 5m),
                Linha("4", "RENDIMENTO POUPANCA", TransactionType.CREDIT, 7.5m)
            };

            var conciliacao = NovaConciliacao(linhas);
            Assert.Equal("341", conciliacao.ExtratoIdentificacaoBanco);
            // The two fee lines became one item: Valor 10 + 5 = 15, with both transactions kept in
            // TransacoesAgrupadas.
            var tarifas = conciliacao.LancamentosExtrato.Single(e => e.Descricao == "TARIFA BANCARIA");
            Assert.Equal(15m, tarifas.Valor);
            Assert.Equal(2, tarifas.TransacoesAgrupadas.Count);

            // Only lines with an entry are matched: the rent line and the merged fees. The yield
            // line has no entry yet.
            Assert.True(conciliacao.ExecutarConciliacaoAutomatica().Sucesso);
            Assert.Equal(new[] { "ALUGUEL", "TARIFA BANCARIA" }, conciliacao.LancamentosExtratoConciliados.Select(e => e.Descricao));
            // Creation handles what is left. The yield line gets a new entry, the open list
            // empties, and three items are matched.
            Assert.True(conciliacao.CriarLancamentos().Sucesso);
            Assert.Empty(conciliacao.LancamentosExtrato);
            Assert.Equal(3, conciliacao.LancamentosExtratoConciliados.Count);

            var aluguelSalvo = Lancamento.Get(aluguel.Id);
            // Matching moves the entry's date from two days earlier to the statement day and
            // stores the line's hash. For the merged fees, the item's own TransacaoHash is stored.
            Assert.Equal(Dia, aluguelSalvo.Data);
            Assert.Equal(linhas[0].Hash, aluguelSalvo.ConciliacaoTransacaoHash);
            Assert.Equal(tarifas.TransacaoHash, Lancamento.Get(tarifa.Id).ConciliacaoTransacaoHash);
            // Ordem 3 is the yield line. Its created entry takes the rule's plan, the amount 7.5,
            // and Credito from the CREDIT line.
            var criado = Lancamento.Get(conciliacao.LancamentosExtratoConciliados.Single(e => e.Ordem == 3).LancamentosConciliados.Single().Id);
            Assert.Equal(plano.Id, criado.PlanoContaId);
            Assert.Equal(7.5m, criado.Valor);
            Assert.Equal(LancamentoTipoEnum.Credito, criado.LancamentoTipo);

            var novamente = NovaConciliacao(linhas);
            // A new reconciliation of the same lines finds all three by their stored hashes and
            // empties both open lists.
            Assert.True(novamente.LocalizarItensConciliadosPreviamente());
            Assert.Empty(novamente.LancamentosExtrato);
            Assert.Empty(novamente.LancamentosFinanceiro);
            Assert.Equal(3, novamente.LancamentosExtratoConciliados.Count);
        }

        [Fact]
        public void ConciliacaoManual_ValorPrevistoAbsorveDiferencaEDesconcilia()
        {
            var previsto = LancamentoTests.Salvo(_contaId, LancamentoTipoEnum.Debito, 100m, "ENERGIA", Dia.AddDays(-3));
            previsto.ValorPrevisto = true;
            Assert.True(previsto.TrySave().Sucesso);
            // The memo differs and the amounts are 120 against 100, so the pair is matched by
            // hand.
            var conciliacao = NovaConciliacao(Linha("9", "CONTA DE LUZ", TransactionType.DEBIT, 120m));
            var linha = conciliacao.LancamentosExtrato.Single();

            // Matching an entry flagged ValorPrevisto overwrites its gross value with the line's
            // 120, clears the flag and moves its date to Dia.
            Assert.True(conciliacao.ConciliarItemExtrato(linha, conciliacao.LancamentosFinanceiro.Single()));
            var salvo = Lancamento.Get(previsto.Id);
            Assert.Equal(120m, salvo.ValorBruto);
            Assert.False(salvo.ValorPrevisto);
            Assert.Equal(Dia, salvo.Data);

            // Unmatching puts the same item object back among the open lines and the entry back
            // into LancamentosFinanceiro.
            conciliacao.DesconciliarItem(linha);
            Assert.Same(linha, conciliacao.LancamentosExtrato.Single());
            Assert.Empty(conciliacao.LancamentosExtratoConciliados);
            Assert.Single(conciliacao.LancamentosFinanceiro);
        }

        [Fact]
        public void ConciliacaoAutomatica_RegraQueAgrupaLancamentosERegraInvalida()
        {
            // The line condition and entry condition combined with the final true let one line of
            // 100 match two PARCELA entries, 60 + 40.
            ConciliacaoRegrasTests.RegraSalva(_grupo, "Parcelas", "Extrato.Descricao == \"PAGTO FORNECEDOR\"", "Lancamento.Descricao.StartsWith(\"PARCELA\")", true);
            var primeira = LancamentoTests.Salvo(_contaId, LancamentoTipoEnum.Debito, 60m, "PARCELA 1", Dia);
            var segunda = LancamentoTests.Salvo(_contaId, LancamentoTipoEnum.Debito, 40m, "PARCELA 2", Dia);
            var conciliacao = NovaConciliacao(Linha("7", "PAGTO FORNECEDOR", TransactionType.DEBIT, 100m));

            Assert.True(conciliacao.ExecutarConciliacaoAutomatica().Sucesso);
            Assert.Equal(new[] { primeira.Id, segunda.Id }.OrderBy(i => i),
                conciliacao.LancamentosExtratoConciliados.Single().LancamentosConciliados.Select(l => l.Id).OrderBy(i => i));

            // This rule refers to a member the entry does not have. Automatic matching then fails
            // with a message naming the rule.
            ConciliacaoRegrasTests.RegraSalva(_grupo, "Quebrada", "", "Lancamento.NaoExiste == 1", false);
            var mensagem = NovaConciliacao(Linha("8", "OUTRO", TransactionType.DEBIT, 1m)).ExecutarConciliacaoAutomatica();
            Assert.False(mensagem.Sucesso);
            Assert.Contains("Falha ao interpretar a regra \"Quebrada\"", mensagem.Descricao);
        }

        [Fact]
        public void ConciliacaoAutomatica_RegraComOuSoConciliaOMesmoTipo()
        {
            // The first alternative ignores the line, yet only the CREDIT line "DEP" is matched to
            // the credit entry, not the DEBIT line of the same 50.
            ConciliacaoRegrasTests.RegraSalva(_grupo, "Ou", "", "Lancamento.Descricao == \"DEPOSITO\" || Lancamento.Descricao == Extrato.Descricao", false);
            LancamentoTests.Salvo(_contaId, LancamentoTipoEnum.Credito, 50m, "DEPOSITO", Dia);
            var conciliacao = NovaConciliacao(Linha("5", "PAGTO", TransactionType.DEBIT, 50m), Linha("6", "DEP", TransactionType.CREDIT, 50m));

            Assert.True(conciliacao.ExecutarConciliacaoAutomatica().Sucesso);
            Assert.Equal("DEP", conciliacao.LancamentosExtratoConciliados.Single().Descricao);
        }
    }
}
