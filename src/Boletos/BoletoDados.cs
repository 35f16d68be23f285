/*
 * Builds BoletoNet bank slips from stored billing data and checks that a bank account is set up
 * well enough to issue them. TryGet loads a stored slip with its customer and account, validates
 * the account, builds the BoletoNet cedente and slip, then appends bank-specific and free-text
 * instructions plus any NFS-e references before BoletoNet validates the result. ValidacaoBoleto
 * runs the same account checks and builders on a customer and slip made in memory from the
 * account's settings, then writes and deletes a one-slip remittance file. Fallible steps return a
 * Mensagem, and both public methods stop at the first one whose Sucesso is false, passing it back
 * unchanged.
 */
namespace FinanceiroLibrary.Boletos
{
    using FinanceiroLibrary.Contas;
    using FinanceiroLibrary.LancamentosBoleto;
    using FinanceiroLibrary.LancamentosNfse;
    using Mensagens;
    using OtimizaCoreSF;
    using PrincipalLibrary.Contatos;
    using PrincipalLibrary.UnidadesOrganizacionais;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BoletoNet;

    /// <summary>
    /// Classe com os métodos utilizados na geração do boleto.
    /// </summary>
    [Serializable]
    public class BoletoDados
    {
        #region Construtores

        /// <summary>
        /// Construtor.
        /// </summary>
        private BoletoDados()
        { }

        #endregion
        #region Métodos

        /// <summary>
        /// Método que cria um objeto do tipo do BoletoBancário.
        /// </summary>
        /// <param name="boletoId">Id.</param>
        /// <param name="empresaIdSelecionada">Id da Empresa.</param>
        /// <param name="boletoBancario">Boleto bancário.</param>
        /// <returns>Mensagem.</returns>
        public static Mensagem TryGet(Guid boletoId, Guid empresaIdSelecionada, out BoletoBancario boletoBancario)
        {
            // The out value is a new BoletoBancario on every call, even when a later step fails;
            // it only receives its bank code and slip once every lookup and builder has succeeded,
            // so callers must check the returned Mensagem before using it.
            boletoBancario = new BoletoBancario();

            Mensagem msg = new Mensagem();

            // busca o boleto
            Boleto boleto;
            // Each lookup feeds the next one: the slip supplies ClienteId and ContaBancariaId, so
            // a missing slip ends the chain before the customer or account is queried.
            msg = Boleto.TryGet(boletoId, out boleto);
            if (!msg.Sucesso)
            {
                return msg;
            }

            // busca o cliente
            Contato contato;
            msg = Contato.TryGet(boleto.ClienteId, out contato);
            if (!msg.Sucesso)
            {
                return msg;
            }

            // busca a conta
            Conta conta;
            // The account is loaded by the slip's ContaBancariaId, so the bank, carteira and CNAB
            // settings always come from the account linked to the slip, not from the selected
            // company.
            msg = Conta.TryGet(boleto.ContaBancariaId, out conta);
            if (!msg.Sucesso)
            {
                return msg;
            }

            // Account checks run before the organizational unit lookup and before any BoletoNet
            // object is built, so a badly configured account is reported with a field-specific
            // message instead of a library exception.
            msg = ValidarDadosObrigatoriosDaConta(conta, empresaIdSelecionada);
            if (!msg.Sucesso)
            {
                return msg;
            }

            // busca a unidade organizacional pelo cedente
            UnidadeOrganizacional empresa;
            // When no company is selected (Guid.Empty) the account's own organizational unit
            // becomes the cedente; otherwise the selected company is used, even if it differs from
            // the account's unit.
            msg = UnidadeOrganizacional.TryGet(empresaIdSelecionada == Guid.Empty ? conta.UnidadeOrganizacionalId : empresaIdSelecionada, out empresa);
            if (!msg.Sucesso)
            {
                return msg;
            }

            // inicializa o objeto de cedente

            Cedente cedente = InicializarCedente(conta, empresa);

            // inicializa o boleto do boleto.net

            BoletoNet.Boleto bol;

            // Besides building the slip, this step rejects banks that BoletoNet cannot give a
            // document species for and bank/CNAB pairs outside the supported list, so it is the
            // first place an unsupported bank fails.
            msg = InicializarBoletoDoBoletoNet(boleto, contato, conta, cedente, out bol);

            if (!msg.Sucesso)
            {
                return msg;
            }

            // adiciona as instrucoes no boleto

            msg = AdicionaInstrucoesBoleto(conta, boleto, bol);

            // Instructions land in bolNet.Instrucoes in call order: bank-specific ones first, then
            // the free-text ones, and after this check the NFS-e reference, so that line always
            // ends the list of a slip built here.
            if (!msg.Sucesso)
            {
                return msg;
            }

            // busca a nota de serviço, caso lançamento for de nota de serviço
            // se achar a nota, incluir uma instrução

            msg = AdicionarInstrucaoDeNFSe(conta, boleto, bol);

            // The NFS-e step runs its own queries on the slip's lançamentos; a failed query aborts
            // the whole build even though the NFS-e line itself is optional.
            if (!msg.Sucesso)
            {
                return msg;
            }

            // The bank codes accepted further down (the largest is 748) fit in Int16, so this
            // conversion only throws for a code outside that range.
            boletoBancario.CodigoBanco = Convert.ToInt16(conta.BancoCodigo);

            boletoBancario.Boleto = bol;

            // For bank 104 with a 6-character cedente code, carteira RG maps to remittance
            // document type "1" and SR to "2"; any other combination keeps the empty TipoDocumento
            // set while building the slip. The Remessa written here exists because
            // InicializarBoletoDoBoletoNet creates one for bank 104.
            if (boletoBancario.Banco.Codigo == 104)
            {
                if (conta.CodigoCedente.Length == 6 && conta.Carteira == "RG")
                {
                    boletoBancario.Boleto.Remessa.TipoDocumento = "1";
                }
                else if (conta.CodigoCedente.Length == 6 && conta.Carteira == "SR")
                {
                    boletoBancario.Boleto.Remessa.TipoDocumento = "2";
                }
            }

            try
            {
                // Valida reports problems by throwing; the exception text is dropped here and
                // replaced by an alert naming the account, whereas ValidacaoBoleto passes the
                // exception message on.
                boletoBancario.Boleto.Valida();
            }
            catch(Exception)
            {
                // se não conseguiu validar os dados para geração do boleto, uma exceção será lançada.

                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoInformadosIncorretamente, conta.ContaNome));
                return msg;
            }

