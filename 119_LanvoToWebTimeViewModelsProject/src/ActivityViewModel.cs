/*
 * Represents one activity of a project's work breakdown tree for the UI. It holds scheduling
 * inputs, metadata and display position, and keeps parent/child links from which WBS codes and
 * ancestor/descendant walks are derived. Its commands forward indent, outdent, move, delete,
 * connect and add-assignment/progress edits to the owning Project. Setters raise change events
 * only on real changes, and edits to scheduling inputs, parent or children call
 * Project.OnSchedulingChanged once a Project is attached. A new Project is pushed down to the
 * activity's assignments and progress entries.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Windows.Input;
using System.Windows;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace LanvoTo.WebTime.ViewModels.Project
{
    [DebuggerDisplay("{name} - Level: {level}, Parent: ({parent.name})")]
	public class ActivityViewModel : ListViewModel
	{
        /// <summary>
        /// Defaults are priority 500 on the 0 to 1000 scale, automatic scheduling and completion by
        /// explicit marking. All collections start empty rather than null, except children, which
        /// stays null until AddChild runs.
        /// </summary>
        public ActivityViewModel()
        {
            this.Note = string.Empty;
            this.Priority = 500;
            this.scheduling = ActivitySchedulingModel.Automatic;
            this.completion = ActivityCompletionCondition.MarkedComplete;
            
            this.relationships = new List<RelationshipViewModel>();
            this.slices = new List<ActivitySliceViewModel>();

            this.progress = new ObservableCollection<ProgressViewModel>();
            this.assignments = new ObservableCollection<ActivityResourceAssignmentViewModel>();

            // Indent is enabled only when BranchIndex is not 0, so the first child of a parent, as
            // numbered by AddChild, cannot be indented. FlushCommand outdents and needs a Level
            // above 0.
            this.IndentCommand =
                new DelegateCommand(
                    () => this.Project.SetActivityLevel(this, 1),
                    () => this.branchIndex != 0
                );
            this.FlushCommand =
                new DelegateCommand(
                    () => this.Project.SetActivityLevel(this, -1),
                    () => this.level > 0
                );
            // Index is checked against the project's Activities list: moving up needs Index above
            // 0, and moving down needs Index below Count - 1.
            this.MoveUpCommand =
                new DelegateCommand(
                    () => this.Project.MoveActivity(this, -1),
                    () => this.index > 0
                );
            this.MoveDownCommand =
                new DelegateCommand(
                    () => this.Project.MoveActivity(this, +1),
                    () => this.index < this.Project.Activities.Count - 1
                );
            this.DeleteCommand =
                new DelegateCommand(
                    () => this.Project.DeleteActivity(this)
                );
            // The command parameter is the source activity, and this activity becomes the target:
            // OnConnect passes them to Project.AddRelationship in that order.
            this.ConnectCommand =
                new DelegateCommand<ActivityViewModel>(
                    OnConnect,
                    OnCanConnect
                );

            this.AddResourceAssignmentCommand =
                new DelegateCommand(
                    () => this.Project.AddResourceAssignment(this)
                );
            this.AddProgressCommand =
                new DelegateCommand(
                    () => this.Project.AddActivityProgress(this)
                );

            this.ResetAncestry();
        }

        #region Commands
        public ICommand IndentCommand { get; private set; }
        public ICommand FlushCommand { get; private set; }

        public ICommand MoveUpCommand { get; private set; }
        public ICommand MoveDownCommand { get; private set; }
        
        public ICommand DeleteCommand { get; private set; }
        
        public ICommand ConnectCommand { get; private set; }

        public ICommand AddResourceAssignmentCommand { get; private set; }
        public ICommand AddProgressCommand { get; private set; }
        #endregion.
        #region Navigation
        /// <summary>
        /// Assigning a parent appends this activity to that parent's children through AddChild,
        /// which sets BranchIndex to its position there. The order of Parent assignments therefore
        /// decides the WBS numbering. Only the new parent is updated; the previous parent's child
        /// list is left as it is. WbsCode is announced together with Parent because it is built
        /// from the parent chain.
        /// </summary>
        public ActivityViewModel Parent
            { get { return this.parent; }
                internal set {
                    parent = value;
                    if (parent != null) { parent.AddChild(this); }
                    this.RaisePropertyChangedEvent("Parent", "WbsCode");
                    this.OnActivityChanged();
                }
            }

        public override string ProjectItemType { get { return "Activity"; } }
        /// <summary>
        /// Passes the new Project to every assignment and progress entry. For a progress entry this
        /// also runs its resource-name resolution in ProgressViewModel's Project setter.
        /// </summary>
        protected override void OnProjectChanged()
        {
            foreach (var x in this.assignments)
            {
                x.Project = this.Project;
            }
            foreach (var x in this.progress)
            {
                x.Project = this.Project;
            }
        }

        #region Navigation (Details)
        /// <summary>
        /// Detaches the activity by clearing children, parent and index directly, without change
        /// events. BranchIndex and Level keep their values until they are reassigned.
        /// </summary>
        internal void ResetAncestry()
        {
            this.children = null;
            this.parent = null;
            this.index = 0;
        }
        /// <summary>
        /// Numbers the child by its position in the list: the first child gets BranchIndex 0 (WBS
        /// suffix 1), and the third gets 2 (suffix 3). The child's Parent field is not set here,
        /// because the Parent setter is the caller. The scheduler is then notified for this parent
        /// activity.
        /// </summary>
        public void AddChild(ActivityViewModel child)
        {

            if (this.children == null)
                this.children = new List<ActivityViewModel>();
            this.children.Add(child);
            child.BranchIndex = this.children.Count - 1;
            this.OnActivityChanged();
        }

        /// <summary>
        /// Refuses a link when either activity is the other or one of its ancestors. An activity
        /// therefore cannot be connected to itself, to an ancestor or to a descendant. Example:
        /// with 1.2 under 1, connecting 1 and 1.2 in either direction returns false, while 1.2 and
        /// 2 may be connected.
        /// </summary>
        bool OnCanConnect(ActivityViewModel source)
        {
            if (source.AncestorsAndSelf.Contains(this) || this.AncestorsAndSelf.Contains(source))
                return false;
            return true;
        }
        private void OnConnect(ActivityViewModel source)
        {
            this.Project.AddRelationship(source, this);
        }

        internal void AddRelationship(RelationshipViewModel relationship)
        {
            this.relationships.Add(relationship);
        }
        internal void RemoveRelationsip(RelationshipViewModel relationship)
        {
            this.relationships.Remove(relationship);
        }

        /// <summary>
        /// children is null until the first AddChild, so both members treat null as having no
        /// children.
        /// </summary>
        public bool HasChildren { get { return this.children != null && this.children.Any(); } }
        public IEnumerable<ActivityViewModel> Children { get { return this.children ?? Enumerable.Empty<ActivityViewModel>(); } }

        /// <summary>
        /// Lazy depth-first pre-order walk without recursion. The stack holds one enumerator per
        /// open level, and First() on a Stack returns its top, so each step advances the deepest
        /// open level. A yielded activity with children pushes their enumerator, so its subtree
        /// comes before its next sibling; exhausted enumerators are disposed and popped. Example:
        /// children A (with A1, A2) and B yield A, A1, A2, B.
        /// </summary>
        public IEnumerable<ActivityViewModel> Descendants
        {
            get
            {
                if (this.children != null)
                {
                    Stack<IEnumerator<ActivityViewModel>> path = new Stack<IEnumerator<ActivityViewModel>>();
                    path.Push(this.children.GetEnumerator());
                    while (path.Any())
                    {
                        if (!path.First().MoveNext())
                        {
                            path.First().Dispose();
                            path.Pop();
                            continue;
                        }
                        yield return path.First().Current;
                        if (path.First().Current.children != null)
                            path.Push(path.First().Current.children.GetEnumerator());
                    }
                }
            }
        }
        /// <summary>
        /// Both walk the parent chain upward, nearest first. Ancestors starts at the parent, and
        /// AncestorsAndSelf starts at this activity.
        /// </summary>
        public IEnumerable<ActivityViewModel> Ancestors
        { get { for (ActivityViewModel current = this.parent; current != null; current = current.parent) yield return current; } }
        public IEnumerable<ActivityViewModel> AncestorsAndSelf
        { get { for (ActivityViewModel current = this; current != null; current = current.parent) yield return current; } }
        #endregion.
        #endregion
        #region Meta
        private string name = string.Empty;
        private string note;
        /// <summary>
        /// The getter maps a null note to empty. HasNote is announced with Note because both read
        /// the same field.
        /// </summary>
        public string Note
        {
            get { return this.note ?? string.Empty; }
            set {
                if (this.note != value) {
                    this.note = value;
                    this.RaisePropertyChangedEvent("Note", "HasNote");
                }
            }
        }

        public bool HasNote { get { return !string.IsNullOrEmpty(this.note); } }

        private int priority;
        /// <summary>
        /// Stored clamped to 0 to 1000: setting 1500 stores 1000, and setting -5 stores 0. Changes
        /// are reported to the scheduler.
        /// </summary>
        public int Priority
        {
            get { return this.priority; }
            set {
                if (this.priority != value)
                {
                    this.priority = Math.Max(Math.Min(value, 1000), 0);
                    this.RaisePropertyChangedEvent("Priority");
                    this.OnActivityChanged();
                }
            }
        }

        /// <summary>
        /// Built recursively from the parent chain using one-based positions. A root at BranchIndex
        /// 0 gives "1", and a child at BranchIndex 2 under "1.4" gives "1.4.3".
        /// </summary>
        public String WbsCode
        {
            get {
                return
                    (this.parent == null ? string.Empty : this.parent.WbsCode) +
                    (this.parent == null ? string.Empty : ".") +
                    (this.branchIndex + 1);
            }
        }

        private ActivityType type;
        public ActivityType Type 
        {
            get { return this.type; }
            internal set
            {
                if (this.type != value) {
                    this.type = value;
                    this.RaisePropertyChangedEvent("Type");
                    this.OnActivityChanged();
                }
            }
        }
        #endregion
        #region Scheduling
        /// <summary>
        /// Start and End only raise change events. Unlike ManualStart, ManualEnd and Length, they
        /// do not call OnActivityChanged, so writing them does not notify the project's scheduler.
        /// </summary>
        private DateTime start;
        public DateTime Start
        {
            get { return this.start; }
            set {
                if (this.start != value) {
                    this.start = value;
                    this.RaisePropertyChangedEvent("Start");
                }
            }
        }
        private DateTime manualStart;
        public DateTime ManualStart
        {
            get { return this.manualStart; }
            set {
                if (this.ManualStart != value) {
                    this.manualStart = value;
                    this.RaisePropertyChangedEvent("ManualStart");
                    this.OnActivityChanged();
                }
            }
        }
        private DateTime end;
        public DateTime End
        {
            get { return this.end; }
            set {
                if (this.end != value) {
                    this.end = value;
                    this.RaisePropertyChangedEvent("End");
                }
            }
        }
        private DateTime manualEnd;
        public DateTime ManualEnd
        {
            get { return this.manualEnd; }
            set {
                if (this.ManualEnd != value) {
                    this.manualEnd = value;
                    this.RaisePropertyChangedEvent("ManualEnd");
                    this.OnActivityChanged();
                }
            }
        }
        private TimeSpan length;
        public TimeSpan Length
        {
            get { return this.length; }
            set {
                if (this.length != value) {
                    this.length = value;
                    this.RaisePropertyChangedEvent("Length");
                    this.OnActivityChanged();
                }
            }
        }
        /// <summary>
        /// Every edit on this activity reaches the project's scheduler through this method. Edits
        /// made while no Project is attached are not reported.
        /// </summary>
        private void OnActivityChanged()
        {
            if (this.Project != null)
            {
                this.Project.OnSchedulingChanged(this);
            }
        }
        #endregion
        #region Presentation
        /// <summary>
        /// Level and Index are display values with change events and no scheduler call. The move
        /// commands compare Index with the project's Activities count.
        /// </summary>
        private int level;
        public int Level
        {
            get { return this.level; }
            set {
                if (this.level != value) {
                    this.level = value;
                    this.RaisePropertyChangedEvent("Level");
                }
            }
        }
        private int index;
        public int Index
        {
            get { return this.index; }
            internal set {
                if (this.index != value) {
                    this.index = value;
                    this.RaisePropertyChangedEvent("Index");
                }
            }
        }
        private int branchIndex;
        /// <summary>
        /// Written by AddChild and by any public caller. A change re-announces WbsCode for this
        /// activity only.
        /// </summary>
        public int BranchIndex
        {
            get { return this.branchIndex; }
            set {
                if (this.branchIndex != value) {
                    this.branchIndex = value;
                    this.RaisePropertyChangedEvent("BranchIndex", "WbsCode");
                }
            }
        }

        /// <summary>
        /// Read through ActivityItem, so ActivityItem must be set before Name is read. No change
        /// event is raised for Name.
        /// </summary>
        public string Name { get { return this.ActivityItem.Name; } }
        
        private string identifier;
        public string Identifier
        {
            get { return this.identifier; }
            set {
                if (this.identifier != value) {
                    this.identifier = value;
                    this.RaisePropertyChangedEvent("Identifier");
                }
            }
        }
        private string code;
        /// <summary>
        /// Falls back to the name field when no explicit code is set, while HasCode looks only at
        /// the explicit code.
        /// </summary>
        public string Code
        {
            get { return this.code ?? this.name; }
            set {
                if (this.code != value) {
                    this.code = value;
                    this.RaisePropertyChangedEvent("Code", "HasCode");
                }
            }
        }

        public bool HasCode { get { return !string.IsNullOrEmpty(this.code); } }
        #endregion
        #region Other
        private ActivitySchedulingModel scheduling;
        /// <summary>
        /// Switching from Automatic to Manual seeds the manual range with the current Start and
        /// End. It writes the fields directly, so no ManualStart or ManualEnd events or extra
        /// scheduler calls fire; one OnActivityChanged follows. Example: an automatic activity
        /// spanning the 3rd to the 7th keeps that span as its manual range. Other transitions leave
        /// the manual dates untouched.
        /// </summary>
        public ActivitySchedulingModel Scheduling
        {
            get { return this.scheduling; }
            set {
                if (this.scheduling != value) {
                    if (value == ActivitySchedulingModel.Manual && this.scheduling == ActivitySchedulingModel.Automatic) {
                        this.manualStart = this.Start;
                        this.manualEnd = this.End;
                    }
                    this.scheduling = value;
                    this.RaisePropertyChangedEvent("Scheduling");
                    this.OnActivityChanged();
                }
            }
        }

        private ActivityCompletionCondition completion;
        public ActivityCompletionCondition CompletionCondition
        {
            get { return this.completion; }
            set
            {
                if (this.completion != value)
                {
                    this.completion = value;
                    this.RaisePropertyChangedEvent("CompletionCondition");
                    this.OnActivityChanged();
                }
            }
        }


        private ActivityStatus status;
        /// <summary>
        /// Status and CompletionPercentage have internal setters and never call OnActivityChanged,
        /// so assigning them does not notify the scheduler.
        /// </summary>
        public ActivityStatus Status
        {
            get { return this.status; }
            internal set
            {
                if (this.status != value)
                {
                    this.status = value;
                    this.RaisePropertyChangedEvent("Status");
                }
            }
        }

        private double completionPercentage;
        public double CompletionPercentage
        {
            get { return this.completionPercentage; }
            internal set
            {
                if (completionPercentage != value)
                {
                    this.completionPercentage = value;
                    this.RaisePropertyChangedEvent("CompletionPercentage");
                }
            }
        }

        private ObservableCollection<ActivityResourceAssignmentViewModel> assignments;
        /// <summary>
        /// Replacing the collection sets each entry's Activity to this activity. Entries added to
        /// the collection later are not updated by this setter.
        /// </summary>
        public ObservableCollection<ActivityResourceAssignmentViewModel> Assignments
        {
            get { return this.assignments; }
            set
            {
                if (this.assignments != value)
                {
                    this.assignments = value;

                    foreach (var x in this.assignments)
                        x.Activity = this;

                    this.RaisePropertyChangedEvent("Assignments");
                }
            }
        }

        private ObservableCollection<ProgressViewModel> progress;
        /// <summary>
        /// Works like Assignments: each entry in the new collection gets this activity as its
        /// Activity.
        /// </summary>
        public ObservableCollection<ProgressViewModel> Progress
        {
            get { return progress; }
            set
            {
                if (this.progress != value)
                {
                    this.progress = value;

                    foreach (var x in value)
                        x.Activity = this;

                    this.RaisePropertyChangedEvent("Progress");
                }
            }
        }

        private List<ActivitySliceViewModel> slices;
        /// <summary>
        /// This is a plain list. Replacing it raises Slices, but adding to or removing from the
        /// existing list raises nothing.
        /// </summary>
        public List<ActivitySliceViewModel> Slices
        {
            get { return this.slices; }
            set
            {
                if (this.slices != value)
                {
                    this.slices = value;
                    this.RaisePropertyChangedEvent("Slices");
                }
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.RaisePropertyChangedEvent("IsSelected");
                }
            }
        }

        /// <summary>
        /// Source of Name. This auto-property raises no change event.
        /// </summary>
        public ActivityItem ActivityItem { get; set; }

        private ActivityViewModel parent;
        private List<ActivityViewModel> children;

        private List<RelationshipViewModel> relationships;
        #endregion
	}
}
