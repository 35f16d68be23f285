/*
 * One read-only row of a user preference view, holding only UsuarioId, which is also its Csla
 * identity. Get builds the row while the reader sits on it, and the constructor delegates to
 * Fetch.
 */
using System;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.Usuarios.UsuariosPreferencia
{
    [Serializable]
    public class UsuarioPreferenciaViewChildInfo : ReadOnlyBase<UsuarioPreferenciaViewChildInfo>
    {
        #region Propriedades de negócio

        private Guid _usuarioId = Guid.Empty;

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid UsuarioId
        {
            get { return _usuarioId; }
        }

        #endregion

        /// <summary>
        /// Csla compares these objects by this value, so two rows with the same UsuarioId are
        /// equal.
        /// </summary>
        protected override object GetIdValue()
        {
            return _usuarioId;
        }

        #region Factory Methods

        internal static UsuarioPreferenciaViewChildInfo Get(SafeDataReader dr)
        {
            return new UsuarioPreferenciaViewChildInfo(dr);
        }

        #endregion

        #region Construtores

        private UsuarioPreferenciaViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #endregion

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            try
            {
                _usuarioId = dr.GetGuid("UsuarioId");
            }
            catch (Exception ex)
            {
                // Any failure reading the column, such as a missing UsuarioId, is rethrown as
                // DataReaderException.
                throw new DataReaderException(ex);
            }
        }

        #endregion
    }
}
