/*
 * Fetches the chart points for payments and receipts through the data portal. Criteria wrap the
 * accounts text in single quotes and replace a missing end date with the largest SQL Server
 * datetime. The fetch runs one stored procedure and keeps only rows whose EMPRESA value the
 * current user may read. The list is writable only while it is being filled, and TryGet reports
 * failures as a Mensagem.
 */
using System;
using Csla;
using Csla.Data;
using System.Data;
using CoreLibrary;
using PrincipalLibrary.UnidadesOrganizacionais;

namespace FinanceiroLibrary.Graficos.GraficoPagamentoRecebimento
{
    [Serializable]
    public class GraficoPagamentoRecebimentoListInfo : ReadOnlyListBase<GraficoPagamentoRecebimentoListInfo, GraficoPagamentoRecebimentoChildInfo>
    {
        private GraficoPagamentoRecebimentoListInfo() { }
        public static GraficoPagamentoRecebimentoListInfo Get(DateTime dataInicial, DateTime? dataFinal, string contas)
        {
            return DataPortal.Fetch<GraficoPagamentoRecebimentoListInfo>(new Criteria(dataInicial, dataFinal, contas));
        }

        /// <summary>
        /// Returns a sorted view over this list; sorting the view does not reorder the list itself.
        /// </summary>
        public SortedBindingList<GraficoPagamentoRecebimentoChildInfo> GetSortedList()
        {
            return new SortedBindingList<GraficoPagamentoRecebimentoChildInfo>(this);
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            RaiseListChangedEvents = false;
            // IsReadOnly must be off for items to be added, and it is set back to true after the
            // fetch.
            IsReadOnly = false;

            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }

            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand() )
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_PagamentoRecebimento_ObterDataValor";
                cm.Parameters.AddWithValue("@DataInicial", criteria.DataInicial);
                cm.Parameters.AddWithValue("@DataFinal", criteria.DataFinal);
                // Contas already carries the surrounding quotes added by Criteria, so A is sent as
                // 'A'.
                cm.Parameters.AddWithValue("@Conta", criteria.Contas);
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Rows are filtered in memory by permission on the EMPRESA key, so rows
                        // the user may not read are dropped after the query returns them.
                        if (UnidadeOrganizacional.CanGetObject(dr.GetGuid("EMPRESA")))
                            this.Add(GraficoPagamentoRecebimentoChildInfo.Get(dr));
                    }
                }
            }
        }

        /// <summary>
        /// dataFim cannot be null here, so this path always sends the given end date. On failure
        /// businessObject stays null and the handler fills the message.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(DateTime dataInicio, DateTime dataFim, string contas, out GraficoPagamentoRecebimentoListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = GraficoPagamentoRecebimentoListInfo.Get(dataInicio, dataFim, contas);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Marked serializable because the criteria object is passed through the data portal.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            public DateTime DataInicial;
            public DateTime? DataFinal;
            public string Contas;

            public Criteria(DateTime dataInicial, DateTime? dataFinal, string contas)
            {
                // Concatenation treats null as empty, so null contas becomes ''.
                contas = "'" + contas + "'";
                this.Contas = contas;

                this.DataInicial = dataInicial;
                // A missing end date becomes the largest value a SQL Server datetime can hold, so
                // the range has no upper limit.
                if (!dataFinal.HasValue)
                    this.DataFinal = System.Data.SqlTypes.SqlDateTime.MaxValue.Value;
                else
                    this.DataFinal = dataFinal;
            }
        }
    }
}
