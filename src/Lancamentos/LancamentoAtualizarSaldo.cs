/*
 * Brings an account's balance to a value the user types in by posting one adjusting entry for the
 * difference. The caller fills ContaControleId, Data, Descricao and ValorInformado, and CSLA
 * validation rules require a description of at most 255 characters, a non-empty account and a date
 * other than DateTime.MinValue. Save, usually reached through TrySave, rejects an invalid object
 * and then calls AplicarValores. AplicarValores reads the account's current balance and saves a
 * new Lancamento as a credit or debit of the difference. Save does not persist this object itself;
 * it returns the same instance.
 */
using System;
using Csla.Core;
using Csla;
using FinanceiroLibrary.Contas;
using Csla.Data;
using System.ComponentModel;
using CoreLibrary.Business;
using Mensagens;
using System.ComponentModel.DataAnnotations;
using OtimizaCoreSF;

namespace FinanceiroLibrary.Lancamentos
{
    public class LancamentoAtualizarSaldo : Csla.BusinessBase<LancamentoAtualizarSaldo>
    {
        #region [Atributos]

        /// <summary>
        /// Also returned by GetIdValue as this object's identity; Guid.Empty breaks the
        /// GuidRequired rule.
        /// </summary>
        private Guid _contaControleId = Guid.Empty;
        private string _descricao = string.Empty;
        /// <summary>
        /// Starts at today so the date rule passes without input; DateTime.MinValue is the "no
        /// date" value that Data_Edit shows as null.
        /// </summary>
        private DateTime _data = DateTime.Today;
        private decimal _valorInformado = 0;
        private Guid _empresaSelecionada = Guid.Empty;

        #endregion

        #region [Propriedades]

        public decimal ValorInformado
        {
            get { return _valorInformado; }
            set
            {
                if (!_valorInformado.Equals(value))
                {
                    _valorInformado = value;
                    // PropertyHasChanged marks the object dirty, reruns the rules for this
                    // property and raises PropertyChanged.
                    this.PropertyHasChanged("ValorInformado");
                }
            }
        }

        public Guid ContaControleId
        {
            get
            {
                return _contaControleId;
            }
            set
            {
                if (!_contaControleId.Equals(value))
                {
                    _contaControleId = value;
                    this.PropertyHasChanged("ContaControleId");
                }
            }
        }

        public string Descricao
        {
            get { return _descricao; }
            set
            {
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    this.PropertyHasChanged("Descricao");
                }
            }
        }

        public DateTime Data
        {
            get { return _data; }
            set
            {
                if (!_data.Equals(value))
                {
                    _data = value;
                    this.PropertyHasChanged("Data");
                }
            }
        }

        /// <summary>
        /// Retorna o valor da data no formato Nullable, convertendo o DateTime.MinValue para um valor nulo
        /// </summary>
        public DateTime? Data_Edit
        {
            get
            {
                // Exposes MinValue as null so a nullable date control shows an empty field instead
                // of the minimum date.
                if (_data == DateTime.MinValue)
                    return null;
                else
                    return _data;
            }
            set
            {
                // Goes through the Data setter so its change notification and rules run; a null
                // from the UI becomes MinValue, which DataDataRule rejects.
                if (value == null)
                    Data = DateTime.MinValue;
                else
                    Data = value.Value;
            }
        }

        public Guid EmpresaSelecionada
        {
            get { return _empresaSelecionada; }
            set
            {
                // Only stores the value: it does not call PropertyHasChanged, so it neither marks
                // the object dirty nor reruns rules.
                if (!_empresaSelecionada.Equals(value))
                {
                    _empresaSelecionada = value;
                }
            }
        }

        #endregion

        protected override object GetIdValue()
        {
            return _contaControleId;
        }

        #region Regras de Validação

        private void AddCustomRules()
        {
            //Caso o Campo tenha regras a mais é feito aqui a adição dessas regras.
        } 

