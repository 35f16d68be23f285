/*
 * Holds one row of the payment-return view as a read-only object that is built only from a
 * SafeDataReader already on a row. The private constructor runs Fetch, and FetchObject copies each
 * column into a private field that a getter-only property returns. Most columns go through the
 * reader's typed getters, while several date columns are kept as untyped objects and the entry
 * timestamp is kept as a SmartDate. Id is the identity that the CSLA base class receives through
 * GetIdValue.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations;
using Csla;
using Csla.Data;
using CoreLibrary;

namespace FinanceiroLibrary.RetornaPagamentos
{
  /// <summary>
  /// Instances have no public constructor and no setters, so their values never change after
  /// FetchObject has run.
  /// </summary>
  [Serializable]
  public class RetornarPagamentoViewChildInfo : ReadOnlyBase<RetornarPagamentoViewChildInfo>
  {
    #region Business Properties and Methods

    #region Propriedades de Negócio - No Banco

    private Guid _id = Guid.Empty;
    /// <summary>
    /// Marks Id as the primary key and not an identity column for data-bound components.
    /// </summary>
    [System.ComponentModel.DataObjectField(true, false)]
    public Guid Id
    { get { return _id; } }

    private int _sequenciaLancamento;
    public int SequenciaLancamento
    { get { return _sequenciaLancamento; } }

    private Guid _contaControleId = Guid.Empty;
    public Guid ContaControleId
    { get { return _contaControleId; } }

    /// <summary>
    /// Holds whatever the reader's indexer returns for the column, with no typed conversion, so
    /// callers must check the runtime type before they use it.
    /// </summary>
    private object _data;
    public object Data
    { get { return _data; } }

    private Guid _documentoTipo = Guid.Empty;
    public Guid DocumentoTipo
    { get { return _documentoTipo; } }

    private string _documentoNumero = string.Empty;
    public string DocumentoNumero
    { get { return _documentoNumero; } }

    private string _notaFiscalNumero = string.Empty;
    public string NotaFiscalNumero
    { get { return _notaFiscalNumero; } }

    private string _descricao = string.Empty;
    public string Descricao
    { get { return _descricao; } }

    private string _referencia = string.Empty;
    public string Referencia
    { get { return _referencia; } }

    private decimal _valorBruto;
    public decimal ValorBruto
    { get { return _valorBruto; } }

    private decimal _valor;
    public decimal Valor
    { get { return _valor; } }

    private bool _valorPrevisto;
    public bool ValorPrevisto
    { get { return _valorPrevisto; } }

    private decimal _saldo;
    public decimal Saldo
    { get { return _saldo; } }

    private bool _verObservacoes;
    public bool VerObservacoes
    { get { return _verObservacoes; } }

    private Guid _planoContaId = Guid.Empty;
    public Guid PlanoContaId
    { get { return _planoContaId; } }

    private Guid _centroCustoId = Guid.Empty;
    public Guid CentroCustoId
    { get { return _centroCustoId; } }

    private Guid _contatoId = Guid.Empty;
    public Guid ContatoId
    { get { return _contatoId; } }

    private Guid _contratoId = Guid.Empty;
    public Guid ContratoId
    { get { return _contratoId; } }

    /// <summary>
    /// Created with emptyIsMin set to true, so an empty value counts as the minimum date.
    /// </summary>
    private SmartDate _entradaDataHora = new SmartDate(true);
    /// <summary>
    /// Returns the SmartDate's Date, so an empty entry time comes back as DateTime.MinValue rather
    /// than null.
    /// </summary>
    public DateTime EntradaDataHora
    { get { return _entradaDataHora.Date; } }

    /// <summary>
    /// Returns null when the SmartDate's text is empty, so an empty entry time becomes null instead
    /// of the minimum date.
    /// </summary>
    public DateTime? EntradaDataHoraString
    {
      get
      {
        if (string.IsNullOrEmpty(_entradaDataHora.Text))
          return null;
        return _entradaDataHora.Date;
      }
    }

    /// <summary>
    /// Like Data, this keeps the raw indexer value and is not converted to a date.
    /// </summary>
    private object _competenciaData;
    public object CompetenciaData
    { get { return _competenciaData; } }

    private bool _verificado;
    public bool Verificado
    { get { return _verificado; } }

    private bool _confirmado;
    public bool Confirmado
    { get { return _confirmado; } }

    private bool _movimentacaoInterna;
    public bool MovimentacaoInterna
    { get { return _movimentacaoInterna; } }

    private Guid _contaCapitalOrigemId = Guid.Empty;
    public Guid ContaCapitalOrigemId
    { get { return _contaCapitalOrigemId; } }

    private Guid _contaCapitalDestinoId = Guid.Empty;
    public Guid ContaCapitalDestinoId
    { get { return _contaCapitalDestinoId; } }

    private Guid _transferenciaNumero = Guid.Empty;
    public Guid TransferenciaNumero
    { get { return _transferenciaNumero; } }

    private string _banco = string.Empty;
    public string Banco
    { get { return _banco; } }

    private string _agencia = string.Empty;
    public string Agencia
    { get { return _agencia; } }

    private string _conta = string.Empty;
    public string Conta
    { get { return _conta; } }

    private string _chequeNumero = string.Empty;
    public string ChequeNumero
    { get { return _chequeNumero; } }

    private string _observacoes = string.Empty;
    public string Observacoes
    { get { return _observacoes; } }

    private decimal _adicionalCobranca;
    public decimal AdicionalCobranca
    { get { return _adicionalCobranca; } }

    private object _cobrancaProximoContatoData;
    public object CobrancaProximoContatoData
    { get { return _cobrancaProximoContatoData; } }

    private string _cobrancaSituacao = string.Empty;
    public string CobrancaSituacao
    { get { return _cobrancaSituacao; } }

    /// <summary>
    /// Read with GetByte, so the column must hold a byte-sized value (0 to 255), and any other type
    /// fails inside FetchObject.
    /// </summary>
    private byte _numeroRenegociacoes;
    public byte NumeroRenegociacoes
    { get { return _numeroRenegociacoes; } }

    private bool _emailEnviado;
    public bool EmailEnviado
    { get { return _emailEnviado; } }

    private object _emailEnviadoDataHora;
    public object EmailEnviadoDataHora
    { get { return _emailEnviadoDataHora; } }

    private decimal _valorRetencoes;
    public decimal ValorRetencoes
    { get { return _valorRetencoes; } }

    private decimal _valorDescontos;
    public decimal ValorDescontos
    { get { return _valorDescontos; } }

    private decimal _valorMultaJuros;
    public decimal ValorMultaJuros
    { get { return _valorMultaJuros; } }

    private Guid _contaControleDestinoId = Guid.Empty;
    public Guid ContaControleDestinoId
    { get { return _contaControleDestinoId; } }

    private bool _excluido;
    public bool Excluido
    { get { return _excluido; } }

    private string _lancamentoTipo = string.Empty;
    public string LancamentoTipo
    { get { return _lancamentoTipo; } }

    private bool _descricaoPadrao;
    public bool DescricaoPadrao
    { get { return _descricaoPadrao; } }

    private string _numeroPedido = string.Empty;
    public string NumeroPedido
    { get { return _numeroPedido; } }

    private Guid _unidadeOrganizacional = Guid.Empty;
    public Guid UnidadeOrganizacional
    { get { return _unidadeOrganizacional; } }

    private Guid _grupoGerencialId = Guid.Empty;
    public Guid GrupoGerencialId
    { get { return _grupoGerencialId; } }

    #endregion

    /// <summary>
    /// Supplies Id as the identity value the base class asks for, so two objects read from the same
    /// row report the same value.
    /// </summary>
    protected override object GetIdValue()
    {
      return _id;
    }

    /// <summary>
    /// Internal so that the list's fetch in this assembly creates the items, and the caller must
    /// already have called Read on the reader.
    /// </summary>
    internal static RetornarPagamentoViewChildInfo Get(SafeDataReader dr)
    {
      return new RetornarPagamentoViewChildInfo(dr);
    }

    private RetornarPagamentoViewChildInfo(SafeDataReader dr)
    {
      // Every field is filled here during construction.
      Fetch(dr);
    }

    /// <summary>
    /// Object columns are read first and FetchChildren runs second, and FetchChildren reads
    /// nothing.
    /// </summary>
    private void Fetch(SafeDataReader dr)
    {
      FetchObject(dr);
      FetchChildren(dr);
    }

    private void FetchObject(SafeDataReader dr)
    {
      try
      {
        // SafeDataReader's typed getters turn database NULLs into defaults, so a NULL Guid column
        // becomes Guid.Empty and a NULL string becomes an empty string.
        _id = dr.GetGuid("Id");
        _sequenciaLancamento = dr.GetInt32("SequenciaLancamento");
        _contaControleId = dr.GetGuid("ContaControleId");
        _data = dr["Data"];
        _documentoTipo = dr.GetGuid("DocumentoTipo");
        _documentoNumero = dr.GetString("DocumentoNumero");
        _notaFiscalNumero = dr.GetString("NotaFiscalNumero");
        _descricao = dr.GetString("Descricao");
        _referencia = dr.GetString("Referencia");
        _valorBruto = dr.GetDecimal("ValorBruto");
        _valor = dr.GetDecimal("Valor");
        _valorPrevisto = dr.GetBoolean("ValorPrevisto");
        _saldo = dr.GetDecimal("Saldo");
        _verObservacoes = dr.GetBoolean("VerObservacoes");
        _planoContaId = dr.GetGuid("PlanoContaId");
        _centroCustoId = dr.GetGuid("CentroCustoId");
        _contatoId = dr.GetGuid("ContatoId");
        _contratoId = dr.GetGuid("ContratoId");
        // Passes the initial field's EmptyIsMin setting, which is true, so the loaded date keeps
        // the same empty rule, and it is marked as local time.
        _entradaDataHora = dr.GetSmartDate("EntradaDataHora", _entradaDataHora.EmptyIsMin, DateTimeKind.Local);
        _competenciaData = dr["CompetenciaData"];
        _verificado = dr.GetBoolean("Verificado");
        _confirmado = dr.GetBoolean("Confirmado");
        _movimentacaoInterna = dr.GetBoolean("MovimentacaoInterna");
        _contaCapitalOrigemId = dr.GetGuid("ContaCapitalOrigemId");
        _contaCapitalDestinoId = dr.GetGuid("ContaCapitalDestinoId");
        _transferenciaNumero = dr.GetGuid("TransferenciaNumero");
        _banco = dr.GetString("Banco");
        _agencia = dr.GetString("Agencia");
        _conta = dr.GetString("Conta");
        _chequeNumero = dr.GetString("ChequeNumero");
        _observacoes = dr.GetString("Observacoes");
        _adicionalCobranca = dr.GetDecimal("AdicionalCobranca");
        _cobrancaProximoContatoData = dr["CobrancaProximoContatoData"];
        _cobrancaSituacao = dr.GetString("CobrancaSituacao");
        _numeroRenegociacoes = dr.GetByte("NumeroRenegociacoes");
        _emailEnviado = dr.GetBoolean("EmailEnviado");
        _emailEnviadoDataHora = dr["EmailEnviadoDataHora"];
        _valorRetencoes = dr.GetDecimal("ValorRetencoes");
        _valorDescontos = dr.GetDecimal("ValorDescontos");
        _valorMultaJuros = dr.GetDecimal("ValorMultaJuros");
        _contaControleDestinoId = dr.GetGuid("ContaControleDestinoId");
        _excluido = dr.GetBoolean("Excluido");
        _lancamentoTipo = dr.GetString("LancamentoTipo");
        _descricaoPadrao = dr.GetBoolean("DescricaoPadrao");
        _numeroPedido = dr.GetString("NumeroPedido");
        // The column is UnidadeOrganizacionalId, while the field and property names have no Id
        // suffix.
        _unidadeOrganizacional = dr.GetGuid("UnidadeOrganizacionalId");
        _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
      }
      catch (Exception ex)
      {
        // Any failed read, such as a missing column or a wrong type, is rethrown wrapped in
        // DataReaderException, so no partly filled object is returned.
        throw new DataReaderException(ex);
      }
    }

    /// <summary>
    /// Has an empty body, so Fetch loads no child data.
    /// </summary>
    private void FetchChildren(SafeDataReader dr)
    {
    }

    #endregion
  }
}
