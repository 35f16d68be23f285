/*
 * Exercises the contact-type business object and its editable list against the database. A helper
 * creates and saves one type, and another reads back the descriptions that match a search prefix,
 * ordered by description. The facts check saving, reading, updating and deleting a single type,
 * and one list save that applies an edit, a removal and an insertion together.
 */
using System.Linq;
using FinanceiroLibrary.ContatosTipos;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class ContatoTipoTests : Banco
    {
        /// <summary>
        /// Fails the test at once if creation or saving fails, using the save message as the
        /// reason, and returns the instance that TrySave passes back by ref.
        /// </summary>
        private static ContatoTipo Salvo(string codigo, string descricao)
        {
            ContatoTipo tipo;
            Assert.True(ContatoTipo.TryNew(out tipo).Sucesso);
            tipo.Codigo = codigo;
            tipo.Descricao = descricao;
            var mensagem = ContatoTipo.TrySave(ref tipo);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return tipo;
        }

        private static string[] Descricoes(string prefixo)
        {
            var pesquisa = ContatoTipoPesquisa.New();
            pesquisa.Descricao = prefixo;
            return ContatoTipoList.Get(pesquisa.GetFilter(), "Descricao").Select(t => t.Descricao).ToArray();
        }

        [Fact]
        public void RegistrarContatoTipo_SalvaObtemAlteraEExclui()
        {
            var descricao = Unico("Celular ");
            var tipo = Salvo("CE", descricao);
            Assert.Equal(descricao, ContatoTipo.ObterNome(tipo.Id));

            ContatoTipo lido;
            Assert.True(ContatoTipo.TryGet(tipo.Id, out lido).Sucesso);
            lido.Codigo = "CEL";
            // A three-character code is expected to be refused and a two-character one accepted,
            // so only the second save persists the edit.
            Assert.False(ContatoTipo.TrySave(ref lido).Sucesso);
            lido.Codigo = "CL";
            Assert.True(ContatoTipo.TrySave(ref lido).Sucesso);
            Assert.Equal("CL", ContatoTipo.Get(tipo.Id).Codigo);

            Assert.True(ContatoTipo.TryDelete(tipo.Id).Sucesso);
            // After deletion the name lookup is expected to return an empty string rather than
            // fail.
            Assert.Equal(string.Empty, ContatoTipo.ObterNome(tipo.Id));
        }

        [Fact]
        public void ListaSalva_IncluiAlteraERemoveDeUmaVez()
        {
            var prefixo = Unico("Tipo ");
            Salvo("A", prefixo + " A");
            Salvo("B", prefixo + " B");

            var pesquisa = ContatoTipoPesquisa.New();
            pesquisa.Descricao = prefixo;
            // Ordered by description, index 0 is the A entry and index 1 is the B entry. One Save
            // must then apply the rename, the removal of B and the insertion of C, leaving A2 and
            // C.
            var lista = ContatoTipoList.Get(pesquisa.GetFilter(), "Descricao");
            lista[0].Descricao = prefixo + " A2";
            lista.RemoveAt(1);
            var novo = lista.AddNew();
            novo.Codigo = "C";
            novo.Descricao = prefixo + " C";
            lista.Save();

            Assert.Equal(new[] { prefixo + " A2", prefixo + " C" }, Descricoes(prefixo));
        }
    }
}
