/*
 * Builds chart data for payments and receipts. It fetches the points for a date range and
 * accounts, copies them into a plain list, and walks that list in the order returned, keeping a
 * running balance. Points marked "P" subtract from the balance and get a negative payment value;
 * all other points add to it and get a receipt value. Each point then holds the balance up to and
 * including itself.
 */
using System;
using System.Collections.Generic;
using Csla;

namespace FinanceiroLibrary.Graficos.GraficoPagamentoRecebimento
{
    [Serializable]
    public class GraficoPagamentoRecebimentoDados
    {
        private List<GraficoPagamentoRecebimentoChildInfo> _listEdit;
        public List<GraficoPagamentoRecebimentoChildInfo> ListEdit { get { return _listEdit; } }

        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_GraficoPagamentosRecebimentosGet");
        }

        private GraficoPagamentoRecebimentoDados() { }

        public static GraficoPagamentoRecebimentoDados Get()
        {
            return new GraficoPagamentoRecebimentoDados();
        }


        public List<GraficoPagamentoRecebimentoChildInfo> ObterMatriz(DateTime dataInicial, DateTime? dataFinal, string contas, Guid unidadeOrganizacionalId)
        {
            decimal Saldo = 0;
            GraficoPagamentoRecebimentoListInfo list = null;
            List<GraficoPagamentoRecebimentoChildInfo> listEixoY = new List<GraficoPagamentoRecebimentoChildInfo>();

            list = GraficoPagamentoRecebimentoListInfo.Get(dataInicial, dataFinal, contas);

            // The copies are the same objects the read-only list holds, so the axis values below
            // are set on them in place.
            for (int item = 0; item < list.Count; item++)
            {
                listEixoY.Add(list[item]);
            }
            list = null;

            if (listEixoY.Count > 0)
            {
                for (int item = 0; item < listEixoY.Count; item++)
                {
                    // Example: a receipt of 100 and then a payment of 30 give balances of 100 and
                    // 70. The first gets EixoYRecebimento 100 and the second EixoYPagamento -30.
                    // Any identifier other than exactly "P" counts as a receipt.
                    if (listEixoY[item].Identificador == "P")
                    {
                        Saldo = Saldo - listEixoY[item].Valor;
                        listEixoY[item].AtualizarEixoYPagamento(listEixoY[item].Valor);
                        listEixoY[item].AtualizarEixoY(Saldo);
                    }
                    else
                    {

                        Saldo = Saldo + listEixoY[item].Valor;
                        listEixoY[item].AtualizarEixoYRecebimento(listEixoY[item].Valor);
                        listEixoY[item].AtualizarEixoY(Saldo);
                    }
                }
            }

            return listEixoY;
        }
    }
}
