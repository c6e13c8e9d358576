/*
 * Builds a tree of selector items that mirrors an organizational unit hierarchy, and records every
 * item in a caller-supplied index keyed by internal identifier. Create recurses through sub-units,
 * so children are built and indexed before their parent, and the parent constructor then links
 * them back through parent. Enumeration walks the tree depth-first, yielding each item before its
 * descendants. Changing IsExpanded pushes visibility down the subtree. Equality compares internal
 * identifiers and, as a side effect, copies unit data from a loaded item into a matching prototype
 * item.
 */
using System;
using System.Runtime.Remoting.Services;
using M3.Presentation.ViewModel;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using System.Collections;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
	public class OrganizationalUnitSelectorModelItem : ViewModel, IEnumerable<OrganizationalUnitSelectorModelItem>
	{
		List<OrganizationalUnitSelectorModelItem> subUnits;
		OrganizationalUnit unit;
		OrganizationalUnitSelectorModelItem parent;
		int depth;
		bool isExpanded;
		bool isVisible;
		bool isPrototype;
		DateTime? from;
		DateTime? to;

		/// <summary>
		/// Select is lazy, so the child items are created inside the constructor when it copies
		/// them into a list. The index entry for this unit is written only after its constructor
		/// returns. For root A with child B, B is indexed first, then A. A repeated identifier
		/// overwrites the earlier entry.
		/// </summary>
		public static OrganizationalUnitSelectorModelItem Create(ViewModel root,OrganizationalUnit unit, Dictionary<Identifier,OrganizationalUnitSelectorModelItem> index, int depth)
		{
			return index[unit.Id.ToInternalIdentifier()] = new OrganizationalUnitSelectorModelItem(root,unit, depth, unit.SubUnits.Select(ou => Create(root, ou, index, depth + 1)));
		}

		OrganizationalUnitSelectorModelItem(ViewModel root,OrganizationalUnit unit, int depth, IEnumerable<OrganizationalUnitSelectorModelItem> children)
			: base(root)
		{
			this.unit = unit;
			this.depth = depth;
			this.subUnits = new List<OrganizationalUnitSelectorModelItem>(children);

			foreach (var subunit in subUnits)
				subunit.parent = this;

			// The children already exist here, so each is made visible with its own expansion
			// state. The item's own IsVisible is not set.
			IsExpanded = true;
			this.from = unit.History == null ? null : unit.History.Items.GetEventTime<HistoricCreateEvent>();
			this.to = unit.History == null ? null : unit.History.Items.GetEventTime<HistoricDeleteEvent>();
		}

		/// <summary>
		/// Items built here have no sub-unit list, depth or history dates until TransferState fills
		/// them from an equal loaded item.
		/// </summary>
		public OrganizationalUnitSelectorModelItem(ViewModel parent, OrganizationalUnit unit, bool isPrototype) : base(parent)
		{
			if (unit == null)
				throw new ArgumentNullException("unit");
			this.unit = unit;
			this.isPrototype = isPrototype;
		}


		public OrganizationalUnit GetOrganizationalUnit()
		{
			return unit;
		}

		public OrganizationalUnit GetOrganizationalUnitId()
		{
			// The returned unit carries only the internal identifier and no other data.
			return new OrganizationalUnit() { Id = new Identifier[] { unit.Id.ToInternalIdentifier() } };
		}

		public string Name
		{
			get { return unit.Name; }
		}

		public int Depth
		{
			get 
			{
				// Scales the nesting level by 8, so a unit two levels below the root reports 16.
				return depth * 8;
			}
		}
		
		public List<OrganizationalUnitSelectorModelItem> SubUnits
		{
			get
			{
				return subUnits;
			}
		}

		public bool HasChildren
		{
			// The null check covers prototype items, whose list is never created.
			get { return subUnits != null && subUnits.Count > 0; }
		}
	
		public OrganizationalUnitSelectorModelItem Parent
		{
			get { return parent; }
		}

		public Identifier Id
		{
			get { return unit.Id.ToInternalIdentifier(); }
		}

		public DateTime? Created
		{
			get { return from; }
		}

		public DateTime? Deleted
		{
			get { return to; }
		}
		
		public IEnumerator<OrganizationalUnitSelectorModelItem> GetEnumerator()
		{
			yield return this;
			foreach (var subUnit in subUnits)
				foreach (var subsubunit in subUnit)
					yield return subsubunit;
		}

		private void SetParentExpandState(bool isExpanded)
		{
			// An expanded parent shows this item, and each child is then shown only if this item
			// is itself expanded. A collapsed parent hides the whole subtree, whatever each item's
			// own state.
			if (isExpanded)
			{
				IsVisible = true;
				foreach (var subUnit in subUnits)
					subUnit.SetParentExpandState(this.isExpanded);
			}
			else
			{
				IsVisible = false;
				foreach (var subUnit in subUnits)
					subUnit.SetParentExpandState(false);
			}
		}

		public bool IsExpanded
		{
			get
			{
				return isExpanded;
			}
			set
			{
				// Children are updated before the field changes. They use the new value passed in,
				// so the order does not affect the result.
				foreach (var subUnit in subUnits)
					subUnit.SetParentExpandState(value);
				isExpanded = value;
				RaisePropertyChangedEvent("IsExpanded");
			}
		}

		public bool IsVisible
		{
			get
			{
				return isVisible;
			}
			set
			{
				isVisible = value;
				RaisePropertyChangedEvent("IsVisible");
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			return Name;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is OrganizationalUnitSelectorModelItem))
				return false;

			var left = unit.Id.ToInternalIdentifier();
			var right = ((OrganizationalUnitSelectorModelItem)obj).unit.Id.ToInternalIdentifier();
			var result = left.Equals(right);

			// A successful comparison mutates whichever side is a prototype.
			if (result)
				TransferState((OrganizationalUnitSelectorModelItem)obj);

			return result;
		}

		private void TransferState(OrganizationalUnitSelectorModelItem that)
		{
			// If both sides are prototypes, this item receives the other item's state. If neither
			// is, nothing changes.
			if (this.isPrototype)
			{
				TransferState(that, this);
				return;
			}
			if (that.isPrototype)
			{
				TransferState(this, that);
				return;
			}
		}

		private void TransferState(OrganizationalUnitSelectorModelItem from, OrganizationalUnitSelectorModelItem to)
		{
			// The sub-unit list is shared by reference, not copied. Parent, expansion and
			// visibility are not transferred.
			to.subUnits = from.subUnits;
			to.unit = from.unit;
			to.depth = from.depth;
			to.isPrototype = false;
			to.from = from.from;
			to.to = from.to;
		}
		public override int GetHashCode()
		{
			// Hashes the same internal identifier that Equals compares, so equal items give equal
			// hashes.
			return unit.Id.ToInternalIdentifier().GetHashCode();
		}
	}
}
