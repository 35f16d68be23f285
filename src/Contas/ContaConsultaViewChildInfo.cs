/*
 * Read-only row of an account query, filled once from a SafeDataReader through the internal Get.
 * The constructor reads every column, converts the stored type code to ContaTipoEnum and indents
 * the account name by its level. Afterwards the object only exposes values, and ContaTipoListValue
 * turns the enum back into code and display text.
 */
using System;

namespace FinanceiroLibrary.Contas
{
	[Serializable()]
	public class ContaConsultaViewChildInfo : Csla.ReadOnlyBase<ContaConsultaViewChildInfo>
	{
		System.Guid _id = System.Guid.Empty;
		System.Guid _unidadeOrganizacionalId = System.Guid.Empty;
		string _unidadeOrganizacionalNomeRazaoSocial = string.Empty;
		string _unidadeOrganizacionalNomeIdentificacaoRapida = string.Empty;
		string _unidadeOrganizacionalNomeFantasia = string.Empty;
		ContaTipoEnum _contaTipo;
		string _contaNome = string.Empty;
		int _ordem;
		int _nivel;
		bool _ativo;
		System.Guid _grupoGerencialId = System.Guid.Empty;
		bool _emiteBoleto;

		/// <summary>
		/// Marks Id as the primary key (but not an identity column) for data-binding tools.
		/// </summary>
		[System.ComponentModel.DataObjectField(true, false)]
		public System.Guid Id
		{
			get { return _id; }
		}

		public System.Guid UnidadeOrganizacionalId
		{
			get { return _unidadeOrganizacionalId; }
		}


		public string UnidadeOrganizacionalNomeRazaoSocial
		{
			get { return _unidadeOrganizacionalNomeRazaoSocial; }
		}


		public string UnidadeOrganizacionalNomeIdentificacaoRapida
		{
			get { return _unidadeOrganizacionalNomeIdentificacaoRapida; }
		}


		public string UnidadeOrganizacionalNomeFantasia
		{
			get { return _unidadeOrganizacionalNomeFantasia; }
		}


		public ContaTipoEnum ContaTipo
		{
			get { return _contaTipo; }
		}

		public string ContaTipoCodigo
		{
			get { return ContaTipoListValue.GetCodigo(_contaTipo); }
		}

		public string ContaTipoValor
		{
			get { return ContaTipoListValue.GetValor(_contaTipo); }
		}

		public string ContaNome
		{
			get { return _contaNome; }
		}


		public int Ordem
		{
			get { return _ordem; }
		}


		public int Nivel
		{
			get { return _nivel; }
		}


		public bool Ativo
		{
			get { return _ativo; }
		}


		public System.Guid GrupoGerencialId
		{
			get { return _grupoGerencialId; }
		}

		public bool EmiteBoleto
		{
			get { return _emiteBoleto; }
		}
		#region Factory Methods
		/// <summary>
		/// CSLA uses this value for equality, so two rows with the same Id compare equal.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}

		internal static ContaConsultaViewChildInfo Get(Csla.Data.SafeDataReader dr)
		{
			return new ContaConsultaViewChildInfo(dr);
		}
		private ContaConsultaViewChildInfo(Csla.Data.SafeDataReader dr)
		{
			Fetch(dr);
		}
		private void Fetch(Csla.Data.SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}
		private void FetchObject(Csla.Data.SafeDataReader dr)
		{
			try
			{
				_id = dr.GetGuid("Id");
				_unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
				_unidadeOrganizacionalNomeRazaoSocial = dr.GetString("UnidadeOrganizacionalNomeRazaoSocial");
				_unidadeOrganizacionalNomeIdentificacaoRapida = dr.GetString("UnidadeOrganizacionalNomeIdentificacaoRapida");
				_unidadeOrganizacionalNomeFantasia = dr.GetString("UnidadeOrganizacionalNomeFantasia");
				// The column holds the type code as text, and it is mapped to the enum here.
				_contaTipo = ContaTipoListValue.GetEnum(dr.GetString("ContaTipo"));
				_contaNome = dr.GetString("ContaNome");
				_ordem = dr.GetInt32("Ordem");
				_nivel = dr.GetInt32("Nivel");
				_ativo = dr.GetBoolean("Ativo");
				_grupoGerencialId = dr.GetGuid("GrupoGerencialId");
				_emiteBoleto = dr.GetBoolean("EmiteBoleto");

				// Must follow the read of _nivel. For example, level 2 with name "Caixa" yields
				// eight spaces followed by "Caixa".
				_contaNome = IndentarContaNome(_contaNome, _nivel);
			}
			catch (Exception ex)
			{
				// Any column or conversion error surfaces as a DataReaderException, and because it
				// is thrown from the constructor, no partial object is returned.
				throw new Csla.DataReaderException(ex);
			}
		}
		private void FetchChildren(Csla.Data.SafeDataReader dr)
		{
		}
		private string IndentarContaNome(string nomeConta, int nivel)
		{
			// A null or empty name gives an empty string with no padding. A level of zero or below
			// leaves the name unchanged.
			if (string.IsNullOrEmpty(nomeConta))
			{
				return string.Empty;
			}
			for (int i = 0; i < nivel; i++)
			{
				nomeConta = "    " + nomeConta;
			}
			return nomeConta;
		}
		#endregion
	}
}
