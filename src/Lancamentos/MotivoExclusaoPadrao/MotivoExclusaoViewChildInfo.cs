/*
 * Holds one read-only row of a deletion-reason view: the reason text and whether it is the default
 * reason. MotivoExclusaoViewListInfo creates one per row it reads from a data reader.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using OtimizaCsla;
using Mensagens;
using CoreLibrary;

namespace FinanceiroLibrary.Lancamentos.MotivoExclusaoPadrao
{
	[Serializable]
	public class MotivoExclusaoViewChildInfo : ReadOnlyBase<MotivoExclusaoViewChildInfo>
	{
		#region Properties

		private string _motivoExclusao = string.Empty;
		/// <summary>
		/// True when the view flags this reason as the default; false until read.
		/// </summary>
		private bool _motivoExclusaoPadrao = default(bool);
        /// <summary>
        /// The reason text is marked as the key field for data-binding tools and is also the
        /// object's identity.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
		public string MotivoExclusao
		{
			get
            {
                return _motivoExclusao;
            }
		}

		public bool MotivoExclusaoPadrao
		{
			get
            {
                return _motivoExclusaoPadrao;
            }
		}

		#endregion 	// Properties

		#region Factory Methods

		/// <summary>
		/// Reads the reader's current row, so the caller must have positioned it with Read() first.
		/// </summary>
		internal static MotivoExclusaoViewChildInfo Get(SafeDataReader dr)
		{
			return new MotivoExclusaoViewChildInfo(dr);
		}

		#endregion 	// Factory Methods

		#region Overrides

		/// <summary>
		/// Identity is the reason text, so the base class treats rows with equal text as the same
		/// object.
		/// </summary>
		protected override object GetIdValue()
		{
			return _motivoExclusao;
		}

		#endregion		// Overrides

		#region Constructor

		private MotivoExclusaoViewChildInfo(SafeDataReader dr)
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
				_motivoExclusao = dr.GetString("MotivoExclusao");
				_motivoExclusaoPadrao = dr.GetBoolean("MotivoExclusaoPadrao");
			}
            catch (Exception ex)
			{
				// A reader error, such as a missing column or a value that cannot be read as
				// boolean, is rethrown as DataReaderException.
				throw new DataReaderException(ex);
			}
		}

		/// <summary>
		/// Nothing to load; this row has no children.
		/// </summary>
		private void FetchChildren(SafeDataReader dr)
		{
		}

		#endregion		// Data Access

	}
}
