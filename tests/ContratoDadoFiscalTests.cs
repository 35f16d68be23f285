/*
 * Covers a contract's fiscal data, which is keyed by the contract id. The facts check saving and
 * reading it with the cost-centre and chart-of-accounts names joined in, and the rules tied to the
 * nature-of-operation code. They also check the fallback to the organisational unit's fiscal data
 * when a contract has none, and the multiple-edit object that applies only edited fields to
 * several contracts and their fiscal data at once. Contracts, cost centres and accounts come from
 * helpers in sibling test classes, and some rows are inserted with raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FinanceiroLibrary.Contratos;
using FinanceiroLibrary.ContratosDadosFiscais;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class ContratoDadoFiscalTests : Banco
    {
        /// <summary>
        /// Saves fiscal data for an existing contract with nature-of-operation code 1, which needs
        /// no out-of-municipality fields, and fails the test with the save message if saving fails.
        /// </summary>
        public static ContratoDadoFiscal DadoFiscalSalvo(Guid contratoId, string observacaoBoleto)
        {
            ContratoDadoFiscal dadoFiscal;
            Assert.True(ContratoDadoFiscal.TryNew(out dadoFiscal).Sucesso);
            dadoFiscal.ContratoId = contratoId;
            dadoFiscal.CodigoNaturezaOperacao = 1;
            dadoFiscal.ObservacaoBoleto = observacaoBoleto;
            var mensagem = ContratoDadoFiscal.TrySave(ref dadoFiscal);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return dadoFiscal;
        }

        [Fact]
        public void DadosFiscaisDoContrato_SalvaObtemAlteraEExclui()
        {
            var contrato = ContratoTests.Salvo(Unico("DF-"));
            var centro = CentroCustoPlanoContaTests.CentroSalvo(Unico("Centro "), Guid.Empty, 0);
            var plano = CentroCustoPlanoContaTests.PlanoSalvo(Unico("F"), "R", Guid.Empty, 0);
            var dadoFiscal = DadoFiscalSalvo(contrato.Id, "Pagável em qualquer banco");
            dadoFiscal.CentroCustoId = centro.Id;
            dadoFiscal.PlanoContaId = plano.Id;
            dadoFiscal.EmitirBoleto = true;
            Assert.True(ContratoDadoFiscal.TrySave(ref dadoFiscal).Sucesso);

            ContratoDadoFiscal lido;
            // TryGet takes the contract id, because the fiscal data belongs to one contract.
            Assert.True(ContratoDadoFiscal.TryGet(contrato.Id, out lido).Sucesso);
            Assert.True(lido.EmitirBoleto);
            Assert.Equal(centro.Nome, lido.CentroCusto);
            Assert.Equal(plano.Nome, lido.PlanoConta);
            // The plan saved with type "R" is expected to read back with the type text Receita.
            Assert.Equal("Receita", lido.PlanoContaTipoString);
            // The contract view list also carries the cost-centre name, so the same join is
            // checked from the contract side.
            Assert.Equal(centro.Nome, ContratoViewListInfo.GetById(contrato.Id).Single().CentroCustoNome);

            // A random id refers to no cost centre, so the save must fail with a readable message
            // instead of an exception.
            lido.CentroCustoId = Guid.NewGuid();
            Assert.Contains("O centro de custo informado nos dados fiscais do contrato não existe.", ContratoDadoFiscal.TrySave(ref lido).Descricao);

            Assert.True(ContratoDadoFiscal.TryDelete(contrato.Id).Sucesso);
            Assert.False(ContratoDadoFiscal.TryGet(contrato.Id, out lido).Sucesso);
        }

        [Fact]
        public void TributacaoForaDoMunicipio_ExigeMunicipioUfIbgeEAliquota()
        {
            var contrato = ContratoTests.Salvo(Unico("FM-"));
            ContratoDadoFiscal dadoFiscal;
            ContratoDadoFiscal.TryNew(out dadoFiscal);
            dadoFiscal.ContratoId = contrato.Id;
            // Code 2 makes the service municipality, UF, IBGE code and ISS withholding rate
            // required, and the broken rules are checked before any save.
            dadoFiscal.CodigoNaturezaOperacao = 2;
            var regras = dadoFiscal.BrokenRulesCollection.ToString();
            Assert.Contains("O município do serviço deve ser informado", regras);
            Assert.Contains("A UF do serviço deve ser informado", regras);
            Assert.Contains("O código IBGE do Município deve ser informado", regras);
            Assert.Contains("A alíquota de retenção do ISS deve ser informada", regras);
            Assert.False(ContratoDadoFiscal.TrySave(ref dadoFiscal).Sucesso);

            dadoFiscal.MunicipioServico = "Curitiba";
            dadoFiscal.UfServico = "PR";
            dadoFiscal.MunicipioCodigoIBGE = 4106902;
            dadoFiscal.AliquotaISSRetencao = 2.5;
            Assert.True(ContratoDadoFiscal.TrySave(ref dadoFiscal).Sucesso);

            // Switching back to code 1 is expected to clear the municipality to an empty string
            // and the rate to zero at once, without a save.
            dadoFiscal.CodigoNaturezaOperacao = 1;
            Assert.Equal("", dadoFiscal.MunicipioServico);
            Assert.Equal(0, dadoFiscal.AliquotaISSRetencao);
        }

        [Fact]
        public void ContratoSemDadosFiscais_TomaOsDaUnidade()
        {
            var unidadeId = Guid.NewGuid();
            var cnaeId = Guid.NewGuid();
            // Inserts the unit and its CNAE directly, then the unit's fiscal data pointing to that
            // CNAE with nature-of-operation 1. This positional INSERT depends on the table's
            // column order.
            Sql("INSERT INTO Principal_UnidadesOrganizacionais (Id, GrupoGerencialId, NomeRazaoSocial) VALUES (@p0, @p1, 'Filial')", unidadeId, GrupoId);
            Sql("INSERT INTO Empresas_EmpresasCnaes (Id) VALUES (@p0)", cnaeId);
            Sql("INSERT INTO Fiscal_UnidadesOrganizacionaisDadosFiscais VALUES (@p0, @p1, NULL, 1)", unidadeId, cnaeId);
            var contrato = ContratoTests.NovoContrato(Unico("UF-"));
            contrato.UnidadeOrganizacionalId = unidadeId;
            Assert.True(Contrato.TrySave(ref contrato).Sucesso);

            ContratoDadoFiscal dadoFiscal;
            // With the default arguments TryGet finds nothing for the new contract. Passing false
            // is expected to build a new unsaved object filled from the unit's data, which then
            // saves like any other.
            Assert.False(ContratoDadoFiscal.TryGet(contrato.Id, out dadoFiscal).Sucesso);
            Assert.True(ContratoDadoFiscal.TryGet(contrato.Id, out dadoFiscal, false).Sucesso);
            Assert.True(dadoFiscal.IsNew);
            Assert.Equal(cnaeId, dadoFiscal.CnaeId);
            Assert.Equal(1, dadoFiscal.CodigoNaturezaOperacao);
            Assert.True(ContratoDadoFiscal.TrySave(ref dadoFiscal).Sucesso);
            Assert.Equal(cnaeId, ContratoDadoFiscal.Get(contrato.Id).CnaeId);
        }

        [Fact]
        public void EdicaoMultipla_AlteraSoOsCamposEditados()
        {
            // Builds two contracts with different summaries but the same value from NovoContrato,
            // each with fiscal data, so the multiple edit sees one differing field and one common
            // field.
            var ids = new[] { "A", "B" }.Select(r =>
            {
                var contrato = ContratoTests.NovoContrato(Unico("EM-"));
                contrato.Resumo = "Resumo " + r;
                Assert.True(Contrato.TrySave(ref contrato).Sucesso);
                DadoFiscalSalvo(contrato.Id, "Boleto " + r);
                return contrato.Id;
            }).ToList();
            var lista = ids.Select(id => ContratoViewListInfo.GetById(id).Single()).ToList();

            var edicao = ContratoEdicaoMultipla.New(lista);
            // ResumoDiff is true because the summaries differ, while ValorDiff is false and Valor
            // shows the shared value; the new object starts clean.
            Assert.True(edicao.ResumoDiff);
            Assert.False(edicao.ValorDiff);
            Assert.Equal(1500.50m, edicao.Valor);
            Assert.False(edicao.IsDirty);
            // Assigning the string form back to itself must not count as a change, so an untouched
            // value is not written.
            edicao.ValorString = edicao.ValorString;
            Assert.False(edicao.ValorChanged);

            edicao.Observacoes = "Reajuste anual";
            edicao.EmitirRecibo = true;
            // Observations go to every contract and EmitirRecibo to every fiscal data, while the
            // summaries and boleto notes keep each contract's own value.
            var mensagem = edicao.SalvarTodos();
            Assert.True(mensagem.Sucesso, mensagem.Descricao);

            for (var i = 0; i < 2; i++)
            {
                var contrato = Contrato.Get(ids[i]);
                var dadoFiscal = ContratoDadoFiscal.Get(ids[i]);
                Assert.Equal("Reajuste anual", contrato.Observacoes);
                Assert.Equal("Resumo " + "AB"[i], contrato.Resumo);
                Assert.True(dadoFiscal.EmitirRecibo);
                Assert.Equal("Boleto " + "AB"[i], dadoFiscal.ObservacaoBoleto);
                // Exactly two history rows carrying the multiple-edit text are expected per
                // contract after one SalvarTodos call; the count comes back from Sql as a long.
                Assert.Equal(2L, Sql("SELECT count(*) FROM Principal_Historicos WHERE ObjetoId = @p0 AND Informacao = 'ALTERADO COM EDIÇÃO MÚLTIPLA'", ids[i].ToString()));
            }

            // With a single contract, Salvar receives the loaded contract and its fiscal data
            // explicitly and applies the edited due date.
            var umaEdicao = ContratoEdicaoMultipla.New(new List<ContratoViewChildInfo> { lista[0] });
            umaEdicao.DataVencimento = new DateTime(2028, 1, 10);
            Assert.True(umaEdicao.Salvar(Contrato.Get(ids[0]), ContratoDadoFiscal.Get(ids[0])).Sucesso);
            Assert.Equal(new DateTime(2028, 1, 10), Contrato.Get(ids[0]).DataVencimento);
        }
    }
}
