/*
 * Collects the criteria of a boleto search, mostly as free-form strings plus a few Guid and int
 * values, and turns whichever are filled into one filter expression of LIKE and comparison
 * clauses. The setters store a value and report it to the CSLA base only when it differs from the
 * current one. The two Vencimento date bounds also call AjustarDataAte or AjustarDataDe, so that,
 * when set through the properties, the lower bound is pulled back in line with the upper one.
 * GetFilter reads the private fields directly and skips every criterion still at its no-filter
 * value (empty string, Guid.Empty or -1). For the rest it escapes single quotes through
 * EscaparTexto, rewrites dates in sortable form and joins the clauses with AND, with the free-text
 * GenericFilter appended last as an OR group. Callers create the object through New, set the
 * criteria they need and then call GetFilter, which trims the trailing connector and saves the
 * result in Filter.
 */
using System;
using System.Text;
using Csla;

using UtilLibrary;
using Otimiza;
using Csla.Core;

namespace FinanceiroLibrary.Boletos
{
    /// <summary>
    /// Search criteria holder for boletos built on CSLA's BusinessBase and marked Serializable, so
    /// the whole set of criteria can be serialized as one object. It is created only through New
    /// because the constructor is private. The criteria themselves do nothing until GetFilter turns
    /// them into filter text.
    /// </summary>
    [Serializable]
    public class BoletoPesquisa : BusinessBase
    {
        #region Propriedades

        #region Filtro

        /// <summary>
        /// Last expression built by GetFilter. It stays empty until GetFilter runs and is not
        /// rebuilt when a criterion changes later, so read Filter only after calling GetFilter.
        /// </summary>
        private string _filter = string.Empty;
        public string Filter
        {
            get { return _filter; }
        }

        #endregion Filtro

        #region ContaBancariaId

        /// <summary>
        /// Guid.Empty is the no-filter value. For any other Guid, GetFilter emits a ContaBancariaId
        /// clause using LIKE with no wildcards, so the full Guid text must match.
        /// </summary>
        private Guid _contaBancariaId = System.Guid.Empty;

        public System.Guid ContaBancariaId
        {
            get { return _contaBancariaId; }
            set
            {
                // Each of the string, Guid and int setters in this class follows this guard: it
                // assigns and calls PropertyHasChanged only when the new value differs. Assigning
                // the current value again raises no notification and leaves the object's change
                // state as it was.
                if (!_contaBancariaId.Equals(value))
                {
                    _contaBancariaId = value;
                    PropertyHasChanged("ContaBancariaId");
                }
            }
        }

        #endregion ContaBancariaId

        #region ClienteId

        /// <summary>
        /// Unlike ContaBancariaId, GetFilter compares ClienteId with = rather than LIKE, and again
        /// only when it is not Guid.Empty.
        /// </summary>
        private System.Guid _clienteId = System.Guid.Empty;

        public System.Guid ClienteId
        {
            get { return _clienteId; }
            set
            {
                if (!_clienteId.Equals(value))
                {
                    _clienteId = value;
                    PropertyHasChanged("ClienteId");
                }
            }
        }

        #endregion ClienteId

        #region NumeroDocumento

        /// <summary>
        /// Free-text criteria like this one become contains matches. GetFilter doubles the single
        /// quotes and wraps the value in % on both sides, so typing 123 finds any document number
        /// with 123 anywhere in it.
        /// </summary>
        private string _numeroDocumento = string.Empty;

        public string NumeroDocumento
        {
            get { return _numeroDocumento; }
            set
            {
                if (!string.Equals(_numeroDocumento, value))
                {
                    _numeroDocumento = value;
                    PropertyHasChanged("NumeroDocumento");
                }
            }
        }

        #endregion NumeroDocumento

        #region NossoNumero

        /// <summary>
        /// Searched the same way as NumeroDocumento: a contains match on the escaped text.
        /// </summary>
        private string _nossoNumero = string.Empty;
        public string NossoNumero
        {
            get { return _nossoNumero; }
            set
            {
                if (!string.Equals(_nossoNumero, value))
                {
                    _nossoNumero = value;
                    PropertyHasChanged("NossoNumero");
                }
            }
        }

        #endregion NossoNumero

        #region Moeda

        /// <summary>
        /// Contains match as well, so a short value can match several stored currency texts that
        /// include it.
        /// </summary>
        private string _moeda = string.Empty;

        public string Moeda
        {
            get { return _moeda; }
            set
            {
                if (!string.Equals(_moeda, value))
                {
                    _moeda = value;
                    PropertyHasChanged("Moeda");
                }
            }
        }

        #endregion Moeda

        #region ValorDocumento

        /// <summary>
        /// Amounts are kept and searched as text, not numbers. Because the clause is a contains
        /// match, a value of 10 also matches stored text such as 100 or 210.
        /// </summary>
        private string _valorDocumento = string.Empty;

        public string ValorDocumento
        {
            get { return _valorDocumento; }
            set
            {
                if (!string.Equals(_valorDocumento, value))
                {
                    _valorDocumento = value;
                    PropertyHasChanged("ValorDocumento");
                }
            }
        }

        #endregion ValorDocumento

        #region Especie

        /// <summary>
        /// Contains match on the escaped text, like the other descriptive fields.
        /// </summary>
        private string _especie = string.Empty;

        public string Especie
        {
            get { return _especie; }
            set
            {
                if (!string.Equals(_especie, value))
                {
                    _especie = value;
                    PropertyHasChanged("Especie");
                }
            }
        }

        #endregion Especie

        #region DocumentoDataDe

        /// <summary>
        /// Date bounds like this pair are stored as the text the caller typed. GetFilter converts
        /// each one with Convert.ToDateTime under the current culture and writes it in the sortable
        /// s form yyyy-MM-ddTHH:mm:ss, using &gt;= for the De bound. Text that cannot be read as a
        /// date makes GetFilter throw a FormatException.
        /// </summary>
        private string _documentoDataDe = string.Empty;
        
        public string DocumentoDataDe
        {
            get { return _documentoDataDe; }
            set
            {
                if (!string.Equals(_documentoDataDe, value))
                {
                    _documentoDataDe = value;
                    PropertyHasChanged("DocumentoDataDe");
                }
            }
        }
        #endregion DocumentoDataDe

        #region DocumentoDataAte

        /// <summary>
        /// Compared with &lt;=. A date typed without a time converts to midnight, so the bound
        /// reaches only midnight of that day. Nothing here keeps it after DocumentoDataDe; only the
        /// Vencimento pair is adjusted.
        /// </summary>
        private string _documentoDataAte = string.Empty;

        public string DocumentoDataAte
        {
            get { return _documentoDataAte; }
            set
            {
                if (!string.Equals(_documentoDataAte, value))
                {
                    _documentoDataAte = value;
                    PropertyHasChanged("DocumentoDataAte");
                }
            }
        }

        #endregion DocumentoDataAte

        #region Emitido

        /// <summary>
        /// Flag-like criteria such as this one use LIKE with no wildcards. The value must equal the
        /// stored text, except for any % or _ the caller types, which keep their LIKE meaning.
        /// </summary>
        private string _emitido = string.Empty;
   
        public string Emitido
        {
            get { return _emitido; }
            set
            {
                if (!string.Equals(_emitido, value))
                {
                    _emitido = value;
                    PropertyHasChanged("Emitido");
                }
            }
        }
        #endregion Emitido        

        #region EmitidoDataHoraDe

        /// <summary>
        /// Lower bound of the EmitidoDataHora range. It uses the same conversion to the s format,
        /// and a time typed with the date is kept down to the second.
        /// </summary>
        private string _emitidoDataHoraDe = string.Empty;

