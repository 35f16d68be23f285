/*
 * Holds the criteria for a contract search as a CSLA business object and turns them into a single
 * filter expression string. Every string property setter stores null as an empty string. Each
 * setter returns early when the value is unchanged and otherwise reports the change through
 * PropertyHasChanged. Callers create an instance with New, set only the criteria they want, then
 * call GetFilter, which reads the backing fields, writes one clause per criterion that is set and
 * caches the joined text in Filter. Filter stays empty until GetFilter runs, and later property
 * changes do not refresh it.
 */
using System;
using System.ComponentModel;

namespace FinanceiroLibrary.Contratos
{
    /// <summary>
    /// The fields are all strings, Guids or an int, so the whole criteria set serializes as plain
    /// values with the object.
    /// </summary>
    [Serializable]
    public class ContratoPesquisa : Csla.Core.BusinessBase, OtimizaCsla.ISearchBase
    {
        /// <summary>
        /// Holds the text from the last GetFilter call. It has no setter and nothing else in the
        /// class assigns it, so it stays empty until GetFilter has run at least once.
        /// </summary>
        private string _filter = String.Empty;
        public string Filter { get { return _filter; } }

        /// <summary>
        /// Guid.Empty means no Id criterion; GetFilter writes an Id clause only for any other
        /// value.
        /// </summary>
        private Guid _id = Guid.Empty;
        /// <summary>
        /// DataObjectField(true, false) marks Id as the primary key and as not database-generated
        /// for data-binding tools that read System.ComponentModel metadata.
        /// </summary>
        [DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
            // Guid is a value type, so Equals compares the value itself and no null handling is
            // needed; assigning the current Id again raises no change notification.
            set { if (!_id.Equals(value)) {_id = value; PropertyHasChanged("Id"); }}
        }

        private string _numero = String.Empty;
        public string Numero
        {
            get { return _numero; }
            // Every string setter in this class first maps null to an empty string, so no backing
            // field is ever null and GetFilter's String.IsNullOrEmpty and String.Empty tests see a
            // uniform value. The notification fires only on a real change, so assigning the same
            // text twice leaves the object's change state as it was.
            set { if (value == null) value = String.Empty; if (!_numero.Equals(value)) { _numero = value; PropertyHasChanged("Numero"); } }
        }

        private string _resumo = String.Empty;
        public string Resumo
        {
            get { return _resumo; }
            set { if (value == null) value = String.Empty; if (!_resumo.Equals(value)) { _resumo = value; PropertyHasChanged("Resumo"); } }
        }

        private string _descricao = String.Empty;
        public string Descricao
        {
            get { return _descricao; }
            set { if (value == null) value = String.Empty; if (!_descricao.Equals(value)) { _descricao = value; PropertyHasChanged("Descricao"); } }
        }

        /// <summary>
        /// The default 0 stands for no contact criterion; GetFilter ignores zero and negative
        /// values.
        /// </summary>
        private int _contatoId;
        public int ContatoId
        {
            get { return _contatoId; }
            set { if (!_contatoId.Equals(value)) { _contatoId = value; PropertyHasChanged("ContatoId"); } }
        }

        private string _tipoApuracao = String.Empty;
        public string TipoApuracao
        {
            get { return _tipoApuracao; }
            set { if (value == null) value = String.Empty; if (!_tipoApuracao.Equals(value)) { _tipoApuracao = value; PropertyHasChanged("TipoApuracao"); } }
        }

        /// <summary>
        /// PrazoPagamento is one of the criteria GetFilter matches against the whole column text,
        /// with no % wildcards around it.
        /// </summary>
        private string _prazoPagamento = String.Empty;
        public string PrazoPagamento
        {
            get { return _prazoPagamento; }
            set { if (value == null) value = String.Empty; if (!_prazoPagamento.Equals(value)) { _prazoPagamento = value; PropertyHasChanged("PrazoPagamento"); } }
        }

        private string _faturamentoDatasPreferenciais = String.Empty;
        public string FaturamentoDatasPreferenciais
        {
            get { return _faturamentoDatasPreferenciais; }
            set { if (value == null) value = String.Empty; if (!_faturamentoDatasPreferenciais.Equals(value)) { _faturamentoDatasPreferenciais = value; PropertyHasChanged("FaturamentoDatasPreferenciais"); } }
        }

        /// <summary>
        /// The amount is kept as text, so GetFilter compares it as a string through LIKE and never
        /// as a number; it uses no wildcards, so it must match the whole column text.
        /// </summary>
        private string _valor = String.Empty;
        public string Valor
        {
            get { return _valor; }
            set { if (value == null) value = String.Empty; if (!_valor.Equals(value)) { _valor = value; PropertyHasChanged("Valor"); } }
        }

        /// <summary>
        /// Unlike Id, this Guid is compared with = in GetFilter; Guid.Empty again means no
        /// criterion.
        /// </summary>
        private Guid _centroCustoId = Guid.Empty;
        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
            set { if (!_centroCustoId.Equals(value)) {_centroCustoId = value; PropertyHasChanged("CentroCustoId"); }}
        }

