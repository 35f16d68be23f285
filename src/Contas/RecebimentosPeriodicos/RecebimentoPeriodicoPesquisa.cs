/*
 * Collects optional search criteria for periodic receivables and turns them into a single text
 * filter expression. Each setter stores a value only when it differs from the current one, and
 * reports the change through CSLA's PropertyHasChanged. GetFilter reads the backing fields and
 * emits one clause for each field that is not empty (or not Guid.Empty). It joins those clauses
 * with AND, then appends a parenthesised OR group when GenericFilter holds text. The result is
 * kept in a field, so Filter returns the most recent output; it stays empty until GetFilter is
 * first called, so callers set the criteria first and then call GetFilter.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Text;
using System.Security.Principal;
using System.Security.Permissions;
using Csla;
using Csla.Validation;
using Csla.Data;
using System.Collections.Generic;
using DynamicExpresso;
using System.Globalization;
using System.Web.Security;

namespace FinanceiroLibrary.Contas.RecebimentosPeriodicos
{
	/// <summary>
	/// Marked serializable, as CSLA business objects need for cloning and data portal transport;
	/// this class has no data access methods of its own and only holds input for GetFilter.
	/// </summary>
	[global::System.Serializable]
	public class RecebimentoPeriodicoPesquisa : Csla.Core.BusinessBase
	{
        #region Atributos

        /// <summary>
        /// Read-only view of the text produced by the last GetFilter call; changing a criterion
        /// does not update it until GetFilter runs again.
        /// </summary>
        public string Filter { get { return _filter; } }
        private string _filter = string.Empty;

        /// <summary>
        /// Guid criteria use Guid.Empty to mean "not set", since GetFilter skips any Guid field
        /// equal to Guid.Empty; that also means no clause can ever be built for the empty Guid
        /// itself.
        /// </summary>
        private Guid _contaControleId = Guid.Empty;
        public Guid ContaControleId
        {
            get { return _contaControleId; }
            set
            {
                // The equality check keeps PropertyHasChanged, which marks the object dirty and
                // raises change notification, from firing when the same value is assigned again;
                // every setter in this class follows this pattern.
                if (!_contaControleId.Equals(value))
                {
                    _contaControleId = value;
                    PropertyHasChanged("ContaControleId");
                }
            }
        }
        private Guid _contaControleDestinoId = Guid.Empty;
        public Guid ContaControleDestinoId
        {
            get { return _contaControleDestinoId; }
            set
            {
                if (!_contaControleDestinoId.Equals(value))
                {
                    _contaControleDestinoId = value;
                    PropertyHasChanged("ContaControleDestinoId");
                }
            }
        }

        private string _descricao = string.Empty;
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                // The static string.Equals accepts null on either side, so assigning null is
                // stored as null; GetFilter then treats it as a set criterion, because null
                // differs from string.Empty, and Escape returns null, which string.Format writes
                // as nothing, giving Descricao LIKE '%%'.
                if (!string.Equals(_descricao, value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }
        private Guid _documentoTipo = Guid.Empty;
        public Guid DocumentoTipo
        {
            get { return _documentoTipo; }
            set
            {
                if (!_documentoTipo.Equals(value))
                {
                    _documentoTipo = value;
                    PropertyHasChanged("DocumentoTipo");
                }
            }
        }
        private string _planoConta = string.Empty;
        public string PlanoConta
        {
            get { return _planoConta; }
            set
            {
                if (!string.Equals(_planoConta, value))
                {
                    _planoConta = value;
                    PropertyHasChanged("PlanoConta");
                }
            }
        }

        private string _centroCusto = string.Empty;
        public string CentroCusto
        {
            get { return _centroCusto; }
            set
            {
                if (!string.Equals(_centroCusto, value))
                {
                    _centroCusto = value;
                    PropertyHasChanged("CentroCusto");
                }
            }
        }
        private Guid _contatoId = Guid.Empty;
        public Guid ContatoId
        {
            get { return _contatoId; }
            set
            {
                if (!_contatoId.Equals(value))
                {
                    _contatoId = value;
                    PropertyHasChanged("ContatoId");
                }
            }
        }
        private Guid _contratoId = Guid.Empty;
        public Guid ContratoId
        {
            get { return _contratoId; }
            set
            {
                if (!_contratoId.Equals(value))
                {
                    _contratoId = value;
                    PropertyHasChanged("ContratoId");
                }
            }
        }

        /// <summary>
        /// The day is kept as text, so it is matched as a substring: VencimentoDia = "5" yields
        /// VencimentoDia LIKE '%5%', which as text also matches 15 or 25.
        /// </summary>
        private string _vencimentoDia = string.Empty;
        public string VencimentoDia
        {
            get { return _vencimentoDia; }
            set
            {
                if (!string.Equals(_vencimentoDia, value))
                {
                    _vencimentoDia = value;
                    PropertyHasChanged("VencimentoDia");
                }
            }
        }

        /// <summary>
        /// Amount criteria are text as well: ValorBruto = "150" becomes ValorBruto LIKE '%150%', a
        /// substring match rather than a numeric comparison.
        /// </summary>
        private string _valorBruto = string.Empty;
        public string ValorBruto
        {
            get { return _valorBruto; }
            set
            {
                if (!string.Equals(_valorBruto, value))
                {
                    _valorBruto = value;
                    PropertyHasChanged("ValorBruto");
                }
            }
        }

        private string _valor = string.Empty;
        public string Valor
        {
            get { return _valor; }
            set
            {
                if (!string.Equals(_valor, value))
                {
                    _valor = value;
                    PropertyHasChanged("Valor");
                }
            }
        }
        private string _valorBrutoPrevisto = string.Empty;
        public string ValorBrutoPrevisto
        {
            get { return _valorBrutoPrevisto; }
            set
            {
                if (!string.Equals(_valorBrutoPrevisto, value))
                {
                    _valorBrutoPrevisto = value;
                    PropertyHasChanged("ValorBrutoPrevisto");
                }
            }
        }
        private string _valorPrevisto = string.Empty;
        public string ValorPrevisto
        {
            get { return _valorPrevisto; }
            set
            {
                if (!string.Equals(_valorPrevisto, value))
                {
                    _valorPrevisto = value;
                    PropertyHasChanged("ValorPrevisto");
                }
            }
        }

        /// <summary>
        /// This date criterion is also text, so it is matched by substring against the column's
        /// text form, not as a date range.
        /// </summary>
        private string _ultimoLancamento = string.Empty;
        public string UltimoLancamento
        {
            get { return _ultimoLancamento; }
            set
            {
                if (!string.Equals(_ultimoLancamento, value))
                {
                    _ultimoLancamento = value;
                    PropertyHasChanged("UltimoLancamento");
                }
            }
        }

        private string _observacoes = string.Empty;
        public string Observacoes
        {
            get { return _observacoes; }
            set
            {
                if (!string.Equals(_observacoes, value))
                {
                    _observacoes = value;
                    PropertyHasChanged("Observacoes");
                }
            }
        }
        private string _contaControleNome = string.Empty;
        public string ContaControleNome
        {
            get { return _contaControleNome; }
            set
            {
                if (!string.Equals(_contaControleNome, value))
                {
                    _contaControleNome = value;
                    PropertyHasChanged("ContaControleNome");
                }
            }
        }

        private string _contratoNumero = string.Empty;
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

        private string _contatoCpfCnpj = string.Empty;
        public string ContatoCpfCnpj
        {
            get { return _contatoCpfCnpj; }
            set
            {
                // The incoming value is normalised through FormatarCpfCnpj before the comparison,
                // so two inputs that format to the same text count as no change. GetFilter's
                // generic branch applies the same formatting, so both paths search with the same
                // form.
                value = UtilLibrary.FormatHelpers.FormatarCpfCnpj(value);
                if (!string.Equals(_contatoCpfCnpj, value))
                {
                    _contatoCpfCnpj = value;
                    PropertyHasChanged("ContatoCpfCnpj");
                }
            }
        }
        private string _contatoNomeRazaoSocial = string.Empty;
        public string ContatoNomeRazaoSocial
        {
            get { return _contatoNomeRazaoSocial; }
            set
            {
                if (!string.Equals(_contatoNomeRazaoSocial, value))
                {
                    _contatoNomeRazaoSocial = value;
                    PropertyHasChanged("ContatoNomeRazaoSocial");
                }
            }
        }
        private string _contatoNomeFantasia = string.Empty;
        public string ContatoNomeFantasia
        {
            get { return _contatoNomeFantasia; }
            set
            {
                if (!string.Equals(_contatoNomeFantasia, value))
                {
                    _contatoNomeFantasia = value;
                    PropertyHasChanged("ContatoNomeFantasia");
                }
            }
        }
        private string _nomeIdentificacaoRapida = string.Empty;
        public string NomeIdentificacaoRapida
        {
            get { return _nomeIdentificacaoRapida; }
            set
            {
                if (!string.Equals(_nomeIdentificacaoRapida, value))
                {
                    _nomeIdentificacaoRapida = value;
                    PropertyHasChanged("NomeIdentificacaoRapida");
                }
            }
        }

        /// <summary>
        /// Unlike most text criteria, this one is emitted without surrounding % wildcards, so it
        /// matches only the whole value; any wildcards typed into the value itself still apply.
        /// </summary>
        private string _unidadeOrganizacionalId = string.Empty;
        public string UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
            set
            {
                if (!string.Equals(_unidadeOrganizacionalId, value))
                {
                    _unidadeOrganizacionalId = value;
                    PropertyHasChanged("UnidadeOrganizacionalId");
                }
            }
        }
        /// <summary>
        /// Free-text term searched across many columns at once; it is combined with the specific
        /// criteria above rather than replacing them.
        /// </summary>
        private string _genericFilter = string.Empty;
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

        #endregion //Atributos


        /// <summary>
        /// Private, so instances are created only through New.
        /// </summary>
        private RecebimentoPeriodicoPesquisa() { /* Require use of factory methods */ }

        /// <summary>
        /// Returns an object with every criterion at its empty default, so GetFilter on it yields
        /// an empty string.
        /// </summary>
        public static RecebimentoPeriodicoPesquisa New()
        {
            return new RecebimentoPeriodicoPesquisa();
        }

        #region Métodos

        /// <summary>
        /// Doubles each single quote, so d'agua is written as 'd''agua' inside the quoted literal.
        /// The % and _ characters are left as they are and keep their LIKE meaning. Returns null
        /// for null input.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds the filter from the current backing fields in a fixed column order, writing each
        /// clause followed by " AND" and a CRLF. It then trims the trailing connector and stores
        /// the result for Filter.
        /// </summary>
        public string GetFilter()
        {
            CultureInfo enUS = new CultureInfo("en-US");
            var sb = new StringBuilder();
            // Guids are written in their default hyphenated form; LIKE without % compares the
            // whole value.
            if (_contaControleId != Guid.Empty) sb.Append(string.Format("ContaControleId LIKE '{0}' AND\r\n", _contaControleId));
            if (_contaControleDestinoId != Guid.Empty) sb.Append(string.Format("ContaControleDestinoId LIKE '{0}' AND\r\n", _contaControleDestinoId));
            // Most text criteria are wrapped in % on both sides to give a contains match:
            // Descricao = "alug" yields Descricao LIKE '%alug%' AND, then a CRLF.
            if (_descricao != string.Empty) sb.Append(string.Format("Descricao LIKE '%{0}%' AND\r\n", Escape(_descricao)));
            // DocumentoTipo, ContatoId and ContratoId use = instead of LIKE, so they need an exact
            // match.
            if (_documentoTipo != Guid.Empty) sb.Append(string.Format("DocumentoTipo = '{0}' AND\r\n", _documentoTipo));
            if (_planoConta != string.Empty) sb.Append(string.Format("PlanoConta LIKE '%{0}%' AND\r\n", Escape(_planoConta)));
            if (_centroCusto != string.Empty) sb.Append(string.Format("CentroCusto LIKE '%{0}%' AND\r\n", Escape(_centroCusto)));
            if (_contatoId != Guid.Empty) sb.Append(string.Format("ContatoId = '{0}' AND\r\n", _contatoId));
            if (_contratoId != Guid.Empty) sb.Append(string.Format("ContratoId = '{0}' AND\r\n", _contratoId));
            if (_vencimentoDia != string.Empty) sb.Append(string.Format("VencimentoDia LIKE '%{0}%' AND\r\n", Escape(_vencimentoDia)));
            if (_valorBruto != string.Empty) sb.Append(string.Format("ValorBruto LIKE '%{0}%' AND\r\n", Escape(_valorBruto)));
            if (_valor != string.Empty) sb.Append(string.Format("Valor LIKE '%{0}%' AND\r\n", Escape(_valor)));
            if (_valorBrutoPrevisto != string.Empty) sb.Append(string.Format("ValorBrutoPrevisto LIKE '%{0}%' AND\r\n", Escape(_valorBrutoPrevisto)));
            if (_valorPrevisto != string.Empty) sb.Append(string.Format("ValorPrevisto LIKE '%{0}%' AND\r\n", Escape(_valorPrevisto)));
            if (_ultimoLancamento != string.Empty) sb.Append(string.Format("UltimoLancamento LIKE '%{0}%' AND\r\n", Escape(_ultimoLancamento)));
            if (_observacoes != string.Empty) sb.Append(string.Format("Observacoes LIKE '%{0}%' AND\r\n", Escape(_observacoes)));
            if (_contaControleNome != string.Empty) sb.Append(string.Format("ContaControleNome LIKE '%{0}%' AND\r\n", Escape(_contaControleNome)));
            if (_contratoNumero != string.Empty) sb.Append(string.Format("ContratoNumero LIKE '%{0}%' AND\r\n", Escape(_contratoNumero)));
            if (_contatoCpfCnpj != string.Empty) sb.Append(string.Format("ContatoCpfCnpj LIKE '%{0}%' AND\r\n", Escape(_contatoCpfCnpj)));
            if (_contatoNomeRazaoSocial != string.Empty) sb.Append(string.Format("ContatoNomeRazaoSocial LIKE '%{0}%' AND\r\n", Escape(_contatoNomeRazaoSocial)));
            if (_contatoNomeFantasia != string.Empty) sb.Append(string.Format("ContatoNomeFantasia LIKE '%{0}%' AND\r\n", Escape(_contatoNomeFantasia)));
            if (_nomeIdentificacaoRapida != string.Empty) sb.Append(string.Format("NomeIdentificacaoRapida LIKE '%{0}%' AND\r\n", Escape(_nomeIdentificacaoRapida)));
            if (_unidadeOrganizacionalId != string.Empty) sb.Append(string.Format("UnidadeOrganizacionalId LIKE '{0}' AND\r\n", Escape(_unidadeOrganizacionalId)));

            // The generic term is placed after all specific clauses, so when both exist the last
            // specific clause still ends in AND, and that AND joins it to the parenthesised group.
            if (_genericFilter != string.Empty)
            {
                sb.Append("(");
                sb.Append(string.Format("Descricao LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                sb.Append(string.Format("PlanoConta LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                sb.Append(string.Format("CentroCusto LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                sb.Append(string.Format("VencimentoDia LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                sb.Append(string.Format("ValorBruto LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                sb.Append(string.Format("Valor LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                sb.Append(string.Format("Observacoes LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                sb.Append(string.Format("ContaControleNome LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                sb.Append(string.Format("ContratoNumero LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                // The CPF/CNPJ column is searched with the formatted form of the term, matching
                // how the ContatoCpfCnpj setter stores its input; the other columns receive the
                // term as typed.
                sb.Append(string.Format("ContatoCpfCnpj LIKE '%{0}%' OR\r\n", Escape(UtilLibrary.FormatHelpers.FormatarCpfCnpj(_genericFilter))));
                sb.Append(string.Format("ContatoNomeRazaoSocial LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                sb.Append(string.Format("ContatoNomeFantasia LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                sb.Append(string.Format("NomeIdentificacaoRapida LIKE '%{0}%' OR\r\n", Escape(_genericFilter)));
                // Like the specific UnidadeOrganizacionalId clause, this last alternative has no %
                // wildcards.
                sb.Append(string.Format("UnidadeOrganizacionalId LIKE '{0}' OR\r\n", Escape(_genericFilter)));
                sb.Append(")");
            }

            string s = sb.ToString();

            // When the last clause is a specific one, the text ends in " AND" plus CRLF, 6
            // characters in all; removing the last 5 drops AND and the line break but keeps the
            // space. For example, Descricao = "x" alone gives Descricao LIKE '%x%' AND plus CRLF,
            // trimmed to "Descricao LIKE '%x%' ". Any non-empty text holds at least one clause
            // longer than 6 characters, so Substring stays in range; when the group is present,
            // the text ends in ")" and this check fails.
            if (s != string.Empty && s.Substring(s.Length - 6, 6) == " AND\r\n") s = s.Remove(s.Length - 5, 5);
            // With the generic group present, the text ends in " OR", CRLF and ")". Removing 4
            // characters starting 5 from the end deletes OR and the line break but keeps the space
            // and the closing parenthesis, so with GenericFilter = "abc" the group ends in
            // "UnidadeOrganizacionalId LIKE 'abc' )".
            if (s != string.Empty && s.Substring(s.Length - 6, 6) == " OR\r\n)") s = s.Remove(s.Length - 5, 4);

            // Cached so Filter returns this same text until GetFilter is called again; an empty
            // string means no criteria were set.
            _filter = s;

            return _filter;
        }

        #endregion
	}
}
