// Stand-in for the CSLA .NET 3.x read-only bases (ReadOnlyBase, ReadOnlyListBase, NameValueListBase, CommandBase,
// SortedBindingList, IReportTotalRowCount), written from how the library's classes call them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Csla.Core
{
    public interface IReportTotalRowCount
    {
        int TotalRowCount { get; }
    }
}

namespace Csla
{
    [Serializable]
    public abstract class ReadOnlyBase<T> where T : ReadOnlyBase<T>
    {
        private bool _hasData;

        protected abstract object GetIdValue();

        /// <summary>True once a fetch found the row it asked for (see ReadData).</summary>
        public bool HasData { get { return _hasData; } }

        /// <summary>Moves the reader to its first row; tells (and remembers in HasData) whether there was one.</summary>
        protected bool ReadData(Data.SafeDataReader dr)
        {
            _hasData = dr.Read();
            return _hasData;
        }

        public override bool Equals(object obj)
        {
            var other = obj as T;
            return other != null ? Equals(GetIdValue(), other.GetIdValue()) : false;
        }

        public override int GetHashCode()
        {
            var id = GetIdValue();
            return id == null ? 0 : id.GetHashCode();
        }

        public override string ToString()
        {
            var id = GetIdValue();
            return id == null ? base.ToString() : id.ToString();
        }
    }

    /// <summary>A bindable list that refuses changes from outside while IsReadOnly is set.</summary>
    [Serializable]
    public abstract class ReadOnlyBindingList<C> : BindingList<C>
    {
        private bool _isReadOnly = true;

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            protected set { _isReadOnly = value; }
        }

        protected override void InsertItem(int index, C item)
        {
            if (_isReadOnly) throw new NotSupportedException("A lista é somente leitura.");
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            if (_isReadOnly) throw new NotSupportedException("A lista é somente leitura.");
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, C item)
        {
            if (_isReadOnly) throw new NotSupportedException("A lista é somente leitura.");
            base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            if (_isReadOnly) throw new NotSupportedException("A lista é somente leitura.");
            base.ClearItems();
        }
    }

    [Serializable]
    public abstract class ReadOnlyListBase<T, C> : ReadOnlyBindingList<C> where T : ReadOnlyListBase<T, C>
    {
    }

    [Serializable]
    public abstract class NameValueListBase<K, V> : ReadOnlyBindingList<NameValueListBase<K, V>.NameValuePair>
    {
        [Serializable]
        public class NameValuePair
        {
            private readonly K _key;
            private readonly V _value;

            public NameValuePair(K key, V value)
            {
                _key = key;
                _value = value;
            }

            public K Key { get { return _key; } }
            public V Value { get { return _value; } }

            public override string ToString()
            {
                return Convert.ToString(_value);
            }
        }

        /// <summary>The value of the first pair with the key, or the type's default.</summary>
        public V Value(K key)
        {
            var item = GetItemByKey(key);
            return item == null ? default(V) : item.Value;
        }

        public bool ContainsKey(K key) { return GetItemByKey(key) != null; }

        public bool ContainsValue(V value) { return this.Any(i => EqualityComparer<V>.Default.Equals(i.Value, value)); }

        public NameValuePair GetItemByKey(K key)
        {
            return this.FirstOrDefault(i => EqualityComparer<K>.Default.Equals(i.Key, key));
        }
    }

    [Serializable]
    public abstract class CommandBase
    {
        protected virtual void DataPortal_Execute() { throw new NotSupportedException("Execute"); }

        internal void Execute() { DataPortal_Execute(); }
    }

    /// <summary>A bindable copy of a list, for the callers that sort it.</summary>
    public class SortedBindingList<T> : BindingList<T>
    {
        public SortedBindingList(IList<T> list) : base(new List<T>(list)) { }
    }
}