        private string _centroCustoNome = String.Empty;
        public string CentroCustoNome
        {
            get { return _centroCustoNome; }
            set { if (value == null) value = String.Empty; if (!_centroCustoNome.Equals(value)) { _centroCustoNome = value; PropertyHasChanged("CentroCustoNome"); } }
        }

        private string _codigoNaturezaOperacao = String.Empty;
        public string CodigoNaturezaOperacao
        {
            get { return _codigoNaturezaOperacao; }
            set { if (value == null) value = String.Empty; if (!_codigoNaturezaOperacao.Equals(value)) { _codigoNaturezaOperacao = value; PropertyHasChanged("CodigoNaturezaOperacao"); } }
        }

        /// <summary>
        /// Matched whole, without wildcards, like the other code-style criteria in GetFilter.
        /// </summary>
        private string _municipioCodigoIBGE = String.Empty;
        public string MunicipioCodigoIBGE
        {
            get { return _municipioCodigoIBGE; }
            set { if (value == null) value = String.Empty; if (!_municipioCodigoIBGE.Equals(value)) { _municipioCodigoIBGE = value; PropertyHasChanged("MunicipioCodigoIBGE"); } }
        }

        /// <summary>
        /// Searched as a contains match in GetFilter, so part of a municipality name is enough.
        /// </summary>
        private string _municipioServico = String.Empty;
        public string MunicipioServico
        {
            get { return _municipioServico; }
            set { if (value == null) value = String.Empty; if (!_municipioServico.Equals(value)) { _municipioServico = value; PropertyHasChanged("MunicipioServico"); } }
        }

        private string _ufServico = String.Empty;
        public string UfServico
        {
            get { return _ufServico; }
            set { if (value == null) value = String.Empty; if (!_ufServico.Equals(value)) { _ufServico = value; PropertyHasChanged("UfServico"); } }
        }

        /// <summary>
        /// Flag-style value matched whole in GetFilter; an empty string means the flag is not
        /// filtered at all, not that it must be empty.
        /// </summary>
        private string _tomadorRetemISS = String.Empty;
        public string TomadorRetemISS
        {
            get { return _tomadorRetemISS; }
            set { if (value == null) value = String.Empty; if (!_tomadorRetemISS.Equals(value)) { _tomadorRetemISS = value; PropertyHasChanged("TomadorRetemISS"); } }
        }

        private string _aliquotaISSRetencao = String.Empty;
        public string AliquotaISSRetencao
        {
            get { return _aliquotaISSRetencao; }
            set { if (value == null) value = String.Empty; if (!_aliquotaISSRetencao.Equals(value)) { _aliquotaISSRetencao = value; PropertyHasChanged("AliquotaISSRetencao"); } }
        }

        private string _ativo = String.Empty;
        public string Ativo
        {
            get { return _ativo; }
            set { if (value == null) value = String.Empty; if (!_ativo.Equals(value)) { _ativo = value; PropertyHasChanged("Ativo"); } }
        }

        private string _emitirNotaFiscal = String.Empty;
        public string EmitirNotaFiscal
        {
            get { return _emitirNotaFiscal; }
            set { if (value == null) value = String.Empty; if (!_emitirNotaFiscal.Equals(value)) { _emitirNotaFiscal = value; PropertyHasChanged("EmitirNotaFiscal"); } }
        }

        private string _emitirRecibo = String.Empty;
        public string EmitirRecibo
        {
            get { return _emitirRecibo; }
            set { if (value == null) value = String.Empty; if (!_emitirRecibo.Equals(value)) { _emitirRecibo = value; PropertyHasChanged("EmitirRecibo"); } }
        }

        private string _emitirBoleto = String.Empty;
        public string EmitirBoleto
        {
            get { return _emitirBoleto; }
            set { if (value == null) value = String.Empty; if (!_emitirBoleto.Equals(value)) { _emitirBoleto = value; PropertyHasChanged("EmitirBoleto"); } }
        }

        private string _observacaoBoleto = String.Empty;
        public string ObservacaoBoleto
        {
            get { return _observacaoBoleto; }
            set { if (value == null) value = String.Empty; if (!_observacaoBoleto.Equals(value)) { _observacaoBoleto = value; PropertyHasChanged("ObservacaoBoleto"); } }
        }

        private string _observacoes = String.Empty;
        public string Observacoes
        {
            get { return _observacoes; }
            set { if (value == null) value = String.Empty; if (!_observacoes.Equals(value)) { _observacoes = value; PropertyHasChanged("Observacoes"); } }
        }

