/*
 * Loads subsidiaries into an observable list of items, sorted by name, for binding. One static
 * cache is shared by all instances and created by the first constructor. Refresh empties the list,
 * then refills it through OnRefreshComplete, either after an asynchronous fetch or directly on the
 * calling thread. Items compare by internal id.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class SubsidiarySelectorModel : ViewModel
    {
        /// <summary>
        /// Static, so every selector reads through the same cache. The fetch asks for all
        /// subsidiaries over ViewPeriod.Always.
        /// </summary>
        private static CachedModelCollection<Subsidiary> cachedSubsidiaries = null;

        public SubsidiarySelectorModel(ViewModel parent) : base(parent, true)
        {
            if (cachedSubsidiaries == null)
                cachedSubsidiaries = new CachedModelCollection<Subsidiary>(
                    () => BocifModel.Current.Subsidiaries,
                    cs => cs.GetAll(ViewPeriod.Always)
                    );
        
            this.items = new ObservableCollection<SubsidiarySelectorModelItem>();
            this.view = (ListCollectionView)CollectionViewSource.GetDefaultView(this.items);
        }

        /// <summary>
        /// With async false, GetItems runs on the caller and the list is full when this returns.
        /// With async true, the completion callback fills it later.
        /// </summary>
        public void Refresh(Boolean async)
        {
            this.items.Clear();
            if (async)
                this.DoAsyncWork<System.Collections.Generic.IEnumerable<Subsidiary>>(() => cachedSubsidiaries.GetItems(), OnRefreshComplete);
            else
                OnRefreshComplete(cachedSubsidiaries.GetItems());
        }

        /// <summary>
        /// A null result leaves the list empty.
        /// </summary>
        private void OnRefreshComplete(System.Collections.Generic.IEnumerable<Subsidiary> subsidiaries)
        {
            if (subsidiaries != null)
            {
                foreach (Subsidiary subsidiary in subsidiaries.OrderBy(a => a.Name))
                {
                    this.items.Add(new SubsidiarySelectorModelItem(this, subsidiary));
                }
            }
        }

        private ListCollectionView view;

        private ObservableCollection<SubsidiarySelectorModelItem> items;
        public ObservableCollection<SubsidiarySelectorModelItem> Subsidiaries
        {
            get { return this.items; }
        }
    }

    public class SubsidiarySelectorModelItem : ViewModel
    {
        private Subsidiary subsidiary;
        private Int32 subsidiaryId;

        public SubsidiarySelectorModelItem(ViewModel parent, Subsidiary subsidiary) : base(parent, true)
        {
            this.subsidiary = subsidiary;
            // An id with no internal int becomes 0, so all such items equal one another and share
            // hash 0.
            this.subsidiaryId = subsidiary.Id.ToInternalInt() ?? 0;
        }

        public override bool Equals(object obj)
        {
            return obj is SubsidiarySelectorModelItem && ((SubsidiarySelectorModelItem)obj).subsidiaryId == this.subsidiaryId;
        }

        public override int GetHashCode()
        {
            return this.subsidiaryId;
        }

        public override string ToString()
        {
            return this.subsidiary.Name;
        }
    }
}
