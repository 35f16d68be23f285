/*
 * Holds the search criteria for periodic payments and turns them into a textual filter expression.
 * Callers get an instance from New, set any of the tracked properties, and then call GetFilter.
 * GetFilter skips every criterion still at its empty default (Guid.Empty or String.Empty) and
 * writes one clause for each of the others, joined with AND. GenericFilter adds a parenthesised
 * group of OR clauses that searches one text across many columns at once. The result is both
 * returned and cached in Filter, which stays empty until GetFilter runs and is not refreshed when
 * a property changes afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Principal;
using System.Windows.Forms;
using Otimiza;
using Csla;
using Csla.Data;
using PrincipalLibrary;
using FinanceiroLibrary.Tabelas.Competencias;
using UtilLibrary;

namespace FinanceiroLibrary.Contas.PagamentosPeriodicos
{
    /// <summary>
    /// PagamentoPeriodicoPesquisa (Dynamic Search)<br/>
    /// This is a type that represents the search form.<br/>
    /// </summary>
    [Serializable]
    public class PagamentoPeriodicoPesquisa : Csla.Core.BusinessBase
    {
        #region Search Properties

        #region Filter

        /// <summary>
        /// Holds the last expression built by GetFilter. Nothing else writes it, so after a
        /// criterion changes it keeps the old text until GetFilter is called again.
        /// </summary>
        private string _filter = String.Empty;

        /// <summary>
        /// Gets the Filter property.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
        }

        #endregion

        #region ContaControleId

        /// <summary>
        /// Gets and sets the ContaControleId value with change tracking.
        /// </summary>
        public Guid ContaControleId
        {
            get { return _contaControleId; }
            set
            {
                // Comparing before assigning stops PropertyHasChanged, and with it the CSLA dirty
                // flag and change notification, from firing when the same value is set again.
                // Every setter in this class follows this pattern.
                if (!_contaControleId.Equals(value))
                {
                    _contaControleId = value;
                    PropertyHasChanged("ContaControleId");
                }
            }
        }
        /// <summary>
        /// Guid.Empty is the "no criterion" value. While the field holds it, GetFilter writes no
        /// ContaControleId clause, and the same holds for the other Guid criteria.
        /// </summary>
        private Guid _contaControleId = Guid.Empty;

        #endregion

        #region ContaControleDestinoId

        /// <summary>
        /// Gets and sets the ContaControleDestinoId value with change tracking.
        /// </summary>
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
        private Guid _contaControleDestinoId = Guid.Empty;

        #endregion

        #region Descricao

        /// <summary>
        /// Gets and sets the Descricao value with change tracking.
        /// </summary>
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                // The static string.Equals treats two nulls as equal and does not throw when
                // either side is null, so a null assignment is accepted here and in the other text
                // setters.
                if (!string.Equals(_descricao, value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }
        /// <summary>
        /// GetFilter treats String.Empty, not null, as "no criterion". A null here still produces a
        /// Descricao clause, and because EscapeValue passes the null through, the pattern becomes
        /// '%%'.
        /// </summary>
        private string _descricao = String.Empty;

        #endregion

        #region DocumentoTipo

        /// <summary>
        /// Gets and sets the DocumentoTipo value with change tracking.
        /// </summary>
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
        private Guid _documentoTipo = Guid.Empty;

        #endregion

        #region PlanoConta

        /// <summary>
        /// Gets and sets the PlanoConta value with change tracking.
        /// </summary>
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
        private string _planoConta = String.Empty;

        #endregion

        #region CentroCusto

        /// <summary>
        /// Gets and sets the CentroCusto value with change tracking.
        /// </summary>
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
        private string _centroCusto = String.Empty;

        #endregion

        #region ContatoId

        /// <summary>
        /// Gets and sets the ContatoId value with change tracking.
        /// </summary>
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
        private Guid _contatoId = Guid.Empty;

        #endregion

        #region ContratoId

        /// <summary>
        /// Gets and sets the ContratoId value with change tracking.
        /// </summary>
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
        private Guid _contratoId = Guid.Empty;

        #endregion

        #region VencimentoDia

        /// <summary>
        /// Gets and sets the VencimentoDia value with change tracking.
        /// </summary>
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
        private string _vencimentoDia = String.Empty;

        #endregion

        #region ValorBruto

        /// <summary>
        /// Gets and sets the ValorBruto value with change tracking.
        /// </summary>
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
        /// <summary>
        /// Amounts and dates such as this one are kept as text and matched by substring. ValorBruto
        /// = "150" yields ValorBruto LIKE '%150%', which matches any value whose text contains 150.
        /// </summary>
        private string _valorBruto = String.Empty;

        #endregion

        #region Valor

        /// <summary>
        /// Gets and sets the Valor value with change tracking.
        /// </summary>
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
        private string _valor = String.Empty;

        #endregion

        #region ValorBrutoPrevisto

        /// <summary>
        /// Gets and sets the ValorBrutoPrevisto value with change tracking.
        /// </summary>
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
        private string _valorBrutoPrevisto = String.Empty;

        #endregion

        #region ValorPrevisto

        /// <summary>
        /// Gets and sets the ValorPrevisto value with change tracking.
        /// </summary>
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
        private string _valorPrevisto = String.Empty;

        #endregion

        #region UltimoLancamento

        /// <summary>
        /// Gets and sets the UltimoLancamento value with change tracking.
        /// </summary>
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
        private string _ultimoLancamento = String.Empty;

        #endregion

        #region Observacoes

        /// <summary>
        /// Gets and sets the Observacoes value with change tracking.
        /// </summary>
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
        private string _observacoes = String.Empty;

        #endregion

        #region ContaControleNome

        /// <summary>
        /// Gets and sets the ContaControleNome value with change tracking.
        /// </summary>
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
        private string _contaControleNome = String.Empty;

        #endregion

        #region ContratoNumero

        /// <summary>
        /// Gets and sets the ContratoNumero value with change tracking.
        /// </summary>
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
        private string _contratoNumero = String.Empty;

        #endregion

        #region ContatoCpfCnpj

        /// <summary>
        /// Gets and sets the ContatoCpfCnpj value with change tracking.
        /// </summary>
        public string ContatoCpfCnpj
        {
            get { return _contatoCpfCnpj; }
            set
            {
                // The incoming text first goes through FormatHelpers.FormatarCpfCnpj. The stored
                // value, the change comparison and the later LIKE clause therefore all use the
                // helper's output rather than the raw input.
                value = FormatHelpers.FormatarCpfCnpj(value);
                if (!string.Equals(_contatoCpfCnpj, value))
                {
                    _contatoCpfCnpj = value;
                    PropertyHasChanged("ContatoCpfCnpj");
                }
            }
        }
        private string _contatoCpfCnpj = String.Empty;

        #endregion

        #region ContatoNomeRazaoSocial

        /// <summary>
        /// Gets and sets the ContatoNomeRazaoSocial value with change tracking.
        /// </summary>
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
        private string _contatoNomeRazaoSocial = String.Empty;

        #endregion

        #region ContatoNomeFantasia

        /// <summary>
        /// Gets and sets the ContatoNomeFantasia value with change tracking.
        /// </summary>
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
        private string _contatoNomeFantasia = String.Empty;

        #endregion

        #region NomeIdentificacaoRapida

        /// <summary>
        /// Gets and sets the NomeIdentificacaoRapida value with change tracking.
        /// </summary>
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
        private string _nomeIdentificacaoRapida = String.Empty;

        #endregion

        #region UnidadeOrganizacionalId

        /// <summary>
        /// Gets and sets the UnidadeOrganizacionalId value with change tracking.
        /// </summary>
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
        /// This criterion is held as text. Unlike the other text criteria, GetFilter puts no %
        /// around it, so the LIKE only matches the whole column value unless the caller's text
        /// itself contains wildcards.
        /// </summary>
        private string _unidadeOrganizacionalId = String.Empty;

        #endregion

        #region PeriodoPagamento

        /// <summary>
        /// Gets and sets the PeriodoPagamento value with change tracking.
        /// </summary>
        public string PeriodoPagamento
        {
            get { return _periodoPagamento; }
            set
            {
                if (!string.Equals(_periodoPagamento, value))
                {
                    _periodoPagamento = value;
                    PropertyHasChanged("PeriodoPagamento");
                }
            }
        }
        private string _periodoPagamento = String.Empty;

        #endregion

        #region VencimentoMes

        /// <summary>
        /// Gets and sets the VencimentoMes value with change tracking.
        /// </summary>
        public string VencimentoMes
        {
            get { return _vencimentoMes; }
            set
            {
                if (!string.Equals(_vencimentoMes, value))
                {
                    _vencimentoMes = value;
                    PropertyHasChanged("VencimentoMes");
                }
            }
        }
        private string _vencimentoMes = String.Empty;

        #endregion

        #region GenericFilter

        /// <summary>
        /// Gets and sets the GenericFilter value with change tracking.
        /// </summary>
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
        /// <summary>
        /// Holds free text that GetFilter searches across many columns in one OR group. Like the
        /// other criteria, it is ignored while it is String.Empty.
        /// </summary>
        private string _genericFilter = String.Empty;

        #endregion
        #endregion

        #region Factory Methods

        /// <summary>
        /// Factory method. Creates a new <see cref="PagamentoPeriodicoPesquisa"/> object.
        /// </summary>
        /// <returns>A reference to the created <see cref="PagamentoPeriodicoPesquisa"/> object.</returns>
        public static PagamentoPeriodicoPesquisa New()
        {
            // The constructor is private, so this is the only way to create an instance from
            // outside the class. Every criterion starts at its empty default, and Filter starts
            // empty.
            return new PagamentoPeriodicoPesquisa();
        }

        private PagamentoPeriodicoPesquisa()
        {
        }

        #endregion

        #region GetFilter()

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted literal; for example,
        /// caixa d'agua becomes caixa d''agua. A null input comes back as null, which String.Format
        /// renders as nothing.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Appends the criteria in a fixed order, each non-empty one as a clause ending in "
        /// AND\r\n", then the optional GenericFilter group, and finally trims the dangling
        /// connector. For example, Descricao = "luz" with ContatoId set gives "Descricao LIKE
        /// '%luz%' AND\r\nContatoId = '...' " with the trailing space kept. An object with no
        /// criteria returns String.Empty.
        /// </summary>
        public string GetFilter()
        {
            StringBuilder filter = new StringBuilder();

            // Guid criteria are written in the default Guid text form, which has no quotes, so
            // they skip EscapeValue. ContaControleId and ContaControleDestinoId use LIKE without
            // wildcards, and Guid text holds no % or _, so they compare whole values just as the =
            // clauses for DocumentoTipo, ContatoId and ContratoId do.
            if (ContaControleId != Guid.Empty)
            {
                filter.Append(String.Format("ContaControleId LIKE '{0}' AND\r\n", ContaControleId));
            }
            if (ContaControleDestinoId != Guid.Empty)
            {
                filter.Append(String.Format("ContaControleDestinoId LIKE '{0}' AND\r\n", ContaControleDestinoId));
            }
            // Text criteria are escaped and wrapped in % on both sides, which turns each one into
            // a contains-substring test.
            if (Descricao != String.Empty)
            {
                filter.Append(String.Format("Descricao LIKE '%{0}%' AND\r\n", EscapeValue(Descricao)));
            }
            if (DocumentoTipo != Guid.Empty)
            {
                filter.Append(String.Format("DocumentoTipo = '{0}' AND\r\n", DocumentoTipo));
            }
            if (PlanoConta != String.Empty)
            {
                filter.Append(String.Format("PlanoConta LIKE '%{0}%' AND\r\n", EscapeValue(PlanoConta)));
            }
            if (CentroCusto != String.Empty)
            {
                filter.Append(String.Format("CentroCusto LIKE '%{0}%' AND\r\n", EscapeValue(CentroCusto)));
            }
            if (ContatoId != Guid.Empty)
            {
                filter.Append(String.Format("ContatoId = '{0}' AND\r\n", ContatoId));
            }
            if (ContratoId != Guid.Empty)
            {
                filter.Append(String.Format("ContratoId = '{0}' AND\r\n", ContratoId));
            }
            if (VencimentoDia != String.Empty)
            {
                filter.Append(String.Format("VencimentoDia LIKE '%{0}%' AND\r\n", EscapeValue(VencimentoDia)));
            }
            if (ValorBruto != String.Empty)
            {
                filter.Append(String.Format("ValorBruto LIKE '%{0}%' AND\r\n", EscapeValue(ValorBruto)));
            }
            if (Valor != String.Empty)
            {
                filter.Append(String.Format("Valor LIKE '%{0}%' AND\r\n", EscapeValue(Valor)));
            }
            if (ValorBrutoPrevisto != String.Empty)
            {
                filter.Append(String.Format("ValorBrutoPrevisto LIKE '%{0}%' AND\r\n", EscapeValue(ValorBrutoPrevisto)));
            }
            if (ValorPrevisto != String.Empty)
            {
                filter.Append(String.Format("ValorPrevisto LIKE '%{0}%' AND\r\n", EscapeValue(ValorPrevisto)));
            }
            if (UltimoLancamento != String.Empty)
            {
                filter.Append(String.Format("UltimoLancamento LIKE '%{0}%' AND\r\n", EscapeValue(UltimoLancamento)));
            }
            if (Observacoes != String.Empty)
            {
                filter.Append(String.Format("Observacoes LIKE '%{0}%' AND\r\n", EscapeValue(Observacoes)));
            }
            if (ContaControleNome != String.Empty)
            {
                filter.Append(String.Format("ContaControleNome LIKE '%{0}%' AND\r\n", EscapeValue(ContaControleNome)));
            }
            if (ContratoNumero != String.Empty)
            {
                filter.Append(String.Format("ContratoNumero LIKE '%{0}%' AND\r\n", EscapeValue(ContratoNumero)));
            }
            if (ContatoCpfCnpj != String.Empty)
            {
                filter.Append(String.Format("ContatoCpfCnpj LIKE '%{0}%' AND\r\n", EscapeValue(ContatoCpfCnpj)));
            }
            if (ContatoNomeRazaoSocial != String.Empty)
            {
                filter.Append(String.Format("ContatoNomeRazaoSocial LIKE '%{0}%' AND\r\n", EscapeValue(ContatoNomeRazaoSocial)));
            }
            if (ContatoNomeFantasia != String.Empty)
            {
                filter.Append(String.Format("ContatoNomeFantasia LIKE '%{0}%' AND\r\n", EscapeValue(ContatoNomeFantasia)));
            }
            if (NomeIdentificacaoRapida != String.Empty)
            {
                filter.Append(String.Format("NomeIdentificacaoRapida LIKE '%{0}%' AND\r\n", EscapeValue(NomeIdentificacaoRapida)));
            }
            if (UnidadeOrganizacionalId != String.Empty)
            {
                filter.Append(String.Format("UnidadeOrganizacionalId LIKE '{0}' AND\r\n", EscapeValue(UnidadeOrganizacionalId)));
            }
            if (PeriodoPagamento != String.Empty)
            {
                filter.Append(String.Format("PeriodoPagamento LIKE '%{0}%' AND\r\n", EscapeValue(PeriodoPagamento)));
            }
            if (VencimentoMes != String.Empty)
            {
                filter.Append(String.Format("VencimentoMes LIKE '%{0}%' AND\r\n", EscapeValue(VencimentoMes)));
            }

            // The group is appended after all AND clauses, so the last clause's " AND\r\n" joins
            // it, as in "Valor LIKE '%10%' AND\r\n(Descricao LIKE ...". The parentheses keep the
            // ORs from binding with those ANDs.
            if (GenericFilter != String.Empty)
            {
                // The group covers every text criterion except ValorBrutoPrevisto, ValorPrevisto,
                // PeriodoPagamento and VencimentoMes.
                filter.Append("(");
                
                // Every line of the group gets the same escaped text and ends with " OR\r\n",
                // including the last one, whose connector the trimming step removes.
                filter.Append(String.Format("Descricao LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                filter.Append(String.Format("PlanoConta LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                filter.Append(String.Format("CentroCusto LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                filter.Append(String.Format("VencimentoDia LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                filter.Append(String.Format("ValorBruto LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                filter.Append(String.Format("Valor LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                filter.Append(String.Format("UltimoLancamento LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                filter.Append(String.Format("Observacoes LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                filter.Append(String.Format("ContaControleNome LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                filter.Append(String.Format("ContratoNumero LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                // The CPF/CNPJ column is searched with the text run through the same
                // FormatarCpfCnpj helper that the ContatoCpfCnpj setter uses. The generic search
                // and the specific criterion therefore send the same form of the text.
                filter.Append(String.Format("ContatoCpfCnpj LIKE '%{0}%' OR\r\n", EscapeValue(FormatHelpers.FormatarCpfCnpj(GenericFilter))));
                filter.Append(String.Format("ContatoNomeRazaoSocial LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                filter.Append(String.Format("ContatoNomeFantasia LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                filter.Append(String.Format("NomeIdentificacaoRapida LIKE '%{0}%' OR\r\n", EscapeValue(GenericFilter)));
                // As with the specific criterion, there are no wildcards here. Inside the group,
                // this column matches only when its whole value equals the search text.
                filter.Append(String.Format("UnidadeOrganizacionalId LIKE '{0}' OR\r\n", EscapeValue(GenericFilter)));
                
                filter.Append(")");
            }

            string filtro = filter.ToString();
            
            // Every clause ends in a connector, so a non-empty result always ends in " AND\r\n"
            // (no group) or " OR\r\n)" (with the group). Any clause is longer than six characters,
            // so Substring(Length - 6) stays in range. Remove(Length - 5, 5) drops "AND\r\n" and
            // leaves the space before it.
            if (filtro != String.Empty &&
                filtro.Substring(filtro.Length - 6, 6) == " AND\r\n")
            {
                filtro = filtro.Remove(filtro.Length - 5, 5);
            }
            // Remove(Length - 5, 4) deletes the four characters "OR\r\n" just before the closing
            // parenthesis, so "...LIKE 'x' OR\r\n)" becomes "...LIKE 'x' )". At most one of the
            // two trims can apply, because after the first one the text ends in a quote and a
            // space.
            if (filtro != String.Empty &&
               filtro.Substring(filtro.Length - 6, 6) == " OR\r\n)")
            {
                filtro = filtro.Remove(filtro.Length - 5, 4);
            }

            // Caching the result makes Filter return this text until the next call.
            _filter = filtro;

            return _filter;
        }

        #endregion
    }
}
