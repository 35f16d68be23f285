/*
 * Reads rows of Financeiro_UsuariosAparencia_View into a read-only Csla list of
 * UsuarioAparenciaViewChildInfo. Get hands a SQL condition to DataPortal.Fetch, and the data
 * portal calls DataPortal_Fetch to run it on the principal connection. The two TryGet methods
 * build conditions by user and grid, and one of them also filters by view name. Both return
 * failures in a Mensagem instead of throwing.
 */
using System;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;
using OtimizaCsla;

namespace FinanceiroLibrary.Usuarios.UsuariosAparencia
{
    [Serializable()]
    public class UsuarioAparenciaViewListInfo : ReadOnlyListBase<UsuarioAparenciaViewListInfo, UsuarioAparenciaViewChildInfo>
    {
        #region Constructors

        private UsuarioAparenciaViewListInfo()
        {
            /* require use of factory method */
        }

        #endregion

        #region Factory Methods

        public static UsuarioAparenciaViewListInfo Get(string filter)
        {
            return DataPortal.Fetch<UsuarioAparenciaViewListInfo>(new FilterCriteria(filter));
        }

        #endregion

        #region Data Access

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // List events stay off and the list stays writable only while rows are added; both are
            // set back once the reader is drained.
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // A failed Open is rethrown as DatabaseConnectionException carrying the
                    // SqlConnection, before any command is built.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                string sqlWhere = String.Empty;
                // An empty filter leaves sqlWhere empty, so the query has no WHERE and returns
                // every row; a filter X gives "... WITH (NOLOCK)  WHERE X".
                if (criteria.Filter != String.Empty)
                {
                    sqlWhere = " WHERE " + criteria.Filter;
                }

                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = String.Format("SELECT * FROM dbo.Financeiro_UsuariosAparencia_View WITH (NOLOCK) {0}", sqlWhere);
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            Add(UsuarioAparenciaViewChildInfo.Get(dr));
                        }
                    }
                }
            }
            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        #endregion

        #region TryGet

        public static Mensagem TryGetByUsuarioIdAndGrid(Guid usuarioId, string grid, out UsuarioAparenciaViewListInfo businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                // For a user id and grid "G" the condition is UsuarioId = '<id>' AND Grid = 'G'.
                // If anything throws, businessObject stays null and the error goes into the
                // Mensagem.
                businessObject = Get(FilterParser.Format("UsuarioId = '{0}' AND Grid = '{1}'", usuarioId, grid));
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static Mensagem TryGetByUsuarioIdGridAndNomeUltimaVisao(Guid usuarioId, string grid, string nomeVisao, out UsuarioAparenciaViewListInfo businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                // Adds NomeVisao to the same condition, so only the rows saved under that view
                // name come back.
                businessObject = Get(FilterParser.Format("UsuarioId = '{0}' AND Grid = '{1}' AND NomeVisao = '{2}'", usuarioId, grid, nomeVisao));
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        #endregion

        #region Nested Classes

        /// <summary>
        /// Serializable so Csla can carry the condition across a remote data portal.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public string Filter = string.Empty;

            public FilterCriteria(string filter)
            {
                Filter = filter;
            }
        }

        #endregion
    }
}
