/*
 * Edits a whole seasonal schedule: a name plus a collection of season view models, optionally
 * backed by the schedule it was loaded from. ToSeasonalSchedule builds a new schedule from the
 * current state. The stored original is used to tell a new schedule from an existing one and to
 * detect a rename.
 */
using System.Collections.ObjectModel;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public class SeasonalScheduleViewModel : ViewModel
    {
        private ObservableCollection<SeasonalScheduleSeasonViewModel> _seasons;
        private string _name;

        public SeasonalScheduleViewModel(ViewModel parent)
            : base(parent)
        {
            _seasons = new ObservableCollection<SeasonalScheduleSeasonViewModel>();

            Name = "Nytt schema";
        }

        public SeasonalScheduleViewModel(ViewModel parent, SeasonalSchedule seasonalSchedule)
            : base(parent)
        {
            SeasonalSchedule = seasonalSchedule;
            _seasons = new ObservableCollection<SeasonalScheduleSeasonViewModel>(seasonalSchedule.Season.Select(o => new SeasonalScheduleSeasonViewModel(this, o)));
            // The field is set directly, so a freshly loaded schedule reports NameChanged as false
            // and raises no events.
            _name = seasonalSchedule.Name;
        }

        public SeasonalSchedule ToSeasonalSchedule()
        {
            SeasonalSchedule seasonalSchedule = new SeasonalSchedule();

            // Every converted schedule is marked shared, and IsSharedSpecified makes the flag
            // count as set.
            seasonalSchedule.IsShared = true;
            seasonalSchedule.IsSharedSpecified = true;

            seasonalSchedule.Name = Name;
            seasonalSchedule.Season = _seasons.Select(o => o.ToScheduleSeason()).ToArray();

            // The id is carried over only from a loaded schedule that has one, so new schedules go
            // out without an id.
            if (SeasonalSchedule != null && SeasonalSchedule.Id != null)
            {
                seasonalSchedule.Id = SeasonalSchedule.Id;
            }

            return seasonalSchedule;
        }

        public ObservableCollection<SeasonalScheduleSeasonViewModel> Seasons
        {
            get
            {
                return _seasons;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                this.RaisePropertyChangedEvent("Name", "NameChanged");
            }
        }

        public SchedulesListViewModel Parent
        {
            get
            {
                return ParentModel as SchedulesListViewModel;
            }
        }

        public bool NameChanged
        {
            get
            {
                if (SeasonalSchedule == null)
                {
                    return false;
                }

                // Example: a loaded name A edited to B gives true, and editing it back to A gives
                // false again; a schedule without a loaded original never reports a change.
                return SeasonalSchedule.Name != _name;
            }
        }

        public bool IsNew
        {
            get
            {
                return SeasonalSchedule == null || SeasonalSchedule.Id == null;
            }
        }

        public SeasonalSchedule SeasonalSchedule { get; set; }
    }
}
