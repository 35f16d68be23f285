using System;
using System.Data;
using Csla;
using Csla.Data;
using Csla.Validation;
using Otimiza;
using CoreLibrary;
using Mensagens;
using PrincipalLibrary.Historicos;

namespace FinanceiroLibrary.ResponsaveisInspecao.Funcoes
{
	/// <summary>
	/// Represents an Funcao Business Object. Inherits from Csla.BusinessBase, following CSLA rules.
	/// </summary>
	[Serializable]
	public class Funcao : HistoricoBusinessBase<Funcao>
	{
		#region Attributes

		/// <summary>
		/// A new object gets its Id here, so inserts send a client-generated Guid. FetchObject
		/// overwrites it.
		/// </summary>
		private Guid _id = Guid.NewGuid();
		private string _nome = string.Empty;
		private bool _inspetor = false;
		private bool _responsavelTecnico = false;
		private bool _ativo = true;

		/// <summary>
		/// Set after a fetch or a successful insert. DataPortal_Update opens its connection with
		/// it. It is excluded from serialization.
		/// </summary>
		[NonSerialized]
		private string _databaseConnection;
		#endregion

		#region Properties

		/// <summary>
		/// Gets the Id.
		/// </summary>
		/// <value>The Id.</value>
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}

		public string Nome
		{
			get { return _nome; }
			set
			{
				// Null becomes empty and whitespace is trimmed, so assigning " A " when Nome is
				// "A" raises no change.
				if (value == null) value = string.Empty;
				value = value.Trim();
				// This comparison, like the one in each setter, keeps unchanged assignments from
				// marking the object dirty.
				if (!_nome.Equals(value))
				{
					_nome = value;
					PropertyHasChanged("Nome");
				}
			}
		}

		public bool Inspetor
		{
			get { return _inspetor; }
			set
			{
				if (!_inspetor.Equals(value))
				{
					_inspetor = value;
					PropertyHasChanged("Inspetor");
				}
			}
		}

		public bool ResponsavelTecnico
		{
			get { return _responsavelTecnico; }
			set
			{
				if (!_responsavelTecnico.Equals(value))
				{
					_responsavelTecnico = value;
					PropertyHasChanged("ResponsavelTecnico");
				}
			}
		}

		public bool Ativo
		{
			get { return _ativo; }
			set
			{
				if (!_ativo.Equals(value))
				{
					_ativo = value;
					PropertyHasChanged("Ativo");
				}
			}
		}


		/// <summary>
		/// Adiciona as regras específicas
		/// </summary>
		private void AddCustomRules()
		{
		}

		/// <summary>
		/// Adiciona regras comuns de validação para propriedades.
		/// </summary>
		private void AddCommonRules()
		{
			// Regras comuns
			ValidationRules.AddRule(CommonRules.StringRequired, "Nome");
			// The limit applies to the trimmed value: 72 characters pass, 73 break the rule.
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Nome", 72));
			// This dependency is bidirectional, so changing either flag rechecks the other. The
			// at-least-one rule on Inspetor is re-evaluated when ResponsavelTecnico changes.
			this.ValidationRules.AddDependantProperty("ResponsavelTecnico", "Inspetor", true);
		}

		//Adiciona regras de validação para o objeto.
		protected override void AddBusinessRules()
		{
			AddCommonRules();
			AddCustomRules();
		}

		protected override void AddInstanceBusinessRules()
		{
			base.AddInstanceBusinessRules();
			// Broken only when both flags are false. The message is reported against Inspetor.
			ValidationRules.AddInstanceRule(InspetorResponsavelTecnicoRules, "Inspetor", "Obrigatório selecionar pelo menos uma caixa de seleção");
		}

		private bool InspetorResponsavelTecnicoRules(object target, RuleArgs e)
		{
			if (!_inspetor && !_responsavelTecnico)
				return false;
			return true;
		}


		#endregion

		#region Object overrides

		protected override object GetIdValue()
		{
			return _id;
		}

		#endregion

		#region Authorization Rules

		/// <summary>
		/// Checks whether the current user can get the object.
		/// </summary>
		public static bool CanGetObject()
		{
			return Csla.ApplicationContext.User.IsInRole("FuncaoViewGroup");
		}


		/// <summary>
		/// Checks whether the current user can add the object.
		/// </summary>
		public static bool CanAddObject()
		{
			return Csla.ApplicationContext.User.IsInRole("FuncaoAddGroup");
		}


