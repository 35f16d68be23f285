/*
 * Holds optional search criteria for grouping conditions and turns them into a filter expression
 * string without touching the database. GetFilter appends one clause for each criterion that is
 * set, each ending in " AND ", adds an optional parenthesised name search, trims the trailing
 * connective and stores the result, which Filter returns afterwards. Text criteria are passed
 * through FilterParser.Parse before they are placed inside quotes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CoreLibrary;
using System.Data.SqlClient;
using Csla;
using Csla.Validation;
using System.Data.Common;

using OtimizaCsla;
using System.Globalization;
using System.Security.Principal;
using System.Data.SqlTypes;
using FinanceiroLibrary.ConciliacaoBancaria;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCondicoesAgrupamentos
{
    [Serializable()]
    public class ConciliacaoCondicaoAgrupamentoPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        #region Variáveis

        /// <summary>
        /// Filled only by GetFilter, so Filter stays empty until GetFilter has been called and does
        /// not follow later property changes.
        /// </summary>
        private string _filter = string.Empty;
        private Guid _id = Guid.Empty;
        private Guid _grupoGerencialId = Guid.Empty;
        /// <summary>
        /// Kept as a string so that empty means no filter on the active flag; it is matched with
        /// LIKE without wildcards.
        /// </summary>
        private string _ativo = string.Empty;
        private string _nome = string.Empty;
        private string _condicaoExtrato = string.Empty;
        private string _genericFilter = string.Empty;

        #endregion

        #region Propriedades
        public string Filter
        {
            get
            {
                return this._filter;
            }
        }

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (!(_id.Equals(value)))
                {

                    _id = value;
                    this.PropertyHasChanged("Id");
                }
            }

        }

        public Guid GrupoGerencialId
        {
            get
            {
                return _grupoGerencialId;
            }
            set
            {
                if (!(_grupoGerencialId.Equals(value)))
                {
                    _grupoGerencialId = value;
                    this.PropertyHasChanged("GrupoGerencialId");
                }
            }

        }
        public string Ativo
        {
            get { return _ativo; }
            set
            {
                // Unlike the editable record, these setters only turn null into empty and do not
                // trim, so spaces become part of the search text.
                if (value == null) value = string.Empty;

                if (!(_ativo.Equals(value)))
                {
                    _ativo = value;
                    this.PropertyHasChanged("Ativo");
                }
            }

        }

        public string Nome
        {
            get { return _nome; }
            set
            {
                if (value == null) value = string.Empty;

                if (!(_nome.Equals(value)))
                {
                    _nome = value;
                    this.PropertyHasChanged("Nome");
                }
            }

        }

        public string CondicaoExtrato
        {
            get { return _condicaoExtrato; }
            set
            {
                if (value == null) value = string.Empty;

                if (!(_condicaoExtrato.Equals(value)))
                {
                    _condicaoExtrato = value;
                    this.PropertyHasChanged("CondicaoExtrato");
                }
            }

        }

        public string GenericFilter
        {
            get { return _genericFilter; }
            set
            {
                if (value == null) value = string.Empty;

                if (!(_genericFilter.Equals(value)))
                {
                    _genericFilter = value;
                    this.PropertyHasChanged("GenericFilter");
                }
            }

        }

        #endregion

        #region Construtores

        /// <summary>
        /// The only constructor is private, so New is the way in; the group id is set without
        /// PropertyHasChanged.
        /// </summary>
        private ConciliacaoCondicaoAgrupamentoPesquisa(Guid grupoGerencialId)
        {
            _grupoGerencialId = grupoGerencialId;
        }

        #endregion

        #region Factory Methods

        public static ConciliacaoCondicaoAgrupamentoPesquisa New(Guid grupoGerencialId)
        {
            return new ConciliacaoCondicaoAgrupamentoPesquisa(grupoGerencialId);
        }

        #endregion

        #region Metodos

        public string GetFilter()
        {
            CultureInfo culture = new CultureInfo("en-US");

            StringBuilder filter = new StringBuilder("");

            // Guid.Empty means the criterion is unset. Each clause that is appended ends in " AND
            // ", to be removed later if it is the last one.
            if (_id != Guid.Empty)
                filter.Append(string.Format("Id = '{0}' AND ", _id));

            if (_grupoGerencialId != Guid.Empty)
                filter.Append(string.Format("GrupoGerencialId = '{0}' AND ", _grupoGerencialId));

            if (!String.IsNullOrEmpty(_ativo))
                filter.Append(string.Format("Ativo LIKE '{0}' AND ", FilterParser.Parse(_ativo)));

            // Nome and CondicaoExtrato are wrapped in % for a contains match, whereas Ativo above
            // is not.
            if (!String.IsNullOrEmpty(_nome))
                filter.Append(string.Format("Nome LIKE '%{0}%' AND ", FilterParser.Parse(_nome)));

            if (!String.IsNullOrEmpty(_condicaoExtrato))
                filter.Append(string.Format("CondicaoExtrato LIKE '%{0}%' AND ", FilterParser.Parse(_condicaoExtrato)));

            // The generic search covers only Nome, inside parentheses and with a trailing " OR "
            // that the trim below removes.
            if (_genericFilter != string.Empty)
            {
                string formatedFilter = FilterParser.Parse(_genericFilter);


                filter.Append("(");

                filter.Append(string.Format("Nome LIKE '%{0}%' OR ", formatedFilter));


                filter.Append(")");
            }


            #region Trim Disjunctions

            string 
                result = filter.ToString();


            // For example, with only GrupoGerencialId set to g, the string "GrupoGerencialId = 'g'
            // AND " loses its last five characters. When a generic filter is present, the string
            // ends in ")", so this step leaves the preceding " AND " in place as the join.
            if ((result != string.Empty) && (result.Substring(result.Length - 5, 5) == " AND "))
            {
                result = result.Remove(result.Length - 5, 5);
            }



            // Remove starts five characters from the end but takes only four, dropping " OR " and
            // keeping ")". For example, "Id = 'g' AND (Nome LIKE '%p%' OR )" becomes "Id = 'g' AND
            // (Nome LIKE '%p%')".
            if ((result != string.Empty) && (result.Substring(result.Length - 5, 5) == " OR )"))
            {
                result = result.Remove(result.Length - 5, 4);
            }

            #endregion

            // The result is cached for the Filter property as well as returned.
            this._filter = result;
            return this._filter;
        }

        #endregion

    }

}
