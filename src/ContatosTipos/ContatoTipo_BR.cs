/*
 * Registers the validation rules and the role checks for contact types. Both fields are required,
 * the code is limited to 2 characters and the description to 50. Each permission method tests the
 * current user for one role.
 */
using Csla;
using Csla.Validation;


namespace FinanceiroLibrary.ContatosTipos
{
    public partial class ContatoTipo
    {
        #region Validação dos campos
        private void AddCustomRules()
        {
        }
        private void AddCommonRules()
        {
                // The setters trim before storing, so a value of only spaces becomes empty and
                // fails StringRequired. Length is measured on the trimmed text, so " AB " passes
                // the 2-character limit.
                ValidationRules.AddRule(CommonRules.StringRequired, "Codigo");
                ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Codigo", 2));
                ValidationRules.AddRule(CommonRules.StringRequired, "Descricao");
                ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 50));
        }

        /// <summary>
        /// The framework calls this to set up the rules. Common rules register first, then
        /// AddCustomRules, which adds none.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }
        #endregion

        #region Perssoes
        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ContatoTipoGet");
        }

        public static bool CanAddObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ContatoTipoAdd");
        }

        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ContatoTipoUpdate");
        }


        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ContatoTipoDelete");
        }
        #endregion
    }
}
