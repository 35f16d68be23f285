/*
 * Collects optional search criteria for automatic reconciliation rules and turns them into one
 * filter text. New fixes the group id; callers set the other properties, then GetFilter builds
 * conditions from the ones that are not empty. It joins them with AND and stores the result, which
 * Filter then returns. Ativo, AgruparLancamentos and Ordem are strings here, so an empty value
 * means no condition even for boolean and numeric columns; Guid.Empty does the same for Id and
 * GrupoGerencialId.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;

using Mensagens;
using OtimizaCsla;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoAutomaticaRegras
{
    [Serializable()]
	public class ConciliacaoAutomaticaRegraPesquisa : Csla.Core.BusinessBase, OtimizaCsla.ISearchBase
    {
        #region Attributes

        /// <summary>
        /// Holds the text from the last GetFilter call; empty until it runs.
        /// </summary>
        private string _filter = string.Empty;
        private Guid _id = Guid.Empty;
        private Guid _grupoGerencialId = Guid.Empty;
        private string _ativo = string.Empty;
        private string _nome = string.Empty;
        private string _condicaoExtrato = string.Empty;
        private string _condicaoLancamento = string.Empty;
        private string _agruparLancamentos = string.Empty;
        private string _ordem = string.Empty;
        private string _genericFilter = string.Empty;

        #endregion

        #region Properties

        public string Filter
		{
			get { return _filter; }
		}

		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
			set
			{
				if (!_id.Equals(value))
				{
					_id = value;
					PropertyHasChanged("Id");
				}
			}
		}

		public Guid GrupoGerencialId
		{
			get { return _grupoGerencialId; }
			set
			{
				if (!_grupoGerencialId.Equals(value))
				{
					_grupoGerencialId = value;
					PropertyHasChanged("GrupoGerencialId");
				}
			}
		}

		public string Ativo
		{
			get { return _ativo; }
			set
			{
				if (value == null) { value = string.Empty; }
				if (!_ativo.Equals(value))
				{
					_ativo = value;
					PropertyHasChanged("Ativo");
				}
			}
		}

		public string Nome
		{
			get { return _nome; }
			set 
            {
                if (value == null) { value = string.Empty; }
                if (!_nome.Equals(value))
				{
					_nome = value;
					PropertyHasChanged("Nome");
				}
			}
		}

		public string CondicaoExtrato
		{
            get { return _condicaoExtrato; }
			set 
            { 
                if (value == null) { value = string.Empty; }
                if (!_condicaoExtrato.Equals(value))
				{
					_condicaoExtrato = value;
					PropertyHasChanged("CondicaoExtrato");
				}
			}
		}

		public string CondicaoLancamento
		{
            get { return _condicaoLancamento; }
			set 
            { 
                if (value == null) { value = string.Empty; }
                if (!_condicaoLancamento.Equals(value))
				{
					_condicaoLancamento = value;
					PropertyHasChanged("CondicaoLancamento");
				}
			}
		}

		public string AgruparLancamentos
		{
			get { return _agruparLancamentos; }
			set
			{
				if (value == null) { value = string.Empty; }
				if (!_agruparLancamentos.Equals(value))
				{
					_agruparLancamentos = value;
					PropertyHasChanged("AgruparLancamentos");
				}
			}
		}

		public string Ordem
		{
			get { return _ordem; }
			set
			{
				if (value == null) { value = string.Empty; }
				if (!_ordem.Equals(value))
				{
					_ordem = value;
					PropertyHasChanged("Ordem");
				}
			}
		}

		public string GenericFilter
		{
			get { return _genericFilter; }
			set
			{
				if (value == null) { value = string.Empty; }
				if (!_genericFilter.Equals(value))
				{
					_genericFilter = value;
					PropertyHasChanged("GenericFilter");
				}
			}
		}

		#endregion

		#region Pesquisa

		#region New

		/// <summary>
		/// Reached only through New, so every search starts scoped to the given group unless that
		/// is Guid.Empty.
		/// </summary>
		private ConciliacaoAutomaticaRegraPesquisa(Guid grupoGerencialId)
        {
            _grupoGerencialId = grupoGerencialId;
        }

        public static ConciliacaoAutomaticaRegraPesquisa New(Guid grupoGerencialId)
        {
            return new ConciliacaoAutomaticaRegraPesquisa(grupoGerencialId);
        }

        #endregion

        #region GetFilter

        /// <summary>
        /// Each criterion that is not empty adds "Column op 'value' AND " with the value passed
        /// through FilterParser.Parse. Nome and both condition texts are wrapped in % for
        /// contains-matching, while Ativo, AgruparLancamentos and Ordem use the parsed value
        /// without wildcards.
        /// </summary>
        public string GetFilter()
		{
			//// cria o texto do objeto filtro
			StringBuilder filter = new StringBuilder();

			// Guid values are quoted and matched exactly; Guid.Empty adds nothing.
			if (_id != Guid.Empty)
			{
				filter.Append(String.Format("Id = '{0}' AND ", _id));
			}
		
			if (_grupoGerencialId != Guid.Empty)
			{
				filter.Append(String.Format("GrupoGerencialId = '{0}' AND ", _grupoGerencialId));
			}
		
			if (!String.IsNullOrEmpty(_ativo))
			{
				filter.Append(String.Format("Ativo LIKE '{0}' AND ", FilterParser.Parse(_ativo)));
			}
			
			if (!String.IsNullOrEmpty(_nome))
			{
				filter.Append(String.Format("Nome LIKE '%{0}%' AND ", FilterParser.Parse(_nome)));
			}
		
			if (!String.IsNullOrEmpty(_condicaoExtrato))
			{
				filter.Append(String.Format("CondicaoExtrato LIKE '%{0}%' AND ", FilterParser.Parse(_condicaoExtrato)));
			}
		
			if (!String.IsNullOrEmpty(_condicaoLancamento))
			{
				filter.Append(String.Format("CondicaoLancamento LIKE '%{0}%' AND ", FilterParser.Parse(_condicaoLancamento)));
			}
		
			if (!String.IsNullOrEmpty(_agruparLancamentos))
			{
				filter.Append(String.Format("AgruparLancamentos LIKE '{0}' AND ", FilterParser.Parse(_agruparLancamentos)));
			}
			
			if (!String.IsNullOrEmpty(_ordem))
			{
				filter.Append(String.Format("Ordem LIKE '{0}' AND ", FilterParser.Parse(_ordem)));
			}
		

			// The generic text searches Nome only, inside parentheses, and leaves a trailing " OR
			// " that the cleanup below removes.
			if (_genericFilter != String.Empty)
			{
				string genericFilter = FilterParser.Parse(_genericFilter);
				filter.Append("(");
				filter.Append(String.Format("Nome LIKE '%{0}%' OR ", genericFilter));
				filter.Append(")");
			}

			//// prepara o texto para armazenar e utilizar como parametro de filtro
			string stringFilter = filter.ToString();

			//// remove as strings que sobram quando nao usa todas as propriedades
			if (stringFilter != String.Empty && stringFilter.Substring(stringFilter.Length - 5, 5) == " AND ")
				stringFilter = stringFilter.Remove(stringFilter.Length - 5, 5);
			// Example with parsed values a and b, Nome a and generic b: "Nome LIKE '%a%' AND (Nome
			// LIKE '%b%' OR )". The AND check above does not match, and this one drops the first
			// four of the last five characters, leaving "... AND (Nome LIKE '%b%')". With only
			// property criteria the AND check drops the final " AND "; with none the filter stays
			// empty.
			if (stringFilter != String.Empty && stringFilter.Substring(stringFilter.Length - 5, 5) == " OR )")
				stringFilter = stringFilter.Remove(stringFilter.Length - 5, 4);

			//// armazena o filtro
			_filter = stringFilter;

			return _filter;
		}

		#endregion

		#endregion
    }
}
