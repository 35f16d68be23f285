/*
 * Exercises, against the database set up by Banco, the features built on account entries: filtered
 * and paged entry lists with their totals, account balances and the balance-adjustment entry, the
 * form that moves entries, transfers between accounts, plan-of-accounts suggestions taken from
 * past descriptions, and the monthly plan-of-accounts report. Each test creates its own accounts
 * and entries with Unico names through ContaTests.Salva and the imported Salvo helper, so
 * assertions filter on those names instead of counting whole tables. The list test also depends on
 * ApplicationContext.User, whose role, built from Conta.STR_ContaGet and an account id, decides
 * which account's entries the role-limited queries return.
 */
using System;
using System.Linq;
using System.Security.Principal;
using Csla;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Contas.Movimentacoes.Historicos;
using FinanceiroLibrary.Contas.Transferencias;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.PlanoContas;
using Xunit;
using static FinanceiroLibrary.Tests.LancamentoTests;

namespace FinanceiroLibrary.Tests
{
    /// <summary>The entries on accounts: lists with totals, balances, moves, transfers, suggestions and the report.</summary>
    public class LancamentoContaTests : Banco
    {
        [Fact]
        public void PesquisarLancamentos_ListaOsDasContasDoUsuarioComTotaisEPaginas()
        {
            // Two accounts get entries, but the principal set below grants the get role only for
            // the first, so role-limited queries see just its two entries while other calls also
            // see the 50 credit on the second account.
            var visivel = ContaTests.Salva(Unico("Caixa ")).Id;
            var outra = ContaTests.Salva(Unico("Banco ")).Id;
            var descricao = Unico("Pesquisa ");
            var credito = Salvo(visivel, LancamentoTipoEnum.Credito, 100m, descricao + " venda", DateTime.Today);
            Salvo(visivel, LancamentoTipoEnum.Debito, 30m, descricao + " compra", DateTime.Today.AddDays(-5));
            Salvo(outra, LancamentoTipoEnum.Credito, 50m, descricao + " venda", DateTime.Today);
            ApplicationContext.User = new GenericPrincipal(new GenericIdentity("teste"), new[] { Conta.STR_ContaGet + "_" + visivel });

            var pesquisa = LancamentoPesquisa.New();
            pesquisa.Descricao = descricao;
            var filtro = pesquisa.GetFilter();
            var lista = LancamentoViewListInfo.Get(filtro, "Sequencia", false);
            Assert.Equal(2, lista.Count);
            Assert.Equal(2, lista.Totalizadores.NumeroRegistros);
            // Totals over the two visible entries: credits 100, debits 30, bank movement 100 − 30
            // = 70; the 100 credit dated today counts as due today and the 30 debit dated five
            // days back counts as overdue.
            Assert.Equal(100m, lista.Totalizadores.ValorTotalCreditos);
            Assert.Equal(30m, lista.Totalizadores.ValorTotalDebitos);
            Assert.Equal(70m, lista.Totalizadores.ValorTotalMovimentacaoBancaria);
            Assert.Equal(100m, lista.Totalizadores.ValorTotalVencimentoHoje);
            Assert.Equal(30m, lista.Totalizadores.ValorTotalVencido);
            // The overload taking true, and GetCount, both report 3, so they include the other
            // account's credit that the role-limited call above left out.
            Assert.Equal(3, LancamentoViewListInfo.Get(filtro, true).Count);
            Assert.Equal(3, LancamentoViewListInfo.GetCount(filtro));

            // Ordered by Sequencia the rows are 100, 30, 50; with these paging arguments the page
            // holds the second and third rows, while TotalRowCount still reports all three
            // matching entries.
            var pagina = LancamentoViewListInfo.Get(filtro, "Sequencia", 2, 3, true);
            Assert.Equal(new[] { 30m, 50m }, pagina.Select(l => l.Valor));
            Assert.Equal(3, pagina.TotalRowCount);

            // Adding today as the start date and the visible account as control account leaves
            // only the credit, since the debit is five days older and the 50 credit belongs to the
            // other account.
            pesquisa.DataDe = DateTime.Today.ToShortDateString();
            pesquisa.ContaControleId = visivel;
            Assert.Equal(credito.Id, LancamentoViewListInfo.Get(pesquisa.GetFilter(), false).Single().Id);

            var medicaoId = Guid.NewGuid();
            // All three entries are tied to one measurement id straight in SQL, matched by the
            // shared description prefix, so GetByMedicao has rows to find.
            Sql("UPDATE Financeiro_Lancamentos SET MedicaoId = @p0 WHERE Descricao LIKE @p1", medicaoId, descricao + "%");
            System.Collections.Generic.List<Lancamento> daMedicao;
            // With false only the two entries of the visible account come back, matching the
            // role-limited list; with true the third entry is returned as well.
            Assert.True(Lancamento.GetByMedicao(medicaoId, out daMedicao, false).Sucesso);
            Assert.Equal(2, daMedicao.Count);
            Assert.Equal(ContaTipoEnum.Capital, daMedicao[0].ContaControleTipo);
            Lancamento.GetByMedicao(medicaoId, out daMedicao, true);
            Assert.Equal(3, daMedicao.Count);
        }

