/*
 * Loads read-only lists of account rows from the SQL view dbo.Financeiro_Contas_Consulta_View
 * through the CSLA data portal, with optional paging done in SQL and a total row count for paged
 * screens. The Get overloads and the GetBy... helpers each build a SQL filter string and finish in
 * the six-argument Get. That Get adds the GrupoGerencialId condition and passes a FilterCriteria
 * to DataPortal.Fetch. DataPortal_Fetch opens the connection, and ExecuteFetch builds the SELECT,
 * keeps the rows the user may see and sets _totalRowCount. Two nested commands read single values
 * from the same view, and the TryGet methods return a Mensagem instead of throwing.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Xsl;
using System.Xml.XPath;
using Csla;
using Csla.Core;
using Csla.Data;
using OtimizaCsla;
using OtimizaCoreSF;
using CoreLibrary;
using PrincipalLibrary;
using PrincipalLibrary.UnidadesOrganizacionais;

namespace FinanceiroLibrary.Contas
{
  /// <summary>
  /// Serializable so the filled list can come back from the data portal; paged callers read
  /// TotalRowCount through IReportTotalRowCount.
  /// </summary>
  [Serializable()]
  public class ContaConsultaViewListInfo : ReadOnlyListBase<ContaConsultaViewListInfo, ContaConsultaViewChildInfo>, IReportTotalRowCount
  {
    #region Atributos

    /// <summary>
    /// Holds the count of the whole query result when paging applies. Otherwise it holds the number
    /// of rows kept after the permission check, and it is written only by ExecuteFetch.
    /// </summary>
    private int _totalRowCount;
    

    #endregion 

    #region Construtores

    /// <summary>
    /// Private, so instances come only from DataPortal.Fetch, which calls DataPortal_Fetch on the
    /// new list.
    /// </summary>
    private ContaConsultaViewListInfo() { }

    #endregion

    #region Métodos de Comando

    #region Get

    public static new ContaConsultaViewListInfo Get(string filter, Guid grupoGerencialId, bool podeVerTodasContas)
    {
      // An empty sort order means no ORDER BY clause is added.
      return ContaConsultaViewListInfo.Get(filter, string.Empty, grupoGerencialId, podeVerTodasContas);
    }

    public static new ContaConsultaViewListInfo Get(string filter, string sortOrder, Guid grupoGerencialId, bool podeVerTodasContas)
    {
      // Passing rowStart and rowEnd as 0 turns paging off, because ExecuteFetch pages only when
      // RowEnd is greater than 0.
      return ContaConsultaViewListInfo.Get(filter, sortOrder, 0, 0, grupoGerencialId, podeVerTodasContas);
    }

    public static new ContaConsultaViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd, Guid grupoGerencialId, bool podeVerTodasContas)
    {
      // The caller's filter is wrapped in parentheses so an OR inside it cannot escape the group
      // condition. For example, "A OR B" becomes "(A OR B) AND GrupoGerencialId='g'".
      if (string.IsNullOrEmpty(filter))
        filter = string.Format("GrupoGerencialId='{0}'" , grupoGerencialId);
      else
        filter = string.Format("({0}) AND GrupoGerencialId='{1}'", filter, grupoGerencialId);
      // RetrieveTotalRowCount is always true from here, so a full page makes ExecuteFetch run an
      // extra count query.
      return DataPortal.Fetch<ContaConsultaViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true, podeVerTodasContas));
    }

    #endregion

    #region GetById
    public static ContaConsultaViewListInfo GetById(Guid id, Guid grupoGerencialId)
    {
        // Passes false for podeVerTodasContas, so the returned list is empty unless
        // Conta.CanGetObject allows this account.
        return ContaConsultaViewListInfo.Get(FilterParser.Format("Id = '{0}'",id.ToString()),grupoGerencialId, false);
    }
    #endregion
    #region GetId
    public static Guid GetId(string filter)
    {
      // Uses the filter exactly as given, without the GrupoGerencialId condition that Get adds.
      // The result is Guid.Empty when no row matches.
      return (DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter))).Id;
    }

    #endregion

    #region GetCount
    public static int GetCount(string filter)
    {
      // Counts rows of the view for the filter as given, with no group condition and no permission
      // check per row.
      return (DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter))).Count;
    }

    #endregion

    #region GetSortedList
    public SortedBindingList<ContaConsultaViewChildInfo> GetSortedList()
    {
      // Wraps this list in a sortable view for binding; the list itself stays unsorted.
      return new SortedBindingList<ContaConsultaViewChildInfo>(this);
    }

    #endregion

    #region DataPortal_Fetch

    private void DataPortal_Fetch(FilterCriteria criteria)
    {
      // List events are turned off and the read-only flag is lifted so Add can fill the list
      // without a change notification for each row. Both are set back after the fetch.
      this.RaiseListChangedEvents = false;
      this.IsReadOnly = false;
      using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
      {
        try
        {
          cn.Open();
        }
        catch (Exception ex)
        {
          // A failed Open is rethrown as DatabaseConnectionException carrying the underlying
          // SqlConnection and the original error.
          throw new DatabaseConnectionException(cn.SqlConnection, ex);
        }
        ExecuteFetch(cn, criteria);
      }
      this.IsReadOnly = true;
      this.RaiseListChangedEvents = true;
    }

    private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
    {
      string sqlWhere = string.Empty;
      // Filter and SortOrder are plain SQL fragments. An empty string drops the WHERE or ORDER BY
      // clause altogether.
      if (criteria.Filter != string.Empty) sqlWhere = string.Format(" WHERE {0}", criteria.Filter);
      string sortOrder = string.Empty;
      if (criteria.SortOrder != string.Empty) sortOrder = string.Format(" ORDER BY {0}", criteria.SortOrder);

      string commandText = string.Empty;
      // Paging applies only when RowEnd is above 0; with RowEnd 0 every matching row is read.
      if (criteria.RowEnd > 0)
      {
        // When RowStart is 1, TOP RowEnd is enough; for example rows 1 to 20 become "SELECT TOP 20
        // ...". Any other start numbers rows with ROW_NUMBER and keeps Row from RowStart to
        // RowEnd. OVER needs an ORDER BY, so an empty sort becomes ORDER BY (SELECT NULL), and the
        // row order is then left to the server.
        if (criteria.RowStart == 1)
          commandText = string.Format("SELECT TOP {0} * FROM dbo.Financeiro_Contas_Consulta_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, sqlWhere, sortOrder);
        else
          commandText = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_Contas_Consulta_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sortOrder != string.Empty ? sortOrder : " ORDER BY (SELECT NULL)", sqlWhere, criteria.RowStart, criteria.RowEnd);
      }
      else
        commandText = string.Format("SELECT * FROM dbo.Financeiro_Contas_Consulta_View WITH (NOLOCK) {0}{1}", sqlWhere, sortOrder);
      
      int rowsRead = 0;
      using (var command = cn.CreateCommand())
      {
        command.CommandType = CommandType.Text;
        command.CommandText = commandText;
        using (var dr = new SafeDataReader(command.ExecuteReader()))
        {
          while (dr.Read())
          {
            // rowsRead counts every row returned by the reader, including rows the permission
            // check below leaves out.
            rowsRead++;
            var item = ContaConsultaViewChildInfo.Get(dr);
            // Conta.CanGetObject is called for every row, even when PodeVerTodasContas is true;
            // the flag only lets a row in regardless of the result.
            if (Conta.CanGetObject(item.Id) || criteria.PodeVerTodasContas)
              Add(item);
          }
        }
      }
      // The paged total is derived from the page that was read. For RowStart 21 and RowEnd 40 the
      // page size is 20. If 20 rows come back, there may be more, so GetCount queries the real
      // total. If only 7 come back, this was the last page and the total is 7 + 21 - 1 = 27. When
      // RowStart equals RowEnd, or either is 0, Count is kept.
      _totalRowCount = Count;
      if (criteria.RowStart > 0 && criteria.RowEnd > 0 && criteria.RowStart != criteria.RowEnd)
      {
        if ((criteria.RowEnd - criteria.RowStart) + 1 == rowsRead)
        {
          if (criteria.RetrieveTotalRowCount)
            _totalRowCount = ContaConsultaViewListInfo.GetCount(criteria.Filter);
        }
        else
          _totalRowCount = rowsRead + criteria.RowStart - 1;
      }
    }

    #endregion

    #region FindBy
    /// <summary>
    /// Linear scan by Id; throws ArgumentException when no item matches instead of returning null.
    /// </summary>
    public ContaConsultaViewChildInfo FindBy(Guid id)
    {
      foreach (ContaConsultaViewChildInfo item in this)
        if (item.Id == id)
          return item;
      throw new ArgumentException("Elemento não encontrado na lista");
    }

    #endregion 

    #region TotalRowCount
    /// <summary>
    /// Meaningful for paged fetches; see the calculation at the end of ExecuteFetch.
    /// </summary>
    public int TotalRowCount
    {
      get { return _totalRowCount; }
    }

    #endregion 

    #region FilterCriteria (classe)

    /// <summary>
    /// Serializable because it travels through the data portal to DataPortal_Fetch.
    /// </summary>
    [Serializable()]
    private class FilterCriteria
    {
      public string Filter = String.Empty;
      public string SortOrder = String.Empty;
      public int RowStart;
      public int RowEnd;
      /// <summary>
      /// Lets ExecuteFetch query the real total when a page comes back full.
      /// </summary>
      public bool RetrieveTotalRowCount;
			/// <summary>
			/// When true, each row is added even if Conta.CanGetObject refuses it.
			/// </summary>
			public bool PodeVerTodasContas;

      public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount, bool podeVerTodasContas)
      {
        this.Filter = filter;
        this.SortOrder = sortOrder;
        this.RowStart = rowStart;
        this.RowEnd = rowEnd;
        this.RetrieveTotalRowCount = retrieveTotalRowCount;
				this.PodeVerTodasContas = podeVerTodasContas;
      }
    }

    #endregion

    #region GetCountCommand (classe)

    /// <summary>
    /// Returns count(*) from the view for a raw filter; an empty filter counts the whole view.
    /// </summary>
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
        using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
        {
          try
          {
            cn.Open();
          }
          catch (Exception ex)
          {
            throw new DatabaseConnectionException(cn.SqlConnection, ex);
          }
          using (var command = cn.CreateCommand())
          {
            string commandText = "SELECT count(*) FROM dbo.Financeiro_Contas_Consulta_View WITH (NOLOCK)";
            if (_filter != string.Empty) commandText = commandText + " WHERE " + _filter;
            command.CommandType = CommandType.Text;
            command.CommandText = commandText;
            object result = command.ExecuteScalar();
            // A null scalar leaves _count at 0; otherwise the value is unboxed as int.
            if (result != null)
              _count = (int)result;
          }
        }
      }
    }

    #endregion

    #region GetIdCommand (classe)

    /// <summary>
    /// Reads a single Id from the view for a raw filter.
    /// </summary>
    [Serializable()]
    private class GetIdCommand : CommandBase
    {
      private string _filter;
      private Guid _id = Guid.Empty;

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
        using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
        {
          try
          {
            cn.Open();
          }
          catch (Exception ex)
          {
            throw new DatabaseConnectionException(cn.SqlConnection, ex);
          }
          using (var command = cn.CreateCommand())
          {
            string commandText = "SELECT Id FROM dbo.Financeiro_Contas_Consulta_View WITH (NOLOCK)";
            if (_filter != string.Empty) commandText = commandText + " WHERE " + _filter;
            command.CommandType = CommandType.Text;
            command.CommandText = commandText;
            // ExecuteScalar returns the first column of the first row, so with several matches the
            // Id depends on the row order of the view. With no rows it returns null and _id stays
            // Guid.Empty.
            object result = command.ExecuteScalar();
            if (result != null)
              _id = (Guid)result;
          }
        }
      }
    }

    #endregion

    #endregion //Métodos de Comando
    
    #region TryGet
    /// <summary>
    /// Same query as Get, with podeVerTodasContas fixed at false. On failure businessObject stays
    /// null, and CatchGetBlock records the exception in the returned Mensagem through the ref
    /// argument.
    /// </summary>
    public static Mensagem TryGet(string filter, Guid grupoGerencialId, out ContaConsultaViewListInfo businessObject)
    {
      Mensagem retorno = new Mensagem();
      businessObject = null;
      try
      {
        businessObject = ContaConsultaViewListInfo.Get(filter, grupoGerencialId, false);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
      }
      return retorno;
    }

    /// <summary>
    /// Sorted variant of the TryGet above, with the same null-on-failure rule.
    /// </summary>
    public static Mensagem TryGet(string filter, string sortOrder, Guid grupoGerencialId, out ContaConsultaViewListInfo businessObject)
    {
      Mensagem retorno = new Mensagem();
      businessObject = null;
      try
      {
        businessObject = ContaConsultaViewListInfo.Get(filter, sortOrder, grupoGerencialId, false);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
      }
      return retorno;
    }

    /// <summary>
    /// Paged variant; rowStart and rowEnd follow the rules in ExecuteFetch.
    /// </summary>
    public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, Guid grupoGerencialId, out ContaConsultaViewListInfo businessObject)
    {
      Mensagem retorno = new Mensagem();
      businessObject = null;
      try
      {
        businessObject = ContaConsultaViewListInfo.Get(filter, sortOrder, rowStart, rowEnd, grupoGerencialId, false);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
      }
      return retorno;
    }
		
	  /// <summary>
	  /// On success the list holds at most the one account, and only when Conta.CanGetObject allows
	  /// it.
	  /// </summary>
	  public static Mensagem TryGetById(Guid id, Guid grupoGerencialId, out ContaConsultaViewListInfo businessObject)
    {
      Mensagem retorno = new Mensagem();
      businessObject = null;
      try
      {
        businessObject = GetById(id, grupoGerencialId);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
      }
      return retorno;
    }

    /// <summary>
    /// count stays 0 when the count query fails.
    /// </summary>
    public static Mensagem TryGetCount(string filter, out int count)
    {
      Mensagem retorno = new Mensagem();
      count = 0;
      try
      {
        count = ContaConsultaViewListInfo.GetCount(filter);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
      }
      return retorno;
    }

		#endregion //TryGet

		#region Métodos de Acesso a Dados

    /// <summary>
    /// Filters active accounts by type and by a part of ContaNome, and optionally by unit, ordered
    /// by Ordem. A non-empty contaExistenteId adds " OR (Id='x')" outside the main parentheses, so
    /// that account is included even when inactive or when its name does not match. Get still wraps
    /// the whole filter with the group condition.
    /// </summary>
    public static ContaConsultaViewListInfo GetByFiltroContaNome(Guid contaExistenteId, Guid unidadeOrganizacionalId, Guid grupoGerencialId, ContaTipoEnum contaTipo, string contaNomeFiltro, bool podeVerTodasContas)
    {
			string filtraContaExistente = string.Empty;
			if (contaExistenteId != Guid.Empty)
				filtraContaExistente = FilterParser.Format(" OR (Id='{0}')", contaExistenteId);

			if (unidadeOrganizacionalId == Guid.Empty)
			{
				filtraContaExistente = FilterParser.Format("(Ativo=1 AND ContaTipo='{0}' AND ContaNome like '%{1}%')" + filtraContaExistente, ContaTipoListValue.GetCodigo(contaTipo), contaNomeFiltro);
			}
			else
			{
				// Within a given unit, ContaTipoEnum.ND leaves out the ContaTipo condition, so
				// accounts of any type match.
				if (contaTipo != ContaTipoEnum.ND)
					filtraContaExistente = FilterParser.Format("(Ativo=1 AND UnidadeOrganizacionalId='{0}' AND ContaTipo='{1}' AND ContaNome like '%{2}%')" + filtraContaExistente, unidadeOrganizacionalId, ContaTipoListValue.GetCodigo(contaTipo), contaNomeFiltro);
				else
					filtraContaExistente = FilterParser.Format("(Ativo=1 AND UnidadeOrganizacionalId='{0}' AND ContaNome like '%{1}%')" + filtraContaExistente, unidadeOrganizacionalId, contaNomeFiltro);
			}
			return ContaConsultaViewListInfo.Get(filtraContaExistente, "Ordem ASC", grupoGerencialId, podeVerTodasContas);
    }

		/// <summary>
		/// Paged form of the search above. Here both branches always add the ContaTipo condition.
		/// </summary>
		public static ContaConsultaViewListInfo GetByFiltroContaNome(Guid contaExistenteId, Guid unidadeOrganizacionalId, Guid grupoGerencialId, ContaTipoEnum contaTipo, string contaNomeFiltro, bool podeVerTodasContas, int rowStart, int rowEnd)
    {
			string filtraContaExistente = string.Empty;
			if (contaExistenteId != Guid.Empty)
				filtraContaExistente = string.Format(" OR (Id='{0}')", contaExistenteId.ToString());

			if (unidadeOrganizacionalId == Guid.Empty)
			{
				// The template keeps its {0} and {1} placeholders and is formatted once in the Get
				// call. The Id fragment is already filled in and has no braces, so the second
				// formatting leaves it unchanged.
				filtraContaExistente = "(Ativo=1 AND ContaTipo='{0}' AND ContaNome like '%{1}%')" + filtraContaExistente;
        return ContaConsultaViewListInfo.Get(FilterParser.Format(filtraContaExistente, ContaTipoListValue.GetCodigo(contaTipo), contaNomeFiltro), "Ordem ASC", rowStart, rowEnd, grupoGerencialId, podeVerTodasContas);
			}
			else
			{
				filtraContaExistente = "(Ativo=1 AND UnidadeOrganizacionalId='{0}' AND ContaTipo='{1}' AND ContaNome like '%{2}%')" + filtraContaExistente;
				return ContaConsultaViewListInfo.Get(FilterParser.Format(filtraContaExistente, unidadeOrganizacionalId, ContaTipoListValue.GetCodigo(contaTipo), contaNomeFiltro), "Ordem ASC", rowStart, rowEnd, grupoGerencialId, podeVerTodasContas);
			}

    }

		/// <summary>
		/// Like GetByFiltroContaNome but with no ContaTipo condition, so accounts of every type
		/// match the name.
		/// </summary>
		public static ContaConsultaViewListInfo GetByFiltroContaTipoTodos(Guid contaExistenteId, Guid unidadeOrganizacionalId, Guid grupoGerencialId, string contaNomeFiltro, bool podeVerTodasContas)
    {
			string filtraContaExistente = string.Empty;
			if (contaExistenteId != Guid.Empty)
				filtraContaExistente = string.Format(" OR (Id='{0}')", contaExistenteId.ToString());

			if (unidadeOrganizacionalId == Guid.Empty)
			{
				filtraContaExistente = "(Ativo=1 AND ContaNome like '%{0}%')" + filtraContaExistente;
				return ContaConsultaViewListInfo.Get(FilterParser.Format(filtraContaExistente, contaNomeFiltro), "Ordem ASC", grupoGerencialId, podeVerTodasContas);
			}
			else
			{
				filtraContaExistente = "(Ativo=1 AND UnidadeOrganizacionalId='{0}' AND ContaNome like '%{1}%')" + filtraContaExistente;
				return ContaConsultaViewListInfo.Get(FilterParser.Format(filtraContaExistente, unidadeOrganizacionalId, contaNomeFiltro), "Ordem ASC", grupoGerencialId, podeVerTodasContas);
			}
    }

		/// <summary>
		/// Paged form of the type-free name search, with the same rule for the existing account.
		/// </summary>
		public static ContaConsultaViewListInfo GetByFiltroContaTipoTodos(Guid contaExistenteId, Guid unidadeOrganizacionalId, Guid grupoGerencialId, string contaNomeFiltro, bool podeVerTodasContas, int rowStart, int rowEnd)
    {
			string filtraContaExistente = string.Empty;
			if (contaExistenteId != Guid.Empty)
				filtraContaExistente = string.Format(" OR (Id='{0}')", contaExistenteId.ToString());

			if (unidadeOrganizacionalId == Guid.Empty)
			{
				filtraContaExistente = "(Ativo=1 AND ContaNome like '%{0}%')" + filtraContaExistente;
        return ContaConsultaViewListInfo.Get(FilterParser.Format(filtraContaExistente, contaNomeFiltro), "Ordem ASC", rowStart, rowEnd, grupoGerencialId, podeVerTodasContas);
			}
			else
			{
				filtraContaExistente = "(Ativo=1 AND UnidadeOrganizacionalId='{0}' AND ContaNome like '%{1}%')" + filtraContaExistente;
				return ContaConsultaViewListInfo.Get(FilterParser.Format(filtraContaExistente, unidadeOrganizacionalId, contaNomeFiltro), "Ordem ASC", rowStart, rowEnd, grupoGerencialId, podeVerTodasContas);
			}
    }

    /// <summary>
    /// Active accounts with EmiteBoleto=1 of one type, optionally limited to a unit. The existing
    /// account is always added through the OR fragment.
    /// </summary>
    public static ContaConsultaViewListInfo GetByFiltroContasDeEmissaoBoleto(Guid contaExistenteId, Guid unidadeOrganizacionalId, Guid grupoGerencialId, ContaTipoEnum contaTipo, bool podeVerTodasContas)
		{
			string filtraContaExistente = string.Empty;
			if (contaExistenteId != Guid.Empty)
				filtraContaExistente = string.Format(" OR (Id='{0}')", contaExistenteId.ToString());

			if (unidadeOrganizacionalId == Guid.Empty)
			{
				filtraContaExistente = "(Ativo=1 AND EmiteBoleto=1 AND ContaTipo='{0}')" + filtraContaExistente;
				return ContaConsultaViewListInfo.Get(FilterParser.Format(filtraContaExistente, ContaTipoListValue.GetCodigo(contaTipo)), "Ordem ASC", grupoGerencialId, podeVerTodasContas);
			}
			else
			{
				filtraContaExistente = "(Ativo=1 AND EmiteBoleto=1 AND UnidadeOrganizacionalId='{0}' AND ContaTipo='{1}')" + filtraContaExistente;
				return ContaConsultaViewListInfo.Get(FilterParser.Format(filtraContaExistente, unidadeOrganizacionalId, ContaTipoListValue.GetCodigo(contaTipo)), "Ordem ASC", grupoGerencialId, podeVerTodasContas);
			}
		}

    /// <summary>
    /// Paged form of the boleto-issuing account query.
    /// </summary>
    public static ContaConsultaViewListInfo GetByFiltroContasDeEmissaoBoleto(Guid contaExistenteId, Guid unidadeOrganizacionalId, Guid grupoGerencialId, ContaTipoEnum contaTipo, bool podeVerTodasContas, int rowStart, int rowEnd)
		{
			string filtraContaExistente = string.Empty;
			if (contaExistenteId != Guid.Empty)
				filtraContaExistente = string.Format(" OR (Id='{0}')", contaExistenteId.ToString());

			if (unidadeOrganizacionalId == Guid.Empty)
			{
				filtraContaExistente = "(Ativo=1 AND EmiteBoleto=1 AND ContaTipo='{0}')" + filtraContaExistente;
				return ContaConsultaViewListInfo.Get(FilterParser.Format(filtraContaExistente, ContaTipoListValue.GetCodigo(contaTipo)), "Ordem ASC", rowStart, rowEnd, grupoGerencialId, podeVerTodasContas);
			}
			else
			{
				filtraContaExistente = "(Ativo=1 AND EmiteBoleto=1 AND UnidadeOrganizacionalId='{0}' AND ContaTipo='{1}')" + filtraContaExistente;
				return ContaConsultaViewListInfo.Get(FilterParser.Format(filtraContaExistente, unidadeOrganizacionalId, ContaTipoListValue.GetCodigo(contaTipo)), "Ordem ASC", rowStart, rowEnd, grupoGerencialId, podeVerTodasContas);
			}
		}

    /// <summary>
    /// Paged boleto query without an existing account to keep, so only active, boleto-issuing
    /// accounts are returned.
    /// </summary>
    public static ContaConsultaViewListInfo GetByFiltroContasDeEmissaoBoleto(Guid unidadeOrganizacionalId, Guid grupoGerencialId, ContaTipoEnum contaTipo, bool podeVerTodasContas, int rowStart, int rowEnd)
    {
      if (unidadeOrganizacionalId == Guid.Empty)
      {
        return ContaConsultaViewListInfo.Get(FilterParser.Format("(Ativo=1 AND EmiteBoleto=1 AND ContaTipo='{0}')", ContaTipoListValue.GetCodigo(contaTipo)), "Ordem ASC", rowStart, rowEnd, grupoGerencialId, podeVerTodasContas);
      }
      else
      {
        return ContaConsultaViewListInfo.Get(FilterParser.Format("(Ativo=1 AND EmiteBoleto=1 AND UnidadeOrganizacionalId='{0}' AND ContaTipo='{1}')", unidadeOrganizacionalId, ContaTipoListValue.GetCodigo(contaTipo)), "Ordem ASC", rowStart, rowEnd, grupoGerencialId, podeVerTodasContas);
      }
    }

		/// <summary>
		/// Recupera todas as contas de uma unidadeOrganizacional
		/// </summary>
		public static ContaConsultaViewListInfo GetByUnidadeOrganizacional(Guid unidadeOrganizacionalId, Guid grupoGerencialId)
		{
			// LIKE with no wildcard compares the whole unit Id. Passing true for
			// podeVerTodasContas returns inactive accounts too, with no per-row permission limit,
			// sorted by type and then name.
			return ContaConsultaViewListInfo.Get(FilterParser.Format("UnidadeOrganizacionalId LIKE '{0}'", unidadeOrganizacionalId), "ContaTipo, ContaNome", grupoGerencialId, true);
		}

		/// <summary>
		/// retorna as contas ativas de uma unidade organizacional e tipo de conta
		/// </summary>
		/// <param name="contaTipo">tipo da conta</param>
    public static ContaConsultaViewListInfo GetByUnidadeETipoConta(Guid unidadeOrganizacionalId, Guid grupoGerencialId, ContaTipoEnum contaTipo, bool verTodaAsContas)
    {
			// No sort order or paging, so rows come in the order the view returns them.
			return ContaConsultaViewListInfo.Get(FilterParser.Format("Ativo=1 AND UnidadeOrganizacionalId='{0}' AND ContaTipo='{1}'", unidadeOrganizacionalId, ContaTipoListValue.GetCodigo(contaTipo)), grupoGerencialId, verTodaAsContas);
    }
    /// <summary>
		/// retorna as contas ativas cujo nome contém o texto informado
		/// </summary>
		/// <param name="tipoConta">tipo da conta</param>
		/// <param name="contaNome">Nome a ser procurado na descrição da conta</param>
    public static ContaConsultaViewListInfo GetByUnidadeETipoContaENome(Guid unidadeOrganizacionalId, Guid grupoGerencialId, ContaTipoEnum tipoConta, bool verTodasAsContas, string contaNome)
		{
			return ContaConsultaViewListInfo.Get(FilterParser.Format("UnidadeOrganizacionalId LIKE '{0}' AND ContaTipo='{1}' AND Ativo=1 AND ContaNome LIKE '%{2}%'", unidadeOrganizacionalId, ContaTipoListValue.GetSigla(tipoConta), contaNome), grupoGerencialId, verTodasAsContas);
		}
		
		/// <summary>
		/// retorna as contas ativas cujo nome contém o texto informado
		/// </summary>
		/// <param name="tipoConta">tipo da conta</param>
		/// <param name="contaNome">Nome a ser procurado na descrição da conta</param>
    public static ContaConsultaViewListInfo GetByUnidadeETipoContaENome(Guid unidadeOrganizacionalId, Guid grupoGerencialId, ContaTipoEnum tipoConta, bool verTodasAsContas, string contaNome, int rowStart, int rowEnd)
    {
      // An empty sort order means a page that does not start at 1 is numbered with ORDER BY
      // (SELECT NULL).
      return ContaConsultaViewListInfo.Get(FilterParser.Format("UnidadeOrganizacionalId LIKE '{0}' AND ContaTipo='{1}' AND Ativo=1 AND ContaNome LIKE '%{2}%'", unidadeOrganizacionalId, ContaTipoListValue.GetSigla(tipoConta), contaNome), string.Empty, rowStart, rowEnd, grupoGerencialId, verTodasAsContas);
    }
		
		/// <summary>
		/// retorna as contas ativas com o nome informado
		/// </summary>
		/// <param name="tipoConta">tipo da conta</param>
		/// <param name="contaNome">Nome a ser procurado na descrição da conta</param>
		public static ContaConsultaViewListInfo GetByUnidadeETipoContaENomeExato(Guid unidadeOrganizacionalId, Guid grupoGerencialId, ContaTipoEnum tipoConta, bool verTodasAsContas, string contaNome)
		{
      // The name has no % around it, so it must match the whole ContaNome rather than a part of
      // it.
      return ContaConsultaViewListInfo.Get(FilterParser.Format("UnidadeOrganizacionalId LIKE '{0}' AND ContaTipo='{1}' AND Ativo=1 AND ContaNome LIKE '{2}'", unidadeOrganizacionalId, ContaTipoListValue.GetSigla(tipoConta), contaNome), grupoGerencialId, verTodasAsContas);
		}
		
		
		/// <summary>
		/// Retorna a contas padrão de uma unidadeOrganizacional 
		/// </summary>
		/// <param name="unidadeOrganizacionalId">unidade organizacional</param>
		/// <param name="contaTipo">tipo da conta</param>
		public static ContaConsultaViewChildInfo RetornarContaIdPadrao(Guid grupoGerencialId, Guid unidadeOrganizacionalId, ContaTipoEnum contaTipo)
		{
			ContaConsultaViewListInfo contas;
			// All active accounts of this type in the group are read, regardless of per-row
			// permission, and with no sort order.
			contas = ContaConsultaViewListInfo.Get(string.Format("ContaTipo='{0}' AND Ativo=1", ContaTipoListValue.GetSigla(contaTipo))
																				, grupoGerencialId
																				, true);

			foreach (ContaConsultaViewChildInfo conta in contas)
			{
				// Loads the unit of every account in turn, so the cost grows with the number of
				// accounts read.
				UnidadeOrganizacional unidadeOrganizacional = UnidadeOrganizacional.Get(conta.UnidadeOrganizacionalId);
				// A Guid.Empty unit accepts any unit. The first account whose unit also belongs to
				// grupoGerencialId is returned, and null means none matched.
				if (unidadeOrganizacionalId == unidadeOrganizacional.Id || unidadeOrganizacionalId == Guid.Empty)
				{
					if(unidadeOrganizacional.GrupoGerencialId == grupoGerencialId)
						return conta;
				}
			}
			return null;
		}
		
		#endregion
  }
}
