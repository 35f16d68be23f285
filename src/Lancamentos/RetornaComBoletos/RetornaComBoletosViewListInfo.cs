/*
 * Loads read-only lists of rows from the Financeiro_LancamentosRetornaComBoletos_View database
 * view through the CSLA data portal. It keeps only rows whose ContaControleId passes
 * Contas.Conta.CanGetObject. Every Get overload ends in Get(filter, sortOrder, rowStart, rowEnd),
 * which sends a FilterCriteria to DataPortal_Fetch; that method opens a connection and lets
 * ExecuteFetch build plain, TOP or ROW_NUMBER SQL from the filter text. The Try methods make the
 * same calls but report failures in a Mensagem instead of throwing. The helper methods at the end
 * fetch rows for one contact and reduce them to a list of Ids, judged by boleto state and, in two
 * of them, by NFSe registration status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;
using OtimizaCsla;

namespace FinanceiroLibrary.Lancamentos.RetornaComBoletos
{
  /// <summary>
  /// Implements IReportTotalRowCount so paging code can read TotalRowCount, which ExecuteFetch sets
  /// on every fetch. The private constructor forces creation through the static methods and the
  /// data portal.
  /// </summary>
  [Serializable]
  public class RetornaComBoletosViewListInfo : ReadOnlyListBase<RetornaComBoletosViewListInfo, RetornaComBoletosViewChildInfo>, Csla.Core.IReportTotalRowCount
  {
    /// <summary>
    /// Set only by ExecuteFetch. It holds the number of rows kept or, for a multi-row page, the
    /// estimate worked out at the end of ExecuteFetch.
    /// </summary>
    private int _totalRowCount;

    #region Factory Methods

    private RetornaComBoletosViewListInfo()
    { /* require use of factory methods */
    }

    /// <summary>
    /// Unsorted and unpaged: an empty sort order leads to Get with rowStart and rowEnd of 0, so
    /// ExecuteFetch issues a plain SELECT.
    /// </summary>
    public static RetornaComBoletosViewListInfo Get(string filter)
    {
      return Get(filter, string.Empty);
    }

    /// <summary>
    /// Receipts (ContaTipo 'R') of one contact into one destination control account on the same
    /// calendar day as data, excluding idAtual. The time part of data is discarded and the range
    /// runs from 00:00:00 to 23:59:59 of that day, both written in the "s" sortable format
    /// (yyyy-MM-ddTHH:mm:ss). On failure viewListInfo stays null and the Mensagem from TryGet is
    /// returned.
    /// </summary>
    public static Mensagem GetByRecebimentosCliente_Vencimento_ContaDestino(Guid idAtual, Guid contatoId, Guid contaControleDestinoId, DateTime data, out RetornaComBoletosViewListInfo viewListInfo)
    {
      viewListInfo = null;
      return TryGet(FilterParser.Format("Id <> '{0}' AND ContatoId = '{1}' AND ContaControleDestinoId = '{2}' AND ContaTipo='R' AND Data between '{3}' AND '{4}' ",
                                        idAtual,
                                        contatoId,
                                        contaControleDestinoId,
                                        new DateTime(data.Year, data.Month, data.Day, 0, 0, 0).ToString("s"),
                                        new DateTime(data.Year, data.Month, data.Day, 23, 59, 59).ToString("s")),
                                        out viewListInfo);
    }

    /// <summary>
    /// Receipts of one contact within one UnidadeOrganizacionalId, narrowed by destination account
    /// and excluding idAtual.
    /// </summary>
    public static Mensagem GetByRecebimentosCliente_ContaDestino(Guid idAtual, Guid contatoId, Guid contaControleDestinoId, Guid unOrganizacionalId, out RetornaComBoletosViewListInfo viewListInfo)
    {
      viewListInfo = null;
      var filtro = FilterParser.Format("Id <> '{0}' AND ContatoId = '{1}' AND ContaControleDestinoId = '{2}' AND ContaTipo='R' AND UnidadeOrganizacionalId='{3}'", idAtual, contatoId, contaControleDestinoId, unOrganizacionalId);
      // The two conditions are dropped only when both idAtual and contaControleDestinoId are
      // Guid.Empty. If just one of them is empty, the full filter is kept and compares against the
      // empty Guid as a value.
      if (contaControleDestinoId.Equals(Guid.Empty) && idAtual.Equals(Guid.Empty))
      {
        filtro = FilterParser.Format("ContatoId = '{0}' AND ContaTipo='R' AND UnidadeOrganizacionalId='{1}'", contatoId, unOrganizacionalId);
      }
      return TryGet(filtro, out viewListInfo);
    }

    /// <summary>
    /// Payments (ContaTipo 'P') of one contact into one destination control account. Despite the
    /// method name, no date condition is applied.
    /// </summary>
    public static Mensagem GetByPagamentosCliente_Vencimento_ContaDestino(Guid contatoId, Guid contaControleDestinoId, out RetornaComBoletosViewListInfo viewListInfo)
    {
      viewListInfo = null;
      return TryGet(FilterParser.Format("ContatoId = '{0}' AND ContaControleDestinoId = '{1}' AND ContaTipo='P'", contatoId, contaControleDestinoId), out viewListInfo);
    }

    public static RetornaComBoletosViewListInfo Get(string filter, string sortOrder)
    {
      return Get(filter, sortOrder, 0, 0);
    }

    /// <summary>
    /// RetrieveTotalRowCount is always true here, so a full page makes ExecuteFetch run an extra
    /// count query. A rowEnd of 0 means no paging.
    /// </summary>
    public static RetornaComBoletosViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
    {
      return DataPortal.Fetch<RetornaComBoletosViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
    }

    public static RetornaComBoletosViewListInfo GetById(Guid id)
    {
      return Get(FilterParser.Format("Id = '{0}'", id));
    }

    /// <summary>
    /// Runs GetIdCommand through the data portal. The result is Guid.Empty when no row matches.
    /// </summary>
    public static Guid GetId(string filter)
    {
      return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
    }

    /// <summary>
    /// Counts the matching rows in the view without the CanGetObject check used during fetch, so
    /// the count can exceed the number of items Get returns.
    /// </summary>
    public static int GetCount(string filter)
    {
      return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
    }

    /// <summary>
    /// Obtém uma instância de SortedBindingList da 
    /// própria lista.
    /// </summary>
    public SortedBindingList<RetornaComBoletosViewChildInfo> GetSortedList()
    {
      // The sorted list is built over this list as its source.
      return new SortedBindingList<RetornaComBoletosViewChildInfo>(this);
    }

    /// <summary>
    /// A read-only list rejects Add, so IsReadOnly is lifted and change events are muted while
    /// ExecuteFetch fills the list. Both are restored after the connection is disposed.
    /// </summary>
    private void DataPortal_Fetch(FilterCriteria criteria)
    {
      RaiseListChangedEvents = false;
      IsReadOnly = false;
      using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
      {
        try
        {
          cn.Open();
        }
        catch (System.Exception ex)
        {
          // Open failures are rethrown as DatabaseConnectionException carrying the connection,
          // which keeps them apart from errors in the query itself.
          throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
        }
        ExecuteFetch(cn, criteria);
      }
      IsReadOnly = true;
      RaiseListChangedEvents = true;
    }

    /// <summary>
    /// Builds one of three SQL shapes from the criteria, reads every row and keeps the rows that
    /// pass the permission check. Filter and SortOrder are inserted into the SQL as text.
    /// </summary>
    private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
    {
      string whereStatment = string.Empty;
      if (criteria.Filter != string.Empty)
      {
        whereStatment = " WHERE " + criteria.Filter;
      }
      string orderStatment = string.Empty;
      if (criteria.SortOrder != string.Empty)
      {
        orderStatment = " ORDER BY " + criteria.SortOrder;
      }
      string commandText = string.Empty;
      // A RowEnd of 0 selects the unpaged branch. Otherwise RowStart decides between TOP and
      // ROW_NUMBER paging.
      if (criteria.RowEnd > 0)
      {
        if (criteria.RowStart == 1)
        {
          // First page: rows 1 to 25 becomes TOP 25 with the caller's WHERE and ORDER BY.
          commandText = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_LancamentosRetornaComBoletos_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, whereStatment, orderStatment);
        }
        else
        {
          // Later pages number the rows with ROW_NUMBER, which needs an ORDER BY. With no sort
          // order, ORDER BY (SELECT NULL) is used and the numbering follows no defined order.
          // Example: RowStart 26 and RowEnd 50 keep Row 26 to 50, and TOP 50 is only a cap.
          // RowStart 0 also lands here, so 0 to 10 returns Row 1 to 10.
          commandText = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_LancamentosRetornaComBoletos_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", orderStatment == string.Empty ? " ORDER BY (SELECT NULL)" : orderStatment, whereStatment, criteria.RowStart, criteria.RowEnd);
        }
      }
      else
      {
        commandText = string.Format("SELECT * FROM dbo.Financeiro_LancamentosRetornaComBoletos_View WITH (NOLOCK) {0}{1}", whereStatment, orderStatment);
      }

      int rowsRead = 0;
      using (OtmSqlCommand cmd = cn.CreateCommand())
      {
        cmd.CommandType = CommandType.Text;
        cmd.CommandText = commandText;
        using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
        {
          while (dr.Read())
          {
            // rowsRead counts every row returned, including rows the permission check drops,
            // because the total estimate below compares it with the page size.
            rowsRead++;
            // Rows whose ContaControleId fails Contas.Conta.CanGetObject are read but not added,
            // so Count can be lower than rowsRead.
            if (Contas.Conta.CanGetObject(RetornaComBoletosViewChildInfo.Get(dr).ContaControleId))
              Add(RetornaComBoletosViewChildInfo.Get(dr));
          }
        }
      }

      // This default applies to unpaged fetches, to single-row ranges and to RowStart 0: the
      // number of rows kept.
      _totalRowCount = this.Count;

      // For a multi-row page, a full page means more rows may exist, so the total comes from
      // GetCount. Example: 26 to 50 returning 25 rows. A short page is taken as the last one, so
      // 26 to 50 returning 7 rows gives 7 + 26 - 1 = 32.
      if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
        if (criteria.RowEnd - criteria.RowStart + 1 == rowsRead)
        {
          if (criteria.RetrieveTotalRowCount)
            _totalRowCount = GetCount(criteria.Filter);
        }
        else
          _totalRowCount = rowsRead + criteria.RowStart - 1;
    }

    /// <summary>
    /// Busca elemento na view através da propriedade id.
    /// </summary>
    /// <param name="id">id do elemento a ser procurado</param>
    public RetornaComBoletosViewChildInfo FindBy(Guid id)
    {
      // Linear search. When the Id is absent it throws ArgumentException instead of returning
      // null, so callers that expect a miss must catch it.
      foreach (RetornaComBoletosViewChildInfo item in this)
      {
        if (item.Id.Equals(id))
          return item;
      }
      throw new ArgumentException("Elemento não encontrado na lista");
    }

    public int TotalRowCount
    {
      get { return _totalRowCount; }
    }

    /// <summary>
    /// Travels through the data portal, hence Serializable. RowStart and RowEnd of 0 mean no
    /// paging.
    /// </summary>
    [Serializable()]
    private class FilterCriteria
    {
      public string Filter = string.Empty;
      public string SortOrder = string.Empty;
      public int RowStart, RowEnd;
      public bool RetrieveTotalRowCount;

      public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount)
      {
        Filter = filter;
        SortOrder = sortOrder;
        RowStart = rowStart;
        RowEnd = rowEnd;
        RetrieveTotalRowCount = retrieveTotalRowCount;
      }
    }

    #endregion

    #region TryMethods

    /// <summary>
    /// Same as Get(filter) but never throws. Any exception is handed, together with the Mensagem by
    /// reference, to ExceptionHandlerBlock.CatchGetBlock, and viewListInfo stays null, so callers
    /// must check Sucesso before using the list.
    /// </summary>
    public static Mensagem TryGet(string filter, out RetornaComBoletosViewListInfo viewListInfo)
    {
      Mensagem mensagem = new Mensagem();
      viewListInfo = null;
      try
      {
        viewListInfo = Get(filter);
      }
      catch (System.Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
        return mensagem;
      }
      return mensagem;
    }

    /// <summary>
    /// Sorted variant of TryGet, with the same failure handling.
    /// </summary>
    public static Mensagem TryGet(string filter, string sortOrder, out RetornaComBoletosViewListInfo viewListInfo)
    {
      Mensagem mensagem = new Mensagem();
      viewListInfo = null;
      try
      {
        viewListInfo = Get(filter, sortOrder);
      }
      catch (System.Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
        return mensagem;
      }
      return mensagem;
    }

    /// <summary>
    /// Paged variant. TotalRowCount on the result reflects the paging estimate from ExecuteFetch.
    /// </summary>
    public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out RetornaComBoletosViewListInfo viewListInfo)
    {
      Mensagem mensagem = new Mensagem();
      viewListInfo = null;
      try
      {
        viewListInfo = Get(filter, sortOrder, rowStart, rowEnd);
      }
      catch (System.Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
        return mensagem;
      }
      return mensagem;
    }

    /// <summary>
    /// An Id with no matching row yields an empty list rather than an exception.
    /// </summary>
    public static Mensagem TryGetById(Guid id, out RetornaComBoletosViewListInfo businessObject)
    {
      Mensagem mensagem = new Mensagem();
      businessObject = null;
      try
      {
        businessObject = GetById(id);
      }
      catch (System.Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
        return mensagem;
      }
      return mensagem;
    }

    /// <summary>
    /// count stays 0 when the query fails.
    /// </summary>
    public static Mensagem TryGetCount(string filter, out int count)
    {
      Mensagem mensagem = new Mensagem();
      count = 0;
      try
      {
        count = GetCount(filter);
      }
      catch (System.Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
        return mensagem;
      }
      return mensagem;
    }

    #endregion

    #region Descendent Classes

    [Serializable()]
    private class GetIdCommand : CommandBase
    {
      private Guid _id = Guid.Empty;
      private string _filter;

      public Guid Id
      {
        get { return _id; }
      }

      public GetIdCommand(string filter)
      {
        _filter = filter;
      }
      protected override void DataPortal_Execute()
      {
        using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
        {
          try
          {
            cn.Open();
          }
          catch (System.Exception ex)
          {
            throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
          }
          using (OtmSqlCommand cm = cn.CreateCommand())
          {
            string commandText = "SELECT Id FROM dbo.Financeiro_LancamentosRetornaComBoletos_View WITH (NOLOCK)";
            if (_filter != string.Empty)
            {
              commandText = commandText + " WHERE " + _filter;
            }
            cm.CommandType = System.Data.CommandType.Text;
            cm.CommandText = commandText;
            // ExecuteScalar returns null when no row matches, which leaves _id at Guid.Empty.
            object result = cm.ExecuteScalar();
            if (result != null)
              _id = (System.Guid)result;
          }
        }
      }
    }

    [Serializable()]
    private class GetCountCommand : CommandBase
    {
      private int _count;
      private string _filter = string.Empty;

      public int Count
      {
        get { return _count; }
      }

      public GetCountCommand(string filter)
      {
        _filter = filter;
      }

      protected override void DataPortal_Execute()
      {
        using (OtmSqlConnection cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
        {
          try
          {
            cn.Open();
          }
          catch (System.Exception ex)
          {
            throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
          }
          using (OtmSqlCommand cm = cn.CreateCommand())
          {
            string commandText = "SELECT count(*) FROM dbo.Financeiro_LancamentosRetornaComBoletos_View WITH (NOLOCK)";
            if (_filter != string.Empty)
            {
              commandText = commandText + " WHERE " + _filter;
            }
            cm.CommandType = System.Data.CommandType.Text;
            cm.CommandText = commandText;
            object result = cm.ExecuteScalar();
            if (result != null)
              _count = (int)result;
          }
        }
      }
    }

    #endregion

    #region Métodos Auxiliares

    /// <summary>
    /// Collects the Ids of receipts for the same contact, account and day, excluding idAtual, that
    /// have no boleto or only an inactive one. A failed fetch returns its Mensagem with an empty
    /// list.
    /// </summary>
    public static Mensagem RetornarListaLancamentosParaMesmoClienteNaData(Guid idAtual, Guid contatoId, Guid contaControleDestinoId, DateTime data, out List<Guid> listaLancamentoId)
    {
      Mensagem mensagem = new Mensagem();
      listaLancamentoId = new List<Guid>();
      RetornaComBoletosViewListInfo retornaComBoletosViewListInfo;
      mensagem = GetByRecebimentosCliente_Vencimento_ContaDestino(idAtual, contatoId, contaControleDestinoId, data, out retornaComBoletosViewListInfo);
      if (!mensagem.Sucesso)
        return mensagem;
      if (retornaComBoletosViewListInfo.Count > 0)
      {
        for (int i = 0; i < retornaComBoletosViewListInfo.Count; i++)
        {
          // A row without a boleto always adds its Id. A row with an inactive boleto adds the Id
          // if it is absent, and a row with an active boleto removes it. If one Id appears in
          // several rows, the outcome depends on the order of the rows.
          var item = retornaComBoletosViewListInfo[i];
          //se não possui boleto
          if (item.BoletoId.Equals(Guid.Empty))
          {
            listaLancamentoId.Add(item.Id);
            continue;
          }
          if (!item.BoletoGeradoEAtivo()) //se o boleto não esta ativo
          {
            //se a lista não possui o item, então adiciona
            if (!listaLancamentoId.Contains(item.Id))
              listaLancamentoId.Add(item.Id);
          }
          else //se boleto esta ativo
          {
            //se a lista possui o item, então remove
            if (listaLancamentoId.Contains(item.Id))
              listaLancamentoId.Remove(item.Id);
          }
        }
      }
      return mensagem;
    }

    /// <summary>
    /// Works like the daily version but covers a whole UnidadeOrganizacionalId, and a linked NFSe
    /// decides before the boleto does.
    /// </summary>
    public static Mensagem RetornarListaLancamentosParaMesmoCliente(Guid idAtual, Guid contatoId, Guid contaControleDestinoId, Guid unOrganizacionalId, out List<Guid> listaLancamentoId)
    {
      Mensagem mensagem = new Mensagem();
      listaLancamentoId = new List<Guid>();
      RetornaComBoletosViewListInfo retornaComBoletosViewListInfo;
      mensagem = GetByRecebimentosCliente_ContaDestino(idAtual, contatoId, contaControleDestinoId, unOrganizacionalId, out retornaComBoletosViewListInfo);
      if (!mensagem.Sucesso)
        return mensagem;
      if (retornaComBoletosViewListInfo.Count > 0)
      {
        for (int i = 0; i < retornaComBoletosViewListInfo.Count; i++)
        {
          var item = retornaComBoletosViewListInfo[i];
          FinanceiroLibrary.LancamentosNfse.LancamentoNfseViewListInfo view;
          // Runs one extra query per row to find the row's linked NFSe. Any failure returns that
          // Mensagem with the list built so far.
          mensagem = LancamentosNfse.LancamentoNfseViewListInfo.GetByLancamentoIdComNfAtiva(item.Id, false, out view);
          if (!mensagem.Sucesso)
            return mensagem;

          //se não possui boleto
          if (item.BoletoId.Equals(Guid.Empty) && view.Count == 0)
          {
            listaLancamentoId.Add(item.Id);
            continue;
          }
          //se possui nota
          if (view.Count > 0)
          {
            FiscalLibrary.NotaFiscal.Nfse nfse;
            // Only the first linked NFSe is examined. NaoRegistrado or Negado adds the Id, any
            // other status removes it, and an Nfse without data leaves the list unchanged.
            mensagem = FiscalLibrary.NotaFiscal.Nfse.TryGet(view[0].NfseId, out nfse, false);
            if (!mensagem.Sucesso)
              return mensagem;
            if (nfse.HasData)
            {
              //se a nota não esta ativa e não foi registrada
              if ((nfse.StatusRegistro == FiscalLibrary.NotaFiscal.NfseStatusRegistro.NaoRegistrado) || (nfse.StatusRegistro == FiscalLibrary.NotaFiscal.NfseStatusRegistro.Negado))
              {
                //se a lista não possui o item, então adiciona
                if (!listaLancamentoId.Contains(item.Id))
                  listaLancamentoId.Add(item.Id);
              }
              else //se nota esta ativa
              {
                //se a lista possui o item, então remove
                if (listaLancamentoId.Contains(item.Id))
                  listaLancamentoId.Remove(item.Id);
              }
            }
            // When an NFSe is linked, the boleto is not checked.
            continue;
          }

          // Reached only when the row has a boleto and no linked NFSe.
          if (!item.BoletoGeradoEAtivo()) //se o boleto não esta ativo
          {
            //se a lista não possui o item, então adiciona
            if (!listaLancamentoId.Contains(item.Id))
              listaLancamentoId.Add(item.Id);
          }
          else //se boleto esta ativo
          {
            //se a lista possui o item, então remove
            if (listaLancamentoId.Contains(item.Id))
              listaLancamentoId.Remove(item.Id);
          }
        }
      }
      return mensagem;
    }

    /// <summary>
    /// Payment version of the daily receipt method, with no date or unit condition. The boleto
    /// rules are the same.
    /// </summary>
    public static Mensagem RetornarListaPagamentosParaMesmoCliente(Guid contatoId, Guid contaControleDestinoId, out List<Guid> listaLancamentoId)
    {
      Mensagem mensagem = new Mensagem();
      listaLancamentoId = new List<Guid>();
      RetornaComBoletosViewListInfo retornaComBoletosViewListInfo;
      mensagem = GetByPagamentosCliente_Vencimento_ContaDestino(contatoId, contaControleDestinoId, out retornaComBoletosViewListInfo);
      if (!mensagem.Sucesso)
        return mensagem;
      if (retornaComBoletosViewListInfo.Count > 0)
      {
        for (int i = 0; i < retornaComBoletosViewListInfo.Count; i++)
        {
          var item = retornaComBoletosViewListInfo[i];
          //se não possui boleto
          if (item.BoletoId.Equals(Guid.Empty))
          {
            listaLancamentoId.Add(item.Id);
            continue;
          }
          if (!item.BoletoGeradoEAtivo()) //se o boleto não esta ativo
          {
            //se a lista não possui o item, então adiciona
            if (!listaLancamentoId.Contains(item.Id))
              listaLancamentoId.Add(item.Id);
          }
          else //se boleto esta ativo
          {
            //se a lista possui o item, então remove
            if (listaLancamentoId.Contains(item.Id))
              listaLancamentoId.Remove(item.Id);
          }
        }
      }
      return mensagem;
    }

    /// <summary>
    /// Payment version of RetornarListaLancamentosParaMesmoCliente. It applies the same rules: NFSe
    /// first, then boleto.
    /// </summary>
    public static Mensagem RetornarListaPagamentosSemBoletoSemNotaParaMesmoCliente(Guid contatoId, Guid contaControleDestinoId, out List<Guid> listaLancamentoId)
    {
      Mensagem mensagem = new Mensagem();
      listaLancamentoId = new List<Guid>();
      RetornaComBoletosViewListInfo retornaComBoletosViewListInfo;
      mensagem = GetByPagamentosCliente_Vencimento_ContaDestino(contatoId, contaControleDestinoId, out retornaComBoletosViewListInfo);
      if (!mensagem.Sucesso)
        return mensagem;
      if (retornaComBoletosViewListInfo.Count > 0)
      {
        for (int i = 0; i < retornaComBoletosViewListInfo.Count; i++)
        {
          var item = retornaComBoletosViewListInfo[i];
          FinanceiroLibrary.LancamentosNfse.LancamentoNfseViewListInfo view;
          // Same per-row NFSe lookup as above. A failure returns early with a partial list.
          mensagem = LancamentosNfse.LancamentoNfseViewListInfo.GetByLancamentoIdComNfAtiva(item.Id, false, out view);
          if (!mensagem.Sucesso)
            return mensagem;
          //se não possui boleto
          if (item.BoletoId.Equals(Guid.Empty) && view.Count == 0)
          {
            listaLancamentoId.Add(item.Id);
            continue;
          }
          //se possui nota
          if (view.Count > 0)
          {
            FiscalLibrary.NotaFiscal.Nfse nfse;
            mensagem = FiscalLibrary.NotaFiscal.Nfse.TryGet(view[0].NfseId, out nfse, false);
            if (!mensagem.Sucesso)
              return mensagem;
            if (nfse.HasData)
            {
              //se a nota não esta ativa e não foi registrada
              if ((nfse.StatusRegistro == FiscalLibrary.NotaFiscal.NfseStatusRegistro.NaoRegistrado) || (nfse.StatusRegistro == FiscalLibrary.NotaFiscal.NfseStatusRegistro.Negado))
              {
                //se a lista não possui o item, então adiciona
                if (!listaLancamentoId.Contains(item.Id))
                  listaLancamentoId.Add(item.Id);
              }
              else //se nota esta ativa
              {
                //se a lista possui o item, então remove
                if (listaLancamentoId.Contains(item.Id))
                  listaLancamentoId.Remove(item.Id);
              }
            }
            continue;
          }
          // Reached only when the row has a boleto and no linked NFSe.
          if (!item.BoletoGeradoEAtivo()) //se o boleto não esta ativo
          {
            //se a lista não possui o item, então adiciona
            if (!listaLancamentoId.Contains(item.Id))
              listaLancamentoId.Add(item.Id);
          }
          else //se boleto esta ativo
          {
            //se a lista possui o item, então remove
            if (listaLancamentoId.Contains(item.Id))
              listaLancamentoId.Remove(item.Id);
          }
        }
      }
      return mensagem;
    }

    #endregion
  }
}
