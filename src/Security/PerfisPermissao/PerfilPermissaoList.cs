using System;
using OtimizaCoreSF;
using Csla;
using Csla.Data;
using System.Collections.Generic;


namespace FinanceiroLibrary.Security.PerfisPermissao
{
    /// <summary>
    /// All permissions of one profile. A save only deletes removed items and inserts new ones.
    /// Changes to items already loaded are not written.
    /// </summary>
    [Serializable()]
    public class PerfilPermissaoList : BusinessListBase<PerfilPermissaoList, PerfilPermissaoChild>
    {
        #region Propriedades
        /// <summary>
        /// Conexão de trabalho
        /// </summary>
        private string _databaseConnection;

        private Guid _perfilId = Guid.Empty;

        /// <summary>
        /// Identificador do objeto no qual as permissões serão aplicadas
        /// </summary>
        public Guid PerfilId
        {
            get { return this._perfilId; }
        }

        public bool IsSavable
        {
            // Savable only when something changed and all children pass their rules.
            get { return IsDirty && IsValid; }
        }

        #endregion
        #region Factory Methods
        public static PerfilPermissaoList NewPerfilPermissaoList()
        {
            return DataPortal.Create<PerfilPermissaoList>();
        }

        public static PerfilPermissaoList GetPerfilPermissaoList(Guid perfilId)
        {
            return DataPortal.Fetch<PerfilPermissaoList>(new Criteria(perfilId));
        }

        #region Critérios [nested class]
        [Serializable()]
        private class Criteria
        {
            public Guid PerfilId = Guid.Empty;

            public Criteria(Guid perfilId)
            {
                this.PerfilId = perfilId;
            }
        }
        #endregion
        #endregion

        #region Data Access

        #region Fetch
        /// <summary>
        /// Popula uma lista de IOtmBusinessObject a partir do banco de dados
        /// </summary>
        /// <param name="criteria">Critérios de pesquisa</param>
        private void DataPortal_Fetch(Criteria criteria)
        {
            // New children created by AtualizarItem take this profile id.
            this._perfilId = criteria.PerfilId;

            // List events are off while rows are added, so bound controls are not notified once
            // per row.
            RaiseListChangedEvents = false;

            using (var cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Executa o SP de pesquisa e popula os objetos da lista
        /// </summary>
        /// <param name="cn">SqlConnection para busca dos dados</param>
        /// <param name="criteria">Critérios para execução da busca</param>
        private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_PerfisPermissao_Get";
                cm.Parameters.AddWithValue("PerfilId", criteria.PerfilId);

                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // DataPortal_Update opens its connection with this string. Saving therefore
                    // expects the list to have been fetched first.
                    this._databaseConnection = cn.ConnectionString;
                    while (dr.Read())
                    {
                        Add(PerfilPermissaoChild.GetPerfilPermissaoChild(dr));
                    }
                }
            }
        }
        #endregion

        #region Persistência

        /// <summary>
        /// Atualiza os itens da lista na fonte de dados
        /// </summary>
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;
            using (var cn = new CoreLibrary.OtmSqlConnection(this._databaseConnection))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }
                // Deletes run before inserts. A permission removed and added again in the same
                // edit has its old row deleted before the new one is inserted.
                foreach (PerfilPermissaoChild item in DeletedList)
                {
                    item.DeleteSelf(cn);
                }

                // Emptied so a second save does not repeat the deletes.
                DeletedList.Clear();

                foreach (PerfilPermissaoChild item in this)
                {
                    // Only new items are written. Existing items are left untouched.
                    if (item.IsNew)
                    {
                        item.Insert(cn);
                    }
                }
            }
            RaiseListChangedEvents = true;
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Executa uma pesquida no conjunto por uma determinada permissao.
        /// </summary>
        /// <param name="permissao">Valor da permissao.</param>
        /// <returns>Retorna o objeto correspondente ao parâmetro passado caso exista. Se não, retorna nulo.</returns>
        public PerfilPermissaoChild GetByPermissao(string permissao, Guid instanciaId)
        {
            // The comparison is ordinal and case-sensitive. The first match is returned, or null
            // when there is none.
            foreach (PerfilPermissaoChild permissaoChild in this)
            {
                if (permissaoChild.Permissao == permissao && permissaoChild.InstanciaId == instanciaId)
                {
                    return permissaoChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Remove um objeto da lista de acordo com o valor na lista.
        /// </summary>
        /// <param name="permissao">Valor da permissao.</param>
        public void Remove(string permissao, Guid instanciaId)
        {
            foreach (PerfilPermissaoChild permissaoChild in this)
            {
                if (permissaoChild.Permissao == permissao && permissaoChild.InstanciaId == instanciaId)
                {
                    // Returns at once, because the list changes while it is being enumerated.
                    // Removed items that are not new go to DeletedList and are deleted on save.
                    Remove(permissaoChild);
                    return;
                }
            }
        }


        /// <summary>
        /// Atualiza as propriedades dos itens de permissão.
        /// </summary>
        /// <param name="permissao">Valor da permissao.</param>
        /// <param name="selecionado">Controle se o item foi marcado ou desmarcado.</param>
        public void AtualizarItem(string permissao, Guid instanciaId, bool selecionado)
        {
            // Selecting an existing permission, or clearing one that is absent, changes nothing.
            PerfilPermissaoChild permissaoChild = this.GetByPermissao(permissao, instanciaId);
            if (selecionado)
            {
                if (permissaoChild == null)
                {
                    // The new child is new and dirty, so the next save inserts it.
                    this.Add(PerfilPermissaoChild.NewPerfilPermissaoChild(this._perfilId, permissao, instanciaId));
                }
            }
            else
            {
                if (permissaoChild != null)
                {
                    this.Remove(permissaoChild.Permissao, permissaoChild.InstanciaId);
                }
            }
        }

        #endregion

        #endregion
    }
}
