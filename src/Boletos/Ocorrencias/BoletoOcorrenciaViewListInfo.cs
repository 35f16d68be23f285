/*
 * Loads boleto occurrences from dbo.Financeiro_BoletosOcorrencias_View into a read-only list. Get
 * passes the filter unchanged, and the sort order through FilterParser.Parse, into a
 * FilterCriteria. The data portal then calls DataPortal_Fetch, which opens the principal
 * connection and leaves the query and the row reading to ExecuteFetch. The two Try methods build
 * the filter for one boleto and catch any error into a Mensagem, returning a null list in that
 * case.
 */
using System;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;
using OtimizaCsla;

namespace FinanceiroLibrary.Boletos.Ocorrencias
{
    [Serializable]
    public class BoletoOcorrenciaViewListInfo : ReadOnlyListBase<BoletoOcorrenciaViewListInfo, BoletoOcorrenciaViewChildInfo>
    {
        private BoletoOcorrenciaViewListInfo()
        { /* nao permitir que usuarios criem esta classe... */ }

        #region factory methods
        public static BoletoOcorrenciaViewListInfo Get(string filter, string sortOrder)
        {
            return DataPortal.Fetch<BoletoOcorrenciaViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder)));
        }
        #endregion

        #region criteria
        /// <summary>
        /// Holds the WHERE and ORDER BY texts, without their keywords, as they cross the data
        /// portal.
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
        #endregion

        #region data access
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Add is blocked on a read-only list, so the list is unlocked for loading with change
            // events paused, then locked again after the connection closes.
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
                ExecuteFetch(cn, criteria);
            }

            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            // Each clause is added only when its text is non-empty, so a criteria with an empty
            // filter and sort reads the whole view unsorted.
            string filterString = string.Empty;
            if (criteria.Filter != string.Empty)
                filterString = " WHERE " + criteria.Filter;

            string sortString = string.Empty;
            if (criteria.SortOrder != string.Empty)
                sortString = " ORDER BY " + criteria.SortOrder;

            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                cm.CommandText = String.Format("SELECT * FROM dbo.Financeiro_BoletosOcorrencias_View WITH (NOLOCK){0}{1}", filterString, sortString);
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                        Add(BoletoOcorrenciaViewChildInfo.Get(dr));
                }
            }
        }
        #endregion

        #region métodos de try
        /// <summary>
        /// On success the list holds every occurrence of the boleto; on failure businessObject is
        /// null and the error is in the returned Mensagem.
        /// </summary>
        public static Mensagem TryGetPorBoletoId(Guid boletoId, out BoletoOcorrenciaViewListInfo businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                // The Guid goes in its default hyphenated form between quotes, and DataHora DESC
                // puts the newest occurrence first.
                businessObject = Get(string.Format("BoletoId = '{0}'", boletoId), "DataHora DESC");
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static Mensagem TryGetPorOcorrenciaProcessada(Guid boletoId, string arquivoRetornoNome, int ocorrenciaCodigo, out BoletoOcorrenciaViewListInfo businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                // The code is padded to two digits, so 6 is matched as '06' and 17 as '17', and an
                // empty sort order is passed.
                businessObject = Get(FilterParser.Format("BoletoId = '{0}' AND ArquivoRetornoNome = '{1}' AND OcorrenciaCodigo = '{2}'",
                    boletoId, arquivoRetornoNome, ocorrenciaCodigo.ToString("00")), string.Empty);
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
