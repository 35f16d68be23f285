using System;
using System.ComponentModel;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.GruposGerenciaisDadosAdicionais
{
	/// <summary>
	/// Nome da classe: GrupoGerencialDadoAdicionalViewChildInfo.<br/>
	/// Descrição da classe: Grupos gerenciais dados adicionais.<br/>
	/// Informação somente leitura.
	/// </summary>
	[Serializable]
	public class GrupoGerencialDadoAdicionalViewChildInfo : ReadOnlyBase<GrupoGerencialDadoAdicionalViewChildInfo>
	{
		#region Propriedades

		/// <summary>
		/// Strings start empty, so the properties never return null, even before Fetch runs.
		/// </summary>
		private Guid _id = Guid.Empty;
		private string _nome = string.Empty;
		private string _observacao = string.Empty;
		private string _responsavelNome = string.Empty;
		private string _responsavelTelefoneDDD = string.Empty;
		private string _responsavelTelefone = string.Empty;
		private string _nomeIdentificacaoRapida = string.Empty;
		private bool _financeiroConfigurado = false;

		/// <summary>
		/// Nome da propriedade: Id.<br/>
		/// Descrição da propriedade: Guid.Chave única.
		/// </summary>
		[DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}

		/// <summary>
		/// Nome da propriedade: FinanceiroConfigurado.<br/>
		/// Descrição da propriedade: Se esse grupo gerencial está configurado para o financeiro.
		/// </summary>
		public bool FinanceiroConfigurado
		{
			get { return _financeiroConfigurado; }
		}

		/// <summary>
		/// Nome da propriedade: Nome.<br/>
		/// Descrição da propriedade: Nome do grupo gerencial.
		/// </summary>
		public string Nome
		{
			get { return _nome; }
		}

		/// <summary>
		/// Nome da propriedade: Observacao.<br/>
		/// Descrição da propriedade: Observação do grupo gerencial.
		/// </summary>
		public string Observacao
		{
			get { return _observacao; }
		}

		/// <summary>
		/// Nome da propriedade: ResponsavelNome.<br/>
		/// Descrição da propriedade: Nome do responsável.
		/// </summary>
		public string ResponsavelNome
		{
			get { return _responsavelNome; }
		}

		/// <summary>
		/// Nome da propriedade: ResponsavelTelefoneDDD.<br/>
		/// Descrição da propriedade: DDD do telefone do responsavel.
		/// </summary>
		public string ResponsavelTelefoneDDD
		{
			get { return _responsavelTelefoneDDD; }
		}

		/// <summary>
		/// Nome da propriedade: ResponsavelTelefone.<br/>
		/// Descrição da propriedade: Telefone do responsável.
		/// </summary>
		public string ResponsavelTelefone
		{
			get { return _responsavelTelefone; }
		}

		/// <summary>
		/// Nome da propriedade: NomeIdentificacaoRapida.<br/>
		/// Descrição da propriedade: Nome para ser usado pra identificar de forma rápida o grupo gerencial.
		/// </summary>
		public string NomeIdentificacaoRapida
		{
			get { return _nomeIdentificacaoRapida; }
		}

		#endregion

		#region Método override

		/// <summary>
		/// Nome do método: GetIdValue<br/>
		/// Descrição do método: Valor da chave única.<br/>
		/// Método padrão para controle do BUS no CSLA Framework.
		/// </summary>
		/// <returns>Chave única desse objeto.</returns>
		protected override object GetIdValue()
		{
			return _id;
		}

		#endregion

		#region Construtor

		/// <summary>
		/// Construtor.<br/>
		/// Construtor privado, pois está sendo utilizado apenas pelo CSLA Framework.
		/// </summary>
		/// <param name="dr">Dataset enviado pelo método da fábrica de objetos.</param>
		private GrupoGerencialDadoAdicionalViewChildInfo(SafeDataReader dr)
		{
			// The object is fully populated during construction and exposes no setters afterwards.
			Fetch(dr);
		}

		#endregion

		#region Factory Method

		/// <summary>
		/// Nome do método: Get<br/>
		/// Descrição do método: Método de criação de um objeto de visualização.<br/>
		/// Este método somente processa a informação existente no dataset, ele é utilizado para agilizar a alimentação do sistema de tela.
		/// </summary>
		/// <param name="dr">Dataset gerado no método da fábrica de objetos.</param>
		/// <returns>Retorna o objeto de <see cref="GrupoGerencialDadoAdicionalViewChildInfo"/> pesquisado.</returns>
		internal static GrupoGerencialDadoAdicionalViewChildInfo Get(SafeDataReader dr)
		{
			// Reads only the reader's current row; the caller must already have called Read and
			// keeps ownership of the reader.
			return new GrupoGerencialDadoAdicionalViewChildInfo(dr);
		}

		#endregion

		#region DataPortal methods

		/// <summary>
		/// Nome do método: Fetch<br/>
		/// Descrição do método: Alimenta as propriedades do objeto filho.
		/// </summary>
		/// <param name="dr">Dataset gerado na SP.</param>
		private void Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}

		/// <summary>
		/// Nome do método: FetchObject<br/>
		/// Descrição do método: Alimenta a propriedade do objeto pai.
		/// </summary>
		/// <param name="dr">Dataset enviado anteriormente.</param>
		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				// Column names must match the result set that the calling list reads.
				_id = dr.GetGuid("Id");
				_financeiroConfigurado = dr.GetBoolean("FinanceiroConfigurado");
				// SafeDataReader turns database nulls into empty strings, so these fields are
				// never null.
				_nome = dr.GetString("Nome");
				_observacao = dr.GetString("Observacao");
				_responsavelNome = dr.GetString("ResponsavelNome");
				_responsavelTelefoneDDD = dr.GetString("ResponsavelTelefoneDDD");
				_responsavelTelefone = dr.GetString("ResponsavelTelefone");
				_nomeIdentificacaoRapida = dr.GetString("NomeIdentificacaoRapida");
			}
			catch (Exception ex)
			{
				// Any column failure is wrapped in DataReaderException, so one bad column fails
				// the whole row.
				throw new DataReaderException(ex);
			}
		}

		/// <summary>
		/// Nome do método: FetchChildren<br/>
		/// Descrição do método: Vai alimentar os objetos filhos, se houver.<br/>
		/// FetchChildren.
		/// </summary>
		/// <param name="dr">Dataset gerado na SP.</param>
		private void FetchChildren(SafeDataReader dr)
		{
			// FetchChildren
		}

		#endregion
	}
}
