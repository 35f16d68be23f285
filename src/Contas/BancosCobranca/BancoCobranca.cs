/*
 * Holds one bank code record (bank number, occurrence code, reason code and description, keyed by
 * a Guid) as an editable CSLA business object with change tracking, validation rules and role
 * checks. Static factories go through the DataPortal, which runs DataPortal_Create,
 * DataPortal_Fetch, DataPortal_Insert, DataPortal_Update or DataPortal_Delete. The data methods
 * run one BancoCobranca_* stored procedure and copy the row to or from the private fields. Fetch
 * and insert store the connection string in _databaseConnection, and updates open their connection
 * with it. The Try* methods wrap the factories and Save so that callers get a message object
 * instead of an exception.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.ComponentModel;
using Mensagens;
using Csla;
using Csla.Validation;
using Csla.Data;
using Otimiza;
using CoreLibrary;
using PrincipalLibrary;
using PrincipalLibrary.Historicos;



namespace FinanceiroLibrary.Contas.BancosCobranca
{
/// <summary>
/// Código Cobrança do banco
/// </summary>
	[Serializable]
	public class BancoCobranca : HistoricoBusinessBase<BancoCobranca>
	{	
		#region Business Properties and Methods
		
		//declarar membros
		private Guid _id = Guid.NewGuid();
		/// <summary>
		/// String fields start empty rather than null, and the setters below turn null into an
		/// empty string, so the Equals calls on them never run on null.
		/// </summary>
		private string _ocorrenciaCodigo = string.Empty;
		private string _motivoCodigo = string.Empty;
		private string _descricao = string.Empty;
        /// <summary>
        /// Stays null until ExecuteFetch opens its reader or ExecuteInsert succeeds;
        /// DataPortal_Update opens its connection with this value.
        /// </summary>
        private string _databaseConnection = null;
        private int _bancoCodigo = 0;

		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get
			{
				return _id;
			}
		}

		public int BancoCodigo
		{
			get
			{
				return _bancoCodigo;
			}
			set
			{
				// PropertyHasChanged marks the object dirty and rechecks the property's rules, so
				// it is called only when the value really differs; assigning the same number
				// leaves IsDirty as it was.
				if (!_bancoCodigo.Equals(value))
				{
					_bancoCodigo = value;
					PropertyHasChanged("BancoCodigo");
				}
			}
		}

		public string OcorrenciaCodigo
		{
			get
			{
				return _ocorrenciaCodigo;
			}
			set
			{
                if (value == null)
                    value = string.Empty;
				if (!_ocorrenciaCodigo.Equals(value))
				{
					_ocorrenciaCodigo = value;
					PropertyHasChanged("OcorrenciaCodigo");
				}
			}
		}

		public string MotivoCodigo
		{
			get
			{
				return _motivoCodigo;
			}
			set
			{
                if (value == null)
                    value = string.Empty;
				if (!_motivoCodigo.Equals(value))
				{
					_motivoCodigo = value;
					PropertyHasChanged("MotivoCodigo");
				}
			}
		}

		public string Descricao
		{
			get
			{
				return _descricao;
			}
			set
			{
                if (value == null)
                    value = string.Empty;
                // The description is trimmed before the comparison, so setting "  abc " over "abc"
                // changes nothing and does not mark the object dirty; the two code fields are
                // stored untrimmed.
                value = value.Trim();
				if (!_descricao.Equals(value))
				{
					_descricao = value;
					PropertyHasChanged("Descricao");
				}
			}
		}

		/// <summary>
		/// Gives the CSLA base class the Guid as this object's identity value.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}

		#region Validation Rules

        //Invocar função de atualização das regras de campo para restrição personalizadas
		private void AddCustomRules()
		{
		}
		
		/// <summary>
		/// Both codes are limited to 3 characters and the description to 100, but only
		/// OcorrenciaCodigo and Descricao are required, so an empty MotivoCodigo passes. Because
		/// the setters store null as an empty string, clearing a required field breaks
		/// StringRequired.
		/// </summary>
		private void AddCommonRules()
		{
			//Obrigatório
			ValidationRules.AddRule(CommonRules.StringRequired, "OcorrenciaCodigo");
			//Tamanho
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("OcorrenciaCodigo", 3));
			//Tamanho
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("MotivoCodigo", 3));
			//Obrigatório
			ValidationRules.AddRule(CommonRules.StringRequired, "Descricao");
			//Tamanho
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 100));

		}
		
		/// <summary>
		/// Common rules are registered first, then custom ones; AddCustomRules adds none.
		/// </summary>
		protected override void AddBusinessRules()
		{
            AddCommonRules();
			
			AddCustomRules();
		}
		
		#endregion
		
		#region Authorization Rules

		/// <summary>
		/// Each Can* method returns whether the current ApplicationContext.User holds the named
		/// role for get, add, update or delete.
		/// </summary>
		public static bool CanGetObject()
		{
			return ApplicationContext.User.IsInRole("Financeiro_BancoCobrancaGet");
		}

		public static bool CanAddObject()
		{
            return ApplicationContext.User.IsInRole("Financeiro_BancoCobrancaAdd");
		}

		public static bool CanUpdateObject()
		{
            return ApplicationContext.User.IsInRole("Financeiro_BancoCobrancaUpdate");
		}

		public static bool CanDeleteObject()
		{
            return ApplicationContext.User.IsInRole("Financeiro_BancoCobrancaDelete");
		}

		#endregion

		#endregion
		
		#region Factory Methods

		/// <summary>
		/// Protected so that instances come from New, Get or GetChild, which reach this constructor
		/// through the DataPortal or directly.
		/// </summary>
		protected BancoCobranca()
		{ /* Require use of factory methods */ }

		/// <summary>
		/// DataPortal_Create only checks rules, so a new object starts invalid, with empty
		/// OcorrenciaCodigo and Descricao breaking their required rules.
		/// </summary>
		public static BancoCobranca New()
		{
			return DataPortal.Create<BancoCobranca>();
		}

		/// <summary>
		/// When the procedure returns no row, ExecuteFetch returns early, so the object keeps its
		/// newly generated Id and empty fields instead of throwing; TryGet detects this through
		/// HasData.
		/// </summary>
		public static BancoCobranca Get(Guid id)
		{
            return DataPortal.Fetch<BancoCobranca>(new Criteria(id));
		}

		/// <summary>
		/// Returns the RowCount that ExecuteDelete writes into the criteria after the procedure
		/// runs.
		/// </summary>
		public static int Delete(Guid id)
		{
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
		}
		
		#endregion
		
		#region Data Access

		/// <summary>
		/// RunLocal keeps creation out of the data layer; no database call is made here.
		/// </summary>
		[RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }
		
		/// <summary>
		/// A failure to open is wrapped in DatabaseConnectionException, so connection errors reach
		/// callers apart from query errors; insert and delete use the same open step.
		/// </summary>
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
                cm.CommandText = "BancoCobranca_Get";
				cm.Parameters.AddWithValue("@Id", criteria.Id);
				
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
				{
                    // The connection string is stored before ReadData is checked, so even a fetch
                    // that finds no row leaves a connection string for a later update.
                    _databaseConnection = cn.ConnectionString;
                    // With no row, only the rules are checked and the fields keep their defaults.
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
		
		/// <summary>
		/// Reads the five columns by name, and any reader failure (a missing column or a wrong
		/// type) is rethrown as DataReaderException built from it. Fields are set directly, without
		/// the setters, so rules are checked again afterwards. Used by both the root fetch and
		/// GetChild.
		/// </summary>
		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				_id = dr.GetGuid("Id");
				_bancoCodigo = dr.GetInt32("BancoCodigo");
				_ocorrenciaCodigo = dr.GetString("OcorrenciaCodigo");
				_motivoCodigo = dr.GetString("MotivoCodigo");
				_descricao = dr.GetString("Descricao");
			}
			catch (Exception ex)
			{
				throw new DataReaderException(ex);
			}

            ValidationRules.CheckRules();
		}
		
		private void FetchChildren(SafeDataReader dr)
		{
		}

        /// <summary>
        /// Save calls this for a new object; it always opens CoreDatabase.PrincipalConnections,
        /// while updates use _databaseConnection.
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

                // UpdateChildren is empty, so an insert is the single BancoCobranca_Add call.
                UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(OtmSqlConnection cn)
		{
            using (OtmSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "BancoCobranca_Add";
            	AddInsertParameters(cm);

                try
                {
				cm.ExecuteNonQuery();
                    // The connection string is stored only after the procedure succeeds, so a
                    // failed insert leaves _databaseConnection unchanged.
                    _databaseConnection = cn.ConnectionString;   
                }
				catch (SqlException sqlex)
                {
                    // CheckDataBaseRules always throws, either DatabaseValidationException for
                    // number 50000 or the same SqlException, so no failure is swallowed.
                    CheckDataBaseRules(sqlex);
                }
            }
			
		}

		private void AddInsertParameters(OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@BancoCodigo", _bancoCodigo);
			cm.Parameters.AddWithValue("@OcorrenciaCodigo", _ocorrenciaCodigo);
			cm.Parameters.AddWithValue("@MotivoCodigo", _motivoCodigo);
			cm.Parameters.AddWithValue("@Descricao", _descricao);
		}
		
		/// <summary>
		/// Opens the connection stored at fetch or insert, not CoreDatabase.PrincipalConnections,
		/// so the row is written back to the database it was read from.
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

                // A clean object sends no update; UpdateChildren still runs, though it is empty.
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
                cm.CommandText = "BancoCobranca_Update";
            	AddUpdateParameters(cm);

                try
                {
				cm.ExecuteNonQuery();
                }
				catch (SqlException sqlex)
                {
                    CheckDataBaseRules(sqlex);
                }
            }
			
		}

		private void AddUpdateParameters(OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@BancoCodigo", _bancoCodigo);
			cm.Parameters.AddWithValue("@OcorrenciaCodigo", _ocorrenciaCodigo);
			cm.Parameters.AddWithValue("@MotivoCodigo", _motivoCodigo);
			cm.Parameters.AddWithValue("@Descricao", _descricao);
		}

        private void UpdateChildren(OtmSqlConnection cn)
        {
        }
		
		/// <summary>
		/// Builds a DeleteCriteria from the object's own Id and follows the static delete path; the
		/// row count it records is not returned here.
		/// </summary>
		protected override void DataPortal_DeleteSelf()
		{
			DataPortal_Delete(new DeleteCriteria(_id));
		}
		
		/// <summary>
		/// Runs for both DataPortal.Delete and DeleteSelf and opens
		/// CoreDatabase.PrincipalConnections, not _databaseConnection.
		/// </summary>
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
                cm.CommandText = "BancoCobranca_Delete";

				cm.Parameters.AddWithValue("@Id", criteria.Id);

                try
                {
					// The affected-row count from ExecuteNonQuery is kept in the criteria so that
					// Delete can return it.
					criteria.RowCount = cm.ExecuteNonQuery();
                }
				catch (SqlException sqlex)
                {
                    CheckDataBaseRules(sqlex);
                }
			}
		}
		
		#endregion
		
		#region Child Data Access
		
		/// <summary>
		/// Builds an object from a row the caller's reader is already on, without opening a
		/// connection; MarkOld flags it as existing and clean, so a later Save updates instead of
		/// inserting.
		/// </summary>
		internal static BancoCobranca GetChild(SafeDataReader dr)
		{
			BancoCobranca child = new BancoCobranca();
			child.FetchObject(dr);
			child.MarkOld();
			return child;
		}
		
		/// <summary>
		/// Makes no database call when the object is clean or still new; otherwise it deletes the
		/// row on the caller's connection and marks the object new, so saving it again would insert
		/// it.
		/// </summary>
		internal void DeleteChild(OtmSqlConnection cn)
		{
            if (!IsDirty)
				return;
			if (base.IsNew)
				return;
				
				ExecuteDelete(cn, new DeleteCriteria(_id));
				
				MarkNew();
		}
		
		#endregion
		
		//Criterias
        [Serializable]
        protected class Criteria
		{
            public Guid Id;
            public Criteria(Guid id)
			{
				this.Id = id;
			}
        }

        [Serializable]
        protected class DeleteCriteria
        {
            public Guid Id;
            /// <summary>
            /// Filled by ExecuteDelete once the procedure has run.
            /// </summary>
            public int RowCount;
            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
        }

        #region Overrides
        //Sobrepõe o método de salvar da herança
        public override BancoCobranca Save()
        {
            // The base Save chooses insert, update or delete from the object's state and returns
            // the saved instance, which callers must use from then on.
            return base.Save();
        }
        #endregion

        #region Métodos e funções auxiliares

        //Retorna mensagem de erro
        private void CheckDataBaseRules(SqlException ex)
        {
            //Exception 50000 == Erro de banco aplicação
            if (ex.Number == 50000)
            {
                throw new DatabaseValidationException(ex.Message);
            }
            //Outros erros de BD (Server indisponível)
            throw ex;
        }
        #endregion

        #region Funções ASMX

        /// <summary>
        /// Busca objeto de negócio ao BD e retorna uma mensagem de erro
        /// </summary>
        /// <param name="id" type="Guid">Id do objeto</param>
        /// <param name="businessObject" type="ByRef - BusinessObject">Objeto a ser criado</param>
        /// <param name="verificarHasData" type="bool">Se a busca atentica que retornou dados</param>
        /// <returns type="OtimizaCoreSF.Mensagem">Mensagem de erro caso tenha ocorrido erro ou o registro não exista</returns>
        public static OtimizaCoreSF.Mensagem TryGet(Guid id, out BancoCobranca businessObject, bool verificarHasData)
        {
            // Returns an empty message on success; if Get throws, the handler fills the message
            // and businessObject stays null.
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = BancoCobranca.Get(id);
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }

            // With verificarHasData set, a fetch that found no row gives a not-found message
            // naming the type, while businessObject is still the empty object that was returned.
            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }
            return mensagem;
        }

        /// <summary>
        /// Busca objeto de negócio ao BD e retorna uma mensagem de erro
        /// </summary>
        /// <param name="id" type="Guid">Id do objeto</param>
        /// <param name="businessObject" type="ByRef - BusinessObject">Objeto a ser criado</param>
        /// <returns type="OtimizaCoreSF.Mensagem">Mensagem de erro caso tenha ocorrido erro ou o registro não exista</returns>
        public static OtimizaCoreSF.Mensagem TryGet(Guid id, out BancoCobranca businessObject)
        {
            // Turns on the HasData check, so an Id with no row counts as an error.
            return BancoCobranca.TryGet(id, out businessObject, true);
        }
        /// <summary>
        /// Retorna um novo objeto de negócio
        /// </summary>
        /// <param name="businessObject" type="ByRef - BusinessObject">Objeto a ser criado</param>
        /// <returns type="OtimizaCoreSF.Mensagem">Mensagem de erro caso tenha ocorrido erro</returns>
        public static OtimizaCoreSF.Mensagem TryNew(out BancoCobranca businessObject)
        {
            // On failure the handler fills the message and businessObject stays null.
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = BancoCobranca.New();
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }
            return mensagem;
        }
        /// <summary>
        /// Deleta objeto de negócio
        /// </summary>
        /// <param name="id" type="Guid">Id do objeto a ser deletado</param>
        /// <returns type="OtimizaCoreSF.Mensagem">Mensagem de erro caso tenha ocorrido erro</returns>
        public static OtimizaCoreSF.Mensagem TryDelete(Guid id)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            try
            {
                BancoCobranca.Delete(id);
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                // The handler's message is replaced by FalhaAoExcluir formatted with the text of
                // the exception that the handler stored in mensagem.Exception.
                mensagem = new OtimizaCoreSF.Mensagem(string.Format(Mensagens.MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }
            return mensagem;
        }
        /// <summary>
        /// Salva o objeto de negócio
        /// </summary>
        /// <param name="businessObject" type="ByRef - BusinessObject">Objeto a ser salvo</param>
        /// <returns type="OtimizaCoreSF.Mensagem">Mensagem de erro caso tenha ocorrido erro ou objeto seja inválido</returns>
        public static OtimizaCoreSF.Mensagem TrySave(ref BancoCobranca businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

            try
            {
                // A null object is turned into an ArgumentNullException and caught at once, so the
                // message carries its stack trace and nothing is saved.
                if (businessObject == null)
                {
                    throw new ArgumentNullException("businessObject");
                }
            }
            catch (System.ArgumentException ex)
            {
                mensagem = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {

                // Broken rules come back as a message listing BrokenRulesCollection, so an invalid
                // object never reaches Save.
                if (!businessObject.IsValid)
                {
                    mensagem = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                // ApplyEdit commits any open edit level before saving; the ref argument is then
                // replaced by the instance Save returns, and it keeps the old object if Save
                // throws.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (System.Exception ex)
            {
                // The handler's message is replaced by FalhaAoSalvar built from the exception the
                // handler stored.
                OtimizaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                mensagem = new OtimizaCoreSF.Mensagem(string.Format(Mensagens.MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }

        #endregion


    }
}
