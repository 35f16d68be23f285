using System;
using TalberiaCsla = OtimizaCsla;


namespace FinanceiroLibrary.OrdensServicos
{
	/// <summary>
	/// Critério de busca para pesquisa da entidade <see cref="OrdemServico" />.
	/// </summary>
	[global::System.Serializable]
	public class OrdemServicoPesquisa : Csla.Core.BusinessBase, TalberiaCsla.ISearchBase
	{

		private string _filter = string.Empty;
		/// <summary>
		/// Retorna o filtro da pesquisa gerado pelo método
		/// <see cref="GetFilter" />.
		/// </summary>
		/// <value>Retorna a string de filtro da pesquisa.</value>
		public string Filter
		{
			get { return _filter; }
		}


		System.Guid _id = System.Guid.Empty;
		/// <summary>
		/// Critério de pesquisa da propriedade Id da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>Filtro da propriedade Id.</value>
		[global::System.ComponentModel.DataObjectField(true, false)]
		public System.Guid Id
		{
			get
			{
				return _id;
			}
			set
			{
				if (!_id.Equals(value))
				{
					_id = value;
					PropertyHasChanged("Id");
				}
			}
		}


		System.Guid _principal_UnidadeOrganizacionalId = System.Guid.Empty;
		/// <summary>
		/// Critério de pesquisa da propriedade Principal_UnidadeOrganizacionalId da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>Filtro da propriedade Principal_UnidadeOrganizacionalId.</value>
		public System.Guid Principal_UnidadeOrganizacionalId
		{
			get
			{
				return _principal_UnidadeOrganizacionalId;
			}
			set
			{
				if (!_principal_UnidadeOrganizacionalId.Equals(value))
				{
					_principal_UnidadeOrganizacionalId = value;
					PropertyHasChanged("Principal_UnidadeOrganizacionalId");
				}
			}
		}


		string _numeroServico = string.Empty;
		/// <summary>
		/// Critério de pesquisa da propriedade NumeroServico da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>Filtro da propriedade NumeroServico.</value>
		public string NumeroServico
		{
			get
			{
				return _numeroServico;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (!_numeroServico.Equals(value))
				{
					_numeroServico = value;
					PropertyHasChanged("NumeroServico");
				}
			}
		}


		string _moduloOrigem = string.Empty;
		/// <summary>
		/// Critério de pesquisa da propriedade ModuloOrigem da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>Filtro da propriedade ModuloOrigem.</value>
		public string ModuloOrigem
		{
			get
			{
				return _moduloOrigem;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (!_moduloOrigem.Equals(value))
				{
					_moduloOrigem = value;
					PropertyHasChanged("ModuloOrigem");
				}
			}
		}


		/// <summary>
		/// Kept as text and parsed only in GetFilter. Text that does not parse adds no clause.
		/// </summary>
		string _dataCriacaoDe = string.Empty;
		/// <summary>
		/// Critério de pesquisa da propriedade DataCriacao da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>Filtro da propriedade DataCriacao.</value>
		public string DataCriacaoDe
		{
			get
			{
				return _dataCriacaoDe;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (!_dataCriacaoDe.Equals(value))
				{
					_dataCriacaoDe = value;
					PropertyHasChanged("DataCriacaoDe");
				}
			}
		}


		string _dataCriacaoAte = string.Empty;
		/// <summary>
		/// Critério de pesquisa da propriedade DataCriacao da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>Filtro da propriedade DataCriacao.</value>
		public string DataCriacaoAte
		{
			get
			{
				return _dataCriacaoAte;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (!_dataCriacaoAte.Equals(value))
				{
					_dataCriacaoAte = value;
					PropertyHasChanged("DataCriacaoAte");
				}
			}
		}


		string _sequenciaUnificada = string.Empty;
		/// <summary>
		/// Critério de pesquisa da propriedade SequenciaUnificada da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>Filtro da propriedade SequenciaUnificada.</value>
		public string SequenciaUnificada
		{
			get
			{
				return _sequenciaUnificada;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (!_sequenciaUnificada.Equals(value))
				{
					_sequenciaUnificada = value;
					PropertyHasChanged("SequenciaUnificada");
				}
			}
		}


		string _genericFilter = string.Empty;
		/// <summary>
		/// Campo para busca generica
		/// </summary>
		/// <value>Filtro de busca generica.</value>
		public string GenericFilter
		{
			get
			{
				return _genericFilter;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (!_genericFilter.Equals(value))
				{
					_genericFilter = value;
					PropertyHasChanged("GenericFilter");
				}
			}
		}


