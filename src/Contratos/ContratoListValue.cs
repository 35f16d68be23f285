/*
 * Loads a read-only list of contracts for one contact, each contract's Id mapped to its Numero,
 * through CSLA's DataPortal. Both Get overloads pack their arguments into a FilterCriteria and
 * call DataPortal.Fetch, which runs DataPortal_Fetch. That method calls a stored procedure with
 * the contact id alone and filters the returned rows by organizational unit in memory. The TryGet
 * overloads wrap Get and report failures through a Mensagem instead of throwing.
 */
using System;
using System.Web;
using Csla;
using Csla.Data;
using Otimiza;
using OtimizaCoreSF;
using CoreLibrary;

namespace FinanceiroLibrary.Contratos
{
    [Serializable()]
    public class ContratoListValue : NameValueListBase<Guid, string>
    {
        #region Constructors

        private ContratoListValue()
        { /* require use of factory methods */ }

        #endregion

        #region Factory Methods

        public static ContratoListValue Get(Guid contatoId, Guid unidadeOrganizacionalId)
        {
            return DataPortal.Fetch<ContratoListValue>(new FilterCriteria(contatoId, unidadeOrganizacionalId));
        }

        /// <summary>
        /// The initialValue becomes the first entry, keyed by Guid.Empty, ahead of every contract
        /// row.
        /// </summary>
        public static ContratoListValue Get(Guid contatoId, Guid unidadeOrganizacionalId, string initialValue)
        {
            return DataPortal.Fetch<ContratoListValue>(new FilterCriteria(contatoId, unidadeOrganizacionalId, initialValue));
        }

        #endregion

        #region FilterCriteria

        [Serializable]
        private class FilterCriteria
        {
            public Guid ContatoId = Guid.Empty;
            public Guid UnidadeOrganizacionalId = Guid.Empty;
            /// <summary>
            /// Only the three-argument constructor sets this flag, so the leading entry is added
            /// even when initialValue is empty.
            /// </summary>
            public bool InitialValueEnabled = false;
            public string InitialValue = string.Empty;

            public FilterCriteria(Guid contatoId, Guid unidadeOrganizacionalId, string initialValue)
            {
                this.ContatoId = contatoId;
                this.InitialValue = initialValue;
                this.InitialValueEnabled = true;
                this.UnidadeOrganizacionalId = unidadeOrganizacionalId;
            }

            public FilterCriteria(Guid contatoId, Guid unidadeOrganizacionalId)
            {
                this.ContatoId = contatoId;
                this.UnidadeOrganizacionalId = unidadeOrganizacionalId;
            }
        }

        #endregion

        #region Data Access - Fetch

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Change notifications stay off while the list is filled and are turned back on after
            // the connection is disposed.
            this.RaiseListChangedEvents = false;

            using (var connection = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                using (var command = connection.CreateCommand())
                {
                    try
                    {
                        connection.Open();
                    }
                    catch (Exception ex)
                    {
                        // Failures while opening the connection are rethrown as
                        // DatabaseConnectionException carrying the connection.
                        throw new DatabaseConnectionException(connection.SqlConnection, ex);
                    }

                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandText = "Financeiro_Contratos_GetListValue";
                    // Only the contact id reaches the procedure; the unit filter is applied to the
                    // rows in the loop below.
                    command.Parameters.AddWithValue("@ContatoId", criteria.ContatoId);

                    using (var dr = new SafeDataReader(command.ExecuteReader()))
                    {
                        // The list is read-only outside this method, so it must be unlocked before
                        // Add and locked again afterwards.
                        IsReadOnly = false;

                        if (criteria.InitialValueEnabled)
                        {
                            this.Add(new NameValuePair(Guid.Empty, criteria.InitialValue));
                        }

                        while (dr.Read())
                        {
                            // A Guid.Empty unit turns off the unit filter and keeps every row; for
                            // any other unit U, only rows whose UnidadeOrganizacionalId equals U
                            // are added.
                            if (criteria.UnidadeOrganizacionalId == Guid.Empty 
                                || dr.GetGuid("UnidadeOrganizacionalId") == criteria.UnidadeOrganizacionalId) 
                                this.Add(new NameValuePair(dr.GetGuid("Id"), dr.GetString("Numero")));
                        }

                        IsReadOnly = true;
                    }
                }
            }

            this.RaiseListChangedEvents = true;
        }

        #endregion

        #region Exception Handler Methods

        /// <summary>
        /// Any exception from Get is passed to CatchGetBlock, which fills the returned Mensagem;
        /// businessObject is null in that case, so callers should check it before use.
        /// </summary>
        public static Mensagem TryGet(Guid contatoId, Guid unidadeOrganizacionalId, out ContratoListValue businessObject)
        {
            var result = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = ContratoListValue.Get(contatoId, unidadeOrganizacionalId);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref result);
            }
            return result;
        }

        /// <summary>
        /// Same as the other TryGet, but the fetched list begins with the initialValue entry keyed
        /// by Guid.Empty.
        /// </summary>
        public static Mensagem TryGet(Guid contatoId, Guid unidadeOrganizacionalId, string initialValue, out ContratoListValue businessObject)
        {
            var result = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = ContratoListValue.Get(contatoId, unidadeOrganizacionalId, initialValue);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref result);
            }
            return result;
        }
        #endregion
    }
}
