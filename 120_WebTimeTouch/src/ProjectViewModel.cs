/*
 * Drives a touch screen project search and activity registration: on-screen key commands edit
 * SearchText, and each edit restarts an 800 ms timer so only a pause in typing sends a search. The
 * search fetches up to ten projects. Each project is turned into a tree of selectable activity
 * items. Choosing an activity sets SelectedActivity and enables registration. The register command
 * then creates an activity progress entry in the background and reports success or error through
 * the parent's touch model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace WebTimeTouch
{
	public class ProjectViewModel : ViewModel
	{
		#region CommandMethods
		
		#region Fields

		private ICommand _registerProjectCommand;
		private ICommand _clickKeyCommand;
		private ICommand _selectActivityCommand;
		/// <summary>
		/// Backing field for SearchText. Writing through the property, not the field, is what
		/// starts the delayed search.
		/// </summary>
		private string _serchText;
		private ObservableCollection<ProjectItemViewModel> _searchResult;
		private ActivityItemViewModel _selectedActivity;
		private DispatcherTimer _delayTimer;
		/// <summary>
		/// Snapshot of the search text taken when the timer was last restarted; the tick hands it
		/// to the delayed search.
		/// </summary>
		private string _delayedText;

		#endregion

		#region Constructors

		public ProjectViewModel(TouchEmployeeViewModel parent)
			: base(parent)
		{
			_searchResult = new ObservableCollection<ProjectItemViewModel>();
			_registerProjectCommand = new DelegateCommand(OnRegisterProjectCommand);
			_clickKeyCommand = new DelegateCommand<string>(OnClickKeyCommand);
			_selectActivityCommand = new DelegateCommand<ActivityItemViewModel>(OnSelectActivityCommand);

			// One timer is reused for debouncing: each text change stops and restarts it, so
			// typing "a", "ab", "abc" within 800 ms causes a single tick.
			_delayTimer = new DispatcherTimer(DispatcherPriority.DataBind);
			_delayTimer.Interval = TimeSpan.FromMilliseconds(800);
			_delayTimer.Tick += new EventHandler(DelayTimer_Tick);
		}

		#endregion

		#region Commands

		public ICommand RegisterProjectCommand
		{
			get { return _registerProjectCommand; }
		}

		public ICommand ClickKeyCommand
		{
			get { return _clickKeyCommand; }
		}

		public ICommand SelectActivityCommand
		{
			get { return _selectActivityCommand; }
		}
		#endregion

		#region Properties

		public string SearchText
		{
			get
			{
				return _serchText;
			}

			set
			{
				_serchText = value;
				RaisePropertyChangedEvent("SearchText");

				OnSearchTextChanged();
			}
		}

		public ObservableCollection<ProjectItemViewModel> SearchResult
		{
			get { return _searchResult; }
		}

		public ActivityItemViewModel SelectedActivity
		{
			get { return _selectedActivity; }
		}

		public bool AllowRegistration { get; set; }

		#endregion

		#region Action Methods

		private void OnRegisterProjectCommand()
		{
			// The parent panel is closed and put into a loading state before the background call
			// starts.
			if (_selectedActivity.Activity != null)
			{
				((TouchEmployeeViewModel)ParentModel).IsProjectOpen = false;
				((TouchEmployeeViewModel)ParentModel).TouchModel.SetState(TouchViewState.Loading, "Vänta..");
				DoAsyncWork(() =>
				{
					// The entry is stamped with the current time as its start and links only the
					// activity's Id, not the whole activity object.
					BocifModel.Current.ActivityProgress.Create(new ActivityProgress() { ResourceMembership = ((TouchEmployeeViewModel)ParentModel).ResourceMembership, Item = new Activity() { Id = _selectedActivity.Activity.Id }, StartOrTime = DateTime.Now });
				}, OnRegistrationCompleted, OnRegistrationError);
			}
		}

		private void OnRegistrationError(Exception e)
		{
			((TouchEmployeeViewModel)ParentModel).TouchModel.SetState(TouchViewState.SubmitRegistration, e.Message);
		}

		private void OnRegistrationCompleted()
		{
			((TouchEmployeeViewModel)ParentModel).TouchModel.SetState(TouchViewState.Idle, SR.GetString("Text-RegistrationSuccessful"), TimeSpan.FromSeconds(3));
			// Clearing the selection and AllowRegistration after success means a fresh activity
			// must be chosen before the next registration.
			_selectedActivity = null;
			AllowRegistration = false;
			RaisePropertyChangedEvent("SelectedActivity", "AllowRegistration");
		}

		private void OnSelectActivityCommand(ActivityItemViewModel activity)
		{
			_selectedActivity = activity;
			AllowRegistration = true;
			RaisePropertyChangedEvent("SelectedActivity", "AllowRegistration");
		}

		private void OnClickKeyCommand(string key)
		{
			if (key == "Backspace")
			{
				// Backspace on empty text does nothing; otherwise it drops the last character,
				// e.g. "abc" becomes "ab".
				if (!String.IsNullOrEmpty(SearchText))
				{
					SearchText = SearchText.Remove(_serchText.Length - 1);
				}
			} 
			else if (key == "Space")
			{
				// A space is only appended to non-empty text, so the search never starts with a
				// space.
				if (!String.IsNullOrEmpty(SearchText))
				{
					SearchText += " ";
				}
			}
			else
			{
				// Any other key string is appended as is.
				SearchText += key;
			}
		}

		private void OnSearchTextChanged()
		{
			if (_delayTimer.IsEnabled)
			{
				_delayTimer.Stop();
			}
			// Stored so the tick can later check that the text has not changed since this restart.
			_delayedText = _serchText;
			_delayTimer.Start();
		}

		private void DelayTimer_Tick(object sender, EventArgs e)
		{
			// Stopping first makes the timer fire once per pause rather than every 800 ms.
			_delayTimer.Stop();
			OnSearchTextChangedDelayed(_delayedText);
		}

		/// <summary>
		/// Searches only for text of two or more characters that still equals the current
		/// SearchText. Anything else clears the results, so deleting down to one character empties
		/// the list.
		/// </summary>
		private void OnSearchTextChangedDelayed(string text)
		{
			//search
			if (!String.IsNullOrEmpty(text) && text.Length > 1 && text == _serchText)
			{
				// The server query is capped at ten results and runs through DoAsyncWork, with
				// OnSearchComplete as the callback.
				DoAsyncWork<Project[]>(() => BocifModel.Current.Project.GetAll(null, "activity/activityitem|activity/project", new Dictionary<string, string>() { {"search",_serchText} , { "maxresult", "10" } }), OnSearchComplete);
			}
			else
			{
				_searchResult.Clear();
				RaisePropertyChangedEvent("SearchResult");
			}
		}

		private void OnSearchComplete(Project[] projects)
		{
			// Results are cleared even when projects is null, so a null reply leaves an empty
			// list.
			_searchResult.Clear();

			if(projects != null)
			{
				foreach(var item in projects)
				{
					var vm = new ProjectItemViewModel();
					vm.Name = item.Name;
					vm.Project = item;
					// The project's first activity is treated as the root, and its sub-activities
					// become the selectable items. If it has none, the root itself is offered with
					// just the project name, so the project can still be registered.
					vm.Activities = item.Activities[0].SubActivities.Select(a => GetSubActivities(a)).ToList();
					//If none found attempt to register the project
					if(!vm.Activities.Any())
						vm.Activities.Add(GetSubActivities(item.Activities[0], false));
					_searchResult.Add(vm);
				}
			}

			RaisePropertyChangedEvent("SearchResult");
		}

		/// <summary>
		/// Builds an item and recurses through all sub-activities. NameWithProject walks up the
		/// parents until it reaches a project: for project P and chain P &gt; A &gt; B, item B gets
		/// "P - A - B". With nameCombine false it is just "P".
		/// </summary>
		private ActivityItemViewModel GetSubActivities(Activity activity, bool nameCombine = true)
		{
			var result = new ActivityItemViewModel();

			result.Name = activity.Name;
			result.NameWithProject = activity.Project.Name;
			if(nameCombine)
			{
				var name = activity.Name;
				for(var item = activity.ParentActivity; item != null && !item.IsProject; item = item.ParentActivity)
				{
					name = item.Name + " - " + name;
				}
				result.NameWithProject += " - " + name;
			}
			result.Activity = activity;
			result.Activities = activity.SubActivities.Select(a => GetSubActivities(a)).ToList();
			
			return result;
		}

		#endregion
		#endregion
	}

	#region Child Classes

	public class ProjectItemViewModel : ViewModel
	{
		public Project Project { get; set; }
		public string Name { get; set; }
		public List<ActivityItemViewModel> Activities { get; set; }
	}

	public class ActivityItemViewModel : ViewModel
	{
		public Activity Activity { get; set; }
		public string Name { get; set; }
		public List<ActivityItemViewModel> Activities { get; set; }
		public string NameWithProject { get; set; }
	}

	#endregion
}
