/*
 * Loads cost centres into an observable list of items, sorted by name, for binding. All instances
 * share one static cache, which the first constructor creates and later ones reuse. Refresh
 * empties the list at once and refills it when the asynchronous fetch hands its result to
 * OnRefreshComplete. Items compare by internal id.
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
    public class CostCentreSelectorModel : ViewModel
    {
        /// <summary>
        /// Static, so every selector in the process reads through the same cache. The fetch asks
        /// for all cost centres over ViewPeriod.Always, with "organizationalunit" included.
        /// </summary>
        private static CachedModelCollection<CostCentre> cachedCostCentres = null;

        public CostCentreSelectorModel(ViewModel parent) : base(parent, true)
        {
            if (cachedCostCentres == null)
                cachedCostCentres = new CachedModelCollection<CostCentre>(
                        () => BocifModel.Current.CostCentre,
                        (cs) => cs.GetAll(ViewPeriod.Always, "organizationalunit")
                        );

            this.items = new ObservableCollection<CostCentreSelectorModelItem>();
            this.view = (ListCollectionView)CollectionViewSource.GetDefaultView(this.items);
        }

        public void Refresh()
        {
            this.items.Clear();
            this.DoAsyncWork(() => cachedCostCentres.GetItems(), OnRefreshComplete);
        }

        /// <summary>
        /// Appends rather than replaces, because Refresh has already cleared the list. A null
        /// result leaves the list empty.
        /// </summary>
        private void OnRefreshComplete(System.Collections.Generic.IEnumerable<CostCentre> costCentres)
        {
            if (costCentres != null)
            {
                foreach (CostCentre costCentre in costCentres.OrderBy(a => a.Name))
                {
                    this.items.Add(new CostCentreSelectorModelItem(this, costCentre));
                }
            }
        }

        private ListCollectionView view;

        private ObservableCollection<CostCentreSelectorModelItem> items;
        public ObservableCollection<CostCentreSelectorModelItem> CostCentres
        {
            get { return this.items; }
        }
    }

    public class CostCentreSelectorModelItem : ViewModel
    {
        private CostCentre costCentre;
        private Int32 costCentreId;

        public CostCentreSelectorModelItem(ViewModel parent, CostCentre costCentre) : base(parent, true)
        {
            this.costCentre = costCentre;
            // An id with no internal int becomes 0, so all such items are equal to one another and
            // share hash 0.
            this.costCentreId = costCentre.Id.ToInternalInt() ?? 0;
        }

        public override bool Equals(object obj)
        {
            return obj is CostCentreSelectorModelItem && ((CostCentreSelectorModelItem)obj).costCentreId == this.costCentreId;
        }

        public override int GetHashCode()
        {
            return this.costCentreId;
        }

        public override string ToString()
        {
            return this.costCentre.Name;
        }
    }
}
