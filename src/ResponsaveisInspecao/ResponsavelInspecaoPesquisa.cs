/*
 * Holds a set of optional search criteria (three ids, many text fields, a date range given as text
 * and one catch-all term) and turns them into a single filter expression string. Each setter
 * stores its value and calls PropertyHasChanged only when the value actually differs; string
 * setters turn null into empty, so an empty string means "no criterion". GetFilter walks the
 * fields in a fixed order, adds one clause per filled criterion and then an OR group for the
 * catch-all term, trims the trailing connector, and caches the result in _filter. Filter only
 * exposes that cached text, so it is stale until GetFilter runs again. Callers get instances
 * through New, because the constructor is private.
 */
#pragma warning disable 1591
using System;
using System.Globalization;
using Otimiza;
using Csla;
using Csla.Core;
using Csla.Data;
using OtimizaCsla;
using DynamicExpresso;

namespace FinanceiroLibrary.ResponsaveisInspecao
{
    /// <summary>
    /// ISearchBase is satisfied by GetFilter; the class keeps no data-access code of its own.
    /// </summary>
    [Serializable]
    public class ResponsavelInspecaoPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        #region Atributos

        /// <summary>
        /// Output of the last GetFilter call. It stays empty until GetFilter runs, and the criteria
        /// setters never refresh it.
        /// </summary>
        private string _filter = string.Empty;

        /// <summary>
        /// Guid.Empty on this field and the two id fields below means "not filtered"; any other
        /// value becomes an exact "= 'guid'" clause.
        /// </summary>
        private Guid _id = Guid.Empty;

        private Guid _principalFuncaoId = Guid.Empty;

        private Guid _principalEmpresasId = Guid.Empty;

        private string _nome = string.Empty;

        private string _cPF = string.Empty;

        private string _rG = string.Empty;

        private string _crea = string.Empty;

        /// <summary>
        /// Both date bounds are kept as raw text and parsed only inside GetFilter, so an
        /// unparseable value is dropped from the filter instead of failing when it is assigned.
        /// </summary>
        private string _dataExpedicaoCreaDe = string.Empty;

        private string _dataExpedicaoCreaAte = string.Empty;

        private string _cEP = string.Empty;

        private string _logradouro = string.Empty;

        private string _numero = string.Empty;

        private string _complemento = string.Empty;

        private string _bairro = string.Empty;

        private string _municipio = string.Empty;

        private string _uF = string.Empty;

        private string _telefoneTipo1 = string.Empty;

        private string _telefone1DDD = string.Empty;

        private string _telefone1 = string.Empty;

        private string _telefoneTipo2 = string.Empty;

        private string _telefone2 = string.Empty;

        private string _email = string.Empty;

        private string _telefone2DDD = string.Empty;

        private string _carimbo = string.Empty;

        private string _sexo = string.Empty;

        private string _situacao = string.Empty;

        private string _inspetorCipp = string.Empty;

        private string _inspetorCiv = string.Empty;

        private string _inspetorSegurancaVeicular = string.Empty;

        private string _tipoTelefone1 = string.Empty;

        private string _funcao = string.Empty;

        private string _tipoTelefone2 = string.Empty;

        /// <summary>
        /// Catch-all term that is tested against every text column in one OR group, and that group
        /// is joined to the other criteria by AND.
        /// </summary>
        private string _genericFilter = string.Empty;

        #endregion Atributos

        #region Propriedades