        public string EmitidoDataHoraDe
        {
            get { return _emitidoDataHoraDe; }
            set
            {
                if (!string.Equals(_emitidoDataHoraDe, value))
                {
                    _emitidoDataHoraDe = value;
                    PropertyHasChanged("EmitidoDataHoraDe");
                }
            }
        }

        #endregion EmitidoDataHoraDe

        #region EmitidoDataHoraAte

        /// <summary>
        /// Upper bound of the EmitidoDataHora range, compared with &lt;= after the same conversion.
        /// </summary>
        private string _emitidoDataHoraAte = string.Empty;

        public string EmitidoDataHoraAte
        {
            get { return _emitidoDataHoraAte; }
            set
            {
                if (!string.Equals(_emitidoDataHoraAte, value))
                {
                    _emitidoDataHoraAte = value;
                    PropertyHasChanged("EmitidoDataHoraAte");
                }
            }
        }

        #endregion EmitidoDataHoraAte

        #region LimiteDescontoDataDe

        /// <summary>
        /// LimiteDescontoData range. Like the other ranges apart from Vencimento, its two bounds
        /// are independent, and an inverted pair simply produces clauses that no row can satisfy
        /// together.
        /// </summary>
        private string _limiteDescontoDataDe = string.Empty;

        public string LimiteDescontoDataDe
        {
            get { return _limiteDescontoDataDe; }
            set
            {
                if (!string.Equals(_limiteDescontoDataDe, value))
                {
                    _limiteDescontoDataDe = value;
                    PropertyHasChanged("LimiteDescontoDataDe");
                }
            }
        }

        #endregion LimiteDescontoDataDe

        #region LimiteDescontoDataAte

        private string _limiteDescontoDataAte = string.Empty;

        public string LimiteDescontoDataAte
        {
            get { return _limiteDescontoDataAte; }
            set
            {
                if (!string.Equals(_limiteDescontoDataAte, value))
                {
                    _limiteDescontoDataAte = value;
                    PropertyHasChanged("LimiteDescontoDataAte");
                }
            }
        }

        #endregion LimiteDescontoDataAte

        #region VencimentoDataDe

        /// <summary>
        /// Lower bound of the due-date range. It is the only range whose bounds adjust each other
        /// when set.
        /// </summary>
        private string _vencimentoDataDe = string.Empty;

        public string VencimentoDataDe
        {
            get { return _vencimentoDataDe; }
            set
            {
                if (!string.Equals(_vencimentoDataDe, value))
                {
                    _vencimentoDataDe = value;
                    PropertyHasChanged("VencimentoDataDe");
                    // Runs after the field is assigned and the change is reported, because
                    // AjustarDataAte reads both bounds back through the _Edit getters. If the new
                    // text cannot be read by DateTime.Parse, that read throws after the text is
                    // already stored.
                    AjustarDataAte();
                }
            }
        }

        /// <summary>
        /// Nullable DateTime view of the lower bound for date editors. Empty text reads as null,
        /// and any other text is parsed with DateTime.Parse under the current culture.
        /// </summary>
        public DateTime? VencimentoDataDe_Edit
        {
            get { return string.IsNullOrEmpty(_vencimentoDataDe) ? (DateTime?)null : DateTime.Parse(_vencimentoDataDe); }
            set
            {
                // Null clears the bound. That goes through the string setter, and AjustarDataAte
                // then finds no date and does nothing.
                if (!value.HasValue)
                {
                    VencimentoDataDe = string.Empty;
                }
                else
                {
                    // Only the short date text is stored, so any time part of the edited value is
                    // dropped. The text uses the current culture, the same culture DateTime.Parse
                    // uses when the getter reads it back.
                    VencimentoDataDe = value.Value.ToShortDateString();
                }
            }
        }

        #endregion VencimentoDataDe

        #region VencimentoDataAte

        private string _vencimentoDataAte = string.Empty;

        /// <summary>
        /// Upper bound of the due-date range, stored as text like the lower bound.
        /// </summary>
        public string VencimentoDataAte
        {
            get { return _vencimentoDataAte; }
            set
            {
                if (!string.Equals(_vencimentoDataAte, value))
                {
                    _vencimentoDataAte = value;
                    PropertyHasChanged("VencimentoDataAte");
                    // Mirror of the lower bound's step. After the change, AjustarDataDe lowers
                    // VencimentoDataDe to this date when the lower bound lies after it. Example:
                    // with De on day 10, setting Ate to day 5 makes De day 5 as well.
                    AjustarDataDe();
                }
            }
        }

        /// <summary>
        /// Nullable DateTime view of the upper bound. It parses and stores exactly like
        /// VencimentoDataDe_Edit, and each set goes through VencimentoDataAte and its adjustment.
        /// </summary>
        public DateTime? VencimentoDataAte_Edit
        {
            get { return string.IsNullOrEmpty(_vencimentoDataAte) ? (DateTime?)null : DateTime.Parse(_vencimentoDataAte); }
            set
            {
                if (!value.HasValue)
                {
                    VencimentoDataAte = string.Empty;
                }
                else
                {
                    VencimentoDataAte = value.Value.ToShortDateString();
                }
            }
        }

        #endregion VencimentoDataAte

        #region DiasBaixaDevolucao

        /// <summary>
        /// Day counts are kept as text and matched with LIKE without wildcards, so 5 does not match
        /// stored text such as 05.
        /// </summary>
        private string _diasBaixaDevolucao = string.Empty;

        public string DiasBaixaDevolucao
        {
            get { return _diasBaixaDevolucao; }
            set
            {
                if (!string.Equals(_diasBaixaDevolucao, value))
                {
                    _diasBaixaDevolucao = value;
                    PropertyHasChanged("DiasBaixaDevolucao");
                }
            }
        }

        #endregion DiasBaixaDevolucao

        #region DiasProtesto

        /// <summary>
        /// Same exact-text match as DiasBaixaDevolucao.
        /// </summary>
        private string _diasProtesto = string.Empty;

        public string DiasProtesto
        {
            get { return _diasProtesto; }
            set
            {
                if (!string.Equals(_diasProtesto, value))
                {
                    _diasProtesto = value;
                    PropertyHasChanged("DiasProtesto");
                }
            }
        }

        #endregion DiasProtesto

        #region PercentualDesconto

        /// <summary>
        /// Percentages are text matched with LIKE and no wildcards, so the typed form must match
        /// the stored one: 2 does not match 2.00.
        /// </summary>
        private string _percentualDesconto = string.Empty;

        public string PercentualDesconto
        {
            get { return _percentualDesconto; }
            set
            {
                if (!string.Equals(_percentualDesconto, value))
                {
                    _percentualDesconto = value;
                    PropertyHasChanged("PercentualDesconto");
                }
            }
        }

        #endregion PercentualDesconto

        #region PercentualMultaAtraso

        /// <summary>
        /// Exact-text match, like PercentualDesconto.
        /// </summary>
        private string _percentualMultaAtraso = string.Empty;

        public string PercentualMultaAtraso
        {
            get { return _percentualMultaAtraso; }
            set
            {
                if (!string.Equals(_percentualMultaAtraso, value))
                {
                    _percentualMultaAtraso = value;
                    PropertyHasChanged("PercentualMultaAtraso");
                }
            }
        }

        #endregion PercentualMultaAtraso

        #region PercentualJurosDiaAtraso

        /// <summary>
        /// Exact-text match, like the other percentages.
        /// </summary>
        private string _percentualJurosDiaAtraso = string.Empty;

        public string PercentualJurosDiaAtraso
        {
            get { return _percentualJurosDiaAtraso; }
            set
            {
                if (!string.Equals(_percentualJurosDiaAtraso, value))
                {
                    _percentualJurosDiaAtraso = value;
                    PropertyHasChanged("PercentualJurosDiaAtraso");
                }
            }
        }

        #endregion PercentualJurosDiaAtraso

        #region InstrucaoCobranca1

