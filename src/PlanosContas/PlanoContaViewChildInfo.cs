/*
 * One read-only row of the plano de contas view, holding only its Id; PlanoContaViewListInfo
 * creates it through Get while the reader sits on that row.
 */
using System;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.PlanosContas
{
    [global::System.Serializable]
    public class PlanoContaViewChildInfo : ReadOnlyBase<PlanoContaViewChildInfo>
    {
        #region Properties

        [global::System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        #endregion

        /// <summary>
        /// Csla compares these objects by this value, so two rows with the same Id are equal.
        /// </summary>
        protected override object GetIdValue() { return _id; }

        #region Factory Methods

        internal static PlanoContaViewChildInfo Get(SafeDataReader dr)
        {
            return new PlanoContaViewChildInfo(dr);
        }

        #endregion

        #region Fetch

        private Guid _id = Guid.Empty;

        private PlanoContaViewChildInfo(SafeDataReader dr)
        {
            try
            {
                _id = dr.GetGuid("Id");
            }
            catch (Exception ex)
            {
                // Any read failure, such as a missing Id column, is rethrown as
                // DataReaderException.
                throw new DataReaderException(ex);
            }
        }

        #endregion
    }
}
