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
    public class IndicacaoPesquisaListValue : NameValueListBase<Guid, string>
    {
        private IndicacaoPesquisaListValue()
        {
        }

        public static IndicacaoPesquisaListValue GetIndicacaoPesquisaListValue(string nome)
        {
            return DataPortal.Fetch<IndicacaoPesquisaListValue>(new FilterCriteria(nome));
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
                    cmd.CommandText = "Principal_Indicacoes_GetListWhitFilter_Value";
                    cmd.Parameters.AddWithValue("@NomeRazaoSocial", criteria.Nome);

                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        this.IsReadOnly = false;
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
            public string Nome = string.Empty;

            public FilterCriteria(string nome)
            {
                Nome = nome;
            }
        }

    }
}
