/*
 * Builds a read-only list of Guid ids and trimmed names from a stored procedure, either unfiltered
 * or for one contract. Both factory methods call DataPortal.Fetch with a FilterCriteria, which
 * runs DataPortal_Fetch. When a contract id is given, an empty-Guid "(SELECIONE)" entry comes
 * before the rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using CoreLibrary;

namespace FinanceiroLibrary.ItensServicosVinculados
{
    public class ItemServicoVinculadoTipoListValue : NameValueListBase<Guid, String>
    {
        #region Construtores
        private ItemServicoVinculadoTipoListValue()
        { }
        #endregion

        #region Métodos Factory

        public static ItemServicoVinculadoTipoListValue GetItensServicoVinculadoListValue()
        {
            return DataPortal.Fetch<ItemServicoVinculadoTipoListValue>(new FilterCriteria());
        }
        public static ItemServicoVinculadoTipoListValue GetItensServicoVinculadoPorContrato(Guid contratoId)
        {
            return DataPortal.Fetch<ItemServicoVinculadoTipoListValue>(new FilterCriteria(contratoId));
        }
        #endregion

        #region Data Access
        [Serializable()]
        private class FilterCriteria
        {
            public Guid contratoId = Guid.Empty;
            public FilterCriteria(Guid id)
            {
                this.contratoId = id;
            }
            public FilterCriteria()
            {
            }
        }
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Stops bound consumers from being notified on every Add while loading; notifications
            // resume after the load.
            this.RaiseListChangedEvents = false;
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // Wraps the open failure together with the underlying connection.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);

                }
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Servicos_ItensServicosVinculados_GetList_Value";

                cm.Parameters.AddWithValue("@ContratoId", criteria.contratoId);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // The list must be writable for Add to work, and it is locked again once
                    // loading finishes.
                    IsReadOnly = false;
                    if (criteria.contratoId != Guid.Empty)
                    {
                        // For a contract, the result starts with (Guid.Empty, "(SELECIONE)"),
                        // followed by one pair per row.
                        Add(new NameValuePair(Guid.Empty, "(SELECIONE)"));
                    }
                    while (dr.Read())
                    {
                        this.Add(new NameValuePair(
                           dr.GetGuid("Id"),
                           dr.GetString("Nome").Trim()));

                    }
                    IsReadOnly = true;
                }
            }
            this.RaiseListChangedEvents = true;
        }
        #endregion
    }
}
