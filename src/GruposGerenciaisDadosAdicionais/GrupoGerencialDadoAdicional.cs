using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using System.ComponentModel.DataAnnotations;
using OtimizaCoreSF;
using PrincipalLibrary.Historicos;

namespace FinanceiroLibrary.GruposGerenciaisDadosAdicionais
{
	/// <summary>
	/// Nome da classe: GrupoGerencialDadoAdicional.<br/>
	/// Descrição da classe: Grupos gerenciais dados adicionais.<br/>
	/// </summary>
	[Serializable]
	public class GrupoGerencialDadoAdicional : HistoricoBusinessBase<GrupoGerencialDadoAdicional>
	{
		#region Propriedades

		private string _databaseConnection;
		private bool _financeiroConfigurado;

		/// <summary>
		/// Nome da propriedade: GrupoGerencialId.<br/>
		/// Descrição da propriedade: Guid.Chave do grupo gerencial.
		/// </summary>
		[DataObjectField(true, false)]
		[OtimizaCsla.NotNotifyPropertyChange]
		public Guid GrupoGerencialId
		{
			// Assigning the same value is ignored, so the object is only marked dirty by a real
			// change.
			get { return _grupoGerencialId; }
			set
			{
				if (!(_grupoGerencialId.Equals(value)))
				{
					_grupoGerencialId = value;
					PropertyHasChanged("GrupoGerencialId");
				}
			}
		}

		/// <summary>
		/// Nome da propriedade: FinanceiroConfigurado.<br/>
		/// Descrição da propriedade: Se esse grupo gerencial está configurado para o financeiro.
		/// </summary>
		[DisplayName("Financeiro Configurado")]
		public bool FinanceiroConfigurado
		{
			get { return _financeiroConfigurado; }
			set
			{
				if (!(_financeiroConfigurado.Equals(value)))
				{
					_financeiroConfigurado = value;
					PropertyHasChanged("FinanceiroConfigurado");
				}
			}
		}

		#endregion

		#region Métodos override

		/// <summary>
		/// Nome do método: GetIdValue<br/>
		/// Descrição do método: Valor da chave única.<br/>
		/// Método padrão para controle do BUS no CSLA Framework.
		/// </summary>
		/// <returns>Chave única desse objeto.</returns>
		protected override object GetIdValue()
		{
			return _grupoGerencialId;
		}

		/// <summary>
		/// Nome do método: AddCustomRules<br/>
		/// Descrição do método: Método que adiciona as regras específicas para este objeto.<br/>
		/// Adiciona regras em locais específicos.<br/>
		/// MÉTODO DESABILITADO.
		/// </summary>
		private void AddCustomRules()
		{
		}

		/// <summary>
		/// Nome do método: AddCommonRules<br/>
		/// Descrição do método: Método que adiciona as regras comuns para este objeto.<br/>
		/// Adiciona regras em locais específicos.
		/// </summary>
		private void AddCommonRules()
		{
		}

		/// <summary>
		/// Nome do método: AddBusinessRules<br/>
		/// Descrição do método: Método que adiciona as regras de ajuste do BusinessBase.
		/// </summary>
		protected override void AddBusinessRules()
		{
			// Add common rules.
			AddCommonRules();

			// Add custom rules.
			AddCustomRules();
		}

		#endregion

		#region Métodos auxiliares

		/// <summary>
		/// Nome do método: CanGetObject<br/>
		/// Descrição do método: Verifica se o usuário logado tem acesso a propriedade.<br/>
		/// Características: Acesso.
		/// </summary>
		/// <returns>Retorna boolean.</returns>
		public static bool CanGetObject()
		{
			// Each operation checks its own role on the current CSLA user; the four role names
			// differ only in their suffix.
			return Csla.ApplicationContext.User.IsInRole("GrupoGerencialDadosAdicionaisGet");
		}

		/// <summary>
		/// Nome do método: CanAddObject<br/>
		/// Descrição do método: Verifica se o usuário logado tem acesso a propriedade.<br/>
		/// Características: Adição.
		/// </summary>
		/// <returns>Retorna boolean.</returns>
		public static bool CanAddObject()
		{
			return Csla.ApplicationContext.User.IsInRole("GrupoGerencialDadosAdicionaisAdd");
		}

