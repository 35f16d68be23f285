/*
 * Builds one shared editing state for several selected periodic payments and then writes the
 * user's edits back to each of them. Creation runs locally. It stores the selected summaries,
 * compares adjacent records field by field and marks any field that differs yellow, copies the
 * first record's value into each field that all records share, and runs the validation rules.
 * After that, each field has a value, a Changed flag and a colour: the flag is raised and the
 * colour turned orange only by its property setter when the value really changes, and the Diff
 * flag is raised only by the comparison. IsDirty and IsSavable read the Changed flags by
 * reflection. SalvarTodos and Salvar copy only the changed fields onto full payment objects, log
 * the bulk edit and save each one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CoreLibrary;
using OtimizaCoreSF;
using OtimizaCsla.HistoryLogging;
using Csla;
using Csla.Validation;
using Mensagens;
using OtimizaCsla;

namespace FinanceiroLibrary.Contas.PagamentosPeriodicos
{
    /// <summary>
    /// Classe para edição múltipla de pagamentos periódicos.
    /// </summary>
    [Serializable]
    public class PagamentoPeriodicoEdicaoMultipla : BusinessBase<PagamentoPeriodicoEdicaoMultipla>
    {
        /// <summary>
        /// Carries the selected list through DataPortal.Create into DataPortal_Create. It is
        /// serializable so the data portal can pass it along with the call.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            /// <summary>
            /// Holds the caller's list reference as given, and DataPortal_Create assigns it
            /// directly to ListaPagamentosPeriodicos.
            /// </summary>
            public List<PagamentoPeriodicoViewChildInfo> ListaPagamentoPeriodico;

            /// <summary>
            /// Takes whatever list the caller passes. DataPortal_Create later reads Count on it, so
            /// it must not be null.
            /// </summary>
            public Criteria(List<PagamentoPeriodicoViewChildInfo> lista)
            {
                ListaPagamentoPeriodico = lista;
            }
        }

        #region Variáveis de Controle

        /// <summary>
        /// The selected payment summaries. They are read at creation to compare and seed fields,
        /// and read again by SalvarTodos to decide which records to load and save.
        /// </summary>
        private List<PagamentoPeriodicoViewChildInfo> _listaPagamentosPeriodicos;

        /// <summary>
        /// Each field below comes as a Changed and Diff pair. Changed is raised by the matching
        /// property setter only when a new value differs from the stored one, and it drives
        /// IsDirty, IsSavable and what the save methods copy. Diff is raised during creation when
        /// two adjacent records disagree on the field.
        /// </summary>
        private bool _periodoPagamentoChanged;
        private bool _periodoPagamentoDiff;

        private bool _competenciaChanged;
        private bool _competenciaDiff;

        private bool _vencimentoDiaChanged;
        private bool _vencimentoDiaDiff;

        /// <summary>
        /// The month has no initializer, so it stays 0 when the selected records disagree on it.
        /// </summary>
        private int _vencimentoMes;
        private bool _vencimentoMesChanged;
        private bool _vencimentoMesDiff;

        private bool _descricaoChanged;
        private bool _descricaoDiff;

        /// <summary>
        /// The net value. In this class it is written only by seeding and by the two gross-value
        /// setters, and it has no public setter.
        /// </summary>
        private decimal _valor;
        private bool _valorChanged;
        private bool _valorDiff;

        /// <summary>
        /// Stays false when the selected records disagree on this flag.
        /// </summary>
        private bool _valorPrevisto;
        private bool _valorPrevistoChanged;
        private bool _valorPrevistoDiff;

        /// <summary>
        /// The gross value. Both gross setters also copy their value into _valor, so Valor follows
        /// it after any user edit.
        /// </summary>
        private decimal _valorBruto;
        private bool _valorBrutoChanged;
        private bool _valorBrutoDiff;

        private bool _documentoTipoChanged;
        private bool _documentoTipoDiff;

        private bool _contaControleIdChanged;
        private bool _contaControleIdDiff;

        private bool _contaControleDestinoIdChanged;
        private bool _contaControleDestinoIdDiff;

        private bool _centroCustoIdChanged;
        private bool _centroCustoIdDiff;

        private bool _planoContaIdChanged;
        private bool _planoContaIdDiff;

        private bool _contatoIdChanged;
        private bool _contatoIdDiff;

        private bool _contratoIdChanged;
        private bool _contratoIdDiff;

        private bool _observacoesChanged;
        private bool _observacoesDiff;

        #endregion

        #region Propriedades

        /// <summary>
        /// Lista de pagamentos que serão editados.
        /// </summary>
        public List<PagamentoPeriodicoViewChildInfo> ListaPagamentosPeriodicos
        {
            get { return _listaPagamentosPeriodicos; }
            // Replacing the list after creation changes which records SalvarTodos loads. It does
            // not redo the comparison, the seeding or the colours.
            set { _listaPagamentosPeriodicos = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool PeriodoPagamentoChanged
        {
            // The PeriodoPagamento setter raises this on a real change. Because the setter is
            // public, the form can also clear or force the flag, which directly changes IsDirty,
            // IsSavable and whether SalvarTodos writes the field.
            get { return _periodoPagamentoChanged; }
            set { _periodoPagamentoChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool PeriodoPagamentoDiff
        {
            // Raised during creation when two adjacent records differ. Setting it here changes
            // only the flag, not the colour.
            get { return _periodoPagamentoDiff; }
            set { _periodoPagamentoDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color PeriodoPagamentoBkColor
        {
            // The colour doubles as state: White means all records agree, Yellow means they
            // differ, and Orange means the user changed the value.
            // SetarValoresDefaultDeCamposIguais checks for White, not the Diff flag, when it
            // decides what to seed.
            get { return _periodoPagamentoBkColor; }
            set { _periodoPagamentoBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool CompetenciaChanged
        {
            // Raised by the Competencia setter after trimming, so an edit that differs only by
            // surrounding spaces leaves it false.
            get { return _competenciaChanged; }
            set { _competenciaChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool CompetenciaDiff
        {
            get { return _competenciaDiff; }
            set { _competenciaDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color CompetenciaBkColor
        {
            // Goes yellow during creation when any adjacent pair of records has a different
            // Competencia, and orange once the user edits it.
            get { return _competenciaBkColor; }
            set { _competenciaBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool VencimentoDiaChanged
        {
            // Raised by the VencimentoDia setter even when the new day breaks the 1 to 31 rule,
            // because the rules run after the value is stored.
            get { return _vencimentoDiaChanged; }
            set { _vencimentoDiaChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool VencimentoDiaDiff
        {
            get { return _vencimentoDiaDiff; }
            set { _vencimentoDiaDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color VencimentoDiaBkColor
        {
            // Starts White. The day field is still seeded from the first record only if this
            // colour stays White through the comparison.
            get { return _vencimentoDiaBkColor; }
            set { _vencimentoDiaBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool VencimentoMesChanged
        {
            // Raised by the VencimentoMes setter. No range rule guards the month, so any integer
            // flags a change.
            get { return _vencimentoMesChanged; }
            set { _vencimentoMesChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool VencimentoMesDiff
        {
            get { return _vencimentoMesDiff; }
            set { _vencimentoMesDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color VencimentoMesBkColor
        {
            get { return _vencimentoMesBkColor; }
            set { _vencimentoMesBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool DescricaoChanged
        {
            // Raised by the Descricao setter on a trimmed, case-sensitive difference.
            get { return _descricaoChanged; }
            set { _descricaoChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool DescricaoDiff
        {
            get { return _descricaoDiff; }
            set { _descricaoDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color DescricaoBkColor
        {
            get { return _descricaoBkColor; }
            set { _descricaoBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool ValorChanged
        {
            // Read by IsDirty and IsSavable through reflection like every flag whose name contains
            // Changed. The Valor property has no setter that raises it.
            get { return _valorChanged; }
            set { _valorChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool ValorDiff
        {
            get { return _valorDiff; }
            set { _valorDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color ValorBkColor
        {
            // Only the comparison or an outside write through this setter changes this colour,
            // since Valor itself has no setter.
            get { return _valorBkColor; }
            set { _valorBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool ValorPrevistoChanged
        {
            // Raised only when the ValorPrevisto setter receives the opposite boolean.
            get { return _valorPrevistoChanged; }
            set { _valorPrevistoChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool ValorPrevistoDiff
        {
            get { return _valorPrevistoDiff; }
            set { _valorPrevistoDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color ValorPrevistoBkColor
        {
            get { return _valorPrevistoBkColor; }
            set { _valorPrevistoBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool ValorBrutoChanged
        {
            // Raised by both ValorBruto and ValorBrutoString. Either path also overwrites the net
            // value.
            get { return _valorBrutoChanged; }
            set { _valorBrutoChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool ValorBrutoDiff
        {
            get { return _valorBrutoDiff; }
            set { _valorBrutoDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color ValorBrutoBkColor
        {
            // Turned orange by both gross setters, so the form shows the same colour whichever one
            // was used.
            get { return _valorBrutoBkColor; }
            set { _valorBrutoBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool DocumentoTipoChanged
        {
            // Raised by the DocumentoTipo setter when a different Guid is chosen.
            get { return _documentoTipoChanged; }
            set { _documentoTipoChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool DocumentoTipoDiff
        {
            get { return _documentoTipoDiff; }
            set { _documentoTipoDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color DocumentoTipoBkColor
        {
            get { return _documentoTipoBkColor; }
            set { _documentoTipoBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool ContaControleIdChanged
        {
            // Raised by the ContaControleId setter on a real change.
            get { return _contaControleIdChanged; }
            set { _contaControleIdChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool ContaControleIdDiff
        {
            get { return _contaControleIdDiff; }
            set { _contaControleIdDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color ContaControleIdBkColor
        {
            get { return _contaControleIdBkColor; }
            set { _contaControleIdBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool ContaControleDestinoIdChanged
        {
            // Raised by the ContaControleDestinoId setter on a real change.
            get { return _contaControleDestinoIdChanged; }
            set { _contaControleDestinoIdChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool ContaControleDestinoIdDiff
        {
            get { return _contaControleDestinoIdDiff; }
            set { _contaControleDestinoIdDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color ContaControleDestinoIdBkColor
        {
            get { return _contaControleDestinoIdBkColor; }
            set { _contaControleDestinoIdBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool CentroCustoIdChanged
        {
            // Raised by the CentroCustoId setter on a real change.
            get { return _centroCustoIdChanged; }
            set { _centroCustoIdChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool CentroCustoIdDiff
        {
            get { return _centroCustoIdDiff; }
            set { _centroCustoIdDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color CentroCustoIdBkColor
        {
            get { return _centroCustoIdBkColor; }
            set { _centroCustoIdBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool PlanoContaIdChanged
        {
            // Raised by the PlanoContaId setter on a real change.
            get { return _planoContaIdChanged; }
            set { _planoContaIdChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool PlanoContaIdDiff
        {
            get { return _planoContaIdDiff; }
            set { _planoContaIdDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color PlanoContaIdBkColor
        {
            get { return _planoContaIdBkColor; }
            set { _planoContaIdBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool ContatoIdChanged
        {
            // Raised by the ContatoId setter on a real change.
            get { return _contatoIdChanged; }
            set { _contatoIdChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool ContatoIdDiff
        {
            get { return _contatoIdDiff; }
            set { _contatoIdDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color ContatoIdBkColor
        {
            get { return _contatoIdBkColor; }
            set { _contatoIdBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool ContratoIdChanged
        {
            // Raised by the ContratoId setter on a real change.
            get { return _contratoIdChanged; }
            set { _contratoIdChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool ContratoIdDiff
        {
            get { return _contratoIdDiff; }
            set { _contratoIdDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color ContratoIdBkColor
        {
            get { return _contratoIdBkColor; }
            set { _contratoIdBkColor = value; }
        }

        /// <summary>
        /// Marca se campo foi alterado.
        /// </summary>
        public bool ObservacoesChanged
        {
            // Raised by the Observacoes setter on a trimmed difference.
            get { return _observacoesChanged; }
            set { _observacoesChanged = value; }
        }

        /// <summary>
        /// Marca se o campo é diferente entre os registros.
        /// </summary>
        public bool ObservacoesDiff
        {
            get { return _observacoesDiff; }
            set { _observacoesDiff = value; }
        }

        /// <summary>
        /// Cor de fundo do campo que indica se o mesmo é diferente(amarelo) entre os pagamentos ou não(branco).
        /// </summary>
        public Color ObservacoesBkColor
        {
            get { return _observacoesBkColor; }
            set { _observacoesBkColor = value; }
        }

        /// <summary>
        /// Período de pagamento.
        /// </summary>
        public string PeriodoPagamento
        {
            get { return _periodoPagamento; }
            set
            {
                // Null becomes empty and the text is trimmed before comparing, so spaces alone
                // never count as an edit. For example, a stored "Mensal" and an input of "  Mensal
                // " compare equal and nothing is flagged.
                if (value == null)
                {
                    value = string.Empty;
                }
                value = value.Trim();
                // Only a real change stores the value, raises the flag, paints the field orange
                // and calls PropertyHasChanged. In CSLA that call checks the rules for this
                // property and notifies bound controls.
                if (!_periodoPagamento.Equals(value))
                {
                    _periodoPagamento = value;
                    _periodoPagamentoChanged = true;
                    _periodoPagamentoBkColor = Color.Orange;
                    PropertyHasChanged("PeriodoPagamento");
                }
            }
        }

        /// <summary>
        /// Competência.
        /// </summary>
        public string Competencia
        {
            get { return _competencia; }
            set
            {
                // Normalised the same way as PeriodoPagamento, with null becoming empty and the
                // text trimmed.
                if (value == null)
                {
                    value = string.Empty;
                }
                value = value.Trim();
                // The two-character limit is checked only after storing, by PropertyHasChanged. A
                // value such as "123" is therefore kept and flagged, but the object ends up with a
                // broken rule.
                if (!_competencia.Equals(value))
                {
                    _competencia = value;
                    _competenciaChanged = true;
                    _competenciaBkColor = Color.Orange;
                    PropertyHasChanged("Competencia");
                }
            }
        }

        /// <summary>
        /// Dia do vencimento.
        /// </summary>
        public int VencimentoDia
        {
            get { return _vencimentoDia; }
            set
            {
                // Any integer is accepted and flagged. Values outside 1 to 31, such as 0 or 32,
                // are stored first and then reported by the rules that PropertyHasChanged runs.
                if (!_vencimentoDia.Equals(value))
                {
                    _vencimentoDia = value;
                    _vencimentoDiaChanged = true;
                    _vencimentoDiaBkColor = Color.Orange;
                    PropertyHasChanged("VencimentoDia");
                }
            }
        }

        /// <summary>
        /// Mês do vencimento.
        /// </summary>
        public int VencimentoMes
        {
            get { return _vencimentoMes; }
            set
            {
                // No validation rule is registered for the month, so any integer, including 0 or
                // 13, is stored and flagged.
                if (!_vencimentoMes.Equals(value))
                {
                    _vencimentoMes = value;
                    _vencimentoMesChanged = true;
                    _vencimentoMesBkColor = Color.Orange;
                    PropertyHasChanged("VencimentoMes");
                }
            }
        }

        /// <summary>
        /// Descrição.
        /// </summary>
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                value = value.Trim();
                // The comparison is ordinal and case-sensitive, so changing "aluguel" to "Aluguel"
                // counts as an edit.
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
        /// Valor.
        /// </summary>
        public decimal Valor
        {
            // Read-only. It holds the first record's net value when all records agree, and mirrors
            // ValorBruto after either gross setter runs.
            get { return _valor; }
        }

        /// <summary>
        /// Valor em texto (vazio quando zero).
        /// </summary>
        public string ValorString
        {
            get
            {
                // Zero is shown as empty text, so a seeded or cleared amount of 0 displays as a
                // blank field.
                if (_valor == decimal.Zero)
                {
                    return string.Empty;
                }
                return _valor.ToString();
            }
        }

        /// <summary>
        /// Indica se o valor é previsto.
        /// </summary>
        public bool ValorPrevisto
        {
            get { return _valorPrevisto; }
            set
            {
                // Flags a change only when the boolean actually flips.
                if (!_valorPrevisto.Equals(value))
                {
                    _valorPrevisto = value;
                    _valorPrevistoChanged = true;
                    _valorPrevistoBkColor = Color.Orange;
                    PropertyHasChanged("ValorPrevisto");
                }
            }
        }

        /// <summary>
        /// Valor bruto.
        /// </summary>
        public decimal ValorBruto
        {
            get { return _valorBruto; }
            set
            {
                // Writing the gross value also overwrites the net field. For example, setting 250
                // makes both ValorBruto and Valor 250, but only ValorBrutoChanged is raised.
                if (!_valorBruto.Equals(value))
                {
                    _valorBruto = value;
                    _valor = value;
                    _valorBrutoChanged = true;
                    _valorBrutoBkColor = Color.Orange;
                    PropertyHasChanged("ValorBruto");
                }
            }
        }

        /// <summary>
        /// Valor bruto em texto (vazio quando zero).
        /// </summary>
        public string ValorBrutoString
        {
            get
            {
                // Same blank-for-zero display as ValorString, applied to the gross value.
                if (_valorBruto == decimal.Zero)
                {
                    return string.Empty;
                }
                return _valorBruto.ToString();
            }
            set
            {
                // Null is treated as empty text, which the parse step below turns into zero.
                if (value == null)
                {
                    value = string.Empty;
                }
                // Compares against the current text form, not the number. With 100 stored, the
                // getter returns "100", so an input of "100.00" differs as text and is parsed,
                // stored and flagged even though the amount is unchanged.
                if (!ValorBrutoString.Equals(value))
                {
                    decimal valorConvertido = decimal.Zero;
                    // Empty text skips parsing and leaves valorConvertido at zero, which clears
                    // the amount. Non-empty text that decimal.TryParse rejects under the current
                    // culture throws ValidationException before any field is touched.
                    if (value.Length > 0 && !decimal.TryParse(value, out valorConvertido))
                    {
                        throw new ValidationException("O valor informado não é valido! Informe apenas valores numéricos.");
                    }
                    _valorBruto = valorConvertido;
                    _valor = valorConvertido;
                    _valorBrutoChanged = true;
                    _valorBrutoBkColor = Color.Orange;
                    // The change is raised under the string property's name. The
                    // dependant-property registration links it to ValorBruto when rules are
                    // checked.
                    PropertyHasChanged("ValorBrutoString");
                }
            }
        }

        /// <summary>
        /// Tipo de documento.
        /// </summary>
        public Guid DocumentoTipo
        {
            get { return _documentoTipo; }
            set
            {
                // Guid.Empty is both the initial value and what remains when the records disagree.
                // Choosing it here flags a change only if the stored value is not already empty.
                if (!_documentoTipo.Equals(value))
                {
                    _documentoTipo = value;
                    _documentoTipoChanged = true;
                    _documentoTipoBkColor = Color.Orange;
                    PropertyHasChanged("DocumentoTipo");
                }
            }
        }

        /// <summary>
        /// Conta de controle.
        /// </summary>
        public Guid ContaControleId
        {
            get { return _contaControleId; }
            set
            {
                // Same Guid pattern as DocumentoTipo: an actual difference raises the flag and
                // turns the field orange.
                if (!_contaControleId.Equals(value))
                {
                    _contaControleId = value;
                    _contaControleIdChanged = true;
                    _contaControleIdBkColor = Color.Orange;
                    PropertyHasChanged("ContaControleId");
                }
            }
        }

        /// <summary>
        /// Conta de controle de destino.
        /// </summary>
        public Guid ContaControleDestinoId
        {
            get { return _contaControleDestinoId; }
            set
            {
                // Same Guid pattern: an actual difference raises the flag and turns the field
                // orange.
                if (!_contaControleDestinoId.Equals(value))
                {
                    _contaControleDestinoId = value;
                    _contaControleDestinoIdChanged = true;
                    _contaControleDestinoIdBkColor = Color.Orange;
                    PropertyHasChanged("ContaControleDestinoId");
                }
            }
        }

        /// <summary>
        /// Centro de custo.
        /// </summary>
        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
            set
            {
                // Same Guid pattern: an actual difference raises the flag and turns the field
                // orange.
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
        /// Plano de contas.
        /// </summary>
        public Guid PlanoContaId
        {
            get { return _planoContaId; }
            set
            {
                // Same Guid pattern: an actual difference raises the flag and turns the field
                // orange.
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
        /// Contato.
        /// </summary>
        public Guid ContatoId
        {
            get { return _contatoId; }
            set
            {
                // Same Guid pattern: an actual difference raises the flag and turns the field
                // orange.
                if (!_contatoId.Equals(value))
                {
                    _contatoId = value;
                    _contatoIdChanged = true;
                    _contatoIdBkColor = Color.Orange;
                    PropertyHasChanged("ContatoId");
                }
            }
        }

        /// <summary>
        /// Contrato.
        /// </summary>
        public Guid ContratoId
        {
            get { return _contratoId; }
            set
            {
                // Same Guid pattern: an actual difference raises the flag and turns the field
                // orange.
                if (!_contratoId.Equals(value))
                {
                    _contratoId = value;
                    _contratoIdChanged = true;
                    _contratoIdBkColor = Color.Orange;
                    PropertyHasChanged("ContratoId");
                }
            }
        }

        /// <summary>
        /// Observações.
        /// </summary>
        public string Observacoes
        {
            get { return _observacoes; }
            set
            {
                // Null becomes empty and the text is trimmed, so clearing the notes is recorded as
                // an empty string.
                if (value == null)
                {
                    value = string.Empty;
                }
                value = value.Trim();
                // Flags the change only when the trimmed text differs from what is stored.
                if (!_observacoes.Equals(value))
                {
                    _observacoes = value;
                    _observacoesChanged = true;
                    _observacoesBkColor = Color.Orange;
                    PropertyHasChanged("Observacoes");
                }
            }
        }

        #endregion

        #region Variáveis

        /// <summary>
        /// Strings start empty rather than null because each string setter calls Equals on the
        /// stored value.
        /// </summary>
        private string _periodoPagamento = string.Empty;
        /// <summary>
        /// All colours start White. The comparison and the seeding rely on White meaning that no
        /// differing pair has been found yet.
        /// </summary>
        private Color _periodoPagamentoBkColor = Color.White;

        private string _competencia = string.Empty;
        private Color _competenciaBkColor = Color.White;

        /// <summary>
        /// The day starts at 1, so a selection with mixed due days still satisfies the 1 to 31
        /// rules when CheckRules runs at creation.
        /// </summary>
        private int _vencimentoDia = 1;
        private Color _vencimentoDiaBkColor = Color.White;

        private Color _vencimentoMesBkColor = Color.White;

        private string _descricao = string.Empty;

        private Color _descricaoBkColor = Color.White;

        private Color _valorBkColor = Color.White;
        private Color _valorPrevistoBkColor = Color.White;
        private Color _valorBrutoBkColor = Color.White;

        /// <summary>
        /// Guid fields start empty and stay empty for every field on which the selected records
        /// disagree.
        /// </summary>
        private Guid _documentoTipo = Guid.Empty;
        private Color _documentoTipoBkColor = Color.White;

        private Guid _contaControleId = Guid.Empty;
        private Color _contaControleIdBkColor = Color.White;

        private Guid _contaControleDestinoId = Guid.Empty;
        private Color _contaControleDestinoIdBkColor = Color.White;

        private Guid _centroCustoId = Guid.Empty;
        private Color _centroCustoIdBkColor = Color.White;

        private Guid _planoContaId = Guid.Empty;
        private Color _planoContaIdBkColor = Color.White;

        private Guid _contatoId = Guid.Empty;
        private Color _contatoIdBkColor = Color.White;

        private Guid _contratoId = Guid.Empty;
        private Color _contratoIdBkColor = Color.White;

        private string _observacoes = string.Empty;
        private Color _observacoesBkColor = Color.White;

        #endregion

        #region Construtores

        /// <summary>
        /// Construtor.
        /// </summary>
        protected PagamentoPeriodicoEdicaoMultipla()
        {

        }

        /// <summary>
        /// Cria um novo item informando os dados de criação.
        /// </summary>
        /// <param name="listaPagamentoPeriodicosSelecionados">Pagamentos periódicos selecionados para a edição.</param>
        /// <returns>Novo objeto PagamentoPeriodicoEdicaoMultipla</returns>
        public static PagamentoPeriodicoEdicaoMultipla New(List<PagamentoPeriodicoViewChildInfo> listaPagamentoPeriodicosSelecionados)
        {
            // Goes through the CSLA DataPortal, so DataPortal_Create receives the list wrapped in
            // Criteria and runs the comparison and rules before the object is returned.
            return DataPortal.Create<PagamentoPeriodicoEdicaoMultipla>(new Criteria(listaPagamentoPeriodicosSelecionados));
        }
        #endregion

        #region DataPortal

        /// <summary>
        /// RunLocal keeps creation on the calling side. It works only from the in-memory list and
        /// opens no connection.
        /// </summary>
        [RunLocal]
        private void DataPortal_Create(Criteria criteria)
        {
            // The order matters: the list is assigned before processing, and the rules are checked
            // last so that they see the seeded values rather than the initial defaults.
            ListaPagamentosPeriodicos = criteria.ListaPagamentoPeriodico;
            ProcessarPagamentosPeriodicos();

            ValidationRules.CheckRules();
        }

        #region Métodos

        private void ProcessarPagamentosPeriodicos()
        {
            // An empty selection returns early. All fields keep their initial values and White
            // colours, and the comparison is skipped because it indexes positions 0 and 1.
            if (ListaPagamentosPeriodicos.Count == 0)
            {
                return;
            }

            // The comparison must run before seeding, because seeding reads the colours that the
            // comparison sets.
            CompararCamposDiferentesDosPagamentosPeriodicos();
            SetarValoresDefaultDeCamposIguais();
            ApplyEdit();
        }

        private void CompararCamposDiferentesDosPagamentosPeriodicos()
        {
            // Walks adjacent pairs (0,1), (1,2) and so on. Equality carries along the chain, so if
            // every adjacent pair agrees on a field, all records agree. For example, with A, B and
            // C where only C differs in Descricao, pair (0,1) matches and pair (1,2) marks the
            // field.
            int indicePagamentoComparado = 0;
            int indicePagamento = 1;
            if (ListaPagamentosPeriodicos.Count == 1)
            {
                // With a single record, the first pass compares it with itself, so nothing is
                // marked. The loop then exits because 1 is not less than 1.
                indicePagamento = 0;
            }

            do
            {
                #region Comparando os campos

                // Strings compare by ordinal value here, so case or spacing differences between
                // records mark the field as differing.
                if (ListaPagamentosPeriodicos[indicePagamentoComparado].PeriodoPagamento != ListaPagamentosPeriodicos[indicePagamento].PeriodoPagamento)
                {
                    // Once a field is yellow, later pairs never reset it, so a single differing
                    // pair is enough.
                    PeriodoPagamentoBkColor = Color.Yellow;
                    PeriodoPagamentoDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].Competencia != ListaPagamentosPeriodicos[indicePagamento].Competencia)
                {
                    CompetenciaBkColor = Color.Yellow;
                    CompetenciaDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].VencimentoDia != ListaPagamentosPeriodicos[indicePagamento].VencimentoDia)
                {
                    VencimentoDiaBkColor = Color.Yellow;
                    VencimentoDiaDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].VencimentoMes != ListaPagamentosPeriodicos[indicePagamento].VencimentoMes)
                {
                    VencimentoMesBkColor = Color.Yellow;
                    VencimentoMesDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].Descricao != ListaPagamentosPeriodicos[indicePagamento].Descricao)
                {
                    DescricaoBkColor = Color.Yellow;
                    DescricaoDiff = true;
                }

                // Decimals compare by numeric value, so 10.0 and 10.00 count as equal.
                if (ListaPagamentosPeriodicos[indicePagamentoComparado].Valor != ListaPagamentosPeriodicos[indicePagamento].Valor)
                {
                    ValorBkColor = Color.Yellow;
                    ValorDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].ValorPrevisto != ListaPagamentosPeriodicos[indicePagamento].ValorPrevisto)
                {
                    ValorPrevistoBkColor = Color.Yellow;
                    ValorPrevistoDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].ValorBruto != ListaPagamentosPeriodicos[indicePagamento].ValorBruto)
                {
                    ValorBrutoBkColor = Color.Yellow;
                    ValorBrutoDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].DocumentoTipo != ListaPagamentosPeriodicos[indicePagamento].DocumentoTipo)
                {
                    DocumentoTipoBkColor = Color.Yellow;
                    DocumentoTipoDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].ContaControleId != ListaPagamentosPeriodicos[indicePagamento].ContaControleId)
                {
                    ContaControleIdBkColor = Color.Yellow;
                    ContaControleIdDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].ContaControleDestinoId != ListaPagamentosPeriodicos[indicePagamento].ContaControleDestinoId)
                {
                    ContaControleDestinoIdBkColor = Color.Yellow;
                    ContaControleDestinoIdDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].CentroCustoId != ListaPagamentosPeriodicos[indicePagamento].CentroCustoId)
                {
                    CentroCustoIdBkColor = Color.Yellow;
                    CentroCustoIdDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].PlanoContaId != ListaPagamentosPeriodicos[indicePagamento].PlanoContaId)
                {
                    PlanoContaIdBkColor = Color.Yellow;
                    PlanoContaIdDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].ContatoId != ListaPagamentosPeriodicos[indicePagamento].ContatoId)
                {
                    ContatoIdBkColor = Color.Yellow;
                    ContatoIdDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].ContratoId != ListaPagamentosPeriodicos[indicePagamento].ContratoId)
                {
                    ContratoIdBkColor = Color.Yellow;
                    ContratoIdDiff = true;
                }

                if (ListaPagamentosPeriodicos[indicePagamentoComparado].Observacoes != ListaPagamentosPeriodicos[indicePagamento].Observacoes)
                {
                    ObservacoesBkColor = Color.Yellow;
                    ObservacoesDiff = true;
                }

                #endregion

                // Both indexes advance together, which keeps them one apart, or equal in the
                // single-record case.
                indicePagamentoComparado++;
                indicePagamento++;

            } while (indicePagamento < ListaPagamentosPeriodicos.Count);
        }

        private void SetarValoresDefaultDeCamposIguais()
        {
            // A field still White after the comparison holds the same value in every record, so
            // the first record stands for all of them. Yellow fields keep their defaults: empty
            // text, Guid.Empty, day 1, month 0, amounts 0 and false.
            if (PeriodoPagamentoBkColor == Color.White)
            {
                // Writes the backing field, not the property, so no Changed flag, orange colour or
                // PropertyHasChanged follows. Seeding alone therefore never makes the object
                // dirty.
                _periodoPagamento = ListaPagamentosPeriodicos[0].PeriodoPagamento;
            }

            if (CompetenciaBkColor == Color.White)
            {
                _competencia = ListaPagamentosPeriodicos[0].Competencia;
            }

            if (VencimentoDiaBkColor == Color.White)
            {
                _vencimentoDia = ListaPagamentosPeriodicos[0].VencimentoDia;
            }

            if (VencimentoMesBkColor == Color.White)
            {
                _vencimentoMes = ListaPagamentosPeriodicos[0].VencimentoMes;
            }

            if (DescricaoBkColor == Color.White)
            {
                _descricao = ListaPagamentosPeriodicos[0].Descricao;
            }

            if (ValorBkColor == Color.White)
            {
                // Net and gross are seeded separately here, each from its own colour, unlike the
                // setters, which tie net to gross.
                _valor = ListaPagamentosPeriodicos[0].Valor;
            }

            if (ValorPrevistoBkColor == Color.White)
            {
                _valorPrevisto = ListaPagamentosPeriodicos[0].ValorPrevisto;
            }

            if (ValorBrutoBkColor == Color.White)
            {
                _valorBruto = ListaPagamentosPeriodicos[0].ValorBruto;
            }

            if (DocumentoTipoBkColor == Color.White)
            {
                _documentoTipo = ListaPagamentosPeriodicos[0].DocumentoTipo;
            }

            if (ContaControleIdBkColor == Color.White)
            {
                _contaControleId = ListaPagamentosPeriodicos[0].ContaControleId;
            }

            if (ContaControleDestinoIdBkColor == Color.White)
            {
                _contaControleDestinoId = ListaPagamentosPeriodicos[0].ContaControleDestinoId;
            }

            if (CentroCustoIdBkColor == Color.White)
            {
                _centroCustoId = ListaPagamentosPeriodicos[0].CentroCustoId;
            }

            if (PlanoContaIdBkColor == Color.White)
            {
                _planoContaId = ListaPagamentosPeriodicos[0].PlanoContaId;
            }

            if (ContatoIdBkColor == Color.White)
            {
                _contatoId = ListaPagamentosPeriodicos[0].ContatoId;
            }

            if (ContratoIdBkColor == Color.White)
            {
                _contratoId = ListaPagamentosPeriodicos[0].ContratoId;
            }

            if (ObservacoesBkColor == Color.White)
            {
                _observacoes = ListaPagamentosPeriodicos[0].Observacoes;
            }
        }
        #endregion

        #region DataPortal_Insert
        /// <summary>
        /// Inserir registro.
        /// </summary>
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

        #region DataPortal_Update
        /// <summary>
        /// Editar registro.
        /// </summary>
        protected override void DataPortal_Update()
        {

        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {

        }

        private void AddUpdateParameters(OtmSqlCommand cm)
        {

        }

        /// <summary>
        /// Editar registro.
        /// </summary>
        private void UpdateChildren(OtmSqlConnection cn)
        {
        }
        #endregion
        #endregion

        #region Regras de Negócio

        private void AddCustomRules()
        {
            // The same message is used for both bounds, so a day of 0 and a day of 32 report
            // identical text.
            ValidationRules.AddRule(CommonRules.IntegerMinValue, new CommonRules.IntegerMinValueRuleArgs("VencimentoDia", 1, "Vencimento deve estar entre 1 e 31"));
            ValidationRules.AddRule(CommonRules.IntegerMaxValue, new CommonRules.IntegerMaxValueRuleArgs("VencimentoDia", 31, "Vencimento deve estar entre 1 e 31"));
        }

        private void AddCommonRules()
        {
            // Limits Competencia to at most two characters.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Competencia", 2));
            // Links ValorBruto and ValorBrutoString in both directions, so checking rules for
            // either one also checks the other.
            ValidationRules.AddDependantProperty("ValorBruto", "ValorBrutoString", true);
        }

        protected override void AddBusinessRules()
        {
            // common rules
            AddCommonRules();
            // Both helpers register their rules here, so CheckRules at creation and
            // PropertyHasChanged afterwards evaluate them.
            AddCustomRules();
        }

        #endregion

        #region Faz o Override dos métodos que retornam se o objeto foi modificado ou não

        public override bool IsDirty
        {
            get
            {
                // Scans the type's public and non-public instance properties on every read. Any
                // property whose name contains "Changed" is cast to bool, so a non-bool property
                // with that text in its name would throw InvalidCastException here.
                foreach (var property in typeof(PagamentoPeriodicoEdicaoMultipla).GetProperties(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    //se algum campo do tipo bool (checkbox) e que tenha Changed no nome estiver true
                    //isto significa que um campo foi alterado
                    if (property.Name.Contains("Changed") && ((bool)property.GetValue(this, null)))
                    {
                        // The first raised flag is enough to report the object as dirty.
                        return true;
                    }
                }

                // With no flag raised, for example right after creation, the object reports itself
                // as not dirty.
                return false;
            }
        }
        public override bool IsSavable
        {
            get
            {
                // Uses the same Changed-flag scan as IsDirty, so savability here does not consult
                // validation results.
                foreach (var property in typeof(PagamentoPeriodicoEdicaoMultipla).GetProperties(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    //se algum campo do tipo bool (checkbox) e que tenha Changed no nome estiver true
                    //isto significa que um campo foi alterado
                    if (property.Name.Contains("Changed") && ((bool)property.GetValue(this, null)))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion

        #region Override

        protected override object GetIdValue()
        {
            // Every instance reports 0 as its identity value.
            return 0;
        }

        /// <summary>
        /// Salva o item atual.
        /// </summary>
        public override PagamentoPeriodicoEdicaoMultipla Save()
        {
            // Delegates to the CSLA base Save.
            return base.Save();
        }

        #endregion

        #region Métodos Públicos

        public Mensagem SalvarTodos()
        {
            // Starts from a new Mensagem, which is returned unchanged if the list is empty.
            Mensagem mensagem = new Mensagem();
            foreach (PagamentoPeriodicoViewChildInfo pagamentoPeriodicoViewChildInfo in ListaPagamentosPeriodicos)
            {
                PagamentoPeriodico pagamentoPeriodico;
                // Loads the full payment by each summary's Id. A failed load returns that message
                // at once, so records earlier in the list stay saved and later ones are not
                // touched.
                mensagem = PagamentoPeriodico.TryGet(pagamentoPeriodicoViewChildInfo.Id, out pagamentoPeriodico);
                if (!mensagem.Sucesso)
                {
                    return mensagem;
                }

                if (mensagem.Sucesso)
                {
                    // valida se campo foi alterado e seta o novo valor
                    if (PeriodoPagamentoChanged)
                    {
                        // Only fields whose Changed flag is set are copied. Untouched fields,
                        // including fields that differ between records, keep each record's own
                        // value.
                        pagamentoPeriodico.PeriodoPagamento = PeriodoPagamento;
                    }

                    if (CompetenciaChanged)
                    {
                        pagamentoPeriodico.Competencia = Competencia;
                    }

                    if (VencimentoDiaChanged)
                    {
                        pagamentoPeriodico.VencimentoDia = VencimentoDia;
                    }

                    if (VencimentoMesChanged)
                    {
                        pagamentoPeriodico.VencimentoMes = VencimentoMes;
                    }

                    if (DescricaoChanged)
                    {
                        pagamentoPeriodico.Descricao = Descricao;
                    }

                    if (ValorPrevistoChanged)
                    {
                        pagamentoPeriodico.ValorPrevisto = ValorPrevisto;
                    }

                    if (ValorBrutoChanged)
                    {
                        pagamentoPeriodico.ValorBruto = ValorBruto;
                    }

                    if (DocumentoTipoChanged)
                    {
                        pagamentoPeriodico.DocumentoTipo = DocumentoTipo;
                    }

                    if (ContaControleIdChanged)
                    {
                        pagamentoPeriodico.ContaControleId = ContaControleId;
                    }

                    if (ValorBrutoChanged)
                    {
                        pagamentoPeriodico.ValorBruto = ValorBruto;
                    }

                    if (ContaControleDestinoIdChanged)
                    {
                        pagamentoPeriodico.ContaControleDestinoId = ContaControleDestinoId;
                    }

                    if (CentroCustoIdChanged)
                    {
                        pagamentoPeriodico.CentroCustoId = CentroCustoId;
                    }

                    if (PlanoContaIdChanged)
                    {
                        pagamentoPeriodico.PlanoContaId = PlanoContaId;
                    }

                    if (ContatoIdChanged)
                    {
                        pagamentoPeriodico.ContatoId = ContatoId;
                    }

                    if (ContratoIdChanged)
                    {
                        pagamentoPeriodico.ContratoId = ContratoId;
                    }

                    if (ObservacoesChanged)
                    {
                        pagamentoPeriodico.Observacoes = Observacoes;
                    }

                    // Attaches an audit note marking the update as coming from the multiple edit
                    // before each save.
                    pagamentoPeriodico.LogCustomInfo(OperationTypes.Update, string.Empty, "ALTERADO COM EDIÇÃO MÚLTIPLA");
                    // TrySave takes the object by ref, so the local variable may be replaced by
                    // the saved instance.
                    mensagem = PagamentoPeriodico.TrySave(ref pagamentoPeriodico);
                    if (!mensagem.Sucesso)
                    {
                        // Ends the loop at the first failed save and wraps the save's description
                        // in the shared error template. Records saved before it are not rolled
                        // back here.
                        return new Mensagem(string.Format(MensagemErro.ErroSalvarPagamentoPeriodicoEdicaoMultipla, mensagem.Descricao));
                    }
                }
            }

            // When every record succeeds, returns the message from the last save.
            return mensagem;
        }

        public Mensagem Salvar(PagamentoPeriodico pagamentoPeriodico)
        {
            // Applies the same copy, log and save sequence to a single payment the caller has
            // already loaded, with no lookup by Id.
            Mensagem mensagem = new Mensagem();

            // Copies only the fields whose Changed flag is set, in the same order as SalvarTodos.
            if (PeriodoPagamentoChanged)
            {
                pagamentoPeriodico.PeriodoPagamento = PeriodoPagamento;
            }

            if (CompetenciaChanged)
            {
                pagamentoPeriodico.Competencia = Competencia;
            }

            if (VencimentoDiaChanged)
            {
                pagamentoPeriodico.VencimentoDia = VencimentoDia;
            }

            if (VencimentoMesChanged)
            {
                pagamentoPeriodico.VencimentoMes = VencimentoMes;
            }

            if (DescricaoChanged)
            {
                pagamentoPeriodico.Descricao = Descricao;
            }

            if (ValorPrevistoChanged)
            {
                pagamentoPeriodico.ValorPrevisto = ValorPrevisto;
            }

            if (ValorBrutoChanged)
            {
                pagamentoPeriodico.ValorBruto = ValorBruto;
            }

            if (DocumentoTipoChanged)
            {
                pagamentoPeriodico.DocumentoTipo = DocumentoTipo;
            }

            if (ContaControleIdChanged)
            {
                pagamentoPeriodico.ContaControleId = ContaControleId;
            }

            if (ValorBrutoChanged)
            {
                pagamentoPeriodico.ValorBruto = ValorBruto;
            }

            if (ContaControleDestinoIdChanged)
            {
                pagamentoPeriodico.ContaControleDestinoId = ContaControleDestinoId;
            }

            if (CentroCustoIdChanged)
            {
                pagamentoPeriodico.CentroCustoId = CentroCustoId;
            }

            if (PlanoContaIdChanged)
            {
                pagamentoPeriodico.PlanoContaId = PlanoContaId;
            }

            if (ContatoIdChanged)
            {
                pagamentoPeriodico.ContatoId = ContatoId;
            }

            if (ContratoIdChanged)
            {
                pagamentoPeriodico.ContratoId = ContratoId;
            }

            if (ObservacoesChanged)
            {
                pagamentoPeriodico.Observacoes = Observacoes;
            }

            // Attaches the same audit note as SalvarTodos.
            pagamentoPeriodico.LogCustomInfo(OperationTypes.Update, string.Empty, "ALTERADO COM EDIÇÃO MÚLTIPLA");
            // The ref refers to this method's parameter, so the caller's own variable is not
            // replaced by the saved instance.
            mensagem = PagamentoPeriodico.TrySave(ref pagamentoPeriodico);
            if (!mensagem.Sucesso)
            {
                // A failed save returns the same wrapped error as SalvarTodos.
                return new Mensagem(string.Format(MensagemErro.ErroSalvarPagamentoPeriodicoEdicaoMultipla, mensagem.Descricao));
            }

            return mensagem;
        }
        #endregion
    }
}
