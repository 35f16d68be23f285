/*
 * Checks contract search and the read-only view lists it feeds. The search object builds a SQL
 * filter string, and the view list runs it for a unit, then pages and counts the result. Lookup
 * helpers fetch contracts by id, by number or by contact, and the combo lists of a contact's
 * contracts and of apuração types are checked too.
 */
using System;
using System.Linq;
using FinanceiroLibrary.Contratos;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class ContratoListaTests : Banco
    {
        [Fact]
        public void PesquisarContratos_FiltraListaEPagina()
        {
            var prefixo = Unico("LS");
            var ids = Enumerable.Range(1, 3).Select(i => ContratoTests.Salvo(prefixo + "-" + i).Id).ToList();

            var pesquisa = ContratoPesquisa.New();
            pesquisa.Numero = prefixo;
            // The due-date text becomes a strict less-than against the next day's midnight, so any
            // time on the given day is included.
            pesquisa.DataVencimento = "10/01/2027";
            var filtro = pesquisa.GetFilter();
            Assert.Contains("DataVencimento < '2027-01-11T00:00:00'", filtro);

            var lista = ContratoViewListInfo.Get(filtro, UnidadeId);
            Assert.Equal(3, lista.Count);
            Assert.Equal("Cliente Exemplo S/A", lista.FindBy(ids[0]).ContatoNomeRazaoSocial);
            Assert.Equal("(41) 3333-4444", lista.FindBy(ids[0]).TelefoneCompleto1);
            Assert.Equal(3, ContratoViewListInfo.GetCount(filtro));

            // Ordered by Numero descending, the rows run 3, 2, 1. The last two arguments are
            // expected to select the second and third rows, while TotalRowCount still reports all
            // three.
            var pagina = ContratoViewListInfo.Get(Guid.Empty, UnidadeId, filtro, "Numero DESC", 2, 3);
            Assert.Equal(new[] { prefixo + "-2", prefixo + "-1" }, pagina.Select(c => c.Numero));
            Assert.Equal(3, pagina.TotalRowCount);

            Assert.Equal(ids[1], ContratoViewListInfo.GetById(ids[1]).Single().Id);
            Assert.Equal(3, ContratoViewListInfo.GetByNumero(Guid.Empty, UnidadeId, ContatoId, prefixo).Count);
            Assert.Contains(ContratoViewListInfo.GetByContatoeAtivo(ContatoId, UnidadeId), c => c.Id == ids[2]);

            // An entry date of tomorrow is expected to exclude every contract created during the
            // test.
            pesquisa.EntradaDataHora = DateTime.Today.AddDays(1).ToShortDateString();
            Assert.Empty(ContratoViewListInfo.Get(pesquisa.GetFilter(), UnidadeId));
        }

        [Fact]
        public void PesquisaGenerica_ProcuraEmVariasColunas()
        {
            var numero = Unico("GN");
            ContratoTests.Salvo(numero);
            var pesquisa = ContratoPesquisa.New();
            pesquisa.GenericFilter = numero;
            pesquisa.ContatoCpfCnpj = "12345678000195";
            // An unformatted CNPJ is stored with its punctuation added.
            Assert.Equal("12.345.678/0001-95", pesquisa.ContatoCpfCnpj);
            Assert.Single(ContratoViewListInfo.Get(pesquisa.GetFilter(), UnidadeId));
        }

        [Fact]
        public void ListasParaCombos_TrazemContratosDoContatoETiposDeApuracao()
        {
            var contrato = ContratoTests.Salvo(Unico("LV"));
            ContratoListValue lista;
            // The text passed in becomes the value of the first entry, ahead of the contracts.
            Assert.True(ContratoListValue.TryGet(ContatoId, UnidadeId, "(selecione)", out lista).Sucesso);
            Assert.Equal("(selecione)", lista[0].Value);
            Assert.Equal(contrato.Numero, lista.Value(contrato.Id));
            // A unit with a random id holds no contracts for the contact, so the list is empty.
            Assert.Empty(ContratoListValue.Get(ContatoId, Guid.NewGuid()));

            // The apuração keys are expected in this fixed order.
            Assert.Equal(new[] { "NA", "Q", "M", "A" }, ApuracaoTipoListValue.Get().Select(p => p.Key));
        }
    }
}
