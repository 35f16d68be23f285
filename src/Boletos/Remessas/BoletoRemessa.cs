/*
 * Records remittance-file numbers per account and reads back the latest one. Add creates a new
 * object through the data portal, sets the account, number and status on its fields, and saves it;
 * CSLA then calls DataPortal_Insert, which runs the Financeiro_BoletosRemessas_Add procedure.
 * GetLast runs a GetLastCommand that calls Financeiro_BoletosRemessas_GetLast for the account. The
 * Id and the timestamp are fixed when the object is built, not when it is saved.
 */
using System;
using System.Data;
using Csla;
using CoreLibrary;

namespace FinanceiroLibrary.Boletos.Remessas
{
    /// <summary>
    /// Número de um arquivo de remessa de boletos de uma conta: cada remessa gerada (ou número corrigido) fica registrada,
    /// e o último registro dá o número da última remessa da conta.
    /// </summary>
    [Serializable()]
    public class BoletoRemessa : BusinessBase<BoletoRemessa>
    {
        /// <summary>
        /// DataPortal_Insert stores this as its integer value: Gerada is 0 and Corrigida is 1.
        /// </summary>
        public enum RemessaStatus
        {
            Gerada,
            Corrigida
        }

        #region Atributos
        private Guid _id = Guid.NewGuid();
        private Guid _contaId = Guid.Empty;
        private int _remessaNumero;
        private RemessaStatus _status = RemessaStatus.Gerada;
        /// <summary>
        /// Taken from the local clock when the object is constructed; DataPortal_Insert sends its
        /// DBValue.
        /// </summary>
        private SmartDate _dataHora = new SmartDate(DateTime.Now);
        #endregion

        #region Propriedades de Negócio

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        public Guid ContaId
        {
            get { return _contaId; }
        }

        public int RemessaNumero
        {
            get { return _remessaNumero; }
        }

        public RemessaStatus Status
        {
            get { return _status; }
        }

        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Factory Methods

        protected BoletoRemessa()
        { /* require use of factory methods */ }

        /// <summary>
        /// Registra o número de remessa da conta.
        /// </summary>
        public static BoletoRemessa Add(Guid contaId, int remessaNumero, RemessaStatus status)
        {
            // The fields are written directly because the properties are read-only. Save then
            // inserts the new object, and callers get back the object that Save returns, not the
            // local remessa.
            BoletoRemessa remessa = DataPortal.Create<BoletoRemessa>();
            remessa._contaId = contaId;
            remessa._remessaNumero = remessaNumero;
            remessa._status = status;
            return remessa.Save();
        }

        /// <summary>
        /// Número da última remessa registrada da conta, ou zero se não houver.
        /// </summary>
        public static int GetLast(Guid contaId)
        {
            // Returns 0 when the procedure yields no row or a NULL, because the command's number
            // is then left at its default.
            return DataPortal.Execute<GetLastCommand>(new GetLastCommand(contaId)).RemessaNumero;
        }

        #endregion

        #region Data Access

        protected override void DataPortal_Insert()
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
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "Financeiro_BoletosRemessas_Add";
                    cm.Parameters.AddWithValue("@Id", _id);
                    cm.Parameters.AddWithValue("@ContaId", _contaId);
                    cm.Parameters.AddWithValue("@RemessaNumero", _remessaNumero);
                    // The enum is cast so that the procedure receives 0 or 1 rather than a name.
                    cm.Parameters.AddWithValue("@Status", (int)_status);
                    cm.Parameters.AddWithValue("@DataHora", _dataHora.DBValue);
                    cm.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs on the data portal side, carrying the account in and the number out; RemessaNumero
        /// starts at 0.
        /// </summary>
        [Serializable()]
        private class GetLastCommand : CommandBase
        {
            private Guid _contaId;
            private int _remessaNumero;

            public int RemessaNumero
            {
                get { return _remessaNumero; }
            }

            public GetLastCommand(Guid contaId)
            {
                _contaId = contaId;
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
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.CommandText = "Financeiro_BoletosRemessas_GetLast";
                        cm.Parameters.AddWithValue("@ContaId", _contaId);
                        object result = cm.ExecuteScalar();
                        // Both checks are needed: ExecuteScalar returns null for an empty result
                        // and DBNull.Value for a NULL column. Convert.ToInt32 accepts any numeric
                        // column type.
                        if (result != null && result != DBNull.Value)
                            _remessaNumero = Convert.ToInt32(result);
                    }
                }
            }
        }

        #endregion
    }
}
