// Stand-in for the CSLA .NET 3.x business bases as the maker built them (Csla.Core.BusinessBase, Csla.BusinessBase<T>,
// with the maker's HasData / ReadData / AttributesHaveChanged), written from how the library's classes call them.
using System;
using System.ComponentModel;
using Csla.Validation;

namespace Csla.Core
{
    /// <summary>What the data portal saves: a business object or an editable list.</summary>
    internal interface ISavable
    {
        void SaveSelf();
    }

    [Serializable]
    public abstract class BusinessBase : INotifyPropertyChanged, ISavable
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private ValidationRules _validationRules;
        private bool _isNew = true;
        private bool _isDirty = true;
        private bool _isDeleted;
        private bool _isChild;
        private bool _hasData;

        protected BusinessBase()
        {
            // Business rules are added again for each new instance here, whereas CSLA runs
            // AddBusinessRules once per type and shares those rules among the type's instances.
            AddInstanceBusinessRules();
            AddBusinessRules();
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual object GetIdValue() { return null; }

        protected virtual void AddBusinessRules() { }

        protected virtual void AddInstanceBusinessRules() { }

        protected ValidationRules ValidationRules
        {
            get { return _validationRules ?? (_validationRules = new ValidationRules(this)); }
        }

        [Browsable(false)]
        public virtual BrokenRulesCollection BrokenRulesCollection { get { return ValidationRules.GetBrokenRules(); } }

        [Browsable(false)]
        public virtual bool IsValid { get { return ValidationRules.IsValid; } }
        [Browsable(false)]
        public virtual bool IsDirty { get { return _isDirty; } }
        [Browsable(false)]
        public bool IsNew { get { return _isNew; } }
        [Browsable(false)]
        public bool IsDeleted { get { return _isDeleted; } }
        [Browsable(false)]
        public bool IsChild { get { return _isChild; } }
        [Browsable(false)]
        public virtual bool IsSavable { get { return IsDirty && IsValid; } }

        /// <summary>True once a fetch found the row it asked for (see ReadData).</summary>
        [Browsable(false)]
        public bool HasData { get { return _hasData; } }

        /// <summary>Moves the reader to its first row; tells (and remembers in HasData) whether there was one.</summary>
        protected bool ReadData(Csla.Data.SafeDataReader dr)
        {
            _hasData = dr.Read();
            return _hasData;
        }

        protected void PropertyHasChanged(string propertyName)
        {
            ValidationRules.CheckRules(propertyName);
            MarkDirty(true);
            OnPropertyChanged(propertyName);
        }

        /// <summary>Fields were changed directly: rules run again and the object is dirty.</summary>
        protected void AttributesHaveChanged()
        {
            ValidationRules.CheckRules();
            MarkDirty(true);
            OnPropertyChanged(string.Empty);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = _propertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void MarkNew()
        {
            _isNew = true;
            _isDeleted = false;
            MarkDirty();
        }

        protected void MarkOld()
        {
            _isNew = false;
            MarkClean();
        }

        protected void MarkDeleted()
        {
            _isDeleted = true;
            MarkDirty();
        }

        protected void MarkDirty() { MarkDirty(false); }

        protected void MarkDirty(bool suppressEvent)
        {
            _isDirty = true;
            if (!suppressEvent) OnPropertyChanged(string.Empty);
        }

        protected void MarkClean() { _isDirty = false; }

        protected void MarkAsChild() { _isChild = true; }

        public virtual void Delete()
        {
            MarkDeleted();
        }

        /// <summary>
        /// BeginEdit and ApplyEdit do nothing in this stub, while in CSLA they take and then accept
        /// an n-level undo snapshot of the object's fields.
        /// </summary>
        public void BeginEdit() { }

        public void ApplyEdit() { }

        #region Data access hooks called by the DataPortal

        protected virtual void DataPortal_Create() { ValidationRules.CheckRules(); }
        protected virtual void DataPortal_Insert() { throw new NotSupportedException("Insert"); }
        protected virtual void DataPortal_Update() { throw new NotSupportedException("Update"); }
        protected virtual void DataPortal_DeleteSelf() { throw new NotSupportedException("DeleteSelf"); }

        /// <summary>Runs the insert, update or delete that the object's state asks for, then marks it saved.</summary>
        void ISavable.SaveSelf()
        {
            if (IsDeleted)
            {
                if (!IsNew) DataPortal_DeleteSelf();
                MarkNew();
            }
            else if (IsNew)
            {
                DataPortal_Insert();
                MarkOld();
            }
            else
            {
                DataPortal_Update();
                MarkOld();
            }
        }

        /// <summary>A copy of the object, with its rules bound to the copy.</summary>
        protected object CloneObject()
        {
            // MemberwiseClone gives a shallow copy, so reference fields such as child lists are
            // shared with the original, whereas CSLA clones by serializing the whole object graph.
            var copy = (BusinessBase)MemberwiseClone();
            copy._propertyChanged = null;
            copy._validationRules = null;
            copy.AddInstanceBusinessRules();
            copy.AddBusinessRules();
            copy.ValidationRules.CheckRules();
            return copy;
        }

        internal void MarkFetched() { MarkOld(); }
        internal void MarkCreated() { MarkNew(); }

        #endregion
    }
}

namespace Csla
{
    [Serializable]
    public abstract class BusinessBase<T> : Core.BusinessBase where T : BusinessBase<T>
    {
        /// <summary>Saves the object through the data portal and returns it.</summary>
        public virtual T Save()
        {
            if (IsChild) throw new NotSupportedException("Um objeto filho não pode ser salvo diretamente.");
            if (!IsValid && !IsDeleted) throw new ValidationException("O objeto não é válido para ser salvo: " + BrokenRulesCollection);
            if (!IsDirty) return (T)this;
            return DataPortal.Update((T)this);
        }

        public virtual T Clone()
        {
            return (T)CloneObject();
        }

        public override bool Equals(object obj)
        {
            var other = obj as T;
            var id = GetIdValue();
            if (other == null || id == null) return ReferenceEquals(this, obj);
            return id.Equals(other.GetIdValue());
        }

        public override int GetHashCode()
        {
            var id = GetIdValue();
            return id == null ? base.GetHashCode() : id.GetHashCode();
        }

        public override string ToString()
        {
            var id = GetIdValue();
            return id == null ? base.ToString() : id.ToString();
        }
    }
}
