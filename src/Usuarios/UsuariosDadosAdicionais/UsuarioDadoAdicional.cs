/*
 * Loads, edits, saves and deletes one user's three default account ids (payment, receipt and
 * charge) as a CSLA editable object keyed by `UsuarioId`. It does this through stored procedures.
 * The static factories go through `DataPortal`, which calls the matching `DataPortal_` method. A
 * fetch reads one row, then resolves each id to a display name through `Conta.ObterNome`. Insert
 * and update send `Guid.Empty` ids as database NULL, so an empty id survives the round trip. The
 * connection string is remembered at fetch or insert and reused by update. The `Try*` wrappers
 * turn exceptions into an `OtimizaCoreSF.Mensagem` instead of throwing.
 */
using System;
using Csla;
using Csla.Data;
using OtimizaCsla;
using CoreLibrary;
using System.Data.SqlClient;
using System.Data;
using System.ComponentModel;

namespace FinanceiroLibrary.Usuarios.UsuariosDadosAdicionais
{
  [Serializable()]
  public class UsuarioDadoAdicional : BusinessBase<UsuarioDadoAdicional>
  {
    #region dados
    /// <summary>
    /// Set in `ExecuteFetch`, even when no row is found, and after a successful `ExecuteInsert`.
    /// `DataPortal_Update` opens its connection with this value, not with
    /// `CoreDatabase.PrincipalConnections`.
    /// </summary>
    private string _databaseConnection;
    #endregion

    #region Propriedades com métodos de pesquisa

    #region UsuarioId

    /// <summary>
    /// CSLA leaves `NotUndoable` fields out of undo snapshots, so `CancelEdit` does not restore the
    /// key.
    /// </summary>
    [NotUndoable()]
    private Guid _usuarioId = Guid.Empty;
    /// <summary>
    /// `DataObjectField(true, false)` marks the property as primary key and not identity for
    /// data-bound controls.
    /// </summary>
    [NotNotifyPropertyChange()]
    [DataObjectField(true, false)]
    public Guid UsuarioId
    {
      get
      {
        return _usuarioId;
      }
      set
      {
        if (!(_usuarioId.Equals(value)))
        {
          _usuarioId = value;
          // Only a real change calls `PropertyHasChanged`, which marks the object dirty. Assigning
          // the same Guid leaves `IsDirty` unchanged, so `DataPortal_Update` may skip the update
          // procedure.
          PropertyHasChanged("UsuarioId");
        }
      }
    }

    #endregion

    #region PagamentoPadraoNome
    /// <summary>
    /// Read-only display names are filled only by `FetchChildren`. Changing the matching id does
    /// not refresh the name until the object is fetched again.
    /// </summary>
    private string _pagamentoPadraoNome = string.Empty;
    [DisplayName("Pagamento padrão")]
    public string PagamentoPadraoNome
    {
      get
      {
        return _pagamentoPadraoNome;
      }
    }
    #endregion

    #region PagamentoIdPadrao

    private Guid _pagamentoIdPadrao = Guid.Empty;
    public Guid PagamentoIdPadrao
    {
      get
      {
        return _pagamentoIdPadrao;
      }
      set
      {
        if (!(_pagamentoIdPadrao.Equals(value)))
        {
          _pagamentoIdPadrao = value;
          PropertyHasChanged("PagamentoIdPadrao");
        }
      }
    }

    #endregion

    #region RecebimentoPadraoNome
    private string _recebimentoPadraoNome = string.Empty;
    [DisplayName("Recebimento padrão")]
    public string RecebimentoPadraoNome
    {
      get
      {
        return _recebimentoPadraoNome;
      }
    }
    #endregion

    #region RecebimentoIdPadrao

    private Guid _recebimentoIdPadrao = Guid.Empty;
    public Guid RecebimentoIdPadrao
    {
      get
      {
        return _recebimentoIdPadrao;
      }
      set
      {
        if (!(_recebimentoIdPadrao.Equals(value)))
        {
          _recebimentoIdPadrao = value;
          PropertyHasChanged("RecebimentoIdPadrao");
        }
      }
    }

    #endregion

    #region CobrancaPadraoNome
    private string _cobrancaPadraoNome = string.Empty;
    [DisplayName("Cobrança padrão")]
    public string CobrancaPadraoNome
    {
      get
      {
        return _cobrancaPadraoNome;
      }
    }
    #endregion

    #region CobrancaIdPadrao

    private Guid _cobrancaIdPadrao = Guid.Empty;
    public Guid CobrancaIdPadrao
    {
      get
      {
        return _cobrancaIdPadrao;
      }
      set
      {
        if (!(_cobrancaIdPadrao.Equals(value)))
        {
          _cobrancaIdPadrao = value;
          PropertyHasChanged("CobrancaIdPadrao");
        }
      }
    }

