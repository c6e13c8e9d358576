/*
 * Wraps each ProjectStatus value with a name and a localization key for display. GetTypes yields
 * the four statuses in a fixed order, and the two converters map by name or by enum value, falling
 * back to Active. Equality and the hash code depend only on Id, so separately created instances of
 * the same status compare equal and a stored selection matches an item from GetTypes. ToString
 * supplies the localized display text.
 */
using System.Collections.Generic;
using System.Text;

using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
	public	class ProjectStatusViewModel
	{
		/// <summary>
		/// A lazy iterator: every enumeration creates new instances, in the order Active, Inactive,
		/// Cancelled, Completed.
		/// </summary>
		public static IEnumerable<ProjectStatusViewModel> GetTypes()
		{
			yield return new ProjectStatusViewModel() { Name = "Active",	LocalizationKey = "Text-ProjectStatus-Active", Id = ProjectStatus.Active };
			yield return new ProjectStatusViewModel() { Name = "Inactive",	LocalizationKey = "Text-ProjectStatus-Inactive", Id = ProjectStatus.Inactive };
			yield return new ProjectStatusViewModel() { Name = "Cancelled", LocalizationKey = "Text-ProjectStatus-Cancelled", Id = ProjectStatus.Cancelled };
			yield return new ProjectStatusViewModel() { Name = "Completed", LocalizationKey = "Text-ProjectStatus-Completed", Id = ProjectStatus.Completed };
		}

		/// <summary>
		/// Maps by Name, not by Id. A null or unknown name gives Active, but view itself must be
		/// non-null.
		/// </summary>
		public static ProjectStatus ConvertToBocif(ProjectStatusViewModel view)
		{
			switch (view.Name)
			{
				case "Active":		return ProjectStatus.Active;
				case "Inactive":	return ProjectStatus.Inactive;
				case "Cancelled":	return ProjectStatus.Cancelled;
				case "Completed":	return ProjectStatus.Completed;
				default:			return ProjectStatus.Active;
			}
		}

		/// <summary>
		/// Any value outside the four listed cases gives an Active view model.
		/// </summary>
		public static ProjectStatusViewModel ConvertFromBocif(ProjectStatus type)
		{
			switch (type)
			{
				case ProjectStatus.Inactive:
					return new ProjectStatusViewModel { Name = "Inactive",	LocalizationKey = "Text-ProjectStatus-Inactive", Id = ProjectStatus.Inactive };
				case ProjectStatus.Active:
					return new ProjectStatusViewModel { Name = "Active",	LocalizationKey = "Text-ProjectStatus-Active",	Id=ProjectStatus.Active };
				case ProjectStatus.Completed:
					return new ProjectStatusViewModel { Name = "Completed", LocalizationKey = "Text-ProjectStatus-Completed",	Id = ProjectStatus.Completed };
				case ProjectStatus.Cancelled:
					return new ProjectStatusViewModel { Name = "Cancelled", LocalizationKey = "Text-ProjectStatus-Cancelled",	Id = ProjectStatus.Cancelled };
				default:
					return new ProjectStatusViewModel { Name = "Active",	LocalizationKey = "Text-ProjectStatus-Active",	Id = ProjectStatus.Active };
			}
        }

        public string Name { get; set; }
        public string LocalizationKey { get; set; }
        public ProjectStatus Id { get; set; }

		public override string ToString()
		{
			// The display text is looked up by LocalizationKey, so the Name field is never shown.
			return Localization.GetString(LocalizationKey);
		}

		/// <summary>
		/// Equals the enum's integer value, which keeps it consistent with Equals comparing Id.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)Id;
		}

		public override bool Equals(object obj)
		{
			return obj is ProjectStatusViewModel && ((ProjectStatusViewModel)obj).Id == Id;
		}
	}
}
