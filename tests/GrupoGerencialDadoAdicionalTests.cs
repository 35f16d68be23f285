/*
 * Inserts a management group with raw SQL, then checks the group's additional financial data. It
 * creates the data with the configured flag, reads it through a view list that joins group fields,
 * updates it, deletes it through the object, and finally runs a key delete that finds nothing
 * left.
 */
using System;
using System.Linq;
using FinanceiroLibrary.GruposGerenciaisDadosAdicionais;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class GrupoGerencialDadoAdicionalTests : Banco
    {
        [Fact]
        public void RegistrarDadosDoGrupo_SalvaListaAlteraEExclui()
        {
            var grupo = Guid.NewGuid();
            Sql("INSERT INTO Principal_GruposGerenciais (Id, Nome, NomeIdentificacaoRapida, ResponsavelNome, ResponsavelTelefoneDDD, ResponsavelTelefone) " +
                "VALUES (@p0, 'Grupo Sul', 'SUL', 'Ana Lima', '41', '3222-1111')", grupo);

            GrupoGerencialDadoAdicional dados;
            Assert.True(GrupoGerencialDadoAdicional.TryNew(out dados).Sucesso);
            dados.GrupoGerencialId = grupo;
            dados.FinanceiroConfigurado = true;
            Assert.True(GrupoGerencialDadoAdicional.TrySave(ref dados).Sucesso);

            GrupoGerencialDadoAdicionalViewListInfo lista;
            // The view list joins in the group's name, short name and responsible person.
            Assert.True(GrupoGerencialDadoAdicionalViewListInfo.TryGetByGrupoGerencial(grupo, out lista).Sucesso);
            var item = lista.Single();
            Assert.True(item.FinanceiroConfigurado);
            Assert.Equal("Grupo Sul", item.Nome);
            Assert.Equal("Ana Lima", item.ResponsavelNome);
            Assert.Equal("SUL", item.NomeIdentificacaoRapida);

            GrupoGerencialDadoAdicional lido;
            Assert.True(GrupoGerencialDadoAdicional.TryGet(grupo, out lido).Sucesso);
            lido.FinanceiroConfigurado = false;
            Assert.True(GrupoGerencialDadoAdicional.TrySave(ref lido).Sucesso);
            Assert.False(GrupoGerencialDadoAdicional.Get(grupo).FinanceiroConfigurado);

            // Excluir o próprio objeto (DataPortal_DeleteSelf) e pela chave, que conta as linhas excluídas.
            lido.Delete();
            // Save returns the resulting object, which replaces the instance that was marked for
            // deletion.
            lido = lido.Save();
            Assert.False(GrupoGerencialDadoAdicional.TryGet(grupo, out lido).Sucesso);
            // The key delete returns the row count, which is zero because the row is already gone.
            Assert.Equal(0, GrupoGerencialDadoAdicional.Delete(grupo));
            // The group still appears in the view list by id after its additional data is gone,
            // with the flag read as false.
            Assert.False(GrupoGerencialDadoAdicionalViewListInfo.GetById(grupo).Single().FinanceiroConfigurado);
        }
    }
}
