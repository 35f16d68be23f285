/*
 * Looks up one read-only PlanoConta record by description through a stored procedure, passing
 * along a lancamento id as a second filter. Get wraps both values in a Criteria and hands it to
 * the CSLA DataPortal, which calls DataPortal_Fetch. That method opens the connection,
 * ExecuteFetch runs the procedure, and FetchObject copies the reader's columns into the three
 * fields. The TryGet overloads wrap Get so that failures and empty results come back as a Mensagem
 * instead of an exception.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;

using Csla;
using Csla.Data;
using OtimizaCoreSF;
using CoreLibrary;
using FinanceiroLibrary.Lancamentos;

namespace FinanceiroLibrary.Contas.Movimentacoes.Historicos
{
    /// <summary>
    /// DescricaoPadraoPlanoContaInfo -- Informações do Plano de Conta
    /// </summary>
    [Serializable]
    public class DescricaoPadraoPlanoContaInfo : ReadOnlyBase<DescricaoPadraoPlanoContaInfo>
    {
        #region attributes

        /// <summary>
        /// These defaults (Guid.Empty ids and Debito) remain whenever FetchObject reads no data.
        /// </summary>
        private Guid _planoContaId = Guid.Empty;
        private LancamentoTipoEnum _lancamentoTipo = LancamentoTipoEnum.Debito;
        private Guid _contaControleDestinoId = Guid.Empty;

        /// <summary>
        /// Marks PlanoContaId as the primary key, but not an identity column, for data-binding
        /// tools.
        /// </summary>
        [DataObjectField(true, false)]
        public Guid PlanoContaId
        {
            get { return _planoContaId; }
        }
        public LancamentoTipoEnum LancamentoTipo
        {
            get { return _lancamentoTipo; }
        }
        /// <summary>
        /// Recomputed on every read from the enum by GetCodigo, the opposite direction of the
        /// GetEnum call used when loading.
        /// </summary>
        public String LancamentoTipoCodigo
        {
            get
            {
                return LancamentoTipoListValue.GetCodigo(_lancamentoTipo);
            }
        }
        public Guid ContaControleDestinoId
        {
            get { return _contaControleDestinoId; }
        }
        #endregion //attributes

        #region Business Methods

        /// <summary>
        /// The CSLA base class uses this value to identify the object.
        /// </summary>
        protected override object GetIdValue()
        {
            return _planoContaId;
        }

        #endregion  //Business Methods

        #region Constructors

        /// <summary>
        /// Private, so callers must go through Get; the DataPortal still builds the instance
        /// itself.
        /// </summary>
        private DescricaoPadraoPlanoContaInfo() { /* require use of factory method */ }

        #endregion //Constructors

        #region Factory Methods

        public static DescricaoPadraoPlanoContaInfo Get(Guid lancamentoIdDesconsiderado, String descricao)
        {
            // The DataPortal creates the instance and invokes the private DataPortal_Fetch with
            // this Criteria.
            return DataPortal.Fetch<DescricaoPadraoPlanoContaInfo>(new Criteria(lancamentoIdDesconsiderado, descricao));
        }

        #endregion //Factory Methods

        #region Data Access Operations

        private void DataPortal_Fetch(Criteria criteria)
        {
            using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception e)
                {
                    // Only failures to open are wrapped, with the connection attached; errors
                    // raised later inside ExecuteFetch propagate unchanged.
                    throw new DatabaseConnectionException(cn.SqlConnection, e);
                }
                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_Lancamentos_GetPlanoContaPorDescricao";
                // Get(String) sends Guid.Empty here, and both values go to the procedure
                // unchanged.
                cm.Parameters.AddWithValue("@LancamentoIdDesconsiderado", criteria.LancamentoIdDesconsiderado);
                cm.Parameters.AddWithValue("@Descricao", criteria.Descricao);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    FetchObject(dr);

                    // load child objects
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // If ReadData returns false, the method returns early and every field keeps its
            // default.
            if (!base.ReadData(dr)) return;

            _planoContaId = dr.GetGuid("PlanoContaId");
            // The text column is turned into the enum by LancamentoTipoListValue.GetEnum.
            _lancamentoTipo = LancamentoTipoListValue.GetEnum(dr.GetString("LancamentoTipo"));
            _contaControleDestinoId = dr.GetGuid("ContaControleDestinoId");
        }
        private void FetchChildren(SafeDataReader dr)
        {
        }

        /// <summary>
        /// Serializable so the DataPortal can carry it to wherever the fetch runs.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            public Guid LancamentoIdDesconsiderado;
            public String Descricao;

            public Criteria(Guid lancamentoIdDesconsiderado, String descricao)
            {
                LancamentoIdDesconsiderado = lancamentoIdDesconsiderado;
                Descricao = descricao;
            }
        }
        #endregion //Data Access Operations

    //wrapper methods

        public static DescricaoPadraoPlanoContaInfo Get(String descricao)
        {
            return Get(Guid.Empty, descricao);
        }

        public static Mensagem TryGet(Guid lancamentoIdDesconsiderado, String filtroDescricao, out DescricaoPadraoPlanoContaInfo businessObject, bool verificarHasData)
        {
            // Callers receive this empty Mensagem when the lookup succeeds.
            Mensagem msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = DescricaoPadraoPlanoContaInfo.Get(lancamentoIdDesconsiderado, filtroDescricao);

            }
            catch (Exception e)
            {
                // The handler fills msg from the exception, and businessObject stays null.
                ExceptionHandlerBlock.CatchGetBlock(e, ref msg);
                return msg;
            }
            // Reached only after a successful fetch, so businessObject is not null here. When
            // HasData is false, the object is still handed back through the out parameter along
            // with a not-found message that names its type.
            if ((verificarHasData) && (!businessObject.HasData))
            {
                msg = new Mensagem(String.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return msg;
            }
            return msg;
        }

        public static Mensagem TryGet(Guid lancamentoIdDesconsiderado, String filtroDescricao, out DescricaoPadraoPlanoContaInfo businessObject)
        {
            // Both shorter overloads turn the HasData check on.
            return DescricaoPadraoPlanoContaInfo.TryGet(lancamentoIdDesconsiderado, filtroDescricao, out businessObject, true);
        }

        public static Mensagem TryGet(String filtroDescricao, out DescricaoPadraoPlanoContaInfo businessObject)
        {
            // Guid.Empty is passed for lancamentoIdDesconsiderado, the same value Get(String)
            // uses.
            return DescricaoPadraoPlanoContaInfo.TryGet(Guid.Empty, filtroDescricao, out businessObject, true);
        }
    }
}
