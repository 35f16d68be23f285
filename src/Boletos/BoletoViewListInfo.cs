/*
 * Looks up the Id of a boleto that matches a SQL filter on dbo.Financeiro_Boletos_View. GetId
 * sends a GetIdCommand through the data portal, and its DataPortal_Execute runs the query and
 * keeps the scalar result. TryGetId wraps GetId so that errors come back in a Mensagem instead of
 * being thrown.
 */
using System;
using System.Data;
using CoreLibrary;
using Csla;
using OtimizaCoreSF;

namespace FinanceiroLibrary.Boletos
{
    /// <summary>
    /// Consulta aos boletos de Financeiro_Boletos_View (o filtro é montado por BoletoPesquisa).
    /// </summary>
    [Serializable]
    public class BoletoViewListInfo
    {
        private BoletoViewListInfo()
        { /* nao permitir que usuarios criem esta classe... */ }

        #region factory methods
        /// <summary>
        /// Returns Guid.Empty when no row matches the filter.
        /// </summary>
        public static Guid GetId(string filter)
        {
            return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
        }
        #endregion

        #region data access
        [Serializable]
        private class GetIdCommand : CommandBase
        {
            private string _filter;
            private Guid _id = Guid.Empty;

            public Guid Id
            {
                get { return _id; }
            }

            public GetIdCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }
                    using (OtmSqlCommand cm = cn.CreateCommand())
                    {
                        string commandText = "SELECT Id FROM dbo.Financeiro_Boletos_View WITH (NOLOCK)";

                        // An empty filter leaves out WHERE, so the query covers the whole view.
                        if (_filter != string.Empty)
                            commandText += " WHERE " + _filter;

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = commandText;
                        // ExecuteScalar gives the first column of the first row, or null when
                        // there are no rows. With no ORDER BY, the server decides which of several
                        // matching rows comes first.
                        object id = cm.ExecuteScalar();
                        if (id != null)
                            _id = (Guid)id;
                    }
                }
            }
        }
        #endregion

        #region métodos de try
        public static Mensagem TryGetId(string filter, out Guid id)
        {
            Mensagem mensagem = new Mensagem();
            id = Guid.Empty;
            // On failure, id stays Guid.Empty and CatchGetBlock fills the returned Mensagem, so
            // callers check the message instead of catching an exception.
            try
            {
                id = GetId(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }
        #endregion
    }
}
