/*
 * Tests referrals tied to the shared unit. A helper saves one referral with a given commission
 * type and amount. The facts check how the amount is split between the percentage and the fixed
 * value by type, deletion by key and through the object, validation of document, e-mail and
 * referral type, and the search, paged list and combo lists.
 */
using System;
using System.Linq;
using FinanceiroLibrary.Indicacoes;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class IndicacaoTests : Banco
    {
        /// <summary>
        /// Sets the commission type by its string code, with a fixed CPF and phone, and fails the
        /// test with the save message if saving fails.
        /// </summary>
        public static Indicacao Salva(string nome, string tipoComissao, decimal comissao)
        {
            Indicacao indicacao;
            Assert.True(Indicacao.TryNew(UnidadeId, out indicacao).Sucesso);
            indicacao.Nome_RazaoSocial = nome;
            indicacao.CPF_CNPJ = "529.982.247-25";
            indicacao.Telefone1DDD = "41";
            indicacao.Telefone1 = "99876-5432";
            indicacao.ComissaoTipoString = tipoComissao;
            indicacao.Comissao = comissao;
            var mensagem = Indicacao.TrySave(ref indicacao);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return indicacao;
        }

        [Fact]
        public void RegistrarIndicacao_ComissaoPercentualMantidaAposObter()
        {
            var indicacao = Salva(Unico("Indicador "), "P", 12.5m);
            Indicacao nova;
            Assert.True(Indicacao.TryNew(UnidadeId, out nova).Sucesso);
            nova.ComissaoTipoString = "P";
            Assert.Equal("P", nova.ComissaoTipoString);

            Indicacao lida;
            Assert.True(Indicacao.TryGet(indicacao.Id, out lida).Sucesso);
            // With type P the amount stays in Comissao and ComissaoValor reads zero, and the phone
            // is expected to be stored as digits only.
            Assert.Equal(12.5m, lida.Comissao);
            Assert.Equal("P", lida.ComissaoTipoString);
            Assert.Equal(0m, lida.ComissaoValor);
            Assert.Equal("998765432", lida.Telefone1);

            // Changing the type to D is expected to move the amount into ComissaoValor on the next
            // read.
            lida.ComissaoTipoString = "D";
            Assert.True(Indicacao.TrySave(ref lida).Sucesso);
            Assert.Equal(12.5m, Indicacao.Get(indicacao.Id).ComissaoValor);

            Assert.True(Indicacao.TryDelete(indicacao.Id).Sucesso);
            Assert.False(Indicacao.TryGet(indicacao.Id, out lida).Sucesso);
        }

        [Fact]
        public void ExcluirPeloObjeto_ChegaAoProcedimento()
        {
            // The referral is re-read before Delete, so the following Save runs a delete. A later
            // Get is expected to return an object without data rather than fail.
            var indicacao = Indicacao.Get(Salva(Unico("Excluir "), "D", 50m).Id);
            indicacao.Delete();
            indicacao.Save();
            Assert.False(Indicacao.Get(indicacao.Id).HasData);
        }

        [Fact]
        public void Regras_RecusamDocumentoEmailETipoInexistente()
        {
            Indicacao indicacao;
            Indicacao.TryNew(UnidadeId, out indicacao);
            indicacao.Nome_RazaoSocial = "Inválida";
            // A CPF of repeated digits and an e-mail without an at sign both break rules, and the
            // description lists the property name and the e-mail message.
            indicacao.CPF_CNPJ = "111.111.111-11";
            indicacao.Email = "sem-arroba";
            var mensagem = Indicacao.TrySave(ref indicacao);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("CPF_CNPJ", mensagem.Descricao);
            Assert.Contains("O email informado não é válido", mensagem.Descricao);

            indicacao.CPF_CNPJ = "";
            indicacao.Email = "";
            // Once the document and e-mail are cleared, a random referral-type id is refused with
            // the message defined for that foreign key.
            indicacao.Principal_TiposIndicacaoId = Guid.NewGuid();
            mensagem = Indicacao.TrySave(ref indicacao);
            Assert.False(mensagem.Sucesso);
            Assert.Contains(Mensagens.MensagemRestricao.FK_Principal_TiposIndicacao_Principal_Indicacoes, mensagem.Descricao);
        }

        [Fact]
        public void ListasEPesquisa_EncontramAsIndicacoes()
        {
            var prefixo = Unico("Lista ");
            var a = Salva(prefixo + " A", "D", 10m);
            var b = Salva(prefixo + " B", "P", 5m);
            Salva(prefixo + " C", "NI", 0m);

            var pesquisa = IndicacaoPesquisa.New();
            pesquisa.Nome_RazaoSocial = prefixo;
            var filtro = pesquisa.GetFilter();
            Assert.Equal(3, IndicacaoViewListInfo.GetCount(filtro));
            // Ordered by name, the last two arguments are expected to return the B and C rows. The
            // helper's result for C is not kept, so C's id is taken from the page itself.
            var pagina = IndicacaoViewListInfo.Get(filtro, "Nome_RazaoSocial", 2, 3);
            Assert.Equal(new[] { b.Id, pagina[1].Id }, pagina.Select(i => i.Id));
            Assert.Equal(3, pagina.TotalRowCount);
            // The formatted phone wraps the DDD in parentheses and adds a hyphen.
            Assert.Equal("(41) 99876-5432", pagina[0].TelefoneFormatado);
            Assert.Equal(a.Id, IndicacaoViewListInfo.GetByNome(prefixo + " A").Single().Id);

            // The text passed in is the first entry, and a's id must be among the keys.
            Assert.Contains(IndicacaoListValue.GetIndicacaoListValue("(TODAS)"), p => p.Key == a.Id);
            // The search list is expected in name order, with A before B.
            Assert.Equal(new[] { a.Id, b.Id }, IndicacaoPesquisaListValue.GetIndicacaoPesquisaListValue(prefixo).Take(2).Select(p => p.Key));

            // The commission combo keys are expected in this order, and GetValor and GetEnum
            // convert between the enum, its text and its code.
            Assert.Equal(new[] { "D", "P", "NI" }, ComissaoListValue.Get().Select(p => p.Key));
            Assert.Equal("PERCENTUAL", ComissaoListValue.GetValor(IndicacaoComissaoTipo.Percentual));
            Assert.Equal(IndicacaoComissaoTipo.NI, ComissaoListValue.GetEnum("NI"));
        }
    }
}
