/*
 * Tests for billing records and two input objects. Bank occurrence codes (BancoCobranca) are
 * saved, listed through a SQL filter, refused on broken rules and deleted. Per-account fees by
 * occurrence (ContaCobranca) are saved and read back through a view that adds the plan name. Two
 * data objects have their validity checked as fields change. Failed saves come back as messages
 * holding the rule text.
 */
using System;
using System.Linq;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Contas.BancosCobranca;
using FinanceiroLibrary.Contas.ContasCobranca;
using FinanceiroLibrary.Contas.Recebimentos.Cobranca;
using OtimizaCoreSF;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class ContaCobrancaTests : Banco
    {
        [Fact]
        public void BancoCobranca_RegistraListaEExclui()
        {
            BancoCobranca ocorrencia;
            Assert.True(BancoCobranca.TryNew(out ocorrencia).Sucesso);
            ocorrencia.BancoCodigo = 341;
            ocorrencia.OcorrenciaCodigo = "02";
            var descricao = Unico("Entrada confirmada ");
            ocorrencia.Descricao = descricao;
            Assert.True(BancoCobranca.TrySave(ref ocorrencia).Sucesso);

            // The filter is a raw SQL fragment on the test's own description, so only this record
            // is counted.
            var filtro = "Descricao = '" + descricao + "'";
            var lista = BancoCobrancaViewListInfo.Get(filtro, "OcorrenciaCodigo");
            Assert.Equal(341, lista.Single().BancoCodigo);
            Assert.Equal(1, BancoCobrancaViewListInfo.GetCount(filtro));

            BancoCobranca lida;
            Assert.True(BancoCobranca.TryGet(ocorrencia.Id, out lida).Sucesso);
            lida.MotivoCodigo = "1234";
            // TrySave puts broken rules in the message: a MotivoCodigo over 3 characters, then an
            // empty OcorrenciaCodigo.
            Assert.Contains("MotivoCodigo pode ter no máximo 3 caracteres.", BancoCobranca.TrySave(ref lida).Descricao);
            lida.MotivoCodigo = "";
            lida.OcorrenciaCodigo = "";
            Assert.Contains("OcorrenciaCodigo é obrigatório.", BancoCobranca.TrySave(ref lida).Descricao);

            // The record is read again, since lida still holds the refused edits; Delete followed
            // by Save removes the row.
            lida = BancoCobranca.Get(ocorrencia.Id);
            lida.Delete();
            lida.Save();
            Assert.False(BancoCobranca.TryGet(ocorrencia.Id, out lida).Sucesso);
        }

        [Fact]
        public void ContaCobranca_TarifaPorOcorrencia()
        {
            var conta = ContaTests.Salva(Unico("Cobrança "), ContaTipoEnum.Cobranca);
            var planoId = Guid.NewGuid();
            // The plan row is written straight to the table; its Codigo is the first 20 characters
            // of the id's text.
            Sql("INSERT INTO Financeiro_PlanoContas (Id, Codigo, Nome, RegistroVersao) VALUES (@p0, LEFT(@p0, 20), 'Tarifas bancárias', 0)", planoId);

            ContaCobranca tarifa;
            Mensagem mensagem;
            Assert.True(ContaCobranca.TryNew(out tarifa, out mensagem));
            tarifa.ContaId = conta.Id;
            tarifa.OcorrenciaCodigo = "06";
            // Saving without Descricao fails, and the out message lists the rule.
            Assert.False(ContaCobranca.TrySave(ref tarifa, out mensagem));
            Assert.Contains("Descricao é obrigatório.", mensagem.Descricao);
            tarifa.Descricao = "Liquidação";
            tarifa.ValorUnitario = 2.5m;
            tarifa.PlanoContaId = planoId;
            Assert.True(ContaCobranca.TrySave(ref tarifa, out mensagem), mensagem.Descricao);

            // The view exposes the plan's name as PlanoContaNome.
            var item = ContaCobrancaViewListInfo.Get("ContaId = '" + conta.Id + "' AND OcorrenciaCodigo = '06'").Single();
            Assert.Equal(2.5m, item.ValorUnitario);
            Assert.Equal("Tarifas bancárias", item.PlanoContaNome);

            Assert.True(ContaCobranca.TryDelete(tarifa.Id, out mensagem));
            Assert.False(ContaCobranca.TryGet(tarifa.Id, out tarifa, out mensagem));
        }

        [Fact]
        public void ConfirmacaoMovimentacao_ContaDestinoPreencheAUnidade()
        {
            var dados = new ConfirmacaoMovimentacaoDados();
            // A new instance already breaks the destination rule. Setting ContaDestinoId fills in
            // the account's unit name.
            Assert.Contains("A Conta de Destino deve ser informada.", dados.BrokenRulesCollection.ToString());
            dados.ContaDestinoId = ContaTests.Salva(Unico("Destino ")).Id;
            Assert.Equal("Unidade Exemplo", dados.UnidadeOrganizacionalNome);
            Assert.True(dados.IsValid);
            // Clearing Data_Edit breaks the date rule until a date is set again.
            dados.Data_Edit = null;
            Assert.Contains("A data deve ser informada", dados.BrokenRulesCollection.ToString());
            dados.Data_Edit = DateTime.Today;
            Assert.True(dados.IsValid);
        }

        [Fact]
        public void CobrancaDados_ProximoContatoNoFuturoESituacao()
        {
            CobrancaDados dados;
            Assert.True(CobrancaDados.TryNew(out dados).Sucesso);
            // A new record defaults the next contact to tomorrow and needs Situacao.
            Assert.Equal(DateTime.Today.AddDays(1), dados.ProximoContatoData);
            Assert.Contains("Situacao é obrigatório.", dados.BrokenRulesCollection.ToString());
            dados.Situacao = "Em negociação";
            Assert.True(dados.IsValid);
            // Today counts as not in the future; only a later day clears the rule.
            dados.ProximoContatoData = DateTime.Today;
            Assert.Contains("A data do próximo contato deve estar no futuro.", dados.BrokenRulesCollection.ToString());
            // Setting the string form with a date two days ahead updates the date and clears the
            // rule.
            dados.ProximoContatoDataString = DateTime.Today.AddDays(2).ToShortDateString();
            Assert.True(dados.IsValid);
        }
    }
}