        private void AddCommonRules()
        {
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringRequired, "Descricao");
            ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength, new Csla.Validation.CommonRules.MaxLengthRuleArgs("Descricao", 255));
            // Bidirectional dependency: a change to Data rechecks the rules on Data_Edit and vice
            // versa, so the date message follows either property.
            ValidationRules.AddDependantProperty("Data_Edit", "Data", true);
        } 

        protected override void AddInstanceBusinessRules()
        {
            base.AddInstanceBusinessRules();
            
            ValidationRules.AddRule(Csla.Validation.CommonRules.GuidRequired, "ContaControleId", "A conta de controle deve ser informada");
            
            ValidationRules.AddInstanceRule(DataDataRule, "Data_Edit");
            
            
            // Running the rules at setup makes a fresh object start invalid (empty Descricao and
            // account) until the fields are filled.
            ValidationRules.CheckRules();
        }

        private bool DataDataRule(object target, Csla.Validation.RuleArgs e)
        {
            // Reads the Data property rather than the target argument, so the check always applies
            // to this instance.
            if (Data == DateTime.MinValue)
            {
                e.Description = "A Data deve ser informada";
                return false;
            }
            return true;
        }

        protected override void AddBusinessRules()
        {
            AddCommonRules();
            //Caso use o built-in validation do CSLA
            AddCustomRules();
        }

        #endregion

        #region Create Operation

        public static LancamentoAtualizarSaldo New()
        {
            return new LancamentoAtualizarSaldo();
        }

        #endregion

        #region Save Override

        public override LancamentoAtualizarSaldo Save()
        {
            if (!IsValid)
                throw new Csla.Validation.ValidationException(string.Format(MensagemErroSF.ObjetoNaoValido, BrokenRulesCollection.ToString()));

            AplicarValores();

            return this;
        }

        public void AplicarValores()
        {
            //Obtem o valor calculado
            decimal valorCalculado = Conta.ObterSaldo(_contaControleId, System.Data.SqlTypes.SqlDateTime.MaxValue.Value);
            // Example: ValorInformado 100 and balance 150 give -50, which becomes a debit of 50;
            // ValorInformado 200 gives a credit of 50.
            decimal valorCreditar = ValorInformado - valorCalculado;

            //Verifica se há algo pra creditar
            if (valorCreditar == 0)
                return;

            //Cria o lançamento
            Lancamento lancamentoNovo = Lancamento.New();

            //Atribui as propriedade
            lancamentoNovo.ContaControleId = _contaControleId;
            lancamentoNovo.Data = _data;
            lancamentoNovo.Descricao = _descricao;
            lancamentoNovo.ContaControleId = _contaControleId;

            //Verifica se é necessário converter o valor pra um debito
            if (valorCreditar < 0)
            {
                // The entry always carries a positive amount; the sign is moved into
                // LancamentoTipo.
                valorCreditar *= -1;
                lancamentoNovo.LancamentoTipo = LancamentoTipoEnum.Debito;
            }
            else
            {
                lancamentoNovo.LancamentoTipo = LancamentoTipoEnum.Credito;
            }

            //Atribói o valor a creditar
            lancamentoNovo.ValorBruto = valorCreditar;

            //Persiste
            lancamentoNovo.Save();

        }

        #endregion 

        #region [Verificador de Alterações]

        public void CheckRules()
        {
            // Public entry point for rerunning every rule, for example after fields were set
            // without notifications.
            ValidationRules.CheckRules();
        }

        #endregion

        #region TrySave rotine

        /// <summary>
        /// Try to save specified bussiness object
        /// </summary>
        /// <param name="businessObject">Bussiness object to save</param>
        /// <returns></returns>
        public static OtimizaCoreSF.Mensagem TrySave(ref LancamentoAtualizarSaldo businessObject)
        {
            // On success this empty message is returned, so callers treat a Mensagem without
            // content as success.
            Mensagem mensagem = new Mensagem();
            try
            {
                // Wrapping the null check turns a missing object into a Mensagem built from
                // MensagemDefeitoSF.ArgumentoNulo and the stack trace instead of an exception.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {
                // An invalid object returns the broken rules as a message and nothing is saved.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }
                // ApplyEdit commits any open edit level before saving; the ref parameter receives
                // Save's result, which here is the same instance.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                // Relies on CatchSaveBlock having set mensagem.Exception, whose message is then
                // wrapped in MensagemErro.FalhaAoSalvar.
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }

        #endregion
    }
}