        /// <summary>
        /// The CPF/CNPJ criterion is normalised on the way in, so the stored text is always the
        /// formatted form.
        /// </summary>
        private string _contatoCpfCnpj = String.Empty;
        public string ContatoCpfCnpj
        {
            get { return _contatoCpfCnpj; }
            set { if (value == null) value = String.Empty;
                  // Formatting happens before the change check, so the comparison and the stored
                  // field both use the formatted text. Two inputs that format to the same string
                  // count as no change and raise no notification. GetFilter later searches with
                  // this formatted text.
                  value = UtilLibrary.FormatHelpers.FormatarCpfCnpj(value); 
                  if (!_contatoCpfCnpj.Equals(value)) { _contatoCpfCnpj = value; PropertyHasChanged("ContatoCpfCnpj"); } }
        }

        private string _contatoNomeRazaoSocial = String.Empty;
        public string ContatoNomeRazaoSocial
        {
            get { return _contatoNomeRazaoSocial; }
            set { if (value == null) value = String.Empty; if (!_contatoNomeRazaoSocial.Equals(value)) { _contatoNomeRazaoSocial = value; PropertyHasChanged("ContatoNomeRazaoSocial"); } }
        }

        private string _contatoMunicipio = String.Empty;
        public string ContatoMunicipio
        {
            get { return _contatoMunicipio; }
            set { if (value == null) value = String.Empty; if (!_contatoMunicipio.Equals(value)) { _contatoMunicipio = value; PropertyHasChanged("ContatoMunicipio"); } }
        }

        private string _contatoUF = String.Empty;
        public string ContatoUF
        {
            get { return _contatoUF; }
            set { if (value == null) value = String.Empty; if (!_contatoUF.Equals(value)) { _contatoUF = value; PropertyHasChanged("ContatoUF"); } }
        }

        private string _contatoNomeFantasia = String.Empty;
        public string ContatoNomeFantasia
        {
            get { return _contatoNomeFantasia; }
            set { if (value == null) value = String.Empty; if (!_contatoNomeFantasia.Equals(value)) { _contatoNomeFantasia = value; PropertyHasChanged("ContatoNomeFantasia"); } }
        }

        private string _contatoNome = String.Empty;
        public string ContatoNome
        {
            get { return _contatoNome; }
            set { if (value == null) value = String.Empty; if (!_contatoNome.Equals(value)) { _contatoNome = value; PropertyHasChanged("ContatoNome"); } }
        }

        private string _cargoContato = String.Empty;
        public string CargoContato
        {
            get { return _cargoContato; }
            set { if (value == null) value = String.Empty; if (!_cargoContato.Equals(value)) { _cargoContato = value; PropertyHasChanged("CargoContato"); } }
        }

        /// <summary>
        /// Area code and number are separate criteria, each searched on its own as a contains
        /// match; setting both requires both columns to match.
        /// </summary>
        private string _telefone1DDD = String.Empty;
        public string Telefone1DDD
        {
            get { return _telefone1DDD; }
            set { if (value == null) value = String.Empty; if (!_telefone1DDD.Equals(value)) { _telefone1DDD = value; PropertyHasChanged("Telefone1DDD"); } }
        }

        private string _telefone1 = String.Empty;
        public string Telefone1
        {
            get { return _telefone1; }
            set { if (value == null) value = String.Empty; if (!_telefone1.Equals(value)) { _telefone1 = value; PropertyHasChanged("Telefone1"); } }
        }

        private string _telefone2DDD = String.Empty;
        public string Telefone2DDD
        {
            get { return _telefone2DDD; }
            set { if (value == null) value = String.Empty; if (!_telefone2DDD.Equals(value)) { _telefone2DDD = value; PropertyHasChanged("Telefone2DDD"); } }
        }

        private string _telefone2 = String.Empty;
        public string Telefone2
        {
            get { return _telefone2; }
            set { if (value == null) value = String.Empty; if (!_telefone2.Equals(value)) { _telefone2 = value; PropertyHasChanged("Telefone2"); } }
        }

        private string _telefone3DDD = String.Empty;
        public string Telefone3DDD
        {
            get { return _telefone3DDD; }
            set { if (value == null) value = String.Empty; if (!_telefone3DDD.Equals(value)) { _telefone3DDD = value; PropertyHasChanged("Telefone3DDD"); } }
        }

        private string _telefone3 = String.Empty;
        public string Telefone3
        {
            get { return _telefone3; }
            set { if (value == null) value = String.Empty; if (!_telefone3.Equals(value)) { _telefone3 = value; PropertyHasChanged("Telefone3"); } }
        }

        private string _radio = String.Empty;
        public string Radio
        {
            get { return _radio; }
            set { if (value == null) value = String.Empty; if (!_radio.Equals(value)) { _radio = value; PropertyHasChanged("Radio"); } }
        }

        private string _email = String.Empty;
        public string Email
        {
            get { return _email; }
            set { if (value == null) value = String.Empty; if (!_email.Equals(value)) { _email = value; PropertyHasChanged("Email"); } }
        }

