// Stand-in for Boleto.Net's return files, written from how the library calls them: the detail of a CNAB 400 return
// (DetalheRetorno), the T and U segments of a CNAB 240 return and the 240 file's header. They hold the values the
// library reads; ArquivoRetorno.cs reads the stand-in's return file into them.
using System;
using System.Collections.Generic;

namespace BoletoNet
{
    [Serializable]
    public class MotivoOcorrencia
    {
        public string Codigo { get; set; }
        public string Descricao { get; set; }
    }

    /// <summary>
    /// Boleto.Net's DetalheRetorno carries many more fields than this stub, such as the document
    /// number and the slip's value; only the ones listed here exist.
    /// </summary>
    [Serializable]
    public class DetalheRetorno
    {
        public DetalheRetorno()
        {
            MotivosOcorrencias = new List<MotivoOcorrencia>();
        }

        public string NossoNumero { get; set; }
        public int Agencia { get; set; }
        public long Conta { get; set; }
        public long ContaCorrente { get; set; }
        public int CodigoOcorrencia { get; set; }
        public string DescricaoOcorrencia { get; set; }
        public List<MotivoOcorrencia> MotivosOcorrencias { get; set; }
        public DateTime DataOcorrencia { get; set; }
        public DateTime DataCredito { get; set; }
        public decimal TarifaCobranca { get; set; }
        public decimal ValorDespesa { get; set; }
        public decimal ValorOutrasDespesas { get; set; }
        public decimal ValorPago { get; set; }
        public decimal JurosMora { get; set; }
        public decimal Juros { get; set; }
        public decimal ValorAbatimento { get; set; }
        public decimal Descontos { get; set; }
    }

    [Serializable]
    public class SegmentoT
    {
        public SegmentoT()
        {
            MotivosOcorrencias = new List<MotivoOcorrencia>();
        }

        public string NossoNumero { get; set; }
        public int Agencia { get; set; }
        public long Conta { get; set; }
        public int idCodigoMovimento { get; set; }
        public string DescricaoOcorrencia { get; set; }
        public decimal ValorTarifas { get; set; }
        public List<MotivoOcorrencia> MotivosOcorrencias { get; set; }
    }

    [Serializable]
    public class SegmentoU
    {
        public DateTime DataOcorrencia { get; set; }
        public DateTime DataCredito { get; set; }
        public decimal ValorPagoPeloSacado { get; set; }
        public decimal JurosMultaEncargos { get; set; }
        public decimal ValorAbatimentoConcedido { get; set; }
        public decimal ValorDescontoConcedido { get; set; }
    }

    [Serializable]
    public class DetalheRetornoCNAB240
    {
        public DetalheRetornoCNAB240()
        {
            SegmentoT = new SegmentoT();
            SegmentoU = new SegmentoU();
        }

        public SegmentoT SegmentoT { get; set; }
        public SegmentoU SegmentoU { get; set; }
    }

    public partial class ArquivoRetornoCNAB240
    {
        public string AgenciaHeader { get; set; }
        public string CodigoCedenteHeader { get; set; }
    }
}
