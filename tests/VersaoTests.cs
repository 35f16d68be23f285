/*
 * Tests Versao records: Nova builds a valid version for given major and minor numbers, which is
 * saved, reloaded, updated and deleted, checked against its rules, and compared to find the
 * latest. Versao's TryNew and TryGet return a bool and give their Mensagem through an out
 * parameter, while TrySave returns the Mensagem.
 */
using System;
using System.Linq;
using FinanceiroLibrary.Versoes;
using OtimizaCoreSF;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class VersaoTests : Banco
    {
        /// <summary>
        /// VersaoAplicacao is built from both numbers, so Nova(1, 2) gives "1.2" with MajorVersion
        /// 1 and MinorVersion 2.
        /// </summary>
        private static Versao Nova(int major, int minor)
        {
            Versao versao;
            Mensagem mensagem;
            Assert.True(Versao.TryNew(out versao, out mensagem));
            versao.UnidadeOrganizacionalId = UnidadeId;
            versao.VersaoAplicacao = major + "." + minor;
            versao.AtualizadoDataHora = new DateTime(2026, 3, 10, 14, 30, 0);
            versao.AtualizadoNomeMaquina = "ESTACAO-01";
            versao.LinkDownloadAplicacao = "https://downloads.example.com/financeiro.zip";
            versao.MajorVersion = major;
            versao.MinorVersion = minor;
            return versao;
        }

        [Fact]
        public void RegistrarVersao_SalvaObtemAlteraEExclui()
        {
            var versao = Nova(1, 2);
            Assert.True(Versao.TrySave(ref versao).Sucesso);

            Versao lida;
            Mensagem mensagem;
            Assert.True(Versao.TryGet(versao.Id, out lida, out mensagem));
            Assert.Equal("1.2", lida.VersaoAplicacao);
            Assert.Equal(new DateTime(2026, 3, 10, 14, 30, 0), lida.AtualizadoDataHora);
            Assert.Equal(2, lida.MinorVersion);

            // Changing only BuildNumber and saving updates the existing row, which Get then reads
            // back.
            lida.BuildNumber = 7;
            Assert.True(Versao.TrySave(ref lida).Sucesso);
            Assert.Equal(7, Versao.Get(versao.Id).BuildNumber);

            // Delete returns the row count; a later TryGet fails with a "Registro não encontrado"
            // message.
            Assert.Equal(1, Versao.Delete(versao.Id));
            Assert.False(Versao.TryGet(versao.Id, out lida, out mensagem));
            Assert.Contains("Registro não encontrado", mensagem.Descricao);
        }

        [Fact]
        public void Regras_RecusamVersaoInvalida()
        {
            var versao = Nova(1, 0);
            // Three rules are broken at once, and Descricao names each failing property.
            versao.VersaoAplicacao = "1.0.0.0-beta-longa";
            versao.AtualizadoDataHoraString = "";
            versao.LinkDownloadAplicacao = "";
            var mensagem = Versao.TrySave(ref versao);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("VersaoAplicacao", mensagem.Descricao);
            Assert.Contains("AtualizadoDataHoraString", mensagem.Descricao);
            Assert.Contains("LinkDownloadAplicacao", mensagem.Descricao);
            // Null from Sql shows no row was written for the rejected version.
            Assert.Null(Sql("SELECT Id FROM Financeiro_Versoes WHERE Id = @p0", versao.Id.ToString()));
        }

        [Fact]
        public void UltimaVersao_EADeMaiorNumero()
        {
            // As text "900.9" sorts after "900.10", so expecting 900.10 as the latest shows the
            // comparison is numeric on the version parts.
            var versoes = new[] { Nova(900, 10), Nova(900, 9), Nova(900, 2) };
            // A foreach variable cannot be passed by ref, so each item is copied into a local
            // first.
            foreach (var v in versoes) { var salva = v; Assert.True(Versao.TrySave(ref salva).Sucesso); }

            VersaoViewListInfo ultima;
            Assert.True(VersaoViewListInfo.TryGetUltimaVersao(out ultima).Sucesso);
            Assert.Equal("900.10", ultima.Single().VersaoAplicacao);
            Assert.Equal(versoes[0].Id, ultima.Single().Id);

            // Removes the three rows after the check.
            foreach (var v in versoes) Versao.Delete(v.Id);
        }
    }
}
