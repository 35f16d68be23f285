/*
 * Creates a contract with Contrato.TryNew, fills its unit, contact, number, billing and value
 * fields, and saves it with TrySave. If the returned message has Sucesso false, it prints the
 * message's Descricao and returns 1. Otherwise it reads the contract back by the Id the save left
 * on it, prints its fields, then lists the unit's contracts and returns 0.
 */
using System;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using FinanceiroLibrary.Contratos;

namespace FinanceiroLibrary.Example
{
    /// <summary>Registers a contract with the library, reads it back and lists the unit's contracts.</summary>
    public static class Program
    {
        // The unit and the contact that stubs/database/00_principal.sql loads.
        private static readonly Guid UnidadeId = new Guid("6f1c1a3e-0d55-4c6e-9a51-3f1f0d0a0002");
        private static readonly Guid ContatoId = new Guid("6f1c1a3e-0d55-4c6e-9a51-3f1f0d0a0003");

        public static int Main()
        {
            // The N2 and d formats below follow this culture, so a Valor of 2500 prints as
            // 2.500,00 and dates print as day/month/year.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            // The stub's ApplicationContext.User returns Thread.CurrentPrincipal, so this is the
            // user that ApplicationContext reports while the example runs.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("exemplo"), new string[0]);

            Contrato contrato;
            var mensagem = Contrato.TryNew(out contrato);
            contrato.UnidadeOrganizacionalId = UnidadeId;
            contrato.DefinirContato(ContatoId, "12.345.678/0001-95", "Cliente Exemplo S/A");
            // The current time to the second goes into the number, so runs at least a second apart
            // give different numbers.
            contrato.Numero = "EX-" + DateTime.Now.ToString("yyyyMMddHHmmss");
            contrato.Resumo = "Contrato de exemplo";
            contrato.TipoApuracao = "M";
            contrato.FaturamentoDatasPreferenciais = "10";
            contrato.Valor = 2500m;
            contrato.DataEmissao = DateTime.Today;
            // Because contrato is passed by ref, after this call it holds whatever object TrySave
            // left there, and the later Id comes from that object.
            mensagem = Contrato.TrySave(ref contrato);
            if (!mensagem.Sucesso)
            {
                Console.WriteLine("Falha ao salvar: " + mensagem.Descricao);
                return 1;
            }
            Console.WriteLine("Contrato {0} salvo (Id {1}).", contrato.Numero, contrato.Id);

            var lido = Contrato.Get(contrato.Id);
            Console.WriteLine("Lido: {0} | {1} | {2} | {3:N2} | apuração {4} | próximo faturamento {5:d}",
                lido.Numero, lido.Contato, lido.UnidadeOrganizacionalNome, lido.Valor, lido.TipoApuracaoText,
                lido.ObterProximoFaturamentoDiaUtil(DateTime.Today));

            var lista = ContratoViewListInfo.Get(string.Empty, "Numero", UnidadeId);
            Console.WriteLine("Contratos da unidade ({0}):", lista.Count);
            foreach (var item in lista)
                Console.WriteLine("  {0,-20} {1,-25} {2,12:N2}", item.Numero, item.ContatoNomeRazaoSocial, item.Valor);
            return 0;
        }
    }
}