		/// <summary>
		/// Nome do método: CanUpdateObject<br/>
		/// Descrição do método: Verifica se o usuário logado tem acesso a propriedade.<br/>
		/// Características: Atualização.
		/// </summary>
		/// <returns>Retorna boolean.</returns>
		public static bool CanUpdateObject()
		{
			return Csla.ApplicationContext.User.IsInRole("GrupoGerencialDadosAdicionaisUpdate");
		}

		/// <summary>
		/// Nome do método: CanDeleteObject<br/>
		/// Descrição do método: Verifica se o usuário logado tem acesso a propriedade.<br/>
		/// Características: Exclusão.
		/// </summary>
		/// <returns>Retorna boolean.</returns>
		public static bool CanDeleteObject()
		{
			return Csla.ApplicationContext.User.IsInRole("GrupoGerencialDadosAdicionaisDelete");
		}

		#endregion

		#region Construtor

		/// <summary>
		/// Stays Guid.Empty until it is set or fetched, or when the fetch finds no row.
		/// </summary>
		private Guid _grupoGerencialId = Guid.Empty;
		/// <summary>
		/// Construtor.<br/>
		/// Construtor protegido para ser utilizado pelo DataPortal.
		/// </summary>
		protected GrupoGerencialDadoAdicional()
		{
			// require use of factory methods
		}

		#endregion

		#region Factory Methods

		/// <summary>
		/// Nome do método: New<br/>
		/// Descrição do método: Método New que é chamado pelo DataPortal para criar o objeto.<br/>
		/// Através do DataPortal:<br/>
		/// Método Create.
		/// </summary>
		/// <returns>Retorna o objeto <see cref="GrupoGerencialDadoAdicional"/> criado.</returns>
		public static GrupoGerencialDadoAdicional New()
		{
			// Goes through DataPortal_Create, so a new object already has its rules checked when
			// it is returned.
			return DataPortal.Create<GrupoGerencialDadoAdicional>();
		}

		/// <summary>
		/// Nome do método: Get<br/>
		/// Descrição do método: Método Get que é chamado pelo DataPortal para pesquisar o objeto.<br/>
		/// Através do DataPortal:<br/>
		/// Método Fetch.
		/// </summary>
		/// <returns>Retorna o objeto <see cref="GrupoGerencialDadoAdicional"/> pesquisado.</returns>
		public static GrupoGerencialDadoAdicional Get(Guid grupoGerencialId)
		{
			return DataPortal.Fetch<GrupoGerencialDadoAdicional>(new Criteria(grupoGerencialId));
		}

			/// <summary>
			/// Nome do método: Delete<br/>
			/// Descrição do método: Método que realiza a exclusão e retorna a quantidade de linhas afetadas pela operação.<br/>
			/// Através do DataPortal:<br/>
			/// Método Delete.
			/// </summary>
			public static int Delete(Guid grupoGerencialId)
			{
				var criteria = new DeleteCriteria(grupoGerencialId);
				// ExecuteDelete writes the number of affected rows into criteria.RowCount.
				DataPortal.Delete(criteria);
				return criteria.RowCount;
			}

		#region DataPortal methods

		/// <summary>
		/// Nome do método: DataPortal_Create.<br/>
		/// Descrição do método: Método que é chamado pelo DataPortal durante a sua criação.<br/>
		/// Executa todas as regras no momento da criação do objeto.
		/// </summary>
		[RunLocal]
		protected override void DataPortal_Create()
		{
			// Runs the rules at creation so a new, empty object reports its broken rules before
			// any input.
			ValidationRules.CheckRules();
		}

