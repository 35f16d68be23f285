using System;
using Csla;
using System.Data.SqlTypes;

namespace FinanceiroLibrary.ResponsaveisInspecao.Funcoes
{
	/// <summary>
	/// Read-only row of dbo.Principal_Funcoes_View. It is built only through Get, from a reader the
	/// list has already moved to a row.
	/// </summary>
	[Serializable]
	public class FuncaoViewChildInfo : ReadOnlyBase<FuncaoViewChildInfo>
	{
		#region Attributes

		private Guid _id = Guid.Empty;
		private string _nome = string.Empty;
		private bool _inspetor = false;
		private bool _responsavelTecnico = false;
		private bool _ativo = false;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the Id.
		/// </summary>
		/// <value>The Id.</value>
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}

		public string Nome
		{
			get { return _nome; }
		}


		public bool Inspetor
		{
			get { return _inspetor; }
		}

		public string InspetorString
		{
			get
			{
				// Display text for the flag: "Sim" when true, otherwise "Nao".
				if (_inspetor)
					return "Sim";
				return "Nao";
			}
		}

		public bool ResponsavelTecnico
		{
			get { return _responsavelTecnico; }
		}

		public string ResponsavelTecnicoString
		{
			get
			{
				if (_responsavelTecnico)
					return "Sim";
				return "Nao";
			}
		}
		public bool Ativo
		{
			get { return _ativo; }
		}


		#endregion

		#region Factory Methods

		/// <summary>
		/// Loads an object from a safe data reader.
		/// </summary>
		/// <param name="dr">SafeDataReader to load child data from.</param>
		internal static FuncaoViewChildInfo Get(Csla.Data.SafeDataReader dr)
		{
			return new FuncaoViewChildInfo(dr);
		}

		#endregion
		
		#region Constructor

		private FuncaoViewChildInfo(Csla.Data.SafeDataReader dr)
		{
			Fetch(dr);
		}

		#endregion

		#region Data Access

		/// <summary>
		/// Loads a Funcao object from the database.
		/// </summary>
		/// <param name="dr">SafeDataReader to retrieve data from.</param>
		private void Fetch(Csla.Data.SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}

		/// <summary>
		/// Loads all Funcao class properties/fields in the database.
		/// </summary>
		/// <param name="dr"><see cref="SafeDataReader"/> object for a row from the Funcoes table.</param>
		private void FetchObject(Csla.Data.SafeDataReader dr)
		{
			try
			{
				// Value properties
				_id = dr.GetGuid("Id");
				_nome = dr.GetString("Nome");
				_inspetor = dr.GetBoolean("Inspetor");
				_responsavelTecnico = dr.GetBoolean("ResponsavelTecnico");
				_ativo = dr.GetBoolean("Ativo");
			}
			catch (Exception ex)
			{
				throw new Csla.DataReaderException(ex);
			}
		}

		/// <summary>
		/// Loads all related objects lists.
		/// </summary>
		/// <param name="dr"><see cref="SafeDataReader"/> object for a row from the database.</param>
		private void FetchChildren(Csla.Data.SafeDataReader dr)
		{
		}

		#endregion

		#region Object overrides

		/// <summary>
		/// CSLA uses this Id to compare list items.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}

		#endregion
	}
}
