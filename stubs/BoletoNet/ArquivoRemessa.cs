// Stand-in for Boleto.Net's remittance file (ArquivoRemessa), written from how the library calls it. It writes a
// plain fixed-width file (header, one line a slip, trailer; 240 or 400 columns), not the exact CNAB layout of any bank.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BoletoNet
{
    public enum TipoArquivo
    {
        CNAB240,
        CNAB400
    }

    public class ArquivoRemessa
    {
        private readonly int _largura;

        public ArquivoRemessa(TipoArquivo tipoArquivo)
        {
            TipoArquivo = tipoArquivo;
            _largura = tipoArquivo == TipoArquivo.CNAB240 ? 240 : 400;
        }

        public TipoArquivo TipoArquivo { get; private set; }

        /// <summary>Writes the slips' remittance to the stream (left open); throws when a slip lacks what it needs.</summary>
        public void GerarArquivoRemessa(string numeroConvenio, Banco banco, Cedente cedente, Boletos boletos, Stream arquivo, int numeroArquivoRemessa)
        {
            if (boletos == null || boletos.Count == 0) throw new Exception("Não há boletos para a remessa.");
            foreach (var boleto in boletos) boleto.Valida();

            var writer = new StreamWriter(arquivo, Encoding.ASCII, 1024, true);
            var hoje = DateTime.Today.ToString("ddMMyy");
            Linha(writer, "0", "1REMESSA01COBRANCA", Texto(cedente.Codigo, 20), Texto(cedente.Nome, 30),
                Numero(banco.Codigo, 3), Texto(banco.Nome, 15), hoje, Numero(numeroArquivoRemessa, 7), Texto(numeroConvenio, 10),
                Texto(cedente.ContaBancaria.Agencia, 5));
            var sequencia = 1;
            foreach (var boleto in boletos)
            {
                Linha(writer, "1", Digitos(cedente.CPFCNPJ, 14), Texto(cedente.ContaBancaria.Agencia, 5), Texto(cedente.ContaBancaria.Conta, 12),
                    Texto(cedente.Carteira, 3), Numero(Convert.ToInt64(boleto.NossoNumero), 17), Texto(boleto.Ocorrencia ?? "01", 3),
                    Texto(boleto.NumeroDocumento, 10), boleto.DataVencimento.ToString("ddMMyy"), Valor(boleto.ValorBoleto, 13),
                    Texto(boleto.EspecieDocumento.Codigo, 2), Texto(boleto.Aceite, 1), boleto.DataDocumento.ToString("ddMMyy"),
                    Valor(boleto.JurosMora, 13), Valor(boleto.ValorDesconto, 13), Valor(boleto.ValorMulta, 13),
                    Digitos(boleto.Sacado.CPFCNPJ, 14), Texto(boleto.Sacado.Nome, 40), Texto(boleto.Sacado.Endereco.End, 40),
                    Texto(boleto.Sacado.Endereco.CEP, 9), Numero(++sequencia, 6));
            }
            Linha(writer, "9", Numero(boletos.Count, 6), Numero(++sequencia, 6));
            writer.Flush();
        }

        private void Linha(TextWriter writer, params string[] campos)
        {
            var linha = string.Concat(campos);
            writer.Write(linha.Length > _largura ? linha.Substring(0, _largura) : linha.PadRight(_largura));
            writer.Write("\r\n");
        }

        private static string Texto(string valor, int tamanho)
        {
            valor = (valor ?? string.Empty).ToUpperInvariant();
            return valor.Length > tamanho ? valor.Substring(0, tamanho) : valor.PadRight(tamanho);
        }

        private static string Numero(long valor, int tamanho)
        {
            return valor.ToString(CultureInfo.InvariantCulture).PadLeft(tamanho, '0');
        }

        private static string Digitos(string valor, int tamanho)
        {
            return new string((valor ?? string.Empty).Where(char.IsDigit).ToArray()).PadLeft(tamanho, '0');
        }

        private static string Valor(decimal valor, int tamanho)
        {
            return Numero((long)Math.Round(valor * 100M), tamanho);
        }
    }
}
