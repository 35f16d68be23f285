/*
 * Tests the bank reconciliation registers: automatic rules, grouping conditions, entry-creation
 * rules and reconciliation parameters. Each test makes its own management group with NovoGrupo,
 * and the Salva helpers create active records in it, so the lists of active records by group hold
 * only what the test added. The tests cover save and read-back, active lists, searches,
 * duplication, deletion, names that must be unique within a group, and parameters that are read by
 * group.
 */
using System;
using System.Linq;
using FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoAutomaticaRegras;
using FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCondicoesAgrupamentos;
using FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCriacaoLancamentos;
using ParametrosConc = FinanceiroLibrary.ParametrosConciliacao.ParametrosConciliacao;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    /// <summary>The registers of the bank reconciliation: automatic rules, grouping conditions, entry-creation rules, parameters.</summary>
    public class ConciliacaoRegrasTests : Banco
    {
        /// <summary>A management group of the test's own, so that the lists of active rules hold only its rules.</summary>
        public static Guid NovoGrupo()
        {
            // The group row is inserted straight into the table, with only an Id and a fixed name.
            var grupo = Guid.NewGuid();
            Sql("INSERT INTO Principal_GruposGerenciais (Id, Nome) VALUES (@p0, 'Grupo Conciliação')", grupo);
            return grupo;
        }

        /// <summary>
        /// The conditions are stored as expression text; these tests only save and read them back.
        /// </summary>
        public static ConciliacaoAutomaticaRegra RegraSalva(Guid grupo, string nome, string condicaoExtrato, string condicaoLancamento, bool agrupar)
        {
            ConciliacaoAutomaticaRegra regra;
            Assert.True(ConciliacaoAutomaticaRegra.TryNew(grupo, out regra).Sucesso);
            regra.Nome = nome;
            regra.Ativo = true;
            regra.CondicaoExtrato = condicaoExtrato;
            regra.CondicaoLancamento = condicaoLancamento;
            regra.AgruparLancamentos = agrupar;
            var mensagem = ConciliacaoAutomaticaRegra.TrySave(ref regra);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return regra;
        }

        public static ConciliacaoCondicaoAgrupamento CondicaoSalva(Guid grupo, string nome, string condicaoExtrato)
        {
            ConciliacaoCondicaoAgrupamento condicao;
            Assert.True(ConciliacaoCondicaoAgrupamento.TryNew(grupo, out condicao).Sucesso);
            condicao.Nome = nome;
            condicao.Ativo = true;
            condicao.CondicaoExtrato = condicaoExtrato;
            var mensagem = ConciliacaoCondicaoAgrupamento.TrySave(ref condicao);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return condicao;
        }

        public static ConciliacaoCriacaoLancamento CriacaoSalva(Guid grupo, string nome, string condicaoExtrato, Guid planoContaId, Guid centroCustoId)
        {
            ConciliacaoCriacaoLancamento criacao;
            Assert.True(ConciliacaoCriacaoLancamento.TryNew(grupo, out criacao).Sucesso);
            criacao.Nome = nome;
            criacao.Ativo = true;
            criacao.CondicaoExtrato = condicaoExtrato;
            criacao.PlanoContaId = planoContaId;
            criacao.CentroCustoId = centroCustoId;
            var mensagem = ConciliacaoCriacaoLancamento.TrySave(ref criacao);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return criacao;
        }

        [Fact]
        public void RegistrarRegraAutomatica_SalvaListaAtivasEmOrdemPesquisaDuplicaEExclui()
        {
            var grupo = NovoGrupo();
            var primeira = RegraSalva(grupo, "Tarifas", "Extrato.Descricao.StartsWith(\"TARIFA\")", "Lancamento.Descricao == \"Tarifa\"", false);
            var segunda = RegraSalva(grupo, "Cheques", "", "Lancamento.ChequeNumero == Extrato.Operacao", false);
            // The rule is saved as active first and then deactivated with a second save.
            var inativa = RegraSalva(grupo, "Inativa", "", "true", false);
            inativa.Ativo = false;
            Assert.True(ConciliacaoAutomaticaRegra.TrySave(ref inativa).Sucesso);

            ConciliacaoAutomaticaRegra lida;
            Assert.True(ConciliacaoAutomaticaRegra.TryGet(segunda.Id, out lida).Sucesso);
            Assert.Equal("Lancamento.ChequeNumero == Extrato.Operacao", lida.CondicaoLancamento);

            ConciliacaoAutomaticaRegraViewListInfo ativas;
            Assert.True(ConciliacaoAutomaticaRegraViewListInfo.TryGetAtivosByGrupoGerencial(grupo, out ativas).Sucesso);
            // Only the two active rules are listed, Tarifas before Cheques.
            Assert.Equal(new[] { "Tarifas", "Cheques" }, ativas.Select(r => r.Nome));

            var pesquisa = ConciliacaoAutomaticaRegraPesquisa.New(grupo);
            pesquisa.Nome = "Cheq";
            // A partial name such as "Cheq" is enough to find the rule.
            Assert.Equal(segunda.Id, ConciliacaoAutomaticaRegraViewListInfo.Get(pesquisa.GetFilter()).Single().Id);

            var copia = primeira.Duplicar();
            Assert.True(ConciliacaoAutomaticaRegra.TrySave(ref copia).Sucesso);
            // The copy is a new record, and its name gets "Cópia de " put in front.
            Assert.Equal("Cópia de Tarifas", ConciliacaoAutomaticaRegra.Get(copia.Id).Nome);

            Assert.True(ConciliacaoAutomaticaRegra.TryDelete(copia.Id).Sucesso);
            // Delete only marks the loaded object; the row goes away on the following TrySave.
            lida.Delete();
            Assert.True(ConciliacaoAutomaticaRegra.TrySave(ref lida).Sucesso);
            Assert.False(ConciliacaoAutomaticaRegra.TryGet(segunda.Id, out lida).Sucesso);
            Assert.False(ConciliacaoAutomaticaRegra.TryGet(copia.Id, out lida).Sucesso);
        }

        [Fact]
        public void RegistrarCondicaoAgrupamento_SalvaListaAtivasPesquisaEExclui()
        {
            var grupo = NovoGrupo();
            var condicao = CondicaoSalva(grupo, "Tarifas do dia", "TARIFA BANCARIA");

            ConciliacaoCondicaoAgrupamentoViewListInfo ativas;
            Assert.True(ConciliacaoCondicaoAgrupamentoViewListInfo.TryGetAtivosByGrupoGerencial(grupo, out ativas).Sucesso);
            Assert.Equal("TARIFA BANCARIA", ativas.Single().CondicaoExtrato);

            var pesquisa = ConciliacaoCondicaoAgrupamentoPesquisa.New(grupo);
            // Part of the statement text such as "BANCARIA" finds the condition.
            pesquisa.CondicaoExtrato = "BANCARIA";
            Assert.Equal(condicao.Id, ConciliacaoCondicaoAgrupamentoViewListInfo.Get(pesquisa.GetFilter()).Single().Id);

            Assert.True(ConciliacaoCondicaoAgrupamento.TryDelete(condicao.Id).Sucesso);
            Assert.False(ConciliacaoCondicaoAgrupamento.TryGet(condicao.Id, out condicao).Sucesso);
        }

        [Fact]
        public void RegistrarCriacaoLancamento_SalvaComNomesListaAtivasPesquisaEExclui()
        {
            var grupo = NovoGrupo();
            var plano = CentroCustoPlanoContaTests.PlanoSalvo(Unico("9."), "D", Guid.Empty, 0);
            var centro = CentroCustoPlanoContaTests.CentroSalvo(Unico("Banco "), Guid.Empty, 0);
            var criacao = CriacaoSalva(grupo, "Tarifas", "Extrato.Descricao == \"TARIFA\"", plano.Id, centro.Id);

            ConciliacaoCriacaoLancamento lida;
            Assert.True(ConciliacaoCriacaoLancamento.TryGet(criacao.Id, out lida).Sucesso);
            // The read-back record carries the plan and cost-center names as well as their Ids.
            Assert.Equal(plano.Nome, lida.PlanoContaNome);
            Assert.Equal(centro.Nome, lida.CentroCustoNome);

            ConciliacaoCriacaoLancamentoViewListInfo ativas;
            Assert.True(ConciliacaoCriacaoLancamentoViewListInfo.TryGetAtivosByGrupoGerencial(grupo, out ativas).Sucesso);
            Assert.Equal(plano.Nome, ativas.Single().PlanoContaNome);

            var pesquisa = ConciliacaoCriacaoLancamentoPesquisa.New(grupo);
            pesquisa.PlanoContaId = plano.Id;
            Assert.Equal(criacao.Id, ConciliacaoCriacaoLancamentoViewListInfo.Get(pesquisa.GetFilter()).Single().Id);

            Assert.True(ConciliacaoCriacaoLancamento.TryDelete(criacao.Id).Sucesso);
            Assert.False(ConciliacaoCriacaoLancamento.TryGet(criacao.Id, out lida).Sucesso);
        }

        [Fact]
        public void Regras_RecusamNomeRepetidoNoGrupoECondicaoVazia()
        {
            var grupo = NovoGrupo();
            RegraSalva(grupo, "Única", "", "true", false);
            ConciliacaoAutomaticaRegra regra;
            // A new rule with only a name is invalid, because its statement condition is still
            // empty.
            ConciliacaoAutomaticaRegra.TryNew(grupo, out regra);
            regra.Nome = "Única";
            Assert.False(regra.IsValid);
            regra.CondicaoLancamento = "true";
            // With the condition set, the save fails on the name already used in the group.
            var mensagem = ConciliacaoAutomaticaRegra.TrySave(ref regra);
            Assert.Contains("Já existe uma regra de conciliação automática com o nome Única", mensagem.Descricao);

            CondicaoSalva(grupo, "Única", "X");
            ConciliacaoCondicaoAgrupamento condicao;
            ConciliacaoCondicaoAgrupamento.TryNew(grupo, out condicao);
            condicao.Nome = "Única";
            condicao.CondicaoExtrato = "Y";
            Assert.Contains("Já existe uma condição de agrupamento com o nome Única", ConciliacaoCondicaoAgrupamento.TrySave(ref condicao).Descricao);

            // An entry-creation rule saves with Guid.Empty for both plan and cost center.
            CriacaoSalva(grupo, "Única", "true", Guid.Empty, Guid.Empty);
            ConciliacaoCriacaoLancamento criacao;
            ConciliacaoCriacaoLancamento.TryNew(grupo, out criacao);
            criacao.Nome = "Única";
            criacao.CondicaoExtrato = "true";
            Assert.Contains("Já existe uma regra de criação de lançamentos com o nome Única", ConciliacaoCriacaoLancamento.TrySave(ref criacao).Descricao);
        }

        [Fact]
        public void RegistrarParametrosConciliacao_ObtemPeloGrupoAlteraEExclui()
        {
            var grupo = NovoGrupo();
            ParametrosConc parametros;
            // A group with no parameters reads back successfully as null rather than as an error.
            Assert.True(ParametrosConc.TryGetByGrupoGerencial(grupo, out parametros).Sucesso);
            Assert.Null(parametros);

            Assert.True(ParametrosConc.TryNew(out parametros).Sucesso);
            parametros.GrupoGerencialId = grupo;
            // A negative number of days is refused.
            parametros.DiasAnterioresOutrasContas = -1;
            Assert.False(ParametrosConc.TrySave(ref parametros).Sucesso);
            parametros.DiasAnterioresOutrasContas = 10;
            Assert.True(ParametrosConc.TrySave(ref parametros).Sucesso);

            ParametrosConc lido;
            Assert.True(ParametrosConc.TryGetByGrupoGerencial(grupo, out lido).Sucesso);
            Assert.Equal(10, lido.DiasAnterioresOutrasContas);
            // DiasPosterioresContaCapital is 3 although the test never sets it.
            Assert.Equal(3, lido.DiasPosterioresContaCapital);

            lido.DiasPosterioresOutrasContas = 5;
            Assert.True(ParametrosConc.TrySave(ref lido).Sucesso);
            Assert.Equal(5, ParametrosConc.Get(parametros.Id).DiasPosterioresOutrasContas);

            Assert.True(ParametrosConc.TryDelete(parametros.Id).Sucesso);
            // After deletion the group reads back as null again.
            Assert.True(ParametrosConc.TryGetByGrupoGerencial(grupo, out lido).Sucesso);
            Assert.Null(lido);
        }
    }
}
