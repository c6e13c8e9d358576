/*
 * Builds the flattened, expandable list of projects and activities that an activity picker shows.
 * Refresh either fetches projects asynchronously through BocifModel or reuses the last fetched
 * array. OnPerformLoaded filters the projects, converts their activity trees recursively and
 * records each kept activity in an id index, then replaces Items from BuildFlatItems. The child
 * view models link back to their parents through their Activities setters, so an activity can find
 * its project through its root ancestor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels {
  public class ActivitySelectorViewModel : ViewModel {
    ICommand _selectActivityCommand;
    bool _allowNone;
    bool _allowDefault;
    bool _showInactive;
    /// <summary>
    /// Its Id lies outside the int range used as keys by the activity index, so GetActivity cannot
    /// return it; callers reach it through GetDefault, as they reach the no-activity entry through
    /// GetNone.
    /// </summary>
    readonly ActivityItemSelectorViewModel _defaultActivity = new ActivityItemSelectorViewModel { Name = Localization.GetString("Text-PlannedActivity"), Id = Int64.MaxValue - 1 };
    readonly ActivityItemSelectorViewModel _noActivity = new ActivityItemSelectorViewModel { Name = Localization.GetString("Text-NoActivity"), Id = Int64.MaxValue - 2, IsNoActivity = true };
    List<ProjectItemSelectorViewModel> _projectModels;
    List<object> _flatItems;
    /// <summary>
    /// Replaced on every OnPerformLoaded and filled only as a side effect of the converter's Index
    /// calls. A repeated id keeps the entry indexed last.
    /// </summary>
    Dictionary<int, ActivityItemSelectorViewModel> _activityIndex;
    ProjectSearchViewModel _projectSearchViewModel;
    Project[] _loadedProjects;
    public ActivitySelectorViewModel(ViewModel parent, bool allowNone, bool allowDefault, bool showInactive)
      : base(parent, true) {

      _allowNone = allowNone;
      _allowDefault = allowDefault;
      _showInactive = showInactive;
      
      Period = ViewPeriod.Always;

      // Activity is a plain auto-property, so the command raises the change notification itself
      // after assigning it.
      _selectActivityCommand = new DelegateCommand<ActivityItemSelectorViewModel>(
          o => { Activity = o; RaisePropertyChangedEvent("Activity"); });

      _projectSearchViewModel = new ProjectSearchViewModel(this);
    }

    /// <summary>
    /// Refresh(true) fetches again in the background; Refresh(false) rebuilds from _loadedProjects,
    /// which picks up changes such as a new Period or expanded nodes. Before any successful load,
    /// _loadedProjects is null and OnPerformLoaded does nothing.
    /// </summary>
    public void Refresh(bool reload) {
      if(reload) {
        DoAsyncWork(() => BocifModel.Current.Project.GetAll("activity/activityItem|activity/project;hidehidden=true"),
                                                              OnLoaded);
      }
      else {
        OnPerformLoaded(_loadedProjects);
      }
    }

    /// <summary>
    /// Read by the date-overlap filter in OnPerformLoaded, so set it before calling Refresh.
    /// </summary>
    public ViewPeriod Period { get; set; }

    public DateTime ActivityDate {
      set {
        // Write-only: the time of day is dropped and only the date is passed on to the search view
        // model.
        _projectSearchViewModel.ActiveDate(value.Date);
      }
    }

    public List<int> ValidUnitIds {
      set {
        _projectSearchViewModel.ValidUnitIds(value);
      }
    }

    public bool AllowTimeActivitiesOnly {
      set {
        // true limits the search to Time or Units activities; false clears the filter to Any.
        _projectSearchViewModel.UseTypeFilter(value ? ProgressDurationType.Time | ProgressDurationType.Units : ProgressDurationType.Any);
      }
    }

    public ActivityItemSelectorViewModel Activity { get; set; }

    public ICommand SelectActivityCommand {
      get {
        return _selectActivityCommand;
      }
    }

    /// <summary>
    /// Returns null for an unknown id, because TryGetValue leaves ret at its default.
    /// </summary>
    public ActivityItemSelectorViewModel GetActivity(int id) {
      ActivityItemSelectorViewModel ret;
      _activityIndex.TryGetValue(id, out ret);
      return ret;
    }

    public ActivityItemSelectorViewModel GetDefault() {
      return _defaultActivity;
    }

    public ActivityItemSelectorViewModel GetNone() {
      return _noActivity;
    }

    /// <summary>
    /// A null result is ignored, so the previously loaded projects stay in place.
    /// </summary>
    private void OnLoaded(Project[] projects) {
      if(null != projects) {
        _loadedProjects = projects;
        OnPerformLoaded(projects);
      }
    }

    private void OnPerformLoaded(Project[] projects) {
      if(projects != null) {
        // Declared as null first so that the lambda below can call itself for SubActivities.
        Func<IEnumerable<Activity>, int, IEnumerable<ActivityItemSelectorViewModel>> converter = null; // Recursion

        // Depth counts from 1 for a project's top-level activities and grows by one per level.
        // Index runs inside Select, so activities enter the index only when ToList enumerates
        // them.
        converter = (aas, d) => aas == null ? Enumerable.Empty<ActivityItemSelectorViewModel>() :
          aas.Where(a => _showInactive || a.Status != ActivityStatus.Inactive)
            .Select(a => Index(new ActivityItemSelectorViewModel {
              Name = a.Name,
              Id = a.Id.ToInternalInt().Value,
              TerminalCode = a.TerminalCode,
              IsExpanded = false,
              Depth = d,
              AccountType = ConvertActivityAccountTypeToProgressDurationType(a.ActivityItem),
              Activities = converter(a.SubActivities, d + 1).ToList()
            }));

        // Created before the projects are converted, so the Index calls made during conversion
        // fill this new index and ids from the previous load are dropped.
        _activityIndex = new Dictionary<int, ActivityItemSelectorViewModel>();

        _projectModels = projects.Where(p => !p.IsHiddenSpecified || !p.IsHidden)
                                 .Where(p => _showInactive || p.Status != ProjectStatus.Inactive)
                                 .Where(p => (!p.StartSpecified || p.Start <= Period.End) && (!p.EndSpecified || p.End >= Period.Start))
                                 .Select(p => new ProjectItemSelectorViewModel {
                                   Name = p.Name,
                                   Id = p.Id.ToInternalInt().Value,
                                   TerminalCode = p.TerminalCode,
                                   IsExpanded = false,
                                   Activities = converter(p.Activities, 1).ToList(),
                                   Start = p.StartSpecified ? p.Start : DateTime.MinValue,
                                   End = p.EndSpecified ? p.End : DateTime.MaxValue,
                                   OrganizationalUnitId = p.OrganizationalUnit.Id.ToInternalInt().Value
                                 }).ToList();

        // All models are created collapsed, so at first the list holds only the optional None and
        // Default entries and the projects.
        Items = BuildFlatItems();

        // Refresh the searchview
        if(_projectSearchViewModel.SearchText != null && _projectSearchViewModel.SearchText.Length > 1) {
          _projectSearchViewModel.RefreshResults();
        }
      }
    }

    /// <summary>
    /// Falls back to Time when item is null, has no account type, or has a type that the switch
    /// does not list.
    /// </summary>
    private ProgressDurationType ConvertActivityAccountTypeToProgressDurationType(ActivityItem item) {
      ProgressDurationType type = ProgressDurationType.Time;
      if(item != null && item.AccountTypeSpecified) {
        switch(item.AccountType) {
          case ActivityAccountType.None:
          case ActivityAccountType.VAC:
            type = ProgressDurationType.Time;
            break;
          case ActivityAccountType.PRG:
            type = ProgressDurationType.Units;
            break;
        };
      }
      return type;
    }

    private ActivityItemSelectorViewModel Index(ActivityItemSelectorViewModel activity) {
      _activityIndex[(int)activity.Id] = activity;
      return activity;
    }

    /// <summary>
    /// Returns the list cached by the setter, which is null until the first load.
    /// </summary>
    public IEnumerable<object> Items {
      get {
        return _flatItems;
      }
      set {
        _flatItems = value.ToList();
        RaisePropertyChangedEvent("Items");
      }
    }

    /// <summary>
    /// Example: with both flags set, the order is None, Default, then P1 followed by its visible
    /// activities if P1 is expanded, then P2, and so on.
    /// </summary>
    private IEnumerable<object> BuildFlatItems() {
      if(_allowNone) {
        yield return _noActivity;
      }

      if(_allowDefault) {
        yield return _defaultActivity;
      }

      foreach(ProjectItemSelectorViewModel p in _projectModels) {
        yield return p;
        if(p.IsExpanded) {
          foreach(ActivityItemSelectorViewModel a in p.Activities.SelectMany(a => EnumerateActivity(a))) {
            yield return a;
          }
        }
      }
    }

    /// <summary>
    /// Walks the tree depth-first, parent before children. A collapsed activity hides its whole
    /// subtree, even if its descendants are expanded.
    /// </summary>
    private IEnumerable<ActivityItemSelectorViewModel> EnumerateActivity(ActivityItemSelectorViewModel a) {
      yield return a;
      if(a.IsExpanded) {
        foreach(ActivityItemSelectorViewModel s in a.Activities.SelectMany(s => EnumerateActivity(s))) {
          yield return s;
        }
      }
    }

    public ProjectSearchViewModel ProjectSearchViewModel {
      get {
        return _projectSearchViewModel;
      }
    }

    public List<ProjectItemSelectorViewModel> ProjectModels {
      get {
        return _projectModels;
      }
    }
  }

  /// <summary>
  /// Projects show as non-selectable header rows. Equality and the hash code depend only on Id, so
  /// instances built by different loads compare equal.
  /// </summary>
  public class ProjectItemSelectorViewModel : ViewModel {
    List<ActivityItemSelectorViewModel> activities;
    public DateTime Start;
    public DateTime End;

    public List<ActivityItemSelectorViewModel> Activities {
      get {
        return activities;
      }
      set {
        activities = value;
        // Sets Project only on direct children; deeper activities reach the project through their
        // Parent chain.
        activities.ForEach(a => a.Project = this);
      }
    }

    public string Name { get; set; }

    public string TerminalCode { get; set; }

    /// <summary>
    /// Always 0, one level above the project's top-level activities.
    /// </summary>
    public int Depth {
      get {
        return 0;
      }
    }

    public long Id { get; set; }

    public bool IsExpanded { get; set; }

    public bool IsGroup {
      get {
        return false;
      }
    }

    public bool IsProject {
      get {
        return true;
      }
    }

    public bool IsSelectable {
      get {
        return false;
      }
    }

    public int OrganizationalUnitId { get; set; }

    public override string ToString() {
      return Name;
    }

    public override bool Equals(object obj) {
      return obj is ProjectItemSelectorViewModel && ((ProjectItemSelectorViewModel)obj).Id == Id;
    }

    public override int GetHashCode() {
      return (int)Id;
    }


  }

  public class ActivityItemSelectorViewModel : ViewModel {
    List<ActivityItemSelectorViewModel> activities;
    ProjectItemSelectorViewModel project;

    public List<ActivityItemSelectorViewModel> Activities {
      get {
        return activities;
      }
      set {
        activities = value;
        // Gives each child a Parent, which NameWithPath and the Project getter both walk.
        activities.ForEach(a => a.Parent = this);
      }
    }

    public ActivityItemSelectorViewModel Parent { get; set; }

    /// <summary>
    /// Only a root activity uses its stored project; any other activity defers to its parent, so
    /// moving a subtree needs no update.
    /// </summary>
    public ProjectItemSelectorViewModel Project {
      get {
        if(Parent == null) {
          return project;
        }
        return Parent.Project;
      }
      set {
        project = value;
      }
    }

    public string Name { get; set; }

    public string TerminalCode { get; set; }

    public int Depth { get; set; }

    public long Id { get; set; }

    public bool IsExpanded { get; set; }

    public bool IsProject {
      get {
        return false;
      }
    }

    /// <summary>
    /// A group has at least one child. Groups are never selectable, so the picker can only choose
    /// leaves, including the None and Default entries, whose Activities is null.
    /// </summary>
    public bool IsGroup {
      get {
        return Activities != null && Activities.Any();
      }
    }

    public bool IsSelectable {
      get {
        return Activities == null || !Activities.Any();
      }
    }

    public bool IsNoActivity { get; set; }

    public ProgressDurationType AccountType { get; set; }

    public bool IsDisabled { get; set; }

    public override string ToString() {
      return Name;
    }

    public override bool Equals(object obj) {
      return obj is ActivityItemSelectorViewModel && ((ActivityItemSelectorViewModel)obj).Id == Id;
    }

    public override int GetHashCode() {
      return (int)Id;
    }

    /// <summary>
    /// Example: Design under Build under the root Main gives Main\Build\Design. The project name is
    /// not part of the path.
    /// </summary>
    public string NameWithPath {
      get {
        if(Parent == null) {
          return Name;
        }
        return Parent.NameWithPath + "\\" + Name;
      }
    }
  }


  
}