        [Fact]
        public void Saldo_SomaOsLancamentosEOAjusteLancaADiferenca()
        {
            var conta = ContaTests.Salva(Unico("Caixa ")).Id;
            Salvo(conta, LancamentoTipoEnum.Credito, 100m, "Venda");
            Salvo(conta, LancamentoTipoEnum.Debito, 30m, "Compra");
            // DateTime.MaxValue as cutoff makes every entry count: 100 − 30 = 70.
            Assert.Equal(70m, Conta.ObterSaldo(conta, DateTime.MaxValue));

            // The adjustment takes the balance the user informs and posts the difference: 100
            // informed against 70 held yields a credit of 30, as the lookup below confirms.
            var ajuste = LancamentoAtualizarSaldo.New();
            ajuste.ContaControleId = conta;
            ajuste.Descricao = "Ajuste de saldo";
            ajuste.ValorInformado = 100m;
            Assert.True(LancamentoAtualizarSaldo.TrySave(ref ajuste).Sucesso);
            Assert.Equal(100m, Conta.ObterSaldo(conta, DateTime.MaxValue));
            var lancado = LancamentoViewListInfo.Get(OtimizaCsla.FilterParser.Format("ContaControleId = '{0}' AND Descricao = 'Ajuste de saldo'", conta), true).Single();
            Assert.Equal(LancamentoTipoEnum.Credito, lancado.LancamentoTipo);
            Assert.Equal(30m, lancado.Valor);

            // Saving the same adjustment again with 60 brings the balance to 60.
            ajuste.ValorInformado = 60m;
            ajuste.Save();
            Assert.Equal(60m, Conta.ObterSaldo(conta, DateTime.MaxValue));

            // With the description blanked and the informed value zero, TrySave reports failure
            // and the balance stays at 60.
            ajuste.Descricao = "";
            ajuste.ValorInformado = 0m;
            Assert.False(LancamentoAtualizarSaldo.TrySave(ref ajuste).Sucesso);
            Assert.Equal(60m, Conta.ObterSaldo(conta, DateTime.MaxValue));
        }

        [Fact]
        public void MoverLancamentos_ContaDestinoDaONomeDaUnidade()
        {
            var dados = new MoverLancamentosDados();
            // A fresh object starts with two broken rules.
            Assert.Equal(2, dados.BrokenRulesCollection.Count);
            // Setting the destination account fills UnidadeOrganizacionalNome with the fixture
            // unit's name.
            dados.ContaDestinoId = ContaTests.Salva(Unico("Destino ")).Id;
            Assert.Equal("Unidade Exemplo", dados.UnidadeOrganizacionalNome);
            dados.UnidadeOrganizacionalId = UnidadeId;
            // Type code "P" maps to ContaTipoEnum.Pagamento; with destination, unit and type set
            // the object becomes valid.
            dados.ContaTipoCodigo = "P";
            Assert.Equal(ContaTipoEnum.Pagamento, dados.ContaTipo);
            Assert.True(dados.IsValid);
        }

