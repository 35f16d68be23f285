/*
 * Sends plain-text email over SMTP and expands conditional [SE(...)] formulas inside text. The
 * support, development and coordinator senders each pass an empty recipient to the private
 * config-driven sender. That sender reads the server, port, SSL flag, sender, user and encrypted
 * password from app settings, decrypts the password, and falls back to the default recipient. It
 * then calls the full public overload, which builds and sends the MailMessage. Formula expansion
 * is a separate path: AjustarCondicoes rebuilds a StringBuilder from the text that
 * ProcessarFormulas returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Mail;

using Otimiza;
using System.Configuration;

using System.Web;
using System.Text.RegularExpressions;

namespace FinanceiroLibrary.Core
{
    public class EnviarEmail
    {
        /// <summary>
        /// Settings are read on every call. If Porta or EnableSsl is missing, it becomes 0 or
        /// false, because Convert.ToInt32 and Convert.ToBoolean return those for null.
        /// </summary>
        private static void EnviarEmailSistema(string destinatario, string assunto, 
                                               string mensagem, string versaoAplicacao, string nomeAplicacao)
        {
            string strAppId = ConfigurationManager.AppSettings["Id"];
            string strEmailDestinatarioPadrao = ConfigurationManager.AppSettings["EmailDestinatarioPadrao"];
            string strEmailRemetente = ConfigurationManager.AppSettings["EmailRemetente"];
            string strNomeUsuario = ConfigurationManager.AppSettings["NomeUsuario"];
            string strSenha = ConfigurationManager.AppSettings["Senha"];
            string servidorSMTP = ConfigurationManager.AppSettings["ServidorSmtp"];
            string porta = ConfigurationManager.AppSettings["Porta"];
            string enableSsl = ConfigurationManager.AppSettings["EnableSsl"];

            // The Senha setting holds ciphertext. It is decrypted at the AES-128 level, with the
            // Id setting as the key, before being used as the SMTP credential.
            strSenha = Otimiza.Ciphering.AES.Decrypt(strSenha, strAppId, Otimiza.Ciphering.AES.AESCryptographyLevel.AES128);

            // For example, nomeAplicacao "Financeiro" with versaoAplicacao "2.1" gives the display
            // name "Financeiro - Versão: 2.1".
            string displayName = string.Format("{0} - Versão: {1}", nomeAplicacao, versaoAplicacao);

            List<string> lstDestinatario = new List<string>();
            int porta2 = Convert.ToInt32(porta);
            bool enableSsl2 = Convert.ToBoolean(enableSsl);

            // A null or empty recipient becomes EmailDestinatarioPadrao. All three wrappers below
            // pass string.Empty, so they always send to that default address.
            if (string.IsNullOrEmpty(destinatario))
            {
                lstDestinatario.Add(strEmailDestinatarioPadrao);
            }
            else
            {
                lstDestinatario.Add(destinatario);
            }
                        
            // CC and BCC are empty lists, and the body goes as plain text at normal priority.
            EnviarEmailSistema(servidorSMTP, strEmailRemetente, displayName,
                lstDestinatario, assunto, mensagem, strNomeUsuario,
                strSenha, porta2, new List<string>(), new List<string>(), enableSsl2, false, MailPriority.Normal);
        }

        public static void EnviarEmailSistema(string servidorSMTP, string emailFrom, string displayName,
            List<string> emailTo, string assunto, string mensagem,
            string login, string senha, int portaEmail, 
            List<string> emailToCC, List<string> emailToBcc,
            bool enableSsl, bool isHtml, MailPriority prioridade)
        {
            try
            {
                using (MailMessage mailMessage = new MailMessage())
                {
                    SmtpClient smtpMail = new SmtpClient(servidorSMTP);

                    mailMessage.From = new MailAddress(emailFrom, displayName);

					foreach (string strTo in emailTo)
					{
						mailMessage.To.Add(strTo.Trim());
					}

                    foreach (string strTo in emailToCC)
                    {
                        mailMessage.CC.Add(strTo.Trim());
                    }

                    foreach (string strTo in emailToBcc)
                    {
                        mailMessage.Bcc.Add(strTo.Trim());
                    }
                    
                    mailMessage.Subject = assunto;
                    mailMessage.Body = mensagem;
                    mailMessage.IsBodyHtml = isHtml;
					mailMessage.Priority = prioridade;

                    smtpMail.Port = portaEmail;
                    smtpMail.Credentials = new System.Net.NetworkCredential(login, senha);
                    smtpMail.EnableSsl = enableSsl;

                    smtpMail.Send(mailMessage);
                }
            }
            catch (SmtpException ex)
            {
                // Only SmtpException is caught here. Errors raised while building addresses, such
                // as a malformed address, propagate unchanged.
                throw ex;
            }
        }

        public static void EnviarEmailSuporte(string assunto,
                                              string mensagem, string versaoAplicacao,
                                              string nomeAplicacao)
        {
            EnviarEmailSistema(string.Empty, assunto, mensagem, versaoAplicacao, nomeAplicacao);
        }

        public static void EnviarEmailDesenvolvimento(string assunto, string mensagem,
                                                      string versaoAplicacao,
                                                      string nomeAplicacao)
        {
            EnviarEmailSistema(string.Empty, assunto, mensagem, versaoAplicacao, nomeAplicacao);
        }

        public static void EnviarEmailCoordenador(string assunto, string mensagem,
                                                  string versaoAplicacao,
                                                  string nomeAplicacao)
        {
            EnviarEmailSistema(string.Empty, assunto, mensagem, versaoAplicacao, nomeAplicacao);
        }

        /// <summary>
        /// Expands formulas of the form [SE("condição";"se verdade";"se falso")] after
        /// HTML-decoding, so that &amp;quot; counts as a quote. Square brackets are outside the
        /// allowed characters, so a scan matches only formulas with no brackets inside. The
        /// do/while rescans after replacing, so an enclosing formula matches on a later pass once
        /// its inner formulas are gone. The loop stops when a scan finds no match.
        /// </summary>
        private static string ProcessarFormulas(string msgAssuntoHtml)
        {            
            string msgAssunto = HttpUtility.HtmlDecode(msgAssuntoHtml);

            string padraoSE = "\\[SE([0-9a-zA-ZÀ-ú \\r\\n\\b{}\"/.,;:\\+\\-\\*/()|<>=!&%@#$]*)\\]";

            bool maisMatchs = true;

            do
            {
                MatchCollection mcPadrao = Regex.Matches(msgAssunto, padraoSE, RegexOptions.Multiline);

                maisMatchs = mcPadrao.Count > 0;

                foreach (Match mSE in mcPadrao)
                {
                    // Drops the four leading and two trailing characters. For example,
                    // [SE("1>0";"sim";"não")] becomes "1>0";"sim";"não".
                    string se = mSE.ToString().Remove(0, 4);
                    se = se.Remove(se.Length - 2, 2);

                    se = ProcessarFormulas(se);

                    string padraoSeEntao = "\"[;]\"";
                    MatchCollection mcPadraoSeEntao = Regex.Matches(se, padraoSeEntao, RegexOptions.Singleline);

                    // Exactly two ";" separators are required, and any other count throws. In the
                    // example they sit at indices 4 and 10 of 17 characters. The +1 and -1 offsets
                    // skip the outer quotes, which yields 1>0, sim and não.
                    if (mcPadraoSeEntao.Count == 2)
                    {
                        string condicao = se.Substring(1, mcPadraoSeEntao[0].Index - 1);
                        string seVerdade = se.Substring(mcPadraoSeEntao[0].Index + mcPadraoSeEntao[0].Length,
                            mcPadraoSeEntao[1].Index - (mcPadraoSeEntao[0].Index + mcPadraoSeEntao[0].Length));
                        string seFalso = se.Substring(mcPadraoSeEntao[1].Index + mcPadraoSeEntao[1].Length,
                            se.Length - (mcPadraoSeEntao[1].Index + mcPadraoSeEntao[1].Length + 1));

                        string seEntao = se;
                        // If the condition evaluates to a value greater than zero, the true branch
                        // is chosen. Zero or a negative value chooses the false branch.
                        if (Calculator.Evaluate(condicao) > 0)
                        {
                            seEntao = Calculator.EvaluateTextExpression(seVerdade);
                        }
                        else
                        {
                            seEntao = Calculator.EvaluateTextExpression(seFalso);
                        }

                        se = seEntao;
                    }
					
					else
					{
						throw new CalculatorFormatException(string.Format("A formula {0} está formatada de forma incorreta", se));
					}

                    // Replace substitutes every identical occurrence of the formula text.
                    msgAssunto = msgAssunto.Replace(mSE.ToString(), se);                    
                }
            } while (maisMatchs);

            return msgAssunto;            
        }

        /// <summary>
        /// Takes the builder by ref because it is swapped for a new instance holding the expanded
        /// text.
        /// </summary>
        private static void AjustarCondicoes(ref StringBuilder msgAssuntoBuilder)
        {
            string msgAssunto = ProcessarFormulas(msgAssuntoBuilder.ToString());
            msgAssuntoBuilder = new StringBuilder(msgAssunto);
        }
    }
}
