/*
 * Represents one financial account as a Csla editable business object. Property setters normalize
 * their input (null to empty, trimming, phone masks, numeric checks) and call PropertyHasChanged,
 * so Csla marks the object dirty and re-runs the rules registered for that property name. Fetch,
 * insert, update and delete go through the Csla DataPortal into the DataPortal_ methods, which
 * call the Financeiro_Contas stored procedures and turn known SQL constraint errors into
 * DatabaseValidationException. The Try methods wrap the factories and return Mensagem results
 * instead of throwing. The static helpers check balance and the nosso número range, and reorder
 * accounts in a tree through ParentId, Nivel and Ordem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using Csla;
using Csla.Data;
using Csla.Validation;

using CoreLibrary;

using Mensagens;
using Otimiza;
using OtimizaCoreSF;
using OtimizaCsla;

using PrincipalLibrary.Historicos;
using PrincipalLibrary.UnidadesOrganizacionais;

using FinanceiroLibrary.Boletos.Remessas;

namespace FinanceiroLibrary.Contas
{
    [Serializable()]
    public class Conta : HistoricoBusinessBase<Conta>
    {
        #region Attributes

        /// <summary>
        /// Connection string that DataPortal_Update opens. It is set by ExecuteFetch once a row is
        /// found, by ExecuteInsert after a successful insert, and by the internal reader-based Get
        /// factory. A loaded or inserted object therefore saves its later changes through the same
        /// connection string it was read or written with.
        /// </summary>
        private string _databaseConnection;
        private int _bancoCodigo;
        private int _diasLimiteDesconto;
        private int _diasVencimento;
        private int _diasBaixaDevolucao;
        private int _diasProtesto;
        private decimal _percentualDesconto;
        private decimal _percentualMultaAtraso;
        private decimal _percentualJurosDiaAtraso;
        private decimal _chequeEspecialLimite;
        private decimal _chequeEspecialJuros;
        private decimal _descontoLimite;
        private int _ordem;
        private int _nivel;
        /// <summary>
        /// Balance as read by FetchObject. It has no setter and is not sent by the insert or update
        /// parameters, so it only reflects the value at fetch time; ObterSaldo queries a balance
        /// for a given date instead.
        /// </summary>
        private decimal _saldo;
        private bool _lancarTarifaAutomaticamente;
        private bool _emiteBoleto;
        private bool _emiteCheque;
        private bool _copiarDescricaoRPS;
        private bool _aceite;
        private bool _gerarBoletoAutomaticamente;

        /// <summary>
        /// NotUndoable keeps the identifier out of Csla's n-level undo snapshots, so CancelEdit
        /// never restores an earlier Id. Each constructed object gets a fresh Guid, which
        /// FetchObject replaces with the stored Id.
        /// </summary>
        [NotUndoable]
        private Guid _id = Guid.NewGuid();
        private Guid _unidadeOrganizacionalId = Guid.Empty;
        private string _unidadeOrganizacionalNome = string.Empty;
        private string _unidadeOrganizacionalNomeIdentificacaoRapida = string.Empty;
        private string _unidadeOrganizacionalNomeRazaoSocial = string.Empty;
        /// <summary>
        /// New accounts default to the current date and time. A SmartDate built from a non-minimum
        /// DateTime is not empty, so AberturaDataRule and the StringRequired rule on
        /// AberturaDataString pass until the date is cleared.
        /// </summary>
        private SmartDate _aberturaData = new SmartDate(DateTime.Now);
        /// <summary>
        /// Only the enum is kept in memory. It travels to the database as the code from
        /// ContaTipoListValue.GetCodigo and comes back through GetEnum in FetchObject.
        /// </summary>
        private ContaTipoEnum _contaTipo = ContaTipoEnum.Capital;
        private string _contaNome = string.Empty;
        private string _bancoNome = string.Empty;
        private string _agencia = string.Empty;
        private string _agenciaDV = string.Empty;
        private string _contaNumero = string.Empty;
        private string _contaDV = string.Empty;
        private string _carteira = string.Empty;
        private string _codigoCedente = string.Empty;
        private string _especie = string.Empty;
        /// <summary>
        /// Moeda has only a getter, so after construction this value changes only when FetchObject
        /// reads the Moeda column. Insert and update send whatever is held here.
        /// </summary>
        private string _moeda = "R$";
        private string _instrucaoCobranca1 = string.Empty;
        private string _instrucaoCobranca2 = string.Empty;
        private string _instrucaoCobranca3 = string.Empty;
        private string _instrucoesCaixa = string.Empty;
        private string _mensagemReciboSacado = string.Empty;
        private string _agenciaEndereco = string.Empty;
        private string _agenciaCEP = string.Empty;
        private string _agenciaBairro = string.Empty;
        private string _agenciaMunicipio = string.Empty;
        private string _agenciaUF = string.Empty;
        private string _agenciaGerente = string.Empty;
        private string _agenciaTelefone = string.Empty;
        private string _agenciaFax = string.Empty;
        private string _agenciaObservacao = string.Empty;
        private bool _ativo = true;
        private string _observacoes = string.Empty;
        private string _pastaArquivoRemessa = string.Empty;
        private string _pastaArquivoRetorno = string.Empty;
        private Guid _parentId = Guid.Empty;
        /// <summary>
        /// Default layout number for new accounts. The Cnab setter accepts any integer because no
        /// validation rule is registered for it.
        /// </summary>
        private int _cnab = 240;
        private string _codigoConvenio = string.Empty;
        private Guid _grupoGerencialId = Guid.Empty;
        private string _descricaoPadraoTarifa = string.Empty;
        private Guid _contaPagamentoEstornoId = Guid.Empty;
        private string _posto = string.Empty;

        #endregion

        #region Constructors

      
        /// <summary>
        /// Instances come from New, Get, NewChild or the reader-based Get. The data portal builds
        /// the object through this parameterless constructor before calling DataPortal_Create or
        /// DataPortal_Fetch.
        /// </summary>
        protected Conta()
        { /* require use of factory method */ }
        

        #endregion

        #region Business Methods

        
        public bool SequencialChanged
        {
            get { return this._sequencialChanged; }
        }
        private bool _sequencialChanged;
        

        #endregion

        #region Properties

        
        /// <summary>
        /// DataObjectField(true, true) marks Id as primary key and identity for data-bound
        /// controls. There is no setter; the value comes from construction or from FetchObject, and
        /// GetIdValue returns it to Csla.
        /// </summary>
        [DataObjectField(true, true)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            get { return _id; }
        }
        

        /// <summary>
        /// Changing this id leaves the cached UnidadeOrganizacionalNome fields as they were;
        /// DefinirUnidadeOrganizacional sets the id and the name together. The instance rule
        /// UnidadeOrganizacionalDataRule is attached to this property name and rejects Guid.Empty.
        /// </summary>
        [NotNotifyPropertyChange]
        public Guid UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
            set
            {
                if (!_unidadeOrganizacionalId.Equals(value))
                {
                    _unidadeOrganizacionalId = value;
                    PropertyHasChanged("UnidadeOrganizacionalId");
                }
            }
        }

        
        /// <summary>
        /// Read-only display names of the organizational unit, filled by FetchObject from the Get
        /// procedure's result set. DefinirUnidadeOrganizacional also sets this main name. None of
        /// the three names is sent on insert or update.
        /// </summary>
        [DisplayName("Unidade Organizacional")]
        public string UnidadeOrganizacionalNome
        {
            get { return this._unidadeOrganizacionalNome; }
        }
        public string UnidadeOrganizacionalNomeIdentificacaoRapida
        {
            get { return this._unidadeOrganizacionalNomeIdentificacaoRapida; }
        }

        public string UnidadeOrganizacionalNomeRazaoSocial
        {
            get { return this._unidadeOrganizacionalNomeRazaoSocial; }
        }

        

        /// <summary>
        /// The setter replaces the SmartDate and notifies under AberturaData. The
        /// dependant-property link in AddCommonRules ties that name to AberturaData_Edit, so the
        /// date range rules are rechecked. Passing DateTime.MinValue produces an empty SmartDate,
        /// which AberturaDataRule reports.
        /// </summary>
        [DisplayName("Abertura Data")]
        public DateTime AberturaData
        {
            get { return _aberturaData.Date; }
            set
            {
                if (!_aberturaData.Date.Equals(value))
                {
                    _aberturaData = new SmartDate(value);
                    PropertyHasChanged("AberturaData");
                }
            }
        }

        
        /// <summary>
        /// Text form of the opening date for text-bound editors. Assigning SmartDate.Text makes
        /// SmartDate parse the string. An empty string, including a null input converted first,
        /// empties the date, and the StringRequired rule on this property then reports it.
        /// </summary>
        [NotNotifyPropertyChange]
        public string AberturaDataString
        {
            get { return _aberturaData.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_aberturaData.Equals(value))
                {
                    _aberturaData.Text = value;
                    PropertyHasChanged("AberturaDataString");
                }
            }
        }

        /// <summary>
        /// Nullable view for date pickers. The getter maps the empty, minimum date to null, and the
        /// setter maps null back to DateTime.MinValue through AberturaData. So clearing the picker
        /// empties the date, after which this getter returns null and AberturaDataString returns an
        /// empty string.
        /// </summary>
        public DateTime? AberturaData_Edit
        {
            get { return (_aberturaData == DateTime.MinValue ? null : new DateTime?(_aberturaData.Date)); }
            set
            {
                if (value == null)
                    AberturaData = DateTime.MinValue;
                else
                    AberturaData = value.Value;
            }
        }

        
        /// <summary>
        /// Setting the enum directly notifies under the name ContaTipo. ContaTipoRule is attached
        /// to ContaTipoCodigo, the name the code-based setter notifies with.
        /// </summary>
        [NotNotifyPropertyChange]
        public ContaTipoEnum ContaTipo
        {
            get { return _contaTipo; }
            set
            {
                if (!_contaTipo.Equals(value))
                {
                    _contaTipo = value;
                    PropertyHasChanged("ContaTipo");
                }
            }
        }

        /// <summary>
        /// Display text for the current type. It is derived from ContaTipoListValue on every read
        /// and has no field of its own.
        /// </summary>
        [DisplayName("Conta Tipo")]
        public string ContaTipoValor
        {
            get { return ContaTipoListValue.GetValor(_contaTipo); }
        }

        
        [NotNotifyPropertyChange]
        public string ContaTipoCodigo
        {
            get { return ContaTipoListValue.GetCodigo(_contaTipo); }
            set
            {
                ContaTipoEnum letraEscolhida = ContaTipoListValue.GetEnum(value);

                if (!_contaTipo.Equals(letraEscolhida))
                {
                    _contaTipo = letraEscolhida;
                    PropertyHasChanged("ContaTipoCodigo");
                }
            }
        }

        
        /// <summary>
        /// Null becomes empty and the text is trimmed before the comparison, so assigning "  Caixa
        /// " after "Caixa" leaves the object clean. StringRequired and the 100-character limit
        /// apply to the trimmed value; most string setters below follow this same null, trim,
        /// compare, notify sequence.
        /// </summary>
        [DisplayName("Conta")]
        public string ContaNome
        {
            get { return _contaNome; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_contaNome.Equals(value))
                {
                    _contaNome = value;
                    PropertyHasChanged("ContaNome");
                }
            }
        }

        
        /// <summary>
        /// No range rule covers the bank code; new accounts start at zero until set or loaded.
        /// </summary>
        [DisplayName("Banco Código")]        
        public int BancoCodigo
        {
            get { return _bancoCodigo; }
            set
            {
                if (!_bancoCodigo.Equals(value))
                {
                    _bancoCodigo = value;
                    PropertyHasChanged("BancoCodigo");
                }
            }
        }

        
        /// <summary>
        /// Trimmed like ContaNome and limited to 72 characters by AddCommonRules.
        /// </summary>
        [DisplayName("Banco")]
        public string BancoNome
        {
            get { return _bancoNome; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_bancoNome.Equals(value))
                {
                    _bancoNome = value;
                    PropertyHasChanged("BancoNome");
                }
            }
        }

        
        /// <summary>
        /// Limited to 20 characters. Together with AgenciaDV it forms AgenciaCompleta, which
        /// VerificarDadosParaEmissaoBoleto requires to be non-empty.
        /// </summary>
        [DisplayName("Agência")]        
        public string Agencia
        {
            get { return _agencia; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_agencia.Equals(value))
                {
                    _agencia = value;
                    PropertyHasChanged("Agencia");
                }
            }
        }

        
        /// <summary>
        /// Limited to a single character. AgenciaCompleta appends it after a hyphen only when it is
        /// not empty.
        /// </summary>
        [DisplayName("Agência DV")]
        public string AgenciaDV
        {
            get { return _agenciaDV; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_agenciaDV.Equals(value))
                {
                    _agenciaDV = value;
                    PropertyHasChanged("AgenciaDV");
                }
            }
        }

        
        /// <summary>
        /// Limited to 20 characters and combined with ContaDV in ContaCompleta.
        /// </summary>
        [DisplayName("Conta Número")]
        public string ContaNumero
        {
            get { return _contaNumero; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_contaNumero.Equals(value))
                {
                    _contaNumero = value;
                    PropertyHasChanged("ContaNumero");
                }
            }
        }

       
        /// <summary>
        /// Limited to a single character and appended after a hyphen in ContaCompleta.
        /// </summary>
        [DisplayName("Conta DV")]
        public string ContaDV
        {
            get { return _contaDV; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_contaDV.Equals(value))
                {
                    _contaDV = value;
                    PropertyHasChanged("ContaDV");
                }
            }
        }

        
        /// <summary>
        /// Trimmed, limited to 6 characters, and checked by CarteiraDataRule so that only letters,
        /// digits and hyphens are accepted.
        /// </summary>
        public string Carteira
        {
            get { return _carteira; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_carteira.Equals(value))
                {
                    _carteira = value;
                    PropertyHasChanged("Carteira");
                }
            }
        }

        
        [DisplayName("Código Cedente")]
        public string CodigoCedente
        {
            // An empty stored value reads as "0". VerificarDadosParaEmissaoBoleto treats "0" as a
            // missing cedente code, so empty and "0" count the same there.
            get
            {
                if (string.IsNullOrEmpty(this._codigoCedente))
                    return "0";
                else
                    return this._codigoCedente;
            }
            // Text that long.TryParse rejects is replaced by "0" before the comparison. For
            // example, "12A" and an empty input both store "0", while "00123" parses and is stored
            // exactly as typed, leading zeros kept. The 20-character limit applies to the stored
            // text.
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                long numero;
                if (!long.TryParse(value, out numero))
                    value = "0";

                if (!_codigoCedente.Equals(value))
                {
                    _codigoCedente = value;
                    PropertyHasChanged("CodigoCedente");
                }
            }
        }

        
        /// <summary>
        /// Lower bound of the nosso número range used by VerificarNossoNumeroValido and
        /// ObterPrimeiroNossoNumero. Zero means not set: it is sent as NULL on insert and update, a
        /// NULL column reads back as zero through SafeDataReader, and
        /// VerificarDadosParaEmissaoBoleto lists zero as missing.
        /// </summary>
        [DisplayName("Início Nosso Número")]
        public long InicioNossoNumero
        {
            get { return _inicioNossoNumero; }
            set
            {
                if (!_inicioNossoNumero.Equals(value))
                {
                    _inicioNossoNumero = value;
                    PropertyHasChanged("InicioNossoNumero");
                }
            }
        }
        private long _inicioNossoNumero;

        /// <summary>
        /// Upper bound of the nosso número range, treated as inclusive by
        /// VerificarNossoNumeroValido. It has the same zero-as-NULL mapping as InicioNossoNumero.
        /// </summary>
        [DisplayName("Fim Nosso Número")]
        public long FimNossoNumero
        {
            get { return _fimNossoNumero; }
            set
            {
                if (!_fimNossoNumero.Equals(value))
                {
                    _fimNossoNumero = value;
                    PropertyHasChanged("FimNossoNumero");
                }
            }
        }
        private long _fimNossoNumero;

        
        /// <summary>
        /// Trimmed and limited to 20 characters.
        /// </summary>
        [DisplayName("Espécie")]
        public string Especie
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

        /// <summary>
        /// Read-only; the value is the field default or the Moeda column loaded by FetchObject.
        /// </summary>
        public string Moeda
        {
            get { return _moeda; }
        }

        
        /// <summary>
        /// The IntegerMinValue rule rejects negative values; there is no upper limit.
        /// </summary>
        [DisplayName("Dias Limite Desconto")]        
        public int DiasLimiteDesconto
        {
            get { return _diasLimiteDesconto; }
            set
            {
                if (!_diasLimiteDesconto.Equals(value))
                {
                    _diasLimiteDesconto = value;
                    PropertyHasChanged("DiasLimiteDesconto");
                }
            }
        }

        
        /// <summary>
        /// No validation rule is registered for this value, so any integer is accepted.
        /// </summary>
        [DisplayName("Dias Vencimento")]        
        public int DiasVencimento
        {
            get { return _diasVencimento; }
            set
            {
                if (!_diasVencimento.Equals(value))
                {
                    _diasVencimento = value;
                    PropertyHasChanged("DiasVencimento");
                }
            }
        }

        
        /// <summary>
        /// The IntegerMinValue rule rejects negative values.
        /// </summary>
        [DisplayName("Dias Baixa Devolução")]        
        public int DiasBaixaDevolucao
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

        
        /// <summary>
        /// Limited to 0 through 99 by two integer rules. The EnviarProtesto setter also writes this
        /// field directly, resetting it to 0 when protest is turned off.
        /// </summary>
        [DisplayName("Dias Protesto")]        
        public int DiasProtesto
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

        
        /// <summary>
        /// Stored and sent as given. No rule limits the percentage, so bounds are left to the
        /// callers and to the database.
        /// </summary>
        [DisplayName("Percentual Desconto")]        
        public decimal PercentualDesconto
        {
            get { return _percentualDesconto; }
            set
            {
                if (!_percentualDesconto.Equals(value))
                {
                    _percentualDesconto = value;
                    PropertyHasChanged("PercentualDesconto");
                }
            }
        }

        
        [DisplayName("Percentual Multa por Atraso")]        
        public decimal PercentualMultaAtraso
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

        
        [DisplayName("Percentual Juros por Dia de Atraso")]        
        public decimal PercentualJurosDiaAtraso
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

        
        /// <summary>
        /// Trimmed and limited to 255 characters; the second and third instruction fields follow
        /// the same rule.
        /// </summary>
        [DisplayName("Instrução Cobrança 1")]
        public string InstrucaoCobranca1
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
        public string InstrucaoCobranca2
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
        public string InstrucaoCobranca3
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

        
        /// <summary>
        /// Trimmed and limited to 255 characters.
        /// </summary>
        [DisplayName("Instruções Caixa")]
        public string InstrucoesCaixa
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

        
        /// <summary>
        /// Trimmed and limited to 255 characters.
        /// </summary>
        [DisplayName("Mensagem Recibo Sacado")]
        public string MensagemReciboSacado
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

        
        /// <summary>
        /// Trimmed and limited to 255 characters. The agency address fields below are descriptive
        /// only; no method in this class reads them.
        /// </summary>
        [DisplayName("Agência Endereço")]
        public string AgenciaEndereco
        {
            get { return _agenciaEndereco; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_agenciaEndereco.Equals(value))
                {
                    _agenciaEndereco = value;
                    PropertyHasChanged("AgenciaEndereco");
                }
            }
        }

        
        /// <summary>
        /// Limited to 9 characters. Unlike the telephone and fax fields, no mask is applied, so the
        /// stored form is whatever the caller typed after trimming.
        /// </summary>
        [DisplayName("Agência CEP")]
        public string AgenciaCEP
        {
            get { return _agenciaCEP; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_agenciaCEP.Equals(value))
                {
                    _agenciaCEP = value;
                    PropertyHasChanged("AgenciaCEP");
                }
            }
        }
        
        [DisplayName("Agência Bairro")]
        public string AgenciaBairro
        {
            get { return _agenciaBairro; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_agenciaBairro.Equals(value))
                {
                    _agenciaBairro = value;
                    PropertyHasChanged("AgenciaBairro");
                }
            }
        }

        
        [DisplayName("Agência Município")]
        public string AgenciaMunicipio
        {
            get { return _agenciaMunicipio; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_agenciaMunicipio.Equals(value))
                {
                    _agenciaMunicipio = value;
                    PropertyHasChanged("AgenciaMunicipio");
                }
            }
        }
        
        /// <summary>
        /// Limited to 2 characters after trimming.
        /// </summary>
        [DisplayName("Agência UF")]
        public string AgenciaUF
        {
            get { return _agenciaUF; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_agenciaUF.Equals(value))
                {
                    _agenciaUF = value;
                    PropertyHasChanged("AgenciaUF");
                }
            }
        }

        
        /// <summary>
        /// Limited to 50 characters.
        /// </summary>
        [DisplayName("Agência Gerente")]
        public string AgenciaGerente
        {
            get { return _agenciaGerente; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_agenciaGerente.Equals(value))
                {
                    _agenciaGerente = value;
                    PropertyHasChanged("AgenciaGerente");
                }
            }
        }

        
        /// <summary>
        /// The trimmed input passes through MaskedString.RemoveMask and then RenderMask with two
        /// patterns, one with four digits and one with five before the hyphen. The comparison and
        /// the stored value use the rendered string, so the same number typed with different
        /// formatting marks nothing dirty. The 20-character limit applies to that rendered result.
        /// </summary>
        [DisplayName("Agência Telefone")]
        public string AgenciaTelefone
        {
            get { return _agenciaTelefone; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                string numero = MaskedString.RemoveMask(value);
                numero = MaskedString.RenderMask(numero, new string[] { "(##)####-####", "(##)#####-####" });

                if (!_agenciaTelefone.Equals(numero))
                {
                    _agenciaTelefone = numero;
                    PropertyHasChanged("AgenciaTelefone");
                }
            }
        }

        
        /// <summary>
        /// Normalized through the same RemoveMask and RenderMask steps, with the same two patterns,
        /// as AgenciaTelefone.
        /// </summary>
        [DisplayName("Agência Fax")]
        public string AgenciaFax
        {
            get { return _agenciaFax; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                string numero = MaskedString.RemoveMask(value);
                numero = MaskedString.RenderMask(numero, new string[] { "(##)####-####", "(##)#####-####" });

                if (!_agenciaFax.Equals(numero))
                {
                    _agenciaFax = numero;
                    PropertyHasChanged("AgenciaFax");
                }
            }
        }

        
        [DisplayName("Agência Observação")]
        public string AgenciaObservacao
        {
            get { return _agenciaObservacao; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_agenciaObservacao.Equals(value))
                {
                    _agenciaObservacao = value;
                    PropertyHasChanged("AgenciaObservacao");
                }
            }
        }

        
        /// <summary>
        /// VerificarSaldo adds this limit to the day's balance, so a positive limit lets movements
        /// exceed the balance by up to this amount.
        /// </summary>
        [DisplayName("Cheque Especial Limite")]
        public decimal ChequeEspecialLimite
        {
            get { return _chequeEspecialLimite; }
            set
            {
                if (!_chequeEspecialLimite.Equals(value))
                {
                    _chequeEspecialLimite = value;
                    PropertyHasChanged("ChequeEspecialLimite");
                }
            }
        }

        
        /// <summary>
        /// Stored and sent as given; no method here computes with it.
        /// </summary>
        [DisplayName("Cheque Especial Juros")]
        public decimal ChequeEspecialJuros
        {
            get { return _chequeEspecialJuros; }
            set
            {
                if (!_chequeEspecialJuros.Equals(value))
                {
                    _chequeEspecialJuros = value;
                    PropertyHasChanged("ChequeEspecialJuros");
                }
            }
        }

        
        [DisplayName("Desconto Limite")]        
        public decimal DescontoLimite
        {
            get { return _descontoLimite; }
            set
            {
                if (!_descontoLimite.Equals(value))
                {
                    _descontoLimite = value;
                    PropertyHasChanged("DescontoLimite");
                }
            }
        }

        

        /// <summary>
        /// New accounts start active, as the field default is true.
        /// </summary>
        public bool Ativo
        {
            get { return _ativo; }
            set
            {
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        
        /// <summary>
        /// Null becomes empty, but unlike most string setters the text is not trimmed, so leading
        /// and trailing whitespace is kept. No length rule applies.
        /// </summary>
        [DisplayName("Observações")]        
        public string Observacoes
        {
            get { return _observacoes; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_observacoes.Equals(value))
                {
                    _observacoes = value;
                    PropertyHasChanged("Observacoes");
                }
            }
        }

        
        /// <summary>
        /// Trimmed and limited to 255 characters. VerificarDadosParaEmissaoBoleto reports an empty
        /// value as missing, and the Retorno folder below is checked the same way.
        /// </summary>
        [DisplayName("Pasta Arquivo Remessa")]        
        public string PastaArquivoRemessa
        {
            get { return _pastaArquivoRemessa; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_pastaArquivoRemessa.Equals(value))
                {
                    _pastaArquivoRemessa = value;
                    PropertyHasChanged("PastaArquivoRemessa");
                }
            }
        }

        
        [DisplayName("Pasta Arquivo Retorno")]        
        public string PastaArquivoRetorno
        {
            get { return _pastaArquivoRetorno; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_pastaArquivoRetorno.Equals(value))
                {
                    _pastaArquivoRetorno = value;
                    PropertyHasChanged("PastaArquivoRetorno");
                }
            }
        }

        
        /// <summary>
        /// Position among siblings. ObterProximoNumeroOrdem supplies the next value, and MoverCima
        /// and MoverEsquerda swap it between accounts.
        /// </summary>
        [NotNotifyPropertyChange]
        public int Ordem
        {
            get { return _ordem; }
            set
            {
                if (!_ordem.Equals(value))
                {
                    _ordem = value;
                    PropertyHasChanged("Ordem");
                }
            }
        }

        
        /// <summary>
        /// Guid.Empty means the account has no parent. It is sent as NULL on insert and update, and
        /// a NULL column reads back as Guid.Empty through SafeDataReader.
        /// </summary>
        [NotNotifyPropertyChange]
        public Guid ParentId
        {
            get { return _parentId; }
            set
            {
                if (!_parentId.Equals(value))
                {
                    _parentId = value;
                    PropertyHasChanged("ParentId");
                }
            }
        }

        
        /// <summary>
        /// Depth in the account tree. MoverDireita sets it to the new parent's level plus one, and
        /// MoverEsquerda copies the preceding item's level.
        /// </summary>
        [NotNotifyPropertyChange]
        public int Nivel
        {
            get { return _nivel; }
            set
            {
                if (!_nivel.Equals(value))
                {
                    _nivel = value;
                    PropertyHasChanged("Nivel");
                }
            }
        }

        /// <summary>
        /// Read-only balance as loaded; see the _saldo field.
        /// </summary>
        public decimal Saldo
        {
            get { return _saldo; }
        }

        
        /// <summary>
        /// Layout number, 240 by default, with no validation rule.
        /// </summary>
        public int Cnab
        {
            get { return _cnab; }
            set
            {
                if (!_cnab.Equals(value))
                {
                    _cnab = value;
                    PropertyHasChanged("Cnab");
                }
            }
        }

        
        [DisplayName("Código Convênio")]
        public string CodigoConvenio
        {
            // Reads "0" when empty, but insert and update send the raw field, so an empty value
            // reaches the database as an empty string rather than "0".
            get
            {
                if (string.IsNullOrEmpty(this._codigoConvenio))
                    return "0";
                else
                    return this._codigoConvenio;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_codigoConvenio.Equals(value))
                {
                    _codigoConvenio = value;
                    PropertyHasChanged("CodigoConvenio");
                }
            }
        }

        /// <summary>
        /// Read-only; it is loaded by FetchObject and not sent by insert or update.
        /// </summary>
        public Guid GrupoGerencialId
        {
            get { return _grupoGerencialId; }
        }

        
        [DisplayName("Lançar Tarifa Automaticamente")]
        public bool LancarTarifaAutomaticamente
        {
            get { return _lancarTarifaAutomaticamente; }
            set
            {
                if (!_lancarTarifaAutomaticamente.Equals(value))
                {
                    _lancarTarifaAutomaticamente = value;
                    PropertyHasChanged("LancarTarifaAutomaticamente");
                }
            }
        }

        
        [DisplayName("Emite Boleto")]
        public bool EmiteBoleto
        {
            get { return _emiteBoleto; }
            set
            {
                if (!_emiteBoleto.Equals(value))
                {
                    _emiteBoleto = value;
                    PropertyHasChanged("EmiteBoleto");
                }
            }
        }

        
        [DisplayName("Emite Cheque")]
        public bool EmiteCheque
        {
            get { return _emiteCheque; }
            set
            {
                if (!_emiteCheque.Equals(value))
                {
                    _emiteCheque = value;
                    PropertyHasChanged("EmiteCheque");
                }
            }
        }

        
        [DisplayName("Descrição Padrão Tarifa")]
        public string DescricaoPadraoTarifa
        {
            get { return _descricaoPadraoTarifa; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_descricaoPadraoTarifa.Equals(value))
                {
                    _descricaoPadraoTarifa = value;
                    PropertyHasChanged("DescricaoPadraoTarifa");
                }
            }
        }

        
        [DisplayName("Copiar Descrição do RPS")]        
        public bool CopiarDescricaoRPS
        {
            get { return _copiarDescricaoRPS; }
            set
            {
                if (!_copiarDescricaoRPS.Equals(value))
                {
                    _copiarDescricaoRPS = value;
                    PropertyHasChanged("CopiarDescricaoRPS");
                }
            }
        }

        public bool Aceite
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

        /// <summary>
        /// Guid.Empty is sent as NULL on insert and update, and NULL reads back as Guid.Empty.
        /// </summary>
        public Guid ContaPagamentoEstornoId
        {
            get { return _contaPagamentoEstornoId; }
            set
            {
                if (!_contaPagamentoEstornoId.Equals(value))
                {
                    _contaPagamentoEstornoId = value;
                    PropertyHasChanged("ContaPagamentoEstornoId");
                }
            }
        }

        
        public bool GerarBoletoAutomaticamente
        {
            get { return _gerarBoletoAutomaticamente; }
            set
            {
                if (!_gerarBoletoAutomaticamente.Equals(value))
                {
                    _gerarBoletoAutomaticamente = value;
                    PropertyHasChanged("GerarBoletoAutomaticamente");
                }
            }
        }

        /// <summary>
        /// Null becomes empty, but the text is not trimmed. An empty value is sent as NULL on save,
        /// and the rule limit is 2 characters.
        /// </summary>
        public string Posto
        {
            get { return _posto; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_posto.Equals(value))
                {
                    _posto = value;
                    PropertyHasChanged("Posto");
                }
            }
        }

        public bool CopiarNrNfseParaNrDocumento
        {
            get { return _copiarNrNfseParaNrDocumento; }
            set
            {
                if (!_copiarNrNfseParaNrDocumento.Equals(value))
                {
                    _copiarNrNfseParaNrDocumento = value;
                    PropertyHasChanged("CopiarNrNfseParaNrDocumento");
                }
            }
        }
        private bool _copiarNrNfseParaNrDocumento;

        
        [DisplayName("Enviar Para Protesto")]        
        public bool EnviarProtesto
        {
            get { return _enviarProtesto; }
            // Turning protest off also zeroes DiasProtesto, so a saved account with protest
            // disabled carries 0 days. Turning it on leaves the days as they were.
            set
            {
                if (!_enviarProtesto.Equals(value))
                {
                    if (!value)
                        _diasProtesto = 0;

                    _enviarProtesto = value;
                    PropertyHasChanged("EnviarProtesto");

                }
            }
        }
        private bool _enviarProtesto;

        
        [DisplayName("Permitir Reutilizar Nº Documento Boleto")]
        public bool PermitirReutilizarNrDocumento
        {
            get { return _permitirReutilizarNrDocumento; }
            set
            {
                if (!_permitirReutilizarNrDocumento.Equals(value))
                {
                    _permitirReutilizarNrDocumento = value;
                    PropertyHasChanged("PermitirReutilizarNrDocumento");
                }
            }
        }
        private bool _permitirReutilizarNrDocumento;

        #region Outros

        
        [NotNotifyPropertyChange]
        public byte[] RegistroVersao
        {
            get { return _registroVersao; }
        }
        private byte[] _registroVersao;

        #endregion

        #endregion

        #region IBusinessObject Members

        /// <summary>
        /// Csla uses this value to identify the object; it is the same Guid as Id.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Validation Rules

        /// <summary>
        /// Per-type rules, registered through AddBusinessRules. Maximum-length rules measure the
        /// value after each setter's trimming and masking, so "  AB " passes a 2-character limit on
        /// AgenciaUF.
        /// </summary>
        private void AddCommonRules()
        {
            ValidationRules.AddRule(CommonRules.StringRequired, "AberturaDataString");
            // With the bidirectional flag, a change to either AberturaData_Edit or AberturaData
            // rechecks the rules of the other; the range rules sit on AberturaData_Edit while the
            // setter notifies under AberturaData.
            ValidationRules.AddDependantProperty("AberturaData_Edit", "AberturaData", true);
            ValidationRules.AddRule(CommonRules.StringRequired, "ContaNome");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ContaNome", 100));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("BancoNome", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Agencia", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("AgenciaDV", 1));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ContaNumero", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ContaDV", 1));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Carteira", 6));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CodigoCedente", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Especie", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Moeda", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InstrucaoCobranca1", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InstrucaoCobranca2", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InstrucaoCobranca3", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InstrucoesCaixa", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("MensagemReciboSacado", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("PastaArquivoRemessa", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("PastaArquivoRetorno", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("AgenciaEndereco", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("AgenciaCEP", 9));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("AgenciaBairro", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("AgenciaMunicipio", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("AgenciaUF", 2));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("AgenciaGerente", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("AgenciaTelefone", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("AgenciaFax", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CodigoConvenio", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("DescricaoPadraoTarifa", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Posto", 2));

            // DiasProtesto must fall in 0 through 99. DiasBaixaDevolucao and DiasLimiteDesconto
            // only have a lower bound of zero.
            ValidationRules.AddRule(CommonRules.IntegerMaxValue, new CommonRules.IntegerMaxValueRuleArgs("DiasProtesto", 99));
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs("DiasProtesto", 0));
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs("DiasBaixaDevolucao", 0));
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs("DiasLimiteDesconto", 0));

            #region Datas Defalt

            // The bounds equal the range of the SQL Server datetime type. A date outside them
            // breaks the rule on AberturaData_Edit before any save is attempted.
            ValidationRules.AddRule(CommonRules.MinValue<DateTime>, new CommonRules.MinValueRuleArgs<DateTime>("AberturaData_Edit", new DateTime(1753, 1, 1), "A data de abertura deve ser maior que 01/01/1753"));
            ValidationRules.AddRule(CommonRules.MaxValue<DateTime>, new CommonRules.MaxValueRuleArgs<DateTime>("AberturaData_Edit", new DateTime(9999, 12, 31), "A data de abertura deve ser menor que 31/12/9999"));
            #endregion
        }

        private void AddCustomRules()
        {
        }

        /// <summary>
        /// These rules are instance methods, so they are registered per object. Each reads this
        /// object's fields instead of the target argument.
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            ValidationRules.AddInstanceRule(AberturaDataRule, "AberturaData_Edit");
            ValidationRules.AddInstanceRule(CarteiraDataRule, "Carteira");
            ValidationRules.AddInstanceRule(UnidadeOrganizacionalDataRule, "UnidadeOrganizacionalId");
            ValidationRules.AddInstanceRule(ContaTipoRule, "ContaTipoCodigo");
        }

        /// <summary>
        /// SmartDate produces empty text for an empty date, so the rule fails after the date is
        /// cleared through AberturaData_Edit, AberturaData or AberturaDataString.
        /// </summary>
        private bool AberturaDataRule(object target, RuleArgs e)
        {
            if (_aberturaData.ToString() == string.Empty)
            {
                e.Description = "A data de abertura deve ser informada";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fails while no organizational unit is set. Every new object starts with Guid.Empty, so
        /// it stays invalid until UnidadeOrganizacionalId or DefinirUnidadeOrganizacional sets one.
        /// </summary>
        private bool UnidadeOrganizacionalDataRule(object target, RuleArgs e)
        {
            if (_unidadeOrganizacionalId == Guid.Empty)
            {
                e.Description = "Informe a Empresa";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects the first character that is neither a letter, a digit nor a hyphen. For example,
        /// "17-019" passes and "17/019" fails. An empty carteira passes because the loop never
        /// runs.
        /// </summary>
        private bool CarteiraDataRule(object target, RuleArgs e)
        {
            foreach (char c in this._carteira.ToCharArray())
            {
                if (!char.IsLetterOrDigit(c)
                    && !c.Equals('-'))
                {
                    e.Description = "Informe apenas letras e número para a carteira, caso haja variação da carteira separar por traço. Ex: 17-019";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fails when ContaTipoListValue maps the current enum to the code "ND".
        /// </summary>
        private bool ContaTipoRule(object target, RuleArgs e)
        {
            if (this.ContaTipoCodigo == "ND")
            {
                e.Description = "Informe o tipo da conta";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called by Csla once per type. It registers the shared rules; AddCustomRules is empty.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        /// <summary>
        /// Checks a per-account role named with the prefix, an underscore and the Guid in its
        /// default hyphenated text form, such as "Financeiro_ContaMovimentacao_" followed by the
        /// id.
        /// </summary>
        public static bool CanMovimentacaoObject(Guid id)
        {
            return ApplicationContext.User.IsInRole(String.Format("{0}_{1}", STR_ContaMovimentacao, id.ToString()));
        }

        /// <summary>
        /// The parameterless Can methods check the general role, while the Guid overloads check the
        /// per-account role built as prefix_guid.
        /// </summary>
        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole(STR_ContaGet);
        }

        public static bool CanGetObject(Guid id)
        {
            return ApplicationContext.User.IsInRole(String.Format("{0}_{1}", STR_ContaGet, id.ToString()));
        }

        public static bool CanAddObject()
        {
            return ApplicationContext.User.IsInRole(STR_ContaAdd);
        }

        public static bool CanAddObject(Guid id)
        {
            return ApplicationContext.User.IsInRole(String.Format("{0}_{1}", STR_ContaAdd, id.ToString()));
        }

        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole(STR_ContaUpdate);

        }

        public static bool CanUpdateObject(Guid id)
        {
            return ApplicationContext.User.IsInRole(String.Format("{0}_{1}", STR_ContaUpdate, id.ToString()));
        }

        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole(STR_ContaDelete);
        }

        public static bool CanDeleteObject(Guid id)
        {
            return ApplicationContext.User.IsInRole(String.Format("{0}_{1}", STR_ContaDelete, id.ToString()));
        }
        public static bool CanAjustarSaldo()
        {
            return ApplicationContext.User.IsInRole(STR_AjustarSaldo);
        }

        /// <summary>
        /// Role-name prefixes used by the Can methods, either alone or with "_" and an account Guid
        /// appended.
        /// </summary>
        public const string STR_ContaMovimentacao = "Financeiro_ContaMovimentacao";
        public const string STR_ContaGet = "Financeiro_ContaGet";
        public const string STR_ContaAdd = "Financeiro_ContaAdd";
        public const string STR_ContaUpdate = "Financeiro_ContaUpdate";
        public const string STR_ContaDelete = "Financeiro_ContaDelete";
        public const string STR_AjustarSaldo = "Financeiro_AjustarSaldo";


        #endregion

        #region Factory Methods


        /// <summary>
        /// DataPortal.Create runs DataPortal_Create, which checks all rules. The returned account
        /// therefore already reports broken rules such as the missing organizational unit.
        /// </summary>
        public static Conta New()
        {
            return DataPortal.Create<Conta>();
        }

        /// <summary>
        /// Loads through DataPortal_Fetch. When no row matches, the returned object keeps its
        /// defaults instead of throwing; TryGet uses HasData to tell these cases apart.
        /// </summary>
        public static Conta Get(Guid id)
        {
            return DataPortal.Fetch<Conta>(new Criteria(id));
        }

        /// <summary>
        /// Returns the rowcount or zero if not found
        /// </summary>
        public static int Delete(Guid id)
        {
            // RowCount is filled by ExecuteDelete from ExecuteNonQuery. Foreign-key errors reach
            // the caller as DatabaseValidationException through CheckDataBaseRules.
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }



        /// <summary>
        /// Builds the object directly, without the data portal, and checks rules so a new child
        /// shows its broken rules at once.
        /// </summary>
        internal static Conta NewChild()
        {
            Conta conta = new Conta();
            conta.ValidationRules.CheckRules();
            return conta;
        }

        /// <summary>
        /// Builds an account from the reader's current row, for callers that read many rows at
        /// once. The supplied connection string becomes the one DataPortal_Update later opens.
        /// </summary>
        internal static Conta Get(string databaseConnection, SafeDataReader dr)
        {
            Conta conta = new Conta();
            conta._databaseConnection = databaseConnection;
            conta.Fetch(dr);
            return conta;
        }

        /// <summary>
        /// MarkOld runs after loading so the assignments do not leave the object new or dirty, and
        /// a later Save updates it instead of inserting it.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            this.FetchObject(dr);
            this.FetchChildren(dr);
            MarkOld();
        }


        #endregion



        #region Data Portal

        /// <summary>
        /// Serializable so it can travel through the data portal to DataPortal_Fetch.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            {
                Id = id;
            }
        }

        /// <summary>
        /// RunLocal keeps creation on the client, since it only checks rules and reads no data.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Opens the principal connection and wraps any open failure in
        /// DatabaseConnectionException. The data portal marks the fetched object as existing after
        /// this method returns.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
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
                ExecuteFetch(cn, criteria);
            }
        }

        /// <summary>
        /// Runs Financeiro_Contas_Get for the id and loads the first row when ReadData reports one.
        /// </summary>
        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Contas_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // With no row, the fields keep their constructor defaults, rules are checked
                    // so the object shows its broken state, and _databaseConnection stays unset.
                    if (ReadData(dr) == false)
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
        /// Loads properties from the current data reader row.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            // Every column read must exist in the result set. Any read or cast error is rethrown
            // as DataReaderException, so a missing column fails the whole fetch.
            try
            {
                _id = dr.GetGuid("Id");
                _unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
                _unidadeOrganizacionalNome = dr.GetString("UnidadeOrganizacionalNome");
                _unidadeOrganizacionalNomeRazaoSocial = dr.GetString("UnidadeOrganizacionalNomeRazaoSocial");
                _unidadeOrganizacionalNomeIdentificacaoRapida = dr.GetString("UnidadeOrganizacionalNomeIdentificacaoRapida");
                // A NULL date becomes an empty SmartDate, which AberturaDataRule then reports.
                _aberturaData = dr.GetSmartDate("AberturaData", _aberturaData.EmptyIsMin, DateTimeKind.Local);
                _contaTipo = ContaTipoListValue.GetEnum(dr.GetString("ContaTipo"));
                _contaNome = dr.GetString("ContaNome");
                _bancoCodigo = dr.GetInt32("BancoCodigo");
                _bancoNome = dr.GetString("BancoNome");
                _agencia = dr.GetString("Agencia");
                _agenciaDV = dr.GetString("AgenciaDV");
                _contaNumero = dr.GetString("ContaNumero");
                _contaDV = dr.GetString("ContaDV");
                _carteira = dr.GetString("Carteira");
                _codigoCedente = dr.GetString("CodigoCedente");
                _inicioNossoNumero = dr.GetInt64("InicioNossoNumero");
                _fimNossoNumero = dr.GetInt64("FimNossoNumero");
                _especie = dr.GetString("Especie");
                _moeda = dr.GetString("Moeda");
                _diasLimiteDesconto = dr.GetInt32("DiasLimiteDesconto");
                _diasVencimento = dr.GetInt32("DiasVencimento");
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
                _agenciaEndereco = dr.GetString("AgenciaEndereco");
                _agenciaCEP = dr.GetString("AgenciaCEP");
                _agenciaBairro = dr.GetString("AgenciaBairro");
                _agenciaMunicipio = dr.GetString("AgenciaMunicipio");
                _agenciaUF = dr.GetString("AgenciaUF");
                _agenciaGerente = dr.GetString("AgenciaGerente");
                _agenciaTelefone = dr.GetString("AgenciaTelefone");
                _agenciaFax = dr.GetString("AgenciaFax");
                _agenciaObservacao = dr.GetString("AgenciaObservacao");
                _chequeEspecialLimite = dr.GetDecimal("ChequeEspecialLimite");
                _chequeEspecialJuros = dr.GetDecimal("ChequeEspecialJuros");
                _descontoLimite = dr.GetDecimal("DescontoLimite");
                _ativo = dr.GetBoolean("Ativo");
                _observacoes = dr.GetString("Observacoes");
                _pastaArquivoRemessa = dr.GetString("PastaArquivoRemessa");
                _pastaArquivoRetorno = dr.GetString("PastaArquivoRetorno");
                _ordem = dr.GetInt32("Ordem");
                _parentId = dr.GetGuid("ParentId");
                _nivel = dr.GetInt32("Nivel");
                _saldo = dr.GetDecimal("Saldo");
                _cnab = dr.GetInt32("Cnab");
                _codigoConvenio = dr.GetString("CodigoConvenio");
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                _lancarTarifaAutomaticamente = dr.GetBoolean("LancarTarifaAutomaticamente");
                _emiteBoleto = dr.GetBoolean("EmiteBoleto");
                _emiteCheque = dr.GetBoolean("EmiteCheque");
                _descricaoPadraoTarifa = dr.GetString("DescricaoPadraoTarifa");
                _copiarDescricaoRPS = dr.GetBoolean("CopiarDescricaoRPS");
                _aceite = dr.GetBoolean("Aceite");
                _contaPagamentoEstornoId = dr.GetGuid("ContaPagamentoEstornoId");
                _gerarBoletoAutomaticamente = dr.GetBoolean("GerarBoletoAutomaticamente");
                _posto = dr.GetString("Posto");
                _copiarNrNfseParaNrDocumento = dr.GetBoolean("CopiarNrNfseParaNrDocumento");
                _enviarProtesto = dr.GetBoolean("EnviarProtesto");
                _permitirReutilizarNrDocumento = dr.GetBoolean("PermitirReutilizarNrDocumento");

                // Read through the plain indexer and cast, so this column must contain bytes.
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

        /// <summary>
        /// New objects are always inserted through the principal connection. UpdateChildren runs
        /// afterwards and does nothing.
        /// </summary>
        protected override void DataPortal_Insert()
        {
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
                ExecuteInsert(cn);
                UpdateChildren(cn);
            }
        }

        /// <summary>
        /// Runs Financeiro_Contas_Add with the parameters from AddInsertParameters.
        /// </summary>
        private void ExecuteInsert(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Contas_Add";

                AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();

                    // The connection string is recorded only after the insert succeeds, for later
                    // updates.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules always throws, so the version read below only happens
                    // after a successful insert.
                    CheckDataBaseRules(ex);
                }
                // Stores the new row version from the output parameter so the next update sends
                // it.
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        /// <summary>
        /// Parameter names must match the stored procedure. Several fields have sentinel values
        /// that go out as NULL: zero nosso número bounds, Guid.Empty parent and estorno account,
        /// and an empty posto. An empty cedente code goes out as 0.
        /// </summary>
        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@UnidadeOrganizacionalId", _unidadeOrganizacionalId);
            cm.Parameters.AddWithValue("@AberturaData", _aberturaData.DBValue);
            cm.Parameters.AddWithValue("@ContaTipo", ContaTipoListValue.GetCodigo(_contaTipo));
            cm.Parameters.AddWithValue("@ContaNome", _contaNome);
            cm.Parameters.AddWithValue("@BancoCodigo", _bancoCodigo);
            cm.Parameters.AddWithValue("@BancoNome", _bancoNome);
            cm.Parameters.AddWithValue("@Agencia", _agencia);
            cm.Parameters.AddWithValue("@AgenciaDV", _agenciaDV);
            cm.Parameters.AddWithValue("@ContaNumero", _contaNumero);
            cm.Parameters.AddWithValue("@ContaDV", _contaDV);
            cm.Parameters.AddWithValue("@Carteira", _carteira);
            // An empty cedente code is sent as the number 0; any other text is sent as stored.
            if (string.IsNullOrEmpty(this._codigoCedente))
                cm.Parameters.AddWithValue("@CodigoCedente", 0);
            else
                cm.Parameters.AddWithValue("@CodigoCedente", _codigoCedente);

            // Zero means the bound is unset and is sent as a typed BigInt NULL. FetchObject reads
            // that NULL back as zero, so the mapping is stable across a save and a fetch.
            if (this._inicioNossoNumero != 0)
                cm.Parameters.AddWithValue("@InicioNossoNumero", this._inicioNossoNumero);
            else
                cm.Parameters.Add("@InicioNossoNumero", SqlDbType.BigInt).Value = DBNull.Value;

            if (this._fimNossoNumero != 0)
                cm.Parameters.AddWithValue("@FimNossoNumero", this._fimNossoNumero);
            else
                cm.Parameters.Add("@FimNossoNumero", SqlDbType.BigInt).Value = DBNull.Value;

            cm.Parameters.AddWithValue("@Especie", _especie);
            cm.Parameters.AddWithValue("@Moeda", _moeda);
            cm.Parameters.AddWithValue("@DiasLimiteDesconto", _diasLimiteDesconto);
            cm.Parameters.AddWithValue("@DiasVencimento", _diasVencimento);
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
            cm.Parameters.AddWithValue("@PastaArquivoRemessa", _pastaArquivoRemessa);
            cm.Parameters.AddWithValue("@PastaArquivoRetorno", _pastaArquivoRetorno);
            cm.Parameters.AddWithValue("@AgenciaEndereco", _agenciaEndereco);
            cm.Parameters.AddWithValue("@AgenciaCEP", _agenciaCEP);
            cm.Parameters.AddWithValue("@AgenciaBairro", _agenciaBairro);
            cm.Parameters.AddWithValue("@AgenciaMunicipio", _agenciaMunicipio);
            cm.Parameters.AddWithValue("@AgenciaUF", _agenciaUF);
            cm.Parameters.AddWithValue("@AgenciaGerente", _agenciaGerente);
            cm.Parameters.AddWithValue("@AgenciaTelefone", _agenciaTelefone);
            cm.Parameters.AddWithValue("@AgenciaFax", _agenciaFax);
            cm.Parameters.AddWithValue("@AgenciaObservacao", _agenciaObservacao);
            cm.Parameters.AddWithValue("@ChequeEspecialLimite", _chequeEspecialLimite);
            cm.Parameters.AddWithValue("@ChequeEspecialJuros", _chequeEspecialJuros);
            cm.Parameters.AddWithValue("@DescontoLimite", _descontoLimite);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            // A top-level account, with Guid.Empty as parent, is stored with a NULL ParentId.
            if (this._parentId != Guid.Empty)
                cm.Parameters.AddWithValue("@ParentId", _parentId);
            else
                cm.Parameters.Add("@ParentId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Ordem", _ordem);
            cm.Parameters.AddWithValue("@Nivel", _nivel);
            cm.Parameters.AddWithValue("@CodigoConvenio", _codigoConvenio);
            cm.Parameters.AddWithValue("@Cnab", _cnab);
            cm.Parameters.AddWithValue("@LancarTarifaAutomaticamente", _lancarTarifaAutomaticamente);
            cm.Parameters.AddWithValue("@EmiteBoleto", _emiteBoleto);
            cm.Parameters.AddWithValue("@EmiteCheque", _emiteCheque);
            cm.Parameters.AddWithValue("@DescricaoPadraoTarifa", _descricaoPadraoTarifa);
            cm.Parameters.AddWithValue("@CopiarDescricaoRPS", _copiarDescricaoRPS);
            cm.Parameters.AddWithValue("@Aceite", _aceite);
            if (this._contaPagamentoEstornoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContaPagamentoEstornoId", _contaPagamentoEstornoId);
            else
                cm.Parameters.Add("@ContaPagamentoEstornoId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;

            cm.Parameters.AddWithValue("@GerarBoletoAutomaticamente", _gerarBoletoAutomaticamente);
            // An empty posto is stored as NULL; any other value is sent as stored, whitespace
            // included.
            if (this._posto != string.Empty)
                cm.Parameters.AddWithValue("@Posto", _posto);
            else
                cm.Parameters.Add("@Posto", SqlDbType.VarChar).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@CopiarNrNfseParaNrDocumento", _copiarNrNfseParaNrDocumento);
            cm.Parameters.AddWithValue("@EnviarProtesto", _enviarProtesto);
            cm.Parameters.AddWithValue("@PermitirReutilizarNrDocumento", _permitirReutilizarNrDocumento);
            // Output parameter for the row version produced by the procedure, read back after
            // execution.
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }


        /// <summary>
        /// Opens the stored connection string from fetch or insert. The update procedure runs only
        /// when the object is dirty, and UpdateChildren runs in either case.
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(_databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                if (base.IsDirty)
                {
                    ExecuteUpdate(cn);
                }

                UpdateChildren(cn);
            }
        }

        /// <summary>
        /// Runs Financeiro_Contas_Update. As with insert, CheckDataBaseRules throws on any
        /// SqlException, so the new version is read only on success.
        /// </summary>
        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Contas_Update";

                AddUpdateParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }


        private void AddUpdateParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@UnidadeOrganizacionalId", _unidadeOrganizacionalId);
            cm.Parameters.AddWithValue("@AberturaData", _aberturaData.DBValue);
            cm.Parameters.AddWithValue("@ContaTipo", ContaTipoListValue.GetCodigo(_contaTipo));
            cm.Parameters.AddWithValue("@ContaNome", _contaNome);
            cm.Parameters.AddWithValue("@BancoCodigo", _bancoCodigo);
            cm.Parameters.AddWithValue("@BancoNome", _bancoNome);
            cm.Parameters.AddWithValue("@Agencia", _agencia);
            cm.Parameters.AddWithValue("@AgenciaDV", _agenciaDV);
            cm.Parameters.AddWithValue("@ContaNumero", _contaNumero);
            cm.Parameters.AddWithValue("@ContaDV", _contaDV);
            cm.Parameters.AddWithValue("@Carteira", _carteira);
            if (string.IsNullOrEmpty(this._codigoCedente))
                cm.Parameters.AddWithValue("@CodigoCedente", 0);
            else
                cm.Parameters.AddWithValue("@CodigoCedente", _codigoCedente);
            if (this._inicioNossoNumero != 0)
                cm.Parameters.AddWithValue("@InicioNossoNumero", this._inicioNossoNumero);
            else
                cm.Parameters.Add("@InicioNossoNumero", SqlDbType.BigInt).Value = DBNull.Value;

            if (this._fimNossoNumero != 0)
                cm.Parameters.AddWithValue("@FimNossoNumero", this._fimNossoNumero);
            else
                cm.Parameters.Add("@FimNossoNumero", SqlDbType.BigInt).Value = DBNull.Value;

            cm.Parameters.AddWithValue("@Especie", _especie);
            cm.Parameters.AddWithValue("@Moeda", _moeda);
            cm.Parameters.AddWithValue("@DiasLimiteDesconto", _diasLimiteDesconto);
            cm.Parameters.AddWithValue("@DiasVencimento", _diasVencimento);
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
            cm.Parameters.AddWithValue("@PastaArquivoRemessa", _pastaArquivoRemessa);
            cm.Parameters.AddWithValue("@PastaArquivoRetorno", _pastaArquivoRetorno);
            cm.Parameters.AddWithValue("@AgenciaEndereco", _agenciaEndereco);
            cm.Parameters.AddWithValue("@AgenciaCEP", _agenciaCEP);
            cm.Parameters.AddWithValue("@AgenciaBairro", _agenciaBairro);
            cm.Parameters.AddWithValue("@AgenciaMunicipio", _agenciaMunicipio);
            cm.Parameters.AddWithValue("@AgenciaUF", _agenciaUF);
            cm.Parameters.AddWithValue("@AgenciaGerente", _agenciaGerente);
            cm.Parameters.AddWithValue("@AgenciaTelefone", _agenciaTelefone);
            cm.Parameters.AddWithValue("@AgenciaFax", _agenciaFax);
            cm.Parameters.AddWithValue("@AgenciaObservacao", _agenciaObservacao);
            cm.Parameters.AddWithValue("@ChequeEspecialLimite", _chequeEspecialLimite);
            cm.Parameters.AddWithValue("@ChequeEspecialJuros", _chequeEspecialJuros);
            cm.Parameters.AddWithValue("@DescontoLimite", _descontoLimite);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            if (this._parentId != Guid.Empty)
                cm.Parameters.AddWithValue("@ParentId", _parentId);
            else
                cm.Parameters.Add("@ParentId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Ordem", _ordem);
            cm.Parameters.AddWithValue("@Nivel", _nivel);
            cm.Parameters.AddWithValue("@CodigoConvenio", _codigoConvenio);
            cm.Parameters.AddWithValue("@Cnab", _cnab);
            cm.Parameters.AddWithValue("@LancarTarifaAutomaticamente", _lancarTarifaAutomaticamente);
            // The version from the last fetch, insert or update is sent with the changes.
            cm.Parameters.AddWithValue("@RegistroVersao", _registroVersao);
            cm.Parameters.AddWithValue("@EmiteBoleto", _emiteBoleto);
            cm.Parameters.AddWithValue("@EmiteCheque", _emiteCheque);
            cm.Parameters.AddWithValue("@DescricaoPadraoTarifa", _descricaoPadraoTarifa);
            cm.Parameters.AddWithValue("@CopiarDescricaoRPS", _copiarDescricaoRPS);
            cm.Parameters.AddWithValue("@Aceite", _aceite);
            if (this._contaPagamentoEstornoId != Guid.Empty)
                cm.Parameters.AddWithValue("@ContaPagamentoEstornoId", _contaPagamentoEstornoId);
            else
                cm.Parameters.Add("@ContaPagamentoEstornoId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@GerarBoletoAutomaticamente", _gerarBoletoAutomaticamente);
            if (this._posto != string.Empty)
                cm.Parameters.AddWithValue("@Posto", _posto);
            else
                cm.Parameters.Add("@Posto", SqlDbType.VarChar).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@CopiarNrNfseParaNrDocumento", _copiarNrNfseParaNrDocumento);
            cm.Parameters.AddWithValue("@EnviarProtesto", _enviarProtesto);
            cm.Parameters.AddWithValue("@PermitirReutilizarNrDocumento", _permitirReutilizarNrDocumento);                        
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
        }


        private void UpdateChildren(OtmSqlConnection cn)
        {
        }

        #region DeleteSelf

        /// <summary>
        /// Called through Save for an object marked deleted. It reuses the criteria-based delete
        /// with this object's Id.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        /// <summary>
        /// Carries the id in and the affected row count back from ExecuteDelete.
        /// </summary>
        [Serializable]
        protected class DeleteCriteria
        {
            public Guid Id;
            public int RowCount;

            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
        }

        /// <summary>
        /// Deletes through the principal connection and wraps open failures in
        /// DatabaseConnectionException.
        /// </summary>
        private void DataPortal_Delete(DeleteCriteria criteria)
        {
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
                ExecuteDelete(cn, criteria);
            }
        }

        private void ExecuteDelete(OtmSqlConnection cn, DeleteCriteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Contas_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try
                {
                    // The count returned by ExecuteNonQuery is what the static Delete returns.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }
        #endregion

        /// <summary>
        /// Save the Account object to the database.
        /// </summary>
        public override Conta Save()
        {
            // base.Save sends the object through the data portal. Depending on whether it is new
            // or marked for deletion, DataPortal_Insert, DataPortal_Update or
            // DataPortal_DeleteSelf runs.
            return base.Save();
        }

        /// <summary>
        /// Checa possíveis restrições levantadas pelo database.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            // Tests the exception message for each constraint name in order, and the first match
            // throws the matching MensagemRestricao text. Because Contains matches substrings, a
            // constraint whose name begins with an earlier name matches that earlier branch.
            if (ex.Message.Contains("FK_Financeiro_Boletos_Financeiro_Contas"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Boletos_Financeiro_Contas);
            }
            else if (ex.Message.Contains("FK_Financeiro_BoletosRemessas_Financeiro_Contas"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_BoletosRemessas_Financeiro_Contas);
            }
            else if (ex.Message.Contains("FK_Financeiro_Contas_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Contas_Principal_UnidadesOrganizacionais);
            }
            else if (ex.Message.Contains("FK_Financeiro_Lancamentos_Financeiro_Contas_ContaControleId"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Lancamentos_Financeiro_Contas_ContaControleId);
            }
            else if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Financeiro_Contas"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_PagamentosPeriodicos_Financeiro_Contas);
            }
            else if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Financeiro_Contas_ContaControleDestinoId"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_PagamentosPeriodicos_Financeiro_Contas_ContaControleDestinoId);
            }
            else if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contas_ContaBancariaId"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contas_ContaBancariaId);
            }
            else if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contas_ContaControleDestinoId"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contas_ContaControleDestinoId);
            }
            else if (ex.Message.Contains("FK_Financeiro_Transferencias_Financeiro_Contas_ContaDe"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Transferencias_Financeiro_Contas_ContaDe);
            }
            else if (ex.Message.Contains("FK_Financeiro_Transferencias_Financeiro_Contas_ContaPara"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Transferencias_Financeiro_Contas_ContaPara);
            }
            else if (ex.Number == 50000) //Número padrão para erros de aplicação no SQL.
            {
                throw new DatabaseValidationException(ex.Message);
            }

            // When nothing matches, the original SqlException is rethrown, so this method never
            // returns normally.
            throw ex;
        }

        #endregion

        #region SF

        /// <summary>
        /// Never throws for a failed fetch. The exception handler fills the returned Mensagem, and
        /// when verificarHasData is set, an account without data produces a not-found message built
        /// from the type name. A fresh Mensagem is returned otherwise; callers test Sucesso on it.
        /// </summary>
        public static Mensagem TryGet(Guid id, out Conta businessObject, Boolean verificarHasData)
        {
            Mensagem result = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = Conta.Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref result);
                return result;
            }

            // Get returns an object even when no row exists, so HasData is the only sign of a
            // missing account here.
            if ((verificarHasData) && (!businessObject.HasData))
            {
                result = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return result;
            }

            return result;
        }

        /// <summary>
        /// Default overload that always asks for the not-found check.
        /// </summary>
        public static Mensagem TryGet(Guid id, out Conta businessObject)
        {
            return Conta.TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// The output stays null when creation fails, and the handler writes the error into the
        /// returned Mensagem.
        /// </summary>
        public static Mensagem TryNew(out Conta businessObject)
        {
            Mensagem result = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = Conta.New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref result);
            }
            return result;
        }

        /// <summary>
        /// The row count from Delete is discarded, so deleting an id with no row still returns a
        /// fresh Mensagem.
        /// </summary>
        public static Mensagem TryDelete(Guid id)
        {
            Mensagem result = new Mensagem();

            try
            {
                Conta.Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref result);

                // Relies on CatchDeleteBlock having set result.Exception, whose message is wrapped
                // in the FalhaAoExcluir text.
                result = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, result.Exception.Message));
            }

            return result;
        }

        /// <summary>
        /// The caller's reference is replaced with the object returned by Save, so callers must
        /// keep using the reference passed back.
        /// </summary>
        public static Mensagem TrySave(ref Conta businessObject)
        {
            Mensagem result = new Mensagem();

            // A null argument yields an ArgumentoNulo message carrying the stack trace, not an
            // exception.
            try { if (businessObject == null) { throw new ArgumentNullException("businessObject"); } }
            catch (Exception ex) { result = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace)); return result; }

            try
            {
                // Invalid objects are not sent to the database; the message lists the broken
                // rules.
                if (!businessObject.IsValid) { result = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString())); return result; }

                // Commits any edit opened with BeginEdit, so the object is not mid-edit when Save
                // runs.
                businessObject.ApplyEdit();

                businessObject = businessObject.Save();

            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref result);

                result = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, result.Exception.Message));
            }
            return result;
        }

        #endregion


        /// <summary>
        /// Joins agency and check digit with a hyphen, adding each part only when it is non-empty.
        /// For example, "1234" and "5" give "1234-5", "1234" and "" give "1234", and "" and "5"
        /// give "-5".
        /// </summary>
        public string AgenciaCompleta
        {
            get
            {
                string agenciaCompleta = String.Empty;

                if (this._agencia != String.Empty)
                {
                    agenciaCompleta = agenciaCompleta + this._agencia;
                }

                if (this._agenciaDV != String.Empty)
                {
                    agenciaCompleta = agenciaCompleta + "-" + this._agenciaDV;
                }
                return agenciaCompleta;
            }           
        }

        /// <summary>
        /// Builds number and check digit the same way as AgenciaCompleta. For example, "98765" and
        /// "0" give "98765-0".
        /// </summary>
        public string ContaCompleta
        {
            get
            {
                string contaCompleta = String.Empty;

                if (this._contaNumero != String.Empty)
                {
                    contaCompleta = contaCompleta + this._contaNumero;
                }

                if (this._contaDV != String.Empty)
                {
                    contaCompleta = contaCompleta + "-" + this._contaDV;
                }
                return contaCompleta;
            }         
        }

        /// <summary>
        /// Verifica se o nosso número esta dentro do intervallo informado na conta.
        /// </summary>
        /// <param name="nossoNumero"></param>
        /// <param name="contaBancariaId"></param>
        /// <returns></returns>
        public static Mensagem VerificarNossoNumeroValido(Int64 nossoNumero, Guid contaBancariaId)
        {
            Mensagem msg = new Mensagem();

            Conta conta;
            // Loads with the not-found check, so a missing account returns that failure message
            // unchanged.
            msg = Conta.TryGet(contaBancariaId, out conta);
            if (!msg.Sucesso)
                return msg;

            // The range is inclusive at both ends. With bounds 1000 and 1999, both 1000 and 1999
            // pass and 2000 gets the out-of-range message. With both bounds unset at zero, only 0
            // passes.
            if ((nossoNumero >= conta.InicioNossoNumero) &&
                (nossoNumero <= conta.FimNossoNumero))
                return msg;
            else
                return new Mensagem(MensagemErro.BoletoNossoNumeroForaFaixaPermitida);
        }

        /// <summary>
        /// Uses Get directly, so fetch errors propagate. An id with no row returns the default
        /// zero.
        /// </summary>
        public static Int64 ObterPrimeiroNossoNumero(Guid contaBancariaId)
        {
            Conta conta = Conta.Get(contaBancariaId);

            return conta.InicioNossoNumero;
        }

        #region Boleto Remessa - Número Sequencial

        /// <summary>
        /// Delegates to BoletoRemessa to find the last remessa number recorded for this account's
        /// Id.
        /// </summary>
        public int ObterUltimoNumeroRemessa()
        {
            return BoletoRemessa.GetLast(this.Id);
        }

        /// <summary>
        /// Records the number with status Gerada. CorrigirUltimoNumeroRemessa records the same kind
        /// of entry with status Corrigida.
        /// </summary>
        public void SalvarNumeroRemessa(int remessaNumero)
        {
            BoletoRemessa.Add(this.Id, remessaNumero, BoletoRemessa.RemessaStatus.Gerada);
        }

        public void CorrigirUltimoNumeroRemessa(int remessaNumero)
        {
            BoletoRemessa.Add(this.Id, remessaNumero, BoletoRemessa.RemessaStatus.Corrigida);
        }

        #endregion

        /// <summary>
        /// Returns an empty string when every item needed for boleto emission is present. Otherwise
        /// it returns the missing items joined by ", ". For example, a missing Retorno folder and
        /// FimNossoNumero give "Pasta de Arquivo Retorno, Fim Nosso Número".
        /// </summary>
        public string VerificarDadosParaEmissaoBoleto()
        {
            var retorno = string.Empty;

            if (this._pastaArquivoRemessa == string.Empty)
                retorno += "Pasta de Arquivo Remessa, ";

            if (this._pastaArquivoRetorno == string.Empty)
                retorno += "Pasta de Arquivo Retorno, ";

            // Uses the property, not the field, so both an empty and a "0" cedente code count as
            // missing.
            if (this.CodigoCedente == "0")
                retorno += "Codigo Cedente, ";

            if (this.AgenciaCompleta == string.Empty)
                retorno += "Agência, ";

            if (this.ContaCompleta == string.Empty)
                retorno += "Conta, ";

            if (this._inicioNossoNumero == 0)
                retorno += "Inicio Nosso Número, ";

            if (this._fimNossoNumero == 0)
                retorno += "Fim Nosso Número, ";

            // Drops the trailing ", " left by the last item added.
            if (retorno.Length != 0)
                retorno = retorno.Remove(retorno.Length - 2);

            return retorno;

        }

        /// <summary>
        /// Verifica se Conta de Controle tem o saldo suficiente.
        /// </summary>
        /// <param name="contaBancariaId"></param>
        /// <param name="valor"></param>
        /// <param name="dataMovimentacao"></param>
        /// <returns></returns>
        public static bool VerificarSaldo(Guid contaBancariaId, decimal valor, DateTime dataMovimentacao)
        {
            // Makes two database round trips, one to load the account for its limit and one for
            // the dated balance. The result holds when balance plus limit is at least the value:
            // with balance 100 and limit 500, a value of 600 passes and 600.01 fails.
            var conta = Conta.Get(contaBancariaId);
            var saldoDia = ObterSaldo(contaBancariaId, dataMovimentacao);

            return ((saldoDia + conta.ChequeEspecialLimite) >= valor);
        }

        /// <summary>
        /// Obtém o saldo de uma conta bancária para uma determinada data passada no segundo parâmetro.
        /// </summary>
        /// <param name="contaControleDestinoId">Guid.</param>
        /// <param name="dataMovimentacao">DateTime.</param>
        /// <returns>Saldo da conta na data, ou zero se não houver retorno.</returns>
        public static decimal ObterSaldo(Guid contaControleDestinoId, DateTime dataMovimentacao)
        {
            // Runs Financeiro_Contas_ObterSaldo for the account and reference date and expects a
            // single scalar.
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

                using (OtmSqlCommand cm = new OtmSqlCommand(cn))
                {
                    cm.CommandText = "Financeiro_Contas_ObterSaldo";

                    cm.CommandType = CommandType.StoredProcedure;

                    cm.Parameters.AddWithValue("@ContaBancariaId", contaControleDestinoId);
                    cm.Parameters.AddWithValue("@DataReferencia", dataMovimentacao);

                    object saldo = cm.ExecuteScalar();

                    // A null scalar means the procedure returned no row, which is reported as a
                    // zero balance.
                    if (saldo == null)
                        return 0;

                    // A row with a NULL balance raises an exception telling the user to
                    // recalculate the first entry's balance, rather than returning zero.
                    if (saldo.GetType() == typeof(DBNull))
                        throw new Exception("Existe uma inconsistência de saldo no banco de dados. O saldo do primeiro lançamento deverá ser recalculado.");

                    // Unboxing requires the scalar to be exactly a decimal; another numeric type
                    // throws InvalidCastException.
                    return (decimal)saldo;
                }
            }
        }

        /// <summary>
        /// Faz o incremento do próximo número de ordem.
        /// </summary>
        public static int ObterProximoNumeroOrdem()
        {
            // Asks Financeiro_Contas_ProximoNumeroOrdem for a scalar and returns it plus one, or 1
            // when no row comes back. The value must unbox as int.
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

                using (OtmSqlCommand cm = new OtmSqlCommand(cn))
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "Financeiro_Contas_ProximoNumeroOrdem";
                    object obj = cm.ExecuteScalar();

                    if (obj != null)
                        return ((int)obj) + 1;
                    else
                        return 1;
                }
            }
        }

        /// <summary>
        /// Returns the id of the last item that comes before id in list order. With parentIgual
        /// set, only items whose ParentId equals parent count. For example, in the list A(p), B(q),
        /// C(p), D(p) with parent p, id D gives C and id C gives A, because B is skipped.
        /// </summary>
        public static Guid ObterIdItemAnterior(Guid id, Guid parent, ContaViewListInfo _list, Boolean parentIgual)
        {
            int i = 0;
            Guid idAuxiliar = Guid.Empty;

            // Lists of zero or one item have no preceding item.
            if ((_list.Count == 0) || (_list.Count == 1))
                return Guid.Empty;

            // Stops at id itself, so only items before it can be chosen. When no item qualifies,
            // Guid.Empty is returned.
            while ((i < _list.Count) && (_list[i].Id != id))
            {
                if ((parentIgual) && (_list[i].ParentId == parent))
                    idAuxiliar = _list[i].Id;
                else if (!parentIgual)
                    idAuxiliar = _list[i].Id;

                i++;
            }

            return idAuxiliar;
        }

        /// <summary>
        /// Returns the id of the item right after id by scanning from the end toward the start. For
        /// example, in A, B, C, D, id B gives C, and id D, the last item, gives Guid.Empty.
        /// </summary>
        public static Guid ObterIdItemPosterior(Guid id, ContaViewListInfo _list)
        {
            int i = _list.Count - 1;
            Guid idAuxiliar = Guid.Empty;

            if ((_list.Count == 0) || (_list.Count == 1))
                return Guid.Empty;

            // Each step keeps the item just visited, so when the scan reaches id the kept value is
            // its successor.
            while ((_list[i].Id != id) && (i > 0))
            {
                idAuxiliar = _list[i].Id;
                i--;
            }

            return idAuxiliar;
        }

        /// <summary>
        /// Indents the account under its preceding sibling, found with the same-parent filter. The
        /// account becomes that sibling's child one level deeper and is saved. Nothing changes when
        /// there is no preceding sibling.
        /// </summary>
        public static void MoverDireita(Guid id, Guid parent, ContaViewListInfo list)
        {
            Conta auxiliar = Conta.Get(id);
            Guid idAnterior = ObterIdItemAnterior(id, parent, list, true);
            Guid parentId = Conta.Get(idAnterior).ParentId;

            if (idAnterior == Guid.Empty)
                return;

            // The preceding sibling becomes the new parent, and the level is that sibling's level
            // plus one.
            auxiliar.ParentId = idAnterior;
            auxiliar.Nivel = Conta.Get(idAnterior).Nivel + 1;

            auxiliar.ApplyEdit();
            auxiliar.Save();

        }

        /// <summary>
        /// Outdents the account. It finds the preceding item in the whole list, not only among
        /// siblings, and stops when there is none or when that item is already at the same level.
        /// </summary>
        public static void MoverEsquerda(Guid id, ContaViewListInfo list)
        {
            Conta auxiliar = Conta.Get(id);
            Guid idAnterior = ObterIdItemAnterior(id, auxiliar.ParentId, list, false);

            if ((idAnterior == Guid.Empty) || (Conta.Get(idAnterior).Nivel == auxiliar.Nivel))
                return;

            Guid parentId = Conta.Get(idAnterior).ParentId;
            Conta posterior = Conta.Get(ObterIdItemPosterior(id, list));
            int ordem = 0;

            // Swaps Ordem between the moving account and each following item whose parent is the
            // preceding item, saving each follower as it goes. With the account at Ordem 5 and two
            // such followers at 6 and 7, the followers end at 5 and 6 and the account at 7.
            while (posterior != null && posterior.ParentId == idAnterior)
            {
                ordem = auxiliar.Ordem;
                auxiliar.Ordem = posterior.Ordem;
                posterior.Ordem = ordem;

                Guid posteriorId = posterior.Id;
                posterior.ApplyEdit();
                posterior.Save();

                posterior = Conta.Get(ObterIdItemPosterior(posteriorId, list));
            }

            // The account takes the preceding item's parent and level and is saved once, after all
            // the followers.
            auxiliar.ParentId = parentId;
            auxiliar.Nivel = Conta.Get(idAnterior).Nivel;

            auxiliar.ApplyEdit();
            auxiliar.Save();
        }

        /// <summary>
        /// Moves the account above its preceding sibling under the given parent by swapping their
        /// Ordem values and saving both.
        /// </summary>
        public static void MoverCima(Guid id, Guid parent, ContaViewListInfo list)
        {
            Guid anterior = ObterIdItemAnterior(id, parent, list, true);
            int ordem = 0;

            if (anterior == Guid.Empty)
                return;

            Conta auxiliar = Conta.Get(id);
            Conta ant = Conta.Get(anterior);

            // The parent argument drives the search, so the stored parents are compared as well.
            // If they differ, nothing is changed.
            if (auxiliar.ParentId != ant.ParentId)
                return;

            // With the account at Ordem 4 and the previous sibling at 3, the account ends at 3 and
            // the sibling at 4.
            ordem = auxiliar.Ordem;
            auxiliar.Ordem = ant.Ordem;
            ant.Ordem = ordem;

            auxiliar.ApplyEdit();
            ant.ApplyEdit();
            auxiliar.Save();
            ant.Save();
        }

        /// <summary>
        /// Returns an empty string for Guid.Empty or for any failed or not-found fetch, so callers
        /// never see an exception.
        /// </summary>
        public static string ObterNome(Guid contaId)
        {
            string retorno = String.Empty;

            if (contaId == Guid.Empty)
                return retorno;

            Conta conta;
            if (Conta.TryGet(contaId, out conta).Sucesso)
            {
                retorno = conta.ContaNome;
            }

            return retorno;
        }

        /// <summary>
        /// Returns null for Guid.Empty, for a fetch error, or for an account without data, since
        /// TryGet applies its not-found check.
        /// </summary>
        public static Conta ObterConta(Guid contaId)
        {
            if (contaId == Guid.Empty)
                return null;

            Conta conta;
            if (!Conta.TryGet(contaId, out conta).Sucesso)                
                return null;

            return conta;
        }


        /// <summary>
        /// Writes the id and display name straight into the fields, bypassing the
        /// UnidadeOrganizacionalId setter and its change notification, then calls
        /// AttributesHaveChanged. The razão social and identificação rápida names keep their
        /// previous values.
        /// </summary>
        public void DefinirUnidadeOrganizacional(Guid unidadeOrganizacionalId, string unidadeOrganizacionalNome)
        {
            _unidadeOrganizacionalId = unidadeOrganizacionalId;
            _unidadeOrganizacionalNome = unidadeOrganizacionalNome;

            AttributesHaveChanged();
        }

    }
}
