// Stand-in for the CSLA .NET 3.x local data portal, ApplicationContext, the attributes and the exceptions that the
// library's classes use. The portal runs in process: it calls the object's DataPortal_Create/Fetch/Delete/Execute
// whose parameter fits the criteria, and DataPortal_Insert/Update/DeleteSelf on save.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Principal;
using System.Threading;

namespace Csla
{
    public static class DataPortal
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Create<T>()
        {
            return Create<T>(null);
        }

        public static T Create<T>(object criteria)
        {
            var obj = NewObject<T>();
            Invoke(obj, "DataPortal_Create", criteria);
            var business = obj as Core.BusinessBase;
            if (business != null) business.MarkCreated();
            return obj;
        }

        public static T Fetch<T>()
        {
            return Fetch<T>(null);
        }

        public static T Fetch<T>(object criteria)
        {
            var obj = NewObject<T>();
            var business = obj as Core.BusinessBase;
            // As in CSLA, the object is old while its DataPortal_Fetch runs; one that the fetch marks new stays new.
            if (business != null) business.MarkFetched();
            Invoke(obj, "DataPortal_Fetch", criteria);
            if (business != null && !business.IsNew) business.MarkFetched();
            return obj;
        }

        public static T Update<T>(T obj)
        {
            var savable = obj as Core.ISavable;
            if (savable == null) throw new NotSupportedException("Objeto sem acesso a dados: " + typeof(T).Name);
            Run(savable.SaveSelf);
            return obj;
        }

        /// <summary>Deletes through the type that declares the criteria class.</summary>
        public static void Delete(object criteria)
        {
            var type = criteria.GetType().DeclaringType;
            if (type == null) throw new ArgumentException("O critério deve ser declarado dentro da classe do objeto.");
            var obj = Activator.CreateInstance(type, true);
            Invoke(obj, "DataPortal_Delete", criteria);
        }

        public static T Execute<T>(T command) where T : CommandBase
        {
            Run(command.Execute);
            return command;
        }

        private static T NewObject<T>()
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }

        private static void Invoke(object obj, string name, object criteria)
        {
            MethodInfo method = null;
            for (var type = obj.GetType(); method == null && type != null; type = type.BaseType)
            {
                method = type.GetMethods(Flags | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name && Fits(m, criteria));
            }
            if (method == null)
                throw new MissingMethodException(obj.GetType().Name, name + "(" + (criteria == null ? "" : criteria.GetType().Name) + ")");
            var args = method.GetParameters().Length == 0 ? new object[0] : new[] { criteria };
            Run(() => method.Invoke(obj, args));
        }

        private static bool Fits(MethodInfo method, object criteria)
        {
            var parameters = method.GetParameters();
            if (criteria == null) return parameters.Length == 0;
            return parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(criteria);
        }

        /// <summary>Runs a data access call and lets its own exception through (not the reflection wrapper).</summary>
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                // CSLA's data portal wraps a failure from the data access method in a
                // DataPortalException, while this stub rethrows the inner exception as it is.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }

    public static class ApplicationContext
    {
        /// <summary>The current user: the thread principal.</summary>
        public static IPrincipal User
        {
            // The user is always the thread principal here, while CSLA uses
            // HttpContext.Current.User when it runs under ASP.NET.
            get { return Thread.CurrentPrincipal; }
            set { Thread.CurrentPrincipal = value; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NotUndoableAttribute : Attribute { }

    /// <summary>
    /// This portal always runs in process and never reads this attribute, whereas in CSLA it keeps
    /// a DataPortal_ method on the client when the portal is remote.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RunLocalAttribute : Attribute { }

    [Serializable]
    public class DataReaderException : Exception
    {
        public DataReaderException(Exception innerException) : base("Falha ao ler os dados: " + innerException.Message, innerException) { }
    }

    [Serializable]
    public class DatabaseValidationException : Exception
    {
        public DatabaseValidationException(string message) : base(message) { }
    }

    [Serializable]
    public class RowNotFoundException : Exception
    {
        public RowNotFoundException() : base("Registro não encontrado.") { }
    }

    [Serializable]
    public class DatabaseConnectionException : Exception
    {
        public DatabaseConnectionException(object connection, Exception innerException)
            : base("Falha ao conectar ao banco de dados: " + innerException.Message, innerException) { }
    }
}
