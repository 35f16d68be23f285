/*
 * Collects optional search criteria for boleto occurrences and turns them into the text of a SQL
 * WHERE condition. The properties only store values, and GetFilter reads all of them, ANDs
 * together the criteria that are set, and adds an OR group that searches the generic text in four
 * columns. The result is also cached in Filter.
 */
using System;
using System.Text;
using System.Globalization;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.Boletos.Ocorrencias 
{
    [Serializable]
    public class BoletoOcorrenciaPesquisa : Csla.Core.BusinessBase
    {
        #region Instance Variables
        /// <summary>
        /// Holds the last string built by GetFilter; it is empty until GetFilter is first called.
        /// </summary>
        private string _filter = string.Empty;
        private Guid _boletoId = Guid.Empty;
        /// <summary>
        /// Dates are kept as text and only parsed inside GetFilter, so an unparseable value throws
        /// there and not when it is set.
        /// </summary>
        private string _dataHoraDe = string.Empty;
        private string _dataHoraAte = string.Empty;
        private string _ocorrenciaCodigo = string.Empty;
        private string _ocorrenciaDescricao = string.Empty;
        private string _arquivoRetornoPasta = string.Empty;
        private string _arquivoRetornoNome = string.Empty;
        private string _genericFilter = string.Empty;
        #endregion

        #region Properties

        #region Filter

        public string Filter
        {
            get { return _filter; }
        }
        #endregion

        public Guid BoletoId
        {
            get { return _boletoId; }
            set
            {
                if (!_boletoId.Equals(value))
                {
                    _boletoId = value;
                    PropertyHasChanged("BoletoId");
                }
            }
        }

        public string DataHoraDe
        {
            get { return _dataHoraDe; }
            set
            {
                if (!string.Equals(_dataHoraDe, value))
                {
                    _dataHoraDe = value;
                    PropertyHasChanged("DataHoraDe");
                }
            }
        }

        public string DataHoraAte
        {
            get { return _dataHoraAte; }
            set
            {
                if (!string.Equals(_dataHoraAte, value))
                {
                    _dataHoraAte = value;
                    PropertyHasChanged("DataHoraAte");
                }
            }
        }

        public string OcorrenciaCodigo
        {
            get { return _ocorrenciaCodigo; }
            set
            {
                if (!string.Equals(_ocorrenciaCodigo, value))
                {
                    _ocorrenciaCodigo = value;
                    PropertyHasChanged("OcorrenciaCodigo");
                }
            }
        }

        public string OcorrenciaDescricao
        {
            get { return _ocorrenciaDescricao; }
            set
            {
                if (!string.Equals(_ocorrenciaDescricao, value))
                {
                    _ocorrenciaDescricao = value;
                    PropertyHasChanged("OcorrenciaDescricao");
                }
            }
        }

        public string ArquivoRetornoPasta
        {
            get { return _arquivoRetornoPasta; }
            set
            {
                if (!string.Equals(_arquivoRetornoPasta, value))
                {
                    _arquivoRetornoPasta = value;
                    PropertyHasChanged("ArquivoRetornoPasta");
                }
            }
        }

        public string ArquivoRetornoNome
        {
            get { return _arquivoRetornoNome; }
            set
            {
                if (!string.Equals(_arquivoRetornoNome, value))
                {
                    _arquivoRetornoNome = value;
                    PropertyHasChanged("ArquivoRetornoNome");
                }
            }
        }

        public string GenericFilter
        {
            get { return _genericFilter; }
            set
            {
                if (!string.Equals(_genericFilter, value))
                {
                    _genericFilter = value;
                    PropertyHasChanged("GenericFilter");
                }
            }
        }
        #endregion

        #region Factory
        private BoletoOcorrenciaPesquisa()
        { }

        public static BoletoOcorrenciaPesquisa New()
        {
            return new BoletoOcorrenciaPesquisa();
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so that values stay inside their SQL literals, e.g. a'b becomes
        /// a''b; LIKE wildcards are left as typed.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public string GetFilter()
        {
            CultureInfo provider = new CultureInfo("en-US");
            StringBuilder filter = new StringBuilder();

            // Each criterion that is set adds a line ending in " AND\r\n"; the final trailing AND
            // is stripped after the loop.
            if (_boletoId != Guid.Empty)
                filter.Append(string.Format("BoletoId = '{0}' AND\r\n", _boletoId));

            // Convert.ToDateTime parses the text with the current culture, and "s" writes the
            // sortable ISO pattern yyyy-MM-ddTHH:mm:ss, which is independent of culture.
            if (_dataHoraDe != string.Empty)
                filter.Append(string.Format("DataHora >= '{0}' AND\r\n", Convert.ToDateTime(_dataHoraDe).ToString("s")));
            if (_dataHoraAte != string.Empty)
                filter.Append(string.Format("DataHora <= '{0}' AND\r\n", Convert.ToDateTime(_dataHoraAte).ToString("s")));

            // Text criteria are substring matches, since the value is wrapped in % on both sides.
            if (_ocorrenciaCodigo != string.Empty)
                filter.Append(string.Format("OcorrenciaCodigo LIKE '%{0}%' AND\r\n", EscapeSql(_ocorrenciaCodigo)));
            if (_ocorrenciaDescricao != string.Empty)
                filter.Append(string.Format("OcorrenciaDescricao LIKE '%{0}%' AND\r\n", EscapeSql(_ocorrenciaDescricao)));
            if (_arquivoRetornoPasta != string.Empty)
                filter.Append(string.Format("ArquivoRetornoPasta LIKE '%{0}%' AND\r\n", EscapeSql(_arquivoRetornoPasta)));
            if (_arquivoRetornoNome != string.Empty)
                filter.Append(string.Format("ArquivoRetornoNome LIKE '%{0}%' AND\r\n", EscapeSql(_arquivoRetornoNome)));

            // The generic text is searched across the four text columns, ORed inside parentheses,
            // and the group is ANDed after any specific criteria.
            if (_genericFilter != string.Empty)
            {
                filter.Append("(");
                filter.Append(string.Format("OcorrenciaCodigo LIKE '%{0}%' OR\r\n", EscapeSql(_genericFilter)));
                filter.Append(string.Format("OcorrenciaDescricao LIKE '%{0}%' OR\r\n", EscapeSql(_genericFilter)));
                filter.Append(string.Format("ArquivoRetornoPasta LIKE '%{0}%' OR\r\n", EscapeSql(_genericFilter)));
                filter.Append(string.Format("ArquivoRetornoNome LIKE '%{0}%' OR\r\n", EscapeSql(_genericFilter)));
                filter.Append(")");
            }

            string result = filter.ToString();

            // When the text ends with " AND\r\n", the last five characters ("AND\r\n") are
            // removed, which leaves a trailing space; e.g. "BoletoId = 'x' AND\r\n" becomes
            // "BoletoId = 'x' ".
            if (result != string.Empty && result.Substring(result.Length - 6, 6) == " AND\r\n")
                result = result.Remove(result.Length - 5, 5);
            // When the generic group closes the text, the four characters "OR\r\n" before ")" are
            // removed, so the group ends "... LIKE '%v%' )".
            if (result != string.Empty && result.Substring(result.Length - 6, 6) == " OR\r\n)")
                result = result.Remove(result.Length - 5, 4);

            // Cached here so that the Filter property returns the same string without rebuilding
            // it.
            _filter = result;

            return _filter;
        }
    }
}
