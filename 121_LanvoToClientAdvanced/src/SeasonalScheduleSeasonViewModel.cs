/*
 * Wraps a seasonal schedule season, its intervals and their interval types in editable view models
 * and converts them back. A season model builds one interval model per stored interval, and each
 * interval model builds a type model from the interval's item. The type model then classifies that
 * item by its category text. ToScheduleSeason and ToSeasonalScheduleInterval build fresh data
 * objects from the current edit state rather than updating the ones passed in at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public class SeasonalScheduleSeasonViewModel : ViewModel, IDragable
    {
        private ScheduleSeason _scheduleSeason;
        private ObservableCollection<SeasonalScheduleIntervalViewModel> _intervals;
        private string _name;

        public SeasonalScheduleSeasonViewModel(ViewModel parent)
            : base(parent)
        {
            _intervals = new ObservableCollection<SeasonalScheduleIntervalViewModel>();

            // A new season starts with an empty period set, and both constructors switch off full
            // editing for seasons.
            PeriodSetViewModel = new PeriodSetViewModel(this) { EnableFullEdit = false };
        }

        public SeasonalScheduleSeasonViewModel(ViewModel parent, ScheduleSeason scheduleSeason)
            : base(parent)
        {
            _scheduleSeason = scheduleSeason;
            Name = scheduleSeason.Name;
            // The season's single period is wrapped in a one-element period set so the shared
            // period editor can be reused.
            PeriodSetViewModel = new PeriodSetViewModel(this, new PeriodSet(new[] { scheduleSeason.Item }, null, null, null)) { EnableFullEdit = false };
            _intervals = new ObservableCollection<SeasonalScheduleIntervalViewModel>(scheduleSeason.Intervals.Select(o => new SeasonalScheduleIntervalViewModel(this, o)));
        }

        public ScheduleSeason ToScheduleSeason()
        {
            // Only the first period of the edited set is kept, and First throws if the set has no
            // periods, so a season needs at least one period before it can be converted.
            return new ScheduleSeason
            {
                Name = Name,
                Item = PeriodSetViewModel.ToPeriodSet().Periods.First(),
                Intervals = _intervals.Select(o => o.ToSeasonalScheduleInterval()).ToArray()
            };
        }

        public ObservableCollection<SeasonalScheduleIntervalViewModel> Intervals
        {
            get
            {
                return _intervals;
            }
        }

        // Announced, so the season's button follows its edit.
        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChangedEvent("Name"); }
        }

        public PeriodSetViewModel PeriodSetViewModel { get; set; }
        

        #region IDragable Members

        public Type DataType
        {
            get
            {
                return typeof(ViewModel);
            }
        }

        public void Remove(object o)
        {
          
        }

        #endregion
    }

    public class SeasonalScheduleIntervalViewModel : ViewModel, IDragable
    {
        private SeasonalScheduleInterval _seasonalScheduleInterval;
        private SeasonalScheduleIntervalTypeViewModel _seasonalScheduleIntervalTypeViewModel;
        private List<SeasonalScheduleIntervalTypeViewModel> _intervalTypes;

        public SeasonalScheduleIntervalViewModel(ViewModel parent)
            : base(parent)
        {
            // Each instance gets a new random id on creation; ToSeasonalScheduleInterval does not
            // write it back, so it only identifies the model in memory.
            TempId = Guid.NewGuid();

            // This constructor leaves IntervalType null, so ToSeasonalScheduleInterval throws
            // until a type is assigned.
            PeriodSetViewModel = new PeriodSetViewModel(this);
        }

        public SeasonalScheduleIntervalViewModel(ViewModel parent, SeasonalScheduleInterval seasonalScheduleInterval)
            : base(parent)
        {
            TempId = Guid.NewGuid();
            _seasonalScheduleInterval = seasonalScheduleInterval;
            // The stored item is cast to ScheduleIntervalType, which throws if it holds another
            // type.
            _seasonalScheduleIntervalTypeViewModel = new SeasonalScheduleIntervalTypeViewModel(this, (ScheduleIntervalType)seasonalScheduleInterval.Item);
            PeriodSetViewModel = new PeriodSetViewModel(this, seasonalScheduleInterval.PeriodSet);
        }

        public SeasonalScheduleInterval ToSeasonalScheduleInterval()
        {
            return new SeasonalScheduleInterval
            {
                PeriodSet = PeriodSetViewModel.ToPeriodSet(),
                Item = IntervalType.ScheduleIntervalType
            };
        }

        public SeasonalScheduleIntervalTypeViewModel IntervalType
        {
            get
            {
                return _seasonalScheduleIntervalTypeViewModel;
            }

            set
            {
                _seasonalScheduleIntervalTypeViewModel = value;
                RaisePropertyChangedEvent("IntervalType");
            }
        }

        public List<SeasonalScheduleIntervalTypeViewModel> IntervalTypes
        {
            get
            {
                return _intervalTypes;
            }

            set
            {
                _intervalTypes = value;
                // The selection is announced together with the list so bindings re-read it against
                // the new choices.
                RaisePropertyChangedEvent("IntervalTypes", "IntervalType");
            }
        }

        public string Name
        {
            get
            {
                // Every interval shows the same fixed label.
                return "Interval";
            }
        }

        public PeriodSetViewModel PeriodSetViewModel { get; set; }
        public Guid TempId { get; set; }
        #region IDragable Members

        public Type DataType
        {
            get
            {
                return typeof(ViewModel);
            }
        }

        public void Remove(object o)
        {
           
        }

        #endregion
    }

    public class SeasonalScheduleIntervalTypeViewModel : ViewModel
    {
        private ScheduleIntervalType _scheduleIntervalType;

        public SeasonalScheduleIntervalTypeViewModel(ViewModel parent, ScheduleIntervalType scheduleIntervalType)
            : base(parent)
        {
            _scheduleIntervalType = scheduleIntervalType;

            // Overwrites the standard type of the given interval type with the value derived from
            // its category text, each time a type model is created.
            _scheduleIntervalType.Type = MapCategory(scheduleIntervalType.Category);
        }

        private ScheduleStandardIntervalType MapCategory(string category)
        {
            // Matching ignores case through the current culture's lower-casing, and a null
            // category throws here.
            var categoryName = category.ToLower();

            // Checks run in this order and the first substring hit wins, so a category containing
            // both the flex and the absence word maps to Flex. The premium check also matches any
            // remaining category that merely contains those two letters.
            if (categoryName.Contains("närvaro"))
            {
                return ScheduleStandardIntervalType.Attendence;
            }
            else if (categoryName.Contains("flex"))
            {
                return ScheduleStandardIntervalType.Flex;
            }
            else if (categoryName.Contains("frånvaro"))
            {
                return ScheduleStandardIntervalType.Absence;
            }
            else if (categoryName.Contains("rast") || categoryName.Contains("paus"))
            {
                return ScheduleStandardIntervalType.MealBreak;
            }
            else if (categoryName.Contains("övertid"))
            {
                return ScheduleStandardIntervalType.Overtime;
            }
            else if (categoryName.Contains("obekväm") || categoryName.Contains("ob"))
            {
                return ScheduleStandardIntervalType.ObPremium;
            }
            else if (categoryName.Contains("beredskap"))
            {
                return ScheduleStandardIntervalType.StandByDuty;
            }
            else
            {
                // Categories that match none of the words fall back to Unknown.
                return ScheduleStandardIntervalType.Unknown;
            }
        }

        public ScheduleIntervalType ScheduleIntervalType
        {
            get
            {
                return _scheduleIntervalType;
            }
        }

        public string Name
        {
            get
            {
                return ScheduleIntervalType.Name;
            }
        }
    }
}
