using System;
using System.Linq;
using System.Security.Principal;
using Csla;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.Lancamentos.RetornaPagamentos;
using FinanceiroLibrary.RetornaPagamentos;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class RetornoBoletoTests : Banco
    {
        private static void Papeis(params Guid[] contas)
        {
            ApplicationContext.User = new GenericPrincipal(new GenericIdentity("teste"), contas.Select(id => Conta.STR_ContaGet + "_" + id).ToArray());
        }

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

            Papeis(capital.Id);
            Assert.Empty(RetornaPagamentoViewListInfo.Get(filtro));
        }
    }
}
