/*
 * Loads the read-only list of access entries from dbo.Financeiro_Acessos_View. The single factory
 * builds a FilterCriteria with a fixed WHERE and ORDER BY and hands it to the CSLA data portal,
 * which calls DataPortal_Fetch. That method opens the principal connection, reads each row into an
 * AcessoViewChildInfo and locks the list again.
 */
using System;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.Acessos
{
    [Serializable]
    public class AcessoViewListInfo : ReadOnlyListBase<AcessoViewListInfo, AcessoViewChildInfo>
    {
        #region factory methods

        private AcessoViewListInfo()
        { /* require use of factory methods */ }

        /// <summary>
        /// Retorna os acessos ativos (Situacao = 1), em ordem de prioridade.
        /// </summary>
        public static AcessoViewListInfo GetAcessosAtivos()
        {
            return DataPortal.Fetch<AcessoViewListInfo>(new FilterCriteria("Situacao = 1", "Prioridade, Nome"));
        }

        #endregion

        #region data access

        /// <summary>
        /// Carries the raw WHERE and ORDER BY texts to DataPortal_Fetch. Both are spliced into the
        /// statement as they are, so both must be non-empty or the statement ends in a bare WHERE
        /// or ORDER BY.
        /// </summary>
        [Serializable]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;

            public FilterCriteria(string filter, string sortOrder)
            {
                Filter = filter;
                SortOrder = sortOrder;
            }
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Add is refused while the list is read-only, so the list is opened for the load, and
            // change notifications are held off until every row is in.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                using (OtmSqlCommand cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = string.Format("SELECT * FROM dbo.Financeiro_Acessos_View WITH (NOLOCK) WHERE {0} ORDER BY {1}", criteria.Filter, criteria.SortOrder);

                    using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                            Add(AcessoViewChildInfo.Get(dr));
                    }
                }
            }

            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        #endregion
    }
}
