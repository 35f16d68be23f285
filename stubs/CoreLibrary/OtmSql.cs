// Stand-in for the maker's CoreLibrary data access (CoreDatabase, OtmSqlConnection, OtmSqlCommand). SQL Server can't
// be had here: the commands run on MariaDB through MySqlConnector. Parameters are collected in a SqlParameterCollection,
// as the callers write them, and sent as MySqlParameters; the T-SQL text of the callers is sent as MariaDB reads it;
// errors come back as the SqlException that the callers catch.
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace CoreLibrary
{
    public static class CoreDatabase
    {
        private static string _principalConnections;

        /// <summary>
        /// The connection string of the Principal database: the value set here, else the environment variable
        /// FINANCEIRO_CONNECTIONSTRING, else the connection string "PrincipalConnections" of the config file.
        /// </summary>
        public static string PrincipalConnections
        {
            get
            {
                if (!string.IsNullOrEmpty(_principalConnections)) return _principalConnections;
                var value = Environment.GetEnvironmentVariable("FINANCEIRO_CONNECTIONSTRING");
                if (!string.IsNullOrEmpty(value)) return value;
                var setting = ConfigurationManager.ConnectionStrings["PrincipalConnections"];
                if (setting != null) return setting.ConnectionString;
                throw new ConfigurationErrorsException("A conexão PrincipalConnections não foi configurada.");
            }
            set { _principalConnections = value; }
        }

        /// <summary>The Principal database, for the attribute-driven objects (CoreLibrary.Business.OtmBusinessBase).</summary>
        public static Connector.OtmSqlConnector Principal
        {
            get { return new Connector.OtmSqlConnector(PrincipalConnections); }
        }
    }

    public class OtmSqlConnection : IDisposable
    {
        private readonly MySqlConnection _connection;
        private readonly string _connectionString;

        public OtmSqlConnection(string connectionString)
        {
            _connectionString = connectionString;
            _connection = new MySqlConnection(connectionString);
        }

        public string ConnectionString { get { return _connectionString; } }

        public DbConnection SqlConnection { get { return _connection; } }

        internal MySqlConnection Connection { get { return _connection; } }

        public void Open() { _connection.Open(); }

        public void Close() { _connection.Close(); }

        public OtmSqlCommand CreateCommand() { return new OtmSqlCommand(this); }

        public void Dispose() { _connection.Dispose(); }
    }

    public class OtmSqlCommand : IDisposable
    {
        private readonly OtmSqlConnection _connection;
        private readonly SqlCommand _holder = new SqlCommand();

        public OtmSqlCommand(OtmSqlConnection connection)
        {
            _connection = connection;
            CommandType = CommandType.Text;
        }

        public CommandType CommandType { get; set; }
        public string CommandText { get; set; }
        public int CommandTimeout { get; set; }

        /// <summary>The parameters as SQL Server's client takes them.</summary>
        public SqlParameterCollection Parameters { get { return _holder.Parameters; } }

        public IDataReader ExecuteReader()
        {
            return Run(c => c.ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            return Run(c => c.ExecuteNonQuery());
        }

        /// <summary>Loads the rows into the table; with acceptChanges false they stay marked as added.</summary>
        public int Fill(DataTable dataTable, bool acceptChanges)
        {
            var antes = dataTable.Rows.Count;
            Run(c =>
            {
                using (var reader = c.ExecuteReader())
                    dataTable.Load(reader, acceptChanges ? LoadOption.OverwriteChanges : LoadOption.Upsert);
                return 0;
            });
            return dataTable.Rows.Count - antes;
        }

        /// <summary>The first column of the first row; a count comes back as Int32, as SQL Server returns it.</summary>
        public object ExecuteScalar()
        {
            var result = Run(c => c.ExecuteScalar());
            if (result is long && Regex.IsMatch(CommandText, @"\bcount\s*\(", RegexOptions.IgnoreCase))
                return Convert.ToInt32(result);
            return result;
        }

        private T Run<T>(Func<MySqlCommand, T> execute)
        {
            using (var command = _connection.Connection.CreateCommand())
            {
                command.CommandType = CommandType;
                command.CommandText = CommandType == CommandType.Text ? TSql.ToMariaDb(CommandText) : CommandText;
                if (CommandTimeout > 0) command.CommandTimeout = CommandTimeout;
                foreach (SqlParameter p in Parameters) command.Parameters.Add(ToMySql(p));
                T result;
                try
                {
                    result = execute(command);
                }
                catch (MySqlException ex)
                {
                    throw SqlErrors.ToSqlException(ex);
                }
                foreach (MySqlParameter p in command.Parameters)
                    if (p.Direction != ParameterDirection.Input)
                        Parameters["@" + p.ParameterName].Value = p.Value ?? DBNull.Value;
                return result;
            }
        }

        private static MySqlParameter ToMySql(SqlParameter p)
        {
            var value = p.Value;
            var parameter = new MySqlParameter(p.ParameterName.Trim().TrimStart('@'), value == DBNull.Value ? null : value)
            {
                Direction = p.Direction
            };
            if (p.Direction != ParameterDirection.Input && p.SqlDbType == SqlDbType.Timestamp)
                parameter.MySqlDbType = MySqlDbType.Binary;
            return parameter;
        }

        public void Dispose() { _holder.Dispose(); }
    }

    /// <summary>Sends the callers' T-SQL as MariaDB reads it.</summary>
    internal static class TSql
    {
        private static readonly Regex NoLock = new Regex(@"\s*WITH\s*\(\s*NOLOCK\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"\bSELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s", RegexOptions.IgnoreCase);
        private static readonly Regex RowNumberStar = new Regex(@"(ROW_NUMBER\(\)\s*OVER\s*\((?:[^()]|\([^()]*\))*\)\s*AS\s+)Row\s*,\s*\*\s+FROM\s+([\w.]+)(\s+(?:AS\s+)?(?!WHERE\b|ORDER\b|GROUP\b)(\w+))?", RegexOptions.IgnoreCase);

        public static string ToMariaDb(string sql)
        {
            sql = NoLock.Replace(sql, string.Empty);
            sql = RowNumberStar.Replace(sql, m =>
            {
                var source = m.Groups[4].Success ? m.Groups[4].Value : m.Groups[2].Value;
                return m.Groups[1].Value + "Row, " + source + ".* FROM " + m.Groups[2].Value + m.Groups[3].Value;
            });
            Match top;
            while ((top = Top.Match(sql)).Success)
            {
                var end = EndOfSelect(sql, top.Index);
                sql = sql.Substring(0, end) + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
                sql = sql.Substring(0, top.Index) + "SELECT " + sql.Substring(top.Index + top.Length);
            }
            return sql;
        }

        /// <summary>Where the SELECT that starts at the index ends: its closing parenthesis or the end of the text.</summary>
        private static int EndOfSelect(string sql, int start)
        {
            var depth = 0;
            var quoted = false;
            for (var i = start; i < sql.Length; i++)
            {
                var c = sql[i];
                if (c == '\'') quoted = !quoted;
                else if (quoted) continue;
                else if (c == '(') depth++;
                else if (c == ')' && --depth < 0) return i;
            }
            return sql.TrimEnd().TrimEnd(';').Length;
        }
    }

    /// <summary>Builds the SqlException that SQL Server would raise for a MariaDB error.</summary>
    internal static class SqlErrors
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        public static SqlException ToSqlException(MySqlException ex)
        {
            // A procedure's SIGNAL is SQL Server's RAISERROR: number 50000.
            var number = ex.SqlState == "45000" ? 50000 : ex.Number;
            var errorCtor = typeof(SqlError).GetConstructors(Flags)
                .OrderByDescending(c => c.GetParameters().Length)
                .First(c => c.GetParameters().Length >= 8 && c.GetParameters()[0].ParameterType == typeof(int));
            var args = errorCtor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            args[0] = number;
            args[1] = (byte)1;
            args[2] = (byte)16;
            args[3] = "MariaDB";
            args[4] = ex.Message;
            args[5] = string.Empty;
            var error = (SqlError)errorCtor.Invoke(args);
            var errors = (SqlErrorCollection)typeof(SqlErrorCollection).GetConstructor(Flags, null, Type.EmptyTypes, null).Invoke(null);
            typeof(SqlErrorCollection).GetMethod("Add", Flags).Invoke(errors, new object[] { error });
            var create = typeof(SqlException).GetMethod("CreateException", Flags, null, new[] { typeof(SqlErrorCollection), typeof(string) }, null);
            var exception = (SqlException)create.Invoke(null, new object[] { errors, "10.0" });
            if (exception.Message == ex.Message) return exception;
            // Mono's SqlException adds its errors' texts to its own message, unless that is its placeholder text.
            var ctor = typeof(SqlException).GetConstructor(Flags, null, new[] { typeof(string), typeof(SqlErrorCollection), typeof(Exception), typeof(Guid) }, null);
            return (SqlException)ctor.Invoke(new object[] { "SQL Exception has occured.", errors, null, Guid.Empty });
        }
    }
}
