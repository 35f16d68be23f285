/*
 * Runs the chart-of-accounts report stored procedure for a date range and returns the rows as a
 * DataTable. The arguments select accrual (competência) or cash basis, gross or net values, and an
 * organizational unit name filter. Every column from index 6 onward is treated as a monthly value
 * column: it is set to decimal and its caption gets a "Mês " prefix.
 */
using System;
using System.Data;

using System.ComponentModel.DataAnnotations;

using System.Data.SqlClient;
using Csla;
using Csla.Validation;
using Csla.Data;
using Otimiza;

using OtimizaCsla;

using CoreLibrary;

namespace FinanceiroLibrary.PlanoContas
{
    public class RelatorioPlanoContas
    {
        public static DataTable Get(DateTime dataInicio, DateTime dataTermino, bool apuracaoPorCompetencia, bool utilizarValorBruto, string unidadeOrganizacionalNomeFiltro)
        {
            DataTable dt = new DataTable();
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
					// The command timeout is raised to 300 seconds because the report can run
					// long.
					cm.CommandTimeout = 300;
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "Financeiro_Relatorio_PlanoContas";

                    cm.Parameters.AddWithValue("@DataInicio", dataInicio);
                    cm.Parameters.AddWithValue("@DataTermino", dataTermino);
                    cm.Parameters.AddWithValue("@ApuracaoPorCompetencia", apuracaoPorCompetencia);
                    cm.Parameters.AddWithValue("@UtilizarValorBruto", utilizarValorBruto);
                    cm.Parameters.AddWithValue("@UnidadeOrganizacionalNome", unidadeOrganizacionalNomeFiltro);

					cm.Fill(dt, false);
                }
            }

            // The first six columns keep their returned types. A later column captioned "3"
            // becomes decimal with the caption "Mês 3". With six or fewer columns, the loop does
            // not run.
            for (int i = 6; i < dt.Columns.Count; i++)
            {
                dt.Columns[i].DataType = typeof(decimal);
                dt.Columns[i].Caption = String.Format("Mês {0}", dt.Columns[i].Caption);
            }

            return dt;
        }
    }
}
