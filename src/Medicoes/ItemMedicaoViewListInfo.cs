namespace FinanceiroLibrary.Medicoes
{
    using OtimizaCoreSF;
    using OtimizaCsla;
    using System;

    [Serializable]
    public class ItemMedicaoViewListInfo : Csla.BusinessListBase<ItemMedicaoViewListInfo, ItemMedicao>
    {
        protected override object AddNewCore()
        {
            ItemMedicao item = ItemMedicao.New();
            this.Add(item);
            return item;
        }

        private ItemMedicaoViewListInfo()
        { /* require use of factory methods */ }

        /// <summary>
        /// Retorna uma nova lista vazia.
        /// </summary>
        public static ItemMedicaoViewListInfo New()
        {
            return new ItemMedicaoViewListInfo();
        }

        /// <summary>
        /// Busca no servidor uma lista.
        /// </summary>
        /// <param name="filter">Parâmetro que será passado no where da informação a ser recuperada no servidor.</param>
        public static ItemMedicaoViewListInfo Get(string filter)
        {
            return Csla.DataPortal.Fetch<ItemMedicaoViewListInfo>(new FilterCriteria(filter, string.Empty));
        }

        /// <summary>
        /// Busca no servidor uma lista.
        /// </summary>
        /// <param name="filter">Parâmetro que será passado no where da informação a ser recuperada no servidor.</param>
        public static ItemMedicaoViewListInfo Get(string filter, string order)
        {
            return Csla.DataPortal.Fetch<ItemMedicaoViewListInfo>(new FilterCriteria(filter, order));
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            this.RaiseListChangedEvents = false;

            using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.Database.PrincipalConnection))
            {
                cn.Open();
                this.ExecuteFetch(cn, criteria);
            }

            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Executa a busca das informações nas tabelas e preenche o objeto de negócio.
        /// </summary>
        private void ExecuteFetch(CoreLibrary.OtmSqlConnection cn, FilterCriteria criteria)
        {
            using (CoreLibrary.OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Servicos_ItensMedicao_GetList";

                cm.Parameters.AddWithValue("@Filter", criteria.Filter);
                cm.Parameters.AddWithValue("@Order", criteria.Order);

                using (Csla.Data.SafeDataReader dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        this.Add(ItemMedicao.Get(cn.ConnectionString, dr));
                    }
                }
            }
        }

        protected override void DataPortal_Update()
        {
            this.RaiseListChangedEvents = false;

            using (CoreLibrary.OtmSqlConnection cn = new CoreLibrary.OtmSqlConnection(CoreLibrary.Database.PrincipalConnection))
            {
                cn.Open();

                // Exclui objetos da DeletedList
                foreach (ItemMedicao item in this.DeletedList)
                {
                    item.Delete(cn);
                }

                this.DeletedList.Clear();

                // Salva os demais itens
                foreach (ItemMedicao item in this)
                {
                    if (item.IsSavable)
                    {
                        item.ApplyEdit();
                        item.Save();
                    }
                }
            }

            // Atualiza os controles que possuem binding com o conteúdo da lista
            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Salva (cria / insere / edita / exclui) o objeto do negócio nas tabelas da base de dados.
        /// Atenção, não retorna uma cópia do objeto.
        /// </summary>
        /// <returns> Objeto atualizado de <see cref="ItemMedicaoViewListInfo"/>.</returns>
        public override ItemMedicaoViewListInfo Save()
        {
            return base.Save();
        }

        /// <summary>
        /// Retorna uma versão ordenável do BindingList.
        /// </summary>
        public Csla.SortedBindingList<ItemMedicao> GetSortedList()
        {
            return new Csla.SortedBindingList<ItemMedicao>(this);
        }

        /// <summary>
        /// Busca um objeto do tipo "ItemMedicaoInfo" na lista com o ID correspondente.
        /// </summary>
        /// <param name="id">ID do objeto a ser encontrado na lista.</param>
        public ItemMedicao FindBy(Guid id)
        {
            foreach (ItemMedicao item in this)
            {
                if (item.Id.Equals(id))
                    return item;
            }

            throw new ArgumentException("Elemento não encontrado na lista");
        }

        /// <summary>
        /// Busca o índice do objeto na lista com o ItemServicoVinculadoId correspondente.
        /// </summary>
        /// <param name="id">ItemServicoVinculadoId do objeto a ser encontrado na lista.</param>
        public bool FindByItemServicoVinculadoId(Guid id, out int index)
        {
            index = -1;
            foreach (ItemMedicao item in this)
            {
                if (item.ItemServicoVinculadoId.Equals(id))
                {
                    index = this.IndexOf(item);
                    return true;
                }
            }

            return false;
        }

        #region TryMethods

        /// <summary>
        /// Busca no servidor uma lista.
        /// </summary>
        /// <param name="filter">Parâmetro que será passado no where da informação a ser recuperada no servidor.</param>
        public static Mensagem TryGet(string filter, out ItemMedicaoViewListInfo businessList)
        {
            Mensagem mensagemRetorno = new Mensagem();
            businessList = null;

            try
            {
                businessList = ItemMedicaoViewListInfo.Get(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
            }

            return mensagemRetorno;
        }

        /// <summary>
        /// Busca no servidor uma lista.
        /// </summary>
        /// <param name="filter">Parâmetro que será passado no where da informação a ser recuperada no servidor.</param>
        public static Mensagem TryGet(string filter, string sortOrder, out ItemMedicaoViewListInfo businessList)
        {
            Mensagem mensagemRetorno = new Mensagem();
            businessList = null;

            try
            {
                businessList = ItemMedicaoViewListInfo.Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
            }

            return mensagemRetorno;
        }

        /// <summary>
        /// Salva o objeto na base de dados.
        /// </summary>
        /// <param name="businessList">Objeto de Negócio a ser Salvo.</param>
        public static Mensagem TrySave(ref ItemMedicaoViewListInfo businessList)
        {
            Mensagem mensagemRetorno = new Mensagem();

            try
            {
                if (businessList == null)
                {
                    throw new ArgumentNullException("businessList");
                }
            }
            catch (Exception ex)
            {
                mensagemRetorno = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagemRetorno;
            }

            try
            {
                businessList = businessList.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagemRetorno);
            }

            return mensagemRetorno;
        }
        #endregion
        #region Classes

        /// <summary>
        /// Critério de pesquisa no banco de dados.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public string Filter;
            public string Order;

            /// <summary>
            /// Construtor.
            /// </summary>
            /// <param name="filter">Descrição a ser procurada (Like).</param>
            public FilterCriteria(string filter, string order)
            {
                Filter = filter;
                Order = order;
            }
        }

        #endregion
    }
}
