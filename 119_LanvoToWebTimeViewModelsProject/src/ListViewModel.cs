/*
 * Base for project list items edited in place. The edit command, the finish command (enabled only
 * while editing) and losing list focus all go through the project, and the project sets IsEditing.
 * Setting IsEditing to true triggers focus on the edit field. Subclasses supply ProjectItemType
 * and may react to Project changes through OnProjectChanged.
 */
using System.Windows.Input;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels.Project
{
	public abstract class ListViewModel : ViewModel, IProjectItem
	{
		private ProjectViewModel project;
		private bool isEditing;

		public abstract string ProjectItemType { get; }

		public FocusTrigger EditFocusTrigger { get; private set; }
		public FocusTrigger ListFocusTrigger { get; private set; }

		public ICommand EditCommand { get; private set; }
		public ICommand FinishEditCommand { get; private set; }

		public ListViewModel()
		{
			EditCommand = new DelegateCommand(() => project.BeginEditListItem(this));
			FinishEditCommand = new DelegateCommand(() => project.EndEditListItem(this), () => IsEditing);
			EditFocusTrigger = new FocusTrigger();
			ListFocusTrigger = new FocusTrigger(null, OnLostFocus);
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
					OnProjectChanged();
				}
			}
		}

		protected virtual void OnProjectChanged()
		{

		}

		/// <summary>
		/// Ends editing only if an edit is active; otherwise it does nothing.
		/// </summary>
		private void OnLostFocus()
		{
			if (IsEditing)
			{
				project.EndEditListItem(this);
			}
		}

		public bool IsEditing
		{
			get { return isEditing; }
			// Internal, so only this assembly changes it. It raises the event and calls
			// FocusIfTrue on every set, even when the value is unchanged.
			internal set { isEditing = value; RaisePropertyChangedEvent("IsEditing"); EditFocusTrigger.FocusIfTrue(value); }
		}
	}
}
