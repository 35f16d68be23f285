// Stand-in for Boleto.Net (bank slips), written from how the library calls it: the slip (Boleto) with its drawer
// (Cedente), drawee (Sacado), kind of document and instructions, the bank-bound slip (BoletoBancario) and the banks.
// Valida checks the data a slip needs; it does not compute the bar code, the digitable line or a bank's check digits.
using System;
using System.Collections.Generic;

namespace BoletoNet
{
    /// <summary>A bank that issues slips; only the banks the library works with (1, 33, 104, 237, 341, 748).</summary>
    [Serializable]
    public class Banco
    {
        /// <summary>
        /// Boleto.Net itself implements more banks than these six, HSBC (399) and Sicoob (756)
        /// among them; in this stub, any code missing from this table makes the constructor below
        /// throw NotImplementedException.
        /// </summary>
        private static readonly Dictionary<int, string> Nomes = new Dictionary<int, string>
        {
            { 1, "Banco do Brasil" }, { 33, "Santander" }, { 104, "Caixa Econômica Federal" },
            { 237, "Bradesco" }, { 341, "Itaú" }, { 748, "Sicredi" }
        };

        private static readonly Dictionary<string, string> Ocorrencias = new Dictionary<string, string>
        {
            { "02", "Entrada Confirmada" }, { "03", "Entrada Rejeitada" }, { "06", "Liquidação" },
            { "09", "Baixa" }, { "10", "Baixa Conforme Instrução" }, { "17", "Liquidação Após Baixa ou Título Não Registrado" }
        };

        public Banco(int codigo)
        {
            if (!Nomes.ContainsKey(codigo)) throw new NotImplementedException("Banco " + codigo + " não implementado.");
            Codigo = codigo;
            Nome = Nomes[codigo];
        }

        public int Codigo { get; private set; }
        public string Nome { get; private set; }

        /// <summary>The description of a return occurrence code (two digits).</summary>
        public string ObterDescricaoOcorrencia(string codigo)
        {
            string descricao;
            return Ocorrencias.TryGetValue(codigo, out descricao) ? descricao : "Ocorrência " + codigo;
        }
    }

    [Serializable]
    public class Endereco
    {
        public string End { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string UF { get; set; }
        public string CEP { get; set; }
    }

    [Serializable]
    public class ContaBancaria
    {
        public string Agencia { get; set; }
        public string DigitoAgencia { get; set; }
        public string Conta { get; set; }
        public string DigitoConta { get; set; }
        public string OperacaoConta { get; set; }
    }

    /// <summary>The drawer: the company that issues the slip and its bank account.</summary>
    [Serializable]
    public class Cedente
    {
        public Cedente(string cpfCnpj, string nome, string agencia, string digitoAgencia, string conta, string digitoConta)
        {
            CPFCNPJ = cpfCnpj;
            Nome = nome;
            ContaBancaria = new ContaBancaria { Agencia = agencia, DigitoAgencia = digitoAgencia, Conta = conta, DigitoConta = digitoConta };
            Endereco = new Endereco();
        }

        public string CPFCNPJ { get; set; }
        public string Nome { get; set; }
        public string Codigo { get; set; }
        public long Convenio { get; set; }
        public string Carteira { get; set; }
        public byte[] Logomarca { get; set; }
        public ContaBancaria ContaBancaria { get; set; }
        public Endereco Endereco { get; set; }
    }

    /// <summary>The drawee: who pays the slip.</summary>
    [Serializable]
    public class Sacado
    {
        public Sacado(string cpfCnpj, string nome)
        {
            CPFCNPJ = cpfCnpj;
            Nome = nome;
            Endereco = new Endereco();
        }

        public string CPFCNPJ { get; set; }
        public string Nome { get; set; }
        public Endereco Endereco { get; set; }
    }

    /// <summary>How the slip goes to the bank in a remittance.</summary>
    [Serializable]
    public class Remessa
    {
        public enum TipoAmbiemte
        {
            Homologacao,
            Producao
        }

        public TipoAmbiemte Ambiente { get; set; }
        public string TipoDocumento { get; set; }
    }

    /// <summary>The kind of document the slip charges (duplicata mercantil by default).</summary>
    [Serializable]
    public class EspecieDocumento
    {
        public EspecieDocumento(int codigoBanco) : this(codigoBanco, "01")
        {
            new Banco(codigoBanco); // a bank with no slips throws
        }

        public EspecieDocumento(int codigoBanco, string codigo)
        {
            CodigoBanco = codigoBanco;
            Codigo = codigo;
            // In this stub, Sigla is DM whatever code is passed; in Boleto.Net, each bank's
            // species class sets the sigla that matches the code it is given.
            Sigla = "DM";
        }

