/*
 * Holds one logged event as a CSLA editable object and saves it through stored procedures. The
 * record carries the origin machine, the time, a description, the exception type, the stack trace,
 * the screen, the user and the application and database versions. New, Get and Delete go through
 * the CSLA DataPortal, which calls back into the DataPortal_ methods below. Each of those opens a
 * connection, runs one stored procedure and sends any SqlException through CheckDataBaseRules.
 * Fetch and insert store the connection string they used, and update reopens that same string. The
 * Try* methods return failures as a Mensagem instead of throwing, and RegistrarEvento chains
 * TryNew, the property setters and TrySave to log an event in one call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using OtimizaCoreSF;
using CoreLibrary;
using Csla;
using Csla.Data;
using System.ComponentModel;
using Csla.Validation;


namespace FinanceiroLibrary.Eventos
{
	/// <summary>
	/// FinanceiroLibrary.Eventos
	/// Evento (editable root object)
	/// </summary>
	[Serializable()]
	public class Evento : BusinessBase<Evento>
	{
		#region Regras de Negócio

		/// <summary>
		/// Guarda o nome ou IP do SqlServer em uso no momento, para que não
		/// seja executado o Fetch em um SqlServer e quando for realizar o save
		/// em outro.
		/// </summary>
		private string _databaseConnection;
		#region Atributos

		/// <summary>
		/// Set to a fresh Guid at construction, so a new event already has its key before insert.
		/// Only FetchObject replaces it. GetIdValue returns it as the CSLA identity.
		/// </summary>
		private Guid _id = Guid.NewGuid();
		private Guid _unidadeOrganizacionalId = Guid.Empty;
		private String _computadorOrigem = String.Empty;
		/// <summary>
		/// Starts at the moment the object is built. RegistrarEvento sets it again to DateTime.Now
		/// just before saving.
		/// </summary>
		private SmartDate _dataHoraOcorrencia = new SmartDate(DateTime.Now);
		private String _descricao = String.Empty;
		private String _exception = String.Empty;
		private String _metodo = String.Empty;
		private String _operacao = String.Empty;
		private String _stackTrace = String.Empty;
		private String _tela = String.Empty;
		private String _tipo = String.Empty;
		private String _xml = String.Empty;
		private String _usuarioLogado = String.Empty;
		private String _nomeAplicacao = String.Empty;
		private String _versaoAplicacao = String.Empty;
		private String _versaoBanco = String.Empty;
		private String _versaoBancoHistoricos = String.Empty;

		#endregion

		#region Propriedades

		/// <summary>
		/// Marks Id as the primary key and not an identity column for data-binding tools. The
		/// property has no setter, so the key changes only through FetchObject.
		/// </summary>
		[DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}

		public Guid UnidadeOrganizacionalId
		{
			get { return _unidadeOrganizacionalId; }
			set
			{
				if (!_unidadeOrganizacionalId.Equals(value))
				{
					_unidadeOrganizacionalId = value;
					PropertyHasChanged("UnidadeOrganizacionalId");
				}
			}
		}

		/// <summary>
		/// Every string setter here follows the same pattern: null becomes empty, the value is
		/// trimmed, and PropertyHasChanged runs only on a real change. That call marks the object
		/// dirty and reruns the rules for that property. For example, "  PC01 " is stored as
		/// "PC01", and assigning "PC01" again afterwards changes nothing.
		/// </summary>
		public String ComputadorOrigem
		{
			get { return _computadorOrigem; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_computadorOrigem.Equals(value))
				{
					_computadorOrigem = value;
					PropertyHasChanged("ComputadorOrigem");
				}
			}
		}

		public DateTime DataHoraOcorrencia
		{
			get { return _dataHoraOcorrencia.Date; }
			set
			{
				// The comparison uses the SmartDate's Date, so assigning the same DateTime leaves
				// the object clean. A new SmartDate is built for each change.
				if (!_dataHoraOcorrencia.Date.Equals(value))
				{
					_dataHoraOcorrencia = new SmartDate(value);
					PropertyHasChanged("DataHoraOcorrencia");
				}
			}
		}

		/// <summary>
		/// A text view of the same SmartDate field used by DataHoraOcorrencia. Writing it parses
		/// the text through SmartDate.Text, so both properties always reflect one value.
		/// </summary>
		public String DataHoraOcorrenciaString
		{
			get { return _dataHoraOcorrencia.Text; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_dataHoraOcorrencia.Equals(value))
				{
					_dataHoraOcorrencia.Text = value;
					PropertyHasChanged("DataHoraOcorrenciaString");
				}
			}
		}

		public String Descricao
		{
			get { return _descricao; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_descricao.Equals(value))
				{
					_descricao = value;
					PropertyHasChanged("Descricao");
				}
			}
		}

		public String Exception
		{
			get { return _exception; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_exception.Equals(value))
				{
					_exception = value;
					PropertyHasChanged("Exception");
				}
			}
		}

		public String Metodo
		{
			get { return _metodo; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_metodo.Equals(value))
				{
					_metodo = value;
					PropertyHasChanged("Metodo");
				}
			}
		}

		public String Operacao
		{
			get { return _operacao; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_operacao.Equals(value))
				{
					_operacao = value;
					PropertyHasChanged("Operacao");
				}
			}
		}

		public String StackTrace
		{
			get { return _stackTrace; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_stackTrace.Equals(value))
				{
					_stackTrace = value;
					PropertyHasChanged("StackTrace");
				}
			}
		}

		public String Tela
		{
			get { return _tela; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_tela.Equals(value))
				{
					_tela = value;
					PropertyHasChanged("Tela");
				}
			}
		}

		public String Tipo
		{
			get { return _tipo; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_tipo.Equals(value))
				{
					_tipo = value;
					PropertyHasChanged("Tipo");
				}
			}
		}

		/// <summary>
		/// Xml has no required or length rule. An empty value is sent to the database as NULL by
		/// the parameter builders.
		/// </summary>
		public String Xml
		{
			get { return _xml; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_xml.Equals(value))
				{
					_xml = value;
					PropertyHasChanged("Xml");
				}
			}
		}

		public String UsuarioLogado
		{
			get { return _usuarioLogado; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_usuarioLogado.Equals(value))
				{
					_usuarioLogado = value;
					PropertyHasChanged("UsuarioLogado");
				}
			}
		}

		public String NomeAplicacao
		{
			get { return _nomeAplicacao; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_nomeAplicacao.Equals(value))
				{
					_nomeAplicacao = value;
					PropertyHasChanged("NomeAplicacao");
				}
			}
		}

		public String VersaoAplicacao
		{
			get { return _versaoAplicacao; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_versaoAplicacao.Equals(value))
				{
					_versaoAplicacao = value;
					PropertyHasChanged("VersaoAplicacao");
				}
			}
		}

		public String VersaoBanco
		{
			get { return _versaoBanco; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_versaoBanco.Equals(value))
				{
					_versaoBanco = value;
					PropertyHasChanged("VersaoBanco");
				}
			}
		}

		public String VersaoBancoHistoricos
		{
			get { return _versaoBancoHistoricos; }
			set
			{
				if (value == null) value = String.Empty;
				value = value.Trim();
				if (!_versaoBancoHistoricos.Equals(value))
				{
					_versaoBancoHistoricos = value;
					PropertyHasChanged("VersaoBancoHistoricos");
				}
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Returns the value to be used as business object identifier.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}

		#endregion

		#region Validation Rules

		/// <summary>
		/// Empty hook for extra rules. AddBusinessRules runs it after the common rules.
		/// </summary>
		private void AddCustomRules()
		{

		}

		private void AddCommonRules()
		{
			// Most text fields get a required rule and a 50-character cap. Descricao and
			// StackTrace are required but have no cap. Xml and UnidadeOrganizacionalId have no
			// rule at all. Trimming in the setters happens before these rules see the value.
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "ComputadorOrigem");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("ComputadorOrigem", 50));
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "DataHoraOcorrenciaString");
			// Links the date and its text form in both directions, so a change to either reruns
			// the rules of the other. A required-rule break on the text therefore stays in step
			// with the DateTime bounds below.
			ValidationRules.AddDependantProperty("DataHoraOcorrencia", "DataHoraOcorrenciaString", true);
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "Descricao");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "Exception");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("Exception", 50));
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "Metodo");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("Metodo", 50));
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "Operacao");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("Operacao", 50));
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "StackTrace");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "Tela");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("Tela", 50));
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "Tipo");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("Tipo", 50));
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "UsuarioLogado");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("UsuarioLogado", 50));
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "NomeAplicacao");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("NomeAplicacao", 50));
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "VersaoAplicacao");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("VersaoAplicacao", 50));
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "VersaoBanco");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("VersaoBanco", 50));
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringRequired), "VersaoBancoHistoricos");
			ValidationRules.AddRule(new RuleHandler(CommonRules.StringMaxLength), new CommonRules.MaxLengthRuleArgs("VersaoBancoHistoricos", 50));
			// Keeps the date between 1753-01-01 and 9999-12-31, the range of SQL Server's datetime
			// type. A value such as DateTime.MinValue (year 1) is reported as a broken rule before
			// any insert is tried.
			ValidationRules.AddRule(new RuleHandler(CommonRules.MinValue<DateTime>), new CommonRules.MinValueRuleArgs<DateTime>("DataHoraOcorrencia", new DateTime(1753, 1, 1), "A data de ocorrência deve ser maior que 01/01/1753"));
			ValidationRules.AddRule(new RuleHandler(CommonRules.MaxValue<DateTime>), new CommonRules.MaxValueRuleArgs<DateTime>("DataHoraOcorrencia", new DateTime(9999, 12, 31), "A data de ocorrência deve ser menor que 31/12/9999"));
		}

		//chamado pela classe base, nova nomenclatura do CSLA
		protected override void AddBusinessRules()
		{
			AddCommonRules();
			AddCustomRules();
		}

		#endregion

		#endregion

		#region Factory Methods

		/// <summary>
		/// Protected so callers go through New or Get. GetChild is the only code here that calls it
		/// directly.
		/// </summary>
		protected Evento()
		{ /* require use of factory methods */
		}

		/// <summary>
		/// DataPortal.Create builds the object and runs DataPortal_Create.
		/// </summary>
		public static Evento New()
		{
			return DataPortal.Create<Evento>();
		}


		/// <summary>
		/// Obtém um registro de acordo com o Id informado.
		/// </summary>
		/// <param name="id">Id do Evento.</param>
		/// <returns>O registro, caso não exista registro nenhum será nulo.</returns>
		public static Evento Get(Guid id)
		{
			// DataPortal.Fetch builds the object and runs DataPortal_Fetch with this criteria.
			return DataPortal.Fetch<Evento>(new Criteria(id));
		}

		/// <summary>
		/// Remove um registro de acordo com o Id informado.
		/// </summary>
		/// <param name="id">Id do Evento.</param>
		/// <returns>O número de registros removidos, deve ser 1 sempre.</returns> 
		public static int Delete(Guid id)
		{
			// The criteria object carries the id to DataPortal_Delete. ExecuteDelete writes the
			// affected row count into it, and that count is returned.
			DeleteCriteria criteria = new DeleteCriteria(id);
			DataPortal.Delete(criteria);
			return criteria.RowCount;
		}

		#endregion

		#region Data Access

		#region Create

		/// <summary>
		/// RunLocal makes creation run on the calling machine without a database call. CheckRules
		/// runs at once, so a fresh object starts invalid until its required fields are filled.
		/// </summary>
		[RunLocal()]
		protected override void DataPortal_Create()
		{
			ValidationRules.CheckRules();
		}

		#endregion

		#region Fetch

		private void DataPortal_Fetch(Criteria criteria)
		{
			// Fetch always reads from CoreDatabase.PrincipalConnections. An open failure is
			// wrapped in DatabaseConnectionException together with the underlying connection.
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
				cm.CommandText = "Financeiro_Eventos_Get";
				cm.Parameters.AddWithValue("@Id", criteria.Id);
				using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
				{
					// The connection string is stored before the row is checked, so even an object
					// whose row was not found will update against the server it was read from.
					this._databaseConnection = cn.ConnectionString;
					// When ReadData reports false, the fields keep their constructor defaults and
					// only the rules are checked. Otherwise the row is copied in and children are
					// loaded.
					if (!ReadData(dr))
					{
						ValidationRules.CheckRules();
						return;
					}
					FetchObject(dr);
					FetchChildren(dr);
				}
			}
		}

		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				// Column names must match the result of Financeiro_Eventos_Get. Any read failure
				// is rethrown as DataReaderException, and no rules are checked in that case.
				_id = dr.GetGuid("Id");
				_unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
				_computadorOrigem = dr.GetString("ComputadorOrigem");
				// Reuses the EmptyIsMin setting of the current field and reads the value as local
				// time.
				_dataHoraOcorrencia = dr.GetSmartDate("DataHoraOcorrencia", _dataHoraOcorrencia.EmptyIsMin, DateTimeKind.Local);
				_descricao = dr.GetString("Descricao");
				_exception = dr.GetString("Exception");
				_metodo = dr.GetString("Metodo");
				_operacao = dr.GetString("Operacao");
				_stackTrace = dr.GetString("StackTrace");
				_tela = dr.GetString("Tela");
				_tipo = dr.GetString("Tipo");
				_xml = dr.GetString("Xml");
				_usuarioLogado = dr.GetString("UsuarioLogado");
				_nomeAplicacao = dr.GetString("NomeAplicacao");
				_versaoAplicacao = dr.GetString("VersaoAplicacao");
				_versaoBanco = dr.GetString("VersaoBanco");
				_versaoBancoHistoricos = dr.GetString("VersaoBancoHistoricos");
			}
			catch (Exception ex)
			{
				throw new DataReaderException(ex);
			}
			// Rules are checked after loading, so a stored row that breaks a length or date rule
			// comes back marked invalid.
			ValidationRules.CheckRules();
		}

		private void FetchChildren(SafeDataReader dr)
		{
		}

		#endregion

		#region Insert

		/// <summary>
		/// Inserts always target PrincipalConnections. UpdateChildren runs on the same open
		/// connection after the insert.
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
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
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
				cm.CommandText = "Financeiro_Eventos_Add";
				AddInsertParameters(cm);
				try
				{
					cm.ExecuteNonQuery();
					// Stored only after ExecuteNonQuery succeeds. On a SqlException,
					// CheckDataBaseRules always throws, so a failed insert leaves the field
					// unchanged.
					this._databaseConnection = cn.ConnectionString;
				}
				catch (SqlException sqlEx)
				{
					CheckDataBaseRules(sqlEx);
				}
			}
		}

		private void AddInsertParameters(OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@UnidadeOrganizacionalId", _unidadeOrganizacionalId);
			cm.Parameters.AddWithValue("@ComputadorOrigem", _computadorOrigem);
			cm.Parameters.AddWithValue("@DataHoraOcorrencia", _dataHoraOcorrencia.DBValue);
			cm.Parameters.AddWithValue("@Descricao", _descricao);
			cm.Parameters.AddWithValue("@Exception", _exception);
			cm.Parameters.AddWithValue("@Metodo", _metodo);
			cm.Parameters.AddWithValue("@Operacao", _operacao);
			cm.Parameters.AddWithValue("@StackTrace", _stackTrace);
			cm.Parameters.AddWithValue("@Tela", _tela);
			cm.Parameters.AddWithValue("@Tipo", _tipo);
			// A non-empty Xml is sent as text. An empty one is sent as DBNull with an explicit
			// VarChar size of -1 (varchar(max)), because AddWithValue cannot infer a type from
			// DBNull.
			if (_xml.Length > 0)
			{
				cm.Parameters.AddWithValue("@Xml", _xml);
			}
			else
			{
				cm.Parameters.Add("@Xml", SqlDbType.VarChar, -1).Value = DBNull.Value;
			}

			cm.Parameters.AddWithValue("@UsuarioLogado", _usuarioLogado);
			cm.Parameters.AddWithValue("@NomeAplicacao", _nomeAplicacao);
			cm.Parameters.AddWithValue("@VersaoAplicacao", _versaoAplicacao);
			cm.Parameters.AddWithValue("@VersaoBanco", _versaoBanco);
			cm.Parameters.AddWithValue("@VersaoBancoHistoricos", _versaoBancoHistoricos);
		}

		#endregion

		#region Update

		/// <summary>
		/// Opens the connection string remembered by fetch or insert, not PrincipalConnections, so
		/// the save reaches the same server the data came from.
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
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}
				// The update procedure runs only when the object itself is dirty. UpdateChildren
				// runs either way.
				if (base.IsDirty)
				{
					ExecuteUpdate(cn);
				}
				UpdateChildren(cn);
			}
		}

		private void ExecuteUpdate(OtmSqlConnection cn)
		{
			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_Eventos_Update";
				AddUpdateParameters(cm);
				try
				{
					cm.ExecuteNonQuery();
				}
				catch (SqlException sqlEx)
				{
					CheckDataBaseRules(sqlEx);
				}
			}
		}

		/// <summary>
		/// Sends the same parameters in the same form as AddInsertParameters. Both lists must
		/// change together with the Financeiro_Eventos_Add and Financeiro_Eventos_Update
		/// procedures.
		/// </summary>
		private void AddUpdateParameters(OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@UnidadeOrganizacionalId", _unidadeOrganizacionalId);
			cm.Parameters.AddWithValue("@ComputadorOrigem", _computadorOrigem);
			cm.Parameters.AddWithValue("@DataHoraOcorrencia", _dataHoraOcorrencia.DBValue);
			cm.Parameters.AddWithValue("@Descricao", _descricao);
			cm.Parameters.AddWithValue("@Exception", _exception);
			cm.Parameters.AddWithValue("@Metodo", _metodo);
			cm.Parameters.AddWithValue("@Operacao", _operacao);
			cm.Parameters.AddWithValue("@StackTrace", _stackTrace);
			cm.Parameters.AddWithValue("@Tela", _tela);
			cm.Parameters.AddWithValue("@Tipo", _tipo);
			if (_xml.Length > 0)
			{
				cm.Parameters.AddWithValue("@Xml", _xml);
			}
			else
			{
				cm.Parameters.Add("@Xml", SqlDbType.VarChar, -1).Value = DBNull.Value;
			}

			cm.Parameters.AddWithValue("@UsuarioLogado", _usuarioLogado);
			cm.Parameters.AddWithValue("@NomeAplicacao", _nomeAplicacao);
			cm.Parameters.AddWithValue("@VersaoAplicacao", _versaoAplicacao);
			cm.Parameters.AddWithValue("@VersaoBanco", _versaoBanco);
			cm.Parameters.AddWithValue("@VersaoBancoHistoricos", _versaoBancoHistoricos);
		}

		private void UpdateChildren(OtmSqlConnection cn)
		{
		}

		#endregion

		#region Self Delete

		/// <summary>
		/// Self-delete reuses the criteria path with the object's own id, so both delete routes run
		/// the same procedure.
		/// </summary>
		protected override void DataPortal_DeleteSelf()
		{
			DataPortal_Delete(new DeleteCriteria(_id));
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
				cm.CommandText = "Financeiro_Eventos_Delete";
				cm.Parameters.AddWithValue("@Id", criteria.Id);
				try
				{
					// The row count from the delete procedure is written into the criteria.
					// Delete(Guid) returns this value.
					criteria.RowCount = cm.ExecuteNonQuery();
				}
				catch (SqlException sqlEx)
				{
					CheckDataBaseRules(sqlEx);
				}
			}
		}

		#endregion

		#region Child Data

		/// <summary>
		/// Carrega um objeto filho a partir do DataReader.
		/// </summary>
		/// <param name="dr">O SafeDataReader em uso.</param>
		internal static Evento GetChild(SafeDataReader dr)
		{
			// Builds an event from a reader that a parent already positioned. MarkOld flags it as
			// existing and clean, so a later save would update rather than insert.
			Evento child = new Evento();
			child.FetchObject(dr);
			child.MarkOld();
			return child;
		}

		internal void DeleteChild(OtmSqlConnection cn)
		{
			// Nothing is deleted unless the child is dirty and already stored. A new child has no
			// row to remove.
			if (!base.IsDirty) return;
			if (base.IsNew) return;

			ExecuteDelete(cn, new DeleteCriteria(_id));
			// After its row is gone, the object is marked new, so saving it again would insert it.
			base.MarkNew();
		}

		#endregion

		#endregion

		#region Save

		/// <summary>
		/// Only forwards to CSLA's Save, which returns the saved instance. Callers must use that
		/// return value instead of the original object.
		/// </summary>
		public override Evento Save()
		{
			return base.Save();
		}

		#endregion

		#region Database Rules

		private void CheckDataBaseRules(SqlException ex)
		{
			// SQL Server gives number 50000 to errors raised with a message string and no message
			// id. Those messages are surfaced as DatabaseValidationException. Every other
			// SqlException is rethrown.
			if (ex.Number == 50000)
			{
				throw new DatabaseValidationException(ex.Message);
			}
			else
			{
				throw ex;
			}
		}
		#region Criteria

		/// <summary>
		/// Carries the key in, and RowCount back, for the delete path.
		/// </summary>
		[Serializable()]
		protected class DeleteCriteria
		{
			public Guid Id;
			public int RowCount;

			public DeleteCriteria(Guid id)
			{
				this.Id = id;
			}
		}

		/// <summary>
		/// Carries only the key for Get.
		/// </summary>
		[Serializable()]
		protected class Criteria
		{
			public Guid Id;

			public Criteria(Guid id)
			{
				this.Id = id;
			}
		}

		#endregion
		#endregion

		#region Fábricas de objetos alternativas

		/// <summary>
		/// Any exception from Get is turned into the returned Mensagem by CatchGetBlock, and
		/// businessObject stays null. When verificarHasData is true and the object has no data, a
		/// not-found message naming the type is returned. Otherwise the message is empty.
		/// </summary>
		public static Mensagem TryGet(Guid id, out Evento businessObject, bool verificarHasData)
		{
			Mensagem objRetorno = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(id);
			}
			catch (Exception ex) //captura todas as exceções
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref objRetorno);
				return objRetorno;
			}
			if (verificarHasData && !businessObject.HasData)
			{
				objRetorno = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
				return objRetorno;
			}
			return objRetorno;
		}

		/// <summary>
		/// Shortcut that always checks HasData.
		/// </summary>
		public static Mensagem TryGet(Guid id, out Evento businessObject)
		{
			return TryGet(id, out businessObject, true);
		}


		/// <summary>
		/// Failure leaves businessObject null and fills the message through CatchNewBlock.
		/// </summary>
		public static Mensagem TryNew(out Evento businessObject)
		{
			Mensagem objRetorno = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Evento.New();
			}
			catch (Exception ex) //captura todas as exceções
			{
				ExceptionHandlerBlock.CatchNewBlock(ex, ref objRetorno);
			}
			return objRetorno;
		}

		/// <summary>
		/// The delete row count is ignored. Only exceptions change the returned message.
		/// </summary>
		public static Mensagem TryDelete(Guid id)
		{
			Mensagem objRetorno = new Mensagem();
			try
			{
				Evento.Delete(id);
			}
			catch (Exception ex) //captura todas as exceções
			{
				ExceptionHandlerBlock.CatchDeleteBlock(ex, ref objRetorno);
			}
			return objRetorno;
		}

		/// <summary>
		/// A null argument is thrown and caught at once, so its stack trace can be formatted into
		/// the returned message.
		/// </summary>
		public static Mensagem TrySave(ref Evento businessObject)
		{
			Mensagem objRetorno = new Mensagem();
			try
			{
				if (businessObject == null)
				{
					throw new ArgumentNullException("businessObject");
				}
			}
			catch (Exception ex)
			{
				objRetorno = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
				return objRetorno;
			}
			try
			{
				// An invalid object is refused before any database call, and the message lists the
				// broken rules. For a valid object, ApplyEdit commits pending edits and Save
				// replaces the caller's reference with the saved instance through ref.
				if (businessObject.IsValid == false)
				{
					objRetorno = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
					return objRetorno;
				}
				businessObject.ApplyEdit();
				businessObject = businessObject.Save();
			}
			catch (Exception ex) //captura todas as exceções
			{
				ExceptionHandlerBlock.CatchSaveBlock(ex, ref objRetorno);
			}
			return objRetorno;
		}

		/// <summary>
		/// Logs an event in one call and reports nothing back. It returns silently if TryNew fails,
		/// and the result of TrySave is discarded. The object is filled only through its setters,
		/// so trimming and rules apply to every argument.
		/// </summary>
		public static void RegistrarEvento(Mensagem mensagem, Guid unidadeOrganizacionalId, string operacao, string metodo, string nomeAplicacao, string tela, string usuario, string xml, string versaoAplicacao, string versaoBanco, string versaoHistoricos)
		{
			Evento objNovoEvento;
			if (!Evento.TryNew(out objNovoEvento).Sucesso)
			{
				return;
			}

			objNovoEvento.UnidadeOrganizacionalId = unidadeOrganizacionalId;
			// The origin machine is this process's machine name, not a caller argument.
			objNovoEvento.ComputadorOrigem = System.Environment.MachineName;
			objNovoEvento.DataHoraOcorrencia = DateTime.Now;
			objNovoEvento.Descricao = mensagem.Descricao;
			if (mensagem.Exception != null)
			{
				// Stores only the exception's full type name, such as
				// "System.InvalidOperationException". With no exception, the field stays empty,
				// the required rule stays broken, and TrySave returns without saving.
				objNovoEvento.Exception = mensagem.Exception.GetType().FullName;
			}
			objNovoEvento.Metodo = metodo;
			objNovoEvento.NomeAplicacao = nomeAplicacao;
			objNovoEvento.Operacao = operacao.ToString();
			objNovoEvento.StackTrace = mensagem.StackTrace;
			objNovoEvento.Tela = tela;
			// The stored type is the text form of the message's MensagemTipo value.
			objNovoEvento.Tipo = mensagem.MensagemTipo.ToString();
			objNovoEvento.Xml = xml;
			objNovoEvento.UsuarioLogado = usuario;
			objNovoEvento.VersaoAplicacao = versaoAplicacao;
			objNovoEvento.VersaoBanco = versaoBanco;
			objNovoEvento.VersaoBancoHistoricos = versaoHistoricos;

			// Saves through TrySave, so an invalid object or a database error ends in a Mensagem
			// that is ignored here, not in an exception.
			Evento.TrySave(ref objNovoEvento);
		}

		#endregion

	}
}
