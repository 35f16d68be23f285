/*
 * Turns a set of optional account-plan search fields into a text filter condition. Each setter
 * turns null into an empty string and stores a value only when it differs from the current one.
 * GetFilter then builds one clause for each field that is set and joins the clauses with AND.
 * GenericFilter instead adds an OR group that searches four text columns at once. The result is
 * returned and also kept for the Filter property, so Filter is empty until GetFilter has been
 * called.
 */
using System;
using Csla;
using Csla.Data;
using System.Data.SqlClient;
using OtimizaCsla;

namespace FinanceiroLibrary.PlanosContas
{
    /// <summary>
    /// Search-criteria object created through New(). It does no data access itself; callers read
    /// GetFilter() and pass the condition on.
    /// </summary>
    [Serializable()]
    public class PlanoContaPesquisa : Csla.Core.BusinessBase, OtimizaCsla.ISearchBase
    {
        /// <summary>
        /// Holds the condition built by the latest GetFilter call. It is not rebuilt when a
        /// property changes afterwards.
        /// </summary>
        private string _filter = string.Empty;
        #region Business Properties
        /// <summary>
        /// Read-only copy of the last GetFilter result. It can be stale if properties were set
        /// after that call.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
        }

        /// <summary>
        /// Guid.Empty means "no Id condition"; GetFilter skips the field in that case.
        /// </summary>
        System.Guid _id = System.Guid.Empty;
        /// <summary>
        /// Gets and sets the Id value
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public System.Guid Id
        {
            get
            {
                return _id;
            }
            set
            {
                // The equality guard means PropertyHasChanged runs only on a real change, so
                // setting the same value twice raises no notification.
                if (!_id.Equals(value))
                {
                    _id = value;
                    PropertyHasChanged("Id");
                }
            }
        }

        string _contaTipo = string.Empty;
        /// <summary>
        /// Gets and sets the ContaTipo value
        /// </summary>
        public string ContaTipo
        {
            get
            {
                return _contaTipo;
            }
            set
            {
                // Null is stored as empty so that the Equals call below and the IsNullOrEmpty
                // checks in GetFilter never see null.
                if (value == null)
                {
                    value = string.Empty;
                }
                if (!_contaTipo.Equals(value))
                {
                    _contaTipo = value;
                    PropertyHasChanged("ContaTipo");
                }
            }
        }

