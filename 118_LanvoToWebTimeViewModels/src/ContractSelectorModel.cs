/*
 * Presents a sorted list of visible contracts for selection and tracks the current one through the
 * collection's default view. Reading Contracts the first time creates the list and view and starts
 * Refresh. Refresh loads contracts in the background from a cache shared by every instance, then
 * OnAfterRefresh rebuilds the list on completion. If no contracts arrive, caller-supplied fallback
 * items fill the list. Each entry wraps one Contract, and entries compare equal by identifier.
 */
using M3.Presentation.ViewModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif.Client;
using System.Linq;
using PRITANEX.Collections;
using LanvoTo.WebTime.Bocif;
using System.Windows.Data;
using System;

namespace LanvoTo.WebTime.ViewModels
{
    public class ContractSelectorModel : ViewModel
    {
        /// <summary>
        /// Static, so one cache serves all selector instances; the one-argument constructor creates
        /// it the first time it runs.
        /// </summary>
        private static CachedModelCollection<Contract> cachedContracts;

        private ObservableCollection<ContractSelectorModelItem> contracts;
        private ListCollectionView view;
        private bool selectFirst = false;

        public event EventHandler ContractsLoaded;

        public ContractSelectorModel(ViewModel parent)
            : this(parent, null)
        {
            if (cachedContracts == null)
            {
                // The first lambda picks the contract source and the second fetches every contract
                // for ViewPeriod.Always from it.
                cachedContracts = new CachedModelCollection<Contract>(
                    () => BocifModel.Current.Contracts,
                    (c) => c.GetAll(ViewPeriod.Always));
            }
        }

        /// <summary>
        /// Items shown when a refresh yields no contracts; the first of them is also the selection
        /// of last resort.
        /// </summary>
        private List<ContractSelectorModelItem> fallback = new List<ContractSelectorModelItem> {};

        public ContractSelectorModel(ViewModel parent, IEnumerable<ContractSelectorModelItem> fallback) : base(parent)
        {
            // The one-argument constructor passes null here, which goes through EmptyIfNull before
            // AddRange.
            this.fallback.AddRange(fallback.EmptyIfNull());
        }

        public ObservableCollection<ContractSelectorModelItem> Contracts
        {
            get
            {
                // The list and view are built lazily, so view and Current are unusable until this
                // getter has run once.
                if (contracts == null)
                {
                    contracts = new ObservableCollection<ContractSelectorModelItem>();
                    view = (ListCollectionView) CollectionViewSource.GetDefaultView(contracts);
                    view.CurrentChanged += (s, a) => { ; };
                    Refresh();
                }
                return contracts;
            }
        }

        public ContractSelectorModelItem Current
        {
            get
            {
                // Reads the view's current position, so it depends on Contracts having been read
                // first.
                return (ContractSelectorModelItem)view.CurrentItem;
            }
        }

        public void Refresh()
        {
            // The fetch runs through DoAsyncWork, and its result is handed to OnAfterRefresh.
            DoAsyncWork(() => cachedContracts.GetItems(), c => OnAfterRefresh(c));
        }

        /// <summary>
        /// Rebuilds the list in place so bindings keep the same collection instance; entries are
        /// ordered by contract Name.
        /// </summary>
        private void OnAfterRefresh(IEnumerable<Contract> newContracts)
        {
            contracts.Clear();
            foreach (var contract in newContracts.Where(o => o.IsHiddenSpecified = !o.IsHidden).OrderBy(c=>c.Name))
            {
                contracts.Add(new ContractSelectorModelItem(this, contract));
            }

            if (contracts.Count == 0)
            {
                fallback.ForEach(f => contracts.Add(f));
            }

            // Set by SelectFirst and never cleared, so every later refresh also jumps to the first
            // entry.
            if (selectFirst)
            {
                view.MoveCurrentToFirst();
            }

            // Raised before the fallback selection below, so handlers may still see Current as
            // null.
            if (ContractsLoaded!=null)
            {
                ContractsLoaded(this, EventArgs.Empty);
            }

            if (Current == null &&  fallback != null && fallback.Any())
            {
                view.MoveCurrentTo(fallback.First());
            }
        }

        /// <summary>
        /// Only records the wish; it takes effect on the next completion of OnAfterRefresh.
        /// </summary>
        public void SelectFirst()
        {
            this.selectFirst = true;
        }
    }

    public class ContractSelectorModelItem : ViewModel
    {
        private Contract contract;

        public ContractSelectorModelItem(ViewModel parent, Contract contract)
            : base(parent)
        {
            // A contract is required because Name, Id and equality all read from it.
            if (contract == null)
            {
                throw new ArgumentNullException();
            }
            this.contract = contract;
        }

        public String Name
        {
            get
            {
                return contract.Name;
            }
        }

        public Identifier Id
        {
            get
            {
                return contract.Id.ToInternalIdentifier();
            }
        }

        public override string ToString()
        {
            return contract.Name;
        }

        /// <summary>
        /// Equality by Id lets two items that wrap different Contract objects with the same
        /// identifier count as the same entry.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ContractSelectorModelItem && this.Id.Equals(((ContractSelectorModelItem)obj).Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
