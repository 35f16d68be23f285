/*
 * Tests Usuario and the types around it against the database: validation rules, password encoding
 * and change, the login counter, list and search helpers, grid appearance per current user,
 * default accounts and preferences. NovoUsuario builds a user that passes every rule and Salvo
 * persists it, so each test starts from a stored user and breaks or reads one aspect at a time.
 * The loaded Usuario always shows an empty Senha, so the stored encoded password is checked
 * through UsuarioInfo.
 */
using System;
using System.IO;
using System.Security.Principal;
using Csla;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Usuarios;
using FinanceiroLibrary.Usuarios.UsuariosAparencia;
using FinanceiroLibrary.Usuarios.UsuariosDadosAdicionais;
using FinanceiroLibrary.Usuarios.UsuariosPreferencia;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class UsuarioTests : Banco
    {
        /// <summary>
        /// Sets Senha and SenhaConfirmacao to the same value and fills GrupoGerencialId and Perfil
        /// with non-empty Guids, which the rules below require; Perfil only needs to be non-empty
        /// here, so a new Guid serves.
        /// </summary>
        public static Usuario NovoUsuario(string login, string senha)
        {
            Usuario usuario;
            Assert.True(Usuario.TryNew(out usuario).Sucesso);
            usuario.Nome = login;
            usuario.NomeCompleto = "Ana " + login;
            usuario.Email = "ana@example.com";
            usuario.Senha = senha;
            usuario.SenhaConfirmacao = senha;
            usuario.GrupoGerencialId = GrupoId;
            usuario.Perfil = Guid.NewGuid();
            return usuario;
        }

        /// <summary>
        /// Asserts with the result's Descricao as the failure text, so a rejected save shows why,
        /// and returns the instance handed back through ref, which carries the saved Id.
        /// </summary>
        public static Usuario Salvo(string login, string senha)
        {
            var usuario = NovoUsuario(login, senha);
            var mensagem = Usuario.TrySave(ref usuario);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return usuario;
        }

        [Fact]
        public void RegistrarUsuario_SenhaCodificadaLoginListaEExclusao()
        {
            var login = Unico("u");
            var id = Salvo(login, "segredo").Id;

            Usuario lido;
            Assert.True(Usuario.TryGet(id, out lido).Sucesso);
            // The group name is filled in on load from GrupoGerencialId.
            Assert.Equal("Grupo Exemplo", lido.GrupoGerencialNome);
            // Usuario never returns the password, while UsuarioInfo, looked up by login here and
            // by Id below, exposes the encoded value.
            Assert.Equal("", lido.Senha);
            var info = UsuarioInfo.Get(login);
            Assert.Equal(id, info.Id);
            Assert.Equal(Otimiza.Cryptography.EncodePassword("segredo"), info.Senha);
            Assert.NotEqual("segredo", info.Senha);

            // Saving again with the empty Senha loaded above must keep the stored password; the
            // check after RegistrarLogin confirms it and that the counter went from 0 to 1.
            lido.Descricao = "Financeiro";
            Assert.True(Usuario.TrySave(ref lido).Sucesso);
            Usuario.RegistrarLogin(id);
            info = UsuarioInfo.Get(id);
            Assert.Equal("Financeiro", info.Descricao);
            Assert.Equal(1, info.ContadorLogin);
            Assert.Equal(Otimiza.Cryptography.EncodePassword("segredo"), info.Senha);

            // The list value is keyed by user Id and shows NomeCompleto as its value.
            Assert.Equal("Ana " + login, UsuarioListValue.GetUsuarioListValue("(Todos)").GetByKey(id).Value);

            var pesquisa = UsuarioPesquisa.New();
            pesquisa.Nome = "d'Ana";
            // The single quote in the search text is doubled, so d'Ana becomes '%d''Ana%' inside
            // the LIKE filter.
            Assert.Equal("Nome LIKE '%d''Ana%'", pesquisa.GetFilter());

            Assert.True(Usuario.TryDelete(id).Sucesso);
            Assert.False(Usuario.TryGet(id, out lido).Sucesso);
        }

        [Fact]
        public void Regras_SenhaGrupoPerfilELoginUnico()
        {
            // An empty password fails the required-field rule; setting only Senha then trips the
            // mismatch rule until the confirmation matches.
            var usuario = NovoUsuario(Unico("r"), "");
            Assert.False(usuario.IsValid);
            Assert.Contains("O campo Senha é de preenchimento obrigatório", Usuario.TrySave(ref usuario).Descricao);
            usuario.Senha = "abc";
            Assert.Contains("não conferem", usuario.BrokenRulesCollection.ToString());
            usuario.SenhaConfirmacao = "abc";
            Assert.True(usuario.IsValid);
            // Empty Guids break the group and profile rules, each with its own message.
            usuario.GrupoGerencialId = Guid.Empty;
            usuario.Perfil = Guid.Empty;
            Assert.Contains("Informe o Grupo Gerencial", usuario.BrokenRulesCollection.ToString());
            Assert.Contains("Informe o Perfil", usuario.BrokenRulesCollection.ToString());

            var login = Unico("d");
            Salvo(login, "x");
            var repetido = NovoUsuario(login, "y");
            // A second user with the same login is rejected by the save with this exact message.
            Assert.Equal("Falha ao salvar: Já existe um usuário com o login " + login + ".", Usuario.TrySave(ref repetido).Descricao);
        }

        [Fact]
        public void AlterarSenha_ConfereASenhaAtual()
        {
            var id = Salvo(Unico("s"), "antiga").Id;
            UsuarioAlterarSenha alteracao;
            // A wrong current password is refused only when saving, and a fresh
            // UsuarioAlterarSenha is started for the next attempt.
            Assert.True(UsuarioAlterarSenha.TryNew(id, out alteracao).Sucesso);
            alteracao.SenhaAtual = "errada";
            alteracao.NovaSenha = "nova";
            alteracao.NovaSenhaConfirmacao = "nova";
            Assert.Equal("A senha atual não confere.", UsuarioAlterarSenha.TrySave(ref alteracao).Descricao);

            alteracao = UsuarioAlterarSenha.New(id);
            alteracao.SenhaAtual = "antiga";
            alteracao.NovaSenha = "nova";
            alteracao.NovaSenhaConfirmacao = "outra";
            Assert.Contains("não conferem", alteracao.BrokenRulesCollection.ToString());
            alteracao.NovaSenhaConfirmacao = "nova";
            Assert.True(UsuarioAlterarSenha.TrySave(ref alteracao).Sucesso);
            // After the change the stored value is the encoding of the new password.
            Assert.Equal(Otimiza.Cryptography.EncodePassword("nova"), UsuarioInfo.Get(id).Senha);
        }

        [Fact]
        public void AparenciaDaGrade_SalvaCarregadaEExcluidaParaOUsuarioAtual()
        {
            var login = Unico("a");
            var id = Salvo(login, "x").Id;
            // Appearance rows are tied to the current principal, whose identity name is the login
            // of the user just saved.
            ApplicationContext.User = new GenericPrincipal(new GenericIdentity(login), new string[0]);

            Assert.True(UsuarioAparencia.SalvarStreamDaAparencia(new MemoryStream(new byte[] { 1, 2, 3 }), "GridContas", "Padrão").Sucesso);
            // Saving again under the same grid and layout name replaces the row, so the count
            // stays at 1 and the later bytes are returned.
            Assert.True(UsuarioAparencia.SalvarStreamDaAparencia(new MemoryStream(new byte[] { 4, 5 }), "GridContas", "Padrão").Sucesso);
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT count(*) FROM Financeiro_UsuariosAparencia WHERE UsuarioId = @p0", id)));
            Assert.Equal(new byte[] { 4, 5 }, ((MemoryStream)UsuarioAparencia.CarregarStreamDaAparencia("GridContas", "Padrão")).ToArray());
            // An unknown layout name yields null rather than an empty stream.
            Assert.Null(UsuarioAparencia.CarregarStreamDaAparencia("GridContas", "Outra"));
            // Writing leaves this stream's position at 3, yet the full 7, 8, 9 are loaded back, so
            // saving reads the whole stream regardless of position.
            var gravada = new MemoryStream();
            gravada.Write(new byte[] { 7, 8, 9 }, 0, 3);
            Assert.True(UsuarioAparencia.SalvarStreamDaAparencia(gravada, "GridContas", "Padrão").Sucesso);
            Assert.Equal(new byte[] { 7, 8, 9 }, ((MemoryStream)UsuarioAparencia.CarregarStreamDaAparencia("GridContas", "Padrão")).ToArray());
            // A user who still has grid appearances cannot be deleted; the message names them.
            Assert.Contains("aparências de grade", Usuario.TryDelete(id).Descricao);

            // Deleting the appearances for this user and grid removes the layout, so loading
            // returns null again.
            Assert.True(UsuarioAparencia.TryDelete(id, "GridContas").Sucesso);
            Assert.Null(UsuarioAparencia.CarregarStreamDaAparencia("GridContas", "Padrão"));
        }

        [Fact]
        public void ContasPadraoDoUsuario_SalvasComNomesListadasEExcluidas()
        {
            var usuarioId = Salvo(Unico("c"), "x").Id;
            var pagamento = ContaTests.Salva(Unico("Pagar "));
            // One account of the default type and one of type Cobranca fill the payment and charge
            // defaults.
            var cobranca = ContaTests.Salva(Unico("Cobrar "), ContaTipoEnum.Cobranca);
            UsuarioDadoAdicional dados;
            Assert.True(UsuarioDadoAdicional.TryNew(out dados).Sucesso);
            dados.UsuarioId = usuarioId;
            dados.PagamentoIdPadrao = pagamento.Id;
            dados.CobrancaIdPadrao = cobranca.Id;
            Assert.True(UsuarioDadoAdicional.TrySave(ref dados).Sucesso);

            UsuarioDadoAdicional lidos;
            Assert.True(UsuarioDadoAdicional.TryGet(usuarioId, out lidos).Sucesso);
            Assert.Equal(pagamento.ContaNome, lidos.PagamentoPadraoNome);
            Assert.Equal(cobranca.ContaNome, lidos.CobrancaPadraoNome);
            // An unset default comes back as an empty name, not null.
            Assert.Equal("", lidos.RecebimentoPadraoNome);
            lidos.RecebimentoIdPadrao = pagamento.Id;
            Assert.True(UsuarioDadoAdicional.TrySave(ref lidos).Sucesso);

            UsuarioDadoAdicionalViewListInfo lista;
            Assert.True(UsuarioDadoAdicionalViewListInfo.TryGetByUsuarioId(usuarioId, out lista).Sucesso);
            Assert.Equal(pagamento.Id, Assert.Single(lista).RecebimentoIdPadrao);
            // The filter matches Id against the user Id, which shows the row is keyed by that
            // user.
            Assert.Equal(usuarioId, UsuarioDadoAdicionalViewListInfo.GetUsuarioId(string.Format("Id = '{0}'", usuarioId)));

            // Delete returns the number of rows removed.
            Assert.Equal(1, UsuarioDadoAdicional.Delete(usuarioId));
            Assert.False(UsuarioDadoAdicional.TryGet(usuarioId, out lidos).Sucesso);
        }

        [Fact]
        public void PreferenciasDoUsuario_Listadas()
        {
            var id = Salvo(Unico("p"), "x").Id;
            // The preference row is inserted directly with only UsuarioId set.
            Sql("INSERT INTO Financeiro_UsuariosPreferencia (UsuarioId) VALUES (@p0)", id);
            UsuarioPreferenciaViewListInfo lista;
            Assert.True(UsuarioPreferenciaViewListInfo.TryGetByUsuarioId(id, out lista).Sucesso);
            Assert.Equal(id, Assert.Single(lista).UsuarioId);
            Assert.Equal(id, UsuarioPreferenciaViewListInfo.GetUsuarioId(string.Format("UsuarioId = '{0}'", id)));
        }
    }
}
