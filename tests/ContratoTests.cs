/*
 * Tests the contract business object. One helper builds a valid unsaved contract for the shared
 * unit and contact, and another saves it. The facts cover round-trip persistence with joined
 * display fields, validation rules, readable messages for duplicate numbers and missing units,
 * refusal of concurrent edits, a contact without a document, and the calculation of the next
 * billing date.
 */
using System;
using FinanceiroLibrary.Contratos;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class ContratoTests : Banco
    {
        /// <summary>
        /// Returns an unsaved contract that passes every rule: monthly apuração, preferred billing
        /// days 5 and 20, and a due date one year after emission. Callers change single fields to
        /// break one rule at a time.
        /// </summary>
        public static Contrato NovoContrato(string numero)
        {
            Contrato contrato;
            Assert.True(Contrato.TryNew(out contrato).Sucesso);
            contrato.UnidadeOrganizacionalId = UnidadeId;
            contrato.DefinirContato(ContatoId, "12.345.678/0001-95", "Cliente Exemplo S/A");
            contrato.Numero = numero;
            contrato.Resumo = "Manutenção";
            contrato.TipoApuracao = "M";
            contrato.PrazoPagamento = 10;
            contrato.FaturamentoDatasPreferenciais = "5;20";
            contrato.Valor = 1500.50m;
            contrato.DataEmissao = new DateTime(2026, 1, 10);
            contrato.DataVencimento = new DateTime(2027, 1, 10);
            return contrato;
        }

        public static Contrato Salvo(string numero)
        {
            var contrato = NovoContrato(numero);
            var mensagem = Contrato.TrySave(ref contrato);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return contrato;
        }

        [Fact]
        public void RegistrarContrato_SalvaObtemAlteraEExclui()
        {
            var numero = Unico("CT-");
            var contrato = Salvo(numero);

            Contrato lido;
            Assert.True(Contrato.TryGet(contrato.Id, out lido).Sucesso);
            Assert.Equal(numero, lido.Numero);
            Assert.Equal(1500.50m, lido.Valor);
            Assert.Equal("Unidade Exemplo Ltda", lido.UnidadeOrganizacionalNome);
            // Contato joins the document and the name with a dash; the test for a contact without
            // CPF/CNPJ covers the case with no document.
            Assert.Equal("12.345.678/0001-95 - Cliente Exemplo S/A", lido.Contato);
            Assert.Equal("MENSAL", lido.TipoApuracaoText);
            Assert.Equal("teste", lido.EntradaUsuario);
            Assert.Equal(new DateTime(2027, 1, 10), lido.DataVencimento);
            Assert.Equal(numero, Contrato.ObterNome(contrato.Id));

            lido.Resumo = "Alterado";
            Assert.True(Contrato.TrySave(ref lido).Sucesso);
            Assert.Equal("Alterado", Contrato.Get(contrato.Id).Resumo);

            Assert.True(Contrato.TryDelete(contrato.Id).Sucesso);
            Assert.False(Contrato.TryGet(contrato.Id, out lido).Sucesso);
        }

        [Fact]
        public void Regras_RecusamContratoInvalido()
        {
            // An empty number breaks a rule, and TrySave reports the property name in its
            // description instead of throwing.
            var contrato = NovoContrato("");
            var mensagem = Contrato.TrySave(ref contrato);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("Numero", mensagem.Descricao);

            contrato.Numero = "X";
            Assert.True(contrato.IsValid);
            // Each preferred day must be numeric and between 1 and 30. Each bad value gives its
            // own rule message, and the empty string clears them.
            contrato.FaturamentoDatasPreferenciais = "5;31";
            Assert.Contains("no máximo 30", contrato.BrokenRulesCollection.ToString());
            contrato.FaturamentoDatasPreferenciais = "5;a";
            Assert.Contains("Somente números", contrato.BrokenRulesCollection.ToString());
            contrato.FaturamentoDatasPreferenciais = "0";
            Assert.Contains("no mínimo 1", contrato.BrokenRulesCollection.ToString());
            contrato.FaturamentoDatasPreferenciais = "";

            // A due date before emission breaks the ordering rule, and moving it after emission
            // makes the contract valid again.
            contrato.DataVencimento = new DateTime(2025, 1, 1);
            Assert.Contains("posterior à data de emissão", contrato.BrokenRulesCollection.ToString());
            contrato.DataVencimento = new DateTime(2027, 1, 1);
            Assert.True(contrato.IsValid);

            // Annual apuração ("A") also requires a billing month.
            contrato.TipoApuracao = "A";
            Assert.Contains("apuração anual", contrato.BrokenRulesCollection.ToString());
            contrato.MesFaturamento = 3;
            Assert.True(contrato.IsValid);

            Contrato semContato;
            // A new contract that has only a number has no contact, which breaks its own rule.
            Contrato.TryNew(out semContato);
            semContato.Numero = "Y";
            Assert.Contains("O contato deve ser informado", semContato.BrokenRulesCollection.ToString());
        }

        [Fact]
        public void NumeroRepetidoNaUnidade_DaMensagemAmigavel()
        {
            var numero = Unico("DUP-");
            Salvo(numero);
            var repetido = NovoContrato(numero);
            var mensagem = Contrato.TrySave(ref repetido);
            Assert.False(mensagem.Sucesso);
            // The duplicate is reported as a message naming the number and the unit, prefixed with
            // "Falha ao salvar:".
            Assert.Equal("Falha ao salvar: Já existe um contrato com o número " + numero + " nesta unidade organizacional.", mensagem.Descricao);
        }

        [Fact]
        public void UnidadeInexistente_DaMensagemAmigavel()
        {
            var contrato = NovoContrato(Unico("UN-"));
            // A random unit id points to no unit, and the message names the missing unit.
            contrato.UnidadeOrganizacionalId = Guid.NewGuid();
            var mensagem = Contrato.TrySave(ref contrato);
            Assert.Contains("A unidade organizacional informada no contrato não existe.", mensagem.Descricao);
        }

        [Fact]
        public void AlteracaoConcorrente_ERecusada()
        {
            var id = Salvo(Unico("VER-")).Id;
            // Both copies are read before either is saved. Once the first is saved, the second
            // holds stale data, and its save must fail with the concurrency message.
            var primeiro = Contrato.Get(id);
            var segundo = Contrato.Get(id);
            primeiro.Resumo = "Primeiro";
            Assert.True(Contrato.TrySave(ref primeiro).Sucesso);
            segundo.Resumo = "Segundo";
            var mensagem = Contrato.TrySave(ref segundo);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("alterado ou excluído por outro usuário", mensagem.Descricao);
        }

        [Fact]
        public void ContatoSemCpfCnpj_MostraSoONome()
        {
            var contatoId = Guid.NewGuid();
            Sql("INSERT INTO Principal_Contatos (Id, NomeRazaoSocial) VALUES (@p0, 'Sem Documento')", contatoId);
            var contrato = NovoContrato(Unico("SD-"));
            // A null document makes Contato show only the name, with no dash.
            contrato.DefinirContato(contatoId, null, "Sem Documento");
            Assert.True(Contrato.TrySave(ref contrato).Sucesso);
            Assert.Equal("Sem Documento", Contrato.Get(contrato.Id).Contato);
        }

        [Fact]
        public void ProximoFaturamento_SegueDatasPreferenciaisEDiaUtil()
        {
            var emissao = new DateTime(2026, 3, 10); // terça-feira
            // With no preferred days the result is emission plus the payment term, and a term of 0
            // falls back to 15 days.
            Assert.Equal(emissao.AddDays(7), Contrato.ObterDataProximoFaturamento(emissao, 7, ""));
            Assert.Equal(emissao.AddDays(15), Contrato.ObterDataProximoFaturamento(emissao, 0, ""));
            // With preferred days, the earliest one after emission wins whatever its place in the
            // list, and a space after the separator is accepted. From day 10 this gives day 20 of
            // the same month, or the 5th of the next month when 5 is the only preference.
            Assert.Equal(new DateTime(2026, 3, 20), Contrato.ObterDataProximoFaturamento(emissao, 7, "20; 5"));
            Assert.Equal(new DateTime(2026, 4, 5), Contrato.ObterDataProximoFaturamento(emissao, 7, "5"));
            // A preferred day past the month's end is clamped to the last day, so day 30 after
            // January 31 lands on February 28.
            Assert.Equal(new DateTime(2026, 2, 28), Contrato.ObterDataProximoFaturamento(new DateTime(2026, 1, 31), 0, "30"));
            // 21/03/2026 is a Saturday and 22/03/2026 a Sunday: both move to Monday 23/03.
            Assert.Equal(new DateTime(2026, 3, 23), Contrato.ObterDataProximoFaturamentoDiaUtil(emissao, 0, "21"));
            Assert.Equal(new DateTime(2026, 3, 23), Contrato.ObterDataProximoFaturamentoDiaUtil(emissao, 0, "22"));
        }
    }
}
