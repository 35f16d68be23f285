/*
 * Read-only CSLA snapshot of one version row with the same ten columns as Versao, and with no
 * setters, rules or permission checks. Instances come only from the internal Get, which reads the
 * reader's current row. Nothing here calls Read, so the caller must already have positioned the
 * reader. Errors while reading columns are wrapped in DataReaderException.
 */
using System;
using System.Windows.Forms;
using Csla;
using Csla.Data;
using System.Data;

namespace FinanceiroLibrary.Versoes
{
	[Serializable]
	public class VersaoViewChildInfo : ReadOnlyBase<VersaoViewChildInfo>
	{
		#region Business Methods and Properties

		/// <summary>
		/// Starts as Guid.Empty; FetchObject overwrites it from the row.
		/// </summary>
		private Guid _id = Guid.Empty;
		private Guid _unidadeOrganizacionalId = Guid.Empty;
		private string _versaoAplicacao = string.Empty;
		/// <summary>
		/// SmartDate(true) starts empty with EmptyIsMin set, and that flag is passed to
		/// GetSmartDate, so a null column loads as an empty date.
		/// </summary>
		private SmartDate _atualizadoDataHora = new SmartDate(true);
		private string _atualizadoNomeMaquina = string.Empty;
		private string _linkDownloadAplicacao = string.Empty;

		private Int32 _majorVersion;
		private Int32 _minorVersion;
		private Int32 _buildNumber;
		private Int32 _revisionVersion;
		
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get
			{
				return _id;
			}
		}

		public Guid UnidadeOrganizacionalId
		{
			get
			{
				return _unidadeOrganizacionalId;
			}
		}

		public string VersaoAplicacao
		{
			get
			{
				return _versaoAplicacao;
			}
		}

		public System.DateTime AtualizadoDataHora
		{
			get
			{
				return _atualizadoDataHora.Date;
			}
		}

		public string AtualizadoDataHoraString
		{
			get
			{
				return _atualizadoDataHora.Text;
			}
		}

		public string AtualizadoNomeMaquina
		{
			get
			{
				return _atualizadoNomeMaquina;
			}
		}

		public string LinkDownloadAplicacao
		{
			get
			{
				return _linkDownloadAplicacao;
			}
		}

		public Int32 MajorVersion
		{
			get
			{
				return _majorVersion;
			}
		}

		public Int32 MinorVersion
		{
			get
			{
				return _minorVersion;
			}
		}

		public Int32 BuildNumber
		{
			get
			{
				return _buildNumber;
			}
		}

		public Int32 RevisionVersion
		{
			get
			{
				return _revisionVersion;
			}
		}

		/// <summary>
		/// Returns a value indicating the object's
		/// identity.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}

		#endregion

		#region Factory Methods

		/// <summary>
		/// Creates an instance from data read from database
		/// </summary>
		/// <param name="dr">Data read from database</param>
		internal static VersaoViewChildInfo Get(SafeDataReader dr)
		{
			// Reads only the reader's current row without moving the reader, so one call is needed
			// per Read.
			return new VersaoViewChildInfo(dr);
		}

		/// <summary>
		/// Loads the current instance from a database
		/// </summary>
		/// <param name="dr">Information read from database</param>
		private VersaoViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}

		/// <summary>
		/// Fetches database info and loads it into current instance
		/// </summary>
		/// <param name="dr">Information read from database</param>
		private void Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}

		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				// Column names match Versao's fetch, so a reader over the same columns works for
				// both classes.
				_id = dr.GetGuid("Id");
				_unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
				_versaoAplicacao = dr.GetString("VersaoAplicacao");
				_atualizadoDataHora = dr.GetSmartDate("AtualizadoDataHora", _atualizadoDataHora.EmptyIsMin, DateTimeKind.Local);
				_atualizadoNomeMaquina = dr.GetString("AtualizadoNomeMaquina");
				_linkDownloadAplicacao = dr.GetString("LinkDownloadAplicacao");
				_majorVersion = dr.GetInt32("MajorVersion");
				_minorVersion = dr.GetInt32("MinorVersion");
				_buildNumber = dr.GetInt32("BuildNumber");
				_revisionVersion = dr.GetInt32("RevisionVersion");
			}
			catch (Exception ex)
			{
				// A missing column or a type mismatch surfaces as DataReaderException wrapping the
				// original exception.
				throw new DataReaderException(ex);
			}
		}

		/// <summary>
		/// Empty body, so only the current row's columns are loaded.
		/// </summary>
		private void FetchChildren(SafeDataReader dr)
		{
		}

		#endregion
	}
}
