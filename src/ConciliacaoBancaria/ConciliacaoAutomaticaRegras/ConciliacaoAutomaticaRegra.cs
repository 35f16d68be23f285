/*
 * Holds one automatic bank-reconciliation rule: a group id, a name, two condition texts, an active
 * flag, a grouping flag and an order number. Static factories and Try* wrappers go through the
 * CSLA DataPortal, which calls the DataPortal_* methods. Those methods open a connection and run
 * the Financeiro_ConciliacaoAutomaticaRegras stored procedures. Fetch and insert record the
 * connection string that a later update reuses. SQL errors pass through CheckDataBaseRules, which
 * turns known constraint messages into validation exceptions. Setters normalise input and call
 * PropertyHasChanged, so validation re-runs before a save.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Mensagens;
using OtimizaCsla;
using Csla;
using Csla.Data;
using Csla.Validation;
using CoreLibrary;
using OtimizaCoreSF;

namespace FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoAutomaticaRegras
{
    [Serializable()]
	public class ConciliacaoAutomaticaRegra : PrincipalLibrary.Historicos.HistoricoBusinessBase<ConciliacaoAutomaticaRegra> 
	{
		#region Attributes and Properties

		#region Attributes

		/// <summary>
		/// Assigned at construction, so a new rule has its key before the insert; Duplicar replaces
		/// it and FetchObject overwrites it.
		/// </summary>
		private Guid _id = Guid.NewGuid();
        private Guid _grupoGerencialId = Guid.Empty;
        private string _nome = string.Empty;
        private string _condicaoExtrato = string.Empty;
        private string _condicaoLancamento = string.Empty;
       /// <summary>
       /// Set only in ExecuteFetch and ExecuteInsert; DataPortal_Update opens its connection with
       /// this value instead of CoreDatabase.PrincipalConnections.
       /// </summary>
       private string _databaseConnection;
        private bool _ativo = false;
       private bool _agruparLancamentos = false;
        private int _ordem;

		#endregion

		#region Properties

		[System.ComponentModel.DataObjectField(true, false)]
		[NotNotifyPropertyChange]
		public Guid Id
		{
			get { return _id; }
		}

		[NotNotifyPropertyChange]
		public Guid GrupoGerencialId
		{
			get { return _grupoGerencialId; }
			set 
            { 
                
                // PropertyHasChanged runs only on a real change, so assigning the same group
                // leaves IsDirty as it was.
                if (!_grupoGerencialId.Equals(value))
				{
					_grupoGerencialId = value;
					PropertyHasChanged("GrupoGerencialId");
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

		public string Nome
		{
			get { return _nome; }
			set 
            {
                // Null becomes empty and the text is trimmed before comparing, so "  Regra " and
                // "Regra" count as equal and only the trimmed text is stored.
                if (value == null)
                {
                    value = string.Empty;
                }

                value = value.Trim();

                if (!_nome.Equals(value))
				{
					_nome = value;
					PropertyHasChanged("Nome");
				}
			}
		}

		public string CondicaoExtrato
		{
            get { return _condicaoExtrato; }
			set 
            { 
                
                // Normalised like Nome; an empty result is allowed here because CondicaoExtrato
                // has only a length rule.
                if (value == null) 
                {
                    value = string.Empty; 
				}
				value = value.Trim();
                if (!_condicaoExtrato.Equals(value))
				{
					_condicaoExtrato = value;
					PropertyHasChanged("CondicaoExtrato");
				}
			}
		}

		public string CondicaoLancamento
		{
            get { return _condicaoLancamento; }
			set 
            { 
                
                // Normalised like Nome; unlike CondicaoExtrato, an empty result breaks the
                // StringRequired rule.
                if (value == null) 
                {
                    value = string.Empty; 
				}
				value = value.Trim();
                if (!_condicaoLancamento.Equals(value))
				{
					_condicaoLancamento = value;
					PropertyHasChanged("CondicaoLancamento");
				}
			}
		}

		public bool AgruparLancamentos
		{
			get { return _agruparLancamentos; }
			set
			{
				if (!_agruparLancamentos.Equals(value))
				{
					_agruparLancamentos = value;
					PropertyHasChanged("AgruparLancamentos");
				}
			}
		}

		public int Ordem
		{
			get { return _ordem; }
			set
			{
				if (!_ordem.Equals(value))
				{
					_ordem = value;
					PropertyHasChanged("Ordem");
				}
			}
		}
		
		#endregion

        #endregion

        #region System.Object Overrides

        /// <summary>
        /// CSLA compares business objects by this value.
        /// </summary>
        protected override object GetIdValue()
		{
			return _id;
		}

		#endregion

		#region Validation Rules

		private void AddCustomRules()
		{
		}

		#endregion

        #region Common Validation Rules

        private void AddCommonRules()
		{
			// Nome is required and at most 255 characters; both condition texts are capped at
			// 2000, and only CondicaoLancamento is required. Because the setters trim, a value of
			// only spaces counts as empty.
			ValidationRules.AddRule(CommonRules.StringRequired, "Nome");
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Nome", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CondicaoExtrato", 2000));
			ValidationRules.AddRule(CommonRules.StringRequired, "CondicaoLancamento");
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CondicaoLancamento", 2000));

        }

		#endregion

		#region Business Rules

		/// <summary>
		/// Called by CSLA when the object is set up; common rules are added before the custom ones.
		/// </summary>
		protected override void AddBusinessRules()
		{
			AddCommonRules();
			AddCustomRules();
		}

		#endregion

		#region Authorization Rules

		/// <summary>
		/// Each Can* method checks one role name on the current CSLA user; nothing in this class
		/// calls them, so callers must check before acting.
		/// </summary>
		public static bool CanGetObject()
		{
			return (ApplicationContext.User.IsInRole("ConciliacaoAutomaticaRegraGet"));
		}

		public static bool CanAddObject()
		{
			return (ApplicationContext.User.IsInRole("ConciliacaoAutomaticaRegraAdd"));
		}

		public static bool CanUpdateObject()
		{
			return (ApplicationContext.User.IsInRole("ConciliacaoAutomaticaRegraUpdate"));
		}

		public static bool CanDeleteObject()
		{
			return (ApplicationContext.User.IsInRole("ConciliacaoAutomaticaRegraDelete"));
		}

		#endregion

		#region Factory Methods

		protected ConciliacaoAutomaticaRegra()
		{ /* Require use of factory methods */ }

		/// <summary>
		/// DataPortal.Create runs DataPortal_Create, which checks rules on the blank object; the
		/// group id is then written straight to the field, bypassing PropertyHasChanged.
		/// </summary>
		public static ConciliacaoAutomaticaRegra New(Guid grupoGerencialId)
		{
			ConciliacaoAutomaticaRegra newObj = DataPortal.Create<ConciliacaoAutomaticaRegra>();
			newObj._grupoGerencialId = grupoGerencialId;
			return newObj;
		}

		public static ConciliacaoAutomaticaRegra Get(Guid id)
		{
			// Runs DataPortal_Fetch with the id; when ReadData returns false the object keeps its
			// default values, which is why TryGet checks HasData.
			return DataPortal.Fetch<ConciliacaoAutomaticaRegra>(new Criteria(id));
		}

		/// <summary>
		/// Returns the affected-row count that ExecuteDelete writes into the criteria object.
		/// </summary>
		public static int Delete(Guid id)
		{
			DeleteCriteria criteria = new DeleteCriteria(id);
			DataPortal.Delete(criteria);
			return criteria.RowCount;
		}

		#endregion

		#region Data Access

		#region DataPortal_Create

		/// <summary>
		/// RunLocal keeps creation off the server with no database access; checking rules here
		/// makes a blank rule start with Nome and CondicaoLancamento broken.
		/// </summary>
		[RunLocal()]
		protected override void DataPortal_Create()
		{
			ValidationRules.CheckRules();
		}

		#endregion

		#region Criteria

		[Serializable()]
		protected class Criteria
		{
			public Guid Id;

			public Criteria(Guid id)
			{
				Id = id;
			}
		}

		#endregion

		#region DataPortal_Fetch

		/// <summary>
		/// Called by CSLA for Get; an open failure is wrapped in DatabaseConnectionException
		/// together with the connection.
		/// </summary>
		private void DataPortal_Fetch(Criteria criteria)
		{
			using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception e)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, e);
				}

				ExecuteFetch(cn, criteria);
			}
		}

		private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
		{
			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_ConciliacaoAutomaticaRegras_Get";
				cm.Parameters.AddWithValue("@Id", criteria.Id);

				using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
				{
					// Remembered so DataPortal_Update reaches the same database.
					_databaseConnection = cn.ConnectionString;

					// If ReadData returns false the fields keep their defaults and only the rules
					// are evaluated.
					if (!ReadData(dr))
					{
						ValidationRules.CheckRules();
						return; // sai fora
					}

					FetchObject(dr);
					FetchChildren(dr);
				}
			}
		}

		/// <summary>
		/// Also used by GetChild to load from a reader its caller has positioned. Any read failure,
		/// such as a missing column, becomes DataReaderException. Rules are checked after loading,
		/// so broken rules reflect the stored values.
		/// </summary>
		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				_id = dr.GetGuid("Id");
				_grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                _ativo = dr.GetBoolean("Ativo");
                _nome = dr.GetString("Nome");
                _condicaoExtrato = dr.GetString("CondicaoExtrato");
				_condicaoLancamento = dr.GetString("CondicaoLancamento");
                _agruparLancamentos = dr.GetBoolean("AgruparLancamentos");
                _ordem = dr.GetInt32("Ordem");
            }
			catch (Exception e)
			{
				throw new DataReaderException(e);
			}

			ValidationRules.CheckRules();
		}

		private void FetchChildren(SafeDataReader dr)
		{
		}
		
		#endregion

		#region DataPortal_Insert

		/// <summary>
		/// Runs on Save for a new object; it inserts, then calls UpdateChildren on the same open
		/// connection.
		/// </summary>
		protected override void DataPortal_Insert()
		{
			using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception e)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, e);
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
				cm.CommandText = "Financeiro_ConciliacaoAutomaticaRegras_Add";

				AddInsertParameters(cm);

				try
				{
					cm.ExecuteNonQuery();

					// Recorded only after the insert succeeds.
					_databaseConnection = cn.ConnectionString;
				}
				catch (SqlException ex)
				{
					CheckDataBaseRules(ex);
					return;
				}
			}
		}

		private void AddInsertParameters(OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);										
			cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);										
			cm.Parameters.AddWithValue("@Ativo", _ativo);										
			cm.Parameters.AddWithValue("@Nome", _nome);										
			cm.Parameters.AddWithValue("@CondicaoExtrato", _condicaoExtrato);										
			cm.Parameters.AddWithValue("@CondicaoLancamento", _condicaoLancamento);										
			cm.Parameters.AddWithValue("@AgruparLancamentos", _agruparLancamentos);										
		}

		#endregion

		#region DataPortal_Update

		/// <summary>
		/// Runs on Save for an existing object, using the connection string kept from fetch or
		/// insert. The update procedure runs only when IsDirty is true, while UpdateChildren runs
		/// every time.
		/// </summary>
		protected override void DataPortal_Update()
		{
			using(OtmSqlConnection cn = new OtmSqlConnection(_databaseConnection))
			{
				try
				{
					cn.Open();
				}
				catch (Exception e)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, e);
				}

				if (IsDirty)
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
				cm.CommandText = "Financeiro_ConciliacaoAutomaticaRegras_Update";

				AddUpdateParameters(cm);

				try
				{
					cm.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					CheckDataBaseRules(ex);
					return;
				}
			}
		}

		private void AddUpdateParameters(OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
			cm.Parameters.AddWithValue("@Ativo", _ativo);
			cm.Parameters.AddWithValue("@Nome", _nome);
			cm.Parameters.AddWithValue("@CondicaoExtrato", _condicaoExtrato);
			cm.Parameters.AddWithValue("@CondicaoLancamento", _condicaoLancamento);
			cm.Parameters.AddWithValue("@AgruparLancamentos", _agruparLancamentos);
			cm.Parameters.AddWithValue("@Ordem", _ordem);
		}
		
		#endregion

		#region UpdateChildren

		private void UpdateChildren(OtmSqlConnection cn)
		{
		}

		#endregion

		#region DataPortal_DeleteSelf

		/// <summary>
		/// Deletes by the object's own id through the same path as the static Delete.
		/// </summary>
		protected override void DataPortal_DeleteSelf()
		{
			DataPortal_Delete(new DeleteCriteria(_id));
		}
		
		#endregion

		#region DataPortal_Delete

		/// <summary>
		/// Reached from the static Delete through DataPortal and from DataPortal_DeleteSelf; it
		/// opens the principal connection, not the stored one.
		/// </summary>
		private void DataPortal_Delete(DeleteCriteria criteria)
		{
			using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception e)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, e);
				}

				ExecuteDelete(cn, criteria);
			}
		}

		#region DeleteCriteria

		[Serializable()]
		protected class DeleteCriteria
		{
			public Guid Id;
			/// <summary>
			/// Filled by ExecuteDelete with the row count the procedure reports.
			/// </summary>
			public Int32 RowCount;

			public DeleteCriteria(Guid id)
			{
				Id = id;
			}
		}

		#endregion

		private void ExecuteDelete(OtmSqlConnection cn, DeleteCriteria criteria)
		{
			using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_ConciliacaoAutomaticaRegras_Delete";
				cm.Parameters.AddWithValue("@Id", criteria.Id);
				
				try
				{
					criteria.RowCount = cm.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					CheckDataBaseRules(ex);
					return;
				}
			}
		}
		
		#endregion

		#region Child Data Access

		/// <summary>
		/// Builds a rule from the reader's current row without a DataPortal call; MarkOld flags it
		/// as existing and unchanged, so a later save updates instead of inserting.
		/// </summary>
		internal static ConciliacaoAutomaticaRegra GetChild(SafeDataReader dr)
		{
			ConciliacaoAutomaticaRegra newObj = new ConciliacaoAutomaticaRegra();
			newObj.FetchObject(dr);
			newObj.MarkOld();
			return newObj;
		}
		
		/// <summary>
		/// Deletes through the caller's connection only when the object is dirty and not new;
		/// afterwards MarkNew flags it as new, so saving it again goes through the insert path.
		/// </summary>
		internal void DeleteChild(OtmSqlConnection cn)
		{
			if (!IsDirty)
			{
				return;
			}
			
			if (IsNew)
			{
				return;
			}
			
			ExecuteDelete(cn, new DeleteCriteria(_id));
			MarkNew();
		}
		
		#endregion

		#endregion

		#region Save

		/// <summary>
		/// Overridden to return the typed result of base.Save, which can be a different instance
		/// from this one.
		/// </summary>
		public override ConciliacaoAutomaticaRegra Save()
        {
            return base.Save();
        }

		#endregion

		#region CheckDataBaseRules

		/// <summary>
		/// Maps SQL errors by their text. The group foreign-key name gives the fixed group message.
		/// The index name gives its message formatted with this rule's Nome. Error number 50000,
		/// which SQL Server uses for RAISERROR text without a message id, passes the server text
		/// through. Anything else is rethrown, so every path throws.
		/// </summary>
		private void CheckDataBaseRules(SqlException ex)
		{
			if (ex.Message.Contains("FK_Financeiro_ConciliacaoAutomaticaRegras_Principal_GruposGerenciais"))
				throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_ConciliacaoAutomaticaRegras_Principal_GruposGerenciais);
			
			if (ex.Message.Contains("IX_Financeiro_ConciliacaoAutomaticaRegras"))
				throw new DatabaseValidationException(string.Format(MensagemRestricao.IX_Financeiro_ConciliacaoAutomaticaRegras, this._nome));
			
            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);
            throw ex;
		}

		#endregion

		#region Métodos estaticos especiais
		
		/// <summary>
		/// Any exception from Get becomes a Mensagem via CatchGetBlock, returned early with
		/// businessObject null. When verificarHasData is true and the fetched object has no data, a
		/// not-found message is returned but the empty object is still handed back.
		/// </summary>
		public static Mensagem TryGet(Guid id, out ConciliacaoAutomaticaRegra businessObject, Boolean verificarHasData)
		{
			Mensagem retorno = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(id);
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
				return retorno;
			}

			if (verificarHasData && !businessObject.HasData)
			{
				retorno = new Mensagem(String.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
				return retorno;
			}
			return retorno;
		}

		/// <summary>
		/// This overload always checks HasData.
		/// </summary>
		public static Mensagem TryGet(Guid id, out ConciliacaoAutomaticaRegra businessObject)
		{
			return ConciliacaoAutomaticaRegra.TryGet(id, out businessObject, true);
		}

		/// <summary>
		/// A failure from New goes into the returned Mensagem and leaves businessObject null.
		/// </summary>
		public static Mensagem TryNew(Guid grupoGerencialId, out ConciliacaoAutomaticaRegra businessObject)
		{
			Mensagem retorno = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = ConciliacaoAutomaticaRegra.New(grupoGerencialId);
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchNewBlock(ex, ref retorno);
			}
			return retorno;
		}

		public static Mensagem TryDelete(Guid id)
		{
			Mensagem retorno = new Mensagem();
			try
			{
				ConciliacaoAutomaticaRegra.Delete(id);
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchDeleteBlock(ex, ref retorno);

				// The handler's exception message is wrapped into the FalhaAoExcluir text; the row
				// count from Delete is not used.
				retorno = new Mensagem(String.Format(MensagemErro.FalhaAoExcluir, retorno.Exception.Message));
			}
			return retorno;
		}

		/// <summary>
		/// A null argument yields ArgumentoNulo with the stack trace. An invalid object yields
		/// ObjetoNaoValido listing its broken rules and is not saved. Otherwise ApplyEdit commits
		/// pending edits and the ref is replaced by the object Save returns, so the caller keeps
		/// the saved instance.
		/// </summary>
		public static Mensagem TrySave(ref ConciliacaoAutomaticaRegra businessObject)
		{
			Mensagem retorno = new Mensagem();

			#region Valida businessObject
			try
			{
				if (businessObject == null)
					throw new ArgumentNullException("businessObject");
			}
			catch (Exception ex)
			{
				retorno = new Mensagem(String.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
				return retorno;
			}
			#endregion

			try
			{
				if (!businessObject.IsValid)
				{
					retorno = new Mensagem(String.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection));
					return retorno;
				}
				businessObject.ApplyEdit();
				businessObject = businessObject.Save();
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchSaveBlock(ex, ref retorno);

				retorno = new Mensagem(String.Format(MensagemErro.FalhaAoSalvar, retorno.Exception.Message));
			}
			return retorno;
		}

		/// <summary>
		/// Clone copies the rule, and the new id plus MarkNew make a later Save insert a separate
		/// row. Nome goes through its setter, so it is trimmed and marked changed. The
		/// nine-character prefix counts toward the 255 limit: a 250-character name becomes 259.
		/// </summary>
		public ConciliacaoAutomaticaRegra Duplicar()
		{
			ConciliacaoAutomaticaRegra instance = Clone();
			instance._id = Guid.NewGuid();
			instance.Nome = "Cópia de " + instance.Nome;
			instance.MarkNew();
			return instance;
		}

		#endregion
    }
}
