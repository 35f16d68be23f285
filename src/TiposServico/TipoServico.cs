/*
 * A tipo de serviço business object whose Procedures and View attributes name the Servicos_Tipos
 * stored procedures and view; GetConnector points it at CoreDatabase.Principal. Each property
 * stores a private field through SetValue, and the attributes declare length and required rules.
 * Id is the primary key and also the Csla identity returned by GetIdValue.
 */
using System;
using System.ComponentModel;
using CoreLibrary;
using CoreLibrary.Business;
using CoreLibrary.Connector;
using OtimizaCsla;

namespace FinanceiroLibrary.TiposServico
{
    [Serializable]
    [Procedures(Add = "Servicos_Tipos_Add", Get = "Servicos_Tipos_Get", Update = "Servicos_Tipos_Update", Delete = "Servicos_Tipos_Delete"), View("Servicos_Tipos_View")]
    public class TipoServico : PrincipalLibrary.Historicos.HistoricoOtmBusinessBase<TipoServico>
    {
        #region Attributes

        /// <summary>
        /// A new object gets a fresh Guid at construction; the protected setter means only this
        /// class and its subclasses can replace it.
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
        /// <summary>
        /// Nome is required and limited to 100 characters, while IdentificacaoRapida and Vinculo
        /// carry only a 50-character limit.
        /// </summary>
        [StringMaxLength(100), ValueRequired]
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

        private string _identificacaoRapida = string.Empty;
        [StringMaxLength(50)]
        public string IdentificacaoRapida
        {
            get
            {
                return _identificacaoRapida;
            }
            set
            {
                SetValue(value, ref _identificacaoRapida, true, "IdentificacaoRapida");
            }
        }

        private string _vinculo = string.Empty;
        [StringMaxLength(50)]
        public string Vinculo
        {
            get
            {
                return _vinculo;
            }
            set
            {
                SetValue(value, ref _vinculo, true, "Vinculo");
            }
        }

        private bool _desconto;
        public bool Desconto
        {
            get
            {
                return _desconto;
            }
            set
            {
                SetValue(value, ref _desconto, "Desconto");
            }
        }

        private decimal _valorUnitario;
        /// <summary>
        /// No attribute limits this value, so zero or negative amounts pass this class unchanged.
        /// </summary>
        public decimal ValorUnitario
        {
            get
            {
                return _valorUnitario;
            }
            set
            {
                SetValue(value, ref _valorUnitario, "ValorUnitario");
            }
        }

        private Guid _unidadeId = Guid.Empty;
        /// <summary>
        /// UnidadeId and CentroCustoId are marked required although they start as Guid.Empty.
        /// </summary>
        [ValueRequired]
        public Guid UnidadeId
        {
            get
            {
                return _unidadeId;
            }
            set
            {
                SetValue(value, ref _unidadeId, "UnidadeId");
            }
        }

        private Guid _centroCustoId = Guid.Empty;
        [ValueRequired]
        public Guid CentroCustoId
        {
            get
            {
                return _centroCustoId;
            }
            set
            {
                SetValue(value, ref _centroCustoId, "CentroCustoId");
            }
        }
        #endregion

        #region Construtores
        /// <summary>
        /// Protected, so code outside the class hierarchy cannot create instances with new.
        /// </summary>
        protected TipoServico() { }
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
            // Csla compares instances by this value, so two objects with the same Id are equal.
            return _id;
        }
        #endregion
    }
}
