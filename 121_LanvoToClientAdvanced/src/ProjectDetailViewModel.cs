/*
 * Shows the project selected in the shared view state, with its activities, and lets it be edited
 * and saved. A project or salary period change triggers OnRefresh, which loads the project
 * asynchronously; OnProjectLoaded then puts its activity tree into a ProjectViewModel as a flat
 * list tagged with depth. The selected id and the period bounds are kept in fields so each reload
 * uses the latest values. Cancelling an edit or finishing a save reloads the project, and saving
 * first rebuilds the tree from the flat list.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using M3.Presentation;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using ModelExtensions = LanvoTo.WebTime.DataModels.ModelExtensions;
using LanvoTo.WebTime.ViewModels.Project;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Simple container class for messages about projects being updated
    /// </summary>
    public class ProjectUpdatedMessage
    {
        public ProjectUpdatedMessage(string message)
        {
            this.Message = message;
        }

        private string Message { get; set; }
    }

    public class ProjectDetailViewModel : EditableViewModel
    {
        #region private

        private int? _projectId;
        private DateTime _viewStart;
        private DateTime _viewEnd;
        private ProjectViewModel _projectViewModel;

        #endregion

        #region constructors

        public ProjectDetailViewModel(ViewModel parent) : base(parent, false)
        {
            // Refreshing is allowed only while not editing and while a project is selected, so a
            // reload cannot replace unsaved edits.
            this.RefreshCommand = new DelegateCommand(OnRefresh, () => !this.IsEditing && _projectId.HasValue);

            ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
            ViewState.RegisterOnChanged<SelectedProjectChangedMessage>(OnSelectedProjectChanged);
        }

        #endregion

        #region methods

        private void OnSelectedProjectChanged(object sender, ViewStateChangedEventArgs<SelectedProjectChangedMessage> args)
        {
            // Selecting the same project again does not reload; a period change or the
            // RefreshCommand does.
            if (_projectId != args.NewValue.ProjectId)
            {
                _projectId = args.NewValue.ProjectId;
                OnRefresh();
            }
        }

        /// <summary>
        /// Reloads even when no project is selected, which then clears Project and keeps the view
        /// read-only.
        /// </summary>
        private void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
        {
            _viewStart = args.NewValue.Start;
            _viewEnd = args.NewValue.End;
            OnRefresh();
        }

        private void OnRefresh()
        {
            if (_projectId.HasValue)
            {
                // The id is captured as text so that the callback can check the loaded project
                // against the request that produced it.
                string id = _projectId.ToString();

                DoAsyncWork(
                    () => BocifModel.Current.Project.Get(id, "activity/project"),
                    (p) => OnProjectLoaded(p, id));
            }
            else
            {
                this.Project = null;
                this.IsReadOnly = true;
            }
        }

        private void OnProjectLoaded(LanvoTo.WebTime.Bocif.Project projectModel, string queriedId)
        {
            if (projectModel != null)
            {
                // The returned id is converted to an int and back to text before comparing, so a
                // project queried as "42" is accepted only if its id maps to 42; a null or
                // mismatched result leaves the current Project in place.
                if (ModelExtensions.ToInternalInt(projectModel.Id).ToString() == queriedId)
                {
                    // Activities are flattened depth-first, with each parent followed by its
                    // descendants. Level comes from the depth (0 for top-level), and ManualStart
                    // and ManualEnd span the full DateTime range.
                    ProjectViewModel projectViewModel = new ProjectViewModel()
                    {
                        Identifier = queriedId,
                        Name = projectModel.Name,
                        Note = projectModel.Description,
                        Code = projectModel.TerminalCode,
                        Activities = new System.Collections.ObjectModel.ObservableCollection<ActivityViewModel>(
                            projectModel.Activities.Flatten(a => a.SubActivities)
                                                   .Select(a => new ActivityViewModel(){
                                                        Identifier = ModelExtensions.ToInternalInt(a.Value.Id).ToString(),
                                                        Code = a.Value.TerminalCode,
                                                        Level = a.Key.Depth,
                                                        Note = a.Value.Description,
                                                        Scheduling = a.Value.Scheduling,
                                                        ManualStart = DateTime.MinValue,
                                                        ManualEnd = DateTime.MaxValue,
                                                        ActivityItem = a.Value.ActivityItem
                                                   }))
                    };
                    projectViewModel.EndInitialization();
                    projectViewModel.Overview.ViewStart = _viewStart;
                    projectViewModel.Overview.ViewEnd = _viewEnd;
                    // The project stays locked until OnBeginEdit, while the detail view itself
                    // becomes editable because a project is now loaded.
                    projectViewModel.IsReadOnly = true;
                    this.Project = projectViewModel;

                    this.IsReadOnly = false;
                }
            }
        }

        protected override void OnBeginEdit()
        {
            // Without a loaded project the base method is not called, so no edit begins.
            if (this.Project != null)
            {
                base.OnBeginEdit();
                this.Project.IsReadOnly = false;
            }
        }

        protected override void OnCancelEdit()
        {
            base.OnCancelEdit();
            // Reloading from the server discards whatever was changed during the edit.
            OnRefresh();
        }

        /// <summary>
        /// Recurses through Children to rebuild the nested tree. An empty Identifier yields a null
        /// Id, and Code is filled from BranchIndex.
        /// </summary>
        private LanvoTo.WebTime.Bocif.Activity ConvertActivity(LanvoTo.WebTime.ViewModels.Project.ActivityViewModel activity)
        {
            return new LanvoTo.WebTime.Bocif.Activity()
            {
                Id = string.IsNullOrEmpty(activity.Identifier) ? null : new Identifier[] { new Identifier { Value = activity.Identifier } },
                Code = activity.BranchIndex,
                WbsCode = activity.WbsCode,
                ActivityItem = activity.ActivityItem,
                SubActivities = activity.Children.Select(ConvertActivity).ToArray()
            };
        }

        /// <summary>
        /// Sends the project's name, note and code with its activity tree (from the top-level
        /// activities) over all periods.
        /// </summary>
        protected override void OnBeginSave()
        {
            // Only activities without a parent are converted, because ConvertActivity already
            // includes each one's descendants; converting all of them would send children twice.
            var project = new LanvoTo.WebTime.Bocif.Project()
            {
                Id = _projectId.ToIdentifierArray(),
                Name = this.Project.Name,
                Description = this.Project.Note,
                TerminalCode = this.Project.Code,
                Activities = this.Project.Activities.Where(a => a.Parent == null).Select(ConvertActivity).ToArray()
            };
            DoAsyncWork(() => BocifModel.Current.Project.Update(project, _projectId.ToString(), ViewPeriod.Always), () => OnEndSave());
        }

        /// <summary>
        /// After the base bookkeeping the project is reloaded, so the view shows what the server
        /// stored.
        /// </summary>
        protected override void OnEndSave()
        {
            base.OnEndSave();
            OnRefresh();
        }

        #endregion

        #region commands

        public ICommand RefreshCommand { get; private set; }

        #endregion

        #region public properties

        public ProjectViewModel Project
        {
            get { return _projectViewModel; }
            private set
            {
                _projectViewModel = value;
                // HasProject is raised too because it is computed from the same field.
                this.RaisePropertyChangedEvent(new string[] { "Project", "HasProject" });
            }
        }

        public bool HasProject
        {
            get
            {
                return (this._projectViewModel != null);
            }
        }

        #endregion
    }
}