		/// <summary>
		/// Checks whether the current user can update the object.
		/// </summary>
		public static bool CanUpdateObject()
		{
			return Csla.ApplicationContext.User.IsInRole("FuncaoEditGroup");
		}


		/// <summary>
		/// Checks whether the current user can delete the object.
		/// </summary>
		public static bool CanDeleteObject()
		{
			return Csla.ApplicationContext.User.IsInRole("FuncaoDeleteGroup");
		}


		#endregion

		#region Factory Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="Funcao"/> class.
		/// </summary>
		/// <remarks>Do not use to create a Funcao. Use DataPortal.Create instead.</remarks>
		protected Funcao()
		{ }

		/// <summary>
		/// Creates a new Funcao instance.
		/// </summary>
		/// <returns>The new object instance.</returns>
		public static Funcao New()
		{
			// DataPortal_Create only checks rules. A new object therefore starts invalid: Nome is
			// empty and both flags are false.
			return DataPortal.Create<Funcao>();
		}

		/// <summary>
		/// Retrieves a Funcao instance from the database.
		/// </summary>
		/// <param name="id">The Funcao ID.</param>
		/// <returns>A reference to the fetched business object.</returns>
		public static Funcao Get(Guid id)
		{
			return DataPortal.Fetch<Funcao>(new Criteria(id));
		}

		#endregion

		#region Factory Methods (CGF)

		/// <summary>
		/// Retrieves a Funcao instance from the database and delete it.
		/// </summary>
		/// <param name="id">A reference to the fetched business object.</param>
		public static void Delete(Guid id)
		{
			// Fetch, mark deleted, commit the edit, then Save. Save runs DataPortal_DeleteSelf for
			// an object marked deleted.
			Funcao obj = Get(id);
			obj.Delete();
			obj.ApplyEdit();
			obj.Save();
		}
		#endregion

		#region Criteria class

		[Serializable]
		protected class Criteria
		{
			public Guid Id;

			public Criteria(Guid id)
			{
				Id = id;
			}
		}

		#endregion

		#region Data Access

		/// <summary>
		/// Loads default values for the <see cref="Funcao"/> object properties/fields.
		/// </summary>
		[RunLocal]
		protected override void DataPortal_Create()
		{
			ValidationRules.CheckRules();
		}

