/*
 * Collects criteria for searching lancamento records and turns them into one textual filter
 * expression. Each criterion lives in a private field, mostly as a string (dates and amounts
 * included), where Guid.Empty or an empty string means the criterion is unused. The public setters
 * turn null into empty and call CSLA's PropertyHasChanged only when the value really differs. The
 * *_Edit properties show the date strings as nullable DateTime for editors, and several end-date
 * setters pull an end back to its start when it would fall earlier. Callers get an instance from
 * New, set the wanted properties, then call GetFilter, which joins one clause per filled criterion
 * with AND, may append an OR group for GenericFilter, and stores the result for Filter.
 */
#region

using System;
using System.ComponentModel;
using System.Text;
using Csla;
using System.Collections.Generic;
using System.Linq;
using OtimizaCsla;
using System.Globalization;

#endregion

namespace FinanceiroLibrary.Lancamentos
{
	/// <summary>
	///	 Classe de Pesquisa da classe <see cref="LancamentoPesquisa"/>
	/// </summary>
	[Serializable]
	public class LancamentoPesquisa : Csla.Core.BusinessBase, ISearchBase
	{
		#region Declaração das Variáveis

		/// <summary>
		/// Holds the last string built by GetFilter. It stays empty until GetFilter runs and is not
		/// rebuilt when properties change afterwards, so Filter can lag behind the current
		/// criteria.
		/// </summary>
		private string _filter = string.Empty;

		/// <summary>
		/// Guid.Empty means no restriction; any other value becomes an exact 'Id =' clause in
		/// GetFilter. Every Guid criterion below follows the same convention.
		/// </summary>
		private Guid _id = Guid.Empty;

		private Guid _contaControleId = Guid.Empty;
		/// <summary>
		/// Matched in GetFilter as a substring with LIKE '%...%', except the literal text ND, which
		/// adds no clause at all.
		/// </summary>
		private string _contaControleTipo = string.Empty;
		private string _contaControleNome = string.Empty;

		/// <summary>
		/// Bounds of the main Data range, kept as text and parsed only when needed; the DataDe and
		/// DataAte setters keep them ordered through AjustarDataAte and AjustarDataDe.
		/// </summary>
		private string _dataDe = string.Empty;
		private string _dataAte = string.Empty;

		private Guid _documentoTipo = Guid.Empty;
		private string _documentoTipoNome = string.Empty;
		/// <summary>
		/// Matched with LIKE and no wildcards, so unless the text carries wildcards of its own it
		/// works as an equality test on the column.
		/// </summary>
		private string _formaPagamentoEmitirBoleto = string.Empty;
		private string _documentoNumero = string.Empty;
		private string _notaFiscalNumero = string.Empty;

		private string _descricao = string.Empty;
		private string _referencia = string.Empty;

		/// <summary>
		/// Amounts are stored as typed text. ValorBruto and Valor are parsed to decimal in
		/// GetFilter and compared with '=', while ValorPrevisto is passed on unchanged in a LIKE
		/// clause.
		/// </summary>
		private string _valorBruto = string.Empty;
		private string _valor = string.Empty;
		private string _valorPrevisto = string.Empty;

		private string _verObservacoes = string.Empty;

		private Guid _contatoId = Guid.Empty;
		/// <summary>
		/// The contact text criteria are all substring matches with LIKE '%...%'; only ContatoId is
		/// exact.
		/// </summary>
		private string _contatoCpfCnpj = string.Empty;
		private string _contatoNomeRazaoSocial = string.Empty;
		private string _contatoNomeFantasia = string.Empty;
		private string _contatoMunicipio = string.Empty;
		private string _contatoUf = string.Empty;

		private Guid _contratoId = Guid.Empty;
		private string _contratoNumero = string.Empty;

		/// <summary>
		/// Entry timestamp range; the EntradaDataHoraAte setter refuses an end earlier than this
		/// start by copying the start into it.
		/// </summary>
		private string _entradaDataHoraDe = string.Empty;
		private string _entradaDataHoraAte = string.Empty;

		/// <summary>
		/// The credit/debit range has no string property, so only CreditoDebitoDataDe_Edit and
		/// CreditoDebitoDataAte_Edit write these fields. GetFilter compares them with the Data
		/// column and combines each with a ContaControleTipo 'CA' test chosen by _incluirPendentes.
		/// </summary>
		private string _creditoDebitoDataDe = string.Empty;
		private string _creditoDebitoDataAte = string.Empty;

		/// <summary>
		/// Not a criterion by itself: it only decides how the credit/debit range clauses treat rows
		/// whose ContaControleTipo differs from 'CA'.
		/// </summary>
		private bool _incluirPendentes = false;

		/// <summary>
		/// Competency range; the CompetenciaDataAte setter clamps the end to the start the same way
		/// as the entry range.
		/// </summary>
		private string _competenciaDataDe = string.Empty;
		private string _competenciaDataAte = string.Empty;

		/// <summary>
		/// Flag-like criteria kept as text and matched with LIKE without wildcards, so the stored
		/// representation must match the column's text exactly.
		/// </summary>
		private string _verificado = string.Empty;
		private string _confirmado = string.Empty;
		private string _movimentacaoInterna = string.Empty;

		private string _chequeNumero = string.Empty;

		private Guid _contaCapitalOrigemId = Guid.Empty;
		private string _contaCapitalOrigemNome = string.Empty;

		private Guid _contaCapitalDestinoId = Guid.Empty;
		private string _contaCapitalDestinoNome = string.Empty;

		private string _transferenciaNumero = string.Empty;

		/// <summary>
		/// Bank, branch and account are substring matches with LIKE '%...%'.
		/// </summary>
		private string _banco = string.Empty;
		private string _agencia = string.Empty;
		private string _conta = string.Empty;

		/// <summary>
		/// Both are matched with LIKE and no wildcards; GetFilter also uses the same wildcard-free
		/// LIKE on Observacoes inside the GenericFilter group.
		/// </summary>
		private string _observacoes = string.Empty;
		private string _adicionalCobranca = string.Empty;

		/// <summary>
		/// Next-contact range for collection; only the end setter clamps, pulling an earlier end
		/// back to the start.
		/// </summary>
		private string _cobrancaProximoContatoDataDe = string.Empty;
		private string _cobrancaProximoContatoDataAte = string.Empty;
		/// <summary>
		/// CobrancaSituacao is a substring match, while NumeroRenegociacoes uses LIKE without
		/// wildcards.
		/// </summary>
		private string _cobrancaSituacao = string.Empty;
		private string _numeroRenegociacoes = string.Empty;

		/// <summary>
		/// EmailEnviado uses wildcard-free LIKE; the sent-date range below clamps its end to its
		/// start like the other ranges.
		/// </summary>
		private string _emailEnviado = string.Empty;
		private string _emailEnviadoDataHoraDe = string.Empty;
		private string _emailEnviadoDataHoraAte = string.Empty;

		/// <summary>
		/// Parsed to decimal in GetFilter but emitted with LIKE rather than '='; text that fails to
		/// parse still produces a clause carrying 0.
		/// </summary>
		private string _valorRetencoes = string.Empty;
		private string _valorDescontos = string.Empty;
		private string _valorMultaJuros = string.Empty;

		private Guid _contaControleDestinoId = Guid.Empty;
		private string _contaControleDestinoNome = string.Empty;

		/// <summary>
		/// Starts as the text of bool.FalseString, so a fresh search already adds an Excluido
		/// clause with 0. Setting it to empty removes that clause, and GetFilter converts any other
		/// text with Convert.ToBoolean.
		/// </summary>
		private string _excluido = bool.FalseString;

		/// <summary>
		/// Both use LIKE without wildcards.
		/// </summary>
		private string _lancamentoTipo = string.Empty;
		private string _descricaoPadrao = string.Empty;

		/// <summary>
		/// Substring match with LIKE '%...%'.
		/// </summary>
		private string _numeroPedido = string.Empty;

		private Guid _grupoGerencialId = Guid.Empty;
		
		/// <summary>
		/// The organizational unit id is exact; its two name fields are substring matches.
		/// </summary>
		private Guid _unidadeOrganizacionalId = Guid.Empty;
		private string _unidadeOrganizacionalNomeIdentificacaoRapida = string.Empty;
		private string _unidadeOrganizacionalNomeRazaoSocial = string.Empty;

		/// <summary>
		/// MotivoExclusao is a substring match; MotivoExclusaoPadrao uses LIKE without wildcards.
		/// </summary>
		private string _motivoExclusao = string.Empty;
		private string _motivoExclusaoPadrao = string.Empty;

		private string _informacaoFaturamento = string.Empty;

		/// <summary>
		/// Sequencia uses wildcard-free LIKE; SistemaRemoto is a substring match.
		/// </summary>
		private string _sequencia = string.Empty;
		private string _sistemaRemoto = string.Empty;

		/// <summary>
		/// Both are passed as text in wildcard-free LIKE clauses, so the paid amount is not parsed
		/// as a number.
		/// </summary>
		private string _boletoNossoNumeroAtivo = string.Empty;
		private string _boletoValorPago = string.Empty;

		/// <summary>
		/// NumeroNfseAtiva is a substring match and NumeroRPSAtivo a wildcard-free LIKE. The Nfse
		/// competency range below has only _Edit properties, which write these fields directly.
		/// </summary>
		private string _numeroNfseAtiva = string.Empty;
		private string _numeroRPSAtivo = string.Empty;
		private string _nfseCompetenciaDataDe = string.Empty;
		private string _nfseCompetenciaDataAte = string.Empty;

		private string _pagamentoDuplicado = string.Empty;

		/// <summary>
		/// Last-change range; unlike most end setters, UltimaAlteracaoDataHoraAte does not pull
		/// itself back to the start, and neither bound has an _Edit property.
		/// </summary>
		private string _ultimaAlteracaoDataHoraDe = string.Empty;
		private string _ultimaAlteracaoDataHoraAte = string.Empty;
		/// <summary>
		/// Both user names are substring matches.
		/// </summary>
		private string _ultimaAlteracaoUsuario = string.Empty;
		private string _entradaUsuario = string.Empty;

		/// <summary>
		/// Both are passed as text with LIKE and no wildcards.
		/// </summary>
		private string _pagamentoValorInferior = string.Empty;

		private string _saldo = string.Empty;

		/// <summary>
		/// Substring match with LIKE '%...%'.
		/// </summary>
		private string _conciliacaoTransacaoHash = string.Empty;

