/*
 * Builds a read-only list of profile ids and names for selection, loaded from
 * Financeiro_Perfis_GetList through the data portal. Get and TryGet pack the caller's
 * administrator flag, and an optional leading entry, into FilterCriteria. DataPortal_Fetch unlocks
 * the list and adds the leading entry first. It then adds each returned row, leaving out
 * administrator profiles when the caller is not an administrator, and locks the list again.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;
using FinanceiroLibrary;
using System.Data.SqlClient;
using Otimiza;
using OtimizaCoreSF;
using OtimizaCsla;
using CoreLibrary;

namespace FinanceiroLibrary.Security.Perfis
{
    [Serializable()]
    public class PerfilListValue : NameValueListBase<Guid, string>
    {
        #region Factory Method

        private PerfilListValue()
        { /* require use of factory method */ }

        public static PerfilListValue Get(bool usuarioEhAdmin)
        {
            return DataPortal.Fetch<PerfilListValue>(new FilterCriteria(usuarioEhAdmin));
        }

        /// <summary>
        /// adiciona um valor inicial na lista que será retornada
        /// </summary>
        public static PerfilListValue Get(string initialValue, bool usuarioEhAdmin)
        {
            // The extra entry is added ahead of every profile, keyed by Guid.Empty, for example as
            // a placeholder text in a selection list.
            return DataPortal.Fetch<PerfilListValue>(new FilterCriteria(initialValue,usuarioEhAdmin));
        }

        #endregion

        #region Constructor

        [Serializable()]
        private class FilterCriteria
        {
            public bool InitialValueEnabled;
            public string InitialValue = string.Empty;
            public bool UsuarioAdmin;
            public FilterCriteria(string initialValue, bool usuarioEhAdmin)
            {
                InitialValue = initialValue;
                InitialValueEnabled = true;
                UsuarioAdmin = usuarioEhAdmin;
            }

            /// <summary>
            /// Leaves InitialValueEnabled false, so no leading entry is added.
            /// </summary>
            public FilterCriteria(bool usuarioEhAdmin)
            {
                UsuarioAdmin = usuarioEhAdmin;
            }
        }
        #endregion

        #region Data Access


        #region Data Access-Fetch
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Change events are off while filling, so bound consumers are not notified once per
            // row; they are switched back on after the list is locked.
            RaiseListChangedEvents = false;
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                using (var cm = cn.CreateCommand())
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "Financeiro_Perfis_GetList";
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        // The list is writable only between this assignment and the one after the
                        // read loop.
                        IsReadOnly = false;
                        if (criteria.InitialValueEnabled)
                        {
                            // Guid.Empty marks the leading entry, keeping it distinct from any
                            // stored profile id.
                            Add(new NameValuePair(Guid.Empty, criteria.InitialValue));
                        }
                        while (dr.Read())
                        {
                            // A row is skipped only when it is an administrator profile and the
                            // caller is not an administrator. An administrator caller sees every
                            // row; other callers see rows whose Administrador is false. The
                            // procedure takes no parameters, so this is the only filtering.
                            if (!(dr.GetBoolean("Administrador") && !criteria.UsuarioAdmin)) 
                            { 
                                Add(new NameValuePair(
                                dr.GetGuid("Id"),
                                dr.GetString("Nome"))); 
                            }
                        }
                        IsReadOnly = true;
                    }
                }
            }
            RaiseListChangedEvents = true;
        }
        #endregion
        #endregion
        #region Operações
        /// <summary>
        /// On failure businessObject stays null and the error is carried in the returned message.
        /// </summary>
        public static Mensagem TryGet(bool usuarioEhAdmin, out PerfilListValue businessObject)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {

                businessObject = PerfilListValue.Get(usuarioEhAdmin);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        public static Mensagem TryGet(string initialValue, bool usuarioEhAdmin, out PerfilListValue businessObject)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {

                businessObject = PerfilListValue.Get(initialValue, usuarioEhAdmin);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        #endregion
    }

}
