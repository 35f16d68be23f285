using System;
using OtimizaCsla;

namespace FinanceiroLibrary.Tabelas.DocumentosTipos
{
	/// <summary>
	/// Consultas de um tipo de documento (forma de pagamento) pelo seu Id ou pelo grupo gerencial.
	/// </summary>
	public static class DocumentoTipo
	{
		/// <summary>
		/// O nome do tipo de documento; vazio quando o Id é vazio ou não encontrado.
		/// </summary>
		public static string ObterNome(Guid documentoTipoId)
		{
			string nome = string.Empty;
			// An empty Id returns at once, without any query.
			if (documentoTipoId == Guid.Empty) return nome;

			DocumentoTipoViewListInfo lista;
			// A failed query and a query with no rows both leave the name empty.
			if (DocumentoTipoViewListInfo.TryGetById(documentoTipoId, out lista).Sucesso && lista.Count > 0)
				nome = lista[0].Nome;

			return nome;
		}

		/// <summary>
		/// O Id do tipo de documento das transferências do grupo gerencial (Guid.Empty se não houver).
		/// </summary>
		public static Guid RetornaIdDocumentoDeTransferencia(Guid grupoGerencialId)
		{
			// With several matching types the Id comes from the first row the query returns; no
			// row leaves Guid.Empty.
			return DocumentoTipoViewListInfo.GetId(FilterParser.Format("GrupoGerencialId = '{0}' AND Transferencia = 1", grupoGerencialId));
		}
	}
}
