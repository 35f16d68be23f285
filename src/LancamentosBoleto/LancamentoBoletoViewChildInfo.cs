/*
 * Holds one read-only row that joins a lancamento-boleto link with details of the boleto and of
 * the lancamento, for display and status checks. It is built only through the internal Get, which
 * takes a SafeDataReader that the caller has already placed on a row, and it never opens a
 * connection of its own. Every value is copied in once in FetchObject and then exposed through
 * getters. Dates are kept as SmartDate and exposed both as DateTime and as text. EntradaRejeitada
 * and BoletoGeradoEAtivo derive the boleto's state from the loaded flags and the situation code.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using CoreLibrary;
using FinanceiroLibrary.Lancamentos;

namespace FinanceiroLibrary.LancamentosBoleto
{
    [Serializable()]
    public class LancamentoBoletoViewChildInfo : ReadOnlyBase<LancamentoBoletoViewChildInfo>
    {
        #region Propriedades

        /// <summary>
        /// Key of the link row. It stays Guid.Empty until Fetch fills it, and GetIdValue returns
        /// it.
        /// </summary>
        Guid _id = Guid.Empty;
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        int _sequenciaLancamento;
        public int SequenciaLancamento
        {
            get
            {
                return _sequenciaLancamento;
            }
        }

        Guid _lancamentoId = Guid.Empty;
        public Guid LancamentoId
        {
            get
            {
                return _lancamentoId;
            }
        }

        Guid _boletoId = Guid.Empty;
        public Guid BoletoId
        {
            get
            {
                return _boletoId;
            }
        }

        Guid _contaBancariaId = Guid.Empty;
        public Guid ContaBancariaId
        {
            get
            {
                return _contaBancariaId;
            }
        }

        Guid _clienteId = Guid.Empty;
        public Guid ClienteId
        {
            get
            {
                return _clienteId;
            }
        }

        string _numeroDocumento = string.Empty;
        public string NumeroDocumento
        {
            get
            {
                return _numeroDocumento;
            }
        }

        /// <summary>
        /// Read with GetInt64, so the column must hold an integer that fits in a long.
        /// </summary>
        long _nossoNumero;
        public long NossoNumero
        {
            get
            {
                return _nossoNumero;
            }
        }

        string _moeda = string.Empty;
        public string Moeda
        {
            get
            {
                return _moeda;
            }
        }

        /// <summary>
        /// Kept as decimal, so monetary amounts come from the reader without floating-point
        /// rounding.
        /// </summary>
        decimal _valorDocumento;
        public decimal ValorDocumento
        {
            get
            {
                return _valorDocumento;
            }
        }

        string _especie = string.Empty;
        public string Especie
        {
            get
            {
                return _especie;
            }
        }

        /// <summary>
        /// SmartDate(true) treats an empty date as the minimum. If the column is null,
        /// DocumentoData returns DateTime.MinValue and DocumentoDataString returns an empty string.
        /// Every other SmartDate field in this class uses the same rule.
        /// </summary>
        SmartDate _documentoData = new SmartDate(true);
        public DateTime DocumentoData
        {
            get
            {
                return _documentoData.Date;
            }
        }
        public string DocumentoDataString
        {
            get
            {
                return _documentoData.Text;
            }
        }

        /// <summary>
        /// The flag and EmitidoDataHora are read from separate columns, and this class does not
        /// check them against each other. The same holds for each flag and its date below.
        /// </summary>
        bool _emitido;
        public bool Emitido
        {
            get
            {
                return _emitido;
            }
        }

        SmartDate _emitidoDataHora = new SmartDate(true);
        public DateTime EmitidoDataHora
        {
            get
            {
                return _emitidoDataHora.Date;
            }
        }
        public string EmitidoDataHoraString
        {
            get
            {
                return _emitidoDataHora.Text;
            }
        }

        /// <summary>
        /// Like the other dates, this one has both a DateTime getter and a text getter. The text
        /// getter is what shows a blank for a missing date instead of the minimum date.
        /// </summary>
        SmartDate _limiteDescontoData = new SmartDate(true);
        public DateTime LimiteDescontoData
        {
            get
            {
                return _limiteDescontoData.Date;
            }
        }
        public string LimiteDescontoDataString
        {
            get
            {
                return _limiteDescontoData.Text;
            }
        }

        SmartDate _vencimentoData = new SmartDate(true);
        public DateTime VencimentoData
        {
            get
            {
                return _vencimentoData.Date;
            }
        }
        public string VencimentoDataString
        {
            get
            {
                return _vencimentoData.Text;
            }
        }

        int _diasBaixaDevolucao;
        public int DiasBaixaDevolucao
        {
            get
            {
                return _diasBaixaDevolucao;
            }
        }

        int _diasProtesto;
        public int DiasProtesto
        {
            get
            {
                return _diasProtesto;
            }
        }

        /// <summary>
        /// Percentages are copied as stored. This class neither scales them nor checks their range.
        /// </summary>
        decimal _percentualDesconto;
        public decimal PercentualDesconto
        {
            get
            {
                return _percentualDesconto;
            }
        }

        decimal _percentualMultaAtraso;
        public decimal PercentualMultaAtraso
        {
            get
            {
                return _percentualMultaAtraso;
            }
        }

        decimal _percentualJurosDiaAtraso;
        public decimal PercentualJurosDiaAtraso
        {
            get
            {
                return _percentualJurosDiaAtraso;
            }
        }

        /// <summary>
        /// Each of the three instruction lines is a separate column. SafeDataReader gives an empty
        /// string for a null value, so these never return null.
        /// </summary>
        string _instrucaoCobranca1 = string.Empty;
        public string InstrucaoCobranca1
        {
            get
            {
                return _instrucaoCobranca1;
            }
        }

        string _instrucaoCobranca2 = string.Empty;
        public string InstrucaoCobranca2
        {
            get
            {
                return _instrucaoCobranca2;
            }
        }

        string _instrucaoCobranca3 = string.Empty;
        public string InstrucaoCobranca3
        {
            get
            {
                return _instrucaoCobranca3;
            }
        }

        string _instrucoesCaixa = string.Empty;
        public string InstrucoesCaixa
        {
            get
            {
                return _instrucoesCaixa;
            }
        }

        string _mensagemReciboSacado = string.Empty;
        public string MensagemReciboSacado
        {
            get
            {
                return _mensagemReciboSacado;
            }
        }

        bool _pago;
        public bool Pago
        {
            get
            {
                return _pago;
            }
        }

        SmartDate _pagoData = new SmartDate(true);
        public DateTime PagoData
        {
            get
            {
                return _pagoData.Date;
            }
        }
        public string PagoDataString
        {
            get
            {
                return _pagoData.Text;
            }
        }

        /// <summary>
        /// ValorPago, ValorJurosPago, ValorMultaPago and ValorTaxaCobranca are each read from their
        /// own column, and this class does not compute any one of them from the others.
        /// </summary>
        decimal _valorPago;
        public decimal ValorPago
        {
            get
            {
                return _valorPago;
            }
        }

        /// <summary>
        /// Filled from the column ValorBrutoLancamento, whose name differs from this property's.
        /// </summary>
        decimal _valorBruto;
        public decimal ValorBruto
        {
            get
            {
                return _valorBruto;
            }
        }

        decimal _valorJurosPago;
        public decimal ValorJurosPago
        {
            get
            {
                return _valorJurosPago;
            }
        }

        decimal _valorMultaPago;
        public decimal ValorMultaPago
        {
            get
            {
                return _valorMultaPago;
            }
        }

        decimal _valorTaxaCobranca;
        public decimal ValorTaxaCobranca
        {
            get
            {
                return _valorTaxaCobranca;
            }
        }

        bool _baixaGerada;
        public bool BaixaGerada
        {
            get
            {
                return _baixaGerada;
            }
        }

        SmartDate _baixaGeradaDataHora = new SmartDate(true);
        public DateTime BaixaGeradaDataHora
        {
            get
            {
                return _baixaGeradaDataHora.Date;
            }
        }
        public string BaixaGeradaDataHoraString
        {
            get
            {
                return _baixaGeradaDataHora.Text;
            }
        }

        bool _baixado;
        public bool Baixado
        {
            get
            {
                return _baixado;
            }
        }

        SmartDate _baixadoDataHora = new SmartDate(true);
        public DateTime BaixadoDataHora
        {
            get
            {
                return _baixadoDataHora.Date;
            }
        }
        public string BaixadoDataHoraString
        {
            get
            {
                return _baixadoDataHora.Text;
            }
        }

        string _baixadoMotivo = string.Empty;
        public string BaixadoMotivo
        {
            get
            {
                return _baixadoMotivo;
            }
        }

        /// <summary>
        /// Compared with 3 in EntradaRejeitada. No other code is interpreted in this class, and
        /// SituacaoDescricao is kept as loaded text.
        /// </summary>
        int _situacaoCodigo;
        public int SituacaoCodigo
        {
            get
            {
                return _situacaoCodigo;
            }
        }

        string _situacaoDescricao = string.Empty;
        public string SituacaoDescricao
        {
            get
            {
                return _situacaoDescricao;
            }
        }

        SmartDate _situacaoData = new SmartDate(true);
        public DateTime SituacaoData
        {
            get
            {
                return _situacaoData.Date;
            }
        }
        public string SituacaoDataString
        {
            get
            {
                return _situacaoData.Text;
            }
        }

        bool _impresso;
        public bool Impresso
        {
            get
            {
                return _impresso;
            }
        }

        SmartDate _impressoDataHora = new SmartDate(true);
        public DateTime ImpressoDataHora
        {
            get
            {
                return _impressoDataHora.Date;
            }
        }
        public string ImpressoDataHoraString
        {
            get
            {
                return _impressoDataHora.Text;
            }
        }

        /// <summary>
        /// RemessaPendente and RemessaGerada are two independent columns, and neither is derived
        /// from the other here.
        /// </summary>
        bool _remessaPendente;
        public bool RemessaPendente
        {
            get
            {
                return _remessaPendente;
            }
        }

        bool _remessaGerada;
        public bool RemessaGerada
        {
            get
            {
                return _remessaGerada;
            }
        }

        SmartDate _remessaGeradaDataHora = new SmartDate(true);
        public DateTime RemessaGeradaDataHora
        {
            get
            {
                return _remessaGeradaDataHora.Date;
            }
        }
        public string RemessaGeradaDataHoraString
        {
            get
            {
                return _remessaGeradaDataHora.Text;
            }
        }

        bool _emailEnviado;
        public bool EmailEnviado
        {
            get
            {
                return _emailEnviado;
            }
        }

        SmartDate _emailEnviadoDataHora = new SmartDate(true);
        public DateTime EmailEnviadoDataHora
        {
            get
            {
                return _emailEnviadoDataHora.Date;
            }
        }
        public string EmailEnviadoDataHoraString
        {
            get
            {
                return _emailEnviadoDataHora.Text;
            }
        }

        bool _registrado;
        public bool Registrado
        {
            get 
            {
                return _registrado;
            }
        }

        decimal _valorLiquidoLancamento;
        public decimal ValorLiquidoLancamento
        {
            get
            {
                return _valorLiquidoLancamento;
            }
        }

        decimal _adicionalCobranca;
        public decimal AdicionalCobranca
        {
            get
            {
                return _adicionalCobranca;
            }
        }

        /// <summary>
        /// Read from a column named IdBoleto, which is separate from the BoletoId column, and the
        /// two are not compared here.
        /// </summary>
        Guid _idBoleto = Guid.Empty;
        public Guid IdBoleto {
            get
            {
                return _idBoleto;
            }
        }

        /// <summary>
        /// Only a DateTime getter is exposed, so a null DataLancamento appears as
        /// DateTime.MinValue.
        /// </summary>
        SmartDate _dataLancamento = new SmartDate(true);
        public DateTime DataLancamento
        {
            get {
                return _dataLancamento.Date;
            }
        }

        string _documentoNumero = string.Empty;
        public string DocumentoNumero {
            get { return _documentoNumero; }
        }

        string _descricao = string.Empty;
        public string Descricao
        {
            get {
                return _descricao;
            }
        }

        /// <summary>
        /// Defaults to Debito, and Fetch replaces it with the value that
        /// LancamentoTipoListValue.GetEnum returns for the stored code.
        /// </summary>
        LancamentoTipoEnum _lancamentoTipo = LancamentoTipoEnum.Debito;
        public LancamentoTipoEnum LancamentoTipo
        {
            get { return _lancamentoTipo;}
        }

        /// <summary>
        /// Computed on each get from the enum through LancamentoTipoListValue, so the code and the
        /// description always match LancamentoTipo.
        /// </summary>
        public string LancamentoTipoCodigo
        {
            get { return LancamentoTipoListValue.GetCodigo(_lancamentoTipo); }
        }

        public string LancamentoTipoDescricao
        {
            get { return LancamentoTipoListValue.GetValor(_lancamentoTipo); }
        }

        string _referencia = string.Empty;
        public string Referencia
        {
            get
            {
                return _referencia;
            }
        }

        bool _pagamentoDuplicado;
        public bool PagamentoDuplicado
        {
            get
            {
                return _pagamentoDuplicado;
            }
        }

        #endregion

        #region Construtor

        protected override object GetIdValue()
        {
            return _id;
        }

        /// <summary>
        /// Does not advance the reader. The caller owns the reader and its Read loop and must call
        /// this once for each row.
        /// </summary>
        internal static LancamentoBoletoViewChildInfo Get(SafeDataReader dr)
        {
            return new LancamentoBoletoViewChildInfo(dr);
        }

        private LancamentoBoletoViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }
        /// <summary>
        /// Loads the fields first, then the children. FetchChildren is empty, so only the fields
        /// are filled.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }
        #endregion
        /// <summary>
        /// Maps each column by name into its field. SafeDataReader turns database nulls into
        /// defaults: an empty string, zero, false, or Guid.Empty. Any other reader error, such as a
        /// column missing from the result set, is wrapped in DataReaderException, and the whole row
        /// fails.
        /// </summary>
        private void FetchObject(SafeDataReader dr){

            try
            {
                _id = dr.GetGuid("Id");
                _sequenciaLancamento = dr.GetInt32("SequenciaLancamento");
                _lancamentoId = dr.GetGuid("LancamentoId");
                _boletoId = dr.GetGuid("BoletoId");
                _contaBancariaId = dr.GetGuid("ContaBancariaId");
                _clienteId = dr.GetGuid("ClienteId");
                _numeroDocumento = dr.GetString("NumeroDocumento");
                _nossoNumero = dr.GetInt64("NossoNumero");
                _moeda = dr.GetString("Moeda");
                _valorDocumento = dr.GetDecimal("ValorDocumento");
                _especie = dr.GetString("Especie");
                // Each date passes its own field's EmptyIsMin, so a null column keeps the
                // empty-is-min rule set by the initializer. Values are marked as local time.
                _documentoData = dr.GetSmartDate("DocumentoData", _documentoData.EmptyIsMin, DateTimeKind.Local);
                _emitido = dr.GetBoolean("Emitido");
                _emitidoDataHora = dr.GetSmartDate("EmitidoDataHora", _emitidoDataHora.EmptyIsMin, DateTimeKind.Local);
                _limiteDescontoData = dr.GetSmartDate("LimiteDescontoData", _limiteDescontoData.EmptyIsMin, DateTimeKind.Local);
                _vencimentoData = dr.GetSmartDate("VencimentoData", _vencimentoData.EmptyIsMin, DateTimeKind.Local);
                _diasBaixaDevolucao = dr.GetInt32("DiasBaixaDevolucao");
                _diasProtesto = dr.GetInt32("DiasProtesto");
                _percentualDesconto = dr.GetDecimal("PercentualDesconto");
                _percentualMultaAtraso = dr.GetDecimal("PercentualMultaAtraso");
                _percentualJurosDiaAtraso = dr.GetDecimal("PercentualJurosDiaAtraso");
                _instrucaoCobranca1 = dr.GetString("InstrucaoCobranca1");
                _instrucaoCobranca2 = dr.GetString("InstrucaoCobranca2");
                _instrucaoCobranca3 = dr.GetString("InstrucaoCobranca3");
                _instrucoesCaixa = dr.GetString("InstrucoesCaixa");
                _mensagemReciboSacado = dr.GetString("MensagemReciboSacado");
                _pago = dr.GetBoolean("Pago");
                _pagoData = dr.GetSmartDate("PagoData", _pagoData.EmptyIsMin, DateTimeKind.Local);
                _valorPago = dr.GetDecimal("ValorPago");
                _valorJurosPago = dr.GetDecimal("ValorJurosPago");
                _valorMultaPago = dr.GetDecimal("ValorMultaPago");
                _valorTaxaCobranca = dr.GetDecimal("ValorTaxaCobranca");
                _baixaGerada = dr.GetBoolean("BaixaGerada");
                _baixaGeradaDataHora = dr.GetSmartDate("BaixaGeradaDataHora", _baixaGeradaDataHora.EmptyIsMin, DateTimeKind.Local);
                _baixado = dr.GetBoolean("Baixado");
                _baixadoDataHora = dr.GetSmartDate("BaixadoDataHora", _baixadoDataHora.EmptyIsMin, DateTimeKind.Local);
                _baixadoMotivo = dr.GetString("BaixadoMotivo");
                _situacaoCodigo = dr.GetInt32("SituacaoCodigo");
                _situacaoDescricao = dr.GetString("SituacaoDescricao");
                _situacaoData = dr.GetSmartDate("SituacaoData", _situacaoData.EmptyIsMin, DateTimeKind.Local);
                _impresso = dr.GetBoolean("Impresso");
                _impressoDataHora = dr.GetSmartDate("ImpressoDataHora", _impressoDataHora.EmptyIsMin, DateTimeKind.Local);
                _remessaPendente = dr.GetBoolean("RemessaPendente");
                _remessaGerada = dr.GetBoolean("RemessaGerada");
                _remessaGeradaDataHora = dr.GetSmartDate("RemessaGeradaDataHora", _remessaGeradaDataHora.EmptyIsMin, DateTimeKind.Local);
                _emailEnviado = dr.GetBoolean("EmailEnviado");
                _emailEnviadoDataHora = dr.GetSmartDate("EmailEnviadoDataHora", _emailEnviadoDataHora.EmptyIsMin, DateTimeKind.Local);
                _registrado = dr.GetBoolean("Registrado");
                _valorLiquidoLancamento = dr.GetDecimal("ValorLiquidoLancamento");
                _adicionalCobranca = dr.GetDecimal("AdicionalCobranca");
                _idBoleto = dr.GetGuid("IdBoleto");
                _valorBruto = dr.GetDecimal("ValorBrutoLancamento");
                _dataLancamento = dr.GetSmartDate("DataLancamento", _dataLancamento.EmptyIsMin, DateTimeKind.Local);
                _documentoNumero = dr.GetString("DocumentoNumero");
                _descricao = dr.GetString("Descricao");
                // The stored type comes as a string code and is turned into the enum here. The
                // code and description getters depend on this conversion.
                _lancamentoTipo = LancamentoTipoListValue.GetEnum(dr.GetString("LancamentoTipo"));
                _referencia = dr.GetString("Referencia");
                _pagamentoDuplicado = dr.GetBoolean("PagamentoDuplicado");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        /// <summary>
        /// True only for situation code 3, which the inline comment names as a rejected entry. For
        /// example, SituacaoCodigo 3 gives true and 2 gives false.
        /// </summary>
        public bool EntradaRejeitada
        {
            get
            {
                return SituacaoCodigo == 3; // Entrada Rejeitada
            }
        }

        /// <summary>
        /// A boleto counts as active only when it has no write-off generated, is not written off,
        /// is not paid, and its entry was not rejected. For example, Pago false, BaixaGerada false,
        /// Baixado false and SituacaoCodigo 2 give true, while Pago true alone gives false.
        /// </summary>
        public bool BoletoGeradoEAtivo()
        {
            return !BaixaGerada && !Baixado && !Pago && !EntradaRejeitada;
        }
    }
}
