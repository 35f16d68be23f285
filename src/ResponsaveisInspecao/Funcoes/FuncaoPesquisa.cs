/*
 * Holds search criteria for functions and turns them into a filter string. Each setter maps null
 * to empty and raises PropertyHasChanged only when the value actually changes. GetFilter then
 * reads the fields and adds one AND clause for each non-empty criterion, plus an optional
 * parenthesized OR group for the generic filter. It strips the trailing joiner and stores the
 * result in Filter.
 */
using System;
using Csla.Data;

namespace FinanceiroLibrary.ResponsaveisInspecao.Funcoes
{
	[Serializable]
	public class FuncaoPesquisa : Csla.Core.BusinessBase, OtimizaCsla.ISearchBase
	{
		/// <summary>
		/// Holds the string last built by GetFilter. It stays empty until GetFilter runs and is not
		/// rebuilt when the criteria change.
		/// </summary>
		private string _filter = string.Empty;
		public string Filter
		{
			get { return _filter; }
		}

		/// <summary>
		/// Guid.Empty means that no Id clause is added to the filter.
		/// </summary>
		private Guid _id = Guid.Empty;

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

		private string _nome = string.Empty;

		public string Nome
		{
			get { return _nome; }
			set
			{
				if (value == null) value = string.Empty;
				if (!_nome.Equals(value))
				{
					_nome = value;
					PropertyHasChanged("Nome");
				}
			}
		}

		/// <summary>
		/// Stored as a string so that empty can mean no condition; any other value is matched with
		/// LIKE after FilterParser.Parse.
		/// </summary>
		private string _inspetor = string.Empty;

		public string Inspetor
		{
			get { return _inspetor; }
			set
			{
				if (value == null) value = string.Empty;
				if (!_inspetor.Equals(value))
				{
					_inspetor = value;
					PropertyHasChanged("Inspetor");
				}
			}
		}

		private string _responsavelTecnico = string.Empty;
		public string ResponsavelTecnico
		{
			get { return _responsavelTecnico; }
			set
			{
				if (value == null) value = string.Empty;
				if (!_responsavelTecnico.Equals(value))
				{
					_responsavelTecnico = value;
					PropertyHasChanged("ResponsavelTecnico");
				}
			}
		}

		private string _ativo = string.Empty;
		public string Ativo
		{
			get { return _ativo; }
			set
			{
				if (value == null) value = string.Empty;
				if (!_ativo.Equals(value))
				{
					_ativo = value;
					PropertyHasChanged("Ativo");
				}
			}
		}
		
		#region GenericFilter

		private string _genericFilter = string.Empty;

		/// <summary>
		/// Gets or sets the generic filter.
		/// </summary>
		/// <remarks>Filter applied to all searchable columns of the table.</remarks>
		/// <value>Generic filter string.</value>
		public string GenericFilter
		{
			get { return _genericFilter; }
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

		#endregion
		
		#region Factory Methods

		private FuncaoPesquisa()
		{}

		public static FuncaoPesquisa New()
		{
			return new FuncaoPesquisa();
		}

		#endregion

		public string GetFilter()
		{
			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			// Each clause ends with " AND " so the next one can follow directly. Only Nome is
			// wrapped in % wildcards; the other columns use the parsed value as the whole pattern.
			if (_id != Guid.Empty)
				sb.Append(string.Format("Id = '{0}' AND ", _id));
			if (!string.IsNullOrEmpty(_nome))
				sb.Append(string.Format("Nome LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_nome)));
			if (!String.IsNullOrEmpty(_inspetor))
				sb.Append(string.Format("Inspetor LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_inspetor)));
			if (!String.IsNullOrEmpty(_responsavelTecnico))
				sb.Append(string.Format("ResponsavelTecnico LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_responsavelTecnico)));
			if (!String.IsNullOrEmpty(_ativo))
				sb.Append(string.Format("Ativo LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_ativo)));

			// The OR group comes after any AND clauses and is joined to them by the " AND " left
			// by the last clause.
			if (_genericFilter != string.Empty)
			{
				string genericFilter = OtimizaCsla.FilterParser.Parse(_genericFilter);

				sb.Append("(");
				sb.Append(string.Format("Nome LIKE '%{0}%' OR ", genericFilter));
				sb.Append(string.Format("Inspetor LIKE '{0}' OR ", genericFilter));
				sb.Append(string.Format("ResponsavelTecnico LIKE '{0}' OR ", genericFilter));
				sb.Append(string.Format("Ativo LIKE '{0}' OR ", genericFilter));
				sb.Append(")");
			}

			string filter = sb.ToString();
			// Trims the joiner left by the last piece. Example: Nome "ab" with generic "x" builds
			// "Nome LIKE '%ab%' AND (Nome LIKE '%x%' OR ... Ativo LIKE 'x' OR )". The second check
			// removes four characters starting at Length-5, dropping " OR " and keeping ")".
			if (filter != string.Empty && filter.Substring(filter.Length - 5, 5) == " AND ")
				filter = filter.Remove(filter.Length - 5, 5);
			if (filter != string.Empty && filter.Substring(filter.Length - 5, 5) == " OR )")
				filter = filter.Remove(filter.Length - 5, 4);
			_filter = filter;

			return _filter;
		}
	}
}