		/// <summary>
		/// Cost centre criteria: the id is exact, name and code are substrings, and the level uses
		/// wildcard-free LIKE.
		/// </summary>
		private Guid _centroCustoId = Guid.Empty;
		private string _centroCustoNome = string.Empty;
		private string _centroCustoCodigo = string.Empty;
		private string _centroCustoNivel = string.Empty;

		/// <summary>
		/// Chart-of-accounts criteria follow the same pattern as the cost centre: exact id,
		/// substring name and code, wildcard-free level.
		/// </summary>
		private Guid _planoContaId = Guid.Empty;
		private string _planoContaNome = string.Empty;
		private string _planoContaCodigo = string.Empty;
		private string _planoContaNivel = string.Empty;

		/// <summary>
		/// Free text searched across thirteen columns in one OR group that GetFilter appends after
		/// all other clauses; empty leaves the group out.
		/// </summary>
		private string _genericFilter = string.Empty;

		#endregion

		#region Construtores

		/// <summary>
		/// Construtor
		/// </summary>
		private LancamentoPesquisa()
		{
		}

		#endregion
		
		#region Propriedades

		/// <summary>
		///  Retorna o filtro atual
		/// </summary>
		public string Filter
		{
			// Returns the cached result of the latest GetFilter call rather than building a new
			// string.
			get { return _filter; }
		}
		
		/// <summary>
		/// ID do Lancamento
		/// </summary>
		[DataObjectField(true, false)]
		public Guid Id
		{
			get
			{
				return _id;
			}
			set
			{
				// Equals on the Guid skips both the write and PropertyHasChanged when the same id
				// is assigned again, so rebinding an unchanged value raises no change.
				if(!_id.Equals(value))
				{
					_id = value;
					PropertyHasChanged("Id");
				}
			}
		}

		/// <summary>
		/// ContaControleId do Lancamento
		/// </summary>
		public Guid ContaControleId
		{
			get
			{
				return _contaControleId;
			}
			set
			{
				if(!_contaControleId.Equals(value))
				{
					_contaControleId = value;
					PropertyHasChanged("ContaControleId");
				}
			}
		}
		/// <summary>
		/// ContaControleTipo do Lancamento
		/// </summary>
		public string ContaControleTipo
		{
			get { return _contaControleTipo; }
			set
			{
				// Null is stored as empty, so the field itself is never null, Equals can be called
				// on it safely, and GetFilter can read empty as unused.
				if(value == null) { value = string.Empty; }
				// string.Equals is ordinal and case-sensitive, so changing only the letter case
				// still counts as a change and is notified.
				if(!_contaControleTipo.Equals(value))
				{
					_contaControleTipo = value;
					PropertyHasChanged("ContaControleTipo");
				}
			}
		}

		/// <summary>
		/// ContaControleNome do Lancamento
		/// </summary>
		public string ContaControleNome
		{
			get { return _contaControleNome; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_contaControleNome.Equals(value))
				{
					_contaControleNome = value;
					PropertyHasChanged("ContaControleNome");
				}
			}
		}