        /// <summary>
        /// The three collection instructions are each a separate contains match, so filling more
        /// than one requires every filled one to appear in its own column.
        /// </summary>
        private string _instrucaoCobranca1 = string.Empty;

        public string InstrucaoCobranca1
        {
            get { return _instrucaoCobranca1; }
            set
            {
                if (!string.Equals(_instrucaoCobranca1, value))
                {
                    _instrucaoCobranca1 = value;
                    PropertyHasChanged("InstrucaoCobranca1");
                }
            }
        }

        #endregion InstrucaoCobranca1

        #region InstrucaoCobranca2

        private string _instrucaoCobranca2 = string.Empty;

        public string InstrucaoCobranca2
        {
            get { return _instrucaoCobranca2; }
            set
            {
                if (!string.Equals(_instrucaoCobranca2, value))
                {
                    _instrucaoCobranca2 = value;
                    PropertyHasChanged("InstrucaoCobranca2");
                }
            }
        }

        #endregion InstrucaoCobranca2

        #region InstrucaoCobranca3

        private string _instrucaoCobranca3 = string.Empty;

        public string InstrucaoCobranca3
        {
            get { return _instrucaoCobranca3; }
            set
            {
                if (!string.Equals(_instrucaoCobranca3, value))
                {
                    _instrucaoCobranca3 = value;
                    PropertyHasChanged("InstrucaoCobranca3");
                }
            }
        }

        #endregion InstrucaoCobranca3
        
        #region InstrucoesCaixa

        /// <summary>
        /// Contains match on the escaped text.
        /// </summary>
        private string _instrucoesCaixa = string.Empty;

        public string InstrucoesCaixa
        {
            get { return _instrucoesCaixa; }
            set
            {
                if (!string.Equals(_instrucoesCaixa, value))
                {
                    _instrucoesCaixa = value;
                    PropertyHasChanged("InstrucoesCaixa");
                }
            }
        }

        #endregion InstrucoesCaixa

        #region MensagemReciboSacado

        /// <summary>
        /// Contains match on the escaped text.
        /// </summary>
        private string _mensagemReciboSacado = string.Empty;

        public string MensagemReciboSacado
        {
            get { return _mensagemReciboSacado; }
            set
            {
                if (!string.Equals(_mensagemReciboSacado, value))
                {
                    _mensagemReciboSacado = value;
                    PropertyHasChanged("MensagemReciboSacado");
                }
            }
        }

        #endregion MensagemReciboSacado       

        #region Pago

        /// <summary>
        /// Flag criterion matched with LIKE and no wildcards, so the value must equal the stored
        /// flag text.
        /// </summary>
        private string _pago = string.Empty;

        public string Pago
        {
            get { return _pago; }
            set
            {
                if (!string.Equals(_pago, value))
                {
                    _pago = value;
                    PropertyHasChanged("Pago");
                }
            }
        }
        #endregion Pago


        #region PagoDataDe

        /// <summary>
        /// Lower bound of the PagoData range, converted to the s format in GetFilter.
        /// </summary>
        private string _pagoDataDe = string.Empty;
        
        public string PagoDataDe
        {
            get { return _pagoDataDe; }
            set
            {
                if (!string.Equals(_pagoDataDe, value))
                {
                    _pagoDataDe = value;
                    PropertyHasChanged("PagoDataDe");
                }
            }
        }
        #endregion PagoDataDe

        #region PagoDataAte

        /// <summary>
        /// Upper bound of the PagoData range, compared with &lt;=.
        /// </summary>
        private string _pagoDataAte = string.Empty;

        public string PagoDataAte
        {
            get { return _pagoDataAte; }
            set
            {
                if (!string.Equals(_pagoDataAte, value))
                {
                    _pagoDataAte = value;
                    PropertyHasChanged("PagoDataAte");
                }
            }
        }
        #endregion PagoDataAte

        #region ValorPago

        /// <summary>
        /// Paid amounts are contains matches on text, like ValorDocumento.
        /// </summary>
        private string _valorPago = string.Empty;

        public string ValorPago
        {
            get { return _valorPago; }
            set
            {
                if (!string.Equals(_valorPago, value))
                {
                    _valorPago = value;
                    PropertyHasChanged("ValorPago");
                }
            }
        }

        #endregion ValorPago

        #region ValorJurosPago

        /// <summary>
        /// Contains match on text.
        /// </summary>
        private string _valorJurosPago = string.Empty;

        public string ValorJurosPago
        {
            get { return _valorJurosPago; }
            set
            {
                if (!string.Equals(_valorJurosPago, value))
                {
                    _valorJurosPago = value;
                    PropertyHasChanged("ValorJurosPago");
                }
            }
        }

        #endregion ValorJurosPago

        #region ValorMultaPago

        /// <summary>
        /// Contains match on text.
        /// </summary>
        private string _valorMultaPago = string.Empty;

        public string ValorMultaPago
        {
            get { return _valorMultaPago; }
            set
            {
                if (!string.Equals(_valorMultaPago, value))
                {
                    _valorMultaPago = value;
                    PropertyHasChanged("ValorMultaPago");
                }
            }
        }

        #endregion ValorMultaPago

        #region ValorTaxaCobranca

        /// <summary>
        /// Contains match on text.
        /// </summary>
        private string _valorTaxaCobranca = string.Empty;

        public string ValorTaxaCobranca
        {
            get { return _valorTaxaCobranca; }
            set
            {
                if (!string.Equals(_valorTaxaCobranca, value))
                {
                    _valorTaxaCobranca = value;
                    PropertyHasChanged("ValorTaxaCobranca");
                }
            }
        }

        #endregion ValorTaxaCobranca

        #region BaixaGerada

        /// <summary>
        /// Flag criterion matched exactly with LIKE and no wildcards.
        /// </summary>
        private string _baixaGerada = string.Empty;

        public string BaixaGerada
        {
            get { return _baixaGerada; }
            set
            {
                if (!string.Equals(_baixaGerada, value))
                {
                    _baixaGerada = value;
                    PropertyHasChanged("BaixaGerada");
                }
            }
        }
        #endregion BaixaGerada

        #region BaixaGeradaDataHoraDe

        /// <summary>
        /// Lower bound of the BaixaGeradaDataHora range.
        /// </summary>
        private string _baixaGeradaDataHoraDe = string.Empty;

        public string BaixaGeradaDataHoraDe
        {
            get { return _baixaGeradaDataHoraDe; }
            set
            {
                if (!string.Equals(_baixaGeradaDataHoraDe, value))
                {
                    _baixaGeradaDataHoraDe = value;
                    PropertyHasChanged("BaixaGeradaDataHoraDe");
                }
            }
        }

        #endregion BaixaGeradaDataHoraDe

        #region BaixaGeradaDataHoraAte

        /// <summary>
        /// Upper bound of the BaixaGeradaDataHora range.
        /// </summary>
        private string _baixaGeradaDataHoraAte = string.Empty;

        public string BaixaGeradaDataHoraAte
        {
            get { return _baixaGeradaDataHoraAte; }
            set
            {
                if (!string.Equals(_baixaGeradaDataHoraAte, value))
                {
                    _baixaGeradaDataHoraAte = value;
                    PropertyHasChanged("BaixaGeradaDataHoraAte");
                }
            }
        }

        #endregion BaixaGeradaDataHoraAte

        #region Baixado

        /// <summary>
        /// Flag criterion matched exactly with LIKE and no wildcards.
        /// </summary>
        private string _baixado = string.Empty;

        public string Baixado
        {
            get { return _baixado; }
            set
            {
                if (!string.Equals(_baixado, value))
                {
                    _baixado = value;
                    PropertyHasChanged("Baixado");
                }
            }
        }
        #endregion Baixado


        #region BaixadoDataHoraDe

