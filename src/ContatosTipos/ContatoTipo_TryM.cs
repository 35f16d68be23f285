/*
 * Wraps the ContatoTipo factory and save calls so that failures come back as a Mensagem instead of
 * an exception. Each Try method starts with a default Mensagem, and ExceptionHandlerBlock fills it
 * when a call fails. Delete and save then replace it with a formatted error text. ObterNome builds
 * on TryGet to look up a description by key.
 */
using System;
using OtimizaCoreSF;
using Mensagens;

namespace FinanceiroLibrary.ContatosTipos
{
    public partial class ContatoTipo
    {
        /// <summary>
        /// With verificarHasData true, a fetch that found no row is reported as not found, yet
        /// businessObject is still set to the empty object. When the fetch throws, businessObject
        /// stays null.
        /// </summary>
        public static Mensagem TryGet(Guid id, out ContatoTipo businessObject, bool verificarHasData)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = ContatoTipo.Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }

            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            return mensagem;
        }

        public static Mensagem TryGet(Guid id, out ContatoTipo businessObject)
        {
            return TryGet(id, out businessObject, true);
        }

        public static Mensagem TryNew(out ContatoTipo businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = ContatoTipo.New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static Mensagem TryDelete(Guid id)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                ContatoTipo.Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                // The handler's message is replaced by one that embeds the message of the
                // exception that CatchDeleteBlock stored on mensagem.
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }

            return mensagem;
        }

        public static Mensagem TrySave(ref ContatoTipo businessObject)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                // Null is reported as ArgumentoNulo together with the stack trace text instead of
                // being thrown to the caller.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {
                // Invalid objects are not saved, and the broken-rules text goes into the returned
                // message.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                // ApplyEdit commits pending edits before saving. Save returns a new instance, so
                // the ref argument is replaced and callers must keep using it.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }
        public static string ObterNome(Guid contatoTipoId)
        {
            string nome = string.Empty;

            // An empty key returns an empty name without querying. When TryGet does not report
            // Sucesso, the name also stays empty.
            if (contatoTipoId == Guid.Empty)
                return nome;

            ContatoTipo contatoTipo;
            if (TryGet(contatoTipoId, out contatoTipo).Sucesso)
                nome = contatoTipo.Descricao;

            return nome;
      
        }

    }
}
