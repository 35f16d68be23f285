/*
 * Keeps three bound lists for reconciling a bank statement against financial entries: unmatched
 * statement items, unmatched financial entries, and matched statement items, each holding the
 * entries it was matched to. Statement lines arrive one at a time or from an OfxLibrary Extract. A
 * line whose description equals an active grouping condition, and which shares date and
 * description with an earlier shown line, is merged into that line. Matching happens by a hash
 * saved during an earlier reconciliation, by active automatic rules evaluated with
 * DynamicExpresso, by manual selection, or by creating new entries from creation rules; each match
 * saves the entry record and moves the items from the unmatched lists to the matched one. The
 * sorting methods replace the bound list instances, so a bound view must re-read the properties
 * after any call that sorts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OtimizaCoreSF;
using System.Security.Cryptography;


using CoreLibrary.Business;
using CoreLibrary;

using OfxLibrary.Entities;
using OfxLibrary;
using System.ComponentModel;
using PrincipalLibrary;
using FinanceiroLibrary.Lancamentos;
using FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCondicoesAgrupamentos;
using FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoCriacaoLancamentos;
using FinanceiroLibrary.ConciliacaoBancaria.ConciliacaoAutomaticaRegras;
using Otimiza.Serialization;
using Mensagens;
using PrincipalLibrary.Security;
using DynamicExpresso;

namespace FinanceiroLibrary.ConciliacaoBancaria
{
    public class Conciliacao
    {
        #region Propriedades Encapsuladas (PppE)
        public Guid UnidadeOrganizacionalId{get{ return _unidadeOrganizacionalId; }}
        public Guid ContaBancariaId{ get { return _contaBancariaId; } }
        public DateTime DataInicio { get { return _dataInicio; } }
        public DateTime DataTermino { get { return _dataTermino; } }
        public string ExtratoIdentificacaoBanco { get { return _extratoIdentificacaoBanco; } }
        public string ExtratoIdentificacaoConta { get { return _extratoIdentificacaoConta; } }
        /// <summary>
        /// Setting these replaces only the bound list; the internal lists used for duplicate checks
        /// and lookups keep their contents.
        /// </summary>
        public BindingList<ExtratoInfo> LancamentosExtrato { get { return _lancamentosExtrato; } set { _lancamentosExtrato = value; } }
        public BindingList<FinanceiroInfo> LancamentosFinanceiro { get { return _lancamentosFinanceiro; } set { _lancamentosFinanceiro = value; } }
        public BindingList<ExtratoInfo> LancamentosExtratoConciliados { get { return _lancamentosExtratoConciliados; } set { _lancamentosExtratoConciliados = value; } }
        #endregion

        #region Variáveis internas
        private Guid _unidadeOrganizacionalId;
        private Guid _contaBancariaId;
        /// <summary>
        /// Both dates stay at today until AdicionarLancamentosExtrato copies the extract period.
        /// </summary>
        private DateTime _dataInicio = DateTime.Today;
        private DateTime _dataTermino = DateTime.Today;
        /// <summary>
        /// Filled from the extract's BankInfo by AdicionarLancamentosExtrato.
        /// </summary>
        private string _extratoIdentificacaoBanco = string.Empty;
        private string _extratoIdentificacaoConta = string.Empty;

        /// <summary>
        /// Every financial entry added so far, matched or not. It backs the duplicate check by Id
        /// and the lookups on update, while the bound list drops matched entries.
        /// </summary>
        private List<FinanceiroInfo> _lancamentosFinanceiroListaInterna = new List<FinanceiroInfo>();
        /// <summary>
        /// Receives every statement line as it is added, including lines that are later merged into
        /// a grouped item.
        /// </summary>
        private List<ExtratoInfo> _lancamentosExtratoListaInterna = new List<ExtratoInfo>();

        /// <summary>
        /// Unmatched statement items; a group of merged lines appears here once, as the line that
        /// came first.
        /// </summary>
        private BindingList<ExtratoInfo> _lancamentosExtrato = new BindingList<ExtratoInfo>();
        /// <summary>
        /// Unmatched financial entries; matched entries are removed and come back when their
        /// statement item is unmatched.
        /// </summary>
        private BindingList<FinanceiroInfo> _lancamentosFinanceiro = new BindingList<FinanceiroInfo>();
        /// <summary>
        /// Matched statement items; each one lists its entries in LancamentosConciliados.
        /// </summary>
        private BindingList<ExtratoInfo> _lancamentosExtratoConciliados = new BindingList<ExtratoInfo>();
        #endregion

        #region Construtor
        /// <summary>
        /// The bank account id is written as the control account of each entry that is matched or
        /// created; the unit id is only exposed.
        /// </summary>
        public Conciliacao(Guid unidadeOrganizacionalId, Guid contaBancariaId)
        {
            _unidadeOrganizacionalId = unidadeOrganizacionalId;
            _contaBancariaId = contaBancariaId;
        }
        #endregion

        #region Métodos

        #region Adicionar Lançamentos

        /// <summary>
        /// Adiciona aos lançamentos do extrato o item fornecido
        /// </summary>
        /// <param name="extratoItem">Item a ser adicionado</param>
        /// <returns>Mensagem com o resultado do processamento do item</returns>
        public Mensagem AdicionarLancamentoExtrato(ExtratoInfo extratoItem)
        {
            // The raw line is stored even when grouping merges it into an earlier item, or when
            // loading the grouping conditions fails and it is never shown.
            _lancamentosExtratoListaInterna.Add(extratoItem);
            return ProcessarAgrupamento(extratoItem);
        }
        /// <summary>
        /// Records the extract period and the bank and account ids, then converts each transaction
        /// and adds it. It stops at the first failing message, so transactions added before that
        /// stay added. With no transactions it returns a new default Mensagem.
        /// </summary>
        public Mensagem AdicionarLancamentosExtrato(Extract listaLancamentosExtrato)
        {
            _dataInicio = listaLancamentosExtrato.DateStart;
            _dataTermino = listaLancamentosExtrato.DateEnd;
            _extratoIdentificacaoBanco = listaLancamentosExtrato.BankInfo.BankID;
            _extratoIdentificacaoConta = listaLancamentosExtrato.BankInfo.AccountID;

            Mensagem mensagem = new Mensagem();
            // Ordem is the position in the extract, so the third transaction gets 2. Sorting by
            // Ordem puts the extract order back after an item is unmatched.
            int i = 0;
            foreach(Transaction trans in listaLancamentosExtrato.Transactions)
            {
                ExtratoInfo extratoItem = new ExtratoInfo();
                extratoItem.Ordem = i;
                extratoItem.Data = trans.DatePosted;
                extratoItem.Descricao = trans.Memo;
                // Any transaction type other than CREDIT becomes a debit.
                extratoItem.LancamentoTipo = trans.Type == TransactionType.CREDIT ? LancamentoTipoEnum.Credito : LancamentoTipoEnum.Debito;
                extratoItem.Operacao = trans.CheckNum;
                extratoItem.Valor = trans.TransactionAmount;
                // The FitID identifies the transaction, and the hash is what
                // LocalizarItensConciliadosPreviamente compares with entries saved earlier.
                extratoItem.TransacaoId = trans.FitID;
                extratoItem.TransacaoHash = trans.Hash;
                
                mensagem = AdicionarLancamentoExtrato(extratoItem);
                if (!mensagem.Sucesso)
                {
                    return mensagem;
                }
                i++;
            }
            return mensagem;
        }
        /// <summary>
        /// Adiciona aos lançamentos financeiros o item fornecido
        /// </summary>
        /// <param name="financeiroItem">Item a ser adicionado</param>
        /// <returns>true se item adicionado. false se item já existia em lançamentos.</returns>
        public bool AdicionarLancamentoFinanceiro(FinanceiroInfo financeiroItem)
        {
            // Duplicates are found by Id through FinanceiroInfoComparer, checked against every
            // entry ever added. An entry that was matched and removed from the bound list
            // therefore cannot be added a second time.
            if (!_lancamentosFinanceiroListaInterna.Contains(financeiroItem, new FinanceiroInfoComparer()))
            {
                _lancamentosFinanceiroListaInterna.Add(financeiroItem);
                _lancamentosFinanceiro.Add(financeiroItem);  
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adiciona aos lançamentos financeiros o item fornecido
        /// </summary>
        /// <param name="lancamentoInfo">Lançamento a ser adicionado</param>
        /// <returns>Item financeiro criado a partir do lançamento.</returns>
        public FinanceiroInfo AdicionarLancamentoFinanceiro(Lancamento lancamentoInfo)
        {
            FinanceiroInfo financeiroItem = new FinanceiroInfo();
            CopiarDados(lancamentoInfo, financeiroItem);
            // The new copy is returned even when an entry with the same Id already existed and
            // this copy was not added.
            AdicionarLancamentoFinanceiro(financeiroItem);
            return financeiroItem;
        } 

        /// <summary>
        /// Adds each entry in turn; entries whose Id is already present are skipped without notice.
        /// </summary>
        public void AdicionarLancamentosFinanceiro(IList<Lancamento> lancamentoListInfo)
        {
            foreach (Lancamento item in lancamentoListInfo)
            {
                AdicionarLancamentoFinanceiro(item);
            }
        }
        /// <summary>
        /// Copies the displayed fields from a Lancamento onto a FinanceiroInfo. Several names
        /// differ between the two types, such as CentroCustoNome to CentroCusto,
        /// ContaCapitalDestinoNome to ContaDestinoNome and PlanoContaNome to PlanoConta. It both
        /// fills new items and refreshes existing ones in place, so the lists keep the same object.
        /// </summary>
        private void CopiarDados(Lancamento lancamentoInfoDadosOrigem, FinanceiroInfo financeiroInfoDadosDestino)
        {
            financeiroInfoDadosDestino.Agencia = lancamentoInfoDadosOrigem.Agencia;
            financeiroInfoDadosDestino.Banco = lancamentoInfoDadosOrigem.Banco;
            financeiroInfoDadosDestino.CentroCusto = lancamentoInfoDadosOrigem.CentroCustoNome;
            financeiroInfoDadosDestino.ChequeNumero = lancamentoInfoDadosOrigem.ChequeNumero;
            financeiroInfoDadosDestino.Conta = lancamentoInfoDadosOrigem.Conta;
            financeiroInfoDadosDestino.ContaControleNome = lancamentoInfoDadosOrigem.ContaControleNome;
            financeiroInfoDadosDestino.ContaDestinoNome = lancamentoInfoDadosOrigem.ContaCapitalDestinoNome;
            financeiroInfoDadosDestino.ContaTipoDescricao = lancamentoInfoDadosOrigem.ContaControleTipoDescricao;
            financeiroInfoDadosDestino.ContatoCpfCnpj = lancamentoInfoDadosOrigem.ContatoCpfCnpj;
            financeiroInfoDadosDestino.ContatoNomeRazaoSocial = lancamentoInfoDadosOrigem.ContatoNomeRazaoSocial;
            financeiroInfoDadosDestino.ContratoNumero = lancamentoInfoDadosOrigem.ContratoNumero;
            financeiroInfoDadosDestino.Data = lancamentoInfoDadosOrigem.Data.Value;
            financeiroInfoDadosDestino.Descricao = lancamentoInfoDadosOrigem.Descricao;
            financeiroInfoDadosDestino.DocumentoNumero = lancamentoInfoDadosOrigem.DocumentoNumero;
            financeiroInfoDadosDestino.DocumentoTipoNome = lancamentoInfoDadosOrigem.DocumentoTipoNome;
            financeiroInfoDadosDestino.Id = lancamentoInfoDadosOrigem.Id;
            financeiroInfoDadosDestino.InformacaoFaturamento = lancamentoInfoDadosOrigem.InformacaoFaturamento;
            financeiroInfoDadosDestino.LancamentoTipo = lancamentoInfoDadosOrigem.LancamentoTipo;
            financeiroInfoDadosDestino.NotaFiscalNumero = lancamentoInfoDadosOrigem.NotaFiscalNumero;
            financeiroInfoDadosDestino.NumeroPedido = lancamentoInfoDadosOrigem.NumeroPedido;
            financeiroInfoDadosDestino.Observacoes = lancamentoInfoDadosOrigem.Observacoes;
            financeiroInfoDadosDestino.PlanoConta = lancamentoInfoDadosOrigem.PlanoContaNome;
            financeiroInfoDadosDestino.Referencia = lancamentoInfoDadosOrigem.Referencia;
            financeiroInfoDadosDestino.Sequencia = lancamentoInfoDadosOrigem.Sequencia;
            financeiroInfoDadosDestino.Valor = lancamentoInfoDadosOrigem.Valor;
            financeiroInfoDadosDestino.ValorPrevisto = lancamentoInfoDadosOrigem.ValorPrevisto;
            // Carrying the hash over lets LocalizarItensConciliadosPreviamente recognise an entry
            // that was already matched to a statement item.
            financeiroInfoDadosDestino.ConciliacaoTransacaoHash = lancamentoInfoDadosOrigem.ConciliacaoTransacaoHash;
        }

        /// <summary>
        /// Refreshes in place the item with the same Id and returns true, or returns false when no
        /// such item was ever added. It searches the internal list, so matched entries are found
        /// too.
        /// </summary>
        public bool AtualizarLancamentoFinanceiro(Lancamento lancamentoInfo)
        {
            FinanceiroInfo financeiroItem = _lancamentosFinanceiroListaInterna.Find(x => x.Id == lancamentoInfo.Id);

            if (financeiroItem == null)
            {
                return false;
            }

            CopiarDados(lancamentoInfo, financeiroItem);
            return true;
        }
        /// <summary>
        /// Brings the entries in line with a new set. Entries whose Id is missing from the set are
        /// unmatched if needed and then removed; the others are refreshed or added. Finally the
        /// bound list is sorted again by date and sequence.
        /// </summary>
        public void AtualizarListaLancamentosFinanceiro(IList<Lancamento> lancamentosFinanceiroList)
        {
            List<Lancamento> lancamentosFinanceiroListInterna = new List<Lancamento>(lancamentosFinanceiroList); 
            List<FinanceiroInfo> lancamentosFinanceiroDeletar = new List<FinanceiroInfo>();

            // Entries to delete are collected first, because removing from a List while
            // enumerating it throws.
            foreach (FinanceiroInfo itemExistente in _lancamentosFinanceiroListaInterna)
            {
                if(lancamentosFinanceiroListInterna.Find(x=>x.Id == itemExistente.Id) == null)
                {
                    lancamentosFinanceiroDeletar.Add(itemExistente);
                } 
            }
 
            // A statement item linked to several deleted entries is collected only once, so it is
            // not unmatched twice.
            List<ExtratoInfo> extratoDesconciliar = new List<ExtratoInfo>();
            foreach (FinanceiroInfo itemParaDeletar in lancamentosFinanceiroDeletar)
            {
                foreach (ExtratoInfo itemExtratoConciliado in _lancamentosExtratoConciliados)
                {
                    if (itemExtratoConciliado.LancamentosConciliados.Contains(itemParaDeletar) && !extratoDesconciliar.Contains(itemExtratoConciliado))
                    {
                        extratoDesconciliar.Add(itemExtratoConciliado);
                    }
                }
            }

            // Unmatching runs before removal, so the deleted entries first return to the bound
            // list and are then removed from it. Unmatching an item also returns its other
            // entries, not only the deleted ones.
            foreach (ExtratoInfo extrato in extratoDesconciliar)
            {
                DesconciliarItem(extrato);
            }

            foreach (FinanceiroInfo item in lancamentosFinanceiroDeletar)
            {
                _lancamentosFinanceiroListaInterna.Remove(item);
                _lancamentosFinanceiro.Remove(item);
            }

            // Refreshes by Id where the entry exists, and otherwise adds it as a new entry.
            foreach(Lancamento item in lancamentosFinanceiroListInterna)
            {
                if (!AtualizarLancamentoFinanceiro(item))
                {
                    AdicionarLancamentoFinanceiro(item);
                }
            }
            OrdenarListaLancamentosFinanceiro();
        }
        /// <summary>
        /// Sorts by date and then by sequence into a new BindingList, so a binding to the old
        /// instance no longer sees changes.
        /// </summary>
        private void OrdenarListaLancamentosFinanceiro()
        {
            List<FinanceiroInfo> lancamentosTemp = _lancamentosFinanceiro.OrderBy(x => x.Data).ThenBy(x => x.Sequencia).ToList();
            _lancamentosFinanceiro = new BindingList<FinanceiroInfo>(lancamentosTemp);            
        }
        #endregion

        #region Adicionar Lançamentos
         
        /// <summary>
        /// Loads the active grouping conditions for the user's GrupoGerencialId. If a condition's
        /// CondicaoExtrato equals the line's description exactly, the line is merged into the first
        /// shown unmatched item with the same date and description; otherwise the line is shown as
        /// its own item. A loading failure returns before the line reaches the shown list.
        /// </summary>
        private Mensagem ProcessarAgrupamento(ExtratoInfo transacaoInfo)
        {
            ConciliacaoCondicaoAgrupamentoViewListInfo list;
            Mensagem mensagem = ConciliacaoCondicaoAgrupamentoViewListInfo.TryGetAtivosByGrupoGerencial(Principal.UserIdentity.GrupoGerencialId, out list);
            if (!mensagem.Sucesso)
            {
                return mensagem;
            }

            bool itemAgrupado = false;

            if (list.Any(x => x.CondicaoExtrato.Equals(transacaoInfo.Descricao)))
            {
                // Only the shown unmatched list is searched, so a line never joins an item that is
                // already matched.
                IEnumerable<ExtratoInfo> lancamentosSimilares = _lancamentosExtrato.Where(item => item.Data == transacaoInfo.Data && item.Descricao == transacaoInfo.Descricao);
                if (lancamentosSimilares.Count() > 0)
                {
                    ExtratoInfo transacaoAgrupar = lancamentosSimilares.First();
                    // On the first merge, a clone of the item as it stands becomes the group's
                    // first member. This keeps its own value, operation and hash before they are
                    // overwritten.
                    if (transacaoAgrupar.TransacoesAgrupadas.Count == 0)
                    {
                        ExtratoInfo clone = Otimiza.Serialization.ObjectCloner.Clone<ExtratoInfo>(transacaoAgrupar);
                        transacaoAgrupar.TransacoesAgrupadas.Add(clone);
                    }
                    transacaoAgrupar.TransacoesAgrupadas.Add(transacaoInfo);
                    // The values are added without regard to credit or debit. For example, lines
                    // of 10.00 and 5.50 on the same date become one item of 15.50 with two
                    // members.
                    transacaoAgrupar.Valor += transacaoInfo.Valor;
                    // The operation code is cleared, because the item no longer stands for a
                    // single transaction.
                    transacaoAgrupar.Operacao = string.Empty;
                    AtualizarHashExtratoItemAgrupado(transacaoAgrupar);
                    itemAgrupado = true;
                }
            }

            if (!itemAgrupado)
            {
                _lancamentosExtrato.Add(transacaoInfo);
            }

            return mensagem;
        }
        /// <summary>
        /// Joins hashes with "|" and stores the Base64 SHA-1 of the UTF-8 text as the item's hash.
        /// It starts from the item's current hash and appends the members from index 1 on, skipping
        /// the clone at index 0. After lines h1 and h2 the hash is SHA-1 of "h1|h2". A third line
        /// hashes that result followed by "|h2|h3", so the value chains through the earlier merges.
        /// </summary>
        private void AtualizarHashExtratoItemAgrupado(ExtratoInfo extratoItem)
        {
            string hashBase = extratoItem.TransacaoHash;

            for (int i = 1; i < extratoItem.TransacoesAgrupadas.Count; i++)
            {
                ExtratoInfo item = extratoItem.TransacoesAgrupadas[i];
                hashBase = hashBase + "|" + item.TransacaoHash;
            }

            UTF8Encoding encoding = new UTF8Encoding();
            byte[] encodedString = encoding.GetBytes(hashBase);
            string result = String.Empty;

            using (var sha1 = new SHA1Managed())
            {
                result = Convert.ToBase64String(sha1.ComputeHash(encodedString));

            }
            extratoItem.TransacaoHash = result;
        }
        #endregion

        #region Conciliação Automatica
        /// <summary>
        /// Matches unmatched statement items to entries with the same date whose
        /// ConciliacaoTransacaoHash equals the item's TransacaoHash. Signed amounts, credit
        /// positive and debit negative, are summed in list order until they equal the item's signed
        /// value. For example, a debit item of 100 matches debit entries of 60 and then 40, with
        /// the running sum going -60 then -100. Returns true if any entry had a matching hash, even
        /// when no sum matched.
        /// </summary>
        public bool LocalizarItensConciliadosPreviamente()
        {
            bool itemProcessado = false;
            // Matches are collected here and moved at the end, because ConciliarLista removes
            // items from the lists this loop enumerates.
            List<ExtratoInfo> listaConciliados = new List<ExtratoInfo>();
            List<FinanceiroInfo> financeiroConciliado = new List<FinanceiroInfo>();

            foreach (ExtratoInfo extratoItem in _lancamentosExtrato)
            {
                decimal valorBruto = extratoItem.Valor * (extratoItem.LancamentoTipo == LancamentoTipoEnum.Credito ? 1 : -1);
                decimal acumulador = 0;
                List<FinanceiroInfo> listaLancamentos = new List<FinanceiroInfo>();

                foreach (FinanceiroInfo lancamento in _lancamentosFinanceiro)
                {
                    // An entry already used by an earlier item in this pass is skipped by Id.
                    // Entries counted toward a sum that never matched remain free for later items.
                    if(extratoItem.Data == lancamento.Data && extratoItem.TransacaoHash == lancamento.ConciliacaoTransacaoHash
                       &&!financeiroConciliado.Exists(s=>s.Id == lancamento.Id))
                    {
                        itemProcessado = true;
                        acumulador += lancamento.Valor * (lancamento.LancamentoTipo == LancamentoTipoEnum.Credito ? 1 : -1);
                        listaLancamentos.Add(lancamento);

                        if (valorBruto == acumulador)
                        {
                            VincularConciliados(extratoItem, listaLancamentos);
                            listaConciliados.Add(extratoItem);
                            financeiroConciliado.AddRange(listaLancamentos);
                            break;
                        }
                    }
                }
            }
            // Moves the matched items and their entries; the matched list is not sorted again
            // here.
            ConciliarLista(listaConciliados);
            return itemProcessado;
        }
        /// <summary>
        /// Applies each active automatic rule for the user's GrupoGerencialId in the order the list
        /// returns them. Each rule works on whatever is still unmatched after the previous rule.
        /// The first rule that fails to evaluate stops the run and leaves the earlier matches in
        /// place. The matched list is sorted only on success.
        /// </summary>
        public Mensagem ExecutarConciliacaoAutomatica()
        {
            ConciliacaoAutomaticaRegraViewListInfo list;
            Mensagem mensagem = ConciliacaoAutomaticaRegraViewListInfo.TryGetAtivosByGrupoGerencial(Principal.UserIdentity.GrupoGerencialId, out list);
            if (!mensagem.Sucesso)
            {
                return mensagem;
            }

            foreach (ConciliacaoAutomaticaRegraViewChildInfo regra in list)
            {
                mensagem = ConciliarComRegras(regra);
                if (!mensagem.Sucesso)
                {
                    return mensagem;
                }
            }

            OrdenarListaExtratoConciliado();
            return mensagem;
        }
        /// <summary>
        /// Evaluates one rule with DynamicExpresso. CondicaoExtrato filters statement items with
        /// Extrato bound, and an empty condition lets every item through. CondicaoLancamento
        /// selects candidate entries with Extrato and Lancamento bound. Without grouping, the first
        /// candidate with an equal value, or any candidate flagged ValorPrevisto, matches alone.
        /// With grouping, candidates are summed in list order until the sum equals the item's
        /// value. An evaluation error returns a failure naming the rule; matches already made by
        /// this rule are saved but not moved.
        /// </summary>
        private Mensagem ConciliarComRegras(ConciliacaoAutomaticaRegraViewChildInfo conciliacaoAutomaticaRegraViewChildInfo)
        {
            // The rule's condition is put in parentheses so the added type check applies to all of
            // it. For example, "a || b" becomes "(a || b) && …".
            string condicaoLancamento = "(" + conciliacaoAutomaticaRegraViewChildInfo.CondicaoLancamento + ") && Lancamento.LancamentoTipoAbreviado == Extrato.LancamentoTipoAbreviado";
            Mensagem mensagem = new Mensagem();

            Interpreter interextrato = new Interpreter();
            // Referencing StringComparison lets rule text use values such as
            // StringComparison.OrdinalIgnoreCase.
            interextrato.Reference(typeof(StringComparison));
            
            List<ExtratoInfo> listaConciliados = new List<ExtratoInfo>();
            List<FinanceiroInfo> financeiroConciliado = new List<FinanceiroInfo>();

            foreach (ExtratoInfo extratoItem in _lancamentosExtrato)
            {
                Parameter paramExtrato = new Parameter("Extrato", extratoItem);
                bool executar = true;
                if (conciliacaoAutomaticaRegraViewChildInfo.CondicaoExtrato != string.Empty)
                {
                    try
                    {
                        // The result is cast to bool inside the try, so an expression of another
                        // type is reported in the same way as a syntax error.
                        executar = (bool)interextrato.Eval(conciliacaoAutomaticaRegraViewChildInfo.CondicaoExtrato, paramExtrato);
                    }
                    catch (Exception ex)
                    {
                        return new Mensagem(string.Format(MensagemErro.FalhaAoInterpretarRegra, conciliacaoAutomaticaRegraViewChildInfo.Nome, ex.Message));
                    }
                }
                
                if (executar)
                {
                    decimal acumulador = 0;    
                    List<FinanceiroInfo> listaLancamentos = new List<FinanceiroInfo>();

                    foreach (FinanceiroInfo lancamento in _lancamentosFinanceiro)
                    {
                        // Entries already taken by an earlier item under this rule are skipped.
                        if (!financeiroConciliado.Contains(lancamento))
                        {
                            Parameter paramLancamento = new Parameter("Lancamento", lancamento);
                            Parameter[] paramList = { paramExtrato, paramLancamento };

                            bool conciliar = true;
                            try
                            {
                                conciliar = (bool)interextrato.Eval(condicaoLancamento, paramList);
                            }
                            catch (Exception ex)
                            {
                                return new Mensagem(string.Format(MensagemErro.FalhaAoInterpretarRegra, conciliacaoAutomaticaRegraViewChildInfo.Nome, ex.Message));
                            }

                            if (conciliar)
                            {
                                if (!conciliacaoAutomaticaRegraViewChildInfo.AgruparLancamentos)
                                {
                                    // A ValorPrevisto entry matches whatever its value and takes
                                    // the statement value, which AplicarConciliacao then saves as
                                    // ValorBruto.
                                    if (extratoItem.Valor == lancamento.Valor || lancamento.ValorPrevisto)
                                    {
                                        lancamento.Valor = extratoItem.Valor;

                                        listaLancamentos.Add(lancamento);
                                        VincularConciliados(extratoItem, listaLancamentos);
                                        listaConciliados.Add(extratoItem);
                                        financeiroConciliado.AddRange(listaLancamentos);
                                        break;
                                    }
                                }
                                else
                                {
                                    // Unlike the hash pass, these values are added unsigned, and
                                    // the added type clause keeps candidates of the item's own
                                    // type. For example, an item of 150 matches entries of 100 and
                                    // 50 found in that order. A running sum that never equals 150
                                    // leaves the item unmatched.
                                    acumulador += lancamento.Valor;
                                    
                                    listaLancamentos.Add(lancamento);

                                    if (extratoItem.Valor == acumulador)
                                    {
                                        VincularConciliados(extratoItem, listaLancamentos);
                                        listaConciliados.Add(extratoItem);
                                        financeiroConciliado.AddRange(listaLancamentos);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            ConciliarLista(listaConciliados);
            return mensagem; 
        } 
        /// <summary>
        /// Saves each entry as matched to the statement item and records it on the item. The
        /// entries stay in the unmatched lists until ConciliarLista moves them.
        /// </summary>
        private void VincularConciliados(ExtratoInfo extrato, List<FinanceiroInfo> lancamentosConciliar)
        {
            for (int conta = 0; conta < lancamentosConciliar.Count; conta++)
            {
                FinanceiroInfo lancamento = lancamentosConciliar[conta];
                AplicarConciliacao(lancamento, extrato);
                extrato.LancamentosConciliados.Add(lancamento);
            }
        }
        /// <summary>
        /// Loads the entry record by Id, sets its date to the statement date and its control
        /// account to this reconciliation's bank account, and stores the statement hash. A
        /// ValorPrevisto amount is fixed at the in-memory value and the flag is cleared. The record
        /// is saved at once, and the in-memory FinanceiroInfo is not refreshed from it.
        /// </summary>
        private void AplicarConciliacao(FinanceiroInfo financeiro, ExtratoInfo extrato)
        {
 
            Lancamento lancamentoViewRecord = OtmBusinessBase<Lancamento>.Get(financeiro.Id);
            lancamentoViewRecord.Data = extrato.Data;
            lancamentoViewRecord.ContaControleId = _contaBancariaId;
            
            if (lancamentoViewRecord.ValorPrevisto)
            {
                lancamentoViewRecord.ValorBruto = financeiro.Valor;
                lancamentoViewRecord.ValorPrevisto = false;
            }

            lancamentoViewRecord.ConciliacaoTransacaoHash = extrato.TransacaoHash;

            lancamentoViewRecord.Save();
             
        }

        /// <summary>
        /// Adds all the items to the matched list first, then removes each item and its entries
        /// from the unmatched lists.
        /// </summary>
        private void ConciliarLista(List<ExtratoInfo> listaConciliados)
        {
 
            foreach (ExtratoInfo extratoItem in listaConciliados)
            {
                _lancamentosExtratoConciliados.Add(extratoItem);
            } 

            foreach (ExtratoInfo extratoItem in listaConciliados)
            {
                _lancamentosExtrato.Remove(extratoItem);
                foreach (FinanceiroInfo lancamento in extratoItem.LancamentosConciliados)
                {
                    _lancamentosFinanceiro.Remove(lancamento);
                }
            }
        }

        /// <summary> 
        /// Método para conciliar os itens selecionados
        /// </summary>
        public bool ConciliarItemExtrato(ExtratoInfo extratoItem, FinanceiroInfo financeiroItem)
        {
            List<FinanceiroInfo> listaFinanceiroConciliar = new List<FinanceiroInfo>();
            listaFinanceiroConciliar.Add(financeiroItem);
            return ConciliarItemExtrato(extratoItem, listaFinanceiroConciliar);
        }

        /// <summary>
        /// Matches a statement item by hand to the given entries. With exactly one ValorPrevisto
        /// entry, that entry's value absorbs the difference. With two or more, the sum must already
        /// equal the statement value or false is returned. With none, the match is made whatever
        /// the sum. The entries are saved and moved, and the matched list is sorted again.
        /// </summary>
        public bool ConciliarItemExtrato(ExtratoInfo extratoItem, List<FinanceiroInfo> financeiroLista)
        {
            int qtdValorPrevisto = 0;
            decimal soma = 0;
            FinanceiroInfo itemComValorPrevisto = null;
            foreach (FinanceiroInfo financeiroConsolidar in financeiroLista)
            {
                qtdValorPrevisto += (financeiroConsolidar.ValorPrevisto) ? 1 : 0;
                soma += financeiroConsolidar.Valor;
                if (financeiroConsolidar.ValorPrevisto)
                {
                    itemComValorPrevisto = financeiroConsolidar;
                }
            }

            if (soma != extratoItem.Valor && qtdValorPrevisto > 1)
            {
                return false;
            }

            if (qtdValorPrevisto == 1)
            {
                // Adding back the entry's own value takes it out of the sum. For example,
                // statement 100 with a fixed entry of 30 and an estimated entry of 50 gives 100 -
                // 80 + 50 = 70.
                itemComValorPrevisto.Valor = extratoItem.Valor - soma + itemComValorPrevisto.Valor;
            }

            foreach (FinanceiroInfo item in financeiroLista)
            {
                extratoItem.LancamentosConciliados.Add(item);
                AplicarConciliacao(item, extratoItem);
            }

            _lancamentosExtratoConciliados.Add(extratoItem);
            _lancamentosExtrato.Remove(extratoItem);

            foreach (FinanceiroInfo item in extratoItem.LancamentosConciliados)
            {
                _lancamentosFinanceiro.Remove(item);
            }

            OrdenarListaExtratoConciliado();
            return true; 
        }

        /// <summary> 
        /// Método para desconciliar os itens selecionados
        /// </summary>
        public void DesconciliarItem(ExtratoInfo extratoItem)
        {  
            foreach (FinanceiroInfo itemConciliado in extratoItem.LancamentosConciliados)
            {
                _lancamentosFinanceiro.Add(itemConciliado);
            }
            
            extratoItem.LancamentosConciliados.Clear();   

            _lancamentosExtrato.Add(extratoItem);
            // BindingList.Remove throws NotSupportedException while AllowRemove is false, so
            // AllowRemove is set first.
            _lancamentosExtratoConciliados.AllowRemove = true;
            _lancamentosExtratoConciliados.Remove(extratoItem);

            OrdenarListaExtrato();
            OrdenarListaLancamentosFinanceiro();
            OrdenarListaExtratoConciliado();
        }

        /// <summary>
        /// Ordena a lista "_lancamentosExtrato" pelo campo "Ordem"
        /// </summary>
        private void OrdenarListaExtrato()
        {
            List<ExtratoInfo> lancamentosTemp = _lancamentosExtrato.OrderBy(x => x.Ordem).ToList();
            _lancamentosExtrato = new BindingList<ExtratoInfo>(lancamentosTemp);
        }

        /// <summary>
        /// Ordena a lista "_lancamentosExtratoConciliados" pelo campo "Ordem"
        /// </summary>
        private void OrdenarListaExtratoConciliado()
        {
            List<ExtratoInfo> lancamentosTemp = _lancamentosExtratoConciliados.OrderBy(x => x.Ordem).ToList();
            _lancamentosExtratoConciliados = new BindingList<ExtratoInfo>(lancamentosTemp);
        }
        #endregion

        #region Cricar Lancamentos
        /// <summary>
        /// For each unmatched statement item, tries the active creation rules in order and uses the
        /// first whose CondicaoExtrato holds. It saves a new entry on this bank account with the
        /// item's value, type, date, description and hash, plus the rule's chart account and cost
        /// center, then reloads it, adds it and matches it. Rules with an empty condition are
        /// skipped. An evaluation error returns at once; entries already created stay saved, but
        /// their items are not moved.
        /// </summary>
        public Mensagem CriarLancamentos()
        {
            Interpreter interlancamento = new Interpreter();

            interlancamento.Reference(typeof(StringComparison));

            ConciliacaoCriacaoLancamentoViewListInfo list;
            Mensagem mensagem = ConciliacaoCriacaoLancamentoViewListInfo.TryGetAtivosByGrupoGerencial(Principal.UserIdentity.GrupoGerencialId, out list); 
            if (!mensagem.Sucesso)
            {
                return mensagem;
            }

            List<ExtratoInfo> listaSalvar = new List<ExtratoInfo>();

            // Items are only collected here and moved after the loop, because ConciliarLista
            // removes items from this list.
            foreach (ExtratoInfo extratoItem in _lancamentosExtrato)
            {
                Parameter paramExtrato = new Parameter("Extrato", extratoItem);
                foreach (ConciliacaoCriacaoLancamentoViewChildInfo criacao in list)                
                {                    
                    if (criacao.CondicaoExtrato != string.Empty)
                    {
                        bool executar = true;
                        try
                        {
                            executar = (bool)interlancamento.Eval(criacao.CondicaoExtrato, paramExtrato);
                        }
                        catch (Exception ex)
                        {
                            return new Mensagem(string.Format(MensagemErro.FalhaAoInterpretarRegra, criacao.Nome, ex.Message));
                        }
                        
                        if (executar)
                        {      
                            Lancamento lancamentoBase = OtmBusinessBase<Lancamento>.New();


                            lancamentoBase.ContaControleId = _contaBancariaId;
                            lancamentoBase.ContaControleDestinoId = _contaBancariaId;
                            lancamentoBase.ValorBruto = extratoItem.Valor;
                            lancamentoBase.LancamentoTipo = extratoItem.LancamentoTipo;
                            lancamentoBase.Data = extratoItem.Data;
                            lancamentoBase.Descricao = extratoItem.Descricao;
                            lancamentoBase.PlanoContaId = criacao.PlanoContaId;
                            lancamentoBase.CentroCustoId = criacao.CentroCustoId;
                            lancamentoBase.ConciliacaoTransacaoHash = extratoItem.TransacaoHash;

                            lancamentoBase.Save();

                            // Reloaded by Id, so the FinanceiroInfo is copied from the stored
                            // record and not from the object that was just saved.
                            lancamentoBase = OtmBusinessBase<Lancamento>.Get(lancamentoBase.Id);
                            FinanceiroInfo financeiroItem = AdicionarLancamentoFinanceiro(lancamentoBase);

                            VincularConciliados(extratoItem, new List<FinanceiroInfo>() { financeiroItem } );
                            listaSalvar.Add(extratoItem);

                            // Only the first matching rule creates an entry for each item.
                            break; 
                        }
                    }
                }
            }
            ConciliarLista(listaSalvar);
            OrdenarListaExtratoConciliado();
             
            return mensagem;
        }
        #endregion

        #endregion
    }
}
