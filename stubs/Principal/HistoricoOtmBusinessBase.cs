// Stand-in for PrincipalLibrary.Historicos.HistoricoOtmBusinessBase<T> of the maker's Principal module: the
// attribute-driven business base (CoreLibrary.Business.OtmBusinessBase<T>) of the objects whose changes the Principal
// module keeps a history of.
using System;

namespace PrincipalLibrary.Historicos
{
    [Serializable]
    public abstract class HistoricoOtmBusinessBase<T> : CoreLibrary.Business.OtmBusinessBase<T> where T : HistoricoOtmBusinessBase<T>
    {
    }
}
