/*
 * Presents the organizational unit tree as a flat, filtered list behind a WPF collection view.
 * Units are loaded in the background from the organizational unit service whenever the salary
 * period changes or a refresh runs. The Roots setter restores expanded nodes from preferences,
 * binds the default view over this object and raises a single Reset. Enumeration walks the roots
 * depth first, descending only into expanded units, and can skip units without descending
 * resources. Selection changes pass through the parent's pending-change resolution before being
 * published to view state, and expanded ids and the last selected id are persisted in preferences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using M3.Presentation.ViewModel;
using System.Collections;
using System.Collections.Specialized;
using Localization = PRITANEX.Localization;

namespace LanvoTo.Client.Advanced
{
	public class OrganizationHierarchyModel : ViewModel,
		INotifyCollectionChanged,
		IEnumerable<OrganizationalUnitModel>
	{
		private List<OrganizationalUnitModel> roots;
		private NotifyCollectionChangedEventHandler collectionChanged;
		private NewOrganizationalUnitModel newUnitModel;
		private ViewPeriod viewPeriod;
		private ICollectionView collectionView;
		/// <summary>
		/// Set while the Roots setter rebuilds, so that resets triggered during the rebuild are
		/// suppressed and exactly one reset follows once it finishes.
		/// </summary>
		private bool isRefreshing;
		/// <summary>
		/// Becomes true after the first applied selection; from then on, moving current to the id
		/// already stored in LastSelectedId, as a reset does, skips pending-change resolution.
		/// </summary>
		private bool isReRefresh;
		private Object pendingSelection;
		private Object lastSelection;

		public ICommand NewOuCommand { get; private set; }
		public ICommand RefreshCommand { get; private set; }
		public ICommand DeleteOuCommand { get; private set; }

		public OrganizationHierarchyModel(ViewModel parent)
			: base(parent)
		{
			ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
			ViewState.RegisterOnChanged<SelectOrganizationalUnitViewstateCommand>(OnSelectUnitCommand);
			// Commands are disabled while busy; Refresh also needs viewPeriod, which exists only
			// after the first salary period change.
			RefreshCommand = new DelegateCommand(OnRefresh, () => viewPeriod != null && !IsBusy);
			NewOuCommand = new DelegateCommand(OnNewOuCommand, () => newUnitModel != null && !IsBusy);
			DeleteOuCommand = new DelegateCommand(OnDeleteOuCommand, () => SelectedId.HasValue && !IsBusy);
		}

		public ICollectionView CollectionView
		{
			get { return collectionView; }
			set
			{
				collectionView = value;
				RaisePropertyChangedEvent("CollectionView");
			}
		}

		private Int32? LastSelectedId
		{
			get
			{
				return Preferences.GetValueOrDefault<Int32?>("OrganizationHierarchy_LastSelectedId");
			}
			set
			{
				// The caller must pass a value; a null here throws InvalidOperationException.
				Preferences.SetValue("OrganizationHierarchy_LastSelectedId", value.Value);
			}
		}

		private IEnumerable<Int32> ExpandedNodes
		{
			get
			{
				String nodeList;
				if (Preferences.TryGetValue("OrganizationHierarchy_ExpandedNodes", out nodeList))
				{
					// Ids are stored comma-terminated, e.g. "3,7,", so RemoveEmptyEntries drops
					// the trailing empty piece; parsing is lazy and runs when the result is
					// enumerated.
					String[] nodes = nodeList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					return nodes.Select(s => Int32.Parse(s));
				}
				return new Int32[0];
			}
			// Each id is followed by a comma, so {3, 7} becomes "3,7," and an empty set becomes an
			// empty string.
			set { Preferences.SetValue("OrganizationHierarchy_ExpandedNodes", String.Concat(value.Select(id => String.Concat(id, ",")).ToArray())); }
		}

		public Boolean ShowSubsidiary
		{
			get { return Preferences.GetValueOrDefault("OrganizationHierarchy_ShowSubsidiary", false); }
			set
			{
				Preferences.SetValue("OrganizationHierarchy_ShowSubsidiary", value);
				RaisePropertyChangedEvent("ShowSubsidiary");
			}
		}

		public Boolean ShowCostCentre
		{
			get { return Preferences.GetValueOrDefault("OrganizationHierarchy_ShowCostCentre", false) &&
				         LicenseViewModel.Current.HasCostCentreReporting; }
			set
			{
				Preferences.SetValue("OrganizationHierarchy_ShowCostCentre", value);
				RaisePropertyChangedEvent("ShowCostCentre");
			}
		}

		public Boolean ShowAttests
		{
			get { return Preferences.GetValueOrDefault("OrganizationHierarchy_ShowAttests", false); }
			set
			{
				Preferences.SetValue("OrganizationHierarchy_ShowAttests", value);
				RaisePropertyChangedEvent("ShowAttests");
				// Only switching on reloads, because the attest summary must be fetched; switching
				// off keeps the loaded data.
				if (value)
				{
					OnRefresh();
				}
			}
		}

		public Boolean HideEmptyUnits
		{
			get { return Preferences.GetValueOrDefault("OrganizationHierarchy_HideEmpty", false); }
			set
			{
				Preferences.SetValue("OrganizationHierarchy_HideEmpty", value);
				RaisePropertyChangedEvent("HideEmptyUnits");
				// The reset makes the view re-enumerate with the new filter.
				RaiseResetCollectionEvent();
			}
		}

		private void OnSalaryPeriodChanged(Object sender, M3.Presentation.ViewModel.ViewStateChangedEventArgs<SalaryPeriodInterval> args)
		{
			viewPeriod = new ViewPeriod
			{
				Start = args.NewValue.Start,
				End = args.NewValue.End,
				StartSpecified = true,
				EndSpecified = true
			};
			OnRefresh();
		}

		private void OnRefresh()
		{
			NewOrganizationalUnitModel = new NewOrganizationalUnitModel(this);
			NewOrganizationalUnitModel.UnitCreated += OnOrganizationalUnitCreated;
			// Copied so the background call uses the period in effect when the refresh started.
			ViewPeriod period = viewPeriod;
			// The include list is pipe separated; attests add the workday interval summary.
			String include = "subsidiary|costcentre|organizationalunitstatistics|organizationaluniteffectiverights";
			if (ShowAttests)
			{
				include += "|workdayintervaladministrationsummary";
			}
			DoAsyncWork(
				() => BocifModel.Current.GetOrganizationalUnitService().GetOrganizationalUnitDescendantsWithInclude(OrganizationIdentifier.Default, null, period, include),
				ous => { Roots = OrganizationalUnitModel.CreateModels(this, null, ous, 0); });
		}

		private void OnSelectUnitCommand(Object sender, M3.Presentation.ViewModel.ViewStateChangedEventArgs<SelectOrganizationalUnitViewstateCommand> args)
		{
			if (roots != null)
			{
				// Searches every descendant, not just the visible rows; an unknown id does
				// nothing.
				OrganizationalUnitModel unit = roots.Descendants().Where(o => o.Id == args.NewValue.Id).FirstOrDefault();
				if (unit != null)
				{
					// Every ancestor must be expanded, or the unit is not part of the flattened
					// enumeration and cannot become current.
					for (OrganizationalUnitModel parent = unit.Parent; parent != null; parent = parent.Parent)
					{
						parent.IsExpanded = true;
					}

					CollectionView.MoveCurrentTo(unit);
				}
			}
		}

		private void OnOrganizationalUnitCreated(Object sender, EventArgs args)
		{
			// Writes the preference directly so the new, possibly empty unit stays visible,
			// without the setter's reset just before the reload.
			Preferences.SetValue("OrganizationHierarchy_HideEmpty", false);
			RaisePropertyChangedEvent("HideEmptyUnits");
			OnRefresh();
		}

		private void OnCurrentCollectionViewItemChange(Object sender, EventArgs args)
		{
			var selectedId = SelectedId;
			// Skips resolution when the view merely returns to the already applied selection after
			// a reset.
			if (selectedId.HasValue && !(isReRefresh && LastSelectedId.HasValue && LastSelectedId.Value == selectedId.Value))
			{
				// operations where pending changes should be resolved
				// trigger the pending save
				pendingSelection = ((ICollectionView)sender).CurrentItem;
				// The parent must be an OrganizationViewModel. A false result applies the change
				// at once; otherwise applying or reverting is left to the two callbacks.
				if (!(ParentModel as OrganizationViewModel).ResolvePendingChanges(
					OnPerformCurrentCollectionViewItemChanged, OnErrorCurrentCollectionViewItemChanged))
				{
					OnPerformCurrentCollectionViewItemChanged(null, EventArgs.Empty);
				}
			}
		}

		private void OnErrorCurrentCollectionViewItemChanged(Object s, EventArgs a)
		{
			// Reverts the view to the last selection that was applied.
			CollectionView.MoveCurrentTo(lastSelection);
		}

		private void OnPerformCurrentCollectionViewItemChanged(Object s, EventArgs a)
		{
			// The id and item are stored before publishing, so a later reset or error can return
			// to them.
			LastSelectedId = SelectedId;
			lastSelection = CollectionView.CurrentItem;
			isReRefresh = true;
			RaiseSelectedOuChanged((OrganizationalUnitModel)CollectionView.CurrentItem);
		}

		private void OnDeleteOuCommand()
		{
			if (ViewService.GetService<IMessageBoxService>().ShowOkCancel(this, Localization.GetString("Text-Message-OrganizationalUnitWillBePermanentlyRemoved")) == MessageBoxResult.Cancel)
			{
				return;
			}
			// Read once, after confirmation, and captured for the background delete.
			Int32? selectedId = SelectedId;
			if (selectedId.HasValue)
			{
				// The id is read once the delete is confirmed, not again when the background
				// work runs.
				DoAsyncWork(
					() => BocifModel.Current.GetOrganizationalUnitService().DeleteOrganizationalUnit(OrganizationIdentifier.Default, selectedId.ToIdentifier(), ViewPeriod.Always),
					() => OnRefresh());
			}
		}

		private List<OrganizationalUnitModel> Roots
		{
			get { return roots; }

			set
			{
				try
				{
					isRefreshing = true;
					roots = value;
					// Marks each unit whose id is in the stored expanded list; any reset raised
					// meanwhile is held back by isRefreshing.
					roots.Descendants().Join(ExpandedNodes, m => m.Id, k => k, (o, i) => o).ToList().ForEach(mo => mo.IsExpanded = true);
					var prev = CollectionView;
					// GetDefaultView returns the same view for the same source, so the handler is
					// attached only on the first load to avoid duplicate subscriptions.
					CollectionView = CollectionViewSource.GetDefaultView(this);
					if (prev == null)
					{
						CollectionView.CurrentChanged += OnCurrentCollectionViewItemChange;
					}
				}
				finally { isRefreshing = false; }
				// Raised after the flag is cleared so that it is not suppressed.
				RaiseResetCollectionEvent();
			}
		}

		private void RaiseSelectedOuChanged(OrganizationalUnitModel selected)
		{
			if (selected != null)
			{
				ViewState.RaiseOnChanged(
					this,
					new SelectedOrganizationalUnit { Id = selected.Id, Name = selected.Name, Subsidiary = selected.Subsidiary });
			}
		}

		public Int32? SelectedId
		{
			get
			{
				if (CollectionView == null)
				{
					return null;
				}
				if (CollectionView.CurrentItem == null)
				{
					return null;
				}
				return ((OrganizationalUnitModel)CollectionView.CurrentItem).Id;
			}
		}

		/// <summary>
		/// Walks from the current unit up to its root, current first: unit 9 under 4 under root 1
		/// yields [9, 4, 1]. Requires CollectionView to be set.
		/// </summary>
		public List<Int32> UnitAndParentIds
		{
			get
			{
				List<Int32> unitAndParentIds = new List<Int32>();
				OrganizationalUnitModel currentItem = (OrganizationalUnitModel)CollectionView.CurrentItem;
				while (currentItem != null)
				{
					unitAndParentIds.Add(currentItem.Id);
					currentItem = currentItem.Parent;
				}
				return unitAndParentIds;
			}
		}

		#region INotifyCollectionChanged Members

		/// <summary>
		/// Backed by a private delegate so that RaiseResetCollectionEvent can invoke it.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add { collectionChanged += value; }
			remove { collectionChanged -= value; }
		}

		private void RaiseResetCollectionEvent()
		{
			if (!isRefreshing && roots != null && CollectionView != null)
			{
				// Persists the expanded ids before each reset so they survive the next reload.
				ExpandedNodes = roots.Descendants().Where(m => m.IsExpanded).Select(m => m.Id);
				// After the reset, reselects the stored unit, or falls back to the first item when
				// none is stored or the id is no longer in the tree.
				OrganizationalUnitModel selected = (LastSelectedId.HasValue) ?
					roots.Descendants().Where(m => m.Id == LastSelectedId.Value).FirstOrDefault() : null;
				if (collectionChanged != null)
				{
					collectionChanged.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
				}
				if (selected != null)
				{
					CollectionView.MoveCurrentTo(selected);
				}
				else
				{
					CollectionView.MoveCurrentToFirst();
				}
			}
		}

		#endregion

		/// <summary>
		/// Any expand or collapse rebuilds the whole flat list.
		/// </summary>
		public void UnitExpandStateChanged(OrganizationalUnitModel unit)
		{
			RaiseResetCollectionEvent();
		}

		/// <summary>
		/// Each yielded child is tested on its own, so a hidden child does not hide its expanded
		/// descendants.
		/// </summary>
		public IEnumerator<OrganizationalUnitModel> GetEnumerator()
		{
			if (roots != null)
			{
				foreach (OrganizationalUnitModel model in roots)
				{
					if (!HideEmptyUnits || model.HasDescendingResources)
					{
						yield return model;
						foreach (OrganizationalUnitModel child in EnumerateChildren(model))
						{
							if (!HideEmptyUnits || child.HasDescendingResources)
							{
								yield return child;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first pre-order that recurses only into expanded units: expanded A with children B
		/// (collapsed, holding C) and D yields B, then D.
		/// </summary>
		private IEnumerable<OrganizationalUnitModel> EnumerateChildren(OrganizationalUnitModel model)
		{
			if (model.IsExpanded && model.Children != null)
			{
				foreach (OrganizationalUnitModel child in model.Children)
				{
					yield return child;
					foreach (OrganizationalUnitModel sc in EnumerateChildren(child))
					{
						yield return sc;
					}
				}
			}
		}

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public NewOrganizationalUnitModel NewOrganizationalUnitModel
		{
			get { return this.newUnitModel; }
			set
			{
				this.newUnitModel = value;
				RaisePropertyChangedEvent("NewOrganizationalUnitModel");
			}
		}

		private void OnNewOuCommand()
		{
			// Reachable only through NewOuCommand, which requires newUnitModel to be set.
			this.newUnitModel.Show();
		}
	}
}