        private string _contatoCobranca = String.Empty;
        public string ContatoCobranca
        {
            get { return _contatoCobranca; }
            set { if (value == null) value = String.Empty; if (!_contatoCobranca.Equals(value)) { _contatoCobranca = value; PropertyHasChanged("ContatoCobranca"); } }
        }

        private string _cargoContatoCobranca = String.Empty;
        public string CargoContatoCobranca
        {
            get { return _cargoContatoCobranca; }
            set { if (value == null) value = String.Empty; if (!_cargoContatoCobranca.Equals(value)) { _cargoContatoCobranca = value; PropertyHasChanged("CargoContatoCobranca"); } }
        }

        private string _telefone1CobrancaDDD = String.Empty;
        public string Telefone1CobrancaDDD
        {
            get { return _telefone1CobrancaDDD; }
            set { if (value == null) value = String.Empty; if (!_telefone1CobrancaDDD.Equals(value)) { _telefone1CobrancaDDD = value; PropertyHasChanged("Telefone1CobrancaDDD"); } }
        }

        private string _telefone1CobrancaTipo = String.Empty;
        public string Telefone1CobrancaTipo
        {
            get { return _telefone1CobrancaTipo; }
            set { if (value == null) value = String.Empty; if (!_telefone1CobrancaTipo.Equals(value)) { _telefone1CobrancaTipo = value; PropertyHasChanged("Telefone1CobrancaTipo"); } }
        }

        private string _telefone1Cobranca = String.Empty;
        public string Telefone1Cobranca
        {
            get { return _telefone1Cobranca; }
            set { if (value == null) value = String.Empty; if (!_telefone1Cobranca.Equals(value)) { _telefone1Cobranca = value; PropertyHasChanged("Telefone1Cobranca"); } }
        }

        private string _telefone2CobrancaTipo = String.Empty;
        public string Telefone2CobrancaTipo
        {
            get { return _telefone2CobrancaTipo; }
            set { if (value == null) value = String.Empty; if (!_telefone2CobrancaTipo.Equals(value)) { _telefone2CobrancaTipo = value; PropertyHasChanged("Telefone2CobrancaTipo"); } }
        }

        private string _telefone2CobrancaDDD = String.Empty;
        public string Telefone2CobrancaDDD
        {
            get { return _telefone2CobrancaDDD; }
            set { if (value == null) value = String.Empty; if (!_telefone2CobrancaDDD.Equals(value)) { _telefone2CobrancaDDD = value; PropertyHasChanged("Telefone2CobrancaDDD"); } }
        }

        private string _telefone2Cobranca = String.Empty;
        public string Telefone2Cobranca
        {
            get { return _telefone2Cobranca; }
            set { if (value == null) value = String.Empty; if (!_telefone2Cobranca.Equals(value)) { _telefone2Cobranca = value; PropertyHasChanged("Telefone2Cobranca"); } }
        }

        private string _telefone3CobrancaTipo = String.Empty;
        public string Telefone3CobrancaTipo
        {
            get { return _telefone3CobrancaTipo; }
            set { if (value == null) value = String.Empty; if (!_telefone3CobrancaTipo.Equals(value)) { _telefone3CobrancaTipo = value; PropertyHasChanged("Telefone3CobrancaTipo"); } }
        }

        private string _telefone3CobrancaDDD = String.Empty;
        public string Telefone3CobrancaDDD
        {
            get { return _telefone3CobrancaDDD; }
            set { if (value == null) value = String.Empty; if (!_telefone3CobrancaDDD.Equals(value)) { _telefone3CobrancaDDD = value; PropertyHasChanged("Telefone3CobrancaDDD"); } }
        }

        private string _telefone3Cobranca = String.Empty;
        public string Telefone3Cobranca
        {
            get { return _telefone3Cobranca; }
            set { if (value == null) value = String.Empty; if (!_telefone3Cobranca.Equals(value)) { _telefone3Cobranca = value; PropertyHasChanged("Telefone3Cobranca"); } }
        }

        private string _telefone1Tipo = String.Empty;
        public string Telefone1Tipo
        {
            get { return _telefone1Tipo; }
            set { if (value == null) value = String.Empty; if (!_telefone1Tipo.Equals(value)) { _telefone1Tipo = value; PropertyHasChanged("Telefone1Tipo"); } }
        }

        private string _telefone2Tipo = String.Empty;
        public string Telefone2Tipo
        {
            get { return _telefone2Tipo; }
            set { if (value == null) value = String.Empty; if (!_telefone2Tipo.Equals(value)) { _telefone2Tipo = value; PropertyHasChanged("Telefone2Tipo"); } }
        }

        private string _telefone3Tipo = String.Empty;
        public string Telefone3Tipo
        {
            get { return _telefone3Tipo; }
            set { if (value == null) value = String.Empty; if (!_telefone3Tipo.Equals(value)) { _telefone3Tipo = value; PropertyHasChanged("Telefone3Tipo"); } }
        }

