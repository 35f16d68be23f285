/*
 * Holds account search criteria as text fields and turns the filled ones into a single filter
 * expression string. Each setter turns null into an empty string and calls CSLA's
 * PropertyHasChanged only when the stored value really differs. GetFilter reads the private
 * fields, not the properties, and emits one clause per non-empty criterion, joined with AND. A
 * non-empty generic filter adds a final parenthesised group of OR'ed LIKE tests over many columns.
 * The result is also cached in _filter, so Filter only reflects the state as of the last GetFilter
 * call. Instances come only from New(), since the constructor is private.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Text;
using FiscalLibrary;
using OtimizaCsla;

namespace FinanceiroLibrary.Contas
{

    /// <summary>
    /// Serializable so CSLA can copy or move the search object between layers. All criteria stay in
    /// memory; the class only builds a filter expression and never queries data itself.
    /// </summary>
    [Serializable]
    public class ContaPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        #region Private Fields

        /// <summary>
        /// Last expression built by GetFilter. Nothing else writes it, so it stays empty until
        /// GetFilter has run at least once.
        /// </summary>
        private string _filter = string.Empty;
        /// <summary>
        /// Opening-date bounds are kept as the raw text the user typed and are parsed only inside
        /// GetFilter. Text that does not parse adds no clause.
        /// </summary>
        private string _aberturaDataDe = string.Empty;
        private string _aberturaDataAte = string.Empty;
        /// <summary>
        /// Starts at the Capital type code, so a freshly created search already restricts
        /// ContaTipo. Only the ND code makes GetFilter skip this criterion.
        /// </summary>
        private string _contaTipo = ContaTipoListValue.GetCodigo(ContaTipoEnum.Capital);
        private string _contaNome = string.Empty;
        private string _bancoCodigo = string.Empty;
        private string _bancoNome = string.Empty;
        private string _agencia = string.Empty;
        private string _agenciaDV = string.Empty;
        private string _contaNumero = string.Empty;
        private string _contaDV = string.Empty;
        private string _carteira = string.Empty;
        private string _codigoCedente = string.Empty;
        private string _inicioNossoNumero = string.Empty;
        private string _fimNossoNumero = string.Empty;
        private string _especie = string.Empty;
        private string _moeda = string.Empty;
        /// <summary>
        /// The day counts, percentages, limits and balance below are stored as text. GetFilter puts
        /// them into LIKE patterns as entered, with no numeric parsing.
        /// </summary>
        private string _diasLimiteDesconto = string.Empty;
        private string _diasVencimento = string.Empty;
        private string _diasBaixaDevolucao = string.Empty;
        private string _diasProtesto = string.Empty;
        private string _percentualDesconto = string.Empty;
        private string _percentualMultaAtraso = string.Empty;
        private string _percentualJurosDiaAtraso = string.Empty;
        private string _instrucaoCobranca1 = string.Empty;
        private string _instrucaoCobranca2 = string.Empty;
        private string _instrucaoCobranca3 = string.Empty;
        private string _instrucoesCaixa = string.Empty;
        private string _agenciaEndereco = string.Empty;
        private string _agenciaCEP = string.Empty;
        private string _agenciaBairro = string.Empty;
        private string _agenciaMunicipio = string.Empty;
        private string _agenciaUF = string.Empty;
        private string _agenciaGerente = string.Empty;
        private string _agenciaTelefone = string.Empty;
        private string _agenciaFax = string.Empty;
        private string _agenciaObservacao = string.Empty;
        private string _chequeEspecialLimite = string.Empty;
        private string _chequeEspecialJuros = string.Empty;
        private string _descontoLimite = string.Empty;
        private string _ativo = string.Empty;
        private string _observacoes = string.Empty;
        private string _mensagemReciboSacado = string.Empty;
        private string _pastaArquivoRemessa = string.Empty;
        private string _pastaArquivoRetorno = string.Empty;
        private string _ordem = string.Empty;
        /// <summary>
        /// Guid.Empty means "no parent filter"; any other value adds a ParentId clause.
        /// </summary>
        private Guid _parentId = Guid.Empty;
        private string _nivel = string.Empty;
        private string _saldo = string.Empty;
        private string _cnab = string.Empty;
        private string _codigoConvenio=string.Empty;
        private string _copiarNrNfseParaNrDocumento = string.Empty;

        /// <summary>
        /// Initialised at construction and exposed only through a getter, so callers fill this same
        /// list in place and it is never null. Its entries become an IN list in GetFilter.
        /// </summary>
        private List<string> _unidadeOrganizacionalIdList = new List<string>();

        /// <summary>
        /// Free text searched across many columns at once. GetFilter replaces it with its parsed
        /// form when building the OR group.
        /// </summary>
        private string _genericFilter = string.Empty;

        #endregion

        #region Auxiliar Properties

        /// <summary>
        /// Read-only view of the cached expression. Call GetFilter first to refresh it after
        /// criteria change.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
        }

        /// <summary>
        /// Every string setter in this class follows the same pattern. Null is stored as an empty
        /// string, so the field can never become null and the later Equals and IsNullOrEmpty checks
        /// cannot fail. Setting an equal value is a no-op, so no change notification fires.
        /// </summary>
        public string AberturaDataDe
        {

            get { return _aberturaDataDe; }
            set
            {
                // Normalising here keeps _aberturaDataDe non-null. That matters because the next
                // line calls Equals on the field itself.
                if (value == null) value = string.Empty;
                if (!_aberturaDataDe.Equals(value))
                {
                    // The field is updated before PropertyHasChanged runs, so any handler reacting
                    // to the notification already sees the new value.
                    _aberturaDataDe = value;
                    PropertyHasChanged("AberturaDataDe");
                }
            }
        }

        /// <summary>
        /// Upper bound of the opening date, also kept as text. GetFilter makes it inclusive of the
        /// whole day by comparing against the following day.
        /// </summary>
        public string AberturaDataAte
        {

            get { return _aberturaDataAte; }
            set { 
                if (value == null) value = string.Empty;
                if (!_aberturaDataAte.Equals(value))
                {
                    _aberturaDataAte = value; 
                    PropertyHasChanged("AberturaDataAte");
                }
            }
        }

        /// <summary>
        /// Account type code. Unlike most fields, an empty value here still yields a ContaTipo
        /// clause, because GetFilter skips this criterion only for the ND code.
        /// </summary>
        public string ContaTipo
        {

            get { return _contaTipo; }
            set { 
                if (value == null) value = string.Empty;
                if (!_contaTipo.Equals(value))
                {
                    _contaTipo = value; 
                    PropertyHasChanged("ContaTipo");
                }
            }
        }

        public string ContaNome
        {

            get { return _contaNome; }
            set { 
                if (value == null) value = string.Empty;
                if (!_contaNome.Equals(value))
                {
                    _contaNome = value; 
                    PropertyHasChanged("ContaNome");
                }
            }
        }

        /// <summary>
        /// Bank code is matched as a whole pattern (no surrounding %), while the bank name is
        /// matched as a substring.
        /// </summary>
        public string BancoCodigo
        {

            get { return _bancoCodigo; }
            set { 
                if (value == null) value = string.Empty;
                if (!_bancoCodigo.Equals(value))
                {
                    _bancoCodigo = value; 
                    PropertyHasChanged("BancoCodigo");
                }
            }
        }

        public string BancoNome
        {

            get { return _bancoNome; }
            set { 
                if (value == null) value = string.Empty;
                if (!_bancoNome.Equals(value))
                {
                    _bancoNome = value; 
                    PropertyHasChanged("BancoNome");
                }
            }
        }

        /// <summary>
        /// Branch, check digits, wallet and assignor code are all substring matches in GetFilter.
        /// </summary>
        public string Agencia
        {

            get { return _agencia; }
            set { 
                if (value == null) value = string.Empty;
                if (!_agencia.Equals(value))
                {
                    _agencia = value; 
                    PropertyHasChanged("Agencia");
                }
            }
        }

        public string AgenciaDV
        {

            get { return _agenciaDV; }
            set { 
                if (value == null) value = string.Empty;
                if (!_agenciaDV.Equals(value))
                {
                    _agenciaDV = value; 
                    PropertyHasChanged("AgenciaDV");
                }
            }
        }

        public string ContaNumero
        {

            get { return _contaNumero; }
            set { 
                if (value == null) value = string.Empty;
                if (!_contaNumero.Equals(value))
                {
                    _contaNumero = value; 
                    PropertyHasChanged("ContaNumero");
                }
            }
        }

        public string ContaDV
        {

            get { return _contaDV; }
            set { 
                if (value == null) value = string.Empty;
                if (!_contaDV.Equals(value))
                {
                    _contaDV = value; 
                    PropertyHasChanged("ContaDV");
                }
            }
        }

        public string Carteira
        {

            get { return _carteira; }
            set { 
                if (value == null) value = string.Empty;
                if (!_carteira.Equals(value))
                {
                    _carteira = value; 
                    PropertyHasChanged("Carteira");
                }
            }
        }

        public string CodigoCedente
        {

            get { return _codigoCedente; }
            set { 
                if (value == null) value = string.Empty;
                if (!_codigoCedente.Equals(value))
                {
                    _codigoCedente = value; 
                    PropertyHasChanged("CodigoCedente");
                }
            }
        }

        /// <summary>
        /// Both NossoNumero bounds are whole-pattern LIKE tests on their own columns, not a range
        /// comparison.
        /// </summary>
        public string InicioNossoNumero
        {

            get { return _inicioNossoNumero; }
            set { 
                if (value == null) value = string.Empty;
                if (!_inicioNossoNumero.Equals(value))
                {
                    _inicioNossoNumero = value; 
                    PropertyHasChanged("InicioNossoNumero");
                }
            }
        }

        public string FimNossoNumero
        {

            get { return _fimNossoNumero; }
            set { 
                if (value == null) value = string.Empty;
                if (!_fimNossoNumero.Equals(value))
                {
                    _fimNossoNumero = value; 
                    PropertyHasChanged("FimNossoNumero");
                }
            }
        }

        public string Especie
        {

            get { return _especie; }
            set { 
                if (value == null) value = string.Empty;
                if (!_especie.Equals(value))
                {
                    _especie = value; 
                    PropertyHasChanged("Especie");
                }
            }
        }

        public string Moeda
        {

            get { return _moeda; }
            set { 
                if (value == null) value = string.Empty;
                if (!_moeda.Equals(value))
                {
                    _moeda = value; 
                    PropertyHasChanged("Moeda");
                }
            }
        }

        public string DiasLimiteDesconto
        {

            get { return _diasLimiteDesconto; }
            set { 
                if (value == null) value = string.Empty;
                if (!_diasLimiteDesconto.Equals(value))
                {
                    _diasLimiteDesconto = value; 
                    PropertyHasChanged("DiasLimiteDesconto");
                }
            }
        }

        public string DiasVencimento
        {

            get { return _diasVencimento; }
            set { 
                if (value == null) value = string.Empty;
                if (!_diasVencimento.Equals(value))
                {
                    _diasVencimento = value; 
                    PropertyHasChanged("DiasVencimento");
                }
            }
        }

        public string DiasBaixaDevolucao
        {

            get { return _diasBaixaDevolucao; }
            set { 
                if (value == null) value = string.Empty;
                if (!_diasBaixaDevolucao.Equals(value))
                {
                    _diasBaixaDevolucao = value; 
                    PropertyHasChanged("DiasBaixaDevolucao");
                }
            }
        }

        public string DiasProtesto
        {

            get { return _diasProtesto; }
            set { 
                if (value == null) value = string.Empty;
                if (!_diasProtesto.Equals(value))
                {
                    _diasProtesto = value; 
                    PropertyHasChanged("DiasProtesto");
                }
            }
        }

        /// <summary>
        /// The percentages are compared as text patterns. A value typed with a different decimal
        /// form than the stored one will not match.
        /// </summary>
        public string PercentualDesconto
        {

            get { return _percentualDesconto; }
            set { 
                if (value == null) value = string.Empty;
                if (!_percentualDesconto.Equals(value))
                {
                    _percentualDesconto = value; 
                    PropertyHasChanged("PercentualDesconto");
                }
            }
        }

        public string PercentualMultaAtraso
        {

            get { return _percentualMultaAtraso; }
            set { 
                if (value == null) value = string.Empty;
                if (!_percentualMultaAtraso.Equals(value))
                {
                    _percentualMultaAtraso = value; 
                    PropertyHasChanged("PercentualMultaAtraso");
                }
            }
        }

        public string PercentualJurosDiaAtraso
        {

            get { return _percentualJurosDiaAtraso; }
            set { 
                if (value == null) value = string.Empty;
                if (!_percentualJurosDiaAtraso.Equals(value))
                {
                    _percentualJurosDiaAtraso = value; 
                    PropertyHasChanged("PercentualJurosDiaAtraso");
                }
            }
        }

        public string InstrucaoCobranca1
        {

            get { return _instrucaoCobranca1; }
            set { 
                if (value == null) value = string.Empty;
                if (!_instrucaoCobranca1.Equals(value))
                {
                    _instrucaoCobranca1 = value; 
                    PropertyHasChanged("InstrucaoCobranca1");
                }
            }
        }

        public string InstrucaoCobranca2
        {

            get { return _instrucaoCobranca2; }
            set { 
                if (value == null) value = string.Empty;
                if (!_instrucaoCobranca2.Equals(value))
                {
                    _instrucaoCobranca2 = value; 
                    PropertyHasChanged("InstrucaoCobranca2");
                }
            }
        }

        public string InstrucaoCobranca3
        {

            get { return _instrucaoCobranca3; }
            set { 
                if (value == null) value = string.Empty;
                if (!_instrucaoCobranca3.Equals(value))
                {
                    _instrucaoCobranca3 = value; 
                    PropertyHasChanged("InstrucaoCobranca3");
                }
            }
        }

        public string InstrucoesCaixa
        {

            get { return _instrucoesCaixa; }
            set { 
                if (value == null) value = string.Empty;
                if (!_instrucoesCaixa.Equals(value))
                {
                    _instrucoesCaixa = value; 
                    PropertyHasChanged("InstrucoesCaixa");
                }
            }
        }

        public string AgenciaEndereco
        {

            get { return _agenciaEndereco; }
            set { 
                if (value == null) value = string.Empty;
                if (!_agenciaEndereco.Equals(value))
                {
                    _agenciaEndereco = value; 
                    PropertyHasChanged("AgenciaEndereco");
                }
            }
        }

        public string AgenciaCEP
        {

            get { return _agenciaCEP; }
            set { 
                if (value == null) value = string.Empty;
                if (!_agenciaCEP.Equals(value))
                {
                    _agenciaCEP = value; 
                    PropertyHasChanged("AgenciaCEP");
                }
            }
        }

        public string AgenciaBairro
        {

            get { return _agenciaBairro; }
            set { 
                if (value == null) value = string.Empty;
                if (!_agenciaBairro.Equals(value))
                {
                    _agenciaBairro = value; 
                    PropertyHasChanged("AgenciaBairro");
                }
            }
        }

        public string AgenciaMunicipio
        {

            get { return _agenciaMunicipio; }
            set { 
                if (value == null) value = string.Empty;
                if (!_agenciaMunicipio.Equals(value))
                {
                    _agenciaMunicipio = value; 
                    PropertyHasChanged("AgenciaMunicipio");
                }
            }
        }

        public string AgenciaUF
        {

            get { return _agenciaUF; }
            set { 
                if (value == null) value = string.Empty;
                if (!_agenciaUF.Equals(value))
                {
                    _agenciaUF = value; 
                    PropertyHasChanged("AgenciaUF");
                }
            }
        }

        public string AgenciaGerente
        {

            get { return _agenciaGerente; }
            set { 
                if (value == null) value = string.Empty;
                if (!_agenciaGerente.Equals(value))
                {
                    _agenciaGerente = value; 
                    PropertyHasChanged("AgenciaGerente");
                }
            }
        }

        public string AgenciaTelefone
        {

            get { return _agenciaTelefone; }
            set { 
                if (value == null) value = string.Empty;
                if (!_agenciaTelefone.Equals(value))
                {
                    _agenciaTelefone = value; 
                    PropertyHasChanged("AgenciaTelefone");
                }
            }
        }

        public string AgenciaFax
        {

            get { return _agenciaFax; }
            set { 
                if (value == null) value = string.Empty;
                if (!_agenciaFax.Equals(value))
                {
                    _agenciaFax = value; 
                    PropertyHasChanged("AgenciaFax");
                }
            }
        }

        /// <summary>
        /// Branch observation is a whole-pattern match, unlike the other branch fields, which use
        /// contains matching.
        /// </summary>
        public string AgenciaObservacao
        {

            get { return _agenciaObservacao; }
            set { 
                if (value == null) value = string.Empty;
                if (!_agenciaObservacao.Equals(value))
                {
                    _agenciaObservacao = value; 
                    PropertyHasChanged("AgenciaObservacao");
                }
            }
        }

        public string ChequeEspecialLimite
        {

            get { return _chequeEspecialLimite; }
            set { 
                if (value == null) value = string.Empty;
                if (!_chequeEspecialLimite.Equals(value))
                {
                    _chequeEspecialLimite = value; 
                    PropertyHasChanged("ChequeEspecialLimite");
                }
            }
        }

        public string ChequeEspecialJuros
        {

            get { return _chequeEspecialJuros; }
            set { 
                if (value == null) value = string.Empty;
                if (!_chequeEspecialJuros.Equals(value))
                {
                    _chequeEspecialJuros = value; 
                    PropertyHasChanged("ChequeEspecialJuros");
                }
            }
        }

        public string DescontoLimite
        {

            get { return _descontoLimite; }
            set { 
                if (value == null) value = string.Empty;
                if (!_descontoLimite.Equals(value))
                {
                    _descontoLimite = value; 
                    PropertyHasChanged("DescontoLimite");
                }
            }
        }

        /// <summary>
        /// Ativo is matched exactly when set. It is not part of the generic OR group, so it only
        /// filters through this property.
        /// </summary>
        public string Ativo
        {
            get { return _ativo; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        /// <summary>
        /// Observacoes uses a whole-pattern LIKE, so free text matches only if it equals the stored
        /// value, unless it carries its own wildcards.
        /// </summary>
        public string Observacoes
        {

            get { return _observacoes; }
            set { 
                if (value == null) value = string.Empty;
                if (!_observacoes.Equals(value))
                {
                    _observacoes = value; 
                    PropertyHasChanged("Observacoes");
                }
            }
        }

        public string MensagemReciboSacado
        {

            get { return _mensagemReciboSacado; }
            set { 
                if (value == null) value = string.Empty;
                if (!_mensagemReciboSacado.Equals(value))
                {
                    _mensagemReciboSacado = value; 
                    PropertyHasChanged("MensagemReciboSacado");
                }
            }
        }

        public string PastaArquivoRemessa
        {

            get { return _pastaArquivoRemessa; }
            set { 
                if (value == null) value = string.Empty;
                if (!_pastaArquivoRemessa.Equals(value))
                {
                    _pastaArquivoRemessa = value; 
                    PropertyHasChanged("PastaArquivoRemessa");
                }
            }
        }

        public string PastaArquivoRetorno
        {

            get { return _pastaArquivoRetorno; }
            set { 
                if (value == null) value = string.Empty;
                if (!_pastaArquivoRetorno.Equals(value))
                {
                    _pastaArquivoRetorno = value; 
                    PropertyHasChanged("PastaArquivoRetorno");
                }
            }
        }

        public string Ordem
        {

            get { return _ordem; }
            set { 
                if (value == null) value = string.Empty;
                if (!_ordem.Equals(value))
                {
                    _ordem = value; 
                    PropertyHasChanged("Ordem");
                }
            }
        }

        /// <summary>
        /// Guid is a value type, so there is no null normalisation here; only the equality guard
        /// applies.
        /// </summary>
        public Guid ParentId
        {

            get { return _parentId; }
            set { 
                // Assigning Guid.Empty clears the ParentId criterion for the next GetFilter call.
                if (!_parentId.Equals(value))
                {
                    _parentId = value; 
                    PropertyHasChanged("ParentId");
                }
            }
        }

        public string Nivel
        {

            get { return _nivel; }
            set { 
                if (value == null) value = string.Empty;
                if (!_nivel.Equals(value))
                {
                    _nivel = value; 
                    PropertyHasChanged("Nivel");
                }
            }
        }

        public string Saldo
        {

            get { return _saldo; }
            set { 
                if (value == null) value = string.Empty;
                if (!_saldo.Equals(value))
                {
                    _saldo = value; 
                    PropertyHasChanged("Saldo");
                }
            }
        }

        public string Cnab
        {

            get { return _cnab; }
            set { 
                if (value == null) value = string.Empty;
                if (!_cnab.Equals(value))
                {
                    _cnab = value; 
                    PropertyHasChanged("Cnab");
                }
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy. Adding or removing ids changes the next filter
        /// but raises no PropertyHasChanged.
        /// </summary>
        public List<string> UnidadeOrganizacionalIdList
        {
            get { return _unidadeOrganizacionalIdList; }
        }

        public string CodigoConvenio
        {
            get { return _codigoConvenio; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_codigoConvenio.Equals(value))
                {
                    _codigoConvenio = value;
                    PropertyHasChanged("CodigoConvenio");
                }
            }
        }

        /// <summary>
        /// After GetFilter runs, this returns the parsed form of the text, because GetFilter
        /// overwrites the backing field directly without going through this setter.
        /// </summary>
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

        /// <summary>
        /// Matched as a whole pattern when set, and absent from the generic OR group.
        /// </summary>
        public string CopiarNrNfseParaNrDocumento
        {
            get { return _copiarNrNfseParaNrDocumento; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_copiarNrNfseParaNrDocumento.Equals(value))
                {
                    _copiarNrNfseParaNrDocumento = value;
                    PropertyHasChanged("CopiarNrNfseParaNrDocumento");
                }
            }
        }

        #endregion

        #region CTOR

        /// <summary>
        /// Private so that construction goes through the New factory.
        /// </summary>
        private ContaPesquisa()
        {
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Returns a search object with every criterion empty except ContaTipo, which starts at the
        /// Capital code.
        /// </summary>
        public static ContaPesquisa New()
        {
            return new ContaPesquisa();
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Builds the expression in a fixed order: date bounds, the per-field LIKE clauses, the IN
        /// list, CodigoConvenio, then the generic OR group. Each clause ends with " AND " (or " OR
        /// " inside the group), and the trailing joiner is cut off at the end. Most text values
        /// pass through FilterParser.Parse before being embedded in quotes. The method also
        /// overwrites _genericFilter and _filter.
        /// </summary>
        public string GetFilter()
        {
            var culture = new CultureInfo("en-US");

            var filterCriteria = new StringBuilder();

            // Empty text means no lower date bound at all.
            if (!string.IsNullOrEmpty(_aberturaDataDe))
            {
                DateTime dataTemp = DateTime.MinValue;
                // TryParse uses the current culture, and on failure it sets the out value to
                // MinValue. Ignoring the return value therefore works, because the MinValue check
                // below drops unparseable input.
                DateTime.TryParse(_aberturaDataDe, out dataTemp);

                if (dataTemp != DateTime.MinValue)
                {
                    // The "s" format writes the date as yyyy-MM-ddTHH:mm:ss regardless of culture,
                    // and >= keeps records opened exactly at the bound.
                    filterCriteria.Append(String.Format("AberturaData >= '{0}' AND ", (dataTemp).ToString("s")));
                }
            }
            // Upper bound: handled separately so either bound can be used alone.
            if (!string.IsNullOrEmpty(_aberturaDataAte))
            {
                DateTime dataTemp = DateTime.MinValue;
                // A day is added only after a successful parse, so a failed parse still leaves
                // MinValue and is skipped below. A date entered without a time parses as midnight;
                // the next midnight then becomes an exclusive limit, so records from late in the
                // entered day still pass the < test.
                if (DateTime.TryParse(_aberturaDataAte, out dataTemp))
                    dataTemp = dataTemp.AddDays(1);

                if (dataTemp != DateTime.MinValue)
                {
                    // Strict < pairs with the added day to include the whole entered day and
                    // nothing after it.
                    filterCriteria.Append(String.Format("AberturaData < '{0}' AND ", (dataTemp).ToString("s")));
                }
            }
            // Skipped only for the ND code. Any other value, including the default Capital code or
            // an empty string, produces a ContaTipo clause.
            if (!_contaTipo.Equals(ContaTipoListValue.GetCodigo(ContaTipoEnum.ND)))
            {
                // ContaTipo is matched without % here, but the generic group below tests it with
                // %…%.
                filterCriteria.Append(String.Format("ContaTipo LIKE '{0}' AND ", FilterParser.Parse(_contaTipo)));
            }
            if (!String.IsNullOrEmpty(_contaNome))
            {
                // Surrounding % makes this a contains match. For example, a name criterion of
                // "loja" yields ContaNome LIKE '%loja%', before FilterParser.Parse is applied.
                filterCriteria.Append(String.Format("ContaNome LIKE '%{0}%' AND ", FilterParser.Parse(_contaNome)));
            }
            if (!String.IsNullOrEmpty(_bancoCodigo))
            {
                // No % here, so the bank code must match the whole stored value unless the entered
                // text itself contains wildcards.
                filterCriteria.Append(String.Format("BancoCodigo LIKE '{0}' AND ", FilterParser.Parse(_bancoCodigo)));
            }
            if (!String.IsNullOrEmpty(_bancoNome))
            {
                filterCriteria.Append(String.Format("BancoNome LIKE '%{0}%' AND ", FilterParser.Parse(_bancoNome)));
            }
            if (!String.IsNullOrEmpty(_agencia))
            {
                filterCriteria.Append(String.Format("Agencia LIKE '%{0}%' AND ", FilterParser.Parse(_agencia)));
            }
            if (!String.IsNullOrEmpty(_agenciaDV))
            {
                filterCriteria.Append(String.Format("AgenciaDV LIKE '%{0}%' AND ", FilterParser.Parse(_agenciaDV)));
            }
            if (!String.IsNullOrEmpty(_contaNumero))
            {
                filterCriteria.Append(String.Format("ContaNumero LIKE '%{0}%' AND ", FilterParser.Parse(_contaNumero)));
            }
            if (!String.IsNullOrEmpty(_contaDV))
            {
                filterCriteria.Append(String.Format("ContaDV LIKE '%{0}%' AND ", FilterParser.Parse(_contaDV)));
            }
            if (!String.IsNullOrEmpty(_carteira))
            {
                filterCriteria.Append(String.Format("Carteira LIKE '%{0}%' AND ", FilterParser.Parse(_carteira)));
            }
            if (!String.IsNullOrEmpty(_codigoCedente))
            {
                filterCriteria.Append(String.Format("CodigoCedente LIKE '%{0}%' AND ", FilterParser.Parse(_codigoCedente)));
            }
            if (!String.IsNullOrEmpty(_inicioNossoNumero))
            {
                // The NossoNumero start and end are each matched as whole patterns on their own
                // columns.
                filterCriteria.Append(String.Format("InicioNossoNumero LIKE '{0}' AND ", FilterParser.Parse(_inicioNossoNumero)));
            }
            if (!String.IsNullOrEmpty(_fimNossoNumero))
            {
                filterCriteria.Append(String.Format("FimNossoNumero LIKE '{0}' AND ", FilterParser.Parse(_fimNossoNumero)));
            }
            if (!String.IsNullOrEmpty(_especie))
            {
                filterCriteria.Append(String.Format("Especie LIKE '%{0}%' AND ", FilterParser.Parse(_especie)));
            }
            if (!String.IsNullOrEmpty(_moeda))
            {
                filterCriteria.Append(String.Format("Moeda LIKE '%{0}%' AND ", FilterParser.Parse(_moeda)));
            }
            if (!String.IsNullOrEmpty(_diasLimiteDesconto))
            {
                // The day-count fields use whole-pattern LIKE on the text as entered.
                filterCriteria.Append(String.Format("DiasLimiteDesconto LIKE '{0}' AND ", FilterParser.Parse(_diasLimiteDesconto)));
            }
            if (!String.IsNullOrEmpty(_diasVencimento))
            {
                filterCriteria.Append(String.Format("DiasVencimento LIKE '{0}' AND ", FilterParser.Parse(_diasVencimento)));
            }
            if (!String.IsNullOrEmpty(_diasBaixaDevolucao))
            {
                filterCriteria.Append(String.Format("DiasBaixaDevolucao LIKE '{0}' AND ", FilterParser.Parse(_diasBaixaDevolucao)));
            }
            if (!String.IsNullOrEmpty(_diasProtesto))
            {
                filterCriteria.Append(String.Format("DiasProtesto LIKE '{0}' AND ", FilterParser.Parse(_diasProtesto)));
            }
            if (!String.IsNullOrEmpty(_percentualDesconto))
            {
                filterCriteria.Append(String.Format("PercentualDesconto LIKE '{0}' AND ", FilterParser.Parse(_percentualDesconto)));
            }
            if (!String.IsNullOrEmpty(_percentualMultaAtraso))
            {
                filterCriteria.Append(String.Format("PercentualMultaAtraso LIKE '{0}' AND ", FilterParser.Parse(_percentualMultaAtraso)));
            }
            if (!String.IsNullOrEmpty(_percentualJurosDiaAtraso))
            {
                filterCriteria.Append(String.Format("PercentualJurosDiaAtraso LIKE '{0}' AND ", FilterParser.Parse(_percentualJurosDiaAtraso)));
            }
            if (!String.IsNullOrEmpty(_instrucaoCobranca1))
            {
                filterCriteria.Append(String.Format("InstrucaoCobranca1 LIKE '%{0}%' AND ", FilterParser.Parse(_instrucaoCobranca1)));
            }
            if (!String.IsNullOrEmpty(_instrucaoCobranca2))
            {
                filterCriteria.Append(String.Format("InstrucaoCobranca2 LIKE '%{0}%' AND ", FilterParser.Parse(_instrucaoCobranca2)));
            }
            if (!String.IsNullOrEmpty(_instrucaoCobranca3))
            {
                filterCriteria.Append(String.Format("InstrucaoCobranca3 LIKE '%{0}%' AND ", FilterParser.Parse(_instrucaoCobranca3)));
            }
            if (!String.IsNullOrEmpty(_instrucoesCaixa))
            {
                filterCriteria.Append(String.Format("InstrucoesCaixa LIKE '%{0}%' AND ", FilterParser.Parse(_instrucoesCaixa)));
            }
            if (!String.IsNullOrEmpty(_agenciaEndereco))
            {
                filterCriteria.Append(String.Format("AgenciaEndereco LIKE '%{0}%' AND ", FilterParser.Parse(_agenciaEndereco)));
            }
            if (!String.IsNullOrEmpty(_agenciaCEP))
            {
                filterCriteria.Append(String.Format("AgenciaCEP LIKE '%{0}%' AND ", FilterParser.Parse(_agenciaCEP)));
            }
            if (!String.IsNullOrEmpty(_agenciaBairro))
            {
                filterCriteria.Append(String.Format("AgenciaBairro LIKE '%{0}%' AND ", FilterParser.Parse(_agenciaBairro)));
            }
            if (!String.IsNullOrEmpty(_agenciaMunicipio))
            {
                filterCriteria.Append(String.Format("AgenciaMunicipio LIKE '%{0}%' AND ", FilterParser.Parse(_agenciaMunicipio)));
            }
            if (!String.IsNullOrEmpty(_agenciaUF))
            {
                filterCriteria.Append(String.Format("AgenciaUF LIKE '%{0}%' AND ", FilterParser.Parse(_agenciaUF)));
            }
            if (!String.IsNullOrEmpty(_agenciaGerente))
            {
                filterCriteria.Append(String.Format("AgenciaGerente LIKE '%{0}%' AND ", FilterParser.Parse(_agenciaGerente)));
            }
            if (!String.IsNullOrEmpty(_agenciaTelefone))
            {
                filterCriteria.Append(String.Format("AgenciaTelefone LIKE '%{0}%' AND ", FilterParser.Parse(_agenciaTelefone)));
            }
            if (!String.IsNullOrEmpty(_agenciaFax))
            {
                filterCriteria.Append(String.Format("AgenciaFax LIKE '%{0}%' AND ", FilterParser.Parse(_agenciaFax)));
            }
            if (!String.IsNullOrEmpty(_agenciaObservacao))
            {
                // Whole-pattern match, unlike the contains matches used for the other branch
                // fields just above.
                filterCriteria.Append(String.Format("AgenciaObservacao LIKE '{0}' AND ", FilterParser.Parse(_agenciaObservacao)));
            }
            if (!String.IsNullOrEmpty(_chequeEspecialLimite))
            {
                filterCriteria.Append(String.Format("ChequeEspecialLimite LIKE '{0}' AND ", FilterParser.Parse(_chequeEspecialLimite)));
            }
            if (!String.IsNullOrEmpty(_chequeEspecialJuros))
            {
                filterCriteria.Append(String.Format("ChequeEspecialJuros LIKE '{0}' AND ", FilterParser.Parse(_chequeEspecialJuros)));
            }
            if (!String.IsNullOrEmpty(_descontoLimite))
            {
                filterCriteria.Append(String.Format("DescontoLimite LIKE '{0}' AND ", FilterParser.Parse(_descontoLimite)));
            }
            if (!String.IsNullOrEmpty(_ativo))
            {
                // Ativo is compared as a whole pattern with the text exactly as set.
                filterCriteria.Append(String.Format("Ativo LIKE '{0}' AND ", FilterParser.Parse(_ativo)));
            }
            if (!String.IsNullOrEmpty(_observacoes))
            {
                filterCriteria.Append(String.Format("Observacoes LIKE '{0}' AND ", FilterParser.Parse(_observacoes)));
            }
            if (!String.IsNullOrEmpty(_mensagemReciboSacado))
            {
                filterCriteria.Append(String.Format("MensagemReciboSacado LIKE '%{0}%' AND ", FilterParser.Parse(_mensagemReciboSacado)));
            }
            if (!String.IsNullOrEmpty(_pastaArquivoRemessa))
            {
                filterCriteria.Append(String.Format("PastaArquivoRemessa LIKE '%{0}%' AND ", FilterParser.Parse(_pastaArquivoRemessa)));
            }
            if (!String.IsNullOrEmpty(_pastaArquivoRetorno))
            {
                filterCriteria.Append(String.Format("PastaArquivoRetorno LIKE '%{0}%' AND ", FilterParser.Parse(_pastaArquivoRetorno)));
            }
            if (!String.IsNullOrEmpty(_ordem))
            {
                filterCriteria.Append(String.Format("Ordem LIKE '{0}' AND ", FilterParser.Parse(_ordem)));
            }
            // Guid.Empty disables the parent criterion.
            if (_parentId != Guid.Empty)
            {
                // The Guid is formatted by String.Format in its standard hyphenated form and is
                // not passed through FilterParser.
                filterCriteria.Append(String.Format("ParentId LIKE '{0}' AND ", _parentId));
            }
            if (!String.IsNullOrEmpty(_nivel))
            {
                filterCriteria.Append(String.Format("Nivel LIKE '{0}' AND ", FilterParser.Parse(_nivel)));
            }
            if (!String.IsNullOrEmpty(_saldo))
            {
                filterCriteria.Append(String.Format("Saldo LIKE '{0}' AND ", FilterParser.Parse(_saldo)));
            }
            if (!String.IsNullOrEmpty(_cnab))
            {
                filterCriteria.Append(String.Format("Cnab LIKE '{0}' AND ", FilterParser.Parse(_cnab)));
            }
            if (!String.IsNullOrEmpty(_copiarNrNfseParaNrDocumento))
            {
                filterCriteria.Append(String.Format("CopiarNrNfseParaNrDocumento LIKE '{0}' AND ", FilterParser.Parse(_copiarNrNfseParaNrDocumento)));
            }

            //Lista de codigos
            if (_unidadeOrganizacionalIdList.Count > 0)
            {
                // Built only when the list has entries, so the Remove below always has a trailing
                // comma to drop.
                string unidadeOrganizacionalIdLista = string.Empty;
                foreach (string unidadeOrganizacionalId in _unidadeOrganizacionalIdList)
                {
                    // Each id is quoted with its own single quotes doubled, and null entries
                    // become ''. For example, ids a and b'c give 'a','b''c', before the last comma
                    // is removed.
                    unidadeOrganizacionalIdLista += string.Format("'{0}',", (unidadeOrganizacionalId ?? string.Empty).Replace("'", "''"));
                }
                // Drops the single trailing comma left by the loop.
                unidadeOrganizacionalIdLista = unidadeOrganizacionalIdLista.Remove(unidadeOrganizacionalIdLista.Length - 1, 1);
                // Uses an IN list instead of LIKE, so ids match exactly.
                filterCriteria.Append(String.Format("UnidadeOrganizacionalId IN ({0}) AND ", unidadeOrganizacionalIdLista));
            }
            // This contains match comes after the IN list, so it stays inside the AND chain ahead
            // of the generic group.
            if (!String.IsNullOrEmpty(_codigoConvenio))
            {
                filterCriteria.Append(String.Format("CodigoConvenio LIKE '%{0}%' AND ", FilterParser.Parse(_codigoConvenio)));
            }

            //Filtro Genérico
            if (_genericFilter != string.Empty)
            {
                // The parsed text replaces the field itself. Calling GetFilter again runs Parse on
                // an already parsed value.
                _genericFilter = FilterParser.Parse(_genericFilter);
                // The parentheses keep the OR alternatives together, so the group is AND'ed as a
                // single condition with the earlier clauses.
                filterCriteria.Append("(");
                // Here ContaTipo is a contains match, while the dedicated ContaTipo criterion
                // above is a whole-pattern match.
                filterCriteria.Append(String.Format("ContaTipo LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("ContaNome LIKE '%{0}%' OR ", _genericFilter));
                // Columns tested without % only match when the generic text equals their whole
                // value.
                filterCriteria.Append(String.Format("BancoCodigo LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("BancoNome LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("Agencia LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("AgenciaDV LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("ContaNumero LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("ContaDV LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("Carteira LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("CodigoCedente LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("InicioNossoNumero LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("FimNossoNumero LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("Especie LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("Moeda LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("DiasLimiteDesconto LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("DiasVencimento LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("DiasBaixaDevolucao LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("DiasProtesto LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("PercentualDesconto LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("PercentualMultaAtraso LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("PercentualJurosDiaAtraso LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("InstrucaoCobranca1 LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("InstrucaoCobranca2 LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("InstrucaoCobranca3 LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("InstrucoesCaixa LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("AgenciaEndereco LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("AgenciaCEP LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("AgenciaBairro LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("AgenciaMunicipio LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("AgenciaUF LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("AgenciaGerente LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("AgenciaTelefone LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("AgenciaFax LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("AgenciaObservacao LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("ChequeEspecialLimite LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("ChequeEspecialJuros LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("DescontoLimite LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("Observacoes LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("MensagemReciboSacado LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("PastaArquivoRemessa LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("PastaArquivoRetorno LIKE '%{0}%' OR ", _genericFilter));
                filterCriteria.Append(String.Format("Ordem LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("Nivel LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("Saldo LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("Cnab LIKE '{0}' OR ", _genericFilter));
                // UnidadeOrganizacionalId is searched by pattern here, whereas the id list above
                // uses an exact IN test.
                filterCriteria.Append(String.Format("UnidadeOrganizacionalId LIKE '{0}' OR ", _genericFilter));
                filterCriteria.Append(String.Format("CodigoConvenio LIKE '%{0}%' OR ", _genericFilter));
                // Every OR line ends with " OR ", so the group always closes as " OR )". The
                // trimming step below repairs this.
                filterCriteria.Append(")");
            }

            // With no criteria at all, this is empty and both trimming checks are skipped.
            string retorno = filterCriteria.ToString();

            // Without a generic group, the text ends in " AND ". For example, "A AND B AND "
            // becomes "A AND B". The non-empty check comes first, and every clause is longer than
            // five characters, so Substring never runs on a short string.
            if (retorno != string.Empty && retorno.Substring(retorno.Length - 5, 5) == " AND ")
            {
                // Removes exactly the five characters of the trailing joiner.
                retorno = retorno.Remove(retorno.Length - 5, 5);
            }
            // With a generic group, the text ends in " OR )", so the AND check above did not
            // match. The " AND " before "(" is left in place as the joiner between the plain
            // clauses and the group.
            if (retorno != string.Empty && retorno.Substring(retorno.Length - 5, 5) == " OR )")
            {
                // Removes only four of the last five characters, so " OR " goes and the closing
                // parenthesis stays. For example, "… LIKE '%x%' OR )" becomes "… LIKE '%x%')".
                retorno = retorno.Remove(retorno.Length - 5, 4);
            }
            // Cached so the Filter property returns this same expression until GetFilter runs
            // again.
            _filter = retorno;
            return _filter;
        }

        #endregion
    }
}
