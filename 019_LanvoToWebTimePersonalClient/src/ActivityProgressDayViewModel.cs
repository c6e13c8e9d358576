/*
 * Holds one day's activity-progress entries for the week view, wrapping each stored entry in a row
 * view model that points back here. Entries are added through OnAddProgress and removed by row
 * commands, and each edit is reported through OnChange, which refreshes HasAny and marks the
 * owning week as changed. A new entry gets the first start time that no entry on that day already
 * uses.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using PRITANEX.Collections;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.WebTime.PersonalClient
{
    public class ActivityProgressDayViewModel : ViewModel
    {
        ActivityProgressWeekViewModel week;
        DateTime day;
        ObservableCollection<PersonalActivityProgressViewModel> progress;

        public ActivityProgressDayViewModel(ViewModel parent, DateTime day, Workday workday)
            : base(parent, true)
        {
            // The parent must be the week view model; any other type throws an
            // InvalidCastException here.
            week = (ActivityProgressWeekViewModel)parent;
            this.day = day;

            // A null workday, or one with no progress, gives an empty collection rather than null.
            progress = new ObservableCollection<PersonalActivityProgressViewModel>(
                (workday == null ? Enumerable.Empty<PersonalActivityProgressViewModel>()
                                 : workday.ActivityProgress.EmptyIfNull()
                                    .Select(p => new PersonalActivityProgressViewModel(this, p))));

            AddProgressCommand = new DelegateCommand(OnAddProgress);
        }

        public void OnAddProgress()
        {
            Progress.Add(new PersonalActivityProgressViewModel(this, new ActivityProgress { StartOrTime = FindFreeDaySlot(), Item = new object() }));
            OnChange();
        }

        /// <summary>
        /// Scans the day in 30-minute steps from its start and returns the first time no entry
        /// uses; if all 48 slots are taken, the step halves to 15 minutes, so 00:15 comes next, and
        /// so on.
        /// </summary>
        DateTime FindFreeDaySlot()
        {
            var timeSpan = TimeSpan.FromMinutes(30);
            while (true) 
            {
                for (var t = day; t < day.AddDays(1); t += timeSpan) 
                {
                    if (!progress.Any(p => p.StartOrTime == t))
                        return t;
                }

                timeSpan = TimeSpan.FromTicks(timeSpan.Ticks / 2);
            }
        }

        public void OnChange()
        {
            // HasAny is only re-raised here, not when the collection itself changes, so every add
            // or remove must call OnChange.
            RaisePropertyChangedEvent("HasAny");
            week.OnChange();
        }

        public DateTime Day
        {
            get
            {
                return day;
            }
        }

        public ObservableCollection<PersonalActivityProgressViewModel> Progress
        {
            get
            {
                return progress;
            }
        }

        public bool HasAny
        {
            get
            {
                return progress.Any();
            }
        }

        public ICommand AddProgressCommand { get; private set; }

        public ActivityProgressWeekViewModel Week
        {
            get
            {
                return week;
            }
        }
    }
}
