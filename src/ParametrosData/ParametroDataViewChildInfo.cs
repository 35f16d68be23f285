using System;
using System.ComponentModel;
using System.Linq;
using Csla;
using OtimizaCsla;
using System.Data;
using System.Data.SqlClient;
using Csla.Data;
using CoreLibrary;


namespace FinanceiroLibrary.ParametrosData
{
	/// <summary>
	/// Class ParametroDataViewChildInfo (read only child object).<br/>
	/// This is a generated <see cref="ParametroDataViewChildInfo"/> business object.
	/// </summary>
	/// <remarks>
	/// This class is an item of <see cref="ParametroDataViewListInfo"/> collection.
	/// </remarks>
	[Serializable()]
	public class ParametroDataViewChildInfo : ReadOnlyBase<ParametroDataViewChildInfo>
	{
		#region Attribute fields
		/// <summary>
		/// These fields are assigned only in FetchObject and have no setters, so after construction
		/// the object never changes.
		/// </summary>
		private Guid _id = Guid.Empty;
		private Guid _principal_GruposGerenciaisId = Guid.Empty;
		private int _pesquisaAvancadaLancamentoVencimentoInicial;
		private int _pesquisaAvancadaLancamentoVencimentoFinal;
		private int _movimentacaoContaInicial;
		private int _listagemDeBoletoVencimentoInicial;
		private int _listagemDeArquivoBoletoInicial;
		private int _listagemDeNfseGeracaoRpsInicial;
		private int _listagemDeLotesRpsInicial;
		#endregion

		#region Business Properties
		/// <summary>
		/// Gets the Id.
		/// </summary>
		/// <value>The Id.</value>
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}
		/// <summary>
		/// Gets the Principal_ Grupos Gerenciais Id.
		/// </summary>
		/// <value>The Principal_ Grupos Gerenciais Id.</value>
		public Guid Principal_GruposGerenciaisId
		{
			get { return _principal_GruposGerenciaisId; }
		}
		/// <summary>
		/// Gets the Pesquisa Avancada Lancamento Vencimento Inicial.
		/// </summary>
		/// <value>The Pesquisa Avancada Lancamento Vencimento Inicial.</value>
		public int PesquisaAvancadaLancamentoVencimentoInicial
		{
			get { return _pesquisaAvancadaLancamentoVencimentoInicial; }
		}
		/// <summary>
		/// Gets the Pesquisa Avancada Lancamento Vencimento Final.
		/// </summary>
		/// <value>The Pesquisa Avancada Lancamento Vencimento Final.</value>
		public int PesquisaAvancadaLancamentoVencimentoFinal
		{
			get { return _pesquisaAvancadaLancamentoVencimentoFinal; }
		}
		/// <summary>
		/// Gets the Movimentacao Conta Inicial.
		/// </summary>
		/// <value>The Movimentacao Conta Inicial.</value>
		public int MovimentacaoContaInicial
		{
			get { return _movimentacaoContaInicial; }
		}
		/// <summary>
		/// Gets the Listagem De Boleto Vencimento Inicial.
		/// </summary>
		/// <value>The Listagem De Boleto Vencimento Inicial.</value>
		public int ListagemDeBoletoVencimentoInicial
		{
			get { return _listagemDeBoletoVencimentoInicial; }
		}
		/// <summary>
		/// Gets the Listagem De Arquivo Boleto Inicial.
		/// </summary>
		/// <value>The Listagem De Arquivo Boleto Inicial.</value>
		public int ListagemDeArquivoBoletoInicial
		{
			get { return _listagemDeArquivoBoletoInicial; }
		}
		/// <summary>
		/// Gets the Listagem De Nfse Geracao Rps Inicial.
		/// </summary>
		/// <value>The Listagem De Nfse Geracao Rps Inicial.</value>
		public int ListagemDeNfseGeracaoRpsInicial
		{
			get { return _listagemDeNfseGeracaoRpsInicial; }
		}
		/// <summary>
		/// Gets the Listagem De Lotes Rps Inicial.
		/// </summary>
		/// <value>The Listagem De Lotes Rps Inicial.</value>
		public int ListagemDeLotesRpsInicial
		{
			get { return _listagemDeLotesRpsInicial; }
		}
		#endregion

