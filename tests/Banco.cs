using System;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using Csla;
using MySqlConnector;

namespace FinanceiroLibrary.Tests
{
    /// <summary>
    /// Points the connection setting at the test database (FINANCEIRO_CONNECTIONSTRING, or the `financeiro` user of
    /// this machine's MariaDB that database/load.sh creates), works in Brazilian Portuguese and signs in a user
    /// holding the roles the jobs need.
    /// </summary>
    public abstract class Banco
    {
        /// <summary>
        /// These are fixed ids the tests expect to find in the loaded database. The client asserts
        /// rely on ContatoId being "Cliente Exemplo S/A".
        /// </summary>
        public static readonly Guid GrupoId = new Guid("6f1c1a3e-0d55-4c6e-9a51-3f1f0d0a0001");
        public static readonly Guid UnidadeId = new Guid("6f1c1a3e-0d55-4c6e-9a51-3f1f0d0a0002");
        public static readonly Guid ContatoId = new Guid("6f1c1a3e-0d55-4c6e-9a51-3f1f0d0a0003");

        public static readonly string Conexao = Environment.GetEnvironmentVariable("FINANCEIRO_CONNECTIONSTRING")
            ?? "Server=localhost;Database=dbo;User ID=financeiro;Password=financeiro";

        protected Banco(params string[] papeis)
        {
            CoreLibrary.CoreDatabase.PrincipalConnections = Conexao;
            // Tests compare text such as "R$ 200,00" and "10/04/2026", which only match under
            // pt-BR formatting.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            ApplicationContext.User = new GenericPrincipal(new GenericIdentity("teste"), papeis);
        }

        /// <summary>Runs SQL of the test's own (its data), outside the library.</summary>
        public static object Sql(string sql, params object[] valores)
        {
            using (var cn = new MySqlConnection(Conexao))
            using (var cm = cn.CreateCommand())
            {
                cn.Open();
                cm.CommandText = sql;
                // Parameters are named @p0, @p1… by position, so the SQL must use those names. One
                // value may be referenced more than once.
                for (var i = 0; i < valores.Length; i++) cm.Parameters.AddWithValue("@p" + i, valores[i]);
                // Gives the first column of the first row. COUNT(*) comes back as a long, so
                // callers compare with 1L.
                return cm.ExecuteScalar();
            }
        }

        public static string Unico(string prefixo)
        {
            // Ten hex characters of a new Guid keep names apart from rows that earlier runs left
            // in the database.
            return prefixo + Guid.NewGuid().ToString("N").Substring(0, 10);
        }
    }
}
