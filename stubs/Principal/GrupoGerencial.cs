// Stand-in for PrincipalLibrary.GruposGerenciais.GrupoGerencial of the maker's Principal module: the name of a
// management group, read from its table Principal_GruposGerenciais (stubs/database/).
using System;
using System.Data;
using CoreLibrary;

namespace PrincipalLibrary.GruposGerenciais
{
    public static class GrupoGerencial
    {
        /// <summary>The group's name; empty when there is no such group.</summary>
        public static string ObterNome(Guid id)
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                cn.Open();
                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = "SELECT Nome FROM dbo.Principal_GruposGerenciais WHERE Id = @Id";
                    cm.Parameters.AddWithValue("@Id", id);
                    return Convert.ToString(cm.ExecuteScalar()) ?? string.Empty;
                }
            }
        }
    }
}
