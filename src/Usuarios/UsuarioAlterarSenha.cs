/*
 * Collects a user's current password and a new password typed twice, checks them with CSLA
 * validation rules and sends them to the Financeiro_Usuarios_AlterarSenha stored procedure.
 * Callers get an instance from New or TryNew. Both run the create step locally, which sets the
 * user id and checks the rules at once. The caller then sets the three password properties and
 * calls TrySave. Saving goes to DataPortal_Insert for a new object and to DataPortal_Update
 * otherwise; both open a connection and share Execute. Only the user id and the two encoded
 * passwords are sent; the confirmation is used only for validation.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using OtimizaCoreSF;
using CoreLibrary;
using Csla;
using Csla.Validation;

namespace FinanceiroLibrary.Usuarios
{
	[Serializable]
	public class UsuarioAlterarSenha : BusinessBase<UsuarioAlterarSenha>
	{
		#region Campos

		/// <summary>
		/// Set by the create step or by the property; GetIdValue also returns it as the object's
		/// identity.
		/// </summary>
		private Guid _usuarioId = Guid.Empty;
		private string _senhaAtual = string.Empty;
		private string _novaSenha = string.Empty;
		private string _novaSenhaConfirmacao = string.Empty;

		#endregion

		#region Propriedades

		public Guid UsuarioId
		{
			get { return _usuarioId; }
            set { if (!_usuarioId.Equals(value)) { _usuarioId = value; PropertyHasChanged("UsuarioId"); } }
		}

        public string SenhaAtual
        {
            get { return _senhaAtual; }
            // Null becomes empty and surrounding spaces are trimmed before the comparison, so "
            // abc " and "abc" count as the same value and raise no change. The two new-password
            // setters work the same way.
            set { if (value == null) value = String.Empty; value = value.Trim(); if (!_senhaAtual.Equals(value)) { _senhaAtual = value; PropertyHasChanged("SenhaAtual"); } }
        }

        public string NovaSenha
        {
            get { return _novaSenha; }
            set { if (value == null) value = String.Empty; value = value.Trim(); if (!_novaSenha.Equals(value)) { _novaSenha = value; PropertyHasChanged("NovaSenha"); } }
        }

        public string NovaSenhaConfirmacao
        {
            get { return _novaSenhaConfirmacao; }
            set { if (value == null) value = String.Empty; value = value.Trim(); if (!_novaSenhaConfirmacao.Equals(value)) { _novaSenhaConfirmacao = value; PropertyHasChanged("NovaSenhaConfirmacao"); } }
        }

		#endregion

		#region Validação

        protected override System.Object GetIdValue()
		{
			return _usuarioId; 
		}

		private void AddCustomRules()
		{
		}

		private void AddCommonRules()
        {
            // Each password field must be non-empty and at most 64 characters, both measured after
            // the setter has trimmed it.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("SenhaAtual", 64));
            ValidationRules.AddRule(CommonRules.StringRequired, "SenhaAtual");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NovaSenha", 64));
            ValidationRules.AddRule(CommonRules.StringRequired, "NovaSenha");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NovaSenhaConfirmacao", 64));
            ValidationRules.AddRule(CommonRules.StringRequired, "NovaSenhaConfirmacao");
            // With the bidirectional flag, a change to either NovaSenha or NovaSenhaConfirmacao
            // reruns the other's rules. The mismatch error therefore appears or clears whichever
            // field is edited last.
            ValidationRules.AddDependantProperty("NovaSenha", "NovaSenhaConfirmacao", true);
		}

		protected override void AddBusinessRules()
		{
			AddCommonRules();
			AddCustomRules();
		}

        protected override void AddInstanceBusinessRules()
        {
            // These rules are added per instance because they read the target's own state,
            // including IsNew.
            ValidationRules.AddInstanceRule(NovaSenhaValidationRule, "NovaSenha");
            ValidationRules.AddInstanceRule(NovaSenhaConfirmacaoValidationRule, "NovaSenhaConfirmacao");
        }

        private static bool NovaSenhaValidationRule(object target, RuleArgs e)
        {
            var alterarSenha = (UsuarioAlterarSenha)target;

            // Fails only when the new password is empty on an object not yet saved; the
            // StringRequired rule added earlier also rejects an empty value.
            if (String.IsNullOrEmpty(alterarSenha.NovaSenha) && alterarSenha.IsNew)
            {
                e.Description = "O campo da nova senha é de preenchimento obrigatório";
                return false;
            }

            return true;
        }

        private static bool NovaSenhaConfirmacaoValidationRule(object target, RuleArgs e)
        {
            var alterarSenha = (UsuarioAlterarSenha)target;

            // When both new fields are empty, the comparison is skipped and the required rules
            // report the problem instead. Otherwise any difference breaks the rule, e.g. "abc"
            // against "abd"; string != compares ordinally and is case-sensitive.
            if (!(String.IsNullOrEmpty(alterarSenha.NovaSenha) && String.IsNullOrEmpty(alterarSenha.NovaSenhaConfirmacao)))
                if (alterarSenha.NovaSenha != alterarSenha.NovaSenhaConfirmacao)
                {
                    e.Description = "Os campos da nova senha e a confirmação da nova senha não conferem.";
                    return false;
                }

            return true;
        }

		#endregion

		#region Criação

		public static UsuarioAlterarSenha New(Guid usuarioId)
        {
            return DataPortal.Create<UsuarioAlterarSenha>(new CreateCriteria(usuarioId));
		}

        [Serializable]
        private class CreateCriteria
        {
            public Guid UsuarioId;
            public CreateCriteria(Guid usuarioId)
            {
                UsuarioId = usuarioId;
            }
        }

        [RunLocal()]
        private void DataPortal_Create(CreateCriteria criteria)
        {
            // RunLocal keeps this on the client. Checking rules right after setting the id leaves
            // a fresh object invalid until all three password fields are filled.
            _usuarioId = criteria.UsuarioId;
            ValidationRules.CheckRules();
        }

		#endregion

		#region Persistência

		protected override void DataPortal_Insert()
		{ 
			// A failure to open is wrapped, together with the underlying SqlConnection, in a
			// DatabaseConnectionException instead of surfacing the raw error.
			using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try { cn.Open(); }
				catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
				Execute(cn);
			}
		}

        private void Execute(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Usuarios_AlterarSenha";
                AddParameters(cm);

                // SQL errors go to CheckDataBaseRules, which throws in both of its branches, so a
                // failing procedure call never returns quietly.
                try { cm.ExecuteNonQuery(); }
                catch (System.Data.SqlClient.SqlException ex) { CheckDataBaseRules(ex); }
            }
        }

		private void AddParameters(OtmSqlCommand cm)
		{
		    cm.Parameters.AddWithValue("@UsuarioId", _usuarioId);
            // Passwords leave the object only in the form returned by EncodePassword.
            // NovaSenhaConfirmacao is not sent as a parameter.
            cm.Parameters.AddWithValue("@SenhaAtual", Otimiza.Cryptography.EncodePassword(_senhaAtual));
            cm.Parameters.AddWithValue("@NovaSenha", Otimiza.Cryptography.EncodePassword(_novaSenha));
		}

        protected override void DataPortal_Update()
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                Execute(cn);
            }
        }

		private void CheckDataBaseRules(SqlException ex)
		{
            // 50000 is the number SQL Server's RAISERROR gives ad hoc messages, so such errors
            // become a DatabaseValidationException carrying the procedure's text. Any other
            // SqlException is thrown again.
            if (ex.Number == 50000)
				throw new DatabaseValidationException(ex.Message);
			else
				throw ex;
		}

		#endregion

		#region Métodos

		/// <summary>
		/// Errors during creation are turned into the returned Mensagem by ExceptionHandlerBlock,
		/// and businessObject stays null in that case.
		/// </summary>
		public static Mensagem TryNew(Guid usuarioId, out UsuarioAlterarSenha businessObject)
		{
			var message = new Mensagem();
			businessObject = null;

			try
			{
				businessObject = New(usuarioId);
			}
			catch (Exception exception)
			{
				ExceptionHandlerBlock.CatchNewBlock(exception, ref message);
			}

			return message;
		}

        /// <summary>
        /// Reports problems through the returned Mensagem. On success the ref argument is replaced
        /// by the object Save returns, so callers must keep using that reference afterwards.
        /// </summary>
        public static Mensagem TrySave(ref UsuarioAlterarSenha businessObject)
		{
			Mensagem message = new Mensagem();

			try
			{
				// A null argument yields an ArgumentoNulo message built from the exception's stack
				// trace, and nothing is saved.
				if (businessObject == null)
					throw new ArgumentNullException("businessObject");
			}
			catch (Exception exception)
			{
                message = new Mensagem(String.Format(MensagemDefeitoSF.ArgumentoNulo, exception.StackTrace));
				return message;
			}

			try
			{
				// Broken rules stop the save before any database work, and the message lists them
				// through BrokenRulesCollection.
				if (!businessObject.IsValid)
				{
                    message = new Mensagem(String.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return message;
				}

                // ApplyEdit commits any open edit level first, because CSLA refuses to save an
                // object that is still being edited.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
			}
			catch (Exception exception)
			{
				ExceptionHandlerBlock.CatchSaveBlock(exception, ref message);
			}

			return message;
		}

		#endregion
	}
}
