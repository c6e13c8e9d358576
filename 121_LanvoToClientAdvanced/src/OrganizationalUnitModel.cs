/*
 * Wraps organizational unit data in a tree of view models, which CreateModels builds recursively
 * with each node's parent and depth. Each node caches resource sums over its own subtree, reads
 * its attest summary through a separate view model, and builds its path text by walking up through
 * its parents. An extension method flattens the tree depth first, and two small data classes carry
 * a selected unit's identity.
 */
using System.Linq;
using System.Collections.Generic;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
	public class OrganizationalUnitModel : ViewModel
	{
		public const string PathSeparator = " · ";

		private List<OrganizationalUnitModel> children;

		private OrganizationalUnit unit;
		private OrganizationalUnitModel parent;
		private OrganizationalUnitAttestViewModel attests;

		private int depth;
		private bool isExpanded;
		private int id;

		/// <summary>
		/// Filled on the first read of the matching property and kept from then on, so each later
		/// read costs nothing.
		/// </summary>
		private int? descendingResourceCount, totalDescendingResourceCount;

		/// <summary>
		/// Builds the tree depth first. Each sub-unit gets the new model as parent and depth + 1,
		/// so top-level units passed with depth 0 give their sub-units depth 1. Units with null or
		/// empty SubUnits keep Children null.
		/// </summary>
		public static List<OrganizationalUnitModel> CreateModels(
			OrganizationHierarchyModel hierarchy,
			OrganizationalUnitModel parent,
			OrganizationalUnit[] units,
			int depth)
		{
			var models = new List<OrganizationalUnitModel>();
			OrganizationalUnitModel org;
			foreach (var u in units)
			{
				org = new OrganizationalUnitModel(hierarchy, parent, u, depth);
				models.Add(org);
				if (u.SubUnits != null && u.SubUnits.Length > 0)
				{
					org.Children = CreateModels(hierarchy, org, u.SubUnits, depth + 1);
				}
			}
			return models;
		}

		public OrganizationalUnitModel(OrganizationHierarchyModel hierarcy,
			OrganizationalUnitModel parent,
			OrganizationalUnit unit, int depth) : base(hierarcy)
		{
			this.unit = unit;
			this.depth = depth;
			this.parent = parent;
			// If the unit's Id does not convert to an internal int, Value on the empty result
			// throws and construction fails.
			id = unit.Id.ToInternalInt().Value;

			// Without a summary, Attests stays null, so callers must check it before use.
			if (unit.WorkdayIntervalAdministrationSummary != null)
			{
				attests = new OrganizationalUnitAttestViewModel(this,
					unit.WorkdayIntervalAdministrationSummary);
			}
		}

		public int Id
		{
			get { return id; }
		}

		public List<OrganizationalUnitModel> Children
		{
			get { return children; }
			private set { children = value; }
		}

		public OrganizationalUnitModel Parent
		{
			get { return parent; }
		}

		public OrganizationHierarchyModel Hierarchy
		{
			get { return (OrganizationHierarchyModel)ParentModel; }
		}

		public bool IsExpanded
		{
			get { return isExpanded; }
			// The event and the hierarchy notification fire even when the value has not changed.
			set
			{
				isExpanded = value;
				RaisePropertyChangedEvent("IsExpanded");
				Hierarchy.UnitExpandStateChanged(this);
			}
		}

		public string Name
		{
			get { return unit.Name; }
		}

		public bool HasChildren
		{
			get { return children != null && children.Count > 0; }
		}

		public int Depth
		{
			get { return depth; }
		}

		public int? ResourceCount
		{
			get
			{
				if (unit.Statistics == null || !unit.Statistics.PrimaryResourceCountSpecified)
				{
					return null;
				}
				else
				{
					return unit.Statistics.PrimaryResourceCount;
				}
			}
		}

		public int? TotalResourceCount
		{
			get
			{
				if (unit.Statistics == null || !unit.Statistics.ResourceCountSpecified)
				{
					return null;
				}
				else
				{
					return unit.Statistics.ResourceCount;
				}
			}
		}

		public int? DescendingResourceCount
		{
			get
			{
				if (descendingResourceCount == null)
				{
					// Adds the unit's own count, with null as 0, to each child's recursive sum.
					// For example, own 3 with children giving 2 and null yields 5.
					descendingResourceCount = ResourceCount.GetValueOrDefault() + Children.EmptyIfNull().Sum(c => c.DescendingResourceCount.GetValueOrDefault());
				}
				// After the sum is cached the result is never null: a zero sum comes back as 0.
				return descendingResourceCount.GetValueOrDefault() != 0 ? descendingResourceCount : 0;
			}
		}

		public int? TotalDescendingResourceCount
		{
			get
			{
				if (totalDescendingResourceCount == null)
				{
					totalDescendingResourceCount = TotalResourceCount.GetValueOrDefault() + Children.EmptyIfNull().Sum(c => c.TotalDescendingResourceCount.GetValueOrDefault());
				}
				return totalDescendingResourceCount.GetValueOrDefault() != 0 ? totalDescendingResourceCount : 0;
			}
		}

		public string ResourceCountText
		{
			get { return string.Format(Localization.GetString("Text-Label-NumberOfResources"), ResourceCount.GetValueOrDefault()); }
		}

		public string DescendingResourceCountText
		{
			get { return string.Format(Localization.GetString("Text-Label-NumberOfDescendingResources"), DescendingResourceCount.GetValueOrDefault()); }
		}

		public bool HasDescendingResources
		{
			// Tests the total counts, not the primary ones, so a subtree can report resources
			// while DescendingResourceCount is 0.
			get { return TotalDescendingResourceCount.GetValueOrDefault() > 0; }
		}

		public string Subsidiary
		{
			get { return unit.Subsidiary == null ? null : unit.Subsidiary.Name; }
		}

		public string CostCentre
		{
			get { return unit.CostCentre == null ? null : unit.CostCentre.Name; }
		}

		public bool IsAttestUnit
		{
			get { return unit.IsAttestUnit; }
		}

		public bool IsSelfAttestUnit
		{
			get { return unit.IsSelfAttestUnit; }
		}

		public OrganizationalUnitAttestViewModel Attests
		{
			get { return attests; }
		}

		public string Path
		{
			get
			{
				var path = new System.Text.StringBuilder();
				// Walks up to the root and prepends each name, adding a separator only when a
				// higher unit exists. For example, North under Sales under Root gives "Root ·
				// Sales · North" with no leading separator.
				for (var parent = this; parent != null; parent = parent.parent)
				{
					path.Insert(0, parent.Name);
					if (parent.parent != null)
					{
						path.Insert(0, OrganizationalUnitModel.PathSeparator);
					}
				}
				return path.ToString();
			}
		}

		public override string ToString()
		{
			return string.Format("OrganizationalUnit: {0} {1}", id, unit.Name);
		}
	}

	public static class OrganizationalUnitModelExtensions
	{
		/// <summary>
		/// Yields each model before its children, recursively, so the given models are included.
		/// Null input yields nothing.
		/// </summary>
		public static IEnumerable<OrganizationalUnitModel> Descendants(
			this IEnumerable<OrganizationalUnitModel> models)
		{
			if (models != null)
			{
				foreach (var model in models)
				{
					yield return model;
					if (model.Children != null)
					{
						foreach (var d in model.Children.Descendants())
						{
							yield return d;
						}
					}
				}
			}
		}
	}

	public class OrganizationalUnitAttestViewModel : ViewModel
	{
		private WorkdayIntervalAdministrationSummary attests;
		/// <summary>
		/// When set, Attest reports only the summary entry for this unit id. When null, which is
		/// how the unit model builds it, Attest combines every entry.
		/// </summary>
		private int? ouid;

		public OrganizationalUnitAttestViewModel(ViewModel parent,
			WorkdayIntervalAdministrationSummary attests, int? ouid = null) : base(parent)
		{
			this.attests = attests;
			this.ouid = ouid;
		}

		public Fulfillment Approval
		{
			get
			{
				return GetLevel(attests.Approval.Approved, attests.Approval.Unapproved);
			}
		}

		public Fulfillment SelfAttest
		{
			get
			{
				return GetLevel(attests.SelfAttest.Attested, attests.SelfAttest.Unattested);
			}
		}

		public Fulfillment Attest
		{
			get
			{
				WorkdayIntervalAttestSummary attest;
				if (ouid != null)
				{
					// Takes the first entry whose unit id matches. If none matches, the result
					// falls through to None.
					attest = attests.Attest.EmptyIfNull().Where(a => a.OrganizationalUnit.Id.ToInternalInt().Value == ouid.Value).FirstOrDefault();
					if (attest != null)
					{
						return GetLevel(attest.Attested, attest.Unattested);
					}
				}
				else if (attests.Attest != null)
				{
					// Sums across all entries before rating, so 3+1 attested and 0+2 unattested
					// gives Partial.
					return GetLevel(attests.Attest.Sum(a => a.Attested), attests.Attest.Sum(a => a.Unattested));
				}
				return Fulfillment.None;
			}
		}

		public Fulfillment Payroll
		{
			get
			{
				return GetLevel(attests.Payroll.Processed, attests.Payroll.Unprocessed);
			}
		}

		/// <summary>
		/// Rates the counts as a whole. For example, (0,0) gives None, (0,4) gives Unfulfilled,
		/// (4,0) gives Fulfilled and (3,2) gives Partial.
		/// </summary>
		private static Fulfillment GetLevel(int fulfilled, int unfulfilled)
		{
			var all = fulfilled + unfulfilled;
			if (all == 0)
			{
				return Fulfillment.None;
			}
			else if (fulfilled == 0)
			{
				return Fulfillment.Unfulfilled;
			}
			else if (fulfilled == all)
			{
				return Fulfillment.Fulfilled;
			}
			else
			{
				return Fulfillment.Partial;
			}
		}
	}

	public class SelectOrganizationalUnitViewstateCommand
	{
		public int Id { get; set; }
	}

	/// <summary>
	/// Holds only the id, name and subsidiary text of a chosen unit, with no link back to its
	/// model.
	/// </summary>
	public class SelectedOrganizationalUnit
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public string Subsidiary { get; set; }

		public override string ToString()
		{
			return string.Format("Selected OrganizationalUnit: {0} {1}", Id, Name);
		}
	}
}
