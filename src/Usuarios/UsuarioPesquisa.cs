/*
 * Holds search criteria for users and turns them into the text of a filter expression. Each
 * non-empty criterion adds one condition joined by AND. GenericFilter adds a parenthesised OR
 * group that matches its text against several columns. GetFilter builds the text, trims the
 * trailing connector, stores the result in _filter and returns it. Filter returns only what the
 * last GetFilter call produced, so it stays empty until GetFilter runs. Text values have their
 * single quotes doubled before they are placed between quotes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;

namespace FinanceiroLibrary.Usuarios
{
    /// <summary>
    /// Business object display class for:
    /// Tabela: Financeiro.Usuarios
    /// Descrição: Informações dos usuários que podem utilizar o sistema
    /// </summary>
    [Serializable]
    public class UsuarioPesquisa : Csla.Core.BusinessBase
    {
        #region Campos	

        /// <summary>
        /// Holds the last GetFilter result; GetFilter is the only code that writes it.
        /// </summary>
        private String _filter = String.Empty;
        private Guid _grupoGerencialId = Guid.Empty;
        private String _nomePerfil = String.Empty;
        private String _nome = String.Empty;
        private String _nomeCompleto = String.Empty;
        private String _email = String.Empty;
        private String _descricao = String.Empty;
        /// <summary>
        /// Date bounds are kept as text and parsed only when GetFilter runs.
        /// </summary>
        private String _dataCriacaoDe = String.Empty;
        private String _dataCriacaoAte = String.Empty;
        private String _ultimaVisitaDe = String.Empty;
        private String _ultimaVisitaAte = String.Empty;
        /// <summary>
        /// Ativo and ContadorLogin are text as well, so they are matched with LIKE instead of being
        /// compared as a bool or a number.
        /// </summary>
        private String _ativo = String.Empty;
        private String _contadorLogin = String.Empty;
        private String _genericFilter = String.Empty;

        #endregion

        #region Propriedades

        public String Filter
        {
            get { return _filter; }
        }

        public Guid GrupoGerencialId
        {
            get { return _grupoGerencialId; }
            set { if (!_grupoGerencialId.Equals(value)) { _grupoGerencialId = value; PropertyHasChanged("GrupoGerencialId"); } }
        }

        public String Nome
        {
            get { return _nome; }
            // The setters accept null. A null criterion does not equal String.Empty, so GetFilter
            // still adds its condition with an empty pattern such as Nome LIKE '%%'.
            set { if (!string.Equals(_nome, value)) { _nome = value; PropertyHasChanged("Nome"); } }
        }

        public String NomePerfil
        {
            get { return _nomePerfil; }
            set { if (!string.Equals(_nomePerfil, value)) { _nomePerfil = value; PropertyHasChanged("NomePerfil"); } }
        }

        public String NomeCompleto
        {
            get { return _nomeCompleto; }
            set { if (!string.Equals(_nomeCompleto, value)) { _nomeCompleto = value; PropertyHasChanged("NomeCompleto"); } }
        }

        public String Email
        {
            get { return _email; }
            set { if (!string.Equals(_email, value)) { _email = value; PropertyHasChanged("Email"); } }
        }

        public String Descricao
        {
            get { return _descricao; }
            set { if (!string.Equals(_descricao, value)) { _descricao = value; PropertyHasChanged("Descricao"); } }
        }

        public String DataCriacaoDe
        {
            get { return _dataCriacaoDe; }
            set { if (!string.Equals(_dataCriacaoDe, value)) { _dataCriacaoDe = value; PropertyHasChanged("DataCriacaoDe"); } }
        }

        public String DataCriacaoAte
        {
            get { return _dataCriacaoAte; }
            set { if (!string.Equals(_dataCriacaoAte, value)) { _dataCriacaoAte = value; PropertyHasChanged("DataCriacaoAte"); } }
        }

        public String UltimaVisitaDe
        {
            get { return _ultimaVisitaDe; }
            set { if (!string.Equals(_ultimaVisitaDe, value)) { _ultimaVisitaDe = value; PropertyHasChanged("UltimaVisitaDe"); } }
        }

        public String UltimaVisitaAte
        {
            get { return _ultimaVisitaAte; }
            set { if (!string.Equals(_ultimaVisitaAte, value)) { _ultimaVisitaAte = value; PropertyHasChanged("UltimaVisitaAte"); } }
        }

        public String Ativo
        {
            get { return _ativo; }
            set { if (!string.Equals(_ativo, value)) { _ativo = value; PropertyHasChanged("Ativo"); } }
        }

        public String ContadorLogin
        {
            get { return _contadorLogin; }
            set { if (!string.Equals(_contadorLogin, value)) { _contadorLogin = value; PropertyHasChanged("ContadorLogin"); } }
        }

        public String GenericFilter
        {
            get { return _genericFilter; }
            set { if (!string.Equals(_genericFilter, value)) { _genericFilter = value; PropertyHasChanged("GenericFilter"); } }
        }

        #endregion
		
		#region Factory Methods
		
		private UsuarioPesquisa()
		{
		}
		
		/// <summary>
		/// Returns an instance without any data portal call, so every criterion starts empty.
		/// </summary>
		public static UsuarioPesquisa New()
		{
			return new UsuarioPesquisa();
		}

		#endregion
		
		#region Métodos
		
		/// <summary>
		/// Conditions are added in a fixed order, each ending in " AND\r\n". For example, Nome o'k
		/// and Email x give "Nome LIKE '%o''k%' AND\r\nEmail LIKE '%x%' AND\r\n", and the final AND
		/// is trimmed below.
		/// </summary>
		public String GetFilter()
		{
		    StringBuilder filter = new StringBuilder();

            // Filtros
            if (_grupoGerencialId != Guid.Empty) filter.Append(String.Format("GrupoGerencialId LIKE '{0}' AND\r\n", _grupoGerencialId));
            if (_nome != String.Empty) filter.Append(String.Format("Nome LIKE '%{0}%' AND\r\n", Escape(_nome)));
            if (_nomePerfil != String.Empty) filter.Append(String.Format("NomePerfil LIKE '%{0}%' AND\r\n", Escape(_nomePerfil)));
            if (_nomeCompleto != String.Empty) filter.Append(String.Format("NomeCompleto LIKE '%{0}%' AND\r\n", Escape(_nomeCompleto)));
            if (_email != String.Empty) filter.Append(String.Format("Email LIKE '%{0}%' AND\r\n", Escape(_email)));
            if (_descricao != String.Empty) filter.Append(String.Format("Descricao LIKE '%{0}%' AND\r\n", Escape(_descricao)));
            // Date bounds are parsed by Convert.ToDateTime under the current culture, so text it
            // cannot parse throws FormatException. They are written in the sortable "s" pattern
            // yyyy-MM-ddTHH:mm:ss. The De bounds use >= and the Ate bounds use <=, so both ends
            // are inclusive.
            if (_dataCriacaoDe != String.Empty) filter.Append(String.Format("DataCriacao >= '{0}' AND\r\n", Convert.ToDateTime(_dataCriacaoDe).ToString("s")));
            if (_dataCriacaoAte != String.Empty) filter.Append(String.Format("DataCriacao <= '{0}' AND\r\n", Convert.ToDateTime(_dataCriacaoAte).ToString("s")));
            if (_ultimaVisitaDe != String.Empty) filter.Append(String.Format("UltimaVisita >= '{0}' AND\r\n", Convert.ToDateTime(_ultimaVisitaDe).ToString("s")));
            if (_ultimaVisitaAte != String.Empty) filter.Append(String.Format("UltimaVisita <= '{0}' AND\r\n", Convert.ToDateTime(_ultimaVisitaAte).ToString("s")));
            if (_ativo != String.Empty) filter.Append(String.Format("Ativo LIKE '%{0}%' AND\r\n", Escape(_ativo)));
            if (_contadorLogin != String.Empty) filter.Append(String.Format("ContadorLogin LIKE '%{0}%' AND\r\n", Escape(_contadorLogin)));
            // The generic text is OR-matched against Nome, NomePerfil, NomeCompleto, Email,
            // Descricao and ContadorLogin inside parentheses. Every line in the group ends in "
            // OR\r\n", which leaves a trailing OR before the closing parenthesis. Conditions added
            // earlier end in AND and so join with the group.
            if (_genericFilter != String.Empty)
            {
                filter.Append("(");
                filter.Append(String.Format("Nome LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                filter.Append(String.Format("NomePerfil LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                filter.Append(String.Format("NomeCompleto LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                filter.Append(String.Format("Email LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                filter.Append(String.Format("Descricao LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                filter.Append(String.Format("ContadorLogin LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                filter.Append(")");
            }
            
            // Removendo a última concatenação de AND;
            String tempFilter = filter.ToString();
            // " AND\r\n" is six characters, so the last six are dropped when they match. When the
            // generic group ends the text, this test fails and the AND before the group stays as
            // the join. The emptiness check keeps Substring from running on an empty result.
            if (tempFilter != String.Empty && tempFilter.Substring(tempFilter.Length - 6, 6) == " AND\r\n") tempFilter = tempFilter.Remove(tempFilter.Length - 6, 6);
            // " OR\r\n)" is also six characters. Removing only five of them deletes the trailing
            // OR and its line break but keeps the closing parenthesis.
            if (tempFilter != String.Empty && tempFilter.Substring(tempFilter.Length - 6, 6) == " OR\r\n)") tempFilter = tempFilter.Remove(tempFilter.Length - 6, 5);

		    _filter = tempFilter;
            return _filter;
		}

        /// <summary>
        /// Doubles each single quote so it stays part of the quoted literal, e.g. o'k becomes o''k,
        /// and turns null into empty. LIKE wildcards such as % and _ are left unchanged.
        /// </summary>
        private static String Escape(String value)
        {
            if (value == null) return String.Empty;
            return value.Replace("'", "''");
        }

		#endregion
	}

}
