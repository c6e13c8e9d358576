/*
 * Represents one timed interval as a date plus start and end times of day, and converts to and
 * from the schedule interval record. An end time earlier than the start time is read as falling on
 * the next day, so an interval can cross midnight. The time setters and the Type setter ask a
 * TimePlanViewModel parent to reload its timeline, so edits reach the drawn timeline.
 */
using System;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace Planner
{
    public class HourlyScheduleIntervalViewModel : ViewModel
    {
        HourlyScheduleIntervalTypeViewModel _type;
        DateTime _startDate;
        TimeSpan _startTime;
        TimeSpan _endTime;

        /// <summary>
        /// The setters reload the timeline of a TimePlanViewModel parent; under any other parent
        /// (an hourly schedule) they only store the value.
        /// </summary>
        public HourlyScheduleIntervalViewModel(ViewModel parent)
            : base(parent)
        { }

        /// <summary>
        /// Copies the three time fields and the type into a new instance under the same parent; the
        /// type object is shared, not copied. Each initializer assignment goes through a setter, so
        /// a TimePlanViewModel parent reloads its timeline once per assignment.
        /// </summary>
        public HourlyScheduleIntervalViewModel Clone()
        {
            return new HourlyScheduleIntervalViewModel(ParentModel)
            {
                StartDate = _startDate,
                StartTime = _startTime,
                EndTime = _endTime,
                Type = _type,
            };
        }

        public HourlyScheduleIntervalViewModel(ViewModel parent, HourlyScheduleInterval interval)
            : base(parent)
        {
            this.StartDate = interval.Start.Date;
            this.StartTime = interval.Start.TimeOfDay;
            this.EndTime = interval.End.TimeOfDay;
            // Casts the interval's Item to ScheduleIntervalType, so this constructor needs that
            // kind of item.
            this.Type = new HourlyScheduleIntervalTypeViewModel(this, (ScheduleIntervalType)interval.Item);
        }

        /// <summary>
        /// Carries only the type's id into the new record's interval type; its name and category
        /// stay unset.
        /// </summary>
        public HourlyScheduleInterval ToHourlyScheduleInterval()
        {
            var s = Start;
            var e = End;
            var intervalType = new ScheduleIntervalType();
            intervalType.Id = Type.Id.ToIdentifierArray();

            return new HourlyScheduleInterval(s, e, null, intervalType);
        }

        #region Properties

        public DateTime Start
        {
            get { return _startDate.Add(_startTime); }
        }

        public DateTime End
        {
            get
            {
                // For example, start 22:00 and end 06:00 give an end at 06:00 on the following day
                // and a length of 8 hours. Equal times give a zero length.
                if (_endTime < _startTime)
                    return _startDate.AddDays(1).Add(_endTime);
                else
                    return _startDate.Add(_endTime);
            }
        }

        public TimeSpan Lenght
        {
            get { return End - Start; }
        }

        public HourlyScheduleIntervalTypeViewModel Type
        {
            get { return _type; }
            set
            {
                _type = value;
                this.RaisePropertyChangedEvent(new[] { "Type" });
                (ParentModel as TimePlanViewModel)?.TriggerTimelineReLoad();
            }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                (ParentModel as TimePlanViewModel)?.TriggerTimelineReLoad();
            }
        }

        public TimeSpan StartTime
        {
            get { return _startTime; }
            set
            {
                // Start values over 24 hours are clamped to exactly 24:00.
                if (value.TotalHours > 24)
                    _startTime = TimeSpan.FromHours(24);
                else
                    _startTime = value;

                (ParentModel as TimePlanViewModel)?.TriggerTimelineReLoad();
            }
        }

        public TimeSpan EndTime
        {
            get { return _endTime; }
            set
            {
                // End values over 24 hours have 24 hours subtracted, so 25:30 becomes 01:30. End
                // then places that time on the next day, because it now falls before the start.
                if (value.TotalHours > 24)
                    _endTime = TimeSpan.FromHours(value.TotalHours - 24);
                else
                    _endTime = value;

                (ParentModel as TimePlanViewModel)?.TriggerTimelineReLoad();
            }
        }

        #endregion
    }
}
