// Stand-in for CoreLibrary.Business of the maker's data-access library: the attribute-driven bases OtmBusinessBase<T>
// and OtmReadOnlyBase<T>, the rule attributes (ValueRequired, StringMaxLength) and CheckDatabaseRulesEventArgs.
// The work is done from the attributes of CoreLibrary.Connector: each property that is not [Ignore] is a column of the
// [View] and of the Get procedure's result, and (unless [GetOnly]) an @parameter of the Add and Update procedures;
// [PrimaryKey] is the @parameter of Get and Delete; [OutputParameter] comes back from Add and Update. Written from how
// the library's classes use them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using CoreLibrary.Connector;
using Csla;
using Csla.Data;
using Csla.Validation;
using OtimizaCoreSF;
using OtimizaCsla;

namespace CoreLibrary.Business
{
    /// <summary>The property must be filled (a text not blank, a Guid not empty, a date given).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValueRequiredAttribute : Attribute { }

    /// <summary>The text property may have at most this many characters.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class StringMaxLengthAttribute : Attribute
    {
        public StringMaxLengthAttribute(int maxLength) { MaxLength = maxLength; }
        public int MaxLength { get; private set; }
    }

    /// <summary>The database error of a save, for the object's CheckDataBaseRules.</summary>
    public class CheckDatabaseRulesEventArgs : EventArgs
    {
        public CheckDatabaseRulesEventArgs(SqlException exception) { Exception = exception; }
        public SqlException Exception { get; private set; }
    }

    /// <summary>An editable object whose data access comes from its attributes.</summary>
    [Serializable]
    public abstract class OtmBusinessBase<T> : Csla.Core.BusinessBase where T : OtmBusinessBase<T>
    {
        [NonSerialized]
        private bool _carregando;
        private OtmSqlConnector _connector;

        protected OtmBusinessBase()
        {
            foreach (var p in Mapeamento.Colunas(GetType()))
            {
                if (p.IsDefined(typeof(ValueRequiredAttribute), true)) ValidationRules.AddRule(ValorRequerido, p.Name);
                var max = (StringMaxLengthAttribute)Attribute.GetCustomAttribute(p, typeof(StringMaxLengthAttribute));
                if (max != null) ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs(p.Name, max.MaxLength));
            }
        }

        /// <summary>The database of the class.</summary>
        public virtual OtmSqlConnector GetConnector() { return CoreDatabase.Principal; }

        /// <summary>The database of this object: the one it was read from, else the class's.</summary>
        protected OtmSqlConnector Connector { get { return _connector ?? GetConnector(); } }

        #region SetValue

        protected void SetValue<V>(V value, ref V field, string propertyName)
        {
            if (EqualityComparer<V>.Default.Equals(field, value)) return;
            field = value;
            Alterado(propertyName);
        }

        protected void SetValue(string value, ref string field, bool trim, string propertyName)
        {
            if (value == null) value = string.Empty;
            if (trim) value = value.Trim();
            SetValue(value, ref field, propertyName);
        }

        protected void SetValue(DateTime value, ref SmartDate field, string propertyName)
        {
            if (field.Date == value) return;
            field = new SmartDate(value, field.EmptyIsMin);
            Alterado(propertyName);
        }

        protected void SetValue(string value, ref SmartDate field, string propertyName)
        {
            if (field.Text == (value ?? string.Empty)) return;
            field.Text = value;
            Alterado(propertyName);
        }

        /// <summary>A changed property: rules run, the object is dirty and, unless [NotNotifyPropertyChange], it notifies.</summary>
        private void Alterado(string propertyName)
        {
            if (_carregando) return;
            ValidationRules.CheckRules(propertyName);
            MarkDirty(true);
            var p = Mapeamento.Propriedade(GetType(), propertyName);
            if (p == null || !p.IsDefined(typeof(NotNotifyPropertyChangeAttribute), true)) OnPropertyChanged(propertyName);
        }

        private static bool ValorRequerido(object target, RuleArgs e)
        {
            var valor = Mapeamento.Propriedade(target.GetType(), e.PropertyName).GetValue(target, null);
            var preenchido = valor is string ? ((string)valor).Trim().Length > 0
                : valor is Guid ? (Guid)valor != Guid.Empty
                : valor is DateTime ? (DateTime)valor != DateTime.MinValue
                : valor != null;
            if (!preenchido) e.Description = string.Format("{0} é obrigatório.", e.PropertyName);
            return preenchido;
        }

