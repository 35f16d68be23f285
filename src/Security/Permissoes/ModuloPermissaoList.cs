/*
 * Builds the fixed catalogue of permission entries for the financial screens, then marks for one
 * profile which actions may be changed and which are switched on. The constructor fills the list
 * in a set order of menus and modules. Unless the profile is an administrator, it then sets
 * PermiteAlterar on each action by matching its Nome against the current identity's roles. Last,
 * it sets Ativo by matching against the profile's permission list held in _perfilPermissaoList.
 * MarcarTodos and DesmarcarTodos later flip Ativo in bulk but touch only actions whose
 * PermiteAlterar is true, so the limit set at construction holds through them. All matching is
 * plain string equality, so the names written here must equal the role and profile strings
 * exactly, case included.
 */
using System.Collections.Generic;

namespace FinanceiroLibrary.Security.Permissoes
{
    /// <summary>
    /// A list of ModuloPermissao entries that is complete as soon as the constructor returns.
    /// Callers read the entries and their ListaAcoes flags, or use the two bulk methods at the end;
    /// nothing here adds or removes entries after construction.
    /// </summary>
    public class ModuloPermissaoList : List<ModuloPermissao>
    {
        /// <summary>
        /// Permission list of the profile being edited, kept from the constructor. It is read only
        /// by AplicarPermissoesUsuarioSelecionado, to decide which actions start out active.
        /// </summary>
        FinanceiroLibrary.Security.PerfisPermissao.PerfilPermissaoList _perfilPermissaoList;

        /// <summary>
        /// The order of the three steps matters, because both Aplicar methods walk the entries that
        /// IncluirPermissoesDoSistema adds: called before it, they would loop over an empty list
        /// and set nothing. A null perfil throws a NullReferenceException at the Administrador
        /// check, after the catalogue has already been filled.
        /// </summary>
        public ModuloPermissaoList(FinanceiroLibrary.Security.PerfisPermissao.PerfilPermissaoList usuarioPermissaoList, FinanceiroLibrary.Security.Perfis.Perfil perfil)
        {
            // Stored before any step runs, because AplicarPermissoesUsuarioSelecionado reads the
            // field rather than taking the list as an argument. The parameter is named
            // usuarioPermissaoList but holds a profile permission list.
            this._perfilPermissaoList = usuarioPermissaoList;

            // Fills this list with every module of the system, each created with its menu text and
            // its five permission names.
            IncluirPermissoesDoSistema();

            // For an administrator profile the role check is skipped entirely, so PermiteAlterar
            // keeps whatever value ModuloPermissao gives its actions. No action is narrowed to the
            // roles of the current identity in that case.
            if (!perfil.Administrador)
            {
                // Runs only for non-administrators. Each action becomes changeable only if the
                // logged-in identity holds a role with exactly that action's name.
                AplicarLimitacaoPermissoes();
            }

            // Runs for every profile, administrator or not, and decides Ativo independently of
            // PermiteAlterar. An action can therefore be active yet not changeable, for example
            // when the profile holds a permission that the current identity lacks.
            AplicarPermissoesUsuarioSelecionado();
        }

        #region Permissões do Sistema

