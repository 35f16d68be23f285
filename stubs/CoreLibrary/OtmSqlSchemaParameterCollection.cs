// Stand-in for CoreLibrary.Connector.Core.OtmSqlSchemaParameterCollection of the maker's data-access library: the
// @parameters (name and value) that a procedure query of an OtmSqlConnector is sent with.
using System.Collections.Generic;

namespace CoreLibrary.Connector.Core
{
    public class OtmSqlSchemaParameterCollection : List<KeyValuePair<string, object>>
    {
        public void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }
    }
}
