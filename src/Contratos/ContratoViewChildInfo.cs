/*
 * Builds a read-only view of one contract from a Csla SafeDataReader row. The row carries the
 * contract's own columns plus joined contact, billing-contact, cost-centre, organizational-unit
 * and account-plan columns. Objects are created only through Get, which runs the private
 * constructor, then Fetch, then FetchObject; FetchObject copies each column into a private field.
 * No member writes to those fields afterwards, so properties either return a field or derive a
 * value from it. The derived members format phone numbers, turn empty dates into null, look up the
 * apuração text, and pass the billing-date calculation to Contrato.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Csla;
using FinanceiroLibrary;
using FinanceiroLibrary.Contratos;

namespace FinanceiroLibrary.Contratos
{
	/// <summary>
	/// Exibe detalhes de um Contrato em somente leitura.
	/// </summary>
	[Serializable()]
	public class ContratoViewChildInfo : ReadOnlyBase<ContratoViewChildInfo>
    {
		#region Atributos

		/// <summary>
		/// Every field starts as Guid.Empty, string.Empty or zero, and FetchObject overwrites each
		/// one. A read that throws never yields an instance, so these defaults are never seen by
		/// callers.
		/// </summary>
		private Guid _id = Guid.Empty;
		private Guid _unidadeOrganizacionalId = Guid.Empty;
		private string _numero = string.Empty;
		private string _resumo = string.Empty;
		private string _descricao = string.Empty;
		private Guid _contatoId = Guid.Empty;
		private string _tipoApuracao = string.Empty;
		private int _prazoPagamento;
		private string _faturamentoDatasPreferenciais = string.Empty;
		private decimal _valor;
		private Guid _centroCustoId = Guid.Empty;
		private int _codigoNaturezaOperacao;
		private int _municipioCodigoIBGE;
		private string _municipioServico = string.Empty;
		private string _ufServico = string.Empty;
		private bool _tomadorRetemISS;
		private double _aliquotaISSRetencao;
		private Guid _cnaeId = Guid.Empty;
		private Guid _cnaeServicoId = Guid.Empty;
		private bool _ativo;
		private bool _emitirNotaFiscal;
		private bool _emitirRecibo;
		private bool _emitirBoleto;
		private string _observacaoBoleto = string.Empty;
		private string _observacoes = string.Empty;
		private string _contatoCpfCnpj = string.Empty;
		private string _contatoNomeRazaoSocial = string.Empty;
		private string _contatoMunicipio = string.Empty;
		private string _contatoUF = string.Empty;
		private string _centroCustoNome = string.Empty;
		private string _contatoNomeFantasia = string.Empty;
		private string _contatoNome = string.Empty;
		private string _cargoContato = string.Empty;
		private string _telefone1DDD = string.Empty;
		private string _telefone1 = string.Empty;
		private string _telefone2DDD = string.Empty;
		private string _telefone2 = string.Empty;
		private string _telefone3DDD = string.Empty;
		private string _telefone3 = string.Empty;
		private string _radio = string.Empty;
		private string _email = string.Empty;
		private string _contatoCobranca = string.Empty;
		private string _cargoContatoCobranca = string.Empty;
		private string _telefone1CobrancaDDD = string.Empty;
		private Guid _telefone1CobrancaTipo = Guid.Empty;
		private string _telefone1Cobranca = string.Empty;
		private Guid _telefone2CobrancaTipo = Guid.Empty;
		private string _telefone2CobrancaDDD = string.Empty;
		private string _telefone2Cobranca = string.Empty;
		private Guid _telefone3CobrancaTipo = Guid.Empty;
		private string _telefone3CobrancaDDD = string.Empty;
		private string _telefone3Cobranca = string.Empty;
		private Guid _telefone1Tipo = Guid.Empty;
		private Guid _telefone2Tipo = Guid.Empty;
		private Guid _telefone3Tipo = Guid.Empty;
		private string _radioCobranca = string.Empty;
		private string _emailCobranca = string.Empty;
		private Guid _grupoGerencialId = Guid.Empty;
		/// <summary>
		/// SmartDate(true) means an empty date counts as DateTime.MinValue. FetchObject passes this
		/// same EmptyIsMin flag back to GetSmartDate, so a NULL column still becomes an empty date
		/// that reads as MinValue.
		/// </summary>
		private SmartDate _ultimaAlteracaoDataHora = new SmartDate(true);
		private string _ultimaAlteracaoUsuario = string.Empty;
		private SmartDate _entradaDataHora = new SmartDate(true);
		private string _entradaUsuario = string.Empty;
		private string _unidadeOrganizacionalNome = string.Empty;
		private SmartDate _dataEmissao = new SmartDate(true);
		private SmartDate _dataVencimento = new SmartDate(true);
		private Guid _indicacaoContatoId = Guid.Empty;
		private string _planoContaTipo = string.Empty;
		private Guid _planoContaId = Guid.Empty;
		private string _planoContaNome = string.Empty;
		private int _mesFaturamento = 0;

		#endregion
		#region Propriedades

		/// <summary>
		/// Marks Id as the primary key (first argument true) and not a database-generated identity
		/// (second argument false) for designer and data-binding tools that read DataObjectField.
		/// </summary>
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}

		public Guid UnidadeOrganizacionalId
		{
			get { return _unidadeOrganizacionalId; }
		}

		public string UnidadeOrganizacionalNome
		{
			get { return _unidadeOrganizacionalNome; }
		}

		public string Numero
		{
			get { return _numero; }
		}

		public string Resumo
		{
			get { return _resumo; }
		}

		public string Descricao
		{
			get { return _descricao; }
		}

		public Guid ContatoId
		{
			get { return _contatoId; }
		}

		public string TipoApuracao
		{
			get { return _tipoApuracao; }
		}

		public string TipoApuracaoText
		{
			// Looks up the display text for the stored code through ApuracaoTipoListValue every
			// time the property is read; this class does not cache the result.
			get { return ApuracaoTipoListValue.Get().Value(_tipoApuracao); }
		}

		public int PrazoPagamento
		{
			get { return _prazoPagamento; }
		}

		public string FaturamentoDatasPreferenciais
		{
			get { return _faturamentoDatasPreferenciais; }
		}

		public decimal Valor
		{
			get { return _valor; }
		}

		public Guid CentroCustoId
		{
			get { return _centroCustoId; }
		}

		public int CodigoNaturezaOperacao
		{
			get { return _codigoNaturezaOperacao; }
		}

		public int MunicipioCodigoIBGE
		{
			get { return _municipioCodigoIBGE; }
		}

		public string MunicipioServico
		{
			get { return _municipioServico; }
		}

		public string UfServico
		{
			get { return _ufServico; }
		}

		public bool TomadorRetemISS
		{
			get { return _tomadorRetemISS; }
		}

		public double AliquotaISSRetencao
		{
			get { return _aliquotaISSRetencao; }
		}

		public Guid CnaeId
		{
			get { return _cnaeId; }
		}

		public Guid CnaeServicoId
		{
			get { return _cnaeServicoId; }
		}

		public bool Ativo
		{
			get { return _ativo; }
		}

		public bool EmitirNotaFiscal
		{
			get { return _emitirNotaFiscal; }
		}

		public bool EmitirRecibo
		{
			get { return _emitirRecibo; }
		}

		public bool EmitirBoleto
		{
			get { return _emitirBoleto; }
		}

		public string ObservacaoBoleto
		{
			get { return _observacaoBoleto; }
		}

		public string Observacoes
		{
			get { return _observacoes; }
		}

		public string ContatoCpfCnpj
		{
			get { return _contatoCpfCnpj; }
		}

		public string ContatoNomeRazaoSocial
		{
			get { return _contatoNomeRazaoSocial; }
		}

		public string ContatoMunicipio
		{
			get { return _contatoMunicipio; }
		}

		public string ContatoUF
		{
			get { return _contatoUF; }
		}

		public string CentroCustoNome
		{
			get { return _centroCustoNome; }
		}

		public string ContatoNomeFantasia
		{
			get { return _contatoNomeFantasia; }
		}

		public string ContatoNome
		{
			get { return _contatoNome; }
		}

		public string CargoContato
		{
			get { return _cargoContato; }
		}

		public string Telefone1DDD
		{
			get { return _telefone1DDD; }
		}

		public string Telefone1
		{
			get { return _telefone1; }
		}

		public string Telefone2DDD
		{
			get { return _telefone2DDD; }
		}

		public string Telefone2
		{
			get { return _telefone2; }
		}

		public string Telefone3DDD
		{
			get { return _telefone3DDD; }
		}

		public string Telefone3
		{
			get { return _telefone3; }
		}

		public string Radio
		{
			get { return _radio; }
		}

		public string Email
		{
			get { return _email; }
		}

		public string ContatoCobranca
		{
			get { return _contatoCobranca; }
		}

		public string CargoContatoCobranca
		{
			get { return _cargoContatoCobranca; }
		}

		public string Telefone1CobrancaDDD
		{
			get { return _telefone1CobrancaDDD; }
		}

		public Guid Telefone1CobrancaTipo
		{
			get { return _telefone1CobrancaTipo; }
		}

		public string Telefone1Cobranca
		{
			get { return _telefone1Cobranca; }
		}

		public Guid Telefone2CobrancaTipo
		{
			get { return _telefone2CobrancaTipo; }
		}

		public string Telefone2CobrancaDDD
		{
			get { return _telefone2CobrancaDDD; }
		}

		public string Telefone2Cobranca
		{
			get { return _telefone2Cobranca; }
		}

		public Guid Telefone3CobrancaTipo
		{
			get { return _telefone3CobrancaTipo; }
		}

		public string Telefone3CobrancaDDD
		{
			get { return _telefone3CobrancaDDD; }
		}

		public string Telefone3Cobranca
		{
			get { return _telefone3Cobranca; }
		}

		public Guid Telefone1Tipo
		{
			get { return _telefone1Tipo; }
		}

		public Guid Telefone2Tipo
		{
			get { return _telefone2Tipo; }
		}

		public Guid Telefone3Tipo
		{
			get { return _telefone3Tipo; }
		}

		public string RadioCobranca
		{
			get { return _radioCobranca; }
		}

		public string EmailCobranca
		{
			get { return _emailCobranca; }
		}

		public Guid GrupoGerencialId
		{
			get { return _grupoGerencialId; }
		}

		/// <summary>
		/// For an empty date this returns DateTime.MinValue, because of EmptyIsMin. Use
		/// UltimaAlteracaoDataHoraString when callers must tell "no date" apart from a real value.
		/// </summary>
		public DateTime UltimaAlteracaoDataHora
		{
			get { return _ultimaAlteracaoDataHora.Date; }
		}

        /// <summary>
        /// Despite the name, this returns a nullable DateTime, not a string. It gives null when the
        /// SmartDate's Text is empty, meaning the column held no date. Otherwise it gives the same
        /// value as UltimaAlteracaoDataHora.
        /// </summary>
        public DateTime? UltimaAlteracaoDataHoraString
        {
            get
            {
                if (string.IsNullOrEmpty(_ultimaAlteracaoDataHora.Text))
                    return null;

                return _ultimaAlteracaoDataHora.Date;
            }
        }

        public string UltimaAlteracaoUsuario
		{
			get { return _ultimaAlteracaoUsuario; }
		}

		/// <summary>
		/// Like the other non-nullable date properties, this returns DateTime.MinValue when the
		/// entry date is empty.
		/// </summary>
		public DateTime EntradaDataHora
		{
			get { return _entradaDataHora.Date; }
		}

        /// <summary>
        /// Returns null for an empty entry date and the date otherwise. Binding code can use this
        /// to show a blank instead of the MinValue that EntradaDataHora would give.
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

        public string EntradaUsuario
		{
			get { return _entradaUsuario; }
		}

		/// <summary>
		/// DataEmissao and DataVencimento both return DateTime.MinValue when empty; their ...String
		/// counterparts below return null instead.
		/// </summary>
		public DateTime DataEmissao
		{
			get { return _dataEmissao.Date; }
		}

		public DateTime DataVencimento
		{
			get { return _dataVencimento.Date; }
		}

		/// <summary>
		/// The emptiness test uses the SmartDate's Text rather than comparing Date with MinValue.
		/// So a SmartDate built as empty gives null here, not a MinValue date.
		/// </summary>
		public DateTime? DataEmissaoString
		{
			get
			{
				if (string.IsNullOrEmpty(_dataEmissao.Text))
					return null;

				return _dataEmissao.Date;
			}
		}

		public DateTime? DataVencimentoString
		{
			get
			{
				if (string.IsNullOrEmpty(_dataVencimento.Text))
					return null;

				return _dataVencimento.Date;
			}
		}

		public Guid IndicacaoContatoId
		{
			get { return _indicacaoContatoId; }
		}

		public string PlanoContaTipo
		{
			get { return _planoContaTipo; }
		}

		public Guid PlanoContaId
		{
			get { return _planoContaId; }
		}

		public string PlanoContaNome
		{
			get { return _planoContaNome; }
		}

		public int MesFaturamento
		{
			get { return _mesFaturamento; }
		}

		#endregion
		#region Implementação da classe base

		/// <summary>
		/// The Csla base class takes the object's identity from this value, which is the Id column
		/// read in FetchObject.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}
		
		#endregion

		#region Busca de dados

        /// <summary>
        /// This is the only way to create an instance, because the constructor is private. The
        /// reader must already be on the row to copy; this method does not advance it.
        /// </summary>
        internal static ContratoViewChildInfo Get(Csla.Data.SafeDataReader dr)
        {
            return new ContratoViewChildInfo(dr);
        }

		#endregion

		#region Construtor

		/// <summary>
		/// The whole object is filled during construction, so a caller either gets a fully loaded
		/// instance or an exception.
		/// </summary>
		private ContratoViewChildInfo(Csla.Data.SafeDataReader dr)
        {
			Fetch(dr);
		}
		
		#endregion
        #region Fetch

        /// <summary>
        /// Runs FetchObject for the row's own columns, then FetchChildren.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader dr)
        {
			FetchObject(dr);
			FetchChildren(dr);
        }

        /// <summary>
        /// Reads columns by name, so the query must return every name used below. A missing column
        /// or one of the wrong type fails the read. Through SafeDataReader, a NULL string column
        /// comes back as an empty string, which the phone formatting below depends on.
        /// </summary>
        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            try
            {
				
				_id = dr.GetGuid("Id");
				_unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
				_numero = dr.GetString("Numero");
				_resumo = dr.GetString("Resumo");
				_descricao = dr.GetString("Descricao");
				_contatoId = dr.GetGuid("ContatoId");
				_tipoApuracao = dr.GetString("TipoApuracao");
				_prazoPagamento = dr.GetInt32("PrazoPagamento");
				_faturamentoDatasPreferenciais = dr.GetString("FaturamentoDatasPreferenciais");
				_valor = dr.GetDecimal("Valor");
				_centroCustoId = dr.GetGuid("CentroCustoId");
				_codigoNaturezaOperacao = dr.GetInt32("CodigoNaturezaOperacao");
				_municipioCodigoIBGE = dr.GetInt32("MunicipioCodigoIBGE");
				_municipioServico = dr.GetString("MunicipioServico");
				_ufServico = dr.GetString("UfServico");
				_tomadorRetemISS = dr.GetBoolean("TomadorRetemISS");
				_aliquotaISSRetencao = dr.GetDouble("AliquotaISSRetencao");
				_cnaeId = dr.GetGuid("CnaeId");
				_cnaeServicoId = dr.GetGuid("CnaeServicoId");
				_ativo = dr.GetBoolean("Ativo");
				_emitirNotaFiscal = dr.GetBoolean("EmitirNotaFiscal");
				_emitirRecibo = dr.GetBoolean("EmitirRecibo");
				_emitirBoleto = dr.GetBoolean("EmitirBoleto");
				_observacaoBoleto = dr.GetString("ObservacaoBoleto");
				_observacoes = dr.GetString("Observacoes");
				_contatoCpfCnpj = dr.GetString("ContatoCpfCnpj");
				_contatoNomeRazaoSocial = dr.GetString("ContatoNomeRazaoSocial");
				_contatoMunicipio = dr.GetString("ContatoMunicipio");
				_contatoUF = dr.GetString("ContatoUF");
				_centroCustoNome = dr.GetString("CentroCustoNome");
				_contatoNomeFantasia = dr.GetString("ContatoNomeFantasia");
				_contatoNome = dr.GetString("ContatoNome");
				_cargoContato = dr.GetString("CargoContato");
				_telefone1DDD = dr.GetString("Telefone1DDD");
				_telefone1 = dr.GetString("Telefone1");
				_telefone2DDD = dr.GetString("Telefone2DDD");
				_telefone2 = dr.GetString("Telefone2");
				_telefone3DDD = dr.GetString("Telefone3DDD");
				_telefone3 = dr.GetString("Telefone3");
				_radio = dr.GetString("Radio");
				_email = dr.GetString("Email");
				_contatoCobranca = dr.GetString("ContatoCobranca");
				_cargoContatoCobranca = dr.GetString("CargoContatoCobranca");
				_telefone1CobrancaDDD = dr.GetString("Telefone1CobrancaDDD");
				_telefone1CobrancaTipo = dr.GetGuid("Telefone1CobrancaTipo");
				_telefone1Cobranca = dr.GetString("Telefone1Cobranca");
				_telefone2CobrancaTipo = dr.GetGuid("Telefone2CobrancaTipo");
				_telefone2CobrancaDDD = dr.GetString("Telefone2CobrancaDDD");
				_telefone2Cobranca = dr.GetString("Telefone2Cobranca");
				_telefone3CobrancaTipo = dr.GetGuid("Telefone3CobrancaTipo");
				_telefone3CobrancaDDD = dr.GetString("Telefone3CobrancaDDD");
				_telefone3Cobranca = dr.GetString("Telefone3Cobranca");
				_telefone1Tipo = dr.GetGuid("Telefone1Tipo");
				_telefone2Tipo = dr.GetGuid("Telefone2Tipo");
				_telefone3Tipo = dr.GetGuid("Telefone3Tipo");
				_radioCobranca = dr.GetString("RadioCobranca");
				_emailCobranca = dr.GetString("EmailCobranca");
				_grupoGerencialId = dr.GetGuid("GrupoGerencialId");
				// DateTimeKind.Local tags the value read as local time. Passing the field's
				// current EmptyIsMin keeps the empty-means-MinValue rule chosen in the field
				// initializer.
				_ultimaAlteracaoDataHora = dr.GetSmartDate("UltimaAlteracaoDataHora",
				                                           _ultimaAlteracaoDataHora.EmptyIsMin, DateTimeKind.Local);
				_ultimaAlteracaoUsuario = dr.GetString("UltimaAlteracaoUsuario");
				_entradaDataHora = dr.GetSmartDate("EntradaDataHora",
				                                   _entradaDataHora.EmptyIsMin, DateTimeKind.Local);
				_entradaUsuario = dr.GetString("EntradaUsuario");
				_unidadeOrganizacionalNome = dr.GetString("UnidadeOrganizacionalNome");
				_dataEmissao = dr.GetSmartDate("DataEmissao", _dataEmissao.EmptyIsMin, DateTimeKind.Local);
				_dataVencimento = dr.GetSmartDate("DataVencimento", _dataEmissao.EmptyIsMin, DateTimeKind.Local);
				_indicacaoContatoId = dr.GetGuid("IndicacaoContatoId");
				_planoContaTipo = dr.GetString("PlanoContaTipo");
				_planoContaId = dr.GetGuid("PlanoContaId");
				_planoContaNome = dr.GetString("PlanoContaNome");
				_mesFaturamento = dr.GetInt32("MesFaturamento");
            }
            catch (Exception ex)
            {
                throw new Csla.DataReaderException(ex);
            }
        }

        private void FetchChildren(Csla.Data.SafeDataReader dr)
        {
        }

		#endregion

		/// <summary>
		/// Only the payment term and preferred billing dates come from this contract. The caller
		/// supplies the issue date, so DataEmissao is not used unless the caller passes it in. The
		/// calculation itself is done by Contrato.ObterDataProximoFaturamentoDiaUtil.
		/// </summary>
		public DateTime ObterProximoFaturamentoDiaUtil(DateTime dataEmissao)
		{
			return Contrato.ObterDataProximoFaturamentoDiaUtil(dataEmissao, _prazoPagamento, _faturamentoDatasPreferenciais);
		}

        /// <summary>
        /// TelefoneCompleto1 to 3 and TelefoneCobrancaCompleto1 to 3 each pair a DDD field with its
        /// number field and format them through FormatarTelefone.
        /// </summary>
        public string TelefoneCompleto1
        {
            get { return FormatarTelefone(_telefone1DDD, _telefone1); }
        }

        public string TelefoneCompleto2
        {
            get { return FormatarTelefone(_telefone2DDD, _telefone2); }
        }

        public string TelefoneCompleto3
        {
            get { return FormatarTelefone(_telefone3DDD, _telefone3); }
        }

        public string TelefoneCobrancaCompleto1
        {
            get { return FormatarTelefone(_telefone1CobrancaDDD, _telefone1Cobranca); }
        }

        public string TelefoneCobrancaCompleto2
        {
            get { return FormatarTelefone(_telefone2CobrancaDDD, _telefone2Cobranca); }
        }

        public string TelefoneCobrancaCompleto3
        {
            get { return FormatarTelefone(_telefone3CobrancaDDD, _telefone3Cobranca); }
        }

        /// <summary>
        /// Returns an empty string when the number is empty, whatever the DDD holds. Otherwise it
        /// puts the DDD in parentheses before the number. For example, DDD "11" with number
        /// "5555-1234" gives "(11) 5555-1234". An empty DDD with number "5555-1234" gives "()
        /// 5555-1234", because only the number is checked.
        /// </summary>
        private static string FormatarTelefone(string ddd, string telefone)
        {
            // The check is an exact comparison with string.Empty, so a null number would not take
            // this branch. It relies on the reader turning NULL columns into empty strings.
            if (telefone == string.Empty)
            {
                return string.Empty;
            }
            else
            {
                // The DDD is inserted as stored, with no trimming or validation. Any spaces or
                // punctuation in the column appear inside the parentheses.
                return string.Format("({0}) {1}", ddd, telefone);
            }
        }

	}
}
