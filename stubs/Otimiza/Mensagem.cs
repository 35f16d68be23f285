// Stand-in for the maker's OtimizaCoreSF (also called TalberiaCoreSF): the Mensagem that the Try* methods return,
// ExceptionHandlerBlock that turns an exception into one, and the framework's message texts.
using System;
using System.Collections.Generic;
using Csla;
using Csla.Validation;

namespace OtimizaCoreSF
{
    public enum MensagemTipoEnum
    {
        SUCESSO,
        ERRO
    }

    /// <summary>The answer of a Try* call: success, or a failure with its text and exception.</summary>
    [Serializable]
    public class Mensagem
    {
        public Mensagem()
        {
            MensagemTipo = MensagemTipoEnum.SUCESSO;
            Descricao = string.Empty;
        }

        /// <summary>A failure described by the text.</summary>
        public Mensagem(string descricao) : this(MensagemTipoEnum.ERRO, descricao, null) { }

        public Mensagem(string descricao, Exception exception) : this(MensagemTipoEnum.ERRO, descricao, exception) { }

        public Mensagem(MensagemTipoEnum tipo, string descricao, Exception exception)
        {
            MensagemTipo = tipo;
            Descricao = descricao;
            Exception = exception;
        }

        public MensagemTipoEnum MensagemTipo { get; private set; }
        public string Descricao { get; private set; }
        public Exception Exception { get; private set; }
        public bool Sucesso { get { return MensagemTipo != MensagemTipoEnum.ERRO; } }
        public string StackTrace { get { return Exception == null ? null : Exception.StackTrace; } }

        /// <summary>The number of the text in the maker's message catalogue, for the texts the callers test by number; else 0.</summary>
        public int Codigo
        {
            get
            {
                int codigo;
                return Descricao != null && Codigos.TryGetValue(Descricao, out codigo) ? codigo : 0;
            }
        }

        private static readonly Dictionary<string, int> Codigos = new Dictionary<string, int>
        {
            { Mensagens.MensagemAlerta.OcorrenciaJaProcessadaNoBoleto, 2071 }
        };

        public override string ToString() { return Descricao; }
    }

    /// <summary>Turns the exception caught by a Try* method into its failure Mensagem.</summary>
    public static class ExceptionHandlerBlock
    {
        public static void CatchGetBlock(Exception ex, ref Mensagem mensagem) { mensagem = Falha(MensagemErroSF.FalhaAoObter, ex); }
        public static void CatchNewBlock(Exception ex, ref Mensagem mensagem) { mensagem = Falha(MensagemErroSF.FalhaAoCriar, ex); }
        public static void CatchSaveBlock(Exception ex, ref Mensagem mensagem) { mensagem = Falha(MensagemErroSF.FalhaAoSalvar, ex); }
        public static void CatchDeleteBlock(Exception ex, ref Mensagem mensagem) { mensagem = Falha(MensagemErroSF.FalhaAoExcluir, ex); }

        private static Mensagem Falha(string formato, Exception ex)
        {
            // The rules of the database and of the object are already written for the user.
            var texto = ex is DatabaseValidationException || ex is ValidationException ? ex.Message : string.Format(formato, ex.Message);
            return new Mensagem(MensagemTipoEnum.ERRO, texto, ex);
        }
    }

    public static partial class MensagemErroSF
    {
        public const string RegistroNaoEncontrado = "Registro de {0} não encontrado.";
        public const string ObjetoNaoValido = "Os dados informados não são válidos:\r\n{0}";
        public const string FalhaAoObter = "Falha ao obter os dados: {0}";
        public const string FalhaAoCriar = "Falha ao criar o registro: {0}";
        public const string FalhaAoSalvar = "Falha ao salvar o registro: {0}";
        public const string FalhaAoExcluir = "Falha ao excluir o registro: {0}";
    }

    public static partial class MensagemDefeitoSF
    {
        public const string ArgumentoNulo = "Argumento nulo informado ao método. {0}";
    }
}
