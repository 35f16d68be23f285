/*
 * Tests periodic payment models: their validation rules, saving, reading, updating and deleting,
 * launching a model into a debit entry with derived competence date, reference and due date, the
 * search list with paging, multi-edit across several models, and the list values for periodicity,
 * competence and months. The Salvo helper saves a 250 model on given accounts with a due day and
 * competence code, and most tests build on it. The theory cases show how period, competence code,
 * due day and due month, together with the due date passed to the launch, set the dates on the
 * created entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Contas.PagamentosPeriodicos;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.Tabelas.Competencias;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class PagamentoPeriodicoTests : Banco
    {
        /// <summary>
        /// Saves a 250 model for the fixture contact on the given due day, default 10, and
        /// competence code, default "MA", asserting success and showing the save message on
        /// failure.
        /// </summary>
        public static PagamentoPeriodico Salvo(string descricao, Conta conta, Conta destino, int dia = 10, string competencia = "MA")
        {
            PagamentoPeriodico pagamento;
            Assert.True(PagamentoPeriodico.TryNew(out pagamento).Sucesso);
            pagamento.ContaControleId = conta.Id;
            pagamento.ContaControleDestinoId = destino.Id;
            pagamento.Descricao = descricao;
            pagamento.ContatoId = ContatoId;
            pagamento.VencimentoDia = dia;
            pagamento.ValorBruto = 250m;
            pagamento.Competencia = competencia;
            var mensagem = PagamentoPeriodico.TrySave(ref pagamento);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return pagamento;
        }

        [Fact]
        public void RegistrarPagamentoPeriodico_SalvaObtemAlteraEExclui()
        {
            var conta = ContaTests.Salva(Unico("Pagar "));
            var destino = ContaTests.Salva(Unico("Fornecedor "));
            PagamentoPeriodico pagamento;
            Assert.True(PagamentoPeriodico.TryNew(out pagamento).Sucesso);
            // A new model has an empty competence and is invalid; it stays invalid after accounts,
            // description and value are set, until a competence is given.
            Assert.Equal("", pagamento.Competencia);
            Assert.False(pagamento.IsValid);
            pagamento.ContaControleId = conta.Id;
            pagamento.ContaControleDestinoId = destino.Id;
            pagamento.Descricao = " Aluguel ";
            pagamento.ValorBruto = 1200m;
            Assert.False(pagamento.IsValid);
            pagamento.Competencia = "MA";
            Assert.True(pagamento.IsValid, pagamento.BrokenRulesCollection.ToString());
            pagamento.ContatoId = ContatoId;
            // Period "A" is paired with competence "AT" and due month 4.
            pagamento.PeriodoPagamento = "A";
            pagamento.Competencia = "AT";
            pagamento.VencimentoMes = 4;
            Assert.True(PagamentoPeriodico.TrySave(ref pagamento).Sucesso);

            PagamentoPeriodico lido;
            Assert.True(PagamentoPeriodico.TryGet(pagamento.Id, out lido).Sucesso);
            // The description saved with surrounding spaces reads back trimmed, and Valor equals
            // the 1200 gross value.
            Assert.Equal("Aluguel", lido.Descricao);
            Assert.Equal(1200m, lido.Valor);
            Assert.Equal(conta.ContaNome, lido.ContaControleNome);
            Assert.Equal(destino.ContaNome, lido.ContaControleDestinoNome);
            Assert.Equal("Cliente Exemplo S/A", lido.Contato);
            Assert.Equal(4, lido.VencimentoMes);
            // Never launched, the model reports an empty UltimoLancamentoString.
            Assert.Equal("", lido.UltimoLancamentoString);

            lido.Observacoes = "Reajuste";
            Assert.True(PagamentoPeriodico.TrySave(ref lido).Sucesso);
            Assert.Equal("Reajuste", PagamentoPeriodico.Get(pagamento.Id).Observacoes);

            // The list item is read before deletion so it can be launched afterwards.
            var item = PagamentoPeriodicoViewListInfo.Get(string.Format("Id = '{0}'", pagamento.Id), "").Single();
            Assert.True(PagamentoPeriodico.TryDelete(pagamento.Id, true).Sucesso);
            Assert.False(PagamentoPeriodico.TryGet(pagamento.Id, out lido).Sucesso);
            // Launched from a list read before the deletion: the model can't be marked, so no debit is kept.
            Assert.False(PagamentoPeriodico.LancarPagamentoPeriodicoParaLancamentos(new DateTime(2026, 3, 1), item).Sucesso);
            // The failed launch leaves no entry on the control account.
            Assert.Empty(LancamentoViewListInfo.Get(string.Format("ContaControleId = '{0}'", conta.Id), true));
        }

        [Fact]
        public void Regras_RecusamPagamentoInvalido()
        {
            PagamentoPeriodico pagamento;
            // A fresh model breaks the required rules for both accounts and the gross value; a due
            // day of 32 adds the 1-to-31 range rule and TrySave fails.
            PagamentoPeriodico.TryNew(out pagamento);
            var regras = pagamento.BrokenRulesCollection.ToString();
            Assert.Contains("A conta de controle deve ser informada", regras);
            Assert.Contains("A conta de Controle Destino deve ser informada", regras);
            Assert.Contains("Valor Bruto requerido", regras);
            pagamento.VencimentoDia = 32;
            Assert.Contains("Vencimento deve estar entre 1 e 31", pagamento.BrokenRulesCollection.ToString());
            Assert.False(PagamentoPeriodico.TrySave(ref pagamento).Sucesso);

            var conta = ContaTests.Salva(Unico("Pagar "));
            var fantasma = PagamentoPeriodico.New();
            fantasma.ContaControleId = conta.Id;
            fantasma.ContaControleDestinoId = conta.Id;
            fantasma.Descricao = "Sem tipo";
            fantasma.ValorBruto = 1m;
            fantasma.Competencia = "MA";
            // A model valid in every other respect is rejected at save because this document type
            // id matches no stored type.
            fantasma.DocumentoTipo = Guid.NewGuid();
            var mensagem = PagamentoPeriodico.TrySave(ref fantasma);
            Assert.Equal("Falha ao salvar: O tipo de documento informado no pagamento periódico não existe.", mensagem.Descricao);
        }

        /// <summary>
        /// Traced cases: monthly "MA" with day 10 launched for the first of March gets the last day
        /// of February as competence, February as reference and March 10 as date; "ML" gets March
        /// 31 and March; annual "AA" and "AT" with month 4 get April of the previous and of the
        /// same year, dated April 10; day 31 in April becomes April 30, and day 30 in February
        /// becomes February 28.
        /// </summary>
        [Theory]
        [InlineData("M", "MA", "2026-02-28", "2026/02", "2026-03-10")]
        [InlineData("M", "ML", "2026-03-31", "2026/03", "2026-03-10")]
        [InlineData("A", "AA", "2025-04-01", "2025/04", "2026-04-10")]
        [InlineData("A", "AT", "2026-04-01", "2026/04", "2026-04-10")]
        [InlineData("M", "ML", "2026-04-30", "2026/04", "2026-04-30", 31, 4, "2026-04-01")]
        [InlineData("A", "AT", "2026-02-01", "2026/02", "2026-02-28", 30, 2)]
        public void LancarPagamentoPeriodico_CriaODebitoComACompetenciaEMarcaOModelo(string periodo, string competencia, string competenciaData, string referencia, string data, int dia = 10, int mes = 4, string vencimento = "2026-03-01")
        {
            var conta = ContaTests.Salva(Unico("Pagar "));
            var destino = ContaTests.Salva(Unico("Fornecedor "));
            var descricao = Unico("Energia ");
            var pagamento = PagamentoPeriodico.New();
            pagamento.ContaControleId = conta.Id;
            pagamento.ContaControleDestinoId = destino.Id;
            pagamento.Descricao = descricao;
            pagamento.ValorBruto = 89.90m;
            pagamento.VencimentoDia = dia;
            pagamento.PeriodoPagamento = periodo;
            pagamento.Competencia = competencia;
            pagamento.VencimentoMes = mes;
            Assert.True(PagamentoPeriodico.TrySave(ref pagamento).Sucesso);
            // The launch takes the list item, so the saved model is read back through the view
            // list.
            var item = PagamentoPeriodicoViewListInfo.Get(string.Format("Id = '{0}'", pagamento.Id), "").Single();

            var mensagem = PagamentoPeriodico.LancarPagamentoPeriodicoParaLancamentos(DateTime.Parse(vencimento), item);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);

            // The unique description finds the single debit of 89.90 pointing at the destination
            // account.
            var lancamento = LancamentoViewListInfo.Get(string.Format("Descricao = '{0}'", descricao), true).Single();
            Assert.Equal(LancamentoTipoEnum.Debito, lancamento.LancamentoTipo);
            Assert.Equal(89.90m, lancamento.Valor);
            Assert.Equal(destino.Id, lancamento.ContaControleDestinoId);
            Assert.Equal(DateTime.Parse(competenciaData), lancamento.CompetenciaData);
            Assert.Equal(referencia, lancamento.Referencia);
            Assert.Equal(DateTime.Parse(data), lancamento.Data);
            // Launching marks the model with today as its last launch.
            Assert.Equal(DateTime.Today, PagamentoPeriodico.Get(pagamento.Id).UltimoLancamento.Date);
        }

        [Fact]
        public void PesquisaELista_FiltramPaginamEMostramOsNomes()
        {
            var conta = ContaTests.Salva(Unico("Pagar "));
            var destino = ContaTests.Salva(Unico("Fornecedor "));
            var descricao = Unico("Internet ");
            // Two models on the same accounts, due on days 5 and 20.
            Salvo(descricao + " A", conta, destino, 5);
            Salvo(descricao + " B", conta, destino, 20);

            var pesquisa = PagamentoPeriodicoPesquisa.New();
            pesquisa.Descricao = descricao;
            // The contact's CPF/CNPJ is given as digits only.
            pesquisa.ContatoCpfCnpj = "12345678000195";
            pesquisa.ContaControleId = conta.Id;
            var lista = PagamentoPeriodicoViewListInfo.Get(pesquisa.GetFilter(), "Descricao");
            Assert.Equal(2, lista.Count);
            var item = lista[0];
            Assert.Equal(descricao + " A", item.Descricao);
            Assert.Equal(conta.ContaNome, item.ContaControleNome);
            Assert.Equal(destino.ContaNome, item.ContaControleDestinoNome);
            Assert.Equal("Cliente Exemplo S/A", item.ContatoNomeRazaoSocial);
            Assert.Equal(UnidadeId, item.UnidadeOrganizacionalId);
            // The helper's defaults show up as names: "MA" reads "MÊS ANTERIOR", the period
            // "Mensal" and the unset due month "Janeiro"; in the list the never-launched model has
            // a null UltimoLancamentoString.
            Assert.Equal("MÊS ANTERIOR", item.CompetenciaString);
            Assert.Equal("Mensal", item.PeriodoPagamentoString);
            Assert.Equal("Janeiro", item.VencimentoMesString);
            Assert.Null(item.UltimoLancamentoString);

            PagamentoPeriodicoViewListInfo pagina;
            // With these paging arguments only the second row by Descricao, model B, comes back.
            Assert.True(PagamentoPeriodicoViewListInfo.TryGet(pesquisa.GetFilter(), "Descricao", 2, 2, out pagina).Sucesso);
            Assert.Equal(descricao + " B", pagina.Single().Descricao);

            var generica = PagamentoPeriodicoPesquisa.New();
            generica.GenericFilter = descricao + " B";
            // The generic filter on B's description returns the model due on day 20.
            Assert.Equal(20, PagamentoPeriodicoViewListInfo.Get(generica.GetFilter(), "").Single().VencimentoDia);
            // VerificarLancamentoPendente returns true here.
            Assert.True(PagamentoPeriodico.VerificarLancamentoPendente());
        }

        [Fact]
        public void EdicaoMultipla_AlteraSoOsCamposEditados()
        {
            var conta = ContaTests.Salva(Unico("Pagar "));
            var destino = ContaTests.Salva(Unico("Fornecedor "));
            var descricao = Unico("Seguro ");
            // Two models with the same description, due on days 5 and 15.
            var ids = new[] { 5, 15 }.Select(dia => Salvo(descricao, conta, destino, dia).Id).ToList();
            var lista = PagamentoPeriodicoViewListInfo.Get(string.Format("Descricao = '{0}'", descricao), "VencimentoDia").ToList();

            var edicao = PagamentoPeriodicoEdicaoMultipla.New(lista);
            // Differing due days set the diff flag and a yellow background; the shared description
            // is shown; nothing is dirty until a field is edited.
            Assert.True(edicao.VencimentoDiaDiff);
            Assert.Equal(Color.Yellow, edicao.VencimentoDiaBkColor);
            Assert.False(edicao.DescricaoDiff);
            Assert.Equal(descricao, edicao.Descricao);
            Assert.False(edicao.IsDirty);

            edicao.Observacoes = "Renovado";
            Assert.True(edicao.IsDirty);
            // SalvarTodos writes only the edited field: each model gets the new notes, keeps its
            // own due day and gets exactly one history row for the multiple edit.
            var mensagem = edicao.SalvarTodos();
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            for (var i = 0; i < 2; i++)
            {
                var pagamento = PagamentoPeriodico.Get(ids[i]);
                Assert.Equal("Renovado", pagamento.Observacoes);
                Assert.Equal(new[] { 5, 15 }[i], pagamento.VencimentoDia);
                Assert.Equal(1L, Sql("SELECT count(*) FROM Principal_Historicos WHERE ObjetoId = @p0 AND Informacao = 'ALTERADO COM EDIÇÃO MÚLTIPLA'", ids[i].ToString()));
            }

            var umaEdicao = PagamentoPeriodicoEdicaoMultipla.New(new List<PagamentoPeriodicoViewChildInfo> { lista[0] });
            // On a single-item edit a due day of 40 makes it invalid; 28 is valid and Salvar
            // writes it to the model passed in.
            umaEdicao.VencimentoDia = 40;
            Assert.False(umaEdicao.IsValid);
            umaEdicao.VencimentoDia = 28;
            Assert.True(umaEdicao.Salvar(PagamentoPeriodico.Get(ids[0])).Sucesso);
            Assert.Equal(28, PagamentoPeriodico.Get(ids[0]).VencimentoDia);

            var vazia = PagamentoPeriodicoEdicaoMultipla.New(lista);
            // A blank value string reads as 0.
            vazia.ValorBrutoString = "";
            Assert.Equal(0m, vazia.ValorBruto);

            // With one model deleted underneath it, SalvarTodos on the earlier edit reports
            // failure.
            Sql("DELETE FROM Financeiro_PagamentosPeriodicos WHERE Id = @p0", ids[0].ToString());
            Assert.False(edicao.SalvarTodos().Sucesso);
        }

        [Fact]
        public void ListasDePeriodicidadeECompetencia()
        {
            Assert.Equal(new[] { "M", "A" }, PagamentoTipoListValue.Get().Select(p => p.Key));
            // The annual competence list offers "", "AA" and "AT"; "ML" has a name under "M" but
            // an empty one under "A".
            Assert.Equal(new[] { "", "AA", "AT" }, CompetenciaListValue.Get("A").Select(p => p.Key));
            Assert.Equal("MÊS DO LANÇAMENTO", CompetenciaListValue.GetNome("ML", "M"));
            Assert.Equal("", CompetenciaListValue.GetNome("ML", "A"));
            Assert.Equal("Dezembro", MesesListValue.GetNome(12));
        }
    }
}
