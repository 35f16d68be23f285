/*
 * Tests for the Conta business object, plus helpers other test classes use to save accounts and
 * insert raw entries. They cover saving, reading, editing and deleting an account, its validation
 * rules, and the friendly texts database errors become. They also cover the balance up to a date
 * with overdraft, moving accounts in the tree, and billing data: bank slip fields, the nosso
 * número range and remittance numbers.
 */
using System;
using FinanceiroLibrary.Contas;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class ContaTests : Banco
    {
        /// <summary>
        /// Saves an account, by default Capital, in the base unit and active, failing the test with
        /// the save message if refused. Ordem comes from ObterProximoNumeroOrdem, which the tree
        /// test shows is above the last account saved.
        /// </summary>
        public static Conta Salva(string nome, ContaTipoEnum tipo = ContaTipoEnum.Capital, Guid? unidadeId = null, bool ativo = true)
        {
            Conta conta;
            Assert.True(Conta.TryNew(out conta).Sucesso);
            conta.UnidadeOrganizacionalId = unidadeId ?? UnidadeId;
            conta.ContaNome = nome;
            conta.ContaTipo = tipo;
            conta.Ativo = ativo;
            conta.Ordem = Conta.ObterProximoNumeroOrdem();
            var mensagem = Conta.TrySave(ref conta);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return conta;
        }

        /// <summary>An entry of the account (the entries module writes them), for the balance.</summary>
        internal static void Lancamento(Guid contaId, string tipo, decimal valor, DateTime data, bool excluido = false)
        {
            // Tipo is "C" or "D". An entry with Excluido set is left out of the balance.
            Sql("INSERT INTO Financeiro_Lancamentos (Id, ContaControleId, LancamentoTipo, Valor, Data, Excluido) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                Guid.NewGuid(), contaId, tipo, valor, data, excluido);
        }

        [Fact]
        public void RegistrarConta_SalvaObtemAlteraEExclui()
        {
            Conta conta;
            Conta.TryNew(out conta);
            // A new account defaults to Capital, "R$" and CNAB 240.
            Assert.Equal(ContaTipoEnum.Capital, conta.ContaTipo);
            Assert.Equal("R$", conta.Moeda);
            Assert.Equal(240, conta.Cnab);
            conta.UnidadeOrganizacionalId = UnidadeId;
            // Saving normalizes these values. The name is trimmed, the type code sets ContaTipo,
            // and phones get the area code in parentheses and a hyphen. CodigoCedente "12A" comes
            // back as "0".
            conta.ContaNome = " Banco Exemplo ";
            conta.ContaTipoCodigo = "CO";
            conta.AgenciaTelefone = "41 3333-4444";
            conta.AgenciaFax = "41999998888";
            conta.CodigoCedente = "12A";
            Assert.True(Conta.TrySave(ref conta).Sucesso);

            Conta lida;
            Assert.True(Conta.TryGet(conta.Id, out lida).Sucesso);
            Assert.Equal("Banco Exemplo", lida.ContaNome);
            Assert.Equal(ContaTipoEnum.Cobranca, lida.ContaTipo);
            Assert.Equal("Cobrança", lida.ContaTipoValor);
            Assert.Equal("(41)3333-4444", lida.AgenciaTelefone);
            Assert.Equal("(41)99999-8888", lida.AgenciaFax);
            Assert.Equal("0", lida.CodigoCedente);
            Assert.Equal("Unidade Exemplo Ltda", lida.UnidadeOrganizacionalNome);
            Assert.Equal(GrupoId, lida.GrupoGerencialId);
            Assert.Equal("Banco Exemplo", Conta.ObterNome(conta.Id));

            lida.ContaNome = "Alterada";
            Assert.True(Conta.TrySave(ref lida).Sucesso);
            // A second save on the same variable works because TrySave replaces it with the saved
            // object. A stale copy is refused, as the error test below shows.
            lida.Observacoes = "Segunda alteração";
            Assert.True(Conta.TrySave(ref lida).Sucesso);
            Assert.Equal("Alterada", Conta.Get(conta.Id).ContaNome);

            Assert.True(Conta.TryDelete(conta.Id).Sucesso);
            Assert.False(Conta.TryGet(conta.Id, out lida).Sucesso);
            // ObterConta gives null for a deleted id.
            Assert.Null(Conta.ObterConta(conta.Id));
        }

        [Fact]
        public void Regras_RecusamContaInvalida()
        {
            Conta conta;
            Conta.TryNew(out conta);
            // An empty new account breaks two rules: no name and no unit.
            var mensagem = Conta.TrySave(ref conta);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("ContaNome é obrigatório.", mensagem.Descricao);
            Assert.Contains("Informe a Empresa", mensagem.Descricao);

            conta.ContaNome = "Caixa";
            conta.UnidadeOrganizacionalId = UnidadeId;
            Assert.True(conta.IsValid);
            // Carteira refuses "/" but accepts "-".
            conta.Carteira = "17/019";
            Assert.Contains("Informe apenas letras e número para a carteira", conta.BrokenRulesCollection.ToString());
            conta.Carteira = "17-019";
            conta.DiasProtesto = 100;
            Assert.Contains("DiasProtesto deve ser no máximo 99", conta.BrokenRulesCollection.ToString());
            conta.DiasProtesto = 5;
            // Turning EnviarProtesto off resets DiasProtesto to 0.
            conta.EnviarProtesto = true;
            conta.EnviarProtesto = false;
            Assert.Equal(0, conta.DiasProtesto);
            // ND is not an allowed account type.
            conta.ContaTipoCodigo = "ND";
            Assert.Contains("Informe o tipo da conta", conta.BrokenRulesCollection.ToString());
            conta.ContaTipoCodigo = "P";
            conta.AberturaData_Edit = null;
            Assert.Contains("A data de abertura deve ser informada", conta.BrokenRulesCollection.ToString());
            conta.AberturaData_Edit = new DateTime(2026, 1, 2);
            conta.ContaNome = new string('x', 101);
            Assert.Contains("ContaNome pode ter no máximo 100 caracteres.", conta.BrokenRulesCollection.ToString());
            conta.ContaNome = "Caixa";
            Assert.True(conta.IsValid);
        }

        [Fact]
        public void ErrosDoBanco_DaoMensagensAmigaveis()
        {
            var conta = Salva(Unico("Usada "));
            Lancamento(conta.Id, "C", 10m, DateTime.Today);
            // Database refusals on delete become "Falha ao excluir:" plus a reason for each link:
            // entries on the account, periodic receipts on it, or the account as their
            // destination.
            Assert.Equal("Falha ao excluir: A conta não pode ser excluída: há lançamentos nela.", Conta.TryDelete(conta.Id).Descricao);
            var receber = Salva(Unico("Receber "));
            var destino = Salva(Unico("Destino "));
            RecebimentoPeriodicoTests.Salvo("Mensalidade", receber, destino, 10m);
            Assert.Equal("Falha ao excluir: A conta não pode ser excluída: há recebimentos periódicos vinculados a ela.", Conta.TryDelete(receber.Id).Descricao);
            Assert.Equal("Falha ao excluir: A conta não pode ser excluída: ela é a conta de destino de recebimentos periódicos.", Conta.TryDelete(destino.Id).Descricao);

            Conta semUnidade;
            Conta.TryNew(out semUnidade);
            semUnidade.ContaNome = "Sem unidade";
            semUnidade.UnidadeOrganizacionalId = Guid.NewGuid();
            // A unit id with no row is reported as a missing unit, not a raw database error.
            Assert.Contains("A unidade organizacional informada na conta não existe.", Conta.TrySave(ref semUnidade).Descricao);

            // Both copies are read before either saves. After the first saves, the second is
            // refused as changed or deleted by another user.
            var primeira = Conta.Get(conta.Id);
            var segunda = Conta.Get(conta.Id);
            primeira.ContaNome = "Primeira";
            Assert.True(Conta.TrySave(ref primeira).Sucesso);
            segunda.ContaNome = "Segunda";
            Assert.Contains("alterada ou excluída por outro usuário", Conta.TrySave(ref segunda).Descricao);
        }

        [Fact]
        public void Saldo_CreditosMenosDebitosAteAData()
        {
            var conta = Salva(Unico("Saldo "));
            var dia = DateTime.Today.AddDays(-10);
            // The balance counts non-deleted entries through the whole given day. On dia+2 it is
            // 100 − 30 = 70, the debit at 15:00 included; on dia+5, 70 + 50 = 120. The deleted 999
            // debit is never counted.
            Lancamento(conta.Id, "C", 100m, dia);
            Lancamento(conta.Id, "D", 30m, dia.AddDays(2).AddHours(15));
            Lancamento(conta.Id, "D", 999m, dia.AddDays(1), true);
            Lancamento(conta.Id, "C", 50m, dia.AddDays(5));
            // A credit three days ahead, left out of every balance checked here.
            Lancamento(conta.Id, "C", 1000m, DateTime.Today.AddDays(3));

            Assert.Equal(0m, Conta.ObterSaldo(conta.Id, dia.AddDays(-1)));
            Assert.Equal(70m, Conta.ObterSaldo(conta.Id, dia.AddDays(2)));
            Assert.Equal(120m, Conta.ObterSaldo(conta.Id, dia.AddDays(5)));
            // Saldo of a loaded account is the balance today, so the future credit is not counted.
            Assert.Equal(120m, Conta.Get(conta.Id).Saldo);

            var lida = Conta.Get(conta.Id);
            lida.ChequeEspecialLimite = 50m;
            Conta.TrySave(ref lida);
            // VerificarSaldo allows up to balance plus overdraft limit: 120 + 50 = 170 passes,
            // 170.01 fails.
            Assert.True(Conta.VerificarSaldo(conta.Id, 170m, dia.AddDays(5)));
            Assert.False(Conta.VerificarSaldo(conta.Id, 170.01m, dia.AddDays(5)));
        }

        [Fact]
        public void ArvoreDeContas_MoveDireitaEsquerdaECima()
        {
            var unidade = ContaListaTests.NovaUnidade();
            var a = Salva("A", unidadeId: unidade.Item2);
            Assert.True(Conta.ObterProximoNumeroOrdem() > a.Ordem);
            var b = Salva("B", unidadeId: unidade.Item2);
            var c = Salva("C", unidadeId: unidade.Item2);
            // The unit's accounts ordered by Ordem; each move call gets a fresh list.
            Func<ContaViewListInfo> lista = () => ContaViewListInfo.Get("UnidadeOrganizacionalId = '" + unidade.Item2 + "'", true, "Ordem");

            // Moving B right makes A, the account above it, its parent at level 1. Moving it left
            // undoes both.
            Conta.MoverDireita(b.Id, Guid.Empty, lista());
            Assert.Equal(a.Id, Conta.Get(b.Id).ParentId);
            Assert.Equal(1, Conta.Get(b.Id).Nivel);

            Conta.MoverEsquerda(b.Id, lista());
            Assert.Equal(Guid.Empty, Conta.Get(b.Id).ParentId);
            Assert.Equal(0, Conta.Get(b.Id).Nivel);

            // Moving C up swaps its Ordem with B's.
            Conta.MoverCima(c.Id, Guid.Empty, lista());
            Assert.Equal(b.Ordem, Conta.Get(c.Id).Ordem);
            Assert.Equal(c.Ordem, Conta.Get(b.Id).Ordem);
        }

        [Fact]
        public void Boleto_NossoNumeroDadosERemessas()
        {
            var conta = Salva(Unico("Cobrança "), ContaTipoEnum.Cobranca);
            // Each missing slip field is named in one comma-separated text, which is empty once
            // all are set.
            Assert.Equal("Pasta de Arquivo Remessa, Pasta de Arquivo Retorno, Codigo Cedente, Agência, Conta, Inicio Nosso Número, Fim Nosso Número",
                conta.VerificarDadosParaEmissaoBoleto());
            conta.PastaArquivoRemessa = "remessa";
            conta.PastaArquivoRetorno = "retorno";
            conta.CodigoCedente = "123456";
            conta.Agencia = "1234";
            conta.ContaNumero = "56789";
            conta.ContaDV = "0";
            conta.InicioNossoNumero = 1000;
            conta.FimNossoNumero = 1999;
            Assert.True(Conta.TrySave(ref conta).Sucesso);
            Assert.Equal("", Conta.Get(conta.Id).VerificarDadosParaEmissaoBoleto());
            // ContaCompleta joins the number and check digit with a hyphen.
            Assert.Equal("56789-0", conta.ContaCompleta);

            // The range is inclusive: 1999 passes and 2000 is refused. The first nosso número is
            // the range start.
            Assert.True(Conta.VerificarNossoNumeroValido(1999, conta.Id).Sucesso);
            Assert.Equal("O nosso número está fora da faixa permitida para a conta.", Conta.VerificarNossoNumeroValido(2000, conta.Id).Descricao);
            Assert.Equal(1000L, Conta.ObterPrimeiroNossoNumero(conta.Id));

            // The last remittance number starts at 0 and follows each saved number.
            // CorrigirUltimoNumeroRemessa sets it back. Any remittance saved for the account
            // blocks its deletion.
            Assert.Equal(0, conta.ObterUltimoNumeroRemessa());
            conta.SalvarNumeroRemessa(1);
            conta.SalvarNumeroRemessa(2);
            Assert.Equal(2, conta.ObterUltimoNumeroRemessa());
            conta.CorrigirUltimoNumeroRemessa(1);
            Assert.Equal(1, conta.ObterUltimoNumeroRemessa());
            Assert.Equal("Falha ao excluir: A conta não pode ser excluída: há remessas de boletos geradas para ela.", Conta.TryDelete(conta.Id).Descricao);
        }
    }
}
