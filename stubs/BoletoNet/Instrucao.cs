// Stand-in for Boleto.Net's slip instructions, written from how the library calls them: a free-text instruction
// (Instrucao) and each bank's instruction built from its kind, a number of days and a value, with its printed text.
using System;
using System.Globalization;

namespace BoletoNet
{
    [Serializable]
    public class Instrucao
    {
        public Instrucao(int codigoBanco)
        {
            CodigoBanco = codigoBanco;
            Descricao = string.Empty;
        }

        protected Instrucao(int codigoBanco, int codigo, string tipo, int dias, decimal valor) : this(codigoBanco)
        {
            Codigo = codigo;
            QuantidadeDias = dias;
            Valor = valor;
            Descricao = Texto(tipo, dias, valor);
        }

        public int CodigoBanco { get; private set; }
        public int Codigo { get; set; }
        public int QuantidadeDias { get; set; }
        public decimal Valor { get; set; }
        public string Descricao { get; set; }

        /// <summary>The printed text of an instruction of the kind.</summary>
        private static string Texto(string tipo, int dias, decimal valor)
        {
            var reais = valor.ToString("N2", new CultureInfo("pt-BR"));
            switch (tipo)
            {
                case "Protestar":
                case "CobrarJurosMoraProtestar":
                case "ProtestarCalendarioCorridos":
                    return string.Format("Protestar após {0} dias do vencimento", dias);
                case "Protestar5DiasUteisApos":
                    return "Protestar após 5 dias úteis do vencimento";
                case "NaoReceberAposVencimentoXDias":
                    return string.Format("Não receber após {0} dias do vencimento", dias);
                case "NaoReceberAposXDias":
                    return string.Format("Baixar e devolver após {0} dias do vencimento", dias);
                case "NaoReceberAposXDias15":
                    return "Baixar e devolver após 15 dias do vencimento";
                case "NaoReceberAposXDias30":
                    return "Baixar e devolver após 30 dias do vencimento";
                case "NaoReceberAposXDiasUteis":
                    return "Baixar e devolver após o prazo do banco";
                case "JurosMora":
                    return string.Format("Após o vencimento cobrar juros de R$ {0} por dia de atraso", reais);
                case "MultaApos":
                    return string.Format("Após o vencimento cobrar multa de R$ {0}", reais);
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// These enums list only a few members and give them no explicit values, so the Codigo that the
    /// Instrucao_ classes below store is the member's position (CobrarJurosMoraProtestar gives 0);
    /// in Boleto.Net, these enums hold many more members, numbered with each bank's own instruction
    /// codes.
    /// </summary>
    public enum EnumInstrucoes_BancoBrasil { CobrarJurosMoraProtestar, NaoReceberAposVencimentoXDias, JurosMora, MultaApos, NaoReceberAposXDias }
    public enum EnumInstrucoes_Bradesco { Protestar, NaoReceberAposVencimentoXDias, JurosMora, MultaApos, NaoReceberAposXDias }
    public enum EnumInstrucoes_Itau { Protestar, NaoReceberAposVencimentoXDias, JurosMora, MultaApos, NaoReceberAposXDias }
    public enum EnumInstrucoes_Caixa { CobrarJurosMoraProtestar, NaoReceberAposVencimentoXDias, JurosMora, MultaApos, NaoReceberAposXDias }
    public enum EnumInstrucoes_Santander { ProtestarCalendarioCorridos, Protestar5DiasUteisApos, NaoReceberAposXDias15, NaoReceberAposXDias30, NaoReceberAposXDiasUteis }

    [Serializable]
    public class Instrucao_BancoBrasil : Instrucao
    {
        public Instrucao_BancoBrasil(EnumInstrucoes_BancoBrasil tipo, int dias, decimal valor) : base(1, (int)tipo, tipo.ToString(), dias, valor) { }
    }

    [Serializable]
    public class Instrucao_Bradesco : Instrucao
    {
        public Instrucao_Bradesco(EnumInstrucoes_Bradesco tipo, int dias, decimal valor) : base(237, (int)tipo, tipo.ToString(), dias, valor) { }
    }

    [Serializable]
    public class Instrucao_Itau : Instrucao
    {
        public Instrucao_Itau(EnumInstrucoes_Itau tipo, int dias, decimal valor) : base(341, (int)tipo, tipo.ToString(), dias, valor) { }
    }

    [Serializable]
    public class Instrucao_Caixa : Instrucao
    {
        public Instrucao_Caixa(EnumInstrucoes_Caixa tipo, int dias, decimal valor) : base(104, (int)tipo, tipo.ToString(), dias, valor) { }
    }

    [Serializable]
    public class Instrucao_Santander : Instrucao
    {
        public Instrucao_Santander(EnumInstrucoes_Santander tipo, int dias, decimal valor) : base(33, (int)tipo, tipo.ToString(), dias, valor) { }
    }

    /// <summary>Sicredi's instructions go by number: 9 protest, 900 interest, 901 fine, 902 do not receive, 903 return.</summary>
    [Serializable]
    public class Instrucao_Sicredi : Instrucao
    {
        public Instrucao_Sicredi(int codigo, int dias) : base(748, codigo, Tipo(codigo), dias, 0M) { }

        public Instrucao_Sicredi(int codigo, double valor) : base(748, codigo, Tipo(codigo), 0, Convert.ToDecimal(valor)) { }

        private static string Tipo(int codigo)
        {
            switch (codigo)
            {
                case 9: return "Protestar";
                case 900: return "JurosMora";
                case 901: return "MultaApos";
                case 902: return "NaoReceberAposVencimentoXDias";
                case 903: return "NaoReceberAposXDias";
                default: return string.Empty;
            }
        }
    }
}
