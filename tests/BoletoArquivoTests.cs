/*
 * Tests boleto file records against the test database. The first test creates a remessa record,
 * saves it, reads it back, finds it through both searches and deletes it. The second test checks
 * that a record without NomeArquivo is refused with the required-field message.
 */
using System;
using FinanceiroLibrary.Boletos.Arquivos;
using OtimizaCoreSF;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class BoletoArquivoTests : Banco
    {
        [Fact]
        public void RegistrarArquivo_SalvaPesquisaEExclui()
        {
            BoletoArquivo arquivo;
            Mensagem mensagem;
            Assert.True(BoletoArquivo.TryNew(out arquivo, out mensagem));
            // A fresh account id and a unique name (for example "CB" plus 10 hex digits plus
            // ".rem") make sure both searches return only this record, which Assert.Single
            // requires.
            var contaId = Guid.NewGuid();
            var nome = Unico("CB") + ".rem";
            arquivo.ContaCapitalId = contaId;
            arquivo.NomeArquivo = nome;
            arquivo.Tipo = BoletoTipoArquivoListValue.GetValue(TipoArquivoEnum.Remessa);
            arquivo.Usuario = "teste";
            arquivo.QtdeBoletosAfetados = 2;
            arquivo.Arquivo = "0REMESSA\r\n9";
            // On success the message can be null, so the failure text is only built when one
            // exists.
            Assert.True(BoletoArquivo.TrySave(ref arquivo, out mensagem), mensagem == null ? "" : mensagem.Descricao);

            BoletoArquivo lido;
            Assert.True(BoletoArquivo.TryGet(arquivo.Id, out lido).Sucesso);
            Assert.Equal("0REMESSA\r\n9", new System.IO.StreamReader(lido.ArquivoStream).ReadToEnd());

            var pesquisa = BoletoArquivoPesquisa.New();
            pesquisa.NomeArquivo = nome;
            pesquisa.Tipo = "R";
            // The upper date bound is today, written as dd/MM/yyyy text.
            pesquisa.DataHoraAte = DateTime.Today.ToString("dd/MM/yyyy");
            BoletoArquivoViewListInfo lista;
            Assert.True(BoletoArquivoViewListInfo.TryGet(pesquisa.GetFilter(), out lista, out mensagem));
            Assert.Equal("Remessa", Assert.Single(lista).TipoString);
            Assert.True(BoletoArquivoViewListInfo.TryGetByArquivoNomeEConta(nome, contaId, out lista).Sucesso);
            Assert.Equal(2, Assert.Single(lista).QtdeBoletosAfetados);

            Assert.True(BoletoArquivo.TryDelete(arquivo.Id, out mensagem));
            Assert.False(BoletoArquivo.TryGet(arquivo.Id, out lido).Sucesso);
        }

        [Fact]
        public void Arquivo_SemNomeNaoESalvo()
        {
            BoletoArquivo arquivo;
            Mensagem mensagem;
            BoletoArquivo.TryNew(out arquivo, out mensagem);
            // Tipo, Usuario and Arquivo are set but NomeArquivo is not, so only the missing-name
            // rule should make the save fail.
            arquivo.Tipo = "T";
            arquivo.Usuario = "teste";
            arquivo.Arquivo = "x";
            Assert.False(BoletoArquivo.TrySave(ref arquivo, out mensagem));
            Assert.Contains("NomeArquivo é obrigatório.", mensagem.Descricao);
        }
    }
}
