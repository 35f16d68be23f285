using System.Collections.Generic;

using CoreLibrary;
using CoreLibrary.Business;
using CoreLibrary.DataAccess;

using System.Windows.Forms;
using FinanceiroLibrary.Lancamentos;
using Otimiza.Validation;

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
