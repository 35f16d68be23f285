using System;
using System.Linq;
using FinanceiroLibrary.ItensServicosVinculados;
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
            Sql("INSERT INTO Financeiro_CentrosCustos (Id, Nome, RegistroVersao) VALUES (@p0, @p1, 0)", centro, "CC " + nome);
            Sql("INSERT INTO Servicos_Unidades (Id, Nome) VALUES (@p0, @p1)", unidadeId, unidade);
            Sql("INSERT INTO Servicos_Tipos (Id, Nome, IdentificacaoRapida, Vinculo, Desconto, ValorUnitario, UnidadeId, CentroCustoId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                tipo, nome, identificacaoRapida, vinculo, desconto, valor, unidadeId, centro);
            return tipo;
        }

        [Fact]
        public void ListaDeServicosDoContrato_PorNome()
        {
            var contrato = ContratoTests.Salvo(Unico("SV-"));
            var tipo = NovoTipoServico(Unico("Laudo "), "UN", Unico("L"), "", false, 10m);
            var item = Guid.NewGuid();
            Sql("INSERT INTO Servicos_ItensServicosVinculados (Id, ContratoId, ServicoTipoId, CentroCustoId, IncluidoDataHora) SELECT @p0, @p1, t.Id, t.CentroCustoId, NOW() FROM Servicos_Tipos t WHERE t.Id = @p2", item, contrato.Id, tipo);

            var lista = ItemServicoVinculadoTipoListValue.GetItensServicoVinculadoPorContrato(contrato.Id);
            Assert.Equal(new[] { Guid.Empty, item }, lista.Select(p => p.Key));
            Assert.Equal("(SELECIONE)", lista[0].Value);
            Assert.Contains(ItemServicoVinculadoTipoListValue.GetItensServicoVinculadoListValue(), p => p.Key == item);
        }
    }
}