		/// <summary>
		/// Nome do método: DataPortal_Fetch<br/>
		/// Descrição do método: Método que é chamado pelo DataPortal durante a pesquisa de um objeto.<br/>
		/// Cria a conexão com o banco de dados e executa um método para pesquisar o objeto, passando o critério a ser utilizado.
		/// </summary>
		/// <param name="criteria">Critério de pesquisa do objeto.</param>
		private void DataPortal_Fetch(Criteria criteria)
		{
			using(var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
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

		/// <summary>
		/// Nome do método: ExecuteFetch<br/>
		/// Descrição do método: Executa método de pesquisa.<br/>
		/// Realiza processamento para pesquisa e alimentação de todas as propriedades do objeto.
		/// </summary>
		/// <param name="cn">Conexão enviada pelo método anterior.</param>
		/// <param name="criteria">Critério de pesquisa enviado anteriormente.</param>
		private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, Criteria criteria)
		{
			using(var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_GruposGerenciaisDadosAdicionais_Get";
				cm.Parameters.AddWithValue("@GrupoGerencialId", criteria.GrupoGerencialId);
				using(var dr = new SafeDataReader(cm.ExecuteReader()))
				{
					// DataPortal_Update opens its connection with this string, so every path that
					// loads an existing row must set it.
					_databaseConnection = cn.ConnectionString;
					// When no row is read, the object keeps its default field values and the rules
					// still run, leaving it in the same state as a new one.
					if (!ReadData(dr))
					{
						ValidationRules.CheckRules();
						return;
					}
					// FetchObject must run before FetchChildren because children are read from the
					// same reader after the parent columns.
					FetchObject(dr);
					FetchChildren(dr);
				}
			}
		}

		/// <summary>
		/// Nome do método: FetchObject<br/>
		/// Descrição do método: Método que executa a alimentação das propriedades do objeto para pesquisa.<br/>
		/// </summary>
		/// <param name="dr">Dataset enviado anteriormente.</param>
		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				// Fields are written directly rather than through the setters, so loading raises
				// no PropertyHasChanged and does not mark the object dirty.
				_grupoGerencialId = dr.GetGuid("GrupoGerencialId");
				_financeiroConfigurado = dr.GetBoolean("FinanceiroConfigurado");
			}
			catch (Exception ex)
			{
				// Any read failure, such as a missing column or a wrong type, surfaces as
				// DataReaderException.
				throw new DataReaderException(ex);
			}
			// Rules are checked again after loading so IsValid reflects the stored values.
			ValidationRules.CheckRules();
		}

		/// <summary>
		/// Nome do método: FetchChildren<br/>
		/// Descrição do método: Método que executa a alimentação das propriedades de objetos filhos para pesquisa.<br/>
		/// </summary>
		/// <param name="dr">Dataset enviado anteriormente.</param>
		private void FetchChildren(SafeDataReader dr)
		{
			// FetchChildren.
		}