        /// <summary>
        /// Lower bound of the BaixadoDataHora range.
        /// </summary>
        private string _baixadoDataHoraDe = string.Empty;
        
        public string BaixadoDataHoraDe
        {
            get { return _baixadoDataHoraDe; }
            set
            {
                if (!string.Equals(_baixadoDataHoraDe, value))
                {
                    _baixadoDataHoraDe = value;
                    PropertyHasChanged("BaixadoDataHoraDe");
                }
            }
        }
        #endregion BaixadoDataHoraDe

        #region BaixadoDataHoraAte

        /// <summary>
        /// Upper bound of the BaixadoDataHora range.
        /// </summary>
        private string _baixadoDataHoraAte = string.Empty;

        public string BaixadoDataHoraAte
        {
            get { return _baixadoDataHoraAte; }
            set
            {
                if (!string.Equals(_baixadoDataHoraAte, value))
                {
                    _baixadoDataHoraAte = value;
                    PropertyHasChanged("BaixadoDataHoraAte");
                }
            }
        }
        #endregion BaixadoDataHoraAte

        #region BaixadoMotivo

        /// <summary>
        /// Matched with LIKE and no wildcards, so the whole reason text must match. This differs
        /// from SituacaoDescricao, which is a contains match.
        /// </summary>
        private string _baixadoMotivo = string.Empty;

        public string BaixadoMotivo
        {
            get { return _baixadoMotivo; }
            set
            {
                if (!string.Equals(_baixadoMotivo, value))
                {
                    _baixadoMotivo = value;
                    PropertyHasChanged("BaixadoMotivo");
                }
            }
        }
        #endregion BaixadoMotivo

        #region SituacaoCodigo

        /// <summary>
        /// -1 means no filter. GetFilter adds a SituacaoCodigo clause only for values greater than
        /// -1, so 0 is a real code to search for and any negative value turns the criterion off.
        /// The number is written as the LIKE text with no wildcards.
        /// </summary>
        private int _situacaoCodigo = -1;

        public int SituacaoCodigo
        {
            get { return _situacaoCodigo; }
            set
            {
                if (!_situacaoCodigo.Equals(value))
                {
                    _situacaoCodigo = value;
                    PropertyHasChanged("SituacaoCodigo");
                }
            }
        }

        #endregion SituacaoCodigo

        #region SituacaoDescricao

        /// <summary>
        /// Contains match on the escaped description.
        /// </summary>
        private string _situacaoDescricao = string.Empty;

        public string SituacaoDescricao
        {
            get { return _situacaoDescricao; }
            set
            {
                if (!string.Equals(_situacaoDescricao, value))
                {
                    _situacaoDescricao = value;
                    PropertyHasChanged("SituacaoDescricao");
                }
            }
        }

        #endregion SituacaoDescricao

        #region SituacaoDataDe

        /// <summary>
        /// Lower bound of the SituacaoData range.
        /// </summary>
        private string _situacaoDataDe = string.Empty;
        
        public string SituacaoDataDe
        {
            get { return _situacaoDataDe; }
            set
            {
                if (!string.Equals(_situacaoDataDe, value))
                {
                    _situacaoDataDe = value;
                    PropertyHasChanged("SituacaoDataDe");
                }
            }
        }

        #endregion SituacaoDataDe

        #region SituacaoDataAte

        /// <summary>
        /// Upper bound of the SituacaoData range.
        /// </summary>
        private string _situacaoDataAte = string.Empty;

        public string SituacaoDataAte
        {
            get { return _situacaoDataAte; }
            set
            {
                if (!string.Equals(_situacaoDataAte, value))
                {
                    _situacaoDataAte = value;
                    PropertyHasChanged("SituacaoDataAte");
                }
            }
        }

        #endregion SituacaoDataAte

        #region Impresso

        /// <summary>
        /// Flag criterion matched exactly with LIKE and no wildcards.
        /// </summary>
        private string _impresso = string.Empty;

        public string Impresso
        {
            get { return _impresso; }
            set
            {
                if (!string.Equals(_impresso, value))
                {
                    _impresso = value;
                    PropertyHasChanged("Impresso");
                }
            }
        }
        #endregion Impresso

        #region ImpressoDataHoraDe

        /// <summary>
        /// Lower bound of the ImpressoDataHora range.
        /// </summary>
        private string _impressoDataHoraDe = string.Empty;

        public string ImpressoDataHoraDe
        {
            get { return _impressoDataHoraDe; }
            set
            {
                if (!string.Equals(_impressoDataHoraDe, value))
                {
                    _impressoDataHoraDe = value;
                    PropertyHasChanged("ImpressoDataHoraDe");
                }
            }
        }

        #endregion ImpressoDataHoraDe

        #region ImpressoDataHoraAte

        /// <summary>
        /// Upper bound of the ImpressoDataHora range.
        /// </summary>
        private string _impressoDataHoraAte = string.Empty;

        public string ImpressoDataHoraAte
        {
            get { return _impressoDataHoraAte; }
            set
            {
                if (!string.Equals(_impressoDataHoraAte, value))
                {
                    _impressoDataHoraAte = value;
                    PropertyHasChanged("ImpressoDataHoraAte");
                }
            }
        }

        #endregion ImpressoDataHoraAte

        #region RemessaPendente

        /// <summary>
        /// GetFilter handles this criterion unlike the other flags. It matches rows whose
        /// RemessaPendente equals the value or whose RemessaGerada is the text 0, with both tests
        /// in one parenthesized group joined to the rest with AND.
        /// </summary>
        private string _remessaPendente = string.Empty;

        public string RemessaPendente
        {
            get { return _remessaPendente; }
            set
            {
                if (!string.Equals(_remessaPendente, value))
                {
                    _remessaPendente = value;
                    PropertyHasChanged("RemessaPendente");
                }
            }
        }
        #endregion RemessaPendente

        #region RemessaGerada

        /// <summary>
        /// Exact flag match. When both this and RemessaPendente are filled, this clause is ANDed
        /// with that group's OR.
        /// </summary>
        private string _remessaGerada = string.Empty;

        public string RemessaGerada
        {
            get { return _remessaGerada; }
            set
            {
                if (!string.Equals(_remessaGerada, value))
                {
                    _remessaGerada = value;
                    PropertyHasChanged("RemessaGerada");
                }
            }
        }

        #endregion RemessaGerada
        
        #region RemessaGeradaDataHoraDe

        /// <summary>
        /// Lower bound of the RemessaGeradaDataHora range.
        /// </summary>
        private string _remessaGeradaDataHoraDe = string.Empty;

        public string RemessaGeradaDataHoraDe
        {
            get { return _remessaGeradaDataHoraDe; }
            set
            {
                if (!string.Equals(_remessaGeradaDataHoraDe, value))
                {
                    _remessaGeradaDataHoraDe = value;
                    PropertyHasChanged("RemessaGeradaDataHoraDe");
                }
            }
        }

        #endregion RemessaGeradaDataHoraDe

        #region RemessaGeradaDataHoraAte

        /// <summary>
        /// Upper bound of the RemessaGeradaDataHora range.
        /// </summary>
        private string _remessaGeradaDataHoraAte = string.Empty;

        public string RemessaGeradaDataHoraAte
        {
            get { return _remessaGeradaDataHoraAte; }
            set
            {
                if (!string.Equals(_remessaGeradaDataHoraAte, value))
                {
                    _remessaGeradaDataHoraAte = value;
                    PropertyHasChanged("RemessaGeradaDataHoraAte");
                }
            }
        }

        #endregion RemessaGeradaDataHoraAte

        #region EmailEnviado

        /// <summary>
        /// Flag criterion matched exactly with LIKE and no wildcards.
        /// </summary>
        private string _emailEnviado = string.Empty;