		private OrdemServicoPesquisa()
			: base()
		{
		}


		/// <summary>
		/// Cria uma nova instância da classe <see cref="OrdemServicoPesquisa" />.
		/// </summary>
		/// <returns>Retorna o novo objeto.</returns>
		public static OrdemServicoPesquisa New()
		{
			return new OrdemServicoPesquisa();
		}


		/// <summary>
		/// Gera a string de filtro com base nos valores passados como critério de pesquisa.
		/// </summary>
		/// <returns>string de critério da pesquisa.</returns>
		public string GetFilter()
		{
			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");

			System.Text.StringBuilder filter = new System.Text.StringBuilder();
			if (_id != System.Guid.Empty)
			{
				filter.Append(string.Format("Id = '{0}' AND ", _id));
			}
			if (_principal_UnidadeOrganizacionalId != System.Guid.Empty)
			{
				filter.Append(string.Format("Principal_UnidadeOrganizacionalId = '{0}' AND ", _principal_UnidadeOrganizacionalId));
			}
			if (!(string.IsNullOrEmpty(_numeroServico)))
			{
				filter.Append(string.Format("NumeroServico LIKE '{0}' AND ", TalberiaCsla.FilterParser.Parse(_numeroServico)));
			}
			if (!(string.IsNullOrEmpty(_moduloOrigem)))
			{
				// Only ModuloOrigem is wrapped in %, so it matches anywhere in the column. The
				// other LIKE clauses use the parsed text as given.
				filter.Append(string.Format("ModuloOrigem LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_moduloOrigem)));
			}
			if (!(string.IsNullOrEmpty(_dataCriacaoDe)))
			{
				DateTime tempDataCriacaoDe = DateTime.MinValue;
				// TryParse uses the current culture. On failure the value stays MinValue and the
				// clause is skipped.
				DateTime.TryParse(_dataCriacaoDe, out tempDataCriacaoDe);
				if (tempDataCriacaoDe != DateTime.MinValue)
				{
					filter.Append(string.Format("DataCriacao >= '{0}' AND ", tempDataCriacaoDe.ToString("s")));
				}
			}
			if (!(string.IsNullOrEmpty(_dataCriacaoAte)))
			{
				DateTime tempDataCriacaoAte = DateTime.MinValue;
				// The upper bound is made exclusive on the next midnight. An input D becomes
				// DataCriacao < D+1 00:00, which covers all of day D whatever its time.
				if (DateTime.TryParse(_dataCriacaoAte, out tempDataCriacaoAte))
				{
					tempDataCriacaoAte = tempDataCriacaoAte.AddDays(1);
				}
				if (tempDataCriacaoAte != DateTime.MinValue)
				{
					filter.Append(string.Format("DataCriacao < '{0}' AND ", tempDataCriacaoAte.ToString("s")));
				}
			}
			if (!(string.IsNullOrEmpty(_sequenciaUnificada)))
			{
				filter.Append(string.Format("SequenciaUnificada LIKE '{0}' AND ", TalberiaCsla.FilterParser.Parse(_sequenciaUnificada)));
			}
			// One bracketed OR group over three columns. The setter rules out null, so comparing
			// to string.Empty is enough.
			if (_genericFilter != string.Empty)
			{
				string tempGenericFilter = TalberiaCsla.FilterParser.Parse(_genericFilter);
				filter.Append("(");
				filter.Append(string.Format("NumeroServico LIKE '{0}' OR ", tempGenericFilter));
				filter.Append(string.Format("ModuloOrigem LIKE '%{0}%' OR ", tempGenericFilter));
				filter.Append(string.Format("SequenciaUnificada LIKE '{0}' OR ", tempGenericFilter));
				filter.Append(")");
			}
			string result = filter.ToString();
			if (result != string.Empty && result.Substring(result.Length - 5, 5) == " AND ")
			{
				result = result.Remove(result.Length - 5, 5);
			}
			// Removes four characters, " OR ", and keeps the closing bracket: "(A OR B OR )"
			// becomes "(A OR B)".
			if (result != string.Empty && result.Substring(result.Length - 5, 5) == " OR )")
			{
				result = result.Remove(result.Length - 5, 4);
			}
			_filter = result;
			return _filter;
		}
	}
}
