/*
 * Loads and saves a collection of contact types through the CSLA data portal. The Get overloads
 * wrap filter and order text in a criteria object. The fetch runs a list stored procedure and
 * builds each child from the reader. The update opens one connection, deletes removed children
 * first, then inserts new ones and updates the rest. List-changed events are switched off while
 * each operation runs, so bound controls are not notified item by item.
 */
using System;
using Csla;
using Csla.Data;
using System.Data;
using CoreLibrary;

namespace FinanceiroLibrary.ContatosTipos
{
    [Serializable]
    public class ContatoTipoList : BusinessListBase<ContatoTipoList, ContatoTipo>
    {
        /// <summary>
        /// Runs when a binding adds a row. NewChild goes through DataPortal.Create, so the rules
        /// are checked before the item is appended, and it starts out invalid with empty fields.
        /// </summary>
        protected override object AddNewCore()
        {
            ContatoTipo item = ContatoTipo.NewChild();
            base.Add(item);
            return item;
        }

        #region Construtores

        private ContatoTipoList() {  }

        #endregion

        #region Factory Methods

        public static ContatoTipoList New()
        {
            return new ContatoTipoList();
        }

        /// <summary>
        /// With no arguments, empty filter and order strings are passed as is to the stored
        /// procedure.
        /// </summary>
        public static ContatoTipoList Get()
        {
            return DataPortal.Fetch<ContatoTipoList>(new FilterCriteria(string.Empty, string.Empty));
        }
        public static ContatoTipoList Get(string filter)
        {
            return DataPortal.Fetch<ContatoTipoList>(new FilterCriteria(filter, string.Empty));
        }
        public static ContatoTipoList Get(string filter, string order)
        {
            return DataPortal.Fetch<ContatoTipoList>(new FilterCriteria(filter, order));
        }

        #endregion

        #region Data Access - Fetch

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            RaiseListChangedEvents = false;

            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                cn.Open();
                ExecuteFetch(cn, criteria);
            }

            RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ContatosTipos_GetList";

                // Filter and Order go to the procedure as plain text parameters, and the procedure
                // decides how to apply them.
                cm.Parameters.AddWithValue("@Filter", criteria.Filter);
                cm.Parameters.AddWithValue("@Order", criteria.Order);

                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // GetChild marks each loaded item as old, so a later save updates it
                        // instead of inserting it.
                        this.Add(ContatoTipo.GetChild(dr));
                    }
                }
            }
        }
        #endregion

        #region Data Access - Update

        protected override void DataPortal_Update() 
        {
            RaiseListChangedEvents = false;

            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                cn.Open();
                // Deletions run before inserts and updates on the same open connection.
                // DeleteChild skips items that are new or not dirty.
                foreach (var item in DeletedList)
                    item.DeleteChild(cn);

                // Clearing the list keeps a second save from deleting the same rows again.
                DeletedList.Clear();

                foreach (var item in this)
                {
                    // Every remaining item is written whether it changed or not. IsNew selects the
                    // insert; any other item gets an update.
                    if (item.IsNew)
                        item.InsertChild(cn);
                    else
                        item.UpdateChild(cn);
                }
            }

            RaiseListChangedEvents = true;
        }

        #endregion

        #region Critérios

        /// <summary>
        /// Marked serializable because the criteria object travels through the data portal.
        /// </summary>
        [Serializable]
        private class FilterCriteria
        {
            public string Filter;
            public string Order;

            public FilterCriteria(string filter, string order)
            {
                Filter = filter;
                Order = order;
            }
        }

        #endregion
    }
}