        /// <summary>
        /// Adds entries in the order written, so the list order is menu 1 through 7 and, inside
        /// each menu, the order below. Each entry follows the same pattern: create with the current
        /// menu text, set Modulo, then set the Visualizar, Incluir, Editar, Excluir and Executar
        /// names, then Add. A new ModuloPermissao is created before each block of assignments, so
        /// each Add gets its own entry.
        /// </summary>
        private void IncluirPermissoesDoSistema()
        {
            #region Cadastros

            // The menu text is passed to every ModuloPermissao built until the next reassignment
            // of menu, which is how entries are grouped under a menu. The region labels play no
            // part in this.
            string menu = "1 - Contas";
            // Full set of view, add, edit and delete names. The execute name is left as an empty
            // string here.
            ModuloPermissao _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Cadastro Conta";
            _modulo.VisualizarPermissaoNome = "Financeiro_ContaGet";
            _modulo.IncluirPermissaoNome = "Financeiro_ContaAdd";
            _modulo.EditarPermissaoNome = "Financeiro_ContaUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_ContaDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Execute-only pattern used throughout: the four CRUD names are empty strings and only
            // ExecutarPermissaoNome carries a permission. Roles and profile permissions are
            // compared against whatever Nome values ModuloPermissao exposes for these entries.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Ajustar Saldo";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_AjustarSaldo";
            this.Add(_modulo);

            #endregion

            #region Boletos

            // Menu for bank slip work. Every entry below up to the next menu reassignment is
            // stored with this text.
            menu = "2 - Boletos";

            // View, edit and delete names without an add name. Adding is left empty for this
            // entry, while the separate execute-only entries that follow cover the other slip
            // operations.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Boletos";
            _modulo.VisualizarPermissaoNome = "Financeiro_BoletoGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "Financeiro_BoletoUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_BoletoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // From here to the end of this menu, each entry is execute-only, one permission per
            // operation. The Modulo text is what users see for each one; only the
            // ExecutarPermissaoNome string takes part in matching.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Baixar boleto";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_DarBaixa";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Financeiro_Emitir boleto";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_EmitirBoleto";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Enviar Boletos por Email";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_EnviarEmail";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Processar Retorno de boleto";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_ProcessarRetorno";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Exportar Arquivo Retorno de boleto";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_BoletoArquivoExportarRetorno";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Gerar Remessa de Boleto";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_GerarRemessa";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Gerar boleto";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_GerarBoleto";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Manutenção Alterar";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_ManutencaoAlterar";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Manutenção Abatimento/Desconto";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_ManutencaoAbatimentoDesconto";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Manutenção Protestar/Sustar";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_ManutencaoProtestarSustar";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Listar Arquivos de Remessa e Retorno";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_BoletoListarRemessaERetorno";
            this.Add(_modulo);

            #endregion

            #region Notas Fiscais

            // Menu for service invoices and their lots. Reassigning menu starts a new group;
            // entries already added keep the menu text they were built with.
            menu = "3 - Notas fiscais";

            // View, edit and delete names without an add name, the same shape as the Boletos entry
            // above.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "RPS";
            _modulo.VisualizarPermissaoNome = "Financeiro_RpsGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "Financeiro_RpsUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_RpsDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Gerar Remessa de Lote";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_RpsGerarRemessa";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Processar Retorno de Lote";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_RpsProcessarRetorno";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Importar Xml de Nfse";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_RpsImportarNota";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Exportar Xml de Nfse";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_RpsExportarNota";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Registrar Nfse";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_RegistrarNota";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Emitir Nfse";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_EmitirNota";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Cancelar Nfse";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_CancelarNota";
            this.Add(_modulo);

            // Full CRUD set, unlike the RPS entry of this menu, which has no add name.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Serie Nfse";
            _modulo.VisualizarPermissaoNome = "Financeiro_SerieGet";
            _modulo.IncluirPermissaoNome = "Financeiro_SerieAdd";
            _modulo.EditarPermissaoNome = "Financeiro_SerieUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_SerieDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            #endregion

            #region Transações

            // Menu for transactions, the largest group in the catalogue, mixing full CRUD entries
            // with many execute-only ones.
            menu = "4 - Transações";

            // Recebimento and Pagamento below both carry the full CRUD set, with names following
            // the Get, Add, Update and Delete suffix pattern.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Recebimento";
            _modulo.VisualizarPermissaoNome = "Financeiro_RecebimentoGet";
            _modulo.IncluirPermissaoNome = "Financeiro_RecebimentoAdd";
            _modulo.EditarPermissaoNome = "Financeiro_RecebimentoUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_RecebimentoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Pagamento";
            _modulo.VisualizarPermissaoNome = "Financeiro_PagamentoGet";
            _modulo.IncluirPermissaoNome = "Financeiro_PagamentoAdd";
            _modulo.EditarPermissaoNome = "Financeiro_PagamentoUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_PagamentoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // View, edit and delete names without an add name.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Cobrança";
            _modulo.VisualizarPermissaoNome = "Financeiro_CobrancaGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "Financeiro_CobrancaUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_CobrancaDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // A run of execute-only entries follows, each a single action such as confirming or
            // moving entries between states.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Confirmar recebimento";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_ConfirmarRecebimento";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Confirmar pagamento";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_ConfirmarPagamento";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Movimentar para cobrança";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_EnviarRecebCobranca";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Movimentar cobrança para recebimento";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_EnviarCobrancaReceb";
            this.Add(_modulo);


            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Movimentar Lançamentos entre Contas";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_MoverLancamento";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Enviar Email Cobrança";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_EnviarEmailCobranca";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Enviar Email Recebimento";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_EnviarEmailRecebimento";
            this.Add(_modulo);

            // Periodic receipts and payments use Get, Add, Update and Delete. The entries after
            // them use other suffixes, so any role or profile string must be copied exactly as
            // written here.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Recebimento periódico";
            _modulo.VisualizarPermissaoNome = "Financeiro_RecebPeriodicoGet";
            _modulo.IncluirPermissaoNome = "Financeiro_RecebPeriodicoAdd";
            _modulo.EditarPermissaoNome = "Financeiro_RecebPeriodicoUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_RecebPeriodicoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Pagamento periódico";
            _modulo.VisualizarPermissaoNome = "Financeiro_PagPeriodicoGet";
            _modulo.IncluirPermissaoNome = "Financeiro_PagPeriodicoAdd";
            _modulo.EditarPermissaoNome = "Financeiro_PagPeriodicoUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_PagPeriodicoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Lançar recebimentos periódicos";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_LancarRecebPeriodico";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Lançar pagamentos periódicos";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_LancarPagPeriodico";
            this.Add(_modulo);

            // This entry uses Create rather than Add for its include name. An identity holding a
            // role spelled with Add would not match it in AplicarLimitacaoPermissoes.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Transferência periódica";
            _modulo.VisualizarPermissaoNome = "Financeiro_TransfPeriodicaGet";
            _modulo.IncluirPermissaoNome = "Financeiro_TransfPeriodicaCreate";
            _modulo.EditarPermissaoNome = "Financeiro_TransfPeriodicaUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_TransfPeriodicaDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Uses the TransfFreq prefix with Create, a different spelling from the
            // TransfPeriodica entry just above, so each needs its own role and profile string.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Transferência entre contas";
            _modulo.VisualizarPermissaoNome = "Financeiro_TransfFreqGet";
            _modulo.IncluirPermissaoNome = "Financeiro_TransfFreqCreate";
            _modulo.EditarPermissaoNome = "Financeiro_TransfFreqUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_TransfFreqDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Confirmar Transferência";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_ConfirmarTransferencia";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Restaurar Lançamento Excluído";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_RestaurarLancamento";
            this.Add(_modulo);
            
            // Three execute-only bulk-edit permissions follow, one each for entries, periodic
            // payments and periodic receipts.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Edição Múltipla de Lançamentos";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_EdicaoMultipla";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Edição Múltipla de Pagamentos Periódicos";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_PagPeriodico_EdicaoMultipla";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Edição Múltipla de Recebimentos Periódicos";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_RecebPeriodico_EdicaoMultipla";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Manutenção de Descrições de Lançamentos";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_ManutencaoDescricao";
            this.Add(_modulo);

            #endregion

            #region Configuracoes

            // Entries from here to the next reassignment are filed under this menu text, whatever
            // the surrounding region label says.
            menu = "5 - Cadastros";

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Contrato";
            _modulo.VisualizarPermissaoNome = "Financeiro_ContratoGet";
            _modulo.IncluirPermissaoNome = "Financeiro_ContratoAdd";
            _modulo.EditarPermissaoNome = "Financeiro_ContratoUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_ContratoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Edição Múltipla de Contratos";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_Contrato_EdicaoMultipla";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Centro de Custo";
            _modulo.VisualizarPermissaoNome = "Financeiro_CentroCustoGet";
            _modulo.IncluirPermissaoNome = "Financeiro_CentroCustoAdd";
            _modulo.EditarPermissaoNome = "Financeiro_CentroCustoUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_CentroCustoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Plano de Conta";
            _modulo.VisualizarPermissaoNome = "Financeiro_PlanoContaGet";
            _modulo.IncluirPermissaoNome = "Financeiro_PlanoContaAdd";
            _modulo.EditarPermissaoNome = "Financeiro_PlanoContaUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_PlanoContaDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Contato";
            _modulo.VisualizarPermissaoNome = "Financeiro_ContatoGet";
            _modulo.IncluirPermissaoNome = "Financeiro_ContatoAdd";
            _modulo.EditarPermissaoNome = "Financeiro_ContatoUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_ContatoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Usuário";
            _modulo.VisualizarPermissaoNome = "Financeiro_UsuarioGet";
            _modulo.IncluirPermissaoNome = "Financeiro_UsuarioAdd";
            _modulo.EditarPermissaoNome = "Financeiro_UsuarioUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_UsuarioDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Only view and edit names. Add, delete and execute are empty strings for this entry.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Pemissões de Perfil";
            _modulo.VisualizarPermissaoNome = "Financeiro_PermissoesGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "Financeiro_PermissoesUpdate";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // These names end in ViewGroup, AddGroup and EditGroup rather than the usual suffixes,
            // with no delete name.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Perfil";
            _modulo.VisualizarPermissaoNome = "Financeiro_PerfilViewGroup";
            _modulo.IncluirPermissaoNome = "Financeiro_PerfilAddGroup";
            _modulo.EditarPermissaoNome = "Financeiro_PerfilEditGroup";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Only view and delete names. Add, edit and execute are empty.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Preferências de usuário";
            _modulo.VisualizarPermissaoNome = "Financeiro_UsuarioAparenciaGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "Financeiro_UsuarioAparenciaDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // View, add and edit without a delete name.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Unidade Organizacional";
            _modulo.VisualizarPermissaoNome = "Financeiro_UnidadeOrganizacionalGet";
            _modulo.IncluirPermissaoNome = "Financeiro_UnidadeOrganizacionalAdd";
            _modulo.EditarPermissaoNome = "Financeiro_UnidadeOrganizacionalUpdate";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Descrições Adicionais";
            _modulo.VisualizarPermissaoNome = "Financeiro_DescricoesAdicionaisGet";
            _modulo.IncluirPermissaoNome = "Financeiro_DescricoesAdicionaisAdd";
            _modulo.EditarPermissaoNome = "Financeiro_DescricoesAdicionaisUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_DescricoesAdicionaisDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Parâmetros";
            _modulo.VisualizarPermissaoNome = "Financeiro_ParametroViewGroup";
            _modulo.IncluirPermissaoNome = "Financeiro_ParametroAddGroup";
            _modulo.EditarPermissaoNome = "Financeiro_ParametroEditGroup";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // This entry and the two after it carry names without the Financeiro_ prefix. Matching
            // is exact, so roles and profile permissions must use these unprefixed strings for the
            // actions to be found.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Regras para Conciliação Automática";
            _modulo.VisualizarPermissaoNome = "ConciliacaoAutomaticaRegraGet";
            _modulo.IncluirPermissaoNome = "ConciliacaoAutomaticaRegraAdd";
            _modulo.EditarPermissaoNome = "ConciliacaoAutomaticaRegraUpdate";
            _modulo.ExcluirPermissaoNome = "ConciliacaoAutomaticaRegraDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Condições para Agrupamento Extrato";
            _modulo.VisualizarPermissaoNome = "ConciliacaoCondicaoAgrupamentoGet";
            _modulo.IncluirPermissaoNome = "ConciliacaoCondicaoAgrupamentoAdd";
            _modulo.EditarPermissaoNome = "ConciliacaoCondicaoAgrupamentoUpdate";
            _modulo.ExcluirPermissaoNome = "ConciliacaoCondicaoAgrupamentoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Criação de Lançamentos de Conciliação";
            _modulo.VisualizarPermissaoNome = "ConciliacaoCriacaoLancamentoGet";
            _modulo.IncluirPermissaoNome = "ConciliacaoCriacaoLancamentoAdd";
            _modulo.EditarPermissaoNome = "ConciliacaoCriacaoLancamentoUpdate";
            _modulo.ExcluirPermissaoNome = "ConciliacaoCriacaoLancamentoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Service units, service types and measurements use short unprefixed names with the
            // Get, Add, Update and Delete suffixes.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Unidades de Serviços";
            _modulo.VisualizarPermissaoNome = "UnidadeGet";
            _modulo.IncluirPermissaoNome = "UnidadeAdd";
            _modulo.EditarPermissaoNome = "UnidadeUpdate";
            _modulo.ExcluirPermissaoNome = "UnidadeDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Tipos de Serviços";
            _modulo.VisualizarPermissaoNome = "TipoServicoGet";
            _modulo.IncluirPermissaoNome = "TipoServicoAdd";
            _modulo.EditarPermissaoNome = "TipoServicoUpdate";
            _modulo.ExcluirPermissaoNome = "TipoServicoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Medições";
            _modulo.VisualizarPermissaoNome = "MedicaoGet";
            _modulo.IncluirPermissaoNome = "MedicaoAdd";
            _modulo.EditarPermissaoNome = "MedicaoUpdate";
            _modulo.ExcluirPermissaoNome = "MedicaoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Execute-only, with an unprefixed name, unlike most execute permissions in this
            // catalogue.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Cancelamento de Medições";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "MedicaoCancelamento";
            this.Add(_modulo);

            #endregion

            #region Cadastros auxiliares

            // Menu for auxiliary registers. It follows the same per-entry pattern as the menus
            // above.
            menu = "6 - Cadastros auxiliares";

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Bancos";
            _modulo.VisualizarPermissaoNome = "Financeiro_TabelaBancosGet";
            _modulo.IncluirPermissaoNome = "Financeiro_TabelaBancosAdd";
            _modulo.EditarPermissaoNome = "Financeiro_TabelaBancosUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_TabelaBancosDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Forma de Pagamento";
            _modulo.VisualizarPermissaoNome = "Financeiro_TipoDocumentosGet";
            _modulo.IncluirPermissaoNome = "Financeiro_TipoDocumentosAdd";
            _modulo.EditarPermissaoNome = "Financeiro_TipoDocumentosUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_TipoDocumentosDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Only the edit name is filled; view, add, delete and execute are all empty strings.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Financeiro_Configurações";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "Financeiro_ConfiguracaoUpdate";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Uses Insert rather than Add for its include name, so a role spelled with Add would
            // not match it.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Grupo Gerencial";
            _modulo.VisualizarPermissaoNome = "Financeiro_GrupoGerencialGet";
            _modulo.IncluirPermissaoNome = "Financeiro_GrupoGerencialInsert";
            _modulo.EditarPermissaoNome = "Financeiro_GrupoGerencialUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_GrupoGerencialDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Contato tipo";
            _modulo.VisualizarPermissaoNome = "Financeiro_ContatoTipoGet";
            _modulo.IncluirPermissaoNome = "Financeiro_ContatoTipoAdd";
            _modulo.EditarPermissaoNome = "Financeiro_ContatoTipoUpdate";
            _modulo.ExcluirPermissaoNome = "Financeiro_ContatoTipoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Group-suffixed names again, now including DeleteGroup for the delete name.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Tipo de Telefone";
            _modulo.VisualizarPermissaoNome = "Financeiro_TipoTelefoneViewGroup";
            _modulo.IncluirPermissaoNome = "Financeiro_TipoTelefoneAddGroup";
            _modulo.EditarPermissaoNome = "Financeiro_TipoTelefoneEditGroup";
            _modulo.ExcluirPermissaoNome = "Financeiro_TipoTelefoneDeleteGroup";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Execute-only entry inside a menu that otherwise holds mostly full CRUD registers.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Banco de Dados";
            _modulo.VisualizarPermissaoNome = "";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "Financeiro_ConfigBancoDeDados";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Empresa CNAE";
            _modulo.VisualizarPermissaoNome = "Financeiro_EmpresaCnaeViewGroup";
            _modulo.IncluirPermissaoNome = "Financeiro_EmpresaCnaeAddGroup";
            _modulo.EditarPermissaoNome = "Financeiro_EmpresaCnaeEditGroup";
            _modulo.ExcluirPermissaoNome = "Financeiro_EmpresaCnaeDeleteGroup";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Empresa CNAE Serviços";
            _modulo.VisualizarPermissaoNome = "Financeiro_EmpresaCnaeServicoViewGroup";
            _modulo.IncluirPermissaoNome = "Financeiro_EmpresaCnaeServicoAddGroup";
            _modulo.EditarPermissaoNome = "Financeiro_EmpresaCnaeServicoEditGroup";
            _modulo.ExcluirPermissaoNome = "Financeiro_EmpresaCnaeServicoDeleteGroup";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Unprefixed names with the standard suffix pattern.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Codigo de Verificação de RPS (AIDF)";
            _modulo.VisualizarPermissaoNome = "RpsCodigoVerificacaoGet";
            _modulo.IncluirPermissaoNome = "RpsCodigoVerificacaoAdd";
            _modulo.EditarPermissaoNome = "RpsCodigoVerificacaoUpdate";
            _modulo.ExcluirPermissaoNome = "RpsCodigoVerificacaoDelete";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);


