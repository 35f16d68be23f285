/*
 * Models one bank slip (boleto) as a CSLA business object. Property setters normalize input and
 * keep derived values in step, and CSLA validation plus per-bank rules decide whether a save may
 * proceed. DataPortal methods read and write the row through the Financeiro_Boletos_* stored
 * procedures. Static helpers build remittance files: each boleto is reloaded, adapted to a
 * BoletoNet object and added to the collection that ArquivoRemessa writes. Other helpers process
 * CNAB400/CNAB240 return lines: they find the boleto by nosso número, record the occurrence,
 * update the paid and written-off state, save, and reconcile the linked lancamentos, while
 * collecting tariffs that LancarTarifaBoleto later posts. The Try methods and many helpers report
 * through a Mensagem; the return processors instead append failures to ref strings, and
 * GerarArquivoRemessa leaves its outcome text in the static MensagemBoleto.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using CoreLibrary;
using CoreLibrary.Business;
using CytatorSqlConnection = CoreLibrary.OtmSqlConnection;
using CytatorSqlCommand = CoreLibrary.OtmSqlCommand;
using Csla;
using Csla.Data;
using Csla.Validation;
using FinanceiroLibrary;
using FinanceiroLibrary.Boletos;
using FinanceiroLibrary.Boletos.Arquivos;
using FinanceiroLibrary.Boletos.Ocorrencias;
using FinanceiroLibrary.Contas;
using FinanceiroLibrary.Contas.ContasCobranca;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.LancamentosBoleto;
using Mensagens;
using OtimizaCoreSF;
using OtimizaCsla;
using PrincipalLibrary.Historicos;
using UtilLibrary;
using E_System = System;
using Cytator_Sql = CoreLibrary.CoreDatabase;
using Ws_pro = Mensagens;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using BoletoNet;
using System.Text;

namespace FinanceiroLibrary.Boletos
{
    /// <summary>
    /// Serializable so the CSLA data portal can move instances between client and server. The base
    /// class HistoricoBusinessBase&lt;Boleto&gt; provides the HasData, ReadData and
    /// AttributesHaveChanged members used below.
    /// </summary>
    [Serializable()]
    public class Boleto : HistoricoBusinessBase<Boleto>
    {
        #region Atributos

        /// <summary>
        /// Connection string taken from the connection that fetched or inserted this row, or handed
        /// in by the child Get. DataPortal_Update opens exactly this connection, while fetch,
        /// insert and delete always open CoreDatabase.PrincipalConnections. It stays unset on a new
        /// object and when a fetch finds no row.
        /// </summary>
        private string _databaseConnection;

        [NotUndoable()]
        private Guid _id = Guid.NewGuid();

        /// <summary>
        /// Foreign keys stay Guid.Empty until they are assigned through the properties or through
        /// DefinirContaBancaria/DefinirCliente.
        /// </summary>
        private Guid _contaBancariaId = Guid.Empty;
        private Guid _clienteId = Guid.Empty;

        private string _numeroDocumento = string.Empty;
        /// <summary>
        /// Numeric nosso número. ObterProximoNossoNumero proposes values, and CheckDataBaseRules
        /// puts this value into its message when the IX_..._ContaBancariaId_NossoNumero index
        /// rejects a save.
        /// </summary>
        private long _nossoNumero = 0L;
        private string _moeda = "R$ (Reais)";
        private decimal _valorDocumento = 0M;
        private string _especie = string.Empty;
        /// <summary>
        /// Defaults to today. The seven-day minimum enforced in VencimentoData and in
        /// ValidarRegrasDoBoleto is measured from this date.
        /// </summary>
        private SmartDate _documentoData = new SmartDate(DateTime.Today);
        private bool _emitido = false;
        /// <summary>
        /// SmartDate(true) treats an empty date as DateTime.MinValue in comparisons.
        /// VencimentoData_Edit and DiasLimiteDesconto test for MinValue to detect an empty date.
        /// </summary>
        private SmartDate _emitidoDataHora = new SmartDate(true);

        /// <summary>
        /// Has no setter of its own. Only DiasLimiteDesconto writes it, as VencimentoData minus
        /// that many days, and FetchObject loads it.
        /// </summary>
        private SmartDate _limiteDescontoData = new SmartDate(true);
        private SmartDate _vencimentoData = new SmartDate(true);
        private int _diasBaixaDevolucao = 0;
        private int _diasProtesto = 0;
        private decimal _percentualDesconto = 0M;
        private decimal _percentualMultaAtraso = 0M;
        private decimal _percentualJurosDiaAtraso = 0M;

        private string _instrucaoCobranca1 = string.Empty;
        private string _instrucaoCobranca2 = string.Empty;
        private string _instrucaoCobranca3 = string.Empty;
        private string _instrucoesCaixa = string.Empty;
        private string _mensagemReciboSacado = string.Empty;
        private bool _pago = false;
        private SmartDate _pagoData = new SmartDate(true);
        private decimal _valorPago = 0M;
        private decimal _valorJurosPago = 0M;
        private decimal _valorMultaPago = 0M;
        private decimal _valorTaxaCobranca = 0M;
        private bool _baixaGerada = false;
        private SmartDate _baixaGeradaDataHora = new SmartDate(true);
        private bool _baixado = false;
        private SmartDate _baixadoDataHora = new SmartDate(true);
        private string _baixadoMotivo = string.Empty;
        /// <summary>
        /// Stays 0 until AtualizarSituacaoBoleto or a fetch sets it. BaixarBoleto requests a
        /// remittance only when the code is non-zero, code 2 marks the boleto Registrado during
        /// return processing, and code 3 makes EntradaRejeitada true.
        /// </summary>
        private int _situacaoCodigo = 0;
        private string _situacaoDescricao = ("ENTRADA GERADA").ToUpper();
        private SmartDate _situacaoData = new SmartDate(true);
        private bool _impresso = false;
        private SmartDate _impressoDataHora = new SmartDate(true);
        /// <summary>
        /// Asks the next remittance to include this boleto. BaixarBoleto and
        /// MarcarBoletoComoImpresso set it, and AcumularBoletosDaRemessa reads it. It is cleared
        /// when the boleto goes into a remittance or when a return line reports it paid.
        /// </summary>
        private bool _remessaPendente = false;
        private bool _remessaGerada = false;
        private SmartDate _remessaGeradaDataHora = new SmartDate(true);
        private bool _emailEnviado = false;
        private SmartDate _emailEnviadoDataHora = new SmartDate(true);
        /// <summary>
        /// Becomes true when a return line carries situation code 2. While it is false,
        /// MarcarBoletoComoImpresso also sets RemessaPendente.
        /// </summary>
        private bool _registrado = false;

        /// <summary>
        /// Client, account and unit display fields are filled only by FetchObject or the Definir*
        /// methods. They are not among the insert or update parameters, so this class never writes
        /// them to the boleto row.
        /// </summary>
        private string _clienteCpfCnpj = string.Empty;
        private string _clienteNomeRazaoSocial = string.Empty;
        private string _clienteNomeFantasia = string.Empty;

        private string _nomeIdentificacaoRapida = string.Empty;
        private string _contaNome = string.Empty;
        private Guid _unidadeOrganizacionalId = Guid.Empty;

        private decimal _valorAbatimento = 0M;
        private int _diasLimiteDesconto = 0;
        private int _diasNaoReceber = 0;
        private decimal _valorDesconto = 0M;
        private decimal _valorDescontoConcedido = 0M;
        private bool _aceite = false;
        private bool _enviarProtesto = false;
        /// <summary>
        /// Audit fields stamped by the Save override, always with the current user name and local
        /// time.
        /// </summary>
        private SmartDate _ultimaAlteracaoDataHora = new SmartDate(true);
        private string _ultimaAlteracaoUsuario = string.Empty;
        private SmartDate _entradaDataHora = new SmartDate(true);
        private string _entradaUsuario = string.Empty;

        private byte[] _registroVersao;

        /// <summary>
        /// Caches the account loaded by NumeroDocumentoRule. It is loaded only on a run that finds
        /// the cache null, so later runs skip the lookup.
        /// </summary>
        private Contas.Conta _contaBoleto = null;

        #endregion

        #region Propriedades

        /// <summary>
        /// Read-only key. DataObjectField(true, true) marks it as primary key and identity for
        /// data-binding designers.
        /// </summary>
        [DataObjectField(true, true)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            get { return _id; }
        }

        [NotNotifyPropertyChange]
        public Guid ContaBancariaId
        {
            get { return _contaBancariaId; }
            // Every setter here compares with the stored value and calls PropertyHasChanged only
            // on a real change. In CSLA that call marks the object dirty, reruns that property's
            // rules and raises PropertyChanged, so assigning an identical value leaves IsDirty
            // untouched.
            set
            {
                if (!_contaBancariaId.Equals(value))
                {
                    _contaBancariaId = value;
                    PropertyHasChanged("ContaBancariaId");
                }
            }
        }

        [NotNotifyPropertyChange]
        public Guid ClienteId
        {
            get { return _clienteId; }
            set
            {
                if (!_clienteId.Equals(value))
                {
                    _clienteId = value;
                    PropertyHasChanged("ClienteId");
                }
            }
        }


        public String NumeroDocumento
        {
            get { return _numeroDocumento; }
            // String setters turn null into an empty string and trim before comparing. As a result
            // ' 123 ' and '123' count as the same value, and the backing fields never hold null.
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_numeroDocumento.Equals(value))
                {
                    _numeroDocumento = value;
                    PropertyHasChanged("NumeroDocumento");
                }
            }
        }

        public Int64 NossoNumero
        {
            get { return _nossoNumero; }
            set
            {
                if (!_nossoNumero.Equals(value))
                {
                    _nossoNumero = value;
                    PropertyHasChanged("NossoNumero");
                }
            }
        }

        public String Moeda
        {
            get { return _moeda; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_moeda.Equals(value))
                {
                    _moeda = value;
                    PropertyHasChanged("Moeda");
                }
            }
        }

        [DisplayName("Valor Documento")]
        public Decimal ValorDocumento
        {
            get { return _valorDocumento; }
            set
            {
                if (!_valorDocumento.Equals(value))
                {
                    _valorDocumento = value;
                    PropertyHasChanged("ValorDocumento");
                }
            }
        }

        [DisplayName("Espécie")]
        public String Especie
        {
            get { return _especie; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_especie.Equals(value))
                {
                    _especie = value;
                    PropertyHasChanged("Especie");
                }
            }
        }

        [DisplayName("Documento Data")]
        public DateTime DocumentoData
        {
            // DocumentoData and DocumentoDataString are two views of one SmartDate. Both setters
            // announce both names, so bound controls that show either one refresh; every date pair
            // below follows the same pattern.
            get { return _documentoData.Date; }
            set
            {
                if (!_documentoData.Date.Equals(value))
                {
                    _documentoData = new SmartDate(value);
                    PropertyHasChanged("DocumentoDataString");
                    PropertyHasChanged("DocumentoData");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String DocumentoDataString
        {
            get { return _documentoData.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                // Compares the SmartDate with the trimmed text and then writes through Text, so
                // SmartDate does the parsing; empty text produces an empty date.
                if (!_documentoData.Equals(value))
                {
                    _documentoData.Text = value;
                    PropertyHasChanged("DocumentoDataString");
                    PropertyHasChanged("DocumentoData");
                }
            }
        }

        public Boolean Emitido
        {
            get { return _emitido; }
            set
            {
                if (!_emitido.Equals(value))
                {
                    _emitido = value;
                    PropertyHasChanged("Emitido");
                }
            }
        }

        [DisplayName("Emitido Data Hora")]
        public DateTime EmitidoDataHora
        {
            get { return _emitidoDataHora.Date; }
            set
            {
                if (!_emitidoDataHora.Date.Equals(value))
                {
                    _emitidoDataHora = new SmartDate(value);
                    PropertyHasChanged("EmitidoDataHoraString");
                    PropertyHasChanged("EmitidoDataHora");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String EmitidoDataHoraString
        {
            get { return _emitidoDataHora.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_emitidoDataHora.Equals(value))
                {
                    _emitidoDataHora.Text = value;
                    PropertyHasChanged("EmitidoDataHoraString");
                    PropertyHasChanged("EmitidoDataHora");
                }
            }
        }

        /// <summary>
        /// Read-only here; see DiasLimiteDesconto for how the value is derived.
        /// </summary>
        [DisplayName("Data Limite Desconto")]
        public DateTime LimiteDescontoData
        {
            get { return _limiteDescontoData.Date; }
        }

        [NotNotifyPropertyChange]
        public String LimiteDescontoDataString
        {
            get { return _limiteDescontoData.Text; }
        }

        [DisplayName("Vencimento Data")]
        public DateTime VencimentoData
        {
            get { return _vencimentoData.Date; }
            set
            {
                // The incoming value is compared before any adjustment, so the stored date can
                // differ from what the caller passed in.
                if (!_vencimentoData.Date.Equals(value))
                {
                    Contas.Conta conta;
                    // If the account lookup fails, the seven-day rule is skipped and only the
                    // weekend shift below is applied.
                    if (Contas.Conta.TryGet(this.ContaBancariaId, out conta).Sucesso)
                    {
                        // For bank code 748 the due date is pushed to exactly DocumentoData plus
                        // seven days when it falls sooner. Example: a DocumentoData on a Monday
                        // and a value on the following Wednesday gives 2 days, so the value
                        // becomes the next Monday. ValidarRegrasDoBoleto enforces the same gap
                        // again at save time.
                        if (conta.BancoCodigo == 748)
                        {
                            TimeSpan dias = (value - this.DocumentoData);
                            if (dias.Days < 7)
                            {
                                value = this.DocumentoData.AddDays(7);
                            }
                        }
                    }
                    // CalcularDiaUtil moves a Saturday or Sunday to Monday. This setter does not
                    // recompute _limiteDescontoData, so DiasLimiteDesconto has to be set after the
                    // due date for the discount limit to follow the new date.
                    _vencimentoData = new SmartDate(CalcularDiaUtil(value));
                    PropertyHasChanged("VencimentoDataString");
                    PropertyHasChanged("VencimentoData");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String VencimentoDataString
        {
            get { return _vencimentoData.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                // Text written here is stored exactly as given. The seven-day and weekend
                // adjustments of VencimentoData do not run on this path, and that includes calls
                // arriving from VencimentoData_Edit.
                if (!_vencimentoData.Equals(value))
                {
                    _vencimentoData.Text = value;
                    PropertyHasChanged("VencimentoDataString");
                    PropertyHasChanged("VencimentoData");
                }
            }
        }

        /// <summary>
        /// Nullable view for date pickers. An empty SmartDate (MinValue) reads as null, and writing
        /// null stores an empty date.
        /// </summary>
        public Nullable<DateTime> VencimentoData_Edit
        {
            get
            {
                if (_vencimentoData.Date == DateTime.MinValue)
                    return null;

                return _vencimentoData.Date;
            }
            set
            {
                if (!value.HasValue)
                    VencimentoDataString = "";
                else
                    VencimentoDataString = value.Value.ToString("dd/MM/yyyy");
            }
        }

        [DisplayName("Dias Baixa Devolução")]
        public Int32 DiasBaixaDevolucao
        {
            get { return _diasBaixaDevolucao; }
            set
            {
                if (!_diasBaixaDevolucao.Equals(value))
                {
                    _diasBaixaDevolucao = value;
                    PropertyHasChanged("DiasBaixaDevolucao");
                }
            }
        }

        [DisplayName("Dias Protesto")]
        public Int32 DiasProtesto
        {
            get { return _diasProtesto; }
            set
            {
                if (!_diasProtesto.Equals(value))
                {
                    _diasProtesto = value;
                    PropertyHasChanged("DiasProtesto");
                }
            }
        }

        [DisplayName("Percentual Desconto")]
        public Decimal PercentualDesconto
        {
            get { return _percentualDesconto; }
            set
            {
                if (!_percentualDesconto.Equals(value))
                {
                    _percentualDesconto = value;
                    // Setting the percentage recomputes ValorDesconto from the current
                    // ValorDocumento, and ValorDesconto's setter recomputes the percentage in
                    // turn. The two setters keep calling each other until a recomputed value
                    // equals the stored one. Example: ValorDocumento 200 at 10 percent gives 20;
                    // 20*100/200 = 10 equals the stored percentage, so the chain stops. Later
                    // changes to ValorDocumento recompute neither value.
                    this.ValorDesconto = _valorDocumento * (_percentualDesconto / 100);
                    PropertyHasChanged("PercentualDesconto");
                    PropertyHasChanged("ValorDesconto");
                }
            }
        }

        [DisplayName("Percentual Multa Atraso")]
        public Decimal PercentualMultaAtraso
        {
            get { return _percentualMultaAtraso; }
            set
            {
                if (!_percentualMultaAtraso.Equals(value))
                {
                    _percentualMultaAtraso = value;
                    PropertyHasChanged("PercentualMultaAtraso");
                }
            }
        }

        [DisplayName("Percentual Juros Dia de Atraso")]
        public Decimal PercentualJurosDiaAtraso
        {
            get { return _percentualJurosDiaAtraso; }
            set
            {
                if (!_percentualJurosDiaAtraso.Equals(value))
                {
                    _percentualJurosDiaAtraso = value;
                    PropertyHasChanged("PercentualJurosDiaAtraso");
                }
            }
        }

        [DisplayName("Instrução Cobrança 1")]
        public String InstrucaoCobranca1
        {
            get { return _instrucaoCobranca1; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_instrucaoCobranca1.Equals(value))
                {
                    _instrucaoCobranca1 = value;
                    PropertyHasChanged("InstrucaoCobranca1");
                }
            }
        }

        [DisplayName("Instrução Cobrança 2")]
        public String InstrucaoCobranca2
        {
            get { return _instrucaoCobranca2; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_instrucaoCobranca2.Equals(value))
                {
                    _instrucaoCobranca2 = value;
                    PropertyHasChanged("InstrucaoCobranca2");
                }
            }
        }

        [DisplayName("Instrução Cobrança 3")]
        public String InstrucaoCobranca3
        {
            get { return _instrucaoCobranca3; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_instrucaoCobranca3.Equals(value))
                {
                    _instrucaoCobranca3 = value;
                    PropertyHasChanged("InstrucaoCobranca3");
                }
            }
        }

        [DisplayName("Instruções Caixa")]
        public String InstrucoesCaixa
        {
            get { return _instrucoesCaixa; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_instrucoesCaixa.Equals(value))
                {
                    _instrucoesCaixa = value;
                    PropertyHasChanged("InstrucoesCaixa");
                }
            }
        }

        [DisplayName("Mensagem Recibo Sacado")]
        public String MensagemReciboSacado
        {
            get { return _mensagemReciboSacado; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_mensagemReciboSacado.Equals(value))
                {
                    _mensagemReciboSacado = value;
                    PropertyHasChanged("MensagemReciboSacado");
                }
            }
        }

        public Boolean Pago
        {
            get { return _pago; }
            set
            {
                if (!_pago.Equals(value))
                {
                    _pago = value;
                    PropertyHasChanged("Pago");
                }
            }
        }

        [DisplayName("Pago Data")]
        public DateTime PagoData
        {
            get { return _pagoData.Date; }
            set
            {
                if (!_pagoData.Date.Equals(value))
                {
                    _pagoData = new SmartDate(value);
                    PropertyHasChanged("PagoDataString");
                    PropertyHasChanged("PagoData");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String PagoDataString
        {
            get { return _pagoData.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_pagoData.Equals(value))
                {
                    _pagoData.Text = value;
                    PropertyHasChanged("PagoDataString");
                    PropertyHasChanged("PagoData");
                }
            }
        }

        [DisplayName("Valor Pago")]
        public Decimal ValorPago
        {
            get { return _valorPago; }
            set
            {
                if (!_valorPago.Equals(value))
                {
                    _valorPago = value;
                    PropertyHasChanged("ValorPago");
                }
            }
        }

        [DisplayName("Valor Juros Pago")]
        public Decimal ValorJurosPago
        {
            get { return _valorJurosPago; }
            set
            {
                if (!_valorJurosPago.Equals(value))
                {
                    _valorJurosPago = value;
                    PropertyHasChanged("ValorJurosPago");
                }
            }
        }

        [DisplayName("Valor Multa Pago")]
        public Decimal ValorMultaPago
        {
            get { return _valorMultaPago; }
            set
            {
                if (!_valorMultaPago.Equals(value))
                {
                    _valorMultaPago = value;
                    PropertyHasChanged("ValorMultaPago");
                }
            }
        }

        [DisplayName("Valor Taxa Cobrança")]
        public Decimal ValorTaxaCobranca
        {
            get { return _valorTaxaCobranca; }
            set
            {
                if (!_valorTaxaCobranca.Equals(value))
                {
                    _valorTaxaCobranca = value;
                    PropertyHasChanged("ValorTaxaCobranca");
                }
            }
        }

        [DisplayName("Baixa Gerada")]
        public Boolean BaixaGerada
        {
            get { return _baixaGerada; }
            set
            {
                if (!_baixaGerada.Equals(value))
                {
                    _baixaGerada = value;
                    PropertyHasChanged("BaixaGerada");
                }
            }
        }

        [DisplayName("Baixa Gerada DataHora")]
        public DateTime BaixaGeradaDataHora
        {
            get { return _baixaGeradaDataHora.Date; }
            set
            {
                if (!_baixaGeradaDataHora.Date.Equals(value))
                {
                    _baixaGeradaDataHora = new SmartDate(value);
                    PropertyHasChanged("BaixaGeradaDataHoraString");
                    PropertyHasChanged("BaixaGeradaDataHora");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String BaixaGeradaDataHoraString
        {
            get { return _baixaGeradaDataHora.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_baixaGeradaDataHora.Equals(value))
                {
                    _baixaGeradaDataHora.Text = value;
                    PropertyHasChanged("BaixaGeradaDataHoraString");
                    PropertyHasChanged("BaixaGeradaDataHora");
                }
            }
        }

        public Boolean Baixado
        {
            get { return _baixado; }
            set
            {
                if (!_baixado.Equals(value))
                {
                    _baixado = value;
                    PropertyHasChanged("Baixado");
                }
            }
        }

        [DisplayName("Baixado DataHora")]
        public DateTime BaixadoDataHora
        {
            get { return _baixadoDataHora.Date; }
            set
            {
                if (!_baixadoDataHora.Date.Equals(value))
                {
                    _baixadoDataHora = new SmartDate(value);
                    PropertyHasChanged("BaixadoDataHoraString");
                    PropertyHasChanged("BaixadoDataHora");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String BaixadoDataHoraString
        {
            get { return _baixadoDataHora.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_baixadoDataHora.Equals(value))
                {
                    _baixadoDataHora.Text = value;
                    PropertyHasChanged("BaixadoDataHoraString");
                    PropertyHasChanged("BaixadoDataHora");
                }
            }
        }

        [DisplayName("Baixado Motivo")]
        public String BaixadoMotivo
        {
            get { return _baixadoMotivo; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_baixadoMotivo.Equals(value))
                {
                    _baixadoMotivo = value;
                    PropertyHasChanged("BaixadoMotivo");
                }
            }
        }

        [DisplayName("Situação Código")]
        public Int32 SituacaoCodigo
        {
            get { return _situacaoCodigo; }
        }

        private String ObtemDescricaoDoBoletoNet()
        {
            Contas.Conta contaBoleto;
            if (!Contas.Conta.TryGet(this.ContaBancariaId, out contaBoleto).Sucesso)
            {
                return string.Empty;
            }

            try
            {
                return new Banco(contaBoleto.BancoCodigo).ObterDescricaoOcorrencia(_situacaoCodigo.ToString("00")).ToUpper();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }


        [DisplayName("Situação Descrição")]
        public String SituacaoDescricao
        {
            get
            {
                return _situacaoDescricao; 
            }
        }

        [DisplayName("Situação Data")]
        public DateTime SituacaoData
        {
            get { return _situacaoData.Date; }
        }

        [NotNotifyPropertyChange]
        public String SituacaoDataString
        {
            get { return _situacaoData.Text; }
        }

        public Boolean Impresso
        {
            get { return _impresso; }
            set
            {
                if (!_impresso.Equals(value))
                {
                    _impresso = value;
                    PropertyHasChanged("Impresso");
                }
            }
        }

        [DisplayName("Impresso DataHora")]
        public DateTime ImpressoDataHora
        {
            get { return _impressoDataHora.Date; }
            set
            {
                if (!_impressoDataHora.Date.Equals(value))
                {
                    _impressoDataHora = new SmartDate(value);
                    PropertyHasChanged("ImpressoDataHoraString");
                    PropertyHasChanged("ImpressoDataHora");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String ImpressoDataHoraString
        {
            get { return _impressoDataHora.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_impressoDataHora.Equals(value))
                {
                    _impressoDataHora.Text = value;
                    PropertyHasChanged("ImpressoDataHoraString");
                    PropertyHasChanged("ImpressoDataHora");
                }
            }
        }

        [DisplayName("Remessa Pendente")]
        public Boolean RemessaPendente
        {
            get { return _remessaPendente; }
            set
            {
                if (!_remessaPendente.Equals(value))
                {
                    _remessaPendente = value;
                    PropertyHasChanged("RemessaPendente");
                }
            }
        }

        [DisplayName("Remessa Gerada")]
        public Boolean RemessaGerada
        {
            get { return _remessaGerada; }
            set
            {
                if (!_remessaGerada.Equals(value))
                {
                    _remessaGerada = value;
                    PropertyHasChanged("RemessaGerada");
                }
            }
        }

        [DisplayName("Remessa Gerada DataHora")]
        public DateTime RemessaGeradaDataHora
        {
            get { return _remessaGeradaDataHora.Date; }
            set
            {
                if (!_remessaGeradaDataHora.Date.Equals(value))
                {
                    _remessaGeradaDataHora = new SmartDate(value);
                    PropertyHasChanged("RemessaGeradaDataHoraString");
                    PropertyHasChanged("RemessaGeradaDataHora");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String RemessaGeradaDataHoraString
        {
            get { return _remessaGeradaDataHora.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_remessaGeradaDataHora.Equals(value))
                {
                    _remessaGeradaDataHora.Text = value;
                    PropertyHasChanged("RemessaGeradaDataHoraString");
                    PropertyHasChanged("RemessaGeradaDataHora");
                }
            }
        }

        [DisplayName("Email Enviado")]
        public Boolean EmailEnviado
        {
            get { return _emailEnviado; }
            set
            {
                if (!_emailEnviado.Equals(value))
                {
                    _emailEnviado = value;
                    PropertyHasChanged("EmailEnviado");
                }
            }
        }

        [DisplayName("Email Enviado DataHora")]
        public DateTime EmailEnviadoDataHora
        {
            get { return _emailEnviadoDataHora.Date; }
            set
            {
                if (!_emailEnviadoDataHora.Date.Equals(value))
                {
                    _emailEnviadoDataHora = new SmartDate(value);
                    PropertyHasChanged("EmailEnviadoDataHoraString");
                    PropertyHasChanged("EmailEnviadoDataHora");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String EmailEnviadoDataHoraString
        {
            get { return _emailEnviadoDataHora.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_emailEnviadoDataHora.Equals(value))
                {
                    _emailEnviadoDataHora.Text = value;
                    PropertyHasChanged("EmailEnviadoDataHoraString");
                    PropertyHasChanged("EmailEnviadoDataHora");
                }
            }
        }

        public Boolean Registrado
        {
            get { return _registrado; }
            set
            {
                if (!_registrado.Equals(value))
                {
                    _registrado = value;
                    PropertyHasChanged("Registrado");
                }
            }
        }


        [DisplayName("Cliente CPF/CNPJ")]
        public String ClienteCpfCnpj
        {
            get { return _clienteCpfCnpj; }
        }

        [DisplayName("Cliente")]
        public String ClienteNomeRazaoSocial
        {
            get { return _clienteNomeRazaoSocial; }
        }

        [NotNotifyPropertyChange]
        [DisplayName("Cliente Nome Fantasia")]
        public String ClienteNomeFantasia
        {
            get { return _clienteNomeFantasia; }
        }

        [NotNotifyPropertyChange]
        [DisplayName("Unidade Organizacional")]
        public String NomeIdentificacaoRapida
        {
            get { return _nomeIdentificacaoRapida; }
        }

        [DisplayName("Conta")]
        public String ContaNome
        {
            get { return _contaNome; }
        }

        [NotNotifyPropertyChange]
        public Guid UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
        }

        [DisplayName("Valor Abatimento")]
        public Decimal ValorAbatimento
        {
            get { return _valorAbatimento; }
            set
            {
                if (!_valorAbatimento.Equals(value))
                {
                    _valorAbatimento = value;
                    PropertyHasChanged("ValorAbatimento");
                }
            }
        }

        [DisplayName("Dias Limite Desconto")]
        public Int32 DiasLimiteDesconto
        {
            get { return _diasLimiteDesconto; }
            set
            {
                if (!_diasLimiteDesconto.Equals(value))
                {
                    _diasLimiteDesconto = value;
                    //Calcular a Data Limite do Desconto
                    if (_diasLimiteDesconto > 0)
                    {
                        if (this.VencimentoData > DateTime.MinValue)
                        {
                            _limiteDescontoData = new SmartDate(this.VencimentoData.AddDays(-this.DiasLimiteDesconto));
                        }
                    }
                    else
                        _limiteDescontoData = new SmartDate();


                    // Only LimiteDescontoData is announced. LimiteDescontoDataString shares the
                    // same SmartDate but is not announced.
                    PropertyHasChanged("DiasLimiteDesconto");
                    PropertyHasChanged("LimiteDescontoData");
                }
            }
        }

        [DisplayName("Dias Não Receber Após Vencimento")]
        public Int32 DiasNaoReceber
        {
            get { return _diasNaoReceber; }
            set
            {
                if (!_diasNaoReceber.Equals(value))
                {
                    _diasNaoReceber = value;
                    PropertyHasChanged("DiasNaoReceber");
                }
            }
        }

        [DisplayName("Valor Desconto")]
        public Decimal ValorDesconto
        {
            get
            {

                // Readers get the value rounded to two places away from zero (12.345 gives 12.35).
                // The stored field keeps full precision, and the full value is what the insert and
                // update send.
                return Math.Round(_valorDesconto, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                if (!_valorDesconto.Equals(value))
                {
                    _valorDesconto = value;

                    // A zero ValorDocumento gives 0 percent instead of dividing by zero. Example:
                    // 15 on a document of 300 gives 15*100/300 = 5.
                    decimal percentual = this._valorDocumento == 0M ? 0M : (_valorDesconto * 100) / this._valorDocumento;
                    this.PercentualDesconto = percentual;
                    PropertyHasChanged("ValorDesconto");
                    PropertyHasChanged("PercentualDesconto");
                }
            }
        }

        [DisplayName("Valor Desconto Concedido")]
        public Decimal ValorDescontoConcedido
        {
            get { return _valorDescontoConcedido; }
            set
            {
                if (!_valorDescontoConcedido.Equals(value))
                {
                    _valorDescontoConcedido = value;
                    PropertyHasChanged("ValorDescontoConcedido");
                }
            }
        }

        public Boolean Aceite
        {
            get { return _aceite; }
            set
            {
                if (!_aceite.Equals(value))
                {
                    _aceite = value;
                    PropertyHasChanged("Aceite");
                }
            }
        }

        [DisplayName("Ultima Alteracao Data Hora")]
        public DateTime UltimaAlteracaoDataHora
        {
            get { return _ultimaAlteracaoDataHora.Date; }
            set
            {
                if (!_ultimaAlteracaoDataHora.Date.Equals(value))
                {
                    _ultimaAlteracaoDataHora = new SmartDate(value);
                    PropertyHasChanged("UltimaAlteracaoDataHoraString");
                    PropertyHasChanged("UltimaAlteracaoDataHora");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String UltimaAlteracaoDataHoraString
        {
            get { return _ultimaAlteracaoDataHora.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_ultimaAlteracaoDataHora.Equals(value))
                {
                    _ultimaAlteracaoDataHora.Text = value;
                    PropertyHasChanged("UltimaAlteracaoDataHoraString");
                    PropertyHasChanged("UltimaAlteracaoDataHora");
                }
            }
        }

        [DisplayName("Ultima Alteracao Usuario")]
        public String UltimaAlteracaoUsuario
        {
            get { return _ultimaAlteracaoUsuario; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_ultimaAlteracaoUsuario.Equals(value))
                {
                    _ultimaAlteracaoUsuario = value;
                    PropertyHasChanged("UltimaAlteracaoUsuario");
                }
            }
        }

        [DisplayName("Entrada Data Hora")]
        public DateTime EntradaDataHora
        {
            get { return _entradaDataHora.Date; }
            set
            {
                if (!_entradaDataHora.Date.Equals(value))
                {
                    _entradaDataHora = new SmartDate(value);
                    PropertyHasChanged("EntradaDataHoraString");
                    PropertyHasChanged("EntradaDataHora");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String EntradaDataHoraString
        {
            get { return _entradaDataHora.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_entradaDataHora.Equals(value))
                {
                    _entradaDataHora.Text = value;
                    PropertyHasChanged("EntradaDataHoraString");
                    PropertyHasChanged("EntradaDataHora");
                }
            }
        }

        [DisplayName("Entrada Usuario")]
        public String EntradaUsuario
        {
            get { return _entradaUsuario; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_entradaUsuario.Equals(value))
                {
                    _entradaUsuario = value;
                    PropertyHasChanged("EntradaUsuario");
                }
            }
        }

        [DisplayName("Enviar Para Protesto")]
        public Boolean EnviarProtesto
        {
            get { return _enviarProtesto; }
            set
            {
                if (!_enviarProtesto.Equals(value))
                {
                    _enviarProtesto = value;
                    // Turning protest off sets the day count to 0 directly, without a DiasProtesto
                    // change notification. ValidarRegrasDoBoleto and the bank checks then see 0
                    // days.
                    if (value == false)
                        _diasProtesto = 0;
                    PropertyHasChanged("EnviarProtesto");
                }
            }
        }

        #region RegistroVersao

        [NotNotifyPropertyChange]
        public Byte[] RegistroVersao
        {
            get { return _registroVersao; }
        }

        #endregion

        public bool EntradaRejeitada
        {
            // True only for situation code 3. BoletoGeradoEAtivo uses it to exclude such boletos.
            get { return _situacaoCodigo == 3; }
        }

        /// <summary>
        /// Retorna o valor da chave primária do objeto de negócio.
        /// </summary>
        /// <returns></returns>
        protected override object GetIdValue()
        {
            // CSLA uses this value for Equals, GetHashCode and ToString, so two instances carrying
            // the same Id compare as equal.
            return _id;
        }

        #endregion

        private void UpdateChildren(CytatorSqlConnection cn)
        {
        }

        #region Regras de Validação

        private void AddCustomRules()
        {
        }

        private void AddCommonRules()
        {
            // Setters only trim; they do not limit length. A NumeroDocumento longer than 10
            // characters is therefore accepted into the field and reported through
            // BrokenRulesCollection, and TrySave refuses to save while any rule is broken.
            ValidationRules.AddRule(CommonRules.StringRequired, "NumeroDocumento");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NumeroDocumento", 10));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Moeda", 10));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Especie", 10));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InstrucaoCobranca1", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InstrucaoCobranca2", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InstrucaoCobranca3", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("MensagemReciboSacado", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InstrucoesCaixa", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("BaixadoMotivo", 255));
            // Both date setters announce VencimentoData and VencimentoDataString. These
            // bidirectional links therefore rerun VencimentoDataRule, which is attached to
            // VencimentoData_Edit, whenever the due date changes through any of the three
            // properties.
            ValidationRules.AddDependantProperty("VencimentoData", "VencimentoDataString", true);
            ValidationRules.AddDependantProperty("VencimentoData_Edit", "VencimentoData", true);
            // Percentages must be between 0 and 99 inclusive, so a discount, late fee or daily
            // interest of 100 percent is rejected.
            ValidationRules.AddRule(CommonRules.DecimalMaxValue, new CommonRules.DecimalMaxValueRuleArgs("PercentualDesconto", 99M));
            ValidationRules.AddRule(CommonRules.DecimalMinValue, new CommonRules.DecimalMinValueRuleArgs("PercentualDesconto", 0M));
            ValidationRules.AddRule(CommonRules.DecimalMaxValue, new CommonRules.DecimalMaxValueRuleArgs("PercentualJurosDiaAtraso", 99M));
            ValidationRules.AddRule(CommonRules.DecimalMinValue, new CommonRules.DecimalMinValueRuleArgs("PercentualJurosDiaAtraso", 0M));
            ValidationRules.AddRule(CommonRules.DecimalMaxValue, new CommonRules.DecimalMaxValueRuleArgs("PercentualMultaAtraso", 99M));
            ValidationRules.AddRule(CommonRules.DecimalMinValue, new CommonRules.DecimalMinValueRuleArgs("PercentualMultaAtraso", 0M));
            // Protest days are limited to 0 through 99. Each bank adds narrower limits in
            // ValidarRegrasDoBoleto.
            ValidationRules.AddRule(CommonRules.IntegerMaxValue, new CommonRules.IntegerMaxValueRuleArgs("DiasProtesto", 99));
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs("DiasProtesto", 0));
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs("DiasBaixaDevolucao", 0));
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs("DiasNaoReceber", 0));
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs("DiasLimiteDesconto", 0));
            ValidationRules.AddRule(CommonRules.DecimalMinValue, new CommonRules.DecimalMinValueRuleArgs("ValorDesconto", 0M));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("UltimaAlteracaoUsuario", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("EntradaUsuario", 50));
        }

        protected override void AddInstanceBusinessRules()
        {
            // Registered as an instance rule because VencimentoDataRule reads this object's own
            // field instead of the target argument.
            ValidationRules.AddInstanceRule(VencimentoDataRule, "VencimentoData_Edit");
        }

        private bool VencimentoDataRule(object target, RuleArgs e)
        {
            // SmartDate.ToString returns the date's text, which is empty for an empty date, so
            // this rejects a boleto with no due date.
            if (_vencimentoData.ToString() == string.Empty)
            {
                e.Description = "A data de vencimento deve ser informada";
                return false;
            }
            return true;
        }

        private bool NumeroDocumentoRule(object target, RuleArgs e)
        {
            // Loads the account only when the cache is null; later runs reuse it.
            if (_contaBoleto == null)
                _contaBoleto = Contas.Conta.ObterConta(_contaBancariaId);

            // Flags the number only when the account forbids reuse and
            // VerificarSeNumeroDocumentoExiste reports a match for this account, number and boleto
            // id. Each check opens its own database connection.
            if (_contaBoleto != null && !_contaBoleto.PermitirReutilizarNrDocumento
                && VerificarSeNumeroDocumentoExiste(_contaBancariaId, _id, _numeroDocumento))
            {
                e.Description = "Atenção, este nº de documento já foi utilizado em outro boleto!";
                return false;
            }
            return true;
        }

        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        #region Regras de Autorização

        /// <summary>
        /// Each Can* method tests one role of the current ApplicationContext.User. None of them is
        /// called by the factory or data methods in this class, so callers check them before
        /// acting.
        /// </summary>
        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_BoletoGet");
        }

        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_BoletoUpdate");
        }

        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_BoletoDelete");
        }

        public static bool CanEmitBoleto()
        {
            return ApplicationContext.User.IsInRole("Financeiro_EmitirBoleto");
        }

        public static bool CanGenerateRemessa()
        {
            return ApplicationContext.User.IsInRole("Financeiro_GerarRemessa");
        }

        public static bool CanSetBaixa()
        {
            return ApplicationContext.User.IsInRole("Financeiro_DarBaixa");
        }

        public static bool CanManutencaoAlterar()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ManutencaoAlterar");
        }

        public static bool CanManutencaoAbatimentoDesconto()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ManutencaoAbatimentoDesconto");
        }

        public static bool CanManutencaoProtestarSustar()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ManutencaoProtestarSustar");
        }

        public static bool CanSendEmail()
        {
            return ApplicationContext.User.IsInRole("Financeiro_EnviarEmail");
        }

        public static bool CanProcessRetorno()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ProcessarRetorno");
        }

        #endregion

        #region Métodos de Fábrica

        /// <summary>
        /// Private so that instances come only from the factories: DataPortal for root objects, and
        /// NewChild or Get(string, SafeDataReader) for children.
        /// </summary>
        private Boleto()
        {
        }

        public static Boleto New()
        {
            // DataPortal.Create runs DataPortal_Create, which is marked RunLocal. A new boleto
            // therefore needs no server round trip and starts with its rules already evaluated.
            return DataPortal.Create<Boleto>();
        }

        public static Boleto Get(Guid id)
        {
            return DataPortal.Fetch<Boleto>(new Criteria(id));
        }

        public static void Delete(Guid id)
        {
            // Fetches the object first so that deletion goes through its own DeleteSelf path. An
            // id with no row (HasData false) does nothing and raises no error.
            Boleto boleto = Get(id);
            if (boleto.HasData)
            {
                // The order matters. Delete marks the object, ApplyEdit closes any open edit level
                // because CSLA refuses to save a root that is still being edited, and Save then
                // routes to DataPortal_DeleteSelf.
                boleto.Delete();
                boleto.ApplyEdit();
                boleto.Save();
            }
        }

        public override Boleto Save()
        {
            // Audit fields are written directly before base.Save, so they raise no notifications
            // and run no rules. A new object gets both the entrada and ultima alteracao stamps; an
            // existing one, including one being deleted, gets only ultima alteracao.
            if (IsNew)
            {
                _entradaUsuario = ApplicationContext.User.Identity.Name;
                _entradaDataHora = new SmartDate(DateTime.Now);
                _ultimaAlteracaoUsuario = ApplicationContext.User.Identity.Name;
                _ultimaAlteracaoDataHora = new SmartDate(DateTime.Now);
            }
            else
            {
                _ultimaAlteracaoUsuario = ApplicationContext.User.Identity.Name;
                _ultimaAlteracaoDataHora = new SmartDate(DateTime.Now);
            }
            // CSLA's Save returns a new instance, and callers must use that returned object from
            // here on.
            return base.Save();
        }

        internal static Boleto NewChild()
        {
            // Child instances bypass the data portal: they are constructed directly and have their
            // rules checked at once.
            Boleto boleto = new Boleto();
            boleto.ValidationRules.CheckRules();
            return boleto;
        }

        internal static Boleto Get(string databaseConnection, SafeDataReader dr)
        {
            // Builds the object from the current row of a reader owned by a parent list. The
            // connection string is kept so a later update reaches the same database, and Fetch
            // marks the object old: not new and not dirty.
            Boleto boleto = new Boleto();
            boleto._databaseConnection = databaseConnection;
            boleto.Fetch(dr);
            return boleto;
        }

        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
            // MarkOld is needed because the constructor leaves the object new. Without it, a save
            // would try to insert a row that already exists.
            MarkOld();
        }

        #endregion

        #region Acesso a Dados

        [RunLocal()]
        protected override void DataPortal_Create()
        {
            // Runs locally and only evaluates rules. Field initializers already supplied the
            // defaults, such as today's document date and the new Guid.
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// CSLA reaches this method by reflection with the private Criteria. A failure to open the
        /// connection becomes DatabaseConnectionException carrying the connection; any other error
        /// propagates.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Boletos_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // When ReadData returns false, the object keeps its defaults and new Guid,
                    // only has its rules checked, and leaves _databaseConnection unset. TryGet and
                    // Delete then test HasData before they use the object.
                    if (!ReadData(dr))
                    {
                        ValidationRules.CheckRules();
                        return;
                    }
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// Column names must match what the calling procedure returns. Any read failure, including
        /// a missing column, is rethrown as DataReaderException. SmartDate columns keep each
        /// field's EmptyIsMin setting, and the two audit timestamps are read as local time.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                _id = dr.GetGuid("Id");
                _contaBancariaId = dr.GetGuid("ContaBancariaId");
                _clienteId = dr.GetGuid("ClienteId");
                _numeroDocumento = dr.GetString("NumeroDocumento");
                _nossoNumero = dr.GetInt64("NossoNumero");
                _moeda = dr.GetString("Moeda");
                _valorDocumento = dr.GetDecimal("ValorDocumento");
                _especie = dr.GetString("Especie");
                _documentoData = dr.GetSmartDate("DocumentoData", _documentoData.EmptyIsMin);
                _emitido = dr.GetBoolean("Emitido");
                _emitidoDataHora = dr.GetSmartDate("EmitidoDataHora", _emitidoDataHora.EmptyIsMin);
                _limiteDescontoData = dr.GetSmartDate("LimiteDescontoData", _limiteDescontoData.EmptyIsMin);
                _vencimentoData = dr.GetSmartDate("VencimentoData", _vencimentoData.EmptyIsMin);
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
                _pagoData = dr.GetSmartDate("PagoData", _pagoData.EmptyIsMin);
                _valorPago = dr.GetDecimal("ValorPago");
                _valorJurosPago = dr.GetDecimal("ValorJurosPago");
                _valorMultaPago = dr.GetDecimal("ValorMultaPago");
                _valorTaxaCobranca = dr.GetDecimal("ValorTaxaCobranca");
                _baixaGerada = dr.GetBoolean("BaixaGerada");
                _baixaGeradaDataHora = dr.GetSmartDate("BaixaGeradaDataHora", _baixaGeradaDataHora.EmptyIsMin);
                _baixado = dr.GetBoolean("Baixado");
                _baixadoDataHora = dr.GetSmartDate("BaixadoDataHora", _baixadoDataHora.EmptyIsMin);
                _baixadoMotivo = dr.GetString("BaixadoMotivo");
                _situacaoCodigo = dr.GetInt32("SituacaoCodigo");
                _situacaoDescricao = dr.GetString("SituacaoDescricao");
                _situacaoData = dr.GetSmartDate("SituacaoData", _situacaoData.EmptyIsMin);
                _impresso = dr.GetBoolean("Impresso");
                _impressoDataHora = dr.GetSmartDate("ImpressoDataHora", _impressoDataHora.EmptyIsMin);
                _remessaPendente = dr.GetBoolean("RemessaPendente");
                _remessaGerada = dr.GetBoolean("RemessaGerada");
                _remessaGeradaDataHora = dr.GetSmartDate("RemessaGeradaDataHora", _remessaGeradaDataHora.EmptyIsMin);
                _emailEnviado = dr.GetBoolean("EmailEnviado");
                _emailEnviadoDataHora = dr.GetSmartDate("EmailEnviadoDataHora", _emailEnviadoDataHora.EmptyIsMin);
                _registrado = dr.GetBoolean("Registrado");
                _clienteCpfCnpj = dr.GetString("ClienteCpfCnpj");
                _clienteNomeRazaoSocial = dr.GetString("ClienteNomeRazaoSocial");
                _clienteNomeFantasia = dr.GetString("ClienteNomeFantasia");
                _nomeIdentificacaoRapida = dr.GetString("NomeIdentificacaoRapida");
                _contaNome = dr.GetString("contaNome");
                _unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
                _valorAbatimento = dr.GetDecimal("ValorAbatimento");
                _diasLimiteDesconto = dr.GetInt32("DiasLimiteDesconto");
                _diasNaoReceber = dr.GetInt32("DiasNaoReceber");
                _valorDesconto = dr.GetDecimal("ValorDesconto");
                _valorDescontoConcedido = dr.GetDecimal("ValorDescontoConcedido");
                _aceite = dr.GetBoolean("Aceite");
                _ultimaAlteracaoDataHora = dr.GetSmartDate("UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.EmptyIsMin, DateTimeKind.Local);
                _ultimaAlteracaoUsuario = dr.GetString("UltimaAlteracaoUsuario");
                _entradaDataHora = dr.GetSmartDate("EntradaDataHora", _entradaDataHora.EmptyIsMin, DateTimeKind.Local);
                _entradaUsuario = dr.GetString("EntradaUsuario");
                _enviarProtesto = dr.GetBoolean("EnviarProtesto");
                // Read through the indexer rather than a typed getter. A DBNull value here would
                // fail the byte[] cast and be wrapped like any other read error.
                _registroVersao = (byte[])dr["RegistroVersao"];
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        protected override void DataPortal_Insert()
        {
            // Inserts always go to CoreDatabase.PrincipalConnections. ExecuteInsert records that
            // connection string so later updates use it.
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                ExecuteInsert(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Boletos_Add";

                AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                    // Set only after ExecuteNonQuery succeeds, so a failed insert leaves the
                    // object unable to update.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules throws on every path, so the output parameter below is
                    // read only after a successful insert.
                    CheckDataBaseRules(ex);
                }

                // The procedure fills this output timestamp. Keeping it lets the next update send
                // a current @RegistroVersao.
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            // Sends every persisted field, and SmartDates go through DBValue so empty dates become
            // DBNull. The display-only client, account and unit fields are not sent, and neither
            // is @RegistroVersao.
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@ContaBancariaId", _contaBancariaId);
            cm.Parameters.AddWithValue("@ClienteId", _clienteId);
            cm.Parameters.AddWithValue("@NumeroDocumento", _numeroDocumento);
            cm.Parameters.AddWithValue("@NossoNumero", _nossoNumero);
            cm.Parameters.AddWithValue("@Moeda", _moeda);
            cm.Parameters.AddWithValue("@ValorDocumento", _valorDocumento);
            cm.Parameters.AddWithValue("@Especie", _especie);
            cm.Parameters.AddWithValue("@DocumentoData", _documentoData.DBValue);
            cm.Parameters.AddWithValue("@Emitido", _emitido);
            cm.Parameters.AddWithValue("@EmitidoDataHora", _emitidoDataHora.DBValue);
            cm.Parameters.AddWithValue("@LimiteDescontoData", _limiteDescontoData.DBValue);
            cm.Parameters.AddWithValue("@VencimentoData", _vencimentoData.DBValue);
            cm.Parameters.AddWithValue("@DiasBaixaDevolucao", _diasBaixaDevolucao);
            cm.Parameters.AddWithValue("@DiasProtesto", _diasProtesto);
            cm.Parameters.AddWithValue("@PercentualDesconto", _percentualDesconto);
            cm.Parameters.AddWithValue("@PercentualMultaAtraso", _percentualMultaAtraso);
            cm.Parameters.AddWithValue("@PercentualJurosDiaAtraso", _percentualJurosDiaAtraso);
            cm.Parameters.AddWithValue("@InstrucaoCobranca1", _instrucaoCobranca1);
            cm.Parameters.AddWithValue("@InstrucaoCobranca2", _instrucaoCobranca2);
            cm.Parameters.AddWithValue("@InstrucaoCobranca3", _instrucaoCobranca3);
            cm.Parameters.AddWithValue("@InstrucoesCaixa", _instrucoesCaixa);
            cm.Parameters.AddWithValue("@MensagemReciboSacado", _mensagemReciboSacado);
            cm.Parameters.AddWithValue("@Pago", _pago);
            cm.Parameters.AddWithValue("@PagoData", _pagoData.DBValue);
            cm.Parameters.AddWithValue("@ValorPago", _valorPago);
            cm.Parameters.AddWithValue("@ValorJurosPago", _valorJurosPago);
            cm.Parameters.AddWithValue("@ValorMultaPago", _valorMultaPago);
            cm.Parameters.AddWithValue("@ValorTaxaCobranca", _valorTaxaCobranca);
            cm.Parameters.AddWithValue("@BaixaGerada", _baixaGerada);
            cm.Parameters.AddWithValue("@BaixaGeradaDataHora", _baixaGeradaDataHora.DBValue);
            cm.Parameters.AddWithValue("@Baixado", _baixado);
            cm.Parameters.AddWithValue("@BaixadoDataHora", _baixadoDataHora.DBValue);
            cm.Parameters.AddWithValue("@BaixadoMotivo", _baixadoMotivo);
            cm.Parameters.AddWithValue("@SituacaoCodigo", _situacaoCodigo);
            cm.Parameters.AddWithValue("@SituacaoDescricao", _situacaoDescricao);
            cm.Parameters.AddWithValue("@SituacaoData", _situacaoData.DBValue);
            cm.Parameters.AddWithValue("@Impresso", _impresso);
            cm.Parameters.AddWithValue("@ImpressoDataHora", _impressoDataHora.DBValue);
            cm.Parameters.AddWithValue("@RemessaPendente", _remessaPendente);
            cm.Parameters.AddWithValue("@RemessaGerada", _remessaGerada);
            cm.Parameters.AddWithValue("@RemessaGeradaDataHora", _remessaGeradaDataHora.DBValue);
            cm.Parameters.AddWithValue("@EmailEnviado", _emailEnviado);
            cm.Parameters.AddWithValue("@EmailEnviadoDataHora", _emailEnviadoDataHora.DBValue);
            cm.Parameters.AddWithValue("@Registrado", _registrado);
            cm.Parameters.AddWithValue("@ValorAbatimento", _valorAbatimento);
            cm.Parameters.AddWithValue("@DiasLimiteDesconto", _diasLimiteDesconto);
            cm.Parameters.AddWithValue("@DiasNaoReceber", _diasNaoReceber);
            cm.Parameters.AddWithValue("@ValorDesconto", _valorDesconto);
            cm.Parameters.AddWithValue("@ValorDescontoConcedido", _valorDescontoConcedido);
            cm.Parameters.AddWithValue("@Aceite", _aceite);
            cm.Parameters.AddWithValue("@UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.DBValue);
            cm.Parameters.AddWithValue("@UltimaAlteracaoUsuario", _ultimaAlteracaoUsuario);
            cm.Parameters.AddWithValue("@EntradaDataHora", _entradaDataHora.DBValue);
            cm.Parameters.AddWithValue("@EntradaUsuario", _entradaUsuario);
            cm.Parameters.AddWithValue("@EnviarProtesto", _enviarProtesto);
            // Timestamp is SQL Server's rowversion type. The parameter must be marked Output for
            // its value to be available after ExecuteNonQuery.
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }

        protected override void DataPortal_Update()
        {
            // Opens _databaseConnection, which only fetch, insert or the child Get set. A clean
            // object still opens the connection but skips ExecuteUpdate and keeps its row version.
            using (CytatorSqlConnection cn = new CytatorSqlConnection(_databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                if (IsDirty)
                    ExecuteUpdate(cn);

                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Boletos_Update";

                AddUpdateParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }

                // The procedure writes the row's new version here; it replaces the one that was
                // just sent as @RegistroVersao.
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        private void AddUpdateParameters(CytatorSqlCommand cm)
        {
            // Same fields as the insert list, plus @RegistroVersao with the version last read or
            // written. A stored-procedure call binds parameters by name, so the order that differs
            // slightly from the insert list has no effect.
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@ContaBancariaId", _contaBancariaId);
            cm.Parameters.AddWithValue("@ClienteId", _clienteId);
            cm.Parameters.AddWithValue("@NumeroDocumento", _numeroDocumento);
            cm.Parameters.AddWithValue("@NossoNumero", _nossoNumero);
            cm.Parameters.AddWithValue("@Moeda", _moeda);
            cm.Parameters.AddWithValue("@ValorDocumento", _valorDocumento);
            cm.Parameters.AddWithValue("@Especie", _especie);
            cm.Parameters.AddWithValue("@DocumentoData", _documentoData.DBValue);
            cm.Parameters.AddWithValue("@Emitido", _emitido);
            cm.Parameters.AddWithValue("@EmitidoDataHora", _emitidoDataHora.DBValue);
            cm.Parameters.AddWithValue("@LimiteDescontoData", _limiteDescontoData.DBValue);
            cm.Parameters.AddWithValue("@VencimentoData", _vencimentoData.DBValue);
            cm.Parameters.AddWithValue("@DiasBaixaDevolucao", _diasBaixaDevolucao);
            cm.Parameters.AddWithValue("@DiasProtesto", _diasProtesto);
            cm.Parameters.AddWithValue("@PercentualDesconto", _percentualDesconto);
            cm.Parameters.AddWithValue("@PercentualMultaAtraso", _percentualMultaAtraso);
            cm.Parameters.AddWithValue("@PercentualJurosDiaAtraso", _percentualJurosDiaAtraso);
            cm.Parameters.AddWithValue("@InstrucaoCobranca1", _instrucaoCobranca1);
            cm.Parameters.AddWithValue("@InstrucaoCobranca2", _instrucaoCobranca2);
            cm.Parameters.AddWithValue("@InstrucaoCobranca3", _instrucaoCobranca3);
            cm.Parameters.AddWithValue("@InstrucoesCaixa", _instrucoesCaixa);
            cm.Parameters.AddWithValue("@MensagemReciboSacado", _mensagemReciboSacado);
            cm.Parameters.AddWithValue("@Pago", _pago);
            cm.Parameters.AddWithValue("@PagoData", _pagoData.DBValue);
            cm.Parameters.AddWithValue("@ValorPago", _valorPago);
            cm.Parameters.AddWithValue("@ValorJurosPago", _valorJurosPago);
            cm.Parameters.AddWithValue("@ValorMultaPago", _valorMultaPago);
            cm.Parameters.AddWithValue("@ValorTaxaCobranca", _valorTaxaCobranca);
            cm.Parameters.AddWithValue("@BaixaGerada", _baixaGerada);
            cm.Parameters.AddWithValue("@BaixaGeradaDataHora", _baixaGeradaDataHora.DBValue);
            cm.Parameters.AddWithValue("@Baixado", _baixado);
            cm.Parameters.AddWithValue("@BaixadoDataHora", _baixadoDataHora.DBValue);
            cm.Parameters.AddWithValue("@BaixadoMotivo", _baixadoMotivo);
            cm.Parameters.AddWithValue("@SituacaoCodigo", _situacaoCodigo);
            cm.Parameters.AddWithValue("@SituacaoDescricao", _situacaoDescricao);
            cm.Parameters.AddWithValue("@SituacaoData", _situacaoData.DBValue);
            cm.Parameters.AddWithValue("@Impresso", _impresso);
            cm.Parameters.AddWithValue("@ImpressoDataHora", _impressoDataHora.DBValue);
            cm.Parameters.AddWithValue("@RemessaPendente", _remessaPendente);
            cm.Parameters.AddWithValue("@RemessaGerada", _remessaGerada);
            cm.Parameters.AddWithValue("@RemessaGeradaDataHora", _remessaGeradaDataHora.DBValue);
            cm.Parameters.AddWithValue("@EmailEnviado", _emailEnviado);
            cm.Parameters.AddWithValue("@EmailEnviadoDataHora", _emailEnviadoDataHora.DBValue);
            cm.Parameters.AddWithValue("@Registrado", _registrado);
            cm.Parameters.AddWithValue("@RegistroVersao", _registroVersao);
            cm.Parameters.AddWithValue("@ValorAbatimento", _valorAbatimento);
            cm.Parameters.AddWithValue("@ValorDesconto", _valorDesconto);
            cm.Parameters.AddWithValue("@DiasLimiteDesconto", _diasLimiteDesconto);
            cm.Parameters.AddWithValue("@DiasNaoReceber", _diasNaoReceber);
            cm.Parameters.AddWithValue("@ValorDescontoConcedido", _valorDescontoConcedido);
            cm.Parameters.AddWithValue("@Aceite", _aceite);
            cm.Parameters.AddWithValue("@UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.DBValue);
            cm.Parameters.AddWithValue("@UltimaAlteracaoUsuario", _ultimaAlteracaoUsuario);
            cm.Parameters.AddWithValue("@EntradaDataHora", _entradaDataHora.DBValue);
            cm.Parameters.AddWithValue("@EntradaUsuario", _entradaUsuario);
            cm.Parameters.AddWithValue("@EnviarProtesto", _enviarProtesto);
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }

        protected override void DataPortal_DeleteSelf()
        {
            // Used when a fetched object that was marked with Delete() is saved; it reuses the
            // immediate-delete path with the object's own id. Unlike update, it opens
            // PrincipalConnections rather than _databaseConnection.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                ExecuteDelete(cn, criteria);
            }
        }

        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Boletos_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                try
                {
                    // Receives the number of rows affected by the procedure.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void CheckDataBaseRules(SqlException ex)
        {
            // Maps a SqlException to a DatabaseValidationException by searching the message text
            // for known constraint names; the first match wins. Error number 50000, which SQL
            // Server assigns to messages raised without a message id, passes its own text through,
            // and anything else is rethrown. Every path throws. Example: saving nosso número 1235
            // twice on one account yields the index message formatted with 1235.
            if (ex.Message.Contains("IX_Financeiro_Boletos_ContaBancariaId_NossoNumero"))
                throw new DatabaseValidationException(string.Format(MensagemRestricao.IX_Financeiro_Boletos_ContaBancariaId_NossoNumero, _nossoNumero));

            if (ex.Message.Contains("FK_Financeiro_Boletos_Financeiro_Contas"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Contas_Financeiro_Boletos);

            if (ex.Message.Contains("FK_Financeiro_Boletos_Principal_Contatos"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_Contatos_Financeiro_Boletos);

            if (ex.Message.Contains("FK_Financeiro_BoletosOcorrencias_Financeiro_Boletos"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_BoletosOcorrencias_Financeiro_Boletos);

            if (ex.Message.Contains("FK_Financeiro_LancamentosBoletos_Financeiro_Boletos"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_LancamentosBoletos_Financeiro_Boletos);

            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);

            throw ex;
        }

        #endregion

        #region Métodos Try

        public static Mensagem TryGet(Guid id, out Boleto businessObject, bool verificarHasData)
        {
            // Get's exceptions are turned into the returned Mensagem by CatchGetBlock, and
            // businessObject stays null in that case.
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }

            // When verificarHasData is true, a missing row returns RegistroNaoEncontrado while
            // businessObject still holds the empty object. Callers must check Sucesso before using
            // it.
            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            return mensagem;
        }

        public static Mensagem TryGet(Guid id, out Boleto businessObject)
        {
            // This overload always asks for the HasData check.
            return TryGet(id, out businessObject, true);
        }

        public static Mensagem TryNew(out Boleto businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        public static Mensagem TryDelete(Guid id)
        {
            // CatchDeleteBlock fills the message's Exception, whose text is then wrapped in
            // FalhaAoExcluir. An id with no row deletes nothing and still returns success.
            Mensagem mensagem = new Mensagem();

            try
            {
                Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }

            return mensagem;
        }

        public static Mensagem TrySave(ref Boleto businessObject)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                // Throws and catches locally only so that the stack trace ends up in the
                // ArgumentoNulo message.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {
                // Runs in this order: CSLA validation, whose broken rules are joined into
                // ObjetoNaoValido, then the bank rules in ValidarRegrasDoBoleto, then ApplyEdit
                // and Save. An account that cannot be loaded also stops the save at the bank-rule
                // step.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                mensagem = ValidarRegrasDoBoleto(businessObject);
                if (!mensagem.Sucesso)
                    return mensagem;

                businessObject.ApplyEdit();
                // Save returns a new instance, which replaces the caller's reference through ref.
                // On any failure the reference keeps the unsaved object, and the error text is
                // wrapped in FalhaAoSalvar.
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }

        #endregion

        #region Consultas

        public static Mensagem ObterPorLancamentoId(Guid lancamentoId, out Boleto boleto, out bool boletoEncontrado)
        {
            // Returns the first linked boleto, in list order, whose link is not Baixado. If there
            // are no links, or every link is Baixado, boletoEncontrado stays false and the
            // Mensagem reports success.
            boleto = null;
            boletoEncontrado = false;
            Mensagem mensagem = new Mensagem();

            LancamentoBoletoViewListInfo lancamentosBoleto;
            mensagem = LancamentoBoletoViewListInfo.GetByLancamentoId(lancamentoId, out lancamentosBoleto);
            if (!mensagem.Sucesso)
                return mensagem;

            if (lancamentosBoleto.Count == 0)
            {
                boletoEncontrado = false;
                return mensagem;
            }

            for (int i = 0; i < lancamentosBoleto.Count; i++)
            {
                if (!lancamentosBoleto[i].Baixado)
                {
                    // If the chosen boleto fails to load, the error is returned with
                    // boletoEncontrado still false.
                    mensagem = TryGet(lancamentosBoleto[i].IdBoleto, out boleto);
                    if (!mensagem.Sucesso)
                        return mensagem;

                    boletoEncontrado = true;
                    return mensagem;
                }
            }

            boletoEncontrado = false;
            return mensagem;
        }

        public static Mensagem ObterPorNossoNumero(long nossoNumero, Guid contaBancariaId, out Boleto boleto)
        {
            boleto = null;
            Mensagem mensagem = new Mensagem();

            Guid boletoId;
            // Searches the view list with a filter string built from nosso número and the account.
            // TryGetId answering Guid.Empty means no match, which becomes BoletoNaoEncontrado
            // below.
            mensagem = BoletoViewListInfo.TryGetId(string.Format("NossoNumero = {0} AND ContaBancariaId = '{1}'", nossoNumero, contaBancariaId), out boletoId);
            if (!mensagem.Sucesso)
                return mensagem;

            if (boletoId == Guid.Empty)
            {
                mensagem = new Mensagem(string.Format(MensagemErro.BoletoNaoEncontrado, nossoNumero));
                return mensagem;
            }

            // Loads the match in full; TryGet's HasData check rejects a row that disappeared after
            // the lookup.
            mensagem = TryGet(boletoId, out boleto);
            return mensagem;
        }

        /// <summary>
        /// Computes the next nosso número for an account and returns it through the out value; the
        /// Mensagem reports success or the first failure.
        /// </summary>
        public static Mensagem ObterProximoNossoNumero(Guid contaBancariaId, out long proximoNossoNumero)
        {
            proximoNossoNumero = 0L;
            Mensagem mensagem = new Mensagem();

            try
            {
                using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (CytatorSqlCommand cm = new CytatorSqlCommand(cn))
                    {
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.CommandText = "Financeiro_Boletos_ProximoNossoNumeroGet";
                        cm.Parameters.AddWithValue("@ContaBancariaId", contaBancariaId);

                        object resultado = cm.ExecuteScalar();
                        // The scalar must be a bigint, for the long cast to succeed, or DBNull.
                        if (!(resultado is DBNull))
                            proximoNossoNumero = (long)resultado;

                        // A DBNull or zero result starts from the account's first nosso número;
                        // any other result is incremented by one. Example: 1234 gives 1235.
                        if (proximoNossoNumero == 0L)
                            proximoNossoNumero = Contas.Conta.ObterPrimeiroNossoNumero(contaBancariaId);
                        else
                            proximoNossoNumero = proximoNossoNumero + 1L;

                        // On failure this message is returned while the out value still holds the
                        // rejected candidate.
                        mensagem = Contas.Conta.VerificarNossoNumeroValido(proximoNossoNumero, contaBancariaId);
                        if (!mensagem.Sucesso)
                            return mensagem;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors opening the connection or running the command come back through
                // CatchGetBlock instead of being thrown.
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }

            return mensagem;
        }

        public BoletoOcorrenciaViewListInfo ObterOcorrencias()
        {
            // Lists this boleto's occurrences with the newest DataHora first.
            return BoletoOcorrenciaViewListInfo.Get(string.Format("BoletoId = '{0}'", _id), "DataHora DESC");
        }

        #endregion

        #region Operações do Boleto

        public static Mensagem BaixarBoleto(Guid boletoId, string motivo)
        {
            Mensagem mensagem;
            Boleto boleto;

            // Writes off a boleto with the current time and the given reason, then saves through
            // TrySave. The bank rules in ValidarRegrasDoBoleto can therefore block the write-off.
            mensagem = TryGet(boletoId, out boleto);
            if (!mensagem.Sucesso)
                return mensagem;

            boleto.Baixado = true;
            boleto.BaixadoDataHora = DateTime.Now;
            boleto.BaixadoMotivo = motivo;

            // At situation code 0 no remittance is requested. With any other code RemessaPendente
            // is set, and AcumularBoletosDaRemessa later sends a Baixado boleto with the bank's
            // write-off occurrence code.
            if (boleto.SituacaoCodigo != 0)
                boleto.RemessaPendente = true;

            mensagem = TrySave(ref boleto);
            return mensagem;
        }

        public static Mensagem MarcarBoletoComoImpresso(Guid boletoId)
        {
            // Uses Get directly, so a load failure throws here instead of returning a Mensagem.
            Boleto boleto = Get(boletoId);

            // An unregistered boleto is queued for the next remittance when it is printed.
            if (!boleto.Registrado)
                boleto.RemessaPendente = true;

            boleto.Impresso = true;
            boleto.Emitido = true;
            boleto.EmitidoDataHora = DateTime.Now;
            boleto.ApplyEdit();

            return TrySave(ref boleto);
        }

        public bool BoletoGeradoEAtivo()
        {
            // True only while none of these holds: write-off generated, written off, paid, or
            // entry rejected (situation code 3).
            return !BaixaGerada && !Baixado && !Pago && !EntradaRejeitada;
        }

        public void DefinirContaBancaria(Guid unidadeOrganizacionalId, string nomeIdentificacaoRapida, Guid contaBancariaId, string contaNome)
        {
            // Writes the key and its display fields together, bypassing the property setters. The
            // per-property notification and rule checks of ContaBancariaId do not run;
            // AttributesHaveChanged is called once after all four assignments.
            _contaBancariaId = contaBancariaId;
            _contaNome = contaNome;
            _unidadeOrganizacionalId = unidadeOrganizacionalId;
            _nomeIdentificacaoRapida = nomeIdentificacaoRapida;
            AttributesHaveChanged();
        }

        public void DefinirCliente(Guid clienteId, string clienteCpfCnpj, string clienteNomeRazaoSocial, string clienteNomeFantasia)
        {
            // Same pattern as DefinirContaBancaria: the key and the display fields are set
            // together with one AttributesHaveChanged call. These display fields are not persisted
            // by the insert or update.
            _clienteId = clienteId;
            _clienteCpfCnpj = clienteCpfCnpj;
            _clienteNomeRazaoSocial = clienteNomeRazaoSocial;
            _clienteNomeFantasia = clienteNomeFantasia;
            AttributesHaveChanged();
        }

        public void AtualizarSituacaoBoleto(int situacaoCodigo, string situacaoDescricao, DateTime situacaoData)
        {
            // Besides FetchObject, this is the only writer of the situation fields. The return
            // processors call it first and then derive Registrado, Baixado and Pago from the
            // stored code and description.
            _situacaoCodigo = situacaoCodigo;
            _situacaoDescricao = situacaoDescricao;
            _situacaoData = new SmartDate(situacaoData);
            AttributesHaveChanged();
        }

        public static DateTime CalcularDiaUtil(DateTime dt)
        {
            // Moves only weekends: a Saturday gets +2 days and a Sunday +1, both landing on the
            // following Monday. Any other day, holidays included, comes back unchanged with its
            // time of day kept.
            if (dt.DayOfWeek == DayOfWeek.Saturday)
            {
                return dt.AddDays(2);
            }

            if (dt.DayOfWeek == DayOfWeek.Sunday)
            {
                return dt.AddDays(1);
            }

            return dt;
        }

        public static decimal CalcularValorAPagarBoleto(Boleto boleto, LancamentoBoletoViewListInfo listLancamento)
        {
            // The amount due is the sum of ValorLiquidoLancamento over the links; an empty list
            // gives 0. Example: links of 100 and 50.50 give 150.50.
            decimal valor = 0M;
            foreach (LancamentoBoletoViewChildInfo lancamento in listLancamento)
                valor += lancamento.ValorLiquidoLancamento;

            return valor;
        }

        #endregion

        #region Remessa

        public static string ProximoNumeroRemessa(string diretorio)
        {
            // Builds the next two-digit remittance number for today from the .rem files already in
            // the folder.
            string[] arquivos = Directory.GetFileSystemEntries(diretorio);
            int numero = 0;
            string nomeArquivo = string.Empty;

            foreach (string arquivo in arquivos)
            {
                // The directory is expected without a trailing separator, so that the Replace
                // below strips it and leaves the bare file name.
                if (arquivo.ToLower().EndsWith(".rem"))
                {
                    nomeArquivo = arquivo.Replace(diretorio + Path.DirectorySeparatorChar, string.Empty);
                    // Only names starting with CB plus today's day and month count. Positions 6-7
                    // hold the sequence, and the larger value found plus one wins, in any folder
                    // order. Example: sequences 00 and 03 give 04, and an empty folder gives 00.
                    // Every .rem name needs at least eight characters, with a number at 6-7, or
                    // Substring or Convert throws.
                    if (nomeArquivo.Substring(0, 6) == "CB" + DateTime.Today.ToString("ddMM")
                        && Convert.ToInt32(nomeArquivo.Substring(6, 2)) >= numero)
                    {
                        numero = Convert.ToInt32(nomeArquivo.Substring(6, 2));
                        numero++;
                    }
                }
            }

            // PadLeft only adds zeros; a value of 100 or more would come back as three digits.
            return numero.ToString().PadLeft(2, '0');
        }

        public static string ProximoArquivoRemessaSicredi(string diretorio, out int numeroArquivo, Contas.Conta conta)
        {
            numeroArquivo = 1;

            // Only accounts with bank code 748 get this naming scheme; any other code throws at
            // once.
            if (conta.BancoCodigo != 748)
                throw new Exception("Não é possível retornar o nome do arquivo de remessa do Sicredi para o banco " + conta.BancoCodigo + " " + conta.BancoNome);

            string[] arquivos = Directory.GetFileSystemEntries(diretorio);
            string nomeArquivo = string.Empty;
            // The prefix is CodigoCedente, then a one-character month from
            // ObterMesConformeSicredi, then the two-digit day. The comparisons below take eight
            // characters, so they only match when CodigoCedente has five.
            string prefixo = conta.CodigoCedente + ObterMesConformeSicredi(DateTime.Today) + DateTime.Today.ToString("dd");
            int maiorNumero = -1;

            foreach (string arquivo in arquivos)
            {
                // Contains(".rm") also catches .crm names. For those, position 11 is the letter M,
                // TryParse fails and the file is skipped in this loop. A name shorter than eight
                // characters makes the first Substring throw; a prefix match shorter than twelve
                // makes the second throw.
                if (arquivo.ToLower().Contains(".rm"))
                {
                    nomeArquivo = arquivo.Replace(diretorio + Path.DirectorySeparatorChar, string.Empty);
                    int numero;
                    if (nomeArquivo.Substring(0, 8) == prefixo && int.TryParse(nomeArquivo.Substring(11, 1), out numero))
                    {
                        // A .RM0 file is the tenth file of the day. Finding it ends the search and
                        // leads to the exception below.
                        if (numero == 0)
                        {
                            maiorNumero = 0;
                            break;
                        }

                        if (maiorNumero < numero)
                            maiorNumero = numero;
                    }
                }
            }

            if (maiorNumero == 0)
                throw new Exception("Atenção, você já gerou 10 arquivos de remessa hoje. O Sicredi não permite enviar mais arquivos de remessa para esta data.");

            // The daily sequence is .CRM (1), .RM2 through .RM9, then .RM0 (10). Example: existing
            // .CRM, .RM2 and .RM3 give a largest number of 3, so the next file is .RM4 with
            // numeroArquivo 4. A largest number of 9 gives .RM0 with numeroArquivo 10.
            if (maiorNumero >= 2 && maiorNumero <= 9)
            {
                if (maiorNumero < 9)
                {
                    numeroArquivo = maiorNumero + 1;
                    return prefixo + ".RM" + numeroArquivo;
                }

                numeroArquivo = 10;
                return prefixo + ".RM0";
            }

            // No numbered file yet, or only .RM1: the first file of the day is .CRM with
            // numeroArquivo 1. If a .CRM for today already exists, the next is .RM2 with
            // numeroArquivo 2.
            string proximoArquivo = prefixo + ".CRM";

            foreach (string arquivo in arquivos)
            {
                if (arquivo.ToLower().EndsWith(".crm"))
                {
                    nomeArquivo = arquivo.Replace(diretorio + Path.DirectorySeparatorChar, string.Empty);
                    if (nomeArquivo.Substring(0, 8) == prefixo)
                    {
                        proximoArquivo = prefixo + ".RM2";
                        numeroArquivo = 2;
                        break;
                    }
                }
            }

            return proximoArquivo;
        }

        public static string ObterMesConformeSicredi(DateTime data)
        {
            // Months 1 to 9 become one digit and 10 to 12 the letters O, N and D, so the result is
            // always one character long.
            switch (data.Month)
            {
                case 10:
                    return "O";
                case 11:
                    return "N";
                case 12:
                    return "D";
                default:
                    return data.Month.ToString();
            }
        }

        public static Mensagem AcumularBoletosDaRemessa(Contas.Conta conta, BoletoNet.Boletos boletos, Boleto item, string arquivoRemessaNome, Guid empresaIdSelecionada)
        {
            Mensagem mensagem = new Mensagem();
            Boleto boleto;

            // Reloads the boleto by id instead of using item, so the flags tested and saved below
            // are the stored ones.
            mensagem = TryGet(item.Id, out boleto);
            if (!mensagem.Sucesso)
                return mensagem;

            BoletoOcorrenciaViewListInfo ocorrencias;
            mensagem = BoletoOcorrenciaViewListInfo.TryGetPorBoletoId(boleto.Id, out ocorrencias);
            if (!mensagem.Sucesso)
                return mensagem;

            // The bank-specific occurrence code for an ordinary remittance entry; the branches
            // below compare pending occurrences against it.
            string codigoRemessa = BoletoInstrucoes.ObterOcorrenciaPorBanco(conta, InstrucaoTipoEnum.Remessa);

            // A written-off boleto is sent once with the bank's write-off code. A matching
            // BoletoOcorrencia is then recorded with the remittance file name and the current
            // user.
            if (boleto.Baixado)
            {
                string codigoBaixa = BoletoInstrucoes.ObterOcorrenciaPorBanco(conta, InstrucaoTipoEnum.Baixa);
                mensagem = AcumularBoletoConformeOcorrencia(boleto, conta, empresaIdSelecionada, codigoBaixa, arquivoRemessaNome, ref boletos);
                if (!mensagem.Sucesso)
                    return mensagem;

                BoletoOcorrencia ocorrencia = BoletoOcorrencia.New();
                ocorrencia.BoletoId = boleto.Id;
                ocorrencia.DataHora = DateTime.Now;
                ocorrencia.Motivo = string.Empty;
                ocorrencia.OcorrenciaCodigo = BoletoInstrucoes.ObterOcorrenciaPorBanco(conta, InstrucaoTipoEnum.Baixa);
                ocorrencia.OcorrenciaDescricao = BoletoInstrucoes.ObterDescricaoOcorrencia(InstrucaoTipoEnum.Baixa);
                ocorrencia.Usuario = ApplicationContext.User.Identity.Name;
                ocorrencia.ArquivoRemessaNome = arquivoRemessaNome;
                BoletoOcorrencia.TrySave(ref ocorrencia);
            }
            else if (ocorrencias.Count == 0)
            {
                mensagem = AcumularBoletoConformeOcorrencia(boleto, conta, empresaIdSelecionada, codigoRemessa, arquivoRemessaNome, ref boletos);
                if (!mensagem.Sucesso)
                    return mensagem;
            }
            else
            {
                bool possuiOutraOcorrencia = false;
                // Walks only occurrences that no return file has answered yet (empty
                // ArquivoRetornoNome), in list order. If a remittance-code entry comes before any
                // other code, the boleto is added once as a remittance and the loop stops.
                // Otherwise, while RemessaPendente is true, each other pending code is added with
                // its own code until a remittance-code entry is reached. With RemessaPendente
                // false, the first non-remittance entry stops the loop with nothing added.
                foreach (BoletoOcorrenciaViewChildInfo ocorrencia in ocorrencias)
                {
                    if (string.IsNullOrEmpty(ocorrencia.ArquivoRetornoNome))
                    {
                        if (ocorrencia.OcorrenciaCodigo != BoletoInstrucoes.ObterOcorrenciaPorBanco(conta, InstrucaoTipoEnum.Remessa))
                            possuiOutraOcorrencia = true;

                        if (!possuiOutraOcorrencia && ocorrencia.OcorrenciaCodigo == BoletoInstrucoes.ObterOcorrenciaPorBanco(conta, InstrucaoTipoEnum.Remessa))
                        {
                            mensagem = AcumularBoletoConformeOcorrencia(boleto, conta, empresaIdSelecionada, codigoRemessa, arquivoRemessaNome, ref boletos);
                            if (!mensagem.Sucesso)
                                return mensagem;
                            break;
                        }

                        if (!boleto.RemessaPendente || ocorrencia.OcorrenciaCodigo == BoletoInstrucoes.ObterOcorrenciaPorBanco(conta, InstrucaoTipoEnum.Remessa))
                            break;

                        mensagem = AcumularBoletoConformeOcorrencia(boleto, conta, empresaIdSelecionada, ocorrencia.OcorrenciaCodigo, arquivoRemessaNome, ref boletos);
                        if (!mensagem.Sucesso)
                            return mensagem;
                    }
                }
            }

            // These flags are set, and the boleto saved, whether or not any branch above added it
            // to the collection.
            boleto.RemessaPendente = false;
            boleto.RemessaGerada = true;
            boleto.RemessaGeradaDataHora = DateTime.Now;
            boleto.ApplyEdit();
            mensagem = TrySave(ref boleto);

            return mensagem;
        }

        private static Mensagem AcumularBoletoConformeOcorrencia(Boleto boleto, Contas.Conta conta, Guid empresaIdSelecionada, string codOcorrencia, string arquivoRemessaNome, ref BoletoNet.Boletos boletos)
        {
            Mensagem mensagem = new Mensagem();
            BoletoBancario boletoBancario;

            // BoletoDados builds the BoletoNet representation; the lines below only patch it
            // before it joins the remittance collection.
            mensagem = BoletoDados.TryGet(boleto.Id, empresaIdSelecionada, out boletoBancario);
            if (!mensagem.Sucesso)
                return mensagem;

            boletoBancario.Boleto.Ocorrencia = codOcorrencia;

            // Account values fill only gaps: the cedente code when it is "0" or empty, and the
            // carteira when it is empty. A non-empty CodigoConvenio always overrides, and it must
            // be numeric for Convert.ToInt32.
            if (boletoBancario.Boleto.Cedente.Codigo == "0" || string.IsNullOrEmpty(boletoBancario.Boleto.Cedente.Codigo))
                boletoBancario.Boleto.Cedente.Codigo = conta.CodigoCedente;

            if (!string.IsNullOrEmpty(conta.CodigoConvenio))
                boletoBancario.Boleto.Cedente.Convenio = Convert.ToInt32(conta.CodigoConvenio);

            if (string.IsNullOrEmpty(boletoBancario.Boleto.Cedente.Carteira))
                boletoBancario.Boleto.Cedente.Carteira = conta.Carteira;

            // Both discount blocks can run, and the second wins. Because the setters keep
            // percentage and value in step, the rounded ValorDesconto usually ends up in the file.
            // Example: a document of 200 at 5 percent gives 10 from either block, dated at
            // LimiteDescontoData.
            if (boleto.PercentualDesconto > 0M)
            {
                decimal valorDesconto = boleto.ValorDocumento * (boleto.PercentualDesconto / 100);
                boletoBancario.Boleto.ValorDesconto = valorDesconto;
                boletoBancario.Boleto.DataDesconto = boleto.LimiteDescontoData;
            }

            if (boleto.ValorDesconto > 0M)
            {
                boletoBancario.Boleto.ValorDesconto = boleto.ValorDesconto;
                boletoBancario.Boleto.DataDesconto = boleto.LimiteDescontoData;
            }

            // The late fee is a fixed amount taken from the percentage, dated at the due date.
            // Example: 2 percent of 200 gives 4.
            if (boleto.PercentualMultaAtraso > 0M)
            {
                decimal valorMulta = boleto.ValorDocumento * (boleto.PercentualMultaAtraso / 100);
                boletoBancario.Boleto.ValorMulta = valorMulta;
                boletoBancario.Boleto.DataMulta = boleto.VencimentoData;
            }

            // These run after the amounts are set. CorrigirNossoNumero and AjustarEspecieDocumento
            // both read the bank code from the BoletoNet object.
            AjustarDadosDoCedenteESacado(boletoBancario);
            AjustarEspecieDocumento(boletoBancario);
            CorrigirNossoNumero(boletoBancario);

            boletoBancario.Cedente.ContaBancaria.Conta = conta.ContaNumero;
            boletoBancario.Cedente.ContaBancaria.DigitoConta = conta.ContaDV;

            boletos.Add(boletoBancario.Boleto);
            return mensagem;
        }

        private static void AjustarDadosDoCedenteESacado(BoletoBancario boletoBancario)
        {
            // Each non-empty name and address field of cedente and sacado goes through
            // Strings.RemoverAcentos; empty or null fields are left as they are and never reach
            // the helper.
            if (!string.IsNullOrEmpty(boletoBancario.Cedente.Endereco.Logradouro))
                boletoBancario.Cedente.Endereco.Logradouro = Strings.RemoverAcentos(boletoBancario.Cedente.Endereco.Logradouro);

            if (!string.IsNullOrEmpty(boletoBancario.Cedente.Endereco.Complemento))
                boletoBancario.Cedente.Endereco.Complemento = Strings.RemoverAcentos(boletoBancario.Cedente.Endereco.Complemento);

            if (!string.IsNullOrEmpty(boletoBancario.Cedente.Endereco.Cidade))
                boletoBancario.Cedente.Endereco.Cidade = Strings.RemoverAcentos(boletoBancario.Cedente.Endereco.Cidade);

            if (!string.IsNullOrEmpty(boletoBancario.Cedente.Endereco.Bairro))
                boletoBancario.Cedente.Endereco.Bairro = Strings.RemoverAcentos(boletoBancario.Cedente.Endereco.Bairro);

            if (!string.IsNullOrEmpty(boletoBancario.Cedente.Endereco.End))
                boletoBancario.Cedente.Endereco.End = Strings.RemoverAcentos(boletoBancario.Cedente.Endereco.End);

            if (!string.IsNullOrEmpty(boletoBancario.Cedente.Nome))
                boletoBancario.Cedente.Nome = Strings.RemoverAcentos(boletoBancario.Cedente.Nome);

            if (!string.IsNullOrEmpty(boletoBancario.Sacado.Endereco.Logradouro))
                boletoBancario.Sacado.Endereco.Logradouro = Strings.RemoverAcentos(boletoBancario.Sacado.Endereco.Logradouro);

            if (!string.IsNullOrEmpty(boletoBancario.Sacado.Endereco.Complemento))
                boletoBancario.Sacado.Endereco.Complemento = Strings.RemoverAcentos(boletoBancario.Sacado.Endereco.Complemento);

            if (!string.IsNullOrEmpty(boletoBancario.Sacado.Endereco.Cidade))
                boletoBancario.Sacado.Endereco.Cidade = Strings.RemoverAcentos(boletoBancario.Sacado.Endereco.Cidade);

            if (!string.IsNullOrEmpty(boletoBancario.Sacado.Endereco.Bairro))
                boletoBancario.Sacado.Endereco.Bairro = Strings.RemoverAcentos(boletoBancario.Sacado.Endereco.Bairro);

            if (!string.IsNullOrEmpty(boletoBancario.Sacado.Endereco.End))
                boletoBancario.Sacado.Endereco.End = Strings.RemoverAcentos(boletoBancario.Sacado.Endereco.End);

            if (!string.IsNullOrEmpty(boletoBancario.Sacado.Nome))
                boletoBancario.Sacado.Nome = Strings.RemoverAcentos(boletoBancario.Sacado.Nome);
        }

        private static void AjustarEspecieDocumento(BoletoBancario boletoBancario)
        {
            // Replaces the document species with a bank-specific code based on the current sigla.
            // Example: bank code 237 gives "1" for DM and "12" for any other sigla. For bank code
            // 748 the test is for DMI instead, and banks not listed always get "1".
            EspecieDocumento especie;
            int codigoBanco = boletoBancario.Boleto.Banco.Codigo;
            string sigla = boletoBancario.Boleto.EspecieDocumento.Sigla;

            if (codigoBanco == 1)
            {
                if (sigla == "DM")
                    especie = new EspecieDocumento(codigoBanco, "2");
                else
                    especie = new EspecieDocumento(codigoBanco, "4");
            }
            else if (codigoBanco == 237)
            {
                if (sigla == "DM")
                    especie = new EspecieDocumento(codigoBanco, "1");
                else
                    especie = new EspecieDocumento(codigoBanco, "12");
            }
            else if (codigoBanco == 341)
            {
                if (sigla == "DM")
                    especie = new EspecieDocumento(codigoBanco, "1");
                else
                    especie = new EspecieDocumento(codigoBanco, "8");
            }
            else if (codigoBanco == 748)
            {
                if (sigla == "DMI")
                    especie = new EspecieDocumento(codigoBanco, "A");
                else
                    especie = new EspecieDocumento(codigoBanco, "J");
            }
            else if (codigoBanco == 104)
            {
                if (sigla == "DM")
                    especie = new EspecieDocumento(codigoBanco, "2");
                else
                    especie = new EspecieDocumento(codigoBanco, "4");
            }
            else if (codigoBanco == 33)
            {
                if (sigla == "DM")
                    especie = new EspecieDocumento(codigoBanco, "2");
                else
                    especie = new EspecieDocumento(codigoBanco, "4");
            }
            else
            {
                especie = new EspecieDocumento(codigoBanco, "1");
            }

            boletoBancario.Boleto.EspecieDocumento = especie;
        }

        private static void CorrigirNossoNumero(BoletoBancario boletoBancario)
        {
            // Rewrites the formatted nosso número into the form each bank expects in the file. The
            // first rule that matches returns, so at most one rewrite is applied.
            string nossoNumero = boletoBancario.Boleto.NossoNumero;
            int codigoBanco = boletoBancario.Boleto.Banco.Codigo;

            // For bank code 237 with a slash, the last two characters and then the first three are
            // removed. Example: "09/12345678901-2" becomes "09/12345678901" and then
            // "12345678901".
            if (nossoNumero.Contains("/") && codigoBanco == 237)
            {
                nossoNumero = nossoNumero.Remove(nossoNumero.Length - 2);
                nossoNumero = nossoNumero.Substring(3);
                boletoBancario.Boleto.NossoNumero = nossoNumero;
                return;
            }

            if (nossoNumero.Contains("/"))
            {
                // For bank codes 1, 341 and 748, the text up to and including the first slash is
                // removed. Replace drops every copy of that prefix text. Example: "112/12345678-9"
                // becomes "12345678-9".
                if (codigoBanco == 1 || codigoBanco == 341 || codigoBanco == 748)
                {
                    int posicao = nossoNumero.IndexOf("/");
                    string prefixo = nossoNumero.Substring(0, posicao + 1);
                    nossoNumero = nossoNumero.Replace(prefixo, "");
                    boletoBancario.Boleto.NossoNumero = nossoNumero;
                    return;
                }
            }

            // For bank code 104, hyphens are stripped, and the value is padded to 17 digits when
            // Remessa.TipoDocumento is set. Example: "12345-6" becomes "123456", then
            // "00000000000123456".
            if (nossoNumero.Contains("-") && codigoBanco == 104)
            {
                nossoNumero = nossoNumero.Replace("-", "");
                if (!string.IsNullOrEmpty(boletoBancario.Boleto.Remessa.TipoDocumento))
                    nossoNumero = nossoNumero.PadLeft(17, '0');

                boletoBancario.Boleto.NossoNumero = nossoNumero;
                return;
            }

            // For bank code 33 with a hyphen, only the first 12 characters are kept. Example:
            // "000000012345-6" becomes "000000012345"; a shorter value makes Substring throw.
            if (nossoNumero.Contains("-") && codigoBanco == 33)
            {
                nossoNumero = nossoNumero.Substring(0, 12);
                boletoBancario.Boleto.NossoNumero = nossoNumero;
            }
        }

        public static bool GerarArquivoRemessa(BoletoNet.Boletos boletos, string sequencialArquivo, int numeroArquivoRemessa, Stream arquivo, TipoArquivo tipo)
        {
            ArquivoRemessa arquivoRemessa;
            // Any type other than CNAB400 produces a CNAB240 file.
            if (tipo == TipoArquivo.CNAB400)
                arquivoRemessa = new ArquivoRemessa(TipoArquivo.CNAB400);
            else
                arquivoRemessa = new ArquivoRemessa(TipoArquivo.CNAB240);

            // Bank and cedente come from the first boleto and apply to the whole file. An empty
            // collection fails inside the try, so it also ends as false with an error text.
            try
            {
                arquivoRemessa.GerarArquivoRemessa(sequencialArquivo, boletos[0].Banco, boletos[0].Cedente, boletos, arquivo, numeroArquivoRemessa);
                // The outcome text goes to the static _mensagemBoleto, which holds the result of
                // the most recent call from any caller; read MensagemBoleto right after this
                // returns.
                _mensagemBoleto = MensagemInformacao.ArquivoRemessaBoletoGeradoOK;
                return true;
            }
            catch (Exception ex)
            {
                // Prefers the inner exception's message, which usually carries the library's own
                // reason.
                Exception causa = ex.InnerException ?? ex;
                _mensagemBoleto = string.Format(MensagemErro.ProblemaNaGeracaoDeArquivoRemessa, causa.Message);
                return false;
            }
        }

        #endregion

        #region Retorno

        /// <summary>
        /// Processes one CNAB400 detail line. The ref counters, strings and tariff dictionary are
        /// only appended to, never reset, so one set can accumulate over many lines and then feed
        /// MontarMensagemFinalDoRetorno and LancarTarifaBoleto. Failures are appended to
        /// mensagemAlertas and end processing of that line without throwing.
        /// </summary>
        public static void ProcessarRetornoCNAB400(Banco bco, DetalheRetorno detalhe, Contas.Conta contaBancaria, ref string mensagemAlertas, ref string mensagemOcorrenciasJaProcessadas, ref string mensagemPagamentoDuplicado, ref int boletosProcessados, ref int boletosPagos, ref int boletosRegistrados, ref int boletosPagosSemRegistro, ref StringBuilder boletosValorInferior, ref Dictionary<string, TarifaBoleto> listaTarifas, string arquivoRetornoDiretorio, BoletoArquivo arquivoRetorno)
        {
            Mensagem mensagem = new Mensagem();
            Boleto boleto = null;
            long nossoNumero = 0L;
            string nossoNumeroTexto = detalhe.NossoNumero;

            // Bank code 1: everything up to and including the first occurrence of the account's
            // CodigoConvenio is removed. Example: with convenio 1234567, "12345670000000123"
            // becomes "0000000123", that is 123. Bank code 748: the first two characters are
            // dropped.
            if (bco.Codigo == 1)
            {
                int posicao = nossoNumeroTexto.IndexOf(contaBancaria.CodigoConvenio);
                nossoNumeroTexto = nossoNumeroTexto.Remove(0, posicao + contaBancaria.CodigoConvenio.Length);
            }
            else if (bco.Codigo == 748)
            {
                nossoNumeroTexto = nossoNumeroTexto.Remove(0, 2);
            }

            // A non-numeric remainder makes Convert.ToInt64 throw out of this method. Unlike the
            // other failures, this one is not appended to the message strings.
            nossoNumero = Convert.ToInt64(nossoNumeroTexto);

            string contaNumero = string.Empty;
            // The account number used for matching is ContaCorrente when it is positive, otherwise
            // Conta.
            if (detalhe.ContaCorrente > 0)
                contaNumero = detalhe.ContaCorrente.ToString();
            else
                contaNumero = detalhe.Conta.ToString();

            mensagem = CarregarBoletoConformeRetorno(contaBancaria, nossoNumero, detalhe.Agencia.ToString(), contaNumero, out boleto);
            if (!mensagem.Sucesso)
            {
                // CarregarBoletoConformeRetorno can return the boleto even when the agency/account
                // check fails, which lets the alert name its document number.
                if (boleto != null)
                {
                    mensagemAlertas = mensagemAlertas + "Boleto não Processado. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                    return;
                }
                mensagemAlertas = mensagemAlertas + "Boleto não Processado. Nosso Número: " + nossoNumero + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            // Captured before the return data is applied, so it records whether the boleto was
            // paid before this line.
            bool jaPago = boleto.Pago;

            LancamentoBoletoViewListInfo lancamentosDoBoleto = null;
            mensagem = LancamentoBoletoViewListInfo.GetByBoletoId(boleto.Id, out lancamentosDoBoleto);
            if (!mensagem.Sucesso)
            {
                mensagemAlertas = mensagemAlertas + "Boleto não encontrado. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            if (lancamentosDoBoleto.Count == 0)
            {
                mensagemAlertas = mensagemAlertas + "Boleto sem Lançamento vinculado. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            LancamentoBoletoViewListInfo boletosDoLancamento = null;
            mensagem = LancamentoBoletoViewListInfo.GetByLancamentoId(lancamentosDoBoleto[0].LancamentoId, out boletosDoLancamento);
            if (!mensagem.Sucesso)
            {
                mensagemAlertas = mensagemAlertas + "Lançamento não encontrado. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            // When the boleto's first linked lancamento has several boletos, another paid boleto
            // on it also counts as already paid. This sends the payment through the duplicate
            // check below.
            if (!jaPago && boletosDoLancamento.Count > 1)
            {
                foreach (LancamentoBoletoViewChildInfo item in boletosDoLancamento)
                {
                    if (item.Pago && item.BoletoId != boleto.Id)
                        jaPago = true;
                }
            }

            // The line's tariff is the sum of the collection fee and both expense fields.
            decimal tarifa = detalhe.TarifaCobranca + detalhe.ValorDespesa + detalhe.ValorOutrasDespesas;

            // Recording the occurrence first protects against reprocessing. The same file name and
            // occurrence code for this boleto are rejected before any state changes.
            mensagem = RegistrarOcorrenciaDoBoleto(arquivoRetornoDiretorio, arquivoRetorno, detalhe.CodigoOcorrencia, detalhe.DescricaoOcorrencia, tarifa, boleto);
            if (!mensagem.Sucesso)
            {
                // A result with code 2071 adds this nosso número to the already-processed list
                // instead of raising an alert.
                if (mensagem.Codigo == 2071)
                {
                    mensagemOcorrenciasJaProcessadas = mensagemOcorrenciasJaProcessadas + string.Format("{0}, ", nossoNumero);
                    return;
                }
                mensagemAlertas = mensagemAlertas + "Boleto não Processado ao registrar ocorrência. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            RegistrarDadosDoRetorno400NoBoleto(ref boletosPagos, ref boletosRegistrados, ref boletosPagosSemRegistro, detalhe, boleto);
            boletosProcessados = boletosProcessados + 1;

            string situacaoDescricao = boleto.SituacaoDescricao;
            if (detalhe.MotivosOcorrencias.Count > 0 && !string.IsNullOrEmpty(detalhe.MotivosOcorrencias[0].Codigo))
            {
                string codigoMotivo = detalhe.MotivosOcorrencias[0].Codigo;
                int codigoMotivoNumero = 0;
                // A numeric motivo code is normalized to two digits ("5" becomes "05"); a
                // non-numeric one is kept as is. Without a motivo, the key uses an empty motivo
                // and the boleto's new situation description.
                if (int.TryParse(detalhe.MotivosOcorrencias[0].Codigo, out codigoMotivoNumero))
                    codigoMotivo = codigoMotivoNumero.ToString("00");

                ArmazenarTarifas(detalhe.CodigoOcorrencia.ToString("00"), codigoMotivo, detalhe.MotivosOcorrencias[0].Descricao, listaTarifas, nossoNumero, boleto.NumeroDocumento, tarifa);
            }
            else
            {
                ArmazenarTarifas(detalhe.CodigoOcorrencia.ToString("00"), string.Empty, situacaoDescricao, listaTarifas, nossoNumero, boleto.NumeroDocumento, tarifa);
            }

            // The boleto is saved before any financial reconciliation. A failure in the steps
            // below leaves it stored as paid but not reconciled, and that is what the alerts say.
            mensagem = TrySave(ref boleto);
            if (!mensagem.Sucesso)
            {
                mensagemAlertas = mensagemAlertas + "Boleto não foi salvo. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            if (boleto.Pago)
            {
                // Links are reread after the save, so the reconciliation works from current data.
                mensagem = LancamentoBoletoViewListInfo.GetByBoletoId(boleto.Id, out lancamentosDoBoleto);
                if (!mensagem.Sucesso)
                {
                    mensagemAlertas = mensagemAlertas + "Boleto não encontrado. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                    return;
                }

                // A payment below the sum of the linked net amounts produces a complement
                // lancamento. A returned description that appears in the formatted
                // BoletoPagoComValorInferior alert lists the document number as underpaid; any
                // other unsuccessful result ends the line with an alert.
                if (boleto.ValorPago < CalcularValorAPagarBoleto(boleto, lancamentosDoBoleto))
                {
                    mensagem = Lancamento.GerarLancamentoDeComplementoDeBoleto(lancamentosDoBoleto, boleto);
                    if (string.Format(MensagemAlerta.BoletoPagoComValorInferior, boleto.NossoNumero).Contains(mensagem.Descricao))
                    {
                        boletosValorInferior.Append(boleto.NumeroDocumento + ", ");
                    }
                    else if (!mensagem.Sucesso && !string.Format(MensagemAlerta.BoletoPagoComValorInferior, boleto.NossoNumero).Contains(mensagem.Descricao))
                    {
                        mensagemAlertas = mensagemAlertas + "Boleto Processado, mas não conciliado durante geração de complemento. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                        return;
                    }
                }

                // A boleto already paid, itself or through a sibling on the same lancamento, is
                // checked for duplicate payment. A recognized duplicate goes to
                // mensagemPagamentoDuplicado and stops before the receipt is moved.
                if (jaPago)
                {
                    mensagem = Lancamento.VerificarSeExistePagamentodeBoletoDuplicado(lancamentosDoBoleto, boleto, false);
                    if (!mensagem.Sucesso)
                    {
                        if (string.Format(MensagemAlerta.BoletoPagoEmDuplicidade, boleto.NossoNumero).Contains(mensagem.Descricao))
                        {
                            mensagemPagamentoDuplicado = mensagemPagamentoDuplicado + string.Format("{0}, ", boleto.NumeroDocumento);
                            return;
                        }
                        mensagemAlertas = mensagemAlertas + "Boleto Processado, mas não conciliado durante verificação de duplicidade. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                        return;
                    }
                }

                // The last step moves the receipt into the account. It runs for each paid line
                // that passes the checks above.
                mensagem = Lancamento.MovimentarRecebimentoParaConta(lancamentosDoBoleto, boleto, false);
                if (!mensagem.Sucesso)
                {
                    mensagemAlertas = mensagemAlertas + "Boleto Processado, mas não conciliado ao movimentar para conta de capital. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                    return;
                }
            }
        }

        private static void ArmazenarTarifas(string codOcorrencia, string codMotivo, string descricaoOcorrencia, Dictionary<string, TarifaBoleto> listaTarifas, long nossoNumero, string numeroDocumento, decimal tarifaValor)
        {
            // Groups tariffs by "occurrence-motivo", for example "06-04", or "06-" when there is
            // no motivo. Quantity and ValorTotal grow with every line, repeats included, while the
            // nosso número and document lists keep distinct entries. TipoTarifa keeps the
            // description of the first line of each group.
            string chave = string.Format("{0}-{1}", codOcorrencia, codMotivo);

            if (listaTarifas.ContainsKey(chave))
            {
                TarifaBoleto tarifa;
                if (listaTarifas.TryGetValue(chave, out tarifa))
                {
                    tarifa.Quantidade += 1;
                    tarifa.ValorTotal += tarifaValor;

                    if (!tarifa.ListBoletos.Contains(nossoNumero))
                        tarifa.ListBoletos.Add(nossoNumero);

                    if (!tarifa.ListNumerosDocumento.Contains(numeroDocumento))
                        tarifa.ListNumerosDocumento.Add(numeroDocumento);
                }
            }
            else
            {
                TarifaBoleto tarifa = new TarifaBoleto();
                tarifa.ListBoletos.Add(nossoNumero);
                tarifa.ListNumerosDocumento.Add(numeroDocumento);
                tarifa.Quantidade = 1;
                tarifa.CodOcorrencia = codOcorrencia;
                tarifa.CodMotivoOcorrencia = codMotivo;
                tarifa.ValorTotal = tarifaValor;
                tarifa.TipoTarifa = descricaoOcorrencia;
                listaTarifas.Add(chave, tarifa);
            }
        }

        /// <summary>
        /// Processes one CNAB240 detail: the same flow as the CNAB400 version, but with values
        /// taken from segments T and U, bank-specific trimming of nosso número, and header-based
        /// matching for bank code 104.
        /// </summary>
        public static void ProcessarRetornoCNAB240(Banco bco, DetalheRetornoCNAB240 detalhe, Contas.Conta contaBancaria, ref string mensagemAlertas, ref string mensagemOcorrenciasJaProcessadas, ref string mensagemPagamentoDuplicado, ref int boletosProcessados, ref int boletosPagos, ref int boletosRegistrados, ref int boletosPagosSemRegistro, ref StringBuilder boletosValorInferior, ref Dictionary<string, TarifaBoleto> listaTarifas, string arquivoRetornoDiretorio, BoletoArquivo arquivoRetorno, ArquivoRetornoCNAB240 cnab240)
        {
            Mensagem mensagem = new Mensagem();
            Boleto boleto = null;
            long nossoNumero = 0L;
            string nossoNumeroTexto = detalhe.SegmentoT.NossoNumero;

            if (bco.Codigo == 1)
            {
                int posicao = nossoNumeroTexto.IndexOf(contaBancaria.CodigoConvenio);
                nossoNumeroTexto = nossoNumeroTexto.Remove(0, posicao + contaBancaria.CodigoConvenio.Length);
            }
            else if (bco.Codigo == 748)
            {
                nossoNumeroTexto = nossoNumeroTexto.Remove(0, 2);
            }
            else if (bco.Codigo == 104)
            {
                // Bank code 104: when the account's FimNossoNumero has ten digits, an 11-character
                // trimmed value loses its last character. Example: "12345678901" becomes
                // "1234567890".
                if (contaBancaria.FimNossoNumero.ToString().Length == 10)
                {
                    nossoNumeroTexto = nossoNumeroTexto.Trim();
                    if (nossoNumeroTexto.Length == 11)
                        nossoNumeroTexto = nossoNumeroTexto.Substring(0, 10);
                }
            }
            else if (bco.Codigo == 33)
            {
                // Bank code 33: a 13-character trimmed value keeps its first 12 characters.
                nossoNumeroTexto = nossoNumeroTexto.Trim();
                if (nossoNumeroTexto.Length == 13)
                    nossoNumeroTexto = nossoNumeroTexto.Substring(0, 12);
            }

            // A blank nosso número ends the line silently: no alert, no counters and no
            // occurrence.
            if (string.IsNullOrEmpty(nossoNumeroTexto.Trim()))
                return;

            nossoNumero = Convert.ToInt64(nossoNumeroTexto);

            string agencia = detalhe.SegmentoT.Agencia.ToString();
            string contaNumero = detalhe.SegmentoT.Conta.ToString();
            // For bank code 104 the agency and the cedente code come from the file header;
            // CarregarBoletoConformeRetorno compares them against Agencia and CodigoCedente.
            if (contaBancaria.BancoCodigo == 104)
            {
                agencia = cnab240.AgenciaHeader;
                contaNumero = cnab240.CodigoCedenteHeader;
            }

            mensagem = CarregarBoletoConformeRetorno(contaBancaria, nossoNumero, agencia, contaNumero, out boleto);
            if (!mensagem.Sucesso)
            {
                if (boleto != null)
                {
                    mensagemAlertas = mensagemAlertas + "Boleto não Processado. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                    return;
                }
                mensagemAlertas = mensagemAlertas + "Boleto não Processado. Nosso Número: " + nossoNumero + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            bool jaPago = boleto.Pago;

            LancamentoBoletoViewListInfo lancamentosDoBoleto = null;
            mensagem = LancamentoBoletoViewListInfo.GetByBoletoId(boleto.Id, out lancamentosDoBoleto);
            if (!mensagem.Sucesso)
            {
                mensagemAlertas = mensagemAlertas + "Boleto não encontrado. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            if (lancamentosDoBoleto.Count == 0)
            {
                mensagemAlertas = mensagemAlertas + "Boleto sem Lançamento vinculado. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            LancamentoBoletoViewListInfo boletosDoLancamento = null;
            mensagem = LancamentoBoletoViewListInfo.GetByLancamentoId(lancamentosDoBoleto[0].LancamentoId, out boletosDoLancamento);
            if (!mensagem.Sucesso)
            {
                mensagemAlertas = mensagemAlertas + "Lançamento não encontrado. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            if (!jaPago && boletosDoLancamento.Count > 1)
            {
                foreach (LancamentoBoletoViewChildInfo item in boletosDoLancamento)
                {
                    if (item.Pago && item.BoletoId != boleto.Id)
                        jaPago = true;
                }
            }

            // The segment T movement code serves as the occurrence code, for the duplicate check,
            // the situation and the tariff key alike.
            int codigoMovimento = detalhe.SegmentoT.idCodigoMovimento;

            mensagem = RegistrarOcorrenciaDoBoleto(arquivoRetornoDiretorio, arquivoRetorno, codigoMovimento, detalhe.SegmentoT.DescricaoOcorrencia, detalhe.SegmentoT.ValorTarifas, boleto);
            if (!mensagem.Sucesso)
            {
                if (mensagem.Codigo == 2071)
                {
                    mensagemOcorrenciasJaProcessadas = mensagemOcorrenciasJaProcessadas + string.Format("{0}, ", nossoNumero);
                    return;
                }
                mensagemAlertas = mensagemAlertas + "Boleto não Processado ao registrar ocorrência. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            RegistrarDadosDoRetorno240NoBoleto(ref boletosPagos, ref boletosRegistrados, ref boletosPagosSemRegistro, detalhe, boleto);
            boletosProcessados = boletosProcessados + 1;

            string situacaoDescricao = boleto.SituacaoDescricao;
            if (detalhe.SegmentoT.MotivosOcorrencias.Count > 0 && !string.IsNullOrEmpty(detalhe.SegmentoT.MotivosOcorrencias[0].Codigo))
            {
                string codigoMotivo = detalhe.SegmentoT.MotivosOcorrencias[0].Codigo;
                int codigoMotivoNumero = 0;
                if (int.TryParse(detalhe.SegmentoT.MotivosOcorrencias[0].Codigo, out codigoMotivoNumero))
                    codigoMotivo = codigoMotivoNumero.ToString("00");

                ArmazenarTarifas(codigoMovimento.ToString("00"), codigoMotivo, detalhe.SegmentoT.MotivosOcorrencias[0].Descricao, listaTarifas, nossoNumero, boleto.NumeroDocumento, detalhe.SegmentoT.ValorTarifas);
            }
            else
            {
                ArmazenarTarifas(codigoMovimento.ToString("00"), string.Empty, situacaoDescricao, listaTarifas, nossoNumero, boleto.NumeroDocumento, detalhe.SegmentoT.ValorTarifas);
            }

            mensagem = TrySave(ref boleto);
            if (!mensagem.Sucesso)
            {
                mensagemAlertas = mensagemAlertas + "Boleto não foi salvo. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                return;
            }

            if (boleto.Pago)
            {
                mensagem = LancamentoBoletoViewListInfo.GetByBoletoId(boleto.Id, out lancamentosDoBoleto);
                if (!mensagem.Sucesso)
                {
                    mensagemAlertas = mensagemAlertas + "Boleto não Encontrado. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                    return;
                }

                if (boleto.ValorPago < CalcularValorAPagarBoleto(boleto, lancamentosDoBoleto))
                {
                    mensagem = Lancamento.GerarLancamentoDeComplementoDeBoleto(lancamentosDoBoleto, boleto);
                    if (string.Format(MensagemAlerta.BoletoPagoComValorInferior, boleto.NossoNumero).Contains(mensagem.Descricao))
                    {
                        boletosValorInferior.Append(boleto.NumeroDocumento + ", ");
                    }
                    else if (!mensagem.Sucesso && !string.Format(MensagemAlerta.BoletoPagoComValorInferior, boleto.NossoNumero).Contains(mensagem.Descricao))
                    {
                        mensagemAlertas = mensagemAlertas + "Boleto Processado, mas não conciliado durante geração de complemento. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                        return;
                    }
                }

                if (jaPago)
                {
                    mensagem = Lancamento.VerificarSeExistePagamentodeBoletoDuplicado(lancamentosDoBoleto, boleto, false);
                    if (!mensagem.Sucesso)
                    {
                        if (string.Format(MensagemAlerta.BoletoPagoEmDuplicidade, boleto.NossoNumero).Contains(mensagem.Descricao))
                        {
                            mensagemPagamentoDuplicado = mensagemPagamentoDuplicado + string.Format("{0}, ", boleto.NumeroDocumento);
                            return;
                        }
                        mensagemAlertas = mensagemAlertas + "Boleto Processado, mas não conciliado durante verificação de duplicidade. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                        return;
                    }
                }

                mensagem = Lancamento.MovimentarRecebimentoParaConta(lancamentosDoBoleto, boleto, false);
                if (!mensagem.Sucesso)
                {
                    mensagemAlertas = mensagemAlertas + "Boleto Processado, mas não conciliado ao movimentar para conta de capital. Número Documento: " + boleto.NumeroDocumento + " Erro: " + mensagem.Descricao + "\n";
                    return;
                }
            }
        }

        private static Mensagem CarregarBoletoConformeRetorno(Contas.Conta contaBancaria, long nossoNumero, string agencia, string conta, out Boleto boleto)
        {
            boleto = null;
            Mensagem mensagem = new Mensagem();

            // Finds the boleto by nosso número within the given account. The account parameter is
            // then reused to hold the boleto's own account, loaded afresh.
            mensagem = ObterPorNossoNumero(nossoNumero, contaBancaria.Id, out boleto);
            contaBancaria = null;
            if (!mensagem.Sucesso)
                return mensagem;

            mensagem = Contas.Conta.TryGet(boleto.ContaBancariaId, out contaBancaria);
            if (!mensagem.Sucesso)
                return mensagem;

            // Bank code 748 accepts the match without checking agency or account.
            if (contaBancaria.BancoCodigo == 748)
                return mensagem;

            if (contaBancaria.BancoCodigo == 104)
            {
                // Bank code 104 strips leading zeros from the file values and looks for them
                // inside the account's Agencia and CodigoCedente. Example: header agency "01234"
                // becomes "1234", which is found in "1234".
                if (!contaBancaria.Agencia.Contains(agencia.TrimStart('0')) || !contaBancaria.CodigoCedente.Contains(conta.TrimStart('0')))
                {
                    mensagem = new Mensagem(MensagemErro.BoletoContaNaoPossuiAgenciaEContaNecessaria);
                    return mensagem;
                }
                return mensagem;
            }

            // Other banks look for the unmodified file values inside Agencia and ContaNumero.
            // Example: agency "1234" is found in "1234-5".
            if (!contaBancaria.Agencia.Contains(agencia) || !contaBancaria.ContaNumero.Contains(conta))
            {
                mensagem = new Mensagem(MensagemErro.BoletoContaNaoPossuiAgenciaEContaNecessaria);
                return mensagem;
            }

            return mensagem;
        }

        public static string MontarMensagemFinalDoRetorno(int boletosPagos, int boletosProcessados, StringBuilder boletosValorInferior)
        {
            // Builds the summary shown after a return file has been processed.
            string mensagem = string.Format("Número de boletos processados: {0} \n Número de boletos pagos: {1}", boletosProcessados, boletosPagos);
            string documentos = boletosValorInferior.ToString();

            if (!string.IsNullOrEmpty(documentos))
            {
                // Removes the ", " left after each appended number. Example: "12, 34, " becomes
                // "12, 34," after Trim and "12, 34" after TrimEnd.
                documentos = documentos.Trim().TrimEnd(',');
                mensagem += string.Format("\n\nOs Boletos de Número Documento: {0} foram pagos com valor inferior ao cobrado. Foram gerados lançamentos de complemento na conta de recebimento com os valores que faltaram a ser pagos.", documentos);
            }

            return mensagem;
        }

        private static Mensagem RegistrarDadosDoRetorno400NoBoleto(ref int boletosPagos, ref int boletosRegistrados, ref int boletosPagosSemRegistro, DetalheRetorno detalhe, Boleto boleto)
        {
            Mensagem mensagem = new Mensagem();

            // Applies one CNAB400 line: situation first, then the Registrado, Baixado and Pago
            // flags derived from it, then the payment values.
            boleto.AtualizarSituacaoBoleto(detalhe.CodigoOcorrencia, detalhe.DescricaoOcorrencia, detalhe.DataOcorrencia);

            // Situation code 2 marks the boleto registered; the counter rises only on the first
            // such line.
            if (boleto.SituacaoCodigo == 2)
            {
                if (!boleto.Registrado)
                    boletosRegistrados = boletosRegistrados + 1;

                boleto.Registrado = true;
            }

            Contas.Conta conta = null;
            // If the account lookup fails, the method returns here and the write-off and payment
            // fields are left unchanged.
            mensagem = Contas.Conta.TryGet(boleto.ContaBancariaId, out conta);
            if (!mensagem.Sucesso)
                return mensagem;

            if (conta.BancoCodigo == 748)
            {
                // Write-off is recomputed on every line: the description must start with BAIXA and
                // must not contain REJEITAD. For bank code 748, situation code 32 also counts when
                // the boleto was unpaid before this line and was emitted more than 30 days ago.
                boleto.Baixado = (boleto.SituacaoDescricao.ToUpper().StartsWith("BAIXA") && !boleto.SituacaoDescricao.ToUpper().Contains("REJEITAD"))
                    || (boleto.SituacaoCodigo == 32 && !boleto.Pago && boleto.EmitidoDataHora < DateTime.Now.AddDays(-30));
            }
            else
            {
                boleto.Baixado = boleto.SituacaoDescricao.ToUpper().StartsWith("BAIXA") && !boleto.SituacaoDescricao.ToUpper().Contains("REJEITAD");
            }

            if (boleto.Baixado)
            {
                // The date goes in as dd/MM/yyyy text, so the write-off time of day is lost.
                boleto.BaixadoDataHoraString = detalhe.DataOcorrencia.ToString("dd/MM/yyyy");
                boleto.BaixadoMotivo = boleto.SituacaoDescricao;
            }

            // Counted only when the boleto was not already paid, so a repeated liquidation does
            // not count twice.
            if (!boleto.Pago && boleto.SituacaoDescricao.ToUpper().StartsWith("LIQUIDAÇÃO APÓS BAIXA OU TÍTULO NÃO REGISTRADO"))
                boletosPagosSemRegistro = boletosPagosSemRegistro + 1;

            // Pago is recomputed from this line's description alone. An occurrence that does not
            // start with LIQUIDAÇÃO sets it back to false.
            boleto.Pago = boleto.SituacaoDescricao.ToUpper().StartsWith("LIQUIDAÇÃO");

            if (boleto.Pago)
            {
                boletosPagos = boletosPagos + 1;
                boleto.PagoDataString = detalhe.DataCredito.ToString("dd/MM/yyyy");
                boleto.ValorPago = detalhe.ValorPago;
                // JurosMora is stored as interest and the Juros field of the line as late fee.
                // Paying also clears the remittance request and marks the remittance as generated.
                boleto.ValorJurosPago = detalhe.JurosMora;
                boleto.ValorMultaPago = detalhe.Juros;
                boleto.ValorAbatimento = detalhe.ValorAbatimento;
                boleto.ValorDescontoConcedido = detalhe.Descontos;
                boleto.RemessaPendente = false;
                boleto.RemessaGerada = true;
            }

            return mensagem;
        }

        private static Mensagem RegistrarDadosDoRetorno240NoBoleto(ref int boletosPagos, ref int boletosRegistrados, ref int boletosPagosSemRegistro, DetalheRetornoCNAB240 detalhe, Boleto boleto)
        {
            Mensagem mensagem = new Mensagem();

            // The situation date comes from segment U, while the code and description come from
            // segment T.
            boleto.AtualizarSituacaoBoleto(detalhe.SegmentoT.idCodigoMovimento, detalhe.SegmentoT.DescricaoOcorrencia, detalhe.SegmentoU.DataOcorrencia);

            if (boleto.SituacaoCodigo == 2)
            {
                if (!boleto.Registrado)
                    boletosRegistrados = boletosRegistrados + 1;

                boleto.Registrado = true;
            }

            // Unlike the CNAB400 version, there is no extra write-off rule for bank code 748 here.
            boleto.Baixado = boleto.SituacaoDescricao.ToUpper().StartsWith("BAIXA") && !boleto.SituacaoDescricao.ToUpper().Contains("REJEITAD");

            if (boleto.Baixado)
            {
                boleto.BaixadoDataHoraString = detalhe.SegmentoU.DataOcorrencia.ToString("dd/MM/yyyy");
                boleto.BaixadoMotivo = boleto.SituacaoDescricao;
            }

            if (!boleto.Pago && boleto.SituacaoDescricao.ToUpper().StartsWith("LIQUIDAÇÃO APÓS BAIXA OU TÍTULO NÃO REGISTRADO"))
                boletosPagosSemRegistro = boletosPagosSemRegistro + 1;

            boleto.Pago = boleto.SituacaoDescricao.ToUpper().StartsWith("LIQUIDAÇÃO");

            if (boleto.Pago)
            {
                boletosPagos = boletosPagos + 1;
                boleto.PagoDataString = detalhe.SegmentoU.DataCredito.ToString("dd/MM/yyyy");
                boleto.ValorPago = detalhe.SegmentoU.ValorPagoPeloSacado;
                // Interest and fees arrive as one combined amount, so all of it goes to
                // ValorJurosPago and the late fee is stored as 0.
                boleto.ValorJurosPago = detalhe.SegmentoU.JurosMultaEncargos;
                boleto.ValorMultaPago = 0M;
                boleto.ValorAbatimento = detalhe.SegmentoU.ValorAbatimentoConcedido;
                boleto.ValorDescontoConcedido = detalhe.SegmentoU.ValorDescontoConcedido;
                boleto.RemessaPendente = false;
                boleto.RemessaGerada = true;
            }

            return mensagem;
        }

        public static Mensagem LancarTarifaBoleto(string arquivoRetornoNome, DateTime dataOcorrencia, Contas.Conta conta, Dictionary<string, TarifaBoleto> listTarifas)
        {
            Mensagem mensagem = new Mensagem();

            // An empty dictionary, or an account without LancarTarifaAutomaticamente, returns
            // success without posting anything.
            if (listTarifas.Count > 0)
            {
                if (!conta.LancarTarifaAutomaticamente)
                    return mensagem;

                string descricaoPadrao = "TARIFA COM BOLETOS: {DescricaoTarifa}";
                // The default template can be replaced per account. Its {DescricaoTarifa}
                // placeholder receives the upper-cased tariff type.
                if (!string.IsNullOrEmpty(conta.DescricaoPadraoTarifa.Trim()))
                    descricaoPadrao = conta.DescricaoPadraoTarifa.Trim();

                foreach (TarifaBoleto tarifa in listTarifas.Values)
                {
                    string descricao = descricaoPadrao.Replace("{DescricaoTarifa}", tarifa.TipoTarifa.ToUpper());
                    descricao = descricao.Trim();

                    string observacoes = string.Format("TARIFA/CUSTA GERADA A PARTIR DO PROCESSAMENTO DO ARQUIVO DE RETORNO: {0} {1} BOLETOS NÚMERO DOCUMENTO: {2} {3}",
                        arquivoRetornoNome, Environment.NewLine, Environment.NewLine, ConverterListaDeDocumentosComTarifaParaString(tarifa.ListNumerosDocumento));
                    // The % at the end acts as a wildcard, so any lancamento whose observations
                    // start with this file's text is matched, whatever document list follows.
                    string filtroObservacoes = string.Format("TARIFA/CUSTA GERADA A PARTIR DO PROCESSAMENTO DO ARQUIVO DE RETORNO: {0}%", arquivoRetornoNome);

                    // The date advances by one day per tariff, and the increment accumulates
                    // across the loop; each result is then moved off weekends. Example: from a
                    // Friday, the first tariff goes to Saturday, then Monday; the second to
                    // Sunday, then Monday; the third to Monday.
                    dataOcorrencia = dataOcorrencia.AddDays(1);
                    DateTime dataLancamento = CalcularDiaUtil(dataOcorrencia);

                    List<Lancamento> lancamentosExistentes;
                    mensagem = Lancamento.TryGetTarifaOuAbatimentoDeBoleto(dataLancamento, tarifa.ValorTotal, descricao, filtroObservacoes, out lancamentosExistentes);

                    // A tariff is posted only when the lookup succeeds and finds no matching
                    // lancamento, so reprocessing a file does not post it twice. A failed lookup
                    // skips that tariff, and the message returned at the end is whatever the last
                    // step set.
                    if (mensagem.Sucesso && lancamentosExistentes.Count <= 0)
                    {
                        // Finds the collection-account mapping for this account, occurrence and
                        // motivo. Values are quoted with doubled apostrophes; without a mapping
                        // the tariff is skipped.
                        ContaCobrancaViewListInfo contasCobranca = ContaCobrancaViewListInfo.Get(string.Format("ContaId='{0}' AND OcorrenciaCodigo='{1}' AND MotivoCodigo='{2}'",
                            conta.Id, EscaparAspas(tarifa.CodOcorrencia), EscaparAspas(tarifa.CodMotivoOcorrencia)));

                        if (contasCobranca.Count != 0)
                        {
                            decimal valor = tarifa.ValorTotal;
                            // Without a reported amount, the mapping's unit price times the number
                            // of lines is used. Example: 2.50 times 4 gives 10. A result of zero
                            // or less is not posted.
                            if (valor == 0M)
                                valor = contasCobranca[0].ValorUnitario * tarifa.Quantidade;

                            if (valor > 0M)
                            {
                                Lancamento lancamento;
                                mensagem = Lancamento.TryNew(out lancamento, null);
                                if (!mensagem.Sucesso)
                                    return mensagem;

                                // Posted as a debit dated on the computed business day, with the
                                // line count as reference. The first failure to create or save a
                                // lancamento returns at once.
                                lancamento.ContaControleId = conta.ContaPagamentoEstornoId;
                                lancamento.ContaControleDestinoId = conta.Id;
                                lancamento.PlanoContaId = contasCobranca[0].PlanoContaId;
                                lancamento.Data = dataLancamento;
                                lancamento.ValorBruto = valor;
                                lancamento.LancamentoTipo = LancamentoTipoEnum.Debito;
                                lancamento.Descricao = descricao;
                                lancamento.Referencia = tarifa.Quantidade.ToString();
                                lancamento.Observacoes = observacoes;

                                mensagem = Lancamento.TrySave(ref lancamento);
                                if (!mensagem.Sucesso)
                                    return mensagem;
                            }
                        }
                    }
                }
            }

            return mensagem;
        }

        private static string EscaparAspas(string valor)
        {
            // Null passes through unchanged; otherwise each apostrophe is doubled for the quoted
            // filter literal, so O'X becomes O''X.
            if (valor == null)
                return valor;

            return valor.Replace("'", "''");
        }

        private static string ConverterListaDeDocumentosComTarifaParaString(List<string> listNumerosDocumento)
        {
            StringBuilder documentos = new StringBuilder();
            // Each number is followed by ";" and a line break.
            foreach (string numeroDocumento in listNumerosDocumento)
                documentos.AppendLine(numeroDocumento + ";");

            return documentos.ToString();
        }

        private static Mensagem RegistrarOcorrenciaDoBoleto(string arquivoRetornoDiretorio, BoletoArquivo arquivoRetorno, int codigoOcorrencia, string descricaoOcorrencia, decimal tarifa, Boleto boleto)
        {
            Mensagem mensagem = new Mensagem();

            BoletoOcorrenciaViewListInfo ocorrenciasProcessadas;
            // Looks for an occurrence already recorded for this boleto, file name and code.
            // Finding one returns the OcorrenciaJaProcessadaNoBoleto alert, so reprocessing a file
            // does not record the same code twice.
            mensagem = BoletoOcorrenciaViewListInfo.TryGetPorOcorrenciaProcessada(boleto.Id, arquivoRetorno.NomeArquivo, codigoOcorrencia, out ocorrenciasProcessadas);
            if (!mensagem.Sucesso)
                return mensagem;

            if (ocorrenciasProcessadas.Count > 0)
                return new Mensagem(MensagemAlerta.OcorrenciaJaProcessadaNoBoleto);

            BoletoOcorrencia ocorrencia;
            mensagem = BoletoOcorrencia.TryNew(out ocorrencia);
            if (!mensagem.Sucesso)
                return mensagem;

            ocorrencia.BoletoId = boleto.Id;
            ocorrencia.ArquivoRetornoNome = arquivoRetorno.NomeArquivo;
            ocorrencia.ArquivoRetornoPasta = arquivoRetornoDiretorio;
            ocorrencia.DataHora = DateTime.Now;
            // Codes are stored with two digits (6 becomes "06") and descriptions in upper case,
            // the forms that the remittance comparisons and the tariff keys use.
            ocorrencia.OcorrenciaCodigo = codigoOcorrencia.ToString("00");
            ocorrencia.OcorrenciaDescricao = descricaoOcorrencia.ToUpper();
            ocorrencia.Tarifa = tarifa;
            ocorrencia.Usuario = ApplicationContext.User.Identity.Name;
            ocorrencia.ArquivoId = arquivoRetorno.Id;

            mensagem = BoletoOcorrencia.TrySave(ref ocorrencia);
            return mensagem;
        }

        #endregion

        #region Relatórios

        public static Mensagem GerarRelatorioEmArquivo(Guid boletoId, string boletNumero, Guid empresaIdSelecionada, out string arquivoNome)
        {
            arquivoNome = string.Empty;
            Mensagem mensagem = new Mensagem();

            // Path.GetTempPath ends with a separator, so this names a Boletos subfolder of the
            // temp directory, created when missing. The PDF is named after the number passed in.
            string diretorio = string.Format("{0}Boletos\\", Path.GetTempPath());
            if (!Directory.Exists(diretorio))
                Directory.CreateDirectory(diretorio);

            arquivoNome = string.Format("{0}boleto_{1}.pdf", diretorio, boletNumero);

            BoletoBancario boletoBancario;
            mensagem = BoletoDados.TryGet(boletoId, empresaIdSelecionada, out boletoBancario);
            if (!mensagem.Sucesso)
                return mensagem;

            List<BoletoBancario> boletos = new List<BoletoBancario>();
            boletos.Add(boletoBancario);
            // ImpWF writes the single boleto to the PDF path, which the caller receives through
            // arquivoNome.
            new ImpWF(boletos).ExportarBoleto(arquivoNome);

            return mensagem;
        }

        public static Mensagem GerarRelatorioEmArquivo(List<Guid> lancamentoListId, Guid unidadeOrganizacionalId)
        {
            Mensagem mensagem = new Mensagem();
            List<BoletoBancario> boletos = new List<BoletoBancario>();

            // Stops at the first id that BoletoDados cannot load, so nothing is printed unless
            // every boleto loads.
            for (int i = 0; i < lancamentoListId.Count; i++)
            {
                BoletoBancario boletoBancario;
                mensagem = BoletoDados.TryGet(lancamentoListId[i], unidadeOrganizacionalId, out boletoBancario);
                if (!mensagem.Sucesso)
                    return mensagem;

                boletos.Add(boletoBancario);
            }

            ImpWF impressao = new ImpWF(boletos);
            // Only an IOException becomes the BoletoAbertoEmOutraJanela message; other exceptions
            // propagate to the caller.
            try
            {
                impressao.Imprimir(false);
            }
            catch (IOException ex)
            {
                mensagem = new Mensagem(string.Format(MensagemAlerta.BoletoAbertoEmOutraJanela, ex.Message));
            }

            return mensagem;
        }

        public static Mensagem GerarRelatorioEmArquivo(List<BoletoBancario> listBoleto)
        {
            Mensagem mensagem = new Mensagem();
            ImpWF impressao = new ImpWF(listBoleto);

            try
            {
                impressao.Imprimir(false);
            }
            catch (IOException ex)
            {
                mensagem = new Mensagem(string.Format(MensagemAlerta.BoletoAbertoEmOutraJanela, ex.Message));
            }

            return mensagem;
        }

        #endregion

        #region Validações

        public static Mensagem ValidarConfiguracaoDeBoleto(Contas.Conta conta)
        {
            BoletoBancario boletoBancario;
            // Delegates to BoletoDados.ValidacaoBoleto and discards the BoletoBancario it builds.
            return BoletoDados.ValidacaoBoleto(conta.UnidadeOrganizacionalId, conta, out boletoBancario);
        }

        public static Mensagem AtualizarDocumentoNumeroEVencimentoDoLancamentoConformeBoleto(Boleto obj)
        {
            LancamentoBoletoViewListInfo lancamentosBoleto;
            // Copies the boleto's document number and due date to each linked lancamento that
            // differs in either one. A failure on one link does not stop the others, and the
            // returned message is the last one produced.
            Mensagem mensagem = LancamentoBoletoViewListInfo.GetByBoletoId(obj.Id, out lancamentosBoleto);

            if (mensagem.Sucesso)
            {
                foreach (LancamentoBoletoViewChildInfo item in lancamentosBoleto)
                {
                    if (item.DocumentoNumero != obj.NumeroDocumento || item.DataLancamento != obj.VencimentoData)
                    {
                        Lancamento lancamento;
                        mensagem = Lancamento.TryGet(item.LancamentoId, out lancamento, true, null);
                        if (mensagem.Sucesso)
                        {
                            lancamento.DocumentoNumero = obj.NumeroDocumento;
                            lancamento.Data = obj.VencimentoData;
                            mensagem = Lancamento.TrySave(ref lancamento);
                        }
                    }
                }
            }

            return mensagem;
        }

        public static Mensagem ValidarRegrasDoBoleto(Boleto boleto)
        {
            Mensagem mensagem = new Mensagem();
            Contas.Conta conta;

            mensagem = Contas.Conta.TryGet(boleto.ContaBancariaId, out conta);
            if (!mensagem.Sucesso)
                return mensagem;

            // Write-off days and protest days cannot both be positive, whatever the bank.
            if (boleto.DiasBaixaDevolucao > 0 && boleto.DiasProtesto > 0)
                return new Mensagem(MensagemErro.DiasBaixaNaoPodeSerUsadoComProtesto);

            // Bank code 1 accepts protest days of 0, 6 to 29, 35 or 40; for example 30 is rejected
            // and 35 accepted.
            if (conta.BancoCodigo == 1)
            {
                if (boleto.DiasProtesto > 0 && (boleto.DiasProtesto < 6 || boleto.DiasProtesto > 29) && (boleto.DiasProtesto != 35 && boleto.DiasProtesto != 40))
                    return new Mensagem(string.Format(MensagemErro.DiasProtestoInvalido, "Do Brasil", "Informar de 6 a 29 dias, ou então 35º ou 40º dia."));
            }
            else if (conta.BancoCodigo == 237)
            {
                // Bank code 237 needs at least 5 protest days when protest is used, and write-off
                // days may not exceed 99.
                if (boleto.DiasProtesto > 0 && boleto.DiasProtesto < 5)
                    return new Mensagem(string.Format(MensagemErro.DiasProtestoInvalido, "Bradesco", "Informar no mínimo 5 dias."));

                if (boleto.DiasBaixaDevolucao > 0 && boleto.DiasBaixaDevolucao > 99)
                    return new Mensagem(string.Format(MensagemErro.DiasBaixaInvalido, "Bradesco", "Informar no máximo 99 dias."));
            }
            else if (conta.BancoCodigo == 748)
            {
                // Bank code 748 needs at least 3 protest days, and the due date must be at least
                // seven days after the document date, the same gap that VencimentoData's setter
                // applies.
                if (boleto.DiasProtesto > 0 && boleto.DiasProtesto < 3)
                    return new Mensagem(string.Format(MensagemErro.DiasProtestoInvalido, "Sicredi", "Informar no mínimo 3 dias. (Quando preenchido com 3 ou 4 dias o protesto será em dias úteis. Quando preenchido acima de 4 dias, o sistema comandará protesto em dias corridos.)"));

                if (boleto.VencimentoData < boleto.DocumentoData.AddDays(7))
                    return new Mensagem(string.Format(MensagemErro.VencimentoBoletoInvalido, "Sicredi", "A Data de Vencimento de ser no mínimo sete dias MAIOR que a Data de Emissão."));
            }
            else if (conta.BancoCodigo == 104)
            {
                // Bank code 104 allows 5 to 90 protest days and 5 to 120 write-off days, and at
                // least one of the two must be set.
                if (boleto.DiasProtesto > 0 && boleto.DiasProtesto < 5)
                    return new Mensagem(string.Format(MensagemErro.DiasProtestoInvalido, "Caixa", "Informar no mínimo 5 dias corridos."));

                if (boleto.DiasProtesto > 0 && boleto.DiasProtesto > 90)
                    return new Mensagem(string.Format(MensagemErro.DiasProtestoInvalido, "Caixa", "Informar no mínimo 5 dias corridos e no máximo 90 dias corridos."));

                if (boleto.DiasBaixaDevolucao > 0 && boleto.DiasBaixaDevolucao < 5)
                    return new Mensagem(string.Format(MensagemErro.DiasBaixaInvalido, "Caixa", "Informar no mínimo 5 dias corridos."));

                if (boleto.DiasBaixaDevolucao > 0 && boleto.DiasBaixaDevolucao > 120)
                    return new Mensagem(string.Format(MensagemErro.DiasBaixaInvalido, "Caixa", "Informar no mínimo 5 dias corridos e no máximo 120 dias corridos."));

                if (boleto.DiasBaixaDevolucao == 0 && boleto.DiasProtesto == 0)
                    return new Mensagem(string.Format(MensagemErro.ErroConfiguracaoBoleto, "A Caixa obriga informar Dias Protesto ou Dias Baixa Devolução. Informe pelo menos um dos dois."));
            }
            else if (conta.BancoCodigo == 33 && boleto.DiasBaixaDevolucao != 0 && boleto.DiasBaixaDevolucao != 15 && boleto.DiasBaixaDevolucao != 30)
            {
                // For bank code 33, write-off days must be 0, 15 or 30; for example 20 is
                // rejected.
                return new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, "Dias Baixa Devolução inválido! Informar 0, 15 ou 30 dias para o Banco Santander."));
            }

            return mensagem;
        }

        /// <summary>
        /// Asks Financeiro_Boletos_GetPorNumeroDocumento with the number, the account and this
        /// boleto's id, and returns true when the count is positive. The scalar must be an int for
        /// the cast to succeed, and connection failures throw DatabaseConnectionException.
        /// </summary>
        public static bool VerificarSeNumeroDocumentoExiste(Guid contaId, Guid boletoId, string numeroDocumento)
        {
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                using (CytatorSqlCommand cm = new CytatorSqlCommand(cn))
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "Financeiro_Boletos_GetPorNumeroDocumento";
                    cm.Parameters.AddWithValue("@NumeroDocumento", numeroDocumento);
                    cm.Parameters.AddWithValue("@ContaId", contaId);
                    cm.Parameters.AddWithValue("@BoletoId", boletoId);

                    if ((int)cm.ExecuteScalar() > 0)
                        return true;

                    return false;
                }
            }
        }

        #endregion

        #region Encapsulamento
        /// <summary>
        /// Static, so it holds the outcome text of the latest GerarArquivoRemessa call from any
        /// caller, and it is shared by all threads.
        /// </summary>
        private static String _mensagemBoleto;
        public static String MensagemBoleto
        {
            get { return _mensagemBoleto; }
        }
        #endregion

        #region Criteria

        /// <summary>
        /// Serializable so it can cross the data portal. RowCount receives the number of rows the
        /// delete procedure affected.
        /// </summary>
        [Serializable()]
        protected class DeleteCriteria
        {
            public Guid Id;
            public Int32 RowCount;

            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
        }

        /// <summary>
        /// Private criteria for fetch by id. CSLA finds DataPortal_Fetch(Criteria) by reflection,
        /// so the private visibility does not block it.
        /// </summary>
        [Serializable()]
        private class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            {
                Id = id;
            }
        }
        #endregion
    }
}
