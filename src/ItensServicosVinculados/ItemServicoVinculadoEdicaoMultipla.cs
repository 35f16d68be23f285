/*
 * Runs a multi-item edit session over a list of ItemServicoVinculado objects and keeps one shared
 * value per service type for four fields: unit value, TipoApuracao, commission unit value and cost
 * center. Creation through New compares the items of each service type. It marks each field white
 * when the items agree or yellow when they differ, fills in shared defaults, and then snapshots
 * every dictionary so DesfazerAlteracoes can roll back. The Set methods change a shared value, set
 * a flag in the matching Changed dictionary and color the field orange. Salvar then copies only
 * the flagged values onto a given item and saves that item. AdicionarItemServico,
 * RemoverItemServico and SubstituirServico change the set of service types and record them in
 * ServicosAdicionados and ServicosRemovidos, and these lists drive IsDirty and IsSavable together
 * with the Changed flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Drawing;

using Csla;
using CoreLibrary;
using OtimizaCoreSF;
using OtimizaCsla;
using Mensagens;
using Otimiza.DataExtension;
using Otimiza;
using FinanceiroLibrary.TiposServico;

namespace FinanceiroLibrary.ItensServicosVinculados
{
    /// <summary>
    /// Every per-field dictionary below is keyed by service type id (ServicoTipoId), not by item,
    /// so all items that share a type share one edited value.
    /// </summary>
    [Serializable]
    public class ItemServicoVinculadoEdicaoMultipla : BusinessBase<ItemServicoVinculadoEdicaoMultipla>
    {
        #region PROPERTIES

        /// <summary>
        /// Holds the item objects under edit; AdicionarItemServico appends to it, and
        /// DesfazerAlteracoes replaces it with a copy of the snapshot.
        /// </summary>
        private List<ItemServicoVinculado> _listaItensServicoVinculados;
        /// <summary>
        /// Snapshot taken by SalvarClones; it is a new list holding the same item object
        /// references, so changes made directly on an item are not undone through it.
        /// </summary>
        private List<ItemServicoVinculado> _listaItensServicoVinculadosClone;
        public List<ItemServicoVinculado> ListaItensServicoVinculados
        {
            get { return this._listaItensServicoVinculados; }
            set { _listaItensServicoVinculados = value; }
        }

        /// <summary>
        /// Holds the distinct service type ids; creation builds it from the items, and
        /// AdicionarItemServico and RemoverItemServico keep it in step.
        /// </summary>
        private List<Guid> _tiposServicoVinculados;
        private List<Guid> _tiposServicoVinculadosClone;
        public List<Guid> TiposServicoVinculados
        {
            get { return this._tiposServicoVinculados; }
            set { this._tiposServicoVinculados = value; }
        }

        /// <summary>
        /// Collects the type ids passed through AdicionarItemServico, including child types added
        /// automatically. Any entry makes IsDirty and IsSavable return true.
        /// </summary>
        public List<Guid> _servicosAdicionados = new List<Guid>();
        public List<Guid> ServicosAdicionados
        {
            get { return this._servicosAdicionados; }
            set { this._servicosAdicionados = value; }
        }

        /// <summary>
        /// Collects the type ids passed to RemoverItemServico; any entry makes IsDirty and
        /// IsSavable return true.
        /// </summary>
        public List<Guid> _servicosRemovidos = new List<Guid>();
        public List<Guid> ServicosRemovidos
        {
            get { return this._servicosRemovidos; }
            set { this._servicosRemovidos = value; }
        }

        /// <summary>
        /// Shared unit value per service type, set at creation from the items when they agree and
        /// changed afterwards through SetValorUnitario.
        /// </summary>
        private Dictionary<Guid, decimal> _valorUnitario = new Dictionary<Guid, decimal>();
        private Dictionary<Guid, decimal> _valorUnitarioClone = new Dictionary<Guid, decimal>();
        public Dictionary<Guid, decimal> ValorUnitario
        {
            get { return _valorUnitario; }
            set
            {
                // Dictionary does not override Equals, so this compares references. Assigning a
                // different instance always replaces the dictionary, even when its contents are
                // the same.
                if (!_valorUnitario.Equals(value))
                {
                    _valorUnitario = value;
                }
            }
        }
        /// <summary>
        /// Holds a true flag for each type whose unit value was changed through SetValorUnitario;
        /// Salvar copies only flagged values, and IsDirty scans these flags.
        /// </summary>
        private Dictionary<Guid, bool> _valorUnitarioChanged = new Dictionary<Guid, bool>();
        private Dictionary<Guid, bool> _valorUnitarioChangedClone = new Dictionary<Guid, bool>();
        public Dictionary<Guid, bool> ValorUnitarioChanged
        {
            get { return _valorUnitarioChanged; }
            set { _valorUnitarioChanged = value; }
        }
        /// <summary>
        /// Set during creation: true when at least one adjacent pair of items of the type had
        /// different unit values.
        /// </summary>
        private Dictionary<Guid, bool> _valorUnitarioDiff = new Dictionary<Guid, bool>();
        private Dictionary<Guid, bool> _valorUnitarioDiffClone = new Dictionary<Guid, bool>();
        public Dictionary<Guid, bool> ValorUnitarioDiff
        {
            get { return _valorUnitarioDiff; }
            set { _valorUnitarioDiff = value; }
        }
        /// <summary>
        /// Display color per type: White when the items agree, Yellow when they differ, Orange
        /// after a user edit through SetValorUnitario.
        /// </summary>
        private Dictionary<Guid, Color> _valorUnitarioBkColor = new Dictionary<Guid, Color>();
        private Dictionary<Guid, Color> _valorUnitarioBkColorClone = new Dictionary<Guid, Color>();
        public Dictionary<Guid, Color> ValorUnitarioBkColor
        {
            get { return _valorUnitarioBkColor; }
            set { _valorUnitarioBkColor = value; }
        }

        /// <summary>
        /// Shared TipoApuracao per type; the empty string is used when the items disagree and for
        /// newly added types.
        /// </summary>
        private Dictionary<Guid, string> _tipoApuracao = new Dictionary<Guid, string>();
        private Dictionary<Guid, string> _tipoApuracaoClone = new Dictionary<Guid, string>();
        public Dictionary<Guid, string> TipoApuracao
        {
            get { return _tipoApuracao; }
            set
            {
                if (!_tipoApuracao.Equals(value))
                {
                    _tipoApuracao = value;
                }
            }
        }
        /// <summary>
        /// Flags for TipoApuracao edits made through SetTipoApuracao; they are read by Salvar and
        /// by the reflection scan in IsDirty.
        /// </summary>
        private Dictionary<Guid, bool> _tipoApuracaoChanged = new Dictionary<Guid, bool>();
        private Dictionary<Guid, bool> _tipoApuracaoChangedClone = new Dictionary<Guid, bool>();
        public Dictionary<Guid, bool> TipoApuracaoChanged
        {
            get { return _tipoApuracaoChanged; }
            set { _tipoApuracaoChanged = value; }
        }
        /// <summary>
        /// True when at least one adjacent pair of items of the type had different TipoApuracao
        /// values at creation.
        /// </summary>
        private Dictionary<Guid, bool> _tipoApuracaoDiff = new Dictionary<Guid, bool>();
        private Dictionary<Guid, bool> _tipoApuracaoDiffClone = new Dictionary<Guid, bool>();
        public Dictionary<Guid, bool> TipoApuracaoDiff
        {
            get { return _tipoApuracaoDiff; }
            set { _tipoApuracaoDiff = value; }
        }
        /// <summary>
        /// White, Yellow or Orange for TipoApuracao, following the same scheme as the unit value
        /// colors.
        /// </summary>
        private Dictionary<Guid, Color> _tipoApuracaoBkColor = new Dictionary<Guid, Color>();
        private Dictionary<Guid, Color> _tipoApuracaoBkColorClone = new Dictionary<Guid, Color>();
        public Dictionary<Guid, Color> TipoApuracaoBkColor
        {
            get { return _tipoApuracaoBkColor; }
            set { _tipoApuracaoBkColor = value; }
        }

        /// <summary>
        /// Shared commission unit value per type, defaulting to zero when the items disagree.
        /// </summary>
        private Dictionary<Guid, decimal> _comissaoValorUnitario = new Dictionary<Guid, decimal>();
        private Dictionary<Guid, decimal> _comissaoValorUnitarioClone = new Dictionary<Guid, decimal>();
        public Dictionary<Guid, decimal> ComissaoValorUnitario
        {
            get { return _comissaoValorUnitario; }
            set
            {
                if (!_comissaoValorUnitario.Equals(value))
                {
                    _comissaoValorUnitario = value;
                }
            }
        }
        /// <summary>
        /// Flags for commission edits made through SetComissaoValorUnitario.
        /// </summary>
        private Dictionary<Guid, bool> _comissaoValorUnitarioChanged = new Dictionary<Guid, bool>();
        private Dictionary<Guid, bool> _comissaoValorUnitarioChangedClone = new Dictionary<Guid, bool>();
        public Dictionary<Guid, bool> ComissaoValorUnitarioChanged
        {
            get { return _comissaoValorUnitarioChanged; }
            set { _comissaoValorUnitarioChanged = value; }
        }
        /// <summary>
        /// True when the items of the type had differing commission values at creation.
        /// </summary>
        private Dictionary<Guid, bool> _comissaoValorUnitarioDiff = new Dictionary<Guid, bool>();
        private Dictionary<Guid, bool> _comissaoValorUnitarioDiffClone = new Dictionary<Guid, bool>();
        public Dictionary<Guid, bool> ComissaoValorUnitarioDiff
        {
            get { return _comissaoValorUnitarioDiff; }
            set { _comissaoValorUnitarioDiff = value; }
        }
        /// <summary>
        /// White, Yellow or Orange for the commission value, following the same scheme as the other
        /// fields.
        /// </summary>
        private Dictionary<Guid, Color> _comissaoValorUnitarioBkColor = new Dictionary<Guid, Color>();
        private Dictionary<Guid, Color> _comissaoValorUnitarioBkColorClone = new Dictionary<Guid, Color>();
        public Dictionary<Guid, Color> ComissaoValorUnitarioBkColor
        {
            get { return _comissaoValorUnitarioBkColor; }
            set { _comissaoValorUnitarioBkColor = value; }
        }

        /// <summary>
        /// Shared cost center id per type; Guid.Empty is used when the items disagree.
        /// </summary>
        private Dictionary<Guid, Guid> _centroCustoId = new Dictionary<Guid, Guid>();
        private Dictionary<Guid, Guid> _centroCustoIdClone = new Dictionary<Guid, Guid>();
        public Dictionary<Guid, Guid> CentroCustoId
        {
            get { return _centroCustoId; }
            set
            {
                if (!_centroCustoId.Equals(value))
                {
                    _centroCustoId = value;
                }
            }
        }
        /// <summary>
        /// Flags for cost center edits made through SetCentroCustoId.
        /// </summary>
        private Dictionary<Guid, bool> _centroCustoIdChanged = new Dictionary<Guid, bool>();
        private Dictionary<Guid, bool> _centroCustoIdChangedClone = new Dictionary<Guid, bool>();
        public Dictionary<Guid, bool> CentroCustoIdChanged
        {
            get { return _centroCustoIdChanged; }
            set { _centroCustoIdChanged = value; }
        }
        /// <summary>
        /// True when the items of the type had differing cost center ids at creation.
        /// </summary>
        private Dictionary<Guid, bool> _centroCustoIdDiff = new Dictionary<Guid, bool>();
        private Dictionary<Guid, bool> _centroCustoIdDiffClone = new Dictionary<Guid, bool>();
        public Dictionary<Guid, bool> CentroCustoIdDiff
        {
            get { return _centroCustoIdDiff; }
            set { _centroCustoIdDiff = value; }
        }
        /// <summary>
        /// White, Yellow or Orange for the cost center, following the same scheme as the other
        /// fields.
        /// </summary>
        private Dictionary<Guid, Color> _centroCustoIdBkColor = new Dictionary<Guid, Color>();
        private Dictionary<Guid, Color> _centroCustoIdBkColorClone = new Dictionary<Guid, Color>();
        public Dictionary<Guid, Color> CentroCustoIdBkColor
        {
            get { return _centroCustoIdBkColor; }
            set { _centroCustoIdBkColor = value; }
        }

        #endregion

        #region FACTORY METHODS

        public ItemServicoVinculadoEdicaoMultipla()
        {
        }

        /// <summary>
        /// Factory method. Creates a new <see cref="ItemServicoVinculadoEdicaoMultipla"/> object.
        /// </summary>
        /// <returns>A reference to the created <see cref="ItemServicoVinculadoEdicaoMultipla"/> object.</returns>
        public static ItemServicoVinculadoEdicaoMultipla New(List<ItemServicoVinculado> itemServicoVinculados)
        {
            // Goes through the CSLA data portal, which calls DataPortal_Create with this Criteria;
            // the list passed in becomes the live item list and is not copied.
            return DataPortal.Create<ItemServicoVinculadoEdicaoMultipla>(new Criteria(itemServicoVinculados));
        }

        /// <summary>
        /// Marked Serializable so the data portal can carry the criteria.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            public List<ItemServicoVinculado> ItemServicoVinculados;

            public Criteria(
                List<ItemServicoVinculado> lista
            )
            {
                this.ItemServicoVinculados = lista;
            }
        }

        /// <summary>
        /// RunLocal makes the data portal run this creation in the calling process instead of on a
        /// remote server.
        /// </summary>
        [RunLocal]
        private void DataPortal_Create(Criteria criteria)
        {
            ListaItensServicoVinculados = criteria.ItemServicoVinculados;
            // Each distinct service type becomes one key in the per-field dictionaries built next.
            TiposServicoVinculados = ListaItensServicoVinculados.Select(x => x.ServicoTipoId).Distinct().ToList();

            // Must run before SalvarClones, so the snapshot holds the computed defaults and colors
            // and undo returns to them rather than to empty dictionaries.
            ProcessarItensServicosVinculados();
            this.ValidationRules.CheckRules();

            // Snapshots the state right after creation; DesfazerAlteracoes restores exactly this
            // state.
            SalvarClones();
        }

        private void ProcessarItensServicosVinculados()
        {
            // With no items, no comparison or default step runs, so every dictionary stays empty
            // and any later Set call finds no key and does nothing.
            if (ListaItensServicoVinculados.Count == 0)
                return;

            CompararCamposDiferentesDosItensServico();
            // Depends on the colors written by the comparison, because it indexes the BkColor
            // dictionaries for every type; the reverse order would throw KeyNotFoundException.
            SetarValoresDefaultDeCamposIguais();
            // ApplyEdit is the CSLA call that commits any pending n-level undo edit on this
            // object.
            this.ApplyEdit();
        }

        /// <summary>
        /// Walks each type's items in adjacent pairs (0,1), (1,2) and so on. A field becomes Yellow
        /// and Diff true as soon as any pair differs and is never reset to White afterwards. For
        /// example, unit values 10, 10, 12 first add White/false on pair (0,1) and then switch to
        /// Yellow/true on pair (1,2).
        /// </summary>
        private void CompararCamposDiferentesDosItensServico()
        {
            int i;
            int j;

            foreach (Guid idServico in TiposServicoVinculados)
            {
                i = 0;
                j = 1;
                // The list is never empty here, because every id in TiposServicoVinculados came
                // from at least one item.
                List<ItemServicoVinculado> itensDesseServico = ListaItensServicoVinculados.Where(x => x.ServicoTipoId == idServico).ToList();

                // With a single item, j starts at 0, so the item is compared with itself and every
                // field comes out White. After one pass j becomes 1, which is not below Count, and
                // the loop exits.
                if (itensDesseServico.Count == 1)
                    j = 0;

                do
                {
                    if (itensDesseServico[i].ValorUnitario != itensDesseServico[j].ValorUnitario)
                    {
                        // The first pair for a type adds the keys; later differing pairs overwrite
                        // them with Yellow.
                        if (!ValorUnitarioBkColor.ContainsKey(idServico))
                        {
                            ValorUnitarioBkColor.Add(idServico, Color.Yellow);
                            ValorUnitarioDiff.Add(idServico, true);
                        }
                        else
                        {
                            ValorUnitarioBkColor[idServico] = Color.Yellow;
                            ValorUnitarioDiff[idServico] = true;
                        }
                    }
                    else if(!ValorUnitarioBkColor.ContainsKey(idServico))
                    {
                        ValorUnitarioBkColor.Add(idServico, Color.White);
                        ValorUnitarioDiff.Add(idServico, false);
                    }

                    if (itensDesseServico[i].TipoApuracao != itensDesseServico[j].TipoApuracao)
                    {
                        if (!TipoApuracaoBkColor.ContainsKey(idServico))
                        {
                            TipoApuracaoBkColor.Add(idServico, Color.Yellow);
                            TipoApuracaoDiff.Add(idServico, true);
                        }
                        else
                        {
                            TipoApuracaoBkColor[idServico] = Color.Yellow;
                            TipoApuracaoDiff[idServico] = true;
                        }
                    }
                    else if (!TipoApuracaoBkColor.ContainsKey(idServico))
                    {
                        TipoApuracaoBkColor.Add(idServico, Color.White);
                        TipoApuracaoDiff.Add(idServico, false);
                    }

                    if (itensDesseServico[i].ComissaoValorUnitario != itensDesseServico[j].ComissaoValorUnitario)
                    {
                        if (!ComissaoValorUnitarioBkColor.ContainsKey(idServico))
                        {
                            ComissaoValorUnitarioBkColor.Add(idServico, Color.Yellow);
                            ComissaoValorUnitarioDiff.Add(idServico, true);
                        }
                        else
                        {
                            ComissaoValorUnitarioBkColor[idServico] = Color.Yellow;
                            ComissaoValorUnitarioDiff[idServico] = true;
                        }
                    }
                    else if (!ComissaoValorUnitarioBkColor.ContainsKey(idServico))
                    {
                        ComissaoValorUnitarioBkColor.Add(idServico, Color.White);
                        ComissaoValorUnitarioDiff.Add(idServico, false);
                    }

                    if (itensDesseServico[i].CentroCustoId != itensDesseServico[j].CentroCustoId)
                    {
                        if (!CentroCustoIdBkColor.ContainsKey(idServico))
                        {
                            CentroCustoIdBkColor.Add(idServico, Color.Yellow);
                            CentroCustoIdDiff.Add(idServico, true);
                        }
                        else
                        {
                            CentroCustoIdBkColor[idServico] = Color.Yellow;
                            CentroCustoIdDiff[idServico] = true;
                        }
                    }
                    else if (!CentroCustoIdBkColor.ContainsKey(idServico))
                    {
                        CentroCustoIdBkColor.Add(idServico, Color.White);
                        CentroCustoIdDiff.Add(idServico, false);
                    }

                    i++;
                    j++;
                } while (j < itensDesseServico.Count());
            }
        }

        /// <summary>
        /// For each type, a field that stayed White takes the first item's value, because all items
        /// hold that same value. A Yellow field gets a neutral placeholder: zero, the empty string
        /// or Guid.Empty.
        /// </summary>
        private void SetarValoresDefaultDeCamposIguais()
        {
            foreach (Guid idServico in TiposServicoVinculados)
            {
                List<ItemServicoVinculado> itensDesseServico = ListaItensServicoVinculados.Where(x => x.ServicoTipoId == idServico).ToList();

                if (ValorUnitarioBkColor[idServico] == Color.White)
                {
                    // Add throws if the key already exists, so this step relies on running only
                    // once, during creation.
                    _valorUnitario.Add(idServico, itensDesseServico[0].ValorUnitario);
                }
                else
                {
                    // The string parses to zero, so disagreeing unit values start from a zero
                    // shared value.
                    _valorUnitario.Add(idServico, decimal.Parse("0,00"));
                }

                if (TipoApuracaoBkColor[idServico] == Color.White)
                {
                    _tipoApuracao.Add(idServico, itensDesseServico[0].TipoApuracao);
                }
                else
                {
                    _tipoApuracao.Add(idServico, "");
                }

                if (ComissaoValorUnitarioBkColor[idServico] == Color.White)
                {
                    _comissaoValorUnitario.Add(idServico, itensDesseServico[0].ComissaoValorUnitario);
                }
                else
                {
                    _comissaoValorUnitario.Add(idServico, decimal.Parse("0,00"));
                }

                if (CentroCustoIdBkColor[idServico] == Color.White)
                {
                    _centroCustoId.Add(idServico, itensDesseServico[0].CentroCustoId);
                }
                else
                {
                    _centroCustoId.Add(idServico, Guid.Empty);
                }
            }
        }

        /// <summary>
        /// Copies every per-field dictionary through the Clone extension and copies both lists into
        /// new lists. The items inside the lists are the same objects, not copies.
        /// </summary>
        private void SalvarClones()
        {
            _valorUnitarioClone = ValorUnitario.Clone();
            _tipoApuracaoClone = TipoApuracao.Clone();
            _centroCustoIdClone = CentroCustoId.Clone();
            _comissaoValorUnitarioClone = ComissaoValorUnitario.Clone();
            _valorUnitarioBkColorClone = ValorUnitarioBkColor.Clone();
            _tipoApuracaoBkColorClone = TipoApuracaoBkColor.Clone();
            _centroCustoIdBkColorClone = CentroCustoIdBkColor.Clone();
            _comissaoValorUnitarioBkColorClone = ComissaoValorUnitarioBkColor.Clone();
            _valorUnitarioChangedClone = ValorUnitarioChanged.Clone();
            _tipoApuracaoChangedClone = TipoApuracaoChanged.Clone();
            _centroCustoIdChangedClone = CentroCustoIdChanged.Clone();
            _comissaoValorUnitarioChangedClone = ComissaoValorUnitarioChanged.Clone();
            _valorUnitarioDiffClone = ValorUnitarioDiff.Clone();
            _tipoApuracaoDiffClone = TipoApuracaoDiff.Clone();
            _centroCustoIdDiffClone = CentroCustoIdDiff.Clone();
            _comissaoValorUnitarioDiffClone = ComissaoValorUnitarioDiff.Clone();
            _listaItensServicoVinculadosClone = new List<ItemServicoVinculado>(_listaItensServicoVinculados);
            _tiposServicoVinculadosClone = new List<Guid>(_tiposServicoVinculados);
        }

        #endregion

        #region DataPortal methods

        /// <summary>
        /// Has an empty body; changes reach storage through Salvar, which saves each item itself
        /// with TrySave.
        /// </summary>
        protected override void DataPortal_Insert()
        {
        }

        private void ExecuteInsert(OtmSqlConnection cn)
        {
        }

        private void AddInsertParameters(OtmSqlCommand cm)
        {
        }

        protected override void DataPortal_Update()
        {
        }

        private void ExecuteUpdate(OtmSqlConnection cn)
        {
        }

        private void AddUpdateParameters(OtmSqlCommand cm)
        {
        }

        private void UpdateChildren(OtmSqlConnection cn)
        {
        }

        #endregion

        /// <summary>
        /// Delegates to the CSLA base Save, which calls the empty DataPortal_Insert or
        /// DataPortal_Update depending on the object state.
        /// </summary>
        public override ItemServicoVinculadoEdicaoMultipla Save()
        {
            return base.Save();
        }

        /// <summary>
        /// Applies to the given item only the shared values whose Changed flag is true for the
        /// item's type, so fields the user never touched keep their per-item values. A type with no
        /// Changed entry is skipped through the ContainsKey check.
        /// </summary>
        public Mensagem Salvar(ItemServicoVinculado item)
        {
            Mensagem resultado = new Mensagem();

            if (ValorUnitarioChanged.ContainsKey(item.ServicoTipoId) && ValorUnitarioChanged[item.ServicoTipoId])
            {
                item.ValorUnitario = ValorUnitario[item.ServicoTipoId];
            }
            if (TipoApuracaoChanged.ContainsKey(item.ServicoTipoId) && TipoApuracaoChanged[item.ServicoTipoId])
            {
                item.TipoApuracao = TipoApuracao[item.ServicoTipoId];
            }
            if (ComissaoValorUnitarioChanged.ContainsKey(item.ServicoTipoId) && ComissaoValorUnitarioChanged[item.ServicoTipoId])
            {
                item.ComissaoValorUnitario = ComissaoValorUnitario[item.ServicoTipoId];
            }
            if (CentroCustoIdChanged.ContainsKey(item.ServicoTipoId) && CentroCustoIdChanged[item.ServicoTipoId])
            {
                item.CentroCustoId = CentroCustoId[item.ServicoTipoId];
            }

            // Items that come out unchanged are not saved or logged, and the initial Mensagem is
            // returned as it is.
            if (item.IsDirty)
            {
                // Records a history entry marking this as an edit done through multi-item editing
                // before the save.
                item.LogCustomInfo(OtimizaCsla.HistoryLogging.OperationTypes.Edit, "", "ALTERADO COM EDIÇÃO MÚLTIPLA");
                resultado = item.TrySave();
                if (!resultado.Sucesso)
                {
                    // On failure the item's error description is wrapped in the multi-edit error
                    // message template.
                    return new Mensagem(string.Format(MensagemErro.ErroSalvarContratoEdicaoMultipla, resultado.Descricao));
                }
            }
            return resultado;
        }

        /// <summary>
        /// True when any type was added or removed, or when any property whose name contains
        /// "Changed" holds a true flag. Properties are found through reflection, so a new per-field
        /// Changed dictionary is picked up automatically, as long as it keeps that name pattern and
        /// the Dictionary&lt;Guid, bool&gt; type.
        /// </summary>
        public override bool IsDirty 
        {
            get 
            {
                if ((ServicosAdicionados.Count > 0) || (ServicosRemovidos.Count > 0))
                    return true;

                foreach (PropertyInfo p in typeof(ItemServicoVinculadoEdicaoMultipla).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) 
                {
                    if(p.Name.Contains("Changed"))
                    {
                        // The cast assumes every matching property is a Dictionary<Guid, bool>; a
                        // property with another type and "Changed" in its name would throw
                        // InvalidCastException here.
                        Dictionary<Guid, bool> dic = (Dictionary<Guid, bool>)p.GetValue(this, null);
                        if (dic.ContainsValue(true))
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Uses the same test as IsDirty and ignores validation state, so the object counts as
        /// savable whenever something was added, removed or flagged.
        /// </summary>
        public override bool IsSavable
        {
            get
            {
                if ((ServicosAdicionados.Count > 0) || (ServicosRemovidos.Count > 0))
                    return true;

                foreach (PropertyInfo p in typeof(ItemServicoVinculadoEdicaoMultipla).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (p.Name.Contains("Changed"))
                    {
                        Dictionary<Guid, bool> dic = (Dictionary<Guid, bool>)p.GetValue(this, null);
                        if (dic.ContainsValue(true))
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Restores every per-field dictionary and both lists from the snapshot made at creation,
        /// and empties the added and removed lists. Each snapshot is passed through Clone again
        /// before being assigned, so the stored snapshot field itself is not assigned as the live
        /// dictionary.
        /// </summary>
        public Mensagem DesfazerAlteracoes()
        {
            Mensagem resultado = new Mensagem();
            try
            {
                ValorUnitario = _valorUnitarioClone.Clone();
                TipoApuracao = _tipoApuracaoClone.Clone();
                CentroCustoId = _centroCustoIdClone.Clone();
                ComissaoValorUnitario = _comissaoValorUnitarioClone.Clone();
                ValorUnitarioBkColor = _valorUnitarioBkColorClone.Clone();
                TipoApuracaoBkColor = _tipoApuracaoBkColorClone.Clone();
                CentroCustoIdBkColor = _centroCustoIdBkColorClone.Clone();
                ComissaoValorUnitarioBkColor = _comissaoValorUnitarioBkColorClone.Clone();

                ValorUnitarioChanged = _valorUnitarioChangedClone.Clone();
                TipoApuracaoChanged = _tipoApuracaoChangedClone.Clone();
                CentroCustoIdChanged = _centroCustoIdChangedClone.Clone();
                ComissaoValorUnitarioChanged = _comissaoValorUnitarioChangedClone.Clone();

                ValorUnitarioDiff = _valorUnitarioDiffClone.Clone();
                TipoApuracaoDiff = _tipoApuracaoDiffClone.Clone();
                CentroCustoIdDiff = _centroCustoIdDiffClone.Clone();
                ComissaoValorUnitarioDiff = _comissaoValorUnitarioDiffClone.Clone();

                // Only the list is restored; any values already written onto item objects, for
                // example by Salvar, stay as they are because the snapshot shares those objects.
                ListaItensServicoVinculados = new List<ItemServicoVinculado>(_listaItensServicoVinculadosClone);
                TiposServicoVinculados = new List<Guid>(_tiposServicoVinculadosClone);

                ServicosRemovidos = new List<Guid>();
                ServicosAdicionados = new List<Guid>();
            }
            catch (Exception ex)
            {
                // Any exception is returned as an error Mensagem instead of being thrown.
                resultado = new Mensagem(MensagemTipoEnum.ERRO, ex.Message, ex);
            }

            return resultado;
        }

        /// <summary>
        /// Registers a new item under servicoTipoId with White colors and the item's own values,
        /// except TipoApuracao, which starts as the empty string. No Diff or Changed entry is
        /// created for the type.
        /// </summary>
        public Mensagem AdicionarItemServico(ItemServicoVinculado itemServicoVinculado, Guid servicoTipoId)
        {
            Mensagem resultado = new Mensagem();
            try
            {
                itemServicoVinculado.ServicoTipoId = servicoTipoId;
                ListaItensServicoVinculados.Add(itemServicoVinculado);

                // Add throws ArgumentException if the type is already present; the catch below
                // turns that into an error Mensagem.
                ValorUnitario.Add(itemServicoVinculado.ServicoTipoId, itemServicoVinculado.ValorUnitario);
                TipoApuracao.Add(itemServicoVinculado.ServicoTipoId, "");
                CentroCustoId.Add(itemServicoVinculado.ServicoTipoId, itemServicoVinculado.CentroCustoId);
                ComissaoValorUnitario.Add(itemServicoVinculado.ServicoTipoId, itemServicoVinculado.ComissaoValorUnitario);

                ValorUnitarioBkColor.Add(itemServicoVinculado.ServicoTipoId, Color.White);
                TipoApuracaoBkColor.Add(itemServicoVinculado.ServicoTipoId, Color.White);
                CentroCustoIdBkColor.Add(itemServicoVinculado.ServicoTipoId, Color.White);
                ComissaoValorUnitarioBkColor.Add(itemServicoVinculado.ServicoTipoId, Color.White);

                _servicosAdicionados.Add(itemServicoVinculado.ServicoTipoId);
                _tiposServicoVinculados.Add(itemServicoVinculado.ServicoTipoId);

                // An item with an empty ServicoVinculo also pulls in every service type whose
                // Vinculo matches its ServicoIdentificacaoRapida. A child that itself has an empty
                // ServicoVinculo recurses further through AdicionarItemServico.
                if (String.IsNullOrEmpty(itemServicoVinculado.ServicoVinculo))
                {
                    resultado = this.AdicionarItemServicosFilhos(itemServicoVinculado.ServicoIdentificacaoRapida);
                }
            }
            catch (Exception ex)
            {
                resultado = new Mensagem(MensagemTipoEnum.ERRO, ex.Message, ex);
            }

            return resultado;
        }

        /// <summary>
        /// Queries the service types linked to the parent and adds a new item for each one not
        /// already present. Skipping existing ids keeps AdicionarItemServico from hitting a
        /// duplicate key. It stops at the first failure, and with no children it returns the
        /// query's own result.
        /// </summary>
        private Mensagem AdicionarItemServicosFilhos(string identificacaoRapidaServicoPai)
        {
            Mensagem resultado;
            List<TipoServico> listaFilhos;
            resultado = TiposServico.TipoServico.TrySelect(out listaFilhos, "Vinculo = ?", identificacaoRapidaServicoPai);
            if (!resultado.Sucesso)
                return resultado;

            foreach (TipoServico filho in listaFilhos)
            {
                if (!_tiposServicoVinculados.Contains(filho.Id))
                {
                    ItemServicoVinculado itemServicoVinculado;
                    resultado = ItemServicoVinculado.TryNew(out itemServicoVinculado);
                    if (!resultado.Sucesso)
                        return resultado;

                    itemServicoVinculado.LogarHistoricoOperacaoCreate = true;
                    // The item fills its data from the child service type and receives the current
                    // item list for that lookup.
                    itemServicoVinculado.ObterDadosServico(filho, _listaItensServicoVinculados, false);

                    resultado = AdicionarItemServico(itemServicoVinculado, filho.Id);
                    if (!resultado.Sucesso)
                        return resultado;
                }
            }

            return resultado;
        }

        /// <summary>
        /// Dictionary.Remove ignores missing keys, so removing an unknown type still succeeds and
        /// still records it in ServicosRemovidos.
        /// </summary>
        public Mensagem RemoverItemServico(Guid servicoTipoId)
        {
            Mensagem resultado = new Mensagem();
            try
            {
                // Only the value and color entries go; the item stays in
                // ListaItensServicoVinculados, and the Diff and Changed entries for the type are
                // left in place.
                ValorUnitario.Remove(servicoTipoId);
                TipoApuracao.Remove(servicoTipoId);
                CentroCustoId.Remove(servicoTipoId);
                ComissaoValorUnitario.Remove(servicoTipoId);
                ValorUnitarioBkColor.Remove(servicoTipoId);
                TipoApuracaoBkColor.Remove(servicoTipoId);
                CentroCustoIdBkColor.Remove(servicoTipoId);
                ComissaoValorUnitarioBkColor.Remove(servicoTipoId);

                _servicosRemovidos.Add(servicoTipoId);

                _tiposServicoVinculados.Remove(servicoTipoId);
            }
            catch (Exception ex)
            {
                resultado = new Mensagem(ex.Message, ex);
            }

            return resultado;
        }

        /// <summary>
        /// Runs as remove, then fetch the new type, create and fill an item, then add it. A failure
        /// at any step returns at once, so the old type can already be removed when a later step
        /// fails.
        /// </summary>
        public Mensagem SubstituirServico(Guid idServicoAntigo, Guid idServicoNovo)
        {
            //REMOVENDO SERVIÇO ANTIGO
            Mensagem resultado = RemoverItemServico(idServicoAntigo);
            if (!resultado.Sucesso)
                return resultado;

            //ADICIONANDO SERVIÇO NOVO
            TipoServico servico;
            resultado = TipoServico.TryGet(idServicoNovo, out servico);
            if (!resultado.Sucesso)
                return resultado;

            ItemServicoVinculado itemServicoVinculado;
            resultado = ItemServicoVinculado.TryNew(out itemServicoVinculado);
            if (!resultado.Sucesso)
                return resultado;

            itemServicoVinculado.LogarHistoricoOperacaoCreate = true;
            itemServicoVinculado.ObterDadosServico(servico, _listaItensServicoVinculados, false);

            // Through AdicionarItemServico, any child services of the new type are added as well.
            resultado = AdicionarItemServico(itemServicoVinculado, idServicoNovo);

            return resultado;
        }

        /// <summary>
        /// Every instance reports the same id value, 0.
        /// </summary>
        protected override object GetIdValue()
        {
            return 0;
        }

        #region Business Rules

        /// <summary>
        /// Does nothing for an unknown type or an unchanged value; otherwise it stores the value,
        /// sets the Changed flag and marks the field Orange. For example, setting 15 where 10 is
        /// stored flags the type, and setting 10 again does not.
        /// </summary>
        public void SetValorUnitario(Guid key, decimal value)
        {
            if (_valorUnitario.ContainsKey(key))
            {
                if (!_valorUnitario[key].Equals(value))
                {
                    _valorUnitario[key] = value;
                    ValorUnitarioChanged[key] = true;
                    ValorUnitarioBkColor[key] = Color.Orange;
                }
            }
        }

        /// <summary>
        /// Same pattern for TipoApuracao; it compares with string Equals on the stored value.
        /// </summary>
        public void SetTipoApuracao(Guid key, string value)
        {
            if (_tipoApuracao.ContainsKey(key))
            {
                if (!_tipoApuracao[key].Equals(value))
                {
                    _tipoApuracao[key] = value;
                    TipoApuracaoChanged[key] = true;
                    TipoApuracaoBkColor[key] = Color.Orange;
                }
            }
        }

        /// <summary>
        /// Same pattern for the commission unit value.
        /// </summary>
        public void SetComissaoValorUnitario(Guid key, decimal value)
        {
            if (_comissaoValorUnitario.ContainsKey(key))
            {
                if (!_comissaoValorUnitario[key].Equals(value))
                {
                    _comissaoValorUnitario[key] = value;
                    ComissaoValorUnitarioChanged[key] = true;
                    ComissaoValorUnitarioBkColor[key] = Color.Orange;
                }
            }
        }

        /// <summary>
        /// Same pattern for the cost center; assigning Guid.Empty over a placeholder Guid.Empty
        /// counts as no change.
        /// </summary>
        public void SetCentroCustoId(Guid key, Guid value)
        {
            if (_centroCustoId.ContainsKey(key))
            {
                if (!_centroCustoId[key].Equals(value))
                {
                    _centroCustoId[key] = value;
                    CentroCustoIdChanged[key] = true;
                    CentroCustoIdBkColor[key] = Color.Orange;
                }
            }
        }

        #endregion // BUSINESS RULES

        #region ADD RULES

        private void AddCustomRules()
        {
        }

        private void AddCommonRules()
        {
        }

        /// <summary>
        /// Both rule helpers have empty bodies, so CheckRules during creation finds no rules to
        /// run.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
         
            AddCustomRules();
        }

        protected override void AddInstanceBusinessRules()
        {
        }

        #endregion // ADD RULES
    }
}