        #endregion

        #region Factory methods

        private static T NovaInstancia()
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }

        public static T New()
        {
            return DataPortal.Create<T>();
        }

        /// <summary>Reads the object through the Get procedure; HasData tells whether it was found.</summary>
        public static T Get(Guid id)
        {
            return Get(id, null);
        }

        private static T Get(Guid id, OtmSqlConnector connector)
        {
            var obj = NovaInstancia();
            obj._connector = connector;
            using (var cn = obj.Connector.CreateConnection())
            {
                cn.Open();
                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = Mapeamento.Procedimentos(typeof(T)).Get;
                    cm.Parameters.AddWithValue("@" + Mapeamento.ChavePrimaria(typeof(T)).Name, id);
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        if (obj.ReadData(dr)) obj.Carregar(dr);
                    }
                }
            }
            obj.MarkOld();
            obj.ValidationRules.CheckRules();
            return obj;
        }

        /// <summary>The object of the reader's current row (a list's item), saved later to the same database.</summary>
        public static T Get(string connectionString, SafeDataReader dr)
        {
            var obj = NovaInstancia();
            obj._connector = new OtmSqlConnector(connectionString);
            obj.Carregar(dr);
            obj.MarkOld();
            obj.ValidationRules.CheckRules();
            return obj;
        }

        /// <summary>
        /// The objects of the view's rows that meet the condition, whose ? marks take the values in order. As children
        /// (comoFilho) they belong to a parent that saves them and refuse to be saved alone.
        /// </summary>
        public static List<T> Select(bool comoFilho, string where, params object[] valores)
        {
            var connector = NovaInstancia().Connector;
            return Mapeamento.Selecionar(connector, typeof(T), where, valores, dr =>
            {
                var obj = Get(connector.ConnectionString, dr);
                if (comoFilho) obj.MarkAsChild();
                return obj;
            });
        }

        private void Carregar(SafeDataReader dr)
        {
            _carregando = true;
            try
            {
                Mapeamento.Ler(this, dr);
            }
            finally
            {
                _carregando = false;
            }
        }

        #endregion

        #region Save

        /// <summary>Runs the Add, Update or Delete procedure that the object's state asks for; returns the rows affected.</summary>
        public virtual int Save()
        {
            if (IsChild) throw new NotSupportedException("Um objeto filho não pode ser salvo diretamente.");
            var procedimentos = Mapeamento.Procedimentos(typeof(T));
            if (IsDeleted)
            {
                var excluidas = IsNew ? 0 : Executar(procedimentos.Delete, true, null);
                MarkNew();
                return excluidas;
            }
            if (!IsValid) throw new ValidationException(string.Format(MensagemErroSF.ObjetoNaoValido, BrokenRulesCollection));
            if (!IsDirty) return 0;
            var linhas = Executar(IsNew ? procedimentos.Add : procedimentos.Update, false, null);
            MarkOld();
            return linhas;
        }

        /// <summary>Deletes the object at once on the connection (as an editable list does with its removed items).</summary>
        public void Delete(OtmSqlConnection cn)
        {
            if (IsNew) return;
            Executar(Mapeamento.Procedimentos(typeof(T)).Delete, true, cn);
            MarkNew();
        }

        private int Executar(string procedimento, bool somenteChave, OtmSqlConnection conexao)
        {
            var cn = conexao ?? Connector.CreateConnection();
            try
            {
                if (conexao == null) cn.Open();
                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = procedimento;
                    var chave = Mapeamento.ChavePrimaria(GetType()).Name;
                    var saidas = new List<PropertyInfo>();
                    foreach (var p in Mapeamento.Colunas(GetType()))
                    {
                        if (somenteChave ? p.Name != chave : p.IsDefined(typeof(GetOnlyAttribute), true)) continue;
                        var saida = (OutputParameterAttribute)Attribute.GetCustomAttribute(p, typeof(OutputParameterAttribute));
                        var somenteSaida = !somenteChave && saida != null && saida.Tipo == OutputParameterType.None;
                        var parametro = cm.Parameters.AddWithValue("@" + p.Name,
                            somenteSaida ? DBNull.Value : Mapeamento.ValorParametro(p.GetValue(this, null), p.Name == chave));
                        if (somenteChave || saida == null) continue;
                        parametro.Direction = somenteSaida ? ParameterDirection.Output : ParameterDirection.InputOutput;
                        saidas.Add(p);
                    }
                    int linhas;
                    try
                    {
                        linhas = cm.ExecuteNonQuery();
                    }
                    catch (SqlException ex)
                    {
                        CheckDataBaseRules(new CheckDatabaseRulesEventArgs(ex));
                        throw;
                    }
                    _carregando = true;
                    try
                    {
                        foreach (var p in saidas)
                        {
                            var valor = cm.Parameters["@" + p.Name].Value;
                            if (valor != null && valor != DBNull.Value) p.SetValue(this, Mapeamento.Converter(valor, p.PropertyType), null);
                        }
                    }
                    finally
                    {
                        _carregando = false;
                    }
                    return linhas;
                }
            }
            finally
            {
                if (conexao == null) cn.Dispose();
            }
        }

        /// <summary>Turns a database error into the user's message: a procedure's raised error (50000) is a rule.</summary>
        protected virtual void CheckDataBaseRules(CheckDatabaseRulesEventArgs e)
        {
            if (e.Exception.Number == 50000) throw new DatabaseValidationException(e.Exception.Message);
        }

        #endregion

        #region Try methods

        public static Mensagem TryNew(out T businessObject)
        {
            return TryNew(out businessObject, null);
        }

        /// <summary>A new object that will be saved to the connector's database (null: the class's).</summary>
        public static Mensagem TryNew(out T businessObject, OtmSqlConnector connector)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = New();
                businessObject._connector = connector;
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static Mensagem TryGet(Guid id, out T businessObject)
        {
            return TryGet(id, out businessObject, true, null);
        }

        public static Mensagem TryGet(Guid id, out T businessObject, bool verificarHasData)
        {
            return TryGet(id, out businessObject, verificarHasData, null);
        }

        /// <summary>Reads the object from the connector's database (null: the class's); not found is a failure when verificarHasData.</summary>
        public static Mensagem TryGet(Guid id, out T businessObject, bool verificarHasData, OtmSqlConnector connector)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(id, connector);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }
            if (verificarHasData && !businessObject.HasData)
                mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, typeof(T).Name));
            return mensagem;
        }

        public static Mensagem TrySelect(out List<T> list, string where, params object[] valores)
        {
            var mensagem = new Mensagem();
            list = null;
            try
            {
                list = Select(false, where, valores);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static Mensagem TrySave(ref T businessObject)
        {
            if (businessObject == null) return new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, "businessObject"));
            return businessObject.TrySave();
        }

        /// <summary>Saves the object; an invalid one is not saved and the answer lists its broken rules.</summary>
        public Mensagem TrySave()
        {
            var mensagem = new Mensagem();
            if (!IsDeleted && !IsValid) return new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, BrokenRulesCollection));
            try
            {
                Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        #endregion
    }

    /// <summary>A read-only object read from its [View].</summary>
    [Serializable]
    public abstract class OtmReadOnlyBase<T> : ReadOnlyBase<T> where T : OtmReadOnlyBase<T>
    {
        public virtual OtmSqlConnector GetConnector() { return CoreDatabase.Principal; }

        /// <summary>The objects of the view's rows that meet the condition, whose ? marks take the values in order.</summary>
        public static List<T> Select(string where, params object[] valores)
        {
            var connector = ((T)Activator.CreateInstance(typeof(T), true)).GetConnector();
            return Mapeamento.Selecionar(connector, typeof(T), where, valores, dr =>
            {
                var obj = (T)Activator.CreateInstance(typeof(T), true);
                Mapeamento.Ler(obj, dr);
                return obj;
            });
        }

        public static Mensagem TrySelect(out List<T> list, string where, params object[] valores)
        {
            var mensagem = new Mensagem();
            list = null;
            try
            {
                list = Select(where, valores);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }
    }

    /// <summary>Reads the attributes: which properties are columns, and moves values between them and the database.</summary>
    internal static class Mapeamento
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static PropertyInfo Propriedade(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, Flags | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        /// <summary>The properties of the class's own code that are columns: readable, writable and not [Ignore].</summary>
        public static List<PropertyInfo> Colunas(Type type)
        {
            var colunas = new List<PropertyInfo>();
            for (var t = type; t != null && t.Assembly != typeof(Mapeamento).Assembly; t = t.BaseType)
                colunas.AddRange(t.GetProperties(Flags | BindingFlags.DeclaredOnly).Where(p => p.CanRead && p.CanWrite
                    && p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(IgnoreAttribute), true)
                    && colunas.All(c => c.Name != p.Name)));
            return colunas;
        }

        public static PropertyInfo ChavePrimaria(Type type)
        {
            var chave = Colunas(type).FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute), true));
            if (chave == null) throw new InvalidOperationException("A classe " + type.Name + " não tem [PrimaryKey].");
            return chave;
        }

        public static ProceduresAttribute Procedimentos(Type type)
        {
            var procedimentos = (ProceduresAttribute)Attribute.GetCustomAttribute(type, typeof(ProceduresAttribute), true);
            if (procedimentos == null) throw new InvalidOperationException("A classe " + type.Name + " não tem [Procedures].");
            return procedimentos;
        }

        /// <summary>Sets each column of the row that the object has as a property (NULL leaves the property as it is).</summary>
        public static void Ler(object obj, SafeDataReader dr)
        {
            var colunas = Colunas(obj.GetType()).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < dr.FieldCount; i++)
            {
                PropertyInfo p;
                var valor = dr.GetValue(i);
                if (valor == DBNull.Value || !colunas.TryGetValue(dr.GetName(i), out p)) continue;
                p.SetValue(obj, Converter(valor, p.PropertyType), null);
            }
        }

        public static object Converter(object valor, Type tipo)
        {
            var t = Nullable.GetUnderlyingType(tipo) ?? tipo;
            if (t.IsInstanceOfType(valor)) return valor;
            if (t == typeof(Guid)) return new Guid(Convert.ToString(valor));
            if (t.IsEnum) return Enum.ToObject(t, Convert.ChangeType(valor, Enum.GetUnderlyingType(t), CultureInfo.InvariantCulture));
            return Convert.ChangeType(valor, t, CultureInfo.InvariantCulture);
        }

        /// <summary>The value of an @parameter: an empty Guid (other than the key), an empty date or null is NULL.</summary>
        public static object ValorParametro(object valor, bool chave)
        {
            if (valor == null) return DBNull.Value;
            if (valor is Guid && (Guid)valor == Guid.Empty && !chave) return DBNull.Value;
            if (valor is DateTime && (DateTime)valor == DateTime.MinValue) return DBNull.Value;
            return valor;
        }

        /// <summary>SELECT * FROM the class's [View] WHERE the condition, its ? marks sent as parameters.</summary>
        public static List<T> Selecionar<T>(OtmSqlConnector connector, Type type, string where, object[] valores, Func<SafeDataReader, T> criar)
        {
            var view = (ViewAttribute)Attribute.GetCustomAttribute(type, typeof(ViewAttribute), true);
            if (view == null) throw new InvalidOperationException("A classe " + type.Name + " não tem [View].");
            var lista = new List<T>();
            using (var cn = connector.CreateConnection())
            {
                cn.Open();
                using (var cm = cn.CreateCommand())
                {
                    var sql = new StringBuilder("SELECT * FROM dbo." + view.Name);
                    if (!string.IsNullOrEmpty(where))
                    {
                        sql.Append(" WHERE ");
                        var n = 0;
                        var aspas = false;
                        foreach (var c in where)
                        {
                            if (c == '\'') aspas = !aspas;
                            if (c != '?' || aspas)
                            {
                                sql.Append(c);
                                continue;
                            }
                            cm.Parameters.AddWithValue("@p" + n, ValorParametro(valores[n], true));
                            sql.Append("@p" + n++);
                        }
                    }
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = sql.ToString();
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read()) lista.Add(criar(dr));
                    }
                }
            }
            return lista;
        }
    }
}
