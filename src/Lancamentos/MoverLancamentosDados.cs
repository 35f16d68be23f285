/*
 * Holds the destination choices for moving entries: destination account, organizational unit,
 * account type and entry type. The unit name is a read-only display value. Setting ContaDestinoId
 * loads the account and its unit to fill that name, while setting UnidadeOrganizacionalId looks
 * the name up directly, so whichever was set last decides it. ContaTipo and ContaTipoCodigo share
 * one field, translated through ContaTipoListValue. Validation requires both a unit and a
 * destination account.
 */
using System;
using FinanceiroLibrary.Contas;
using PrincipalLibrary.UnidadesOrganizacionais;

namespace FinanceiroLibrary.Lancamentos
{
    public class MoverLancamentosDados : Csla.Core.BusinessBase
    {
        #region [Atributos]

        private Guid _contaDestinoId = Guid.Empty;
        private Guid _unidadeOrganizacionalId = Guid.Empty;
        private string _unidadeOrganizacionalNome = string.Empty;
        private ContaTipoEnum _contaTipo = ContaTipoEnum.Capital;
        /// <summary>
        /// No initializer, so this starts at the enum's zero value.
        /// </summary>
        private LancamentoTipoEnum _lancamentoTipo;

        #endregion

        #region [Propriedades]

        public Guid ContaDestinoId
        {
            get { return _contaDestinoId; }
            set
            {
                if (!_contaDestinoId.Equals(value))
                {
                    _contaDestinoId = value;

                    // An empty id clears the name without any lookup.
                    if (_contaDestinoId != Guid.Empty)
                    {
                        // Two fetches on every change; the unit id found here fills only the name,
                        // not _unidadeOrganizacionalId.
                        var contaTemp = Conta.Get(_contaDestinoId);
                        UnidadeOrganizacional unidadeTemp = UnidadeOrganizacional.Get(contaTemp.UnidadeOrganizacionalId);

                        _unidadeOrganizacionalNome = unidadeTemp.NomeFantasiaOuRazaoSocial;
                    }
                    else
                    {
                        _unidadeOrganizacionalNome = string.Empty;
                    }

                    // Raised after the name is updated, but only ContaDestinoId is notified, not
                    // UnidadeOrganizacionalNome.
                    PropertyHasChanged("ContaDestinoId");
                }
            }
        }

        public ContaTipoEnum ContaTipo
        {
            get { return _contaTipo; }
            set
            {
                if (!_contaTipo.Equals(value))
                {
                    _contaTipo = value;
                    PropertyHasChanged("ContaTipo");
                }
            }
        }

        public string ContaTipoValor
        {
            get { return ContaTipoListValue.GetValor(_contaTipo); }
        }

        public string ContaTipoCodigo
        {
            get { return ContaTipoListValue.GetCodigo(_contaTipo); }
            set
            {
                // The code is turned into the enum through ContaTipoListValue.GetEnum, and the
                // change is reported under ContaTipoCodigo rather than ContaTipo.
                ContaTipoEnum contaTipoTemp = ContaTipoListValue.GetEnum(value);

                if (!_contaTipo.Equals(contaTipoTemp))
                {
                    _contaTipo = contaTipoTemp;
                    PropertyHasChanged("ContaTipoCodigo");
                }
            }
        }

        public Guid UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
            set
            {
                if (!_unidadeOrganizacionalId.Equals(value))
                {
                    _unidadeOrganizacionalId = value;
                    // Notification is raised before the name lookup below, so handlers of this
                    // change still read the previous name.
                    PropertyHasChanged("UnidadeOrganizacionalId");

                    _unidadeOrganizacionalNome = UnidadeOrganizacional.ObterNome(_unidadeOrganizacionalId);
                }
            }
        }

        public string UnidadeOrganizacionalNome
        {
            get { return _unidadeOrganizacionalNome; }
        }

        public LancamentoTipoEnum LancamentoTipo
        {
            get { return _lancamentoTipo; }
            set 
            {
                if (!_lancamentoTipo.Equals(value))
                {
                    _lancamentoTipo = value;
                    PropertyHasChanged("LancamentoTipo");
                }
            }
        }

        #endregion

        #region [Regras de Validação]

        protected override void AddInstanceBusinessRules()
        {
            base.AddInstanceBusinessRules();

            ValidationRules.AddInstanceRule(Csla.Validation.CommonRules.GuidRequired, "UnidadeOrganizacionalId", "A Unidade Organizacional deve ser informada.");
            ValidationRules.AddInstanceRule(Csla.Validation.CommonRules.GuidRequired, "ContaDestinoId", "A Conta de Destino deve ser informada.");

            // Checking at setup flags both empty ids at once, so a new object is invalid until
            // both are chosen.
            ValidationRules.CheckRules();
        }

        #endregion
    }
}
