/*
 * Offers a name-sorted list of rights groups for selection, loaded asynchronously from a static
 * cache that every instance shares and the first constructor creates. The first read of
 * RightsGroups starts the load. When the load completes, the callback builds the items, optionally
 * puts an empty entry first, and sets the default collection view's current item. It then raises a
 * change notification. Current and GetRightsGroup read that current item.
 */
using System.Linq;
using System.Windows.Data;
using System.Collections.Generic;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using System;
using System.Runtime.Remoting.Services;


namespace LanvoTo.WebTime.ViewModels
{
	public class RightsGroupSelectorModel : ViewModel
	{
		static CachedModelCollection<RightsGroup> cachedRightsGroups;
		List<RightsGroupSelectorModelItem> rightsGroups;
		string nameToSelect;
		bool includeEmpty = false;

		public RightsGroupSelectorModel(ViewModel parent) : this(parent, false) { }

		public RightsGroupSelectorModel(ViewModel parent, bool includeEmpty) : base(parent)
		{
			if (cachedRightsGroups == null)
				cachedRightsGroups = new CachedModelCollection<RightsGroup>(
					() => BocifModel.Current.RightsGroups,
					r => r.GetAll(ViewPeriod.Always));

			this.includeEmpty = includeEmpty;
		}

		public List<RightsGroupSelectorModelItem> RightsGroups
		{
			get
			{
				Refresh();
				return rightsGroups;
			}
		}

		void Refresh()
		{
			// Loading starts only while the list is still null. Until the callback runs,
			// RightsGroups returns null.
			if (rightsGroups == null)
				DoAsyncWork(
					() => cachedRightsGroups.GetItems(),
					rs =>
					{
						this.rightsGroups = rs.OrderBy(r => r.Name).Select(r => new RightsGroupSelectorModelItem(this, r)).ToList();
						// The empty entry wraps a null group and is inserted after sorting, so it
						// always sits at position 0.
						if (this.includeEmpty)
							this.rightsGroups.Insert(0, new RightsGroupSelectorModelItem(this, null));
						// An unmatched name gives -1, which puts the view before its first item
						// and leaves Current null.
						if (nameToSelect != null)
							CollectionViewSource.GetDefaultView(this.rightsGroups).MoveCurrentToPosition(IndexOfName(nameToSelect));
						else
							CollectionViewSource.GetDefaultView(this.rightsGroups).MoveCurrentToFirst();
						RaisePropertyChangedEvent("RightsGroups");
					}
				);

		}
		 

		public RightsGroupSelectorModelItem Current
		{
			get
			{
				if (rightsGroups == null)
					return null;
				return (RightsGroupSelectorModelItem)CollectionViewSource.GetDefaultView(rightsGroups).CurrentItem;
			}
		}

		internal void MoveSelectionTo(RightsGroup rightsGroup)
		{
			// The name is read only in the load callback, so it steers the selection only if set
			// before the list loads.
			nameToSelect = rightsGroup.Name;
		}

		int IndexOfName(string name)
		{
			for (int i = 0; i < rightsGroups.Count; i++)
				if (rightsGroups[i].Name == name)
					return i;

			return -1;
		}

		internal RightsGroup GetRightsGroup()
		{
			if (Current == null)
				return null;
			// Returns a group that carries only the selected item's identifier.
			return new RightsGroup { Id = new [] { Current.Id } };
		}
	}

	public class RightsGroupSelectorModelItem : ViewModel
	{
		RightsGroup rightsGroup;

		public RightsGroupSelectorModelItem(ViewModel parent, RightsGroup rightsGroup)
			: base(parent)
		{
			this.rightsGroup = rightsGroup;
		}

		public Identifier Id
		{
			// A null group marks the empty entry, which has no identifier and shows a localized
			// placeholder name.
			get { return rightsGroup == null ? null : rightsGroup.Id.ToInternalIdentifier(); }
		}

		public string Name
		{
			get { return rightsGroup == null ? Localization.GetString("Text-NoRightsGroup") : rightsGroup.Name; }
		}

		public RightsGroup GetRightsGroup()
		{
			return new RightsGroup { Id = new[] { rightsGroup.Id.ToInternalIdentifier() } };
		}

		public override string ToString()
		{
			return Name;
		}

		public override bool Equals(object obj)
		{
			// Equality and hashing use the displayed name, so distinct groups with the same name
			// compare equal.
			return obj is RightsGroupSelectorModelItem && Name.Equals(((RightsGroupSelectorModelItem)obj).Name);
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}
	}
}
