// Stand-in for PrincipalLibrary.Contatos.Contato of the maker's Principal module: the name of a contact (person or
// company), read from its table Principal_Contatos (stubs/database/).
using System;
using System.Data;
using CoreLibrary;

namespace PrincipalLibrary.Contatos
{
    public class Contato
    {
        /// <summary>The contact's name (company name); empty when there is no such contact.</summary>
        public static string ObterNome(Guid id)
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                cn.Open();
                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = "SELECT NomeRazaoSocial FROM dbo.Principal_Contatos WHERE Id = @Id";
                    cm.Parameters.AddWithValue("@Id", id);
                    return Convert.ToString(cm.ExecuteScalar()) ?? string.Empty;
                }
            }
        }
    }
}
