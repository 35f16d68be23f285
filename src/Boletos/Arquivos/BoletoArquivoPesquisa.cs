/*
 * Holds search criteria for stored file records as text fields and turns them into a filter string
 * with GetFilter. Each criterion that is filled adds one condition joined with AND, and
 * GenericFilter adds one parenthesized group that searches several columns with OR. The date
 * fields keep the range in order: changing one end moves the other when the range would be
 * reversed. GetFilter stores its result in _filter, which the Filter property returns until
 * GetFilter runs again.
 */
using System;
using System.Globalization;
using Csla;
using Csla.Data;
using OtimizaCsla;

namespace FinanceiroLibrary.Boletos.Arquivos
{
    [Serializable]
    public class BoletoArquivoPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        /// <summary>
        /// Holds the last GetFilter result; Filter returns it without rebuilding, so it is empty
        /// until GetFilter is first called.
        /// </summary>
        string _filter = string.Empty;

        #region Propriedades de Negócio do Filtro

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
        public Guid ContaCapitalId
        {
            get { return _contaCapitalId; }
            set
            {
                if (!_contaCapitalId.Equals(value))
                {
                    _contaCapitalId = value;
                    PropertyHasChanged("ContaCapitalId");
                }
            }
        }
        public string DataHoraDe
        {
            get { return _dataHoraDe; }
            set
            {
                if (value == null) value = string.Empty;

                if (!_dataHoraDe.Equals(value))
                {
                    _dataHoraDe = value;
                    PropertyHasChanged("DataHoraDe");

                    // After the start date changes, AjustarDataAte moves the end date up if it
                    // would now be earlier than the start.
                    AjustarDataAte();
                }
            }
        }
        public DateTime? DataHoraDe_Edit
        {
            get
            {
                // Returns null both for an empty field and for text that does not parse as a date
                // in the current culture.
                if (string.IsNullOrEmpty(this._dataHoraDe))
                    return null;
                DateTime data;
                if (DateTime.TryParse(this._dataHoraDe, out data))
                    return data;
                return null;
            }
            set
            {
                if (!value.HasValue)
                    this.DataHoraDe = String.Empty;
                else
                    this.DataHoraDe = value.Value.ToShortDateString();
            }
        }
        public string DataHoraAte
        {
            get { return _dataHoraAte; }
            set
            {
                if (value == null) value = string.Empty;

                if (!_dataHoraAte.Equals(value))
                {
                    _dataHoraAte = value;
                    PropertyHasChanged("DataHoraAte");

                    // After the end date changes, AjustarDataDe moves the start date down if it
                    // would now be later than the end.
                    AjustarDataDe();
                }
            }
        }
        public DateTime? DataHoraAte_Edit
        {
            get
            {
                if (string.IsNullOrEmpty(this._dataHoraAte))
                    return null;
                DateTime data;
                if (DateTime.TryParse(this._dataHoraAte, out data))
                    return data;
                return null;
            }
            set
            {
                if (!value.HasValue)
                    this.DataHoraAte = String.Empty;
                else
                    this.DataHoraAte = value.Value.ToShortDateString();
            }
        }
        public string NomeArquivo
        {
            get { return _nomeArquivo; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_nomeArquivo.Equals(value))
                {
                    _nomeArquivo = value;
                    PropertyHasChanged("NomeArquivo");
                }
            }
        }
        public string Tipo
        {
            get { return _tipo; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_tipo.Equals(value))
                {
                    _tipo = value;
                    PropertyHasChanged("Tipo");
                }
            }
        }
        /// <summary>
        /// Kept as text because GetFilter matches it with LIKE rather than comparing numbers.
        /// </summary>
        public string QtdeBoletosAfetados
        {
            get { return _qtdeBoletosAfetados; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_qtdeBoletosAfetados.Equals(value))
                {
                    _qtdeBoletosAfetados = value;
                    PropertyHasChanged("QtdeBoletosAfetados");
                }
            }
        }
        public string Usuario
        {
            get { return _usuario; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_usuario.Equals(value))
                {
                    _usuario = value;
                    PropertyHasChanged("Usuario");
                }
            }
        }
        public string MsgProcessamento
        {
            get { return _msgProcessamento; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_msgProcessamento.Equals(value))
                {
                    _msgProcessamento = value;
                    PropertyHasChanged("MsgProcessamento");
                }
            }
        }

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

        #region Atributos do Filtro

        private Guid _id = Guid.Empty;
        private Guid _contaCapitalId = Guid.Empty;
        private string _dataHoraDe = string.Empty;
        private string _dataHoraAte = string.Empty;
        private string _nomeArquivo = string.Empty;
        private string _tipo = string.Empty;
        private string _qtdeBoletosAfetados = string.Empty;
        private string _usuario = string.Empty;
        private string _msgProcessamento = string.Empty;
        private string _genericFilter = string.Empty;

        public string Filter
        {
            get { return _filter; }
        }
        #endregion

        #region Construtor
        /// <summary>
        /// Private so instances are made only through New, which builds the object directly without
        /// a data portal call.
        /// </summary>
        private BoletoArquivoPesquisa() { /* require use of factory method */ }

        public static BoletoArquivoPesquisa New()
        {
            return new BoletoArquivoPesquisa();
        }
        #endregion

        #region Factory Methods

        public string GetFilter()
        {
            CultureInfo culture = new CultureInfo("en-US");

            System.Text.StringBuilder filter = new System.Text.StringBuilder();

            // Every condition is appended with a trailing " AND "; the last one is removed after
            // all conditions are built.
            if (_id != Guid.Empty)
                filter.Append(string.Format("Id = '{0}' AND ", _id));

            if (_contaCapitalId != Guid.Empty)
                filter.Append(string.Format("ContaCapitalId = '{0}' AND ", _contaCapitalId));

            if (!string.IsNullOrEmpty(_dataHoraDe))
            {
                DateTime _dataHoraDe_Aux = DateTime.MinValue;

                DateTime.TryParse(_dataHoraDe, out _dataHoraDe_Aux);

                // Text that does not parse leaves the value at MinValue, so a bad start date adds
                // no condition; the "s" format writes the date as yyyy-MM-ddTHH:mm:ss.
                if (_dataHoraDe_Aux != DateTime.MinValue)
                    filter.Append(string.Format("DataHora >= '{0}' AND ",
                        _dataHoraDe_Aux.ToString("s")));
            }

            if (!string.IsNullOrEmpty(_dataHoraAte))
            {
                DateTime _dataHoraAte_Aux = DateTime.MinValue;

                // Adding one day and comparing with < includes the whole end day: with only a date
                // given, a record from late in the evening of that day still passes.
                if (DateTime.TryParse(_dataHoraAte, out _dataHoraAte_Aux))
                    _dataHoraAte_Aux = _dataHoraAte_Aux.AddDays(1);

                if (_dataHoraAte_Aux != DateTime.MinValue)
                    filter.Append(string.Format("DataHora < '{0}' AND ",
                        _dataHoraAte_Aux.ToString("s")));
            }

            // File name, user and message match anywhere in the column through % on both sides;
            // type and affected count get no wildcards added, so each value is passed through
            // FilterParser.Parse and compared with LIKE as given.
            if (!string.IsNullOrEmpty(_nomeArquivo))
                filter.Append(string.Format("NomeArquivo LIKE '%{0}%' AND ", FilterParser.Parse(_nomeArquivo)));

            if (!string.IsNullOrEmpty(_tipo))
                filter.Append(string.Format("Tipo LIKE '{0}' AND ", FilterParser.Parse(_tipo)));

            if (!string.IsNullOrEmpty(_qtdeBoletosAfetados))
                filter.Append(string.Format("QtdeBoletosAfetados LIKE '{0}' AND ", FilterParser.Parse(_qtdeBoletosAfetados)));

            if (!string.IsNullOrEmpty(_usuario))
                filter.Append(string.Format("Usuario LIKE '%{0}%' AND ", FilterParser.Parse(_usuario)));

            if (!string.IsNullOrEmpty(_msgProcessamento))
                filter.Append(string.Format("MsgProcessamento LIKE '%{0}%' AND ", FilterParser.Parse(_msgProcessamento)));

            // The generic text is tried against four columns joined by OR inside one group;
            // MsgProcessamento is not part of this group.
            if (_genericFilter != string.Empty)
            {
                string filtroGenerico = FilterParser.Parse(_genericFilter);

                filter.Append("(");

                filter.Append(string.Format("NomeArquivo LIKE '%{0}%' OR ", filtroGenerico));
                filter.Append(string.Format("Tipo LIKE '{0}' OR ", filtroGenerico));
                filter.Append(string.Format("QtdeBoletosAfetados LIKE '{0}' OR ", filtroGenerico));
                filter.Append(string.Format("Usuario LIKE '%{0}%' OR ", filtroGenerico));

                filter.Append(")");
            }

            string result = filter.ToString();
            // With no generic text, the result ends with the last condition's " AND ", which is
            // removed here.
            if (result != string.Empty && result.Substring(result.Length - 5, 5) == " AND ")
                result = result.Remove(result.Length - 5, 5);
            // With generic text, the result ends in " OR )"; removing four characters drops " OR "
            // and keeps the ")", turning "(A OR B OR )" into "(A OR B)".
            if (result != string.Empty && result.Substring(result.Length - 5, 5) == " OR )")
                result = result.Remove(result.Length - 5, 4);
            _filter = result;
            return _filter;
        }

        #endregion

        #region Métodos Auxiliares

        /// <summary>
        /// Runs after the end date changes and does nothing unless both dates parse and the end is
        /// earlier than the start.
        /// </summary>
        private void AjustarDataDe()
        {
            if (!this.DataHoraDe_Edit.HasValue)
                return;

            if (!this.DataHoraAte_Edit.HasValue)
                return;

            if (this.DataHoraAte_Edit.Value >= this.DataHoraDe_Edit.Value)
                return;

            // Setting the start through DataHoraDe_Edit calls AjustarDataAte, which finds the
            // start no later than the end and returns, so the two adjustments do not call each
            // other again.
            this.DataHoraDe_Edit = this.DataHoraAte_Edit.Value;
        }

        private void AjustarDataAte()
        {
            if (!this.DataHoraDe_Edit.HasValue)
                return;

            if (!this.DataHoraAte_Edit.HasValue)
                return;

            if (this.DataHoraDe_Edit.Value <= this.DataHoraAte_Edit.Value)
                return;

            // Mirrors AjustarDataDe: a start later than the end pulls the end up to the start
            // date, and the nested AjustarDataDe call then stops at its range check.
            this.DataHoraAte_Edit = this.DataHoraDe_Edit.Value;
        }

        #endregion
    }
}
