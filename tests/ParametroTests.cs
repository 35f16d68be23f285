/*
 * Integration tests for three settings entities: per-group parameters, per-unit global parameters
 * and per-group date parameters. NovoGrupo inserts a bare group row straight into the table, so
 * the group foreign keys can be satisfied, and the other test classes reuse it. The tests cover
 * defaults, save and read round trips, validation rules, duplicate and missing-reference messages,
 * deletion, and the stored form of a protected field.
 */
using System;
using FinanceiroLibrary.Parametros;
using FinanceiroLibrary.ParametrosData;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class ParametroTests : Banco
    {
        /// <summary>
        /// Returns the Id of a freshly inserted group that has only a name.
        /// </summary>
        public static Guid NovoGrupo()
        {
            var id = Guid.NewGuid();
            Sql("INSERT INTO Principal_GruposGerenciais (Id, Nome) VALUES (@p0, @p1)", id, Unico("Grupo "));
            return id;
        }

        [Fact]
        public void ParametrosDoGrupo_NovosPadroesSalvosEObtidos_CamposCriptografados()
        {
            var grupoId = NovoGrupo();
            // For a group with no saved row, Parametros returns a new object filled with defaults
            // instead of null.
            var parametro = Parametro.Parametros(grupoId);
            Assert.True(parametro.IsNew);
            Assert.Equal(500, parametro.QuantidadeMaximaRegistrosGrid);
            Assert.Equal(20, parametro.LimiteRegistrosAutoComplete);
            parametro.DiasLimiteUtilizacao = "45";
            parametro.UltimaConsultaWebServiceDataHora = "10/03/2026 08:00";
            parametro.EmailCopiaOculta = true;
            Assert.True(Parametro.TrySave(ref parametro).Sucesso);

            var lido = Parametro.Parametros(grupoId);
            Assert.Equal(parametro.Id, lido.Id);
            Assert.Equal("45", lido.DiasLimiteUtilizacao);
            Assert.Equal("10/03/2026 08:00", lido.UltimaConsultaWebServiceDataHora);
            Assert.True(lido.EmailCopiaOculta);
            // The raw column neither equals nor contains the plain value, while Parametros reads
            // it back as "45".
            var guardado = (string)Sql("SELECT DiasLimiteUtilizacao FROM Financeiro_Parametros WHERE Id = @p0", lido.Id);
            Assert.NotEqual("45", guardado);
            Assert.DoesNotContain("45", guardado);

            ParametroViewListInfo lista;
            Assert.True(ParametroViewListInfo.TryGetByGrupoGerencialId(grupoId, out lista).Sucesso);
            // The list view returns the stored form of the field, not the plain value.
            Assert.Equal(guardado, Assert.Single(lista).DiasLimiteUtilizacao);

            Assert.True(Parametro.TryDelete(lido.Id).Sucesso);
            // After deletion, the group falls back to a new default object.
            Assert.True(Parametro.Parametros(grupoId).IsNew);
        }

        [Fact]
        public void Regras_RecusamParametrosInvalidos()
        {
            var parametro = Parametro.Parametros(NovoGrupo());
            // An autocomplete limit of zero is rejected, and the rule text ends up in the save
            // description.
            parametro.LimiteRegistrosAutoComplete = 0;
            var mensagem = Parametro.TrySave(ref parametro);
            Assert.Contains("pelo menos 1 registro", mensagem.Descricao);
            parametro.LimiteRegistrosAutoComplete = 10;

            // A log validity of zero stays valid while log cleanup is off. Turning cleanup on
            // requires at least one day.
            parametro.ValidadeLogSql = 0;
            Assert.True(parametro.IsValid);
            parametro.LimparLogSql = true;
            Assert.Contains("maior ou igual a '1' dia", parametro.BrokenRulesCollection.ToString());
            parametro.ValidadeLogSql = 7;
            Assert.True(parametro.IsValid);

            // A group id with no group row passes the rules, and the save reports the missing
            // group.
            parametro.GrupoGerencialId = Guid.NewGuid();
            mensagem = Parametro.TrySave(ref parametro);
            Assert.Contains("O grupo gerencial informado nos parâmetros não existe.", mensagem.Descricao);
        }

        [Fact]
        public void ParametrosGlobaisDaUnidade_SalvosEAlterados()
        {
            var unidadeId = Guid.NewGuid();
            ParametrosGlobais globais;
            // Global parameters are created for a unit id that does not need to exist anywhere
            // else, and TryGet later finds them by that unit id.
            Assert.True(ParametrosGlobais.TryNew(unidadeId, out globais).Sucesso);
            globais.NumeracaoServicoUnificada = true;
            Assert.True(ParametrosGlobais.TrySave(ref globais).Sucesso);

            ParametrosGlobais lidos;
            Assert.True(ParametrosGlobais.TryGet(unidadeId, out lidos).Sucesso);
            Assert.Equal(globais.Id, lidos.Id);
            Assert.True(lidos.NumeracaoServicoUnificada);
            lidos.NumeracaoServicoUnificada = false;
            Assert.True(ParametrosGlobais.TrySave(ref lidos).Sucesso);
            Assert.False(ParametrosGlobais.Get(unidadeId).NumeracaoServicoUnificada);

            // An unknown unit makes TryGet report failure.
            Assert.False(ParametrosGlobais.TryGet(Guid.NewGuid(), out lidos).Sucesso);
        }

        [Fact]
        public void ParametroDataDoGrupo_SalvoObtidoPeloGrupoUnicoEExcluido()
        {
            var grupoId = NovoGrupo();
            ParametroData parametro;
            Assert.True(ParametroData.TryNew(out parametro).Sucesso);
            // New date parameters come with defaults. The saved value of 10 overrides one of them,
            // while another keeps its default of 15.
            Assert.Equal(30, parametro.ListagemDeArquivoBoletoInicial);
            parametro.Principal_GruposGerenciaisId = grupoId;
            parametro.MovimentacaoContaInicial = 10;
            Assert.True(ParametroData.TrySave(ref parametro).Sucesso);

            ParametroData lido;
            Assert.True(ParametroData.TryGetByGrupoGerencial(grupoId, out lido).Sucesso);
            Assert.Equal(parametro.Id, lido.Id);
            Assert.Equal(10, lido.MovimentacaoContaInicial);
            Assert.Equal(15, lido.PesquisaAvancadaLancamentoVencimentoFinal);

            ParametroData outro = ParametroData.New();
            outro.Principal_GruposGerenciaisId = grupoId;
            // Only one date-parameter row is allowed per group, and the duplicate shows up as a
            // readable save failure.
            Assert.Equal("Falha ao salvar: Já existem parâmetros de datas para este grupo gerencial.", ParametroData.TrySave(ref outro).Descricao);
            outro.MovimentacaoContaInicial = -1;
            // A negative start value breaks a rule, and the save description names the field.
            Assert.Contains("MovimentacaoContaInicial", ParametroData.TrySave(ref outro).Descricao);

            // Delete returns the count of removed rows. A later lookup for the group still
            // succeeds but hands back null.
            Assert.Equal(1, ParametroData.Delete(lido.Id));
            Assert.True(ParametroData.TryGetByGrupoGerencial(grupoId, out lido).Sucesso);
            Assert.Null(lido);
        }
    }
}