        string _nome = string.Empty;
        /// <summary>
        /// Gets and sets the Nome value
        /// </summary>
        public string Nome
        {
            get
            {
                return _nome;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        /// <summary>
        /// Like Id, Guid.Empty leaves ParentId out of the condition.
        /// </summary>
        System.Guid _parentId = System.Guid.Empty;
        /// <summary>
        /// Gets and sets the ParentId value
        /// </summary>
        public System.Guid ParentId
        {
            get
            {
                return _parentId;
            }
            set
            {
                if (!_parentId.Equals(value))
                {
                    _parentId = value;
                    PropertyHasChanged("ParentId");
                }
            }
        }

        string _descricao = string.Empty;
        /// <summary>
        /// Nome, Descricao and Codigo are matched with '%' added on both sides in GetFilter, so any
        /// contained occurrence matches.
        /// </summary>
        public string Descricao
        {
            get
            {
                return _descricao;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        string _codigo = string.Empty;
        public string Codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (!_codigo.Equals(value))
                {
                    _codigo = value;
                    PropertyHasChanged("Codigo");
                }
            }
        }

        /// <summary>
        /// Ordem, Nivel, Ativo and ContaTipo get no added '%' in GetFilter; the parsed value is
        /// used as the whole LIKE pattern.
        /// </summary>
        string _ordem = string.Empty;
        public string Ordem
        {
            get
            {
                return _ordem;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (!_ordem.Equals(value))
                {
                    _ordem = value;
                    PropertyHasChanged("Ordem");
                }
            }
        }

        string _nivel = string.Empty;
        public string Nivel
        {
            get
            {
                return _nivel;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (!_nivel.Equals(value))
                {
                    _nivel = value;
                    PropertyHasChanged("Nivel");
                }
            }
        }

        string _ativo = string.Empty;
        public string Ativo
        {
            get
            {
                return _ativo;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        /// <summary>
        /// A single term that GetFilter searches in ContaTipo, Nome, Descricao and Codigo, joined
        /// by OR.
        /// </summary>
        private string _genericFilter = string.Empty;
        public string GenericFilter
        {
            get
            {
                return _genericFilter;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (!_genericFilter.Equals(value))
                {
                    _genericFilter = value;
                    PropertyHasChanged("GenericFilter");
                }
            }
        }
        #endregion
        #region Factory Methods

        /// <summary>
        /// Private so that instances come only from New().
        /// </summary>
        private PlanoContaPesquisa()
        { /* require use of factory method */ }

        public static PlanoContaPesquisa New()
        {
            return new PlanoContaPesquisa();
        }

        /// <summary>
        /// Appends "column op value AND " for each non-empty field in a fixed order, then the OR
        /// group, then trims the trailing joiner. An empty string comes back when nothing is set.
        /// </summary>
        public string GetFilter()
        {
            System.Text.StringBuilder filter = new System.Text.StringBuilder();

            if (_id != Guid.Empty)
            {
                filter.Append(string.Format("Id = '{0}' AND ", _id));
            }

            if (!string.IsNullOrEmpty(_contaTipo))
            {
                // Text values pass through FilterParser.Parse before being placed inside the
                // quotes; the Guid fields above are formatted directly.
                filter.Append(string.Format("ContaTipo LIKE '{0}' AND ", FilterParser.Parse(_contaTipo)));
            }

            if (!string.IsNullOrEmpty(_nome))
            {
                filter.Append(string.Format("Nome LIKE '%{0}%' AND ", FilterParser.Parse(_nome)));
            }

            if (_parentId != Guid.Empty)
            {
                filter.Append(string.Format("ParentId = '{0}' AND ", _parentId));
            }

            if (!string.IsNullOrEmpty(_descricao))
            {
                filter.Append(string.Format("Descricao LIKE '%{0}%' AND ", FilterParser.Parse(_descricao)));
            }

            if (!string.IsNullOrEmpty(_codigo))
            {
                filter.Append(string.Format("Codigo LIKE '%{0}%' AND ", FilterParser.Parse(_codigo)));
            }

            if (!string.IsNullOrEmpty(_ordem))
            {
                filter.Append(string.Format("Ordem LIKE '{0}' AND ", FilterParser.Parse(_ordem)));
            }

            if (!string.IsNullOrEmpty(_nivel))
            {
                filter.Append(string.Format("Nivel LIKE '{0}' AND ", FilterParser.Parse(_nivel)));
            }

            if (!string.IsNullOrEmpty(_ativo))
            {
                filter.Append(string.Format("Ativo LIKE '{0}' AND ", FilterParser.Parse(_ativo)));
            }

            // Comparing with string.Empty is enough here, because the setter never stores null.
            if (_genericFilter != string.Empty)
            {
                string genericFilterAux = FilterParser.Parse(_genericFilter);
                // The parentheses keep the OR alternatives together, so they are ANDed as one unit
                // with the field clauses before them.
                filter.Append("(");
                filter.Append(string.Format("ContaTipo LIKE '{0}' OR ", genericFilterAux));
                filter.Append(string.Format("Nome LIKE '%{0}%' OR ", genericFilterAux));
                filter.Append(string.Format("Descricao LIKE '%{0}%' OR ", genericFilterAux));
                filter.Append(string.Format("Codigo LIKE '%{0}%' OR ", genericFilterAux));
                filter.Append(")");
            }

            string filterString = filter.ToString();

            // Trims the final " AND ". Example: Nome "abc" and Ativo "S" give "Nome LIKE '%…%' AND
            // Ativo LIKE '…' AND ", which becomes "... Ativo LIKE '…'". When the OR group is
            // present, the string ends in " OR )" instead, so this test fails.
            if (filterString != string.Empty && (filterString.Substring(filterString.Length - 5, 5)) == " AND ")
            {
                filterString = filterString.Remove(filterString.Length - 5, 5);
            }

            if (filterString != string.Empty && (filterString.Substring(filterString.Length - 5, 5)) == " OR )")
            {
                // Removes only the first 4 of the last 5 characters, which drops " OR " and keeps
                // the closing ")". For example, "...Codigo LIKE '%x%' OR )" becomes "...Codigo
                // LIKE '%x%')".
                filterString = filterString.Remove(filterString.Length - 5, 4);
            }

            // Caches the result so Filter returns the same string until the next call.
            _filter = filterString;
            return _filter;
        }
        #endregion
    }
}