        private string _radioCobranca = String.Empty;
        public string RadioCobranca
        {
            get { return _radioCobranca; }
            set { if (value == null) value = String.Empty; if (!_radioCobranca.Equals(value)) { _radioCobranca = value; PropertyHasChanged("RadioCobranca"); } }
        }

        private string _emailCobranca = String.Empty;
        public string EmailCobranca
        {
            get { return _emailCobranca; }
            set { if (value == null) value = String.Empty; if (!_emailCobranca.Equals(value)) { _emailCobranca = value; PropertyHasChanged("EmailCobranca"); } }
        }

        /// <summary>
        /// The start of the last-change range is kept as raw text and parsed only in GetFilter.
        /// Text that does not parse is stored as given but writes no clause.
        /// </summary>
        private string _ultimaAlteracaoDataHoraDe = String.Empty;
        public string UltimaAlteracaoDataHoraDe
        {
            get { return _ultimaAlteracaoDataHoraDe; }
            set { if (value == null) value = String.Empty; if (!_ultimaAlteracaoDataHoraDe.Equals(value)) { _ultimaAlteracaoDataHoraDe = value; PropertyHasChanged("UltimaAlteracaoDataHoraDe"); } }
        }

        /// <summary>
        /// The end of the last-change range, also kept as text. GetFilter treats it as inclusive of
        /// the whole day given.
        /// </summary>
        private string _ultimaAlteracaoDataHoraAte = String.Empty;
        public string UltimaAlteracaoDataHoraAte
        {
            get { return _ultimaAlteracaoDataHoraAte; }
            set { if (value == null) value = String.Empty; if (!_ultimaAlteracaoDataHoraAte.Equals(value)) { _ultimaAlteracaoDataHoraAte = value; PropertyHasChanged("UltimaAlteracaoDataHoraAte"); } }
        }

        private string _ultimaAlteracaoUsuario = String.Empty;
        public string UltimaAlteracaoUsuario
        {
            get { return _ultimaAlteracaoUsuario; }
            set { if (value == null) value = String.Empty; if (!_ultimaAlteracaoUsuario.Equals(value)) { _ultimaAlteracaoUsuario = value; PropertyHasChanged("UltimaAlteracaoUsuario"); } }
        }

        /// <summary>
        /// A single day for the entry time; GetFilter expands it into a one-day window rather than
        /// an exact moment.
        /// </summary>
        private string _entradaDataHora = String.Empty;
        public string EntradaDataHora
        {
            get { return _entradaDataHora; }
            set { if (value == null) value = String.Empty; if (!_entradaDataHora.Equals(value)) { _entradaDataHora = value; PropertyHasChanged("EntradaDataHora"); } }
        }

        private string _entradaUsuario = String.Empty;
        public string EntradaUsuario
        {
            get { return _entradaUsuario; }
            set { if (value == null) value = String.Empty; if (!_entradaUsuario.Equals(value)) { _entradaUsuario = value; PropertyHasChanged("EntradaUsuario"); } }
        }

        /// <summary>
        /// The issue date gives only an upper bound in GetFilter: documents issued on or before
        /// that day.
        /// </summary>
        private string _dataEmissao = String.Empty;
        public string DataEmissao
        {
            get { return _dataEmissao; }
            set { if (value == null) value = String.Empty; if (!_dataEmissao.Equals(value)) { _dataEmissao = value; PropertyHasChanged("DataEmissao"); } }
        }

        private string _dataVencimento = String.Empty;
        public string DataVencimento
        {
            get { return _dataVencimento; }
            set { if (value == null) value = String.Empty; if (!_dataVencimento.Equals(value)) { _dataVencimento = value; PropertyHasChanged("DataVencimento"); } }
        }

        /// <summary>
        /// A free-text criterion that GetFilter searches across many columns at once, joined with
        /// OR. GetFilter replaces this field with its parsed form each time it runs.
        /// </summary>
        private string _genericFilter = String.Empty;
        public string GenericFilter
        {
            get { return _genericFilter; }
            set { if (value == null) value = String.Empty; if (!_genericFilter.Equals(value)) { _genericFilter = value; PropertyHasChanged("GenericFilter"); } }
        }

        /// <summary>
        /// The private constructor leaves New as the only way to create an instance from outside.
        /// </summary>
        private ContratoPesquisa() { }

        /// <summary>
        /// Returns a fresh instance with every criterion at its empty default; it reads no data.
        /// Calling GetFilter on it yields an empty string.
        /// </summary>
        public static ContratoPesquisa New()
        {
            return new ContratoPesquisa();
        }

