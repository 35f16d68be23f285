// Stand-in for Csla.BusinessListBase<T, C> (CSLA .NET 3.x): an editable list of child objects that keeps the removed
// ones in DeletedList until the list is saved, written from how the library's lists use it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Csla
{
    [Serializable]
    public abstract class BusinessListBase<T, C> : BindingList<C>, Core.ISavable
        where T : BusinessListBase<T, C>
        where C : Core.BusinessBase
    {
        private readonly List<C> _deletedList = new List<C>();

        protected List<C> DeletedList { get { return _deletedList; } }

        /// <summary>A removed child is marked deleted and kept in DeletedList, unless it was never saved.</summary>
        protected override void RemoveItem(int index)
        {
            var child = this[index];
            base.RemoveItem(index);
            child.Delete();
            if (!child.IsNew) _deletedList.Add(child);
        }

        [Browsable(false)]
        public virtual bool IsDirty { get { return _deletedList.Count > 0 || this.Any(c => c.IsDirty); } }

        [Browsable(false)]
        public virtual bool IsValid { get { return this.All(c => c.IsValid); } }

        [Browsable(false)]
        public virtual bool IsSavable { get { return IsDirty && IsValid; } }

        public virtual T Save()
        {
            if (!IsValid) throw new Validation.ValidationException("A lista contém itens inválidos.");
            return DataPortal.Update((T)this);
        }

        protected virtual void DataPortal_Update() { throw new NotSupportedException("Update"); }

        void Core.ISavable.SaveSelf() { DataPortal_Update(); }
    }
}
