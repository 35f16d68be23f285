/*
 * Links service types to contracts. The helpers insert a cost centre, a unit and a type through
 * Sql, and build a contract whose fiscal data has its own cost centre. Vinculado then creates an
 * item with NovoItem and fills it from the type with ObterDadosServico. The list of items already
 * on the contract is passed in each time, because both the duplicate-type refusal and discount
 * items (which copy the main service's price) depend on it. Later tests cover the paged view, the
 * contract's editable list, the multiple-edit object and the picker lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FinanceiroLibrary.Contratos;
using FinanceiroLibrary.ItensServicosVinculados;
using FinanceiroLibrary.TiposServico;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class ItemServicoVinculadoTests : Banco
    {
        /// <summary>A cost centre, a service unit and a service type of the test's own; returns the type's id.</summary>
        public static Guid NovoTipoServico(string nome, string unidade, string identificacaoRapida, string vinculo, bool desconto, decimal valor)
        {
            var centro = Guid.NewGuid();
            var unidadeId = Guid.NewGuid();
            var tipo = Guid.NewGuid();
            // The unit and cost centre go in before the type, because the type's row points at
            // both. The vinculo argument is stored as Vinculo; in the discount tests it holds the
            // main type's IdentificacaoRapida.
            Sql("INSERT INTO Financeiro_CentrosCustos (Id, Nome, RegistroVersao) VALUES (@p0, @p1, 0)", centro, "CC " + nome);
            Sql("INSERT INTO Servicos_Unidades (Id, Nome) VALUES (@p0, @p1)", unidadeId, unidade);
            Sql("INSERT INTO Servicos_Tipos (Id, Nome, IdentificacaoRapida, Vinculo, Desconto, ValorUnitario, UnidadeId, CentroCustoId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                tipo, nome, identificacaoRapida, vinculo, desconto, valor, unidadeId, centro);
            return tipo;
        }

        /// <summary>A contract (monthly) whose fiscal data has a cost centre of its own.</summary>
        public static Contrato ContratoComCentro(out Guid centroId)
        {
            var contrato = ContratoTests.Salvo(Unico("SV-"));
            var dadoFiscal = ContratoDadoFiscalTests.DadoFiscalSalvo(contrato.Id, "");
            // The fiscal data is first saved with no centre, then given a new cost centre and
            // saved again. The same assignment also fills the out parameter, so tests can compare
            // against it later.
            dadoFiscal.CentroCustoId = centroId = CentroCustoPlanoContaTests.CentroSalvo(Unico("Centro "), Guid.Empty, 0).Id;
            Assert.True(ContratosDadosFiscais.ContratoDadoFiscal.TrySave(ref dadoFiscal).Sucesso);
            return contrato;
        }

        public static ItemServicoVinculado Vinculado(Contrato contrato, Guid tipoId, List<ItemServicoVinculado> itens)
        {
            ItemServicoVinculado item;
            Assert.True(ItemServicoVinculado.NovoItem(contrato, out item).Sucesso);
            // ServicoTipoId is set before ObterDadosServico runs. That call copies the type's
            // price and unit into the unsaved item and reads itens, the items already on the
            // contract.
            item.ServicoTipoId = tipoId;
            item.ObterDadosServico(tipoId, itens);
            return item;
        }

        [Fact]
        public void VincularServico_UmTipoUmaVezPorContrato()
        {
            Guid centro;
            var contrato = ContratoComCentro(out centro);
            var nome = Unico("Laudo ");
            var tipo = NovoTipoServico(nome, "UN", Unico("L"), "", false, 50m);

            var item = Vinculado(contrato, tipo, new List<ItemServicoVinculado>());
            // The cost centre comes from the contract's fiscal data, not from the centre
            // NovoTipoServico made for the type. Price 50 and unit UN come from the type, and
            // apuration starts as ME.
            Assert.Equal("ME", item.TipoApuracao);
            Assert.Equal(centro, item.CentroCustoId);
            Assert.Equal(50m, item.ValorUnitario);
            Assert.Equal("UN", item.UnidadeNome);
            var mensagem = item.TrySave();
            Assert.True(mensagem.Sucesso, mensagem.Descricao);

            List<ItemServicoVinculado> salvos;
            Assert.True(ItemServicoVinculado.TrySelectByContratoId(out salvos, contrato.Id).Sucesso);
            Assert.Equal(nome, salvos.Single().ServicoTipoNome);
            Assert.Equal("teste", salvos.Single().UltimaAlteracaoUsuario);

            // A second item of the same type, built against the saved list, is refused with a
            // message that names the type.
            mensagem = Vinculado(contrato, tipo, salvos).TrySave();
            Assert.False(mensagem.Sucesso);
            Assert.Equal(string.Format("O Tipo de Serviço '{0}' já existe no contrato.", nome), mensagem.Descricao);
        }

        [Fact]
        public void ServicoDeDesconto_TomaPrecoEComissaoDoServicoPrincipal()
        {
            Guid centro;
            var contrato = ContratoComCentro(out centro);
            var principal = Unico("P");
            var pai = Vinculado(contrato, NovoTipoServico(Unico("Vídeo "), "SRV", principal, "", false, 80m), new List<ItemServicoVinculado>());
            pai.ComissaoValorUnitario = 4m;
            // The discount type's Vinculo is the main type's IdentificacaoRapida, and the main
            // item is in the list passed in, so the discount item finds its main item there.
            var desconto = Vinculado(contrato, NovoTipoServico(Unico("Desconto "), "SRV", Unico("D"), principal, true, 0m), new List<ItemServicoVinculado> { pai });

            // Worked case: the discount type costs 0, yet the item takes 80 and commission 4 from
            // the main item, even though that commission was set after the main item was built.
            // The type's own 0 stays in ServicoTipoValorUnitario.
            Assert.Equal(80m, desconto.ValorUnitario);
            Assert.Equal(4m, desconto.ComissaoValorUnitario);
            Assert.Equal(0m, desconto.ServicoTipoValorUnitario);
            Assert.True(desconto.ServicoDesconto);
        }

        [Fact]
        public void ListasDoContrato_CarregamESalvamOsServicos()
        {
            Guid centro;
            var contrato = ContratoComCentro(out centro);
            var itens = new List<ItemServicoVinculado>();
            foreach (var nome in new[] { "A ", "B " })
            {
                var item = Vinculado(contrato, NovoTipoServico(Unico(nome), "UN", Unico("L"), "", false, 10m), itens);
                Assert.True(item.TrySave().Sucesso);
                // Each saved item joins itens before the next one is built, so the second item is
                // checked against the first.
                itens.Add(item);
            }

            var filtro = string.Format("ContratoId = '{0}'", contrato.Id);
            Assert.Equal(2, ItemServicoVinculadoViewListInfo.GetCount(filtro));
            // Arguments 2, 2 return only the row that is second in ServicoTipoNome order, which is
            // itens[1].
            Assert.Equal(itens[1].Id, ItemServicoVinculadoViewListInfo.Get(filtro, "ServicoTipoNome", 2, 2).Single().Id);

            var lista = ItemServicoVinculadoList.Get(contrato.Id);
            lista[0].ValorUnitario = 99m;
            lista.RemoveAt(1);
            // Saving the list writes the changed row and deletes the removed one, so a single row
            // holding 99 remains.
            Assert.True(ItemServicoVinculadoList.TrySave(ref lista).Sucesso);
            Assert.Equal(99m, ItemServicoVinculadoList.Get(contrato.Id).Single().ValorUnitario);
        }

        [Fact]
        public void EdicaoMultipla_MarcaDiferencasESalvaOValorComum()
        {
            var tipo = NovoTipoServico(Unico("Laudo "), "UN", Unico("L"), "", false, 50m);
            var itens = new List<ItemServicoVinculado>();
            foreach (var valor in new[] { 50m, 60m })
            {
                Guid centro;
                var item = Vinculado(ContratoComCentro(out centro), tipo, itens);
                item.ValorUnitario = valor;
                Assert.True(item.TrySave().Sucesso);
                itens.Add(item);
            }

            // The two items share one type across two contracts, priced 50 and 60. The editor
            // marks a field Yellow where the items differ and White where they agree, and it
            // starts clean.
            var edicao = ItemServicoVinculadoEdicaoMultipla.New(itens);
            Assert.Equal(Color.Yellow, edicao.ValorUnitarioBkColor[tipo]);
            Assert.Equal(Color.White, edicao.TipoApuracaoBkColor[tipo]);
            Assert.False(edicao.IsDirty);

            edicao.SetValorUnitario(tipo, 70m);
            Assert.True(edicao.IsDirty);
            // Salvar writes the common 70 to each item plus one history row per item, using the
            // item's ContratoId as ObjetoId. That gives 2 rows across the two contracts.
            foreach (var item in itens) Assert.True(edicao.Salvar(item).Sucesso);
            Assert.All(itens, i => Assert.Equal(70m, ItemServicoVinculado.Get(i.Id).ValorUnitario));
            Assert.Equal(2L, Sql("SELECT COUNT(*) FROM Principal_Historicos WHERE Objeto = 'ItemServicoVinculado' AND Informacao = 'ALTERADO COM EDIÇÃO MÚLTIPLA' AND ObjetoId IN (@p0, @p1)", itens[0].ContratoId, itens[1].ContratoId));

            Assert.True(edicao.DesfazerAlteracoes().Sucesso);
            Assert.False(edicao.IsDirty);
        }

        [Fact]
        public void EdicaoMultipla_AdicionarServicoTrazOsVinculados()
        {
            Guid centro;
            var contrato = ContratoComCentro(out centro);
            var principal = Unico("P");
            var pai = NovoTipoServico(Unico("Vídeo "), "SRV", principal, "", false, 80m);
            var filho = NovoTipoServico(Unico("Desconto "), "SRV", Unico("D"), principal, true, 0m);
            var edicao = ItemServicoVinculadoEdicaoMultipla.New(new List<ItemServicoVinculado>());

            // Starting from no items, adding the main type's item also brings in the linked
            // discount type, whose item is priced 80 from the main one.
            Assert.True(edicao.AdicionarItemServico(Vinculado(contrato, pai, new List<ItemServicoVinculado>()), pai).Sucesso);
            Assert.Equal(new[] { pai, filho }, edicao.TiposServicoVinculados);
            Assert.Equal(80m, edicao.ListaItensServicoVinculados.Single(i => i.ServicoTipoId == filho).ValorUnitario);
            Assert.True(edicao.IsSavable);
        }

        [Fact]
        public void ListaDeServicosDoContrato_PorNome()
        {
            Guid centro;
            var contrato = ContratoComCentro(out centro);
            var item = Vinculado(contrato, NovoTipoServico(Unico("Laudo "), "UN", Unico("L"), "", false, 10m), new List<ItemServicoVinculado>());
            Assert.True(item.TrySave().Sucesso);

            var lista = ItemServicoVinculadoTipoListValue.GetItensServicoVinculadoPorContrato(contrato.Id);
            // The contract's picker list begins with a Guid.Empty entry labelled (SELECIONE),
            // placed before the items.
            Assert.Equal(new[] { Guid.Empty, item.Id }, lista.Select(p => p.Key));
            Assert.Equal("(SELECIONE)", lista[0].Value);
            Assert.Contains(ItemServicoVinculadoTipoListValue.GetItensServicoVinculadoListValue(), p => p.Key == item.Id);
            Assert.Equal(new[] { "A", "ME", "QU" }, ApuracaoListValue.Get().Select(p => p.Key));
        }
    }
}
