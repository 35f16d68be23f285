/*
 * Represents one service type attached to a contract, persisted through the stored procedures and
 * view named in its attributes on the principal database connector. NovoItem creates an item for a
 * contract. It copies the contract id and the apuração code, then takes the cost center from the
 * contract's fiscal data. ObterDadosServico then fills the display fields and unit values from a
 * service type, reusing values from an item already in the list whose quick identification matches
 * the service's link. Save stamps the current user name before persisting, CheckDataBaseRules
 * turns selected database errors into validation exceptions, and static role checks gate get, add,
 * update and delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OtimizaCoreSF;
using CoreLibrary.Business;
using Csla;
using CoreLibrary;
using PrincipalLibrary.Historicos;
using CoreLibrary.Connector;
using FinanceiroLibrary.TiposServico;
using Connector = CoreLibrary.Connector;
using Business = CoreLibrary.Business;
using TalberiaCsla = OtimizaCsla;

namespace FinanceiroLibrary.ItensServicosVinculados
{
    [Serializable]
    [Connector.Procedures(
        Add = "Servicos_ItensServicosVinculados_Add",
        Get = "Servicos_ItensServicosVinculados_Get",
        Update = "Servicos_ItensServicosVinculados_Update",
        Delete = "Servicos_ItensServicosVinculados_Delete")]
    [Connector.View("Servicos_ItensServicosVinculados_View")]
    public class ItemServicoVinculado : HistoricoOtmBusinessBase<ItemServicoVinculado>
    {

        public override OtmSqlConnector GetConnector()
        {
            return CoreDatabase.Principal;
        }

        #region Propriedades

        /// <summary>
        /// Primary key, which the field initializer gives a fresh GUID per instance so a new item
        /// has a key before it is saved; only the class and subclasses can set it.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        [Connector.PrimaryKey]
        [TalberiaCsla.NotNotifyPropertyChange]
        public Guid Id
        {
            get { return _id; }
            protected set { SetValue(value, ref _id, "Id"); }
        }

        [TalberiaCsla.NotNotifyPropertyChange]
        public Guid ContratoId
        {
            get { return _contratoId; }
            set { SetValue(value, ref _contratoId, "ContratoId"); }
        }

        [Business.ValueRequired]
        [TalberiaCsla.NotNotifyPropertyChange]
        public Guid ServicoTipoId
        {
            get { return _servicoTipoId; }
            set { SetValue(value, ref _servicoTipoId, "ServicoTipoId"); }
        }

        public decimal ValorUnitario
        {
            get { return _valorUnitario; }
            set { SetValue(value, ref _valorUnitario, "ValorUnitario"); }
        }

        /// <summary>
        /// Two-character code, set by NovoItem from the contract and forced to "ME" by
        /// ObterDadosServico for one service name.
        /// </summary>
        [Business.StringMaxLength(2)]
        public string TipoApuracao
        {
            get { return _tipoApuracao; }
            set { SetValue(value, ref _tipoApuracao, true, "TipoApuracao"); }
        }

        [GetOnly()]
        [TalberiaCsla.NotNotifyPropertyChange]
        public DateTime IncluidoDataHora
        {
            // Shares the _incluidoDataHora SmartDate with IncluidoDataHoraString, so setting
            // either one changes the value the other returns.
            get { return _incluidoDataHora.Date; }
            set { SetValue(value, ref _incluidoDataHora, "IncluidoDataHora"); }
        }

        [Connector.Ignore]
        [TalberiaCsla.NotNotifyPropertyChange]
        public string IncluidoDataHoraString
        {
            // Text form of the same SmartDate as IncluidoDataHora.
            get { return _incluidoDataHora.Text; }
            set { SetValue(value, ref _incluidoDataHora, "IncluidoDataHoraString"); }
        }

        [GetOnly()]
        [TalberiaCsla.NotNotifyPropertyChange]
        public DateTime UltimaAlteracaoDataHora
        {
            get { return _ultimaAlteracaoDataHora.Date; }
            set { SetValue(value, ref _ultimaAlteracaoDataHora, "UltimaAlteracaoDataHora"); }
        }

        [Connector.Ignore]
        [TalberiaCsla.NotNotifyPropertyChange]
        public string UltimaAlteracaoDataHoraString
        {
            // Text form of the SmartDate behind UltimaAlteracaoDataHora; both properties read and
            // write the same field.
            get { return _ultimaAlteracaoDataHora.Text; }
            set { SetValue(value, ref _ultimaAlteracaoDataHora, "UltimaAlteracaoDataHoraString"); }
        }

        [Business.StringMaxLength(50)]
        [TalberiaCsla.NotNotifyPropertyChange]
        public string UltimaAlteracaoUsuario
        {
            get { return _ultimaAlteracaoUsuario; }
            set { SetValue(value, ref _ultimaAlteracaoUsuario, true, "UltimaAlteracaoUsuario"); }
        }

        [GetOnly()]
        public string UnidadeNome
        {
            get { return _unidadeNome; }
            protected set { SetValue(value, ref _unidadeNome, true, "UnidadeNome"); }
        }

        [GetOnly()]
        public string ServicoTipoNome
        {
            get { return _servicoTipoNome; }
            protected set { SetValue(value, ref _servicoTipoNome, true, "ServicoTipoNome"); }
        }

        [GetOnly()]
        [TalberiaCsla.NotNotifyPropertyChange]
        public decimal ServicoTipoValorUnitario
        {
            get { return _servicoTipoValorUnitario; }
            protected set { SetValue(value, ref _servicoTipoValorUnitario, "ServicoTipoValorUnitario"); }
        }

        public decimal ComissaoValorUnitario
        {
            get { return _comissaoValorUnitario; }
            set { SetValue(value, ref _comissaoValorUnitario, "ComissaoValorUnitario"); }
        }

        [GetOnly()]
        [TalberiaCsla.NotNotifyPropertyChange]
        public Guid IndicacaoContatoId
        {
            get { return _indicacaoContatoId; }
            protected set { SetValue(value, ref _indicacaoContatoId, "IndicacaoContatoId"); }
        }

        [GetOnly()]
        [TalberiaCsla.NotNotifyPropertyChange]
        public Guid UnidadeId
        {
            get { return _unidadeId; }
            protected set { SetValue(value, ref _unidadeId, "UnidadeId"); }
        }

        [GetOnly()]
        public string ServicoIdentificacaoRapida
        {
            get { return _servicoIdentificacaoRapida; }
            protected set { SetValue(value, ref _servicoIdentificacaoRapida, true, "ServicoIdentificacaoRapida"); }
        }

        [GetOnly()]
        [TalberiaCsla.NotNotifyPropertyChange]
        public string ServicoVinculo
        {
            get { return _servicoVinculo; }
            protected set { SetValue(value, ref _servicoVinculo, true, "ServicoVinculo"); }
        }

        [GetOnly()]
        [TalberiaCsla.NotNotifyPropertyChange]
        public bool ServicoDesconto
        {
            get { return _servicoDesconto; }
            protected set { SetValue(value, ref _servicoDesconto, "ServicoDesconto"); }
        }

        [Business.ValueRequired]
        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
            set { SetValue(value, ref _centroCustoId, "CentroCustoId"); }
        }

        [GetOnly]
        [TalberiaCsla.NotNotifyPropertyChange]
        public string ServicoTipoCentroCusto
        {
            get { return _servicoTipoCentroCusto; }
            protected set { SetValue(value, ref _servicoTipoCentroCusto, true, "ServicoTipoCentroCusto"); }
        }
        #endregion

        #region Variaveis

        private Guid _id = Guid.NewGuid();
        private Guid _contratoId = Guid.Empty;
        private Guid _servicoTipoId = Guid.Empty;
        private decimal _valorUnitario = 0;
        private decimal _servicoTipoValorUnitario = 0;
        private decimal _comissaoValorUnitario = 0;
        private string _tipoApuracao = string.Empty;
        /// <summary>
        /// A new item records its construction time as the inclusion date.
        /// </summary>
        private SmartDate _incluidoDataHora = new SmartDate(DateTime.Now);
        /// <summary>
        /// Starts as an empty SmartDate with emptyIsMin true, so while empty it reads as
        /// DateTime.MinValue.
        /// </summary>
        private SmartDate _ultimaAlteracaoDataHora = new SmartDate(true);
        private string _ultimaAlteracaoUsuario = string.Empty;
        private string _unidadeNome = string.Empty;
        private string _servicoTipoNome = string.Empty;
        private Guid _indicacaoContatoId = Guid.Empty;
        private Guid _unidadeId = Guid.Empty;
        private string _servicoIdentificacaoRapida = string.Empty;
        private string _servicoVinculo = string.Empty;
        private bool _servicoDesconto = false;
        private Guid _centroCustoId = Guid.Empty;
        private string _servicoTipoCentroCusto = string.Empty;
        #endregion

        #region Override 

        /// <summary>
        /// Protected, so instances come from the base-class factories such as TryNew used in
        /// NovoItem.
        /// </summary>
        protected ItemServicoVinculado()
        { }

        protected override object GetIdValue()
        {            
            return _contratoId;
        }

        /// <summary>
        /// Writes the field directly rather than through the setter, so the name of whoever saves
        /// always replaces any UltimaAlteracaoUsuario set earlier; it must run before base.Save so
        /// the value goes out with the record.
        /// </summary>
        public override int Save()
        {
            _ultimaAlteracaoUsuario = Csla.ApplicationContext.User.Identity.Name;

            return base.Save();
        }

        /// <summary>
        /// Checks run in order: a violation of the IX_ContratoId_ServicoTipoId index becomes a
        /// message naming the service type, then SQL Server error 50000 (raised with message text)
        /// surfaces its message as a validation error, and anything else is rethrown. The name
        /// comes from _servicoTipoNome, which stays empty unless ObterDadosServico filled it.
        /// </summary>
        protected override void CheckDataBaseRules(Business.CheckDatabaseRulesEventArgs e)
        {
            if (e.Exception.Message.Contains("IX_ContratoId_ServicoTipoId"))
            {
                throw new Csla.DatabaseValidationException(string.Format("O Tipo de Serviço '{0}' já existe no contrato.", this._servicoTipoNome.ToString()));
            }

            if (e.Exception.Number == 50000)
            {
                throw new Csla.DatabaseValidationException(e.Exception.Message);
            }

            throw e.Exception;
        }
        #endregion

        #region Autorização de Acesso ao Objeto

        /// <summary>
        /// Each of these four checks asks the current CSLA principal for one role per operation.
        /// </summary>
        public static bool CanGetObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ItensServicoVinculadoGet");
        }

        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ItensServicoVinculadoAdd");
        }

        public static bool CanUpdateObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ItensServicoVinculadoUpdate");
        }

        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole("ItensServicoVinculadoDelete");
        }

        #endregion

        #region Metodos Staticos
        
        /// <summary>
        /// The "?" placeholder in the filter is bound to contratoId; the returned Mensagem reports
        /// success and list holds the matching items.
        /// </summary>
        public static Mensagem TrySelectByContratoId(out List<ItemServicoVinculado> list, Guid contratoId)
        {
            return TrySelect(out list, "ContratoId = ?", contratoId);
        }


        /// <summary>
        /// If TryNew fails its result is returned as is. If the fiscal data lookup fails, item has
        /// already been created with ContratoId and TipoApuracao set, but CentroCustoId stays
        /// Guid.Empty.
        /// </summary>
        public static Mensagem NovoItem(Contratos.Contrato contrato, out ItemServicoVinculado item)
        {
            Mensagem result = TryNew(out item);
            if (!result.Sucesso)
            {
                return result;
            }

            item.ContratoId = contrato.Id;
            item.TipoApuracao = ApuracaoListValue.GetCodigo(contrato.TipoApuracaoText);
            // Marks the item so that the history base class logs its creation.
            item.LogarHistoricoOperacaoCreate = true;

            ContratosDadosFiscais.ContratoDadoFiscal contratoDadoFiscal;
            result = ContratosDadosFiscais.ContratoDadoFiscal.TryGet(contrato.Id, out contratoDadoFiscal);
            if (!result.Sucesso)
            {
                return result;
            }

            // A new item's cost center comes from the contract's fiscal data, not from the service
            // type.
            item.CentroCustoId = contratoDadoFiscal.CentroCustoId;

            return result;
        }
        

        #endregion

        #region Metodos

        /// <summary>
        /// Loads the service type by id and delegates to the overload; a failed load returns
        /// without changing the item.
        /// </summary>
        public void ObterDadosServico(Guid servicoId, List<ItemServicoVinculado> listaItemServico, bool inserirServicoTipoId = false)
        {
            TipoServico servico;

            if (!OtmBusinessBase<TipoServico>.TryGet(servicoId, out servico, true).Sucesso)
            {
                return;
            }

            this.ObterDadosServico(servico, listaItemServico, inserirServicoTipoId);
        }

        //inserirServicoTipoId = true inserir os valores do tipo Servico em servicoTipoId que é referencia do tipo do serviço e não do item pois temos em casos de serviço 
        public void ObterDadosServico(TipoServico servico, List<ItemServicoVinculado> listaItemServico, bool inserirServicoTipoId = false)
        {
            // A null service, or a unit or cost center that cannot be loaded, makes the method
            // return before any field changes. Fields are written directly, not through the
            // setters, so SetValue does not run for these updates.
            if (servico == null)
                return;

            Unidades.Unidade unidade;
            if (!Unidades.Unidade.TryGet(servico.UnidadeId, out unidade).Sucesso)
            {
                return;
            }

            CentrosCustos.CentroCusto centro;
            if (!CentrosCustos.CentroCusto.TryGet(servico.CentroCustoId, out centro).Sucesso)
            {
                return;
            }

            // Picks the first item in the list whose quick identification equals this service's
            // link, or null if none matches; the list itself must not be null.
            ItemServicoVinculado itemServicoDeEdicao = listaItemServico.Where(x => x.ServicoIdentificacaoRapida == servico.Vinculo).FirstOrDefault();
            // ToUpper makes the name check case-insensitive.
            if (servico.Nome.ToUpper().Equals("LAUDOBASEVIDEO"))
            {
                this._tipoApuracao = "ME";
            }

            this._servicoTipoNome = servico.Nome;
            this._servicoIdentificacaoRapida = servico.IdentificacaoRapida;
            this._servicoVinculo = servico.Vinculo;
            this._servicoDesconto = servico.Desconto;

            this._servicoTipoValorUnitario = servico.ValorUnitario;
            // Example: with Desconto true, a matching item priced 80 and a service priced 100,
            // ValorUnitario becomes 80 while ServicoTipoValorUnitario stays 100. Without a match
            // or without Desconto, ValorUnitario becomes 100. The commission is replaced only in
            // the discount-with-match case and otherwise keeps its current value.
            this._valorUnitario = itemServicoDeEdicao != null && servico.Desconto ? itemServicoDeEdicao.ValorUnitario : servico.ValorUnitario;
            this._comissaoValorUnitario = itemServicoDeEdicao != null && servico.Desconto ? itemServicoDeEdicao.ComissaoValorUnitario : this._comissaoValorUnitario;

            this._unidadeNome = unidade.Nome;

            //Se o ItemNovo for novo, ele pega o Tipo de Serviço
            if (this._centroCustoId == Guid.Empty)
            {
                // Runs only while the item has no cost center, so an item that already has one
                // keeps both its id and the cost center name it had. The name always comes from
                // the service's cost center, while the id prefers a non-empty cost center from the
                // matching item: a match with cost center A under a service with cost center B
                // gives id A but name B.
                this._servicoTipoCentroCusto = centro.Nome;
                this._centroCustoId = itemServicoDeEdicao != null && itemServicoDeEdicao.CentroCustoId != Guid.Empty ? itemServicoDeEdicao.CentroCustoId : servico.CentroCustoId;
            }            

            // Without this flag ServicoTipoId is left as it was, and only the descriptive fields
            // and values above change.
            if (inserirServicoTipoId)
            {
                this._servicoTipoId = servico.Id;
            }
        }

        /// <summary>
        /// Clona para Salvar outro objeto
        /// </summary>
        public ItemServicoVinculado Clonar()
        {
            // MemberwiseClone makes a shallow copy: value fields such as the SmartDates and GUIDs
            // are copied, including _id, so the clone has the same Id, and strings and any
            // reference fields of the base classes are shared with the original.
            return (ItemServicoVinculado)this.MemberwiseClone();
        }
        #endregion
    }
}