            #endregion

            #region Relatorios

            // Menu for reports and charts. Every entry here fills only VisualizarPermissaoNome, so
            // each has view alone, and the other four names are empty.
            menu = "7 - Relatório e gráficos";

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Relatório por centro de custo";
            _modulo.VisualizarPermissaoNome = "Financeiro_RelatorioPlanoCustoGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Relatório de NFS-e";
            _modulo.VisualizarPermissaoNome = "Financeiro_RelatorioNfseGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Relatório de NFSE recebidas";
            _modulo.VisualizarPermissaoNome = "Financeiro_RelatorioNfseRecebidaGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Gráfico de pagamentos";
            _modulo.VisualizarPermissaoNome = "Financeiro_GraficoPagamentosGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Gráfico de pagamentos e recebimentos";
            _modulo.VisualizarPermissaoNome = "Financeiro_GraficoPagamentosRecebimentosGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Unprefixed view name, unlike the other entries in this menu.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Gráfico de plano de conta";
            _modulo.VisualizarPermissaoNome = "RelatorioPlanoContaGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Pesquisa de Lançamentos";
            _modulo.VisualizarPermissaoNome = "Financeiro_PesquisaLancamentosGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Fechamento de Comissões";
            _modulo.VisualizarPermissaoNome = "Financeiro_FechamentoComissoesGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Relatório de Medições";
            _modulo.VisualizarPermissaoNome = "Financeiro_RelatorioMedicoesGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            // Last entry added; after this the catalogue is complete, and the constructor moves on
            // to the permission checks.
            _modulo = new ModuloPermissao(menu);
            _modulo.Modulo = "Relatório de Logs Sql";
            _modulo.VisualizarPermissaoNome = "Financeiro_RelatorioLogSqlGet";
            _modulo.IncluirPermissaoNome = "";
            _modulo.EditarPermissaoNome = "";
            _modulo.ExcluirPermissaoNome = "";
            _modulo.ExecutarPermissaoNome = "";
            this.Add(_modulo);

