/*
 * Loads and saves one employee's activity progress a week at a time. The constructor picks the
 * resource identifier, moves to the Monday of the current week and loads it; the previous and next
 * commands go through the Day setter, which moves by seven days and reloads. Loading fetches the
 * resource membership for the seven-day period in the background and rebuilds one day view model
 * per date, clearing IsChanged; day and row view models call OnChange to set it again. Saving
 * sends every entry of the week back and then reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using PRITANEX.Collections;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.PersonalClient
{
    public class ActivityProgressWeekViewModel : ViewModel
    {
        Employee employee;
        Identifier resourceId;
        DateTime day;
        List<ActivityProgressDayViewModel> days;
        ActivitySelectorViewModel activitySelector;
        bool isChanged;

        public ActivityProgressWeekViewModel(ViewModel parent, bool inheritWorker, Employee employee)
            : base(parent, true)
        {
            this.employee = employee;

            // Takes the first identifier with an empty Source from the first membership of the
            // first employment that yields one; it is null when none exists, and no week is loaded.
            resourceId = employee.Employments.EmptyIfNull()
                .Select(e => e.ResourceMemberships.EmptyIfNull()
                    .Select(r => r.Id.EmptyIfNull()
                        .FirstOrDefault(id => string.IsNullOrEmpty(id.Source)))
                    .FirstOrDefault())
                .FirstOrDefault(id => id != null);

            day = DateTime.Today;

            // We start with the monday
            day = day.AddDays(-((7 + (int)(day.DayOfWeek - DayOfWeek.Monday)) % 7));

            PreviousWeekCommand = new DelegateCommand(() => Day = Day.AddDays(-7));
            NextWeekCommand = new DelegateCommand(() => Day = Day.AddDays(7));
            ReloadCommand = new DelegateCommand(OnRefresh);
            SaveCommand = new DelegateCommand(OnSave);

            // Created before the OnRefresh call below, which refreshes it.
            activitySelector = new ActivitySelectorViewModel(this, true, false, false);

            // Any ResultChange reported through ViewState reloads the current week, which replaces
            // the day view models and drops unsaved edits.
            ViewState.RegisterOnChanged<ResultChange>((s, a) => OnRefresh());

            OnRefresh();
        }

        public string Title
        {
            get
            {
                return SR.GetString("Text-ActivityProgress");
            }
        }

        public ICommand PreviousWeekCommand { get; private set; }
        public ICommand NextWeekCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand ReloadCommand { get; private set; }

        public void OnRefresh()
        {
            // In the designer nothing is loaded and Days stays null.
            if (DesignHelper.InDesignMode)
                return;
            activitySelector.Refresh(true);

            // The period covers seven days from day, and its start is captured for the callback,
            // so the day models are built for the requested week even if Day changes before the
            // result arrives.
            var period = new ViewPeriod(day, day.AddDays(7));
            DoAsyncWork<ResourceMembership>(
                () => resourceId == null ? null : BocifModel.Current.ResourceMemberships.Get(resourceId.ToString(), period, "workday/activityprogress"), 
                r => OnResourceLoaded(r, period.Start));
        }

        void OnResourceLoaded(ResourceMembership resource, DateTime startDay)
        {
            // A null result, as when there is no resource identifier, leaves the previous Days and
            // IsChanged untouched.
            if (resource != null)
            {
                // Each date gets the workday whose Date equals it exactly, or null, which the day
                // model turns into an empty list.
                Days = Enumerable.Range(0, 7)
                    .Select(i => startDay.AddDays(i))
                    .Select(d => new ActivityProgressDayViewModel(this, d, resource.Workdays.EmptyIfNull().FirstOrDefault(w => w.Date == d)))
                    .ToList();
                IsChanged = false;
            }
        }

        void OnSave()
        {
            // Nothing to save before a week has loaded.
            if (Days == null)
                return;

            // All entries from all seven days are flattened into the single Workday sent with the
            // identifier.
            var resource = new ResourceMembership
            {
                Id = new[] { resourceId },
                Workdays = new Workday[] { new Workday() 
                    {
                        ActivityProgress = Days.SelectMany(d => d.Progress.Select(p => p.GetProgress())).ToArray()
                    } }
            };

            var period = new ViewPeriod(Days.First().Day, Days.First().Day.AddDays(7));
            // Once the update completes, OnRefresh reloads the week, which clears IsChanged.
            DoAsyncWork(
                () => BocifModel.Current.ResourceMemberships.Update(resource, resourceId.ToString(), period),
                OnRefresh);
        }

        public void OnChange()
        {
            IsChanged = true;
        }

        public bool IsChanged
        {
            get
            {
                return isChanged;
            }
            set
            {
                // The event is raised only when the value actually changes.
                if (isChanged != value)
                {
                    isChanged = value;
                    RaisePropertyChangedEvent("IsChanged");
                }
            }
        }

        public List<ActivityProgressDayViewModel> Days
        {
            get
            {
                return days;
            }
            private set
            {
                days = value;
                RaisePropertyChangedEvent("Days");
            }
        }

        public virtual DateTime Day
        {
            get
            {
                return day;
            }
            set
            {
                if (day != value)
                {
                    day = value;
                    RaisePropertyChangedEvent("Day");
                    // Every change of Day reloads the week.
                    OnRefresh();
                }
            }
        }

        public ActivitySelectorViewModel ActivitySelector
        {
            get
            {
                return activitySelector;
            }
        }
    }
}
