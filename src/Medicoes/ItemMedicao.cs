/*
 * Represents one line of a measurement: a service with a quantity, a discount quantity, a unit
 * price and a unit commission, stored through the procedures and view named in its attributes.
 * TrySelectByMedicaoId loads the lines of one parent measurement by filtering on MedicaoId.
 * RecalcularValores derives the total quantity, the value total and the commission total from the
 * editable inputs, so callers must run it again after changing any of them. Save stamps the
 * current user before handing off to the base class, and CheckDataBaseRules turns database errors
 * into either validation errors or a rethrow.
 */
using System;
using CoreLibrary;
using CoreLibrary.Business;
using CoreLibrary.Connector;
using System.ComponentModel;
using System.Collections.Generic;
using CoreLibrary.Connector.Core;
using OtimizaCoreSF;
using Otimiza;
using Csla;
using OtimizaCsla;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.PlanosContas;
using FinanceiroLibrary.ItensServicosVinculados;

namespace FinanceiroLibrary.Medicoes
{
    /// <summary>
    /// The Procedures and View attributes name the stored procedure used for each add, get, update
    /// and delete operation, and the view tied to this type.
    /// </summary>
    [Serializable]
    [Procedures(Add = "Servicos_ItensMedicao_Add", Get = "Servicos_ItensMedicao_Get", Update = "Servicos_ItensMedicao_Update", Delete = "Servicos_ItensMedicao_Delete"), View("Servicos_ItensMedicao_View")]
    public class ItemMedicao : PrincipalLibrary.Historicos.HistoricoOtmBusinessBase<ItemMedicao>
    {
        #region Attributes

        #pragma warning disable 0414
        /// <summary>
        /// A new key is generated whenever an instance is built; the setter is protected, so only
        /// code inside the class hierarchy can replace it.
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
        #pragma warning restore 0414

        /// <summary>
        /// Links the line to its parent measurement; TrySelectByMedicaoId filters on this value and
        /// GetIdValue returns it.
        /// </summary>
        private Guid _medicaoId = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid MedicaoId
        {
            get
            {
                return _medicaoId;
            }
            set
            {
                SetValue(value, ref _medicaoId, "MedicaoId");
            }
        }

        private string _descricao = string.Empty;
        [StringMaxLength(255)]
        public string Descricao
        {
            get
            {
                return _descricao;
            }
            set
            {
                SetValue(value, ref _descricao, true, "Descricao");
            }
        }

        /// <summary>
        /// Quantidade and QuantidadeDesconto are the inputs that RecalcularValores and
        /// UnidadesCobradas subtract from each other.
        /// </summary>
        private int _quantidade;
        public int Quantidade
        {
            get
            {
                return _quantidade;
            }
            set
            {
                SetValue(value, ref _quantidade, "Quantidade");
            }
        }

        private int _quantidadeDesconto;
        public int QuantidadeDesconto
        {
            get
            {
                return _quantidadeDesconto;
            }
            set
            {
                SetValue(value, ref _quantidadeDesconto, "QuantidadeDesconto");
            }
        }

        /// <summary>
        /// Derived value: RecalcularValores overwrites it with Quantidade minus QuantidadeDesconto,
        /// so a value set directly lasts only until the next recalculation.
        /// </summary>
        private int _quantidadeTotal;
        [NotNotifyPropertyChange]
        public int QuantidadeTotal
        {
            get
            {
                return _quantidadeTotal;
            }
            set
            {
                SetValue(value, ref _quantidadeTotal, "QuantidadeTotal");
            }
        }

        private decimal _valorUnitario;
        [NotNotifyPropertyChange]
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

        /// <summary>
        /// Holds ValorUnitario times QuantidadeTotal only after RecalcularValores runs; changing
        /// the inputs does not update it by itself.
        /// </summary>
        private decimal _valorTotal;
        public decimal ValorTotal
        {
            get
            {
                return _valorTotal;
            }
            set
            {
                SetValue(value, ref _valorTotal, "ValorTotal");
            }
        }