            // Reaching this line means every step passed, so msg is the successful result of the
            // NFS-e step.
            return msg;
        }

        /// <summary>
        /// Verifica se todas as configurações da conta necessárias para geração do boleto bancário.
        /// </summary>
        /// <param name="empresaIdSelecionada">Id da Empresa.</param>
        /// <param name="conta">Conta.</param>
        /// <param name="boletoBancario">Boleto bancário.</param>
        /// <returns>Mensagem.</returns>
        public static Mensagem ValidacaoBoleto(Guid empresaIdSelecionada, Conta conta, out BoletoBancario boletoBancario)
        {
            // Same out-parameter rule as TryGet: the object is new on each call and is only filled
            // once the account checks and builders pass.
            boletoBancario = new BoletoBancario();

            Mensagem msg = new Mensagem();

            // inicializa o contato

            Contato contato = Contato.New();
            // The customer is built in memory with fixed values and is not saved in this method;
            // it only feeds the sacado fields of the slip built below, so its name, district and
            // complement must be non-null where the builder calls Replace on them.
            contato.Ativo = true;
            contato.Bairro = "Centro";
            contato.CargoContato = "Admin";
            contato.Cep = "30100-000";
            contato.Complemento = "Sala 1";
            contato.ContatoNome = "Teste";
            contato.CpfCnpj = "11.222.333/0001-81";
            contato.DocumentoNumero = "12345";
            contato.Email = "contato@empresa.example";
            contato.Logradouro = "Rua Exemplo";
            contato.Municipio = "Belo Horizonte";
            contato.NomeFantasia = "Empresa Teste";
            contato.NomeRazaoSocial = "Empresa Teste";
            contato.NomeReferencia = "Teste";
            contato.Numero = "100";
            contato.UF = "MG";

            // Unlike TryGet, no slip, customer or account is loaded here; the caller hands over
            // the account object, and the same field rules apply to it.
            msg = ValidarDadosObrigatoriosDaConta(conta, empresaIdSelecionada);
            if (!msg.Sucesso)
            {
                return msg;
            }

            // busca a unidade organizacional pelo cedente
            UnidadeOrganizacional empresa;
            // Same company rule as TryGet: Guid.Empty falls back to the account's organizational
            // unit.
            msg = UnidadeOrganizacional.TryGet(empresaIdSelecionada == Guid.Empty ? conta.UnidadeOrganizacionalId : empresaIdSelecionada, out empresa);
            if (!msg.Sucesso)
            {
                return msg;
            }

            // inicializa o objeto de cedente
            Cedente cedente = InicializarCedente(conta, empresa);

            // inicializa o boleto fake
            Boleto boleto = Boleto.New();
            // The slip takes the account's defaults for species, currency, instruction texts, day
            // counts and percentages, so every instruction builder is exercised with the account's
            // own values. NossoNumero takes FimNossoNumero, the top of the configured range, and
            // the value is fixed at 100 due in 30 days, so a 2% fine becomes an amount of 2.
            boleto.ClienteId = contato.Id;
            boleto.ContaBancariaId = conta.Id;
            boleto.DocumentoData = DateTime.Today;
            boleto.Especie = conta.Especie;
            boleto.InstrucaoCobranca1 = conta.InstrucaoCobranca1;
            boleto.InstrucaoCobranca2 = conta.InstrucaoCobranca2;
            boleto.InstrucaoCobranca3 = conta.InstrucaoCobranca3;
            boleto.InstrucoesCaixa = conta.InstrucoesCaixa;
            boleto.Moeda = conta.Moeda;
            boleto.NossoNumero = conta.FimNossoNumero;
            boleto.NumeroDocumento = "DOC123";
            boleto.ValorDocumento = 100;
            boleto.VencimentoData = DateTime.Today.AddDays(30);
            boleto.DiasBaixaDevolucao = conta.DiasBaixaDevolucao;
            boleto.DiasLimiteDesconto = conta.DiasLimiteDesconto;
            boleto.DiasNaoReceber = conta.DiasVencimento;
            boleto.DiasProtesto = conta.DiasProtesto;
            boleto.PercentualDesconto = conta.PercentualDesconto;
            boleto.PercentualJurosDiaAtraso = conta.PercentualJurosDiaAtraso;
            boleto.PercentualMultaAtraso = conta.PercentualMultaAtraso;
            boleto.Aceite = conta.Aceite;

            // inicializa o boleto do boleto.net
            BoletoNet.Boleto bol;
            // The same builder as in TryGet, so the bank and CNAB support checks also apply to
            // this validation.
            msg = InicializarBoletoDoBoletoNet(boleto, contato, conta, cedente, out bol);

            if (!msg.Sucesso)
            {
                return msg;
            }

            // adiciona as instruções no boleto
            msg = AdicionaInstrucoesBoleto(conta, boleto, bol);

            // The NFS-e step of TryGet is not run here, so the slip carries only the
            // account-derived instructions and the installment line, if any.
            if (!msg.Sucesso)
            {
                return msg;
            }
            boletoBancario.CodigoBanco = Convert.ToInt16(conta.BancoCodigo);

            boletoBancario.Boleto = bol;

            // Same bank-104 document-type mapping as in TryGet, keyed here on conta.BancoCodigo
            // directly.
            if (conta.BancoCodigo == 104)
            {
                if (conta.CodigoCedente.Length == 6 && conta.Carteira == "RG")
                {
                    boletoBancario.Boleto.Remessa.TipoDocumento = "1";
                }
                else if (conta.CodigoCedente.Length == 6 && conta.Carteira == "SR")
                {
                    boletoBancario.Boleto.Remessa.TipoDocumento = "2";
                }
            }

            try
            {
                // Unlike TryGet, the exception message is kept and formatted into
                // ErroConfiguracaoBoleto, so the caller sees which field BoletoNet rejected.
                boletoBancario.Boleto.Valida();
            }
            catch (Exception ex)
            {
                // se não conseguiu validar os dados para geração do boleto, uma exceção será lançada.
                msg = new Mensagem(string.Format(MensagemErro.ErroConfiguracaoBoleto, ex.Message));
                return msg;
            }

            // Gerar asquivo de teste.

            string temp = System.IO.Path.GetTempPath() + "TesteRemessa.REM";

            // A one-slip remittance file is written to the system temp folder in the layout the
            // account's Cnab selects (240, otherwise 400) to show that the settings produce a
            // file; the finally block deletes it whether generation succeeds, returns false or
            // throws.
            try
            {
                Boletos boletos = new Boletos();
                // NossoNumero is set again as the string form of FimNossoNumero just before the
                // slip is added to the remittance batch.
                bol.NossoNumero = conta.FimNossoNumero.ToString();
                boletos.Add(bol);

                // File.Create replaces any file already in the temp folder under the same name.
                System.IO.FileStream arquivo = System.IO.File.Create(temp);

                BoletoNet.TipoArquivo tipoArquivo = BoletoNet.TipoArquivo.CNAB400;

                if (conta.Cnab == 240)
                {
                    tipoArquivo = BoletoNet.TipoArquivo.CNAB240;
                }

                // A false result becomes a failure built from Boleto.MensagemBoleto; the stream is
                // closed first so the file can be deleted in the finally block.
                if (!Boleto.GerarArquivoRemessa(boletos, "1", 1, arquivo, tipoArquivo))
                {
                    arquivo.Close();
                    msg = new Mensagem(string.Format(FinanceiroLibrary.Boletos.Boleto.MensagemBoleto));
                    return msg;
                }

                arquivo.Close();
            }
            finally
            {
                // Runs on every path out of the try block, so no test remittance file is left
                // behind after a successful or failed attempt.
                if (System.IO.File.Exists(temp))
                {
                    System.IO.File.Delete(temp);
                }
            }

            // Here msg still holds the successful result of AdicionaInstrucoesBoleto.
            return msg;
        }

        /// <summary>
        /// Checks the account fields in a fixed order and returns a failure for the first rule
        /// broken, each built from DadosEmissaoBoletoNaoInformados with a field-specific text; if
        /// every rule passes, the fresh Mensagem it started with is returned. General fields come
        /// first, then the rules for bank codes 748, 104 and 33, then the CNAB layout and folder
        /// settings.
        /// </summary>
        private static Mensagem ValidarDadosObrigatoriosDaConta(Conta conta, Guid empresaIdSelecionada)
        {
            Mensagem msg = new Mensagem();

            if (string.IsNullOrEmpty(conta.ContaNome))
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O campo Nome da Conta deve ser informado"));
                return msg;
            }
            // A zero bank code counts as not configured.
            if (conta.BancoCodigo == 0)
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O campo Banco deve ser informado"));
                return msg;
            }
            if (string.IsNullOrEmpty(conta.Agencia))
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O campo Agência deve ser informado"));
                return msg;
            }
            else
            {
                // For bank 748 Agencia must have exactly 4 characters and Posto exactly 2; Posto
                // is read through Length, so it must be set for this bank.
                if (conta.BancoCodigo == 748)
                {
                    if (conta.Agencia.Length != 4)
                    {
                        msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "Para o banco SICREDI, o campo Agência deve ter 4 dígitos"));
                        return msg;
                    }

                    if (conta.Posto.Length != 2)
                    {
                        msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "Para o banco SICREDI, o campo Nº do Posto deve ter 2 dígitos"));
                        return msg;
                    }
                }
            }
            // Both the account number and its check digit are required; either one empty fails.
            if (string.IsNullOrEmpty(conta.ContaNumero) || string.IsNullOrEmpty(conta.ContaDV))
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "Os campos Número da Conta e Conta DV devem ser informados"));
                return msg;
            }
            if (string.IsNullOrEmpty(conta.Carteira))
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O campo Carteira deve ser informado"));
                return msg;
            }

            // For bank 104 only carteiras CR, RG and SR pass, and for bank 33 only 101 and 102;
            // the comparisons are exact and case-sensitive.
            if (conta.BancoCodigo == 104)
            {
                if (conta.Carteira != "CR" && conta.Carteira != "RG" && conta.Carteira != "SR")
                {
                    msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O campo Carteira deve ser 'RG', 'SR' ou 'CR'"));
                    return msg;
                }
            }

            if (conta.BancoCodigo == 33)
            {
                if (conta.Carteira != "101" && conta.Carteira != "102")
                {
                    msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O campo Carteira deve ser '101' ou '102'"));
                    return msg;
                }
            }

            if (string.IsNullOrEmpty(conta.CodigoConvenio))
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O campo Código Convênio deve ser informado"));
                return msg;
            }
            if (string.IsNullOrEmpty(conta.Especie))
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O campo Espécie deve ser informado"));
                return msg;
            }
            if (string.IsNullOrEmpty(conta.Moeda))
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O campo Moeda deve ser informado"));
                return msg;
            }
            // Zero in either bound counts as not configured, and the start may not exceed the end;
            // for example 500 to 100 fails here, while 100 to 500 passes.
            if (conta.InicioNossoNumero == 0 || conta.FimNossoNumero == 0)
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "Os campos Início Nosso Número e Fim Nosso Número devem ser informados"));
                return msg;
            }
            if (conta.InicioNossoNumero > conta.FimNossoNumero)
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O campo Início Nosso Número não pode ser maior que o campo Fim Nosso Número"));
                return msg;
            }

            //Sicredi
            if (conta.BancoCodigo == 748)
            {
                // For bank 748 the start must lie between 200000 and 900000 and the end between
                // 300000 and 999999; 200001 to 300000 passes, while 150000 to 999999 fails on the
                // start.
                if (conta.InicioNossoNumero < 200000 || conta.InicioNossoNumero > 900000 || conta.FimNossoNumero < 300000 || conta.FimNossoNumero > 999999)
                {
                    msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "Para o banco SICREDI, configure os campos de Nosso Número com os valores entre 200000 a 999999."));
                    return msg;
                }
            }

            // Caixa
            if (conta.BancoCodigo == 104)
            {
                // For bank 104 the CodigoCedente length picks the rule set: 6 characters selects
                // the 17-digit rules, 16 characters the 10-digit rules, and any other length skips
                // both, leaving only the equal-length check below. CodigoCedente must be set for
                // this bank since its Length is read.
                bool semRegistro = false;
                bool comRegistro = false;
                if (conta.CodigoCedente.Length == 6)
                {
                    comRegistro = true;
                }
                else if (conta.CodigoCedente.Length == 16)
                {
                    semRegistro = true;
                }

                if (semRegistro)
                {
                    // The numbers are checked through ToString(), so leading zeros never count
                    // toward the length. This fails when the start does not have 10 digits or when
                    // none of start and end begins with 9 or 82; for example 9000000001 to
                    // 9000009999 passes.
                    if (conta.InicioNossoNumero.ToString().Length != 10 || (!conta.InicioNossoNumero.ToString().StartsWith("9") && !conta.InicioNossoNumero.ToString().StartsWith("82") && !conta.FimNossoNumero.ToString().StartsWith("9")
                        && !conta.FimNossoNumero.ToString().StartsWith("82")))
                    {
                        msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "Para o banco Caixa, o Nosso Número deve ter 10 caracteres e obedecer ao seguinte formato:\n\n CCNNNNNNNN, onde: CC=9 (Carteira CR)\n CC=82 (Carteira SR)\n NNNNNNNN = Número livre ex: 00000001"));
                        return msg;
                    }
                    // The carteira-specific check fails only when both the start and the end lack
                    // the prefix (9 for CR, 82 for SR), so one matching bound is enough; carteira
                    // RG gets no prefix check in this branch.
                    if (conta.Carteira == "CR")
                    {
                        if (!conta.InicioNossoNumero.ToString().StartsWith("9"))
                        {
                            if (!conta.FimNossoNumero.ToString().StartsWith("9"))
                            {
                                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "Para o banco Caixa, quando a carteira é CR(Registrada) o Nosso Número deve iniciar com 9. Obedecer ao seguinte formato:\n\n CCNNNNNNNN, onde: CC=9 \n NNNNNNNN = Número livre ex: 00000001"));
                                return msg;
                            }
                        }
                    }
                    else if (conta.Carteira == "SR")
                    {
                        if (!conta.InicioNossoNumero.ToString().StartsWith("82"))
                        {
                            if (!conta.FimNossoNumero.ToString().StartsWith("82"))
                            {
                                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "Para o banco Caixa, quando a carteira é SR(Sem Registro) o Nosso Número deve iniciar com 82. Obedecer ao seguinte formato:\n\n CCNNNNNNNN, onde: CC=82 \n NNNNNNNN = Número livre ex: 00000001"));
                                return msg;
                            }
                        }
                    }
                }
                else if (comRegistro)
                {
                    // With a 6-character cedente code the start must have 17 digits and at least
                    // one of start or end must begin with 14 or 24; for example 14000000000000001
                    // passes.
                    if (conta.InicioNossoNumero.ToString().Length != 17 || (!conta.InicioNossoNumero.ToString().StartsWith("24") && !conta.InicioNossoNumero.ToString().StartsWith("14") && !conta.FimNossoNumero.ToString().StartsWith("24")
                        && !conta.FimNossoNumero.ToString().StartsWith("14")))
                    {
                        msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "Para o banco Caixa, o Nosso Número deve ter 17 caracteres e obedecer ao seguinte formato:\n\n CCNNNNNNNN, onde: CC=14 (Carteira RG)\n CC=24 (Carteira SR)\n NNNNNNNN = Número livre ex: 00000001"));
                        return msg;
                    }
                }

                // Applies to every bank-104 account whatever the cedente length; for example a
                // start of 9000000001 with an end of 90000000010 fails because the digit counts
                // are 10 and 11.
                if (conta.InicioNossoNumero.ToString().Length != conta.FimNossoNumero.ToString().Length)
                {
                    msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "Para o banco Caixa, a quantidade de caracteres do Nosso Numero deve ser igual nos campos de início e fim."));
                    return msg;
                }
            }

            // Santander
            if (conta.BancoCodigo == 33)
            {
                // Both bounds need exactly 12 digits, so 100000000000 to 999999999999 passes and
                // 99999999999 (11 digits) fails.
                if (conta.InicioNossoNumero.ToString().Length != 12 || conta.FimNossoNumero.ToString().Length != 12)
                {
                    msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "Para o banco Santander, configure os campos de nosso número com 12 caracteres! Ex: 100000000000 a 999999999999"));
                    return msg;
                }
            }

            // Only the 240 and 400 layouts are accepted here; which of the two a given bank
            // accepts is checked later in ValidarBancosComCnabHomologados.
            if (conta.Cnab != 240 && conta.Cnab != 400)
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O código CNAB não foi informado!"));
                return msg;
            }
            // Both folder paths must be non-empty; whether the folders exist is not checked here.
            if (string.IsNullOrEmpty(conta.PastaArquivoRemessa) || string.IsNullOrEmpty(conta.PastaArquivoRetorno))
            {
                msg = new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "As pastas de arquivo de Remessa e Retorno devem ser informadas!"));
                return msg;
            }
            if (empresaIdSelecionada == Guid.Empty)
            {
                empresaIdSelecionada = conta.UnidadeOrganizacionalId;
            }
            // Reaching this point means every rule passed, so the initial Mensagem is the success
            // result.
            return msg;
        }

        /// <summary>
        /// Builds the BoletoNet cedente from the company's document and legal name plus the
        /// account's bank details. The ordinal characters º and ª are stripped from the legal name,
        /// street, number, complement and district, while city, state and postal code are copied
        /// unchanged. CodigoConvenio must be numeric text in Int32 range for Convert.ToInt32, and
        /// the company fields read through Replace must be non-null. Posto goes into
        /// ContaBancaria.OperacaoConta.
        /// </summary>
        private static Cedente InicializarCedente(Conta conta, UnidadeOrganizacional empresa)
        {
            string razao = empresa.NomeRazaoSocial.Replace("º", "").Replace("ª", "");

            return new Cedente(empresa.CpfCnpj, razao, conta.Agencia, conta.AgenciaDV, conta.ContaNumero, conta.ContaDV)
            {
                Codigo = conta.CodigoCedente,
                Convenio = Convert.ToInt32(conta.CodigoConvenio),
                Carteira = conta.Carteira,
                Logomarca = empresa.Logomarca,
                ContaBancaria =
                {
                    OperacaoConta = conta.Posto
                },
                Endereco =
                {
                    End = empresa.Logradouro.Replace("º", "").Replace("ª", ""),
                    Numero = empresa.Numero.Replace("º", "").Replace("ª", ""),
                    Complemento = empresa.Complemento.Replace("º", "").Replace("ª", ""),
                    Bairro = empresa.Bairro.Replace("º", "").Replace("ª", ""),
                    Cidade = empresa.Municipio,
                    UF = empresa.Uf,
                    CEP = empresa.Cep
                }
            };
        }

        /// <summary>
        /// Creates the BoletoNet slip from the stored slip, the account and the cedente and hands
        /// it out through bolNet before any check runs, so bolNet is set even when the method
        /// fails. Due date, value, carteira and nosso número go to the constructor; species, dates,
        /// amounts, sacado and remittance settings are set afterwards. The method fails when
        /// BoletoNet has no species for the bank code or when the bank and CNAB pair is not in the
        /// supported list.
        /// </summary>
        private static Mensagem InicializarBoletoDoBoletoNet(Boleto boleto, Contato contato, Conta conta, Cedente cedente, out BoletoNet.Boleto bolNet)
        {
            Mensagem msg = new Mensagem();

            bolNet = new BoletoNet.Boleto(boleto.VencimentoData, boleto.ValorDocumento, conta.Carteira, boleto.NossoNumero.ToString(), cedente)
            {
                Especie = "R$"
            };

            // busca os valores necessários para o boleto, específicos de cada banco

            try
            {
                // An exception from EspecieDocumento for the bank code is read as the bank not
                // being supported, and the caller gets BancoNaoHomologadoParaBoletos formatted
                // with the code.
                bolNet.EspecieDocumento = new EspecieDocumento(conta.BancoCodigo);
            }
            catch (Exception)
            {
                msg = new Mensagem(string.Format(MensagemAlerta.BancoNaoHomologadoParaBoletos, conta.BancoCodigo));
                return msg;
            }

            msg = ValidarBancosComCnabHomologados(conta);

            if (!msg.Sucesso)
            {
                return msg;
            }

            // For bank 748 the generic species is replaced by that bank's own type, the service
            // variant when the slip's Especie is "DS" and the plain one otherwise, and acceptance
            // is written as S or N. Every other bank keeps the generic species, takes the slip's
            // Especie as its sigla and writes acceptance as A or N. Anything but true in Aceite
            // gives N on both paths.
            if (conta.BancoCodigo == 748)
            {
                // Sicredi
                if (boleto.Especie == "DS")
                {
                    bolNet.EspecieDocumento = new EspecieDocumento_Sicredi(EspecieDocumento_Sicredi.getCodigoEspecieByEnum(EspecieDocumento_Sicredi.EnumEspecieDocumento_Sicredi.DuplicataServico));
                }
                else
                {
                    bolNet.EspecieDocumento = new EspecieDocumento_Sicredi(EspecieDocumento_Sicredi.getCodigoEspecieByEnum(EspecieDocumento_Sicredi.EnumEspecieDocumento_Sicredi.Duplicata));
                }

                bolNet.Aceite = boleto.Aceite == true ? "S" : "N";
            }
            else
            {
                bolNet.EspecieDocumento.Sigla = boleto.Especie;
                bolNet.Aceite = boleto.Aceite == true ? "A" : "N";
            }

            bolNet.DataDocumento = boleto.DocumentoData;
            bolNet.DataProcessamento = DateTime.Today;
            bolNet.DataVencimento = boleto.VencimentoData;

            bolNet.NumeroDocumento = boleto.NumeroDocumento;

            // busca o valor do documento

            bolNet.ValorBoleto = boleto.ValorDocumento;

            // busca o percentual e o valor da multa

            bolNet.PercMulta = boleto.PercentualMultaAtraso;
            // Percentages become amounts on the document value: with ValorDocumento 200 and
            // PercentualMultaAtraso 2, ValorMulta is 2 / 100 * 200 = 4. JurosMora and
            // ValorDesconto follow the same pattern, JurosMora using the per-day interest
            // percentage.
            bolNet.ValorMulta = (boleto.PercentualMultaAtraso / 100) * boleto.ValorDocumento;

            // busca o valor dos juros por atraso

            bolNet.JurosMora = (boleto.PercentualJurosDiaAtraso / 100) * boleto.ValorDocumento;

            // busca o valor do desconto
            bolNet.ValorDesconto = (boleto.PercentualDesconto / 100) * boleto.ValorDocumento;
            // DataDesconto is taken from LimiteDescontoData as stored, with no fallback, while the
            // text discount instructions fall back to the due date.
            bolNet.DataDesconto = boleto.LimiteDescontoData;

            // busca o número do documento
            bolNet.NumeroDocumento = boleto.NumeroDocumento;

            // inicializa o sacado
            string razao = contato.NomeRazaoSocial.Replace("º", "").Replace("ª", "");
            // The sacado gets the customer's document and legal name; º and ª are stripped from
            // name, street, district and complement, so those four fields must be non-null, while
            // city, postal code and state are copied unchanged.
            bolNet.Sacado = new Sacado(contato.CpfCnpj, razao);
            bolNet.Sacado.Endereco.End = contato.Endereco.Replace("º", "").Replace("ª", "");
            bolNet.Sacado.Endereco.Bairro = contato.Bairro.Replace("º", "").Replace("ª", "");
            bolNet.Sacado.Endereco.Cidade = contato.Municipio;
            bolNet.Sacado.Endereco.CEP = contato.Cep;
            bolNet.Sacado.Endereco.UF = contato.UF;
            bolNet.Sacado.Endereco.Complemento = contato.Complemento.Replace("º", "").Replace("ª", "");

            // Only banks 748 and 104 get a Remessa object, both in the Homologacao environment.
            // Bank 748 uses document type "A"; bank 104 starts empty and is overwritten with "1"
            // or "2" by TryGet and ValidacaoBoleto for a 6-character cedente with carteira RG or
            // SR.
            if (conta.BancoCodigo == 748) // Sicredi
            {
                bolNet.Remessa = new Remessa();
                bolNet.Remessa.Ambiente = Remessa.TipoAmbiemte.Homologacao;

                bolNet.Remessa.TipoDocumento = "A"; //Convencional = A ou Escritural = N
            }
            else if (conta.BancoCodigo == 104) //Caixa
            {
                bolNet.Remessa = new Remessa();
                bolNet.Remessa.Ambiente = Remessa.TipoAmbiemte.Homologacao;
                bolNet.Remessa.TipoDocumento = ""; //Boleto de tipo 1 ou de tipo 2
            }
            // retorna a mensagem

            return msg;
        }

        /// <summary>
        /// Serves as the list of supported banks: each known code is tied to one CNAB layout, 400
        /// for codes 237, 341 and 748 and 240 for codes 1, 104 and 33, and any other code is
        /// rejected. A mismatch returns a message naming the layout that bank is not set up for; a
        /// match returns a new Mensagem as success.
        /// </summary>
        private static Mensagem ValidarBancosComCnabHomologados(Conta conta)
        {
            if (conta.BancoCodigo == 237) // Bradesco
            {
                if (conta.Cnab != 400)
                {
                    return new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O Banco Bradesco não está homologado com o CNAB 240"));
                }
            }
            else if (conta.BancoCodigo == 1) // Banco do Brasil
            {
                if (conta.Cnab != 240)
                {
                    return new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O Banco do Brasil não está homologado com o CNAB 400"));
                }
            }
            else if (conta.BancoCodigo == 341) // Itaú
            {
                if (conta.Cnab != 400)
                {
                    return new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O Banco Itaú não está homologado com o CNAB 240"));
                }
            }
            else if (conta.BancoCodigo == 748) // Sicredi
            {
                if (conta.Cnab != 400)
                {
                    return new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O Banco Sicredi não está homologado com o CNAB 240"));
                }
            }
            else if (conta.BancoCodigo == 104) // Caixa
            {
                if (conta.Cnab != 240)
                {
                    return new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O Banco Caixa não está homologado com o CNAB 400"));
                }
            }
            else if (conta.BancoCodigo == 33) // Santander
            {
                if (conta.Cnab != 240)
                {
                    return new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O Banco Santander não está homologado com o CNAB 400"));
                }
            }

            else
            {
                return new Mensagem(string.Format(MensagemAlerta.DadosEmissaoBoletoNaoInformados, "O Banco informado não está homologado para a geração de Boletos!"));
            }

            return new Mensagem();
        }

        /// <summary>
        /// Appends the coded bank instructions through one of six helpers, then the free-text
        /// lines: abatement when ValorAbatimento is positive, the three collection instructions,
        /// the cashier instruction, the payer receipt message and the installment reference. Text
        /// fields are added only when non-empty, but Replace runs before that test, so each must be
        /// non-null. A bank without a helper still gets the free-text lines. The Mensagem it starts
        /// with is returned unchanged.
        /// </summary>
        private static Mensagem AdicionaInstrucoesBoleto(Conta conta, Boleto boleto, BoletoNet.Boleto bolNet)
        {
            Mensagem msg = new Mensagem();

            // instruções de juros, multa e desconto para boletos 

            if (conta.BancoCodigo == 1) // Banco do Brasil
            {
                AdicionaInstrucoesBancoBrasil(boleto, conta, bolNet);
            }
            else if (conta.BancoCodigo == 237) // Bradesco
            {
                AdicionaInstrucoesBradesco(boleto, conta, bolNet);
            }
            else if (conta.BancoCodigo == 341) // Itaú
            {
                AdicionaInstrucoesItau(boleto, conta, bolNet);
            }
            else if (conta.BancoCodigo == 748) // Sicredi
            {
                AdicionaInstrucoesSicredi(boleto, conta, bolNet);
            }
            else if (conta.BancoCodigo == 104) // Caixa
            {
                AdicionaInstrucoesCaixa(boleto, conta, bolNet);
            }
            else if (conta.BancoCodigo == 33) // Santander
            {
                AdicionaInstrucoesSantander(boleto, conta, bolNet);
            }

            // Valor do abatimento
            if (boleto.ValorAbatimento > 0)
            {
                // The abatement amount uses the current culture's default number formatting with
                // no fixed decimals, unlike the N2 format of the discount lines.
                Instrucao instrucaoAbatimento = new Instrucao(conta.BancoCodigo);
                instrucaoAbatimento.Descricao = string.Format("Conceder abatimento de R$ {0} reais no ato do pagamento.", boleto.ValorAbatimento);
                bolNet.Instrucoes.Add(instrucaoAbatimento);
            }

            // instrução da instrucao 1
            Instrucao instrucao1 = new Instrucao(conta.BancoCodigo);
            instrucao1.Descricao = boleto.InstrucaoCobranca1.Replace("º", "").Replace("ª", "");

            if (!string.IsNullOrEmpty(boleto.InstrucaoCobranca1))
            {
                bolNet.Instrucoes.Add(instrucao1);
            }

            // instrução da instrucao 2
            Instrucao instrucao2 = new Instrucao(conta.BancoCodigo);
            instrucao2.Descricao = boleto.InstrucaoCobranca2.Replace("º", "").Replace("ª", "");

            if (!string.IsNullOrEmpty(boleto.InstrucaoCobranca2))
            {
                bolNet.Instrucoes.Add(instrucao2);
            }

            // instrução da instrucao 3

            Instrucao instrucao3 = new Instrucao(conta.BancoCodigo);
            instrucao3.Descricao = boleto.InstrucaoCobranca3.Replace("º", "").Replace("ª", "");

            if (!string.IsNullOrEmpty(boleto.InstrucaoCobranca3))
            {
                bolNet.Instrucoes.Add(instrucao3);
            }

            // instrução do caixa

            Instrucao instrucaoCaixa = new Instrucao(conta.BancoCodigo);
            instrucaoCaixa.Descricao = boleto.InstrucoesCaixa.Replace("º", "").Replace("ª", "");

            if (!string.IsNullOrEmpty(boleto.InstrucoesCaixa))
            {
                bolNet.Instrucoes.Add(instrucaoCaixa);
            }

            // instrução do sacado

            Instrucao instrucaoSacado = new Instrucao(conta.BancoCodigo);
            instrucaoSacado.Descricao = boleto.MensagemReciboSacado.Replace("º", "").Replace("ª", "");

            if (!string.IsNullOrEmpty(boleto.MensagemReciboSacado))
            {
                bolNet.Instrucoes.Add(instrucaoSacado);
            }

            // ObterParcela runs its own lançamento query for the slip; an empty string from it
            // means no installment line is added.
            Instrucao instrucaoParcela = new Instrucao(conta.BancoCodigo);
            instrucaoParcela.Descricao = ObterParcela(boleto);

            if (!string.IsNullOrEmpty(instrucaoParcela.Descricao))
            {
                bolNet.Instrucoes.Add(instrucaoParcela);
            }
            // retorna a mensagem

            return msg;
        }

        /// <summary>
        /// Collects the short NFS-e numbers linked to the slip: for each of its lançamentos it
        /// loads the linked NFS-e entries and keeps each non-empty number once, in first-seen
        /// order. If any were found, one instruction lists them joined by ", "; for example numbers
        /// 12, 12 and 15 across two lançamentos give "Boleto referente à(s) NFS-e: 12, 15". A
        /// failed query is returned at once and no instruction is added.
        /// </summary>
        private static Mensagem AdicionarInstrucaoDeNFSe(Conta conta, Boleto boleto, BoletoNet.Boleto bolNet)
        {
            Mensagem msg = new Mensagem();

            List<string> nfsesNumeroAbreviado = new List<string>();

            LancamentoBoletoViewListInfo lancamentos;

            msg = LancamentoBoletoViewListInfo.GetByBoletoId(boleto.Id, out lancamentos);
            if (!msg.Sucesso)
            {
                return msg;
            }

            if (lancamentos.Count > 0)
            {
                foreach (LancamentoBoletoViewChildInfo lancto in lancamentos)
                {
                    LancamentoNfseViewListInfo nfses;

                    msg = LancamentoNfseViewListInfo.GetByLancamentoIdComNfAtiva(lancto.LancamentoId, false, out nfses);
                    if (!msg.Sucesso)
                    {
                        return msg;
                    }

                    if (nfses.Count > 0)
                    {
                        foreach (LancamentoNfseViewChildInfo child in nfses)
                        {
                            if (child.NfseNumeroAbreviado != string.Empty)
                            {
                                // The Contains check keeps a number that appears under several
                                // lançamentos or entries from being listed twice.
                                if (!nfsesNumeroAbreviado.Contains(child.NfseNumeroAbreviado))
                                {
                                    nfsesNumeroAbreviado.Add(child.NfseNumeroAbreviado);
                                }
                            }
                        }
                    }
                }
            }

            if (nfsesNumeroAbreviado.Count > 0)
            {
                string temp = string.Empty;

                // The first number is appended without a separator and every later one is prefixed
                // with ", ", so one number yields no comma at all.
                foreach (string t in nfsesNumeroAbreviado)
                {
                    if (temp != string.Empty)
                    {
                        temp = temp + ", " + t;
                    }
                    else
                    {
                        temp += t;
                    }
                }

                Instrucao instrucao = new Instrucao(conta.BancoCodigo);
                instrucao.Descricao = "Boleto referente à(s) NFS-e: " + temp;
                bolNet.Instrucoes.Add(instrucao);
            }

            return msg;
        }

        /// <summary>
        /// Adds the coded instructions for bank 341, each only when its value is positive: protest
        /// after DiasProtesto days (also requiring EnviarProtesto), refusal after DiasNaoReceber
        /// days, daily interest and fine as amounts, and refusal after DiasBaixaDevolucao days.
        /// Amounts are ValorDocumento times the percentage over 100, so a 1% daily rate on 350
        /// gives 3.50 per day. A positive discount becomes a free-text line with the amount in N2
        /// and the limit date, or the due date when no limit date string is set.
        /// </summary>
        private static void AdicionaInstrucoesItau(Boleto boleto, Conta conta, BoletoNet.Boleto bolNet)
        {
            Instrucao_Itau instrProtesto;
            Instrucao_Itau instrNaoReceber;
            Instrucao_Itau instrJuros;
            Instrucao_Itau instrMulta;
            Instrucao_Itau instrNaoCobrar;

            if (boleto.DiasProtesto > 0 && boleto.EnviarProtesto == true)
            {
                instrProtesto = new Instrucao_Itau(EnumInstrucoes_Itau.Protestar, boleto.DiasProtesto, 0);
                bolNet.Instrucoes.Add(instrProtesto);
            }
            if (boleto.DiasNaoReceber > 0)
            {
                instrNaoReceber = new Instrucao_Itau(EnumInstrucoes_Itau.NaoReceberAposVencimentoXDias, boleto.DiasNaoReceber, 0);
                bolNet.Instrucoes.Add(instrNaoReceber);
            }
            if (boleto.PercentualJurosDiaAtraso > 0)
            {
                decimal jurosDia = boleto.ValorDocumento * (boleto.PercentualJurosDiaAtraso / 100);
                instrJuros = new Instrucao_Itau(EnumInstrucoes_Itau.JurosMora, 0, jurosDia);
                bolNet.Instrucoes.Add(instrJuros);
            }
            if (boleto.PercentualMultaAtraso > 0)
            {
                decimal multaAtraso = boleto.ValorDocumento * (boleto.PercentualMultaAtraso / 100);
                instrMulta = new Instrucao_Itau(EnumInstrucoes_Itau.MultaApos, 0, multaAtraso);
                bolNet.Instrucoes.Add(instrMulta);
            }
            if (boleto.DiasBaixaDevolucao > 0)
            {
                instrNaoCobrar = new Instrucao_Itau(EnumInstrucoes_Itau.NaoReceberAposXDias, boleto.DiasBaixaDevolucao, 0);
                bolNet.Instrucoes.Add(instrNaoCobrar);
            }
            if (boleto.PercentualDesconto > 0)
            {
                Instrucao instrDesconto = new Instrucao(conta.BancoCodigo);

                decimal valorDesconto = boleto.ValorDocumento * (boleto.PercentualDesconto / 100);
                string dataDesconto = boleto.LimiteDescontoDataString;

                if (string.IsNullOrEmpty(dataDesconto))
                {
                    dataDesconto = boleto.VencimentoDataString;
                }

                instrDesconto.Descricao = string.Format("Conceder desconto de R$ {0:N2} para pagamento até o dia {1}",
                    valorDesconto, dataDesconto);

                bolNet.Instrucoes.Add(instrDesconto);
            }
        }

        /// <summary>
        /// Same rules, order and discount text as the bank 341 helper, using the instruction type
        /// and enum for bank 237.
        /// </summary>
        private static void AdicionaInstrucoesBradesco(Boleto boleto, Conta conta, BoletoNet.Boleto bolNet)
        {
            Instrucao_Bradesco instrProtesto;
            Instrucao_Bradesco instrNaoReceber;
            Instrucao_Bradesco instrJuros;
            Instrucao_Bradesco instrMulta;
            Instrucao_Bradesco instrNaoCobrar;

            if (boleto.DiasProtesto > 0 && boleto.EnviarProtesto == true)
            {
                instrProtesto = new Instrucao_Bradesco(EnumInstrucoes_Bradesco.Protestar, boleto.DiasProtesto, 0);
                bolNet.Instrucoes.Add(instrProtesto);
            }
            if (boleto.DiasNaoReceber > 0)
            {
                instrNaoReceber = new Instrucao_Bradesco(EnumInstrucoes_Bradesco.NaoReceberAposVencimentoXDias, boleto.DiasNaoReceber, 0);
                bolNet.Instrucoes.Add(instrNaoReceber);
            }
            if (boleto.PercentualJurosDiaAtraso > 0)
            {
                decimal jurosDia = boleto.ValorDocumento * (boleto.PercentualJurosDiaAtraso / 100);
                instrJuros = new Instrucao_Bradesco(EnumInstrucoes_Bradesco.JurosMora, 0, jurosDia);
                bolNet.Instrucoes.Add(instrJuros);
            }
            if (boleto.PercentualMultaAtraso > 0)
            {
                decimal multaAtraso = boleto.ValorDocumento * (boleto.PercentualMultaAtraso / 100);
                instrMulta = new Instrucao_Bradesco(EnumInstrucoes_Bradesco.MultaApos, 0, multaAtraso);
                bolNet.Instrucoes.Add(instrMulta);
            }
            if (boleto.DiasBaixaDevolucao > 0)
            {
                instrNaoCobrar = new Instrucao_Bradesco(EnumInstrucoes_Bradesco.NaoReceberAposXDias, boleto.DiasBaixaDevolucao, 0);
                bolNet.Instrucoes.Add(instrNaoCobrar);
            }
            if (boleto.PercentualDesconto > 0)
            {
                Instrucao instrDesconto = new Instrucao(conta.BancoCodigo);

                decimal valorDesconto = boleto.ValorDocumento * (boleto.PercentualDesconto / 100);
                string dataDesconto = boleto.LimiteDescontoDataString;

                if (string.IsNullOrEmpty(dataDesconto))
                {
                    dataDesconto = boleto.VencimentoDataString;
                }

                instrDesconto.Descricao = string.Format("Conceder desconto de R$ {0:N2} para pagamento até o dia {1}",
                    valorDesconto, dataDesconto);

                bolNet.Instrucoes.Add(instrDesconto);
            }
        }

        /// <summary>
        /// Same pattern as the bank 341 helper for bank 1, except that the protest instruction uses
        /// CobrarJurosMoraProtestar.
        /// </summary>
        private static void AdicionaInstrucoesBancoBrasil(Boleto boleto, Conta conta, BoletoNet.Boleto bolNet)
        {
            Instrucao_BancoBrasil instrProtesto;
            Instrucao_BancoBrasil instrNaoReceber;
            Instrucao_BancoBrasil instrJuros;
            Instrucao_BancoBrasil instrMulta;
            Instrucao_BancoBrasil instrNaoCobrar;

            if (boleto.DiasProtesto > 0 && boleto.EnviarProtesto == true)
            {
                instrProtesto = new Instrucao_BancoBrasil(EnumInstrucoes_BancoBrasil.CobrarJurosMoraProtestar, boleto.DiasProtesto, 0);
                bolNet.Instrucoes.Add(instrProtesto);
            }
            if (boleto.DiasNaoReceber > 0)
            {
                instrNaoReceber = new Instrucao_BancoBrasil(EnumInstrucoes_BancoBrasil.NaoReceberAposVencimentoXDias, boleto.DiasNaoReceber, 0);
                bolNet.Instrucoes.Add(instrNaoReceber);
            }
            if (boleto.PercentualJurosDiaAtraso > 0)
            {
                decimal jurosDia = boleto.ValorDocumento * (boleto.PercentualJurosDiaAtraso / 100);
                instrJuros = new Instrucao_BancoBrasil(EnumInstrucoes_BancoBrasil.JurosMora, 0, jurosDia);
                bolNet.Instrucoes.Add(instrJuros);
            }
            if (boleto.PercentualMultaAtraso > 0)
            {
                decimal multaAtraso = boleto.ValorDocumento * (boleto.PercentualMultaAtraso / 100);
                instrMulta = new Instrucao_BancoBrasil(EnumInstrucoes_BancoBrasil.MultaApos, 0, multaAtraso);
                bolNet.Instrucoes.Add(instrMulta);
            }
            if (boleto.DiasBaixaDevolucao > 0)
            {
                instrNaoCobrar = new Instrucao_BancoBrasil(EnumInstrucoes_BancoBrasil.NaoReceberAposXDias, boleto.DiasBaixaDevolucao, 0);
                bolNet.Instrucoes.Add(instrNaoCobrar);
            }
            if (boleto.PercentualDesconto > 0)
            {
                Instrucao instrDesconto = new Instrucao(conta.BancoCodigo);

                decimal valorDesconto = boleto.ValorDocumento * (boleto.PercentualDesconto / 100);
                string dataDesconto = boleto.LimiteDescontoDataString;

                if (string.IsNullOrEmpty(dataDesconto))
                {
                    dataDesconto = boleto.VencimentoDataString;
                }

                instrDesconto.Descricao = string.Format("Conceder desconto de R$ {0:N2} para pagamento até o dia {1}",
                    valorDesconto, dataDesconto);

                bolNet.Instrucoes.Add(instrDesconto);
            }
        }

        /// <summary>
        /// Same conditions and order as the other helpers for bank 748, but each instruction is
        /// built from a numeric code passed as written plus either a day count or an amount;
        /// amounts are converted to double for this instruction type. For example a 2% fine on 100
        /// is passed as 2.0 with code 901.
        /// </summary>
        private static void AdicionaInstrucoesSicredi(Boleto boleto, Conta conta, BoletoNet.Boleto bolNet)
        {
            Instrucao_Sicredi instrProtesto;
            Instrucao_Sicredi instrNaoReceber;
            Instrucao_Sicredi instrJuros;
            Instrucao_Sicredi instrMulta;
            Instrucao_Sicredi instrNaoCobrar;

            if (boleto.DiasProtesto > 0 && boleto.EnviarProtesto == true)
            {
                instrProtesto = new Instrucao_Sicredi(9, boleto.DiasProtesto);
                bolNet.Instrucoes.Add(instrProtesto);
            }
            if (boleto.DiasNaoReceber > 0)
            {
                instrNaoReceber = new Instrucao_Sicredi(902, boleto.DiasNaoReceber);
                bolNet.Instrucoes.Add(instrNaoReceber);
            }
            if (boleto.PercentualJurosDiaAtraso > 0)
            {
                decimal jurosDia = boleto.ValorDocumento * (boleto.PercentualJurosDiaAtraso / 100);
                instrJuros = new Instrucao_Sicredi(900, Convert.ToDouble(jurosDia));
                bolNet.Instrucoes.Add(instrJuros);
            }
            if (boleto.PercentualMultaAtraso > 0)
            {
                decimal multaAtraso = boleto.ValorDocumento * (boleto.PercentualMultaAtraso / 100);
                instrMulta = new Instrucao_Sicredi(901, Convert.ToDouble(multaAtraso));
                bolNet.Instrucoes.Add(instrMulta);
            }
            if (boleto.DiasBaixaDevolucao > 0)
            {
                instrNaoCobrar = new Instrucao_Sicredi(903, boleto.DiasBaixaDevolucao);
                bolNet.Instrucoes.Add(instrNaoCobrar);
            }
            if (boleto.PercentualDesconto > 0)
            {
                Instrucao instrDesconto = new Instrucao(conta.BancoCodigo);

                decimal valorDesconto = boleto.ValorDocumento * (boleto.PercentualDesconto / 100);
                string dataDesconto = boleto.LimiteDescontoDataString;

                if (string.IsNullOrEmpty(dataDesconto))
                {
                    dataDesconto = boleto.VencimentoDataString;
                }

                instrDesconto.Descricao = string.Format("Conceder desconto de R$ {0:N2} para pagamento até o dia {1}",
                    valorDesconto, dataDesconto);

                bolNet.Instrucoes.Add(instrDesconto);
            }
        }

        /// <summary>
        /// Same pattern as the bank 1 helper for bank 104, with the instruction type and enum for
        /// that bank; the free-text discount instruction additionally gets Codigo 999.
        /// </summary>
        private static void AdicionaInstrucoesCaixa(Boleto boleto, Conta conta, BoletoNet.Boleto bolNet)
        {
            Instrucao_Caixa instrProtesto;
            Instrucao_Caixa instrNaoReceber;
            Instrucao_Caixa instrJuros;
            Instrucao_Caixa instrMulta;
            Instrucao_Caixa instrNaoCobrar;

            if (boleto.DiasProtesto > 0 && boleto.EnviarProtesto == true)
            {
                instrProtesto = new Instrucao_Caixa(EnumInstrucoes_Caixa.CobrarJurosMoraProtestar, boleto.DiasProtesto, 0);
                bolNet.Instrucoes.Add(instrProtesto);
            }
            if (boleto.DiasNaoReceber > 0)
            {
                instrNaoReceber = new Instrucao_Caixa(EnumInstrucoes_Caixa.NaoReceberAposVencimentoXDias, boleto.DiasNaoReceber, 0);
                bolNet.Instrucoes.Add(instrNaoReceber);
            }
            if (boleto.PercentualJurosDiaAtraso > 0)
            {
                decimal jurosDia = boleto.ValorDocumento * (boleto.PercentualJurosDiaAtraso / 100);
                instrJuros = new Instrucao_Caixa(EnumInstrucoes_Caixa.JurosMora, 0, jurosDia);
                bolNet.Instrucoes.Add(instrJuros);
            }
            if (boleto.PercentualMultaAtraso > 0)
            {
                decimal multaAtraso = boleto.ValorDocumento * (boleto.PercentualMultaAtraso / 100);
                instrMulta = new Instrucao_Caixa(EnumInstrucoes_Caixa.MultaApos, 0, multaAtraso);
                bolNet.Instrucoes.Add(instrMulta);
            }
            if (boleto.DiasBaixaDevolucao > 0)
            {
                instrNaoCobrar = new Instrucao_Caixa(EnumInstrucoes_Caixa.NaoReceberAposXDias, boleto.DiasBaixaDevolucao, 0);
                bolNet.Instrucoes.Add(instrNaoCobrar);
            }
            if (boleto.PercentualDesconto > 0)
            {
                Instrucao instrDesconto = new Instrucao(conta.BancoCodigo);

                decimal valorDesconto = boleto.ValorDocumento * (boleto.PercentualDesconto / 100);
                string dataDesconto = boleto.LimiteDescontoDataString;

                if (string.IsNullOrEmpty(dataDesconto))
                {
                    dataDesconto = boleto.VencimentoDataString;
                }

                instrDesconto.Descricao = string.Format("Conceder desconto de R$ {0:N2} para pagamento até o dia {1}",
                    valorDesconto, dataDesconto);

                instrDesconto.Codigo = 999;
                bolNet.Instrucoes.Add(instrDesconto);
            }
        }

        /// <summary>
        /// Adds the instructions for bank 33, which differ from the other helpers: one protest
        /// instruction and one refusal instruction are always added, whatever the slip's settings,
        /// while refusal after DiasNaoReceber days, interest and fine are free text. Interest and
        /// fine amounts use the C format of the current culture. The discount line follows the same
        /// rule as in the other helpers.
        /// </summary>
        private static void AdicionaInstrucoesSantander(Boleto boleto, Conta conta, BoletoNet.Boleto bolNet)
        {
            Instrucao_Santander instrProtesto;
            Instrucao_Santander instrNaoCobrar;

            // With protest enabled and a positive day count the instruction carries DiasProtesto;
            // otherwise the fixed Protestar5DiasUteisApos value with zero days is added, so a slip
            // with protest off still gets a protest instruction.
            if (boleto.DiasProtesto > 0 && boleto.EnviarProtesto == true)
            {
                instrProtesto = new Instrucao_Santander(EnumInstrucoes_Santander.ProtestarCalendarioCorridos, boleto.DiasProtesto, 0);
                bolNet.Instrucoes.Add(instrProtesto);
            }
            else
            {
                instrProtesto = new Instrucao_Santander(EnumInstrucoes_Santander.Protestar5DiasUteisApos, 0, 0);
                bolNet.Instrucoes.Add(instrProtesto);
            }

            if (boleto.DiasNaoReceber > 0)
            {
                Instrucao instrucao = new Instrucao(conta.BancoCodigo);
                instrucao.Descricao = string.Format("Não receber após {0} dias do vencimento", boleto.DiasNaoReceber);
                bolNet.Instrucoes.Add(instrucao);
            }
            if (boleto.PercentualJurosDiaAtraso > 0)
            {
                decimal jurosDia = boleto.ValorDocumento * (boleto.PercentualJurosDiaAtraso / 100);
                Instrucao instrucao = new Instrucao(conta.BancoCodigo);
                instrucao.Descricao = string.Format("Após vencimento cobrar Juros de R$ {0:C} por dia de atraso", jurosDia);
                bolNet.Instrucoes.Add(instrucao);
            }
            if (boleto.PercentualMultaAtraso > 0)
            {
                decimal multaAtraso = boleto.ValorDocumento * (boleto.PercentualMultaAtraso / 100);
                Instrucao instrucao = new Instrucao(conta.BancoCodigo);
                instrucao.Descricao = string.Format("Após vencimento cobrar Multa de R$ {0:C}", multaAtraso);
                bolNet.Instrucoes.Add(instrucao);
            }
            // Only exactly 15 or 30 days map to the matching fixed refusal variants; any other
            // value, including 0 or 20, falls back to NaoReceberAposXDiasUteis with no day count.
            if (boleto.DiasBaixaDevolucao == 15 || boleto.DiasBaixaDevolucao == 30)
            {
                Instrucao instrucao = new Instrucao(conta.BancoCodigo);

                if (boleto.DiasBaixaDevolucao == 15)
                {
                    instrNaoCobrar = new Instrucao_Santander(EnumInstrucoes_Santander.NaoReceberAposXDias15, 0, 0);
                }
                else
                {
                    instrNaoCobrar = new Instrucao_Santander(EnumInstrucoes_Santander.NaoReceberAposXDias30, 0, 0);
                }
                bolNet.Instrucoes.Add(instrNaoCobrar);
            }
            else
            {
                instrNaoCobrar = new Instrucao_Santander(EnumInstrucoes_Santander.NaoReceberAposXDiasUteis, 0, 0);
                bolNet.Instrucoes.Add(instrNaoCobrar);
            }
            if (boleto.PercentualDesconto > 0)
            {
                Instrucao instrDesconto = new Instrucao(conta.BancoCodigo);

                decimal valorDesconto = boleto.ValorDocumento * (boleto.PercentualDesconto / 100);
                string dataDesconto = boleto.LimiteDescontoDataString;

                if (string.IsNullOrEmpty(dataDesconto))
                {
                    dataDesconto = boleto.VencimentoDataString;
                }

                instrDesconto.Descricao = string.Format("Conceder desconto de R$ {0:N2} para pagamento até o dia {1}",
                    valorDesconto, dataDesconto);

                bolNet.Instrucoes.Add(instrDesconto);
            }
        }

        /// <summary>
        /// Returns the Referencia of the slip's single lançamento when it contains "Parcela"
        /// (case-sensitive); returns an empty string when the query fails, when there are none or
        /// several lançamentos, or when the word is missing. For example one lançamento referenced
        /// "Parcela 2/5" yields that text, while two lançamentos yield an empty string.
        /// </summary>
        private static string ObterParcela(Boleto boleto)
        {
            LancamentoBoletoViewListInfo lancamentos;
            if (!LancamentoBoletoViewListInfo.GetByBoletoId(boleto.Id, out lancamentos).Sucesso)
            {
                return string.Empty;
            }

            if (lancamentos.Count == 0 || lancamentos.Count > 1 || !lancamentos[0].Referencia.Contains("Parcela"))
            {
                return string.Empty;
            }

            return lancamentos[0].Referencia;
        }
        #endregion
    }
}
