/*
 * Checks that AcessosList.Get leaves out inactive accesses, times the active ones by connecting to
 * their addresses, and marks the access that the signed-in user's group has chosen in its
 * parameters. Two loopback ports are used as addresses: one where a listener is running and one
 * where nothing is. Three rows are inserted directly, and the group's Parametro is saved pointing
 * at the second row. The user is then signed in as a Principal carrying that group. The listener
 * is stopped only after the list is built, because the timing happens inside Get.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Csla;
using FinanceiroLibrary.Acessos;
using FinanceiroLibrary.Parametros;
using PrincipalLibrary.Security;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    /// <summary>The access check times its connections: it runs alone, so that the other tests' load does not delay them.</summary>
    [CollectionDefinition("Acessos", DisableParallelization = true)]
    public class AcessosSozinhos { }

    [Collection("Acessos")]
    public class AcessoTests : Banco
    {
        [Fact]
        public void ListaDeAcessos_MedeADisponibilidadeEMarcaOAcessoDoGrupo()
        {
            // One address of this machine that answers and one that does not (a port just released).
            var ouvindo = new TcpListener(IPAddress.Loopback, 0);
            ouvindo.Start();
            // Binding to port 0 and then stopping gives a port number that had no listener when
            // Get ran, so the connection to it gets no answer.
            var fechado = new TcpListener(IPAddress.Loopback, 0);
            fechado.Start();
            var portaFechada = ((IPEndPoint)fechado.LocalEndpoint).Port;
            fechado.Stop();

            var ids = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
            // @p3 is the listening address and @p4 the closed one. The Matriz row (Situacao 1)
            // should be answered, the reserve row (Situacao 1) should not, and the third row
            // (Situacao 0) uses the listening address but must still be left out.
            Sql("INSERT INTO Financeiro_Acessos (Id, Local, Endereco, Nome, Prioridade, Situacao) VALUES " +
                "(@p0, 'Matriz', @p3, 'Servidor principal', 1, 1), (@p1, 'Filial', @p4, 'Servidor reserva', 2, 1), " +
                "(@p2, 'Filial', @p3, 'Desativado', 3, 0)",
                ids[0], ids[1], ids[2], "127.0.0.1:" + ((IPEndPoint)ouvindo.LocalEndpoint).Port, "127.0.0.1:" + portaFechada);

            var grupo = ParametroTests.NovoGrupo();
            var parametro = Parametro.Parametros(grupo);
            parametro.FinanceiroAcessoId = ids[1];
            Assert.True(Parametro.TrySave(ref parametro).Sucesso);
            // This replaces the GenericPrincipal set up by Banco with a Principal whose identity
            // carries GrupoGerencialId, the group whose parameter points at ids[1].
            ApplicationContext.User = new Principal(new UserIdentity("teste") { GrupoGerencialId = grupo });

            var lista = AcessosList.Get();
            ouvindo.Stop();
            // The rows are removed before the asserts, so a failing assert does not leave them in
            // the table.
            Sql("DELETE FROM Financeiro_Acessos WHERE Id IN (@p0, @p1, @p2)", ids[0], ids[1], ids[2]);

            var disponivel = lista.Single(a => a.Id == ids[0]);
            Assert.Equal("Servidor principal", disponivel.NomeAcesso);
            Assert.True(disponivel.TempoResposta > 0);
            Assert.False(disponivel.Selecionado);
            var indisponivel = lista.Single(a => a.Id == ids[1]);
            Assert.Equal("Sem resposta", indisponivel.TempoRespostaString);
            Assert.True(indisponivel.Selecionado);
            Assert.DoesNotContain(lista, a => a.Id == ids[2]);
        }
    }
}
