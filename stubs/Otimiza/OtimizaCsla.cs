// Stand-in for the maker's OtimizaCsla (also called TalberiaCsla): the filter text helpers, the search-filter
// interface, the attributes that the library's classes use and the kinds of change of the history log.
using System;
using System.Globalization;

namespace OtimizaCsla
{
    /// <summary>Makes user text safe inside a quoted SQL literal of a filter.</summary>
    public static class FilterParser
    {
        public static string Parse(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// string.Format with each argument made safe by Parse; dates are written as ISO 8601 and numbers with a point,
        /// as the database reads them whatever the user's culture.
        /// </summary>
        public static string Format(string format, params object[] args)
        {
            var parsed = new object[args.Length];
            for (var i = 0; i < args.Length; i++)
            {
                var texto = args[i] is DateTime ? ((DateTime)args[i]).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)
                    : Convert.ToString(args[i], CultureInfo.InvariantCulture);
                parsed[i] = Parse(texto);
            }
            return string.Format(format, parsed);
        }
    }

    /// <summary>A search form that builds the WHERE text of a list.</summary>
    public interface ISearchBase
    {
        string Filter { get; }
        string GetFilter();
    }

    /// <summary>Marks a property whose change raises no notification of its own.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NotNotifyPropertyChangeAttribute : Attribute { }
}

namespace OtimizaCsla.HistoryLogging
{
    /// <summary>The kind of change that an entry of an object's history records.</summary>
    public enum OperationTypes
    {
        Update,
        Edit
    }
}
