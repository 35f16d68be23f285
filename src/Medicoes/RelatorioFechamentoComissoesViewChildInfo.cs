using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.Medicoes
{
	/// <summary>
	/// Read-only row of the commission closing report, filled from one data reader row. It also
	/// works out the commission share for the installment named in LancamentoReferencia.
	/// </summary>
	[Serializable]
	public class RelatorioFechamentoComissoesViewChildInfo : ReadOnlyBase<RelatorioFechamentoComissoesViewChildInfo>
	{
		#region "Propriedades"

		private string _unidadeOrganizacionalNome = string.Empty;
		private string _unidadeOrganizacionalCnpj = string.Empty;
		private Guid _unidadeOrganizacionalId = Guid.Empty;
		private string _unidadeOrganizacionalNomeIdentificacaoRapida = string.Empty;
		private string _servicoTipoNome = string.Empty;
		private Guid _servicoTipoId = Guid.Empty;
		private string _unidadesNome = string.Empty;
		private string _medicoesReferencia = string.Empty;
		private int _quantidadeTotal;
		private decimal _valorUnitario;
		private decimal _valorTotal;
		private decimal _comissaoValorUnitario;
		private decimal _comissaoValorTotal;
		private int _quantidade;
		private int _quantidadeDesconto;
		private string _descricaoItem = string.Empty;
		/// <summary>
		/// SmartDate(true) treats an empty date as DateTime.MinValue. The same EmptyIsMin flag is
		/// passed when reading, so empty columns stay empty and their Text is blank.
		/// </summary>
		private SmartDate _lancamentoDataHora = new SmartDate(true);
		private long _medicaoSequencia;
		private SmartDate _medicaoVencimentoData = new SmartDate(true);
		private string _indicacaoNomeRazaoSocial = string.Empty;
		private string _indicacaoCpfCnpj = string.Empty;
		private string _clienteNomeRazaoSocial = string.Empty;
		private string _clienteCpfCnpj = string.Empty;
		private string _contaTipo = string.Empty;
		private string _contaNome = string.Empty;
		private Guid _medicaoId = Guid.Empty;
		private Guid _contatoId = Guid.Empty;
		private SmartDate _competenciaDataInicial = new SmartDate(true);
		private SmartDate _competenciaDataFinal = new SmartDate(true);
		private string _lancamentoReferencia = string.Empty;
		private decimal _lancamentoValor;
		private decimal _valorTotalRecebimentos;
		private string _medicaoLancamentoValorList = string.Empty;
		private decimal _comissaoValorCalculado;
		private string _lancamentoParcela = string.Empty;

		/// <summary>
		/// Retorna ou atribui um valor a propriedade UnidadeOrganizacionalNome
		/// </summary>
		[System.ComponentModel.DataObjectField(true, false)]
		public string UnidadeOrganizacionalNome
		{
			get
			{
				return _unidadeOrganizacionalNome;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade UnidadeOrganizacionalCnpj
		/// </summary>
		public string UnidadeOrganizacionalCnpj
		{
			get
			{
				return _unidadeOrganizacionalCnpj;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade UnidadeOrganizacionalId
		/// </summary>
		public System.Guid UnidadeOrganizacionalId
		{
			get
			{
				return _unidadeOrganizacionalId;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade UnidadeOrganizacionalNomeIdentificacaoRapida
		/// </summary>
		public string UnidadeOrganizacionalNomeIdentificacaoRapida
		{
			get
			{
				return _unidadeOrganizacionalNomeIdentificacaoRapida;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ServicoTipoNome
		/// </summary>
		public string ServicoTipoNome
		{
			get
			{
				return _servicoTipoNome;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ServicoTipoId
		/// </summary>
		public System.Guid ServicoTipoId
		{
			get
			{
				return _servicoTipoId;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade UnidadesNome
		/// </summary>
		public string UnidadesNome
		{
			get
			{
				return _unidadesNome;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade MedicoesReferencia
		/// </summary>
		public string MedicoesReferencia
		{
			get
			{
				return _medicoesReferencia;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade QuantidadeTotal
		/// </summary>
		public int QuantidadeTotal
		{
			get
			{
				return _quantidadeTotal;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ValorUnitario
		/// </summary>
		public decimal ValorUnitario
		{
			get
			{
				return _valorUnitario;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ValorTotal
		/// </summary>
		public decimal ValorTotal
		{
			get
			{
				return _valorTotal;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ComissaoValorUnitario
		/// </summary>
		public decimal ComissaoValorUnitario
		{
			get
			{
				return _comissaoValorUnitario;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ComissaoValorTotal
		/// </summary>
		public decimal ComissaoValorTotal
		{
			get
			{
				return _comissaoValorTotal;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade Quantidade
		/// </summary>
		public int Quantidade
		{
			get
			{
				return _quantidade;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade QuantidadeDesconto
		/// </summary>
		public int QuantidadeDesconto
		{
			get
			{
				return _quantidadeDesconto;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade DescricaoItem
		/// </summary>
		public string DescricaoItem
		{
			get
			{
				return _descricaoItem;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade LancamentoDataHora
		/// </summary>
		public DateTime LancamentoDataHora
		{
			get
			{
				return _lancamentoDataHora.Date;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade LancamentoDataHoraString
		/// </summary>
		public String LancamentoDataHoraString
		{
			get
			{
				return _lancamentoDataHora.Text;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade MedicaoSequencia
		/// </summary>
		public long MedicaoSequencia
		{
			get
			{
				return _medicaoSequencia;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade MedicaoSequenciaString
		/// </summary>
		public string MedicaoSequenciaString
		{
			get
			{
				// Pads to at least five digits, so 42 becomes "00042". Longer numbers are not cut.
				return _medicaoSequencia.ToString().PadLeft(5, '0');
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade MedicaoVencimentoData
		/// </summary>
		public DateTime MedicaoVencimentoData
		{
			get
			{
				return _medicaoVencimentoData.Date;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade MedicaoVencimentoDataString
		/// </summary>
		public String MedicaoVencimentoDataString
		{
			get
			{
				return _medicaoVencimentoData.Text;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade IndicacaoNomeRazaoSocial
		/// </summary>
		public string IndicacaoNomeRazaoSocial
		{
			get
			{
				return _indicacaoNomeRazaoSocial;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade IndicacaoCpfCnpj
		/// </summary>
		public string IndicacaoCpfCnpj
		{
			get
			{
				return _indicacaoCpfCnpj;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ClienteNomeRazaoSocial
		/// </summary>
		public string ClienteNomeRazaoSocial
		{
			get
			{
				return _clienteNomeRazaoSocial;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ClienteCpfCnpj
		/// </summary>
		public string ClienteCpfCnpj
		{
			get
			{
				return _clienteCpfCnpj;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ContaTipo
		/// </summary>
		public string ContaTipo
		{
			get
			{
				return _contaTipo;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ContaNome
		/// </summary>
		public string ContaNome
		{
			get
			{
				return _contaNome;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade MedicaoId
		/// </summary>
		public System.Guid MedicaoId
		{
			get
			{
				return _medicaoId;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ContatoId
		/// </summary>
		public System.Guid ContatoId
		{
			get
			{
				return _contatoId;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade CompetenciaDataInicial
		/// </summary>
		public DateTime CompetenciaDataInicial
		{
			get
			{
				return _competenciaDataInicial.Date;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade CompetenciaDataInicialString
		/// </summary>
		public String CompetenciaDataInicialString
		{
			get
			{
				return _competenciaDataInicial.Text;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade CompetenciaDataFinal
		/// </summary>
		public DateTime CompetenciaDataFinal
		{
			get
			{
				return _competenciaDataFinal.Date;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade CompetenciaDataFinalString
		/// </summary>
		public String CompetenciaDataFinalString
		{
			get
			{
				return _competenciaDataFinal.Text;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade LancamentoReferencia
		/// </summary>
		public string LancamentoReferencia
		{
			get
			{
				return _lancamentoReferencia;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade LancamentoValor
		/// </summary>
		public decimal LancamentoValor
		{
			get
			{
				return _lancamentoValor;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ValorTotalRecebimentos
		/// </summary>
		public decimal ValorTotalRecebimentos
		{
			get
			{
				return _valorTotalRecebimentos;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade MedicaoLancamentoValorList
		/// </summary>
		public string MedicaoLancamentoValorList
		{
			get
			{
				return _medicaoLancamentoValorList;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade ComissaoValorCalculado
		/// </summary>
		public decimal ComissaoValorCalculado
		{
			get
			{
				//Se não possui lançamento retorna o valor total da comissão
				if (string.IsNullOrEmpty(_lancamentoParcela))
				{
				    return _comissaoValorTotal;
				}
				
				// Set by FetchChildren. It also holds the full total when the installment text is
				// not in the n/m form.
				return _comissaoValorCalculado;
			}
		}

		/// <summary>
		/// Retorna ou atribui um valor a propriedade LancamentoParcela
		/// </summary>
		public string LancamentoParcela
		{
			get
			{
				return _lancamentoParcela;
			}
		}
		#endregion

		#region "Métodos de Obter Id"

		/// <summary>
		/// Retorna o valor da chave da instância atual.
		/// </summary>
		/// <remarks>
		/// Sobreescreva este método se a classe possuir mais 
		/// que um campo de chave primária
		/// </remarks>
		protected override object GetIdValue()
		{
			// CSLA uses this value as the object's identity, and here that is the unit name alone.
			return _unidadeOrganizacionalNome;
		}

		#endregion

		#region "Métodos de Fábrica"

		internal static RelatorioFechamentoComissoesViewChildInfo Get(SafeDataReader dr)
		{
			return new RelatorioFechamentoComissoesViewChildInfo(dr);
		}
		#endregion

		#region "Construtores"

		private RelatorioFechamentoComissoesViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}
		#endregion

		#region "Métodos de Acesso a Dados"

		private void Fetch(SafeDataReader dr)
		{
			// FetchObject must run first, because the commission calculation reads the fields it
			// fills.
			FetchObject(dr);
			FetchChildren(dr);
		}

		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				_unidadeOrganizacionalNome = dr.GetString("UnidadeOrganizacionalNome");
				_unidadeOrganizacionalCnpj = dr.GetString("UnidadeOrganizacionalCnpj");
				_unidadeOrganizacionalNomeIdentificacaoRapida = dr.GetString("UnidadeOrganizacionalNomeIdentificacaoRapida");
				_servicoTipoNome = dr.GetString("ServicoTipoNome");
				_unidadesNome = dr.GetString("UnidadesNome");
				_medicoesReferencia = dr.GetString("MedicoesReferencia");
				_quantidadeTotal = dr.GetInt32("QuantidadeTotal");
				_valorUnitario = dr.GetDecimal("ValorUnitario");
				_valorTotal = dr.GetDecimal("ValorTotal");
				_comissaoValorUnitario = dr.GetDecimal("ComissaoValorUnitario");
				_comissaoValorTotal = dr.GetDecimal("ComissaoValorTotal");
				_quantidade = dr.GetInt32("Quantidade");
				_quantidadeDesconto = dr.GetInt32("QuantidadeDesconto");
				_descricaoItem = dr.GetString("DescricaoItem");
				_lancamentoDataHora = dr.GetSmartDate("LancamentoDataHora", _lancamentoDataHora.EmptyIsMin, DateTimeKind.Local);
				_lancamentoReferencia = dr.GetString("LancamentoReferencia");
				_medicaoSequencia = dr.GetInt64("MedicaoSequencia");
				_medicaoVencimentoData = dr.GetSmartDate("MedicaoVencimentoData", _medicaoVencimentoData.EmptyIsMin, DateTimeKind.Local);
				_indicacaoNomeRazaoSocial = dr.GetString("IndicacaoNomeRazaoSocial");
				_indicacaoCpfCnpj = dr.GetString("IndicacaoCpfCnpj");
				_clienteNomeRazaoSocial = dr.GetString("ClienteNomeRazaoSocial");
				_clienteCpfCnpj = dr.GetString("ClienteCpfCnpj");
				_contaTipo = dr.GetString("ContaTipo");
				_contaNome = dr.GetString("ContaNome");
				_medicaoId = dr.GetGuid("MedicaoId");
				_contatoId = dr.GetGuid("ContatoId");
				_unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
				_servicoTipoId = dr.GetGuid("ServicoTipoId");
				_lancamentoValor = dr.GetDecimal("LancamentoValor");
				_valorTotalRecebimentos = dr.GetDecimal("ValorTotalRecebimentos");
				_medicaoLancamentoValorList = dr.GetString("MedicaoLancamentoValorList");
			}
			catch (Exception ex)
			{
				// Any failure while reading the columns is rethrown wrapped in
				// DataReaderException.
				throw new DataReaderException(ex);
			}
		}

		/// <summary>
		/// Calcula o valor da comissão com base na parcela do lançamento.
		/// </summary>
		/// <param name="dr">O SafeDataReader que está apontando para as informações.</param>
		private void FetchChildren(SafeDataReader dr)
		{
			#region Calculo da comissão com base na parcela

			// Only references containing "Parcela" carry an installment. Others leave
			// ComissaoValorCalculado at zero, and the property falls back to the total.
			if (string.IsNullOrEmpty(_lancamentoReferencia) || !_lancamentoReferencia.Contains("Parcela"))
			{
				return;
			}

			var referencias = this._lancamentoReferencia.Split(new string[] { "Parcela" }, StringSplitOptions.None);

			if (referencias.Length < 2)
			{
				return;
			}
				
			// Takes the text after the first "Parcela", so a reference ending in "Parcela 2/3"
			// gives "2/3".
			_lancamentoParcela = referencias[1].Trim();
				
			// Anything not of the form n/m, with no slash or more than one, gets the whole
			// commission.
			if (string.IsNullOrEmpty(_lancamentoParcela) || _lancamentoParcela.Split('/').Length != 2)
			{
				_comissaoValorCalculado = _comissaoValorTotal;

				return;
			}

			var numParcela = _lancamentoParcela.Split('/');

			var totalParcelasValido = int.TryParse(numParcela[1], out var auxTotalParcela);

			// The installment counts as the last one only when both sides are the same text. An
			// unreadable total is treated as an ordinary installment.
			if( (numParcela[0] != numParcela[1]) || !totalParcelasValido )
			{
				// Proportional share of the commission, rounded to cents with decimal.Round's
				// default to-even rule. A total of 100 with an installment of 30 out of 90
				// received gives 33.33.
				_comissaoValorCalculado = decimal.Round(_comissaoValorTotal * (_lancamentoValor / _valorTotalRecebimentos), 2);
			}
			else
			{ //Ultima parcela da comissão
				// The decimal separator is inferred from the first list entry. A comma means
				// pt-BR, otherwise en-US, and the whole list is parsed with that culture.
				var valoresComVirgulaDecimal = this._medicaoLancamentoValorList.Split(';')[0].Contains(",");
					
				var cultureInfo = valoresComVirgulaDecimal ? new CultureInfo("pt-BR") : new CultureInfo("en-US");

				// The first m−1 entries are taken as the earlier installments, so the list has to
				// be in installment order. Each share is rounded exactly as in the non-final
				// branch.
				var comissaoParcelasAnteriores = this._medicaoLancamentoValorList.
					Split(';')
					.Take(auxTotalParcela - 1)
					.Select(x => decimal.Parse(x, cultureInfo))
					.Sum(x => decimal.Round(_comissaoValorTotal * x/_valorTotalRecebimentos, 2));
					
				// The last installment absorbs the rounding so the shares add up to the total:
				// after 33.33 + 33.33, it gets 33.34 of 100.
				_comissaoValorCalculado = _comissaoValorTotal - comissaoParcelasAnteriores;
			}

			#endregion
		}
		#endregion
	}
}
