/*
 * Shows the projects of the selected organizational unit and salary period, and reloads them in
 * the background when the unit, the period, a hide preference or a project changes. OnRefresh
 * turns the hide preferences into an include string and fetches the unit through BocifModel.
 * OnOrganizationalUnitLoaded drops results for a unit that is no longer selected, then rebuilds
 * the list and restores the selection. The selected id is stored in Preferences, and
 * RaiseCurrentProjectChangedEvent broadcasts it through ViewState. _suspendRefreshEvent and the
 * collection's IsReplacing flag stop the view's CurrentChanged from broadcasting while a reload is
 * setting the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows.Input;
using PRITANEX.Localization;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
	// OrganizationProjectViewModel is a child of OrganizationViewModel.
	// RESPONSIBILITIES
	//  1) When the organizational unit or salary period changes:
	//     Retrieves list of projects from BOCIF model and shows them in
	//     a list.
	//  2) When user selects new project, the new selection is communicated
	//     to the other view models.
	//  3) Provides commands for creating, editing and deleting projects.

    public class OrganizationProjectViewModel : ViewModel
	{
        /// <summary>
        /// Holds the last unit that matched the current id, or null when that load returned no
        /// unit.
        /// </summary>
        private OrganizationalUnit _organizationalUnit;
        /// <summary>
        /// Backing list for the view; each load replaces its contents as a whole rather than
        /// updating items one by one.
        /// </summary>
        private BulkObservableCollection<ProjectListViewModel> _projects;
        /// <summary>
        /// Default view over _projects, sorted by Name and filtered by the search text; its current
        /// item is the on-screen selection.
        /// </summary>
        private ListCollectionView _projectsView;
        /// <summary>
        /// The period bounds are set only by SalaryPeriodInterval changes; before the first one
        /// they keep default(DateTime).
        /// </summary>
        private DateTime _periodStart;
        private DateTime _periodEnd;

        private NewProjectViewModel _newProject;
        /// <summary>
        /// Holds the last selection broadcast by this class and starts with a null id; the edit
        /// command and SelectedProjectId read it, not the stored preference.
        /// </summary>
        private SelectedProjectChangedMessage _lastNotifiedProject;

        /// <summary>
        /// Stays null until a unit is selected; while it is null OnRefresh does nothing and every
        /// command with a predicate is disabled.
        /// </summary>
        private int? _currentOuId;
        /// <summary>
        /// Set while a load replaces the list and restores the selection, so that
        /// OnCurrentProjectChanged stays quiet.
        /// </summary>
        private bool _suspendRefreshEvent;
        /// <summary>
        /// Set after the first broadcast of a non-null id and never cleared; from then on, an
        /// unchanged id is not broadcast again.
        /// </summary>
        private bool _isReRefresh;
        private string _currentDescription;
        private string _projectSearchText;

		public OrganizationProjectViewModel(ViewModel parent)
            :base(parent, false)
		{
            _projects = new BulkObservableCollection<ProjectListViewModel>();
            // GetDefaultView returns the view that bindings to _projects use, so the sort and
            // filter set here also shape the bound list.
            _projectsView = (ListCollectionView)CollectionViewSource.GetDefaultView(_projects);
            _projectsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            // The filter hides items only in the view; _projects and the list message still carry
            // every loaded project.
            _projectsView.Filter = OnFilterProject;

            // One create dialog is reused for every Create command, and each save through it
            // triggers a reload.
            _newProject = new NewProjectViewModel(this, false, null);
            _newProject.ProjectCreated += (s, a) => OnProjectCreated();

            _lastNotifiedProject = new SelectedProjectChangedMessage();

            // Create, delete and refresh need a selected unit and no running work, and delete also
            // needs a stored project id; edit has no predicate.
            CreateProjectCommand = new DelegateCommand(() => _newProject.Show(), IsValidAndNotBusy);
            DeleteProjectCommand = new DelegateCommand(OnDeleteProject, IsValidNotBusyAndHasSelection);
            EditProjectCommand = new DelegateCommand(OnEditProjectCommand);
            RefreshCommand = new DelegateCommand(OnRefresh, IsValidAndNotBusy);

            // Fires for user selection and also for the MoveCurrentTo calls made during a reload.
            _projectsView.CurrentChanged += OnCurrentProjectChanged;

            _projectSearchText = "";

            // These handlers update the unit id or the period and then call OnRefresh.
            ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
            ViewState.RegisterOnChanged<SelectedOrganizationalUnit>(OnOrganizationalUnitChanged);
		}


		public ICommand CreateProjectCommand { get; private set; }
        public ICommand DeleteProjectCommand { get; private set; }
        public ICommand EditProjectCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }

        private void OnEditProjectCommand()
        {
            // Nothing is edited if no loaded project has the last notified id, for example after it
            // was filtered out by a refresh.
            ProjectListViewModel projectViewModel = _projects.FirstOrDefault(o => o.Id == _lastNotifiedProject.ProjectId);
            if (projectViewModel == null)
                return;
            // A fresh dialog in edit mode is built for each edit and filled from the list item,
            // using the project's own parent unit.
            NewProjectViewModel cvm = new NewProjectViewModel(this, true, projectViewModel.ParentUnit);
            cvm.Id = projectViewModel.Id.Value;
            cvm.Name = projectViewModel.Name;
            cvm.Description = projectViewModel.Description;
            cvm.TerminalCode = projectViewModel.TerminalCode;
            // ProjectListViewModel already turns an unset start or end into DateTime.MinValue or
            // MaxValue.
            cvm.StartDate = projectViewModel.From.HasValue ? projectViewModel.From.Value : DateTime.MinValue;
            cvm.EndDate = projectViewModel.To.HasValue ? projectViewModel.To.Value : DateTime.MaxValue;
            cvm.IsHidden = projectViewModel.IsHidden;
            // After a save, other view models are told of the update first, and then this list
            // reloads.
            cvm.ProjectCreated += delegate
            {
                ViewState.RaiseOnChanged<ProjectUpdatedMessage>(this, new ProjectUpdatedMessage("Project updated"));
                OnRefresh();
            };
            cvm.Status = projectViewModel.Status;
            cvm.Show();
        }

        private bool IsValidAndNotBusy()
        {
            return _currentOuId.HasValue && !IsBusy;
        }

        private bool IsValidNotBusyAndHasSelection()
        {
            // The selection test reads the stored preference, which can hold an id that is not in
            // the current list.
            return _currentOuId.HasValue && !IsBusy && LastSelectedProject.ProjectId.HasValue;
        }


        /// <summary>
        /// Every read of the getter builds a new message from Preferences, so comparisons rely on
        /// the overridden Equals. A null message or a null ProjectId leaves the stored id as it
        /// was.
        /// </summary>
        private SelectedProjectChangedMessage LastSelectedProject
        {
            get
            {
                return new SelectedProjectChangedMessage
                {
                    ProjectId = Preferences.GetValueOrDefault<int?>("OrganizationProjects_LastSelectedProjectId")
                };
            }

            set
            {
                if (value != null)
                {
                    if (value.ProjectId != null)
                    {
                        Preferences.SetValue<int?>("OrganizationProjects_LastSelectedProjectId", value.ProjectId);
                    }
                }
            }
        }

        /// <summary>
        /// Both bounds are kept even when no unit is selected, so the next refresh after a unit is
        /// chosen uses them.
        /// </summary>
        private void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
		{
			_periodStart = args.NewValue.Start;
			_periodEnd = args.NewValue.End;
            OnRefresh();
		}

        /// <summary>
        /// The new id may be null, which disables the commands; replies to earlier requests are
        /// then discarded by the id check in OnOrganizationalUnitLoaded.
        /// </summary>
        private void OnOrganizationalUnitChanged(object sender, ViewStateChangedEventArgs<SelectedOrganizationalUnit> args)
        {
            _currentOuId = args.NewValue.Id;
            OnRefresh();
        }

        private void OnCurrentProjectChanged(object sender, EventArgs args)
        {
            // CurrentItem is null when the view has no current item, and that becomes a message
            // with a null id.
            var currentProject = (ProjectListViewModel)((ICollectionView)sender).CurrentItem;

            if (!_projects.IsReplacing && !_suspendRefreshEvent)
                RaiseCurrentProjectChangedEvent(currentProject);
        }

        private void RaiseCurrentProjectChangedEvent(ProjectListViewModel selected)
        {
            var newValue = new SelectedProjectChangedMessage { ProjectId = selected != null ? selected.Id : null };

            // The broadcast is skipped only when a non-null id was already notified, a reload has
            // happened, and the stored id equals the new one. Example: last notified 7, stored 7,
            // new 7 gives no broadcast; a new id of 9 is broadcast.
            if (!_lastNotifiedProject.ProjectId.HasValue || !_isReRefresh || !LastSelectedProject.Equals(newValue))
            {
                // The assignment stores the id in Preferences before the same message is
                // broadcast.
                ViewState.RaiseOnChanged<SelectedProjectChangedMessage>(this, LastSelectedProject = newValue);

                _lastNotifiedProject = newValue;
                if (newValue.ProjectId != null)
                    _isReRefresh = true;
                UpdateCurrentDescription();
            }
            // This is raised even when the broadcast was skipped.
            this.RaisePropertyChangedEvent("SelectedProjectId");
        }
            
        private void OnDeleteProject()
        {
			if (ViewService.GetService<IMessageBoxService>().ShowOkCancel(this, Localization.GetString("Text-Message-ProjectWillBePermanentlyRemoved")) == System.Windows.MessageBoxResult.OK)
			{
                // The project to delete comes from the stored preference, not from the view's
                // current item.
                Identifier projectId= LastSelectedProject.ProjectId.ToIdentifier();

                DoAsyncWork(() =>
                {
                    BocifModel.Current.Project.Delete(projectId.ToString());
                }, 
                    OnProjectDeleted);
		    }
        }

        /// <summary>
        /// A reload after a delete will not find the deleted id, so SetSelectionToLastOrFirst falls
        /// back to the first project.
        /// </summary>
        private void OnProjectDeleted()
        {
       		ViewState.RaiseOnChanged<ProjectUpdatedMessage>(this, new ProjectUpdatedMessage("Project deleted"));
            OnRefresh();
        }

        private void OnProjectCreated()
        {
            ViewState.RaiseOnChanged<ProjectUpdatedMessage>(this, new ProjectUpdatedMessage("Project created"));
            OnRefresh();
        }

        private void OnRefresh()
        {
            if (_currentOuId.HasValue)
            {
                // The id and the period are captured now, so the callback can tell whether the
                // user switched units in the meantime.
                int queriedId = _currentOuId.Value;
                string identifier = _currentOuId.ToString();
                
                var viewPeriod = new ViewPeriod(_periodStart, _periodEnd);

                // Example: with HideHiddenProjects and HideCompletedProjects on, the string
                // becomes
                // "project;includeparentouprojects=true;hidehidden=true;hidecompleted=true".
                string include = "project;includeparentouprojects=true";
                if (HideAutoGeneratedProjects)
                    include += ";hideautogenerated=true";
                if (HideHiddenProjects)
                    include += ";hidehidden=true";
                if (HideInactiveProjects)
                    include += ";hideinactive=true";
                if (HideCancelledProjects)
                    include += ";hidecancelled=true";
                if (HideCompletedProjects)
                    include += ";hidecompleted=true";

                // The fetched unit is passed on together with the id it was requested for.
                DoAsyncWork(
                    () => BocifModel.Current.OrganizationalUnits.Get(identifier, viewPeriod, include),
                    ou => OnOrganizationalUnitLoaded(ou, queriedId, viewPeriod)
                );
            }
        }
        
        private void OnOrganizationalUnitLoaded(OrganizationalUnit ou, int queriedId, ViewPeriod viewPeriod)
        {
            // If unit 5 was requested but the user has since switched to unit 8, this reply is
            // ignored and the reply for unit 8 is awaited.
            if (_currentOuId != queriedId || !_currentOuId.HasValue)
                return; // skip old data model -- we need to wait until correct one has been loaded

            _organizationalUnit = ou;

            if (ou != null)
            {
                try
                {
                    _suspendRefreshEvent= true;

                    // Projects are gathered from the unit and all of its descendants, skipping
                    // units with no Projects list, and every item gets the loaded unit's Path.
                    _projects.ReplaceWithRange(
                                 ou.DescendantsAndSelf()
                                   .Where(o => o.Projects != null)
                                   .SelectMany(o => o.Projects.Select(p => new ProjectListViewModel(this, p, ou.Path))));

                    // Runs inside the suspended block, so restoring the stored selection is not
                    // announced either; only a fall back to the first project is announced there.
                    // Otherwise the announcement comes from UpdateCurrentDescription and the list
                    // message below.
                    SetSelectionToLastOrFirst();
                }
                finally
                {
                    _suspendRefreshEvent= false;
                }

                // Sort and filter are applied again once the replacement has finished.
                _projectsView.Refresh();
            }
            else
            {
                // No unit loaded means an empty list and no selection.
                _projects.Clear();
            }

            // Listeners get a copy of the whole unfiltered list, even where the search filter
            // hides some of its items.
            ViewState.RaiseOnChanged<List<ProjectListViewModel>>(this, _projects.ToList());
            UpdateCurrentDescription();
        }

        /// <summary>
        /// Prefers the stored id and otherwise takes the first item in sorted, filtered order. If
        /// the filter hides every item, the broadcast carries a null id.
        /// </summary>
        private void SetSelectionToLastOrFirst()
        {
            if (_projects.Count > 0)
            {
                // The stored id is searched in the full list, not only among the items the view
                // shows.
                ProjectListViewModel o = _projects.Where(p => p.Id == LastSelectedProject.ProjectId).FirstOrDefault();
                if (o != null)
                    _projectsView.MoveCurrentTo(o);
                else
                {
                    _projectsView.MoveCurrentToFirst();
                    RaiseCurrentProjectChangedEvent((ProjectListViewModel)_projectsView.CurrentItem);
                }
            }
            else
            {
                // This assignment has a null id, so the setter leaves the stored id unchanged.
                LastSelectedProject = new SelectedProjectChangedMessage();
            }
        }

        /// <summary>
        /// Looks the stored id up in the full list, including items the filter hides, and shows
        /// that project's Name, or null when it is not found.
        /// </summary>
        private void UpdateCurrentDescription()
        {
            var projectId = LastSelectedProject.ProjectId;
            var currentProject = projectId != null && _projects != null
                ? _projects.FirstOrDefault(p => p.Id == projectId)
                : null;

            // Always notify description changes, even if the value is the same just
            // because the item has been deleted
            CurrentDescription = currentProject != null
                ? currentProject.Name
                : null;
        } 
    
    
        private bool OnFilterProject(object item)
        {
            ProjectListViewModel proj = (ProjectListViewModel)item;

            // Case-insensitive substring match done by lowering both sides; an empty search text
            // matches every project.
            return proj.Name.ToLower().Contains(_projectSearchText.ToLower());
        }
        
        public OrganizationResourceViewModel ResourceViewModel
        {
            // The parent passed to the constructor must be an OrganizationViewModel, or this cast
            // throws.
            get { return ((OrganizationViewModel)ParentModel).ResourceViewModel; }
        }

		public string CurrentDescription
		{
			get
			{
				return _currentDescription;
			}
			private set
			{
                // Change is raised on every set, even when the value is the same.
                _currentDescription = value;
				this.RaisePropertyChangedEvent("CurrentDescription");
			}
		}

		public BulkObservableCollection<ProjectListViewModel> Projects
		{
			get { return _projects; }
		}

		public ListSortDirection? NameColumnSortDirection
		{
			get
			{
				return Preferences.GetValueOrDefault<ListSortDirection?>("OrganizationProjects_NameColumnSortDirection");
			}
			set
			{
				Preferences.SetValue<ListSortDirection?>("OrganizationProjects_NameColumnSortDirection", value);
			}
		}

        /// <summary>
        /// Each Hide setter stores its value, raises the change and reloads; OnRefresh turns each
        /// value into an include flag.
        /// </summary>
        public bool HideAutoGeneratedProjects
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("OrganizationProjects_HideAutoGenerated");
            }
            set
            {
                Preferences.SetValue<bool>("OrganizationProjects_HideAutoGenerated", value);
                this.RaisePropertyChangedEvent("HideAutoGeneratedProjects");
                OnRefresh();
            }
        }

        public bool HideHiddenProjects
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("OrganizationProjects_HideHiddenProjects");
            }
            set
            {
                Preferences.SetValue<bool>("OrganizationProjects_HideHiddenProjects", value);
                this.RaisePropertyChangedEvent("HideHiddenProjects");
                OnRefresh();
            }
        }

        public bool HideInactiveProjects
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("OrganizationProjects_HideInactiveProjects");
            }
            set
            {
                Preferences.SetValue<bool>("OrganizationProjects_HideInactiveProjects", value);
                this.RaisePropertyChangedEvent("HideInactiveProjects");
                OnRefresh();
            }
        }

		public bool HideCancelledProjects
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("OrganizationProjects_HideCancelledProjects");
            }
            set
            {
                Preferences.SetValue<bool>("OrganizationProjects_HideCancelledProjects", value);
                this.RaisePropertyChangedEvent("HideCancelledProjects");
                OnRefresh();
            }
        }

		public bool HideCompletedProjects
        {
            get
            {
                return Preferences.GetValueOrDefault<bool>("OrganizationProjects_HideCompletedProjects");
            }
            set
            {
                Preferences.SetValue<bool>("OrganizationProjects_HideCompletedProjects", value);
                this.RaisePropertyChangedEvent("HideCompletedProjects");
                OnRefresh();
            }
        }

        public string ProjectSearchText
        {
            get
            {
                return _projectSearchText;
            }
            set
            {
                _projectSearchText = value;
                // Only the view filter runs again; no property change is raised here, so callers
                // such as ShowSearchFilter raise it themselves.
                _projectsView.Refresh();
            }
        }

        public bool ShowSearchFilter
        {
            get
            {
                // Defaults to true when no value is stored.
                return Preferences.GetValueOrDefault<bool>("OrganizationProjects_ShowSearchFilter", true);
            }
            set
            {
                Preferences.SetValue<bool>("OrganizationProjects_ShowSearchFilter", value);
                this.RaisePropertyChangedEvent("ShowSearchFilter");

                // Hiding the search box also clears its text, so that no items stay hidden by a
                // filter the user can no longer see.
                if (!value && ProjectSearchText.Length > 0)
                {
                    ProjectSearchText = "";
                    this.RaisePropertyChangedEvent("ProjectSearchText");
                }
            }
        }

        public string SelectedProjectId
        {
            // Nullable ToString gives an empty string when no project id has been notified.
            get { return _lastNotifiedProject.ProjectId.ToString(); }
        }
	}
}
