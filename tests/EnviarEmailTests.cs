/*
 * Sends real messages through a local SMTP server and asserts on the raw text it stored. It covers
 * the general send with To, Cc and an extra recipient absent from the headers, and the support
 * send whose recipients come from configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using FinanceiroLibrary.Core;
using Xunit;

namespace FinanceiroLibrary.Tests
{
    /// <summary>
    /// Sends through the local SMTP sink on loopback (see README: aiosmtpd on 127.0.0.1:2525, keeping what it receives
    /// in the maildir financeiro-smtp of the temporary folder) and reads the message that it received.
    /// </summary>
    public class EnviarEmailTests : Banco
    {
        private const string Servidor = "127.0.0.1";
        private const int Porta = 2525;

        /// <summary>
        /// Reads every file in the maildir's new folder and keeps the one whose text contains the
        /// subject. SingleOrDefault throws if two match, so each test's subject must be distinct.
        /// </summary>
        private static string Recebida(string assunto)
        {
            var pasta = Path.Combine(Path.GetTempPath(), "financeiro-smtp", "new");
            var mensagem = Directory.GetFiles(pasta).Select(File.ReadAllText).SingleOrDefault(m => m.Contains("Subject: " + assunto));
            Assert.True(mensagem != null, "A mensagem não chegou ao servidor SMTP local.");
            return mensagem;
        }

        [Fact]
        public void EnviarEmailSistema_ChegaAoServidorComAssuntoEDestinatarios()
        {
            var assunto = Unico("Fatura ");
            // The recipient with surrounding spaces must arrive trimmed. The two lists after the
            // port are expected to become the Cc and a recipient that appears only on the X-RcptTo
            // line.
            EnviarEmail.EnviarEmailSistema(Servidor, "financeiro@example.com", "Financeiro",
                new List<string> { "cliente@example.com", " contador@example.com " }, assunto, "Segue a fatura.",
                "usuario", "senha", Porta, new List<string> { "gerente@example.com" }, new List<string> { "arquivo@example.com" },
                false, false, MailPriority.High);

            var recebida = Recebida(assunto);
            Assert.Contains("To: cliente@example.com, contador@example.com", recebida);
            Assert.Contains("Cc: gerente@example.com", recebida);
            Assert.Contains("X-RcptTo: cliente@example.com, contador@example.com, gerente@example.com, arquivo@example.com", recebida);
            Assert.Contains("Segue a fatura.", recebida);
        }

        [Fact]
        public void EnviarEmailSuporte_VaiAoDestinatarioPadraoDasConfiguracoes()
        {
            // The settings are in tests/App.config.
            var assunto = Unico("Erro ");
            EnviarEmail.EnviarEmailSuporte(assunto, "Falha ao salvar.", "1.2", "Financeiro");

            var recebida = Recebida(assunto);
            Assert.Contains("To: suporte@example.com", recebida);
            // The configured sender is only checked to appear somewhere in the message.
            Assert.Contains("sistema@example.com", recebida);
        }
    }
}
