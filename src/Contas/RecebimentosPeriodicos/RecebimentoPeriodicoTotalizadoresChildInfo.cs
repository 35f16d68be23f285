/*
 * Carries summary figures for periodic receivables, a record count and a total amount, filled only
 * from within this assembly.
 */
using System;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Security.Permissions;
using Csla;
using Csla.Validation;
using Csla.Data;
using DynamicExpresso;
using System.Web.Security;

namespace FinanceiroLibrary.Contas.RecebimentosPeriodicos
{
	[global::System.Serializable]
	public class RecebimentoPeriodicoTotalizadoresChildInfo
	{
        #region Atributos

        private int _numeroRegistros;
        /// <summary>
        /// The setter is internal, so outside callers can only read the count.
        /// </summary>
        public int NumeroRegistros
        {
            get { return _numeroRegistros; }
            internal set { _numeroRegistros = value; }
        }

        private decimal _valorTotal;
        public decimal ValorTotal
        {
            get { return _valorTotal; }
            internal set { _valorTotal = value; }
        }

        #endregion //Atributos

        /// <summary>
        /// Internal constructor; both figures start at zero until set.
        /// </summary>
        internal RecebimentoPeriodicoTotalizadoresChildInfo()
        {
        }
    }
}