        /// <summary>
        /// Each criterion that is set appends a clause ending in " AND ". The free-text search goes
        /// last as a parenthesised OR group, and then the trailing connector is trimmed. Text
        /// values go through OtimizaCsla.FilterParser.Parse before they are placed inside quotes.
        /// Guids, the contact id and the parsed dates are written without it. The result is cached
        /// in _filter and returned. With no criteria set, the result is an empty string.
        /// </summary>
        public string GetFilter()
        {
            // en-US is used only to render ContatoId, so the number's text does not follow the
            // thread culture. The DateTime.TryParse calls below take no culture and so parse with
            // the current culture.
            var en = new System.Globalization.CultureInfo("en-US");
            var filter = new System.Text.StringBuilder();

            // Matches with LIKE and no wildcards, so the Guid's default hyphenated text must equal
            // the column text.
            if (_id != Guid.Empty)
                filter.Append(String.Format("Id LIKE '{0}' AND ", _id));

            // This is a contains match, with % on both sides of the value. For a value that Parse
            // returns as 123, the clause is Numero LIKE '%123%' AND.
            if (!String.IsNullOrEmpty(_numero))
                filter.Append(String.Format("Numero LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_numero)));

            if (!String.IsNullOrEmpty(_resumo))
                filter.Append(String.Format("Resumo LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_resumo)));

            if (!String.IsNullOrEmpty(_descricao))
                filter.Append(String.Format("Descricao LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_descricao)));

            // Only positive ids write a clause. The number is written with LIKE and no wildcards,
            // so 42 gives ContatoId LIKE '42' AND.
            if (_contatoId > 0)
                filter.Append(String.Format("ContatoId LIKE '{0}' AND ", _contatoId.ToString(en)));

            if (!String.IsNullOrEmpty(_tipoApuracao))
                filter.Append(String.Format("TipoApuracao LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_tipoApuracao)));

            // No % here. PrazoPagamento, Valor, CodigoNaturezaOperacao, MunicipioCodigoIBGE,
            // TomadorRetemISS, AliquotaISSRetencao, Ativo, the three Emitir flags and Observacoes
            // all use the bare value, so they match the whole column text rather than part of it.
            if (!String.IsNullOrEmpty(_prazoPagamento))
                filter.Append(String.Format("PrazoPagamento LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_prazoPagamento)));

            if (!String.IsNullOrEmpty(_faturamentoDatasPreferenciais))
                filter.Append(String.Format("FaturamentoDatasPreferenciais LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_faturamentoDatasPreferenciais)));

            if (!String.IsNullOrEmpty(_valor))
                filter.Append(String.Format("Valor LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_valor)));

            // The comparison is an exact =, not LIKE, and the Guid is written directly without
            // passing through Parse.
            if (_centroCustoId != Guid.Empty)
                filter.Append(String.Format("CentroCustoId = '{0}' AND ", _centroCustoId));

            if (!String.IsNullOrEmpty(_centroCustoNome))
                filter.Append(String.Format("CentroCustoNome LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_centroCustoNome)));

            if (!String.IsNullOrEmpty(_codigoNaturezaOperacao))
                filter.Append(String.Format("CodigoNaturezaOperacao LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_codigoNaturezaOperacao)));

            if (!String.IsNullOrEmpty(_municipioCodigoIBGE))
                filter.Append(String.Format("MunicipioCodigoIBGE LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_municipioCodigoIBGE)));

            if (!String.IsNullOrEmpty(_municipioServico))
                filter.Append(String.Format("MunicipioServico LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_municipioServico)));

            if (!String.IsNullOrEmpty(_ufServico))
                filter.Append(String.Format("UfServico LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_ufServico)));

            if (!String.IsNullOrEmpty(_tomadorRetemISS))
                filter.Append(String.Format("TomadorRetemISS LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_tomadorRetemISS)));

            if (!String.IsNullOrEmpty(_aliquotaISSRetencao))
                filter.Append(String.Format("AliquotaISSRetencao LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_aliquotaISSRetencao)));

            if (!String.IsNullOrEmpty(_ativo))
                filter.Append(String.Format("Ativo LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_ativo)));

            if (!String.IsNullOrEmpty(_emitirNotaFiscal))
                filter.Append(String.Format("EmitirNotaFiscal LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_emitirNotaFiscal)));

            if (!String.IsNullOrEmpty(_emitirRecibo))
                filter.Append(String.Format("EmitirRecibo LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_emitirRecibo)));

            if (!String.IsNullOrEmpty(_emitirBoleto))
                filter.Append(String.Format("EmitirBoleto LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_emitirBoleto)));

            if (!String.IsNullOrEmpty(_observacaoBoleto))
                filter.Append(String.Format("ObservacaoBoleto LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_observacaoBoleto)));

            if (!String.IsNullOrEmpty(_observacoes))
                filter.Append(String.Format("Observacoes LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(_observacoes)));

            // The value searched is the one the setter already reformatted, wrapped in % for a
            // contains match.
            if (!String.IsNullOrEmpty(_contatoCpfCnpj))
                filter.Append(String.Format("ContatoCpfCnpj LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_contatoCpfCnpj)));

            if (!String.IsNullOrEmpty(_contatoNomeRazaoSocial))
                filter.Append(String.Format("ContatoNomeRazaoSocial LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_contatoNomeRazaoSocial)));

            if (!String.IsNullOrEmpty(_contatoMunicipio))
                filter.Append(String.Format("ContatoMunicipio LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_contatoMunicipio)));

            if (!String.IsNullOrEmpty(_contatoUF))
                filter.Append(String.Format("ContatoUF LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_contatoUF)));

            if (!String.IsNullOrEmpty(_contatoNomeFantasia))
                filter.Append(String.Format("ContatoNomeFantasia LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_contatoNomeFantasia)));

            if (!String.IsNullOrEmpty(_contatoNome))
                filter.Append(String.Format("ContatoNome LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_contatoNome)));

            if (!String.IsNullOrEmpty(_cargoContato))
                filter.Append(String.Format("CargoContato LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_cargoContato)));

            if (!String.IsNullOrEmpty(_telefone1DDD))
                filter.Append(String.Format("Telefone1DDD LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone1DDD)));

            if (!String.IsNullOrEmpty(_telefone1))
                filter.Append(String.Format("Telefone1 LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone1)));

            if (!String.IsNullOrEmpty(_telefone2DDD))
                filter.Append(String.Format("Telefone2DDD LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone2DDD)));

            if (!String.IsNullOrEmpty(_telefone2))
                filter.Append(String.Format("Telefone2 LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone2)));

            if (!String.IsNullOrEmpty(_telefone3DDD))
                filter.Append(String.Format("Telefone3DDD LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone3DDD)));

            if (!String.IsNullOrEmpty(_telefone3))
                filter.Append(String.Format("Telefone3 LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone3)));

            // Clause order does not affect the result, because every clause here is joined with
            // AND.
            if (!String.IsNullOrEmpty(_telefone1CobrancaDDD))
                filter.Append(String.Format("Telefone1CobrancaDDD LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone1CobrancaDDD)));

            if (!String.IsNullOrEmpty(_radio))
                filter.Append(String.Format("Radio LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_radio)));

            if (!String.IsNullOrEmpty(_email))
                filter.Append(String.Format("Email LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_email)));

            if (!String.IsNullOrEmpty(_contatoCobranca))
                filter.Append(String.Format("ContatoCobranca LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_contatoCobranca)));

            if (!String.IsNullOrEmpty(_cargoContatoCobranca))
                filter.Append(String.Format("CargoContatoCobranca LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_cargoContatoCobranca)));

            if (!String.IsNullOrEmpty(_telefone1Cobranca))
                filter.Append(String.Format("Telefone1Cobranca LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone1Cobranca)));

            if (!String.IsNullOrEmpty(_telefone2CobrancaDDD))
                filter.Append(String.Format("Telefone2CobrancaDDD LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone2CobrancaDDD)));

            if (!String.IsNullOrEmpty(_telefone2Cobranca))
                filter.Append(String.Format("Telefone2Cobranca LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone2Cobranca)));

            if (!String.IsNullOrEmpty(_telefone3CobrancaDDD))
                filter.Append(String.Format("Telefone3CobrancaDDD LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone3CobrancaDDD)));

            if (!String.IsNullOrEmpty(_telefone3Cobranca))
                filter.Append(String.Format("Telefone3Cobranca LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_telefone3Cobranca)));

            if (!String.IsNullOrEmpty(_radioCobranca))
                filter.Append(String.Format("RadioCobranca LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_radioCobranca)));

            if (!String.IsNullOrEmpty(_emailCobranca))
                filter.Append(String.Format("EmailCobranca LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_emailCobranca)));

            // This is the inclusive lower bound of the last-change range. When TryParse rejects
            // the text, it leaves the out value at DateTime.MinValue, and that sentinel is what
            // skips the clause, so unparseable text is silently ignored. Dates are written with
            // the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss, which does not depend on culture.
            if (!String.IsNullOrEmpty(_ultimaAlteracaoDataHoraDe))
            {
                var ultimaAlteracaoDataHoraDe = DateTime.MinValue;
                DateTime.TryParse(_ultimaAlteracaoDataHoraDe, out ultimaAlteracaoDataHoraDe);
                if (ultimaAlteracaoDataHoraDe != DateTime.MinValue)
                    filter.Append(String.Format("UltimaAlteracaoDataHora >= '{0}' AND ", ultimaAlteracaoDataHoraDe.ToString("s")));
            }

            // This makes the upper bound cover the whole day given: one day is added and the
            // comparison is strict. A date-only entry D therefore gives UltimaAlteracaoDataHora <
            // (D+1 at 00:00:00), which takes in every time on D. If the text carries a time, the
            // bound becomes that time plus 24 hours.
            if (!String.IsNullOrEmpty(_ultimaAlteracaoDataHoraAte))
            {
                var ultimaAlteracaoDataHoraAte = DateTime.MinValue;
                // AddDays runs only inside the successful-parse branch. Adding a day to the
                // MinValue left by a failed parse would move it off the sentinel and write a
                // clause for bad text.
                if (DateTime.TryParse(_ultimaAlteracaoDataHoraAte, out ultimaAlteracaoDataHoraAte)) ultimaAlteracaoDataHoraAte = ultimaAlteracaoDataHoraAte.AddDays(1);
                if (ultimaAlteracaoDataHoraAte != DateTime.MinValue)
                    filter.Append(String.Format("UltimaAlteracaoDataHora < '{0}' AND ", ultimaAlteracaoDataHoraAte.ToString("s")));
            }

            if (!String.IsNullOrEmpty(_ultimaAlteracaoUsuario))
                filter.Append(String.Format("UltimaAlteracaoUsuario LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_ultimaAlteracaoUsuario)));

            // The entry time becomes a one-day window: at or after the parsed moment and before
            // the same moment one day later.
            if (!String.IsNullOrEmpty(_entradaDataHora))
            {
                var entradaDataHora = DateTime.MinValue;
                DateTime.TryParse(_entradaDataHora, out entradaDataHora);
                // The parse result is tested only through the MinValue check above, and AddDays is
                // applied only in the formatted output. A failed parse therefore still writes
                // nothing.
                if (entradaDataHora != DateTime.MinValue)
                    filter.Append(String.Format("EntradaDataHora >= '{0}' AND EntradaDataHora < '{1}' AND ", entradaDataHora.ToString("s"), entradaDataHora.AddDays(1).ToString("s")));
            }

            if (!String.IsNullOrEmpty(_entradaUsuario))
                filter.Append(String.Format("EntradaUsuario LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(_entradaUsuario)));

            // This writes only an upper bound, inclusive of the given day: a date-only D gives
            // DataEmissao < (D+1 at 00:00:00). The one-day shift is again placed inside the
            // TryParse branch so that failures keep the MinValue sentinel.
            if (!String.IsNullOrEmpty(_dataEmissao))
            {
                var dataEmissao = DateTime.MinValue;
                if (DateTime.TryParse(_dataEmissao, out dataEmissao)) dataEmissao = dataEmissao.AddDays(1);
                if (dataEmissao != DateTime.MinValue)
                    filter.Append(String.Format("DataEmissao < '{0}' AND ", dataEmissao.ToString("s")));
            }

            // Uses the same upper-bound-only rule as DataEmissao: due on or before the day given.
            if (!String.IsNullOrEmpty(_dataVencimento))
            {
                var dataVencimento = DateTime.MinValue;
                if (DateTime.TryParse(_dataVencimento, out dataVencimento)) dataVencimento = dataVencimento.AddDays(1);
                if (dataVencimento != DateTime.MinValue)
                    filter.Append(String.Format("DataVencimento < '{0}' AND ", dataVencimento.ToString("s")));
            }


            // A plain comparison with String.Empty is enough here because the setter never stores
            // null.
            if (_genericFilter != String.Empty)
            {
                // The parsed text is written straight into the field, bypassing the setter, so no
                // change notification fires. Afterwards the GenericFilter getter returns the
                // parsed form, and a second GetFilter call runs Parse on that parsed text again.
                _genericFilter = OtimizaCsla.FilterParser.Parse(_genericFilter);
                // The group is appended last and wrapped in parentheses, so its ORs bind only
                // among themselves. With Numero and free text G set, the result before trimming is
                // Numero LIKE '%n%' AND (Numero LIKE '%G%' OR … OR ).
                filter.Append("(");
                filter.Append(String.Format("Numero LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("Resumo LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("Descricao LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("CentroCustoNome LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("ContatoCpfCnpj LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("ContatoNomeRazaoSocial LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("ContatoMunicipio LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("ContatoNomeFantasia LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("ContatoNome LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("Email LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("ContatoCobranca LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("CargoContatoCobranca LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("EmailCobranca LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("UltimaAlteracaoUsuario LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("EntradaDataHora LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(String.Format("EntradaUsuario LIKE '%{0}%' OR ", _genericFilter));
                filter.Append(")");
            }

            // At most one of the two trims below applies. Without the free-text group the text
            // ends in " AND ". With it, the text ends in " OR )" and the clauses before the group
            // end in " AND (", which needs no trimming.
            var result = filter.ToString();

            // This drops the trailing five-character " AND ": Numero LIKE '%12%' AND becomes
            // Numero LIKE '%12%'. The String.Empty test keeps Substring from running on an empty
            // string; any non-empty result is far longer than five characters.
            if (result != String.Empty && result.Substring(result.Length - 5, 5) == " AND ")
                result = result.Remove(result.Length - 5, 5);

            // Remove starts at Length-5 but deletes only four characters, so " OR " is dropped and
            // the closing parenthesis stays. For example, … LIKE '%x%' OR ) becomes … LIKE '%x%').
            if (result != String.Empty && result.Substring(result.Length - 5, 5) == " OR )")
                result = result.Remove(result.Length - 5, 4);

            // The text is cached so that Filter returns it until GetFilter is called again.
            _filter = result;
            return _filter;
        }
    }
}
