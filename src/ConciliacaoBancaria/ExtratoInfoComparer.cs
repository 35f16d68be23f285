/*
 * Equates statement items by TransacaoId alone and hashes that same field, so a clone and its
 * source, which share one id, compare as equal.
 */
using System.Collections.Generic;

using CoreLibrary;
using CoreLibrary.Business;

using System.Windows.Forms;
using FinanceiroLibrary.Lancamentos;

namespace FinanceiroLibrary.ConciliacaoBancaria
{
    public class ExtratoInfoComparer : IEqualityComparer<ExtratoInfo>
    {
        public bool Equals(ExtratoInfo x, ExtratoInfo y)
        {
            return x.TransacaoId == y.TransacaoId;
        }

        public int GetHashCode(ExtratoInfo obj)
        { 
            return obj.TransacaoId.GetHashCode();
        }
    }
}
