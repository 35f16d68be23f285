/*
 * Tests the service-order search. Rows are inserted straight into the table, then
 * OrdemServicoPesquisa builds a filter that OrdemServicoViewListInfo runs, first by unit, module
 * and a creation-date range, and then by a single generic text term.
 */
using System;
using System.Linq;
using FinanceiroLibrary.OrdensServicos;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class OrdemServicoTests : Banco
    {
        [Fact]
        public void PesquisarOrdensDeServico_PorUnidadeModuloEPeriodo()
        {
            var modulo = Unico("Mod");
            var dentro = Guid.NewGuid();
            // This row has a time of day on the last day of the range and SequenciaUnificada set.
            Sql("INSERT INTO Principal_OrdensServicos (Id, Principal_UnidadeOrganizacionalId, NumeroServico, ModuloOrigem, DataCriacao, SequenciaUnificada) VALUES (@p0, @p1, 7, @p2, '2026-03-10 18:30', 1)", dentro, UnidadeId, modulo);
            // This row falls one day after the range and leaves SequenciaUnificada unset, so only
            // the first row should match.
            Sql("INSERT INTO Principal_OrdensServicos (Id, Principal_UnidadeOrganizacionalId, NumeroServico, ModuloOrigem, DataCriacao) VALUES (@p0, @p1, 8, @p2, '2026-03-11')", Guid.NewGuid(), UnidadeId, modulo);

            var pesquisa = OrdemServicoPesquisa.New();
            pesquisa.Principal_UnidadeOrganizacionalId = UnidadeId;
            pesquisa.ModuloOrigem = modulo;
            pesquisa.DataCriacaoDe = "01/03/2026";
            // The bounds are day/month/year text. The evening row on the upper bound is still
            // expected, so the upper bound covers that whole day.
            pesquisa.DataCriacaoAte = "10/03/2026";
            var lista = OrdemServicoViewListInfo.Get(pesquisa.GetFilter());

            var ordem = lista.Single();
            Assert.Equal(dentro, ordem.Id);
            Assert.Equal(7, ordem.NumeroServico);
            Assert.True(ordem.SequenciaUnificada);

            pesquisa = OrdemServicoPesquisa.New();
            // The module text alone, given as the generic term, matches both inserted rows.
            pesquisa.GenericFilter = modulo;
            Assert.Equal(2, OrdemServicoViewListInfo.GetCount(pesquisa.GetFilter()));
        }
    }
}
