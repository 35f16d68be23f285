// Stand-in for CoreLibrary.Database of the maker's data-access library: the older name of the Principal database's
// connection string, which the service lists open their connections with. It is CoreDatabase.PrincipalConnections.
namespace CoreLibrary
{
    public static class Database
    {
        public static string PrincipalConnection { get { return CoreDatabase.PrincipalConnections; } }
    }
}
