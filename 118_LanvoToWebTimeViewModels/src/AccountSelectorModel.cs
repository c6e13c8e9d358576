/****************************************************************
 * AccountSelectorModel.cs
 * Created 09-01-2013
 ***************************************************************/
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Lists the account groups for a selector. Refresh empties the collection, fetches the groups
    /// off the calling path through the shared cache, and then fills Accounts with the items that
    /// AccountSelectorModelItem.Create builds from them.
    /// </summary>
    public class AccountSelectorModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Static, so every instance shares one cache; it is built by whichever constructor call
        /// runs first while it is still null.
        /// </summary>
        private static CachedModelCollection<AccountGroup> cachedAccountGroups;

        private ObservableCollection<AccountSelectorModelItem> items;

        private ListCollectionView view;

        #endregion

        #region Life and death

        public AccountSelectorModel(ViewModel parent)
            : base(parent)
        {
            if (cachedAccountGroups == null)
            {
                // The first delegate picks the AccountGroups source from BocifModel.Current; the
                // second calls GetAll on that source with ViewPeriod.Always and the "account"
                // include string.
                cachedAccountGroups = new CachedModelCollection<AccountGroup>(
                    () => BocifModel.Current.AccountGroups,
                    (a) => a.GetAll(ViewPeriod.Always, "account"));
            }

            items = new ObservableCollection<AccountSelectorModelItem>();
            // GetDefaultView returns the one shared view for this collection, and the cast holds
            // because ObservableCollection implements IList.
            view = (ListCollectionView)CollectionViewSource.GetDefaultView(items);
        }

        #endregion

        #region Interface

        public void Refresh()
        {
            // Clearing first leaves the list empty until OnRefreshComplete adds the new items.
            items.Clear();

            DoAsyncWork(() => cachedAccountGroups.GetItems(), OnRefreshComplete);
        }

        private void OnRefreshComplete(IEnumerable<AccountGroup> accountGroups)
        {
            foreach (AccountSelectorModelItem asmItem in AccountSelectorModelItem.Create(this, accountGroups))
            {
                items.Add(asmItem);
            }
        }

        public ObservableCollection<AccountSelectorModelItem> Accounts
        {
            get
            {
                return items;
            }
        }

        #endregion
    }
}
