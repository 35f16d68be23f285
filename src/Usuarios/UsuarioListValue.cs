/*
 * Builds a read-only list of user ids paired with full names from
 * Financeiro_Usuarios_GetListValue. The factory methods pass a Criteria whose optional InitialText
 * becomes an extra first entry keyed Guid.Empty. DataPortal_Fetch fills the list once, and
 * GetByKey searches the loaded pairs in order.
 */
using System;
using System.Text;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;

namespace FinanceiroLibrary.Usuarios
{
    [Serializable]
    public class UsuarioListValue : NameValueListBase<Guid, String>
    {
        /// <summary>
        /// Scans the pairs in order and returns the first with the given key. If none matches, it
        /// throws IndexOutOfRangeException instead of returning null. When an initial entry exists,
        /// Guid.Empty finds it.
        /// </summary>
        public NameValueListBase<Guid, String>.NameValuePair GetByKey(Guid key)
        {
            foreach (NameValueListBase<Guid, String>.NameValuePair item in this)
            {
                if (item.Key == key) return item;
            }
            throw new IndexOutOfRangeException("Elemento não encontrado na lista");
        }

        #region Criação

        private UsuarioListValue() { /* Require use of factory method */ }

        public static UsuarioListValue GetUsuarioListValue()
        {
            return DataPortal.Fetch<UsuarioListValue>(new Criteria());
        }

        public static UsuarioListValue GetUsuarioListValue(String initialText)
        {
            return DataPortal.Fetch<UsuarioListValue>(new Criteria(initialText));
        }

        #endregion

        #region Persistência

        private void DataPortal_Fetch(Criteria criteria)
        {
            // List-changed events are turned off while loading and turned back on at the end, so
            // bound controls are not notified once per added row.
            RaiseListChangedEvents = false;

            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                using (var cm = cn.CreateCommand())
                {
                    try { cn.Open(); }
                    catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                    cm.CommandType = System.Data.CommandType.StoredProcedure;
                    cm.CommandText = "Financeiro_Usuarios_GetListValue";
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        // The list is writable only inside this block. A non-empty InitialText is
                        // added first with key Guid.Empty, so it comes before every database row.
                        IsReadOnly = false;
                        // Exibir valor inical na lista
                        if (criteria.InitialText != String.Empty) Add(new NameValuePair(Guid.Empty, criteria.InitialText));
                        while (dr.Read())
                        {
                            // Each row adds its Id as key and NomeCompleto as value, in the order
                            // the procedure returns them.
                            Add(new NameValuePair(dr.GetGuid("Id"), dr.GetString("NomeCompleto")));
                        }
                        IsReadOnly = true;
                    }
                }
            }

            RaiseListChangedEvents = true;
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Load errors become the returned Mensagem, and businessObject stays null on failure.
        /// </summary>
        public static Mensagem TryGet(out UsuarioListValue businessObject)
        {
            Mensagem message = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = UsuarioListValue.GetUsuarioListValue();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }

        public static Mensagem TryGet(String initialValue, out UsuarioListValue businessObject)
        {
            Mensagem message = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = UsuarioListValue.GetUsuarioListValue(initialValue);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }

        #endregion

        #region Criteria

        [Serializable()]
        private class Criteria
        {
            /// <summary>
            /// Defaults to empty, which means no extra first entry is added.
            /// </summary>
            public String InitialText = String.Empty;

            public Criteria(String initialText)
            {
                InitialText = initialText;
            }

            public Criteria() { }
        }

        #endregion
    }
}
