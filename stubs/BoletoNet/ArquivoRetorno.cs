// Stand-in for Boleto.Net's return file readers (ArquivoRetornoCNAB400, ArquivoRetornoCNAB240.LerArquivoRetorno). Reading
// each bank's real CNAB return layout would outgrow all the callers: they read the stand-in's one fixed-width layout, the
// one ArquivoRemessa writes (header "0", one detail "1" a slip, trailer "9"; 400 or 240 columns), where a return's header
// says "2RETORNO" and each detail also holds, from column 133 on, what the bank answers:
//   133-142 up to five motive codes (2 digits each)   143-148 occurrence date (ddMMyy)   149-154 credit date (ddMMyy)
//   155-167 value paid   168-180 abatement   181-193 bank fee   194-206 other expenses   (values in cents, 13 digits)
// The columns the remittance already has keep their meaning: agency 16-20, account 21-32, nosso número 36-52, occurrence
// code 53-55, and in a return 94-106 interest paid, 107-119 discount granted, 120-132 fine paid. Header: cedente code
// 20-39, agency 111-115.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace BoletoNet
{
    public class ArquivoRetornoCNAB400
    {
        public ArquivoRetornoCNAB400()
        {
            ListaDetalhe = new List<DetalheRetorno>();
        }

        public List<DetalheRetorno> ListaDetalhe { get; private set; }

        public void LerArquivoRetorno(Banco banco, Stream arquivo)
        {
            foreach (var linha in RegistroRetorno.Ler(arquivo))
            {
                if (linha[0] != '1') continue;
                var registro = new RegistroRetorno(banco, linha);
                ListaDetalhe.Add(new DetalheRetorno
                {
                    NossoNumero = registro.NossoNumero, Agencia = registro.Agencia, ContaCorrente = registro.Conta,
                    CodigoOcorrencia = registro.Ocorrencia, DescricaoOcorrencia = registro.DescricaoOcorrencia,
                    MotivosOcorrencias = registro.Motivos, DataOcorrencia = registro.DataOcorrencia, DataCredito = registro.DataCredito,
                    ValorPago = registro.ValorPago, JurosMora = registro.Juros, Juros = registro.Multa, Descontos = registro.Desconto,
                    ValorAbatimento = registro.Abatimento, TarifaCobranca = registro.Tarifa, ValorOutrasDespesas = registro.OutrasDespesas
                });
            }
        }
    }

    public partial class ArquivoRetornoCNAB240
    {
        private List<DetalheRetornoCNAB240> _listaDetalhes = new List<DetalheRetornoCNAB240>();

        public List<DetalheRetornoCNAB240> ListaDetalhes { get { return _listaDetalhes; } }

        public void LerArquivoRetorno(Banco banco, Stream arquivo)
        {
            foreach (var linha in RegistroRetorno.Ler(arquivo))
            {
                if (linha[0] == '0')
                {
                    CodigoCedenteHeader = linha.Substring(19, 20).Trim();
                    AgenciaHeader = linha.Substring(110, 5).Trim();
                }
                if (linha[0] != '1') continue;
                var registro = new RegistroRetorno(banco, linha);
                var detalhe = new DetalheRetornoCNAB240();
                detalhe.SegmentoT = new SegmentoT
                {
                    NossoNumero = registro.NossoNumero, Agencia = registro.Agencia, Conta = registro.Conta,
                    idCodigoMovimento = registro.Ocorrencia, DescricaoOcorrencia = registro.DescricaoOcorrencia,
                    MotivosOcorrencias = registro.Motivos, ValorTarifas = registro.Tarifa + registro.OutrasDespesas
                };
                detalhe.SegmentoU = new SegmentoU
                {
                    DataOcorrencia = registro.DataOcorrencia, DataCredito = registro.DataCredito, ValorPagoPeloSacado = registro.ValorPago,
                    JurosMultaEncargos = registro.Juros + registro.Multa, ValorAbatimentoConcedido = registro.Abatimento,
                    ValorDescontoConcedido = registro.Desconto
                };
                _listaDetalhes.Add(detalhe);
            }
        }
    }

    /// <summary>One detail record of a return in the stand-in's layout.</summary>
    internal class RegistroRetorno
    {
        public static IEnumerable<string> Ler(Stream arquivo)
        {
            var leitor = new StreamReader(arquivo, Encoding.ASCII);
            string linha;
            while ((linha = leitor.ReadLine()) != null)
            {
                if (linha.Length > 0) yield return linha.PadRight(240);
            }
        }

        public RegistroRetorno(Banco banco, string linha)
        {
            Agencia = (int)Numero(linha, 15, 5);
            Conta = Numero(linha, 20, 12);
            NossoNumero = linha.Substring(35, 17).Trim();
            Ocorrencia = (int)Numero(linha, 52, 3);
            DescricaoOcorrencia = banco.ObterDescricaoOcorrencia(Ocorrencia.ToString("00"));
            Motivos = new List<MotivoOcorrencia>();
            for (var i = 132; i < 142; i += 2)
            {
                var codigo = linha.Substring(i, 2).Trim();
                if (codigo.Length > 0) Motivos.Add(new MotivoOcorrencia { Codigo = codigo, Descricao = DescricaoOcorrencia + " - motivo " + codigo });
            }
            DataOcorrencia = Data(linha, 142);
            DataCredito = Data(linha, 148);
            Juros = Valor(linha, 93);
            Desconto = Valor(linha, 106);
            Multa = Valor(linha, 119);
            ValorPago = Valor(linha, 154);
            Abatimento = Valor(linha, 167);
            Tarifa = Valor(linha, 180);
            OutrasDespesas = Valor(linha, 193);
        }

        public int Agencia, Ocorrencia;
        public long Conta;
        public string NossoNumero, DescricaoOcorrencia;
        public List<MotivoOcorrencia> Motivos;
        public DateTime DataOcorrencia, DataCredito;
        public decimal Juros, Desconto, Multa, ValorPago, Abatimento, Tarifa, OutrasDespesas;

        private static long Numero(string linha, int inicio, int tamanho)
        {
            long numero;
            return long.TryParse(linha.Substring(inicio, tamanho).Trim(), out numero) ? numero : 0;
        }

        private static decimal Valor(string linha, int inicio)
        {
            return Numero(linha, inicio, 13) / 100M;
        }

        private static DateTime Data(string linha, int inicio)
        {
            DateTime data;
            return DateTime.TryParseExact(linha.Substring(inicio, 6), "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out data) ? data : DateTime.MinValue;
        }
    }
}
