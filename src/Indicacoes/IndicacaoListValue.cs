using System;
using System.Text;
using CoreLibrary;
using System.Data;
#if (!SILVERLIGHT)
using System.Data.SqlClient;
#else
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
#endif
using Csla;
using Csla.Data;


namespace FinanceiroLibrary.Indicacoes
{
    public class IndicacaoListValue : NameValueListBase<Guid, string>
    {
        private IndicacaoListValue()
        {
        }

        public static IndicacaoListValue GetIndicacaoListValue()
        {
            return DataPortal.Fetch<IndicacaoListValue>(new FilterCriteria());
        }

        public static IndicacaoListValue GetIndicacaoListValue(string inicial)
        {

            return DataPortal.Fetch<IndicacaoListValue>(new FilterCriteria(inicial));
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            this.RaiseListChangedEvents = false;
            using (OtmSqlConnection dcn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                using (OtmSqlCommand cmd = dcn.CreateCommand())
                {
                    try
                    {
                        dcn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(dcn.SqlConnection, ex);
                    }
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "Principal_Indicacoes_GetList_Value";
                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        this.IsReadOnly = false;
                        if (criteria.Inicial != string.Empty)
                            this.Add(new NameValueListBase<Guid, string>.NameValuePair(Guid.Empty, criteria.Inicial.Trim()));

                        while (dr.Read())
                            this.Add(new NameValueListBase<Guid, string>.NameValuePair(dr.GetGuid("Id"), dr.GetString("Nome_RazaoSocial").Trim()));
                        this.IsReadOnly = true;
                    }

                }
            }
            this.RaiseListChangedEvents = true;
        }

        [Serializable]
        private class FilterCriteria
        {
            public string Inicial = string.Empty;

            public FilterCriteria(string inicial)
            {
                Inicial = inicial;
            }

            public FilterCriteria()
            {
            }
        }

    }
}
