/*
 * Holds one read-only description row, copied from the current position of a data reader;
 * LancamentoDescricaoViewListInfo creates one of these for each row it reads.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using OtimizaCsla;
using Mensagens;
using CoreLibrary;

namespace FinanceiroLibrary.Lancamentos.LancamentosDescricao
{
	[Serializable]
	public class LancamentoDescricaoViewChildInfo : ReadOnlyBase<LancamentoDescricaoViewChildInfo>
	{
		#region Properties

		private string _descricao = string.Empty;
        /// <summary>
        /// Marked as the key field for data-binding designers; the same text is also the object's
        /// identity.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
		public string Descricao
		{
			get
            {
                return _descricao;
            }
		}

		#endregion 	// Properties

		#region Factory Methods

		internal static LancamentoDescricaoViewChildInfo Get(SafeDataReader dr)
		{
			return new LancamentoDescricaoViewChildInfo(dr);
		}

		#endregion 	// Factory Methods

		#region Overrides

		/// <summary>
		/// Identity is the description text, so the base class treats two rows with the same text
		/// as the same object.
		/// </summary>
		protected override object GetIdValue()
		{
			return _descricao;
		}

		#endregion		// Overrides

		#region Constructor

		private LancamentoDescricaoViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}

		#endregion 		// Constructor

		#region Data Access

		private void Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}

		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				_descricao = dr.GetString("Descricao");
			}
            catch (Exception ex)
			{
				// Any reader error, such as a missing Descricao column, is rethrown wrapped in
				// DataReaderException.
				throw new DataReaderException(ex);
			}
		}

		/// <summary>
		/// Nothing to load; this row has no child objects.
		/// </summary>
		private void FetchChildren(SafeDataReader dr)
		{
		}

		#endregion		// Data Access

	}
}
