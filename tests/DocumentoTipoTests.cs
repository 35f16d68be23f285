/*
 * Seeds one management group with an active boleto type, an active transfer type and an inactive
 * type, plus a type in another group. It then checks the view-list lookups by group, by name
 * prefix and by boleto emission, along with the name and transfer-type lookups.
 */
using System;
using System.Linq;
using FinanceiroLibrary.Tabelas.DocumentosTipos;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class DocumentoTipoTests : Banco
    {
        [Fact]
        public void TiposDeDocumento_ListaPorNomeGrupoEBoleto()
        {
            var grupo = Guid.NewGuid();
            var boleto = Guid.NewGuid();
            var transferencia = Guid.NewGuid();
            Sql("INSERT INTO Principal_GruposGerenciais (Id, Nome) VALUES (@p0, 'Grupo Documentos')", grupo);
            Sql("INSERT INTO Financeiro_DocumentosTipos (Id, GrupoGerencialId, Nome, EmitirBoleto) VALUES (@p0, @p1, 'Boleto', 1)", boleto, grupo);
            Sql("INSERT INTO Financeiro_DocumentosTipos (Id, GrupoGerencialId, Nome, Transferencia) VALUES (@p0, @p1, 'Transferência', 1)", transferencia, grupo);
            Sql("INSERT INTO Financeiro_DocumentosTipos (Id, GrupoGerencialId, Nome, Ativo) VALUES (@p0, @p1, 'Boleto antigo', 0)", Guid.NewGuid(), grupo);
            Sql("INSERT INTO Financeiro_DocumentosTipos (Id, GrupoGerencialId, Nome) VALUES (@p0, @p1, 'Boleto de outro grupo')", Guid.NewGuid(), GrupoId);

            // Only the group's two active types are expected, leaving out the inactive one and the
            // other group's type.
            Assert.Equal(2, DocumentoTipoViewListInfo.GetByGrupoGerencialId(grupo).Count);
            // The prefix "Bol" is expected to match only the active boleto, excluding the inactive
            // and other-group rows.
            Assert.Equal(boleto, DocumentoTipoViewListInfo.GetByNome(Guid.Empty, grupo, "Bol").Single().Id);
            // An id passed as first argument is expected to add that record even though its name
            // does not match. Both sides are sorted so the comparison ignores row order.
            Assert.Equal(new[] { boleto, transferencia }.OrderBy(i => i), DocumentoTipoViewListInfo.GetByNome(transferencia, grupo, "Bol").Select(d => d.Id).OrderBy(i => i));
            Assert.Equal(boleto, DocumentoTipoViewListInfo.GetByFiltroDeEmissaoBoleto(grupo).Single().Id);
            Assert.Equal("Transferência", DocumentoTipo.ObterNome(transferencia));
            // The transfer type is expected to be found through its Transferencia flag.
            Assert.Equal(transferencia, DocumentoTipo.RetornaIdDocumentoDeTransferencia(grupo));
        }
    }
}