    #endregion
    #endregion

    #region Chave primária

    /// <summary>
    /// CSLA uses this value as the object's identity, so two instances with the same `UsuarioId`
    /// count as the same object.
    /// </summary>
    protected override object GetIdValue()
    {
      return _usuarioId;
    }

    #endregion

    #region Regras de Validação

    private void AddCustomRules()
    {
    }

    private void AddCommonRules()
    {
    }


    protected override void AddBusinessRules()
    {
      AddCommonRules();
      AddCustomRules();
    }
    #endregion

    #region Construtores
    protected UsuarioDadoAdicional() {/* require use of factory method */ }
    #endregion

    #region Factory Methods
    /// <summary>
    /// `DataPortal_Create` is `RunLocal` and opens no connection. The new object starts with every
    /// id equal to `Guid.Empty`.
    /// </summary>
    public static UsuarioDadoAdicional New()
    {
      return DataPortal.Create<UsuarioDadoAdicional>();
    }

    public static UsuarioDadoAdicional Get(Guid usuarioId)
    {
      // When no row exists for `usuarioId`, this still returns an object with default fields
      // rather than throwing. `TryGet` detects that case through `HasData`.
      return DataPortal.Fetch<UsuarioDadoAdicional>(new Criteria(usuarioId));
    }

    public static int Delete(Guid usuarioId)
    {
      DeleteCriteria _deleteCriteria = new DeleteCriteria(usuarioId);
      DataPortal.Delete(_deleteCriteria);
      // `ExecuteDelete` stores the procedure's affected-row count in this criteria object. A
      // return of 0 means no row matched.
      return _deleteCriteria.RowCount;
    }
    #endregion

    #region [[ Custom DataPortal Methods ]]

    [RunLocal()]
    protected override void DataPortal_Create()
    {
      ValidationRules.CheckRules();
    }

    private void DataPortal_Fetch(Criteria criteria)
    {
      // A failure to open the connection is wrapped in `DatabaseConnectionException` together with
      // the connection. Errors from the query itself are not wrapped here.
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
        ExecuteFetch(cn, criteria);
      }
    }

    private void ExecuteFetch(OtmSqlConnection cn, Criteria criteria)
    {
      using (var cmd = cn.CreateCommand())
      {
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.CommandText = "Financeiro_UsuariosDadosAdicionais_Get";
        cmd.Parameters.AddWithValue("@UsuarioId", criteria.UsuarioId);
        using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
        {
          _databaseConnection = cn.ConnectionString;
          // When `ReadData` returns false, the fields keep their defaults, rules are still
          // checked, and no name lookups run.
          if (!(ReadData(dr)))
          {
            ValidationRules.CheckRules();
            return;
          }
          FetchObject(dr);
          // Must follow `FetchObject`, because the name lookups use the ids it has just loaded.
          FetchChildren(dr);
        }
      }
    }

    private void FetchObject(SafeDataReader dr)
    {
      try
      {
        // `SafeDataReader` returns `Guid.Empty` for NULL columns. For example, a NULL
        // `PagamentoIdPadrao` loads as `Guid.Empty`, and `AddUpdateParameters` later sends it back
        // as NULL.
        _usuarioId = dr.GetGuid("UsuarioId");
        _pagamentoIdPadrao = dr.GetGuid("PagamentoIdPadrao");
        _recebimentoIdPadrao = dr.GetGuid("RecebimentoIdPadrao");
        _cobrancaIdPadrao = dr.GetGuid("CobrancaIdPadrao");
      }
      catch (Exception ex)
      {
        // Any read failure, such as a missing column, becomes a `DataReaderException` and the
        // fields assigned so far stay set.
        throw new DataReaderException(ex);
      }
      
      ValidationRules.CheckRules();
      
    }

    private void FetchChildren(SafeDataReader dr)
    {
      // Makes one lookup per id, three calls per fetch, and runs even when an id is `Guid.Empty`.
      _recebimentoPadraoNome = FinanceiroLibrary.Contas.Conta.ObterNome(_recebimentoIdPadrao);
      _pagamentoPadraoNome = FinanceiroLibrary.Contas.Conta.ObterNome(_pagamentoIdPadrao);
      _cobrancaPadraoNome = FinanceiroLibrary.Contas.Conta.ObterNome(_cobrancaIdPadrao);
    }

