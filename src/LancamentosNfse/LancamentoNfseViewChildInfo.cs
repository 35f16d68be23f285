/*
 * Builds a read-only snapshot that pairs one financial entry with the service invoice data behind
 * it, from a single data-reader row. The internal Get factory is the only way to create an
 * instance: it calls the private constructor, which runs Fetch, which copies every column into
 * private fields through FetchObject and then calls the empty FetchChildren. After loading,
 * nothing changes the fields, and the properties only return them. A few properties derive values
 * on each call: date text, enum names and codes, the retention total and the entry's net value. If
 * any column read fails, the error is rethrown as a DataReaderException, so no half-filled object
 * is returned.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Csla;
using Csla.Core;
using Csla.Validation;
using Csla.Data;

namespace FinanceiroLibrary.LancamentosNfse
{
	/// <summary>
	/// Serializable lets CSLA copy the object through its data portal and clone it. ReadOnlyBase
	/// supplies the read-only behaviour, and equality is based on the value returned by GetIdValue.
	/// </summary>
	[Serializable()]
	public class LancamentoNfseViewChildInfo : ReadOnlyBase<LancamentoNfseViewChildInfo>
	{
		#region Attributes

		/// <summary>
		/// Row identity returned by GetIdValue and exposed by Id. Guid.Empty only until FetchObject
		/// succeeds.
		/// </summary>
		private Guid _id = Guid.Empty;
		private int _sequenciaLancamento;
		private Guid _lancamentoId = Guid.Empty;
		private Guid _unidadeOrganizacionalId = Guid.Empty;
		private Guid _nfseId = Guid.Empty;
		private Guid _rpsLoteId = Guid.Empty;
		private string _nfseNumero = string.Empty;
		private string _rpsSerie = string.Empty;
		private int _rpsNumero;
		private string _nfseNumeroAbreviado = string.Empty;
		private string _nfseCodigoVerificacao = string.Empty;
		/// <summary>
		/// SmartDate(true) sets EmptyIsMin. FetchObject passes this same flag back when it reads
		/// the column, so changing the initializer changes what a NULL column becomes: here, an
		/// empty date whose Date is DateTime.MinValue.
		/// </summary>
		private SmartDate _nfseDataEmissao = new SmartDate(true);
		private string _nfseSubstituida = string.Empty;
		private int _orgaoGeradorCodigoMunicipio;
		private string _orgaoGeradorUf = string.Empty;
		private SmartDate _competencia = new SmartDate(true);
		private string _outrasInformacoes = string.Empty;
		private decimal _aliquotaPis;
		private decimal _aliquotaIss;
		private decimal _aliquotaCofins;
		private decimal _aliquotaCsll;
		private decimal _aliquotaIr;
		private string _rpsIdTag = string.Empty;
		/// <summary>
		/// Byte fields are read with GetByte, so the source column must convert to a byte, or
		/// FetchObject throws and wraps the error.
		/// </summary>
		private byte _rpsTipo;
		private byte _rpsStatus;
		private SmartDate _rpsGeradoDataHora = new SmartDate(true);
		private SmartDate _rpsDataEmissao = new SmartDate(true);
		private SmartDate _dataVencimento = new SmartDate(true);
		private int _codigoNaturezaOperacao;
		private byte _codigoRegimeEspecialTributacao;
		private bool _optanteSimplesNacional;
		private string _rpsSubstituidoSerie = string.Empty;
		private bool _incentivadorCultural;
		private int _rpsSubstituidoNumero;
		private byte _rpsSubstituidoTipo;
		private decimal _valorServicos;
		private decimal _valorDeducoes;
		private decimal _valorPis;
		private decimal _valorCofins;
		private decimal _valorInss;
		private decimal _valorIr;
		private decimal _valorCsll;
		private bool _issRetido;
		private decimal _valorIss;
		private decimal _outrasRetencoes;
		private decimal _baseCalculo;
		private decimal _valorLiquidoNfse;
		private decimal _valorIssRetido;
		private decimal _descontoCondicionado;
		private decimal _descontoIncondicionado;
		private int _codigoCnae;
		private string _codigoTributacaoMunicipio = string.Empty;
		private string _codigoItemListaServico = string.Empty;
		private string _discriminacao = string.Empty;
		private int _servicoCodigoMunicipio;
		private string _servicoMunicipio = string.Empty;
		private string _servicoUf = string.Empty;
		private string _prestadorCnpj = string.Empty;
		private string _prestadorInscricaoMunicipal = string.Empty;
		private string _tomadorCpfCnpj = string.Empty;
		private string _tomadorInscricaoMunicipal = string.Empty;
		private string _tomadorRazaoSocial = string.Empty;
		private string _tomadorEndereco = string.Empty;
		private string _tomadorNumero = string.Empty;
		private string _tomadorComplemento = string.Empty;
		private string _tomadorBairro = string.Empty;
		private string _tomadorMunicipio = string.Empty;
		private string _tomadorUf = string.Empty;
		private int _tomadorCodigoMunicipio;
		private int _tomadorCep;
		private string _tomadorEmail = string.Empty;
		private string _tomadorTelefone = string.Empty;
		private string _intermediarioRazaoSocial = string.Empty;
		private string _intermediarioCpfCnpj = string.Empty;
		private string _intermediarioInscricaoMunicipal = string.Empty;
		private string _construcaoCivilCodigoObra = string.Empty;
		private string _construcaoCivilArt = string.Empty;
		private string _mensagemRetorno = string.Empty;
		/// <summary>
		/// Holds the enum parsed from the StatusRegistro text column, not the raw text.
		/// StatusRegistroString turns it back into a name.
		/// </summary>
		private FiscalLibrary.NotaFiscal.NfseStatusRegistro _statusRegistro;
		private bool _nfseImportada;
		private SmartDate _data = new SmartDate(true);
		private string _documentoNumero = string.Empty;
		private string _descricao = string.Empty;
		/// <summary>
		/// Gross entry amount. Together with _valorDescontos it feeds ValorLiquidoLancamento.
		/// _valor and _adicionalCobranca are loaded separately and are not part of that sum.
		/// </summary>
		private decimal _valorBruto;
		private decimal _valor;
		private decimal _adicionalCobranca;
		private Guid _contaControleId = Guid.Empty;
		/// <summary>
		/// Default used only before FetchObject runs. Every successful load overwrites it with the
		/// value parsed from the ContaTipo column.
		/// </summary>
		private FinanceiroLibrary.Contas.ContaTipoEnum _contaTipo = FinanceiroLibrary.Contas.ContaTipoEnum.Capital;
		private string _contaTipoDescricao = string.Empty;
		private string _contaNome = string.Empty;
		private string _statusRegistroString = string.Empty;
		/// <summary>
		/// Like _contaTipo, this default is replaced by the enum parsed in FetchObject. The code
		/// and description properties are looked up from whatever value ends up here.
		/// </summary>
		private FinanceiroLibrary.Lancamentos.LancamentoTipoEnum _lancamentoTipo = FinanceiroLibrary.Lancamentos.LancamentoTipoEnum.Debito;
		private string _numeroPedido = string.Empty;
		/// <summary>
		/// Discount total subtracted from _valorBruto in ValorLiquidoLancamento. It is separate
		/// from the invoice's conditional and unconditional discounts.
		/// </summary>
		private decimal _valorDescontos;

		#endregion

		#region Business Methods
		/// <summary>
		/// Marks Id as the primary key (true) and not database-generated (false) for designers and
		/// data-binding controls that read DataObjectField.
		/// </summary>
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}

		public int SequenciaLancamento
		{
			get { return _sequenciaLancamento; }
		}

		public Guid LancamentoId
		{
			get { return _lancamentoId; }
		}

		public Guid UnidadeOrganizacionalId
		{
			get { return _unidadeOrganizacionalId; }
		}

		public Guid NfseId
		{
			get { return _nfseId; }
		}

		public Guid RpsLoteId
		{
			get { return _rpsLoteId; }
		}

		public string NfseNumero
		{
			get { return _nfseNumero; }
		}

		public string RpsSerie
		{
			get { return _rpsSerie; }
		}

		public int RpsNumero
		{
			get { return _rpsNumero; }
		}

		public string NfseNumeroAbreviado
		{
			get { return _nfseNumeroAbreviado; }
		}

		public string NfseCodigoVerificacao
		{
			get { return _nfseCodigoVerificacao; }
		}

		public DateTime NfseDataEmissao
		{
			// Returns DateTime.MinValue when the column was NULL, because the field keeps
			// EmptyIsMin true.
			get { return _nfseDataEmissao.Date; }
		}

		public string NfseDataEmissaoString
		{
			// SmartDate.Text gives an empty string for an empty date, so grids show a blank
			// instead of the minimum date.
			get { return _nfseDataEmissao.Text; }
		}

		public string NfseSubstituida
		{
			get { return _nfseSubstituida; }
		}

		public int OrgaoGeradorCodigoMunicipio
		{
			get { return _orgaoGeradorCodigoMunicipio; }
		}

		public string OrgaoGeradorUf
		{
			get { return _orgaoGeradorUf; }
		}

		public DateTime Competencia
		{
			get { return _competencia.Date; }
		}

		public string CompetenciaString
		{
			get { return _competencia.Text; }
		}

		public string OutrasInformacoes
		{
			get { return _outrasInformacoes; }
		}

		public decimal AliquotaPis
		{
			get { return _aliquotaPis; }
		}

		public decimal AliquotaIss
		{
			get { return _aliquotaIss; }
		}

		public decimal AliquotaCofins
		{
			get { return _aliquotaCofins; }
		}

		public decimal AliquotaCsll
		{
			get { return _aliquotaCsll; }
		}

		public decimal AliquotaIr
		{
			get { return _aliquotaIr; }
		}

		public string RpsIdTag
		{
			get { return _rpsIdTag; }
		}

		public byte RpsTipo
		{
			get { return _rpsTipo; }
		}

		public byte RpsStatus
		{
			get { return _rpsStatus; }
		}

		public DateTime RpsGeradoDataHora
		{
			get { return _rpsGeradoDataHora.Date; }
		}

		public string RpsGeradoDataHoraString
		{
			// Unlike the other date-text properties, this one includes the time. It uses a fixed
			// day/month/year, 24-hour hours:minutes:seconds format, and returns an empty string
			// when the date is empty, so a NULL column never prints the minimum date.
			get { return (_rpsGeradoDataHora.IsEmpty ? string.Empty : _rpsGeradoDataHora.ToString("dd/MM/yyyy HH:mm:ss")); }
		}

		public DateTime RpsDataEmissao
		{
			get { return _rpsDataEmissao.Date; }
		}

		public string RpsDataEmissaoString
		{
			get { return _rpsDataEmissao.Text; }
		}

        /// <summary>
        /// Data de Vencimento contida na NFS-e.
        /// </summary>
        public DateTime DataVencimento
        {
            get { return _dataVencimento.Date; }
        }

        /// <summary>
        /// Data de Vencimento contida na NFS-e, em formato de texto.
        /// </summary>
        public string DataVencimentoString
        {
            get { return _dataVencimento.Text; }
        }

		public int CodigoNaturezaOperacao
		{
			get { return _codigoNaturezaOperacao; }
		}

		public byte CodigoRegimeEspecialTributacao
		{
			get { return _codigoRegimeEspecialTributacao; }
		}

		public bool OptanteSimplesNacional
		{
			get { return _optanteSimplesNacional; }
		}

		public string RpsSubstituidoSerie
		{
			get { return _rpsSubstituidoSerie; }
		}

		public bool IncentivadorCultural
		{
			get { return _incentivadorCultural; }
		}

		public int RpsSubstituidoNumero
		{
			get { return _rpsSubstituidoNumero; }
		}

		public byte RpsSubstituidoTipo
		{
			get { return _rpsSubstituidoTipo; }
		}

		public decimal ValorServicos
		{
			get { return _valorServicos; }
		}

		public decimal ValorDeducoes
		{
			get { return _valorDeducoes; }
		}

		public decimal ValorPis
		{
			get { return _valorPis; }
		}

		public decimal ValorCofins
		{
			get { return _valorCofins; }
		}

		public decimal ValorInss
		{
			get { return _valorInss; }
		}

		public decimal ValorIr
		{
			get { return _valorIr; }
		}

		public decimal ValorCsll
		{
			get { return _valorCsll; }
		}

		public bool IssRetido
		{
			get { return _issRetido; }
		}

		public decimal ValorIss
		{
			get { return _valorIss; }
		}

		public decimal OutrasRetencoes
		{
			get { return _outrasRetencoes; }
		}

		public decimal BaseCalculo
		{
			get { return _baseCalculo; }
		}

		public decimal ValorLiquidoNfse
		{
			get { return _valorLiquidoNfse; }
		}

		public decimal ValorIssRetido
		{
			get { return _valorIssRetido; }
		}

		public decimal DescontoCondicionado
		{
			get { return _descontoCondicionado; }
		}

		public decimal DescontoIncondicionado
		{
			get { return _descontoIncondicionado; }
		}

		public int CodigoCnae
		{
			get { return _codigoCnae; }
		}

		public string CodigoTributacaoMunicipio
		{
			get { return _codigoTributacaoMunicipio; }
		}

		public string CodigoItemListaServico
		{
			get { return _codigoItemListaServico; }
		}

		public string Discriminacao
		{
			get { return _discriminacao; }
		}

		public int ServicoCodigoMunicipio
		{
			get { return _servicoCodigoMunicipio; }
		}

		public string ServicoMunicipio
		{
			get { return _servicoMunicipio; }
		}

		public string ServicoUf
		{
			get { return _servicoUf; }
		}

		public string PrestadorCnpj
		{
			get { return _prestadorCnpj; }
		}

		public string PrestadorInscricaoMunicipal
		{
			get { return _prestadorInscricaoMunicipal; }
		}

		public string TomadorCpfCnpj
		{
			get { return _tomadorCpfCnpj; }
		}

		public string TomadorInscricaoMunicipal
		{
			get { return _tomadorInscricaoMunicipal; }
		}

		public string TomadorRazaoSocial
		{
			get { return _tomadorRazaoSocial; }
		}

		public string TomadorEndereco
		{
			get { return _tomadorEndereco; }
		}

		public string TomadorNumero
		{
			get { return _tomadorNumero; }
		}

		public string TomadorComplemento
		{
			get { return _tomadorComplemento; }
		}

		public string TomadorBairro
		{
			get { return _tomadorBairro; }
		}

		public string TomadorMunicipio
		{
			get { return _tomadorMunicipio; }
		}

		public string TomadorUf
		{
			get { return _tomadorUf; }
		}

		public int TomadorCodigoMunicipio
		{
			get { return _tomadorCodigoMunicipio; }
		}

		public int TomadorCep
		{
			get { return _tomadorCep; }
		}

		public string TomadorEmail
		{
			get { return _tomadorEmail; }
		}

		public string TomadorTelefone
		{
			get { return _tomadorTelefone; }
		}

		public string IntermediarioRazaoSocial
		{
			get { return _intermediarioRazaoSocial; }
		}

		public string IntermediarioCpfCnpj
		{
			get { return _intermediarioCpfCnpj; }
		}

		public string IntermediarioInscricaoMunicipal
		{
			get { return _intermediarioInscricaoMunicipal; }
		}

		public string ConstrucaoCivilCodigoObra
		{
			get { return _construcaoCivilCodigoObra; }
		}

		public string ConstrucaoCivilArt
		{
			get { return _construcaoCivilArt; }
		}

		public string MensagemRetorno
		{
			get { return _mensagemRetorno; }
		}

		public FiscalLibrary.NotaFiscal.NfseStatusRegistro StatusRegistro
		{
			get { return _statusRegistro; }
		}

		public string StatusRegistroString
		{
			// Looks up the display name from the enum on every call rather than storing text, so
			// it always matches StatusRegistro.
			get { return FiscalLibrary.NotaFiscal.NfseStatusRegistroListValue.GetName(_statusRegistro); }
		}

		public bool NfseImportada
		{
			get { return _nfseImportada; }
		}

		public DateTime Data
		{
			get { return _data.Date; }
		}

		public string DataString
		{
			get { return _data.Text; }
		}

		public string DocumentoNumero
		{
			get { return _documentoNumero; }
		}

		public string Descricao
		{
			get { return _descricao; }
		}

		public decimal ValorBruto
		{
			get { return _valorBruto; }
		}

		public decimal Valor
		{
			get { return _valor; }
		}

		public decimal AdicionalCobranca
		{
			get { return _adicionalCobranca; }
		}

		public Guid ContaControleId
		{
			get { return _contaControleId; }
		}

		public FinanceiroLibrary.Contas.ContaTipoEnum ContaTipo
		{
			get { return _contaTipo; }
		}

		public string ContaNome
		{
			get { return _contaNome; }
		}

		public string ContaTipoDescricao
		{
			get { return _contaTipoDescricao; }
		}

		public FinanceiroLibrary.Lancamentos.LancamentoTipoEnum LancamentoTipo
		{
			get { return _lancamentoTipo; }
		}

		public string LancamentoTipoCodigo
		{
			// Maps the entry-type enum to its code on each call. The value depends on the enum
			// parsed in FetchObject, not on the raw column text.
			get { return FinanceiroLibrary.Lancamentos.LancamentoTipoListValue.GetCodigo(_lancamentoTipo); }
		}

		public string LancamentoTipoDescricao
		{
			// Same lookup as LancamentoTipoCodigo but returns the descriptive text for the entry
			// type.
			get { return FinanceiroLibrary.Lancamentos.LancamentoTipoListValue.GetValor(_lancamentoTipo); }
		}

		public string NumeroPedido
		{
			get { return _numeroPedido; }
		}

		public decimal ValorRetencoes
		{
			// Treats the gap between the service value and the invoice's net value as the total
			// withheld. Example: ValorServicos 1000.00 and ValorLiquidoNfse 935.00 give 65.00. The
			// result is negative if the stored net value is larger than the service value.
			get { return (_valorServicos - _valorLiquidoNfse); }
		}

		public decimal ValorDescontos
		{
			get { return _valorDescontos; }
		}

		public decimal ValorLiquidoLancamento
		{
			// Net value of the entry, not of the invoice: gross minus discounts. Example:
			// ValorBruto 500.00 and ValorDescontos 20.00 give 480.00. Valor and AdicionalCobranca
			// play no part in it.
			get { return (_valorBruto - _valorDescontos); }
		}

		#endregion

		#region Factory Methods

		/// <summary>
		/// CSLA calls this to get the identity used for Equals and GetHashCode, so two instances
		/// loaded from rows with the same Id compare equal.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}

		/// <summary>
		/// Internal factory used by the owning list code. The caller must already have moved the
		/// reader onto a row. This method reads only the current row and does not advance the
		/// reader.
		/// </summary>
		internal static LancamentoNfseViewChildInfo Get(SafeDataReader dr)
		{
			return new LancamentoNfseViewChildInfo(dr);
		}

		/// <summary>
		/// Private, so instances can only come from Get with a positioned reader. The constructor
		/// does all loading itself.
		/// </summary>
		private LancamentoNfseViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}

		/// <summary>
		/// Scalar fields are loaded first, then FetchChildren runs. Any child loading added there
		/// can rely on the fields from FetchObject already being set.
		/// </summary>
		private void Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}

		/// <summary>
		/// SafeDataReader turns DBNull into default values (empty string, zero, Guid.Empty, false),
		/// so NULL columns do not throw. A column name missing from the result set, or a type that
		/// cannot convert, does throw and lands in the catch below.
		/// </summary>
		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				_id = dr.GetGuid("Id");
				_sequenciaLancamento = dr.GetInt32("SequenciaLancamento");
				_lancamentoId = dr.GetGuid("LancamentoId");
				_unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
				_nfseId = dr.GetGuid("NfseId");
				_rpsLoteId = dr.GetGuid("RpsLoteId");
				_nfseNumero = dr.GetString("NfseNumero");
				_rpsSerie = dr.GetString("RpsSerie");
				_rpsNumero = dr.GetInt32("RpsNumero");
				_nfseNumeroAbreviado = dr.GetString("NfseNumeroAbreviado");
				_nfseCodigoVerificacao = dr.GetString("NfseCodigoVerificacao");
				// Reads the date with the field's own EmptyIsMin flag and marks it as local time.
				// A NULL column becomes an empty SmartDate rather than an error.
				_nfseDataEmissao = dr.GetSmartDate("NfseDataEmissao", _nfseDataEmissao.EmptyIsMin, DateTimeKind.Local);
				_nfseSubstituida = dr.GetString("NfseSubstituida");
				_orgaoGeradorCodigoMunicipio = dr.GetInt32("OrgaoGeradorCodigoMunicipio");
				_orgaoGeradorUf = dr.GetString("OrgaoGeradorUf");
				_competencia = dr.GetSmartDate("Competencia", _competencia.EmptyIsMin, DateTimeKind.Local);
				_outrasInformacoes = dr.GetString("OutrasInformacoes");
				_aliquotaPis = dr.GetDecimal("AliquotaPis");
				_aliquotaIss = dr.GetDecimal("AliquotaIss");
				_aliquotaCofins = dr.GetDecimal("AliquotaCofins");
				_aliquotaCsll = dr.GetDecimal("AliquotaCsll");
				_aliquotaIr = dr.GetDecimal("AliquotaIr");
				_rpsIdTag = dr.GetString("RpsIdTag");
				_rpsTipo = dr.GetByte("RpsTipo");
				_rpsStatus = dr.GetByte("RpsStatus");
				_rpsGeradoDataHora = dr.GetSmartDate("RpsGeradoDataHora", _rpsGeradoDataHora.EmptyIsMin, DateTimeKind.Local);
				_rpsDataEmissao = dr.GetSmartDate("RpsDataEmissao", _rpsDataEmissao.EmptyIsMin, DateTimeKind.Local);
				_dataVencimento = dr.GetSmartDate("DataVencimento", _dataVencimento.EmptyIsMin, DateTimeKind.Local);
				_codigoNaturezaOperacao = dr.GetInt32("CodigoNaturezaOperacao");
				_codigoRegimeEspecialTributacao = dr.GetByte("CodigoRegimeEspecialTributacao");
				_optanteSimplesNacional = dr.GetBoolean("OptanteSimplesNacional");
				_rpsSubstituidoSerie = dr.GetString("RpsSubstituidoSerie");
				_incentivadorCultural = dr.GetBoolean("IncentivadorCultural");
				_rpsSubstituidoNumero = dr.GetInt32("RpsSubstituidoNumero");
				_rpsSubstituidoTipo = dr.GetByte("RpsSubstituidoTipo");
				_valorServicos = dr.GetDecimal("ValorServicos");
				_valorDeducoes = dr.GetDecimal("ValorDeducoes");
				_valorPis = dr.GetDecimal("ValorPis");
				_valorCofins = dr.GetDecimal("ValorCofins");
				_valorInss = dr.GetDecimal("ValorInss");
				_valorIr = dr.GetDecimal("ValorIr");
				_valorCsll = dr.GetDecimal("ValorCsll");
				_issRetido = dr.GetBoolean("IssRetido");
				_valorIss = dr.GetDecimal("ValorIss");
				_outrasRetencoes = dr.GetDecimal("OutrasRetencoes");
				_baseCalculo = dr.GetDecimal("BaseCalculo");
				_valorLiquidoNfse = dr.GetDecimal("ValorLiquidoNfse");
				_valorIssRetido = dr.GetDecimal("ValorIssRetido");
				_descontoCondicionado = dr.GetDecimal("DescontoCondicionado");
				_descontoIncondicionado = dr.GetDecimal("DescontoIncondicionado");
				_codigoCnae = dr.GetInt32("CodigoCnae");
				_codigoTributacaoMunicipio = dr.GetString("CodigoTributacaoMunicipio");
				_codigoItemListaServico = dr.GetString("CodigoItemListaServico");
				_discriminacao = dr.GetString("Discriminacao");
				_servicoCodigoMunicipio = dr.GetInt32("ServicoCodigoMunicipio");
				_servicoMunicipio = dr.GetString("ServicoMunicipio");
				_servicoUf = dr.GetString("ServicoUf");
				_prestadorCnpj = dr.GetString("PrestadorCnpj");
				_prestadorInscricaoMunicipal = dr.GetString("PrestadorInscricaoMunicipal");
				_tomadorCpfCnpj = dr.GetString("TomadorCpfCnpj");
				_tomadorInscricaoMunicipal = dr.GetString("TomadorInscricaoMunicipal");
				_tomadorRazaoSocial = dr.GetString("TomadorRazaoSocial");
				_tomadorEndereco = dr.GetString("TomadorEndereco");
				_tomadorNumero = dr.GetString("TomadorNumero");
				_tomadorComplemento = dr.GetString("TomadorComplemento");
				_tomadorBairro = dr.GetString("TomadorBairro");
				_tomadorMunicipio = dr.GetString("TomadorMunicipio");
				_tomadorUf = dr.GetString("TomadorUf");
				_tomadorCodigoMunicipio = dr.GetInt32("TomadorCodigoMunicipio");
				_tomadorCep = dr.GetInt32("TomadorCep");
				_tomadorEmail = dr.GetString("TomadorEmail");
				_tomadorTelefone = dr.GetString("TomadorTelefone");
				_intermediarioRazaoSocial = dr.GetString("IntermediarioRazaoSocial");
				_intermediarioCpfCnpj = dr.GetString("IntermediarioCpfCnpj");
				_intermediarioInscricaoMunicipal = dr.GetString("IntermediarioInscricaoMunicipal");
				_construcaoCivilCodigoObra = dr.GetString("ConstrucaoCivilCodigoObra");
				_construcaoCivilArt = dr.GetString("ConstrucaoCivilArt");
				_mensagemRetorno = dr.GetString("MensagemRetorno");
				// The status arrives as text and is converted to the enum through GetTipo. The
				// result for unexpected text depends entirely on that lookup.
				_statusRegistro = FiscalLibrary.NotaFiscal.NfseStatusRegistroListValue.GetTipo(dr.GetString("StatusRegistro"));
				_nfseImportada = dr.GetBoolean("NfseImportada");
				_data = dr.GetSmartDate("Data", _data.EmptyIsMin, DateTimeKind.Local);
				_documentoNumero = dr.GetString("DocumentoNumero");
				_descricao = dr.GetString("Descricao");
				_valorBruto = dr.GetDecimal("ValorBruto");
				_valor = dr.GetDecimal("Valor");
				_adicionalCobranca = dr.GetDecimal("AdicionalCobranca");
				_contaControleId = dr.GetGuid("ContaControleId");
				// The account type is parsed from text first. The next line needs the parsed enum
				// to fill the description, so these two lines must stay in this order.
				_contaTipo = FinanceiroLibrary.Contas.ContaTipoListValue.GetEnum(dr.GetString("ContaTipo"));
				// The description is derived from the enum, not read from a column. It stays
				// consistent with ContaTipo even if the database text differs in case or form, as
				// long as GetEnum accepts it.
				_contaTipoDescricao = FinanceiroLibrary.Contas.ContaTipoListValue.GetValor(_contaTipo);
				_contaNome = dr.GetString("ContaNome");
				// Parses the entry-type text into the enum that LancamentoTipoCodigo and
				// LancamentoTipoDescricao later look up.
				_lancamentoTipo = FinanceiroLibrary.Lancamentos.LancamentoTipoListValue.GetEnum(dr.GetString("LancamentoTipo"));
				_numeroPedido = dr.GetString("NumeroPedido");
				_valorDescontos = dr.GetDecimal("ValorDescontos");
			}
			catch (Exception ex)
			{
				// Any failure while reading the row is rethrown as DataReaderException, with the
				// original exception passed to it. Because this happens inside the constructor,
				// Get returns no object for that row.
				throw new DataReaderException(ex);
			}
		}

		/// <summary>
		/// Reads nothing. The object has no child collections, so loading ends once FetchObject has
		/// filled the fields.
		/// </summary>
		private void FetchChildren(SafeDataReader dr)
		{
		}

		#endregion
	}
}
