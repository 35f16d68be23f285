/*
 * Holds a read-only copy of one stored layout row. It is built from a SafeDataReader already
 * positioned on that row, through the internal Get, by code in the same assembly. It carries the
 * same six columns that UsuarioAparencia loads but has no setters and no persistence.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using CoreLibrary;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.Usuarios.UsuariosAparencia
{
    [Serializable]
    public class UsuarioAparenciaViewChildInfo : ReadOnlyBase<UsuarioAparenciaViewChildInfo>
    {

        #region Propriedades de negócio
        private Guid _id = Guid.Empty;

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }
		private Guid _usuarioId = Guid.Empty;

		public Guid UsuarioId
		{
			get { return _usuarioId; }
		}
			private String _grid = string.Empty;

		public String Grid
		{
			get { return _grid; }
		}
        private byte[] _aparencia;
        public byte[] Aparencia
        {
            get
            {
                return _aparencia;
            }
        }
        private String _nomeVisao = string.Empty;
        public String NomeVisao
        {
            get { return _nomeVisao; }
        }

         private bool _ultimaVisaoSelecionada;

         public bool UltimaVisaoSelecionada
         {
             get { return _ultimaVisaoSelecionada; }
         }
		
		
		#endregion

		/// <summary>
		/// CSLA uses the row's Id as this object's identity.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}


        #region Factory Methods

        /// <summary>
        /// Does not advance the reader; the caller must already have moved it onto a row.
        /// </summary>
        internal static UsuarioAparenciaViewChildInfo Get(SafeDataReader dr)
        {
            return new UsuarioAparenciaViewChildInfo(dr);
        }

        #endregion

        #region Construtores

        private UsuarioAparenciaViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #endregion

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        /// <summary>
        /// Unlike UsuarioAparencia.FetchObject, there is no row check here. Any missing column or
        /// failed cast is wrapped in DataReaderException.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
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
    }
}