        /// <summary>
        /// Read-only; it shows the criteria only as they stood at the last GetFilter call.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
        }

        /// <summary>
        /// DataObjectField(true, false) marks Id as a primary key that is not an identity column,
        /// for component-model data binding.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
            // The equality test means that assigning the same Guid again skips PropertyHasChanged,
            // so the object is not reported as changed.
            set
            {
                if (!_id.Equals(value))
                {
                    _id = value;
                    PropertyHasChanged("Id");
                }
            }
        }

        public Guid PrincipalFuncaoId
        {
            get { return _principalFuncaoId; }
            set
            {
                if (!_principalFuncaoId.Equals(value))
                {
                    _principalFuncaoId = value;
                    PropertyHasChanged("PrincipalFuncaoId");
                }
            }
        }

        public Guid PrincipalEmpresasId
        {
            get { return _principalEmpresasId; }
            set
            {
                if (!_principalEmpresasId.Equals(value))
                {
                    _principalEmpresasId = value;
                    PropertyHasChanged("PrincipalEmpresasId");
                }
            }
        }

        public string Nome
        {
            get { return _nome; }
            set
            {
                // Null is turned into empty before the comparison. This keeps the field non-null
                // for the Equals call below and for the IsNullOrEmpty checks in GetFilter, and
                // every string setter here does the same.
                if (value == null)
                    value = string.Empty;

                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        public string CPF
        {
            get { return _cPF; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_cPF.Equals(value))
                {
                    _cPF = value;
                    PropertyHasChanged("CPF");
                }
            }
        }

        public string RG
        {
            get { return _rG; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_rG.Equals(value))
                {
                    _rG = value;
                    PropertyHasChanged("RG");
                }
            }
        }

        public string Crea
        {
            get { return _crea; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_crea.Equals(value))
                {
                    _crea = value;
                    PropertyHasChanged("Crea");
                }
            }
        }

        /// <summary>
        /// Any text is accepted here; whether it is a date is decided only when GetFilter parses
        /// it.
        /// </summary>
        public string DataExpedicaoCreaDe
        {
            get { return _dataExpedicaoCreaDe; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_dataExpedicaoCreaDe.Equals(value))
                {
                    _dataExpedicaoCreaDe = value;
                    PropertyHasChanged("DataExpedicaoCreaDe");
                }
            }
        }

        /// <summary>
        /// Entered as a day that should be included; GetFilter moves it one day forward to build an
        /// exclusive bound.
        /// </summary>
        public string DataExpedicaoCreaAte
        {
            get { return _dataExpedicaoCreaAte; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_dataExpedicaoCreaAte.Equals(value))
                {
                    _dataExpedicaoCreaAte = value;
                    PropertyHasChanged("DataExpedicaoCreaAte");
                }
            }
        }

        public string CEP
        {
            get { return _cEP; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_cEP.Equals(value))
                {
                    _cEP = value;
                    PropertyHasChanged("CEP");
                }
            }
        }

        public string Logradouro
        {
            get { return _logradouro; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_logradouro.Equals(value))
                {
                    _logradouro = value;
                    PropertyHasChanged("Logradouro");
                }
            }
        }

        public string Numero
        {
            get { return _numero; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_numero.Equals(value))
                {
                    _numero = value;
                    PropertyHasChanged("Numero");
                }
            }
        }

        public string Complemento
        {
            get { return _complemento; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_complemento.Equals(value))
                {
                    _complemento = value;
                    PropertyHasChanged("Complemento");
                }
            }
        }

        public string Bairro
        {
            get { return _bairro; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_bairro.Equals(value))
                {
                    _bairro = value;
                    PropertyHasChanged("Bairro");
                }
            }
        }

        public string Municipio
        {
            get { return _municipio; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_municipio.Equals(value))
                {
                    _municipio = value;
                    PropertyHasChanged("Municipio");
                }
            }
        }

        public string UF
        {
            get { return _uF; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_uF.Equals(value))
                {
                    _uF = value;
                    PropertyHasChanged("UF");
                }
            }
        }

        public string TelefoneTipo1
        {
            get { return _telefoneTipo1; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_telefoneTipo1.Equals(value))
                {
                    _telefoneTipo1 = value;
                    PropertyHasChanged("TelefoneTipo1");
                }
            }
        }

        public string Telefone1DDD
        {
            get { return _telefone1DDD; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_telefone1DDD.Equals(value))
                {
                    _telefone1DDD = value;
                    PropertyHasChanged("Telefone1DDD");
                }
            }
        }

        public string Telefone1
        {
            get { return _telefone1; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_telefone1.Equals(value))
                {
                    _telefone1 = value;
                    PropertyHasChanged("Telefone1");
                }
            }
        }

        public string TelefoneTipo2
        {
            get { return _telefoneTipo2; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_telefoneTipo2.Equals(value))
                {
                    _telefoneTipo2 = value;
                    PropertyHasChanged("TelefoneTipo2");
                }
            }
        }

        public string Telefone2
        {
            get { return _telefone2; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_telefone2.Equals(value))
                {
                    _telefone2 = value;
                    PropertyHasChanged("Telefone2");
                }
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_email.Equals(value))
                {
                    _email = value;
                    PropertyHasChanged("Email");
                }
            }
        }

        public string Telefone2DDD
        {
            get { return _telefone2DDD; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_telefone2DDD.Equals(value))
                {
                    _telefone2DDD = value;
                    PropertyHasChanged("Telefone2DDD");
                }
            }
        }

        public string Carimbo
        {
            get { return _carimbo; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_carimbo.Equals(value))
                {
                    _carimbo = value;
                    PropertyHasChanged("Carimbo");
                }
            }
        }

        public string Sexo
        {
            get { return _sexo; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_sexo.Equals(value))
                {
                    _sexo = value;
                    PropertyHasChanged("Sexo");
                }
            }
        }

        public string Situacao
        {
            get { return _situacao; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_situacao.Equals(value))
                {
                    _situacao = value;
                    PropertyHasChanged("Situacao");
                }
            }
        }

        public string InspetorCipp
        {
            get { return _inspetorCipp; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_inspetorCipp.Equals(value))
                {
                    _inspetorCipp = value;
                    PropertyHasChanged("InspetorCipp");
                }
            }
        }

        public string InspetorCiv
        {
            get { return _inspetorCiv; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_inspetorCiv.Equals(value))
                {
                    _inspetorCiv = value;
                    PropertyHasChanged("InspetorCiv");
                }
            }
        }

        public string InspetorSegurancaVeicular
        {
            get { return _inspetorSegurancaVeicular; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_inspetorSegurancaVeicular.Equals(value))
                {
                    _inspetorSegurancaVeicular = value;
                    PropertyHasChanged("InspetorSegurancaVeicular");
                }
            }
        }

        public string TipoTelefone1
        {
            get { return _tipoTelefone1; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_tipoTelefone1.Equals(value))
                {
                    _tipoTelefone1 = value;
                    PropertyHasChanged("TipoTelefone1");
                }
            }
        }

        public string Funcao
        {
            get { return _funcao; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_funcao.Equals(value))
                {
                    _funcao = value;
                    PropertyHasChanged("Funcao");
                }
            }
        }

        public string TipoTelefone2
        {
            get { return _tipoTelefone2; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_tipoTelefone2.Equals(value))
                {
                    _tipoTelefone2 = value;
                    PropertyHasChanged("TipoTelefone2");
                }
            }
        }

        /// <summary>
        /// Setting null or empty removes the whole OR group from the next GetFilter result.
        /// </summary>
        public string GenericFilter
        {
            get { return _genericFilter; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_genericFilter.Equals(value))
                {
                    _genericFilter = value;
                    PropertyHasChanged("GenericFilter");
                }
            }
        }

        #endregion Propriedades

        #region Construtores

        /// <summary>
        /// Private, so instances come only from New.
        /// </summary>
        private ResponsavelInspecaoPesquisa()
        {
        }

        #endregion Construtores

        #region Fábrica

        /// <summary>
        /// Returns an instance with every criterion empty, for which GetFilter returns an empty
        /// string.
        /// </summary>
        public static ResponsavelInspecaoPesquisa New()
        {
            return new ResponsavelInspecaoPesquisa();
        }

        #endregion Fábrica

        #region ISearchBase

        /// <summary>
        /// Each filled criterion adds one clause ending in " AND ", in field order; the catch-all
        /// term then adds a parenthesised OR group, and the trailing connector is trimmed. For
        /// example, Nome = x and UF = y, with p(v) standing for what FilterParser.Parse returns,
        /// give "Nome LIKE '%p(x)%' AND UF LIKE '%p(y)%'". The result is cached in _filter and
        /// returned.
        /// </summary>
        public string GetFilter()
        {
            var ci = new CultureInfo("en-US");

            var expression = new System.Text.StringBuilder();

            // The Guid is written in its default hyphenated text form between quotes, for an exact
            // match.
            if (_id != Guid.Empty)
                expression.Append(string.Format("Id = '{0}' AND ", _id));

            if (_principalFuncaoId != Guid.Empty)
                expression.Append(string.Format("Principal_FuncaoId = '{0}' AND ", _principalFuncaoId));

            if (_principalEmpresasId != Guid.Empty)
                expression.Append(string.Format("Principal_EmpresasId = '{0}' AND ", _principalEmpresasId));

            // Text criteria go through FilterParser.Parse and are wrapped in % on both sides, so
            // they match anywhere inside the column value.
            if (!string.IsNullOrEmpty(_nome))
                expression.Append(string.Format("Nome LIKE '%{0}%' AND ", FilterParser.Parse(_nome)));

            if (!string.IsNullOrEmpty(_cPF))
                expression.Append(string.Format("CPF LIKE '%{0}%' AND ", FilterParser.Parse(_cPF)));

            if (!string.IsNullOrEmpty(_rG))
                expression.Append(string.Format("RG LIKE '%{0}%' AND ", FilterParser.Parse(_rG)));

            if (!string.IsNullOrEmpty(_crea))
                expression.Append(string.Format("Crea LIKE '%{0}%' AND ", FilterParser.Parse(_crea)));

            if (!string.IsNullOrEmpty(_dataExpedicaoCreaDe))
            {
                // TryParse is given no format provider, so it reads the text with the current
                // culture.
                DateTime DataExpedicaoCreaDe = DateTime.MinValue;

                DateTime.TryParse(_dataExpedicaoCreaDe, out DataExpedicaoCreaDe);

                // A failed parse leaves MinValue, so this check skips the clause; the "s" format
                // writes yyyy-MM-ddTHH:mm:ss whatever the culture.
                if (DataExpedicaoCreaDe != DateTime.MinValue)
                {
                    expression.Append(string.Format("DataExpedicaoCrea >= '{0}' AND ", DataExpedicaoCreaDe.ToString("s")));
                }
            }

            if (!string.IsNullOrEmpty(_dataExpedicaoCreaAte))
            {
                DateTime DataExpedicaoCreaAte = DateTime.MinValue;

                // Adding one day turns the inclusive end date into an exclusive "<" bound. A day D
                // entered without a time gives "< (D+1)T00:00:00", so rows at any time on D still
                // match.
                if (DateTime.TryParse(_dataExpedicaoCreaAte, out DataExpedicaoCreaAte))
                    DataExpedicaoCreaAte = DataExpedicaoCreaAte.AddDays(1);

                // A failed parse never reaches AddDays and leaves MinValue, so the upper-bound
                // clause is left out.
                if (DataExpedicaoCreaAte != DateTime.MinValue)
                {
                    expression.Append(string.Format("DataExpedicaoCrea < '{0}' AND ", DataExpedicaoCreaAte.ToString("s")));
                }
            }

            if (!string.IsNullOrEmpty(_cEP))
                expression.Append(string.Format("CEP LIKE '%{0}%' AND ", FilterParser.Parse(_cEP)));

            if (!string.IsNullOrEmpty(_logradouro))
                expression.Append(string.Format("Logradouro LIKE '%{0}%' AND ", FilterParser.Parse(_logradouro)));

            if (!string.IsNullOrEmpty(_numero))
                expression.Append(string.Format("Numero LIKE '%{0}%' AND ", FilterParser.Parse(_numero)));

            if (!string.IsNullOrEmpty(_complemento))
                expression.Append(string.Format("Complemento LIKE '%{0}%' AND ", FilterParser.Parse(_complemento)));

            if (!string.IsNullOrEmpty(_bairro))
                expression.Append(string.Format("Bairro LIKE '%{0}%' AND ", FilterParser.Parse(_bairro)));

            if (!string.IsNullOrEmpty(_municipio))
                expression.Append(string.Format("Municipio LIKE '%{0}%' AND ", FilterParser.Parse(_municipio)));

            if (!string.IsNullOrEmpty(_uF))
                expression.Append(string.Format("UF LIKE '%{0}%' AND ", FilterParser.Parse(_uF)));

            // TelefoneTipo1 and TelefoneTipo2 use an exact "=" here, but whole-value LIKE inside
            // the catch-all group.
            if (!string.IsNullOrEmpty(_telefoneTipo1))
                expression.Append(string.Format("TelefoneTipo1 = '{0}' AND ", FilterParser.Parse(_telefoneTipo1)));

            if (!string.IsNullOrEmpty(_telefone1DDD))
                expression.Append(string.Format("Telefone1DDD LIKE '%{0}%' AND ", FilterParser.Parse(_telefone1DDD)));

            if (!string.IsNullOrEmpty(_telefone1))
                expression.Append(string.Format("Telefone1 LIKE '%{0}%' AND ", FilterParser.Parse(_telefone1)));

            if (!string.IsNullOrEmpty(_telefoneTipo2))
                expression.Append(string.Format("TelefoneTipo2 = '{0}' AND ", FilterParser.Parse(_telefoneTipo2)));

            if (!string.IsNullOrEmpty(_telefone2))
                expression.Append(string.Format("Telefone2 LIKE '%{0}%' AND ", FilterParser.Parse(_telefone2)));

            if (!string.IsNullOrEmpty(_email))
                expression.Append(string.Format("Email LIKE '%{0}%' AND ", FilterParser.Parse(_email)));

            if (!string.IsNullOrEmpty(_telefone2DDD))
                expression.Append(string.Format("Telefone2DDD LIKE '%{0}%' AND ", FilterParser.Parse(_telefone2DDD)));

            // This criterion and the flag-like ones after it use LIKE with no % added, so the
            // pattern has to match the whole column value rather than a part of it.
            if (!string.IsNullOrEmpty(_carimbo))
                expression.Append(string.Format("Carimbo LIKE '{0}' AND ", FilterParser.Parse(_carimbo)));

            if (!string.IsNullOrEmpty(_sexo))
                expression.Append(string.Format("Sexo LIKE '{0}' AND ", FilterParser.Parse(_sexo)));

            if (!string.IsNullOrEmpty(_situacao))
                expression.Append(string.Format("Situacao LIKE '{0}' AND ", FilterParser.Parse(_situacao)));

            if (!string.IsNullOrEmpty(_inspetorCipp))
                expression.Append(string.Format("InspetorCipp LIKE '{0}' AND ", FilterParser.Parse(_inspetorCipp)));

            if (!string.IsNullOrEmpty(_inspetorCiv))
                expression.Append(string.Format("InspetorCiv LIKE '{0}' AND ", FilterParser.Parse(_inspetorCiv)));

            if (!string.IsNullOrEmpty(_inspetorSegurancaVeicular))
                expression.Append(string.Format("InspetorSegurancaVeicular LIKE '{0}' AND ", FilterParser.Parse(_inspetorSegurancaVeicular)));

            // TipoTelefone1, Funcao and TipoTelefone2 are contains-matches with % on both sides.
            if (!string.IsNullOrEmpty(_tipoTelefone1))
                expression.Append(string.Format("TipoTelefone1 LIKE '%{0}%' AND ", FilterParser.Parse(_tipoTelefone1)));

            if (!string.IsNullOrEmpty(_funcao))
                expression.Append(string.Format("Funcao LIKE '%{0}%' AND ", FilterParser.Parse(_funcao)));

            if (!string.IsNullOrEmpty(_tipoTelefone2))
                expression.Append(string.Format("TipoTelefone2 LIKE '%{0}%' AND ", FilterParser.Parse(_tipoTelefone2)));

            // The setter keeps _genericFilter non-null, so comparing it with string.Empty is
            // enough here.
            if (_genericFilter != string.Empty)
            {
                // Parsed once and reused for every column in the group.
                var genericFilter = FilterParser.Parse(_genericFilter);
                expression.Append("(");

                // Each term ends in " OR ", so the last one leaves " OR " right before the closing
                // parenthesis; the trim further down removes it.
                expression.Append(string.Format("Nome LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("CPF LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("RG LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("Crea LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("CEP LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("Logradouro LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("Numero LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("Complemento LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("Bairro LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("Municipio LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("UF LIKE '%{0}%' OR ", genericFilter));
                // Inside the group, TelefoneTipo1/2, Carimbo, Sexo, Situacao and the three
                // Inspetor columns use whole-value LIKE; the others use contains-matches.
                expression.Append(string.Format("TelefoneTipo1 LIKE '{0}' OR ", genericFilter));
                expression.Append(string.Format("Telefone1DDD LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("Telefone1 LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("TelefoneTipo2 LIKE '{0}' OR ", genericFilter));
                expression.Append(string.Format("Telefone2 LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("Email LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("Telefone2DDD LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("Carimbo LIKE '{0}' OR ", genericFilter));
                expression.Append(string.Format("Sexo LIKE '{0}' OR ", genericFilter));
                expression.Append(string.Format("Situacao LIKE '{0}' OR ", genericFilter));
                expression.Append(string.Format("InspetorCipp LIKE '{0}' OR ", genericFilter));
                expression.Append(string.Format("InspetorCiv LIKE '{0}' OR ", genericFilter));
                expression.Append(string.Format("InspetorSegurancaVeicular LIKE '{0}' OR ", genericFilter));
                expression.Append(string.Format("TipoTelefone1 LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("Funcao LIKE '%{0}%' OR ", genericFilter));
                expression.Append(string.Format("TipoTelefone2 LIKE '%{0}%' OR ", genericFilter));

                expression.Append(")");
            }

            // A non-empty result ends either in " AND " (no catch-all term) or in " OR )"
            // (catch-all term present). Every clause is longer than five characters, so the
            // Substring calls below stay in range.
            var filter = expression.ToString();

            // Applies only when the last clause came from a single field. With a catch-all group
            // the text ends in ")" and this check fails, while earlier clauses stay joined to "("
            // by their own " AND ".
            if (filter != string.Empty && filter.Substring(filter.Length - 5, 5) == " AND ")
                filter = filter.Remove(filter.Length - 5, 5);

            // Removing four characters starting five from the end drops " OR " and keeps ")": "...
            // OR TipoTelefone2 LIKE '%t%' OR )" becomes "... OR TipoTelefone2 LIKE '%t%')".
            if (filter != string.Empty && filter.Substring(filter.Length - 5, 5) == " OR )")
                filter = filter.Remove(filter.Length - 5, 4);

            // Cached so that Filter returns this exact text until the next GetFilter call.
            _filter = filter;

            return _filter;
        }

        #endregion ISearchBase

        #region Servidor

        #endregion Servidor
    }
}
