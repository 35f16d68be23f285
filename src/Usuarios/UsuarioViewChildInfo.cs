/*
 * Holds one user row for display, including the profile name, read from a data reader the caller
 * has already positioned. The internal Get is the way to create it: the private constructor passes
 * the reader to Fetch. Fetch copies the current row's columns into read-only fields without
 * calling Read, so the caller controls how the reader advances. Any reading error is rethrown as a
 * Csla.DataReaderException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using CoreLibrary;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.Usuarios
{
	/// <summary>
	/// Business object display class for:
    /// Tabela    : financeiro.Usuarios
    /// Descrição : Informações dos usuários que podem utilizar o sistema
	/// </summary>
	[Serializable]
    public class UsuarioViewChildInfo : ReadOnlyBase<UsuarioViewChildInfo>
	{
		#region Campos

        private Guid            _id = Guid.Empty;
        private Guid            _grupoGerencialId = Guid.Empty;
	    private Guid            _perfil = Guid.Empty;
	    private String          _nomePerfil = String.Empty;
		private String          _nome = String.Empty;
		private String          _nomeCompleto = String.Empty;
		private String          _email = String.Empty;
		private String          _descricao = String.Empty;
		/// <summary>
		/// Starts as today's date and is replaced through GetSmartDate, which keeps this field's
		/// EmptyIsMin setting when the column is null.
		/// </summary>
		private SmartDate       _dataCriacao = new SmartDate(DateTime.Today);
		private SmartDate       _ultimaVisita = new SmartDate(DateTime.Today);
        private bool            _ativo = false;
        private int             _contadorLogin = 0;

		#endregion

		#region Propriedades

		/// <summary>
		/// Declares Id as the primary key but, with the second argument false, not as an identity
		/// column.
		/// </summary>
		[System.ComponentModel.DataObjectField(true, false)]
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

        public String NomePerfil
        {
            get { return _nomePerfil; }
        }

        public String NomeCompleto
        {
            get { return _nomeCompleto; }
        }

        public String Email
        {
            get { return _email; }
        }

        public String Descricao
        {
            get { return _descricao; }
        }

		public DateTime DataCriacao
		{
            get { return _dataCriacao.Date; }
		}

        public String DataCriacaoString
        {
            // Returns the SmartDate's Text, which is empty when the date is empty.
            get { return _dataCriacao.Text; }
        }

        public DateTime UltimaVisita
		{
            get { return _ultimaVisita.Date; }
		}

        public String UltimaVisitaString
        {
            // Uses the fixed pattern dd/MM/yy HH:mm, unlike DataCriacaoString, which relies on the
            // SmartDate's own Text.
            get { return _ultimaVisita.ToString("dd/MM/yy HH:mm"); }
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

		protected override System.Object GetIdValue()
		{
			return _id;
		}

		#endregion

		#region Criação
		
		/// <summary>
		/// Internal, so only code in this assembly can build instances, passing a reader already
		/// positioned on the wanted row.
		/// </summary>
		internal static UsuarioViewChildInfo Get(SafeDataReader dr)
		{
			return new UsuarioViewChildInfo(dr);
		}
		
		private UsuarioViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}

		#endregion
		
		#region Persistência

		private void Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}
		
		private void FetchObject(SafeDataReader dr)
		{
			try
			{
                // Column names, NomePerfil included, must exist in the caller's result set. A
                // missing column or a type mismatch surfaces as a DataReaderException.
                _id                         = dr.GetGuid("Id");
                _grupoGerencialId           = dr.GetGuid("GrupoGerencialId");
				_perfil                     = dr.GetGuid("Perfil");
                _nome                       = dr.GetString("Nome");
                _nomePerfil                 = dr.GetString("NomePerfil");
				_nomeCompleto               = dr.GetString("NomeCompleto");
                _email                      = dr.GetString("Email");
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
	}
}
