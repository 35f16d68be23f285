/*
 * One read-only row of a tipo de documento view with its Id and Nome, built by Get while the
 * reader sits on that row.
 */
using System;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.Tabelas.DocumentosTipos
{
	[Serializable]
	public class DocumentoTipoViewChildInfo : ReadOnlyBase<DocumentoTipoViewChildInfo>
	{
		#region " Properties "

		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}

		public string Nome
		{
			get { return _nome; }
		}

		#endregion

		protected override object GetIdValue() { return _id; }

		#region " Factory Methods "

		internal static DocumentoTipoViewChildInfo Get(SafeDataReader dr)
		{
			return new DocumentoTipoViewChildInfo(dr);
		}

		#endregion

		#region " Fetch "

		private Guid _id = Guid.Empty;
		private string _nome = string.Empty;

		private DocumentoTipoViewChildInfo(SafeDataReader dr)
		{
			try
			{
				_id = dr.GetGuid("Id");
				_nome = dr.GetString("Nome");
			}
			catch (Exception ex)
			{
				// A missing or unreadable Id or Nome column is rethrown as DataReaderException.
				throw new DataReaderException(ex);
			}
		}

		#endregion
	}
}
