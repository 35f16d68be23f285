// Stand-in for CoreLibrary.Connector of the maker's data-access library: the attributes that tie an attribute-driven
// business object (CoreLibrary.Business.OtmBusinessBase<T>) to its procedures and view, and OtmSqlConnector, the
// database an object works on. Written from how the library's classes use them.
using System;
using System.Collections.Generic;
using System.Data;
using Csla.Data;

namespace CoreLibrary.Connector
{
    /// <summary>The procedures that insert, read, update and delete the object (called with one @parameter per property).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProceduresAttribute : Attribute
    {
        public string Add { get; set; }
        public string Get { get; set; }
        public string Update { get; set; }
        public string Delete { get; set; }
    }

    /// <summary>The view that the object's lists select from.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ViewAttribute : Attribute
    {
        public ViewAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>The property that identifies the row (the @parameter of the Get and Delete procedures).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute { }

    /// <summary>A property that is no column: neither read nor sent to the procedures.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IgnoreAttribute : Attribute { }

    /// <summary>A column that is read (from the view or the Get procedure) but never sent to Add or Update.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class GetOnlyAttribute : Attribute { }

    /// <summary>How an output property is sent: None = not sent, only read back; InputOutput = sent and read back.</summary>
    public enum OutputParameterType
    {
        None,
        InputOutput
    }

    /// <summary>A property that the Add and Update procedures return in an OUT parameter of its name.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OutputParameterAttribute : Attribute
    {
        public OutputParameterAttribute(OutputParameterType tipo) { Tipo = tipo; }
        public OutputParameterType Tipo { get; private set; }
    }

    /// <summary>The database an attribute-driven object works on.</summary>
    [Serializable]
    public class OtmSqlConnector
    {
        public OtmSqlConnector(string connectionString) { ConnectionString = connectionString; }

        public string ConnectionString { get; private set; }

        public OtmSqlConnection CreateConnection() { return new OtmSqlConnection(ConnectionString); }

        /// <summary>The rows of the procedure, called with the parameters, each as a T whose properties take the columns of their names.</summary>
        public List<T> ProcedureQuery<T>(string procedureName, Core.OtmSqlSchemaParameterCollection parameters) where T : new()
        {
            var lista = new List<T>();
            using (var cn = CreateConnection())
            {
                cn.Open();
                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = procedureName;
                    foreach (var p in parameters) cm.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            var obj = new T();
                            Business.Mapeamento.Ler(obj, dr);
                            lista.Add(obj);
                        }
                    }
                }
            }
            return lista;
        }
    }
}