        [Fact]
        public void Transferencia_DebitaAOrigemECreditaODestino()
        {
            // NovaUnidade returns a pair: Item1 is used as the managerial group and Item2 as the
            // organizational unit of both accounts.
            var unidade = ContaListaTests.NovaUnidade();
            var de = ContaTests.Salva(Unico("De "), ContaTipoEnum.Capital, unidade.Item2).Id;
            var para = ContaTests.Salva(Unico("Para "), ContaTipoEnum.Capital, unidade.Item2).Id;
            var documento = Guid.NewGuid();
            // A document type flagged with Transferencia = 1 in that group; the debit created by
            // the transfer carries it as DocumentoTipo, as checked below.
            Sql("INSERT INTO Financeiro_DocumentosTipos (Id, GrupoGerencialId, Nome, Transferencia) VALUES (@p0, @p1, 'TRANSFERÊNCIA', 1)", documento, unidade.Item1);

            var transferencia = NovaTransferencia(unidade, de, para, "Mensal");
            // Only DescricaoDe was set by the helper, yet DescricaoPara also reads "Reserva".
            Assert.Equal("Reserva", transferencia.DescricaoPara);
            transferencia.Nome = "Mensal da reserva";
            Assert.True(Transferencia.TrySave(ref transferencia).Sucesso);
            Assert.Equal("Mensal da reserva", Transferencia.Get(transferencia.Id).Nome);

            // Moving 50 leaves −50 on the origin and 50 on the destination; the origin entry is a
            // debit and shares its TransferenciaNumero with the destination entry.
            Assert.True(transferencia.Transferir(50m, DateTime.Today, unidade.Item1).Sucesso);
            Assert.Equal(-50m, Conta.ObterSaldo(de, DateTime.MaxValue));
            Assert.Equal(50m, Conta.ObterSaldo(para, DateTime.MaxValue));
            Assert.Equal(50m, transferencia.LancamentoTransferenciaOrigem.Valor);
            var origem = Lancamento.Get(transferencia.LancamentoTransferenciaOrigem.Id);
            Assert.Equal(LancamentoTipoEnum.Debito, origem.LancamentoTipo);
            Assert.Equal(documento, origem.DocumentoTipo);
            Assert.Equal(transferencia.LancamentoTransferenciaDestino.TransferenciaNumero, origem.TransferenciaNumero);

            // An unsaved transfer reusing a saved name is rejected by TrySave with the
            // duplicate-name message.
            var repetida = NovaTransferencia(unidade, de, para, "Mensal da reserva", false);
            Assert.Contains("Já existe uma transferência com este nome", Transferencia.TrySave(ref repetida).Descricao);
            // An origin account saved inactive makes Transferir return the
            // TransferenciaContaDesativada alert instead of posting.
            var inativa = NovaTransferencia(unidade, ContaTests.Salva(Unico("Inativa "), ContaTipoEnum.Capital, unidade.Item2, false).Id, para, "Inativa", false);
            Assert.Equal(Mensagens.MensagemAlerta.TransferenciaContaDesativada, inativa.Transferir(10m, DateTime.Today, unidade.Item1).Descricao);
            // A credit that fails leaves no debit behind.
            var semCentro = NovaTransferencia(unidade, de, para, "Centro removido", false);
            // A cost-centre id that exists nowhere makes Transferir throw; the origin balance
            // checked next is still the −50 of the first transfer alone.
            semCentro.CentroCustoParaId = Guid.NewGuid();
            Assert.ThrowsAny<Exception>(() => semCentro.Transferir(10m, DateTime.Today, unidade.Item1));
            Assert.Equal(-50m, Conta.ObterSaldo(de, DateTime.MaxValue));

            // Accounts that take part in a saved transfer cannot be deleted even with no entries;
            // the message names whether transfers leave or enter the account.
            var saida = ContaTests.Salva(Unico("Saída "), ContaTipoEnum.Capital, unidade.Item2).Id;
            var entrada = ContaTests.Salva(Unico("Entrada "), ContaTipoEnum.Capital, unidade.Item2).Id;
            NovaTransferencia(unidade, saida, entrada, "Sem lançamentos");
            Assert.Equal("Falha ao excluir: A conta não pode ser excluída: há transferências saindo dela.", Conta.TryDelete(saida).Descricao);
            Assert.Equal("Falha ao excluir: A conta não pode ser excluída: há transferências entrando nela.", Conta.TryDelete(entrada).Descricao);
        }

        /// <summary>
        /// Builds a transfer in the unit's group with the same unit on both sides and DescricaoDe
        /// fixed to "Reserva"; it saves and asserts success unless salvar is false, which lets
        /// callers check rejected saves or call Transferir on an unsaved transfer.
        /// </summary>
        private static Transferencia NovaTransferencia(Tuple<Guid, Guid> unidade, Guid de, Guid para, string nome, bool salvar = true)
        {
            var transferencia = Transferencia.New();
            transferencia.GrupoGerencialId = unidade.Item1;
            transferencia.Nome = nome;
            transferencia.ContaDe = de;
            transferencia.ContaPara = para;
            transferencia.DescricaoDe = "Reserva";
            transferencia.UnidadeOrganizacionalOrigem = transferencia.UnidadeOrganizacionalDestino = unidade.Item2;
            if (salvar) Assert.True(Transferencia.TrySave(ref transferencia).Sucesso);
            return transferencia;
        }

