/*
 * Tests the register of inspection staff and of their functions, backed by the database from the
 * Banco base class. Helpers make a valid random CPF, a function (saved or not) and an unsaved
 * staff member tied to UnidadeId. The tests cover saving, reading back formatted fields, listing
 * by role, searching, and deleting. They also check the messages the database gives for a
 * duplicate CPF, Crea or function name, or a function still in use, and the validation rules for
 * CPF and function.
 */
using System;
using System.Linq;
using FinanceiroLibrary.ResponsaveisInspecao;
using FinanceiroLibrary.ResponsaveisInspecao.Funcoes;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class ResponsavelInspecaoTests : Banco
    {
        /// <summary>
        /// One shared generator, so that CPFs made in quick succession don't repeat the same seed.
        /// </summary>
        private static readonly Random Sorteio = new Random();

        /// <summary>A new valid CPF (its two check digits computed), as 11 digits.</summary>
        public static string NovoCpf()
        {
            // Nine random digits. Each pass of the loop appends one check digit, computed over all
            // the digits before it.
            var d = Enumerable.Range(0, 9).Select(_ => Sorteio.Next(10)).ToList();
            for (var n = 9; n < 11; n++)
            {
                // For n = 9 the weights run from 10 down to 2 over the first nine digits; for n =
                // 10 they run from 11 down to 2 over ten digits. For example, with 123456789 the
                // first sum is 210, and 210 % 11 = 1, which is below 2, so the digit is 0. The
                // second sum is 255, and 255 % 11 = 2, so the digit is 11 - 2 = 9, giving
                // 12345678909.
                var resto = Enumerable.Range(0, n).Sum(i => d[i] * (n + 1 - i)) % 11;
                d.Add(resto < 2 ? 0 : 11 - resto);
            }
            return string.Concat(d);
        }

        /// <summary>
        /// Only builds the function in memory. Callers that need it in the database save it
        /// themselves or use FuncaoSalva.
        /// </summary>
        public static Funcao NovaFuncao(bool inspetor, bool responsavelTecnico)
        {
            Funcao funcao;
            Assert.True(Funcao.TryNew(out funcao).Sucesso);
            funcao.Nome = Unico("Função ");
            funcao.Inspetor = inspetor;
            funcao.ResponsavelTecnico = responsavelTecnico;
            return funcao;
        }

        public static Funcao FuncaoSalva()
        {
            var funcao = NovaFuncao(true, false);
            var mensagem = Funcao.TrySave(ref funcao);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);
            return funcao;
        }

        private static ResponsavelInspecao NovoResponsavel(Guid funcaoId, string cpf)
        {
            ResponsavelInspecao responsavel;
            // The new staff member belongs to UnidadeId. Crea is made unique, so the unique index
            // on Crea does not fail by chance.
            Assert.True(ResponsavelInspecao.TryNew(UnidadeId, out responsavel).Sucesso);
            responsavel.Nome = Unico("Inspetor ");
            responsavel.CPF = cpf;
            responsavel.Crea = Unico("CR");
            responsavel.PrincipalFuncaoId = funcaoId;
            return responsavel;
        }

        [Fact]
        public void RegistrarResponsavel_SalvaObtemListaPorEmpresaEExclui()
        {
            var funcao = FuncaoSalva();
            var cpf = NovoCpf();
            var responsavel = NovoResponsavel(funcao.Id, cpf);
            responsavel.Telefone1DDD = "41";
            responsavel.Telefone1 = "999887766";
            responsavel.CEP = "80000000";
            responsavel.InspetorCipp = true;
            var mensagem = ResponsavelInspecao.TrySave(ref responsavel);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);

            ResponsavelInspecao lido;
            Assert.True(ResponsavelInspecao.TryGet(responsavel.Id, out lido).Sucesso);
            // Read back, Funcao holds the function's name, not its Id.
            Assert.Equal(funcao.Nome, lido.Funcao);
            // The CPF is saved as 11 digits and read back masked as 000.000.000-00.
            Assert.Equal(cpf.Substring(0, 3) + "." + cpf.Substring(3, 3) + "." + cpf.Substring(6, 3) + "-" + cpf.Substring(9), lido.CPF);
            Assert.Equal(UnidadeId, lido.PrincipalEmpresasId);

            // The record shows up in the CIPP inspector list because InspetorCipp is set. It is
            // absent from the CIPP technical lead and CIV inspector lists checked below.
            var item = ResponsavelInspecaoViewListInfo.GetByInspetorCIPP(UnidadeId).FindBy(responsavel.Id);
            // The list item formats the phone as "(41) 99988-7766" and the CEP as "80000-000", and
            // shows the flags and status as words.
            Assert.Equal("(41) 99988-7766", item.TipoTelefone1Completo);
            Assert.Equal("80000-000", item.CEPFormatado);
            Assert.Equal("Sim", item.InspetorCippString);
            Assert.Equal("Ativo", item.SituacaoString);
            Assert.DoesNotContain(ResponsavelInspecaoViewListInfo.GetByResponsavelTecnicoCIPP(UnidadeId), r => r.Id == responsavel.Id);
            Assert.DoesNotContain(ResponsavelInspecaoViewListInfo.GetByInspetorCIV(UnidadeId), r => r.Id == responsavel.Id);

            var pesquisa = ResponsavelInspecaoPesquisa.New();
            pesquisa.Nome = responsavel.Nome;
            pesquisa.Funcao = funcao.Nome;
            // Searching on both the staff name and the function name leaves only this record.
            Assert.Equal(responsavel.Id, ResponsavelInspecaoViewListInfo.Get(pesquisa.GetFilter()).Single().Id);

            // The function is in use: it can't be deleted.
            mensagem = Funcao.TryDelete(funcao.Id);
            // The delete fails with the foreign key message, filled in with the function's name.
            Assert.Contains(string.Format(Mensagens.MensagemRestricao.FK_Principal_ResponsaveisInspecao_Principal_Funcoes_Exclusao, funcao.Nome), mensagem.Descricao);

            Assert.True(ResponsavelInspecao.TryDelete(responsavel.Id).Sucesso);
            Assert.False(ResponsavelInspecao.TryGet(responsavel.Id, out lido).Sucesso);
        }

        [Fact]
        public void CpfOuCreaRepetido_RecebeAMensagemDoCadastro()
        {
            var funcao = FuncaoSalva();
            var primeiro = NovoResponsavel(funcao.Id, NovoCpf());
            Assert.True(ResponsavelInspecao.TrySave(ref primeiro).Sucesso);

            // The second record reuses the first one's CPF exactly as it stands after the first
            // save.
            var segundo = NovoResponsavel(funcao.Id, primeiro.CPF);
            var mensagem = ResponsavelInspecao.TrySave(ref segundo);
            Assert.False(mensagem.Sucesso);
            Assert.Contains(string.Format(Mensagens.MensagemRestricao.IX_Principal_ResponsaveisInspecao_Cpf, primeiro.CPF), mensagem.Descricao);

            segundo.CPF = NovoCpf();
            segundo.Crea = primeiro.Crea;
            mensagem = ResponsavelInspecao.TrySave(ref segundo);
            // With a fresh CPF but a repeated Crea, the message switches to the Crea unique index.
            Assert.Contains(string.Format(Mensagens.MensagemRestricao.IX_Principal_ResponsaveisInspecao_Crea, primeiro.Crea), mensagem.Descricao);
        }

        [Fact]
        public void Regras_RecusamCpfInvalidoEFuncaoAusente()
        {
            // With the check digit algorithm above, 123456789 needs check digits 0 and 9, so
            // "12345678900" fails the CPF rule. Guid.Empty counts as no function, and both broken
            // rules come back in one message.
            var responsavel = NovoResponsavel(Guid.Empty, "12345678900");
            var mensagem = ResponsavelInspecao.TrySave(ref responsavel);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("CPF", mensagem.Descricao);
            Assert.Contains("A 'Função' é obrigatória", mensagem.Descricao);

            responsavel.CPF = NovoCpf();
            responsavel.PrincipalFuncaoId = FuncaoSalva().Id;
            // Once both fields are fixed, the object is valid without being saved.
            Assert.True(responsavel.IsValid);
        }

        [Fact]
        public void RegistrarFuncao_ExigeInspetorOuResponsavelTecnicoENomeUnico()
        {
            // A function with neither box ticked breaks a rule. Ticking ResponsavelTecnico on the
            // same instance is enough for the next save.
            var funcao = NovaFuncao(false, false);
            var mensagem = Funcao.TrySave(ref funcao);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("Obrigatório selecionar pelo menos uma caixa de seleção", mensagem.Descricao);

            funcao.ResponsavelTecnico = true;
            mensagem = Funcao.TrySave(ref funcao);
            Assert.True(mensagem.Sucesso, mensagem.Descricao);

            var pesquisa = FuncaoPesquisa.New();
            pesquisa.Nome = funcao.Nome;
            // The search takes the flag as the string "1". The list shows the flags as "Sim" and
            // "Nao", with no accent.
            pesquisa.ResponsavelTecnico = "1";
            var item = FuncaoViewListInfo.Get(pesquisa.GetFilter()).Single();
            Assert.Equal("Sim", item.ResponsavelTecnicoString);
            Assert.Equal("Nao", item.InspetorString);
            // The list of function types maps the saved Id back to its name.
            Assert.Equal(funcao.Nome, FuncaoTipoListValue.Get("").Value(funcao.Id));

            var repetida = NovaFuncao(true, false);
            repetida.Nome = funcao.Nome;
            mensagem = Funcao.TrySave(ref repetida);
            // A second function with the same name fails on the unique index for Nome, and the
            // message is filled in with that name.
            Assert.Contains(string.Format(Mensagens.MensagemRestricao.IX_Principal_Funcoes_Nome, funcao.Nome), mensagem.Descricao);

            Assert.True(Funcao.TryDelete(funcao.Id).Sucesso);
            // The failed TryGet overwrites the local funcao through its out argument.
            Assert.False(Funcao.TryGet(funcao.Id, out funcao).Sucesso);
        }
    }
}
