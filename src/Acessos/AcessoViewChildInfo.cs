/*
 * Holds one read-only access record built from a single data reader row. Get calls the private
 * constructor, which runs Fetch, and FetchObject copies six columns into the fields, wrapping any
 * read error in a DataReaderException. GetIdValue hands the Id to the base class as the object's
 * identity.
 */
using System;
using System.ComponentModel;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.Acessos
{
    [Serializable]
    public class AcessoViewChildInfo : ReadOnlyBase<AcessoViewChildInfo>
    {
        #region variáveis membro
        private Guid _id = Guid.Empty;
        private string _local = string.Empty;
        private string _endereco = string.Empty;
        private string _nome = string.Empty;
        private byte _prioridade = 0;
        private byte _situacao = 0;
        #endregion

        #region propriedades de objeto de negócio
        /// <summary>
        /// Retorna o valor 
        /// </summary>
        /// <value>Id</value>
        [DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }
        /// <summary>
        /// Retorna o valor 
        /// </summary>
        /// <value>Local</value>
        public string Local
        {
            get { return _local; }
        }
        /// <summary>
        /// Retorna o valor 
        /// </summary>
        /// <value>Endereco</value>
        public string Endereco
        {
            get { return _endereco; }
        }
        /// <summary>
        /// Retorna o valor 
        /// </summary>
        /// <value>Nome</value>
        public string Nome
        {
            get { return _nome; }
        }
        /// <summary>
        /// Retorna o valor 
        /// </summary>
        /// <value>Prioridade</value>
        public byte Prioridade
        {
            get { return _prioridade; }
        }
        /// <summary>
        /// Retorna o valor 
        /// </summary>
        /// <value>Situacao</value>
        public byte Situacao
        {
            get { return _situacao; }
        }
        #endregion

        #region métodos

        /// <summary>
        /// Supplies _id as the identity the base class uses for this object, so the Id column is
        /// what distinguishes one record from another.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }
        #endregion

        #region factory methods
        /// <summary>
        /// Internal factory for loaders in this assembly; the reader must already be positioned on
        /// a row, because nothing here calls Read.
        /// </summary>
        internal static AcessoViewChildInfo Get(SafeDataReader dr)
        {
            return new AcessoViewChildInfo(dr);
        }

        private AcessoViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // Each column name must exist in the result set with a compatible type; one
                // missing or mismatched column aborts the whole record.
                _id = dr.GetGuid("Id");
                _local = dr.GetString("Local");
                _endereco = dr.GetString("Endereco");
                _nome = dr.GetString("Nome");
                _prioridade = dr.GetByte("Prioridade");
                _situacao = dr.GetByte("Situacao");
            }
            catch (Exception ex)
            {
                // Any failure while reading is rethrown as a DataReaderException built from the
                // original exception, so callers deal with one exception type.
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {}
        #endregion
    }
}