        [Fact]
        public void SugestaoDeClassificacao_TrazOPlanoDoUltimoLancamentoDaDescricao()
        {
            var conta = ContaTests.Salva(Unico("Caixa ")).Id;
            var descricao = Unico("Energia ");
            // Two plans of accounts, one per type code, so the suggestion can be told apart by
            // plan and by entry type.
            var primeiro = CentroCustoPlanoContaTests.PlanoSalvo(Unico("P"), "D", Guid.Empty, 0).Id;
            var segundo = CentroCustoPlanoContaTests.PlanoSalvo(Unico("P"), "R", Guid.Empty, 0).Id;
            Salvo(conta, LancamentoTipoEnum.Debito, 80m, descricao, null, primeiro);
            var ultimo = Salvo(conta, LancamentoTipoEnum.Credito, 5m, descricao, null, segundo);

            DescricaoPadraoPlanoContaInfo sugestao;
            // Looking up by description returns the plan and type of the latest entry with that
            // text: the 5 credit on the second plan, with code "C".
            Assert.True(DescricaoPadraoPlanoContaInfo.TryGet(descricao, out sugestao).Sucesso);
            Assert.Equal(segundo, sugestao.PlanoContaId);
            Assert.Equal("C", sugestao.LancamentoTipoCodigo);
            // Passing the latest entry's id leaves it out, so the suggestion falls back to the
            // earlier debit on the first plan.
            Assert.True(DescricaoPadraoPlanoContaInfo.TryGet(ultimo.Id, descricao, out sugestao).Sucesso);
            Assert.Equal(primeiro, sugestao.PlanoContaId);
            Assert.Equal(LancamentoTipoEnum.Debito, sugestao.LancamentoTipo);
            Assert.False(DescricaoPadraoPlanoContaInfo.TryGet(Unico("Nenhuma "), out sugestao).Sucesso);
        }

        [Fact]
        public void RelatorioPlanoContas_TrazUmaColunaPorMes()
        {
            // Entries on one plan: a 100 credit in January, a 30 debit dated February whose
            // competence is then moved to the end of January, and a 500 credit in February on an
            // account of another unit.
            var plano = CentroCustoPlanoContaTests.PlanoSalvo(Unico("R"), "R", Guid.Empty, 0);
            var conta = ContaTests.Salva(Unico("Caixa ")).Id;
            Salvo(conta, LancamentoTipoEnum.Credito, 100m, "Venda", new DateTime(2026, 1, 15), plano.Id);
            var debito = Salvo(conta, LancamentoTipoEnum.Debito, 30m, "Devolução", new DateTime(2026, 2, 10), plano.Id);
            debito.CompetenciaData = new DateTime(2026, 1, 31);
            debito.Save();
            var filial = ContaTests.Salva(Unico("Filial "), ContaTipoEnum.Capital, ContaListaTests.NovaUnidade().Item2).Id;
            Salvo(filial, LancamentoTipoEnum.Credito, 500m, "Venda", new DateTime(2026, 2, 20), plano.Id);

            // Run by date with these flags and "Exemplo", the table has eight columns, the last
            // two being the months; the debit counts in February by its date as −30, and the 500
            // credit does not appear.
            var porData = RelatorioPlanoContas.Get(new DateTime(2026, 1, 1), new DateTime(2026, 2, 28), false, true, "Exemplo");
            Assert.Equal(8, porData.Columns.Count);
            Assert.Equal("Mês 02/2026", porData.Columns[7].Caption);
            var linha = porData.Select(OtimizaCsla.FilterParser.Format("Id = '{0}'", plano.Id)).Single();
            Assert.Equal(new object[] { 100m, -30m }, new[] { linha[6], linha[7] });

            // Run by competence with the other flags and an empty name, the debit falls in
            // January, 100 − 30 = 70, and February shows the 500 credit from the other unit.
            var porCompetencia = RelatorioPlanoContas.Get(new DateTime(2026, 1, 1), new DateTime(2026, 2, 28), true, false, "");
            linha = porCompetencia.Select(OtimizaCsla.FilterParser.Format("Id = '{0}'", plano.Id)).Single();
            Assert.Equal(new object[] { 70m, 500m }, new[] { linha[6], linha[7] });
        }
    }
}
