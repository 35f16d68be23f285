/*
 * Loads one user's stored record as a read-only object, looked up either by id or by login name.
 * Get and TryGet build a Criteria carrying one of the two keys, and the data portal calls
 * DataPortal_Fetch. DataPortal_Fetch opens a connection and hands it to ExecuteFetch. ExecuteFetch
 * chooses the stored procedure by whether Login is empty, and FetchObject copies the row into the
 * fields. When base.ReadData reports false, the fields keep their initial values: empty ids and
 * strings, today's dates, false and zero.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;

namespace FinanceiroLibrary.Usuarios
{
	/// <summary>
	/// Business object display class for:
    /// Tabela    : Financeiro.Usuarios
    /// Descrição : Informações dos usuários que podem utilizar o sistema
	/// </summary>
	[Serializable]
    public class UsuarioInfo : ReadOnlyBase<UsuarioInfo>
	{
		#region Campos

        private Guid            _id = Guid.Empty;
        private Guid            _grupoGerencialId = Guid.Empty;
	    private Guid            _perfil = Guid.Empty;
		private String          _nome = String.Empty;
        private String          _nomeCompleto = String.Empty;
        private String          _email = String.Empty;
		private String          _senha = String.Empty;
		private String          _descricao = String.Empty;
		/// <summary>
		/// Starts as today's date. FetchObject replaces it through GetSmartDate, passing this
		/// field's EmptyIsMin setting for a database null.
		/// </summary>
		private SmartDate       _dataCriacao = new SmartDate(DateTime.Today);
		private SmartDate       _ultimaVisita = new SmartDate(DateTime.Today);
        private bool            _ativo = false;
        private int             _contadorLogin = 0;

		#endregion

		#region Propriedades

		/// <summary>
		/// Marks Id as the primary key and as an identity column for data-bound designers.
		/// </summary>
		[System.ComponentModel.DataObjectField(true, true)]
		public Guid Id
		{
            get { return _id; }
		}

        public Guid GrupoGerencialId
        {
            get { return _grupoGerencialId; }
        }

        public Guid Perfil
        {
            get { return _perfil; }
        }

        public String Nome
        {
            get { return _nome; }
        }

        public String NomeCompleto
        {
            get { return _nomeCompleto; }
        }

        public String Email
        {
            get { return _email; }
        }

        public String Senha
        {
            get { return _senha; }
        }

        public String Descricao
        {
            get { return _descricao; }
        }

		public DateTime DataCriacao
		{
            // DataCriacao exposes the SmartDate's Date, while DataCriacaoString exposes its Text,
            // which is empty for an empty date.
            get { return _dataCriacao.Date; }
		}

        public String DataCriacaoString
        {
            get { return _dataCriacao.Text; }
        }

        public DateTime UltimaVisita
		{
            get { return _ultimaVisita.Date; }
		}

        public String UltimaVisitaString
        {
            get { return _ultimaVisita.Text; }
        }

        public Boolean Ativo
        {
            get { return _ativo; }
        }

        public int ContadorLogin
        {
            get { return _contadorLogin; }
        }

		#endregion

		#region Validação

		protected override Object GetIdValue()
		{
			return _id;
		}

		#endregion

		#region Criação

		private UsuarioInfo()
		{
            // Impede que uma nova instância do objeto seja criada de forma implícita.
		}

        [Serializable()]
        private class Criteria
        {
            /// <summary>
            /// Only one key is used. The Guid constructor leaves Login empty, and ExecuteFetch
            /// reads an empty Login as a lookup by id.
            /// </summary>
            public Guid Id;
            public String Login = String.Empty;
            public Criteria(Guid id)
            {
                Id = id;
            }

            public Criteria(String Login)
            {
                this.Login = Login;
            
            }
        }

        public static UsuarioInfo Get(Guid id)
        {
            return DataPortal.Fetch<UsuarioInfo>(new Criteria(id));
        }

        /// <summary>
        /// An empty name leaves Login empty, so this overload then follows the id route with
        /// Guid.Empty.
        /// </summary>
        public static UsuarioInfo Get(String Nome)
        {
            return DataPortal.Fetch<UsuarioInfo>(new Criteria(Nome));
        }
		
		#endregion
		
		#region Persistência
		
		private void DataPortal_Fetch(Criteria criteria)
		{
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
			{
				// Connection failures are wrapped in a DatabaseConnectionException that carries
				// the SqlConnection.
				try { cn.Open(); }
				catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }
                ExecuteFetch(cn, criteria);
			}
		}

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                // An empty Login selects Financeiro_Usuarios_Get with @Id; any other value selects
                // Financeiro_Usuarios_GetByLogin with @Nome.
                if (criteria.Login == String.Empty)
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "Financeiro_Usuarios_Get";
                    cm.Parameters.AddWithValue("@Id", criteria.Id);
                }
                else
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "Financeiro_Usuarios_GetByLogin";
                    cm.Parameters.AddWithValue("@Nome", criteria.Login);
                }

                // SafeDataReader turns database nulls into default values such as empty strings,
                // so the fields below do not receive null from a null column.
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }

		private void FetchObject(SafeDataReader dr)
		{
            // When base.ReadData returns false, nothing is copied and the object keeps its initial
            // field values.
            if (!base.ReadData(dr)) return;

			try
			{
                // Column names must match the procedures' result sets. A missing column or a wrong
                // type is rethrown as a Csla.DataReaderException.
                _id                         = dr.GetGuid("Id");
                _grupoGerencialId           = dr.GetGuid("GrupoGerencialId");
				_perfil                     = dr.GetGuid("Perfil");
                _nome                       = dr.GetString("Nome");
				_nomeCompleto               = dr.GetString("NomeCompleto");
                _email                      = dr.GetString("Email");
				_senha                      = dr.GetString("Senha");
				_descricao                  = dr.GetString("Descricao");
                _dataCriacao                = dr.GetSmartDate("DataCriacao", _dataCriacao.EmptyIsMin);
                _ultimaVisita               = dr.GetSmartDate("UltimaVisita", _ultimaVisita.EmptyIsMin);
                _ativo                      = dr.GetBoolean("Ativo");
                _contadorLogin              = dr.GetInt32("ContadorLogin");
			}
			catch (Exception ex)
			{
				throw new Csla.DataReaderException(ex);
			}
		}

        private void FetchChildren(SafeDataReader dr) 
        {
			
        }
		
		#endregion

		#region Métodos
		
		/// <summary>
		/// Fetch errors are converted into the returned Mensagem by CatchGetBlock, and
		/// businessObject stays null whenever an exception was caught.
		/// </summary>
		public static Mensagem TryGet(Guid id, out UsuarioInfo businessObject)
		{
			Mensagem message = new Mensagem();
			businessObject = null;

			try
			{
				businessObject = UsuarioInfo.Get(id);
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
			}

			return message;
		}

        /// <summary>
        /// Same as the id overload, but looks the user up by login name through Get(String).
        /// </summary>
        public static Mensagem TryGet(String initialValue, out UsuarioInfo businessObject)
        {
            Mensagem message = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = UsuarioInfo.Get(initialValue);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }
		
		#endregion
	}
}
