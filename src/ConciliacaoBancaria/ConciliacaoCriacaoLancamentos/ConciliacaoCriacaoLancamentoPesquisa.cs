/*
 * Collects search criteria for conciliation lancamento records and turns them into a SQL WHERE
 * fragment. Callers create it with New, set the properties they want to filter on, then call
 * GetFilter. GetFilter builds the text from every field that holds a value and stores the result
 * in Filter. Guid fields are compared with equality and text fields with LIKE after passing
 * through FilterParser.Parse. GenericFilter searches Nome inside a parenthesised OR group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalberiaCsla = OtimizaCsla;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCriacaoLancamentos
{
    [Serializable]
    public class ConciliacaoCriacaoLancamentoPesquisa : 	Csla.Core.BusinessBase, TalberiaCsla.ISearchBase
    {
        /// <summary>
        /// Holds the last result of GetFilter and stays empty until that method has been called.
        /// </summary>
        private String _filter = string.Empty;
        public string Filter
        {
            get { return _filter; }
        }

        private Guid _id = Guid.Empty;
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
            set { if (!_id.Equals(value)) { _id = value; PropertyHasChanged("Id"); } }
        }

        private Guid _grupoGerencialId = Guid.Empty;
        public Guid GrupoGerencialId
        {
            get { return _grupoGerencialId; }
            set { if (!_grupoGerencialId.Equals(value)) { _grupoGerencialId = value; PropertyHasChanged("GrupoGerencialId"); } }
        }

        private string _ativo = string.Empty;
        public string Ativo
        {
            get { return _ativo; }
            // Null is stored as empty, so the Equals call here and the IsNullOrEmpty test in
            // GetFilter never see null; the other string setters follow the same pattern.
            set { if (value == null) value = string.Empty; if (!_ativo.Equals(value)) { _ativo = value; PropertyHasChanged("Ativo"); } }
        }

        private string _nome = string.Empty;
        public string Nome
        {
            get { return _nome; }
            set { if (value == null) value = string.Empty; if (!_nome.Equals(value)) { _nome = value; PropertyHasChanged("Nome"); } }
        }

        private string _condicaoExtrato = string.Empty;
        public string CondicaoExtrato
        {
            get { return _condicaoExtrato; }
            set { if (value == null) value = string.Empty; if (!_condicaoExtrato.Equals(value)) { _condicaoExtrato = value; PropertyHasChanged("CondicaoExtrato"); } }
        }

        private Guid _planoContaId = Guid.Empty;
        public Guid PlanoContaId
        {
            get { return _planoContaId; }
            set { if (!_planoContaId.Equals(value)) { _planoContaId = value; PropertyHasChanged("PlanoContaId"); } }
        }

        private Guid _centroCustoId = Guid.Empty;
        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
            set { if (!_centroCustoId.Equals(value)) { _centroCustoId = value; PropertyHasChanged("CentroCustoId"); } }
        }

        private string _genericFilter = string.Empty;
        public string GenericFilter
        {
            get { return _genericFilter; }
            set { if (value == null) value = string.Empty; if (!_genericFilter.Equals(value)) { _genericFilter = value; PropertyHasChanged("GenericFilter"); } }
        }

        /// <summary>
        /// Private, so instances come only from New; the group id is written straight to the field,
        /// without raising PropertyHasChanged.
        /// </summary>
        private ConciliacaoCriacaoLancamentoPesquisa(Guid grupoGerencialId)
        {
            _grupoGerencialId = grupoGerencialId;
        }
        
        public static ConciliacaoCriacaoLancamentoPesquisa New(Guid grupoGerencialId)
        {
            return (new ConciliacaoCriacaoLancamentoPesquisa(grupoGerencialId));
        }

        /// <summary>
        /// Each criterion that is set adds a clause ending in ' AND ', and empty Guids and empty
        /// strings are skipped. The trailing connector is trimmed at the end. Example: with only
        /// GrupoGerencialId set and Nome = abc, the result is GrupoGerencialId = '&lt;guid&gt;' AND
        /// Nome LIKE '%abc%'.
        /// </summary>
        public string GetFilter()
        {
            StringBuilder filter = new StringBuilder();

            if (_id != Guid.Empty)
                filter.Append(string.Format("Id = '{0}' AND ", _id));
            
            if (_grupoGerencialId != Guid.Empty)
                filter.Append(string.Format("GrupoGerencialId = '{0}' AND ", _grupoGerencialId));
            
            // Unlike Nome and CondicaoExtrato, Ativo gets no surrounding % wildcards, so the
            // parsed value must match the whole column text unless it carries wildcards of its
            // own.
            if(!string.IsNullOrEmpty(_ativo))
                filter.Append(string.Format("Ativo LIKE '{0}' AND ", TalberiaCsla.FilterParser.Parse(_ativo)));
            
            if(!string.IsNullOrEmpty(_nome))
                filter.Append(string.Format("Nome LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_nome)));
            
            if(!string.IsNullOrEmpty(_condicaoExtrato))
                filter.Append(string.Format("CondicaoExtrato LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_condicaoExtrato)));
            
            if (_planoContaId != Guid.Empty)
                filter.Append(string.Format("PlanoContaId = '{0}' AND ", _planoContaId));
            
            if (_centroCustoId != Guid.Empty)
                filter.Append(string.Format("CentroCustoId = '{0}' AND ", _centroCustoId));
            
            #region GenericFilter
            // The group ends in ' OR )', which the trimming step reduces to ')'. Because the group
            // comes after any AND clauses, a result looks like Id = '...' AND (Nome LIKE '%x%').
            if (_genericFilter != string.Empty)
            {
                string parsedGenericFilter = TalberiaCsla.FilterParser.Parse(_genericFilter);

                filter.Append("(");
                filter.Append(string.Format("Nome LIKE '%{0}%' OR ", parsedGenericFilter));
                filter.Append(")");
            }
            #endregion

            #region Trimming
            string s = filter.ToString();
    
            // Drops the final ' AND ' left by the last clause when no generic group is present;
            // when the group is present the string ends in ')' and this test does not match. The
            // non-empty check keeps Substring off an empty string, and every non-empty result is
            // longer than five characters.
            if (s != string.Empty && s.Substring(s.Length - 5, 5) == " AND ")
                s = s.Remove(s.Length - 5, 5);
    
            // Removes only four of the last five characters, which deletes ' OR ' and keeps the
            // closing parenthesis.
            if (s != string.Empty && s.Substring(s.Length - 5, 5) == " OR )")
                s = s.Remove(s.Length - 5, 4);

            _filter = s;
            #endregion

            return _filter;
        }
    }
}
