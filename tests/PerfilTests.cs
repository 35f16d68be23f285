/*
 * Integration tests for profiles and their permissions. Salvo creates a profile with a name built
 * by Unico and the given administrator flag, and the other tests build on it. They cover the
 * profile save and read cycle, hiding administrator profiles from a list, granting and revoking
 * permissions per instance, and how ModuloPermissaoList limits changes to the permissions the
 * current user holds. Several steps set ApplicationContext.User, so the outcome depends on which
 * identity is current at each point.
 */
using System;
using System.Linq;
using Csla;
using FinanceiroLibrary.Security.Perfis;
using FinanceiroLibrary.Security.PerfisPermissao;
using FinanceiroLibrary.Security.Permissoes;
using PrincipalLibrary.Security;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class PerfilTests : Banco
    {
        /// <summary>
        /// Saves a profile with the given administrator flag and fails the test with the save
        /// description if saving does not succeed.
        /// </summary>
        public static Perfil Salvo(bool administrador)
        {
            Perfil perfil;
            Assert.True(Perfil.TryNew(out perfil).Sucesso);
            perfil.Nome = Unico("P");
            perfil.Administrador = administrador;
            var mensagem = Perfil.TrySave(ref perfil);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return perfil;
        }

        [Fact]
        public void RegistrarPerfil_SalvaObtemListaEExclui()
        {
            var perfil = Salvo(false);
            Perfil lido;
            Assert.True(Perfil.TryGet(perfil.Id, out lido).Sucesso);
            Assert.Equal(perfil.Nome, lido.Nome);
            // A new profile comes back active without anything being set.
            Assert.True(lido.Ativo);
            lido.Observacao = "Contas a pagar";
            Assert.True(Perfil.TrySave(ref lido).Sucesso);

            PerfilViewListInfo lista;
            Assert.True(PerfilViewListInfo.TryGetById(perfil.Id, out lista).Sucesso);
            Assert.Equal("Contas a pagar", Assert.Single(lista).Observacao);

            // Delete returns the count of removed rows.
            Assert.Equal(1, Perfil.Delete(perfil.Id));
            Assert.False(Perfil.TryGet(perfil.Id, out lido).Sucesso);

            lido = Perfil.New();
            // A profile with no name fails, and the message names the field.
            Assert.Contains("Nome", Perfil.TrySave(ref lido).Descricao);
        }

        [Fact]
        public void ListaDePerfis_OcultaAdministradoresDeQuemNaoEAdministrador()
        {
            var comum = Salvo(false).Id;
            var administrador = Salvo(true).Id;

            PerfilListValue lista;
            Assert.True(PerfilListValue.TryGet("(Selecione)", false, out lista).Sucesso);
            // With false, the list starts with the given placeholder under an empty Guid key and
            // leaves out administrator profiles. With true, they are included.
            Assert.Equal(Guid.Empty, lista[0].Key);
            Assert.True(lista.ContainsKey(comum));
            Assert.False(lista.ContainsKey(administrador));
            Assert.True(PerfilListValue.Get(true).ContainsKey(administrador));
        }

        [Fact]
        public void PermissoesDoPerfil_ConcedidasERevogadasSaoSalvas()
        {
            var perfilId = Salvo(false).Id;
            var permissoes = PerfilPermissaoList.GetPerfilPermissaoList(perfilId);
            permissoes.AtualizarItem("Financeiro_ContaGet", Guid.Empty, true);
            var unidade = Guid.NewGuid();
            // The same permission is granted twice, once with an empty Guid and once for a
            // specific instance, so two separate rows are saved.
            permissoes.AtualizarItem("Financeiro_ContaGet", unidade, true);
            permissoes.Save();

            permissoes = PerfilPermissaoList.GetPerfilPermissaoList(perfilId);
            Assert.Equal(2, permissoes.Count);
            Assert.NotNull(permissoes.GetByPermissao("Financeiro_ContaGet", unidade));
            // Revoking the empty-Guid grant removes only that row, and the instance grant stays.
            permissoes.AtualizarItem("Financeiro_ContaGet", Guid.Empty, false);
            permissoes.Save();

            permissoes = PerfilPermissaoList.GetPerfilPermissaoList(perfilId);
            Assert.Equal(unidade, Assert.Single(permissoes).InstanciaId);
        }

        [Fact]
        public void ModulosDePermissao_SoAlteraOQueOUsuarioAtualPossui()
        {
            var perfil = Salvo(false);
            var permissoes = PerfilPermissaoList.GetPerfilPermissaoList(perfil.Id);
            permissoes.AtualizarItem("Financeiro_ContaAdd", Guid.Empty, true);
            // From here on, the current user holds only the account read permission.
            ApplicationContext.User = new Principal(new UserIdentity("teste", "Financeiro_ContaGet"));

            var modulos = new ModuloPermissaoList(permissoes, perfil);
            var acoes = modulos.First(m => m.Modulo == "Cadastro Conta").ListaAcoes;
            // The account module lists its four actions in this fixed order.
            Assert.Equal(new[] { "Financeiro_ContaGet", "Financeiro_ContaAdd", "Financeiro_ContaUpdate", "Financeiro_ContaDelete" }, acoes.Select(a => a.Nome));
            Assert.Equal(new[] { true, false, false, false }, acoes.Select(a => a.PermiteAlterar));
            // PermiteAlterar is true only for what the current user holds. Ativo shows what the
            // profile has, so the grant that was never saved is already active.
            Assert.Equal(new[] { false, true, false, false }, acoes.Select(a => a.Ativo));

            // Marking all turns on only the changeable action. The add action stays on as before,
            // and across all modules exactly one action is both active and changeable.
            modulos.MarcarTodos();
            Assert.Equal(new[] { true, true, false, false }, acoes.Select(a => a.Ativo));
            Assert.Equal(1, modulos.SelectMany(m => m.ListaAcoes).Count(a => a.Ativo && a.PermiteAlterar));
            modulos.DesmarcarTodos();
            // Unmarking clears only the changeable action, so the add grant is left untouched.
            Assert.Equal(new[] { false, true, false, false }, acoes.Select(a => a.Ativo));

            perfil.Administrador = true;
            // For an administrator profile, every action is changeable, whatever the current user
            // holds.
            Assert.True(new ModuloPermissaoList(permissoes, perfil).SelectMany(m => m.ListaAcoes).All(a => a.PermiteAlterar));
            // A user holding only the Parâmetros module's view permission may read Parametro
            // objects.
            ApplicationContext.User = new Principal(new UserIdentity("teste", modulos.First(m => m.Modulo == "Parâmetros").VisualizarPermissaoNome));
            Assert.True(FinanceiroLibrary.Parametros.Parametro.CanGetObject());

            var linha = new UnidadeOrganizacionalPermissao();
            linha.ContaPermissaoList.Add(new ContaPermissao());
            // Adding an unmodified child does not make the row dirty. Changing a field on that
            // child does.
            Assert.False(linha.IsDirty);
            linha.ContaPermissaoList[0].Movimentacao = true;
            Assert.True(linha.IsDirty);
        }
    }
}
