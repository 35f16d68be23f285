/*
 * Checks how account lists, lookups and combo sources filter by unit, group, type, activity and
 * the current user's roles. NovaUnidade inserts a new management group with one unit by raw SQL,
 * so each test only sees the accounts it creates there. Papeis replaces the CSLA
 * ApplicationContext.User with a principal holding the given role names. Each role is built as a
 * permission prefix, an underscore and an account Id. Roles are always set before the queries they
 * are meant to affect.
 */
using System;
using System.Linq;
using System.Security.Principal;
using Csla;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Lancamentos;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class ContaListaTests : Banco
    {
        /// <summary>A management group with one unit of its own, so that a test sees only its accounts.</summary>
        public static Tuple<Guid, Guid> NovaUnidade()
        {
            Guid grupo = Guid.NewGuid(), unidade = Guid.NewGuid();
            Sql("INSERT INTO Principal_GruposGerenciais (Id, Nome) VALUES (@p0, 'Grupo')", grupo);
            Sql("INSERT INTO Principal_UnidadesOrganizacionais (Id, GrupoGerencialId, NomeRazaoSocial, NomeFantasia) VALUES (@p0, @p1, 'Filial Ltda', 'Filial')", unidade, grupo);
            return Tuple.Create(grupo, unidade);
        }

        private static void Papeis(params string[] papeis)
        {
            // Called with no arguments, this leaves a user named teste with no roles.
            ApplicationContext.User = new GenericPrincipal(new GenericIdentity("teste"), papeis);
        }

        [Fact]
        public void ListaDeContas_FiltraPorPapelPaginaETotaliza()
        {
            // Three accounts go into the new unit, two active and one inactive recebimento
            // account, each with one entry.
            var unidade = NovaUnidade();
            var capital = ContaTests.Salva("Capital", ContaTipoEnum.Capital, unidade.Item2);
            var pagamento = ContaTests.Salva("Pagamento", ContaTipoEnum.Pagamento, unidade.Item2);
            var inativa = ContaTests.Salva("Recebimento", ContaTipoEnum.Recebimento, unidade.Item2, false);
            ContaTests.Lancamento(capital.Id, "C", 100m, DateTime.Today);
            ContaTests.Lancamento(pagamento.Id, "D", 40m, DateTime.Today);
            ContaTests.Lancamento(inativa.Id, "C", 7m, DateTime.Today);
            // The user may see all three accounts but may move only capital.
            Papeis(Conta.STR_ContaGet + "_" + capital.Id, Conta.STR_ContaGet + "_" + pagamento.Id, Conta.STR_ContaGet + "_" + inativa.Id,
                Conta.STR_ContaMovimentacao + "_" + capital.Id);

            var pesquisa = ContaPesquisa.New();
            pesquisa.ContaTipo = "ND";
            pesquisa.UnidadeOrganizacionalIdList.Add(unidade.Item2.ToString());
            var filtro = pesquisa.GetFilter();

            // With the last argument false, all three visible accounts come back; with true, only
            // the one the user may move. Once the other roles are dropped, only capital remains.
            Assert.Equal(3, ContaViewListInfo.Get(filtro, "ContaNome", false).Count);
            Assert.Equal(capital.Id, ContaViewListInfo.Get(filtro, "ContaNome", true).Single().Id);
            Papeis(Conta.STR_ContaGet + "_" + capital.Id);
            Assert.Equal(capital.Id, ContaViewListInfo.Get(filtro, "ContaNome", false).Single().Id);

            // This overload returns all three accounts, but the totals count two records. The 100
            // credit minus the 40 debit gives 60, and the inactive account's 7 is left out of the
            // recebimento total.
            var todas = ContaViewListInfo.Get(filtro, true);
            Assert.Equal(3, todas.Count);
            Assert.Equal(2, todas.Totalizadores.NumeroRegistros);
            Assert.Equal(60m, todas.Totalizadores.ValorTotal);
            Assert.Equal(100m, todas.Totalizadores.TotalContasCapital);
            Assert.Equal(-40m, todas.Totalizadores.TotalContasPagamento);
            Assert.Equal(0m, todas.Totalizadores.TotalContasRecebimento);

            Papeis(Conta.STR_ContaGet + "_" + pagamento.Id, Conta.STR_ContaGet + "_" + inativa.Id);
            // Ordered by ContaNome the accounts are Capital, Pagamento, Recebimento. Arguments 2
            // and 3 return the last two, while TotalRowCount and GetCount still report all 3.
            var pagina = ContaViewListInfo.Get(filtro, "ContaNome", 2, 3);
            Assert.Equal(new[] { "Pagamento", "Recebimento" }, pagina.Select(c => c.ContaNome));
            Assert.Equal(3, pagina.TotalRowCount);
            Assert.Equal(3, ContaViewListInfo.GetCount(filtro));
            Assert.Equal(pagamento.Id, ContaViewListInfo.GetById(pagamento.Id).Single().Id);

            // Type P narrows the search to the payment account.
            pesquisa.ContaTipo = "P";
            Assert.Equal(pagamento.Id, ContaViewListInfo.Get(pesquisa.GetFilter(), true).Single().Id);

            // With no roles and the final true argument, the same page still comes back, and
            // TryGetById resolves the P filter to the payment account.
            Papeis();
            Assert.Equal(new[] { "Pagamento", "Recebimento" }, ContaViewListInfo.Get(filtro, "ContaNome", 2, 3, true).Select(c => c.ContaNome));
            Guid id;
            Assert.True(ContaViewListInfo.TryGetById(pesquisa.GetFilter(), out id).Sucesso);
            Assert.Equal(pagamento.Id, id);
        }

        [Fact]
        public void ConsultaDoGrupo_PorNomeUnidadeETipo()
        {
            var unidade = NovaUnidade();
            var nome = Unico("Caixa ");
            var caixa = ContaTests.Salva(nome, ContaTipoEnum.Capital, unidade.Item2);
            var inativa = ContaTests.Salva(nome + " antigo", ContaTipoEnum.Capital, unidade.Item2, false);
            var pagamento = ContaTests.Salva(nome + " pagamentos", ContaTipoEnum.Pagamento, unidade.Item2);
            // This account is created without the new unit, so it falls outside the group being
            // queried.
            ContaTests.Salva(nome + " de outro grupo");

            // An account that the user may not see is left out, unless the caller may see them all.
            Assert.Empty(ContaConsultaViewListInfo.GetByFiltroContaNome(Guid.Empty, unidade.Item2, unidade.Item1, ContaTipoEnum.Capital, nome, false));
            Assert.Equal(caixa.Id, ContaConsultaViewListInfo.GetByFiltroContaNome(Guid.Empty, unidade.Item2, unidade.Item1, ContaTipoEnum.Capital, nome, true).Single().Id);
            Papeis(new[] { caixa, inativa, pagamento }.Select(c => Conta.STR_ContaGet + "_" + c.Id).ToArray());
            // With roles on all three, the Capital filter by name returns only the active caixa,
            // with the unit's trade name and type code CA.
            var achadas = ContaConsultaViewListInfo.GetByFiltroContaNome(Guid.Empty, unidade.Item2, unidade.Item1, ContaTipoEnum.Capital, nome, false);
            Assert.Equal(caixa.Id, achadas.Single().Id);
            Assert.Equal("Filial", achadas[0].UnidadeOrganizacionalNomeFantasia);
            Assert.Equal("CA", achadas[0].ContaTipoCodigo);
            // The current account is kept though inactive; the other group's account stays out.
            achadas = ContaConsultaViewListInfo.GetByFiltroContaNome(inativa.Id, Guid.Empty, unidade.Item1, ContaTipoEnum.Capital, nome, false);
            Assert.Equal(new[] { caixa.Id, inativa.Id }, achadas.Select(c => c.Id));

            // The unit lookup counts all three of its accounts, the inactive one included. The
            // default Capital account is caixa, and there is none for Cobranca.
            Assert.Equal(3, ContaConsultaViewListInfo.GetByUnidadeOrganizacional(unidade.Item2, unidade.Item1).Count);
            Assert.Equal(pagamento.Id, ContaConsultaViewListInfo.GetByUnidadeETipoConta(unidade.Item2, unidade.Item1, ContaTipoEnum.Pagamento, true).Single().Id);
            Assert.Equal(caixa.Id, ContaConsultaViewListInfo.RetornarContaIdPadrao(unidade.Item1, unidade.Item2, ContaTipoEnum.Capital).Id);
            Assert.Null(ContaConsultaViewListInfo.RetornarContaIdPadrao(unidade.Item1, unidade.Item2, ContaTipoEnum.Cobranca));

            // Setting Nivel to 1 prefixes the name with four spaces in query results.
            var filha = Conta.Get(pagamento.Id);
            filha.Nivel = 1;
            Conta.TrySave(ref filha);
            Assert.Equal("    " + nome + " pagamentos", ContaConsultaViewListInfo.GetById(pagamento.Id, unidade.Item1).Single().ContaNome);
        }

        [Fact]
        public void Combos_TiposEContas()
        {
            // ND heads the full list under the given label. Credit allows CA, CO and R, and debit
            // allows CA and P. An unknown code such as X maps to ND.
            Assert.Equal(new[] { "ND", "CA", "CO", "P", "R" }, ContaTipoListValue.Get("Todos").Select(i => i.Key));
            Assert.Equal("Todos", ContaTipoListValue.Get("Todos")[0].Value);
            Assert.Equal(new[] { "CA", "CO", "R" }, ContaTipoListValue.Get(LancamentoTipoEnum.Credito).Select(i => i.Key));
            Assert.Equal(new[] { "CA", "P" }, ContaTipoListValue.Get(LancamentoTipoEnum.Debito).Select(i => i.Key));
            Assert.Equal("CO", ContaTipoListValue.GetCodigo(ContaTipoEnum.Cobranca));
            Assert.Equal("Pagamento", ContaTipoListValue.GetValor(ContaTipoEnum.Pagamento));
            Assert.Equal(ContaTipoEnum.Recebimento, ContaTipoListValue.GetEnum("R"));
            Assert.Equal(ContaTipoEnum.ND, ContaTipoListValue.GetEnum("X"));
            Assert.Equal(new[] { 240, 400 }, ContaCnabListValue.Get().Select(i => i.Key));

            var unidade = NovaUnidade();
            var capital = ContaTests.Salva("Capital", ContaTipoEnum.Capital, unidade.Item2);
            var filha = ContaTests.Salva("Filha", ContaTipoEnum.Pagamento, unidade.Item2);
            var inativa = ContaTests.Salva("Inativa", ContaTipoEnum.Capital, unidade.Item2, false);
            filha.Nivel = 1;
            Conta.TrySave(ref filha);

            // With the final argument false, only the unit's active capital account appears.
            Assert.Equal(new[] { capital.Id }, ContaListValue.Get(ContaTipoEnum.Capital, unidade.Item2, unidade.Item1, false).Select(i => i.Key));
            // A leading label adds an entry keyed Guid.Empty, and passing inativa as the current
            // account keeps it in the list.
            Assert.Equal(new[] { Guid.Empty, capital.Id, inativa.Id },
                ContaListValue.Get("(atual)", inativa.Id, ContaTipoEnum.Capital, Guid.Empty, unidade.Item1, false).Select(i => i.Key));
            // With ContaTipoEnum.NULL and no unit, the group's active accounts come back by name,
            // with the level-1 account indented.
            Assert.Equal(new[] { "Capital", "    Filha" }, ContaListValue.Get(ContaTipoEnum.NULL, Guid.Empty, unidade.Item1, false).Select(i => i.Value));

            // For a movement or an entry, only the accounts the user may see or move, of units the user may see.
            Papeis("Principal_UnidadeOrganizacionalGet_" + unidade.Item2, Conta.STR_ContaMovimentacao + "_" + filha.Id);
            // The list holds the placeholder plus filha, the only account the user may move.
            Assert.Equal(new[] { Guid.Empty, filha.Id }, ContaListValue.Get("Selecione", unidade.Item1, true).Select(i => i.Key));
            // Without the unit role, TryGet returns a single entry.
            Papeis(Conta.STR_ContaMovimentacao + "_" + filha.Id);
            ContaListValue lista;
            Assert.True(ContaListValue.TryGet("Selecione", out lista, unidade.Item1, true).Sucesso);
            Assert.Single(lista);
        }
    }
}
