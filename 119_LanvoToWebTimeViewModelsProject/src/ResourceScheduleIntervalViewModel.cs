/*
 * A time interval on a resource's timeline with a kind, such as attending or break; Length is
 * derived from Start and End, and SplitAt or SplitAfter cut one interval into two adjoining pieces
 * of the same kind.
 */
using System;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class ResourceScheduleIntervalViewModel : ViewModel, ITimelineItem
    {
        private DateTime start;
        private DateTime end;
        private ResourceScheduleIntervalType type;

        public DateTime Start
        {
            get
            {
                return this.start;
            }
            set
            {
                if (this.start != value)
                {
                    this.start = value;
                    // Length depends on Start, so its change is announced too.
                    this.RaisePropertyChangedEvent("Start", "Length");
                }
            }
        }

        public DateTime End
        {
            get
            {
                return this.end;
            }
            set
            {
                if (this.end != value)
                {
                    this.end = value;
                    this.RaisePropertyChangedEvent("End", "Length");
                }
            }
        }

        /// <summary>
        /// Computed on each read; negative if End precedes Start, since the setters do not check
        /// order.
        /// </summary>
        public TimeSpan Length
        {
            get
            {
                return this.end - this.start;
            }
        }

        public ResourceScheduleIntervalType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                if (this.type != value)
                {
                    this.type = value;
                    this.RaisePropertyChangedEvent("Type");
                }
            }
        }

        /// <summary>
        /// The duration counts from Start: 08:00–12:00 split after 1 hour gives 08:00–09:00 and
        /// 09:00–12:00.
        /// </summary>
        public ResourceScheduleIntervalViewModel[] SplitAfter(TimeSpan duration)
        {
            return this.SplitAt(this.start + duration);
        }

        public ResourceScheduleIntervalViewModel[] SplitAt(DateTime time)
        {
            // The cut must fall strictly inside; a cut at Start or End would leave an empty piece,
            // so it throws instead.
            if (time <= this.start || time >= this.end)
            {
                throw new ArgumentOutOfRangeException("time");
            }

            // Fields are set directly, so the new pieces raise no change events while being built.
            return new[]
            {
                new ResourceScheduleIntervalViewModel { start = this.start, end = time, type = this.type },
                new ResourceScheduleIntervalViewModel { start = time, end = this.end, type = this.type }
            };
        }
    }
}