		/// <summary>
		/// Nome do método: DataPortal_Insert<br/>
		/// Descrição do método: Método que executa a adição do objeto na base.<br/>
		/// Cria a conexão com o banco de dados e executa um método para suportar a adição do objeto e das propriedades de objetos filhos.<br/>
		/// Atenção neste local não existe validação pois este código somente é executado após aprovação das regras de negócio.
		/// </summary>
		protected override void DataPortal_Insert()
		{
			using(var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}
				// The parent row is inserted before its children, on the same open connection.
				ExecuteInsert(cn);
				UpdateChildren(cn);
			}
		}

		/// <summary>
		/// Nome do método: ExecuteInsert<br/>
		/// Descrição do método: Método que realiza a inserção do objeto na base.<br/>
		/// Atenção neste local não existe validação pois este código somente é executado após aprovação das regras de negócio.
		/// </summary>
		/// <param name="cn">Conexão enviada anteriormente.</param>
		private void ExecuteInsert(CoreLibrary.OtmSqlConnection cn)
		{
			using(var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_GruposGerenciaisDadosAdicionais_Add";
				AddInsertParameters(cm);
				try
				{
					cm.ExecuteNonQuery();
					// Stored only after the insert succeeds, so a later update goes to the same
					// database that received the row.
					_databaseConnection = cn.ConnectionString;
				}
				catch (SqlException ex)
				{
					// A SqlException numbered 50000 becomes DatabaseValidationException; any other
					// SqlException is thrown again.
					CheckDataBaseRules(ex);
					return;
				}
			}
		}

		/// <summary>
		/// Nome do método: AddInsertParameters<br/>
		/// Descrição do método: Adiciona os parâmetros que serão utilizados na adição do objeto no banco de dados.<br/>
		/// Valores utilizados neste método são todos categorizados como &#64;Parametro.
		/// </summary>
		/// <param name="cm">OtmSqlCommand.Informativo com todos os parâmetros e objeto a ser usado na utilização da conexão com o banco.</param>
		private void AddInsertParameters(CoreLibrary.OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
			cm.Parameters.AddWithValue("@FinanceiroConfigurado", _financeiroConfigurado);
		}

		/// <summary>
		/// Nome do método: DataPortal_Update<br/>
		/// Descrição do método: Método que realiza a atualização do objeto na base.<br/>
		/// Utiliza a informação de objeto não marcado como sujo, caso o objeto não esteja marcado como sujo, a atualização do mesmo não será realizada.<br/>
		/// Utiliza a conexão com a qual o objeto foi pesquisado ou inserido.
		/// </summary>
		protected override void DataPortal_Update()
		{
			// Uses the connection captured at fetch or insert, not PrincipalConnections, so the
			// update hits the database the object came from.
			using(var cn = new CoreLibrary.OtmSqlConnection(_databaseConnection))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}
				// A clean parent skips its procedure call, but UpdateChildren still runs so
				// changed children are saved.
				if (IsDirty)
				{
					ExecuteUpdate(cn);
				}
				UpdateChildren(cn);
			}
		}

		/// <summary>
		/// Nome do método: ExecuteUpdate<br/>
		/// Descrição do método: Método que executa todas as regras para atualização do objeto.<br/>
		/// Deve ser utilizado para validar regras de negócios que fazem parte do objeto pai.
		/// </summary>
		/// <param name="cn">Conexão enviada anteriormente.</param>
		private void ExecuteUpdate(CoreLibrary.OtmSqlConnection cn)
		{
			using(var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_GruposGerenciaisDadosAdicionais_Update";
				AddUpdateParameters(cm);
				try
				{
					cm.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					CheckDataBaseRules(ex);
				}
			}
		}

		/// <summary>
		/// Nome do método: AddUpdateParameters<br/>
		/// Descrição do método: Adiciona os parâmetros que serão utilizados na atualização do objeto no banco de dados.<br/>
		/// Valores utilizados neste método são todos categorizados como &#64;Parametro.
		/// </summary>
		/// <param name="cm">OtmSqlCommand.Informativo com todos os parâmetros e objeto a ser usado na utilização da conexão com o banco.</param>
		private void AddUpdateParameters(CoreLibrary.OtmSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
			cm.Parameters.AddWithValue("@FinanceiroConfigurado", _financeiroConfigurado);
		}

		/// <summary>
		/// Nome do método: UpdateChildren<br/>
		/// Descrição do método: Processa todos os registros no objetos filhos <i>SE EXISTIR</i> que requerem atualização.
		/// </summary>
		/// <param name="cn">Conexão com o banco de dados.</param>
		private void UpdateChildren(CoreLibrary.OtmSqlConnection cn)
		{
			// UpdateChildren.
		}

		/// <summary>
		/// Nome do método: DataPortal_DeleteSelf<br/>
		/// Descrição do método: CSLA Framework, método para deleção do objeto através do DataPortal.<br/>
		/// Método padrão do CSLA Framework para exclusão do objeto através do DataPortal.
		/// </summary>
		protected override void DataPortal_DeleteSelf()
		{
			// Deleting through the instance and deleting by key share one path and one procedure.
			DataPortal_Delete(new DeleteCriteria(_grupoGerencialId));
		}

		/// <summary>
		/// CSLA Framework.
		/// </summary>
		/// <param name="criteria"></param>
		private void DataPortal_Delete(DeleteCriteria criteria)
		{
			using(var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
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

		/// <summary>
		/// CSLA Framework.
		/// </summary>
		/// <param name="cn"></param>
		/// <param name="criteria"></param>
		private void ExecuteDelete(CoreLibrary.OtmSqlConnection cn, DeleteCriteria criteria)
		{
			using(var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Financeiro_GruposGerenciaisDadosAdicionais_Delete";
				cm.Parameters.AddWithValue("@GrupoGerencialId", criteria.GrupoGerencialId);
				try
				{
					// 0 when no row matched the key; the call does not fail in that case.
					criteria.RowCount = cm.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					CheckDataBaseRules(ex);
				}
			}
		}

		#endregion

		#region Criteria

		/// <summary>
		/// Nome da classe: Criteria.<br/>
		/// Descrição da classe: Objeto para enviar o parâmetro para pesquisa.<br/>
		/// Criteria será utilizado como parâmetro nos métodos do DataPortal que foram anteriormente citados.
		/// </summary>
		[Serializable]
		protected class Criteria
		{
			public Guid GrupoGerencialId;
			public Criteria(Guid grupoGerencialId)
			{
				this.GrupoGerencialId = grupoGerencialId;
			}
		}

		#endregion

		#region DeleteCriteria

		/// <summary>
		/// Nome da classe: DeleteCriteria.<br/>
		/// Descrição da classe: Objeto para enviar o parâmetro para exclusão.<br/>
		/// DeleteCriteria será utilizado como parâmetro nos métodos do DataPortal que foram anteriormente citados.
		/// </summary>
		[Serializable]
		protected class DeleteCriteria
		{
			public Guid GrupoGerencialId;
			public int RowCount;
			public DeleteCriteria(Guid grupoGerencialId)
			{
				this.GrupoGerencialId = grupoGerencialId;
			}
		}

		#endregion

		#endregion

		#region GetChild

		/// <summary>
		/// Nome do método: GetChild<br/>
		/// Descrição do método: Método para trazer objetos filhos neste objeto pai.<br/>
		/// Este método é chamado pelo pai quando este objeto é filho.
		/// </summary>
		/// <param name="dr">Dataset enviado para processar a alimentação das propriedades deste objeto.</param>
		/// <returns>Objeto de <see cref="GrupoGerencialDadoAdicional"/> pesquisado.</returns>
		internal static GrupoGerencialDadoAdicional GetChild(SafeDataReader dr)
		{
			var item = new GrupoGerencialDadoAdicional();
			item.FetchObject(dr);
			// MarkOld makes a child loaded from the parent's reader save as an update rather than
			// an insert.
			item.MarkOld();
			return item;
		}

		#endregion

		#region Delete

		/// <summary>
		/// Nome do método: DeleteChild<br/>
		/// Descrição do método: Método que executa a exclusão de um objeto quando saber qual é o objeto pai, <b>Sobrecarga</b>.<br/>
		/// </summary>
		/// <param name="cn">OtmSqlConnection.Informativo da conexão do objeto pai com o banco.</param>
		internal void DeleteChild(CoreLibrary.OtmSqlConnection cn)
		{
			// Se o objeto não estiver marcado como sujo retorna.
			if(!IsDirty) return;
			// A new object has no row in the database, so there is nothing to delete.
			if(IsNew) return;
			// After the delete the object is marked new, so a later save inserts it again instead
			// of updating a missing row.
			ExecuteDelete(cn, new DeleteCriteria(_grupoGerencialId));
			// Marca o objeto como novo após a exclusão.
			MarkNew();
		}

		#endregion

		#region Save

		/// <summary>
		/// Nome do método: Save<br/>
		/// Descrição do método: Método que executa a validação das regras do objeto antes de o enviar para o banco, <i>Sobrecarga</i>.
		/// Pode ser usado para processar regras antes de deixar o objeto ser enviado ao banco.
		/// </summary>
		/// <returns>Objeto atualizado.</returns>
		public override GrupoGerencialDadoAdicional Save()
		{
			return base.Save();
		}

		#endregion

		#region Auxiliares

		/// <summary>
		/// Nome do método: CheckDataBaseRules<br/>
		/// Descrição do método: Método que trata regras especiais que não estão previstas na procedure.<br/>
		/// Erros de validação da procedure (número 50000) são convertidos em exceção de validação, os demais são relançados.
		/// </summary>
		/// <param name="ex">Exceção que é trabalhada na procedure.</param>
		private void CheckDataBaseRules(SqlException ex)
		{
			// SQL Server gives number 50000 to errors raised with an ad hoc message, which is how
			// the procedures report validation failures.
			if (ex.Number == 50000)
				throw new DatabaseValidationException(ex.Message);
			throw ex;
		}

		#endregion

		#region Try

		/// <summary>
		/// Nome do método: TryGet<br/>
		/// Descrição do método: Método que retorna um objetos de negócio.<br/>
		/// Pode ser usado como uma forma de enviar o objeto de negócio para a tela.
		/// Neste método a alimentação está sendo realizada pelo segundo parâmetro que foi enviado.
		/// </summary>
		/// <param name="grupoGerencialId">Guid.Chave do grupo gerencial.</param>
		/// <param name="businessObject">Informativo do objeto de negócio.</param>
		/// <returns>Mensagens dos objetos dinâmicas de sucesso, informação, alerta e erros.</returns>
		public static OtimizaCoreSF.Mensagem TryGet(Guid grupoGerencialId, out GrupoGerencialDadoAdicional businessObject, bool verificarHasData)
		{
			var m = new OtimizaCoreSF.Mensagem();
			// The out parameter stays null whenever Get throws; the error is then only in the
			// returned message.
			businessObject = null;
			try
			{
				businessObject = GrupoGerencialDadoAdicional.Get(grupoGerencialId);
			}
			catch (global::System.Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
				return m;
			}
			
			// With verificarHasData false, an object is returned even when no row was found,
			// holding default values.
			if (verificarHasData)
			{
				if (!businessObject.HasData)
				{
					// A mensagem é diferenciada pois a pesquisa não foi realizada com sucesso, portanto não há dados.
					m = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
					return m;
				}
			}
			return m;
		}
			public static OtimizaCoreSF.Mensagem TryGet(Guid grupoGerencialId, out GrupoGerencialDadoAdicional businessObject)
			{
				// The two-argument overload always treats a missing row as an error message.
				return TryGet(grupoGerencialId,out businessObject, true);
			}

		/// <summary>
		/// Nome do método: TryNew<br/>
		/// Descrição do método: Cria um novo objeto de negócio com as propriedade vazias.<br/>
		/// Alimenta as propriedades de tela caso exista, caso contrário permanecerá vazio quando retornar ao programa.
		/// </summary>
		/// <param name="businessObject">Objeto de negócio criado vazio.</param>
		/// <returns>Mensagens dos objetos dinâmicas de sucesso, informação, alerta e erros.</returns>
		public static OtimizaCoreSF.Mensagem TryNew(out GrupoGerencialDadoAdicional businessObject)
		{
			var m = new OtimizaCoreSF.Mensagem();
			// Remains null when New fails, so callers must check the message before using the
			// object.
			businessObject = null;
			try
			{
				// Objeto de tela.
				businessObject = GrupoGerencialDadoAdicional.New();
			}
			catch (global::System.Exception ex)
			{
				// Método para capturar os possíveis erros do TryNew.
				ExceptionHandlerBlock.CatchNewBlock(ex, ref m);
			}
			return m;
		}

		/// <summary>
		/// Nome do método: TryDelete.<br/>
		/// Descrição do método: Recebe os parâmetros do tela do usuário e envia para a fábrica de objetos do objeto de negócio excluir.
		/// </summary>
		/// <param name="grupoGerencialId">Guid.Chave do grupo gerencial.</param>
		/// <returns>Mensagens dos objetos dinâmicas de sucesso, informação, alerta e erros.</returns>
		public static OtimizaCoreSF.Mensagem TryDelete(Guid grupoGerencialId)
		{
			var m = new OtimizaCoreSF.Mensagem();
			try
			{
				GrupoGerencialDadoAdicional.Delete(grupoGerencialId);
			}
			catch (global::System.Exception ex)
			{
				ExceptionHandlerBlock.CatchDeleteBlock(ex, ref m);
			}
			return m;
		}
		
		/// <summary>
		/// Nome do método: TrySave<br/>
		/// Descrição do método: Faz a atualização que foi alimentado por parâmetro a chamar a fábrica de objetos para atualizar.<br/>
		/// Antes de atualizar uma. A validação é feita primeiro para verificar a integridade do objeto com o que foi alimentado.
		/// Na sequência. Efetua operação de aplicar a edição e realiza a atualização efetivamente no banco de dados.
		/// </summary>
		/// <param name="businessObject">Objeto de negócio que será atualizado.</param>
		/// <returns>Mensagens dos objetos dinâmicas de sucesso, informação, alerta e erros.</returns>
		public static OtimizaCoreSF.Mensagem TrySave(ref GrupoGerencialDadoAdicional businessObject)
		{
			OtimizaCoreSF.Mensagem m = new OtimizaCoreSF.Mensagem();
			try
			{
				// Se objeto de negócio estiver igual a nulo.
				if (businessObject == null)
				{
					throw new global::System.ArgumentNullException("businessObject");
				}
			}
			catch (Exception ex)
			{
				// A null argument is reported as a message instead of an exception.
				m = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
				return m;
			}


			// Realiza a validação de objeto antes de enviar ao banco de dados.
			try
			{
				// Se o objeto estiver marcado como válido atualiza.
				if (businessObject.IsValid)
				{
					// Puxa o objeto.
					businessObject.ApplyEdit();

					// Executa o save no objeto.
					businessObject = businessObject.Save();
				}
				else
				{
					// An invalid object is never sent to the database; ApplyEdit and Save run only
					// when IsValid is true.
					m = new OtimizaCoreSF.Mensagem(string.Format(OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection));
					return m;
				}
			}
			catch (global::System.Exception ex)
			{
				// If Save throws, the assignment does not happen and the caller keeps the instance
				// it passed in.
				ExceptionHandlerBlock.CatchSaveBlock(ex, ref m);
			}
			return m;
		}

		#endregion
	}
}
