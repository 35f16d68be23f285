/*
 * Builds an error message from a real thrown exception and records it as an event. The test then
 * finds the row by its description, checks the stored exception type, event type, method and stack
 * trace, and deletes the row.
 */
using System;
using FinanceiroLibrary.Eventos;
using OtimizaCoreSF;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    public class EventoTests : Banco
    {
        [Fact]
        public void RegistrarEvento_GravaAOcorrenciaDaMensagem()
        {
            var descricao = Unico("Falha ");
            Mensagem mensagem;
            // The exception is thrown and caught so that its stack trace names this test method.
            try { throw new InvalidOperationException(descricao); }
            catch (Exception ex) { mensagem = new Mensagem(MensagemTipoEnum.ERRO, descricao, ex); }

            Evento.RegistrarEvento(mensagem, UnidadeId, "Salvar", "Contrato.Save", "Financeiro", "Contratos", "teste", null, "1.0", "15.03", "1.0");

            var id = new Guid(Convert.ToString(Sql("SELECT Id FROM Financeiro_Eventos WHERE Descricao = @p0", descricao)));
            Evento evento;
            Assert.True(Evento.TryGet(id, out evento).Sucesso);
            Assert.Equal("System.InvalidOperationException", evento.Exception);
            Assert.Equal("ERRO", evento.Tipo);
            Assert.Equal("Contrato.Save", evento.Metodo);
            Assert.Contains("RegistrarEvento_GravaAOcorrenciaDaMensagem", evento.StackTrace);
            // Delete returns the number of rows it removed, here one.
            Assert.Equal(1, Evento.Delete(id));
        }
    }
}
