// Stand-in for Csla.Data.SafeDataReader (CSLA .NET 3.x with the maker's GetSmartDate(name, bool, DateTimeKind)):
// reads columns by name, giving the type's empty value for NULL. Values are converted to the asked type, since
// MariaDB's column types are not always the ones SQL Server returned.
using System;
using System.Data;

namespace Csla.Data
{
    public class SafeDataReader : IDisposable
    {
        private readonly IDataReader _reader;

        public SafeDataReader(IDataReader dataReader)
        {
            _reader = dataReader;
        }

        public bool Read() { return _reader.Read(); }

        /// <summary>
        /// The indexer and GetValue return DBNull.Value for a NULL column in this stub, while
        /// CSLA's SafeDataReader returns null for both.
        /// </summary>
        public object this[string name] { get { return _reader[name]; } }

        public int FieldCount { get { return _reader.FieldCount; } }

        public string GetName(int i) { return _reader.GetName(i); }

        public object GetValue(int i) { return _reader.GetValue(i); }

        private object Value(string name)
        {
            var value = _reader[name];
            return value == DBNull.Value ? null : value;
        }

        public string GetString(string name)
        {
            var value = Value(name);
            return value == null ? string.Empty : Convert.ToString(value);
        }

        public Guid GetGuid(string name)
        {
            var value = Value(name);
            if (value == null) return Guid.Empty;
            if (value is Guid) return (Guid)value;
            var text = Convert.ToString(value);
            return text.Length == 0 ? Guid.Empty : new Guid(text);
        }

        public int GetInt32(string name)
        {
            var value = Value(name);
            return value == null ? 0 : Convert.ToInt32(value);
        }

        public long GetInt64(string name)
        {
            var value = Value(name);
            return value == null ? 0 : Convert.ToInt64(value);
        }

        public byte GetByte(string name)
        {
            var value = Value(name);
            return value == null ? (byte)0 : Convert.ToByte(value);
        }

        public decimal GetDecimal(string name)
        {
            var value = Value(name);
            return value == null ? 0m : Convert.ToDecimal(value);
        }

        public double GetDouble(string name)
        {
            var value = Value(name);
            return value == null ? 0d : Convert.ToDouble(value);
        }

        public bool GetBoolean(string name)
        {
            var value = Value(name);
            return value != null && Convert.ToBoolean(value);
        }

        public DateTime GetDateTime(string name)
        {
            var value = Value(name);
            return value == null ? DateTime.MinValue : Convert.ToDateTime(value);
        }

        public SmartDate GetSmartDate(string name, bool minIsEmpty)
        {
            var value = Value(name);
            return value == null ? new SmartDate(minIsEmpty) : new SmartDate(Convert.ToDateTime(value), minIsEmpty);
        }

        public SmartDate GetSmartDate(string name, bool minIsEmpty, DateTimeKind kind)
        {
            var value = Value(name);
            return value == null
                ? new SmartDate(minIsEmpty)
                : new SmartDate(DateTime.SpecifyKind(Convert.ToDateTime(value), kind), minIsEmpty);
        }

        public void Close() { _reader.Close(); }

        public void Dispose() { _reader.Dispose(); }
    }
}
