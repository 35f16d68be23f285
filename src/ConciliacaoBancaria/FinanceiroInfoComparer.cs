/*
 * Used by AdicionarLancamentoFinanceiro to reject a second entry whose Id is already listed,
 * whatever its other fields hold.
 */
using System.Collections.Generic;

using CoreLibrary;
using CoreLibrary.Business;
using CoreLibrary.DataAccess;

using System.Windows.Forms;
using FinanceiroLibrary.Lancamentos;
using Otimiza.Validation;
using Otimiza;
using Mensagens;
using Otimiza.Mapping;
using Mensagens.Properties;

namespace FinanceiroLibrary.ConciliacaoBancaria
{
    /// <summary>
    /// Compara lançamentos financeiros pelo Id
    /// </summary>
    public class FinanceiroInfoComparer : IEqualityComparer<FinanceiroInfo>
    {
        public bool Equals(FinanceiroInfo x, FinanceiroInfo y)
        {
            return x.Id == y.Id;
        }

        /// <summary>
        /// Hashes the Id alone, as Equals compares, so hash-based lookups agree with it.
        /// </summary>
        public int GetHashCode(FinanceiroInfo obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
