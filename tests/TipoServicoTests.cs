/*
 * Takes a service type through saving, reading, selection by Vinculo, list ordering, saving
 * through the list and deletion by removing it from the list. The base class's Sql helper writes a
 * unit and a second type straight into the Servicos_Unidades and Servicos_Tipos tables, outside
 * the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FinanceiroLibrary.TiposServico;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class TipoServicoTests : Banco
    {
        [Fact]
        public void RegistrarTipoDeServico_SalvaObtemSelecionaPeloVinculoEExclui()
        {
            var centro = CentroCustoPlanoContaTests.CentroSalvo(Unico("Centro "), Guid.Empty, 0);
            var unidade = Guid.NewGuid();
            Sql("INSERT INTO Servicos_Unidades (Id, Nome) VALUES (@p0, 'M2')", unidade);
            var vinculo = Unico("V");

            TipoServico tipo;
            Assert.True(TipoServico.TryNew(out tipo).Sucesso);
            // A new type reports invalid until its fields are filled.
            Assert.False(tipo.IsValid);
            tipo.Nome = "Desconto de área";
            tipo.Vinculo = vinculo;
            tipo.Desconto = true;
            tipo.ValorUnitario = 12.5m;
            tipo.UnidadeId = unidade;
            tipo.CentroCustoId = centro.Id;
            var mensagem = tipo.TrySave();
            Assert.True(mensagem.Sucesso, mensagem.Descricao);

            TipoServico lido;
            Assert.True(TipoServico.TryGet(tipo.Id, out lido).Sucesso);
            Assert.Equal(12.5m, lido.ValorUnitario);
            Assert.True(lido.Desconto);

            List<TipoServico> vinculados;
            // TrySelect takes a filter with ? placeholders and separate arguments, unlike the view
            // list's preformatted string.
            Assert.True(TipoServico.TrySelect(out vinculados, "Vinculo = ?", vinculo).Sucesso);
            Assert.Equal(tipo.Id, vinculados.Single().Id);

            Sql("INSERT INTO Servicos_Tipos (Id, Nome, Vinculo, UnidadeId, CentroCustoId) VALUES (@p0, 'Área', @p1, @p2, @p3)", Guid.NewGuid(), vinculo, unidade, centro.Id);
            // The type inserted through SQL shows in the same list beside the saved one, ordered
            // by Nome descending.
            Assert.Equal(new[] { "Desconto de área", "Área" }, TipoServicoViewListInfo.Get(string.Format("Vinculo = '{0}'", vinculo), "Nome DESC").Select(t => t.Nome));
            // Removed again so the list below holds only the saved type.
            Sql("DELETE FROM Servicos_Tipos WHERE Vinculo = @p0 AND Nome = 'Área'", vinculo);
            var lista = TipoServicoViewListInfo.Get(string.Format("Vinculo = '{0}'", vinculo));
            lista.Single().ValorUnitario = 15m;
            // Saving the list writes an edited row back to the model, as the next read shows.
            Assert.True(TipoServicoViewListInfo.TrySave(ref lista).Sucesso);
            Assert.Equal(15m, TipoServico.Get(tipo.Id).ValorUnitario);
            // Removing the row and saving the list deletes the type, so it can no longer be read.
            lista.RemoveAt(0);
            Assert.True(TipoServicoViewListInfo.TrySave(ref lista).Sucesso);
            Assert.False(TipoServico.TryGet(tipo.Id, out lido).Sucesso);
        }
    }
}