        private decimal _comissaoValorUnitario;
        [NotNotifyPropertyChange]
        public decimal ComissaoValorUnitario
        {
            get
            {
                return _comissaoValorUnitario;
            }
            set
            {
                SetValue(value, ref _comissaoValorUnitario, "ComissaoValorUnitario");
            }
        }

        /// <summary>
        /// Like ValorTotal, this is filled by RecalcularValores from ComissaoValorUnitario and
        /// QuantidadeTotal.
        /// </summary>
        private decimal _comissaoValorTotal;
        public decimal ComissaoValorTotal
        {
            get
            {
                return _comissaoValorTotal;
            }
            set
            {
                SetValue(value, ref _comissaoValorTotal, "ComissaoValorTotal");
            }
        }

        /// <summary>
        /// Defaults to the moment the object is built; the DateTime property and its string twin
        /// below share this one SmartDate field, so setting either one changes both.
        /// </summary>
        private SmartDate _incluidoDataHora = new SmartDate(DateTime.Now);
        [GetOnly, NotNotifyPropertyChange]
        public DateTime IncluidoDataHora
        {
            get
            {
                return _incluidoDataHora.Date;
            }
            set
            {
                SetValue(value, ref _incluidoDataHora, "IncluidoDataHora");
            }
        }
        [NotNotifyPropertyChange, Ignore]
        public string IncluidoDataHoraString
        {
            get
            {
                return _incluidoDataHora.Text;
            }
            set
            {
                SetValue(value, ref _incluidoDataHora, "IncluidoDataHoraString");
            }
        }

        private SmartDate _ultimaAlteracaoDataHora = new SmartDate(DateTime.Now);
        [GetOnly, NotNotifyPropertyChange]
        public DateTime UltimaAlteracaoDataHora
        {
            get
            {
                return _ultimaAlteracaoDataHora.Date;
            }
            set
            {
                SetValue(value, ref _ultimaAlteracaoDataHora, "UltimaAlteracaoDataHora");
            }
        }
        [NotNotifyPropertyChange, Ignore]
        public string UltimaAlteracaoDataHoraString
        {
            get
            {
                return _ultimaAlteracaoDataHora.Text;
            }
            set
            {
                SetValue(value, ref _ultimaAlteracaoDataHora, "UltimaAlteracaoDataHoraString");
            }
        }
        /// <summary>
        /// Save overwrites this with the current user's name, so any value assigned before saving
        /// is replaced.
        /// </summary>
        private string _ultimaAlteracaoUsuario = string.Empty;
        [StringMaxLength(50), NotNotifyPropertyChange]
        public string UltimaAlteracaoUsuario
        {
            get
            {
                return _ultimaAlteracaoUsuario;
            }
            set
            {
                SetValue(value, ref _ultimaAlteracaoUsuario, true, "UltimaAlteracaoUsuario");
            }
        }

        private Guid _itemServicoVinculadoId = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid ItemServicoVinculadoId
        {
            get
            {
                return _itemServicoVinculadoId;
            }
            set
            {
                SetValue(value, ref _itemServicoVinculadoId, "ItemServicoVinculadoId");
            }
        }
        private string _servicoNome = string.Empty;
        public string ServicoNome
        {
            get
            {
                return _servicoNome;
            }
            set
            {
                SetValue(value, ref _servicoNome, true, "ServicoNome");
            }
        }

        private string _servicoIdentificacaoRapida = string.Empty;
        public string ServicoIdentificacaoRapida
        {
            get
            {
                return _servicoIdentificacaoRapida;
            }
            set
            {
                SetValue(value, ref _servicoIdentificacaoRapida, true, "ServicoIdentificacaoRapida");
            }
        }

        private string _servicoVinculo = string.Empty;
        [NotNotifyPropertyChange]
        public string ServicoVinculo
        {
            get
            {
                return _servicoVinculo;
            }
            set
            {
                SetValue(value, ref _servicoVinculo, true, "ServicoVinculo");
            }
        }

        private bool _servicoDesconto;
        [NotNotifyPropertyChange]
        public bool ServicoDesconto
        {
            get
            {
                return _servicoDesconto;
            }
            set
            {
                SetValue(value, ref _servicoDesconto, "ServicoDesconto");
            }
        }

