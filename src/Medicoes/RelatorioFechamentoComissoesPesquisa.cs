/*
 * Holds the criteria for the commission-closing report search as text and turns them into one
 * filter expression of column conditions joined by AND. Callers set the properties, either
 * directly as strings or through the nullable DateTime "_Edit" properties, and then call
 * GetFilter. GetFilter reads the private fields, adds a condition only for each criterion that is
 * non-empty, non-Guid.Empty or not ND, and removes the trailing joiner. The result is stored in
 * _filter, so Filter returns the text built by the most recent GetFilter call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Csla;
using Csla.Data;

using OtimizaCsla;
using TalberiaCsla = OtimizaCsla;

using FinanceiroLibrary.Contas;

namespace FinanceiroLibrary.Medicoes
{
	[Serializable]
	public class RelatorioFechamentoComissoesPesquisa : Csla.Core.BusinessBase, ISearchBase
	{
		#region Campos do filtro

		/// <summary>
		/// Written only by GetFilter; it stays empty until GetFilter has run once.
		/// </summary>
		private string _filter = string.Empty;
		private string _unidadeOrganizacionalNome = string.Empty;
		private string _unidadeOrganizacionalCnpj = string.Empty;
		private Guid _unidadeOrganizacionalId = Guid.Empty;
		private string _unidadesNome = string.Empty;
		private string _medicoesReferencia = string.Empty;
		private string _quantidadeTotal = string.Empty;
		private string _valorUnitario = string.Empty;
		private string _valorTotal = string.Empty;
		private string _comissaoValorUnitario = string.Empty;
		private string _comissaoValorTotal = string.Empty;
		private string _quantidade = string.Empty;
		private string _quantidadeDesconto = string.Empty;
		private string _lancamentoDataDe = string.Empty;
		private string _lancamentoDataAte = string.Empty;
		private string _medicaoSequencia = string.Empty;
		private string _medicaoVencimentoDataDe = string.Empty;
		private string _medicaoVencimentoDataAte = string.Empty;
		private string _indicacaoNome = string.Empty;
		private string _indicacaoCpfCnpj = string.Empty;
		private string _clienteCpfCnpj = string.Empty;
		private string _servicoTipoNome = string.Empty;
		private Guid _servicoTipoId = Guid.Empty;
		private string _statusMedicao = string.Empty;
		/// <summary>
		/// ND means "no account type"; GetFilter adds no ContaTipo condition while the field holds
		/// it.
		/// </summary>
		private ContaTipoEnum _contaTipo = Contas.ContaTipoEnum.ND;
		private string _competenciaDataInicial = string.Empty;
		private string _competenciaDataFinal = string.Empty;
		/// <summary>
		/// Competencia dates are ignored unless this is true; it starts as false.
		/// </summary>
		private bool _usarCompetencia = false;
		private string _genericFilter = string.Empty;
		/// <summary>
		/// Starts as true, so a lancamento date range is applied by default once its dates are set.
		/// </summary>
		private bool _usarDataLancamento = true;

		#endregion

		#region Propriedades

		/// <summary>
		/// Read-only; call GetFilter to rebuild it after changing criteria.
		/// </summary>
		public string Filter
		{
			get { return _filter; }
		}

		public string UnidadeOrganizacionalNome
		{
			get { return _unidadeOrganizacionalNome; }
			set { _unidadeOrganizacionalNome = value; }
		}

		public string UnidadeOrganizacionalCnpj
		{
			get { return _unidadeOrganizacionalCnpj; }
			set { _unidadeOrganizacionalCnpj = value; }
		}

		public Guid UnidadeOrganizacionalId
		{
			get { return _unidadeOrganizacionalId; }
			set { _unidadeOrganizacionalId = value; }
		}

		public string ServicoTipoNome
		{
			get { return _servicoTipoNome; }
			set { _servicoTipoNome = value; }
		}

		public Guid ServicoTipoId
		{
			get { return _servicoTipoId; }
			set { _servicoTipoId = value; }
		}

		public string UnidadesNome
		{
			get { return _unidadesNome; }
			set { _unidadesNome = value; }
		}

		public string MedicoesReferencia
		{
			get { return _medicoesReferencia; }
			set { _medicoesReferencia = value; }
		}

		public string QuantidadeTotal
		{
			get { return _quantidadeTotal; }
			set { _quantidadeTotal = value; }
		}

		public string ValorUnitario
		{
			get { return _valorUnitario; }
			set { _valorUnitario = value; }
		}

		public string ValorTotal
		{
			get { return _valorTotal; }
			set { _valorTotal = value; }
		}

		public string ComissaoValorUnitario
		{
			get { return _comissaoValorUnitario; }
			set { _comissaoValorUnitario = value; }
		}

		public string ComissaoValorTotal
		{
			get { return _comissaoValorTotal; }
			set { _comissaoValorTotal = value; }
		}

		public string Quantidade
		{
			get { return _quantidade; }
			set { _quantidade = value; }
		}

		public string QuantidadeDesconto
		{
			get { return _quantidadeDesconto; }
			set { _quantidadeDesconto = value; }
		}

		public string LancamentoDataDe
		{
			get { return _lancamentoDataDe; }
			set { _lancamentoDataDe = value; }
		}

		public string LancamentoDataAte
		{
			get { return _lancamentoDataAte; }
			set { _lancamentoDataAte = value; }
		}

		public string MedicaoSequencia
		{
			get { return _medicaoSequencia; }
			set { _medicaoSequencia = value; }
		}

		public string MedicaoVencimentoDataDe
		{
			get { return _medicaoVencimentoDataDe; }
			set { _medicaoVencimentoDataDe = value; }
		}

		public string MedicaoVencimentoDataAte
		{
			get { return _medicaoVencimentoDataAte; }
			set { _medicaoVencimentoDataAte = value; }
		}

		public string IndicacaoNome
		{
			get { return _indicacaoNome; }
			set { _indicacaoNome = value; }
		}

		public string IndicacaoCpfCnpj
		{
			get { return _indicacaoCpfCnpj; }
			set { _indicacaoCpfCnpj = value; }
		}

		public string ClienteCpfCnpj
		{
			get { return _clienteCpfCnpj; }
			set { _clienteCpfCnpj = value; }
		}

		public string StatusMedicao
		{
			get { return _statusMedicao; }
			set { _statusMedicao = value; }
		}

		/// <summary>
		/// Stored as the enum and exposed as its abbreviation, so the getter and GetFilter both go
		/// through ContaTipoListValue.GetSigla.
		/// </summary>
		public string ContaTipo
		{
			get { return ContaTipoListValue.GetSigla(_contaTipo); }
			set
			{
				// Null or empty text clears the criterion by going back to ND, and
				// ContaTipoListValue.GetEnum is not called.
				if (string.IsNullOrEmpty(value))
				{
					_contaTipo = ContaTipoEnum.ND;

					return;
				}

				_contaTipo = ContaTipoListValue.GetEnum(value);
			}
		}

		public string CompetenciaDataInicial
		{
			get { return _competenciaDataInicial; }
			set { _competenciaDataInicial = value; }
		}

		public string CompetenciaDataFinal
		{
			get { return _competenciaDataFinal; }
			set { _competenciaDataFinal = value; }
		}

		public string GenericFilter
		{
			get { return _genericFilter; }
			set { _genericFilter = value; }
		}

		#region Controles Especiais

		/// <summary>
		/// Date-typed wrapper over the CompetenciaDataInicial text; the three wrappers below follow
		/// the same pattern.
		/// </summary>
		public DateTime? DataInicialCompetencia_Edit
		{
			get
			{
				if (string.IsNullOrEmpty(_competenciaDataInicial))
				{
					return null;
				}

				// DateTime.Parse reads the text in the current culture and throws FormatException
				// if it is not a date, unlike GetFilter, which uses TryParse.
				return DateTime.Parse(_competenciaDataInicial);
			}
			set
			{
				if (value == null)
				{
					this.CompetenciaDataInicial = string.Empty;
				}
				else
				{
					// ToShortDateString writes in the current culture and drops the time, so the
					// getter's Parse returns the same day at midnight when the culture does not
					// change in between.
					this.CompetenciaDataInicial = ((DateTime)value).ToShortDateString();
				}
			}
		}

		public DateTime? DataFinalCompetencia_Edit
		{
			get
			{
				if (string.IsNullOrEmpty(_competenciaDataFinal))
				{
					return null;
				}

				return DateTime.Parse(_competenciaDataFinal);
			}
			set
			{
				if (value == null)
				{
					this.CompetenciaDataFinal = string.Empty;
				}
				else
				{
					this.CompetenciaDataFinal = ((DateTime)value).ToShortDateString();
				}
			}
		}

		public bool UsarCompetencia
		{
			get { return _usarCompetencia; }
			set { _usarCompetencia = value; }
		}

		public DateTime? DataInicialLancamento_Edit
		{
			get
			{
				if (string.IsNullOrEmpty(_lancamentoDataDe))
				{
					return null;
				}

				return DateTime.Parse(_lancamentoDataDe);
			}
			set
			{
				if (value == null)
				{
					this.LancamentoDataDe = string.Empty;
				}
				else
				{
					this.LancamentoDataDe = ((DateTime)value).ToShortDateString();
				}
			}
		}

		public DateTime? DataFinalLancamento_Edit
		{
			get
			{
				if (string.IsNullOrEmpty(_lancamentoDataAte))
				{
					return null;
				}

				return DateTime.Parse(_lancamentoDataAte);
			}
			set
			{
				if (value == null)
				{
					this.LancamentoDataAte = string.Empty;
				}
				else
				{
					this.LancamentoDataAte = ((DateTime)value).ToShortDateString();
				}
			}
		}

		public bool UsarDataLancamento
		{
			get { return _usarDataLancamento; }
			set { _usarDataLancamento = value; }
		}

		#endregion

		#endregion

		#region Construtores

		/// <summary>
		/// Private, so instances come only from New.
		/// </summary>
		private RelatorioFechamentoComissoesPesquisa()
		{
		}

		#endregion

		#region Factory Methods

		public static RelatorioFechamentoComissoesPesquisa New()
		{
			return new RelatorioFechamentoComissoesPesquisa();
		}

		#endregion

		#region Métodos

		/// <summary>
		/// Each condition is appended with a trailing " AND ", and the cleanup at the end strips
		/// the last one. Example: with UnidadesNome "A" and StatusMedicao "B" set, the builder
		/// holds "UnidadesNome LIKE '…' AND StatusMedicao LIKE '…' AND ", and the result loses the
		/// final five characters.
		/// </summary>
		public string GetFilter()
		{
			CultureInfo en = new CultureInfo("en-US");

			StringBuilder filter = new StringBuilder();

			if (!string.IsNullOrEmpty(_unidadeOrganizacionalNome))
			{
				filter.Append(string.Format("UnidadeOrganizacionalNome LIKE '{0}' AND ", FilterParser.Parse(_unidadeOrganizacionalNome)));
			}

			if (!string.IsNullOrEmpty(_unidadeOrganizacionalCnpj))
			{
				filter.Append(string.Format("UnidadeOrganizacionalCnpj LIKE '{0}' AND ", FilterParser.Parse(_unidadeOrganizacionalCnpj)));
			}

			// Guid criteria count as set when they differ from Guid.Empty, and they are compared
			// as text through LIKE.
			if (_unidadeOrganizacionalId != Guid.Empty)
			{
				filter.Append(string.Format("UnidadeOrganizacionalId LIKE '{0}' AND ", FilterParser.Parse(_unidadeOrganizacionalId.ToString())));
			}

			if (!string.IsNullOrEmpty(_servicoTipoNome))
			{
				filter.Append(string.Format("ServicoTipoNome LIKE '{0}' AND ", FilterParser.Parse(_servicoTipoNome)));
			}

			if (_servicoTipoId != Guid.Empty)
			{
				filter.Append(string.Format("ServicoTipoId LIKE '{0}' AND ", FilterParser.Parse(_servicoTipoId.ToString())));
			}

			if (!string.IsNullOrEmpty(_unidadesNome))
			{
				filter.Append(string.Format("UnidadesNome LIKE '{0}' AND ", FilterParser.Parse(_unidadesNome)));
			}

			// Only this field and ClienteCpfCnpj add wildcards here: '%x%' matches anywhere in
			// MedicoesReferencia, while ClienteCpfCnpj uses 'x%' as a prefix match.
			if (!string.IsNullOrEmpty(_medicoesReferencia))
			{
				filter.Append(string.Format("MedicoesReferencia LIKE '%{0}%' AND ", FilterParser.Parse(_medicoesReferencia)));
			}

			if (!string.IsNullOrEmpty(_quantidadeTotal))
			{
				filter.Append(string.Format("QuantidadeTotal LIKE '{0}' AND ", FilterParser.Parse(_quantidadeTotal)));
			}

			if (!string.IsNullOrEmpty(_valorUnitario))
			{
				filter.Append(string.Format("ValorUnitario LIKE '{0}' AND ", FilterParser.Parse(_valorUnitario)));
			}

			if (!string.IsNullOrEmpty(_valorTotal))
			{
				filter.Append(string.Format("ValorTotal LIKE '{0}' AND ", FilterParser.Parse(_valorTotal)));
			}

			if (!string.IsNullOrEmpty(_comissaoValorUnitario))
			{
				filter.Append(string.Format("ComissaoValorUnitario LIKE '{0}' AND ", FilterParser.Parse(_comissaoValorUnitario)));
			}

			if (!string.IsNullOrEmpty(_comissaoValorTotal))
			{
				filter.Append(string.Format("ComissaoValorTotal LIKE '{0}' AND ", FilterParser.Parse(_comissaoValorTotal)));
			}

			if (!string.IsNullOrEmpty(_quantidade))
			{
				filter.Append(string.Format("Quantidade LIKE '{0}' AND ", FilterParser.Parse(_quantidade)));
			}

			if (!string.IsNullOrEmpty(_quantidadeDesconto))
			{
				filter.Append(string.Format("QuantidadeDesconto LIKE '{0}' AND ", FilterParser.Parse(_quantidadeDesconto)));
			}

			// Both bounds are optional and independent, so a range with only a start or only an
			// end date adds a single condition.
			if (_usarCompetencia == true)
			{
				if (!string.IsNullOrEmpty(_competenciaDataInicial))
				{
					DateTime competenciaDataInicial = DateTime.MinValue;

					// If parsing fails, the value stays at DateTime.MinValue and the check below
					// skips the condition, so text that is not a date leaves out this bound
					// without any error.
					DateTime.TryParse(_competenciaDataInicial, out competenciaDataInicial);

					if (competenciaDataInicial != DateTime.MinValue)
					{
						// The "s" format (yyyy-MM-ddTHH:mm:ss) is culture-invariant, so the
						// comparison text does not depend on the current culture that parsed the
						// input.
						filter.Append(string.Format("CompetenciaDataInicial >= '{0}' AND ", competenciaDataInicial.ToString("s")));
					}
				}

				if (!string.IsNullOrEmpty(_competenciaDataFinal))
				{
					DateTime competenciaDataFinal = DateTime.MinValue;

					DateTime.TryParse(_competenciaDataFinal, out competenciaDataFinal);

					if (competenciaDataFinal != DateTime.MinValue)
					{
						filter.Append(string.Format("CompetenciaDataFinal <= '{0}' AND ", competenciaDataFinal.ToString("s")));
					}
				}
			}

			// Both bounds filter the LancamentoDataHora column, because these entries carry a time
			// of day.
			if (_usarDataLancamento == true)
			{
				if (!string.IsNullOrEmpty(_lancamentoDataDe))
				{
					DateTime lancamentoDataDe = DateTime.MinValue;

					DateTime.TryParse(_lancamentoDataDe, out lancamentoDataDe);

					if (lancamentoDataDe != DateTime.MinValue)
					{
						filter.Append(string.Format("LancamentoDataHora >= '{0}' AND ", lancamentoDataDe.ToString("s")));
					}
				}

				if (!string.IsNullOrEmpty(_lancamentoDataAte))
				{
					DateTime lancamentoDataAte = DateTime.MinValue;

					DateTime.TryParse(_lancamentoDataAte, out lancamentoDataAte);

					if (lancamentoDataAte != DateTime.MinValue)
					{
						// The end date becomes an exclusive bound at midnight of the next day, so
						// entries at any time on the end day are included. Example: an end date of
						// day D with a time of 15:30 becomes "LancamentoDataHora <
						// '(D+1)T00:00:00'".
						filter.Append(string.Format("LancamentoDataHora < '{0}' AND ", lancamentoDataAte.Date.AddDays(1).ToString("s")));
					}
				}
			}

			if (!string.IsNullOrEmpty(_medicaoSequencia))
			{
				filter.Append(string.Format("MedicaoSequencia LIKE '{0}' AND ", FilterParser.Parse(_medicaoSequencia)));
			}

			if (!string.IsNullOrEmpty(_indicacaoNome))
			{
				filter.Append(string.Format("IndicacaoNomeRazaoSocial LIKE '{0}' AND ", FilterParser.Parse(_indicacaoNome)));
			}

			if (!string.IsNullOrEmpty(_indicacaoCpfCnpj))
			{
				filter.Append(string.Format("IndicacaoCpfCnpj LIKE '{0}' AND ", FilterParser.Parse(_indicacaoCpfCnpj)));
			}

			if (!string.IsNullOrEmpty(_clienteCpfCnpj))
			{
				filter.Append(string.Format("ClienteCpfCnpj LIKE '{0}%' AND ", FilterParser.Parse(_clienteCpfCnpj)));
			}

			if (!string.IsNullOrEmpty(_statusMedicao))
			{
				filter.Append(string.Format("StatusMedicao LIKE '{0}' AND ", FilterParser.Parse(_statusMedicao)));
			}

			// Filters by the abbreviation from GetSigla, so the column must hold abbreviations
			// rather than enum names.
			if (_contaTipo != ContaTipoEnum.ND)
			{
				filter.Append(string.Format("ContaTipo LIKE '{0}' AND ", FilterParser.Parse(ContaTipoListValue.GetSigla(_contaTipo))));
			}

			// The free-text search is ORed across four columns inside parentheses. Any earlier
			// conditions end with " AND ", so they join this group. Example: "X LIKE 'a' AND
			// (IndicacaoNomeRazaoSocial LIKE '%t%' OR … OR ContaNome LIKE '%t%' OR )".
			if (!string.IsNullOrEmpty(_genericFilter))
			{
				string genericFilter = GenericFilter;

				filter.Append("(");

				filter.Append(TalberiaCsla.FilterParser.Format("IndicacaoNomeRazaoSocial LIKE '%{0}%' OR ", genericFilter));

				filter.Append(TalberiaCsla.FilterParser.Format("UnidadeOrganizacionalNome LIKE '%{0}%' OR ", genericFilter));

				filter.Append(TalberiaCsla.FilterParser.Format("MedicoesReferencia LIKE '%{0}%' OR ", genericFilter));

				filter.Append(TalberiaCsla.FilterParser.Format("ContaNome LIKE '%{0}%' OR ", genericFilter));

				filter.Append(")");
			}

			string result = filter.ToString();

			// Applies only when the generic group is absent, because otherwise the text ends with
			// ")".
			if (result != string.Empty && result.Substring((result.Length - 5), 5) == " AND ")
			{
				result = result.Remove((result.Length - 5), 5);
			}

			// Removes four characters starting five from the end, which deletes " OR " and keeps
			// the closing parenthesis, so "… OR )" becomes "…)".
			if (result != string.Empty && result.Substring((result.Length - 5), 5) == " OR )")
			{
				result = result.Remove((result.Length - 5), 4);
			}

			// Cached so that Filter returns this same text without building it again.
			_filter = result;

			return _filter;
		}

		#endregion
	}
}
