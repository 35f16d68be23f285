/*
 * Read-only CSLA snapshot of one reconciliation-parameter row, with the same six columns as the
 * editable ParametrosConciliacao exposed only through getters. Instances are built only inside the
 * assembly, through Get, which reads the reader's current row via the private constructor. No
 * rules are checked and nothing is written back.
 */
using System;
using System.ComponentModel;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.ParametrosConciliacao
{
    [Serializable]
    public class ParametrosConciliacaoViewChildInfo : ReadOnlyBase<ParametrosConciliacaoViewChildInfo>
    {
        #region Attributes
        /// <summary>
        /// Fields start as Guid.Empty and 0, unlike the editable class's defaults, and FetchObject
        /// overwrites all of them.
        /// </summary>
        private Guid _id = Guid.Empty;
        private Guid _grupoGerencialId = Guid.Empty;
        private int _diasAnterioresContaCapital;
        private int _diasPosterioresContaCapital;
        private int _diasAnterioresOutrasContas;
        private int _diasPosterioresOutrasContas;

        #endregion

        #region Properties

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        public Guid GrupoGerencialId
        {
            get
            {
                return _grupoGerencialId;
            }
        }

        public int DiasAnterioresContaCapital
        {
            get
            {
                return _diasAnterioresContaCapital;
            }
        }

        public int DiasPosterioresContaCapital
        {
            get
            {
                return _diasPosterioresContaCapital;
            }
        }

        public int DiasAnterioresOutrasContas
        {
            get
            {
                return _diasAnterioresOutrasContas;
            }
        }

        public int DiasPosterioresOutrasContas
        {
            get
            {
                return _diasPosterioresOutrasContas;
            }
        }

        #endregion

        #region Accessible Methods
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// The reader must already be positioned on a row; neither this method nor Fetch advances
        /// it.
        /// </summary>
        internal static ParametrosConciliacaoViewChildInfo Get(SafeDataReader dr)
        {
            return new ParametrosConciliacaoViewChildInfo(dr);
        }

        private ParametrosConciliacaoViewChildInfo(SafeDataReader dr)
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
        /// Any exception while reading a column becomes DataReaderException; unlike the editable
        /// class, there are no validation rules to check afterwards.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                _id = dr.GetGuid("Id");
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                _diasAnterioresContaCapital = dr.GetInt32("DiasAnterioresContaCapital");
                _diasPosterioresContaCapital = dr.GetInt32("DiasPosterioresContaCapital");
                _diasAnterioresOutrasContas = dr.GetInt32("DiasAnterioresOutrasContas");
                _diasPosterioresOutrasContas = dr.GetInt32("DiasPosterioresOutrasContas");
            }
            catch (Exception e)
            {
                throw new DataReaderException(e);
            }
        }
        private void FetchChildren(SafeDataReader dr)
        {

        }
        #endregion
    }
}