        public string EmailEnviado
        {
            get { return _emailEnviado; }
            set
            {
                if (!string.Equals(_emailEnviado, value))
                {
                    _emailEnviado = value;
                    PropertyHasChanged("EmailEnviado");
                }
            }
        }

        #endregion EmailEnviado
        #region EmailEnviadoDataHoraDe

        /// <summary>
        /// Lower bound of the EmailEnviadoDataHora range.
        /// </summary>
        private string _emailEnviadoDataHoraDe = string.Empty;

        public string EmailEnviadoDataHoraDe
        {
            get { return _emailEnviadoDataHoraDe; }
            set
            {
                if (!string.Equals(_emailEnviadoDataHoraDe, value))
                {
                    _emailEnviadoDataHoraDe = value;
                    PropertyHasChanged("EmailEnviadoDataHoraDe");
                }
            }
        }

        #endregion EmailEnviadoDataHoraDe

        #region EmailEnviadoDataHoraAte

        /// <summary>
        /// Upper bound of the EmailEnviadoDataHora range.
        /// </summary>
        private string _emailEnviadoDataHoraAte = string.Empty;

        public string EmailEnviadoDataHoraAte
        {
            get { return _emailEnviadoDataHoraAte; }
            set
            {
                if (!string.Equals(_emailEnviadoDataHoraAte, value))
                {
                    _emailEnviadoDataHoraAte = value;
                    PropertyHasChanged("EmailEnviadoDataHoraAte");
                }
            }
        }

        #endregion EmailEnviadoDataHoraAte


        #region Registrado

        /// <summary>
        /// Flag criterion matched exactly with LIKE and no wildcards.
        /// </summary>
        private string _registrado = string.Empty;

        public string Registrado
        {
            get { return _registrado; }
            set
            {
                if (!string.Equals(_registrado, value))
                {
                    _registrado = value;
                    PropertyHasChanged("Registrado");
                }
            }
        }
        #endregion Registrado


        #region ClienteCpfCnpj

        private string _clienteCpfCnpj = string.Empty;

        public string ClienteCpfCnpj
        {
            get { return _clienteCpfCnpj; }
            set
            {
                // The value passes through FormatHelpers.FormatarCpfCnpj before the comparison, so
                // both the change check and the stored value use the helper's output rather than
                // the raw input. Two differently typed inputs that format alike raise no second
                // notification, and GetFilter searches for the formatted text as a contains match.
                value = FormatHelpers.FormatarCpfCnpj(value);
                if (!string.Equals(_clienteCpfCnpj, value))
                {
                    _clienteCpfCnpj = value;
                    PropertyHasChanged("ClienteCpfCnpj");
                }
            }
        }

        #endregion ClienteCpfCnpj
        
        #region ClienteNomeRazaoSocial

        /// <summary>
        /// Contains match on the escaped name.
        /// </summary>
        private string _clienteNomeRazaoSocial = string.Empty;

        public string ClienteNomeRazaoSocial
        {
            get { return _clienteNomeRazaoSocial; }
            set
            {
                if (!string.Equals(_clienteNomeRazaoSocial, value))
                {
                    _clienteNomeRazaoSocial = value;
                    PropertyHasChanged("ClienteNomeRazaoSocial");
                }
            }
        }
        #endregion ClienteNomeRazaoSocial   
     
        #region ClienteNomeFantasia

        /// <summary>
        /// Contains match on the escaped trade name.
        /// </summary>
        private string _clienteNomeFantasia = string.Empty;

        public string ClienteNomeFantasia
        {
            get { return _clienteNomeFantasia; }
            set
            {
                if (!string.Equals(_clienteNomeFantasia, value))
                {
                    _clienteNomeFantasia = value;
                    PropertyHasChanged("ClienteNomeFantasia");
                }
            }
        }
        #endregion ClienteNomeFantasia     
        
        #region UnidadeOrganizacional

        /// <summary>
        /// Guid.Empty means no filter. Any other Guid becomes an UnidadeOrganizacionalId clause
        /// using LIKE with no wildcards.
        /// </summary>
        private Guid _unidadeOrganizacional = System.Guid.Empty;

        public Guid UnidadeOrganizacional
        {
            get { return _unidadeOrganizacional; }
            set
            {
                if (!_unidadeOrganizacional.Equals(value))
                {
                    _unidadeOrganizacional = value;
                    PropertyHasChanged("UnidadeOrganizacionalId");
                }
            }
        }

        #endregion UnidadeOrganizacional
        
        #region ValorAbatimento

        /// <summary>
        /// Contains match on text, like the other amounts.
        /// </summary>
        private string _valorAbatimento = string.Empty;

        public string ValorAbatimento
        {
            get { return _valorAbatimento; }
            set
            {
                if (!string.Equals(_valorAbatimento, value))
                {
                    _valorAbatimento = value;
                    PropertyHasChanged("ValorAbatimento");
                }
            }
        }
        
        #endregion

        #region GenericFilter

        /// <summary>
        /// Free text searched across many columns at once. GetFilter appends it last, as a
        /// parenthesized OR group, so any one column containing the text is enough while the other
        /// criteria must still all hold.
        /// </summary>
        private string _genericFilter = string.Empty;

        public string GenericFilter
        {
            get
            {
                return _genericFilter;
            }

            set 
            {
                // The != operator on strings compares values, so this behaves like the
                // string.Equals guard in the other setters.
                if (_genericFilter != value)
                {
                    _genericFilter = value;
                    PropertyHasChanged("GenericFilter");   
                }
            }
        }
        #endregion 
        #region UltimaAlteracaoDataHora
        private string _ultimaAlteracaoDataHora = string.Empty;

        /// <summary>
        /// Holds a single day, not a range. GetFilter reads it with DateTime.TryParse and searches
        /// from that moment up to one day later.
        /// </summary>
        public string UltimaAlteracaoDataHora
        {
            get { return _ultimaAlteracaoDataHora; }
            set
            {
                // Turning null into an empty string keeps the field non-null, which the instance
                // Equals call below needs. The three properties after this one do the same.
                if (value == null) value = string.Empty;

                if (!_ultimaAlteracaoDataHora.Equals(value))
                {
                    _ultimaAlteracaoDataHora = value;
                    PropertyHasChanged("UltimaAlteracaoDataHora");
                }
            }
        }
        #endregion

        #region UltimaAlteracaoUsuario

        private string _ultimaAlteracaoUsuario = string.Empty;

        /// <summary>
        /// Contains match on the escaped user name. It is also one of the columns the generic
        /// filter searches.
        /// </summary>
        public string UltimaAlteracaoUsuario
        {
            get { return _ultimaAlteracaoUsuario; }
            set
            {
                if (value == null) value = string.Empty;

                if (!_ultimaAlteracaoUsuario.Equals(value))
                {
                    _ultimaAlteracaoUsuario = value;
                    PropertyHasChanged("UltimaAlteracaoUsuario");
                }
            }
        }
        #endregion

        #region EntradaDataHora

        private string _entradaDataHora = string.Empty;

        /// <summary>
        /// Same one-day window as UltimaAlteracaoDataHora, applied to EntradaDataHora.
        /// </summary>
        public string EntradaDataHora
        {
            get { return _entradaDataHora; }
            set
            {
                if (value == null) value = string.Empty;

                if (!_entradaDataHora.Equals(value))
                {
                    _entradaDataHora = value;
                    PropertyHasChanged("EntradaDataHora");
                }
            }
        }
        #endregion

        #region EntradaUsuario

        private string _entradaUsuario = string.Empty;

        /// <summary>
        /// Contains match on the escaped user name. It is also one of the columns the generic
        /// filter searches.
        /// </summary>
        public string EntradaUsuario
        {
            get { return _entradaUsuario; }
            set
            {
                if (value == null) value = string.Empty;

                if (!_entradaUsuario.Equals(value))
                {
                    _entradaUsuario = value;
                    PropertyHasChanged("EntradaUsuario");
                }
            }
        }
        #endregion

