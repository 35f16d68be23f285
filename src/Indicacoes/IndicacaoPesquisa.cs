/*
 * Holds the search values for the Indicacoes columns and turns the filled ones into a textual
 * filter expression. Each setter turns null strings into empty ones and reports a change only when
 * the value really differs, so a field that was never touched stays at Guid.Empty or an empty
 * string. GetFilter reads the backing fields directly. It adds one clause for each field that is
 * set, joined by AND, and can add a parenthesized OR group for GenericFilter. It then trims the
 * trailing connector and stores the result in Filter. Instances are created only through New,
 * because the constructor is private, and no data access happens here.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Csla;
using System.Data.SqlClient;
using CoreLibrary;
using OtimizaCsla;
using TalberiaCsla = OtimizaCsla;
using System.ComponentModel.DataAnnotations;

namespace FinanceiroLibrary.Indicacoes
{
    /// <summary>
    /// Serializable lets the object be serialized, which CSLA relies on when it passes or clones
    /// business objects.
    /// </summary>
    [Serializable]
    public class IndicacaoPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        /// <summary>
        /// Only GetFilter writes _filter. Filter returns an empty string until that method has run,
        /// and it keeps the old text if fields change later without another call to GetFilter.
        /// </summary>
        private string _filter = string.Empty;
        /// <summary>
        /// Pode ser utilizado para exibir a descrição do filtro.
        /// </summary>
        public string Filter { get { return _filter; } }

        #region Business Properties

        /// <summary>
        /// Guid.Empty is the "not set" marker for the Guid fields. GetFilter adds an equality
        /// clause only when the value differs from Guid.Empty, so a search for an actual empty Guid
        /// cannot be expressed.
        /// </summary>
        private Guid _id = Guid.Empty;
        /// <summary>
        /// DataObjectField(true, false) marks Id as the primary key and as not an identity column,
        /// for data-binding tools. It has no effect on GetFilter.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
            // Every setter in this class skips the assignment and the PropertyHasChanged call when
            // the new value is equal to the stored one. Re-sending the same value from a bound
            // control therefore raises no change notification.
            set
            {
                if (!_id.Equals(value))
                {
                    _id = value;
                    PropertyHasChanged("Id");
                }
            }
        }

        private Guid _principal_EmpresasId = Guid.Empty;
        public Guid Principal_EmpresasId
        {
            get { return _principal_EmpresasId; }
            set
            {
                if (!_principal_EmpresasId.Equals(value))
                {
                    _principal_EmpresasId = value;
                    PropertyHasChanged("Principal_EmpresasId");
                }
            }
        }

        private Guid _principal_TiposIndicacaoId = Guid.Empty;
        public Guid Principal_TiposIndicacaoId
        {
            get { return _principal_TiposIndicacaoId; }
            set
            {
                if (!_principal_TiposIndicacaoId.Equals(value))
                {
                    _principal_TiposIndicacaoId = value;
                    PropertyHasChanged("Principal_TiposIndicacaoId");
                }
            }
        }

        /// <summary>
        /// The string fields start as empty, and their setters keep them that way for null input.
        /// The IsNullOrEmpty checks in GetFilter then only ever see empty strings, never null.
        /// </summary>
        private string _cPF_CNPJ = string.Empty;
        public string CPF_CNPJ
        {
            get { return _cPF_CNPJ; }
            set
            {
                // Null becomes empty before the comparison, so the backing field is never null and
                // the Equals call on it cannot throw. Assigning null to a field that already holds
                // an empty string raises no change.
                if (value == null) value = string.Empty;
                if (!_cPF_CNPJ.Equals(value))
                {
                    _cPF_CNPJ = value;
                    PropertyHasChanged("CPF_CNPJ");
                }
            }
        }

        private string _nome_RazaoSocial = string.Empty;
        public string Nome_RazaoSocial
        {
            get { return _nome_RazaoSocial; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_nome_RazaoSocial.Equals(value))
                {
                    _nome_RazaoSocial = value;
                    PropertyHasChanged("Nome_RazaoSocial");
                }
            }
        }

        private string _cep = string.Empty;
        public string Cep
        {
            get { return _cep; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_cep.Equals(value))
                {
                    _cep = value;
                    PropertyHasChanged("Cep");
                }
            }
        }

        private string _logradouro = string.Empty;
        public string Logradouro
        {
            get { return _logradouro; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_logradouro.Equals(value))
                {
                    _logradouro = value;
                    PropertyHasChanged("Logradouro");
                }
            }
        }

        private string _numero = string.Empty;
        public string Numero
        {
            get { return _numero; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_numero.Equals(value))
                {
                    _numero = value;
                    PropertyHasChanged("Numero");
                }
            }
        }

        private string _complemento = string.Empty;
        public string Complemento
        {
            get { return _complemento; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_complemento.Equals(value))
                {
                    _complemento = value;
                    PropertyHasChanged("Complemento");
                }
            }
        }

        private string _bairro = string.Empty;
        public string Bairro
        {
            get { return _bairro; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_bairro.Equals(value))
                {
                    _bairro = value;
                    PropertyHasChanged("Bairro");
                }
            }
        }

        private string _municipio = string.Empty;
        public string Municipio
        {
            get { return _municipio; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_municipio.Equals(value))
                {
                    _municipio = value;
                    PropertyHasChanged("Municipio");
                }
            }
        }

        private string _uF = string.Empty;
        public string UF
        {
            get { return _uF; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_uF.Equals(value))
                {
                    _uF = value;
                    PropertyHasChanged("UF");
                }
            }
        }

        /// <summary>
        /// TelefoneTipo1, TelefoneTipo2 and TelefoneTipo3 are Guids. Their field clauses use exact
        /// equality, unlike the DDD and number text fields next to them, which use contains
        /// matching.
        /// </summary>
        private Guid _telefoneTipo1 = Guid.Empty;
        public Guid TelefoneTipo1
        {
            get { return _telefoneTipo1; }
            set
            {
                if (!_telefoneTipo1.Equals(value))
                {
                    _telefoneTipo1 = value;
                    PropertyHasChanged("TelefoneTipo1");
                }
            }
        }

        /// <summary>
        /// The DDD is stored and matched separately from the number. For example, DDD "11" and
        /// number "9999" become two independent LIKE clauses joined by AND.
        /// </summary>
        private string _telefone1DDD = string.Empty;
        public string Telefone1DDD
        {
            get { return _telefone1DDD; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone1DDD.Equals(value))
                {
                    _telefone1DDD = value;
                    PropertyHasChanged("Telefone1DDD");
                }
            }
        }

        private string _telefone1 = string.Empty;
        public string Telefone1
        {
            get { return _telefone1; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone1.Equals(value))
                {
                    _telefone1 = value;
                    PropertyHasChanged("Telefone1");
                }
            }
        }

        private Guid _telefoneTipo2 = Guid.Empty;
        public Guid TelefoneTipo2
        {
            get { return _telefoneTipo2; }
            set
            {
                if (!_telefoneTipo2.Equals(value))
                {
                    _telefoneTipo2 = value;
                    PropertyHasChanged("TelefoneTipo2");
                }
            }
        }

        private string _telefone2DDD = string.Empty;
        public string Telefone2DDD
        {
            get { return _telefone2DDD; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone2DDD.Equals(value))
                {
                    _telefone2DDD = value;
                    PropertyHasChanged("Telefone2DDD");
                }
            }
        }

        private string _telefone2 = string.Empty;
        public string Telefone2
        {
            get { return _telefone2; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone2.Equals(value))
                {
                    _telefone2 = value;
                    PropertyHasChanged("Telefone2");
                }
            }
        }

        private Guid _telefoneTipo3 = Guid.Empty;
        public Guid TelefoneTipo3
        {
            get { return _telefoneTipo3; }
            set
            {
                if (!_telefoneTipo3.Equals(value))
                {
                    _telefoneTipo3 = value;
                    PropertyHasChanged("TelefoneTipo3");
                }
            }
        }

        private string _telefone3DDD = string.Empty;
        public string Telefone3DDD
        {
            get { return _telefone3DDD; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone3DDD.Equals(value))
                {
                    _telefone3DDD = value;
                    PropertyHasChanged("Telefone3DDD");
                }
            }
        }

        private string _telefone3 = string.Empty;
        public string Telefone3
        {
            get { return _telefone3; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone3.Equals(value))
                {
                    _telefone3 = value;
                    PropertyHasChanged("Telefone3");
                }
            }
        }

        private string _email = string.Empty;
        public string Email
        {
            get { return _email; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_email.Equals(value))
                {
                    _email = value;
                    PropertyHasChanged("Email");
                }
            }
        }

        private string _observacao = string.Empty;
        public string Observacao
        {
            get { return _observacao; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_observacao.Equals(value))
                {
                    _observacao = value;
                    PropertyHasChanged("Observacao");
                }
            }
        }

        /// <summary>
        /// This is text here, while IndicacaoViewChildInfo reads the same column as a decimal. The
        /// filter compares it with LIKE as a string, not as a number.
        /// </summary>
        private string _comissaoPorc = string.Empty;
        public string ComissaoPorc
        {
            get { return _comissaoPorc; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_comissaoPorc.Equals(value))
                {
                    _comissaoPorc = value;
                    PropertyHasChanged("ComissaoPorc");
                }
            }
        }

        private string _comissaoValor = string.Empty;
        public string ComissaoValor
        {
            get { return _comissaoValor; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_comissaoValor.Equals(value))
                {
                    _comissaoValor = value;
                    PropertyHasChanged("ComissaoValor");
                }
            }
        }

        /// <summary>
        /// PagamentoFatura and Situacao are booleans in IndicacaoViewChildInfo but strings here.
        /// Whatever text the caller supplies goes into a LIKE clause after it passes through
        /// FilterParser.Parse.
        /// </summary>
        private string _pagamentoFatura = string.Empty;
        public string PagamentoFatura
        {
            get { return _pagamentoFatura; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_pagamentoFatura.Equals(value))
                {
                    _pagamentoFatura = value;
                    PropertyHasChanged("PagamentoFatura");
                }
            }
        }

        private string _situacao = string.Empty;
        public string Situacao
        {
            get { return _situacao; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_situacao.Equals(value))
                {
                    _situacao = value;
                    PropertyHasChanged("Situacao");
                }
            }
        }

        /// <summary>
        /// This is free text that GetFilter matches against all the text columns and the three
        /// TelefoneTipo columns at once, combined with OR. The group is added on top of any clauses
        /// for specific fields.
        /// </summary>
        private string _genericFilter = string.Empty;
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

        #region Construtor

        /// <summary>
        /// The constructor is private, so New is the only way to get an instance.
        /// </summary>
        private IndicacaoPesquisa()
        {

        }

        #endregion //Construtor

        #region Comandos

        /// <summary>
        /// The new instance has every field empty, so calling GetFilter on it right away returns an
        /// empty string.
        /// </summary>
        public static IndicacaoPesquisa New()
        {
            return new IndicacaoPesquisa();
        }

        #endregion //Comandos

        /// <summary>
        /// Appends "Column op value AND " for each set field, in declaration order, then the
        /// generic OR group, and finally strips the trailing connector. For example, with Id = g
        /// and Nome_RazaoSocial = "Ana", and if Parse returns "Ana" unchanged, the builder holds
        /// "Id = 'g' AND Nome_RazaoSocial LIKE '%Ana%' AND ". The trim at the end turns that into
        /// "Id = 'g' AND Nome_RazaoSocial LIKE '%Ana%'".
        /// </summary>
        public string GetFilter()
        {
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
            StringBuilder sb = new StringBuilder();
            // Guids are written with their default string form inside single quotes and compared
            // with =, so only an exact match passes.
            if (_id != Guid.Empty)
                sb.Append(string.Format("Id = '{0}' AND ", _id));
            if (_principal_EmpresasId != Guid.Empty)
                sb.Append(string.Format("Principal_EmpresasId = '{0}' AND ", _principal_EmpresasId));
            if (_principal_TiposIndicacaoId != Guid.Empty)
                sb.Append(string.Format("Principal_TiposIndicacaoId = '{0}' AND ", _principal_TiposIndicacaoId));
            // Each text value passes through FilterParser.Parse and is then placed between %
            // wildcards, which gives a contains match. The raw field value is never written into
            // the string directly.
            if (! string.IsNullOrEmpty(_cPF_CNPJ))
                sb.Append(string.Format("CPF_CNPJ LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_cPF_CNPJ)));
            if (! string.IsNullOrEmpty(_nome_RazaoSocial))
                sb.Append(string.Format("Nome_RazaoSocial LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_nome_RazaoSocial)));
            if (! string.IsNullOrEmpty(_cep))
                sb.Append(string.Format("Cep LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_cep)));
            if (! string.IsNullOrEmpty(_logradouro))
                sb.Append(string.Format("Logradouro LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_logradouro)));
            if (! string.IsNullOrEmpty(_numero))
                sb.Append(string.Format("Numero LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_numero)));
            if (! string.IsNullOrEmpty(_complemento))
                sb.Append(string.Format("Complemento LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_complemento)));
            if (! string.IsNullOrEmpty(_bairro))
                sb.Append(string.Format("Bairro LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_bairro)));
            if (! string.IsNullOrEmpty(_municipio))
                sb.Append(string.Format("Municipio LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_municipio)));
            if (! string.IsNullOrEmpty(_uF))
                sb.Append(string.Format("UF LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_uF)));
            if (_telefoneTipo1 != Guid.Empty)
                sb.Append(string.Format("TelefoneTipo1 = '{0}' AND ", _telefoneTipo1));
            if (! string.IsNullOrEmpty(_telefone1DDD))
                sb.Append(string.Format("Telefone1DDD LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_telefone1DDD)));
            if (! string.IsNullOrEmpty(_telefone1))
                sb.Append(string.Format("Telefone1 LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_telefone1)));
            if (_telefoneTipo2 != Guid.Empty)
                sb.Append(string.Format("TelefoneTipo2 = '{0}' AND ", _telefoneTipo2));
            if (! string.IsNullOrEmpty(_telefone2DDD))
                sb.Append(string.Format("Telefone2DDD LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_telefone2DDD)));
            if (! string.IsNullOrEmpty(_telefone2))
                sb.Append(string.Format("Telefone2 LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_telefone2)));
            if (_telefoneTipo3 != Guid.Empty)
                sb.Append(string.Format("TelefoneTipo3 = '{0}' AND ", _telefoneTipo3));
            if (! string.IsNullOrEmpty(_telefone3DDD))
                sb.Append(string.Format("Telefone3DDD LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_telefone3DDD)));
            if (! string.IsNullOrEmpty(_telefone3))
                sb.Append(string.Format("Telefone3 LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_telefone3)));
            if (! string.IsNullOrEmpty(_email))
                sb.Append(string.Format("Email LIKE '%{0}%' AND ", TalberiaCsla.FilterParser.Parse(_email)));
            // From Observacao on, the LIKE clauses have no surrounding % wildcards. The whole
            // column must match the parsed value, unless that value itself contains wildcard
            // characters.
            if (! string.IsNullOrEmpty(_observacao))
                sb.Append(string.Format("Observacao LIKE '{0}' AND ", TalberiaCsla.FilterParser.Parse(_observacao)));
            if (! string.IsNullOrEmpty(_comissaoPorc))
                sb.Append(string.Format("ComissaoPorc LIKE '{0}' AND ", TalberiaCsla.FilterParser.Parse(_comissaoPorc)));
            if (! string.IsNullOrEmpty(_comissaoValor))
                sb.Append(string.Format("ComissaoValor LIKE '{0}' AND ", TalberiaCsla.FilterParser.Parse(_comissaoValor)));
            if (! string.IsNullOrEmpty(_pagamentoFatura))
                sb.Append(string.Format("PagamentoFatura LIKE '{0}' AND ", TalberiaCsla.FilterParser.Parse(_pagamentoFatura)));
            if (! string.IsNullOrEmpty(_situacao))
                sb.Append(string.Format("Situacao LIKE '{0}' AND ", TalberiaCsla.FilterParser.Parse(_situacao)));
            // This compares with string.Empty instead of calling IsNullOrEmpty. The result is the
            // same, because the GenericFilter setter turns null into empty.
            if (_genericFilter != string.Empty)
            {
                // Parse runs once here, and its result is reused for every column in the OR group.
                string gf = TalberiaCsla.FilterParser.Parse(_genericFilter);
                // The parentheses keep the OR group together as one term after any earlier AND
                // clauses, for example "Id = 'g' AND (CPF_CNPJ LIKE ... OR ...)".
                sb.Append("(");
                sb.Append(string.Format("CPF_CNPJ LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Nome_RazaoSocial LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Cep LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Logradouro LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Numero LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Complemento LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Bairro LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Municipio LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("UF LIKE '%{0}%' OR ", gf));
                // The TelefoneTipo columns are compared with LIKE and no wildcards. The generic
                // text matches them only when it equals the stored value exactly.
                sb.Append(string.Format("TelefoneTipo1 LIKE '{0}' OR ", gf));
                sb.Append(string.Format("Telefone1DDD LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Telefone1 LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("TelefoneTipo2 LIKE '{0}' OR ", gf));
                sb.Append(string.Format("Telefone2DDD LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Telefone2 LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("TelefoneTipo3 LIKE '{0}' OR ", gf));
                sb.Append(string.Format("Telefone3DDD LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Telefone3 LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Email LIKE '%{0}%' OR ", gf));
                sb.Append(string.Format("Observacao LIKE '{0}' OR ", gf));
                sb.Append(string.Format("ComissaoPorc LIKE '{0}' OR ", gf));
                sb.Append(string.Format("ComissaoValor LIKE '{0}' OR ", gf));
                sb.Append(string.Format("PagamentoFatura LIKE '{0}' OR ", gf));
                // Every entry, including the last, ends with " OR ", so the group closes as " OR
                // )". The trim below depends on that ending.
                sb.Append(string.Format("Situacao LIKE '{0}' OR ", gf));
                sb.Append(")");
            }
            string retorno = sb.ToString();
            // Without a generic group, the string ends with " AND " and those five characters are
            // removed. Every non-empty result ends in one of the two fixed five-character
            // suffixes, so Length - 5 is never negative here.
            if (retorno != string.Empty && retorno.Substring(retorno.Length - 5, 5) == " AND ")
                retorno = retorno.Remove(retorno.Length - 5, 5);
            // This removes only four of the last five characters, the " OR ", and keeps the
            // closing ")". For example, "...Situacao LIKE 'x' OR )" becomes "...Situacao LIKE
            // 'x')". A string ending in " AND " cannot also end in " OR )", so at most one of the
            // two trims applies.
            if (retorno != string.Empty && retorno.Substring(retorno.Length - 5, 5) == " OR )")
                retorno = retorno.Remove(retorno.Length - 5, 4);
            // The result is stored for Filter and also returned. When no field is set it is an
            // empty string, so callers must handle an empty filter.
            _filter = retorno;
            return _filter;
        }
    }
}