		/// <summary>
		/// DataDe do Lancamento
		/// </summary>
		public string DataDe
		{
			get
			{
				return _dataDe;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_dataDe.Equals(value))
				{
					_dataDe = value;
					// PropertyHasChanged fires before the range check, so if AjustarDataAte then
					// moves DataAte, listeners see the DataDe change first and the DataAte change
					// second.
					PropertyHasChanged("DataDe");
					// Example: with DataAte on day 5, setting DataDe to day 10 makes
					// AjustarDataAte copy day 10 into DataAte through DataAte_Edit.
					AjustarDataAte();
				}
			}
		}

		/// <summary>
		/// Nullable view of DataDe for date editors. Empty text reads as null; anything else goes
		/// through DateTime.Parse with the current culture, so unreadable text throws
		/// FormatException here, whereas GetFilter just skips it.
		/// </summary>
		public DateTime? DataDe_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_dataDe))
					return null;
				else
					return System.DateTime.Parse(_dataDe);
			}
			set
			{
				// Writes go through the DataDe property, so notification and range adjustment
				// still happen; ToShortDateString keeps only the date in the current culture's
				// short format and drops any time.
				if(!value.HasValue)
					DataDe = string.Empty;
				else
					DataDe = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// DataAte do Lancamento
		/// </summary>
		public string DataAte
		{
			get
			{
				return _dataAte;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_dataAte.Equals(value))
				{
					_dataAte = value;
					PropertyHasChanged("DataAte");
					// Mirror of the DataDe setter: an end set before the start moves the start
					// back to the end through AjustarDataDe.
					AjustarDataDe();
				}
			}
		}

		/// <summary>
		/// DocumentoTipo do Lancamento
		/// </summary>
		public Guid DocumentoTipo
		{
			get
			{
				return _documentoTipo;
			}
			set
			{
				if(!_documentoTipo.Equals(value))
				{
					_documentoTipo = value;
					PropertyHasChanged("DocumentoTipo");
				}
			}
		}

		/// <summary>
		/// Same conversion as DataDe_Edit, applied to DataAte. Assigning null clears DataAte
		/// without moving DataDe, because AjustarDataDe needs both texts to parse.
		/// </summary>
		public DateTime? DataAte_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_dataAte))
					return null;
				else
					return System.DateTime.Parse(_dataAte);
			}
			set
			{
				if(!value.HasValue)
					DataAte = string.Empty;
				else
					DataAte = value.Value.ToShortDateString();
			}
		}
	
		/// <summary>
		/// DocumentoTipoNome do Lancamento
		/// </summary>
		public string DocumentoTipoNome
		{
			get { return _documentoTipoNome; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_documentoTipoNome.Equals(value))
				{
					_documentoTipoNome = value;
					PropertyHasChanged("DocumentoTipoNome");
				}
			}
		}

		/// <summary>
		/// FormaPagamentoEmitirBoleto do Lancamento
		/// </summary>
		public string FormaPagamentoEmitirBoleto
		{
			get
			{
				return _formaPagamentoEmitirBoleto;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_formaPagamentoEmitirBoleto.Equals(value))
				{
					_formaPagamentoEmitirBoleto = value;
					PropertyHasChanged("FormaPagamentoEmitirBoleto");
				}
			}
		}

		/// <summary>
		/// DocumentoNumero do Lancamento
		/// </summary>
		public string DocumentoNumero
		{
			get
			{
				return _documentoNumero;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_documentoNumero.Equals(value))
				{
					_documentoNumero = value;
					PropertyHasChanged("DocumentoNumero");
				}
			}
		}

		/// <summary>
		/// NotaFiscalNumero do Lancamento
		/// </summary>
		public string NotaFiscalNumero
		{
			get
			{
				return _notaFiscalNumero;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_notaFiscalNumero.Equals(value))
				{
					_notaFiscalNumero = value;
					PropertyHasChanged("NotaFiscalNumero");
				}
			}
		}

		/// <summary>
		/// Descricao do Lancamento
		/// </summary>
		public string Descricao
		{
			get
			{
				return _descricao;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_descricao.Equals(value))
				{
					_descricao = value;
					PropertyHasChanged("Descricao");
				}
			}
		}
		/// <summary>
		/// Referencia do Lancamento
		/// </summary>
		public string Referencia
		{
			get { return _referencia; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_referencia.Equals(value))
				{
					_referencia = value;
					PropertyHasChanged("Referencia");
				}
			}
		}

		/// <summary>
		/// ValorBruto do Lancamento
		/// </summary>
		public string ValorBruto
		{
			get
			{ 
				return _valorBruto;
			}
			set
			{
				// Stored as typed; the decimal parse happens only in GetFilter, so text that is
				// not a number is accepted here.
				if(value == null) { value = string.Empty; }
				if(!_valorBruto.Equals(value))
				{
					_valorBruto = value;
					PropertyHasChanged("ValorBruto");
				}
			}
		}

		/// <summary>
		/// Valor do Lancamento
		/// </summary>
		public string Valor
		{
			get
			{ 
				return _valor;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_valor.Equals(value))
				{
					_valor = value;
					PropertyHasChanged("Valor");
				}
			}
		}

		/// <summary>
		/// ValorPrevisto do Lancamento
		/// </summary>
		public string ValorPrevisto
		{
			get
			{
				return _valorPrevisto;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_valorPrevisto.Equals(value))
				{
					_valorPrevisto = value;
					PropertyHasChanged("ValorPrevisto");
				}
			}
		}

		/// <summary>
		/// VerObservacoes do Lancamento
		/// </summary>
		public string VerObservacoes
		{
			get { return _verObservacoes; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_verObservacoes.Equals(value))
				{
					_verObservacoes = value;
					PropertyHasChanged("VerObservacoes");
				}
			}
		}

		/// <summary>
		/// ContatoId do Lancamento
		/// </summary>
		public Guid ContatoId
		{
			get
			{
				return _contatoId;
			}
			set
			{
				if(!_contatoId.Equals(value))
				{
					_contatoId = value;
					PropertyHasChanged("ContatoId");
				}
			}
		}

		/// <summary>
		/// ContatoCpfCnpj do Lancamento
		/// </summary>
		public string ContatoCpfCnpj
		{
			get
			{
				return _contatoCpfCnpj;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_contatoCpfCnpj.Equals(value))
				{
					_contatoCpfCnpj = value;
					PropertyHasChanged("ContatoCpfCnpj");
				}
			}
		}

		/// <summary>
		/// ContatoNomeRazaoSocial do Lancamento
		/// </summary>
		public string ContatoNomeRazaoSocial
		{
			get { return _contatoNomeRazaoSocial; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_contatoNomeRazaoSocial.Equals(value))
				{
					_contatoNomeRazaoSocial = value;
					PropertyHasChanged("ContatoNomeRazaoSocial");
				}
			}
		}

		/// <summary>
		/// ContatoNomeFantasia do Lancamento
		/// </summary>
		public string ContatoNomeFantasia
		{
			get
			{
				return _contatoNomeFantasia;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_contatoNomeFantasia.Equals(value))
				{
					_contatoNomeFantasia = value;
					PropertyHasChanged("ContatoNomeFantasia");
				}
			}
		}

		/// <summary>
		/// ContatoMunicipio do Lancamento
		/// </summary>
		public string ContatoMunicipio
		{
			get
			{
				return _contatoMunicipio;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_contatoMunicipio.Equals(value))
				{
					_contatoMunicipio = value;
					PropertyHasChanged("ContatoMunicipio");
				}
			}
		}

		/// <summary>
		/// ContatoUf do Lancamento
		/// </summary>
		public string ContatoUf
		{
			get
			{
				return _contatoUf;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_contatoUf.Equals(value))
				{
					_contatoUf = value;
					PropertyHasChanged("ContatoUf");
				}
			}
		}

		/// <summary>
		/// ContratoId do Lancamento
		/// </summary>
		public Guid ContratoId
		{
			get { return _contratoId; }
			set
			{
				if(!_contratoId.Equals(value))
				{
					_contratoId = value;
					PropertyHasChanged("ContratoId");
				}
			}
		}

		/// <summary>
		/// ContratoNumero do Lancamento
		/// </summary>
		public string ContratoNumero
		{
			get
			{
				return _contratoNumero;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_contratoNumero.Equals(value))
				{
					_contratoNumero = value;
					PropertyHasChanged("ContratoNumero");
				}
			}
		}

		/// <summary>
		/// EntradaDataHoraDe do Lancamento
		/// </summary>
		public string EntradaDataHoraDe
		{
			get { return _entradaDataHoraDe; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_entradaDataHoraDe.Equals(value))
				{
					_entradaDataHoraDe = value;
					// Changing the start does not look at EntradaDataHoraAte, so a pair whose end
					// is already earlier than a newly set start stays as it is.
					PropertyHasChanged("EntradaDataHoraDe");
				}
			}
		}

		/// <summary>
		/// Even though the field name mentions a time, the setter keeps only the short date, so a
		/// time of day entered through this property is lost.
		/// </summary>
		public DateTime? EntradaDataHoraDe_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_entradaDataHoraDe))
					return null;
				else
					return System.DateTime.Parse(_entradaDataHoraDe);
			}
			set
			{
				if(!value.HasValue)
					EntradaDataHoraDe = string.Empty;
				else
					EntradaDataHoraDe = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// Unlike the _Edit setters that go through a string property, this one writes
		/// _creditoDebitoDataDe directly, so no PropertyHasChanged is raised and the end is not
		/// compared against the start.
		/// </summary>
		public DateTime? CreditoDebitoDataDe_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_creditoDebitoDataDe))
					return null;
				else
					return System.DateTime.Parse(_creditoDebitoDataDe);
			}
			set
			{
				if(!value.HasValue)
					_creditoDebitoDataDe = string.Empty;
				else
					_creditoDebitoDataDe = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// Writes _creditoDebitoDataAte directly as well, so an end earlier than the start is
		/// stored as given, with no clamping and no notification.
		/// </summary>
		public DateTime? CreditoDebitoDataAte_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_creditoDebitoDataAte))
					return null;
				else
					return System.DateTime.Parse(_creditoDebitoDataAte);
			}
			set
			{
				if(!value.HasValue)
					_creditoDebitoDataAte = string.Empty;
				else
					_creditoDebitoDataAte = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// Se o sistema deve filtrar créditos/débitos pedentes ou não
		/// </summary>
		public bool IncluirPendentes
		{
			get { return _incluirPendentes; }
			// Plain backing-field property with no PropertyHasChanged, so toggling it raises no
			// change notification even though it alters the credit/debit clauses.
			set { _incluirPendentes = value; }
		}

		/// <summary>
		/// EntradaDataHoraAte do Lancamento
		/// </summary>
		public string EntradaDataHoraAte
		{
			get { return _entradaDataHoraAte; }
			set
			{
				if(value == null) { value = string.Empty; }
				// Se a data final do filtro for menor que a inicial, a final recebe o valor da inicial.
				DateTime dataDe, dataAte;
				// Clamping applies only when both strings are non-empty and both parse; if either
				// fails, the end is kept as typed. Example: a start on day 10 and a requested end
				// on day 5 compare as greater than zero, so the end takes the start's text.
				if (_entradaDataHoraDe != String.Empty && value != String.Empty
					&& System.DateTime.TryParse(_entradaDataHoraDe, out dataDe) 
					&& System.DateTime.TryParse(value, out dataAte))
				{
					// A result above zero means the start is later than the end; equal values are
					// allowed through unchanged.
					if ((DateTime.Compare(dataDe, dataAte) > 0))
					{
						// The start string is copied as it is, including any time part it holds.
						value = _entradaDataHoraDe;   
					}
				}
				// The equality test runs after clamping, so an end that clamps back to the value
				// already stored raises no notification.
				if(!_entradaDataHoraAte.Equals(value))
				{
					_entradaDataHoraAte = value;
					PropertyHasChanged("EntradaDataHoraAte");
				}
			}
		}

		/// <summary>
		/// Goes through the clamping setter, so an end picked earlier than the start reads back as
		/// the start.
		/// </summary>
		public DateTime? EntradaDataHoraAte_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_entradaDataHoraAte))
					return null;
				else
					return System.DateTime.Parse(_entradaDataHoraAte);
			}
			set
			{
				if(!value.HasValue)
					EntradaDataHoraAte = string.Empty;
				else
					EntradaDataHoraAte = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// CompetenciaDataDe do Lancamento
		/// </summary>
		public string CompetenciaDataDe
		{
			get { return _competenciaDataDe; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_competenciaDataDe.Equals(value))
				{
					_competenciaDataDe = value;
					PropertyHasChanged("CompetenciaDataDe");
				}
			}
		}

		/// <summary>
		/// DateTime.Parse here uses the current culture, so a competency text saved under another
		/// culture can throw on read.
		/// </summary>
		public DateTime? CompetenciaDataDe_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_competenciaDataDe))
					return null;
				else
					return System.DateTime.Parse(_competenciaDataDe);
			}
			set
			{
				if(!value.HasValue)
					CompetenciaDataDe = string.Empty;
				else
					CompetenciaDataDe = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// CompetenciaDataAte do Lancamento
		/// </summary>
		public string CompetenciaDataAte
		{
			get { return _competenciaDataAte; }
			set
			{
				if(value == null) { value = string.Empty; }
				// Se a data final do filtro for menor que a inicial, a final recebe o valor da inicial.
				DateTime dataDe, dataAte;
				// Same rule as the entry range: a parsed end before the parsed start is replaced
				// by the start text, and empty or unreadable ends are kept.
				if (_competenciaDataDe != String.Empty && value != String.Empty
					&& System.DateTime.TryParse(_competenciaDataDe, out dataDe)
					&& System.DateTime.TryParse(value, out dataAte))
				{
					if ((DateTime.Compare(dataDe, dataAte) > 0))
					{
						value = _competenciaDataDe;
					}
				}
				if(!_competenciaDataAte.Equals(value))
				{
					_competenciaDataAte = value;
					PropertyHasChanged("CompetenciaDataAte");
				}
			}
		}

		/// <summary>
		/// Routes through CompetenciaDataAte, so the clamp to CompetenciaDataDe also applies to
		/// dates chosen in an editor.
		/// </summary>
		public DateTime? CompetenciaDataAte_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_competenciaDataAte))
					return null;
				else
					return System.DateTime.Parse(_competenciaDataAte);
			}
			set
			{
				if(!value.HasValue)
					CompetenciaDataAte = string.Empty;
				else
					CompetenciaDataAte = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// Verificado do Lancamento
		/// </summary>
		public string Verificado
		{
			get
			{
				return _verificado;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_verificado.Equals(value))
				{
					_verificado = value;
					PropertyHasChanged("Verificado");
				}
			}
		}

		public string Confirmado
		{
			get
			{
				return _confirmado;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_confirmado.Equals(value))
				{
					_confirmado = value;
					PropertyHasChanged("Confirmado");
				}
			}
		}

		public string MovimentacaoInterna
		{
			get
			{
				return _movimentacaoInterna;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_movimentacaoInterna.Equals(value))
				{
					_movimentacaoInterna = value;
					PropertyHasChanged("MovimentacaoInterna");
				}
			}
		}

		/// <summary>
		/// ContaCapitalOrigemId do Lancamento
		/// </summary>
		public Guid ContaCapitalOrigemId
		{
			get { return _contaCapitalOrigemId; }
			set
			{
				if(!_contaCapitalOrigemId.Equals(value))
				{
					_contaCapitalOrigemId = value;
					PropertyHasChanged("ContaCapitalOrigemId");
				}
			}
		}

		/// <summary>
		/// ContaCapitalOrigemNome do Lancamento
		/// </summary>
		public string ContaCapitalOrigemNome
		{
			get { return _contaCapitalOrigemNome; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_contaCapitalOrigemNome.Equals(value))
				{
					_contaCapitalOrigemNome = value;
					PropertyHasChanged("ContaCapitalOrigemNome");
				}
			}
		}

		/// <summary>
		/// ContaCapitalDestinoId do Lancamento
		/// </summary>
		public Guid ContaCapitalDestinoId
		{
			get
			{
				return _contaCapitalDestinoId;
			}
			set
			{
				if(!_contaCapitalDestinoId.Equals(value))
				{
					_contaCapitalDestinoId = value;
					PropertyHasChanged("ContaCapitalDestinoId");
				}
			}
		}

		/// <summary>
		/// ContaCapitalDestinoNome do Lancamento
		/// </summary>
		public string ContaCapitalDestinoNome
		{
			get
			{
				return _contaCapitalDestinoNome;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_contaCapitalDestinoNome.Equals(value))
				{
					_contaCapitalDestinoNome = value;
					PropertyHasChanged("ContaCapitalDestinoNome");
				}
			}
		}

		public string TransferenciaNumero
		{
			get
			{
				return _transferenciaNumero;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_transferenciaNumero.Equals(value))
				{
					_transferenciaNumero = value;
					PropertyHasChanged("TransferenciaNumero");
				}
			}
		}

		/// <summary>
		/// Banco do Lancamento
		/// </summary>
		public string Banco
		{
			get
			{
				return _banco;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_banco.Equals(value))
				{
					_banco = value;
					PropertyHasChanged("Banco");
				}
			}
		}

		/// <summary>
		/// Agencia do Lancamento
		/// </summary>
		public string Agencia
		{
			get
			{
				return _agencia;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_agencia.Equals(value))
				{
					_agencia = value;
					PropertyHasChanged("Agencia");
				}
			}
		}
		/// <summary>
		/// Conta do Lancamento
		/// </summary>
		public string Conta
		{
			get
			{
				return _conta;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_conta.Equals(value))
				{
					_conta = value;
					PropertyHasChanged("Conta");
				}
			}
		}

		/// <summary>
		/// ChequeNumero do Lancamento
		/// </summary>
		public string ChequeNumero
		{
			get { return _chequeNumero; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_chequeNumero.Equals(value))
				{
					_chequeNumero = value;
					PropertyHasChanged("ChequeNumero");
				}
			}
		}

		/// <summary>
		/// Observacoes do Lancamento
		/// </summary>
		public string Observacoes
		{
			get
			{
				return _observacoes;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_observacoes.Equals(value))
				{
					_observacoes = value;
					PropertyHasChanged("Observacoes");
				}
			}
		}

		public string AdicionalCobranca
		{
			get
			{
				return _adicionalCobranca;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_adicionalCobranca.Equals(value))
				{
					_adicionalCobranca = value;
					PropertyHasChanged("AdicionalCobranca");
				}
			}
		}

		/// <summary>
		/// CobrancaProximoContatoDataDe do Lancamento
		/// </summary>
		public string CobrancaProximoContatoDataDe
		{
			get
			{
				return _cobrancaProximoContatoDataDe;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_cobrancaProximoContatoDataDe.Equals(value))
				{
					_cobrancaProximoContatoDataDe = value;
					PropertyHasChanged("CobrancaProximoContatoDataDe");
				}
			}
		}

		public DateTime? CobrancaProximoContatoDataDe_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_cobrancaProximoContatoDataDe))
					return null;
				else
					return System.DateTime.Parse(_cobrancaProximoContatoDataDe);
			}
			set
			{
				if(!value.HasValue)
					CobrancaProximoContatoDataDe = string.Empty;
				else
					CobrancaProximoContatoDataDe = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// CobrancaProximoContatoDataAte do Lancamento
		/// </summary>
		public string CobrancaProximoContatoDataAte
		{
			get { return _cobrancaProximoContatoDataAte; }
			set
			{
				if(value == null) { value = string.Empty; }
				// Se a data final do filtro for menor que a inicial, a final recebe o valor da inicial.
				DateTime dataDe, dataAte;
				// Same clamping as the entry range, applied to the next-contact dates.
				if (_cobrancaProximoContatoDataDe != String.Empty && value != String.Empty
					&& System.DateTime.TryParse(_cobrancaProximoContatoDataDe, out dataDe)
					&& System.DateTime.TryParse(value, out dataAte))
				{
					if ((DateTime.Compare(dataDe, dataAte) > 0))
					{
						value = _cobrancaProximoContatoDataDe;
					}
				}
				if(!_cobrancaProximoContatoDataAte.Equals(value))
				{
					_cobrancaProximoContatoDataAte = value;
					PropertyHasChanged("CobrancaProximoContatoDataAte");
				}
			}
		}

		/// <summary>
		/// Writes through CobrancaProximoContatoDataAte, so a picked end earlier than the start is
		/// pulled back to it.
		/// </summary>
		public DateTime? CobrancaProximoContatoDataAte_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_cobrancaProximoContatoDataAte))
					return null;
				else
					return System.DateTime.Parse(_cobrancaProximoContatoDataAte);
			}
			set
			{
				if(!value.HasValue)
					CobrancaProximoContatoDataAte = string.Empty;
				else
					CobrancaProximoContatoDataAte = value.Value.ToShortDateString();
			}
		}

		public string CobrancaSituacao
		{
			get
			{
				return _cobrancaSituacao;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_cobrancaSituacao.Equals(value))
				{
					_cobrancaSituacao = value;
					PropertyHasChanged("CobrancaSituacao");
				}
			}
		}

		/// <summary>
		/// NumeroRenegociacoes do Lancamento
		/// </summary>
		public string NumeroRenegociacoes
		{
			get
			{
				return _numeroRenegociacoes;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_numeroRenegociacoes.Equals(value))
				{
					_numeroRenegociacoes = value;
					PropertyHasChanged("NumeroRenegociacoes");
				}
			}
		}

		/// <summary>
		/// EmailEnviado do Lancamento
		/// </summary>
		public string EmailEnviado
		{
			get { return _emailEnviado; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_emailEnviado.Equals(value))
				{
					_emailEnviado = value;
					PropertyHasChanged("EmailEnviado");
				}
			}
		}

		/// <summary>
		/// EmailEnviadoDataHoraDe do Lancamento
		/// </summary>
		public string EmailEnviadoDataHoraDe
		{
			get
			{
				return _emailEnviadoDataHoraDe;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_emailEnviadoDataHoraDe.Equals(value))
				{
					_emailEnviadoDataHoraDe = value;
					PropertyHasChanged("EmailEnviadoDataHoraDe");
				}
			}
		}

		public DateTime? EmailEnviadoDataHoraDe_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_emailEnviadoDataHoraDe))
					return null;
				else
					return System.DateTime.Parse(_emailEnviadoDataHoraDe);
			}
			set
			{
				if(!value.HasValue)
					EmailEnviadoDataHoraDe = string.Empty;
				else
					EmailEnviadoDataHoraDe = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// EmailEnviadoDataHoraAte do Lancamento
		/// </summary>
		public string EmailEnviadoDataHoraAte
		{
			get
			{
				return _emailEnviadoDataHoraAte;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				// Se a data final do filtro for menor que a inicial, a final recebe o valor da inicial.
				DateTime dataDe, dataAte;
				// Same clamping as the entry range, applied to the sent-email dates.
				if (_emailEnviadoDataHoraDe != String.Empty && value != String.Empty
					&& System.DateTime.TryParse(_emailEnviadoDataHoraDe, out dataDe)
					&& System.DateTime.TryParse(value, out dataAte))
				{
					if ((DateTime.Compare(dataDe, dataAte) > 0))
					{
						value = _emailEnviadoDataHoraDe;
					}
				}
				if(!_emailEnviadoDataHoraAte.Equals(value))
				{
					_emailEnviadoDataHoraAte = value;
					PropertyHasChanged("EmailEnviadoDataHoraAte");
				}
			}
		}

		/// <summary>
		/// Writes through EmailEnviadoDataHoraAte, so the clamp to the sent-date start applies here
		/// too.
		/// </summary>
		public DateTime? EmailEnviadoDataHoraAte_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_emailEnviadoDataHoraAte))
					return null;
				else
					return System.DateTime.Parse(_emailEnviadoDataHoraAte);
			}
			set
			{
				if(!value.HasValue)
					EmailEnviadoDataHoraAte = string.Empty;
				else
					EmailEnviadoDataHoraAte = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// ValorRetencoes do Lancamento
		/// </summary>
		public string ValorRetencoes
		{
			get { return _valorRetencoes; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_valorRetencoes.Equals(value))
				{
					_valorRetencoes = value;
					PropertyHasChanged("ValorRetencoes");
				}
			}
		}

		/// <summary>
		/// ValorDescontos do Lancamento
		/// </summary>
		public string ValorDescontos
		{
			get
			{
				return _valorDescontos;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_valorDescontos.Equals(value))
				{
					_valorDescontos = value;
					PropertyHasChanged("ValorDescontos");
				}
			}
		}

		/// <summary>
		/// ValorMultaJuros do Lancamento
		/// </summary>
		public string ValorMultaJuros
		{
			get { return _valorMultaJuros; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_valorMultaJuros.Equals(value))
				{
					_valorMultaJuros = value;
					PropertyHasChanged("ValorMultaJuros");
				}
			}
		}

		/// <summary>
		/// ContaControleDestinoId do Lancamento
		/// </summary>
		public Guid ContaControleDestinoId
		{
			get
			{
				return _contaControleDestinoId;
			}
			set
			{
				if(!_contaControleDestinoId.Equals(value))
				{
					_contaControleDestinoId = value;
					PropertyHasChanged("ContaControleDestinoId");
				}
			}
		}

		/// <summary>
		/// ContaControleDestinoNome do Lancamento
		/// </summary>
		public string ContaControleDestinoNome
		{
			get
			{
				return _contaControleDestinoNome;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_contaControleDestinoNome.Equals(value))
				{
					_contaControleDestinoNome = value;
					PropertyHasChanged("ContaControleDestinoNome");
				}
			}
		}

		/// <summary>
		/// Excluido do Lancamento
		/// </summary>
		public string Excluido
		{
			get { return _excluido; }
			set
			{
				if(value == null) { value = string.Empty; }
				// With null turned into empty, the Excluido clause disappears completely, which
				// differs from the default text that filters for 0.
				if(!_excluido.Equals(value))
				{
					_excluido = value;
					PropertyHasChanged("Excluido");
				}
			}
		}

		public string LancamentoTipo
		{
			get { return _lancamentoTipo; }
			set
			{
				if (value == null) { value = string.Empty; }
				if (!_lancamentoTipo.Equals(value))
				{
					_lancamentoTipo = value;
					PropertyHasChanged("LancamentoTipo");
				}
			}
		}

		/// <summary>
		/// DescricaoPadrao do Lancamento
		/// </summary>
		public string DescricaoPadrao
		{
			get
			{
				return _descricaoPadrao;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_descricaoPadrao.Equals(value))
				{
					_descricaoPadrao = value;
					PropertyHasChanged("DescricaoPadrao");
				}
			}
		}

		/// <summary>
		/// NumeroPedido do Lancamento
		/// </summary>
		public string NumeroPedido
		{
			get { return _numeroPedido; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_numeroPedido.Equals(value))
				{
					_numeroPedido = value;
					PropertyHasChanged("NumeroPedido");
				}
			}
		}

		/// <summary>
		/// GrupoGerencialId do Lancamento
		/// </summary>
		public Guid GrupoGerencialId
		{
			get
			{
				return _grupoGerencialId;
			}
			set
			{
				if(!_grupoGerencialId.Equals(value))
				{
					_grupoGerencialId = value;
					PropertyHasChanged("GrupoGerencialId");
				}
			}
		}

		/// <summary>
		/// Marked as a primary key for data-binding metadata, like Id; the attribute has no effect
		/// on GetFilter.
		/// </summary>
		[DataObjectField(true, false)]
		public Guid UnidadeOrganizacionalId
		{
			get
			{
				return _unidadeOrganizacionalId;
			}
			set
			{
				if (!_unidadeOrganizacionalId.Equals(value))
				{
					_unidadeOrganizacionalId = value;
					PropertyHasChanged("UnidadeOrganizacionalId");
				}
			}
		}

		public string UnidadeOrganizacionalNomeIdentificacaoRapida
		{
			get
			{
				return _unidadeOrganizacionalNomeIdentificacaoRapida;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_unidadeOrganizacionalNomeIdentificacaoRapida.Equals(value))
				{
					_unidadeOrganizacionalNomeIdentificacaoRapida = value;
					PropertyHasChanged("UnidadeOrganizacionalNomeIdentificacaoRapida");
				}
			}
		}

		public string UnidadeOrganizacionalNomeRazaoSocial
		{
			get
			{
				return _unidadeOrganizacionalNomeRazaoSocial;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_unidadeOrganizacionalNomeRazaoSocial.Equals(value))
				{
					_unidadeOrganizacionalNomeRazaoSocial = value;
					PropertyHasChanged("UnidadeOrganizacionalNomeRazaoSocial");
				}
			}
		}

		/// <summary>
		/// MotivoExclusao do Lancamento
		/// </summary>
		public string MotivoExclusao
		{
			get { return _motivoExclusao; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_motivoExclusao.Equals(value))
				{
					_motivoExclusao = value;
					PropertyHasChanged("MotivoExclusao");
				}
			}
		}

		public string MotivoExclusaoPadrao
		{
			get
			{
				return _motivoExclusaoPadrao;
			}
			set
			{
				if (value == null) { value = string.Empty; }
				if (!_motivoExclusaoPadrao.Equals(value))
				{
					_motivoExclusaoPadrao = value;
					PropertyHasChanged("MotivoExclusaoPadrao");
				}
			}
		}

		/// <summary>
		/// InformacaoFaturamento do Lancamento
		/// </summary>
		public string InformacaoFaturamento
		{
			get { return _informacaoFaturamento; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_informacaoFaturamento.Equals(value))
				{
					_informacaoFaturamento = value;
					PropertyHasChanged("InformacaoFaturamento");
				}
			}
		}

		/// <summary>
		/// Sequencia do Lancamento
		/// </summary>
		public string Sequencia
		{
			get
			{
				return _sequencia;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_sequencia.Equals(value))
				{
					_sequencia = value;
					PropertyHasChanged("Sequencia");
				}
			}
		}

		/// <summary>
		/// SistemaRemoto do Lancamento
		/// </summary>
		public string SistemaRemoto
		{
			get
			{
				return _sistemaRemoto;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_sistemaRemoto.Equals(value))
				{
					_sistemaRemoto = value;
					PropertyHasChanged("SistemaRemoto");
				}
			}
		}

		/// <summary>
		/// BoletoNossoNumeroAtivo do Lancamento
		/// </summary>
		public string BoletoNossoNumeroAtivo
		{
			get
			{
				return _boletoNossoNumeroAtivo;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_boletoNossoNumeroAtivo.Equals(value))
				{
					_boletoNossoNumeroAtivo = value;
					PropertyHasChanged("BoletoNossoNumeroAtivo");
				}
			}
		}

		public string BoletoValorPago
		{
			get
			{
				return _boletoValorPago;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_boletoValorPago.Equals(value))
				{
					_boletoValorPago = value;
					PropertyHasChanged("BoletoValorPago");
				}
			}
		}

		/// <summary>
		/// NumeroNfseAtiva do Lancamento
		/// </summary>
		public string NumeroNfseAtiva
		{
			get
			{
				return _numeroNfseAtiva;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_numeroNfseAtiva.Equals(value))
				{
					_numeroNfseAtiva = value;
					PropertyHasChanged("NumeroNfseAtiva");
				}
			}
		}

		/// <summary>
		/// NumeroRPSAtivo do Lancamento
		/// </summary>
		public string NumeroRPSAtivo
		{
			get
			{
				return _numeroRPSAtivo;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_numeroRPSAtivo.Equals(value))
				{
					_numeroRPSAtivo = value;
					PropertyHasChanged("NumeroRPSAtivo");
				}
			}
		}

		/// <summary>
		/// Like the credit/debit _Edit properties, this setter writes the field directly, so no
		/// PropertyHasChanged is raised.
		/// </summary>
		public DateTime? NfseCompetenciaDataDe_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_nfseCompetenciaDataDe))
					return null;
				else
					return System.DateTime.Parse(_nfseCompetenciaDataDe);
			}
			set
			{
				if(!value.HasValue)
					_nfseCompetenciaDataDe = string.Empty;
				else
					_nfseCompetenciaDataDe = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// Writes _nfseCompetenciaDataAte directly, with no clamping against the start and no
		/// notification.
		/// </summary>
		public DateTime? NfseCompetenciaDataAte_Edit
		{
			get
			{
				if(string.IsNullOrEmpty(_nfseCompetenciaDataAte))
					return null;
				else
					return System.DateTime.Parse(_nfseCompetenciaDataAte);
			}
			set
			{
				if(!value.HasValue)
					_nfseCompetenciaDataAte = string.Empty;
				else
					_nfseCompetenciaDataAte = value.Value.ToShortDateString();
			}
		}

		/// <summary>
		/// PagamentoDuplicado do Lancamento
		/// </summary>
		public string PagamentoDuplicado
		{
			get
			{
				return _pagamentoDuplicado;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_pagamentoDuplicado.Equals(value))
				{
					_pagamentoDuplicado = value;
					PropertyHasChanged("PagamentoDuplicado");
				}
			}
		}

		/// <summary>
		/// UltimaAlteracaoDataHoraDe do Lancamento
		/// </summary>
		public string UltimaAlteracaoDataHoraDe
		{
			get { return _ultimaAlteracaoDataHoraDe; }
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_ultimaAlteracaoDataHoraDe.Equals(value))
				{
					_ultimaAlteracaoDataHoraDe = value;
					PropertyHasChanged("UltimaAlteracaoDataHoraDe");
				}
			}
		}

		/// <summary>
		/// UltimaAlteracaoDataHoraAte do Lancamento
		/// </summary>
		public string UltimaAlteracaoDataHoraAte
		{
			get
			{
				return _ultimaAlteracaoDataHoraAte;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_ultimaAlteracaoDataHoraAte.Equals(value))
				{
					_ultimaAlteracaoDataHoraAte = value;
					PropertyHasChanged("UltimaAlteracaoDataHoraAte");
				}
			}
		}

		/// <summary>
		/// UltimaAlteracaoUsuario do Lancamento
		/// </summary>
		public string UltimaAlteracaoUsuario
		{
			get
			{
				return _ultimaAlteracaoUsuario;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_ultimaAlteracaoUsuario.Equals(value))
				{
					_ultimaAlteracaoUsuario = value;
					PropertyHasChanged("UltimaAlteracaoUsuario");
				}
			}
		}

		/// <summary>
		/// EntradaUsuario do Lancamento
		/// </summary>
		public string EntradaUsuario
		{
			get
			{
				return _entradaUsuario;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_entradaUsuario.Equals(value))
				{
					_entradaUsuario = value;
					PropertyHasChanged("EntradaUsuario");
				}
			}
		}

		/// <summary>
		/// PagamentoValorInferior do Lancamento
		/// </summary>
		public string PagamentoValorInferior
		{
			get
			{
				return _pagamentoValorInferior;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_pagamentoValorInferior.Equals(value))
				{
					_pagamentoValorInferior = value;
					PropertyHasChanged("PagamentoValorInferior");
				}
			}
		}

		public string Saldo
		{
			get
			{
				return _saldo;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_saldo.Equals(value))
				{
					_saldo = value;
					PropertyHasChanged("Saldo");
				}
			}
		}

		/// <summary>
		/// ConciliacaoTransacaoHash do Lancamento
		/// </summary>
		public string ConciliacaoTransacaoHash
		{
			get
			{
				return _conciliacaoTransacaoHash;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_conciliacaoTransacaoHash.Equals(value))
				{
					_conciliacaoTransacaoHash = value;
					PropertyHasChanged("ConciliacaoTransacaoHash");
				}
			}
		}

		/// <summary>
		/// CentroCustoId do Lancamento
		/// </summary>
		public Guid CentroCustoId
		{
			get { return _centroCustoId; }
			set
			{
				if(!_centroCustoId.Equals(value))
				{
					_centroCustoId = value;
					PropertyHasChanged("CentroCustoId");
				}
			}
		}

		/// <summary>
		/// CentroCustoNome do Lancamento
		/// </summary>
		public string CentroCustoNome
		{
			get
			{
				return _centroCustoNome;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_centroCustoNome.Equals(value))
				{
					_centroCustoNome = value;
					PropertyHasChanged("CentroCustoNome");
				}
			}
		}

		/// <summary>
		/// CentroCustoCodigo do Lancamento
		/// </summary>
		public string CentroCustoCodigo
		{
			get
			{
				return _centroCustoCodigo;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_centroCustoCodigo.Equals(value))
				{
					_centroCustoCodigo = value;
					PropertyHasChanged("CentroCustoCodigo");
				}
			}
		}

		/// <summary>
		/// CentroCustoNivel do Lancamento
		/// </summary>
		public string CentroCustoNivel
		{
			get
			{
				return _centroCustoNivel;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_centroCustoNivel.Equals(value))
				{
					_centroCustoNivel = value;
					PropertyHasChanged("CentroCustoNivel");
				}
			}
		}

		/// <summary>
		/// PlanoContaId do Lancamento
		/// </summary>
		public Guid PlanoContaId
		{
			get
			{
				return _planoContaId;
			}
			set
			{
				if(!_planoContaId.Equals(value))
				{
					_planoContaId = value;
					PropertyHasChanged("PlanoContaId");
				}
			}
		}

		/// <summary>
		/// PlanoContaNome do Lancamento
		/// </summary>
		public string PlanoContaNome
		{
			get
			{
				return _planoContaNome;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_planoContaNome.Equals(value))
				{
					_planoContaNome = value;
					PropertyHasChanged("PlanoContaNome");
				}
			}
		}

		/// <summary>
		/// PlanoContaCodigo do Lancamento
		/// </summary>
		public string PlanoContaCodigo
		{
			get
			{
				return _planoContaCodigo;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_planoContaCodigo.Equals(value))
				{
					_planoContaCodigo = value;
					PropertyHasChanged("PlanoContaCodigo");
				}
			}
		}

		/// <summary>
		/// PlanoContaNivel do Lancamento
		/// </summary>
		public string PlanoContaNivel
		{
			get
			{
				return _planoContaNivel;
			}
			set
			{
				if(value == null) { value = string.Empty; }
				if(!_planoContaNivel.Equals(value))
				{
					_planoContaNivel = value;
					PropertyHasChanged("PlanoContaNivel");
				}
			}
		}

		public string GenericFilter
		{
			get
			{
				return _genericFilter;
			}
			set
			{
				if (value == null) { value = string.Empty; }
				// GetFilter tests this value only against string.Empty, which is enough because
				// null is turned into empty here.
				if (!_genericFilter.Equals(value))
				{
					_genericFilter = value;
					PropertyHasChanged("GenericFilter");
				}
			}
		}

		#endregion

		#region Métodos

		/// <summary>
		/// Construtor
		/// </summary>
		public static LancamentoPesquisa New()
		{
			// The constructor is private, so this factory is the way to create a search object
			// from outside the class; every criterion starts empty or Guid.Empty except Excluido.
			return new LancamentoPesquisa();
		}

		/// <summary>
		/// Retorna o Filtro montado
		/// </summary>
		public string GetFilter()
		{
			CultureInfo culture = new CultureInfo("en-US");
			StringBuilder builder = new StringBuilder();

			// Each clause ends with ' AND ' so any combination can be appended; the trailing
			// connector is cut at the end. The order of these checks is the order of clauses in
			// the output.
			if (_id != Guid.Empty) builder.Append(FilterParser.Format("Id = '{0}' AND ", _id));
			if (_contaControleId != Guid.Empty) builder.Append(FilterParser.Format("ContaControleId = '{0}' AND ", _contaControleId));
			// ND is treated like an empty value and produces no clause.
			if (!string.IsNullOrEmpty(_contaControleTipo) && _contaControleTipo != "ND") builder.Append(FilterParser.Format("ContaControleTipo LIKE '%{0}%' AND ", _contaControleTipo));
			if (!string.IsNullOrEmpty(_contaControleNome)) builder.Append(FilterParser.Format("ContaControleNome LIKE '%{0}%' AND ", _contaControleNome));
	
			if (!string.IsNullOrEmpty(_dataDe))
			{
				DateTime dataDe = DateTime.MinValue;
				// TryParse leaves DateTime.MinValue when it fails, and the check below uses that
				// to skip an unreadable start silently.
				DateTime.TryParse(_dataDe, out dataDe);
				if (dataDe != DateTime.MinValue)
					builder.Append(FilterParser.Format("Data >= '{0}' AND ", dataDe));
			}
			if (!string.IsNullOrEmpty(_dataAte))
			{
				DateTime dataAte = DateTime.MinValue;
				if (System.DateTime.TryParse(_dataAte, out dataAte))
				{
					// The end is moved one day forward and compared with '<', so the whole end day
					// is included. Example: an end on day 5 becomes '< day 6', so a record at
					// 23:59 on day 5 still matches.
					dataAte = dataAte.AddDays(1);
				}
				// A failed parse leaves MinValue unshifted, so the clause is skipped rather than
				// filtering on the earliest date.
				if (dataAte != DateTime.MinValue)
					builder.Append(FilterParser.Format("Data < '{0}' AND ", dataAte));
			}
			if (!string.IsNullOrEmpty(_documentoTipoNome)) builder.Append(FilterParser.Format("DocumentoTipoNome LIKE '%{0}%' AND ", _documentoTipoNome));
			if (!string.IsNullOrEmpty(_formaPagamentoEmitirBoleto)) builder.Append(FilterParser.Format("FormaPagamentoEmitirBoleto LIKE '{0}' AND ", _formaPagamentoEmitirBoleto));
			if (!string.IsNullOrEmpty(_documentoNumero)) builder.Append(FilterParser.Format("DocumentoNumero LIKE '%{0}%' AND ", _documentoNumero));
			if (!string.IsNullOrEmpty(_notaFiscalNumero)) builder.Append(FilterParser.Format("NotaFiscalNumero LIKE '%{0}%' AND ", _notaFiscalNumero));
			if (!string.IsNullOrEmpty(_descricao)) builder.Append(FilterParser.Format("Descricao LIKE '%{0}%' AND ", _descricao));
			if (!string.IsNullOrEmpty(_referencia)) builder.Append(FilterParser.Format("Referencia LIKE '%{0}%' AND ", _referencia));
			if (!string.IsNullOrEmpty(_valorBruto))
			{
				decimal valorBruto = 0;
				// The TryParse result is not checked: unreadable text leaves 0, and a clause
				// comparing ValorBruto with 0 is still appended. Parsing uses the current culture,
				// so the same digits with a comma or a point can read differently on other
				// machines.
				decimal.TryParse(_valorBruto, out valorBruto);
				builder.Append(FilterParser.Format("ValorBruto = '{0}' AND ", valorBruto));
			}
			if (!string.IsNullOrEmpty(_valor))
			{
				decimal valor = 0;
				// Same handling as ValorBruto: unreadable text yields a 'Valor =' clause with 0.
				decimal.TryParse(_valor, out valor);
				builder.Append(FilterParser.Format("Valor = '{0}' AND ", valor));
			}
			// ValorPrevisto is not parsed and is compared as text with wildcard-free LIKE.
			if (!string.IsNullOrEmpty(_valorPrevisto)) builder.Append(FilterParser.Format("ValorPrevisto LIKE '{0}' AND ", _valorPrevisto));
			if (!string.IsNullOrEmpty(_verObservacoes)) builder.Append(FilterParser.Format("VerObservacoes LIKE '{0}' AND ", _verObservacoes));
			if (_contatoId != Guid.Empty) builder.Append(FilterParser.Format("ContatoId = '{0}' AND ", _contatoId));
			if (!string.IsNullOrEmpty(_contatoCpfCnpj)) builder.Append(FilterParser.Format("ContatoCpfCnpj LIKE '%{0}%' AND ", _contatoCpfCnpj));
			if (!string.IsNullOrEmpty(_contatoNomeRazaoSocial)) builder.Append(FilterParser.Format("ContatoNomeRazaoSocial LIKE '%{0}%' AND ", _contatoNomeRazaoSocial));
			if (!string.IsNullOrEmpty(_contatoNomeFantasia)) builder.Append(FilterParser.Format("ContatoNomeFantasia LIKE '%{0}%' AND ", _contatoNomeFantasia));
			if (!string.IsNullOrEmpty(_contatoMunicipio)) builder.Append(FilterParser.Format("ContatoMunicipio LIKE '%{0}%' AND ", _contatoMunicipio));
			if (!string.IsNullOrEmpty(_contatoUf)) builder.Append(FilterParser.Format("ContatoUf LIKE '%{0}%' AND ", _contatoUf));
			if (_contratoId != Guid.Empty) builder.Append(FilterParser.Format("ContratoId = '{0}' AND ", _contratoId));
			if (!string.IsNullOrEmpty(_contratoNumero)) builder.Append(FilterParser.Format("ContratoNumero LIKE '%{0}%' AND ", _contratoNumero));
			if (!string.IsNullOrEmpty(_entradaDataHoraDe))
			{
				DateTime entradaDataHoraDe = DateTime.MinValue;
				// Same MinValue-on-failure rule as the Data start: an unreadable entry start adds
				// nothing.
				DateTime.TryParse(_entradaDataHoraDe, out entradaDataHoraDe);
				if (entradaDataHoraDe != DateTime.MinValue)
					builder.Append(FilterParser.Format("EntradaDataHora >= '{0}' AND ", entradaDataHoraDe));
			}
			if (!string.IsNullOrEmpty(_entradaDataHoraAte))
			{
				DateTime entradaDataHoraAte = DateTime.MinValue;
				if (System.DateTime.TryParse(_entradaDataHoraAte, out entradaDataHoraAte))
				{
					// One extra day with '<' includes the whole end day of the entry range.
					entradaDataHoraAte = entradaDataHoraAte.AddDays(1);
				}

				if (entradaDataHoraAte != DateTime.MinValue)
					builder.Append(FilterParser.Format("EntradaDataHora < '{0}' AND ", entradaDataHoraAte));
			}

			if (!string.IsNullOrEmpty(_creditoDebitoDataDe))
			{
				DateTime creditoDebitoDataDe = DateTime.MinValue;
				DateTime.TryParse(_creditoDebitoDataDe, out creditoDebitoDataDe);
				if (creditoDebitoDataDe != DateTime.MinValue)
				{
					// With IncluirPendentes set, a row passes this bound if its Data is in range
					// or its ContaControleTipo is not 'CA'; without it, the row must be 'CA' and
					// in range. The parentheses keep the OR from leaking into the surrounding AND
					// chain.
					if (this._incluirPendentes)
						builder.Append(FilterParser.Format("(Data >= '{0}' OR ContaControleTipo != 'CA') AND ", creditoDebitoDataDe));
					else
						builder.Append(FilterParser.Format("(Data >= '{0}' AND ContaControleTipo = 'CA') AND ", creditoDebitoDataDe)); 
				}
			}
			if (!string.IsNullOrEmpty(_creditoDebitoDataAte))
			{
				DateTime creditoDebitoDataAte = DateTime.MinValue;
				if (System.DateTime.TryParse(_creditoDebitoDataAte, out creditoDebitoDataAte))
				{
					// Shifted one day forward like the other end bounds, so the full end day
					// counts.
					creditoDebitoDataAte = creditoDebitoDataAte.AddDays(1);
				}

				if (creditoDebitoDataAte != DateTime.MinValue)
				{
					// Same choice as for the start bound; with both bounds set and
					// IncluirPendentes off, 'CA' is tested twice, which does not change the
					// result.
					if (this._incluirPendentes)
						builder.Append(FilterParser.Format("(Data < '{0}' OR ContaControleTipo != 'CA') AND ", creditoDebitoDataAte));
					else
						builder.Append(FilterParser.Format("(Data < '{0}' AND ContaControleTipo = 'CA') AND ", creditoDebitoDataAte));
				}
			}

			if (!string.IsNullOrEmpty(_competenciaDataDe))
			{
				DateTime competenciaDataDe = DateTime.MinValue;
				DateTime.TryParse(_competenciaDataDe, out competenciaDataDe);
				// Filters the CompetenciaData column with the start as inclusive lower bound.
				if (competenciaDataDe != DateTime.MinValue)
					builder.Append(FilterParser.Format("CompetenciaData >= '{0}' AND ", competenciaDataDe));
			}
			if (!string.IsNullOrEmpty(_competenciaDataAte))
			{
				DateTime competenciaDataAte = DateTime.MinValue;
				if (System.DateTime.TryParse(_competenciaDataAte, out competenciaDataAte))
				{
					// The competency end includes its whole day through the one-day shift and '<'.
					competenciaDataAte = competenciaDataAte.AddDays(1);
				}

				if (competenciaDataAte != DateTime.MinValue)
					builder.Append(FilterParser.Format("CompetenciaData < '{0}' AND ", competenciaDataAte));
			}
			// Flag-like text criteria are passed as typed with LIKE and no wildcards.
			if (!string.IsNullOrEmpty(_verificado)) builder.Append(FilterParser.Format("Verificado LIKE '{0}' AND ", _verificado));
			if (!string.IsNullOrEmpty(_confirmado)) builder.Append(FilterParser.Format("Confirmado LIKE '{0}' AND ", _confirmado));
			if (!string.IsNullOrEmpty(_movimentacaoInterna)) builder.Append(FilterParser.Format("MovimentacaoInterna LIKE '{0}' AND ", _movimentacaoInterna));
			if (_contaCapitalOrigemId != Guid.Empty) builder.Append(FilterParser.Format("ContaCapitalOrigemId = '{0}' AND ", _contaCapitalOrigemId));
			if (!string.IsNullOrEmpty(_contaCapitalOrigemNome)) builder.Append(FilterParser.Format("ContaCapitalOrigemNome LIKE '%{0}%' AND ", _contaCapitalOrigemNome));
			if (_contaCapitalDestinoId != Guid.Empty) builder.Append(FilterParser.Format("ContaCapitalDestinoId = '{0}' AND ", _contaCapitalDestinoId));
			if (!string.IsNullOrEmpty(_contaCapitalDestinoNome)) builder.Append(FilterParser.Format("ContaCapitalDestinoNome LIKE '%{0}%' AND ", _contaCapitalDestinoNome));
			if (!string.IsNullOrEmpty(_banco)) builder.Append(FilterParser.Format("Banco LIKE '%{0}%' AND ", _banco));
			if (!string.IsNullOrEmpty(_agencia)) builder.Append(FilterParser.Format("Agencia LIKE '%{0}%' AND ", _agencia));
			if (!string.IsNullOrEmpty(_conta)) builder.Append(FilterParser.Format("Conta LIKE '%{0}%' AND ", _conta));
			if (!string.IsNullOrEmpty(_chequeNumero)) builder.Append(FilterParser.Format("ChequeNumero LIKE '%{0}%' AND ", _chequeNumero));
			if (!string.IsNullOrEmpty(_observacoes)) builder.Append(FilterParser.Format("Observacoes LIKE '{0}' AND ", _observacoes));
			if (!string.IsNullOrEmpty(_adicionalCobranca)) builder.Append(FilterParser.Format("AdicionalCobranca LIKE '{0}' AND ", _adicionalCobranca));
			if (!string.IsNullOrEmpty(_cobrancaProximoContatoDataDe))
			{
				DateTime cobrancaProximoContatoDataDe = DateTime.MinValue;
				DateTime.TryParse(_cobrancaProximoContatoDataDe, out cobrancaProximoContatoDataDe);
				// An unreadable next-contact start leaves MinValue and is skipped.
				if (cobrancaProximoContatoDataDe != DateTime.MinValue)
					builder.Append(FilterParser.Format("CobrancaProximoContatoData >= '{0}' AND ", cobrancaProximoContatoDataDe));
			}
			if (!string.IsNullOrEmpty(_cobrancaProximoContatoDataAte))
			{
				DateTime cobrancaProximoContatoDataAte = DateTime.MinValue;
				if (System.DateTime.TryParse(_cobrancaProximoContatoDataAte, out cobrancaProximoContatoDataAte))
				{
					// Next-contact end is shifted one day forward, so the full end day counts.
					cobrancaProximoContatoDataAte = cobrancaProximoContatoDataAte.AddDays(1);
				}

				if (cobrancaProximoContatoDataAte != DateTime.MinValue)
					builder.Append(FilterParser.Format("CobrancaProximoContatoData < '{0}' AND ", cobrancaProximoContatoDataAte));
			}
			if (!string.IsNullOrEmpty(_cobrancaSituacao)) builder.Append(FilterParser.Format("CobrancaSituacao LIKE '%{0}%' AND ", _cobrancaSituacao));
			if (!string.IsNullOrEmpty(_numeroRenegociacoes)) builder.Append(FilterParser.Format("NumeroRenegociacoes LIKE '{0}' AND ", _numeroRenegociacoes));
			if (!string.IsNullOrEmpty(_emailEnviado)) builder.Append(FilterParser.Format("EmailEnviado LIKE '{0}' AND ", _emailEnviado));
			if (!string.IsNullOrEmpty(_emailEnviadoDataHoraDe))
			{
				DateTime emailEnviadoDataHoraDe = DateTime.MinValue;
				DateTime.TryParse(_emailEnviadoDataHoraDe, out emailEnviadoDataHoraDe);
				// An unreadable sent-date start leaves MinValue and is skipped.
				if (emailEnviadoDataHoraDe != DateTime.MinValue)
					builder.Append(FilterParser.Format("EmailEnviadoDataHora >= '{0}' AND ", emailEnviadoDataHoraDe));
			}
			if (!string.IsNullOrEmpty(_emailEnviadoDataHoraAte))
			{
				DateTime emailEnviadoDataHoraAte = DateTime.MinValue;
				if (System.DateTime.TryParse(_emailEnviadoDataHoraAte, out emailEnviadoDataHoraAte))
				{
					// Sent-date end is shifted one day forward, so the full end day counts.
					emailEnviadoDataHoraAte = emailEnviadoDataHoraAte.AddDays(1);
				}

				if (emailEnviadoDataHoraAte != DateTime.MinValue)
					builder.Append(FilterParser.Format("EmailEnviadoDataHora < '{0}' AND ", emailEnviadoDataHoraAte));
			}
			if (!string.IsNullOrEmpty(_valorRetencoes))
			{
				decimal valorRetencoes = 0;
				decimal.TryParse(_valorRetencoes, out valorRetencoes);
				// Retention, discount and fine/interest amounts are parsed to decimal, with 0 when
				// parsing fails, and then compared with LIKE rather than '='.
				builder.Append(FilterParser.Format("ValorRetencoes LIKE '{0}' AND ", valorRetencoes));
			}
			if (!string.IsNullOrEmpty(_valorDescontos))
			{
				decimal valorDescontos = 0;
				decimal.TryParse(_valorDescontos, out valorDescontos);
				builder.Append(FilterParser.Format("ValorDescontos LIKE '{0}' AND ", valorDescontos));
			}
			if (!string.IsNullOrEmpty(_valorMultaJuros))
			{
				decimal valorMultaJuros = 0;
				decimal.TryParse(_valorMultaJuros, out valorMultaJuros);
				builder.Append(FilterParser.Format("ValorMultaJuros LIKE '{0}' AND ", valorMultaJuros));
			}
			if (_contaControleDestinoId != Guid.Empty) builder.Append(FilterParser.Format("ContaControleDestinoId = '{0}' AND ", _contaControleDestinoId));
			if (!string.IsNullOrEmpty(_contaControleDestinoNome)) builder.Append(FilterParser.Format("ContaControleDestinoNome LIKE '%{0}%' AND ", _contaControleDestinoNome));
			// Convert.ToBoolean accepts only true or false text (case-insensitive) and throws
			// FormatException otherwise, which aborts the whole build; the boolean is written as 1
			// or 0.
			if (!string.IsNullOrEmpty(_excluido)) builder.Append(FilterParser.Format("Excluido LIKE '{0}' AND ", Convert.ToBoolean(_excluido) ? 1 : 0));
			if (!string.IsNullOrEmpty(_lancamentoTipo)) builder.Append(FilterParser.Format("LancamentoTipo LIKE '{0}' AND ", _lancamentoTipo));
			if (!string.IsNullOrEmpty(_descricaoPadrao)) builder.Append(FilterParser.Format("DescricaoPadrao LIKE '{0}' AND ", _descricaoPadrao));
			if (!string.IsNullOrEmpty(_numeroPedido)) builder.Append(FilterParser.Format("NumeroPedido LIKE '%{0}%' AND ", _numeroPedido));
			if (_grupoGerencialId != Guid.Empty) builder.Append(FilterParser.Format("GrupoGerencialId = '{0}' AND ", _grupoGerencialId));
			if (_unidadeOrganizacionalId != Guid.Empty) builder.Append(FilterParser.Format("UnidadeOrganizacionalId = '{0}' AND ", _unidadeOrganizacionalId));
			if (!string.IsNullOrEmpty(_unidadeOrganizacionalNomeIdentificacaoRapida)) builder.Append(FilterParser.Format("UnidadeOrganizacionalNomeIdentificacaoRapida LIKE '%{0}%' AND ", _unidadeOrganizacionalNomeIdentificacaoRapida));
			if (!string.IsNullOrEmpty(_unidadeOrganizacionalNomeRazaoSocial)) builder.Append(FilterParser.Format("UnidadeOrganizacionalNomeRazaoSocial LIKE '%{0}%' AND ", _unidadeOrganizacionalNomeRazaoSocial));
			if (!string.IsNullOrEmpty(_motivoExclusao)) builder.Append(FilterParser.Format("MotivoExclusao LIKE '%{0}%' AND ", _motivoExclusao));
			if (!string.IsNullOrEmpty(_motivoExclusaoPadrao)) builder.Append(FilterParser.Format("MotivoExclusaoPadrao LIKE '{0}' AND ", _motivoExclusaoPadrao));
			if (!string.IsNullOrEmpty(_informacaoFaturamento)) builder.Append(FilterParser.Format("InformacaoFaturamento LIKE '{0}' AND ", _informacaoFaturamento));
			if (!string.IsNullOrEmpty(_sequencia)) builder.Append(FilterParser.Format("Sequencia LIKE '{0}' AND ", _sequencia));
			if (!string.IsNullOrEmpty(_sistemaRemoto)) builder.Append(FilterParser.Format("SistemaRemoto LIKE '%{0}%' AND ", _sistemaRemoto));
			if (!string.IsNullOrEmpty(_boletoNossoNumeroAtivo)) builder.Append(FilterParser.Format("BoletoNossoNumeroAtivo LIKE '{0}' AND ", _boletoNossoNumeroAtivo));
			if (!string.IsNullOrEmpty(_boletoValorPago)) builder.Append(FilterParser.Format("BoletoValorPago LIKE '{0}' AND ", _boletoValorPago));
			if (!string.IsNullOrEmpty(_numeroNfseAtiva)) builder.Append(FilterParser.Format("NumeroNfseAtiva LIKE '%{0}%' AND ", _numeroNfseAtiva));
			if (!string.IsNullOrEmpty(_numeroRPSAtivo)) builder.Append(FilterParser.Format("NumeroRPSAtivo LIKE '{0}' AND ", _numeroRPSAtivo));
			if (!string.IsNullOrEmpty(_nfseCompetenciaDataDe))
			{
				DateTime nfseCompetenciaDataDe = DateTime.MinValue;
				DateTime.TryParse(_nfseCompetenciaDataDe, out nfseCompetenciaDataDe);
				// The Nfse range filters the NfseCompetencia column, with the start inclusive.
				if (nfseCompetenciaDataDe != DateTime.MinValue)
					builder.Append(FilterParser.Format("NfseCompetencia >= '{0}' AND ", nfseCompetenciaDataDe));
			}
			if (!string.IsNullOrEmpty(_nfseCompetenciaDataAte))
			{
				DateTime nfseCompetenciaDataAte = DateTime.MinValue;
				if (System.DateTime.TryParse(_nfseCompetenciaDataAte, out nfseCompetenciaDataAte))
				{
					// The Nfse end includes its whole day through the one-day shift and '<'.
					nfseCompetenciaDataAte = nfseCompetenciaDataAte.AddDays(1);
				}

				if (nfseCompetenciaDataAte != DateTime.MinValue)
					builder.Append(FilterParser.Format("NfseCompetencia < '{0}' AND ", nfseCompetenciaDataAte));
			}
			if (!string.IsNullOrEmpty(_pagamentoDuplicado)) builder.Append(FilterParser.Format("PagamentoDuplicado LIKE '{0}' AND ", _pagamentoDuplicado));
			if (!string.IsNullOrEmpty(_ultimaAlteracaoDataHoraDe))
			{
				DateTime ultimaAlteracaoDataHoraDe = DateTime.MinValue;
				DateTime.TryParse(_ultimaAlteracaoDataHoraDe, out ultimaAlteracaoDataHoraDe);
				// Last-change start is inclusive; unreadable text is skipped through the MinValue
				// check.
				if (ultimaAlteracaoDataHoraDe != DateTime.MinValue)
					builder.Append(FilterParser.Format("UltimaAlteracaoDataHora >= '{0}' AND ", ultimaAlteracaoDataHoraDe));
			}
			if (!string.IsNullOrEmpty(_ultimaAlteracaoDataHoraAte))
			{
				DateTime ultimaAlteracaoDataHoraAte = DateTime.MinValue;
				if (System.DateTime.TryParse(_ultimaAlteracaoDataHoraAte, out ultimaAlteracaoDataHoraAte))
				{
					// Last-change end is shifted one day forward, so changes made during the end
					// day match.
					ultimaAlteracaoDataHoraAte = ultimaAlteracaoDataHoraAte.AddDays(1);
				}

				if (ultimaAlteracaoDataHoraAte != DateTime.MinValue)
					builder.Append(FilterParser.Format("UltimaAlteracaoDataHora < '{0}' AND ", ultimaAlteracaoDataHoraAte));
			}
			if (!string.IsNullOrEmpty(_ultimaAlteracaoUsuario)) builder.Append(FilterParser.Format("UltimaAlteracaoUsuario LIKE '%{0}%' AND ", _ultimaAlteracaoUsuario));
			if (!string.IsNullOrEmpty(_entradaUsuario)) builder.Append(FilterParser.Format("EntradaUsuario LIKE '%{0}%' AND ", _entradaUsuario));
			if (!string.IsNullOrEmpty(_pagamentoValorInferior)) builder.Append(FilterParser.Format("PagamentoValorInferior LIKE '{0}' AND ", _pagamentoValorInferior));
			if (!string.IsNullOrEmpty(_saldo)) builder.Append(FilterParser.Format("Saldo LIKE '{0}' AND ", _saldo));
			if (!string.IsNullOrEmpty(_conciliacaoTransacaoHash)) builder.Append(FilterParser.Format("ConciliacaoTransacaoHash LIKE '%{0}%' AND ", _conciliacaoTransacaoHash));
			if (_centroCustoId != Guid.Empty) builder.Append(FilterParser.Format("CentroCustoId = '{0}' AND ", _centroCustoId));
			if (!string.IsNullOrEmpty(_centroCustoNome)) builder.Append(FilterParser.Format("CentroCustoNome LIKE '%{0}%' AND ", _centroCustoNome));
			if (!string.IsNullOrEmpty(_centroCustoCodigo)) builder.Append(FilterParser.Format("CentroCustoCodigo LIKE '%{0}%' AND ", _centroCustoCodigo));
			if (!string.IsNullOrEmpty(_centroCustoNivel)) builder.Append(FilterParser.Format("CentroCustoNivel LIKE '{0}' AND ", _centroCustoNivel));
			if (_planoContaId != Guid.Empty) builder.Append(FilterParser.Format("PlanoContaId = '{0}' AND ", _planoContaId));
			if (!string.IsNullOrEmpty(_planoContaNome)) builder.Append(FilterParser.Format("PlanoContaNome LIKE '%{0}%' AND ", _planoContaNome));
			if (!string.IsNullOrEmpty(_planoContaCodigo)) builder.Append(FilterParser.Format("PlanoContaCodigo LIKE '%{0}%' AND ", _planoContaCodigo));
			if (!string.IsNullOrEmpty(_planoContaNivel)) builder.Append(FilterParser.Format("PlanoContaNivel LIKE '{0}' AND ", _planoContaNivel));

			// The generic text is OR-ed across columns, and the group is AND-ed onto the other
			// clauses by the ' AND ' the previous clause left behind. Example: with Excluido at
			// its default, the result holds the Excluido clause, then AND, then the parenthesized
			// OR group.
			if(GenericFilter != string.Empty)
			{
				string filtroGenerico = GenericFilter;
				builder.Append("(");
				builder.Append(FilterParser.Format("DocumentoNumero LIKE '%{0}%' OR ", filtroGenerico));
				builder.Append(FilterParser.Format("Descricao LIKE '%{0}%' OR ", filtroGenerico));
				builder.Append(FilterParser.Format("Referencia LIKE '%{0}%' OR ", filtroGenerico));
				builder.Append(FilterParser.Format("ContatoCpfCnpj LIKE '%{0}%' OR ", filtroGenerico));
				builder.Append(FilterParser.Format("ContatoNomeRazaoSocial LIKE '%{0}%' OR ", filtroGenerico));
				builder.Append(FilterParser.Format("ContatoNomeFantasia LIKE '%{0}%' OR ", filtroGenerico));
				builder.Append(FilterParser.Format("ContatoMunicipio LIKE '%{0}%' OR ", filtroGenerico));
				builder.Append(FilterParser.Format("ContratoNumero LIKE '%{0}%' OR ", filtroGenerico));
				// Observacoes is the only column in this group matched without % wildcards.
				builder.Append(FilterParser.Format("Observacoes LIKE '{0}' OR ", filtroGenerico));
				builder.Append(FilterParser.Format("NumeroPedido LIKE '%{0}%' OR ", filtroGenerico));
				builder.Append(FilterParser.Format("UltimaAlteracaoUsuario LIKE '%{0}%' OR ", filtroGenerico));
				builder.Append(FilterParser.Format("CentroCustoNome LIKE '%{0}%' OR ", filtroGenerico));
				builder.Append(FilterParser.Format("PlanoContaNome LIKE '%{0}%' OR ", filtroGenerico));
				// Closing the group here leaves ' OR )' at the end, which the trimming below turns
				// into ')'.
				builder.Append(")");
			}

			string retorno = builder.ToString();
			// When no generic group was added, the string ends in ' AND ' and those five
			// characters are removed. An empty result means no criterion was set.
			if (retorno != string.Empty && retorno.Substring(retorno.Length - 5, 5) == " AND ")
				retorno = retorno.Remove(retorno.Length - 5, 5);
			// Remove deletes 4 characters starting 5 from the end, which takes out ' OR ' and
			// keeps the ')'. Example: a tail of "PlanoContaNome LIKE '%x%' OR )" becomes
			// "PlanoContaNome LIKE '%x%')".
			if (retorno != string.Empty && retorno.Substring(retorno.Length - 5, 5) == " OR )")
				retorno = retorno.Remove(retorno.Length - 5, 4);


			// The result is cached in _filter, which Filter returns until the next call.
			_filter = retorno;
			return _filter;
		}
		
		private string DecimalParser(string valorString)
		{
			Decimal resultado = 0;
			if(Decimal.TryParse(valorString, NumberStyles.Any, CultureInfo.CurrentCulture, out resultado))
				return resultado.ToString(CultureInfo.InvariantCulture);
			else
				return string.Empty;
		}

		/// <summary>
		/// Called from the DataAte setter: if both bounds parse and the end is earlier, the start
		/// is set to the end through DataDe_Edit. That re-enters the DataDe setter and
		/// AjustarDataAte, but by then the start (midnight of the end's date) is no later than the
		/// end, so the chain stops.
		/// </summary>
		private void AjustarDataDe()
		{
			DateTime dataDe, dataAte;
			if(System.DateTime.TryParse(_dataDe, out dataDe))
				if(System.DateTime.TryParse(_dataAte, out dataAte))
					if(dataAte < dataDe) DataDe_Edit = dataAte;
		}

		/// <summary>
		/// Mirror of AjustarDataDe, called from the DataDe setter; an empty or unreadable bound
		/// leaves both values alone. Example: a start on day 10 at 14:00 with an earlier end sets
		/// the end to day 10, which then pulls the start back to day 10 with its time dropped.
		/// </summary>
		private void AjustarDataAte()
		{
			DateTime dataDe, dataAte;
			if(System.DateTime.TryParse(_dataDe, out dataDe))
				if(System.DateTime.TryParse(_dataAte, out dataAte))
					if(dataDe > dataAte) DataAte_Edit = dataDe;
		}
		#endregion
	}
}