            #endregion
        }

        #endregion

        /// <summary>
        /// Sets PermiteAlterar on every action of every module from the roles of the current
        /// identity. An action gets true when any role equals its Nome, otherwise false, so the
        /// result never depends on the value the flag held before. With an empty roles array every
        /// action ends up false.
        /// </summary>
        private void AplicarLimitacaoPermissoes()
        {
            // Read once, before the loops, from the static UserIdentity rather than from the
            // profile being edited. The limit therefore follows who is logged in, not whose
            // permissions are shown.
            string[] roles = PrincipalLibrary.Security.Principal.UserIdentity.Roles;
            bool perfilFoiEncontrado = false;

            foreach (var modulo in this)
            {
                foreach (var acao in modulo.ListaAcoes)
                {
                    // Reset for each action so that a match on an earlier action cannot carry over
                    // and leave a later unmatched action marked true.
                    perfilFoiEncontrado = false;
                    foreach (var role in roles)
                    {
                        // Ordinal, case-sensitive string comparison. Assuming an action whose Nome
                        // is "Financeiro_ContaGet", a role "financeiro_contaget" would not match,
                        // and PermiteAlterar would become false.
                        if (role == acao.Nome)
                        {
                            acao.PermiteAlterar = true;
                            perfilFoiEncontrado = true;
                            // Stops at the first matching role, so duplicate roles change nothing.
                            // The cost is at most actions times roles comparisons.
                            break;
                        }
                    }

                    // Sets false explicitly rather than relying on a default, so the flag always
                    // reflects this check alone.
                    if (!perfilFoiEncontrado)
                    {
                        acao.PermiteAlterar = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sets Ativo on every action from _perfilPermissaoList, with the same match-then-reset
        /// pattern as AplicarLimitacaoPermissoes but comparing each entry's Permissao to the
        /// action's Nome. An empty profile list leaves every action inactive. A null list would
        /// throw at the inner foreach as soon as any module has an action.
        /// </summary>
        private void AplicarPermissoesUsuarioSelecionado()
        {
            bool perfilFoiEncontrado = false;
            foreach (var modulo in this)
            {
                foreach (var acao in modulo.ListaAcoes)
                {
                    perfilFoiEncontrado = false;
                    // Linear scan of the profile list for each action, stopping at the first equal
                    // Permissao, so duplicate permissions in the list are harmless.
                    foreach (var perfilPermissao in _perfilPermissaoList)
                    {
                        // Exact string equality, so a profile permission stored with different
                        // case or without the Financeiro_ prefix would not switch the action on.
                        if (perfilPermissao.Permissao == acao.Nome)
                        {
                            acao.Ativo = true;
                            perfilFoiEncontrado = true;
                            break;
                        }
                    }

                    // Unmatched actions are set false explicitly, so Ativo depends only on this
                    // list and not on any earlier value.
                    if (!perfilFoiEncontrado)
                    {
                        acao.Ativo = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Switches on every action the current identity may change, and leaves the others as they
        /// are. Assuming actions named "Financeiro_ContaGet" and "Financeiro_ContaAdd", roles
        /// {"Financeiro_ContaGet"} and a profile holding only "Financeiro_ContaAdd": ContaGet
        /// becomes active, and ContaAdd stays active.
        /// </summary>
        public void MarcarTodos()
        {
            foreach (var modulo in this)
            {
                foreach (var acao in modulo.ListaAcoes)
                {
                    // The PermiteAlterar guard keeps the bulk action within the limit set at
                    // construction; actions the identity cannot change keep the Ativo value they
                    // were given from the profile list.
                    if (acao.PermiteAlterar)
                    {
                        acao.Ativo = true;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of MarcarTodos. In the same example ContaGet becomes inactive, while ContaAdd
        /// stays active, because the identity lacks that role and the guard skips it.
        /// </summary>
        public void DesmarcarTodos()
        {
            foreach (var modulo in this)
            {
                foreach (var acao in modulo.ListaAcoes)
                {
                    // Without this guard a user could clear permissions they are not allowed to
                    // change, undoing the limit applied in the constructor.
                    if (acao.PermiteAlterar)
                    {
                        acao.Ativo = false;
                    }
                }
            }
        }
    }
}
