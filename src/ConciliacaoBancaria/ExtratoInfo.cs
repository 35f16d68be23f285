/*
 * Represents one statement transaction as a plain serializable data holder with freely settable
 * fields. It also carries two lists: other ExtratoInfo entries grouped under it and FinanceiroInfo
 * entries linked to it.
 */
using System;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCriacaoLancamentos;
using System.ComponentModel;

namespace FinanceiroLibrary.ConciliacaoBancaria
{
    [Serializable()]
    public class ExtratoInfo
    {
        #region Atributos
        int _ordem;
        string _transacaoId;
        DateTime _data;
        string _descricao;
        string _operacao;
        decimal _valor;
        string _transacaoHash;
        /// <summary>
        /// Both lists are created with the object and exposed without setters, so callers add and
        /// remove items but cannot replace the lists. BindingList raises change events that bound
        /// controls pick up.
        /// </summary>
        private BindingList<ExtratoInfo> _transacoesAgrupadas = new BindingList<ExtratoInfo>();
        private BindingList<FinanceiroInfo> _lancamentosConciliados = new BindingList<FinanceiroInfo>();
        LancamentoTipoEnum _lancamentoTipo;
        #endregion
        #region Propriedades
        public int Ordem
        {
            get { return _ordem; }
            set { _ordem = value; }
        }
        public string TransacaoId
        {
            get { return _transacaoId; }
            set { _transacaoId = value; }
        }
        public DateTime Data
        {
            get { return _data; }
            set { _data = value; }
        }
        public string Descricao
        {
            get { return _descricao; }
            set { _descricao = value; }
        }
        public string Operacao
        {
            get { return _operacao; }
            set { _operacao = value; }
        }
        public Decimal Valor
        {
            get { return _valor; }
            set { _valor = value; }
        }
        public string TransacaoHash
        {
            get { return _transacaoHash; }
            set { _transacaoHash = value; }
        }
        public LancamentoTipoEnum LancamentoTipo
        {
            get { return _lancamentoTipo; }
            set { _lancamentoTipo = value; }
        }
        public string LancamentoTipoAbreviado
        {
            get
            {
                // Credito maps to "C" and every other value maps to "D", including the enum's
                // default value.
                if (_lancamentoTipo == LancamentoTipoEnum.Credito)
                    return "C";
                else
                    return "D";
            }
        }
        #endregion
        public BindingList<ExtratoInfo> TransacoesAgrupadas
        {
            get { return _transacoesAgrupadas; }
        }
        public BindingList<FinanceiroInfo> LancamentosConciliados
        {
            get { return _lancamentosConciliados; }
        }
        /// <summary>
        /// Leaves every scalar at its type default: Ordem 0, Valor 0, and strings null.
        /// </summary>
        public ExtratoInfo()
        {
        }
    }
}
