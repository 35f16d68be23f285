/*
 * Represents one billing-account record (ContaCobranca) as an editable CSLA business object. The
 * setters normalize input and mark fields changed, and AddBusinessRules attaches the required and
 * length checks. The static factories go through DataPortal to the Create, Fetch, Insert, Update
 * and Delete handlers, which call the Financeiro_ContasCobranca_* stored procedures. A fetch or a
 * successful insert stores the connection string in _databaseConnection, and DataPortal_Update
 * reopens that string, so an update depends on one of them having run first. SQL errors numbered
 * 50000 surface as DatabaseValidationException, and the Try* methods turn exceptions into a
 * Mensagem and a false return.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Text;
using System.Security.Principal;
using System.Security;
using System.Transactions;
using Csla;
using Csla.Data;
using Csla.Validation;
using OtimizaCsla;
using OtimizaCoreSF;
using CoreLibrary;
using Mensagens;
using PrincipalLibrary.Historicos;
namespace FinanceiroLibrary.Contas.ContasCobranca
{
	[System.Serializable()]
	public class ContaCobranca : HistoricoBusinessBase<ContaCobranca>
	{
		#region Atributos
		private Guid _id = Guid.NewGuid();
		/// <summary>
		/// Connection string captured by ExecuteFetch or by a successful ExecuteInsert;
		/// DataPortal_Update opens exactly this string rather than
		/// CoreDatabase.PrincipalConnections.
		/// </summary>
		private string _databaseConnection;
		private Guid _contaId = Guid.Empty;
		private string _ocorrenciaCodigo = string.Empty;
		private string _motivoCodigo = string.Empty;
		private string _descricao = string.Empty;
		private decimal _valorUnitario = 0;
		private Guid _planoContaId = Guid.Empty;
		#endregion


		#region Propriedades
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get
			{
				return _id;
			}
		}
		public Guid ContaId
		{
			get { return _contaId; }
			// Assigning the same Guid does nothing, so re-setting an unchanged value never marks
			// the object dirty.
			set
			{
				if (!_contaId.Equals(value))
				{
					_contaId = value;
					PropertyHasChanged("ContaId");
				}
			}
		}
		public string OcorrenciaCodigo
		{
			get { return _ocorrenciaCodigo; }
			set
			{
				// Null is turned into an empty string, so the Equals call below gets a non-null
				// argument and the required and length rules see an empty string instead of null.
				if (value == null)
				{
					value = string.Empty;
				}
				if (!_ocorrenciaCodigo.Equals(value))
				{
					_ocorrenciaCodigo = value;
					PropertyHasChanged("OcorrenciaCodigo");
				}
			}
		}
		public string MotivoCodigo
		{
			get { return _motivoCodigo; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (!_motivoCodigo.Equals(value))
				{
					_motivoCodigo = value;
					PropertyHasChanged("MotivoCodigo");
				}
			}
		}
		public string Descricao
		{
			get { return _descricao; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				// Trimming happens before the comparison, so "  Taxa  " is stored as "Taxa", and a
				// value made only of spaces becomes empty and fails the StringRequired rule on
				// Descricao.
				value = value.Trim();
				if (!_descricao.Equals(value))
				{
					_descricao = value;
					PropertyHasChanged("Descricao");
				}
			}
		}
		public decimal ValorUnitario
		{
			get 
			{
				return _valorUnitario; 
			}
			set
			{
				if (!_valorUnitario.Equals(value))
				{
					_valorUnitario = value;
					PropertyHasChanged("ValorUnitario");
				}
			}
		}
		public Guid PlanoContaId
		{
			get { return _planoContaId; }
			set
			{
				if (!_planoContaId.Equals(value))
				{
					_planoContaId = value;
					PropertyHasChanged("PlanoContaId");
				}
			}
		}
		#endregion


		#region Métodos de Negócios básicos
		protected override object GetIdValue()
		{
			return _id;
		}
		private void AddCustomRules()
		{
		}

		/// <summary>
		/// OcorrenciaCodigo is required and at most 3 characters, MotivoCodigo may be empty but is
		/// capped at 3, and Descricao is required and capped at 100; ContaId, ValorUnitario and
		/// PlanoContaId have no rules here.
		/// </summary>
		private void AddCommonRules()
		{
			base.ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "OcorrenciaCodigo");
			base.ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("OcorrenciaCodigo", 3));
			base.ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("MotivoCodigo", 3));
			base.ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "Descricao");
			base.ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("Descricao", 100));
		}

		protected override void AddBusinessRules()
		{
			AddCommonRules();
			AddCustomRules();

		}
		#endregion


		#region Autorização
		/// <summary>
		/// Each Can* method tests a single role on the CSLA ApplicationContext.User and returns
		/// false for any user without it; none of them is called inside this class.
		/// </summary>
		public static bool CanGetObject()
		{

			if (ApplicationContext.User.IsInRole("Financeiro_ContaCobrancaViewGroup"))
				return true;
			return false;
		}

		public static bool CanAddObject()
		{

			if (ApplicationContext.User.IsInRole("Financeiro_ContaCobrancaAddGroup"))
				return true;

			return false;
		}

		public static bool CanEditObject()
		{
			if (ApplicationContext.User.IsInRole("Financeiro_ContaCobrancaEditGroup"))
				return true;

			return false;
		}

		public static bool CanDeleteObject()
		{
			if (ApplicationContext.User.IsInRole("Financeiro_ContaCobrancaDeleteGroup"))
				return true;

			return false;
		}
		#endregion


		#region Construtores
		/// <summary>
		/// Protected, so instances come from the DataPortal factories below.
		/// </summary>
		protected ContaCobranca()
		{ }
		#endregion


		#region Metodos de acesso ao objeto ( Factory Methodos)

		public static ContaCobranca New()
		{

			return DataPortal.Create<ContaCobranca>();
		}

		public static ContaCobranca Get(Guid id)
		{

			return DataPortal.Fetch<ContaCobranca>(new Criteria(id));
		}

		/// <summary>
		/// Returns the RowCount held by the criteria, which ExecuteDelete fills with the
		/// affected-row count from ExecuteNonQuery.
		/// </summary>
		public static int Delete(Guid id)
		{
			DeleteCriteria criteria = new DeleteCriteria(id);

			DataPortal.Delete(criteria);

			return criteria.RowCount;
		}
		#endregion


		#region Data Access


		#region Create
		/// <summary>
		/// Runs on the client without database access; checking rules here means a fresh object
		/// starts invalid, because OcorrenciaCodigo and Descricao are empty.
		/// </summary>
		[RunLocal]
		protected override void DataPortal_Create()
		{
			ValidationRules.CheckRules();
		}
		#endregion


		#region Fetch

		[Serializable()]
		protected class Criteria
		{
			public Guid Id;
			public Criteria(Guid id)
			{
				Id = id;
			}
		}
		private void DataPortal_Fetch(Criteria criteria)
		{
			using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}

				ExecuteFetch(cn, criteria);
			}
		}

		/// <summary>
		/// Rules are checked only after FetchObject has loaded the fields, so the broken-rules list
		/// reflects the stored record rather than the defaults.
		/// </summary>
		private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
		{
			using (var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_ContasCobranca_Get";
				cm.Parameters.AddWithValue("@Id", criteria.Id);

				using (var dr = new SafeDataReader(cm.ExecuteReader()))
				{
					_databaseConnection = cn.ConnectionString;
					FetchObject(dr);
					ValidationRules.CheckRules();
					FetchChildren(dr);
				}
			}
		}

		/// <summary>
		/// Reads only the first row, and an empty result raises RowNotFoundException. Any failure
		/// while reading a column, such as a missing name, is wrapped in DataReaderException.
		/// SafeDataReader returns Guid.Empty for a null PlanoContaId, which matches how the
		/// parameter builders map Guid.Empty back to DBNull.
		/// </summary>
		private void FetchObject(SafeDataReader dr)
		{
			// Determina se contem registros
			if (!dr.Read())
				throw new RowNotFoundException();

			// Recupera os valores do registro
			try
			{

				_id = dr.GetGuid("Id");
				_contaId = dr.GetGuid("ContaId");
				_ocorrenciaCodigo = dr.GetString("OcorrenciaCodigo");
				_motivoCodigo = dr.GetString("MotivoCodigo");
				_descricao = dr.GetString("Descricao");
				_valorUnitario = dr.GetDecimal("ValorUnitario");
				_planoContaId = dr.GetGuid("PlanoContaId");
			}
			catch (Exception ex)
			{
				throw new DataReaderException(ex);
			}
		}

		private void FetchChildren(SafeDataReader dr)
		{
		}
		#endregion


		#region Insert
		/// <summary>
		/// Inserts use CoreDatabase.PrincipalConnections; UpdateChildren runs after the row is
		/// written and has no body.
		/// </summary>
		protected override void DataPortal_Insert()
		{
			using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}

				ExecuteInsert(cn);
				UpdateChildren(cn);
			}
		}

		private void ExecuteInsert(OtmSqlConnection cn)
		{
			using (var cm = cn.CreateCommand())
			{

				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_ContasCobranca_Add";

				AddInsertParameters(cm);

				try
				{
					cm.ExecuteNonQuery();
					// Recorded only after the procedure succeeds, so a failed insert leaves
					// _databaseConnection unset.
					_databaseConnection = cn.ConnectionString;
				}
				catch (SqlException ex)
				{
					// CheckDataBaseRules throws in every case, so an SqlException always leaves
					// this method as an exception.
					CheckDataBaseRules(ex);
				}
			}
		}

		/// <summary>
		/// An empty PlanoContaId is sent as a NULL declared as UniqueIdentifier, so a record saved
		/// without a plan reads back as Guid.Empty.
		/// </summary>
		private void AddInsertParameters(OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@ContaId", _contaId);
			cm.Parameters.AddWithValue("@OcorrenciaCodigo", _ocorrenciaCodigo);
			cm.Parameters.AddWithValue("@MotivoCodigo", _motivoCodigo);
			cm.Parameters.AddWithValue("@Descricao", _descricao);
			cm.Parameters.AddWithValue("@ValorUnitario", _valorUnitario);
			if (_planoContaId != Guid.Empty)
				cm.Parameters.AddWithValue("@PlanoContaId", _planoContaId);
			else
				cm.Parameters.Add("@PlanoContaId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;

		}
		#endregion


		#region Update
		/// <summary>
		/// Opens the connection string stored at fetch or insert time. If the object is not dirty
		/// the update procedure is skipped, but UpdateChildren still runs.
		/// </summary>
		protected override void DataPortal_Update()
		{
			using (var cn = new OtmSqlConnection(_databaseConnection))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}

				if (IsDirty) ExecuteUpdate(cn);
				UpdateChildren(cn);
			}
		}

		private void ExecuteUpdate(OtmSqlConnection cn)
		{
			using (var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_ContasCobranca_Update";

				AddUpdateParameters(cm);

				try
				{
					cm.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					CheckDataBaseRules(ex);
				}
			}
		}

		/// <summary>
		/// Same parameter set and PlanoContaId null mapping as AddInsertParameters; keep both lists
		/// in step when a column is added or renamed.
		/// </summary>
		private void AddUpdateParameters(OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@ContaId", _contaId);
			cm.Parameters.AddWithValue("@OcorrenciaCodigo", _ocorrenciaCodigo);
			cm.Parameters.AddWithValue("@MotivoCodigo", _motivoCodigo);
			cm.Parameters.AddWithValue("@Descricao", _descricao);
			cm.Parameters.AddWithValue("@ValorUnitario", _valorUnitario);
			if (_planoContaId != Guid.Empty)
				cm.Parameters.AddWithValue("@PlanoContaId", _planoContaId);
			else
				cm.Parameters.Add("@PlanoContaId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
		}
		#endregion


		#region UpdateChildren
		private void UpdateChildren(OtmSqlConnection cn)
		{
		}
		#endregion


		#region Delete
		/// <summary>
		/// Deleting a loaded object reuses the criteria path with its own Id, opening
		/// CoreDatabase.PrincipalConnections rather than _databaseConnection.
		/// </summary>
		protected override void DataPortal_DeleteSelf()
		{
			DataPortal_Delete(new DeleteCriteria(_id));
		}

		private void DataPortal_Delete(DeleteCriteria criteria)
		{
			using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}

				ExecuteDelete(cn, criteria);
			}
		}

		private void ExecuteDelete(OtmSqlConnection cn, DeleteCriteria criteria)
		{
			using (var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_ContasCobranca_Delete";
				cm.Parameters.AddWithValue("@Id", criteria.Id);

				try
				{
					criteria.RowCount = cm.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					CheckDataBaseRules(ex);
				}
			}
		}
		#endregion


		#region Save
		public override ContaCobranca Save()
		{

			return base.Save();
		}
		#endregion


		#region Acesso aos dados ao nivel do banco de dados
		/// <summary>
		/// Turns validation errors raised by the procedures into DatabaseValidationException
		/// carrying the SQL message text; any other SqlException is thrown again.
		/// </summary>
		private void CheckDataBaseRules(SqlException ex)
		{
			// 50000 is the Number set in the raiserror function in the SQL code
			if (ex.Number == 50000)
				throw new DatabaseValidationException(ex.Message);
			throw ex;
		}
		#endregion
		#endregion


		#region DeleteCriteria
		[Serializable()]
		protected class DeleteCriteria
		{
			public Guid Id;

			public int RowCount;

			public DeleteCriteria(Guid id)
			{
				Id = id;
			}
		}
		#endregion


		#region Chamadas seguras
		/// <summary>
		/// On failure businessObject stays null, mensagem is passed by ref to
		/// ExceptionHandlerBlock.CatchGetBlock, and nothing is thrown to the caller.
		/// </summary>
		public static bool TryGet(System.Guid id, out ContaCobranca businessObject, out Mensagem mensagem)
		{
			mensagem = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = ContaCobranca.Get(id);
				return true;
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
				return false;
			}
		}

		public static bool TryNew(out ContaCobranca businessObject, out Mensagem mensagem)
		{
			businessObject = null;
			mensagem = new Mensagem();
			try
			{
				businessObject = ContaCobranca.New();
				return true;
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
				return false;
			}
		}

		public static bool TryDelete(System.Guid id, out Mensagem mensagem)
		{
			mensagem = new Mensagem();
			try
			{
				ContaCobranca.Delete(id);
				return true;
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
				// The handled message is replaced by a new Mensagem whose text is the
				// FalhaAoExcluir template with the caught exception's message inserted.
				mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
				return false;
			}
		}
		/// <summary>
		/// businessObject is passed by ref because Save returns the saved instance, which replaces
		/// the caller's reference on success.
		/// </summary>
		public static bool TrySave(ref ContaCobranca businessObject, out Mensagem mensagem)
		{
			mensagem = new Mensagem();
			try
			{
				// A null argument is reported through mensagem, with the stack trace, instead of
				// being thrown.
				if (businessObject == null)
					throw new ArgumentNullException("businessObject");
			}
			catch (Exception ex)
			{
				mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
				return false;
			}
			try
			{
				// An invalid object is rejected before any database call, and the message lists
				// the broken rules.
				if (!businessObject.IsValid)
				{
					mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
					return false;
				}
				// Commits any pending BeginEdit levels, since CSLA refuses to save an object that
				// is still being edited.
				businessObject.ApplyEdit();
				businessObject = businessObject.Save();
				return true;
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
				mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
				return false;
			}
		}
		#endregion
	}
}
