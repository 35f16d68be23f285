/*
 * Collects criteria for the medições report and turns them into filter text. Dates are held as
 * CSLA SmartDate values that start at today, and nullable _Edit wrappers map a cleared date to
 * MinValue. GetFilter appends one condition per set criterion, each ending in " AND ", and uses
 * either the DataVencimento range or the competência range depending on
 * PesquisarPorDataLancamento. It then trims the trailing joiner, caches the text in Filter and
 * returns it. The setters here only assign fields and raise no change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OtimizaCsla;
using System.Data;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using CoreLibrary.Serialization;
using Csla;
using FinanceiroLibrary.ItensServicosVinculados;

namespace FinanceiroLibrary.Medicoes
{
    [Serializable]
    public class RelatorioMedicoesPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        #region Attributes & Properties

        private string _filter = string.Empty;
        /// <summary>
        /// All four date bounds start at today, so a new search covers a single day until the user
        /// changes them.
        /// </summary>
        private SmartDate _medicaoCompetenciaInicial = new SmartDate(DateTime.Today, true);
        private SmartDate _medicaoCompetenciaFinal = new SmartDate(DateTime.Today, true);
        /// <summary>
        /// False selects the competência range in GetFilter and true selects the DataVencimento
        /// range; only one of the two is ever applied.
        /// </summary>
        private bool _pesquisarPorDataLancamento = false;
        private SmartDate _lancamentoDataInicial = new SmartDate(DateTime.Today, true);
        private SmartDate _lancamentoDataFinal = new SmartDate(DateTime.Today, true);
        private string _clienteCpfCnpj = string.Empty;
        private string _servicoTipoNome = string.Empty;
        private Guid _servicoId = Guid.Empty;
        private Guid _centroDeCusto = Guid.Empty;
        private Guid _planoDeContas = Guid.Empty;
        /// <summary>
        /// Service identifiers chosen by the user; GetFilter matches each one against two columns.
        /// </summary>
        private List<string> _servicos = new List<string>();
        private string _genericFilter = string.Empty;
        private Guid _medicaoId = Guid.Empty;
        private Guid _unidadeOrganizacionalId = Guid.Empty;
        private string _uf = string.Empty;
        private string _municipio = string.Empty;
        private string _tipoApuracao = string.Empty;
        private string _statusMedicao = string.Empty;

        #region ISearchBase Members

        /// <summary>
        /// Text cached by the last GetFilter call; it is empty before the first call.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
        }

        #endregion

        #endregion

        #region Constructors
        private RelatorioMedicoesPesquisa()
        { /* nothing */ }

        /// <summary>
        /// Only constructs the object, so every date bound keeps its default of today.
        /// </summary>
        public static RelatorioMedicoesPesquisa New()
        {
            return new RelatorioMedicoesPesquisa();
        }
        #endregion

        public string ClienteCpfCnpj
        {
            get { return _clienteCpfCnpj; }
            set { _clienteCpfCnpj = value; }
        }

        public DateTime MedicaoCompetenciaInicial
        {
            get { return _medicaoCompetenciaInicial.Date; }
            // Only the date part is kept, so any time passed in is dropped.
            set { _medicaoCompetenciaInicial = new SmartDate(value.Date); }
        }

        /// <summary>
        /// Maps MinValue to null for editors and null back to MinValue, which GetFilter treats as
        /// no bound; the other _Edit properties follow the same rule.
        /// </summary>
        public DateTime? MedicaoCompetenciaInicial_Edit
        {
            get
            {
                if (_medicaoCompetenciaInicial.Date == DateTime.MinValue) return null;
                else return _medicaoCompetenciaInicial.Date;
            }
            set
            {
                if (value == null) MedicaoCompetenciaInicial = DateTime.MinValue;
                else MedicaoCompetenciaInicial = (DateTime)value;
            }
        }

        public DateTime MedicaoCompetenciaFinal
        {
            get { return _medicaoCompetenciaFinal.Date; }
            set { _medicaoCompetenciaFinal = new SmartDate(value.Date); }
        }

        public DateTime? MedicaoCompetenciaFinal_Edit
        {
            get
            {
                if (_medicaoCompetenciaFinal.Date == DateTime.MinValue) return null;
                else return _medicaoCompetenciaFinal.Date;
            }
            set
            {
                if (value == null) MedicaoCompetenciaFinal = DateTime.MinValue;
                else MedicaoCompetenciaFinal = (DateTime)value;
            }
        }

        public bool PesquisarPorDataLancamento
        {
            get { return _pesquisarPorDataLancamento; }
            set { _pesquisarPorDataLancamento = value; }
        }

        public DateTime LancamentoDataInicial
        {
            get { return _lancamentoDataInicial.Date; }
            set { _lancamentoDataInicial = new SmartDate(value.Date); }
        }

        public DateTime? LancamentoDataInicial_Edit
        {
            get
            {
                if (_lancamentoDataInicial.Date == DateTime.MinValue) return null;
                else return _lancamentoDataInicial.Date;
            }
            set
            {
                if (value == null) LancamentoDataInicial = DateTime.MinValue;
                else LancamentoDataInicial = (DateTime)value;
            }
        }

        public DateTime LancamentoDataFinal
        {
            get { return _lancamentoDataFinal.Date; }
            set { _lancamentoDataFinal = new SmartDate(value.Date); }
        }

        public DateTime? LancamentoDataFinal_Edit
        {
            get
            {
                if (_lancamentoDataFinal.Date == DateTime.MinValue) return null;
                else return _lancamentoDataFinal.Date;
            }
            set
            {
                if (value == null) LancamentoDataFinal = DateTime.MinValue;
                else LancamentoDataFinal = (DateTime)value;
            }
        }

        public string ServicoTipoNome
        {
            get { return _servicoTipoNome; }
            set { _servicoTipoNome = value; }
        }

        public Guid ServicoId
        {
            get { return _servicoId; }
            set { _servicoId = value; }
        }

        public Guid CentroDeCusto
        {
            get { return _centroDeCusto; }
            set { _centroDeCusto = value; }
        }

        public Guid PlanoDeContas
        {
            get { return _planoDeContas; }
            set { _planoDeContas = value; }
        }

        public List<string> Servicos
        {
            get { return this._servicos; }
            set { this._servicos = value; }
        }

        /// <summary>
        /// Builds a summary for display: empty for no services, the names joined with ", " for up
        /// to five, and for more than five only the first five followed by "...". For example,
        /// seven services show five names and "...".
        /// </summary>
        public string ServicosSelecionados
        {
            get
            {
                if (this._servicos.Count == 0)
                    return string.Empty;
                else if (this._servicos.Count > 5)
                    return this._servicos.GetRange(0, 5).Aggregate((s1, s2) => s1 + ", " + s2) + "...";
                else
                    return this._servicos.Aggregate((s1, s2) => s1 + ", " + s2);
            }
        }

        public Guid MedicaoId
        {
            get { return this._medicaoId; }
            set { this._medicaoId = value; }
        }

        public Guid UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
            set { _unidadeOrganizacionalId = value; }
        }

        public string GenericFilter
        {
            get { return _genericFilter; }
            set { _genericFilter = value; }
        }

        public string UF
        {
            get { return _uf; }
            set { _uf = value; }
        }

        public string Municipio
        {
            get { return _municipio; }
            set { _municipio = value; }
        }

        public string TipoApuracao
        {
            get { return _tipoApuracao; }
            set { _tipoApuracao = value; }
        }

        public string Status
        {
            get { return _statusMedicao; }
            set { _statusMedicao = value; }
        }

        /// <summary>
        /// Each set criterion adds a condition followed by " AND "; with nothing set, the result is
        /// an empty string.
        /// </summary>
        public string GetFilter()
        {
            CultureInfo currentCulture = new CultureInfo("en-US");
            StringBuilder filter = new StringBuilder();

            // Free-text criteria go through FilterParser.Parse before they are placed inside the
            // quotes.
            if (!string.IsNullOrEmpty(_clienteCpfCnpj))
                filter.Append(string.Format("CPF_CNPJ LIKE '{0}' AND ", FilterParser.Parse(_clienteCpfCnpj)));

            if (!String.IsNullOrEmpty(_servicoTipoNome))
                filter.Append(string.Format("ServicoTipoNome LIKE '{0}' AND ", FilterParser.Parse(_servicoTipoNome)));

            if (_servicoId != Guid.Empty) filter.Append(string.Format("ServicoId = '{0}' AND ", _servicoId));


            // Only one date range is applied: DataVencimento when searching by lançamento date,
            // otherwise the competência columns.
            if (_pesquisarPorDataLancamento)
            {
                // Dates are written in the "s" sortable format, yyyy-MM-ddTHH:mm:ss, which does
                // not depend on the current culture; a MinValue bound left by a cleared editor is
                // skipped.
                if (_lancamentoDataInicial != DateTime.MinValue)
                    filter.Append(string.Format("DataVencimento >= '{0}' AND ", _lancamentoDataInicial.ToString("s")));
                // The end bound becomes 23:59:59 of its day so any time on the final day still
                // matches; a final date at midnight becomes that day at 23:59:59.
                if (_lancamentoDataFinal != DateTime.MinValue)
                    filter.Append(string.Format("DataVencimento <= '{0}' AND ", _lancamentoDataFinal.Date.AddDays(1).AddSeconds(-1).ToString("s")));
            }
            else
            {
                if (_medicaoCompetenciaInicial != DateTime.MinValue)
                    filter.Append(string.Format("CompetenciaDataInicial >= '{0}' AND ", _medicaoCompetenciaInicial.ToString("s")));
                if (_medicaoCompetenciaFinal != DateTime.MinValue)
                    filter.Append(string.Format("CompetenciaDataFinal <= '{0}' AND ", _medicaoCompetenciaFinal.Date.AddDays(1).AddSeconds(-1).ToString("s")));
            }

            if (_centroDeCusto != Guid.Empty) filter.Append(string.Format("CentroCustoId = '{0}' AND ", _centroDeCusto));
            if (_planoDeContas != Guid.Empty) filter.Append(string.Format("PlanoContaId = '{0}' AND ", _planoDeContas));

            // Each service is null-guarded, its single quotes are doubled, and the list is joined
            // with "','" into one IN list checked against both ServicoIdentificacaoRapida and
            // ServicoVinculo. For example, A and B'C give IN ('A','B''C'). The Count check keeps
            // Aggregate from running on an empty list, where it would throw.
            if (this._servicos.Count > 0)
                filter.Append(string.Format("( ServicoIdentificacaoRapida IN ('{0}') OR ServicoVinculo IN ('{0}') ) AND ", this._servicos.Select(s => (s ?? string.Empty).Replace("'", "''")).Aggregate((s1, s2) => s1 + "','" + s2)));

            if (this._medicaoId != Guid.Empty)
                filter.Append(string.Format("MedicaoId = '{0}' AND ", this._medicaoId));

            if (_unidadeOrganizacionalId != Guid.Empty) filter.Append(string.Format("UnidadeOrganizacionalId LIKE '{0}' AND ", _unidadeOrganizacionalId));

            // A UF of "--" is treated like an empty UF, meaning no state is selected.
            if (!string.IsNullOrEmpty(UF) && UF != "--")
                filter.Append(string.Format("UF LIKE '{0}' AND ", FilterParser.Parse(_uf)));

            if (!string.IsNullOrEmpty(Municipio))
                filter.Append(string.Format("Municipio LIKE '{0}' AND ", FilterParser.Parse(_municipio)));

            if (!string.IsNullOrEmpty(TipoApuracao))
                filter.Append(string.Format("TipoApuracao LIKE '{0}' AND ", FilterParser.Parse(_tipoApuracao)));

            if (!string.IsNullOrEmpty(Status))
                filter.Append(string.Format("STATUS LIKE '{0}' AND ", FilterParser.Parse(_statusMedicao)));

            // Remove o último "AND ", caso exista.
            string sql = filter.ToString();
            // Removing the last five characters drops the trailing " AND ", so "MedicaoId = 'x'
            // AND " becomes "MedicaoId = 'x'".
            if (sql != string.Empty && sql.Substring(sql.Length - 5, 5) == " AND ")
                sql = sql.Remove(sql.Length - 5, 5);
            if (sql != string.Empty && sql.Substring(sql.Length - 5, 5) == " OR )")
                sql = sql.Remove(sql.Length - 5, 4);

            // Cached so Filter returns the same text without rebuilding it.
            _filter = sql;

            return _filter;
        }
    }
}
