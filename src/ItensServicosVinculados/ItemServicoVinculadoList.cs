/*
 * Loads, edits and saves the linked service items for one id as an editable CSLA list of
 * ItemServicoVinculado children. Get sends a FilterCriteria through DataPortal to
 * DataPortal_Fetch, which opens one connection and has ExecuteFetch fill the list from the
 * Servicos_ItensServicosVinculados_GetList stored procedure. Save runs DataPortal_Update, which
 * deletes removed children first and then saves each savable child. The static TryGet and TrySave
 * wrappers report any exception in a returned Mensagem instead of throwing it.
 */
using System;
using Csla;
using Csla.Core;
using Csla.Data;
using OtimizaCsla;
using OtimizaCoreSF;
using Otimiza;
using Mensagens;
using CoreLibrary;
using PrincipalLibrary;
using System.Data;

namespace FinanceiroLibrary.ItensServicosVinculados
{
    [Serializable()]
    public class ItemServicoVinculadoList : BusinessListBase<ItemServicoVinculadoList, ItemServicoVinculado>
    {
        #region Business Methods

        //inclui novo objeto na lista
        protected override object AddNewCore()
        {
            // Data binding's AddNew arrives here; the new child from ItemServicoVinculado.New is
            // appended before it is returned, so the binding source gets an item that already
            // belongs to the list.
            ItemServicoVinculado item = ItemServicoVinculado.New();
            Add(item);
            return item;
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Private, so lists come only from New or from DataPortal, which CSLA builds through this
        /// non-public constructor before it calls DataPortal_Fetch.
        /// </summary>
        private ItemServicoVinculadoList() { /* require use of factory methods */ }

        public static ItemServicoVinculadoList New()
        {
            // Starts empty with nothing in DeletedList, so saving it unchanged has nothing to
            // delete or save.
            return new ItemServicoVinculadoList();
        }

        public static ItemServicoVinculadoList Get(Guid contatoId)
        {
            // DataPortal.Fetch routes this criteria object to the private DataPortal_Fetch
            // overload that takes a FilterCriteria.
            return DataPortal.Fetch<ItemServicoVinculadoList>(new FilterCriteria(contatoId));
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Serializable because DataPortal may carry the criteria to another process before the
        /// fetch runs.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public Guid ContatoId;

            public FilterCriteria(Guid contatoId)
            {
                ContatoId = contatoId;
            }
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // List-changed events are off while rows are added, so bound controls are not notified
            // once per row; they are turned back on after the connection closes.
            RaiseListChangedEvents = false;

            using (OtmSqlConnection cn = new OtmSqlConnection(Database.PrincipalConnection))
            {
                cn.Open();
                ExecuteFetch(cn, criteria);
            }

            RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Servicos_ItensServicosVinculados_GetList";
                // The single procedure parameter is named @ContratoId and carries the ContatoId
                // given to Get.
                cm.Parameters.AddWithValue("@ContratoId", criteria.ContatoId);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Each reader row becomes one child through ItemServicoVinculado.Get,
                        // which also receives the connection string; rows are added in the order
                        // the procedure returns them.
                        this.Add(ItemServicoVinculado.Get(cn.ConnectionString, dr));
                    }
                }
            }
        }

        protected override void DataPortal_Update()
        {
            this.RaiseListChangedEvents = false;
            using (OtmSqlConnection cn = new OtmSqlConnection(Database.PrincipalConnection))
            {
                cn.Open();

                //base update (DeletedList)
                foreach (ItemServicoVinculado obj in DeletedList)
                {
                    // Removed children are deleted on this open connection before any child is
                    // inserted or updated.
                    obj.Delete(cn);
                }
                // Clearing the deleted list after the loop stops a later Save from sending the
                // same deletes again.
                DeletedList.Clear();

                //base update (IsDirty or IsNew)
                foreach (ItemServicoVinculado obj in this)
                {
                    // Children that CSLA does not report as savable, such as unchanged or invalid
                    // ones, are skipped.
                    if (obj.IsSavable)
                    {
                        obj.ApplyEdit();
                        // ApplyEdit commits any pending edit level before the child's own Save
                        // runs; cn is not passed to that call.
                        obj.Save();
                    }
                }
            }
            this.RaiseListChangedEvents = true;
        }

        public override ItemServicoVinculadoList Save()
        {
            // Delegates to the base Save, which runs DataPortal_Update and returns the saved list;
            // callers should keep the returned reference.
            return base.Save();
        }


        #endregion

        #region Nested Levels
        #endregion

        #region Class Methods

        /// <summary>
        /// Escopo: Encapsula a classe genérica SortedBindingList
        /// </summary>
        public SortedBindingList<ItemServicoVinculado> GetSortedList()
        {
            return new SortedBindingList<ItemServicoVinculado>(this);
        }

        public ItemServicoVinculado FindBy(Guid id)
        {
            // Linear scan in list order; the first item with a matching Id wins, and no match
            // throws ArgumentException rather than returning null.
            foreach (ItemServicoVinculado item in this)
            {
                if (item.Id.Equals(id))
                {
                    return item;
                }
            }
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #endregion

        #region Exception Handlers

        public static Mensagem TryGet(Guid contatoId, out ItemServicoVinculadoList businessList)
        {
            // The returned Mensagem is the outcome. On failure CatchGetBlock fills it by ref, and
            // businessList stays null.
            Mensagem m = new Mensagem();
            businessList = null;
            try
            {
                businessList = ItemServicoVinculadoList.Get(contatoId);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
            }
            return m;
        }

        public static Mensagem TryGet(Guid contatoId, string sortOrder, out ItemServicoVinculadoList businessList)
        {
            Mensagem m = new Mensagem();
            businessList = null;
            try
            {
                businessList = ItemServicoVinculadoList.Get(contatoId);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
            }
            return m;
        }

        public static Mensagem TrySave(ref ItemServicoVinculadoList businessList)
        {
            Mensagem m = new Mensagem();
            try
            {
                // A null list is reported as a Mensagem built from MensagemDefeitoSF.ArgumentoNulo
                // and the stack trace, and the method returns before any save is tried.
                if (businessList == null)
                {
                    throw new ArgumentNullException("businessList");
                }
            }
            catch (Exception ex)
            {
                m = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return m;
            }

            try
            {
                // Passed by ref, so the caller's variable is replaced by the list that Save
                // returns. If Save throws, the variable keeps the old list and CatchSaveBlock
                // fills the message.
                businessList = businessList.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref m);
            }
            return m;
        }

        #endregion

    }
}