        private string _tipoApuracao = string.Empty;
        [NotNotifyPropertyChange]
        public string TipoApuracao
        {
            get
            {
                return _tipoApuracao;
            }
            set
            {
                SetValue(value, ref _tipoApuracao, true, "TipoApuracao");
            }
        }

        private Guid _servicoId = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid ServicoId
        {
            get
            {
                return _servicoId;
            }
            set
            {
                SetValue(value, ref _servicoId, "ServicoId");
            }
        }
        /// <summary>
        /// Turns the stored code into its enum and then into display text; the property is marked
        /// Ignore, so it is not persisted.
        /// </summary>
        [Ignore]
        [DisplayName("Apuração")]
        public string TipoApuracaoFormatado
        {
            get
            {
                return ApuracaoListValue.GetValor(ApuracaoListValue.GetEnum(_tipoApuracao));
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

        private string _unidadeNome = string.Empty;
        [GetOnly]
        public string UnidadeNome
        {
            get
            {
                return _unidadeNome;
            }
            set
            {
                SetValue(value, ref _unidadeNome, true, "UnidadeNome");
            }
        }
        /// <summary>
        /// Computed on every read and never stored. For example, Quantidade 10 and
        /// QuantidadeDesconto 3 give 7, while the same numbers with UnidadeNome "SRV" give 0. The
        /// subtraction is not clamped, so a discount larger than the quantity yields a negative
        /// count.
        /// </summary>
        [Ignore]
        public int UnidadesCobradas
        {
            get
            {
                if(UnidadeNome == "SRV")
                {
                    return 0;
                }
                return Quantidade - QuantidadeDesconto;
            }
        }
        #endregion

        #region Construtores
        /// <summary>
        /// The constructor is protected, so code outside the class hierarchy cannot create
        /// instances with new.
        /// </summary>
        protected ItemMedicao() { }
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
            return _medicaoId;
        }
        #endregion

        #region Save
        public override int Save()
        {
            // The user name is written to the backing field before the base save, so the stamp is
            // part of the data that gets persisted.
            _ultimaAlteracaoUsuario = ApplicationContext.User.Identity.Name;

            return base.Save();
        }
        #endregion

        #region DataBaseRules
        protected override void CheckDataBaseRules(CheckDatabaseRulesEventArgs e)
        {
            // Errors numbered 50000 are rethrown as DatabaseValidationException carrying the
            // database message, which lets callers tell them apart from other failures. Any other
            // error is thrown again unchanged.
            if (e.Exception.Number == 50000)
            {
                throw new DatabaseValidationException(e.Exception.Message);
            }
            else
            {
                throw e.Exception;
            }
        }
        #endregion

        #region Roles
        /// <summary>
        /// Each permission check asks the current principal for a role named after the operation
        /// and returns false when the user lacks that role.
        /// </summary>
        public static bool CanGetObject()
        {
            return ApplicationContext.User.IsInRole("ItensMedicaoGet");
        }
        public static bool CanAddObject()
        {
            return ApplicationContext.User.IsInRole("ItensMedicaoAdd");
        }
        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole("ItensMedicaoUpdate");
        }
        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("ItensMedicaoDelete");
        }
        #endregion

        #region Select
        public static Mensagem TrySelectByMedicaoId(out List<ItemMedicao> list, Guid medicaoId)
        {
            // The "?" placeholder is bound to medicaoId. Rows come back through the out list, and
            // any error comes back through the returned Mensagem.
            return TrySelect(out list, "MedicaoId = ?", medicaoId);
        }
        #endregion

        #region Regras de Negócio

        public void RecalcularValores()
        {
            // QuantidadeTotal must be set first because both totals below multiply by it. For
            // example, Quantidade 10, QuantidadeDesconto 2, ValorUnitario 15.50 and
            // ComissaoValorUnitario 1.20 give a QuantidadeTotal of 8, a ValorTotal of 124.00 and a
            // ComissaoValorTotal of 9.60.
            QuantidadeTotal = Quantidade - QuantidadeDesconto;

            ValorTotal = ValorUnitario * QuantidadeTotal;
            ComissaoValorTotal = ComissaoValorUnitario * QuantidadeTotal;
        }

        #endregion
    }
}
