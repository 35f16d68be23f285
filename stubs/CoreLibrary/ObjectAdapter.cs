// Stand-in for CoreLibrary.Serialization.ObjectAdapter of the maker's data-access library: fills a DataSet table from
// a list of objects (one column per public readable property, one row per object), as the reports take their data.
using System;
using System.Collections;
using System.Data;
using System.Linq;

namespace CoreLibrary.Serialization
{
    public class ObjectAdapter
    {
        public void Fill(DataSet dataSet, string tableName, IList list)
        {
            var type = list.GetType().IsGenericType ? list.GetType().GetGenericArguments()[0] : typeof(object);
            var properties = type.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList();
            var table = dataSet.Tables.Contains(tableName) ? dataSet.Tables[tableName] : dataSet.Tables.Add(tableName);
            foreach (var p in properties)
                if (!table.Columns.Contains(p.Name))
                    table.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            foreach (var item in list)
            {
                var row = table.NewRow();
                foreach (var p in properties) row[p.Name] = p.GetValue(item, null) ?? DBNull.Value;
                table.Rows.Add(row);
            }
        }
    }
}
