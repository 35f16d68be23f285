/*
 * Holds a read-only snapshot of one profile row, with the same five columns Perfil loads, built by
 * code in the same assembly from a SafeDataReader. Get never advances the reader, so the caller
 * must already have called Read and positioned it on the row. The constructor then copies each
 * column into the fields, and a failed read surfaces as DataReaderException.
 */
using System;
using System.Data;
using Csla;
using Csla.Core;
using Csla.Data;
using System.Data.SqlClient;
using OtimizaCoreSF;
using System.ComponentModel;
using Otimiza;
using OtimizaCsla;
using CoreLibrary;
using PrincipalLibrary;

namespace FinanceiroLibrary.Security.Perfis
{
    [Serializable()]
    public class PerfilViewChildInfo : ReadOnlyBase<PerfilViewChildInfo>
    {
        /// <summary>
        /// These defaults never survive construction, because FetchObject sets all five fields or
        /// throws.
        /// </summary>
        private Guid _id = Guid.Empty;
        private string _nome = string.Empty;
        private string _observacao = string.Empty;
        private bool _ativo = false;
        private bool _administrador = false;

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }
        public string Nome
        {
            get { return _nome; }
        }
        public string Observacao
        {
            get { return _observacao; }
        }
        public bool Ativo
        {
            get { return _ativo; }
        }
        public bool Administrador
        {
            get { return _administrador; }
        }

        #region Organizar

        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        internal static PerfilViewChildInfo Get(SafeDataReader dr)
        {
            return new PerfilViewChildInfo(dr);
        }

        #region Construtor
        private PerfilViewChildInfo(SafeDataReader dr)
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
                _id = dr.GetGuid("Id");
                _nome = dr.GetString("Nome");
                _observacao = dr.GetString("Observacao");
                _ativo = dr.GetBoolean("Ativo");
                 _administrador = dr.GetBoolean("Administrador");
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