		/// <summary>
		/// Loads a Funcao object from the database, based on given criteria.
		/// </summary>
		/// <param name="criteria">The Criteria.</param>
		private void DataPortal_Fetch(Criteria criteria)
		{
			using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
				}
				ExecuteFetch(cn, criteria);
			}
		}

		private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
		{
			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Principal_Funcoes_Get";

				cm.Parameters.AddWithValue("@Id", criteria.Id);
				using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
				{
					// Stored even when no row is read, so a later update uses this connection
					// string.
					_databaseConnection = cn.ConnectionString;
					// When base.ReadData returns false, FetchObject is skipped. Fields keep their
					// initial values and only the rules run.
					if (!base.ReadData(dr))
					{
						ValidationRules.CheckRules();
						return;
					}
					FetchObject(dr);
					FetchChildren(dr);
				}
			}
		}

		/// <summary>
		/// Loads all Funcao class properties/fields in the database.
		/// </summary>
		/// <param name="dr"><see cref="SafeDataReader"/> object for a row from the Funcoes table.</param>
		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				// Value properties
				_id = dr.GetGuid("Id");
				_nome = dr.GetString("Nome");
				_inspetor = dr.GetBoolean("Inspetor");
				_responsavelTecnico = dr.GetBoolean("ResponsavelTecnico");
				_ativo = dr.GetBoolean("Ativo");
			}
			catch (Exception ex)
			{
				throw new Csla.DataReaderException(ex);
			}
			// Rules are rechecked after loading, so a stored row with both flags false comes back
			// invalid.
			ValidationRules.CheckRules();
		}

		/// <summary>
		/// Loads all related objects lists.
		/// </summary>
		/// <param name="dr"><see cref="SafeDataReader"/> object for a row from the database.</param>
		private void FetchChildren(SafeDataReader dr)
		{
		}

		/// <summary>
		/// Saves a new Funcao object to the database.
		/// </summary>
		protected override void DataPortal_Insert()
		{
			using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
				}
				ExecuteInsert(cn);
				UpdateChildren(cn);
			}
		}

		private void ExecuteInsert(OtmSqlConnection cn)
		{
			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Principal_Funcoes_Add";

				AddInsertParameters(cm);
				try
				{
					cm.ExecuteNonQuery();
					// Set only after the insert succeeds.
					_databaseConnection = cn.ConnectionString;
				}
				catch (System.Data.SqlClient.SqlException ex)
				{
					// CheckDataBaseRules always throws, so a failed insert never reaches the
					// assignment above.
					CheckDataBaseRules(ex);
				}
			}
		}

		/// <summary>
		/// Adiciona os paramentros comuns para a operação de inclusão.
		/// </summary>
		/// <param name="cm">Comando na qual os parametros serão adicionados.</param>
		private void AddInsertParameters(OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@Nome", _nome);
			cm.Parameters.AddWithValue("@Inspetor", _inspetor);
			cm.Parameters.AddWithValue("@ResponsavelTecnico", _responsavelTecnico);
			cm.Parameters.AddWithValue("@Ativo", _ativo);
		}

		/// <summary>
		/// Updates in the database all changes made to the Funcao object.
		/// </summary>
		protected override void DataPortal_Update()
		{
			using (OtmSqlConnection cn = new OtmSqlConnection(_databaseConnection))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
				}
				// The update procedure runs only when the object changed. UpdateChildren is called
				// either way.
				if (IsDirty)
					ExecuteUpdate(cn);

				UpdateChildren(cn);
			}
		}

		private void ExecuteUpdate(OtmSqlConnection cn)
		{
			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Principal_Funcoes_Update";

				AddUpdateParameters(cm);
				try
				{
					cm.ExecuteNonQuery();
				}
				catch (System.Data.SqlClient.SqlException ex)
				{
					CheckDataBaseRules(ex);
				}
			}
		}

		/// <summary>
		/// Adiciona os paramentros comuns para a operação de atualização.
		/// </summary>
		/// <param name="cm">Comando na qual os parametros serão adicionados.</param>
		private void AddUpdateParameters(OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@Nome", _nome);
			cm.Parameters.AddWithValue("@Inspetor", _inspetor);
			cm.Parameters.AddWithValue("@ResponsavelTecnico", _responsavelTecnico);
			cm.Parameters.AddWithValue("@Ativo", _ativo);
		}

		/// <summary>
		/// Updates all changes to all related objects.
		/// </summary>
		private void UpdateChildren(OtmSqlConnection cn)
		{
		}

		/// <summary>
		/// Self deletes the Funcao object from database.
		/// </summary>
		protected override void DataPortal_DeleteSelf()
		{
			// Deletes by the current Id on a connection from CoreDatabase.PrincipalConnections,
			// not _databaseConnection.
			DataPortal_Delete(new Criteria(_id));
		}

		/// <summary>
		/// Deletes the Funcao object from database based on given criteria.
		/// </summary>
		/// <param name="criteria">The delete criteria.</param>
		private void DataPortal_Delete(Criteria criteria)
		{
			using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
				}
				ExecuteDelete(cn, criteria);
			}
		}

		private void ExecuteDelete(OtmSqlConnection cn, Criteria criteria)
		{
			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Principal_Funcoes_Delete";

				cm.Parameters.AddWithValue("@Id", criteria.Id);
				try
				{
					cm.ExecuteNonQuery();
				}
				catch (System.Data.SqlClient.SqlException ex)
				{
					CheckDataBaseRules(ex);
				}
			}
		}

		/// <summary>
		/// Loads a child Funcao object from a data reader.
		/// </summary>
		/// <param name="dr"><see cref="SafeDataReader"/> object for a row from the database.</param>
		internal static Funcao GetChild(SafeDataReader dr)
		{
			// Used when a parent loads rows. MarkOld flags the object as existing, so a save
			// updates instead of inserting.
			Funcao funcao = new Funcao();
			funcao.FetchObject(dr);
			funcao.MarkOld();
			return funcao;
		}

		/// <summary>
		/// Deletes the child object from database.
		/// </summary>        
		internal void DeleteChild(OtmSqlConnection cn)
		{
			// Clean objects and objects never saved are skipped.
			if (!IsDirty) return;
			if (IsNew) return;           
			ExecuteDelete(cn, new Criteria(_id));
            // The row is gone, so the object is marked new again.
            MarkNew();
		}

		#endregion

		#region Commands

		/// <summary>
		/// Saves the Funcao object to the databse.
		/// </summary>
		public override Funcao Save()
		{
			return base.Save();
		}

		#endregion

		#region Checagem de restrições do banco de dados.

		/// <summary>
		/// Always throws. Known constraint names become DatabaseValidationException with a
		/// formatted message that includes Nome. Number 50000, the RAISERROR default for a message
		/// string, passes its text through. Anything else is rethrown.
		/// </summary>
		private void CheckDataBaseRules(System.Data.SqlClient.SqlException ex)
		{
			//Violação da chave UNIQUE da tabela
			if (ex.Message.Contains("IX_Principal_Funcoes_Nome"))
			{
				throw new Csla.DatabaseValidationException(string.Format(MensagemRestricao.IX_Principal_Funcoes_Nome, _nome));
			}
			else if (ex.Message.Contains("FK_Principal_ResponsaveisInspecao_Principal_Funcoes"))
			{
				throw new Csla.DatabaseValidationException(string.Format(MensagemRestricao.FK_Principal_ResponsaveisInspecao_Principal_Funcoes_Exclusao, _nome));
			}
			else if (ex.Number == 50000)
				throw new Csla.DatabaseValidationException(ex.Message);
			else
				throw ex;
		}
		#endregion

		#region Try

		public static OtimizaCoreSF.Mensagem TryGet(Guid id, out FinanceiroLibrary.ResponsaveisInspecao.Funcoes.Funcao businessObject, bool verificarHasData)
		{
			OtimizaCoreSF.Mensagem returnValue = new OtimizaCoreSF.Mensagem();
			businessObject = null;

			try
			{
				businessObject = FinanceiroLibrary.ResponsaveisInspecao.Funcoes.Funcao.Get(id);
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref returnValue);
				return returnValue;
			}
			// With verificarHasData, a fetch that found no row is reported as
			// RegistroNaoEncontrado. businessObject is still returned.
			if (verificarHasData && businessObject.HasData == false)
			{
				returnValue = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
				return returnValue;
			}

			return returnValue;
		}

		/// <summary>
		/// Defaults to checking that a row was found.
		/// </summary>
		public static OtimizaCoreSF.Mensagem TryGet(Guid id, out FinanceiroLibrary.ResponsaveisInspecao.Funcoes.Funcao businessObject)
		{
			return TryGet(id, out businessObject, true);
		}

		public static OtimizaCoreSF.Mensagem TryNew(out FinanceiroLibrary.ResponsaveisInspecao.Funcoes.Funcao businessObject)
		{
			OtimizaCoreSF.Mensagem returnValue = new OtimizaCoreSF.Mensagem();
			businessObject = null;

			try
			{
				businessObject = FinanceiroLibrary.ResponsaveisInspecao.Funcoes.Funcao.New();
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref returnValue);
				return returnValue;
			}
			return returnValue;
		}

		public static OtimizaCoreSF.Mensagem TryDelete(Guid id)
		{
			OtimizaCoreSF.Mensagem returnValue = new OtimizaCoreSF.Mensagem();

			try
			{
				FinanceiroLibrary.ResponsaveisInspecao.Funcoes.Funcao.Delete(id);
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchDeleteBlock(ex, ref returnValue);
				// The handled message is replaced by FalhaAoExcluir formatted with the exception
				// text.
				returnValue = new OtimizaCoreSF.Mensagem(string.Format(MensagemErro.FalhaAoExcluir, returnValue.Exception.Message));
			}
			return returnValue;
		}

		public static OtimizaCoreSF.Mensagem TrySave(ref FinanceiroLibrary.ResponsaveisInspecao.Funcoes.Funcao businessObject)
		{
			OtimizaCoreSF.Mensagem returnValue = new OtimizaCoreSF.Mensagem();

			try
			{
				// A null argument is reported in the message with its stack trace, and nothing is
				// thrown to the caller.
				if (businessObject == null)
					throw new ArgumentNullException("businessObject");
			}
			catch (Exception ex)
			{
				returnValue = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
				return returnValue;
			}
			try
			{
				// Invalid objects are never sent to the database. The broken rules text goes into
				// the message.
				if (businessObject.IsValid == false)
				{
					returnValue = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
					return returnValue;
				}
				businessObject.ApplyEdit();
				// Save returns a new instance, so the ref argument is reassigned. On failure it
				// keeps the previous instance.
				businessObject = businessObject.Save();
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(ex, ref returnValue);
				returnValue = new OtimizaCoreSF.Mensagem(string.Format(MensagemErro.FalhaAoSalvar, returnValue.Exception.Message));
			}
			return returnValue;
		}

		#endregion
	}
}
