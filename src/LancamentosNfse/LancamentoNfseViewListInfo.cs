/*
 * Loads the NFS-e rows of Financeiro_LancamentosNfse_View into a read-only Csla list of
 * LancamentoNfseViewChildInfo. Get wraps a SQL condition in FilterCriteria and hands it to
 * DataPortal.Fetch. The data portal then calls DataPortal_Fetch, which opens the principal
 * connection, runs the query and builds one child per row. GetByLancamentoIdComNfAtiva builds that
 * condition for one lançamento and reports failures in a Mensagem instead of throwing.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;
using CoreLibrary;
using OtimizaCoreSF;
using OtimizaCsla;

namespace FinanceiroLibrary.LancamentosNfse
{
    /// <summary>
    /// As NFS-e (com os seus RPS) emitidas para os lançamentos, de Financeiro_LancamentosNfse_View.
    /// </summary>
    [Serializable()]
    public class LancamentoNfseViewListInfo : ReadOnlyListBase<LancamentoNfseViewListInfo, LancamentoNfseViewChildInfo>
    {
        #region Criteria

        /// <summary>
        /// Carries the raw SQL condition through the data portal; it is Serializable so Csla can
        /// pass it across a remote portal.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public string Filter = string.Empty;

            public FilterCriteria(string filter)
            {
                Filter = filter;
            }
        }

        #endregion

        #region Factory Methods

        private LancamentoNfseViewListInfo() { }

        public static LancamentoNfseViewListInfo Get(string filter)
        {
            return DataPortal.Fetch<LancamentoNfseViewListInfo>(new FilterCriteria(filter));
        }

        #endregion

        #region Private Methods

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // List events stay off and the list stays writable only while rows are added; both are
            // set back after the reader is drained, so callers get a read-only list.
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // A failed Open is rethrown as DatabaseConnectionException with the
                    // SqlConnection attached, before any command exists.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                using (OtmSqlCommand cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.Text;
                    // The WHERE keyword is always written here, so the filter must be a non-empty
                    // condition; rows come back sorted by RpsNumero.
                    cm.CommandText = "SELECT * FROM dbo.Financeiro_LancamentosNfse_View WITH (NOLOCK) WHERE " + criteria.Filter + " ORDER BY RpsNumero";

                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                            Add(LancamentoNfseViewChildInfo.Get(dr));
                    }
                }
            }

            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        #endregion

        #region Métodos estáticos para recuperar LancamentoNfseViewListInfo de forma segura - sem lançar exceptions!!!

        /// <summary>
        /// As notas ativas (não canceladas) do lançamento; somenteRegistradas deixa só as já registradas na prefeitura.
        /// </summary>
        public static Mensagem GetByLancamentoIdComNfAtiva(Guid lancamentoId, bool somenteRegistradas, out LancamentoNfseViewListInfo viewListInfo)
        {
            var retorno = new Mensagem();
            viewListInfo = null;
            try
            {
                // With somenteRegistradas true the condition becomes LancamentoId = '<id>' AND
                // StatusRegistro <> 'C' AND StatusRegistro = 'R'. Any exception from Get goes into
                // the returned Mensagem, and viewListInfo then stays null.
                string filter = FilterParser.Format("LancamentoId = '{0}' AND StatusRegistro <> 'C'", lancamentoId);
                if (somenteRegistradas)
                    filter += " AND StatusRegistro = 'R'";

                viewListInfo = Get(filter);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref retorno);
            }
            return retorno;
        }

        #endregion
    }
}
