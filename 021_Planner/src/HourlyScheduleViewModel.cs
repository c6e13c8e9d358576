/*
 * Wraps an hourly schedule as an observable list of interval view models, each built with this
 * schedule as its parent. Because the parent is not a TimePlanViewModel, the interval setters only
 * store their values and trigger no timeline reload.
 */
using M3.Presentation.ViewModel;
using System.Collections.ObjectModel;
using System.Linq;
using LanvoTo.WebTime.Bocif;

namespace Planner
{
    public class HourlyScheduleViewModel : ViewModel
    {
        ObservableCollection<HourlyScheduleIntervalViewModel> _intervals;

        public HourlyScheduleViewModel(ViewModel parent, HourlySchedule schedule)
            : base(parent)
        {
            _intervals = new ObservableCollection<HourlyScheduleIntervalViewModel>(schedule.Intervals.Select(o => new HourlyScheduleIntervalViewModel(this, o)));
        }

        public ObservableCollection<HourlyScheduleIntervalViewModel> Intervals
        {
            get { return _intervals; }
            set { _intervals = value; }
        }
    }
}
