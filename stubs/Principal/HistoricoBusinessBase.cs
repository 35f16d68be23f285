// Stand-in for PrincipalLibrary.Historicos.HistoricoBusinessBase<T> of the maker's Principal module: the business base
// of the objects whose changes the Principal module keeps a history of.
using System;

namespace PrincipalLibrary.Historicos
{
    [Serializable]
    public abstract class HistoricoBusinessBase<T> : Csla.BusinessBase<T> where T : HistoricoBusinessBase<T>
    {
    }
}
