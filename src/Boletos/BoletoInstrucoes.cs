/*
 * Turns a billing instruction into the occurrence code for a boleto remittance, given the
 * account's bank and file layout, and gives each instruction a readable Portuguese label. Six
 * instruction kinds always map to fixed two-digit codes. The other four are looked up by
 * conta.BancoCodigo, and for some banks by whether conta.Cnab equals 240. Both methods are static
 * and keep no state. Unmatched input yields an empty string or a default label rather than an
 * exception.
 */
using Csla;
using System.Data.SqlClient;
using FinanceiroLibrary.Contas;

namespace FinanceiroLibrary.Boletos
{
    /// <summary>
    /// Holds only static lookup methods, so it is used without creating an instance.
    /// </summary>
    public class BoletoInstrucoes
    {
        #region Buscar Ocorrências por Banco
        /// <summary>
        /// Método Responsável por obter a Ocorrência de acordo com o Banco selecionado na conta.
        /// </summary>
        /// <param name="conta">Conta selecionada.</param>
        /// <param name="instrucao">Instrução selecioanda.</param>
        /// <returns>Código da Ocorrência de acordo com a Instução selecionada.</returns>
        public static string ObterOcorrenciaPorBanco(Conta conta, InstrucaoTipoEnum instrucao)
        {
            // These six branches never read conta, so a null account still returns a code here.
            // The four bank-dependent branches below read conta.BancoCodigo and need a non-null
            // account.
            if (instrucao == InstrucaoTipoEnum.Remessa) return "01";                                  // Registro remessa padrão = 01
            else if (instrucao == InstrucaoTipoEnum.Baixa) return "02";                               // Baixa padrão        = 02
            else if (instrucao == InstrucaoTipoEnum.ConcederAbatimento) return "04";                  // Concessão de abatimento = 04
            else if (instrucao == InstrucaoTipoEnum.CancelarAbatimento) return "05";                  // Cancela Abatimento padrão = 05  
            else if (instrucao == InstrucaoTipoEnum.Vencimento) return "06";                          // Alterar vencimento padrão = 06
            else if (instrucao == InstrucaoTipoEnum.Protestar) return "09";                           // Protestar padrão = 09
            else if (instrucao == InstrucaoTipoEnum.SustarProtesto)
            {
                // A bank code missing from this switch does not return inside it. Control leaves
                // the else-if chain and reaches the empty-string return at the end.
                switch (conta.BancoCodigo)
                {
                    case 1:                                             return "10";
                    // Only the value 240 counts as the 240 layout; any other Cnab value takes the
                    // second option. For example, bank 237 with Cnab 240 gives "", and with Cnab
                    // 400 gives "19".
                    case 237:                                           return conta.Cnab == 240 ? "" : "19";
                    case 33:
                    case 341:                                           return "18";
                    case 748:                                           return "19";
                    case 104:                                           return "11";
                }
            }
            else if (instrucao == InstrucaoTipoEnum.NrDocumento)
            {
                // For this instruction, banks 1 and 104 share one code, and bank 33 does not
                // depend on layout.
                switch (conta.BancoCodigo)
                {
                    case 1:
                    case 104:                                           return "31";
                    case 237:                                           return conta.Cnab == 240 ? "" : "08";
                    // Bank 341 gives "31" when Cnab is 240 and "08" for any other layout.
                    case 341:                                           return conta.Cnab == 240 ? "31" : "08";
                    // Bank 748 returns an empty string here. A caller cannot tell this apart from
                    // the fallback for an unlisted bank.
                    case 748:                                           return "";
                    case 33:                                            return "08";
                }
            }
            else if (instrucao == InstrucaoTipoEnum.ConcederDesconto)
            {
                switch (conta.BancoCodigo)
                {
                    // Bank 1 swaps codes by layout: Cnab 240 gives "07", and any other value gives
                    // "31".
                    case 1:                                             return conta.Cnab == 240 ? "07" : "31";
                    case 237:                                           return conta.Cnab == 240 ? "" : "31";
                    case 341:                                           return "31";
                    // This is a three-character code, unlike the two-digit codes elsewhere. Bank
                    // 748 gets the same value for both discount instructions.
                    case 748:                                           return "311";
                    case 33:                                            return "10";
                    case 104:                                           return "07";
                }
            }
            else if (instrucao == InstrucaoTipoEnum.CancelarDesconto)
            {
                switch (conta.BancoCodigo)
                {
                    // Bank 1 with Cnab 240 gives "08", otherwise "32". This mirrors the granting
                    // branch, whose codes are "07" and "31".
                    case 1:                                             return conta.Cnab == 240 ? "08" : "32";
                    case 237:                                           return conta.Cnab == 240 ? "" : "31";
                    case 341:                                           return conta.Cnab == 240 ? "31" : "35";
                    case 748:                                           return "311";
                    case 33:                                            return "11";
                    case 104:                                           return "08";
                }
            }

            // Reached when no instruction branch matches, or when the bank code is not listed in
            // the chosen branch.
            return string.Empty;
        }
        #endregion

        #region Buscar Descrição das Ocorrências
        /// <summary>
        /// Método Responsável por obter a descrição da instrução.
        /// </summary>
        /// <param name="instrucao">Instrução selecionada.</param>
        /// <returns>string descritiva da ocorrência.</returns>
        public static string ObterDescricaoOcorrencia(InstrucaoTipoEnum instrucao)
        {
            // The label depends only on the instruction, not on bank or layout. The default case
            // catches any unlisted value, including integers cast to the enum.
            switch (instrucao)
            {
                case InstrucaoTipoEnum.Remessa:                     return "Registro de Título - Remessa";
                case InstrucaoTipoEnum.Baixa:                       return "Baixa";
                case InstrucaoTipoEnum.Vencimento:                  return "Alteração do Vencimento"; 
                case InstrucaoTipoEnum.NrDocumento:                 return "Alterar Número do Título";
                case InstrucaoTipoEnum.Protestar:                   return "Intrução de Protesto";
                case InstrucaoTipoEnum.SustarProtesto:              return "Sustar o Protesto";
                case InstrucaoTipoEnum.ConcederAbatimento:          return "Concessão de Abatimento";
                case InstrucaoTipoEnum.CancelarAbatimento:          return "Cancelamento de Abatimento";
                case InstrucaoTipoEnum.ConcederDesconto:            return "Concessão de Desconto";
                case InstrucaoTipoEnum.CancelarDesconto:            return "Cancelamento de Desconto";
                default:                                            return "Ocorrência Desconhecida";
            }
        }
        #endregion
    }
}
