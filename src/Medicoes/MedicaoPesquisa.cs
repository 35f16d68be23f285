/*
 * Builds the filter text for searching medições from the values a search form sets on this object.
 * Text properties raise change notifications through the CSLA business base when their value
 * changes. The four date properties store their dates as short-date strings in the current
 * culture. New() seeds the competência range with the whole previous month and the vencimento
 * range with the whole current month. GetFilter reads the fields, appends one condition per filled
 * criterion ending in " AND " or an OR group, strips the trailing joiner, caches the result in
 * Filter and returns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OtimizaCsla;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using CoreLibrary.Serialization;
using FinanceiroLibrary.Contas;
using CoreLibrary.Business;

namespace FinanceiroLibrary.Medicoes
{
    [Serializable]
    public class MedicaoPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        #region Attributes & Properties

        /// <summary>
        /// Holds the text produced by the last GetFilter call; it stays empty until GetFilter runs
        /// and is not rebuilt when criteria change afterwards.
        /// </summary>
        private string _filter = string.Empty;
        private string _sequencia = string.Empty;
        private string _referencia = string.Empty;
        private string _planoContaTipo = string.Empty;
        private string _status = string.Empty;
        private string _contratoNumero = string.Empty;
        /// <summary>
        /// These date fields hold text written by ToShortDateString; an empty string means the
        /// bound is unset, and GetFilter then leaves that condition out.
        /// </summary>
        private string _vencimentoDataDe = string.Empty;
        private string _vencimentoDataAte = string.Empty;

        /// <summary>
        /// Competência bounds are applied by default; vencimento bounds are applied only once
        /// UsarDataVencimento is turned on, and both can be active together.
        /// </summary>
        private bool _usarDataCompetencia = true;
        private string _competenciaInicial = string.Empty;
        private string _competenciaFinal = string.Empty;
        private bool _usarDataVencimento = false;

        private string _genericFilter = string.Empty;

        private Guid _unidadeOrganizacionalId = Guid.Empty;

        #region ISearchBase Members

        /// <summary>
        /// Read-only view of the text cached by the last GetFilter call.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
        }

        public string Sequencia
        {
            get { return _sequencia; }
            set
            {
                // Only a real change marks the object changed and notifies; assigning the same
                // text again does nothing.
                if (!string.Equals(_sequencia, value))
                {
                    _sequencia = value;
                    PropertyHasChanged("Sequencia");
                }
            }
        }

        public string Referencia
        {
            get { return _referencia; }
            set
            {
                if (!string.Equals(_referencia, value))
                {
                    _referencia = value;
                    PropertyHasChanged("Referencia");
                }
            }
        }

        public string PlanoContaTipo
        {
            get { return _planoContaTipo; }
            set
            {
                if (!string.Equals(_planoContaTipo, value))
                {
                    _planoContaTipo = value;
                    PropertyHasChanged("PlanoContaTipo");
                }
            }
        }

        public string ContratoNumero
        {
            get { return _contratoNumero; }
            set
            {
                if (!string.Equals(_contratoNumero, value))
                {
                    _contratoNumero = value;
                    PropertyHasChanged("ContratoNumero");
                }
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                if (!string.Equals(_status, value))
                {
                    _status = value;
                    PropertyHasChanged("Status");
                }
            }
        }

        /// <summary>
        /// Converts between the nullable date an editor binds to and the stored short-date text,
        /// where null clears the bound. The time of day is dropped on set. Reading parses with the
        /// current culture, so the text round-trips only while the culture that wrote it is still
        /// in effect.
        /// </summary>
        public DateTime? VencimentoDataDe_Edit
        {
            get
            {
                if (string.IsNullOrEmpty(_vencimentoDataDe)) return null;
                return DateTime.Parse(_vencimentoDataDe);
            }
            set
            {
                if (value == null) _vencimentoDataDe = string.Empty;
                else _vencimentoDataDe = ((DateTime)value).ToShortDateString();
            }
        }

        public DateTime? VencimentoDataAte_Edit
        {
            get
            {
                if (string.IsNullOrEmpty(_vencimentoDataAte)) return null;
                return DateTime.Parse(_vencimentoDataAte);
            }
            set
            {
                if (value == null) _vencimentoDataAte = string.Empty;
                else _vencimentoDataAte = ((DateTime)value).ToShortDateString();
            }
        }

        /// <summary>
        /// Uses the same conversion as the vencimento pair: null stores an empty string, which
        /// GetFilter reads as no lower competência bound.
        /// </summary>
        public DateTime? CompetenciaInicial
        {
            get
            {
                if (string.IsNullOrEmpty(_competenciaInicial)) return null;
                else return DateTime.Parse(_competenciaInicial);
            }
            set
            {
                if (value == null) _competenciaInicial = string.Empty;
                else _competenciaInicial = ((DateTime)value).ToShortDateString();
            }
        }

        public DateTime? CompetenciaFinal
        {
            get
            {
                if (string.IsNullOrEmpty(_competenciaFinal)) return null;
                else return DateTime.Parse(_competenciaFinal);
            }
            set
            {
                if (value == null) _competenciaFinal = string.Empty;
                else _competenciaFinal = ((DateTime)value).ToShortDateString();
            }
        }

        /// <summary>
        /// Turns the VencimentoData range in GetFilter on or off.
        /// </summary>
        public bool UsarDataVencimento
        {
            get { return _usarDataVencimento; }
            set
            {
                if (!_usarDataVencimento.Equals(value))
                {
                    _usarDataVencimento = value;
                    PropertyHasChanged("DataVencimento");
                }
            }
        }

        /// <summary>
        /// Turns the competência range on or off; it starts true, so a fresh search filters by
        /// competência.
        /// </summary>
        public bool UsarDataCompetencia
        {
            get { return _usarDataCompetencia; }
            set
            {
                if (!_usarDataCompetencia.Equals(value))
                {
                    _usarDataCompetencia = value;
                    PropertyHasChanged("DataCompetencia");
                }
            }
        }

        /// <summary>
        /// Guid.Empty means no unit restriction; any other value adds a UnidadeOrganizacionalId
        /// condition in GetFilter.
        /// </summary>
        public Guid UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
            set { _unidadeOrganizacionalId = value; }
        }

        public string GenericFilter
        {
            get { return _genericFilter; }
            set
            {
                // Null becomes an empty string, so the Equals call below and GetFilter's
                // comparison with string.Empty have a string to work on.
                if (value == null) value = string.Empty;
                if (!_genericFilter.Equals(value))
                {
                    _genericFilter = value;
                    PropertyHasChanged("GenericFilter");
                }
            }
        }

        #endregion

        #endregion

        #region Construtores

        /// <summary>
        /// The private constructor makes callers go through New(), which sets the default date
        /// ranges.
        /// </summary>
        private MedicaoPesquisa()
        { /* nothing */ }

        public static MedicaoPesquisa New()
        {
            MedicaoPesquisa obj = new MedicaoPesquisa();

            // Taking today as day 15 of a month, AddDays(1 - 15) gives day 1 of this month, and
            // AddMonths(-1) moves that to day 1 of the previous month.
            obj.CompetenciaInicial = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-1);
            // AddDays(-15) from day 15 lands on the last day of the previous month, so the
            // competência range covers exactly that month.
            obj.CompetenciaFinal = DateTime.Today.AddDays(-DateTime.Today.Day);

            // Vencimento defaults to the current month: day 1 here, and on the next line the last
            // day taken from DaysInMonth, for example 30 in a 30-day month.
            obj.VencimentoDataDe_Edit = DateTime.Today.AddDays(1 - DateTime.Today.Day);
            obj.VencimentoDataAte_Edit = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month));

            return obj;
        }
        #endregion

        /// <summary>
        /// Appends each active condition followed by " AND ", then trims the last joiner; with no
        /// criteria set it returns an empty string.
        /// </summary>
        public string GetFilter()
        {
            CultureInfo currentCulture = new CultureInfo("en-US");
            StringBuilder filter = new StringBuilder();

            // Empty text means no restriction on this criterion; a filled value passes through
            // FilterParser.Format before it is quoted into the condition.
            if (_planoContaTipo != string.Empty) filter.Append(FilterParser.Format("PlanoContaTipo = '{0}' AND ", _planoContaTipo));

            if (_status != string.Empty) filter.Append(FilterParser.Format("Status = '{0}' AND ", _status));

            if (_usarDataCompetencia)
            {
                if (!String.IsNullOrEmpty(_competenciaInicial))
                {
                    DateTime competenciaInicial = DateTime.MinValue;
                    // If the stored text does not parse, TryParse leaves MinValue, and the check
                    // below then drops the condition instead of throwing.
                    DateTime.TryParse(_competenciaInicial, out competenciaInicial);
                    if (competenciaInicial != DateTime.MinValue)
                        filter.Append(FilterParser.Format("CompetenciaDataInicial >= '{0}' AND ", competenciaInicial));
                }
                if (!String.IsNullOrEmpty(_competenciaFinal))
                {
                    DateTime competenciaFinal = DateTime.MinValue;
                    DateTime.TryParse(_competenciaFinal, out competenciaFinal);
                    // The end bound is moved to 23:59:59 of its day so rows timed later on the
                    // final day still match; a final day at midnight becomes that day at 23:59:59.
                    if (competenciaFinal != DateTime.MinValue)
                        filter.Append(FilterParser.Format("CompetenciaDataFinal <= '{0}' AND ", competenciaFinal.AddDays(1).AddSeconds(-1)));
                }
            }

            // Vencimento uses the same parse-then-skip rule and the same end-of-day stretch as
            // competência, with both bounds on the VencimentoData column.
            if (_usarDataVencimento)
            {
                if (!String.IsNullOrEmpty(_vencimentoDataDe))
                {
                    DateTime vencimentoDataDe = DateTime.MinValue;
                    DateTime.TryParse(_vencimentoDataDe, out vencimentoDataDe);
                    if (vencimentoDataDe != DateTime.MinValue)
                        filter.Append(FilterParser.Format("VencimentoData >= '{0}' AND ", vencimentoDataDe));
                }
                if (!String.IsNullOrEmpty(_vencimentoDataAte))
                {
                    DateTime vencimentoDataAte = DateTime.MinValue;
                    DateTime.TryParse(_vencimentoDataAte, out vencimentoDataAte);
                    if (vencimentoDataAte != DateTime.MinValue)
                        filter.Append(FilterParser.Format("VencimentoData <= '{0}' AND ", vencimentoDataAte.AddDays(1).AddSeconds(-1)));
                }
            }

            if (_unidadeOrganizacionalId != Guid.Empty) filter.Append(string.Format("UnidadeOrganizacionalId LIKE '{0}' AND ", _unidadeOrganizacionalId));

            // The generic text is searched across eight columns in one parenthesised OR group, so
            // a match in any column satisfies it while the other conditions still apply with AND.
            if (_genericFilter != string.Empty)
            {
                string filterAux = _genericFilter;
                filter.Append("(");
                filter.Append(FilterParser.Format("Sequencia LIKE '%{0}%' OR ", filterAux));
                filter.Append(FilterParser.Format("Referencia LIKE '%{0}%' OR ", filterAux));
                filter.Append(FilterParser.Format("ContratoNumero LIKE '%{0}%' OR ", filterAux));
                filter.Append(FilterParser.Format("ContatoCpfCnpj LIKE '%{0}%' OR ", filterAux));
                filter.Append(FilterParser.Format("ContatoNomeFantasia LIKE '%{0}%' OR ", filterAux));
                filter.Append(FilterParser.Format("ContatoNomeRazaoSocial LIKE '%{0}%' OR ", filterAux));
                filter.Append(FilterParser.Format("ContatoMunicipio LIKE '%{0}%' OR ", filterAux));
                filter.Append(FilterParser.Format("ContatoUf LIKE '%{0}%' OR ", filterAux));
                filter.Append(")");
            }


            // Remove o último "AND ", caso exista.
            string sql = filter.ToString();
            // Every fragment ends with " AND " except the OR group; removing five characters
            // strips the joiner, so "Status = 'X' AND " becomes "Status = 'X'".
            if (sql != string.Empty && sql.Substring(sql.Length - 5, 5) == " AND ")
                sql = sql.Remove(sql.Length - 5, 5);
            // For the OR group, removing four characters starting five from the end deletes " OR "
            // and keeps the closing parenthesis: "... LIKE '%a%' OR )" becomes "... LIKE '%a%')".
            if (sql != string.Empty && sql.Substring(sql.Length - 5, 5) == " OR )")
                sql = sql.Remove(sql.Length - 5, 4);

            // The result is cached in _filter so Filter returns it without rebuilding.
            _filter = sql;

            return _filter;
        }

        private string DecimalParser(String valorString)
        {
            decimal valor;
            if (Decimal.TryParse(valorString, NumberStyles.Any, CultureInfo.CurrentCulture, out valor))
                return valor.ToString(CultureInfo.InvariantCulture);
            else
                return string.Empty;
        }
    }
}
