/*
 * Provides two orderings of TimeEntry values. TimeEntryComparer sorts by start time (D0) through a
 * shared Instance. TimeEntryIntervalComparer ranks entries by relevance to a fixed interval:
 * overlapping entries come first, larger overlap earlier, then non-overlapping entries by
 * distance.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.DateSet
{
    public class TimeEntryComparer : IComparer<TimeEntry>
    {
        private TimeEntryComparer()
        {
        }

        /// <summary>
        /// The constructor is private, so this single instance is the only way to use the
        /// start-time ordering.
        /// </summary>
        public static readonly IComparer<TimeEntry> Instance = new TimeEntryComparer();

        #region IComparer<TimeEntry> Members

        /// <summary>
        /// Compares only D0, so entries with equal starts compare as 0 whatever their ends; x and y
        /// must be non-null.
        /// </summary>
        public int Compare(TimeEntry x, TimeEntry y)
        {
            return x.D0.CompareTo(y.D0);
        }

        #endregion
    }

    public class TimeEntryIntervalComparer : IComparer<TimeEntry>
    {
        private TimeEntry intervall;

        public TimeEntryIntervalComparer(TimeEntry intervall)
        {
            this.intervall = intervall;
        }

        #region IComparer<TimeEntry> Members

        /// <summary>
        /// With interval 10:00–12:00, x = 10:00–12:00 overlaps 2h and y = 11:00–14:00 overlaps 1h,
        /// so x sorts first (-1). Any overlapping entry beats a non-overlapping one.
        /// </summary>
        public int Compare(TimeEntry x, TimeEntry y)
        {
            if (x.IsIntersecting(intervall) && y.IsIntersecting(intervall))
            {
                TimeEntry intersection = x.Intersect(intervall);
                TimeSpan intersectionDurationX = intersection.Duration;
                TimeSpan intersectionDurationY = y.Intersect(intervall).Duration;

                if (intersectionDurationX < intersectionDurationY)
                {
                    return 1;
                } else if (intersectionDurationX > intersectionDurationY)
                {
                    return -1;
                } else
                {
                    return 0;
                }
            } else if (x.IsIntersecting(intervall))
            {
                return -1;
            } else if (y.IsIntersecting(intervall))
            {
                return 1;
            } else
            {
                // Neither entry overlaps the interval, so the one nearer to it sorts first; equal
                // distances give 0.
                TimeSpan distanceX = intervall.Distance(x.D0, x.D1);
                TimeSpan distanceY = intervall.Distance(y.D0, y.D1);
                if (distanceX < distanceY)
                {
                    return -1;
                } else if (distanceX > distanceY)
                {
                    return 1;
                } else
                {
                    return 0;
                }
            }
        }

        #endregion
    }
}
