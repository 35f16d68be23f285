/*
 * Stores one user's saved layout for a grid as a byte array, keyed by a Guid and tagged with a
 * view name, through CSLA data portal methods that call the Financeiro_UsuariosAparencia stored
 * procedures. The static factories New, Get and Delete go through DataPortal, which dispatches to
 * the DataPortal_* overrides below. The Try* wrappers catch the exceptions those calls raise and
 * return them as a Mensagem instead. CarregarStreamDaAparencia and SalvarStreamDaAparencia sit on
 * top of all this. They resolve the current authenticated user and look up the matching row
 * through UsuarioAparenciaViewListInfo. Then they either return that row's bytes as a stream, or
 * load or create an object, copy the stream into Aparencia and save it through TrySave.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;

namespace FinanceiroLibrary.Usuarios.UsuariosAparencia
{
    /// <summary>
    /// Classe de usuário que permite ao usuário salvar o layout das janelas da aplicação escolhidas por ele previamente.
    /// </summary>
    [Serializable]
    public class UsuarioAparencia : BusinessBase<UsuarioAparencia>
    {
        private Guid _id = Guid.NewGuid();
        private Guid _usuarioId = Guid.Empty;
        private string _grid= string.Empty;
        /// <summary>
        /// Recorded after a successful fetch or insert; DataPortal_Update opens its connection with
        /// this string rather than with CoreDatabase.PrincipalConnections.
        /// </summary>
        private string _databaseConnection;
        /// <summary>
        /// Null until it is assigned or fetched.
        /// </summary>
        private byte[] _aparencia;
        private string _nomeVisao = string.Empty;
        private bool _ultimaVisaoSelecionada;

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

		public Guid UsuarioId
		{
			get {return _usuarioId;}			set
			{
				// PropertyHasChanged is raised only when the Guid actually differs, so assigning
				// the same value leaves the object clean.
				if (!_usuarioId.Equals(value))
				{
					_usuarioId = value;

					PropertyHasChanged("UsuarioId");
				}}
		}
        /// <summary>
        /// Null becomes empty and whitespace is trimmed before the comparison, so assigning " A "
        /// to a Grid of "A" changes nothing and does not mark the object dirty.
        /// </summary>
        public String Grid
        {
            get { return _grid; }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_grid.Equals(value))
                {
                    _grid = value;
                    PropertyHasChanged("Grid");
                }
            }
        }
        /// <summary>
        /// Unlike the string setters, this always raises PropertyHasChanged, even when the same
        /// array reference is assigned again.
        /// </summary>
        public byte[] Aparencia
        {
            get
            {
                return _aparencia;
            }
            set
            {
                _aparencia = value;
                PropertyHasChanged("Aparencia");
            }
        }
        /// <summary>
        /// Normalized the same way as Grid, but no validation rule is attached to it.
        /// </summary>
        public String NomeVisao
        {
            get { 
                return _nomeVisao; 
                }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_nomeVisao.Equals(value))
                {
                    _nomeVisao = value;
                    PropertyHasChanged("NomeVisao");
                }
            }
        }

        /// <summary>
        /// Always raises PropertyHasChanged, whatever the previous value was.
        /// </summary>
        public bool UltimaVisaoSelecionada
        {
            get
            {
                return _ultimaVisaoSelecionada;
            }
            set
            {
                _ultimaVisaoSelecionada = value;
                PropertyHasChanged("UltimaVisaoSelecionada");
            }
        }

		

		protected override object GetIdValue()
		{
			return _id;
		}

		#region Validation Rules

		private void AddCustomRules()
        {
		}

        /// <summary>
        /// Grid must be non-empty and at most 50 characters. A new object starts with an empty
        /// Grid, so it stays invalid until Grid is set, and TrySave refuses to save it while
        /// IsValid is false.
        /// </summary>
        private void AddCommonRules()
        {
            // Você pode adicionar mais regras de validação utilizando a biblioteca de regras disponível no CSLA Framework.
            // Est regras tratam de regras especificadas na política de negócio da empresa que devem ser adicionadas
            // a todas as classes de negócio que possuirem os determinados campos. Ex: CPF, CNPJ, etc.
            // Observe que essa regra também pode ser adicionada na validação do Controller com suas respectivas mensagens de erro.

            // Grid
            ValidationRules.AddRule(
                Csla.Validation.CommonRules.StringRequired,
                "Grid");
            ValidationRules.AddRule(
           Csla.Validation.CommonRules.StringMaxLength,
              new Csla.Validation.CommonRules.MaxLengthRuleArgs("Grid", 50));
        }

        protected override void AddBusinessRules()
        {
            // Common rules are registered before the custom ones.
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Protected so that instances come only from DataPortal through New and Get.
        /// </summary>
        protected UsuarioAparencia() { /* Force use of Factory Methods. */ }

        public static UsuarioAparencia New()
        {
            // Utilize o portal de dados para criar uma instância de UsuarioAparencia 
            return DataPortal.Create<UsuarioAparencia>();
        }

        /// <summary>
        /// FetchObject raises RowNotFoundException when ReadData reports no row, so this can throw;
        /// TryGet turns that into a Mensagem.
        /// </summary>
        public static UsuarioAparencia Get(Guid id)
        {
            // Utilize o portal de dados para recuperar uma instância de UsuarioAparencia
            return DataPortal.Fetch<UsuarioAparencia>(new Criteria(id));
        }

        /// <summary>
        /// Only checks role membership; none of the factories in this class call it themselves.
        /// </summary>
        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_UsuarioAparenciaGet");
        }

        public static void Delete(Guid id)
        {
            // Utilize o portal de dados para deletar a instância de UsuarioAparencia
            DataPortal.Delete(new Criteria(id));
        }
        /// <summary>
        /// Looks rows up by user and grid name and deletes only the first one returned. A failed
        /// lookup throws with the message's description, and an empty result returns without
        /// deleting anything.
        /// </summary>
        public static void Delete(Guid usuarioId, string gridNome)
        {
            // Utilize o portal de dados para deletar a instância de UsuarioAparencia

            UsuarioAparenciaViewListInfo lista;

            OtimizaCoreSF.Mensagem m = UsuarioAparenciaViewListInfo.TryGetByUsuarioIdAndGrid(usuarioId, gridNome, out lista);

            if (!m.Sucesso)
                throw new Exception(m.Descricao);

            if (lista.Count == 0)
                return;

            DataPortal.Delete(new Criteria(lista[0].Id));
        }


        /// <summary>
        /// Only checks role membership; Delete and TryDelete do not call it.
        /// </summary>
        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_UsuarioAparenciaDelete");
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// RunLocal keeps creation in the calling process. Checking rules here marks a fresh object
        /// as invalid, because its Grid is still empty.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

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
                    // Any failure to open the connection is wrapped together with the connection
                    // in DatabaseConnectionException.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                ExecuteFetch(cn, criteria);
            }
        }

        /// <summary>
        /// The connection string is stored before the row is read, so a later update of this object
        /// goes to the same database. Rules are checked after loading so that IsValid reflects the
        /// stored values.
        /// </summary>
        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_UsuariosAparencia_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    this.ValidationRules.CheckRules();
                    FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// Aparencia is cast straight from the reader, and any read or cast failure is wrapped in
        /// DataReaderException.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            if (!ReadData(dr))
                throw new Csla.RowNotFoundException();

            try
            {
                _id = dr.GetGuid("Id");
                _usuarioId = dr.GetGuid("UsuarioId");
                _grid = dr.GetString("Grid");
                _aparencia = (byte[])dr["Aparencia"];
                _nomeVisao = dr.GetString("NomeVisao");
                _ultimaVisaoSelecionada = dr.GetBoolean("UltimaVisaoSelecionada");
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

        #region Update and Delete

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

        /// <summary>
        /// _databaseConnection is recorded only after the procedure has succeeded. SqlExceptions go
        /// to CheckDataBaseRules, which rethrows in every case.
        /// </summary>
        private void ExecuteInsert(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_UsuariosAparencia_Add";
                AddInsertParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// Sends the same six values as AddUpdateParameters, including the Id that was generated in
        /// memory.
        /// </summary>
        private void AddInsertParameters(OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@UsuarioId", _usuarioId);
            cm.Parameters.AddWithValue("@Grid", _grid);
            cm.Parameters.AddWithValue("@Aparencia", _aparencia);
            cm.Parameters.AddWithValue("@NomeVisao", _nomeVisao);
            cm.Parameters.AddWithValue("@UltimaVisaoSelecionada", _ultimaVisaoSelecionada);
        }

        /// <summary>
        /// Opens the connection that was recorded at fetch or insert time. The update procedure
        /// runs only when the object is dirty, so saving an unchanged object opens a connection but
        /// writes nothing.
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
                if (this.IsDirty)
                    ExecuteUpdate(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_UsuariosAparencia_Update";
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
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@UsuarioId", _usuarioId);
            cm.Parameters.AddWithValue("@Grid", _grid);
            cm.Parameters.AddWithValue("@Aparencia", _aparencia);
            cm.Parameters.AddWithValue("@NomeVisao", _nomeVisao);
            cm.Parameters.AddWithValue("@UltimaVisaoSelecionada", _ultimaVisaoSelecionada);
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {
        }

        /// <summary>
        /// Deletes by the object's own Id through the same path as the static Delete.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new Criteria(_id));
        }

        private void DataPortal_Delete(Criteria criteria)
        {
            // Uses PrincipalConnections, not the connection string recorded on the object.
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

        private void ExecuteDelete(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_UsuariosAparencia_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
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

        #endregion

        #region Data Access

        /// <summary>
        /// Serializable so that it can be passed through the data portal to DataPortal_Fetch and
        /// DataPortal_Delete.
        /// </summary>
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

        #region [ Object Save and CheckDataBaseRules ]

        /// <summary>
        /// The data portal can return a different instance, so callers must keep the returned
        /// reference; TrySave does this by assigning it back through ref.
        /// </summary>
        public override UsuarioAparencia Save()
        {
            return base.Save();
        }

        /// <summary>
        /// Error 50000 is the number SQL Server gives to a RAISERROR with a message string, so it
        /// becomes DatabaseValidationException. Every other SqlException is rethrown.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            // Campeão de nível 50000 retorna mensagens de validação de campos que a aplicação deve tratar
            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);
            else
                throw ex;
        }

        #endregion

        #region [ DataPortal ]

        #region [ Get ]

        /// <summary>
        /// Tenta consultar um UsuarioAparencia 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="businessObject">UsuarioAparencia a ser consultado se a procedure retornar dados</param>
        /// <param name="verificarHasData">Se true valida a propriedade HasData da classe, que indica que a procedure retornou dados</param>
        /// <returns>Tipo Otimiza.Mensagem com o resultado da consulta</returns>
        public static Mensagem TryGet(Guid id, out UsuarioAparencia businessObject, bool verificarHasData)
        {
            // On success the default Mensagem is returned; on an exception businessObject stays
            // null and the handler fills result.
            Mensagem result = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref result);
                return result;
            }
            // A fetched object whose HasData is false yields a not-found message, while
            // businessObject is still left set.
            if (verificarHasData && !(businessObject.HasData))
            {
                result = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return result;
            }
            return result;
        }

        /// <summary>
        /// Tenta consultar um UsuarioAparencia, usando default verificarHasData igual true
        /// </summary>
        /// <param name="id"></param>
        /// <param name="businessObject">UsuarioAparencia a ser consultado se a procedure retornar dados</param>
        /// <returns>Tipo Otimiza.Mensagem com o resultado da consulta</returns>
        public static Mensagem TryGet(Guid id, out UsuarioAparencia businessObject)
        {
            // Defaults verificarHasData to true.
            return TryGet(id, out businessObject, true);
        }

        #endregion

        #region [ New ]

        /// <summary>
        /// On failure businessObject stays null and the returned Mensagem carries the error.
        /// </summary>
        public static Mensagem TryNew(out UsuarioAparencia businessObject)
        {
            businessObject = null;
            Mensagem result = new Mensagem();
            try
            {
                businessObject = New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref result);
            }
            return result;
        }

        #endregion

        #region [ Delete ]

        public static Mensagem TryDelete(Guid id)
        {
            Mensagem result = new Mensagem();
            try
            {
                Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref result);
            }
            return result;
        }
        /// <summary>
        /// Has the same lookup-then-delete-first behaviour as Delete(usuarioId, gridNome).
        /// </summary>
        public static Mensagem TryDelete(Guid usuarioId, string nomeGrid)
        {
            Mensagem result = new Mensagem();
            try
            {
                Delete(usuarioId, nomeGrid);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref result);
            }
            return result;
        }

        #endregion

        #region [ Save ]

        /// <summary>
        /// A null argument becomes an argument-null message built from the stack trace. An invalid
        /// object is not saved, and its broken rules are reported instead. Otherwise ApplyEdit
        /// commits pending edits before Save, and the saved instance replaces the caller's
        /// reference.
        /// </summary>
        public static Mensagem TrySave(ref UsuarioAparencia businessObject)
        {
            Mensagem result = new Mensagem();
            try
            {
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                result = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace.ToString()));
                return result;
            }
            try
            {
                if (!businessObject.IsValid)
                {
                    result = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return result;
                }
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref result);
            }
            return result;
        }

        #endregion


        #endregion [ DataPortal End ]


        #region ORTOGONAL VISAO

        /// <summary>
        /// Returns null for an unauthenticated user, for an unknown user, for a failed or empty
        /// lookup, and for stored bytes of length zero. Otherwise it returns a MemoryStream over
        /// the first matching row's bytes, positioned at the start.
        /// </summary>
        public static Stream CarregarStreamDaAparencia(string nomeGrid, string nomeVisao)
        {
            if (ApplicationContext.User.Identity.IsAuthenticated == false)
                return null;

            UsuarioInfo u = UsuarioInfo.Get(ApplicationContext.User.Identity.Name);

            if (u == null)
                return null;

            UsuarioAparenciaViewListInfo l;
            Mensagem result = UsuarioAparenciaViewListInfo.TryGetByUsuarioIdGridAndNomeUltimaVisao(u.Id, nomeGrid, nomeVisao, out l);

            if (!result.Sucesso)
                return null;

            if (l.Count == 0)
                return null;

            if (l[0].Aparencia.Length == 0)
                return null;

            MemoryStream str = new MemoryStream(l[0].Aparencia);

            str.Seek(0, SeekOrigin.Begin);
            return str;
        }

        /// <summary>
        /// An empty stream, an unauthenticated user or an unknown user all return the default
        /// Mensagem without saving anything. Reading Length here and the Seek below both need a
        /// seekable stream.
        /// </summary>
        public static Mensagem SalvarStreamDaAparencia(Stream str, string nomeGrid, string nomeVisao)
        {
            Mensagem result = new Mensagem();

            if (str.Length == 0)
                return result;

            if (ApplicationContext.User.Identity.IsAuthenticated == false)
                return result;

            UsuarioInfo u = UsuarioInfo.Get(ApplicationContext.User.Identity.Name);

            if (u == null)
                return result;
            UsuarioAparenciaViewListInfo l;
            result = UsuarioAparenciaViewListInfo.TryGetByUsuarioIdGridAndNomeUltimaVisao(u.Id, nomeGrid, nomeVisao, out l);

            UsuarioAparencia ap;

            // The first row matching the user, grid and view name is updated when the lookup
            // succeeds and finds one. Otherwise a new object is created, which also happens when
            // the lookup itself failed.
            if (result.Sucesso && l.Count > 0)
                result = TryGet(l[0].Id, out ap);
            else
                result = TryNew(out ap);

            if (!result.Sucesso)
                return result;

            // On an existing row these setters mark the object dirty only when a value differs,
            // but assigning Aparencia below always does.
            ap.UsuarioId = u.Id;
            ap.Grid = nomeGrid;
            ap.NomeVisao = nomeVisao;

            byte[] aparencia = new byte[str.Length];

            str.Seek(0, SeekOrigin.Begin);

            // Read may return fewer bytes than requested, so it is called in a loop. For a Length
            // of 10, reads of 6 and then 4 leave lidos at 10. If the stream ends early, the loop
            // stops and the unread tail of the array stays zero.
            int lidos = 0;
            while (lidos < aparencia.Length)
            {
                int n = str.Read(aparencia, lidos, aparencia.Length - lidos);
                if (n <= 0)
                    break;
                lidos += n;
            }

            ap.Aparencia = aparencia;

            result = TrySave(ref ap);

            return result;
        }

        #endregion
    }
}