        #endregion Propriedades

        #region Construtores/Fábricas

        private BoletoPesquisa()
        { /* require use of factory methods */ }

        /// <summary>
        /// Returns a fresh object with every criterion at its no-filter value: empty strings,
        /// Guid.Empty for the three Guids and -1 for SituacaoCodigo. Calling GetFilter on it right
        /// away yields an empty filter.
        /// </summary>
        public static BoletoPesquisa New()
        {
            return new BoletoPesquisa();
        }

        #endregion Construtores/Fábricas

        #region Métodos
        
        /// <summary>
        /// Monta o filtro de pesquisa
        /// </summary>
        /// <returns></returns>
        public string GetFilter()
        {
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");

            // Each filled criterion appends one clause ending in " AND\r\n". The trailing
            // connector is trimmed only after all clauses are in.
            StringBuilder strbFilter = new StringBuilder();

            // The order of these checks only shapes the layout of the text. The generic group,
            // however, must stay last, because the trimming at the end expects the text to close
            // with it.
            if (_contaBancariaId != System.Guid.Empty)
            {
                // string.Format writes the Guid in its default hyphenated form, and that text is
                // the pattern LIKE must match.
                strbFilter.Append(string.Format("ContaBancariaId LIKE '{0}' AND\r\n", _contaBancariaId));
            }

            if (_clienteId != System.Guid.Empty)
            {
                strbFilter.Append(string.Format("ClienteId = '{0}' AND\r\n", _clienteId));
            }

            // Empty text skips the criterion. Every string criterion below is tested the same way,
            // except the two DataHora day fields, which use IsNullOrEmpty.
            if (_numeroDocumento != string.Empty)
            {
                strbFilter.Append(string.Format("NumeroDocumento LIKE '%{0}%' AND\r\n", EscaparTexto(_numeroDocumento)));
            }

            if (_nossoNumero != string.Empty)
            {
                strbFilter.Append(string.Format("NossoNumero LIKE '%{0}%' AND\r\n", EscaparTexto(_nossoNumero)));
            }

            if (_moeda != string.Empty)
            {
                strbFilter.Append(string.Format("Moeda LIKE '%{0}%' AND\r\n", EscaparTexto(_moeda)));
            }

            if (_valorDocumento != string.Empty)
            {
                strbFilter.Append(string.Format("ValorDocumento LIKE '%{0}%' AND\r\n", EscaparTexto(_valorDocumento)));
            }
           
            if (_especie != string.Empty)
            {
                strbFilter.Append(string.Format("Especie LIKE '%{0}%' AND\r\n", EscaparTexto(_especie)));
            }

            if (_documentoDataDe != string.Empty)
            {
                // Convert.ToDateTime reads the text with the current culture, and ToString("s")
                // rewrites it as yyyy-MM-ddTHH:mm:ss. This gives the quoted value one fixed layout
                // whatever culture the user typed in.
                strbFilter.Append(string.Format("DocumentoData >= '{0}' AND\r\n", Convert.ToDateTime(_documentoDataDe).ToString("s")));
            }

            if (_documentoDataAte != string.Empty)
            {
                strbFilter.Append(string.Format("DocumentoData <= '{0}' AND\r\n", Convert.ToDateTime(_documentoDataAte).ToString("s")));
            }

            if (_emitido != string.Empty)
            {
                // No % around the value, so this is an exact-text match rather than a contains
                // match.
                strbFilter.Append(string.Format("Emitido LIKE '{0}' AND\r\n", EscaparTexto(_emitido)));
            }
            if (_emitidoDataHoraDe != string.Empty)
            {
                strbFilter.Append(string.Format("EmitidoDataHora >= '{0}' AND\r\n", Convert.ToDateTime(_emitidoDataHoraDe).ToString("s")));
            }

            if (_emitidoDataHoraAte != string.Empty)
            {
                strbFilter.Append(string.Format("EmitidoDataHora <= '{0}' AND\r\n", Convert.ToDateTime(_emitidoDataHoraAte).ToString("s")));
            }

            if (_limiteDescontoDataDe != string.Empty)
            {
                strbFilter.Append(string.Format("LimiteDescontoData >= '{0}' AND\r\n", Convert.ToDateTime(_limiteDescontoDataDe).ToString("s")));
            }

            if (_limiteDescontoDataAte != string.Empty)
            {
                strbFilter.Append(string.Format("LimiteDescontoData <= '{0}' AND\r\n", Convert.ToDateTime(_limiteDescontoDataAte).ToString("s")));
            }

            if (_vencimentoDataDe != string.Empty)
            {
                // When both due-date bounds were set through the properties, the adjustment
                // methods keep this lower bound no later than the upper one, so these two clauses
                // describe a non-inverted range.
                strbFilter.Append(string.Format("VencimentoData >= '{0}' AND\r\n", Convert.ToDateTime(_vencimentoDataDe).ToString("s")));
            }

            if (_vencimentoDataAte != string.Empty)
            {
                strbFilter.Append(string.Format("VencimentoData <= '{0}' AND\r\n", Convert.ToDateTime(_vencimentoDataAte).ToString("s")));
            }

            if (_diasBaixaDevolucao != string.Empty)
            {
                // Numeric criteria kept as text go through EscaparTexto and are matched exactly,
                // without wildcards.
                strbFilter.Append(string.Format("DiasBaixaDevolucao LIKE '{0}' AND\r\n", EscaparTexto(_diasBaixaDevolucao)));
            }

            if (_diasProtesto != string.Empty)
            {
                strbFilter.Append(string.Format("DiasProtesto LIKE '{0}' AND\r\n", EscaparTexto(_diasProtesto)));
            }

            if (_percentualDesconto != string.Empty)
            {
                strbFilter.Append(string.Format("PercentualDesconto LIKE '{0}' AND\r\n", EscaparTexto(_percentualDesconto)));
            }

            if (_percentualMultaAtraso != string.Empty)
            {
                strbFilter.Append(string.Format("PercentualMultaAtraso LIKE '{0}' AND\r\n", EscaparTexto(_percentualMultaAtraso)));
            }

            if (_percentualJurosDiaAtraso != string.Empty)
            {
                strbFilter.Append(string.Format("PercentualJurosDiaAtraso LIKE '{0}' AND\r\n", EscaparTexto(_percentualJurosDiaAtraso)));
            }

            // The instruction fields use % on both sides, so each one is a contains match.
            if (_instrucaoCobranca1 != string.Empty)
            {
                strbFilter.Append(string.Format("InstrucaoCobranca1 LIKE '%{0}%' AND\r\n", EscaparTexto(_instrucaoCobranca1)));
            }
            if (_instrucaoCobranca2 != string.Empty)
            {
                strbFilter.Append(string.Format("InstrucaoCobranca2 LIKE '%{0}%' AND\r\n", EscaparTexto(_instrucaoCobranca2)));
            }
            if (_instrucaoCobranca3 != string.Empty)
            {
                strbFilter.Append(string.Format("InstrucaoCobranca3 LIKE '%{0}%' AND\r\n", EscaparTexto(_instrucaoCobranca3)));
            }
            
            if (_instrucoesCaixa != string.Empty)
            {
                strbFilter.Append(string.Format("InstrucoesCaixa LIKE '%{0}%' AND\r\n", EscaparTexto(_instrucoesCaixa)));
            }

            if (_mensagemReciboSacado != string.Empty)
            {
                strbFilter.Append(string.Format("MensagemReciboSacado LIKE '%{0}%' AND\r\n", EscaparTexto(_mensagemReciboSacado)));
            }
            
            // Exact flag match, like Emitido.
            if (_pago != string.Empty)
            {
                strbFilter.Append(string.Format("Pago LIKE '{0}' AND\r\n", EscaparTexto(_pago)));
            }

            if (_pagoDataDe != string.Empty)
            {
                strbFilter.Append(string.Format("PagoData >= '{0}' AND\r\n", Convert.ToDateTime(_pagoDataDe).ToString("s")));
            }

            if (_pagoDataAte != string.Empty)
            {
                strbFilter.Append(string.Format("PagoData <= '{0}' AND\r\n", Convert.ToDateTime(_pagoDataAte).ToString("s")));
            }

            // Amount criteria are contains matches on the column's text form.
            if (_valorPago != string.Empty)
            {
                strbFilter.Append(string.Format("ValorPago LIKE '%{0}%' AND\r\n", EscaparTexto(_valorPago)));
            }

            if (_valorJurosPago != string.Empty)
            {
                strbFilter.Append(string.Format("ValorJurosPago LIKE '%{0}%' AND\r\n", EscaparTexto(_valorJurosPago)));
            }

            if (_valorMultaPago != string.Empty)
            {
                strbFilter.Append(string.Format("ValorMultaPago LIKE '%{0}%' AND\r\n", EscaparTexto(_valorMultaPago)));
            }

            if (_valorTaxaCobranca != string.Empty)
            {
                strbFilter.Append(string.Format("ValorTaxaCobranca LIKE '%{0}%' AND\r\n", EscaparTexto(_valorTaxaCobranca)));
            }
            
            if (_valorAbatimento != string.Empty)
            {
                strbFilter.Append(string.Format("ValorAbatimento LIKE '%{0}%' AND\r\n", EscaparTexto(_valorAbatimento)));
            }

            if (_baixaGerada != string.Empty)
            {
                strbFilter.Append(string.Format("BaixaGerada LIKE '{0}' AND\r\n", EscaparTexto(_baixaGerada)));
            }

            if (_baixaGeradaDataHoraDe != string.Empty)
            {
                strbFilter.Append(string.Format("BaixaGeradaDataHora >= '{0}' AND\r\n", Convert.ToDateTime(_baixaGeradaDataHoraDe).ToString("s")));
            }

            if (_baixaGeradaDataHoraAte != string.Empty)
            {
                strbFilter.Append(string.Format("BaixaGeradaDataHora <= '{0}' AND\r\n", Convert.ToDateTime(_baixaGeradaDataHoraAte).ToString("s")));
            }

            if (_baixado != string.Empty)
            {
                strbFilter.Append(string.Format("Baixado LIKE '{0}' AND\r\n", EscaparTexto(_baixado)));
            }

            if (_baixadoDataHoraDe != string.Empty)
            {
                strbFilter.Append(string.Format("BaixadoDataHora >= '{0}' AND\r\n", Convert.ToDateTime(_baixadoDataHoraDe).ToString("s")));
            }

            if (_baixadoDataHoraAte != string.Empty)
            {
                strbFilter.Append(string.Format("BaixadoDataHora <= '{0}' AND\r\n", Convert.ToDateTime(_baixadoDataHoraAte).ToString("s")));
            }

            if (_baixadoMotivo != string.Empty)
            {
                strbFilter.Append(string.Format("BaixadoMotivo LIKE '{0}' AND\r\n", EscaparTexto(_baixadoMotivo)));
            }

            // The int is written straight into the text without escaping, and any value of 0 or
            // more counts as a filter.
            if (_situacaoCodigo > -1)
            {
                strbFilter.Append(string.Format("SituacaoCodigo LIKE '{0}' AND\r\n", _situacaoCodigo));
            }

            if (_situacaoDescricao != string.Empty)
            {
                strbFilter.Append(string.Format("SituacaoDescricao LIKE '%{0}%' AND\r\n", EscaparTexto(_situacaoDescricao)));
            }

            if (_situacaoDataDe != string.Empty)
            {
                strbFilter.Append(string.Format("SituacaoData >= '{0}' AND\r\n", Convert.ToDateTime(_situacaoDataDe).ToString("s")));
            }

            if (_situacaoDataAte != string.Empty)
            {
                strbFilter.Append(string.Format("SituacaoData <= '{0}' AND\r\n", Convert.ToDateTime(_situacaoDataAte).ToString("s")));
            }

            if (_impresso != string.Empty)
            {
                strbFilter.Append(string.Format("Impresso LIKE '{0}' AND\r\n", EscaparTexto(_impresso)));
            }

            if (_impressoDataHoraDe != string.Empty)
            {
                strbFilter.Append(string.Format("ImpressoDataHora >= '{0}' AND\r\n", Convert.ToDateTime(_impressoDataHoraDe).ToString("s")));
            }

            if (_impressoDataHoraAte != string.Empty)
            {
                strbFilter.Append(string.Format("ImpressoDataHora <= '{0}' AND\r\n", Convert.ToDateTime(_impressoDataHoraAte).ToString("s")));
            }

            if (_remessaPendente != string.Empty)
            {                
                // The group carries its own line break after OR and compares RemessaGerada with
                // the literal text 0. The outer parentheses keep the OR from mixing with the
                // surrounding ANDs.
                strbFilter.Append(string.Format("(RemessaPendente LIKE '{0}' OR\r\n RemessaGerada LIKE '0') AND\r\n", EscaparTexto(_remessaPendente)));                
            }

            if (_remessaGerada != string.Empty)
            {
                strbFilter.Append(string.Format("RemessaGerada LIKE '{0}' AND\r\n", EscaparTexto(_remessaGerada)));
            }

            if (_remessaGeradaDataHoraDe != string.Empty)
            {
                strbFilter.Append(string.Format("RemessaGeradaDataHora >= '{0}' AND\r\n", Convert.ToDateTime(_remessaGeradaDataHoraDe).ToString("s")));
            }

            if (_remessaGeradaDataHoraAte != string.Empty)
            {
                strbFilter.Append(string.Format("RemessaGeradaDataHora <= '{0}' AND\r\n", Convert.ToDateTime(_remessaGeradaDataHoraAte).ToString("s")));
            }

            if (_emailEnviado != string.Empty)
            {
                strbFilter.Append(string.Format("EmailEnviado LIKE '{0}' AND\r\n", EscaparTexto(_emailEnviado)));
            }

            if (_emailEnviadoDataHoraDe != string.Empty)
            {
                strbFilter.Append(string.Format("EmailEnviadoDataHora >= '{0}' AND\r\n", Convert.ToDateTime(_emailEnviadoDataHoraDe).ToString("s")));
            }

            if (_emailEnviadoDataHoraAte != string.Empty)
            {
                strbFilter.Append(string.Format("EmailEnviadoDataHora <= '{0}' AND\r\n", Convert.ToDateTime(_emailEnviadoDataHoraAte).ToString("s")));
            }

            if (_registrado != string.Empty)
            {
                strbFilter.Append(string.Format("Registrado LIKE '{0}' AND\r\n", EscaparTexto(_registrado)));
            }

            // _clienteCpfCnpj already holds the setter's formatted form, so the search text is
            // that formatted value.
            if (_clienteCpfCnpj != string.Empty)
            {
                strbFilter.Append(string.Format("ClienteCpfCnpj LIKE '%{0}%' AND\r\n", EscaparTexto(_clienteCpfCnpj)));
            }
            
            if (_clienteNomeRazaoSocial != string.Empty)
            {
                strbFilter.Append(string.Format("ClienteNomeRazaoSocial LIKE '%{0}%' AND\r\n", EscaparTexto(_clienteNomeRazaoSocial)));
            }
            
            if (_clienteNomeFantasia != string.Empty)
            {
                strbFilter.Append(string.Format("ClienteNomeFantasia LIKE '%{0}%' AND\r\n", EscaparTexto(_clienteNomeFantasia)));
            }
            
            if (_unidadeOrganizacional != System.Guid.Empty)
            {
                // Guid text in its default form, matched with LIKE and no wildcards.
                strbFilter.Append(string.Format("UnidadeOrganizacionalId LIKE '{0}' AND\r\n", _unidadeOrganizacional.ToString()));
            }

            if (!string.IsNullOrEmpty(_ultimaAlteracaoDataHora))
            {
                // TryParse leaves the out value at DateTime.MinValue when the text cannot be read.
                // Unreadable text therefore adds no clause instead of throwing, unlike the range
                // fields above.
                DateTime _dtUltimaAlteracaoDataHora = DateTime.MinValue;
                DateTime.TryParse(_ultimaAlteracaoDataHora, out _dtUltimaAlteracaoDataHora);                
                // Builds a window of one day from the parsed moment. Text read as a day at
                // midnight yields >= that midnight and < the next midnight; text with a time
                // starts the window at that time instead.
                if (_dtUltimaAlteracaoDataHora != DateTime.MinValue)
                    strbFilter.Append(string.Format("UltimaAlteracaoDataHora >= '{0}' AND UltimaAlteracaoDataHora < '{1}' AND\r\n", _dtUltimaAlteracaoDataHora.ToString("s"), _dtUltimaAlteracaoDataHora.AddDays(1).ToString("s")));
            }

            // Contains match on the escaped user name.
            if (_ultimaAlteracaoUsuario != string.Empty)
            {
                strbFilter.Append(string.Format("UltimaAlteracaoUsuario LIKE '%{0}%' AND\r\n", EscaparTexto(_ultimaAlteracaoUsuario)));
            }

            if (!string.IsNullOrEmpty(_entradaDataHora))
            {
                // Same one-day window and silent skip on unreadable text as
                // UltimaAlteracaoDataHora.
                DateTime _dtEntradaDataHora = DateTime.MinValue;
                DateTime.TryParse(_entradaDataHora, out _dtEntradaDataHora);                
                if (_dtEntradaDataHora != DateTime.MinValue)
                    strbFilter.Append(string.Format("EntradaDataHora >= '{0}' AND EntradaDataHora < '{1}' AND\r\n", _dtEntradaDataHora.ToString("s"), _dtEntradaDataHora.AddDays(1).ToString("s")));
            }

            // Contains match on the escaped user name.
            if (_entradaUsuario != string.Empty)
            {
                strbFilter.Append(string.Format("EntradaUsuario LIKE '%{0}%' AND\r\n", EscaparTexto(_entradaUsuario)));
            }            

            // The generic group is built only when free text was given, and always after every
            // other clause.
            if (_genericFilter != string.Empty)
            {
                // Escaped once and reused for all but one term of the group.
                string genericFilter = EscaparTexto(_genericFilter);

                // The group opens right after the previous clause's AND, or at the very start when
                // it is alone. It therefore joins the other criteria with AND, while its terms
                // join each other with OR.
                strbFilter.Append("(");

                strbFilter.Append(string.Format("Id LIKE '%{0}%' OR\r\n", genericFilter));
                strbFilter.Append(string.Format("NumeroDocumento LIKE '%{0}%' OR\r\n", genericFilter));                
                strbFilter.Append(string.Format("NossoNumero LIKE '%{0}%' OR\r\n", genericFilter));
                strbFilter.Append(string.Format("ValorDocumento LIKE '%{0}%' OR\r\n", genericFilter));
                strbFilter.Append(string.Format("ValorPago LIKE '%{0}%' OR\r\n", genericFilter));

                strbFilter.Append(string.Format("SituacaoDescricao LIKE '%{0}%' OR\r\n", genericFilter));
                // This term uses the input formatted as ClienteCpfCnpj's setter formats it,
                // escaped afterwards, so a search typed in either form is compared against the
                // formatted column text.
                strbFilter.Append(string.Format("ClienteCpfCnpj LIKE '%{0}%' OR\r\n", EscaparTexto(FormatHelpers.FormatarCpfCnpj(_genericFilter))));
                strbFilter.Append(string.Format("ClienteNomeRazaoSocial LIKE '%{0}%' OR\r\n", genericFilter));
                strbFilter.Append(string.Format("ClienteNomeFantasia LIKE '%{0}%' OR\r\n", genericFilter));
                strbFilter.Append(string.Format("UltimaAlteracaoUsuario LIKE '%{0}%' OR\r\n", genericFilter));
                strbFilter.Append(string.Format("EntradaUsuario LIKE '%{0}%' OR\r\n", genericFilter));                

                // The group's last term still ends in " OR\r\n", so the text now ends in "
                // OR\r\n)". The second trim below handles that ending.
                strbFilter.Append(")");
            }


            // Here the text is either empty, ends in " AND\r\n" when no generic group was added,
            // or ends in " OR\r\n)" when one was.
            string tmpFilter = strbFilter.ToString();
            // Removing the last five characters deletes AND and the line break but leaves the
            // space. Example: "Moeda LIKE '%BRL%' AND\r\n" becomes "Moeda LIKE '%BRL%' ".
            if (tmpFilter != string.Empty && tmpFilter.Substring(tmpFilter.Length - 6, 6) == " AND\r\n")
            {
                tmpFilter = tmpFilter.Remove(tmpFilter.Length - 5, 5);
            }
            
            // With the generic group last, Remove(Length - 5, 4) deletes OR and the line break but
            // keeps the space and the closing parenthesis: "... LIKE '%x%' OR\r\n)" becomes "...
            // LIKE '%x%' )". When no criterion is filled, both checks are skipped and the filter
            // is empty.
            if (tmpFilter != string.Empty && tmpFilter.Substring(tmpFilter.Length - 6, 6) == " OR\r\n)")
            {
                tmpFilter = tmpFilter.Remove(tmpFilter.Length - 5, 4);//Remove o " OR\r\n"
            }

            // Saved so the read-only Filter property returns this same text until the next call.
            _filter = tmpFilter;

            return _filter;
        }

