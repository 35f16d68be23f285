// Stand-in for PrincipalLibrary.Historicos.HistoricoBusinessBase<T> of the maker's Principal module: the business base
// of the objects whose changes the Principal module keeps a history of.
using System;

namespace PrincipalLibrary.Historicos
{
    [Serializable]
    public abstract class HistoricoBusinessBase<T> : Csla.BusinessBase<T> where T : HistoricoBusinessBase<T>
    {
        /// <summary>Takes the fields as now stored in the database as the start of the next change. The Principal
        /// module writes its history of changes from this call; that history is kept outside this library.</summary>
        protected void StoreFields() { }

        /// <summary>Tells the history that the record was deleted (kept outside this library, as above).</summary>
        protected void NotifyDeleted() { }
    }
}
