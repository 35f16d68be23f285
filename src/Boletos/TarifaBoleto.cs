using System;
using System.Collections.Generic;

namespace FinanceiroLibrary.Boletos
{
    /// <summary>
    /// Tarifas de um tipo (ocorrência e motivo) acumuladas no processamento de um arquivo de retorno.
    /// </summary>
    [Serializable]
    public class TarifaBoleto
    {
        /// <summary>
        /// Both lists start empty so callers can add to them directly. Quantidade and ValorTotal
        /// are not computed from the lists.
        /// </summary>
        public TarifaBoleto()
        {
            ListBoletos = new List<long>();
            ListNumerosDocumento = new List<string>();
        }

        public List<long> ListBoletos { get; set; }
        public List<string> ListNumerosDocumento { get; set; }
        public int Quantidade { get; set; }
        public decimal ValorTotal { get; set; }
        public string CodOcorrencia { get; set; }
        public string CodMotivoOcorrencia { get; set; }
        public string TipoTarifa { get; set; }
    }
}
