// Stand-in for Csla.SmartDate (CSLA .NET 3.x): a date that may be empty, with its text form and database value,
// written from how the library's classes use it.
using System;

namespace Csla
{
    [Serializable]
    public struct SmartDate : IComparable
    {
        private DateTime _date;
        private bool _emptyIsMax;

        public SmartDate(bool emptyIsMin)
        {
            _emptyIsMax = !emptyIsMin;
            _date = emptyIsMin ? DateTime.MinValue : DateTime.MaxValue;
        }

        public SmartDate(DateTime value) : this(value, true) { }

        public SmartDate(DateTime value, bool emptyIsMin)
        {
            _emptyIsMax = !emptyIsMin;
            _date = value;
        }

        public bool EmptyIsMin { get { return !_emptyIsMax; } }

        private DateTime EmptyDate { get { return _emptyIsMax ? DateTime.MaxValue : DateTime.MinValue; } }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public bool IsEmpty { get { return Date == EmptyDate; } }

        /// <summary>The short date (and the time, when it has one); empty for an empty date.</summary>
        public string Text
        {
            get
            {
                if (IsEmpty) return string.Empty;
                return Date.TimeOfDay == TimeSpan.Zero ? Date.ToShortDateString() : Date.ToString();
            }
            set
            {
                    _date = string.IsNullOrWhiteSpace(value) ? EmptyDate : DateTime.Parse(value);
            }
        }

        /// <summary>DBNull for an empty date, else the date.</summary>
        public object DBValue
        {
            get { return IsEmpty ? (object)DBNull.Value : Date; }
        }

        public override string ToString() { return Text; }

        /// <summary>The date in the format; empty for an empty date.</summary>
        public string ToString(string format) { return IsEmpty ? string.Empty : Date.ToString(format); }

        public override bool Equals(object obj)
        {
            if (obj is SmartDate) return Date == ((SmartDate)obj).Date;
            if (obj is DateTime) return Date == (DateTime)obj;
            if (obj is string) return Text == (string)obj;
            return obj == null && IsEmpty;
        }

        public override int GetHashCode() { return Date.GetHashCode(); }

        public static bool operator ==(SmartDate date, DateTime value) { return date.Date == value; }

        public static bool operator !=(SmartDate date, DateTime value) { return date.Date != value; }

        public int CompareTo(object obj)
        {
            if (obj is SmartDate) return Date.CompareTo(((SmartDate)obj).Date);
            return Date.CompareTo(obj);
        }
    }
}
