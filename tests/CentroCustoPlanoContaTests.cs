/*
 * Tests the cost center and chart of accounts registers against the database. CentroSalvo and
 * PlanoSalvo create and save one node under a given parent and level, and the tests use them to
 * check saving, lookup, edits, searches, deletion and the validation rules. The tree tests show
 * what OrdenarGrupo and the unlinking methods change: sibling order, parent and level.
 */
using System;
using FinanceiroLibrary.CentrosCustos;
using FinanceiroLibrary.PlanosContas;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class CentroCustoPlanoContaTests : Banco
    {
        /// <summary>
        /// Saves a cost center with a unique code; pass Guid.Empty and level 0 for a root, or the
        /// parent's Id and its level plus one.
        /// </summary>
        public static CentroCusto CentroSalvo(string nome, Guid parentId, int nivel)
        {
            CentroCusto centro;
            Assert.True(CentroCusto.TryNew(out centro).Sucesso);
            centro.Nome = nome;
            centro.Codigo = Unico("C");
            centro.ParentId = parentId;
            centro.Nivel = nivel;
            var mensagem = CentroCusto.TrySave(ref centro);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return centro;
        }

        /// <summary>
        /// The code is taken as given so the tests can build child codes such as root plus ".1"; a
        /// repeated code fails the save assertion.
        /// </summary>
        public static PlanoConta PlanoSalvo(string codigo, string tipo, Guid parentId, int nivel)
        {
            PlanoConta plano;
            Assert.True(PlanoConta.TryNew(out plano).Sucesso);
            plano.Codigo = codigo;
            plano.Nome = "Plano " + codigo;
            plano.ContaTipo = tipo;
            plano.ParentId = parentId;
            plano.Nivel = nivel;
            var mensagem = PlanoConta.TrySave(ref plano);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return plano;
        }

        [Fact]
        public void RegistrarCentroCusto_SalvaObtemAlteraPesquisaEExclui()
        {
            var centro = CentroSalvo(Unico("Centro "), Guid.Empty, 0);
            CentroCusto lido;
            Assert.True(CentroCusto.TryGet(centro.Id, out lido).Sucesso);
            Assert.Equal(centro.Codigo, lido.Codigo);
            lido.Descricao = "Alterado";
            Assert.True(CentroCusto.TrySave(ref lido).Sucesso);
            Assert.Equal("Alterado", CentroCusto.Get(centro.Id).Descricao);
            Assert.Equal(centro.Nome, CentroCusto.ObterNome(centro.Id));

            var pesquisa = CentroCustoPesquisa.New();
            pesquisa.GenericFilter = centro.Codigo;
            pesquisa.Ativo = "1";
            // The search object's filter is used as a raw SQL WHERE clause, and a unique code with
            // Ativo "1" must match exactly one row.
            Assert.Equal(1L, Sql("SELECT count(*) FROM Financeiro_CentrosCustos WHERE " + pesquisa.GetFilter()));

            Assert.True(CentroCusto.TryDelete(centro.Id).Sucesso);
            Assert.False(CentroCusto.TryGet(centro.Id, out lido).Sucesso);
            Guid usado;
            // A cost center used by a contract cannot be deleted.
            ItemServicoVinculadoTests.ContratoComCentro(out usado);
            Assert.Equal("Falha ao excluir: O centro de custo não pode ser excluído: há contratos vinculados a ele.", CentroCusto.TryDelete(usado).Descricao);
            // Asking for the name of a deleted cost center gives an empty string.
            Assert.Equal("", CentroCusto.ObterNome(centro.Id));
        }

        [Fact]
        public void RegrasDoCentroCusto_NomeECodigoObrigatorios()
        {
            CentroCusto centro;
            CentroCusto.TryNew(out centro);
            Assert.False(centro.IsValid);
            centro.Nome = "N";
            // With the name set, a 21-character code leaves exactly one broken rule, while a
            // one-character code is valid.
            centro.Codigo = new string('9', 21);
            Assert.Single(centro.BrokenRulesCollection);
            centro.Codigo = "9";
            Assert.True(centro.IsValid);
        }

        [Fact]
        public void ArvoreDeCentrosCustos_OrdenaGrupoEDesvincula()
        {
            var raiz = CentroSalvo(Unico("Raiz "), Guid.Empty, 0);
            var b = CentroSalvo("B", raiz.Id, 1);
            var a = CentroSalvo("A", raiz.Id, 1);
            var neto = CentroSalvo("Neto", b.Id, 2);

            // B was saved before A, yet ordering by Nome gives A position 1 and B position 2.
            CentroCusto.OrdenarGrupo(raiz.Id, "Nome");
            Assert.Equal(1, CentroCusto.Get(a.Id).Ordem);
            Assert.Equal(2, CentroCusto.Get(b.Id).Ordem);

            // Unlinking moves B to the root (level 0) and lifts its child Neto from level 2 to
            // level 1.
            CentroCusto.DesvincularCentroCusto(b.Id);
            Assert.Equal(Guid.Empty, CentroCusto.Get(b.Id).ParentId);
            Assert.Equal(0, CentroCusto.Get(b.Id).Nivel);
            Assert.Equal(1, CentroCusto.Get(neto.Id).Nivel);
        }

        [Fact]
        public void RegistrarPlanoConta_SalvaObtemPesquisaOrdenaEExclui()
        {
            var raiz = PlanoSalvo(Unico("P"), "R", Guid.Empty, 0);
            var filho = PlanoSalvo(raiz.Codigo + ".2", "Receita", raiz.Id, 1);
            var outro = PlanoSalvo(raiz.Codigo + ".1", "R", raiz.Id, 1);

            PlanoConta lido;
            Assert.True(PlanoConta.TryGet(filho.Id, out lido).Sucesso);
            Assert.Equal(PlanoContaTipoEnum.Receita, lido.ContaTipoEnum);
            // A level-1 account is shown indented by four spaces before the code and name.
            Assert.Equal("    " + filho.Codigo + " - Plano " + filho.Codigo, lido.CodigoENomeFormatado);
            lido.Descricao = "Alterado";
            Assert.True(PlanoConta.TrySave(ref lido).Sucesso);
            Assert.Equal("Plano " + filho.Codigo, PlanoConta.ObterNome(filho.Id));

            var pesquisa = PlanoContaPesquisa.New();
            pesquisa.Codigo = raiz.Codigo;
            pesquisa.ContaTipo = "R";
            // Filtering on type "R" counts all three accounts, including the one saved with
            // "Receita".
            Assert.Equal(3, PlanoContaViewListInfo.Get(pesquisa.GetFilter()).Count);

            PlanoConta.OrdenarGrupo(raiz.Id, "Codigo");
            Assert.Equal(1, PlanoConta.Get(outro.Id).Ordem);
            PlanoConta.DesvincularPlanoConta(filho.Id);
            Assert.Equal(Guid.Empty, PlanoConta.Get(filho.Id).ParentId);

            Assert.True(PlanoConta.TryDelete(outro.Id).Sucesso);
            Assert.False(PlanoConta.TryGet(outro.Id, out lido).Sucesso);
        }

        [Fact]
        public void CodigoRepetidoDoPlanoConta_ERecusado()
        {
            var existente = PlanoSalvo(Unico("D"), "D", Guid.Empty, 0);
            PlanoConta repetido;
            PlanoConta.TryNew(out repetido);
            repetido.Nome = "Repetido";
            repetido.Codigo = existente.Codigo;
            // The duplicate code is reported as a broken rule before any save.
            Assert.Contains("este código já existe", repetido.BrokenRulesCollection.ToString());
            Assert.False(PlanoConta.TrySave(ref repetido).Sucesso);

            var mesmo = PlanoConta.Get(existente.Id);
            mesmo.Nome = "Outro nome";
            // An existing account that keeps its own code stays valid, so the duplicate check
            // leaves the record itself out.
            Assert.True(mesmo.IsValid);
        }
    }
}
