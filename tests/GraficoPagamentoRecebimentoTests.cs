/*
 * Checks the payments-and-receipts chart. Two accounts get entries inside and outside one month,
 * and the matrix must give one point per date with entries, each holding the running balance and
 * that date's payment and receipt amounts. The fact also covers an open-ended period and a user
 * who may not see the unit.
 */
using System;
using System.Linq;
using System.Security.Principal;
using Csla;
using FinanceiroLibrary.Graficos.GraficoPagamentoRecebimento;
using FinanceiroLibrary.Lancamentos;
using Xunit;
using static FinanceiroLibrary.Tests.LancamentoTests;

namespace FinanceiroLibrary.Tests
{
    public class GraficoPagamentoRecebimentoTests : Banco
    {
        public GraficoPagamentoRecebimentoTests() : base("Principal_UnidadeOrganizacionalGet_" + UnidadeId) { }

        [Fact]
        public void ObterMatriz_DaOSaldoAcumuladoDosPagamentosERecebimentos()
        {
            var conta = ContaTests.Salva(Unico("Caixa ")).Id;
            var outra = ContaTests.Salva(Unico("Banco ")).Id;
            Salvo(conta, LancamentoTipoEnum.Debito, 30m, "Compra", new DateTime(2026, 3, 2));
            Salvo(outra, LancamentoTipoEnum.Credito, 100m, "Venda", new DateTime(2026, 3, 3));
            Salvo(conta, LancamentoTipoEnum.Credito, 40m, "Fora do período", new DateTime(2026, 4, 1));
            // The two account ids are passed as a single string joined by ','.
            var contas = conta + "','" + outra;

            var pontos = GraficoPagamentoRecebimentoDados.Get().ObterMatriz(new DateTime(2026, 3, 1), new DateTime(2026, 3, 31), contas, UnidadeId);
            // On day 2 the debit of 30 gives -30, and on day 3 the credit of 100 brings the
            // running balance to 70. The payment and receipt columns show only each day's own
            // amount.
            Assert.Equal(new[] { -30m, 70m }, pontos.Select(p => p.EixoY));
            Assert.Equal(new[] { -30m, 0m }, pontos.Select(p => p.EixoYPagamento));
            Assert.Equal(new[] { 0m, 100m }, pontos.Select(p => p.EixoYRecebimento));
            Assert.Equal("02/03", pontos[0].DataString);

            // Without a final date the period has no end; a unit the user may not see is left out.
            Assert.Equal(110m, GraficoPagamentoRecebimentoDados.Get().ObterMatriz(new DateTime(2026, 3, 1), null, contas, UnidadeId).Last().EixoY);
            ApplicationContext.User = new GenericPrincipal(new GenericIdentity("teste"), new string[0]);
            Assert.Empty(GraficoPagamentoRecebimentoDados.Get().ObterMatriz(new DateTime(2026, 3, 1), null, contas, UnidadeId));
        }
    }
}
