/*
 * Holds a read-only snapshot of one account row, copied column by column from a SafeDataReader and
 * then exposed through get-only properties. The only way to build one is the internal Get factory,
 * which calls the private constructor, which runs Fetch and so FetchObject, so the reader must
 * already be positioned on a row. Every field is filled once during that fetch and never changes
 * afterwards. A few properties are derived rather than stored: the formatted branch and account
 * numbers, the nullable opening date, and the account type code and label.
 */
using System;
using System.ComponentModel;
using OtimizaCsla;
using OtimizaCoreSF;
using CoreLibrary;
using Csla;
using Csla.Data;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace FinanceiroLibrary.Contas
{
	/// <summary>
	/// CSLA serializes business objects when it moves or clones them through the data portal, so
	/// the base class needs this attribute.
	/// </summary>
	[Serializable()]
	public class ContaViewChildInfo : ReadOnlyBase<ContaViewChildInfo>
	{
    #region " Atributos "
    /// <summary>
    /// NotUndoable keeps each field out of CSLA's undo snapshots, and FetchObject is the only code
    /// that assigns the fields. The string and Guid initializers supply empty values until that
    /// fetch runs.
    /// </summary>
    [NotUndoable]
		private Guid _id = Guid.Empty;
		/// <summary>
		/// Constructed with emptyIsMin true, so an empty date compares as DateTime.MinValue.
		/// FetchObject passes this same flag back when it reads the column, so a null database
		/// value keeps that behaviour.
		/// </summary>
		[NotUndoable]
		private SmartDate _aberturaData = new SmartDate(true);
		[NotUndoable]
		private ContaTipoEnum _contaTipo;
		[NotUndoable]
		private string _contaNome = string.Empty;
    [NotUndoable] 
    private Int32 _bancoCodigo;
    [NotUndoable]
	private string _bancoNome = string.Empty;
    [NotUndoable] 
    private String _agencia = string.Empty;
    [NotUndoable] 
    private String _agenciaDV = string.Empty;
    [NotUndoable] 
    private String _contaNumero = string.Empty;
    [NotUndoable] 
    private String _contaDV = string.Empty;
    [NotUndoable] 
    private String _carteira = string.Empty;
    [NotUndoable] 
    private String _codigoCedente = string.Empty;
    /// <summary>
    /// Both fields are read with GetInt64, so the database columns must hold 64-bit integers. A
    /// narrower column type would throw inside FetchObject and surface as DataReaderException.
    /// </summary>
    [NotUndoable] 
    private Int64 _inicioNossoNumero;
    [NotUndoable] 
    private Int64 _fimNossoNumero;
    [NotUndoable] 
    private String _especie = string.Empty;
    [NotUndoable] 
    private String _moeda = string.Empty;
    [NotUndoable] 
    private Int32 _diasLimiteDesconto;
    [NotUndoable] 
    private Int32 _diasVencimento;
    [NotUndoable] 
    private Int32 _diasBaixaDevolucao;
    [NotUndoable] 
    private Int32 _diasProtesto;
    [NotUndoable] 
    private Decimal _percentualDesconto;
    [NotUndoable] 
    private Decimal _percentualMultaAtraso;
    [NotUndoable] 
    private Decimal _percentualJurosDiaAtraso;
    [NotUndoable] 
    private String _instrucaoCobranca1 = string.Empty;
    [NotUndoable] 
    private String _instrucaoCobranca2 = string.Empty;
    [NotUndoable] 
    private String _instrucaoCobranca3 = string.Empty;
    [NotUndoable] 
    private String _instrucoesCaixa = string.Empty;
    [NotUndoable] 
    private String _agenciaEndereco = string.Empty;
    [NotUndoable] 
    private String _agenciaCEP = string.Empty;
    [NotUndoable] 
    private String _agenciaBairro = string.Empty;
    [NotUndoable] 
    private String _agenciaMunicipio = string.Empty;
    [NotUndoable] 
    private String _agenciaUF = string.Empty;
    [NotUndoable] 
    private String _agenciaGerente = string.Empty;
    [NotUndoable] 
    private String _agenciaTelefone = string.Empty;
    [NotUndoable] 
    private String _agenciaFax = string.Empty;
    [NotUndoable] 
    private String _agenciaObservacao = string.Empty;
    [NotUndoable] 
    private Decimal _chequeEspecialLimite;
    [NotUndoable] 
    private Decimal _chequeEspecialJuros;
    [NotUndoable] 
    private Decimal _descontoLimite;
    [NotUndoable] 
    private Boolean _ativo;
    [NotUndoable] 
    private String _observacoes = string.Empty;
    [NotUndoable] 
    private String _mensagemReciboSacado = string.Empty;
    [NotUndoable] 
    private String _pastaArquivoRemessa = string.Empty;
    [NotUndoable] 
    private String _pastaArquivoRetorno = string.Empty;
    [NotUndoable] 
    private Int32 _ordem;
    /// <summary>
    /// Guid columns such as ParentId come through SafeDataReader, which yields Guid.Empty for a
    /// database null. A row without a parent value therefore ends up with Guid.Empty here rather
    /// than null.
    /// </summary>
    [NotUndoable]
		private Guid _parentId = Guid.Empty;
    [NotUndoable] 
    private Int32 _nivel;
    [NotUndoable] 
    private Decimal _saldo;
    [NotUndoable] 
    private Int32 _cnab;
    [NotUndoable]
		private Guid _unidadeOrganizacionalId = Guid.Empty;
    [NotUndoable] 
    private String _codigoConvenio = string.Empty;
    [NotUndoable] 
		private string _unidadeOrganizacionalNome = string.Empty;
    [NotUndoable]
    private Guid _grupoGerencialId = Guid.Empty;
    [NotUndoable]
    private Boolean _lancarTarifaAutomaticamente;
    [NotUndoable]
    private Boolean _emiteBoleto;
    [NotUndoable]
    private Boolean _emiteCheque;
    [NotUndoable]
    private String _descricaoPadraoTarifa = string.Empty;
    [NotUndoable]
    private Boolean _copiarDescricaoRPS;
    [NotUndoable]
    private Boolean _aceite;
    [NotUndoable]
    private Guid _contaPagamentoEstornoId = Guid.Empty;
    [NotUndoable]
    private Boolean _gerarBoletoAutomaticamente;
    [NotUndoable]
    private String _posto = string.Empty;
    [NotUndoable]
    private Boolean _copiarNrNfseParaNrDocumento;
    [NotUndoable]
    private Boolean _enviarProtesto;
    #endregion

    #region Properties

    /// <summary>
    /// DataObjectField(true, false) marks Id for data-binding designers as the primary key and not
    /// an identity column. It is also the value that GetIdValue returns.
    /// </summary>
    [System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}
		
		/// <summary>
		/// Returns the underlying DateTime even when no date was stored. Because emptyIsMin is set,
		/// an empty date yields DateTime.MinValue, so use AberturaDataString to tell an empty date
		/// apart.
		/// </summary>
		public DateTime AberturaData
		{
			get { return _aberturaData.Date; }
		}
		
		/// <summary>
		/// Despite its name, this returns a nullable DateTime. It is null when the SmartDate text
		/// is empty, which is how an empty SmartDate renders, and otherwise the same value as
		/// AberturaData.
		/// </summary>
		public DateTime? AberturaDataString
		{
			get
			{
				if (string.IsNullOrEmpty(_aberturaData.Text))
				{
					return null;
				}
				else
				{
					return _aberturaData.Date;
				}
			}
		}
		
		public ContaTipoEnum ContaTipo
		{
			get { return _contaTipo; }
		}
    
		public string ContaNome
		{
			get { return _contaNome; }
		}
    
		public Int32 BancoCodigo
		{
			get { return _bancoCodigo; }
		}
		
		public string BancoNome
		{
			get { return _bancoNome; }
		}
    
		public String Agencia
		{
			get { return _agencia; }
		}
		
    public String AgenciaDV
    {
      get { return _agenciaDV; }
    }
  
    /// <summary>
    /// Joins branch and check digit with a hyphen, adding each part only when it is non-empty.
    /// Example: Agencia "1234" with AgenciaDV "5" gives "1234-5"; "1234" alone gives "1234"; "5"
    /// alone gives "-5"; both empty give an empty string.
    /// </summary>
    public string AgenciaCompleta
    {
      get
      {
        string agenciaCompleta = string.Empty;
        if (_agencia != string.Empty)
          agenciaCompleta += _agencia;

        if (_agenciaDV != string.Empty)
          agenciaCompleta += "-" + _agenciaDV;

        return agenciaCompleta;
      }

    }


    public String ContaNumero
    {
      get { return _contaNumero; }
    }

    public String ContaDV
    {
      get { return _contaDV; }
    }

    /// <summary>
    /// Same rule as AgenciaCompleta. ContaNumero "98765" with ContaDV "0" gives "98765-0", and an
    /// empty number with a digit still yields a leading hyphen.
    /// </summary>
    public string ContaCompleta
    {
      get
      {
        string contaCompleta = string.Empty;
        if (_contaNumero != string.Empty)
          contaCompleta += _contaNumero;

        if (_contaDV != string.Empty)
          contaCompleta += "-" + _contaDV;

        return contaCompleta;
      }

    }

    public String Carteira
    {
      get { return _carteira; }
    }

    public String CodigoCedente
    {
      get { return _codigoCedente; }
    }

    public Int64 InicioNossoNumero
    {
      get { return _inicioNossoNumero; }
    }

    public Int64 FimNossoNumero
    {
      get { return _fimNossoNumero; }
    }

    public String Especie
    {
      get { return _especie; }
    }

    public String Moeda
    {
      get { return _moeda; }
    }

    public Int32 DiasLimiteDesconto
    {
      get { return _diasLimiteDesconto; }
    }

    public Int32 DiasVencimento
    {
      get { return _diasVencimento; }
    }

    public Int32 DiasBaixaDevolucao
    {
      get { return _diasBaixaDevolucao; }
    }

    public Int32 DiasProtesto
    {
      get { return _diasProtesto; }
    }

    public Decimal PercentualDesconto
    {
      get { return _percentualDesconto; }
    }

    public Decimal PercentualMultaAtraso
    {
      get { return _percentualMultaAtraso; }
    }

    public Decimal PercentualJurosDiaAtraso
    {
      get { return _percentualJurosDiaAtraso; }
    }

    public String InstrucaoCobranca1
    {
      get { return _instrucaoCobranca1; }
    }

    public String InstrucaoCobranca2
    {
      get { return _instrucaoCobranca2; }
    }

    public String InstrucaoCobranca3
    {
      get { return _instrucaoCobranca3; }
    }

    public String InstrucoesCaixa
    {
      get { return _instrucoesCaixa; }
    }

    public String AgenciaEndereco
    {
      get { return _agenciaEndereco; }
    }

    public String AgenciaCEP
    {
      get { return _agenciaCEP; }
    }

    public String AgenciaBairro
    {
      get { return _agenciaBairro; }
    }

    public String AgenciaMunicipio
    {
      get { return _agenciaMunicipio; }
    }

    public String AgenciaUF
    {
      get { return _agenciaUF; }
    }

    public String AgenciaGerente
    {
      get { return _agenciaGerente; }
    }

    public String AgenciaTelefone
    {
      get { return _agenciaTelefone; }
    }

    public String AgenciaFax
    {
      get { return _agenciaFax; }
    }

    public String AgenciaObservacao
    {
      get { return _agenciaObservacao; }
    }

    public Decimal ChequeEspecialLimite
    {
      get { return _chequeEspecialLimite; }
    }

    public Decimal ChequeEspecialJuros
    {
      get { return _chequeEspecialJuros; }
    }

    public Decimal DescontoLimite
    {
      get { return _descontoLimite; }
    }

    public Boolean Ativo
    {
      get { return _ativo; }
    }
    
		public string Observacoes
    {
      get { return _observacoes; }
    }
		
		public string MensagemReciboSacado
    {
      get { return _mensagemReciboSacado; }
    }
    
		public string PastaArquivoRemessa
    {
      get { return _pastaArquivoRemessa; }
    }
    
		public string PastaArquivoRetorno
    {
      get { return _pastaArquivoRetorno; }
    }
    
		public Int32 Ordem
    {
      get { return _ordem; }
    }
		
    public Guid ParentId
		{
			get { return _parentId; }
		}
		
    public Int32 Nivel
    {
      get { return _nivel; }
    }

    /// <summary>
    /// Returned exactly as read from the row; this class computes no balance.
    /// </summary>
    public Decimal Saldo
    {
      get { return _saldo; }
    }

    public Int32 Cnab
    {
      get { return _cnab; }
    }
		
    public Guid UnidadeOrganizacionalId
		{
			get { return _unidadeOrganizacionalId; }
		}
		
    public string CodigoConvenio
    {
      get { return _codigoConvenio; }
    }

    /// <summary>
    /// Computed from the enum through ContaTipoListValue on every read rather than stored.
    /// FetchObject built that enum from the ContaTipo text column with ContaTipoListValue.GetEnum.
    /// </summary>
    public string ContaTipoCodigo
    {
      get { return ContaTipoListValue.GetCodigo(_contaTipo); }
    }

		public string ContaTipoValor
    {
      get { return ContaTipoListValue.GetValor(_contaTipo); }
    }
		
		public string UnidadeOrganizacionalNome
    {
      get { return _unidadeOrganizacionalNome; }
    }

    public Guid GrupoGerencialId
    {
      get { return _grupoGerencialId; }
    }

    public Boolean LancarTarifaAutomaticamente
    {
      get { return _lancarTarifaAutomaticamente; }
    }

    public Boolean EmiteBoleto
    {
      get { return _emiteBoleto; }
    }

    public Boolean EmiteCheque
    {
      get { return _emiteCheque; }
    }

    public String DescricaoPadraoTarifa
    {
      get { return _descricaoPadraoTarifa; }
    }

    public Boolean CopiarDescricaoRPS
    {
      get { return _copiarDescricaoRPS; }
    }

    public Boolean Aceite
    {
      get { return _aceite; }
    }

    public Guid ContaPagamentoEstornoId
    {
      get { return _contaPagamentoEstornoId; }
    }

    public Boolean GerarBoletoAutomaticamente
    {
      get { return _gerarBoletoAutomaticamente; }
    }

    public String Posto
    {
      get { return _posto; }
    }

    public Boolean CopiarNrNfseParaNrDocumento
    {
      get { return _copiarNrNfseParaNrDocumento; }
    }

    public Boolean EnviarProtesto
    {
      get { return _enviarProtesto; }
    }
    #endregion
    #region " Get //"
    /// <summary>
    /// Builds one object from the reader's current row without calling Read. The caller advances
    /// the reader and calls this once per row.
    /// </summary>
    internal static ContaViewChildInfo Get(SafeDataReader dr)
		{
			return new ContaViewChildInfo(dr);
		}
		#endregion
		
	#region System.Object overrides

    /// <summary>
    /// CSLA uses this value as the object's identity, so two instances with the same Id are treated
    /// as the same object.
    /// </summary>
    protected override object GetIdValue()
    {
      return _id;
    }
		#endregion
		
    #region Data Access
    /// <summary>
    /// Private, so instances come only from Get and are always filled from a reader.
    /// </summary>
    private ContaViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}
		
    /// <summary>
    /// Copies the scalar columns first; FetchChildren then runs with the same reader.
    /// </summary>
    private void Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}
		
		/// <summary>
		/// Reads columns by name, so every listed column must exist in the result set or the lookup
		/// throws. SafeDataReader turns database nulls into empty strings, zero, false or
		/// Guid.Empty, which is why no field ends up null.
		/// </summary>
		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				_id = dr.GetGuid("Id");
				_unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
				// DateTimeKind.Local stamps the read date as local time. Reusing
				// _aberturaData.EmptyIsMin carries the true flag from the field initializer into
				// the new SmartDate.
				_aberturaData = dr.GetSmartDate("AberturaData", _aberturaData.EmptyIsMin, DateTimeKind.Local);
				// The column arrives as text and is converted to ContaTipoEnum here;
				// ContaTipoCodigo and ContaTipoValor convert it back for display.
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
        _mensagemReciboSacado = dr.GetString("MensagemReciboSacado");
        _pastaArquivoRemessa = dr.GetString("PastaArquivoRemessa");
        _pastaArquivoRetorno = dr.GetString("PastaArquivoRetorno");
        _ordem = dr.GetInt32("Ordem");
				_parentId = dr.GetGuid("ParentId");
        _nivel = dr.GetInt32("Nivel");
        _saldo = dr.GetDecimal("Saldo");
        _cnab = dr.GetInt32("Cnab");
        _codigoConvenio = dr.GetString("CodigoConvenio");
        _unidadeOrganizacionalNome = dr.GetString("UnidadeOrganizacionalNome");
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
      }
			catch (Exception ex)
			{
				// Wraps the original exception as the inner cause, so callers see one exception
				// type for every read failure.
				throw new DataReaderException(ex);
			}
		}
		
		private void FetchChildren(SafeDataReader dr)
		{
		}
		#endregion
	}

}
