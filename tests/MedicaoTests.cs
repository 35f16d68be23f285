/*
 * Tests contract measurements and their items: saving and reading back, item totals, the paid
 * status derived from entries linked to a measurement, cancellation reasons and deletion, searches
 * with item lists, and the measurements report. The static Salva helper creates a contract with
 * its cost centre, a "Boleto" document type and an open measurement for the March competence, then
 * one item per tuple, each with discount quantity 2, unit value 15 and unit commission 1.5, so the
 * totals asserted in the tests follow from those numbers. The private Lancamento helper saves a 60
 * credit on a fresh account and links it to a measurement through MedicaoId and Referencia.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Contratos;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.Medicoes;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class MedicaoTests : Banco
    {
        /// <summary>A saved measurement of a new contract (March 2026), with one item per (service type, quantity).</summary>
        public static Medicao Salva(out Contrato contrato, params Tuple<Guid, int>[] itens)
        {
            Guid centro;
            // ContratoComCentro also hands back the contract's cost centre, which every item
            // created below uses.
            contrato = ItemServicoVinculadoTests.ContratoComCentro(out centro);
            // DefinirContrato takes the contract's list info, read here filtered by its id within
            // the fixture unit.
            var info = ContratoViewListInfo.Get(string.Format("Id = '{0}'", contrato.Id), UnidadeId).FindBy(contrato.Id);
            var documento = Guid.NewGuid();
            Sql("INSERT INTO Financeiro_DocumentosTipos (Id, GrupoGerencialId, Nome) VALUES (@p0, @p1, 'Boleto')", documento, GrupoId);

            Medicao medicao;
            Assert.True(Medicao.TryNew(out medicao).Sucesso);
            medicao.DefinirContato(ContatoId, "12.345.678/0001-95", "Cliente Exemplo", "Cliente Exemplo S/A", "Curitiba", "PR");
            medicao.DefinirContrato(info, contrato.Numero);
            medicao.DefinirDocumentoTipo(documento, "Boleto");
            medicao.Referencia = "Março/2026";
            medicao.CompetenciaDataInicial = new DateTime(2026, 3, 1);
            medicao.CompetenciaDataFinal = new DateTime(2026, 3, 31);
            // Measurements are saved with status Aberta; the cancellation test changes it later.
            medicao.Status = StatusMedicaoListValue.GetCodigo(StatusMedicaoEnum.Aberta);
            var mensagem = medicao.TrySave();
            Assert.True(mensagem.Sucesso, mensagem.Descricao);

            foreach (var tipo in itens)
            {
                ItemMedicao item;
                Assert.True(ItemMedicao.TryNew(out item).Sucesso);
                item.MedicaoId = medicao.Id;
                item.ServicoId = tipo.Item1;
                item.TipoApuracao = "ME";
                item.CentroCustoId = centro;
                item.Quantidade = tipo.Item2;
                item.QuantidadeDesconto = 2;
                item.ValorUnitario = 15m;
                item.ComissaoValorUnitario = 1.5m;
                // RecalcularValores derives totals from the values set above: quantity 10 minus
                // discount 2 gives 8 units, 8 × 15 = 120 and 8 × 1.5 = 12 commission, as the first
                // test asserts.
                item.RecalcularValores();
                mensagem = item.TrySave();
                Assert.True(mensagem.Sucesso, mensagem.Descricao);
            }
            return medicao;
        }

        /// <summary>
        /// Saves a 60 credit dated in April on a new account of the given type and links it to the
        /// measurement with the given reference; callers assign the returned id to LancamentoId
        /// when the measurement should point at it.
        /// </summary>
        private static Guid Lancamento(Guid medicaoId, ContaTipoEnum tipoConta, string referencia)
        {
            var lancamento = LancamentoTests.Salvo(ContaTests.Salva(Unico("Conta "), tipoConta).Id, LancamentoTipoEnum.Credito, 60m, "Medição", new DateTime(2026, 4, 10));
            lancamento.Referencia = referencia;
            lancamento.MedicaoId = medicaoId;
            Assert.True(lancamento.TrySave().Sucesso);
            return lancamento.Id;
        }

        [Fact]
        public void RegistrarMedicao_ItemDe10Menos2A15Totaliza120()
        {
            Contrato contrato;
            var medicao = Salva(out contrato, Tuple.Create(ItemServicoVinculadoTests.NovoTipoServico(Unico("Laudo "), "UN", Unico("L"), "", false, 15m), 10));
            // Saving assigns a positive Sequencia, which the read-back must match.
            Assert.True(medicao.Sequencia > 0);

            Medicao lida;
            Assert.True(Medicao.TryGet(medicao.Id, out lida).Sucesso);
            Assert.Equal(medicao.Sequencia, lida.Sequencia);
            Assert.Equal(contrato.Numero, lida.ContratoNumero);
            // The read-back joins the CPF/CNPJ and the contact name in one string.
            Assert.Equal("12.345.678/0001-95 - Cliente Exemplo", lida.ContatoCpfCnpjNomeRazaoSocial);
            Assert.Equal("Boleto", lida.DocumentoTipoNome);
            Assert.Equal("Aberta", lida.StatusString);
            // No entry is linked yet, so the paid status reads "Não".
            Assert.Equal("Não", lida.MedicaoPaga);

            List<ItemMedicao> itens;
            Assert.True(ItemMedicao.TrySelectByMedicaoId(out itens, medicao.Id).Sucesso);
            var item = itens.Single();
            // 10 − 2 = 8 units; 8 × 15 = 120 and 8 × 1.5 = 12; code "ME" is shown as "MENSAL".
            Assert.Equal(8, item.QuantidadeTotal);
            Assert.Equal(120.00m, item.ValorTotal);
            Assert.Equal(12.00m, item.ComissaoValorTotal);
            Assert.Equal("MENSAL", item.TipoApuracaoFormatado);
            Assert.Equal(8, item.UnidadesCobradas);
        }

        [Fact]
        public void MedicaoPaga_PelosLancamentosGerados()
        {
            Contrato contrato;
            var medicao = Salva(out contrato);
            // One linked entry with reference "Medição" makes the measurement read as paid, "Sim".
            medicao.LancamentoId = Lancamento(medicao.Id, ContaTipoEnum.Capital, "Medição");
            Assert.True(medicao.TrySave().Sucesso);
            Assert.Equal("Sim", Medicao.Get(medicao.Id).MedicaoPaga);

            var parcelada = Salva(out contrato);
            // With two linked entries whose references carry installment numbers 1/2 and 2/2, the
            // status reads "Parcelado".
            parcelada.LancamentoId = Lancamento(parcelada.Id, ContaTipoEnum.Capital, "Medição Parcela 1/2");
            Lancamento(parcelada.Id, ContaTipoEnum.Cobranca, "Medição Parcela 2/2");
            Assert.True(parcelada.TrySave().Sucesso);
            Assert.Equal("Parcelado", Medicao.Get(parcelada.Id).MedicaoPaga);

            List<Lancamento> lancamentos;
            // With true, GetByMedicao returns both entries, including the one on the Cobranca
            // account.
            Assert.True(FinanceiroLibrary.Lancamentos.Lancamento.GetByMedicao(parcelada.Id, out lancamentos, true).Sucesso);
            Assert.Equal(2, lancamentos.Count);
        }

        [Fact]
        public void CancelarEExcluirMedicao_MotivosDosCancelamentos()
        {
            Contrato contrato;
            var medicao = Salva(out contrato, Tuple.Create(ItemServicoVinculadoTests.NovoTipoServico(Unico("Laudo "), "UN", Unico("L"), "", false, 15m), 3));
            var motivo = Unico("Cliente desistiu ");
            medicao.Status = StatusMedicaoListValue.GetCodigo(StatusMedicaoEnum.Cancelada);
            medicao.MotivoCancelamento = motivo;
            Assert.True(medicao.TrySave().Sucesso);
            Assert.Equal("Cancelada", Medicao.Get(medicao.Id).StatusString);

            List<MotivoCancelamentoItem> motivos;
            // Searching with the reason minus its first eight characters still finds it, so the
            // match is partial; the same search under status Aberta returns nothing.
            Assert.True(Medicao.TrySelectMotivosCancelamento(out motivos, motivo.Substring(8), StatusMedicaoEnum.Cancelada).Sucesso);
            Assert.Equal(motivo, motivos.Single().MotivoCancelamento);
            Assert.True(Medicao.TrySelectMotivosCancelamento(out motivos, motivo, StatusMedicaoEnum.Aberta).Sucesso);
            Assert.Empty(motivos);

            // Delete marks the measurement and TrySave performs the removal; the item count read
            // afterwards shows its items are removed too.
            medicao.Delete();
            Assert.True(medicao.TrySave().Sucesso);
            Medicao lida;
            Assert.False(Medicao.TryGet(medicao.Id, out lida).Sucesso);
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM Servicos_ItensMedicao WHERE MedicaoId = @p0", medicao.Id));
        }

        [Fact]
        public void PesquisarMedicoes_ListasDeMedicoesEItens()
        {
            Contrato contrato;
            var tipo = ItemServicoVinculadoTests.NovoTipoServico(Unico("Laudo "), "UN", Unico("L"), "", false, 15m);
            // Two items of one service type, with quantities 10 and 4.
            var medicao = Salva(out contrato, Tuple.Create(tipo, 10), Tuple.Create(tipo, 4));

            var pesquisa = MedicaoPesquisa.New();
            // The March competence range, the fixture unit and the contract number as generic text
            // find the measurement; moving the start to April excludes it.
            pesquisa.CompetenciaInicial = new DateTime(2026, 3, 1);
            pesquisa.CompetenciaFinal = new DateTime(2026, 3, 31);
            pesquisa.UnidadeOrganizacionalId = UnidadeId;
            pesquisa.GenericFilter = contrato.Numero;
            var medicoes = MedicaoViewListInfo.Get(pesquisa.GetFilter());
            Assert.Equal(medicao.Id, medicoes.Single().Id);
            pesquisa.CompetenciaInicial = new DateTime(2026, 4, 1);
            Assert.Empty(MedicaoViewListInfo.Get(pesquisa.GetFilter()));

            var itens = ItemMedicaoViewListInfo.Get(string.Format("MedicaoId = '{0}'", medicao.Id));
            Assert.Equal(2, itens.Count);
            // The third argument is a sort expression: "Quantidade" yields 4, 10 and "Quantidade
            // DESC" yields 10, 4.
            Assert.Equal(new[] { 4, 10 }, ItemMedicaoViewListInfo.Get(string.Format("MedicaoId = '{0}'", medicao.Id), "Quantidade").Select(i => i.Quantidade));
            Assert.Equal(new[] { 10, 4 }, ItemMedicaoViewListInfo.Get(string.Format("MedicaoId = '{0}'", medicao.Id), "Quantidade DESC").Select(i => i.Quantidade));
            int indice;
            var vinculado = Guid.NewGuid();
            // The link id is set only in memory on the second item, and
            // FindByItemServicoVinculadoId reports its index 1.
            itens[1].ItemServicoVinculadoId = vinculado;
            Assert.True(itens.FindByItemServicoVinculadoId(vinculado, out indice));
            Assert.Equal(1, indice);
            // Removing the first item and saving the list deletes it from the database and stores
            // the link id on the remaining item, which the fresh read confirms.
            itens.RemoveAt(0);
            Assert.True(ItemMedicaoViewListInfo.TrySave(ref itens).Sucesso);
            Assert.Equal(vinculado, ItemMedicaoViewListInfo.Get(string.Format("MedicaoId = '{0}'", medicao.Id)).Single().ItemServicoVinculadoId);
        }

        [Fact]
        public void RelatorioDeMedicoes_UnidadesCobradasEPagamento()
        {
            Contrato contrato;
            // Two service types with different units, "UN" and "SRV", each with the default
            // discount of 2.
            var medicao = Salva(out contrato,
                Tuple.Create(ItemServicoVinculadoTests.NovoTipoServico(Unico("Laudo "), "UN", Unico("L"), "", false, 15m), 10),
                Tuple.Create(ItemServicoVinculadoTests.NovoTipoServico(Unico("Vistoria "), "SRV", Unico("S"), "", false, 15m), 5));
            medicao.LancamentoId = Lancamento(medicao.Id, ContaTipoEnum.Capital, "Medição");
            Assert.True(medicao.TrySave().Sucesso);

            var pesquisa = RelatorioMedicoesPesquisa.New();
            pesquisa.MedicaoCompetenciaInicial = new DateTime(2026, 3, 1);
            pesquisa.MedicaoCompetenciaFinal = new DateTime(2026, 3, 31);
            pesquisa.ClienteCpfCnpj = "12.345.678/0001-95";
            pesquisa.MedicaoId = medicao.Id;
            pesquisa.UF = "PR";
            List<RelatorioMedicoesInfo> linhas;
            var mensagem = RelatorioMedicoesInfo.TrySelect(out linhas, pesquisa.GetFilter());
            Assert.True(mensagem.Sucesso, mensagem.Descricao);

            // Ordering by the unit puts the "UN" row first: it reports 8 charged units, while the
            // "SRV" row reports 0 though its quantity after discount is 3.
            Assert.Equal(new[] { 8, 0 }, linhas.OrderBy(l => l.UnidadeNome == "SRV").Select(l => l.UnidadesCobradas));
            Assert.All(linhas, l => Assert.Equal("Sim", l.MedicaoPaga));
            Assert.All(linhas, l => Assert.Equal("Aberta", l.Status));
            Assert.All(linhas, l => Assert.Equal("Mensal", l.TipoApuracao));
            // The data set representation holds one row per item in its items table.
            Assert.Equal(2, RelatorioMedicoesInfo.GetDataSetRepresentation(linhas).Tables["RelatorioMedicaoItens"].Rows.Count);

            // Filtering by entry date from the day after the linked entry's date leaves no rows.
            pesquisa.PesquisarPorDataLancamento = true;
            pesquisa.LancamentoDataInicial = new DateTime(2026, 4, 11);
            pesquisa.LancamentoDataFinal = new DateTime(2026, 4, 30);
            Assert.True(RelatorioMedicoesInfo.TrySelect(out linhas, pesquisa.GetFilter()).Sucesso);
            Assert.Empty(linhas);
        }
    }
}
