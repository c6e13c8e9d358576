/*
 * Implements type-ahead search over the parent's project list. Each change to SearchText restarts
 * a 500 ms DispatcherTimer. When the timer fires, the captured text (with slashes removed) is
 * searched only if it still equals the current text and has at least two characters; otherwise the
 * results reset to the placeholder alone. The search runs through DoAsyncWork and splits the text
 * on backslashes: the first part filters projects by name prefix, validity period and optional
 * unit ids, and later parts narrow nested activities level by level. The callback fills
 * SearchResults with the placeholder plus each matching project's first activity. ParentModel must
 * be an ActivitySelectorViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Threading;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class ProjectSearchViewModel : M3.Presentation.ViewModel.ViewModel
    {
        /// <summary>
        /// After ClearResults(true), the placeholder is the first entry in results.
        /// </summary>
        private ProjectSearchPlaceholder placeholder;
        private string unescapedSearchText = string.Empty;
        private ObservableCollection<object> results;
        private DispatcherTimer delayTimer;
        /// <summary>
        /// Text captured when the timer was last started. ActiveDate and ValidUnitIds replay it.
        /// </summary>
        private string delayedText;
        private static readonly TimeSpan dispatcherDelay = TimeSpan.FromMilliseconds(500);
        private ViewPeriod activePeriod = new ViewPeriod();
        private DateTime periodStart;
        private DateTime periodEnd;
        /// <summary>
        /// A null or empty list turns the unit filter off in Search.
        /// </summary>
        private List<int> validUnitIds = new List<int>();
        private ProgressDurationType activityTypeFilter;

        public ProjectSearchViewModel(ViewModel parent)
            : base(parent)
        {
            placeholder = new ProjectSearchPlaceholder(this);
            results = new ObservableCollection<object>();
            // The list starts with only the placeholder, so the view always has an entry to show.
            ClearResults(true);

            //Delay search when user types
            delayTimer = new DispatcherTimer(DispatcherPriority.DataBind);
            // The timer is created on the current dispatcher, so Tick runs on the UI thread that
            // owns results.
            delayTimer.Interval = dispatcherDelay;
            delayTimer.Tick += delayTimer_Tick;
        }

        /// <summary>
        /// Re-applies enabling only when the filter value actually changes and the parent already
        /// has project models. It sets IsDisabled flags on the parent's own project trees, not on a
        /// copy.
        /// </summary>
        public void UseTypeFilter(ProgressDurationType typeFilter)
        {
            var refresh = typeFilter != activityTypeFilter;
            activityTypeFilter = typeFilter;
            if (refresh && ((ActivitySelectorViewModel)ParentModel).ProjectModels != null)
                RefreshTypeFilter(((ActivitySelectorViewModel)ParentModel).ProjectModels);
        }

        /// <summary>
        /// Only the period start is compared. A new date gives a one-day period and reruns the last
        /// text immediately, skipping the timer, but still subject to the current-text check.
        /// </summary>
        public void ActiveDate(DateTime activeDate)
        {
            if (activePeriod == null || activePeriod.Start != activeDate)
            {
                activePeriod = new ViewPeriod(activeDate, activeDate);
                OnSearchTextChangedDelayed(delayedText);
            }
        }

        /// <summary>
        /// Reruns the last captured text immediately so results reflect the new unit set.
        /// </summary>
        public void ValidUnitIds(List<int> ids)
        {
            validUnitIds = ids;
            OnSearchTextChangedDelayed(delayedText);
        }

        private void ClearResults(bool withPlaceholder)
        {
            results.Clear();
            if(withPlaceholder)
                results.Add(placeholder);
        }

        public void RefreshResults()
        {
            OnSearchTextChanged();
        }

        public string SearchText
        {
            get { return unescapedSearchText; }
            set
            {
                unescapedSearchText = value;
                OnSearchTextChanged();
                RaisePropertyChangedEvent("SearchText");
            }
        }

        private string EscapedSearchText
        {
            // Removes every '/' character, so "ab/c" is searched as "abc". Backslashes are kept
            // because they separate levels.
            get { return unescapedSearchText.Replace("/", String.Empty); }
        }

        /// <summary>
        /// Restarting on every keystroke moves the search to 500 ms after the last change.
        /// </summary>
        private void OnSearchTextChanged()
        {
            if (delayTimer.IsEnabled)
                delayTimer.Stop();

            delayedText = EscapedSearchText;
            delayTimer.Start();
        }

        private void delayTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each start fire once.
            delayTimer.Stop();
            OnSearchTextChangedDelayed(delayedText);
        }

        private void OnSearchTextChangedDelayed(string text)
        {
            // The equality check drops text that went stale while the timer ran. A single
            // character such as "a" only clears the list; "ab" starts a search.
            if (!String.IsNullOrEmpty(text) && text.Length > 1 && text == EscapedSearchText)
            {
                DoAsyncWork(() => Search(text, activePeriod), r => OnSearchResultSet(r, text));
            }
            else
                ClearResults(true);
        }

        /// <summary>
        /// Matching is a case-insensitive name prefix, and a project must cover the whole active
        /// period. At most 20 projects are taken before conversion. Each result is a new
        /// ProjectItemSelectorViewModel, and every level that is filtered is copied first, so
        /// assigning Activities never alters the parent's project models.
        /// </summary>
        private IEnumerable<ProjectItemSelectorViewModel> Search(string text, ViewPeriod period)
        {
            try
            {
                // For example, "ab\cd" becomes ["ab", "cd"]: "ab" matches projects and "cd"
                // matches activities.
                var textParts = text.Split('\\');

                var result = new List<ProjectItemSelectorViewModel>();
                if (validUnitIds == null || !validUnitIds.Any())
                    result = (from o in ((ActivitySelectorViewModel)ParentModel).ProjectModels
                              where o.Name.ToLower().StartsWith(textParts[0].ToLower()) && o.Start <= period.Start && o.End >= period.End
                              select o).Take(20).Select(p => new ProjectItemSelectorViewModel { Id = p.Id,
                                                                                                Name = p.Name,
                                                                                                TerminalCode = p.TerminalCode,
                                                                                                IsExpanded = p.IsExpanded,
                                                                                                Activities = p.Activities }).ToList();
                else
                    result = (from o in ((ActivitySelectorViewModel)ParentModel).ProjectModels
                              where o.Name.ToLower().StartsWith(textParts[0].ToLower()) && o.Start <= period.Start && o.End >= period.End && validUnitIds.Contains(o.OrganizationalUnitId)
                              select o).Take(20).Select(p => new ProjectItemSelectorViewModel
                                                                        {
                                                                            Id = p.Id,
                                                                            Name = p.Name,
                                                                            TerminalCode = p.TerminalCode,
                                                                            IsExpanded = p.IsExpanded,
                                                                            Activities = p.Activities
                                                                        }).ToList();

                // "ab\" splits into ["ab", ""], so an empty second part skips activity filtering.
                if (textParts.Count() > 1 && textParts[1].Length > 0)
                {
                    foreach (var project in result)
                    {
                        if (!project.Activities.Any())
                            continue;

                        project.Activities = project.Activities
                            .Select(p => new ActivityItemSelectorViewModel
                            {
                                Id = p.Id,
                                Name = p.Name,
                                TerminalCode = p.TerminalCode,
                                IsExpanded = p.IsExpanded,
                                Activities = p.Activities
                            })
                            .ToList();

                        // Only the project's first activity is narrowed, starting at filter level
                        // 1. OnSearchResultSet shows only that activity.
                        var activity = project.Activities[0];
                        GetFilteredActivities(activity, textParts, 1);
                    }
                }

                return result;
            }
            catch (ArgumentNullException)
            {
                return null;
            }
        }

        public ObservableCollection<object> SearchResults
        {
            get { return results; }
        }

        private void RefreshTypeFilter(IEnumerable<ProjectItemSelectorViewModel> projects)
        {
            foreach (var project in projects)
            {
                if (project.Activities.Any())
                    project.Activities = EnableActivitiesByType(project.Activities, activityTypeFilter);
            }
        }

        /// <summary>
        /// Works recursively and changes the given lists in place. NotSet enables everything; any
        /// other type disables each activity whose AccountType differs.
        /// </summary>
        private List<ActivityItemSelectorViewModel> EnableActivitiesByType(List<ActivityItemSelectorViewModel> activities, ProgressDurationType type)
        {
            foreach (var act in activities)
            {
                act.IsDisabled = !(type == ProgressDurationType.NotSet || act.AccountType == type);
                if (act.Activities.Any())
                    act.Activities = EnableActivitiesByType(act.Activities, type);
            }

            return activities;
        }

        /// <summary>
        /// At each level, keeps the children whose names start with that level's part. An empty
        /// part followed by deeper parts matches all children, so deeper parts can still filter.
        /// For "ab\cd\ef", the children of the first activity are filtered by "cd", then each
        /// surviving child's children by "ef".
        /// </summary>
        private void GetFilteredActivities(ActivityItemSelectorViewModel activity, string[] filters, int level)
        {
            if (filters[level].Length > 0 || filters.Count() > level + 1)
            {
                activity.Activities =
                    (from o in activity.Activities
                     where o.Name.ToLower().StartsWith(filters[level].ToLower())
                     select o).Select(p => new ActivityItemSelectorViewModel
                                               {
                                                   Id = p.Id,
                                                   Name = p.Name,
                                                   TerminalCode = p.TerminalCode,
                                                   IsExpanded = p.IsExpanded,
                                                   Activities = p.Activities
                                               }).ToList();
            }

            if (filters.Count() > level + 1)
            {
                foreach (ActivityItemSelectorViewModel child in activity.Activities)
                {
                    if (child.Activities.Any())
                        GetFilteredActivities(child, filters, level + 1);
                }
            }
        }

        /// <summary>
        /// A null set keeps the current results; otherwise the list is rebuilt from scratch with
        /// the placeholder first.
        /// </summary>
        private void OnSearchResultSet(IEnumerable<ProjectItemSelectorViewModel> resultSet, string queryText)
        {
            if (resultSet != null)
            {
                ClearResults(true);

                foreach (ProjectItemSelectorViewModel project in resultSet)
                {
                    // Each project adds its first activity; projects without activities are skipped.
                    if (project.Activities.Any())
                        results.Add(project.Activities[0]);
                }
            }
        }

        /// <summary>
        /// Marks itself through IsPlaceholder so the view can tell it apart from real results.
        /// </summary>
        public class ProjectSearchPlaceholder : ProjectSearchResultViewModel
        {
            public ProjectSearchPlaceholder(ViewModel parent)
                : base(parent)
            {
            }

            public override bool IsPlaceholder
            {
                get { return true; }
            }
        }
    }

    /// <summary>
    /// Base class for search entries. GoToCommand calls OnNavigate, which does nothing here;
    /// CanNavigate always returns true.
    /// </summary>
    public class ProjectSearchResultViewModel : ViewModel
    {
        public ICommand GoToCommand { get; private set; }

        public ProjectSearchResultViewModel(ViewModel parent)
            : base(parent)
        {
            GoToCommand = new DelegateCommand(OnNavigate, CanNavigate);
        }

        public bool CanNavigate()
        {
            return true;
        }
        protected virtual void OnNavigate()
        {
        }

        /// <summary>
        /// Gives the runtime class name, such as "ProjectSearchPlaceholder" for the placeholder.
        /// </summary>
        public string Type
        {
            get { return GetType().Name; }
        }
        public virtual bool IsPlaceholder
        {
            get { return false; }
        }
    }
}
