using System;


namespace FinanceiroLibrary.OrdensServicos
{
	/// <summary>
	/// Informações de <see cref="OrdemServico" />.
	/// </summary>
	[global::System.Serializable]
	public class OrdemServicoViewChildInfo : Csla.ReadOnlyBase<OrdemServicoViewChildInfo>
	{

		System.Guid _id = System.Guid.Empty;
		/// <summary>
		/// Identificador da Entidade
		/// </summary>
		/// <value>Id</value>
		[global::System.ComponentModel.DataObjectField(true, false)]
		public System.Guid Id
		{
			get
			{
				return _id;
			}
		}


		System.Guid _principal_UnidadeOrganizacionalId = System.Guid.Empty;
		/// <summary>
		/// Retorna o valor da propriedade Principal_UnidadeOrganizacionalId da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>O valor da propriedade.</value>
		public System.Guid Principal_UnidadeOrganizacionalId
		{
			get
			{
				return _principal_UnidadeOrganizacionalId;
			}
		}


		int _numeroServico = 0;
		/// <summary>
		/// Retorna o valor da propriedade NumeroServico da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>O valor da propriedade.</value>
		public int NumeroServico
		{
			get
			{
				return _numeroServico;
			}
		}


		string _moduloOrigem = string.Empty;
		/// <summary>
		/// Retorna o valor da propriedade ModuloOrigem da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>O valor da propriedade.</value>
		public string ModuloOrigem
		{
			get
			{
				return _moduloOrigem;
			}
		}


		Csla.SmartDate _dataCriacao = new Csla.SmartDate(true);
		/// <summary>
		/// Retorna o valor da propriedade DataCriacao da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>O valor da propriedade.</value>
		public System.DateTime DataCriacao
		{
			get
			{
				return _dataCriacao.Date;
			}
		}


		/// <summary>
		/// Retorna o valor da propriedade DataCriacao da classe <see cref="OrdemServico" /> 
		/// no estado em que se encontra com a intenção de exibição.
		/// </summary>
		/// <value>O valor da propriedade.</value>
		public string DataCriacaoString
		{
			get
			{
				// Unlike DataCriacao, this gives display text and is blank when the date is empty.
				return _dataCriacao.Text;
			}
		}


		bool _sequenciaUnificada = false;
		/// <summary>
		/// Retorna o valor da propriedade SequenciaUnificada da classe <see cref="OrdemServico" />.
		/// </summary>
		/// <value>O valor da propriedade.</value>
		public bool SequenciaUnificada
		{
			get
			{
				return _sequenciaUnificada;
			}
		}


		/// <summary>
		/// Retorna o valor da propriedade id.
		/// </summary>
		/// <returns>Id.</returns>
		protected override object GetIdValue()
		{
			return _id;
		}
		/// <summary>
		/// The reader must already be positioned on a row; this reads only that row.
		/// </summary>
		internal static OrdemServicoViewChildInfo Get(Csla.Data.SafeDataReader dr)
		{
			return new OrdemServicoViewChildInfo(dr);
		}


		private OrdemServicoViewChildInfo(Csla.Data.SafeDataReader dr)
		{
			Fetch(dr);
		}


		private void Fetch(Csla.Data.SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}


		/// <summary>
		/// Carrega o objeto a partir das propriedades do registro.
		/// </summary>
		/// <param name="dr">Leitor de dados.</param>
		private void FetchObject(Csla.Data.SafeDataReader dr)
		{
			try
			{
				// SafeDataReader turns database nulls into defaults (Guid.Empty, 0, empty string,
				// false), so a null column does not throw.
				_id = dr.GetGuid("Id");
				_principal_UnidadeOrganizacionalId = dr.GetGuid("Principal_UnidadeOrganizacionalId");
				_numeroServico = dr.GetInt32("NumeroServico");
				_moduloOrigem = dr.GetString("ModuloOrigem");
				// The date is tagged as local time.
				_dataCriacao = dr.GetSmartDate("DataCriacao", _dataCriacao.EmptyIsMin, System.DateTimeKind.Local);
				_sequenciaUnificada = dr.GetBoolean("SequenciaUnificada");
			}
			catch (Exception ex)
			{
				// Any failure, such as a missing column or wrong type, leaves the object
				// half-loaded; the constructor throws, so it is never returned.
				throw new Csla.DataReaderException(ex);
			}
		}


		/// <summary>
		/// Carrega os objetos filhos.
		/// </summary>
		/// <param name="dr">Leitor de dados.</param>
		private void FetchChildren(Csla.Data.SafeDataReader dr)
		{
		}
	}
}
