/*
 * Gathers a selection of contracts into one editable object so that one change can be applied to
 * all of them. DataPortal_Create stores the list, CompararCamposDiferentesDosContratos marks each
 * field whose value is not the same across the list, SetarValoresDefaultDeCamposIguais fills the
 * agreeing fields from the first contract, and the validation rules are checked. Each field keeps
 * a value, a Changed flag that only its public setter raises, a Diff flag and a background colour.
 * SalvarTodos or Salvar later copies only the fields with Changed set into each Contrato and its
 * ContratoDadoFiscal and saves both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Csla;
using Csla.Data;
using Csla.Validation;

using CoreLibrary;
using Mensagens;

namespace FinanceiroLibrary.Contratos
{
    /// <summary>
    /// Edit object for a batch of contracts, built only through New and the data portal. Its own
    /// DataPortal_Insert and DataPortal_Update have empty bodies, so changes reach storage through
    /// SalvarTodos or Salvar, which save the underlying Contrato and ContratoDadoFiscal objects.
    /// </summary>
    [Serializable()]
    public class ContratoEdicaoMultipla : BusinessBase<ContratoEdicaoMultipla>
    {
        #region Lista de Contratos Selecionados

        /// <summary>
        /// Contracts chosen for bulk editing, set once in DataPortal_Create from the criteria.
        /// Index 0 is the reference contract: its values become the defaults for fields that agree,
        /// and its unit name is shown by UnidadeOrganizacionalNome.
        /// </summary>
        private List<ContratoViewChildInfo> _listaContratos;
        /// <summary>
        /// Read by the comparison and default steps during creation, by UnidadeOrganizacionalNome,
        /// and by SalvarTodos, which walks every item and reloads it by Id. Replacing the list
        /// after creation does not redo the comparison or reset the colours.
        /// </summary>
        public List<ContratoViewChildInfo> ListaContratos
        {
            get { return _listaContratos; }
            set { _listaContratos = value; }
        }
        #endregion

        #region Propriedades de controle de Changed, Diff e BkColor
        /// <summary>
        /// Each edited field has three companions in this region. Changed is raised only by the
        /// field's public setter and decides whether SalvarTodos and Salvar copy the field; Diff is
        /// raised when the selected contracts disagree on the field; BkColor shows the state to the
        /// screen. IsDirty and IsSavable find the Changed members by name through reflection, so a
        /// new field's flag must keep the Changed suffix and be a bool.
        /// </summary>
        private bool _ativoChanged;
        public bool AtivoChanged
        {
            get { return _ativoChanged; }
            set { _ativoChanged = value; }
        }
        /// <summary>
        /// Set to true by CompararCamposDiferentesDosContratos when at least two adjacent contracts
        /// in the list hold different Ativo values. Editing Ativo afterwards leaves this flag as it
        /// is.
        /// </summary>
        private bool _ativoDiff;
        public bool AtivoDiff
        {
            get { return _ativoDiff; }
            set { _ativoDiff = value; }
        }
        /// <summary>
        /// White means every selected contract agrees and the field holds their shared value;
        /// Yellow means they disagree, and the field keeps its type default; Orange means the user
        /// has set it through the public setter. SetarValoresDefaultDeCamposIguais uses White as
        /// its test for copying the first contract's value, so the comparison must run before it.
        /// </summary>
        private Color _ativoBkColor = Color.White;
        public Color AtivoBkColor
        {
            get { return _ativoBkColor; }
            set { _ativoBkColor = value; }
        }
        private bool _contatoIdChanged;
        public bool ContatoIdChanged
        {
            get { return _contatoIdChanged; }
            set { _contatoIdChanged = value; }
        }
        private bool _contatoIdDiff;
        public bool ContatoIdDiff
        {
            get { return _contatoIdDiff; }
            set { _contatoIdDiff = value; }
        }
        private Color _contatoIdBkColor = Color.White;
        public Color ContatoIdBkColor
        {
            get { return _contatoIdBkColor; }
            set { _contatoIdBkColor = value; }
        }
        private bool _resumoChanged;
        public bool ResumoChanged
        {
            get { return _resumoChanged; }
            set { _resumoChanged = value; }
        }
        private bool _resumoDiff;
        public bool ResumoDiff
        {
            get { return _resumoDiff; }
            set { _resumoDiff = value; }
        }
        private Color _resumoBkColor = Color.White;
        public Color ResumoBkColor
        {
            get { return _resumoBkColor; }
            set { _resumoBkColor = value; }
        }
        private bool _descricaoChanged;
        public bool DescricaoChanged
        {
            get { return _descricaoChanged; }
            set { _descricaoChanged = value; }
        }
        private bool _descricaoDiff;
        public bool DescricaoDiff
        {
            get { return _descricaoDiff; }
            set { _descricaoDiff = value; }
        }
        private Color _descricaoBkColor = Color.White;
        public Color DescricaoBkColor
        {
            get { return _descricaoBkColor; }
            set { _descricaoBkColor = value; }
        }
        /// <summary>
        /// The centre-of-cost value is stored on ContratoDadoFiscal, not on Contrato, when
        /// SalvarTodos or Salvar copy it back.
        /// </summary>
        private bool _centroCustoIdChanged;
        public bool CentroCustoIdChanged
        {
            get { return _centroCustoIdChanged; }
            set { _centroCustoIdChanged = value; }
        }
        private bool _centroCustoIdDiff;
        public bool CentroCustoIdDiff
        {
            get { return _centroCustoIdDiff; }
            set { _centroCustoIdDiff = value; }
        }
        private Color _centroCustoIdBkColor = Color.White;
        public Color CentroCustoIdBkColor
        {
            get { return _centroCustoIdBkColor; }
            set { _centroCustoIdBkColor = value; }
        }
        private bool _tipoApuracaoChanged;
        public bool TipoApuracaoChanged
        {
            get { return _tipoApuracaoChanged; }
            set { _tipoApuracaoChanged = value; }
        }
        private bool _tipoApuracaoDiff;
        public bool TipoApuracaoDiff
        {
            get { return _tipoApuracaoDiff; }
            set { _tipoApuracaoDiff = value; }
        }
        private Color _tipoApuracaoBkColor = Color.White;
        public Color TipoApuracaoBkColor
        {
            get { return _tipoApuracaoBkColor; }
            set { _tipoApuracaoBkColor = value; }
        }
        private bool _prazoPagamentoChanged;
        public bool PrazoPagamentoChanged
        {
            get { return _prazoPagamentoChanged; }
            set { _prazoPagamentoChanged = value; }
        }
        private bool _prazoPagamentoDiff;
        public bool PrazoPagamentoDiff
        {
            get { return _prazoPagamentoDiff; }
            set { _prazoPagamentoDiff = value; }
        }
        private Color _prazoPagamentoBkColor = Color.White;
        public Color PrazoPagamentoBkColor
        {
            get { return _prazoPagamentoBkColor; }
            set { _prazoPagamentoBkColor = value; }
        }
        private bool _valorChanged;
        public bool ValorChanged
        {
            get { return _valorChanged; }
            set { _valorChanged = value; }
        }
        private bool _valorDiff;
        public bool ValorDiff
        {
            get { return _valorDiff; }
            set { _valorDiff = value; }
        }
        private Color _valorBkColor = Color.White;
        public Color ValorBkColor
        {
            get { return _valorBkColor; }
            set { _valorBkColor = value; }
        }
        private bool _faturamentoDatasPreferenciaisChanged;
        public bool FaturamentoDatasPreferenciaisChanged
        {
            get { return _faturamentoDatasPreferenciaisChanged; }
            set { _faturamentoDatasPreferenciaisChanged = value; }
        }
        private bool _faturamentoDatasPreferenciaisDiff;
        public bool FaturamentoDatasPreferenciaisDiff
        {
            get { return _faturamentoDatasPreferenciaisDiff; }
            set { _faturamentoDatasPreferenciaisDiff = value; }
        }
        private Color _faturamentoDatasPreferenciaisBkColor = Color.White;
        public Color FaturamentoDatasPreferenciaisBkColor
        {
            get { return _faturamentoDatasPreferenciaisBkColor; }
            set { _faturamentoDatasPreferenciaisBkColor = value; }
        }
        /// <summary>
        /// Backing field for EmitirNotaFiscal, declared here next to its flags rather than with the
        /// property further down; it starts false until the defaults step copies the shared value.
        /// </summary>
        private bool _emitirNotaFiscal;
        private bool _emitirNotaFiscalChanged;
        public bool EmitirNotaFiscalChanged
        {
            get { return _emitirNotaFiscalChanged; }
            set { _emitirNotaFiscalChanged = value; }
        }
        private bool _emitirNotaFiscalDiff;
        public bool EmitirNotaFiscalDiff
        {
            get { return _emitirNotaFiscalDiff; }
            set { _emitirNotaFiscalDiff = value; }
        }
        private Color _emitirNotaFiscalBkColor = Color.White;
        public Color EmitirNotaFiscalBkColor
        {
            get { return _emitirNotaFiscalBkColor; }
            set { _emitirNotaFiscalBkColor = value; }
        }
        /// <summary>
        /// Backing field for EmitirBoleto; false unless all selected contracts share a value that
        /// the defaults step copies in, or the user sets it.
        /// </summary>
        private bool _emitirBoleto;
        private bool _emitirBoletoChanged;
        public bool EmitirBoletoChanged
        {
            get { return _emitirBoletoChanged; }
            set { _emitirBoletoChanged = value; }
        }
        private bool _emitirBoletoDiff;
        public bool EmitirBoletoDiff
        {
            get { return _emitirBoletoDiff; }
            set { _emitirBoletoDiff = value; }
        }
        private Color _emitirBoletoBkColor = Color.White;
        public Color EmitirBoletoBkColor
        {
            get { return _emitirBoletoBkColor; }
            set { _emitirBoletoBkColor = value; }
        }
        /// <summary>
        /// Backing field for EmitirRecibo, filled the same way as the two flags above.
        /// </summary>
        private bool _emitirRecibo;
        private bool _emitirReciboChanged;
        public bool EmitirReciboChanged
        {
            get { return _emitirReciboChanged; }
            set { _emitirReciboChanged = value; }
        }
        private bool _emitirReciboDiff;
        public bool EmitirReciboDiff
        {
            get { return _emitirReciboDiff; }
            set { _emitirReciboDiff = value; }
        }
        private Color _emitirReciboBkColor = Color.White;
        public Color EmitirReciboBkColor
        {
            get { return _emitirReciboBkColor; }
            set { _emitirReciboBkColor = value; }
        }
        private bool _observacaoBoletoChanged;
        public bool ObservacaoBoletoChanged
        {
            get { return _observacaoBoletoChanged; }
            set { _observacaoBoletoChanged = value; }
        }
        private bool _observacaoBoletoDiff;
        public bool ObservacaoBoletoDiff
        {
            get { return _observacaoBoletoDiff; }
            set { _observacaoBoletoDiff = value; }
        }
        private Color _observacaoBoletoBkColor = Color.White;
        public Color ObservacaoBoletoBkColor
        {
            get { return _observacaoBoletoBkColor; }
            set { _observacaoBoletoBkColor = value; }
        }
        private bool _observacoesChanged;
        public bool ObservacoesChanged
        {
            get { return _observacoesChanged; }
            set { _observacoesChanged = value; }
        }
        private bool _observacoesDiff;
        public bool ObservacoesDiff
        {
            get { return _observacoesDiff; }
            set { _observacoesDiff = value; }
        }
        private Color _observacoesBkColor = Color.White;
        public Color ObservacoesBkColor
        {
            get { return _observacoesBkColor; }
            set { _observacoesBkColor = value; }
        }
        private bool _cnaeIdChanged;
        public bool CnaeIdChanged
        {
            get { return _cnaeIdChanged; }
            set { _cnaeIdChanged = value; }
        }
        private bool _cnaeIdDiff;
        public bool CnaeIdDiff
        {
            get { return _cnaeIdDiff; }
            set { _cnaeIdDiff = value; }
        }
        private Color _cnaeIdBkColor = Color.White;
        public Color CnaeIdBkColor
        {
            get { return _cnaeIdBkColor; }
            set { _cnaeIdBkColor = value; }
        }
        private bool _cnaeServicoIdChanged;
        public bool CnaeServicoIdChanged
        {
            get { return _cnaeServicoIdChanged; }
            set { _cnaeServicoIdChanged = value; }
        }
        private bool _cnaeServicoIdDiff;
        public bool CnaeServicoIdDiff
        {
            get { return _cnaeServicoIdDiff; }
            set { _cnaeServicoIdDiff = value; }
        }
        private Color _cnaeServicoIdBkColor = Color.White;
        public Color CnaeServicoIdBkColor
        {
            get { return _cnaeServicoIdBkColor; }
            set { _cnaeServicoIdBkColor = value; }
        }
        /// <summary>
        /// When this field's setter changes the value to anything other than
        /// TributacaoForaMunicipio, it also clears the four service-location fields below, raising
        /// their Changed flags too if they held a value.
        /// </summary>
        private bool _codigoNaturezaOperacaoChanged;
        public bool CodigoNaturezaOperacaoChanged
        {
            get { return _codigoNaturezaOperacaoChanged; }
            set { _codigoNaturezaOperacaoChanged = value; }
        }
        private bool _codigoNaturezaOperacaoDiff;
        public bool CodigoNaturezaOperacaoDiff
        {
            get { return _codigoNaturezaOperacaoDiff; }
            set { _codigoNaturezaOperacaoDiff = value; }
        }
        private Color _codigoNaturezaOperacaoBkColor = Color.White;
        public Color CodigoNaturezaOperacaoBkColor
        {
            get { return _codigoNaturezaOperacaoBkColor; }
            set { _codigoNaturezaOperacaoBkColor = value; }
        }
        /// <summary>
        /// This trio and the UfServico, MunicipioCodigoIBGE and AliquotaISSRetencao trios can all
        /// be raised as a side effect of a CodigoNaturezaOperacao change, not only by direct edits.
        /// </summary>
        private bool _municipioServicoChanged;
        public bool MunicipioServicoChanged
        {
            get { return _municipioServicoChanged; }
            set { _municipioServicoChanged = value; }
        }
        private bool _municipioServicoDiff;
        public bool MunicipioServicoDiff
        {
            get { return _municipioServicoDiff; }
            set { _municipioServicoDiff = value; }
        }
        private Color _municipioServicoBkColor = Color.White;
        public Color MunicipioServicoBkColor
        {
            get { return _municipioServicoBkColor; }
            set { _municipioServicoBkColor = value; }
        }
        private bool _ufServicoChanged;
        public bool UfServicoChanged
        {
            get { return _ufServicoChanged; }
            set { _ufServicoChanged = value; }
        }
        private bool _ufServicoDiff;
        public bool UfServicoDiff
        {
            get { return _ufServicoDiff; }
            set { _ufServicoDiff = value; }
        }
        private Color _ufServicoBkColor = Color.White;
        public Color UfServicoBkColor
        {
            get { return _ufServicoBkColor; }
            set { _ufServicoBkColor = value; }
        }
        private bool _municipioCodigoIBGEChanged;
        public bool MunicipioCodigoIBGEChanged
        {
            get { return _municipioCodigoIBGEChanged; }
            set { _municipioCodigoIBGEChanged = value; }
        }
        private bool _municipioCodigoIBGEDiff;
        public bool MunicipioCodigoIBGEDiff
        {
            get { return _municipioCodigoIBGEDiff; }
            set { _municipioCodigoIBGEDiff = value; }
        }
        private Color _municipioCodigoIBGEBkColor = Color.White;
        public Color MunicipioCodigoIBGEBkColor
        {
            get { return _municipioCodigoIBGEBkColor; }
            set { _municipioCodigoIBGEBkColor = value; }
        }
        private bool _aliquotaISSRetencaoChanged;
        public bool AliquotaISSRetencaoChanged
        {
            get { return _aliquotaISSRetencaoChanged; }
            set { _aliquotaISSRetencaoChanged = value; }
        }
        private bool _aliquotaISSRetencaoDiff;
        public bool AliquotaISSRetencaoDiff
        {
            get { return _aliquotaISSRetencaoDiff; }
            set { _aliquotaISSRetencaoDiff = value; }
        }
        private Color _aliquotaISSRetencaoBkColor = Color.White;
        public Color AliquotaISSRetencaoBkColor
        {
            get { return _aliquotaISSRetencaoBkColor; }
            set { _aliquotaISSRetencaoBkColor = value; }
        }
        private bool _dataEmissaoChanged;
        public bool DataEmissaoChanged
        {
            get { return _dataEmissaoChanged; }
            set { _dataEmissaoChanged = value; }
        }
        /// <summary>
        /// SmartDate built with true treats an empty date as the minimum date, so the DataEmissao
        /// getter returns DateTime.MinValue while no emission date is set; the date rules test the
        /// Text to tell empty from set.
        /// </summary>
        private SmartDate _dataEmissao = new SmartDate(true);
        private Color _dataEmissaoBkColor = Color.White;
        public Color DataEmissaoBkColor
        {
            get { return _dataEmissaoBkColor; }
            set { _dataEmissaoBkColor = value; }
        }
        private bool _dataEmissaoDiff;
        public bool DataEmissaoDiff
        {
            get { return _dataEmissaoDiff; }
            set { _dataEmissaoDiff = value; }
        }
        private bool _dataVencimentoChanged;
        public bool DataVencimentoChanged
        {
            get { return _dataVencimentoChanged; }
            set { _dataVencimentoChanged = value; }
        }
        /// <summary>
        /// Same empty-as-minimum SmartDate as the emission date; DataVencimentoDataRule and
        /// DataEmissaoDataRule compare the two only when both have text.
        /// </summary>
        private SmartDate _dataVencimento = new SmartDate(true);
        private Color _dataVencimentoBkColor = Color.White;
        public Color DataVencimentoBkColor
        {
            get { return _dataVencimentoBkColor; }
            set { _dataVencimentoBkColor = value; }
        }
        private bool _dataVencimentoDiff;
        public bool DataVencimentoDiff
        {
            get { return _dataVencimentoDiff; }
            set { _dataVencimentoDiff = value; }
        }
        private bool _planoContaIdChanged;
        public bool PlanoContaIdChanged
        {
            get { return _planoContaIdChanged; }
            set { _planoContaIdChanged = value; }
        }
        private bool _planoContaIdDiff;
        public bool PlanoContaIdDiff
        {
            get { return _planoContaIdDiff; }
            set { _planoContaIdDiff = value; }
        }
        private Color _planoContaIdBkColor = Color.White;
        public Color PlanoContaIdBkColor
        {
            get { return _planoContaIdBkColor; }
            set { _planoContaIdBkColor = value; }
        }
        /// <summary>
        /// These flags and colour belong to the IndicacaoContatoId property further down, whose
        /// setter raises them; SalvarTodos and Salvar read IndicacaoContratoIdChanged to decide
        /// whether to copy IndicacaoContatoId.
        /// </summary>
        private bool _indicacaoContratoIdChanged;
        public bool IndicacaoContratoIdChanged
        {
            get { return _indicacaoContratoIdChanged; }
            set { _indicacaoContratoIdChanged = value; }
        }
        private bool _indicacaoContratoIdDiff;
        public bool IndicacaoContratoIdDiff
        {
            get { return _indicacaoContratoIdDiff; }
            set { _indicacaoContratoIdDiff = value; }
        }
        private Color _indicacaoContratoIdBkColor = Color.White;
        public Color IndicacaoContratoIdBkColor
        {
            get { return _indicacaoContratoIdBkColor; }
            set { _indicacaoContratoIdBkColor = value; }
        }
        /// <summary>
        /// MesFaturamento's flags; its value takes part in MesFaturamentoRule together with
        /// TipoApuracao.
        /// </summary>
        private bool _mesFaturamentoChanged;
        public bool MesFaturamentoChanged
        {
            get { return _mesFaturamentoChanged; }
            set { _mesFaturamentoChanged = value; }
        }
        private bool _mesFaturamentoDiff;
        public bool MesFaturamentoDiff
        {
            get { return _mesFaturamentoDiff; }
            set { _mesFaturamentoDiff = value; }
        }
        private Color _mesFaturamentoBkColor = Color.White;
        public Color MesFaturamentoBkColor
        {
            get { return _mesFaturamentoBkColor; }
            set { _mesFaturamentoBkColor = value; }
        }
        #endregion

        #region Propriedades dos campos da Classe

        private bool _ativo;
        /// <summary>
        /// Every field setter in this region follows the same pattern: compare to the current
        /// value, and only on a real difference store it, raise the Changed flag, turn the colour
        /// orange and call PropertyHasChanged so CSLA marks the object and rechecks the rules for
        /// that property. Setting the same value again leaves the flag and colour untouched.
        /// </summary>
        public bool Ativo
        {
            get { return _ativo; }
            set
            {
                // The equality test keeps a repeated assignment (for example a binding writing
                // back the value it just read) from marking the field as edited.
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    _ativoChanged = true;
                    _ativoBkColor = Color.Orange;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        /// <summary>
        /// Guid.Empty is the starting value; it is replaced only if every selected contract has the
        /// same ContatoId.
        /// </summary>
        private Guid _contatoId = System.Guid.Empty;
        public Guid ContatoId
        {
            get { return _contatoId; }
            set
            {
                if (!_contatoId.Equals(value))
                {
                    _contatoId = value;
                    _contatoIdChanged = true;
                    _contatoIdBkColor = Color.Orange;
                    PropertyHasChanged("ContatoId");
                }
            }
        }

        private string _resumo = string.Empty;
        public string Resumo
        {
            get { return _resumo; }
            set
            {
                // Null becomes empty and the text is trimmed before comparing, so assigning "  abc
                // " when the field holds "abc" is not a change and does not raise ResumoChanged.
                if (value == null) value = string.Empty;
                value = value.Trim();

                // The comparison uses the trimmed value, so only a change in visible content
                // counts; the stored value is the trimmed one.
                if (!_resumo.Equals(value))
                {
                    _resumo = value;
                    _resumoChanged = true;
                    _resumoBkColor = Color.Orange;
                    PropertyHasChanged("Resumo");
                }
            }
        }

        /// <summary>
        /// Same null-to-empty and trimming rules as Resumo; the maximum length of 255 is enforced
        /// by AddCommonRules after trimming.
        /// </summary>
        private string _descricao = string.Empty;
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    _descricaoChanged = true;
                    _descricaoBkColor = Color.Orange;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        /// <summary>
        /// Copied to ContratoDadoFiscal rather than Contrato when saving.
        /// </summary>
        private Guid _centroCustoId = System.Guid.Empty;
        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
            set
            {
                if (!_centroCustoId.Equals(value))
                {
                    _centroCustoId = value;
                    _centroCustoIdChanged = true;
                    _centroCustoIdBkColor = Color.Orange;
                    PropertyHasChanged("CentroCustoId");
                }
            }
        }

        /// <summary>
        /// Unlike the other text setters, this one neither trims nor turns null into empty before
        /// comparing. MesFaturamentoRule reads this value: "A" requires a month to be set.
        /// </summary>
        private string _tipoApuracao = string.Empty;
        public string TipoApuracao
        {
            get { return _tipoApuracao; }
            set
            {
                // A change here rechecks MesFaturamentoRule through the dependency registered in
                // AddCommonRules, so switching to "A" with month 0 turns the rule's error on
                // immediately.
                if (!_tipoApuracao.Equals(value))
                {
                    _tipoApuracao = value;
                    _tipoApuracaoChanged = true;
                    _tipoApuracaoBkColor = Color.Orange;
                    PropertyHasChanged("TipoApuracao");
                }
            }
        }

        /// <summary>
        /// Plain integer field; zero is both the start value and the value kept when the selected
        /// contracts disagree.
        /// </summary>
        private int _prazoPagamento = 0;
        public int PrazoPagamento
        {
            get { return _prazoPagamento; }
            set
            {
                if (!_prazoPagamento.Equals(value))
                {
                    _prazoPagamento = value;
                    _prazoPagamentoChanged = true;
                    _prazoPagamentoBkColor = Color.Orange;
                    PropertyHasChanged("PrazoPagamento");
                }
            }
        }

        /// <summary>
        /// Numeric view of the value; ValorString writes the same backing field, and both raise
        /// ValorChanged.
        /// </summary>
        private decimal _valor = decimal.Zero;
        public decimal Valor
        {
            get { return _valor; }
            set
            {
                if (!_valor.Equals(value))
                {
                    _valor = value;
                    _valorChanged = true;
                    _valorBkColor = Color.Orange;
                    PropertyHasChanged("Valor");
                }
            }
        }
        /// <summary>
        /// Text view of Valor for input controls: zero shows as an empty string and any other
        /// amount uses decimal.ToString in the current culture.
        /// </summary>
        public string ValorString
        {
            get
            {
                // Because zero maps to empty, a field holding 0 and a field never filled look the
                // same on screen.
                if (_valor == decimal.Zero)
                    return string.Empty;
                else
                    return _valor.ToString();
            }
            set
            {
                // Null is treated as an empty entry, which the code below turns into zero.
                if (value == null) value = string.Empty;

                // Compares text with text, so typing "5" over a shown "5" is not a change, while
                // "5.0" or "05" differ as text and go on to be parsed.
                if (!ValorString.Equals(value))
                {
                    decimal valor = new decimal();
                    // Empty input skips parsing and leaves valor at zero; non-empty input that
                    // decimal.TryParse rejects in the current culture throws ValidationException
                    // and leaves the stored value untouched. Example: "" over a stored 12 stores 0
                    // and raises ValorChanged.
                    if (value.Length > 0 && !decimal.TryParse(value, out valor))
                        throw new ValidationException("O valor informado não é valido! Informe apenas valores numéricos.");

                    // Writes the backing field directly, so only ValorString is announced here;
                    // the dependency with Valor in AddCommonRules makes the rules for Valor run as
                    // well.
                    this._valor = valor;
                    _valorChanged = true;
                    _valorBkColor = Color.Orange;
                    PropertyHasChanged("ValorString");
                }
            }
        }

        /// <summary>
        /// Free text of preferred billing days, such as "5;20"; its format and day range are
        /// checked by ValidarFaturamentoDatasPreferenciais and its length by a 50-character rule.
        /// </summary>
        private string _faturamentoDatasPreferenciais = string.Empty;
        public string FaturamentoDatasPreferenciais
        {
            get { return _faturamentoDatasPreferenciais; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_faturamentoDatasPreferenciais.Equals(value))
                {
                    _faturamentoDatasPreferenciais = value;
                    _faturamentoDatasPreferenciaisChanged = true;
                    _faturamentoDatasPreferenciaisBkColor = Color.Orange;
                    PropertyHasChanged("FaturamentoDatasPreferenciais");
                }
            }
        }

        /// <summary>
        /// Copied to ContratoDadoFiscal when saving, as are the receipt and bank-slip flags below.
        /// </summary>
        public bool EmitirNotaFiscal
        {
            get { return _emitirNotaFiscal; }
            set
            {
                if (!_emitirNotaFiscal.Equals(value))
                {
                    _emitirNotaFiscal = value;
                    _emitirNotaFiscalChanged = true;
                    _emitirNotaFiscalBkColor = Color.Orange;
                    PropertyHasChanged("EmitirNotaFiscal");
                }
            }
        }

        /// <summary>
        /// Same change pattern as EmitirNotaFiscal; saved on ContratoDadoFiscal.
        /// </summary>
        public bool EmitirRecibo
        {
            get { return _emitirRecibo; }
            set
            {
                if (!_emitirRecibo.Equals(value))
                {
                    _emitirRecibo = value;
                    _emitirReciboChanged = true;
                    _emitirReciboBkColor = Color.Orange;
                    PropertyHasChanged("EmitirRecibo");
                }
            }
        }

        /// <summary>
        /// Same change pattern; saved on ContratoDadoFiscal.
        /// </summary>
        public bool EmitirBoleto
        {
            get { return _emitirBoleto; }
            set
            {
                if (!_emitirBoleto.Equals(value))
                {
                    _emitirBoleto = value;
                    _emitirBoletoChanged = true;
                    _emitirBoletoBkColor = Color.Orange;
                    PropertyHasChanged("EmitirBoleto");
                }
            }
        }

        /// <summary>
        /// Trimmed and null-normalized like the other texts; saved on ContratoDadoFiscal with a
        /// 255-character limit.
        /// </summary>
        private string _observacaoBoleto = string.Empty;
        public string ObservacaoBoleto
        {
            get { return _observacaoBoleto; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_observacaoBoleto.Equals(value))
                {
                    _observacaoBoleto = value;
                    _observacaoBoletoChanged = true;
                    _observacaoBoletoBkColor = Color.Orange;
                    PropertyHasChanged("ObservacaoBoleto");
                }
            }
        }

        /// <summary>
        /// Saved on Contrato, unlike the bank-slip note above, with a 255-character limit.
        /// </summary>
        private string _observacoes = string.Empty;
        public string Observacoes
        {
            get { return _observacoes; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_observacoes.Equals(value))
                {
                    _observacoes = value;
                    _observacoesChanged = true;
                    _observacoesBkColor = Color.Orange;
                    PropertyHasChanged("Observacoes");
                }
            }
        }

        /// <summary>
        /// Saved on ContratoDadoFiscal along with CnaeServicoId.
        /// </summary>
        private Guid _cnaeId = System.Guid.Empty;
        public Guid CnaeId
        {
            get { return _cnaeId; }
            set
            {
                if (!_cnaeId.Equals(value))
                {
                    _cnaeId = value;
                    _cnaeIdChanged = true;
                    _cnaeIdBkColor = Color.Orange;
                    PropertyHasChanged("CnaeId");
                }
            }
        }

        /// <summary>
        /// Saved on ContratoDadoFiscal; Guid.Empty stays when the selected contracts disagree.
        /// </summary>
        private Guid _cnaeServicoId = System.Guid.Empty;
        public Guid CnaeServicoId
        {
            get { return _cnaeServicoId; }
            set
            {
                if (!_cnaeServicoId.Equals(value))
                {
                    _cnaeServicoId = value;
                    _cnaeServicoIdChanged = true;
                    _cnaeServicoIdBkColor = Color.Orange;
                    PropertyHasChanged("CnaeServicoId");
                }
            }
        }

        /// <summary>
        /// Operation nature code; its value controls whether the four service-location fields may
        /// hold data.
        /// </summary>
        private int _codigoNaturezaOperacao = 0;
        public int CodigoNaturezaOperacao
        {
            get { return _codigoNaturezaOperacao; }
            set
            {
                // No other field's setter does more than store its own value; this one also
                // rewrites dependent fields, so the order of assignments from a form can matter:
                // setting MunicipioServico before a non-matching code wipes it again.
                if (!_codigoNaturezaOperacao.Equals(value))
                {
                    _codigoNaturezaOperacao = value;
                    _codigoNaturezaOperacaoChanged = true;
                    _codigoNaturezaOperacaoBkColor = Color.Orange;

                    // For any code other than TributacaoForaMunicipio the service municipality,
                    // state, municipal code and ISS rate are reset through their public setters.
                    // Those setters raise their Changed flags only if the field held something,
                    // and then the cleared values are copied to every contract on save.
                    if (_codigoNaturezaOperacao != (int)Financeiro.CodigoNaturezaOperacaoEnum.TributacaoForaMunicipio)
                    {
                        this.MunicipioServico = string.Empty;
                        this.UfServico = string.Empty;
                        this.MunicipioCodigoIBGE = 0;
                        this.AliquotaISSRetencao = 0D;
                    }
                    // Uses base.AttributesHaveChanged instead of PropertyHasChanged with this
                    // property's name, unlike every other setter in this class.
                    base.AttributesHaveChanged();
                }
            }
        }

        /// <summary>
        /// Trimmed, null-normalized text limited to 72 characters; cleared automatically when the
        /// operation nature code leaves TributacaoForaMunicipio.
        /// </summary>
        private string _municipioServico = string.Empty;
        public string MunicipioServico
        {
            get { return _municipioServico; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_municipioServico.Equals(value))
                {
                    _municipioServico = value;
                    _municipioServicoChanged = true;
                    _municipioServicoBkColor = Color.Orange;
                    PropertyHasChanged("MunicipioServico");
                }
            }
        }

        /// <summary>
        /// Two-character limit from AddCommonRules; cleared together with the municipality.
        /// </summary>
        private string _ufServico = string.Empty;
        public string UfServico
        {
            get { return _ufServico; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_ufServico.Equals(value))
                {
                    _ufServico = value;
                    _ufServicoChanged = true;
                    _ufServicoBkColor = Color.Orange;
                    PropertyHasChanged("UfServico");
                }
            }
        }

        /// <summary>
        /// Zero is the empty value for this code; MunicipioCodigoIBGEDataRule treats 0 as not
        /// informed.
        /// </summary>
        private int _municipioCodigoIBGE = 0;
        public int MunicipioCodigoIBGE
        {
            get { return _municipioCodigoIBGE; }
            set
            {
                if (!_municipioCodigoIBGE.Equals(value))
                {
                    _municipioCodigoIBGE = value;
                    _municipioCodigoIBGEChanged = true;
                    _municipioCodigoIBGEBkColor = Color.Orange;
                    PropertyHasChanged("MunicipioCodigoIBGE");
                }
            }
        }

        
        /// <summary>
        /// Zero is the empty value; the double comparison uses exact equality, so 0.0 and a value
        /// that only rounds to zero are different.
        /// </summary>
        private double _aliquotaISSRetencao = 0D;
        public double AliquotaISSRetencao
        {
            get { return _aliquotaISSRetencao; }
            set
            {
                if (!_aliquotaISSRetencao.Equals(value))
                {
                    _aliquotaISSRetencao = value;
                    _aliquotaISSRetencaoChanged = true;
                    _aliquotaISSRetencaoBkColor = Color.Orange;
                    PropertyHasChanged("AliquotaISSRetencao");
                }
            }
        }

        /// <summary>
        /// Returns SmartDate.Date, which is DateTime.MinValue while the date is empty because of
        /// the SmartDate(true) field.
        /// </summary>
        public DateTime DataEmissao
        {
            get { return _dataEmissao.Date; }
            set
            {
                // Compares the whole DateTime, time part included, so assigning the same day with
                // a different time counts as a change.
                if (!_dataEmissao.Date.Equals(value))
                {
                    // Replaces the SmartDate with a new one built from the value; the new instance
                    // does not carry the empty-is-minimum setting of the original field.
                    _dataEmissao = new SmartDate(value);
                    _dataEmissaoChanged = true;
                    _dataEmissaoBkColor = Color.Orange;
                    PropertyHasChanged("DataEmissao");
                }
            }
        }
        /// <summary>
        /// Same behaviour as DataEmissao for the due date.
        /// </summary>
        public DateTime DataVencimento
        {
            get { return _dataVencimento.Date; }
            set
            {
                if (!_dataVencimento.Date.Equals(value))
                {
                    _dataVencimento = new SmartDate(value);
                    _dataVencimentoChanged = true;
                    _dataVencimentoBkColor = Color.Orange;
                    PropertyHasChanged("DataVencimento");
                }
            }
        }
        /// <summary>
        /// Nullable view of the emission date for controls that allow clearing it: null when the
        /// SmartDate text is empty, otherwise its date.
        /// </summary>
        public DateTime? DataEmissaoString
        {
            // Emptiness is read from Text, not from Date, because an empty date still reports a
            // minimum Date.
            get { if (String.IsNullOrEmpty(this._dataEmissao.Text)) return null; else return this._dataEmissao.Date; }
            set
            {
                if (!_dataEmissao.Equals(value))
                {
                    // Stores the date through its short date text in the current culture, which
                    // drops any time part; null stores empty text so the date becomes empty.
                    if (value.HasValue)
                        this._dataEmissao.Text = value.Value.ToShortDateString();
                    else
                        this._dataEmissao.Text = string.Empty;

                    _dataEmissaoChanged = true;
                    _dataEmissaoBkColor = Color.Orange;
                    // Both names are announced so bindings on DataEmissao and on this nullable
                    // view refresh, and the rules of both run.
                    PropertyHasChanged("DataEmissaoString");
                    PropertyHasChanged("DataEmissao");
                }
            }
        }

        /// <summary>
        /// Nullable view of the due date, working like DataEmissaoString.
        /// </summary>
        public DateTime? DataVencimentoString
        {
            // Null while the due date text is empty; otherwise the stored date.
            get { if (String.IsNullOrEmpty(this._dataVencimento.Text)) return null; else return this._dataVencimento.Date; }
            set
            {
                if (!_dataVencimento.Equals(value))
                {
                    if (value.HasValue)
                        this._dataVencimento.Text = value.Value.ToShortDateString();
                    else
                        this._dataVencimento.Text = string.Empty;

                    _dataVencimentoChanged = true;
                    _dataVencimentoBkColor = Color.Orange;
                    PropertyHasChanged("DataVencimentoString");
                    PropertyHasChanged("DataVencimento");
                }
            }
        }
        
        /// <summary>
        /// Read-only; shows the unit name of the first selected contract, or an empty string when
        /// the list has no items.
        /// </summary>
        public string UnidadeOrganizacionalNome
        {
            get
            {
                if (_listaContratos.Count > 0)
                    return _listaContratos[0].UnidadeOrganizacionalNome;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Saved on ContratoDadoFiscal.
        /// </summary>
        private Guid _planoContaId = System.Guid.Empty;
        public Guid PlanoContaId
        {
            get { return _planoContaId; }
            set
            {
                if (!_planoContaId.Equals(value))
                {
                    _planoContaId = value;
                    _planoContaIdChanged = true;
                    _planoContaIdBkColor = Color.Orange;
                    PropertyHasChanged("PlanoContaId");
                }
            }
        }

        /// <summary>
        /// The flags this setter raises are the IndicacaoContratoId ones; saved on Contrato.
        /// </summary>
        private Guid _indicacaoContatoId = new Guid();
        public Guid IndicacaoContatoId
        {
            get { return _indicacaoContatoId; }
            set
            {
                if (!_indicacaoContatoId.Equals(value))
                {
                    _indicacaoContatoId = value;
                    _indicacaoContratoIdChanged = true;
                    _indicacaoContratoIdBkColor = Color.Orange;
                    PropertyHasChanged("IndicacaoContatoId");
                }
            }
        }
        /// <summary>
        /// Billing month; zero is the empty value, which MesFaturamentoRule rejects when
        /// TipoApuracao is "A".
        /// </summary>
        private int _mesFaturamento = 0;
        public int MesFaturamento
        {
            get { return _mesFaturamento; }
            set
            {
                if (!_mesFaturamento.Equals(value))
                {
                    _mesFaturamento = value;
                    _mesFaturamentoChanged = true;
                    _mesFaturamentoBkColor = Color.Orange;
                    PropertyHasChanged("MesFaturamento");
                }
            }
        }

        #endregion
        #region Contructor

        /// <summary>
        /// Protected so instances come from New through the data portal, which then runs
        /// DataPortal_Create.
        /// </summary>
        protected ContratoEdicaoMultipla()
        {
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Wraps the selection in Criteria and asks the data portal to create the object; the list
        /// passed here becomes ListaContratos itself, not a copy made by this class.
        /// </summary>
        public static ContratoEdicaoMultipla New(List<ContratoViewChildInfo> listaContratosSelecionados)
        {
            return Csla.DataPortal.Create<ContratoEdicaoMultipla>(new Criteria(listaContratosSelecionados));
        }

        #endregion

        #region CSLA 3.8.X - Check Rules
        /// <summary>
        /// Always 0; the object represents a batch of contracts rather than one stored row, so it
        /// has no identity of its own.
        /// </summary>
        protected override object GetIdValue()
        {
            return 0;
        }
        private void AddCustomRules()
        {
        }
        /// <summary>
        /// Registers rules shared by all instances: maximum text lengths and property dependencies.
        /// </summary>
        private void AddCommonRules()
        {
            // Length limits are checked on the stored, already trimmed values, so trailing spaces
            // never count toward them.
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("FaturamentoDatasPreferenciais", 50));
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Resumo", 255));
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 255));
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("MunicipioServico", 72));
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("UfServico", 2));
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ObservacaoBoleto", 255));
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Observacoes", 255));

            // Each pair is bidirectional: a change to either property rechecks the rules of the
            // other. This links Valor with its text view, the two dates whose order is validated,
            // and the month with the calculation type it depends on.
            this.ValidationRules.AddDependantProperty("Valor", "ValorString", true);
            this.ValidationRules.AddDependantProperty("DataEmissao", "DataVencimento", true);
            this.ValidationRules.AddDependantProperty("MesFaturamento", "TipoApuracao", true);
        }

        /// <summary>
        /// CSLA calls this to set up the type-level rules; custom rules are added after the common
        /// ones.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }
        /// <summary>
        /// Registers the rules that are instance methods because they read this object's private
        /// fields: billing days, date order and billing month.
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            ValidationRules.AddInstanceRule(ValidarFaturamentoDatasPreferenciais, "FaturamentoDatasPreferenciais");
            this.ValidationRules.AddInstanceRule(this.DataVencimentoDataRule, "DataVencimento");
            this.ValidationRules.AddInstanceRule(this.DataEmissaoDataRule, "DataEmissao");
            this.ValidationRules.AddInstanceRule(this.MesFaturamentoRule, "MesFaturamento");
        }
        /// <summary>
        /// Fails when the operation nature is TributacaoForaMunicipio and the service municipality
        /// is empty; any other code passes.
        /// </summary>
        private bool MunicipioServicoDataRule(object target, RuleArgs e)
        {
            if (_codigoNaturezaOperacao == (int)Financeiro.CodigoNaturezaOperacaoEnum.TributacaoForaMunicipio && this.MunicipioServico == string.Empty)
            {
                e.Description = "O município do serviço deve ser informado";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same condition as the municipality rule, applied to the state.
        /// </summary>
        private bool UfServicoDataRule(object target, RuleArgs e)
        {
            if (_codigoNaturezaOperacao == (int)Financeiro.CodigoNaturezaOperacaoEnum.TributacaoForaMunicipio && this.UfServico == string.Empty)
            {
                e.Description = "A UF do serviço deve ser informado";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same condition; a municipal code of 0 counts as not informed.
        /// </summary>
        private bool MunicipioCodigoIBGEDataRule(object target, RuleArgs e)
        {
            if (_codigoNaturezaOperacao == (int)Financeiro.CodigoNaturezaOperacaoEnum.TributacaoForaMunicipio && this.MunicipioCodigoIBGE == 0)
            {
                e.Description = "O código IBGE do Município deve ser informado";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same condition; an ISS rate of exactly 0.0 counts as not informed.
        /// </summary>
        private bool AliquotaISSRetencaoDataRule(object target, RuleArgs e)
        {
            if (_codigoNaturezaOperacao == (int)Financeiro.CodigoNaturezaOperacaoEnum.TributacaoForaMunicipio && this.AliquotaISSRetencao == 0.0)
            {
                e.Description = "A alíquota de retenção do ISS deve ser informada";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empty text passes. Otherwise two checks run: only digits, spaces and semicolons are
        /// allowed, and each number found must be from 1 to 30. Examples: "5; 15;30" passes, "5,10"
        /// fails on the comma, "31" fails the maximum, "0" fails the minimum.
        /// </summary>
        private bool ValidarFaturamentoDatasPreferenciais(object target, RuleArgs e)
        {
            if (this._faturamentoDatasPreferenciais == string.Empty)
                return true;

            // Matches any single character that is not a digit, semicolon or space; one match is
            // enough to fail.
            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"[^0-9; ]");
            if (rx.Matches(this._faturamentoDatasPreferenciais).Count > 0)
            {
                e.Description = "Somente números, espaço e ponto-e-virgula é permitido";
                return false;
            }
            // Each run of consecutive digits is one day, so separators only split numbers; "5 10"
            // and "5;10" both give 5 and 10.
            System.Text.RegularExpressions.Regex rx1a30 = new System.Text.RegularExpressions.Regex(@"[0-9]+");
            foreach (System.Text.RegularExpressions.Match match in rx1a30.Matches(this._faturamentoDatasPreferenciais))
            {
                // The match holds digits only, so the conversion yields a non-negative number and
                // the only way below 1 is a zero such as "0" or "00".
                int diaDoMes = Convert.ToInt32(match.Value.Trim());
                if (diaDoMes < 1)
                {
                    e.Description = "O dia do mês deve ser no mínimo 1";
                    return false;
                }
                if (diaDoMes > 30)
                {
                    e.Description = "O dia do mês pode ser no máximo 30.";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the due date only when it has text. When the emission date is also set, an
        /// earlier due date fails; the same day passes. Example: emission 10th, due 9th fails; due
        /// 10th passes.
        /// </summary>
        private bool DataVencimentoDataRule(object target, RuleArgs e)
        {
            if (!string.IsNullOrEmpty(this._dataVencimento.Text))
            {
                if (!string.IsNullOrEmpty(this._dataEmissao.Text))
                {
                    // CompareTo gives -1 when the due date is before the emission date, 0 when
                    // equal, 1 when after.
                    if (this._dataVencimento.Date.CompareTo(this._dataEmissao.Date) == -1)
                    {
                        e.Description = "A data de vencimento deve ser posterior à data de emissão";
                        return false;
                    }
                }
                // Rejects a set date that still reads as the minimum DateTime.
                if (this._dataVencimento.Date <= DateTime.MinValue)
                {
                    e.Description = "A data de vencimento não pode ser menor que 01/01/1743";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Mirror of the due date rule seen from the emission side: an emission date after the due
        /// date fails, equal dates pass, and a minimum date is rejected. The dependency between the
        /// two makes both messages appear or clear together.
        /// </summary>
        private bool DataEmissaoDataRule(object target, RuleArgs e)
        {
            if (!string.IsNullOrEmpty(this._dataEmissao.Text))
            {
                if (!string.IsNullOrEmpty(this._dataVencimento.Text))
                {
                    if (this._dataEmissao.Date.CompareTo(this._dataVencimento.Date) == 1)
                    {
                        e.Description = "A data de emissão deve ser menor que a data de vencimento";
                        return false;
                    }
                }

                if (this._dataEmissao.Date <= DateTime.MinValue)
                {
                    e.Description = "A data de Emissão não pode ser menor que 01/01/1743";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Annual calculation requires a month: only TipoApuracao "A" with MesFaturamento 0 fails;
        /// any other type passes even with month 0.
        /// </summary>
        private bool MesFaturamentoRule(object target, RuleArgs e)
        {
            if (_tipoApuracao == "A" && _mesFaturamento == 0)
            {
                e.Description = "O mês de faturamento do contrato deve ser informado para apuração anual";
                return false;
            }
            return true;
        }
        #endregion
        #region Create
        /// <summary>
        /// Carries the selected contract list through the data portal to DataPortal_Create;
        /// serializable so it can cross the portal.
        /// </summary>
        [Serializable()]
        protected class Criteria
        {
            public List<ContratoViewChildInfo> ListaContrato;
            public Criteria(List<ContratoViewChildInfo> lista)
            {
                ListaContrato = lista;
            }
        }

        /// <summary>
        /// RunLocal keeps creation in the calling process. The list is stored first because
        /// ProcessarContratos reads it, and rules are checked last so they see the loaded values.
        /// </summary>
        [RunLocal()]
        private void DataPortal_Create(Criteria criteria)
        {
            this.ListaContratos = criteria.ListaContrato;
            ProcessarContratos();
            ValidationRules.CheckRules();
        }

        #endregion

        #region DataPortal

        /// <summary>
        /// Builds the initial state from the list: flag differences first, then copy shared values,
        /// then ApplyEdit.
        /// </summary>
        private void ProcessarContratos()
        {
            // With an empty list nothing is compared or copied; every field keeps its type default
            // and colour White.
            if (ListaContratos.Count == 0) return;

            // Must run before the default step, which reads the colours this step sets to decide
            // what to copy.
            this.CompararCamposDiferentesDosContratos();
            this.SetarValoresDefaultDeCamposIguais();            
            ApplyEdit();
        }
        /// <summary>
        /// Compares each contract with the next one and marks a field yellow when any adjacent pair
        /// differs. If all values are equal every pair matches, and if any two differ some adjacent
        /// pair must differ, so a yellow field means the list is not uniform. Example with three
        /// contracts: pairs (0,1) and (1,2), then j reaches 3 and the loop stops.
        /// </summary>
        private void CompararCamposDiferentesDosContratos()
        {
            int i = 0;
            int j = 1;

            // With a single contract j starts at 0, so the only pass compares the contract with
            // itself and no field is flagged.
            if (ListaContratos.Count == 1)
                j = 0;

            // A do-while is safe here because ProcessarContratos has already returned on an empty
            // list, so index 0 exists.
            do
            {
                if (ListaContratos[i].Ativo != ListaContratos[j].Ativo)
                {
                    this.AtivoBkColor = Color.Yellow;
                    this.AtivoDiff = true;
                }
                if (ListaContratos[i].ContatoId != ListaContratos[j].ContatoId)
                {
                    this.ContatoIdBkColor = Color.Yellow;
                    this.ContatoIdDiff = true;
                }
                if (ListaContratos[i].Resumo != ListaContratos[j].Resumo)
                {
                    this.ResumoBkColor = Color.Yellow;
                    this.ResumoDiff = true;
                }
                if (ListaContratos[i].Descricao != ListaContratos[j].Descricao)
                {
                    this.DescricaoBkColor = Color.Yellow;
                    this.DescricaoDiff = true;
                }
                if (ListaContratos[i].CentroCustoId != ListaContratos[j].CentroCustoId)
                {
                    this.CentroCustoIdBkColor = Color.Yellow;
                    this.CentroCustoIdDiff = true;
                }
                if (ListaContratos[i].TipoApuracao != ListaContratos[j].TipoApuracao)
                {
                    this.TipoApuracaoBkColor = Color.Yellow;
                    this.TipoApuracaoDiff = true;
                }
                if (ListaContratos[i].PrazoPagamento != ListaContratos[j].PrazoPagamento)
                {
                    this.PrazoPagamentoBkColor = Color.Yellow;
                    this.PrazoPagamentoDiff = true;
                }
                if (ListaContratos[i].Valor != ListaContratos[j].Valor)
                {
                    this.ValorBkColor = Color.Yellow;
                    this.ValorDiff = true;
                }
                if (ListaContratos[i].FaturamentoDatasPreferenciais != ListaContratos[j].FaturamentoDatasPreferenciais)
                {
                    this.FaturamentoDatasPreferenciaisBkColor = Color.Yellow;
                    this.FaturamentoDatasPreferenciaisDiff = true;
                }
                if (ListaContratos[i].EmitirNotaFiscal != ListaContratos[j].EmitirNotaFiscal)
                {
                    this.EmitirNotaFiscalBkColor = Color.Yellow;
                    this.EmitirNotaFiscalDiff = true;
                }
                if (ListaContratos[i].EmitirBoleto != ListaContratos[j].EmitirBoleto)
                {
                    this.EmitirBoletoBkColor = Color.Yellow;
                    this.EmitirBoletoDiff = true;
                }
                if (ListaContratos[i].EmitirRecibo != ListaContratos[j].EmitirRecibo)
                {
                    this.EmitirReciboBkColor = Color.Yellow;
                    this.EmitirReciboDiff = true;
                }
                if (ListaContratos[i].ObservacaoBoleto != ListaContratos[j].ObservacaoBoleto)
                {
                    this.ObservacaoBoletoBkColor = Color.Yellow;
                    this.ObservacaoBoletoDiff = true;
                }
                if (ListaContratos[i].Observacoes != ListaContratos[j].Observacoes)
                {
                    this.ObservacoesBkColor = Color.Yellow;
                    this.ObservacoesDiff = true;
                }
                if (ListaContratos[i].CnaeId != ListaContratos[j].CnaeId)
                {
                    this.CnaeIdBkColor = Color.Yellow;
                    this.CnaeIdDiff = true;
                }
                if (ListaContratos[i].CnaeServicoId != ListaContratos[j].CnaeServicoId)
                {
                    this.CnaeServicoIdBkColor = Color.Yellow;
                    this.CnaeServicoIdDiff = true;
                }
                if (ListaContratos[i].CodigoNaturezaOperacao != ListaContratos[j].CodigoNaturezaOperacao)
                {
                    this.CodigoNaturezaOperacaoBkColor = Color.Yellow;
                    this.CodigoNaturezaOperacaoDiff = true;
                }
                if (ListaContratos[i].MunicipioServico != ListaContratos[j].MunicipioServico)
                {
                    this.MunicipioServicoBkColor = Color.Yellow;
                    this.MunicipioServicoDiff = true;
                }
                if (ListaContratos[i].UfServico != ListaContratos[j].UfServico)
                {
                    this.UfServicoBkColor = Color.Yellow;
                    this.UfServicoDiff = true;
                }
                if (ListaContratos[i].MunicipioCodigoIBGE != ListaContratos[j].MunicipioCodigoIBGE)
                {
                    this.MunicipioCodigoIBGEBkColor = Color.Yellow;
                    this.MunicipioCodigoIBGEDiff = true;
                }
                if (ListaContratos[i].AliquotaISSRetencao != ListaContratos[j].AliquotaISSRetencao)
                {
                    this.AliquotaISSRetencaoBkColor = Color.Yellow;
                    this.AliquotaISSRetencaoDiff = true;
                }
                if (ListaContratos[i].DataEmissao != ListaContratos[j].DataEmissao)
                {
                    this.DataEmissaoBkColor = Color.Yellow;
                    this.DataEmissaoDiff = true;
                }
                if (ListaContratos[i].DataVencimento != ListaContratos[j].DataVencimento)
                {
                    this.DataVencimentoBkColor = Color.Yellow;
                    this.DataVencimentoDiff = true;
                }
                if (ListaContratos[i].PlanoContaId != ListaContratos[j].PlanoContaId)
                {
                    this.PlanoContaIdBkColor = Color.Yellow;
                    this.PlanoContaIdDiff = true;
                }
                if (ListaContratos[i].IndicacaoContatoId != ListaContratos[j].IndicacaoContatoId)
                {
                    this.IndicacaoContratoIdBkColor = Color.Yellow;
                    this.IndicacaoContratoIdDiff = true;
                }
                if (ListaContratos[i].MesFaturamento != ListaContratos[j].MesFaturamento)
                {
                    this.MesFaturamentoBkColor = Color.Yellow;
                    this.MesFaturamentoDiff = true;
                }

                // Both indexes advance together, keeping j always one ahead of i except in the
                // single-contract case.
                i++;
                j++;
            } while (j < ListaContratos.Count);
        }
        /// <summary>
        /// For every field still White after the comparison, copies the first contract's value into
        /// the backing field. Fields are written directly so no Changed flag is raised and nothing
        /// is copied back on save unless the user edits it.
        /// </summary>
        private void SetarValoresDefaultDeCamposIguais()
        {
            // Yellow fields are skipped, so a field on which the contracts disagree keeps its type
            // default (false, Guid.Empty, empty text, 0).
            if (AtivoBkColor == Color.White)
                this._ativo = ListaContratos[0].Ativo;

            if (ContatoIdBkColor == Color.White)
                this._contatoId = ListaContratos[0].ContatoId;

            if (ResumoBkColor == Color.White)
                this._resumo = ListaContratos[0].Resumo;

            if (DescricaoBkColor == Color.White)
                this._descricao = ListaContratos[0].Descricao;

            if (CentroCustoIdBkColor == Color.White)
                this._centroCustoId = ListaContratos[0].CentroCustoId;

            if (TipoApuracaoBkColor == Color.White)
                this._tipoApuracao = ListaContratos[0].TipoApuracao;

            if (PrazoPagamentoBkColor == Color.White)
                this._prazoPagamento = ListaContratos[0].PrazoPagamento;

            if (ValorBkColor == Color.White)
                this._valor = ListaContratos[0].Valor;

            if (FaturamentoDatasPreferenciaisBkColor == Color.White)
                this._faturamentoDatasPreferenciais = ListaContratos[0].FaturamentoDatasPreferenciais;

            if (EmitirNotaFiscalBkColor == Color.White)
                this._emitirNotaFiscal = ListaContratos[0].EmitirNotaFiscal;

            if (EmitirBoletoBkColor == Color.White)
                this._emitirBoleto = ListaContratos[0].EmitirBoleto;

            if (EmitirReciboBkColor == Color.White)
                this._emitirRecibo = ListaContratos[0].EmitirRecibo;

            if (ObservacaoBoletoBkColor == Color.White)
                this._observacaoBoleto = ListaContratos[0].ObservacaoBoleto;

            if (ObservacoesBkColor == Color.White)
                this._observacoes = ListaContratos[0].Observacoes;

            if (CnaeIdBkColor == Color.White)
                this._cnaeId = ListaContratos[0].CnaeId;

            if (CnaeServicoIdBkColor == Color.White)
                this._cnaeServicoId = ListaContratos[0].CnaeServicoId;

            // Written directly, so the clearing of service-location fields in the public setter
            // does not run here; the first contract's location values are copied as they are.
            if (CodigoNaturezaOperacaoBkColor == Color.White)
                this._codigoNaturezaOperacao = ListaContratos[0].CodigoNaturezaOperacao;

            if (MunicipioServicoBkColor == Color.White)
                this._municipioServico = ListaContratos[0].MunicipioServico;

            if (UfServicoBkColor == Color.White)
                this._ufServico = ListaContratos[0].UfServico;

            if (MunicipioCodigoIBGEBkColor == Color.White)
                this._municipioCodigoIBGE = ListaContratos[0].MunicipioCodigoIBGE;

            if (AliquotaISSRetencaoBkColor == Color.White)
                this._aliquotaISSRetencao = ListaContratos[0].AliquotaISSRetencao;

            // Sets Date on the existing SmartDate field, so the empty-is-minimum setting of the
            // original field is kept.
            if (DataEmissaoBkColor == Color.White)
                this._dataEmissao.Date = ListaContratos[0].DataEmissao;

            if (DataVencimentoBkColor == Color.White)
                this._dataVencimento.Date = ListaContratos[0].DataVencimento;

            if (PlanoContaIdBkColor == Color.White)
                this._planoContaId = ListaContratos[0].PlanoContaId;

            if (IndicacaoContratoIdBkColor == Color.White)
                this._indicacaoContatoId = ListaContratos[0].IndicacaoContatoId;

            if (MesFaturamentoBkColor == Color.White)
                this._mesFaturamento = ListaContratos[0].MesFaturamento;
        }

        #region New/Insert

        protected override void DataPortal_Insert()
        {
        }

        private void ExecuteInsert(OtmSqlConnection cn)
        {
        }

        private void AddInsertParameters(OtmSqlCommand cm)
        {
        }
        #endregion
        #region Update

        protected override void DataPortal_Update()
        {
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
        }

        private void AddUpdateParameters(OtmSqlCommand cm)
        {
        }
        private void UpdateChildren(OtmSqlConnection cn)
        {
        }

        #endregion

        /// <summary>
        /// Only forwards to the CSLA base Save.
        /// </summary>
        public override ContratoEdicaoMultipla Save()
        {
            return base.Save();
        }

        /// <summary>
        /// Applies the edited fields to every selected contract. For each item it loads the
        /// Contrato and the ContratoDadoFiscal by the item's Id, copies only fields whose Changed
        /// flag is set, logs the update, saves the Contrato and then the fiscal data. The first
        /// load or save failure returns immediately, and the remaining contracts are not processed.
        /// With an empty list the fresh Mensagem is returned.
        /// </summary>
        public OtimizaCoreSF.Mensagem SalvarTodos()
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            foreach (var item in this.ListaContratos)
            {
                Contrato contrato;
                // A load failure is returned as it came from TryGet, without the bulk-edit error
                // wrapper used for save failures.
                msg = FinanceiroLibrary.Contratos.Contrato.TryGet(item.Id, out contrato);
                if (!msg.Sucesso)
                    return msg;
                if (msg.Sucesso)
                {
                    FinanceiroLibrary.ContratosDadosFiscais.ContratoDadoFiscal contratoDadoFiscal;
                    // The fiscal record is loaded with the same Id as the contract.
                    msg = FinanceiroLibrary.ContratosDadosFiscais.ContratoDadoFiscal.TryGet(item.Id, out contratoDadoFiscal);
                    if (!msg.Sucesso)
                        return msg;
                    if (msg.Sucesso)
                    {

                        // Flags, not Diff or colour, decide what is written: a field that was
                        // merely shared or differing is never copied, while an explicit edit
                        // overwrites the value in every contract, even those that already held it.
                        if (AtivoChanged)
                            contrato.Ativo = this.Ativo;
                        if (ContatoIdChanged)
                            contrato.ContatoId = this.ContatoId;
                        if (ResumoChanged)
                            contrato.Resumo = this.Resumo;
                        if (DescricaoChanged)
                            contrato.Descricao = this.Descricao;
                        // Fields are split between the two objects: CentroCustoId, the emission
                        // flags, the bank-slip note, CNAE ids, operation nature, service location,
                        // ISS rate and PlanoContaId go to ContratoDadoFiscal, the rest to
                        // Contrato.
                        if (CentroCustoIdChanged)
                            contratoDadoFiscal.CentroCustoId = this.CentroCustoId;
                        if (TipoApuracaoChanged)
                            contrato.TipoApuracao = this.TipoApuracao;
                        if (PrazoPagamentoChanged)
                            contrato.PrazoPagamento = this.PrazoPagamento;
                        if (ValorChanged)
                            contrato.Valor = this.Valor;
                        if (FaturamentoDatasPreferenciaisChanged)
                            contrato.FaturamentoDatasPreferenciais = this.FaturamentoDatasPreferenciais;
                        if (EmitirNotaFiscalChanged)
                            contratoDadoFiscal.EmitirNotaFiscal = this.EmitirNotaFiscal;
                        if (EmitirBoletoChanged)
                            contratoDadoFiscal.EmitirBoleto = this.EmitirBoleto;
                        if (EmitirReciboChanged)
                            contratoDadoFiscal.EmitirRecibo = this.EmitirRecibo;
                        if (ObservacaoBoletoChanged)
                            contratoDadoFiscal.ObservacaoBoleto = this.ObservacaoBoleto;
                        if (ObservacoesChanged)
                            contrato.Observacoes = this.Observacoes;
                        if (CnaeIdChanged)
                            contratoDadoFiscal.CnaeId = this.CnaeId;
                        if (CnaeServicoIdChanged)
                            contratoDadoFiscal.CnaeServicoId = this.CnaeServicoId;
                        if (CodigoNaturezaOperacaoChanged)
                            contratoDadoFiscal.CodigoNaturezaOperacao = this.CodigoNaturezaOperacao;
                        if (MunicipioServicoChanged)
                            contratoDadoFiscal.MunicipioServico = this.MunicipioServico;
                        if (UfServicoChanged)
                            contratoDadoFiscal.UfServico = this.UfServico;
                        if (MunicipioCodigoIBGEChanged)
                            contratoDadoFiscal.MunicipioCodigoIBGE = this.MunicipioCodigoIBGE;
                        if (_aliquotaISSRetencaoChanged)
                            contratoDadoFiscal.AliquotaISSRetencao = this.AliquotaISSRetencao;
                        if (_dataVencimentoChanged)
                            contrato.DataVencimento = this.DataVencimento;
                        if (_dataEmissaoChanged)
                            contrato.DataEmissao = this.DataEmissao;
                        if (PlanoContaIdChanged)
                            contratoDadoFiscal.PlanoContaId = this.PlanoContaId;
                        if (IndicacaoContratoIdChanged)
                            contrato.IndicacaoContatoId = this.IndicacaoContatoId;
                        if (MesFaturamentoChanged)
                            contrato.MesFaturamento = this.MesFaturamento;

                        // Both objects get a custom history entry marking the change as a bulk
                        // edit before they are saved.
                        contrato.LogCustomInfo(OtimizaCsla.HistoryLogging.OperationTypes.Update, string.Empty, "ALTERADO COM EDIÇÃO MÚLTIPLA");
                        contratoDadoFiscal.LogCustomInfo(OtimizaCsla.HistoryLogging.OperationTypes.Update, string.Empty, "ALTERADO COM EDIÇÃO MÚLTIPLA");

                        // TrySave takes the object by ref so the saved instance replaces the local
                        // one; a failure is reported with the bulk-edit error text formatted with
                        // the underlying description.
                        msg = Contrato.TrySave(ref contrato);
                        if (!msg.Sucesso)
                        {
                            return new OtimizaCoreSF.Mensagem(String.Format(MensagemErro.ErroSalvarContratoEdicaoMultipla, msg.Descricao));
                        }

                        // Saved after the Contrato; if this fails, the Contrato for the same item
                        // has already been saved.
                        msg = FinanceiroLibrary.ContratosDadosFiscais.ContratoDadoFiscal.TrySave(ref contratoDadoFiscal);
                        if (!msg.Sucesso)
                        {
                            return new OtimizaCoreSF.Mensagem(String.Format(MensagemErro.ErroSalvarContratoEdicaoMultipla, msg.Descricao));
                        }

                    }
                }
            }
            // After the loop this holds the result of the last fiscal save.
            return msg;
        }
        /// <summary>
        /// Applies the same flagged fields as SalvarTodos to one Contrato and ContratoDadoFiscal
        /// already loaded by the caller, logs the bulk-edit entry on both and saves them in the
        /// same order. No check ties the two objects to each other or to ListaContratos.
        /// </summary>
        public OtimizaCoreSF.Mensagem Salvar(Contrato contrato, FinanceiroLibrary.ContratosDadosFiscais.ContratoDadoFiscal contratoDadoFiscal)
        {
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();
            if (AtivoChanged)
                contrato.Ativo = this.Ativo;
            if (ContatoIdChanged)
                contrato.ContatoId = this.ContatoId;
            if (ResumoChanged)
                contrato.Resumo = this.Resumo;
            if (DescricaoChanged)
                contrato.Descricao = this.Descricao;
            if (CentroCustoIdChanged)
                contratoDadoFiscal.CentroCustoId = this.CentroCustoId;
            if (TipoApuracaoChanged)
                contrato.TipoApuracao = this.TipoApuracao;
            if (PrazoPagamentoChanged)
                contrato.PrazoPagamento = this.PrazoPagamento;
            if (ValorChanged)
                contrato.Valor = this.Valor;
            if (FaturamentoDatasPreferenciaisChanged)
                contrato.FaturamentoDatasPreferenciais = this.FaturamentoDatasPreferenciais;
            if (EmitirNotaFiscalChanged)
                contratoDadoFiscal.EmitirNotaFiscal = this.EmitirNotaFiscal;
            if (EmitirBoletoChanged)
                contratoDadoFiscal.EmitirBoleto = this.EmitirBoleto;
            if (EmitirReciboChanged)
                contratoDadoFiscal.EmitirRecibo = this.EmitirRecibo;
            if (ObservacaoBoletoChanged)
                contratoDadoFiscal.ObservacaoBoleto = this.ObservacaoBoleto;
            if (ObservacoesChanged)
                contrato.Observacoes = this.Observacoes;
            if (CnaeIdChanged)
                contratoDadoFiscal.CnaeId = this.CnaeId;
            if (CnaeServicoIdChanged)
                contratoDadoFiscal.CnaeServicoId = this.CnaeServicoId;
            if (CodigoNaturezaOperacaoChanged)
                contratoDadoFiscal.CodigoNaturezaOperacao = this.CodigoNaturezaOperacao;
            if (MunicipioServicoChanged)
                contratoDadoFiscal.MunicipioServico = this.MunicipioServico;
            if (UfServicoChanged)
                contratoDadoFiscal.UfServico = this.UfServico;
            if (MunicipioCodigoIBGEChanged)
                contratoDadoFiscal.MunicipioCodigoIBGE = this.MunicipioCodigoIBGE;
            if (_aliquotaISSRetencaoChanged)
                contratoDadoFiscal.AliquotaISSRetencao = this.AliquotaISSRetencao;
            if (_dataVencimentoChanged)
                contrato.DataVencimento = this.DataVencimento;
            if (_dataEmissaoChanged)
                contrato.DataEmissao = this.DataEmissao;
            if (PlanoContaIdChanged)
                contratoDadoFiscal.PlanoContaId = this.PlanoContaId;
            if (IndicacaoContratoIdChanged)
                contrato.IndicacaoContatoId = this.IndicacaoContatoId;
            if (MesFaturamentoChanged)
                contrato.MesFaturamento = this.MesFaturamento;

            contrato.LogCustomInfo(OtimizaCsla.HistoryLogging.OperationTypes.Update, string.Empty, "ALTERADO COM EDIÇÃO MÚLTIPLA");
            contratoDadoFiscal.LogCustomInfo(OtimizaCsla.HistoryLogging.OperationTypes.Update, string.Empty, "ALTERADO COM EDIÇÃO MÚLTIPLA");

            // Contrato is saved first; a failure stops before the fiscal data is saved and returns
            // the wrapped error.
            msg = Contrato.TrySave(ref contrato);
            if (!msg.Sucesso)
            {
                return new OtimizaCoreSF.Mensagem(String.Format(MensagemErro.ErroSalvarContratoEdicaoMultipla, msg.Descricao));
            }

            msg = FinanceiroLibrary.ContratosDadosFiscais.ContratoDadoFiscal.TrySave(ref contratoDadoFiscal);
            if (!msg.Sucesso)
            {
                return new OtimizaCoreSF.Mensagem(String.Format(MensagemErro.ErroSalvarContratoEdicaoMultipla, msg.Descricao));
            }
            return msg;
        }
        /// <summary>
        /// Replaces CSLA's own tracking: the object counts as dirty when any property whose name
        /// contains "Changed" is true. The values copied during creation never raise these flags,
        /// so a newly created object is not dirty until the user edits a field.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                // pega as propriedades da classe
                foreach (var prop in typeof(ContratoEdicaoMultipla).GetProperties(System.Reflection.BindingFlags.Public
                        | System.Reflection.BindingFlags.NonPublic
                        | System.Reflection.BindingFlags.Instance))
                {
                    // procura as que tenham indicador de que sofreu mudança
                    if (prop.Name.Contains("Changed") && (bool)prop.GetValue(this, null))
                        return true;
                }
                return false; // caso não encontre.
            }
        }
        /// <summary>
        /// Uses the same reflection test as IsDirty, so saving is allowed as soon as any field has
        /// been edited, without consulting validation results.
        /// </summary>
        public override bool IsSavable
        {
            get
            {
                // pega as propriedades da classe
                foreach (var prop in typeof(ContratoEdicaoMultipla).GetProperties(System.Reflection.BindingFlags.Public
                        | System.Reflection.BindingFlags.NonPublic
                        | System.Reflection.BindingFlags.Instance))
                {
                    // procura as que tenham indicador de que sofreu mudança
                    if (prop.Name.Contains("Changed") && (bool)prop.GetValue(this, null))
                        return true;
                }
                return false; // caso não encontre.
            }
        }

        #endregion
    }
}
