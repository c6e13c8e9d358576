/*
 * Holds the selected project's name, description, terminal code, root activity and top-level
 * activities, with each top-level entry built as a ProjectActivityViewModel tree. It reloads
 * asynchronously when the shared view state reports a different project, or on demand. The second
 * constructor fills it straight from a project already in hand. After each load it raises a change
 * for the activity list and publishes itself through ViewState.
 */
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;
using M3.Presentation;
using ModelExtensions = LanvoTo.WebTime.DataModels.ModelExtensions;
using ActivityItemModel = LanvoTo.WebTime.Bocif.ActivityItem;

namespace LanvoTo.Client.Advanced
{
    public class ProjectStatisticsViewModel : ViewModel
    {
        #region private fields

        private int? _projectId;
        private List<ProjectActivityViewModel> _projectActivityViewModels;

        #endregion

        #region constructor
        public ProjectStatisticsViewModel(ViewModel parent)
            : base(parent)
        {
            ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
            ViewState.RegisterOnChanged<SelectedProjectChangedMessage>(OnSelectedProjectChanged);

            _projectActivityViewModels = new List<ProjectActivityViewModel>();
        }

        public ProjectStatisticsViewModel(ViewModel parent, LanvoTo.WebTime.Bocif.Project project)
            : base(parent)
        {
            ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
            ViewState.RegisterOnChanged<SelectedProjectChangedMessage>(OnSelectedProjectChanged);

            _projectActivityViewModels = new List<ProjectActivityViewModel>();

            // A null queried id skips the staleness check, and the selected id is taken from the
            // project.
            OnProjectLoaded(project, null);
        }
        #endregion

        #region public propreties

        public void ForceRefreshSelectedProject()
        {
            // Reloads even when the selected id has not changed, unlike the selection handler.
            OnRefresh();
        }

        private void OnSelectedProjectChanged(object sender, ViewStateChangedEventArgs<SelectedProjectChangedMessage> args)
        {
            if (_projectId != args.NewValue.ProjectId)
            {
                _projectId = args.NewValue.ProjectId;
                OnRefresh();
            }
        }

        private void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
        {
        }

        private void OnRefresh()
        {
            if (_projectId.HasValue)
            {
                string id = _projectId.ToString();

                DoAsyncWork(
                    () => BocifModel.Current.Project.Get(id, "activity/activityitem|activity/project"),
                    (p) => OnProjectLoaded(p, id));
            }
            else
            {
                // Without a selection only the list is emptied; Name, Description, TerminalCode
                // and RootActivity keep their previous values.
                ProjectActivityViewModels.Clear();
                this.RaisePropertyChangedEvent("ProjectActivityViewModels");
            }
        }

        private void OnProjectLoaded(LanvoTo.WebTime.Bocif.Project projectModel, string queriedId)
        {
            // A response for a project that is no longer selected is dropped; the loaded project
            // is assumed non-null and its id overwrites the selected one.
            if (queriedId != null && queriedId != _projectId.ToString())
            {
                return;
            }

            ProjectActivityViewModels.Clear();
            _projectId = ModelExtensions.ToInternalInt(projectModel.Id);
            this.Name = projectModel.Name;
            this.Description = projectModel.Description;
            this.RootActivity = projectModel.RootActivity;
            this.TerminalCode = projectModel.TerminalCode;

            // Top-level activities get this view model as their parent, so their ParentActivity is
            // null. No registration date is passed, so no sub-activity is filtered out by date.
            if (projectModel.Activities != null)
            {
                foreach (var activity in projectModel.Activities)
                {
                    ProjectActivityViewModels.Add(new ProjectActivityViewModel(this, activity));
                }
            }

            // The list is a plain List, which sends no change notifications, so the property
            // change is raised by hand after refilling it.
            this.RaisePropertyChangedEvent("ProjectActivityViewModels");
            ViewState.RaiseOnChanged(this, this);
        }

        /// <summary>
        /// Requires a loaded project so that RootActivity is set. The new activity is appended both
        /// to the list and to a fresh copy of the root's SubActivities array, which replaces the
        /// old one.
        /// </summary>
        public void AddFirstLevelActivity(ProjectActivityViewModel projectActivityViewModel)
        {
            ProjectActivityViewModels.Add(projectActivityViewModel);
            List<LanvoTo.WebTime.Bocif.Activity> activities = RootActivity.SubActivities == null
                ? new List<LanvoTo.WebTime.Bocif.Activity>()
                : RootActivity.SubActivities.ToList();
            activities.Add(projectActivityViewModel.BocifActivity);
            RootActivity.SubActivities = activities.ToArray();
        }

        #endregion

        #region public properties
        public int? Id { get { return _projectId; } }
        public string Name { get; set; }
        public string Description { get; set; }
        public string TerminalCode { get; set; }
        public List<ProjectActivityViewModel> ProjectActivityViewModels { get { return _projectActivityViewModels; } }
        public Activity RootActivity { get; private set; }
        #endregion
    }
}
