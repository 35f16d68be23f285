/*
 * Integration tests for the e-mail message entity and its list view, run against the database
 * through the Banco base class. Nova builds an unsaved message with every required field filled,
 * and Salva persists one and asserts success, so each test can set up rows in one call. The tests
 * cover the save, read, update and delete cycle, the validation rules, the readable texts shown
 * when a name is repeated or a group is missing, and the list queries that sort, page, search and
 * count.
 */
using System;
using System.Linq;
using FinanceiroLibrary.Email;
using OtimizaCoreSF;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class MensagemEmailTests : Banco
    {
        /// <summary>
        /// Returns an unsaved message whose subject, description, group and name are all set, so it
        /// passes the rules and a save fails only for reasons the caller sets up.
        /// </summary>
        private static MensagemEmail Nova(Guid grupoId, string nome)
        {
            MensagemEmail mensagem;
            Assert.True(MensagemEmail.TryNew(out mensagem).Sucesso);
            mensagem.GrupoGerencialId = grupoId;
            mensagem.Nome = nome;
            mensagem.Assunto = "Cobrança de {Competencia}";
            mensagem.Descricao = "Segue o boleto em anexo.";
            return mensagem;
        }

        /// <summary>
        /// Saves a Nova message and fails the test with the returned description when saving does
        /// not succeed, so callers get a persisted row with its Id.
        /// </summary>
        private static MensagemEmail Salva(Guid grupoId, string nome)
        {
            var mensagem = Nova(grupoId, nome);
            var resultado = MensagemEmail.TrySave(ref mensagem);
            Assert.True(resultado.Sucesso, resultado.Descricao);
            return mensagem;
        }

        [Fact]
        public void RegistrarMensagem_SalvaObtemAlteraEExclui()
        {
            var mensagem = Nova(GrupoId, Unico("Cobrança "));
            mensagem.AnexarBoleto = true;
            // After the first save, the message carries the Id used for every later read, update
            // and delete.
            Assert.True(MensagemEmail.TrySave(ref mensagem).Sucesso);

            MensagemEmail lida;
            Assert.True(MensagemEmail.TryGet(mensagem.Id, out lida).Sucesso);
            Assert.Equal(mensagem.Nome, lida.Nome);
            Assert.Equal("Cobrança de {Competencia}", lida.Assunto);
            Assert.True(lida.AnexarBoleto);
            Assert.False(lida.AnexarNotaFiscal);

            lida.Assunto = "Lembrete";
            lida.AnexarNotaFiscal = true;
            Assert.True(MensagemEmail.TrySave(ref lida).Sucesso);
            Assert.True(MensagemEmail.Get(mensagem.Id).AnexarNotaFiscal);

            Assert.True(MensagemEmail.TryDelete(mensagem.Id).Sucesso);
            // Once the row is deleted, TryGet still returns a Mensagem rather than throwing, and
            // its description carries the not-found text.
            Mensagem resultado = MensagemEmail.TryGet(mensagem.Id, out lida);
            Assert.Equal("Registro de MensagemEmail não encontrado.", resultado.Descricao);
        }

        [Fact]
        public void Regras_RecusamMensagemInvalida()
        {
            MensagemEmail mensagem;
            MensagemEmail.TryNew(out mensagem);
            // A 51-character name puts Nome among the broken rules, next to the empty group,
            // subject and description.
            mensagem.Nome = new string('x', 51);
            var regras = mensagem.BrokenRulesCollection.ToString();
            Assert.Contains("GrupoGerencialId", regras);
            Assert.Contains("Nome", regras);
            Assert.Contains("Assunto", regras);
            Assert.Contains("Descricao", regras);

            // A save with broken rules fails before it reaches the database, and the listed rules
            // follow the fixed prefix.
            var resultado = MensagemEmail.TrySave(ref mensagem);
            Assert.False(resultado.Sucesso);
            Assert.StartsWith("Os dados informados não são válidos:", resultado.Descricao);
        }

        [Fact]
        public void Restricoes_DaoMensagemAmigavel()
        {
            var nome = Unico("Repetida ");
            // The first save with this name succeeds, so the second save in the same group hits
            // the duplicate-name check.
            Salva(GrupoId, nome);
            var repetida = Nova(GrupoId, nome);
            Assert.Equal("Falha ao salvar: Já existe uma mensagem de e-mail com este nome neste grupo gerencial.",
                MensagemEmail.TrySave(ref repetida).Descricao);

            // A random group id passes the rules but has no matching group row, so the save
            // reports the missing group instead.
            var semGrupo = Nova(Guid.NewGuid(), Unico("Sem grupo "));
            Assert.Equal("Falha ao salvar: O grupo gerencial informado na mensagem de e-mail não existe.",
                MensagemEmail.TrySave(ref semGrupo).Descricao);
        }

        [Fact]
        public void ListaDoGrupo_OrdenaPorNomeFiltraEPagina()
        {
            var grupo = ParametroTests.NovoGrupo();
            // The Ids keep insertion order, so ids[0] is Cobrança and ids[1] is Aviso, while the
            // list itself comes back sorted by name.
            var ids = new[] { "Cobrança", "Aviso", "Boas-vindas" }.Select(n => Salva(grupo, n).Id).ToList();

            Assert.Equal(new[] { "Aviso", "Boas-vindas", "Cobrança" }, MensagemViewListInfo.GetByGrupoGerencial(grupo).Select(m => m.Nome));
            // With the extra arguments 2 and 3, only the second and third names in sorted order
            // are expected.
            Assert.Equal(new[] { "Boas-vindas", "Cobrança" }, MensagemViewListInfo.GetByGrupoGerencial(grupo, 2, 3).Select(m => m.Nome));
            // The fragment sits inside the name Cobrança, so GetByNome matches on part of the
            // name, and here exactly one row.
            Assert.Equal(ids[0], MensagemViewListInfo.GetByNome(grupo, "bran").Single().Id);
            Assert.Equal(ids[1], MensagemViewListInfo.GetByNomeExato(grupo, "Aviso").Single().Id);

            int quantidade;
            Mensagem mensagem;
            // TryGetCount takes a raw filter expression, with the group Guid placed in quotes.
            Assert.True(MensagemViewListInfo.TryGetCount(string.Format("GrupoGerencialId = '{0}'", grupo), out quantidade, out mensagem));
            Assert.Equal(3, quantidade);
            MensagemViewListInfo lista;
            // An unknown column makes TryGet return false and fill the message instead of
            // throwing.
            Assert.False(MensagemViewListInfo.TryGet("ColunaInexistente = 1", out lista, out mensagem));
            Assert.NotNull(mensagem);
        }
    }
}
