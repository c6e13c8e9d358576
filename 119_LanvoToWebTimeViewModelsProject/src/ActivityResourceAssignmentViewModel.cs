/*
 * Links an activity to a resource with a percentage. CreateUnresolved keeps only the resource's
 * name, and the resource is looked up by that name once a project is attached. Setters raise
 * change events only when the value differs, and a new Resource is also reported to the owning
 * project.
 */
using System.Linq;
using System.Windows.Input;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels.Project
{
	public class ActivityResourceAssignmentViewModel : ViewModel, IProjectItem
	{
		private string initialResourceName;
		private ActivityViewModel activity;
		private ResourceViewModel resource;
		private double percentage;
		private ProjectViewModel project;

		/// <summary>
		/// Leaves the resource field null and stores the name; Resolve turns it into a resource
		/// when Project is later set.
		/// </summary>
		public static ActivityResourceAssignmentViewModel CreateUnresolved(string resourceName, double percentage)
		{
			return new ActivityResourceAssignmentViewModel
			{
				initialResourceName = resourceName,
				percentage = percentage,
			};
		}

		public ICommand DeleteCommand { get; private set; }

		public ActivityResourceAssignmentViewModel()
		{
			// The lambda reads Project when the command runs, not when it is built, so it deletes
			// from whatever project is attached at that moment.
			DeleteCommand = new DelegateCommand(() => Project.DeleteResourceAssignment(this));
		}

		/// <summary>
		/// Writes the resource field directly, so neither a Resource change event nor
		/// OnAssignmentsChanged fires for the initial lookup.
		/// </summary>
		private void Resolve()
		{
			if (initialResourceName != null)
			{
				// First throws if no resource in the project has this name, so the name must match
				// an existing resource.
				resource = Project.Resources.First(r => r.Name == initialResourceName);
				// Clearing the name makes the lookup happen at most once, even if Project changes
				// again.
				initialResourceName = null;
			}
		}

		public ActivityViewModel Activity
		{
			get { return activity; }
			set { if (activity != value) { activity = value; RaisePropertyChangedEvent("Activity"); } }
		}

		public ResourceViewModel Resource
		{
			get { return resource; }
			// The project is told about the change only while the assignment is attached to one.
			set { if (resource != value) { resource = value; RaisePropertyChangedEvent("Resource"); if (project != null) project.OnAssignmentsChanged(this); } }
		}

		public double Percentage
		{
			get { return percentage; }
			set { if (percentage != value) { percentage = value; RaisePropertyChangedEvent("Percentage"); } }
		}

		public ProjectViewModel Project
		{
			get { return project; }
			set
			{
				if (project != value)
				{
					project = value;
					RaisePropertyChangedEvent("Project");
					Resolve();
				}
			}
		}

		public string ProjectItemType
		{
			get { return "ActivityResourceAssignment"; }
		}
	}
}
