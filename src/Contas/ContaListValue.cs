/*
 * Builds a read-only list that maps account Ids to display names, fetched through the CSLA
 * DataPortal from one of two stored procedures, chosen by whether a specific account type was
 * requested. Each Get overload packs its arguments into a FilterCriteria, and DataPortal_Fetch
 * reads the returned rows and keeps only those that match the management group, the optional
 * organizational unit, the active flag and, for movement or inclusion actions, the permission
 * checks. Names are indented by their hierarchy level, and an optional first entry keyed by
 * Guid.Empty can be added. The TryGet overloads wrap Get and report failures through a Mensagem
 * instead of throwing.
 */
using System;
using System.Text;
using System.ComponentModel.DataAnnotations;
using Csla;
using Csla.Data;
using System.Data;
using CoreLibrary;
using PrincipalLibrary;
using FiscalLibrary;
using OfxLibrary;
using OtimizaCoreSF;
using PrincipalLibrary.UnidadesOrganizacionais;

namespace FinanceiroLibrary.Contas
{
    [Serializable()]
    public class ContaListValue : NameValueListBase<Guid, string>
    {
        #region Criteria

        /// <summary>
        /// Carries the filter from the factory methods to DataPortal_Fetch, and each constructor
        /// matches one Get overload.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public bool InitialValueEnabled = false;
            public String InitialValue = string.Empty;
            public ContaTipoEnum ContaTipo;
            public Guid UnidadeOrganizacionalId = Guid.Empty;
            public Guid GrupoGerencialId = Guid.Empty;
            /// <summary>
            /// When set, a row with this Id is listed even if it is inactive, while other inactive
            /// rows are still dropped.
            /// </summary>
            public Guid ContaAtual = Guid.Empty;
            public bool AcaoDeMovimentacaoOuInclusao;

            /// <summary>
            /// ContaTipo is not assigned here, so it keeps its default value, and the fetch picks a
            /// procedure by checking whether that default equals ContaTipoEnum.NULL.
            /// </summary>
            public FilterCriteria(string initialValue, Guid grupoGerencialId, bool acaoDeMovimentacaoOuInclusao)
            {
                InitialValue = initialValue;
                InitialValueEnabled = true;
                AcaoDeMovimentacaoOuInclusao = acaoDeMovimentacaoOuInclusao;
                GrupoGerencialId = grupoGerencialId;
            }

            public FilterCriteria(ContaTipoEnum contaTipo, Guid unidadeOrganizacionalId, Guid grupoGerencialId, bool acaoDeMovimentacaoOuInclusao)
            {
                ContaTipo = contaTipo;
                UnidadeOrganizacionalId = unidadeOrganizacionalId;
                AcaoDeMovimentacaoOuInclusao = acaoDeMovimentacaoOuInclusao;
                GrupoGerencialId = grupoGerencialId;
            }

            public FilterCriteria(string initialValue, Guid contaAtual, ContaTipoEnum contaTipo, Guid unidadeOrganizacionalId, Guid grupoGerencialId, bool acaoDeMovimentacaoOuInclusao)
            {
                InitialValue = initialValue;
                InitialValueEnabled = true;
                ContaTipo = contaTipo;
                UnidadeOrganizacionalId = unidadeOrganizacionalId;
                AcaoDeMovimentacaoOuInclusao = acaoDeMovimentacaoOuInclusao;
                GrupoGerencialId = grupoGerencialId;
                ContaAtual = contaAtual;
            }
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Private so instances come only from the Get factories through the DataPortal.
        /// </summary>
        private ContaListValue()
        {
        }

        public static ContaListValue Get(ContaTipoEnum contaTipo, Guid unidadeOrganizacionalId, Guid grupoGerencialId, bool acaoDeMovimentacaoOuInclusao)
        {
            return DataPortal.Fetch<ContaListValue>(new FilterCriteria(contaTipo, unidadeOrganizacionalId, grupoGerencialId, acaoDeMovimentacaoOuInclusao));
        }

        public static ContaListValue Get(string initialValue, Guid grupoGerencialId, bool acaoDeMovimentacaoOuInclusao)
        {
            return DataPortal.Fetch<ContaListValue>(new FilterCriteria(initialValue, grupoGerencialId, acaoDeMovimentacaoOuInclusao));
        }

        public static ContaListValue Get(string initialValue, Guid contaAtualId, ContaTipoEnum contaTipo, Guid unidadeOrganizacionalId, Guid grupoGerencialId, bool acaoDeMovimentacaoOuInclusao)
        {
            return DataPortal.Fetch<ContaListValue>(new FilterCriteria(initialValue, contaAtualId, contaTipo, unidadeOrganizacionalId, grupoGerencialId, acaoDeMovimentacaoOuInclusao));
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Runs once per Get call with the criteria built there, filtering rows in memory rather
        /// than passing the group, unit or active flag to the procedures.
        /// </summary>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Stops change notifications while rows are added one by one, and they are switched
            // back on after the reader is closed.
            RaiseListChangedEvents = false;

            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                using (OtmSqlCommand cm = cn.CreateCommand())
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }
                    cm.CommandType = CommandType.StoredProcedure;
                    // A specific type sends its code as @ContaTipo to the typed procedure, and
                    // NULL uses the procedure that takes no parameters.
                    if (criteria.ContaTipo != ContaTipoEnum.NULL)
                    {
                        cm.CommandText = "Financeiro_Contas_GetListValue";
                        cm.Parameters.AddWithValue("@ContaTipo", ContaTipoListValue.GetCodigo(criteria.ContaTipo));
                    }
                    else
                    {
                        cm.CommandText = "Financeiro_Contas_GetListValueTodasAsContas";
                    }

