/*
 * Defines FinanceiroInfo, a flat serializable record of a financial entry's date, value, type and
 * descriptive texts, with settable properties and no validation. It also defines
 * FinanceiroInfoComparer, which treats two records as the same entry when their Id matches, so
 * collections and LINQ operations can remove duplicates or look up entries regardless of the other
 * fields.
 */
using System;
using System.Collections.Generic;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCriacaoLancamentos;

namespace FinanceiroLibrary.ConciliacaoBancaria
{
    /// <summary>
    /// Compares only Id, so two records that differ in every other field but share an Id are equal.
    /// </summary>
    public class FinanceiroInfoComparer : IEqualityComparer<FinanceiroInfo>
    {
        public bool Equals(FinanceiroInfo x, FinanceiroInfo y)
        {
            // Both arguments are dereferenced, so they must not be null. Two instances loaded
            // separately with the same Id count as one entry, for example in Distinct or a
            // HashSet.
            return x.Id == y.Id;
        }

        public int GetHashCode(FinanceiroInfo obj)
        {
            // Hashing the same Id that Equals compares keeps equal records in the same hash
            // bucket.
            return obj.Id.GetHashCode();
        }
    }

    [Serializable()]
    public class FinanceiroInfo
    {
        #region Atributos
        /// <summary>
        /// Defaults to Guid.Empty, so under the comparer every record whose Id was never assigned
        /// equals every other such record; Distinct over three unassigned records returns one.
        /// </summary>
        Guid _id = Guid.Empty;
        int _sequencia;
        DateTime _data;
        /// <summary>
        /// This is the only text field without an initializer, so it is null rather than empty
        /// until it is set.
        /// </summary>
        string _contaTipoDescricao;
        string _documentoTipoNome = String.Empty;
        string _documentoNumero = String.Empty;
        string _notaFiscalNumero = String.Empty;
        string _descricao = String.Empty;
        string _referencia = string.Empty;
        /// <summary>
        /// Defaults to 0, and the sign of the value is not tied to LancamentoTipo by this class.
        /// </summary>
        decimal _valor;
        bool _valorPrevisto;
        string _planoConta = string.Empty;
        string _centroCusto = String.Empty;
        string _banco = string.Empty;
        string _agencia = string.Empty;
        string _conta = string.Empty;
        string _chequeNumero = string.Empty;
        string _contaControleNome = String.Empty;
        string _contaDestinoNome = string.Empty;
        string _contratoNumero = string.Empty;
        string _contatoCpfCnpj = string.Empty;
        string _contatoNomeRazaoSocial = string.Empty;
        string _numeroPedido = string.Empty;
        /// <summary>
        /// New records count as Debito until LancamentoTipo is set.
        /// </summary>
        LancamentoTipoEnum _lancamentoTipo = LancamentoTipoEnum.Debito;
        string _observacoes = string.Empty;
        string _informacaoFaturamento = string.Empty;
        /// <summary>
        /// Empty by default, and it is set only through the property.
        /// </summary>
        string _conciliacaoTransacaoHash = string.Empty;
        #endregion
        #region Propriedades
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public int Sequencia
        {
            get { return _sequencia; }
            set { _sequencia = value; }
        }
        public DateTime Data
        {
            get { return _data; }
            set { _data = value; }
        }
        public string ContaTipoDescricao
        {
            get { return _contaTipoDescricao; }
            set { _contaTipoDescricao = value; }
        }
        public string DocumentoTipoNome
        {
            get { return _documentoTipoNome; }
            set { _documentoTipoNome = value; }
        }
        public string DocumentoNumero
        {
            get { return _documentoNumero; }
            set { _documentoNumero = value; }
        }
        public string NotaFiscalNumero
        {
            get { return _notaFiscalNumero; }
            set { _notaFiscalNumero = value; }
        }
        public string Descricao
        {
            get { return _descricao; }
            set { _descricao = value; }
        }
        public string Referencia
        {
            get { return _referencia; }
            set { _referencia = value; }
        }
        public Decimal Valor
        {
            get { return _valor; }
            set { _valor = value; }
        }
        public bool ValorPrevisto
        {
            get { return _valorPrevisto; }
            set { _valorPrevisto = value; }
        }
        public string PlanoConta
        {
            get { return _planoConta; }
            set { _planoConta = value; }
        }
        public string CentroCusto
        {
            get { return _centroCusto; }
            set { _centroCusto = value; }
        }
        public string Banco
        {
            get { return _banco; }
            set { _banco = value; }
        }
        public string Agencia
        {
            get { return _agencia; }
            set { _agencia = value; }
        }
        public string Conta
        {
            get { return _conta; }
            set { _conta = value; }
        }
        public string ChequeNumero
        {
            get { return _chequeNumero; }
            set { _chequeNumero = value; }
        }
        public string ContaControleNome
        {
            get { return _contaControleNome; }
            set { _contaControleNome = value; }
        }
        public string ContaDestinoNome
        {
            get { return _contaDestinoNome; }
            set { _contaDestinoNome = value; }
        }
        public string ContratoNumero
        {
            get { return _contratoNumero; }
            set { _contratoNumero = value; }
        }
        public string ContatoCpfCnpj
        {
            get { return _contatoCpfCnpj; }
            set { _contatoCpfCnpj = value; }
        }
        public string ContatoNomeRazaoSocial
        {
            get { return _contatoNomeRazaoSocial; }
            set { _contatoNomeRazaoSocial = value; }
        }
        public string NumeroPedido
        {
            get { return _numeroPedido; }
            set { _numeroPedido = value; }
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
                // Same mapping as ExtratoInfo: Credito gives "C" and any other value gives "D", so
                // the default Debito shows "D".
                if (_lancamentoTipo == LancamentoTipoEnum.Credito)
                    return "C";
                else
                    return "D";
            }
        }
        public string Observacoes
        {
            get { return _observacoes; }
            set { _observacoes = value; }
        }
        public string InformacaoFaturamento
        {
            get { return _informacaoFaturamento; }
            set { _informacaoFaturamento = value; }
        }
        public string ConciliacaoTransacaoHash
        {
            get { return _conciliacaoTransacaoHash; }
            set { _conciliacaoTransacaoHash = value; }
        }
        #endregion
    }
}