        public int CodigoBanco { get; private set; }
        public string Codigo { get; set; }
        public string Sigla { get; set; }
    }

    [Serializable]
    public class EspecieDocumento_Sicredi : EspecieDocumento
    {
        public enum EnumEspecieDocumento_Sicredi
        {
            Duplicata,
            DuplicataServico
        }

        public EspecieDocumento_Sicredi(string codigo) : base(748, codigo)
        {
            Sigla = codigo == getCodigoEspecieByEnum(EnumEspecieDocumento_Sicredi.DuplicataServico) ? "DSI" : "DMI";
        }

        public static string getCodigoEspecieByEnum(EnumEspecieDocumento_Sicredi especie)
        {
            return especie == EnumEspecieDocumento_Sicredi.DuplicataServico ? "J" : "A";
        }
    }

    /// <summary>One bank slip.</summary>
    [Serializable]
    public class Boleto
    {
        public Boleto(DateTime dataVencimento, decimal valorBoleto, string carteira, string nossoNumero, Cedente cedente)
        {
            DataVencimento = dataVencimento;
            ValorBoleto = valorBoleto;
            Carteira = carteira;
            NossoNumero = nossoNumero;
            Cedente = cedente;
            Remessa = new Remessa();
            Instrucoes = new List<Instrucao>();
            DataDocumento = DateTime.Today;
            DataProcessamento = DateTime.Today;
        }

        public Banco Banco { get; set; }
        public Cedente Cedente { get; set; }
        public Sacado Sacado { get; set; }
        public Remessa Remessa { get; set; }
        public string Carteira { get; set; }
        public string NossoNumero { get; set; }
        public string NumeroDocumento { get; set; }
        public string Especie { get; set; }
        public EspecieDocumento EspecieDocumento { get; set; }
        public string Aceite { get; set; }
        public string Ocorrencia { get; set; }
        public DateTime DataDocumento { get; set; }
        public DateTime DataProcessamento { get; set; }
        public DateTime DataVencimento { get; set; }
        public decimal ValorBoleto { get; set; }
        public decimal PercMulta { get; set; }
        public decimal ValorMulta { get; set; }
        public DateTime DataMulta { get; set; }
        public decimal JurosMora { get; set; }
        public decimal ValorDesconto { get; set; }
        public DateTime DataDesconto { get; set; }
        public List<Instrucao> Instrucoes { get; private set; }

        /// <summary>Checks that the slip has what it needs to be printed and sent; throws when it does not.</summary>
        public void Valida()
        {
            if (Banco == null) throw new Exception("Banco não informado.");
            if (Cedente == null || string.IsNullOrEmpty(Cedente.CPFCNPJ) || string.IsNullOrEmpty(Cedente.Nome))
                throw new Exception("Cedente não informado (nome e CPF/CNPJ).");
            if (string.IsNullOrEmpty(Cedente.ContaBancaria.Agencia) || string.IsNullOrEmpty(Cedente.ContaBancaria.Conta))
                throw new Exception("Agência e conta do cedente não informadas.");
            if (Sacado == null || string.IsNullOrEmpty(Sacado.Nome)) throw new Exception("Sacado não informado.");
            long numero;
            if (!long.TryParse(NossoNumero, out numero)) throw new Exception("Nosso número inválido: " + NossoNumero);
            if (ValorBoleto <= 0M) throw new Exception("O valor do boleto deve ser maior que zero.");
            if (DataVencimento == DateTime.MinValue) throw new Exception("Data de vencimento não informada.");
            if (EspecieDocumento == null) throw new Exception("Espécie do documento não informada.");
        }
    }

    /// <summary>The slips of one remittance.</summary>
    [Serializable]
    public class Boletos : List<Boleto>
    {
    }

    /// <summary>A slip bound to its bank, as it is printed.</summary>
    [Serializable]
    public class BoletoBancario
    {
        private Boleto _boleto;
        private Banco _banco;
        private short _codigoBanco;

        public short CodigoBanco
        {
            get { return _codigoBanco; }
            set
            {
                _codigoBanco = value;
                _banco = new Banco(value);
                if (_boleto != null) _boleto.Banco = _banco;
            }
        }

        public Banco Banco { get { return _banco; } }

        public Boleto Boleto
        {
            get { return _boleto; }
            set
            {
                _boleto = value;
                if (_boleto != null && _banco != null) _boleto.Banco = _banco;
            }
        }

        public Cedente Cedente { get { return _boleto.Cedente; } }
        public Sacado Sacado { get { return _boleto.Sacado; } }
    }
}
