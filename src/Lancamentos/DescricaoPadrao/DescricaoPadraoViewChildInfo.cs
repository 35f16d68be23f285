using System;
using OtimizaCsla;
using Csla;
using Csla.Data;
using CoreLibrary;

namespace FinanceiroLibrary.Lancamentos.DescricaoPadrao
{
    /// <summary>
    /// Read-only row of a standard description whose identity is the description text itself, not a
    /// separate key column.
    /// </summary>
    [Serializable()]
    public class DescricaoPadraoViewChildInfo : ReadOnlyBase<DescricaoPadraoViewChildInfo>
    {

        private string _descricao = string.Empty;

        /// <summary>
        /// Marks Descricao as the key for data-binding designers, matching the identity returned by
        /// GetIdValue.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public string Descricao
        {
            get { return _descricao; }
        }

        private bool _descricaoPadrao = false;

        public bool DescricaoPadrao
        {
            get { return _descricaoPadrao; }
        }

        private bool _excluido = false;

        public bool Excluido
        {
            get { return _excluido; }
        }

        /// <summary>
        /// Returns the value of the business object identity.
        /// </summary>
        protected override object GetIdValue()
        {
            // Two rows with the same Descricao are treated as the same object by CSLA equality, so
            // duplicate descriptions compare equal.
            return _descricao;
        }

        /// <summary>
        /// Reads only the reader's current row; the caller advances the reader.
        /// </summary>
        internal static DescricaoPadraoViewChildInfo Get(SafeDataReader dr)
        {
            return new DescricaoPadraoViewChildInfo(dr);
        }


        /// <summary>
        /// Constructor called by the SelfLoad method to load the business object.
        /// </summary>
        /// <param name="dr">The datareader used to load the object.</param>
        private DescricaoPadraoViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        /// <summary>
        /// Populate the object with data from the database.
        /// </summary>
        /// <param name="dr">
        /// The datareader that contains the data used to populate the object.
        /// </param>
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        /// <summary>
        /// Populates the business object's managed properties with data
        /// from the database.
        /// </summary>
        /// <param name="dr">
        /// The datareader that contains the data used to populate the object
        /// </param>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                _descricao = dr.GetString("Descricao");
                _descricaoPadrao = dr.GetBoolean("DescricaoPadrao");
                _excluido = dr.GetBoolean("Excluido");
            }
            catch (Exception ex)
            {
                // A missing column or type mismatch surfaces as a single DataReaderException, and
                // the constructor then throws, so no half-filled object is returned.
                throw new DataReaderException(ex);
            }
        }

        /// <summary>
        /// Populates the child objects from the data
        /// provided by the datareader.
        /// </summary>
        /// <param name="dr">
        /// The datareader that contains the data used to populate the child objects.
        /// </param>
        private void FetchChildren(SafeDataReader dr)
        {
        }

    }
}
