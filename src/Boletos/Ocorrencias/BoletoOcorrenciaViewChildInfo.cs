/*
 * Holds one read-only row of the boleto occurrence view: its Id, occurrence code and return-file
 * name. The list class calls Get with a reader positioned on a row, and the private constructor
 * copies the three columns once; nothing changes them afterwards.
 */
using System;
using System.ComponentModel;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.Boletos.Ocorrencias
{
    [Serializable]
    public class BoletoOcorrenciaViewChildInfo : ReadOnlyBase<BoletoOcorrenciaViewChildInfo>
    {
        #region variáveis membro
        private Guid _id = Guid.Empty;
        private string _ocorrenciaCodigo = string.Empty;
        private string _arquivoRetornoNome = string.Empty;
        #endregion

        #region propriedades de objeto de negócio
        /// <summary>
        /// Marks Id as the key column for data-binding tools.
        /// </summary>
        [DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        public string OcorrenciaCodigo
        {
            get { return _ocorrenciaCodigo; }
        }

        public string ArquivoRetornoNome
        {
            get { return _arquivoRetornoNome; }
        }
        #endregion

        #region métodos
        /// <summary>
        /// Supplies the Id as the identity value that CSLA asks of the object.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }
        #endregion

        #region factory methods
        internal static BoletoOcorrenciaViewChildInfo Get(SafeDataReader dr)
        {
            return new BoletoOcorrenciaViewChildInfo(dr);
        }

        private BoletoOcorrenciaViewChildInfo(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Any reader failure, such as a missing column, is rethrown as a DataReaderException
            // that wraps the original.
            try
            {
                _id = dr.GetGuid("Id");
                _ocorrenciaCodigo = dr.GetString("OcorrenciaCodigo");
                _arquivoRetornoNome = dr.GetString("ArquivoRetornoNome");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }
        #endregion
    }
}
