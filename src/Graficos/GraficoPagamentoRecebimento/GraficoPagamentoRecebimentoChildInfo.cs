/*
 * Holds one read-only chart point loaded from a reader: an amount, a date and an identifier. Three
 * chart values start at zero on load and are filled later by the Atualizar methods.
 * GraficoPagamentoRecebimentoDados sets the running balance and the payment or receipt value on
 * each point after fetching.
 */
using System;
using Csla;
using System.ComponentModel;
using Csla.Data;
using System.Data;
using CoreLibrary;

namespace FinanceiroLibrary.Graficos.GraficoPagamentoRecebimento
{
    [Serializable]
    public class GraficoPagamentoRecebimentoChildInfo : ReadOnlyBase<GraficoPagamentoRecebimentoChildInfo>
    {
        /// <summary>
        /// Fetch never assigns this field, so Id and the identity value stay 0 for every point.
        /// </summary>
        private int _id;
        private decimal _valor;
        private DateTime _data;
        private decimal _eixoY;
        private decimal _eixoYPagamento;
        private decimal _eixoYRecebimento;

        [DataObjectField(true, false)]
        public int Id { get { return _id; } }
        public decimal Valor { get { return _valor; } }
        public DateTime Data { get { return _data; } }
        /// <summary>
        /// Shows only day and month, so the 2nd of March gives "02/03".
        /// </summary>
        public string DataString { get { return _data.ToString("dd/MM"); } }
        public decimal EixoY { get { return _eixoY; } }
        public decimal EixoYPagamento { get { return _eixoYPagamento; } }
        public decimal EixoYRecebimento { get { return _eixoYRecebimento; } }
        public string Identificador { get { return _identificador; } }

        protected override object GetIdValue()
        {
            return _id;
        }

        internal static GraficoPagamentoRecebimentoChildInfo Get(SafeDataReader dr)
        {
            return new GraficoPagamentoRecebimentoChildInfo(dr);
        }

        private string _identificador = string.Empty;

        private GraficoPagamentoRecebimentoChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // Reads only Valor, Data and Identificador. A missing or mistyped column is
                // wrapped in DataReaderException.
                _valor = dr.GetDecimal("Valor");
                _data = dr.GetDateTime("Data");
                _identificador = dr.GetString("Identificador");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        public void AtualizarEixoY(decimal Saldo)
        {
            _eixoY = Saldo;
        }

        /// <summary>
        /// Payments are stored as values of zero or below: 150 becomes -150, while -150 and 0 are
        /// kept as they are.
        /// </summary>
        public void AtualizarEixoYPagamento(decimal Saldo)
        {
            if (Saldo > 0)
                Saldo = -Saldo;
            _eixoYPagamento = Saldo;
        }

        public void AtualizarEixoYRecebimento(decimal Saldo)
        {
            _eixoYRecebimento = Saldo;
        }
    }
}
