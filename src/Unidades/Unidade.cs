/*
 * A unidade business object on the CoreDatabase.Principal connector, with an Id and a required
 * Nome of up to 50 characters. Its Procedures attribute names only the Servicos_Unidades_Get
 * procedure, with no Add, Update or Delete.
 */
using System;
using System.ComponentModel;
using CoreLibrary;
using CoreLibrary.Business;
using CoreLibrary.Connector;
using OtimizaCsla;

namespace FinanceiroLibrary.Unidades
{
    /// <summary>
    /// Unidade de serviço (ex.: SRV, M2), de que o tipo de serviço é medido.
    /// </summary>
    [Serializable]
    [Procedures(Get = "Servicos_Unidades_Get")]
    public class Unidade : PrincipalLibrary.Historicos.HistoricoOtmBusinessBase<Unidade>
    {
        #region Attributes

        /// <summary>
        /// Id starts as a new Guid, and its protected setter keeps code outside the class hierarchy
        /// from changing it.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        [DataObjectField(true, false), PrimaryKey, NotNotifyPropertyChange]
        public Guid Id
        {
            get
            {
                return _id;
            }
            protected set
            {
                SetValue(value, ref _id, "Id");
            }
        }

        private string _nome = string.Empty;
        [StringMaxLength(50), ValueRequired]
        public string Nome
        {
            get
            {
                return _nome;
            }
            set
            {
                SetValue(value, ref _nome, true, "Nome");
            }
        }
        #endregion

        #region Construtores
        /// <summary>
        /// Protected, so outside code cannot create instances with new.
        /// </summary>
        protected Unidade() { }
        #endregion

        #region GetConnector
        public override OtmSqlConnector GetConnector()
        {
            return CoreDatabase.Principal;
        }
        #endregion

        #region GetIdValue
        protected override object GetIdValue()
        {
            return _id;
        }
        #endregion
    }
}
