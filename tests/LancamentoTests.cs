/*
 * Covers single entries saved through Lancamento and the lists built from them. The tests cover
 * save, read, change and logical delete, the validation rules, and replacing a description across
 * entries. They also cover default deletion reasons, splitting a value into instalments, and
 * code-to-enum lookups. The other test classes also use Salvo to post a plain entry on an account.
 */
using System;
using System.Linq;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.Lancamentos.LancamentosDescricao;
using FinanceiroLibrary.Lancamentos.MotivoExclusaoPadrao;
using FinanceiroLibrary.Lancamentos.DescricaoPadrao;
using FinanceiroLibrary.Contas.MultiplosLancamentos;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class LancamentoTests : Banco
    {
        /// <summary>
        /// Set in the constructor. xUnit builds a new instance for each test, so each test posts on
        /// an account of its own.
        /// </summary>
        private readonly Guid ContaId;

        public LancamentoTests()
        {
            ContaId = ContaTests.Salva(Unico("Caixa ")).Id;
        }

        /// <summary>
        /// Saves an entry with the given type and gross value. Without a date it uses one fixed
        /// day, and without a plan it stores Guid.Empty. A failed save fails the calling test and
        /// shows the rules' text.
        /// </summary>
        public static Lancamento Salvo(Guid contaId, LancamentoTipoEnum tipo, decimal valor, string descricao, DateTime? data = null, Guid? planoContaId = null)
        {
            var lancamento = Lancamento.New();
            lancamento.ContaControleId = contaId;
            lancamento.LancamentoTipo = tipo;
            lancamento.ValorBruto = valor;
            lancamento.Data = data ?? new DateTime(2026, 2, 10);
            lancamento.Descricao = descricao;
            lancamento.PlanoContaId = planoContaId ?? Guid.Empty;
            var mensagem = Lancamento.TrySave(ref lancamento);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return lancamento;
        }

        [Fact]
        public void RegistrarLancamento_SalvaObtemAlteraEExclui()
        {
            var lancamento = Salvo(ContaId, LancamentoTipoEnum.Debito, 250.75m, Unico("Aluguel "));
            lancamento.ContatoId = ContatoId;
            lancamento.CompetenciaData = new DateTime(2026, 1, 31);
            Assert.True(lancamento.TrySave().Sucesso);
            // Sequencia is filled by saving and reads back unchanged after TryGet.
            Assert.True(lancamento.Sequencia > 0);

            Lancamento lido;
            Assert.True(Lancamento.TryGet(lancamento.Id, out lido).Sucesso);
            Assert.Equal(LancamentoTipoEnum.Debito, lido.LancamentoTipo);
            // Valor reads back equal to ValorBruto, 250.75, and a freshly read object is clean.
            Assert.Equal(250.75m, lido.Valor);
            Assert.Equal(new DateTime(2026, 1, 31), lido.CompetenciaData);
            Assert.Equal(lancamento.Sequencia, lido.Sequencia);
            Assert.Equal(ContatoId, lido.ContatoId);
            Assert.False(lido.IsDirty);

            // The reason is saved before Delete. Deleting and then saving keeps the row and marks
            // it Excluido, so Get still finds it.
            lido.MotivoExclusao = "Lançado em duplicidade";
            lido.Save();
            lido.Delete();
            lido.Save();
            Assert.True(Lancamento.Get(lancamento.Id).Excluido);
            Assert.False(Lancamento.TryGet(Guid.NewGuid(), out lido).Sucesso);
        }

        [Fact]
        public void Regras_RecusamLancamentoIncompleto()
        {
            Lancamento lancamento;
            Assert.True(Lancamento.TryNew(out lancamento).Sucesso);
            // 256 characters is one over the 255 limit. The save fails, and its message gathers
            // several broken rules at once, including the missing account and type and the zero
            // value.
            lancamento.Descricao = new string('x', 256);
            var mensagem = Lancamento.TrySave(ref lancamento);
            Assert.False(mensagem.Sucesso);
            foreach (var texto in new[] { "ContaControleId é obrigatório", "LancamentoTipoAbreviado é obrigatório", "no máximo 255", "maior que zero" })
                Assert.Contains(texto, mensagem.Descricao);

            lancamento.ContaControleId = ContaId;
            lancamento.LancamentoTipo = LancamentoTipoEnum.Credito;
            lancamento.Descricao = "Venda";
            lancamento.ValorBruto = 10m;
            // Once the other fields are filled, clearing Data leaves its rule as the only broken
            // one. The failed save wrote no row, so selecting by Id finds nothing.
            lancamento.Data = null;
            Assert.Equal("Data é obrigatório.", lancamento.BrokenRulesCollection.ToString());
            Assert.Empty(Lancamento.Select(false, "Id = ?", lancamento.Id));
        }

        [Fact]
        public void Descricoes_ListamESubstituemADescricaoDosLancamentos()
        {
            var descricao = Unico("Tarifa ");
            var padrao = Salvo(ContaId, LancamentoTipoEnum.Debito, 5m, descricao);
            padrao.DescricaoPadrao = true;
            Assert.True(padrao.TrySave().Sucesso);
            Salvo(ContaId, LancamentoTipoEnum.Debito, 7m, descricao);

            // Two entries share the description, one of them flagged as standard. The description
            // list returns a single row covering both.
            Assert.Equal(descricao, LancamentoDescricaoViewListInfo.GetByDescricao(descricao, 0, 0).Single().Descricao);
            var item = DescricaoPadraoViewListInfo.GetByDescricao(descricao).Single();
            Assert.True(item.DescricaoPadrao);
            Assert.False(item.Excluido);

            int alterados;
            var novaDescricao = Unico("Tarifa bancária ");
            // Replacing the text changes both entries, reports 2 in the out count and leaves no
            // entry with the old text. Replacing with an empty string is refused.
            Assert.True(LancamentoDescricaoViewListInfo.SubstituirDescricaoDeLancamentos(descricao, novaDescricao, out alterados).Sucesso);
            Assert.Equal(2, alterados);
            Assert.Equal(novaDescricao, Lancamento.Get(padrao.Id).Descricao);
            Assert.Equal(0, LancamentoDescricaoViewListInfo.GetCount(OtimizaCsla.FilterParser.Format("Descricao = '{0}'", descricao)));

            Assert.False(LancamentoDescricaoViewListInfo.SubstituirDescricaoDeLancamentos(novaDescricao, "", out alterados).Sucesso);
        }

        [Fact]
        public void MotivosDeExclusao_ListamOsMotivosDados()
        {
            var motivo = Unico("Cancelado ");
            var lancamento = Salvo(ContaId, LancamentoTipoEnum.Credito, 9m, "Venda");
            // The reason and its standard flag are saved first, then the entry is deleted. The
            // reasons list returns that one row with the flag set.
            lancamento.MotivoExclusao = motivo;
            lancamento.MotivoExclusaoPadrao = true;
            Assert.True(lancamento.TrySave().Sucesso);
            lancamento.Delete();
            Assert.True(lancamento.TrySave().Sucesso);

            var lista = MotivoExclusaoViewListInfo.GetByMotivoExclusao(motivo);
            Assert.True(lista.Single().MotivoExclusaoPadrao);
        }

        [Fact]
        public void MultiplosLancamentos_DivideOValorEmParcelas()
        {
            MultiplosLancamentos lancamentos;
            Assert.True(MultiplosLancamentos.TryNew(out lancamentos).Sucesso);
            lancamentos.Valor = 100m;
            lancamentos.NumeroParcelas = 3;
            lancamentos.CalcularParcelas();
            // Worked split: 100 / 3 gives 33.33 per instalment, and the leftover cent goes to the
            // first one: 33.34 + 2 × 33.33 = 100.
            Assert.Equal(33.34m, lancamentos.ValorPrimeiraParcela);
            Assert.Equal(33.33m, lancamentos.ValorParcela);

            // When the value is taken as a single instalment's value, every instalment, including
            // the first, is the full 100.
            lancamentos.ValorInformadoComoParcela = true;
            lancamentos.CalcularParcelas();
            Assert.Equal(100m, lancamentos.ValorPrimeiraParcela);
            Assert.Equal(100m, lancamentos.ValorParcela);

            lancamentos.TipoIntervaloParcelaString = "S";
            Assert.Equal(PeriodoTipo.Semana, lancamentos.TipoIntervaloParcela);
            Assert.True(lancamentos.IsValid);
            // A starting instalment of 3 out of 3 breaks the rule that it must be smaller. A
            // single instalment breaks the minimum of 2, and UnificarLancamentos lifts that
            // minimum.
            lancamentos.NumeroParcelaInicial = 3;
            Assert.Contains("parcela inicial deve ser menor", lancamentos.BrokenRulesCollection.ToString());
            lancamentos.NumeroParcelaInicial = 1;
            lancamentos.NumeroParcelas = 1;
            Assert.Contains("não pode ser menor que 2", lancamentos.BrokenRulesCollection.ToString());
            lancamentos.UnificarLancamentos = true;
            Assert.True(lancamentos.IsValid);
        }

        [Fact]
        public void ListasDeLancamento_TraduzemCodigosEEnums()
        {
            Assert.Equal("D", LancamentoTipoListValue.GetCodigo(LancamentoTipoEnum.Debito));
            Assert.Equal(LancamentoTipoEnum.Debito, LancamentoTipoListValue.GetEnum("D"));
            Assert.Equal("SIVPP", LancamentoSistemasListValue.GetCodigo(LancamentoSistemasEnum.Sivpp));
            // GetEnum matches the lower-case quamevex, and an unknown code falls back to
            // Financeiro. For the multiple-edit enum, an empty code gives Default.
            Assert.Equal(LancamentoSistemasEnum.Quamevex, LancamentoSistemasListValue.GetEnum("quamevex"));
            Assert.Equal(LancamentoSistemasEnum.Financeiro, LancamentoSistemasListValue.GetEnum("outro"));
            Assert.Equal(LancamentoTipoEdicaoMultiplaEnum.Debito, LancamentoTipoEdicaoMultiplaListValue.GetEnum("D"));
            Assert.Equal(LancamentoTipoEdicaoMultiplaEnum.Default, LancamentoTipoEdicaoMultiplaListValue.GetEnum(""));
            Assert.Equal(new[] { "", "False", "True" }, LancamentoStatusListValue.GetStatusListValue("TODOS").Select(i => i.Key));
        }
    }
}