		#region System.Object Overrides

		/// <summary>
		/// Gets the identifier value of the object.
		/// </summary>
		/// <returns>The object's Id.</returns>
		protected override object GetIdValue()
		{
			// CSLA uses this value as the object's identity, so it is Guid.Empty until FetchObject
			// assigns it.
			return _id;
		}

		#endregion

		#region Factory Methods
        /// <summary>
        /// Factory method. Loads a <see cref="ParametroDataViewChildInfo"/> object from the given <see cref="SafeDataReader "/>.
        /// </summary>
        /// <param name="dr">A <see cref="SafeDataReader "/> object that contains all values and information needed to persist and pass values.</param>
        /// <returns>A <see cref="ParametroDataViewChildInfo"/> object reference.</returns>
        internal static ParametroDataViewChildInfo Get(SafeDataReader dr)
		{
			// This factory and the private constructor are the only way to create an instance. The
			// caller must already have the reader positioned on the row to load. The reader is not
			// advanced or closed here.
			return new ParametroDataViewChildInfo(dr);
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ParametroDataViewChildInfo"/> class.
		/// </summary>
		/// <param name="dr">A <see cref="SafeDataReader "/> object that contains all values and information needed to persist and pass values.</param>
		private ParametroDataViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}
		#endregion

		#region Data Access

		/// <summary>
		/// Loads a <see cref="ParametroDataViewChildInfo"/> object from the given <see cref="SafeDataReader "/>.
		/// </summary>
		/// <remarks>
		/// Stored procedure... [None]
		/// </remarks>
		/// <param name="dr">A <see cref="SafeDataReader "/> object that contains all values and information needed to persist and pass values.</param>
    	private void Fetch(SafeDataReader dr)
		{
			// The fields must be loaded before the children, and both read the same current row.
			FetchObject(dr);
			FetchChildren(dr);
		}
		
		/// <summary>
		/// Loads the object.
		/// </summary>
		/// <param name="dr">A <see cref="SafeDataReader "/> object that contains all values and information needed to persist and pass values.</param>
		private void FetchObject(SafeDataReader dr)
		{
			try
			{

				// Fields
				_id = dr.GetGuid("Id");
				// SafeDataReader returns Guid.Empty for a null Guid column and 0 for a null int
				// column, so nulls arrive as defaults rather than throwing.
				_principal_GruposGerenciaisId = dr.GetGuid("Principal_GruposGerenciaisId");
				// Both values are stored exactly as read, with no check that the start is not
				// after the end.
				_pesquisaAvancadaLancamentoVencimentoInicial = dr.GetInt32("PesquisaAvancadaLancamentoVencimentoInicial");
				_pesquisaAvancadaLancamentoVencimentoFinal = dr.GetInt32("PesquisaAvancadaLancamentoVencimentoFinal");
				_movimentacaoContaInicial = dr.GetInt32("MovimentacaoContaInicial");
				_listagemDeBoletoVencimentoInicial = dr.GetInt32("ListagemDeBoletoVencimentoInicial");
				_listagemDeArquivoBoletoInicial = dr.GetInt32("ListagemDeArquivoBoletoInicial");
				_listagemDeNfseGeracaoRpsInicial = dr.GetInt32("ListagemDeNfseGeracaoRpsInicial");
				_listagemDeLotesRpsInicial = dr.GetInt32("ListagemDeLotesRpsInicial");

			}
			catch (Exception ex)
			{
				// Any failure reading a column, such as a missing name or a type mismatch, is
				// rethrown as DataReaderException wrapping the original exception. Because this
				// runs inside the constructor, no half-filled object reaches the caller.
				throw new DataReaderException(ex);
			}
		}

		/// <summary>
		/// Loads the object's children.
		/// </summary>
		/// <param name="dr">A <see cref="SafeDataReader "/> object that contains all values and information needed to persist and pass values.</param>
		private void FetchChildren(SafeDataReader dr)
		{
		}
		#endregion
	}
}
