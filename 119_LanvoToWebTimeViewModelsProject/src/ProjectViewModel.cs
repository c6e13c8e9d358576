/*
 * Holds one project's activities, resources and relationships for data binding, persists them as
 * XML and exposes a lazily created shared instance. Editing methods return early when IsReadOnly
 * is set, change a collection and then call Relevel, which rebuilds the activity tree from each
 * activity's Level, runs ActivityScheduler from Start and pushes the resulting date range to the
 * overview. Construction comes first: the constructor, or Load's object initializer, fills the
 * collections. EndInitialization must follow, because until isInitialized is set both Relevel and
 * HookupProjectItems do nothing. Activities and relationships sit together in one
 * CompositeCollection, and its default view supplies the current item that add, move and delete
 * operations navigate around.
 */
namespace LanvoTo.WebTime.ViewModels.Project
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Xml.Linq;

    using PRITANEX.Collections;
    using M3.Presentation.ViewModel;

    public class ProjectViewModel : ViewModel
    {
        /// <summary>
        /// Subscribes to Application.Exit so the shared instance is written to defaultFilename when
        /// the app closes. Without an Application, or in the designer, nothing is subscribed; each
        /// call adds one more handler.
        /// </summary>
        public static void EnableSaveOnExit()
        {
            if (Application.Current != null && !Designer.IsInDesignMode)
            {
                Application.Current.Exit += (s, a) => Default.Save(defaultFilename);
            }
        }

        /// <summary>
        /// A relative name, so File.Exists and Save resolve it against the process's current
        /// directory.
        /// </summary>
        static string defaultFilename = "myproject.xml";
        private static ProjectViewModel instance = null;
        /// <summary>
        /// Created on first access: loaded from defaultFilename if that file exists, otherwise an
        /// empty project. Both paths end in EndInitialization, because Load calls it itself.
        /// </summary>
        public static ProjectViewModel Default
        {
            get
            {
                if (instance == null)
                {
                    if (File.Exists(defaultFilename))
                    {
                        instance = ProjectViewModel.Load(defaultFilename);
                    }
                    else
                    {
                        instance = new ProjectViewModel();
                        instance.EndInitialization();
                    }
                }
                return instance;
            }
        }

        public ICommand AddActivityCommand { get; private set; }
        public ICommand InsertActivityCommand { get; private set; }
        public ICommand AddResourceCommand { get; private set; }
        public ICommand RelevelCommand { get; private set; }

        /// <summary>
        /// ActivitiesTimeline must be assigned before Activities and Relationships, because their
        /// setters append containers to it; activities are added first, so timeline positions
        /// 0..Count-1 are the activities. Relevel calls from the setters are no-ops at this point
        /// because isInitialized is still false. Unlike the other commands, RelevelCommand is not
        /// disabled in read-only mode.
        /// </summary>
        public ProjectViewModel()
        {
            Name = string.Empty;
            Start = System.DateTime.Today;
            ActivitiesTimeline = new CompositeCollection(2);
            Overview = new ProjectOverviewViewModel();

            Activities = new ObservableCollection<ActivityViewModel>();
            Resources = new ObservableCollection<ResourceViewModel>();
            Relationships = new ObservableCollection<RelationshipViewModel>();

            AddActivityCommand = new DelegateCommand(() => OnAddActivity(false), () => !IsReadOnly);
            InsertActivityCommand = new DelegateCommand(() => OnAddActivity(true), () => !IsReadOnly);
            AddResourceCommand = new DelegateCommand(OnAddResource, () => !IsReadOnly);
            RelevelCommand = new DelegateCommand(Relevel);
        }

        bool isInitialized;
        /// <summary>
        /// Sets the flag first so the hookup and Relevel calls below actually run. Relevel rebuilds
        /// the hierarchy and schedules, and this returns the instance so Load can chain it.
        /// </summary>
        public ProjectViewModel EndInitialization()
        {
            isInitialized = true;
            HookupProjectItems(Activities);
            UpdateActivityHierarchy();
            HookupProjectItems(Resources);
            HookupProjectItems(Relationships);
            Relevel();
            return this;
        }

        /// <summary>
        /// The new activity is 8 hours long, unscheduled, at the current activity's level, and
        /// opens in edit mode. Insert places it at the current position, before the current item;
        /// add places it one after. Example: current position 2 gives 2 for insert and 3 for add,
        /// and if 3 equals activities.Count the item is appended. With no current item the position
        /// is -1: insert then appends, while add inserts at index 0 if the list is not empty.
        /// </summary>
        void OnAddActivity(bool doInsert)
        {
            if (IsReadOnly) return;

            ActivityViewModel relativeTo = activitiesTimelineView.CurrentItem as ActivityViewModel;
            ActivityViewModel newActivity = new ActivityViewModel
                                            {
                                                Length = TimeSpan.FromHours(8),
                                                Scheduling = LanvoTo.WebTime.Bocif.ActivitySchedulingModel.None,
                                                Level = relativeTo != null ? relativeTo.Level : 0,
                                                IsEditing = true
                                            };
            int pos = activitiesTimelineView.CurrentPosition + (doInsert ? 0 : 1);
            if (pos >= 0 && pos < activities.Count)
                Activities.Insert(pos, newActivity);
            else
                Activities.Add(newActivity);

            activitiesTimelineView.MoveCurrentTo(newActivity);
            Relevel();
        }
        /// <summary>
        /// where is a relative offset. An activity at index 4 with where -1 moves to 3. A target
        /// outside the list leaves the order unchanged, but the activity is still selected, focused
        /// and releveled.
        /// </summary>
        internal void MoveActivity(ActivityViewModel activity, int where)
        {
            if (IsReadOnly) return;

            int start = Activities.IndexOf(activity);
            int end = start + where;
            if (end >= 0 && end < Activities.Count)
            {
                Activities.Move(start, end);
            }
            activitiesTimelineView.MoveCurrentTo(activity);
            activity.ListFocusTrigger.FocusDelayed();
            Relevel();
        }

        /// <summary>
        /// Relationships touching the activity are removed first. ToList snapshots them so
        /// Relationships is not changed while it is being enumerated. The previous activity then
        /// becomes current: deleting index 3 selects index 2, and deleting index 0 selects the new
        /// first item.
        /// </summary>
        internal void DeleteActivity(ActivityViewModel activity)
        {
            if (IsReadOnly) return;

            var relationships = Relationships.Where(r => r.Target == activity || r.Source == activity).ToList();
            foreach (var r in relationships)
            {
                Relationships.Remove(r);
            }

            int index = Activities.IndexOf(activity);
            Activities.Remove(activity);
            if (activities.Count > 0)
            {
                var newCurrent = activities[Math.Max(index - 1, 0)];
                activitiesTimelineView.MoveCurrentTo(newCurrent);
                newCurrent.ListFocusTrigger.FocusDelayed();
            }
            Relevel();
        }

        /// <summary>
        /// Any scheduling change can shift dependent dates, so the whole project is rescheduled.
        /// </summary>
        internal void OnSchedulingChanged(ActivityViewModel activity)
        {
            Relevel();
        }

        internal void OnAssignmentsChanged(ActivityResourceAssignmentViewModel assignment)
        {
            Relevel();
        }

        /// <summary>
        /// The new relationship is made current in the timeline view, which works because
        /// relationships are part of the composite collection.
        /// </summary>
        internal void AddRelationship(ActivityViewModel source, ActivityViewModel target)
        {
            if (IsReadOnly) return;

            var r = new RelationshipViewModel() { Source = source, Target = target };
            relationships.Add(r);
            activitiesTimelineView.MoveCurrentTo(r);
            Relevel();
        }

        internal void DeleteRelationship(RelationshipViewModel relationship)
        {
            if (IsReadOnly) return;

            int index = Relationships.IndexOf(relationship);
            Relationships.Remove(relationship);
            Relevel();
        }
        #region Resources
        /// <summary>
        /// The accent colour is chosen from the existing resources. Nothing is releveled, since an
        /// unassigned resource does not affect the schedule.
        /// </summary>
        void OnAddResource()
        {
            if (IsReadOnly) return;

            ResourceViewModel r = new ResourceViewModel {IsEditing = true, AccentColor = ResourceViewModel.GetNextAccentColor(resources)};
            resources.Add(r);
            resourcesView.MoveCurrentTo(r);
        }

        internal void DeleteResource(ResourceViewModel resource)
        {
            if (IsReadOnly) return;
            resources.Remove(resource);
        }

        #endregion
        #region Assignments
        /// <summary>
        /// Assigns the first resource in the list; when there are no resources this does nothing.
        /// </summary>
        internal void AddResourceAssignment(ActivityViewModel activity)
        {
            if (resources.Any())
            {
                this.AddResourceAssignment(activity, resources.First());
            }
        }

        /// <summary>
        /// Percentage 1.0 assigns the resource at its full share.
        /// </summary>
        internal void AddResourceAssignment(ActivityViewModel activity, ResourceViewModel resource)
        {
            if (IsReadOnly) return;

            var assignment = new ActivityResourceAssignmentViewModel() { Activity = activity, Resource = resource, Percentage = 1.0, Project = this };
            activity.Assignments.Add(assignment);

            Relevel();
        }

        internal void DeleteResourceAssignment(ActivityResourceAssignmentViewModel assignment)
        {
            if (IsReadOnly) return;
            assignment.Activity.Assignments.Remove(assignment);
            Relevel();
        }
        #endregion
        #region Progress
        /// <summary>
        /// The progress entry's unit follows the activity's completion condition. None or any
        /// unmapped value falls back to Percent. The entry is dated today.
        /// </summary>
        internal void AddActivityProgress(ActivityViewModel activity)
        {
            if (IsReadOnly) return;

            ProgressType type;
            switch (activity.CompletionCondition)
            {
                case LanvoTo.WebTime.Bocif.ActivityCompletionCondition.Hours:
                    type = ProgressType.Hours;
                    break;
                case LanvoTo.WebTime.Bocif.ActivityCompletionCondition.Percent:
                    type = ProgressType.Percent;
                    break;
                case LanvoTo.WebTime.Bocif.ActivityCompletionCondition.Units:
                    type = ProgressType.Units;
                    break;
                default:
                    type = ProgressType.Percent;
                    break;
            }

            var p = new ProgressViewModel() { Activity = activity, Project = this, ProgressType = type, Time = DateTime.Today };
            activity.Progress.Add(p);

            Relevel();
        }

        internal void DeleteActivityProgress(ProgressViewModel progress)
        {
            if (IsReadOnly) return;

            progress.Activity.Progress.Remove(progress);
            Relevel();
        }
        #endregion
        /// <summary>
        /// Edit state affects UpdateActivityHierarchy, which keeps grouping activities in the tree
        /// only while they are being edited, so the tree is recomputed.
        /// </summary>
        internal void BeginEditListItem(ListViewModel item)
        {
            if (IsReadOnly) return;

            item.IsEditing = true;
            Relevel();
        }

        internal void EndEditListItem(ListViewModel item)
        {
            if (IsReadOnly) return;

            item.IsEditing = false;
            Relevel();
        }

        /// <summary>
        /// The activity's own level is clamped at 0, but descendants get the raw change. At level 0
        /// with a child at 1, a change of -1 leaves the parent at 0 and moves the child to 0.
        /// UpdateActivityHierarchy then clamps every level into a valid range.
        /// </summary>
        internal void SetActivityLevel(ActivityViewModel activity, int change)
        {
            activity.Level = Math.Max(0, activity.Level + change);

            foreach (var d in activity.Descendants)
            {
                d.Level = d.Level + change;
            }

            Relevel();
        }

        bool isReleveling;
        /// <summary>
        /// Does nothing before EndInitialization. The isReleveling flag stops nested calls, such as
        /// a setter reached during scheduling, from starting a second pass. The finally block
        /// clears the flag even if scheduling throws, so later edits can still relevel.
        /// </summary>
        void Relevel()
        {
            if (!isInitialized || isReleveling)
                return;

            try
            {
                isReleveling = true;
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                var roots = UpdateActivityHierarchy();
                RescheduleActivities(roots);
                RefreshProjectRange();
            }
            finally
            {
                isReleveling = false;
            }
        }

        /// <summary>
        /// Walks activities in list order. The stack holds the chain of open ancestors, so its
        /// count is the current depth, and Stack enumeration starts at the top, making
        /// FirstOrDefault the nearest ancestor. A level is clamped to at most the stack depth, so
        /// it can be at most one deeper than the previous activity. Example with levels 0,1,1,0,2:
        /// A is a root; B's parent is A; C pops B and gets parent A; D pops to empty and becomes
        /// root 1; E is clamped from 2 to 1 with parent D. Grouping activities that are not being
        /// edited get an Index but take no place in the tree.
        /// </summary>
        private IEnumerable<ActivityViewModel> UpdateActivityHierarchy()
        {
            Stack<ActivityViewModel> stack = new Stack<ActivityViewModel>();
            List<ActivityViewModel> roots = new List<ActivityViewModel>();
            int i = 0;
            foreach (var activity in Activities)
            {
                activity.ResetAncestry();
                activity.Index = i++;
                if (activity.IsEditing || activity.Type != LanvoTo.WebTime.Bocif.ActivityType.Grouping)
                {
                    activity.Level = Math.Max(0, Math.Min(stack.Count, activity.Level));
                    while (stack.Count > activity.Level)
                        stack.Pop();
                    activity.Parent = stack.FirstOrDefault();
                    if (activity.Parent == null)
                    {
                        roots.Add(activity);
                        activity.BranchIndex = roots.Count - 1;
                    }
                    stack.Push(activity);
                }
            }
            return roots;
        }

        /// <summary>
        /// The scheduler is given the whole project and the start date rather than the root list.
        /// </summary>
        private void RescheduleActivities(IEnumerable<ActivityViewModel> roots)
        {
            if (resources == null || activities == null) return;
            var scheduler = new ActivityScheduler(this, start);
            scheduler.Schedule();
        }


        CompositeCollection activitiesTimeline;
        /// <summary>
        /// Re-fetches the default view only when the collection instance changes, because that
        /// view's current item drives activity and relationship selection.
        /// </summary>
        public CompositeCollection ActivitiesTimeline
        {
            get { return activitiesTimeline; }
            set
            {
                if (activitiesTimeline != value)
                {
                    activitiesTimeline = value;
                    activitiesTimelineView = (CollectionView)CollectionViewSource.GetDefaultView(activitiesTimeline);
                }
            }
        }
        ObservableCollection<ActivityViewModel> activities;
        /// <summary>
        /// The subscription keeps each added or removed activity's Project reference in step, and
        /// the CollectionContainer makes the list visible through the timeline.
        /// </summary>
        public ObservableCollection<ActivityViewModel> Activities
        {
            get { return activities; }
            set
            {
                activitiesTimeline.Remove(value);
                activities = value;
                activities.CollectionChanged += OnProjectCollectionChanged;
                activitiesTimeline.Add(new CollectionContainer { Collection = activities });
                HookupProjectItems(activities);
                Relevel();
                RaisePropertyChangedEvent("Activities");
            }
        }

        ObservableCollection<RelationshipViewModel> relationships;
        public ObservableCollection<RelationshipViewModel> Relationships
        {
            get { return relationships; }
            set
            {
                activitiesTimeline.Remove(value);
                relationships = value;
                relationships.CollectionChanged += OnProjectCollectionChanged;
                activitiesTimeline.Add(new CollectionContainer { Collection = relationships });
                HookupProjectItems(relationships);
                Relevel();
                RaisePropertyChangedEvent("Relationships");
            }
        }

        /// <summary>
        /// Also refreshes resourcesView, which OnAddResource uses to select a newly added resource.
        /// </summary>
        ObservableCollection<ResourceViewModel> resources;
        public ObservableCollection<ResourceViewModel> Resources
        {
            get { return resources; }
            private set
            {
                resources = value;
                resources.CollectionChanged += OnProjectCollectionChanged;
                HookupProjectItems(resources);
                resourcesView = (ListCollectionView)CollectionViewSource.GetDefaultView(resources);
                RaisePropertyChangedEvent("Resources");
            }
        }

        /// <summary>
        /// Does nothing before initialization. Each item is cast to IProjectItem, so an item that
        /// does not implement it throws InvalidCastException.
        /// </summary>
        private void HookupProjectItems(IEnumerable items)
        {
            if (!isInitialized) return;
            foreach (IProjectItem item in items)
            {
                item.Project = this;
            }
        }

        /// <summary>
        /// Added items get this project and removed items lose it. Replace, Move and Reset actions
        /// are ignored, and no rescheduling happens here.
        /// </summary>
        void OnProjectCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (IProjectItem item in e.NewItems)
                    {
                        item.Project = this;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (IProjectItem item in e.OldItems)
                    {
                        item.Project = null;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// End is computed fresh from the activities, so the overview receives the range as it
        /// stands after scheduling.
        /// </summary>
        private void RefreshProjectRange()
        {
            this.overview.SetProjectRange(this.Start, this.End);
            RaisePropertyChangedEvent("Start", "End");
        }

        DateTime start;
        /// <summary>
        /// Relevels only on an actual change, because the scheduler starts from this date.
        /// </summary>
        public DateTime Start
        {
            get { return start; }
            set
            {
                if (start != value)
                {
                    start = value;
                    RaisePropertyChangedEvent("Start");
                    Relevel();
                }
            }
        }



        /// <summary>
        /// The latest end among scheduled activities; DateTime.MaxValue ends are excluded as
        /// unbounded. Example: scheduled activities ending on day 5 and day 9 of the project give
        /// day 9. With no such activities, End equals Start.
        /// </summary>
        public DateTime End
        {
            get
            {
                var scheduledActivities = Activities.EmptyIfNull().Where(a => a.Scheduling != LanvoTo.WebTime.Bocif.ActivitySchedulingModel.None && a.End != DateTime.MaxValue);
                if (scheduledActivities.Any())
                {
                    return scheduledActivities.Select(a => a.End).Max();
                }
                return start;
            }
        }

        string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChangedEvent("Name");
            }
        }

        string code;
        public string Code
        {
            get { return code; }
            set
            {
                code = value;
                RaisePropertyChangedEvent("Code");
            }
        }

        string identifier;
        public string Identifier
        {
            get { return identifier; }
            set
            {
                identifier = value;
                RaisePropertyChangedEvent("Identifier");
            }
        }

        string note;
        public string Note
        {
            get { return note; }
            set
            {
                note = value;
                RaisePropertyChangedEvent("Note");
            }
        }

        bool isReadOnly;
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                RaisePropertyChangedEvent("IsReadOnly");
            }
        }

        ProjectOverviewViewModel overview;
        /// <summary>
        /// The setter also points the new overview back at this project, so the overview and the
        /// project reference each other.
        /// </summary>
        public ProjectOverviewViewModel Overview
        {
            get { return overview; }
            private set
            {
                if (overview != value)
                {
                    overview = value;
                    if (overview != null)
                    {
                        overview.Project = this;
                    }
                    RaisePropertyChangedEvent("Overview");
                }
            }
        }

        int relevelCounter;
        CollectionView activitiesTimelineView;
        ListCollectionView resourcesView;

        /// <summary>
        /// Assignments and progress refer to resources by Name, and relationships to activities by
        /// WbsCode rather than by object, so Load has to resolve these keys back. XAttribute throws
        /// ArgumentNullException for a null value, so a null name, note or comment makes the save
        /// fail. A null image is written as an empty Image element.
        /// </summary>
        public void Save(string filename)
        {
            var doc = new XDocument(new XElement("Project",
                new XAttribute("Name", this.name),
                new XAttribute("Start", this.start),
                Resources.Select(r => new XElement("Resource",
                    new XAttribute("Name", r.Name),
                    new XAttribute("EmployeeNumber", r.EmployeeNumber),
                    new XAttribute("AccentColor", r.AccentColorString),
                    new XElement("Image", r.ImageData == null ? null : Convert.ToBase64String(r.ImageData)))),
                Activities.Select(a => new XElement("Activity",
                    new XAttribute("Name", a.Name),
                    new XAttribute("Level", a.Level),
                    new XAttribute("Start", a.Start),
                    new XAttribute("End", a.End),
                    new XAttribute("Length", a.Length),
                    new XAttribute("Note", a.Note),
                    new XAttribute("Priority", a.Priority),
                    new XAttribute("Scheduling", a.Scheduling),
                    new XAttribute("CompletionCondition", a.CompletionCondition),
                    a.Assignments.Select(s => new XElement("Assignment", new XAttribute("Resource", s.Resource.Name), new XAttribute("Percentage", s.Percentage))),
                    a.Progress.Select(p => new XElement("Progress",
                        new XAttribute("Resource", p.Resource.Name),
                        new XAttribute("Time", p.Time),
                        new XAttribute("Type", p.ProgressType),
                        new XAttribute("Amount", p.Amount),
                        new XAttribute("Comment", p.Comment))))),
                Relationships.Select(r => new XElement("Relationship", new XAttribute("Source", r.Source.WbsCode), new XAttribute("Target", r.Target.WbsCode)))
            ));
            doc.Save(filename);
        }

        /// <summary>
        /// Reads only the first Project element; a file with none yields an empty project. Missing
        /// Length becomes zero and missing Priority 500, and missing enum attributes get their
        /// defaults. Level, Start, End, Percentage and Amount are cast to non-nullable types, so a
        /// missing one throws. Saved activity Start and End become ManualStart and ManualEnd. An
        /// empty Image element loads as an empty byte array, not null. EndInitialization then hooks
        /// up all items and schedules.
        /// </summary>
        public static ProjectViewModel Load(string filename)
        {
            var vm = XDocument.Load(filename).Elements("Project").Select(p => new ProjectViewModel
            {
                Name = (string)p.Attribute("Name"),
                Start = (DateTime)p.Attribute("Start"),
                Resources = new ObservableCollection<ResourceViewModel>(p.Elements("Resource").Select(r => new ResourceViewModel
                {
                    Name = (string)r.Attribute("Name"),
                    EmployeeNumber = (string)r.Attribute("EmployeeNumber"),
                    AccentColorString = (string)r.Attribute("AccentColor"),
                    ImageData = r.Element("Image") == null ? null : Convert.FromBase64String((string)r.Element("Image")),
                })),
                Activities = new ObservableCollection<ActivityViewModel>(p.Elements("Activity").Select(a => new ActivityViewModel
                {
                    ActivityItem = new LanvoTo.WebTime.Bocif.ActivityItem { Name = (string)a.Attribute("Name") },
                    Level = (int)a.Attribute("Level"),
                    ManualStart = (DateTime)a.Attribute("Start"),
                    ManualEnd = (DateTime)a.Attribute("End"),
                    Length = (TimeSpan?)a.Attribute("Length") ?? TimeSpan.Zero,
                    Note = (string)a.Attribute("Note"),
                    Priority = (int?)a.Attribute("Priority") ?? 500,
                    Scheduling = a.Attribute("Scheduling").ToEnumOrDefault(LanvoTo.WebTime.Bocif.ActivitySchedulingModel.None),
                    CompletionCondition = a.Attribute("CompletionCondition").ToEnumOrDefault(LanvoTo.WebTime.Bocif.ActivityCompletionCondition.None),
                    Assignments = new ObservableCollection<ActivityResourceAssignmentViewModel>(a.Elements("Assignment").Select(s => ActivityResourceAssignmentViewModel.CreateUnresolved((string)s.Attribute("Resource"), (double)s.Attribute("Percentage")))),
                    Progress = new ObservableCollection<ProgressViewModel>(a.Elements("Progress").Select(pr => ProgressViewModel.CreateUnresolved((string)pr.Attribute("Resource"), (DateTime)pr.Attribute("Time"), pr.Attribute("Type").ToEnumOrDefault(ProgressType.Hours), (double)pr.Attribute("Amount"), (string)pr.Attribute("Comment")))),
                })),
                Relationships = new ObservableCollection<RelationshipViewModel>(p.Elements("Relationship").Select(r => RelationshipViewModel.CreateUnresolved((string)r.Attribute("Source"), (string)r.Attribute("Target"))))
            }).FirstOrDefault() ?? new ProjectViewModel();
            return vm.EndInitialization();
        }
    }

    public static class XmlExtensions
    {
        /// <summary>
        /// A missing attribute or an empty value returns defaultValue. Otherwise Enum.Parse is
        /// case-sensitive, accepts numeric strings and throws ArgumentException for unknown names.
        /// </summary>
        public static T ToEnumOrDefault<T>(this XAttribute attribute, T defaultValue)
        {
            string value = (string)attribute;
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            else
                return (T)Enum.Parse(typeof(T), value);
        }
    }
}
