/*
 * Collects search fields for contact types and turns them into a text filter expression. Code and
 * description become LIKE conditions joined with AND. The generic field becomes a parenthesized OR
 * group over the description. GetFilter builds the string, strips the trailing connector, stores
 * the result in Filter and returns it, so Filter only reflects the last GetFilter call.
 */
using System;
using System.Globalization;
using Csla;
using System.Text;
using OtimizaCsla;

namespace FinanceiroLibrary.ContatosTipos
{
    [Serializable]
    public class ContatoTipoPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        #region atributos
        private string _filter = string.Empty;
        private string _codigo = string.Empty;
        private string _descricao = string.Empty;
        private string _genericFilter = string.Empty;
        #endregion

        #region PropertyInfo

        /// <summary>
        /// Stays empty until GetFilter runs.
        /// </summary>
        public string Filter { get { return _filter; } }

        [System.ComponentModel.DataObjectField(true, false)]
        public string Codigo
        {
            get { return _codigo; }
            // Unlike ContatoTipo, these values are not trimmed, so surrounding spaces become part
            // of the LIKE pattern.
            set
            {
                if (value == null) { value = string.Empty; }
                if (!_codigo.Equals(value))
                {
                    _codigo = value;
                    PropertyHasChanged("Codigo");
                }
            }
        }
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                if (value == null) { value = string.Empty; }
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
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

        #region Construtores

        private ContatoTipoPesquisa()
        {

        }

        #endregion

        #region Factory Methods

        public static ContatoTipoPesquisa New()
        {
            return new ContatoTipoPesquisa();
        }

        #endregion

        #region Methods

        public string GetFilter()
        {
            CultureInfo englishCI = new CultureInfo("en-US");

            StringBuilder filter = new StringBuilder();
            
            if (!String.IsNullOrEmpty(_codigo))
            {
                // Each value passes through FilterParser.Parse before it is placed inside the
                // quotes. Every condition ends with " AND ", and the final one is removed later.
                filter.Append(String.Format("Codigo LIKE '%{0}%' AND ", FilterParser.Parse(_codigo)));
            }
            if (!String.IsNullOrEmpty(_descricao))
            {
                filter.Append(String.Format("Descricao LIKE '%{0}%' AND ", FilterParser.Parse(_descricao)));
            }
            if (_genericFilter != string.Empty)
            {
                // The parsed text is written back to _genericFilter, so the GenericFilter property
                // returns the parsed value after this call.
                _genericFilter = FilterParser.Parse(_genericFilter);
                filter.Append("(");
                filter.Append(String.Format("Descricao LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(")");
            }

            string filterResult = filter.ToString();

            // Example: code "01" alone builds "Codigo LIKE '%01%' AND ", and removing the last
            // five characters leaves "Codigo LIKE '%01%'".
            if (filterResult != string.Empty && filterResult.Substring(filterResult.Length - 5, 5) == " AND ")
                filterResult = filterResult.Remove(filterResult.Length - 5, 5);

            // Only four of the last five characters are removed, so the closing parenthesis stays.
            // Example: generic "x" builds "(Descricao LIKE '%x%' OR )" and becomes "(Descricao
            // LIKE '%x%')". With code "01" as well, the result is "Codigo LIKE '%01%' AND
            // (Descricao LIKE '%x%')".
            if (filterResult != string.Empty && filterResult.Substring(filterResult.Length - 5, 5) == " OR )")
                filterResult = filterResult.Remove(filterResult.Length - 5, 4);

            _filter = filterResult;
            return _filter;
        }
        #endregion
    }
}
