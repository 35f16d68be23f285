/*
 * Editable CSLA business object for one application version record: version text, four numeric
 * version parts, update time and machine name, a download link and an organizational unit id. The
 * static New, Get and Delete methods go through DataPortal into the DataPortal_* methods, which
 * call the stored procedures Financeiro_Versoes_Get, _Add, _Update and _Delete. A successful fetch
 * or insert stores the connection string in _databaseConnection, and update reopens that same
 * string. SQL errors numbered 50000 become DatabaseValidationException. The Try* methods wrap the
 * factories and Save, turning exceptions into OtimizaCoreSF.Mensagem results.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Csla;
using System.Data;
using System.Data.SqlClient;
using Csla.Data;
using Otimiza;
using CoreLibrary;
using FiscalLibrary;

using Csla.Validation;

namespace FinanceiroLibrary.Versoes
{
	[Serializable]
	public class Versao : BusinessBase<Versao>
	{
		#region Business Properties and Methods

		private Guid _id = Guid.NewGuid();
		private Guid _unidadeOrganizacionalId = Guid.Empty;
		private string _versaoAplicacao = string.Empty;
		/// <summary>
		/// Defaults to the moment of construction, so a new object passes the required rule on
		/// AtualizadoDataHoraString unless the date is cleared.
		/// </summary>
		private SmartDate _atualizadoDataHora = new SmartDate(DateTime.Now);
		private string _atualizadoNomeMaquina = string.Empty;
		private string _linkDownloadAplicacao = string.Empty;

		/// <summary>
		/// Set only after a successful fetch or insert; DataPortal_Update opens its connection with
		/// this string instead of CoreDatabase.PrincipalConnections. It stays null until one of
		/// those runs.
		/// </summary>
		private string _databaseConnection;
		/// <summary>
		/// The four version parts are plain ints with no validation rules; a new object starts with
		/// all of them at zero.
		/// </summary>
		private Int32 _majorVersion;
		private Int32 _minorVersion;
		private Int32 _buildNumber;
		private Int32 _revisionVersion;

		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get
			{
				return _id;
			}
		}

		public Guid UnidadeOrganizacionalId
		{
			get
			{
				return _unidadeOrganizacionalId;
			}
			set
			{
				// The setters call PropertyHasChanged only when the value differs, so assigning
				// the current value again leaves IsDirty and the rule results unchanged.
				if (!_unidadeOrganizacionalId.Equals(value))
				{
					_unidadeOrganizacionalId = value;
					PropertyHasChanged("UnidadeOrganizacionalId");
				}
			}
		}

		public string VersaoAplicacao
		{
			get
			{
				return _versaoAplicacao;
			}
			set
			{
				// Null becomes empty and the value is trimmed before the comparison, so " 1.0 "
				// and "1.0" count as the same value and StringRequired treats a whitespace-only
				// entry as empty.
				if (value == null)
				{
					value = string.Empty;
				}
				value = value.Trim();

				if (!_versaoAplicacao.Equals(value))
				{
					_versaoAplicacao = value;
					PropertyHasChanged("VersaoAplicacao");
				}
			}
		}

		public System.DateTime AtualizadoDataHora
		{
			get
			{
				return _atualizadoDataHora.Date;
			}
			set
			{
				// The comparison is against the SmartDate's Date, so setting the same instant does
				// not mark the object dirty.
				if (!_atualizadoDataHora.Date.Equals(value))
				{
					_atualizadoDataHora = new SmartDate(value);
					PropertyHasChanged("AtualizadoDataHora");
				}
			}
		}

		/// <summary>
		/// Reads and writes the same SmartDate as AtualizadoDataHora, in text form, so both
		/// properties show one backing value.
		/// </summary>
		public string AtualizadoDataHoraString
		{
			get
			{
				return _atualizadoDataHora.Text;
			}
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}

				if (!_atualizadoDataHora.Equals(value))
				{
					// Assigning Text makes SmartDate parse the string; an empty string gives an
					// empty date.
					_atualizadoDataHora.Text = value;
					PropertyHasChanged("AtualizadoDataHoraString");
				}
			}
		}

		public string AtualizadoNomeMaquina
		{
			get
			{
				return _atualizadoNomeMaquina;
			}
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				value = value.Trim();

				if (!_atualizadoNomeMaquina.Equals(value))
				{
					_atualizadoNomeMaquina = value;
					PropertyHasChanged("AtualizadoNomeMaquina");
				}
			}
		}

		public string LinkDownloadAplicacao
		{
			get
			{
				return _linkDownloadAplicacao;
			}
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				value = value.Trim();

				if (!_linkDownloadAplicacao.Equals(value))
				{
					_linkDownloadAplicacao = value;
					PropertyHasChanged("LinkDownloadAplicacao");
				}
			}
		}

		public Int32 MajorVersion
		{
			get
			{
				return _majorVersion;
			}
			set
			{
				if (!_majorVersion.Equals(value))
				{
					_majorVersion = value;
					PropertyHasChanged("MajorVersion");
				}
			}
		}

		public Int32 MinorVersion
		{
			get
			{
				return _minorVersion;
			}
			set
			{
				if (!_minorVersion.Equals(value))
				{
					_minorVersion = value;
					PropertyHasChanged("MinorVersion");
				}
			}
		}

		public Int32 BuildNumber
		{
			get
			{
				return _buildNumber;
			}
			set
			{
				if (!_buildNumber.Equals(value))
				{
					_buildNumber = value;
					PropertyHasChanged("BuildNumber");
				}
			}
		}

		public Int32 RevisionVersion
		{
			get
			{
				return _revisionVersion;
			}
			set
			{
				if (!_revisionVersion.Equals(value))
				{
					_revisionVersion = value;
					PropertyHasChanged("RevisionVersion");
				}
			}
		}

		/// <summary>
		/// Returns a value indicating the object's
		/// identity.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}

		private void AddCustomRules()
		{
		}

		private void AddCommonRules()
		{
			// VersaoAplicacao must be non-empty and at most 15 characters. The setter trims first,
			// so the limit applies to trimmed text: " 1.2.3 " counts as 5 characters.
			ValidationRules.AddRule(CommonRules.StringRequired, "VersaoAplicacao");
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("VersaoAplicacao", 15));

			// Only the string form has the required rule. The dependant-property link,
			// bidirectional because of the last argument, makes a change to either date property
			// recheck the other.
			ValidationRules.AddRule(CommonRules.StringRequired, "AtualizadoDataHoraString");
			ValidationRules.AddDependantProperty("AtualizadoDataHora", "AtualizadoDataHoraString", true);

			// The machine name and the download link are both required and limited to 255
			// characters after trimming.
			ValidationRules.AddRule(CommonRules.StringRequired, "AtualizadoNomeMaquina");
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("AtualizadoNomeMaquina", 255));

			ValidationRules.AddRule(CommonRules.StringRequired, "LinkDownloadAplicacao");
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("LinkDownloadAplicacao", 255));
		}

		/// <summary>
		/// Add object validation rules.
		/// </summary>
		protected override void AddBusinessRules()
		{
			// AddCustomRules adds nothing, so every rule comes from AddCommonRules.
			AddCommonRules();
			AddCustomRules();
		}

		/// <summary>
		/// Verifica se o usuário tem acesso ao método GetObject.
		/// </summary>
		/// <returns>A indicator of the user's authorization to get the object.</returns>
		public static bool CanGetObject()
		{
			// Each permission check asks the current CSLA principal about one role. The factory
			// methods here never call these checks, so callers must call them.
			return Csla.ApplicationContext.User.IsInRole("VersaoViewGroup");
		}

		/// <summary>
		/// Verifica se o usuário tem acesso aos métodos NewObject ou AddObject.
		/// </summary>
		/// <returns>A indicator of the user's authorization to create or add an instance.</returns>
		public static bool CanAddObject()
		{
			return Csla.ApplicationContext.User.IsInRole("VersaoAddGroup");
		}

		/// <summary>
		/// Verifica se o usuário tem acesso ao método SaveObject.
		/// </summary>
		/// <returns>A indicator of the user's authorization to edit the object.</returns>
		public static bool CanEditObject()
		{
			return Csla.ApplicationContext.User.IsInRole("VersaoEditGroup");
		}

		/// <summary>
		/// Verifica se o usuário tem acesso ao método DeleteObject.
		/// </summary>
		/// <returns>A indicator of the user's authorization to delete the object.</returns>
		public static bool CanDeleteObject()
		{
			return Csla.ApplicationContext.User.IsInRole("VersaoDeleteGroup");
		}

		#endregion

		#region Factory Methods

		/// <summary>
		/// Initialize a new uninitialized instance
		/// </summary>
		protected Versao()
		{
			/* Force use management methods */
		}

		/// <summary>
		/// Create a new instance of this BusinessObject
		/// </summary>
		/// <returns>A new instance of <see cref="Versao"/></returns>
		public static Versao New()
		{
			// DataPortal.Create runs DataPortal_Create, which keeps the field defaults and only
			// checks rules. The returned object already reports broken rules for the empty
			// version, machine name and link.
			return DataPortal.Create<Versao>();
		}

		/// <summary>
		/// Get an instance whose data comes from database
		/// </summary>
		/// <param name="id">Identifier of database entity containing the data</param>
		/// <returns>An instance representing the data from database</returns>
		public static Versao Get(Guid id)
		{
			// If no row matches the id, FetchObject throws RowNotFoundException.
			return DataPortal.Fetch<Versao>(new Criteria(id));
		}

		/// <summary>
		/// Remove from database the row of data with the given identifier
		/// </summary>
		/// <param name="id" type="System.Guid">Identifier of database entity containing the data</param>
		/// <returns>Count of removed rows</returns>
		public static int Delete(Guid id)
		{
			// ExecuteDelete fills RowCount from ExecuteNonQuery, so the returned value is the
			// affected-row count the stored procedure reports.
			var criteria = new DeleteCriteria(id);
			DataPortal.Delete(criteria);
			return criteria.RowCount;
		}

		#endregion

		#region Server-side code

		/// <summary>
		/// Create a new instance of this BusinessObject
		/// </summary>
		[RunLocal]
		protected override void DataPortal_Create()
		{
			// RunLocal keeps creation on the client; nothing is read from the database, and the
			// rules are checked against the default values.
			ValidationRules.CheckRules();
		}

		#region Fetch

		[Serializable]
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
			// A failure to open is wrapped in DatabaseConnectionException with the connection; the
			// using block disposes the connection either way.
			using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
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

		private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
		{
			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_Versoes_Get";
				cm.Parameters.AddWithValue("@Id", criteria.Id);
				using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
				{
					// Saved for DataPortal_Update, which reopens this same connection string.
					_databaseConnection = cn.ConnectionString;
					FetchObject(dr);
					// Rules run after loading, so a fetched object reports broken rules for stored
					// values, for example a row with an empty link.
					ValidationRules.CheckRules();

					FetchChildren(dr);
				}
			}
		}

		private void FetchObject(SafeDataReader dr)
		{
			// Only the first row is read. An empty result throws RowNotFoundException, and any
			// error while reading columns, such as a missing column, is rethrown as
			// DataReaderException.
			if (!dr.Read()) throw new RowNotFoundException();
			{
				try
				{
					_id = dr.GetGuid("Id");
					_unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
					_versaoAplicacao = dr.GetString("VersaoAplicacao");
					// EmptyIsMin is taken from the current field, so the loaded SmartDate treats
					// empty dates the same way the default does; the value is marked as local
					// time.
					_atualizadoDataHora = dr.GetSmartDate("AtualizadoDataHora", _atualizadoDataHora.EmptyIsMin, DateTimeKind.Local);
					_atualizadoNomeMaquina = dr.GetString("AtualizadoNomeMaquina");
					_linkDownloadAplicacao = dr.GetString("LinkDownloadAplicacao");
					_majorVersion = dr.GetInt32("MajorVersion");
					_minorVersion = dr.GetInt32("MinorVersion");
					_buildNumber = dr.GetInt32("BuildNumber");
					_revisionVersion = dr.GetInt32("RevisionVersion");
				}
				catch (Exception ex)
				{
					throw new DataReaderException(ex);
				}
			}
		}

		private void FetchChildren(SafeDataReader dr)
		{
		}

		#endregion

		#region Insert

		protected override void DataPortal_Insert()
		{
			// Insert opens a connection from CoreDatabase.PrincipalConnections, while update
			// reuses _databaseConnection.
			using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}
				
				// ExecuteInsert and then UpdateChildren run on the same open connection;
				// UpdateChildren has an empty body.
				ExecuteInsert(cn);
				UpdateChildren(cn);
			}
		}

		private void ExecuteInsert(OtmSqlConnection cn)
		{
			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_Versoes_Add";
				AddInsertParameters(cm);
				try
				{
					cm.ExecuteNonQuery();
					// This assignment runs only after ExecuteNonQuery returns. CheckDataBaseRules
					// always throws, so when the insert fails no connection string is stored.
					_databaseConnection = cn.ConnectionString;
				}
				catch (SqlException ex)
				{
					CheckDataBaseRules(ex);
				}
			}
		}

		private void AddInsertParameters(OtmSqlCommand cm)
		{
			// The date is sent as DBValue, so an empty SmartDate goes to the procedure as DBNull.
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@UnidadeOrganizacionalId", _unidadeOrganizacionalId);
			cm.Parameters.AddWithValue("@VersaoAplicacao", _versaoAplicacao);
			cm.Parameters.AddWithValue("@AtualizadoDataHora", _atualizadoDataHora.DBValue);
			cm.Parameters.AddWithValue("@AtualizadoNomeMaquina", _atualizadoNomeMaquina);
			cm.Parameters.AddWithValue("@LinkDownloadAplicacao", _linkDownloadAplicacao);
			cm.Parameters.AddWithValue("@MajorVersion", _majorVersion);
			cm.Parameters.AddWithValue("@MinorVersion", _minorVersion);
			cm.Parameters.AddWithValue("@BuildNumber", _buildNumber);
			cm.Parameters.AddWithValue("@RevisionVersion", _revisionVersion);
		}
		#endregion

		#region Update

		protected override void DataPortal_Update()
		{
			// Uses the connection string saved by fetch or insert rather than the principal
			// connections.
			using (OtmSqlConnection cn = new OtmSqlConnection(_databaseConnection))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}

				// The IsDirty check skips the stored procedure when nothing has changed;
				// UpdateChildren still runs.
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
				cm.CommandText = "Financeiro_Versoes_Update";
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

		private void AddUpdateParameters(OtmSqlCommand cm)
		{
			// Same parameter set as insert; here @Id picks the row to update.
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@UnidadeOrganizacionalId", _unidadeOrganizacionalId);
			cm.Parameters.AddWithValue("@VersaoAplicacao", _versaoAplicacao);
			cm.Parameters.AddWithValue("@AtualizadoDataHora", _atualizadoDataHora.DBValue);
			cm.Parameters.AddWithValue("@AtualizadoNomeMaquina", _atualizadoNomeMaquina);
			cm.Parameters.AddWithValue("@LinkDownloadAplicacao", _linkDownloadAplicacao);
			cm.Parameters.AddWithValue("@MajorVersion", _majorVersion);
			cm.Parameters.AddWithValue("@MinorVersion", _minorVersion);
			cm.Parameters.AddWithValue("@BuildNumber", _buildNumber);
			cm.Parameters.AddWithValue("@RevisionVersion", _revisionVersion);
		}
		#endregion

		#region UpdateChildren

		private void UpdateChildren(OtmSqlConnection	cn)
		{
		}
		#endregion

		#region DeleteSelf

		protected override void DataPortal_DeleteSelf()
		{
			// Deletes by the object's own _id through the same path as the static Delete, so it
			// also opens the principal connection rather than _databaseConnection.
			DataPortal_Delete(new DeleteCriteria(_id));
		}

		#region Delete

		[Serializable]
		protected class DeleteCriteria
		{
			public Guid Id;
			/// <summary>
			/// Filled by ExecuteDelete and read back by the static Delete.
			/// </summary>
			public int RowCount;

			public DeleteCriteria(Guid id)
			{
				Id = id;
			}
		}

		private void DataPortal_Delete(DeleteCriteria criteria)
		{
			using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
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
			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_Versoes_Delete";
				cm.Parameters.AddWithValue("@Id", criteria.Id);
				try
				{
					// ExecuteNonQuery's count goes into the criteria. If the procedure turns row
					// counts off, this value is -1.
					criteria.RowCount = cm.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					CheckDataBaseRules(ex);
				}
			}
		}

		#endregion

		#endregion

		#endregion

		#region Data base validations

		/// <summary>
		/// Saves the current object
		/// </summary>
		/// <returns>A instance of this type</returns>
		public override Versao Save()
		{
			// Adds nothing to base.Save. CSLA returns the saved object, so callers must keep the
			// return value.
			return base.Save();
		}

		private void CheckDataBaseRules(SqlException ex)
		{
			// SQL Server gives number 50000 to RAISERROR calls that pass message text. Those
			// errors become DatabaseValidationException with that message, and every other
			// SqlException is rethrown.
			if (ex.Number == 50000)
				throw new DatabaseValidationException(ex.Message);
			else
				throw ex;
		}

		#endregion

		#region Old Try Codes

		public static bool TryGet(Guid id, out Versao businessObject, out OtimizaCoreSF.Mensagem mensagem)
		{
			// On success mensagem stays null. Any exception is converted by the matching
			// ExceptionHandlerBlock method and the wrapper returns false; TryNew and TryDelete
			// work the same way.
			mensagem = null;
			businessObject = null;
			try
			{
				businessObject = Versao.Get(id);
				return true;
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
				return false;
			}
		}

		public static bool TryNew(out Versao businessObject, out OtimizaCoreSF.Mensagem mensagem)
		{
			businessObject = null;
			mensagem = null;
			try
			{
				businessObject = Versao.New();
				return true;
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
				return false;
			}
		}

		public static bool TryDelete(Guid id, out OtimizaCoreSF.Mensagem mensagem)
		{
			mensagem = null;
			try
			{
				// The row count from Delete is discarded, so true means only that no exception was
				// raised, even when no row matched.
				Versao.Delete(id);
				return true;
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
				return false;
			}
		}

		public static OtimizaCoreSF.Mensagem TrySave(ref Versao businessObject)
		{
			// Starts as an empty Mensagem, so a successful save returns this default rather than
			// null.
			OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

			try
			{
				// The null check throws inside its own try so the stack trace can be formatted
				// into the ArgumentoNulo message.
				if (businessObject == null)
					throw new ArgumentNullException("businessObject");
			}
			catch (Exception ex)
			{
				mensagem = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
				return mensagem;
			}

			try
			{
				// An invalid object returns a message built from BrokenRulesCollection, and Save
				// is not called.
				if (!businessObject.IsValid)
				{
					mensagem = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection));
					return mensagem;
				}
				// ApplyEdit commits any open edit level before saving. The ref is replaced by the
				// object Save returns; if Save throws, the caller keeps the old instance and the
				// handler fills mensagem.
				businessObject.ApplyEdit();
				businessObject = businessObject.Save();
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
			}

			return mensagem;
		}

		#endregion
	}
}
