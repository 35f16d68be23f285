// Stand-in for Boleto.Net's slip printer (ImpWF), written from how the library calls it. A plain renderer: it writes
// each slip's data (bank, drawer, drawee, numbers, dates, values, instructions) as text to the file named, or, to
// print, to a new file in the temp folder's BoletoNet directory. No PDF layout, bar code or digitable line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace BoletoNet
{
    public class ImpWF
    {
        private static readonly CultureInfo Brasil = new CultureInfo("pt-BR");
        private readonly List<BoletoBancario> _boletos;

        public ImpWF(List<BoletoBancario> boletos)
        {
            _boletos = boletos;
        }

        /// <summary>Writes the slips to the file; an IOException when the file is open elsewhere.</summary>
        public void ExportarBoleto(string arquivo)
        {
            File.WriteAllText(arquivo, Texto(), Encoding.UTF8);
        }

        /// <summary>Sends the slips to the printer: a new file in the temp folder stands for it.</summary>
        public void Imprimir(bool exibirDialogo)
        {
            var pasta = Path.Combine(Path.GetTempPath(), "BoletoNet");
            Directory.CreateDirectory(pasta);
            ExportarBoleto(Path.Combine(pasta, "impressao_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".txt"));
        }

        private string Texto()
        {
            var texto = new StringBuilder();
            foreach (var boletoBancario in _boletos)
            {
                var boleto = boletoBancario.Boleto;
                var cedente = boleto.Cedente;
                var sacado = boleto.Sacado;
                texto.AppendLine(string.Format("{0:000} - {1}", boletoBancario.Banco.Codigo, boletoBancario.Banco.Nome));
                texto.AppendLine("Cedente: " + cedente.Nome + " - CPF/CNPJ: " + cedente.CPFCNPJ);
                texto.AppendLine("Agência/Código do cedente: " + cedente.ContaBancaria.Agencia + " / " + cedente.Codigo);
                texto.AppendLine("Carteira: " + boleto.Carteira + "  Espécie: " + boleto.EspecieDocumento.Sigla + "  Aceite: " + boleto.Aceite);
                texto.AppendLine("Nosso número: " + boleto.NossoNumero);
                texto.AppendLine("Número do documento: " + boleto.NumeroDocumento);
                texto.AppendLine("Data do documento: " + boleto.DataDocumento.ToString("dd/MM/yyyy"));
                texto.AppendLine("Vencimento: " + boleto.DataVencimento.ToString("dd/MM/yyyy"));
                texto.AppendLine("Valor do documento: R$ " + boleto.ValorBoleto.ToString("N2", Brasil));
                if (boleto.ValorDesconto > 0M)
                    texto.AppendLine("Desconto: R$ " + boleto.ValorDesconto.ToString("N2", Brasil) + " até " + boleto.DataDesconto.ToString("dd/MM/yyyy"));
                texto.AppendLine("Sacado: " + sacado.Nome + " - CPF/CNPJ: " + sacado.CPFCNPJ);
                texto.AppendLine("Endereço: " + sacado.Endereco.End + " " + sacado.Endereco.Complemento + " - " + sacado.Endereco.Bairro
                    + " - " + sacado.Endereco.Cidade + "/" + sacado.Endereco.UF + " - CEP " + sacado.Endereco.CEP);
                texto.AppendLine("Instruções:");
                foreach (var instrucao in boleto.Instrucoes) texto.AppendLine("  " + instrucao.Descricao);
                texto.AppendLine(new string('-', 80));
            }
            return texto.ToString();
        }
    }
}
