/*
 * Holds aggregate figures for a set of lancamentos: a record count plus decimal totals for bank
 * movement, due today, overdue, credits and debits. It has no data access of its own. The internal
 * constructor and internal setters mean only code in this assembly can create and fill it, and
 * every value starts at zero until it is set.
 */
using System;
using OtimizaCsla;
using Csla;
using Csla.Data;
using CoreLibrary;

namespace FinanceiroLibrary.Lancamentos
{
    [Serializable()]
    public class LancamentoTotalizadoresChildInfo
    {
        private int _numeroRegistros = 0;

        public int NumeroRegistros
        {
            get { return _numeroRegistros; }
            internal set { _numeroRegistros = value; }
        }

        private decimal _valorTotal = 0;

        public decimal ValorTotal
        {
            get { return _valorTotal; }
            internal set { _valorTotal = value; }
        }

        private decimal _valorTotalMovimentacaoBancaria = 0;

        public decimal ValorTotalMovimentacaoBancaria
        {
            get { return _valorTotalMovimentacaoBancaria; }
            internal set { _valorTotalMovimentacaoBancaria = value; }
        }

        private decimal _valorTotalVencimentoHoje = 0;

        public decimal ValorTotalVencimentoHoje
        {
            get { return _valorTotalVencimentoHoje; }
            internal set { _valorTotalVencimentoHoje = value; }
        }

        private decimal _valorTotalVencido = 0;

        public decimal ValorTotalVencido
        {
            get { return _valorTotalVencido; }
            internal set { _valorTotalVencido = value; }
        }

        private decimal _valorTotalCreditos = 0;

        public decimal ValorTotalCreditos
        {
            get { return _valorTotalCreditos; }
            internal set { _valorTotalCreditos = value; }
        }

        private decimal _valorTotalDebitos = 0;

        public decimal ValorTotalDebitos
        {
            get { return _valorTotalDebitos; }
            internal set { _valorTotalDebitos = value; }
        }

        /// <summary>
        /// Internal, so code outside this assembly can read the totals but cannot create the
        /// object.
        /// </summary>
        internal LancamentoTotalizadoresChildInfo()
        {
        }

    }
}