                    // Executa o comando SQL em questão
                    using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        // The list must be writable for Add to work, and it is locked again after
                        // the last row.
                        this.IsReadOnly = false;
                        // The placeholder entry goes first with key Guid.Empty, so a caller can
                        // tell it apart from a real account.
                        if (criteria.InitialValueEnabled)
                            Add(new NameValuePair(Guid.Empty, criteria.InitialValue));
                        // Verifica se o comando retornou algum valor
                        while (dr.Read())
                        {
                            Guid grupoId = dr.GetGuid("GrupoGerencialId");
                            // Rows from another group are skipped, and a Guid.Empty criterion
                            // keeps only rows whose group is also Guid.Empty.
                            if (criteria.GrupoGerencialId != grupoId) continue;
                            // A Guid.Empty unit means no unit filter.
                            if (criteria.UnidadeOrganizacionalId != Guid.Empty)
                            {
                                if (dr.GetGuid("UnidadeOrganizacionalId") != criteria.UnidadeOrganizacionalId) continue;
                            }
                            Guid contaId = dr.GetGuid("Id");
                            Guid unidadeId = dr.GetGuid("UnidadeOrganizacionalId");
                            // Example: with ContaAtual = X, an inactive row X is kept but an
                            // inactive row Y is skipped, and with no ContaAtual every inactive row
                            // is skipped.
                            if (criteria.ContaAtual == Guid.Empty)
                            {
                                if (!dr.GetBoolean("Ativo")) continue;
                            }
                            else if (criteria.ContaAtual != contaId && !dr.GetBoolean("Ativo")) continue;

                            // In action mode a row is added only if the unit can be read and the
                            // account can be read or moved, and a row that fails these checks
                            // reaches the test below, which then adds nothing.
                            if (criteria.AcaoDeMovimentacaoOuInclusao && UnidadeOrganizacional.CanGetObject(unidadeId))
                            {
                                if (Conta.CanGetObject(contaId) || Conta.CanMovimentacaoObject(contaId))
                                {
                                    this.Add(new NameValuePair(contaId, IndentarContaNome(dr.GetString("ContaNome"), dr.GetInt32("Nivel"))));
                                    continue;
                                }
                            }
                            // Outside action mode, every row that passed the earlier filters is
                            // added without permission checks.
                            if (!criteria.AcaoDeMovimentacaoOuInclusao)
                                this.Add(new NameValuePair(contaId, IndentarContaNome(dr.GetString("ContaNome"), dr.GetInt32("Nivel"))));

                        }
                        IsReadOnly = true;
                    }
                }
            }

            RaiseListChangedEvents = true;
        }
        #endregion

        #region Try Get Methods

        /// <summary>
        /// Returns the Mensagem filled by CatchGetBlock on failure, and in that case businessObject
        /// stays null, so callers should check it before use.
        /// </summary>
        public static Mensagem TryGet(string initialValue, out ContaListValue businessObject, Guid grupoGerencialId, bool acaoDeMovimentacaoOuInclusao)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ContaListValue.Get(initialValue, grupoGerencialId, acaoDeMovimentacaoOuInclusao);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Same pattern as the first TryGet, forwarding to the overload that keeps a current
        /// account and filters by type and unit.
        /// </summary>
        public static Mensagem TryGet(string initialValue, Guid contaAtualId, ContaTipoEnum contaTipo, Guid unidadeOrganizacionalId, Guid grupoGerencialId, out ContaListValue businessObject, bool acaoDeMovimentacaoOuInclusao)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ContaListValue.Get(initialValue, contaAtualId, contaTipo, unidadeOrganizacionalId, grupoGerencialId, acaoDeMovimentacaoOuInclusao);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Same pattern, forwarding to the overload without a leading entry or a current account.
        /// </summary>
        public static Mensagem TryGet(ContaTipoEnum contaTipo, Guid unidadeOrganizacionalId, Guid grupoGerencialId, out ContaListValue businessObject, bool acaoDeMovimentacaoOuInclusao)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = ContaListValue.Get(contaTipo, unidadeOrganizacionalId, grupoGerencialId, acaoDeMovimentacaoOuInclusao);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        #endregion

        #region Métodos Auxiliares

        /// <summary>
        /// Prepends four spaces per level, so with nivel 2 "Caixa" becomes eight spaces followed by
        /// "Caixa", and a zero or negative level leaves the name unchanged; a null or empty name
        /// gives an empty string.
        /// </summary>
        private string IndentarContaNome(string nomeConta, int nivel)
        {
            if (string.IsNullOrEmpty(nomeConta))
                return string.Empty;
            for (int i = 0; i < nivel; i++)
                nomeConta = "    " + nomeConta;
            return nomeConta;
        }
        #endregion
    }
}
