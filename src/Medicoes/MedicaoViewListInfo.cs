/*
 * Loads rows of dbo.Servicos_Medicoes_View into an editable CSLA list of Medicao children,
 * filtered and optionally ordered by SQL text, and saves changes back. Get builds a FilterCriteria
 * that DataPortal hands to DataPortal_Fetch, which opens one connection and lets ExecuteFetch read
 * the rows. Save runs DataPortal_Update, which deletes removed children on an open connection and
 * then saves each savable child through its own Save. The static TryGet and TrySave methods return
 * a Mensagem describing any failure instead of throwing.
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

namespace FinanceiroLibrary.Medicoes
{
    [Serializable()]
    public class MedicaoViewListInfo : BusinessListBase<MedicaoViewListInfo, Medicao>
    {
        #region Business Methods
        protected override object AddNewCore()
        {
            // Data binding's AddNew lands here; a Medicao from Medicao.New is appended and
            // returned so the binding source can edit it.
            Medicao item = Medicao.New();
            this.Add(item);
            return item;
        }
        #endregion

        #region Factory Methods

        private MedicaoViewListInfo() { /* require use of factory methods */ }

        public static MedicaoViewListInfo New()
        {
            return new MedicaoViewListInfo();
        }

        public static MedicaoViewListInfo Get(string filter)
        {
            // An empty order makes ExecuteFetch leave out ORDER BY.
            return DataPortal.Fetch<MedicaoViewListInfo>(new FilterCriteria(filter, string.Empty));
        }

        public static MedicaoViewListInfo Get(string filter, string order)
        {
            return DataPortal.Fetch<MedicaoViewListInfo>(new FilterCriteria(filter, order));
        }

        #endregion

        #region Data Access

        [Serializable()]
        private class FilterCriteria
        {
            public string Filter;
            public string Order;
            public FilterCriteria(string filter, string order)
            {
                Filter = filter;
                Order = order;
            }
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // List-changed events stay off while rows are added and are turned back on after the
            // connection closes.
            this.RaiseListChangedEvents = false;
            using (OtmSqlConnection cn = new OtmSqlConnection(Database.PrincipalConnection))
            {
                cn.Open();
                this.ExecuteFetch(cn, criteria);
            }
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(OtmSqlConnection cn, FilterCriteria criteria)
        {
            string whereClause = string.Empty;

            if (criteria.Filter != string.Empty)
            {
                whereClause = " WHERE " + criteria.Filter;
            }

            // The filter goes in as-is after WHERE; an empty filter reads the whole view.
            string sqlCommand = string.Format("SELECT * FROM dbo.Servicos_Medicoes_View WITH (NOLOCK) {0}", whereClause);

            // Order is skipped when it is null or empty, while Filter is compared only with
            // string.Empty.
            if (!string.IsNullOrEmpty(criteria.Order))
            {
                sqlCommand += " ORDER BY " + criteria.Order;
            }

            using (OtmSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.Text;
                cm.CommandText = sqlCommand;
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Each reader row becomes one child through Medicao.Get, which also
                        // receives the connection string.
                        this.Add(Medicao.Get(cn.ConnectionString, dr));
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
                foreach (Medicao obj in DeletedList)
                {
                    // Removed children are deleted on this open connection before any child is
                    // saved.
                    obj.Delete(cn);
                }
                // Clearing the deleted list after the loop stops a later Save from sending the
                // same deletes again.
                DeletedList.Clear();
                //base update (IsDirty or IsNew)
                foreach (Medicao obj in this)
                {
                    // Children that CSLA does not report as savable, such as unchanged or invalid
                    // ones, are skipped.
                    if (obj.IsSavable)
                    {
                        obj.ApplyEdit();
                        // ApplyEdit commits pending edits before the child's own Save, which is
                        // not given cn.
                        obj.Save();
                    }
                }
            }
            this.RaiseListChangedEvents = true;
        }

        public override MedicaoViewListInfo Save()
        {
            // Returns the list produced by the base Save; callers should keep that reference.
            return base.Save();
        }


        #endregion

        #region Nested Levels
        #endregion

        #region Class Methods

        public SortedBindingList<Medicao> GetSortedList()
        {
            // SortedBindingList gives a sortable view over this list for binding, without
            // reordering the list itself.
            return new SortedBindingList<Medicao>(this);
        }

        public Medicao FindBy(Guid id)
        {
            // Linear scan in list order; the first matching Id wins, and no match throws
            // ArgumentException.
            foreach (Medicao item in this)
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

        public static Mensagem TryGet(string filter, out MedicaoViewListInfo businessList)
        {
            // m starts as an empty Mensagem. If an exception occurs, CatchGetBlock fills it by ref
            // and businessList stays null.
            Mensagem m = new Mensagem();
            businessList = null;
            try
            {
                businessList = MedicaoViewListInfo.Get(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
            }
            return m;
        }

        public static Mensagem TryGet(string filter, string sortOrder, out MedicaoViewListInfo businessList)
        {
            Mensagem m = new Mensagem();
            businessList = null;
            try
            {
                businessList = MedicaoViewListInfo.Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
            }
            return m;
        }

        public static Mensagem TrySave(ref MedicaoViewListInfo businessList)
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