    protected override void DataPortal_Insert()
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
        ExecuteInsert(cn);
        // Runs after the insert on the same open connection. The object's state flags are left to
        // the `DataPortal`.
        UpdateChildren(cn);
      }
    }

    private void ExecuteInsert(OtmSqlConnection cn)
    {
      using (var cmd = cn.CreateCommand())
      {
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.CommandText = "Financeiro_UsuariosDadosAdicionais_Add";
        AddInsertParameters(cmd);
        try
        {
          cmd.ExecuteNonQuery();
          // Recorded only after the procedure succeeds, so a failed insert leaves the later update
          // without a stored connection string.
          _databaseConnection = cn.ConnectionString;
        }
        catch (SqlException ex)
        {
          // `CheckDataBaseRules` always throws, so a `SqlException` here never lets the insert
          // look successful.
          CheckDataBaseRules(ex);
        }
      }
    }

    private void AddInsertParameters(OtmSqlCommand cm)
    {
      cm.Parameters.AddWithValue("@UsuarioId", this._usuarioId);
      // `Guid.Empty` means "no default account" and is sent as a typed `UniqueIdentifier` NULL.
      // Each of the three ids follows the same rule.
      if (this._pagamentoIdPadrao != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@PagamentoIdPadrao", this._pagamentoIdPadrao);
      }
      else
      {
        cm.Parameters.Add("@PagamentoIdPadrao", System.Data.SqlDbType.UniqueIdentifier, -1).Value = System.DBNull.Value;
      }
      if (this._recebimentoIdPadrao != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@RecebimentoIdPadrao", this._recebimentoIdPadrao);
      }
      else
      {
        cm.Parameters.Add("@RecebimentoIdPadrao", System.Data.SqlDbType.UniqueIdentifier, -1).Value = System.DBNull.Value;
      }
      if (this._cobrancaIdPadrao != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@CobrancaIdPadrao", this._cobrancaIdPadrao);
      }
      else
      {
        cm.Parameters.Add("@CobrancaIdPadrao", System.Data.SqlDbType.UniqueIdentifier, -1).Value = System.DBNull.Value;
      }
    }

    protected override void DataPortal_Update()
    {
      // Uses the string saved at fetch or insert time, so the update targets the database the
      // object came from.
      using (var cn = new OtmSqlConnection(_databaseConnection))
      {
        try
        {
          cn.Open();
        }
        catch (Exception ex)
        {
          throw new DatabaseConnectionException(cn.SqlConnection, ex);
        }
        // A clean object skips the update procedure, but `UpdateChildren` is still called.
        if (IsDirty)
        {
          ExecuteUpdate(cn);
        }
        UpdateChildren(cn);
      }
    }

    private void ExecuteUpdate(OtmSqlConnection cn)
    {
      using (var cmd = cn.CreateCommand())
      {
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.CommandText = "Financeiro_UsuariosDadosAdicionais_Update";
        AddUpdateParameters(cmd);
        try
        {
          cmd.ExecuteNonQuery();
        }
        catch (SqlException ex)
        {
          CheckDataBaseRules(ex);
        }
      }
    }

    private void AddUpdateParameters(OtmSqlCommand cm)
    {
      // Builds the same parameter set and NULL mapping as `AddInsertParameters`. The two methods
      // must stay in step with the procedures' parameter lists.
      cm.Parameters.AddWithValue("@UsuarioId", this._usuarioId);
      if (this._pagamentoIdPadrao != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@PagamentoIdPadrao", this._pagamentoIdPadrao);
      }
      else
      {
        cm.Parameters.Add("@PagamentoIdPadrao", System.Data.SqlDbType.UniqueIdentifier, -1).Value = System.DBNull.Value;
      }
      if (this._recebimentoIdPadrao != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@RecebimentoIdPadrao", this._recebimentoIdPadrao);
      }
      else
      {
        cm.Parameters.Add("@RecebimentoIdPadrao", System.Data.SqlDbType.UniqueIdentifier, -1).Value = System.DBNull.Value;
      }
      if (this._cobrancaIdPadrao != Guid.Empty)
      {
        cm.Parameters.AddWithValue("@CobrancaIdPadrao", this._cobrancaIdPadrao);
      }
      else
      {
        cm.Parameters.Add("@CobrancaIdPadrao", System.Data.SqlDbType.UniqueIdentifier, -1).Value = System.DBNull.Value;
      }
    }

    private void UpdateChildren(OtmSqlConnection cn)
    {
    }

    protected override void DataPortal_DeleteSelf()
    {
      // Reuses the criteria-based delete with the object's own key, so `RowCount` is set only on
      // this temporary criteria.
      DataPortal_Delete(new DeleteCriteria(_usuarioId));
    }


    private void DataPortal_Delete(DeleteCriteria criteria)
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
        ExecuteDelete(cn, criteria);
      }
    }

    private void ExecuteDelete(OtmSqlConnection cn, DeleteCriteria criteria)
    {
      using (var cmd = cn.CreateCommand())
      {
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.CommandText = "Financeiro_UsuariosDadosAdicionais_Delete";
        cmd.Parameters.AddWithValue("@UsuarioId", criteria.UsuarioId);

        try
        {
          // `ExecuteNonQuery` returns the rows the procedure reports as affected, which is the
          // value `Delete` returns.
          criteria.RowCount = cmd.ExecuteNonQuery();
        }
        catch (SqlException ex)
        {
          CheckDataBaseRules(ex);
        }
      }
    }
    #endregion

    #region [[ Private and internal methods ]]

    /// <summary>
    /// Reads a row the caller has already positioned. `MarkOld` makes a later save run an update
    /// instead of an insert. The names are left empty because `FetchChildren` is not called.
    /// </summary>
    internal static UsuarioDadoAdicional GetChild(SafeDataReader dr)
    {
      UsuarioDadoAdicional child = new UsuarioDadoAdicional();
      child.FetchObject(dr);
      child.MarkOld();
      return child;
    }

    /// <summary>
    /// Returns without deleting when the object is clean or new. After deleting, `MarkNew` makes a
    /// later save insert the row again.
    /// </summary>
    internal void DeleteChild(OtmSqlConnection cn)
    {
      if (!(IsDirty)) return;

      if (IsNew) return;

      ExecuteDelete(cn, new DeleteCriteria(_usuarioId));
      MarkNew();
    }

    #endregion

    #region [[ Object overrides ]]

    public override UsuarioDadoAdicional Save()
    {
      // CSLA `Save` returns the saved instance, which may differ from `this`. Callers must keep
      // the returned reference, as `TrySave` does through `ref`.
      return base.Save();
    }

    #endregion

    #region [[ Exceptions Methods ]]

    /// <summary>
    /// Serializable so the criteria can travel across the `DataPortal` to `DataPortal_Fetch`.
    /// </summary>
    [Serializable()]
    protected class Criteria
    {
      public Guid UsuarioId;
      public Criteria(Guid usuarioId)
      {
        UsuarioId = usuarioId;
      }
    }


    [Serializable()]
    protected class DeleteCriteria
    {
      public Guid UsuarioId;
      /// <summary>
      /// Output value that `ExecuteDelete` writes back into the criteria.
      /// </summary>
      public int RowCount;

      public DeleteCriteria(Guid usuarioId)
      {
        UsuarioId = usuarioId;
      }
    }

    #endregion

    #region [[ Business rules CheckDataBaseRules ]]

    private void CheckDataBaseRules(SqlException ex)
    {
      // SQL error number 50000 becomes a `DatabaseValidationException` carrying the server
      // message. Any other SQL error is rethrown.
      if (ex.Number == 50000)
      {
        throw new DatabaseValidationException(ex.Message);
      }
      else
      {
        throw ex;
      }
    }
    #endregion

    #region TryGet

        /// <summary>
        /// On an exception, `businessObject` stays null and the handler fills the message. When
        /// `verificarHasData` is true and the fetch found no row, it returns a not-found message
        /// naming the type, but `businessObject` is still set.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(Guid usuarioId, out UsuarioDadoAdicional businessObject, bool verificarHasData)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(usuarioId);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }

            if (verificarHasData)
            {
                if (!businessObject.HasData)
                {
                    mensagem = new OtimizaCoreSF.Mensagem(String.Format(OtimizaCoreSF.MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                    return mensagem;
                }
            }

            return mensagem;
        }

        /// <summary>
        /// Uses the stricter form, so a missing row is reported as an error message.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(Guid usuarioId, out UsuarioDadoAdicional businessObject)
        {
            return TryGet(usuarioId, out businessObject, true);
        }

        public static OtimizaCoreSF.Mensagem TryNew(out UsuarioDadoAdicional businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                businessObject = New();
            }
            catch (Exception ex)
            {
                // On failure, the message is filled and `businessObject` stays null.
                OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        public static OtimizaCoreSF.Mensagem TryDelete(Guid usuarioId)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

            try
            {
                // The returned row count is discarded, so deleting a nonexistent user still
                // returns an empty message.
                Delete(usuarioId);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// A null object yields the null-argument message with the stack trace. An invalid object
        /// yields its broken rules without saving. `ApplyEdit` commits pending edit levels before
        /// `Save`. If saving throws, the caller keeps the original instance.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TrySave(ref UsuarioDadoAdicional businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();

            try
            {
                if (businessObject == null)
                {
                    throw new ArgumentNullException("businessObject");
                }
            }
            catch (Exception ex)
            {
                mensagem = new OtimizaCoreSF.Mensagem(String.Format(OtimizaCoreSF.MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {
                if (!businessObject.IsValid)
                {
                    mensagem = new OtimizaCoreSF.Mensagem(String.Format(OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
            }

            return mensagem;
        }
        #endregion
    }
}