        /// <summary>
        /// Doubles each single quote so that a value like abc'd stays inside its quoted literal as
        /// abc''d. % and _ are left as typed and keep their LIKE meaning. Null is returned as null,
        /// and string.Format writes a null argument as empty text.
        /// </summary>
        private static string EscaparTexto(string valor)
        {
            return valor == null ? valor : valor.Replace("'", "''");
        }
        
        /// <summary>
        /// Called after VencimentoDataAte changes, and does nothing unless both bounds hold dates.
        /// When the upper bound is earlier, it copies it into the lower bound through
        /// VencimentoDataDe_Edit. That set triggers AjustarDataAte, which finds the bounds no
        /// longer inverted and stops, so the chain ends after one step.
        /// </summary>
        private void AjustarDataDe()
        {
            if (VencimentoDataDe_Edit.HasValue)
            {
                if (VencimentoDataAte_Edit.HasValue)
                {
                    if (VencimentoDataAte_Edit.Value < VencimentoDataDe_Edit.Value)
                    {
                        // Going through the _Edit setter stores the short date text and raises the
                        // normal change notification for VencimentoDataDe.
                        VencimentoDataDe_Edit = VencimentoDataAte_Edit.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Called after VencimentoDataDe changes, mirroring AjustarDataDe. When both bounds hold
        /// dates and the lower one is later, the upper bound is raised to it. Example: with Ate on
        /// day 5, setting De to day 10 makes Ate day 10, and the nested AjustarDataDe call then
        /// finds nothing to change.
        /// </summary>
        private void AjustarDataAte()
        {
            if (VencimentoDataDe_Edit.HasValue)
            {
                if (VencimentoDataAte_Edit.HasValue)
                {
                    if (VencimentoDataDe_Edit.Value > VencimentoDataAte_Edit.Value)
                    {
                        VencimentoDataAte_Edit = VencimentoDataDe_Edit.Value;
                    }
                }
            }
        }
        #endregion Métodos
    }
}
