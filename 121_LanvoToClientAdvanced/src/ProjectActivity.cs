/*
 * Drives a WPF screen that lists a catalog of activity items and lets the user build and save the
 * activity tree of the currently selected project. OnRefresh loads catalog items into five
 * collections: one for items without levels and one for each of levels 1 to 4. Each collection is
 * shown through a Name-sorted ListCollectionView, and all five views share one filter that reads
 * each list's own search text. The project tree comes from the ProjectStatisticsViewModel that
 * ViewState delivers. Add, remove, copy and paste edit its ProjectActivityViewModel nodes in
 * memory only, with removal just flagging DeleteMe, until save converts the tree into a Project
 * update. ActivityItemViewModel wraps one catalog item and converts it back to the service
 * ActivityItem type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.Client.Advanced;
using Activity = LanvoTo.WebTime.Bocif.Activity;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Holds the catalog lists, the selection across the five catalog grids, and the current
    /// project whose tree the commands edit; the project arrives by ViewState notification, so it
    /// is null until one is selected.
    /// </summary>
    public class ProjectActivitiesViewModel : ViewModel
    {
        /// <summary>
        /// Catalog items whose UseLevel is false; the Level1 to Level4 collections hold UseLevel
        /// items bucketed by Level, and OnRefresh clears and refills all five.
        /// </summary>
        private ObservableCollection<ActivityItemViewModel> _activityItems;
        private ObservableCollection<ActivityItemViewModel> _activityItemsLevel1;
        private ObservableCollection<ActivityItemViewModel> _activityItemsLevel2;
        private ObservableCollection<ActivityItemViewModel> _activityItemsLevel3;
        private ObservableCollection<ActivityItemViewModel> _activityItemsLevel4;
        private ObservableCollection<ActivityItemViewModel> _projectActivityItems;
        /// <summary>
        /// Default views of the collections above; sorting and filtering live here, so the
        /// underlying collections stay in load order.
        /// </summary>
        private ListCollectionView _activityItemsView;
        private ListCollectionView _activityItemsViewLevel1;
        private ListCollectionView _activityItemsViewLevel2;
        private ListCollectionView _activityItemsViewLevel3;
        private ListCollectionView _activityItemsViewLevel4;
        /// <summary>
        /// One search text per view; they must stay non-null because the filter calls ToLower on
        /// them.
        /// </summary>
        private string _activityItemsSearchText;
        private string _activityItemsLevel1SearchText;
        private string _activityItemsLevel2SearchText;
        private string _activityItemsLevel3SearchText;
        private string _activityItemsLevel4SearchText;
        /// <summary>
        /// Entry recorded by copy and read later by paste, so it holds a reference to the live
        /// node, not a snapshot.
        /// </summary>
        private ProjectActivityViewModel _contextMenuActivity;
        /// <summary>
        /// Whichever of the five grid selections was written last; edit and delete act on it.
        /// </summary>
        private ActivityItemViewModel _lastSelectedActivity;
        private ActivityItemViewModel _selectedActivityGeneral;
        private ActivityItemViewModel _selectedActivityLevel1;
        private ActivityItemViewModel _selectedActivityLevel2;
        private ActivityItemViewModel _selectedActivityLevel3;
        private ActivityItemViewModel _selectedActivityLevel4;
        /// <summary>
        /// Project whose tree is being edited; only OnSelectedProjectChanged assigns it.
        /// </summary>
        private ProjectStatisticsViewModel _currentProject;

        /// <summary>
        /// Wires the commands, creates the collections and then their views, and finally subscribes
        /// to project changes and starts the first catalog load, so everything OnRefresh's callback
        /// touches already exists.
        /// </summary>
        public ProjectActivitiesViewModel(ViewModel parent)
            : base(parent)
        {
            NewActivityCommand = new DelegateCommand(OnNewActivityCommand);
            EditActivityCommand = new DelegateCommand(OnEditActivityCommand);
            DeleteActivityCommand = new DelegateCommand(OnDeleteActivityCommand);
            RefreshCommand = new DelegateCommand(OnRefreshCommand);
            AddActivityToProjectCommand = new DelegateCommand<ActivityItemViewModel>(OnAddActivityToProjectCommand);
            RemoveActivityFromProjectCommand =
                new DelegateCommand<ProjectActivityViewModel>(OnRemoveActivityFromProjectCommand);
            SaveProjectCommand = new DelegateCommand(OnSaveProjectCommand);
            CopyActivityCommand = new DelegateCommand<ProjectActivityViewModel>(OnCopyActivityCommand);
            PasteActivityCommand = new DelegateCommand<ProjectActivityViewModel>(OnPasteActivityCommand);

            _activityItems = new ObservableCollection<ActivityItemViewModel>();
            _activityItemsLevel1 = new ObservableCollection<ActivityItemViewModel>();
            _activityItemsLevel2 = new ObservableCollection<ActivityItemViewModel>();
            _activityItemsLevel3 = new ObservableCollection<ActivityItemViewModel>();
            _activityItemsLevel4 = new ObservableCollection<ActivityItemViewModel>();

            // GetDefaultView returns the view WPF itself binds to for this collection, so the sort
            // and filter set here show up in the UI; for an ObservableCollection that view is a
            // ListCollectionView, which the cast relies on.
            _activityItemsView = (ListCollectionView) CollectionViewSource.GetDefaultView(_activityItems);
            _activityItemsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            _activityItemsView.Filter = OnFilterActivityItems;

            _activityItemsViewLevel1 = (ListCollectionView) CollectionViewSource.GetDefaultView(_activityItemsLevel1);
            _activityItemsViewLevel1.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            _activityItemsViewLevel1.Filter = OnFilterActivityItems;

            _activityItemsViewLevel2 = (ListCollectionView) CollectionViewSource.GetDefaultView(_activityItemsLevel2);
            _activityItemsViewLevel2.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            _activityItemsViewLevel2.Filter = OnFilterActivityItems;

            _activityItemsViewLevel3 = (ListCollectionView) CollectionViewSource.GetDefaultView(_activityItemsLevel3);
            _activityItemsViewLevel3.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            _activityItemsViewLevel3.Filter = OnFilterActivityItems;

            _activityItemsViewLevel4 = (ListCollectionView) CollectionViewSource.GetDefaultView(_activityItemsLevel4);
            _activityItemsViewLevel4.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            _activityItemsViewLevel4.Filter = OnFilterActivityItems;

            // An empty text matches every name, because Contains with an empty string is true.
            _activityItemsSearchText = "";
            _activityItemsLevel1SearchText = "";
            _activityItemsLevel2SearchText = "";
            _activityItemsLevel3SearchText = "";
            _activityItemsLevel4SearchText = "";
            _projectActivityItems = new ObservableCollection<ActivityItemViewModel>();

            ViewState.RegisterOnChanged<ProjectStatisticsViewModel>(OnSelectedProjectChanged);

            OnRefresh();
        }

        /// <summary>
        /// Shared by all five views; it picks the search text from the item's own UseLevel and
        /// Level, so each list is filtered only by its own box. Matching is a case-insensitive
        /// substring test: "des" matches "Design". Items with UseLevel set and a level outside 1 to
        /// 4 always pass.
        /// </summary>
        private bool OnFilterActivityItems(object item)
        {
            var activityItem = (ActivityItemViewModel) item;
            if (!activityItem.UseLevel)
                return activityItem.Name.ToLower().Contains(ActivityItemsSearchText.ToLower());

            if (activityItem.Level == 1)
                return activityItem.Name.ToLower().Contains(ActivityItemsLevel1SearchText.ToLower());

            if (activityItem.Level == 2)
                return activityItem.Name.ToLower().Contains(ActivityItemsLevel2SearchText.ToLower());

            if (activityItem.Level == 3)
                return activityItem.Name.ToLower().Contains(ActivityItemsLevel3SearchText.ToLower());

            if (activityItem.Level == 4)
                return activityItem.Name.ToLower().Contains(ActivityItemsLevel4SearchText.ToLower());

            return true;
        }

        /// <summary>
        /// Swaps in the new project and re-notifies Activities so the tree rebinds; the catalog is
        /// not reloaded.
        /// </summary>
        private void OnSelectedProjectChanged(object sender, ViewStateChangedEventArgs<ProjectStatisticsViewModel> e)
        {
            _currentProject = e.NewValue;
            RaisePropertyChangedEvent("Activities");
        }

        /// <summary>
        /// Only remembers the entry; the deep copy is made at paste time, so edits made between
        /// copy and paste are included.
        /// </summary>
        private void OnCopyActivityCommand(ProjectActivityViewModel activity)
        {
            _contextMenuActivity = activity;
        }

        /// <summary>
        /// Does nothing until something has been copied. A copied entry whose BocifActivity is a
        /// project pastes its children rather than itself, and children flagged DeleteMe are
        /// skipped.
        /// </summary>
        private void OnPasteActivityCommand(ProjectActivityViewModel activity)
        {
            if (_contextMenuActivity == null)
                return;

            if (_contextMenuActivity.BocifActivity.IsProject)
            {
                foreach (var activityVm in _contextMenuActivity.SubActivities)
                {
                    if (activityVm.DeleteMe)
                        continue;
                    activity.AddSubActivity(CopyActivityTree(activityVm));
                }
            }
            else
            {
                activity.AddSubActivity(CopyActivityTree(_contextMenuActivity));
            }
        }

        /// <summary>
        /// Recursively clones a node and its descendants that are not flagged DeleteMe. The clone
        /// shares the ActivityItemViewModel but gets a new Activity holding only a converted
        /// ActivityItem, so no Id of the source carries over. For example, copying A with children
        /// B and deleted C yields A' with only B'.
        /// </summary>
        private ProjectActivityViewModel CopyActivityTree(ProjectActivityViewModel activity)
        {
            var newActivity = new ProjectActivityViewModel(_currentProject);
            newActivity.ActivityItem = activity.ActivityItem;
            newActivity.BocifActivity = new Activity
                {
                    ActivityItem = activity.ActivityItem.ConvertToActivityItem()
                };

            if (activity.SubActivities.Any())
            {
                foreach (ProjectActivityViewModel subActivity in activity.SubActivities)
                {
                    if (subActivity.DeleteMe)
                        continue;
                    newActivity.AddSubActivity(CopyActivityTree(subActivity));
                }
            }

            return newActivity;
        }

        /// <summary>
        /// Requires a current project with at least one entry in ProjectActivityViewModels, whose
        /// first entry's children become the saved tree. The root is rebuilt as a Grouping activity
        /// that keeps the existing root Id and Project, with an empty ActivityItem and
        /// TypeSpecified set so the type counts as present. It is the only activity in the Project
        /// sent to Update.
        /// </summary>
        private void OnSaveProjectCommand()
        {
            Activity projectActivity = new Activity()
                {
                    Type = ActivityType.Grouping,
                    TypeSpecified = true,
                    Id = _currentProject.RootActivity.Id,
                    ActivityItem = new ActivityItem(),
                    Project = _currentProject.RootActivity.Project,
                    SubActivities = _currentProject.ProjectActivityViewModels[0].SubActivities.Select(ConvertActivity).ToArray()
                };

            // Only identity, name, description and terminal code are copied from the project; its
            // Id goes in as an identifier array here and as a string in the Update call.
            Project project = new Project()
                {
                    Id = _currentProject.Id.ToIdentifierArray(),
                    Name = _currentProject.Name,
                    Description = _currentProject.Description,
                    TerminalCode = _currentProject.TerminalCode,
                    Activities = new[] { projectActivity }
                };

            // On completion OnProjectUpdateComplete broadcasts the update; this method does not
            // reload the in-memory tree.
            DoAsyncWork(() => BocifModel.Current.Project.Update(project, _currentProject.Id.ToString(), ViewPeriod.Always), OnProjectUpdateComplete);
        }

        /// <summary>
        /// Broadcasts a ProjectUpdatedMessage through ViewState to whatever has registered for it.
        /// </summary>
        private void OnProjectUpdateComplete()
        {
            ViewState.RaiseOnChanged(this, new ProjectUpdatedMessage("Project updated"));
        }

        /// <summary>
        /// Converts one node and, recursively, its whole subtree, keeping DeleteMe entries so their
        /// flags reach the server. DeleteMeSpecified is always true, so false is sent as well. A
        /// null ActivityItem becomes an empty one.
        /// </summary>
        private Activity ConvertActivity(ProjectActivityViewModel activity)
        {
            Activity bocifActivity = new Activity
                {
                    Id = activity.BocifActivity.Id,
                    DeleteMe = activity.DeleteMe,
                    DeleteMeSpecified = true,
                    ActivityItem = activity.BocifActivity.ActivityItem ?? new ActivityItem(),
                    SubActivities = activity.SubActivities.Select(ConvertActivity).ToArray()
                };

            return bocifActivity;
        }

        /// <summary>
        /// Soft delete: flags the node and every descendant but leaves them in the tree; save sends
        /// the flags, and paste and copy skip flagged nodes.
        /// </summary>
        private void MarkAsDelete(ProjectActivityViewModel activity)
        {
            activity.DeleteMe = true;

            if (activity.SubActivities.Any())
            {
                foreach (ProjectActivityViewModel subActivity in activity.SubActivities)
                {
                    MarkAsDelete(subActivity);
                }
            }
        }

        /// <summary>
        /// Ignores null; re-notifies Activities so the view picks up the new flags.
        /// </summary>
        private void OnRemoveActivityFromProjectCommand(ProjectActivityViewModel activity)
        {
            if(activity != null)
            {
                MarkAsDelete(activity);
                RaisePropertyChangedEvent("Activities");
            }
        }

        /// <summary>
        /// Adds a catalog item under the last selected tree node, or under the first project entry
        /// when none is selected. An item with UseLevel must sit exactly one level below its
        /// target. For a node with one ancestor CalculateLevelOfActivity gives 1, so only a Level 2
        /// item is accepted. Otherwise a message shows the expected level and nothing is added.
        /// Items without UseLevel can go under any node.
        /// </summary>
        private void OnAddActivityToProjectCommand(ActivityItemViewModel activityItem)
        {
            // Restored at the end, because the Activities notification hands the view a new
            // collection and the bound selection may be written while it rebinds.
            var lastSelectedActivity = LastSelectedProjectActivityItem;

            if(LastSelectedProjectActivityItem != null)
            {
                if(activityItem.UseLevel)
                {
                    var levelOfActivity = CalculateLevelOfActivity(LastSelectedProjectActivityItem);
                    if(activityItem.Level != levelOfActivity + 1)
                    {
                        ViewService.GetService<IMessageBoxService>().ShowOk(this, "Fel nivå! Förväntad nivå: " + (levelOfActivity + 1));
                        return;
                    }
                }

                // Here the new node's view-model parent is the selected node itself.
                LastSelectedProjectActivityItem.AddSubActivity(new ProjectActivityViewModel(LastSelectedProjectActivityItem)
                    {
                        ActivityItem = activityItem,
                        BocifActivity = new Activity { ActivityItem = activityItem.ConvertToActivityItem() }
                    });
            }
            else
            {
                // This branch sets the new Activity's ParentActivity to the project root; the
                // branch above leaves it unset.
                _currentProject.ProjectActivityViewModels[0].AddSubActivity(new ProjectActivityViewModel(_currentProject)
                {
                    ActivityItem = activityItem,
                    BocifActivity = new Activity
                    {
                        ActivityItem = activityItem.ConvertToActivityItem(),
                        ParentActivity = _currentProject.RootActivity
                    }
                });

            }

            RaisePropertyChangedEvent("Activities");
            LastSelectedProjectActivityItem = lastSelectedActivity;
        }

        /// <summary>
        /// Counts ParentActivity hops up to a node that has none: a node without a parent gives 0,
        /// its child 1 and a grandchild 2.
        /// </summary>
        private int CalculateLevelOfActivity(ProjectActivityViewModel lastSelectedProjectActivityItem)
        {
            int level = 0;

            var parent = lastSelectedProjectActivityItem;
            while(parent.ParentActivity != null)
            {
                level++;
                parent = parent.ParentActivity;
            }
            return level;
        }

        /// <summary>
        /// Show opens the window non-modally, so this method returns at once; the dialog's view
        /// model gets this view model as its parent.
        /// </summary>
        private void OnNewActivityCommand()
        {
            var newActivityDialog = new NewActivityWindow();
            newActivityDialog.DataContext = new NewActivityWindowViewModel(this, newActivityDialog);
            newActivityDialog.Show();
        }

        /// <summary>
        /// Opens the same window in edit mode for the catalog item last selected in any grid; with
        /// no selection it does nothing.
        /// </summary>
        private void OnEditActivityCommand()
        {
            if(LastSelectedActivity == null)
                return;

            var editActivityDialog = new NewActivityWindow();
            editActivityDialog.DataContext = new NewActivityWindowViewModel(this, editActivityDialog, LastSelectedActivity);
            editActivityDialog.Show();
        }

        /// <summary>
        /// Deletes the catalog item on the server by its internal identifier string, then reloads
        /// the catalog through OnRefresh. LastSelectedActivity is read when the lambda runs, not
        /// when the command fires.
        /// </summary>
        private void OnDeleteActivityCommand()
        {
            if(LastSelectedActivity == null)
                return;

            DoAsyncWork(() => BocifModel.Current.ActivityItem.Delete(LastSelectedActivity.Id.ToInternalIdentifier().ToString()), OnRefresh);
        }

        /// <summary>
        /// Refreshes the selected project first, when there is one, then reloads the catalog.
        /// </summary>
        private void OnRefreshCommand()
        {
            if(_currentProject != null)
            {
                _currentProject.ForceRefreshSelectedProject();
            }
            OnRefresh();
        }

        public void OnRefresh()
        {
            DoAsyncWork(() => BocifModel.Current.ActivityItem.GetAll(ViewPeriod.Always, null, new Dictionary<string, string>{ { "hideautogenerated", HideAutoGeneratedActivityItems ? "true" : "false" } }), result =>
                           {
                               // Clearing first drops items no longer returned; every result gets
                               // a fresh view model, so a previously selected instance is no
                               // longer in any list.
                               _activityItems.Clear();
                               _activityItemsLevel1.Clear();
                               _activityItemsLevel2.Clear();
                               _activityItemsLevel3.Clear();
                               _activityItemsLevel4.Clear();

                               foreach (var activity in result)
                               {
                                   if(!activity.UseLevel)
                                   {
                                       _activityItems.Add(new ActivityItemViewModel(this, activity));
                                   }
                                   else
                                   {
                                       switch (activity.Level)
                                       {
                                           case 1:
                                               _activityItemsLevel1.Add(new ActivityItemViewModel(this, activity));
                                               break;
                                           case 2:
                                               _activityItemsLevel2.Add(new ActivityItemViewModel(this, activity));
                                               break;
                                           case 3:
                                               _activityItemsLevel3.Add(new ActivityItemViewModel(this, activity));
                                               break;
                                           case 4:
                                               _activityItemsLevel4.Add(new ActivityItemViewModel(this, activity));
                                               break;
                                       }
                                   }
                               }

                               RaisePropertyChangedEvent("ActivityItems", "ActivityItemsLevel1",
                                                         "ActivityItemsLevel2", "ActivityItemsLevel3",
                                                         "ActivityItemsLevel4", "ShowActivityItemsLevel1",
                                                         "ShowActivityItemsLevel2", "ShowActivityItemsLevel3",
                                                         "ShowActivityItemsLevel4");
                           });
            // Raised right after the load is requested, without waiting for its callback.
            RaisePropertyChangedEvent("Activities");
        }

        #region Commands

        /// <summary>
        /// Each command is created in the constructor and forwards to the matching On...Command
        /// handler.
        /// </summary>
        public ICommand NewActivityCommand { get; set; }
        public ICommand EditActivityCommand { get; set; }
        public ICommand DeleteActivityCommand { get; set; }

        public ICommand RefreshCommand { get; set; }
        public ICommand AddActivityToProjectCommand { get; set; }
        public ICommand RemoveActivityFromProjectCommand { get; set; }
        public ICommand SaveProjectCommand { get; set; }
        public ICommand CopyActivityCommand { get; set; }
        public ICommand PasteActivityCommand { get; set; }

        #endregion

        /// <summary>
        /// The same collection instances are returned for the lifetime of this object; OnRefresh
        /// refills them rather than replacing them.
        /// </summary>
        public ObservableCollection<ActivityItemViewModel> ActivityItems
        {
            get { return _activityItems; }
        }

        public ObservableCollection<ActivityItemViewModel> ActivityItemsLevel1
        {
            get { return _activityItemsLevel1; }
        }

        public ObservableCollection<ActivityItemViewModel> ActivityItemsLevel2
        {
            get { return _activityItemsLevel2; }
        }

        public ObservableCollection<ActivityItemViewModel> ActivityItemsLevel3
        {
            get { return _activityItemsLevel3; }
        }

        public ObservableCollection<ActivityItemViewModel> ActivityItemsLevel4
        {
            get { return _activityItemsLevel4; }
        }

        /// <summary>
        /// True when the unfiltered list has items, so a level section stays visible even when its
        /// search matches nothing.
        /// </summary>
        public bool ShowActivityItemsLevel1
        {
            get { return _activityItemsLevel1.Any(); }
        }

        public bool ShowActivityItemsLevel2
        {
            get { return _activityItemsLevel2.Any(); }
        }

        public bool ShowActivityItemsLevel3
        {
            get { return _activityItemsLevel3.Any(); }
        }

        public bool ShowActivityItemsLevel4
        {
            get { return _activityItemsLevel4.Any(); }
        }

        public ObservableCollection<ActivityItemViewModel> ProjectActivityItems
        {
            get { return _projectActivityItems; }
        }

        // Selected activity for datagrid ActivityItems
        public ActivityItemViewModel LastSelectedActivity
        {
            // Read-only; it follows whichever of the five selection setters ran last, including a
            // write of null.
            get { return _lastSelectedActivity; }
        }

        // Selected activity for datagrid ProjectItems
        public ActivityItemViewModel ProjectSelectedActivity { get; set; }

        // Last selected activity for datagrid ProjectItems
        public ProjectActivityViewModel LastSelectedProjectActivityItem { get; set; }

        /// <summary>
        /// The five selection setters keep at most one grid selected: each one clears the other
        /// four and notifies them, then stores its value in its own field and in
        /// _lastSelectedActivity. None of them raises a change for itself.
        /// </summary>
        public ActivityItemViewModel SelectedActivityGeneral
        {
            get { return _selectedActivityGeneral; }
            set
                {
                    _selectedActivityLevel1 = null;
                    _selectedActivityLevel2 = null;
                    _selectedActivityLevel3 = null;
                    _selectedActivityLevel4 = null;
                    RaisePropertyChangedEvent("SelectedActivityLevel1", "SelectedActivityLevel2",
                                              "SelectedActivityLevel3", "SelectedActivityLevel4");
                    _selectedActivityGeneral = value;
                    _lastSelectedActivity = value;
                }
        }

        public ActivityItemViewModel SelectedActivityLevel1
        {
            get { return _selectedActivityLevel1; }
            set
                {
                    _selectedActivityGeneral = null;
                    _selectedActivityLevel2 = null;
                    _selectedActivityLevel3 = null;
                    _selectedActivityLevel4 = null;
                    RaisePropertyChangedEvent("SelectedActivityGeneral", "SelectedActivityLevel2",
                                              "SelectedActivityLevel3", "SelectedActivityLevel4");
                    _selectedActivityLevel1 = value;
                    _lastSelectedActivity = value;
                }
        }

        public ActivityItemViewModel SelectedActivityLevel2
        {
            get { return _selectedActivityLevel2; }
            set
                {
                    _selectedActivityGeneral = null;
                    _selectedActivityLevel1 = null;
                    _selectedActivityLevel3 = null;
                    _selectedActivityLevel4 = null;
                    RaisePropertyChangedEvent("SelectedActivityGeneral", "SelectedActivityLevel1",
                                              "SelectedActivityLevel3", "SelectedActivityLevel4");
                    _selectedActivityLevel2 = value;
                    _lastSelectedActivity = value;
                }
        }

        public ActivityItemViewModel SelectedActivityLevel3
        {
            get { return _selectedActivityLevel3; }
            set
                {
                    _selectedActivityGeneral = null;
                    _selectedActivityLevel1 = null;
                    _selectedActivityLevel2 = null;
                    _selectedActivityLevel4 = null;
                    RaisePropertyChangedEvent("SelectedActivityGeneral", "SelectedActivityLevel1",
                                              "SelectedActivityLevel2", "SelectedActivityLevel4");
                    _selectedActivityLevel3 = value;
                    _lastSelectedActivity = value;
                }
        }

        public ActivityItemViewModel SelectedActivityLevel4
        {
            get { return _selectedActivityLevel4; }
            set
                {
                    _selectedActivityGeneral = null;
                    _selectedActivityLevel1 = null;
                    _selectedActivityLevel2 = null;
                    _selectedActivityLevel3 = null;
                    RaisePropertyChangedEvent("SelectedActivityGeneral", "SelectedActivityLevel1",
                                              "SelectedActivityLevel2", "SelectedActivityLevel3");
                    _selectedActivityLevel4 = value;
                    _lastSelectedActivity = value;
                }
        }

        /// <summary>
        /// Null until ViewState delivers a project.
        /// </summary>
        public ProjectStatisticsViewModel CurrentProject
        {
            get {return _currentProject;}
        }

        /// <summary>
        /// Builds a new collection sorted by Name on every read, or an empty one without a project.
        /// Changes to the returned collection do not reach the project, and the view only sees tree
        /// edits after an Activities notification.
        /// </summary>
        public ObservableCollection<ProjectActivityViewModel> Activities
        {
            get
            {
                if (_currentProject == null)
                    return new ObservableCollection<ProjectActivityViewModel>();
                else
                {
                    return
                    new ObservableCollection<ProjectActivityViewModel>(_currentProject.ProjectActivityViewModels.OrderBy(o => o.Name));
                }
            }
        }

        /// <summary>
        /// Stored in Preferences under ProjectActivities_HideAutoGenerated and defaulting to false;
        /// setting it saves the value, notifies, and reloads the catalog with the new option.
        /// </summary>
        public bool HideAutoGeneratedActivityItems
        {
            get { return Preferences.GetValueOrDefault("ProjectActivities_HideAutoGenerated", false); }
            set
                {
                    Preferences.SetValue("ProjectActivities_HideAutoGenerated", value);
                    RaisePropertyChangedEvent("HideAutoGeneratedActivityItems");
                    OnRefresh();
                }
        }

        /// <summary>
        /// Each search setter refreshes only its own view, so the filter reruns for that list; none
        /// raises a property change.
        /// </summary>
        public string ActivityItemsSearchText
        {
            get { return _activityItemsSearchText; }
            set {
                    _activityItemsSearchText = value;
                    _activityItemsView.Refresh();
                }
        }

        public string ActivityItemsLevel1SearchText
        {
            get { return _activityItemsLevel1SearchText; }
            set {
                    _activityItemsLevel1SearchText = value;
                    _activityItemsViewLevel1.Refresh();
                }
        }

        public string ActivityItemsLevel2SearchText
        {
            get { return _activityItemsLevel2SearchText; }
            set {
                    _activityItemsLevel2SearchText = value;
                    _activityItemsViewLevel2.Refresh();
                }
        }

        public string ActivityItemsLevel3SearchText
        {
            get { return _activityItemsLevel3SearchText; }
            set {
                    _activityItemsLevel3SearchText = value;
                    _activityItemsViewLevel3.Refresh();
                }
        }

        public string ActivityItemsLevel4SearchText
        {
            get { return _activityItemsLevel4SearchText; }
            set {
                    _activityItemsLevel4SearchText = value;
                    _activityItemsViewLevel4.Refresh();
                }
        }
    }

    /// <summary>
    /// Wraps one catalog item; one constructor leaves it empty, the other copies a service
    /// ActivityItem.
    /// </summary>
    public class ActivityItemViewModel : ViewModel
    {
        public ActivityItemViewModel(ViewModel parent) : base(parent)
        {
        }

        /// <summary>
        /// Maps TerminalCode to ActivityCode and StartTime and EndTime to StartDate and EndDate;
        /// the Id array reference is shared, not copied.
        /// </summary>
        public ActivityItemViewModel(ViewModel parent, ActivityItem activity)
            : base(parent)
        {
            Id = activity.Id;
            Name = activity.Name;
            Description = activity.Description;
            UseLevel = activity.UseLevel;
            Level = activity.Level;
            ActivityCode = activity.TerminalCode;
            StartDate = activity.StartTime;
            EndDate = activity.EndTime;
            AccountType = activity.AccountType;
        }

        /// <summary>
        /// Reverses the constructor's mapping. Every Specified flag is set to true, so UseLevel,
        /// Level, both dates and the account type count as present even at their default values.
        /// </summary>
        public ActivityItem ConvertToActivityItem()
        {
            var activityItem = new ActivityItem
                                   {
                                       Id = Id,
                                       Name = Name,
                                       Description = Description,
                                       UseLevel = UseLevel,
                                       UseLevelSpecified = true,
                                       Level = Level,
                                       LevelSpecified = true,
                                       TerminalCode = ActivityCode,
                                       StartTime = StartDate,
                                       EndTime = EndDate,
                                       StartTimeSpecified = true,
                                       EndTimeSpecified = true,
                                       AccountType = AccountType,
                                       AccountTypeSpecified = true
                                   };
            return activityItem;
        }

        /// <summary>
        /// Name with Description in parentheses when the description is non-blank and differs: Name
        /// "Design" with Description "UI work" gives "Design (UI work)", while a blank description
        /// or one equal to the name gives "Design".
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrWhiteSpace(Description) && Name != Description)
                return Name + " (" + Description + ")";

            return Name;
        }

        #region Public Properties

        /// <summary>
        /// Identifier array as received; delete passes it through ToInternalIdentifier.
        /// </summary>
        public Identifier[] Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool UseLevel { get; set; }
        public int Level { get; set; }
        public string ActivityCode { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public ActivityAccountType AccountType { get; set; }

        /// <summary>
        /// Labels the description, the level and the two dates, each date in the current culture's
        /// short date format.
        /// </summary>
        public string Summary
        {
            get 
            {
                return string.Format("Beskrivning: {0} Nivå: {1} Start: {2} Slut: {3}", Description, Level, StartDate.ToShortDateString(), EndDate.ToShortDateString());
            }
        }

        #endregion
    }
}
