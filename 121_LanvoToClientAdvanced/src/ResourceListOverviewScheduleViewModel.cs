/*
 * Counts how many Available schedule intervals of the given resources overlap at each moment and
 * stores the result as spans of constant count. It then shows only the spans that touch a one-day
 * window, with a round scale ceiling above the window's peak count. The constructor builds the
 * span list once and then calls SetWindow. SetWindow sets the window bounds and maxCount, which
 * IntervalsInWindow and Ceiling read, so those two are only meaningful after it has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Two memberships are equal when the internal integers of their Ids match; the hash code is
    /// that same integer, so equal memberships always hash alike.
    /// </summary>
    public class ResourceMembershipIdEqualityComparer : IEqualityComparer<ResourceMembership>
    {
        public static readonly IEqualityComparer<ResourceMembership> Instance = new ResourceMembershipIdEqualityComparer();

        private ResourceMembershipIdEqualityComparer()
        {
        }

        #region IEqualityComparer<ResourceMembership> Members

        public bool Equals( ResourceMembership x, ResourceMembership y )
        {
            return x.Id.ToInternalInt().Value == y.Id.ToInternalInt().Value;
        }

        public int GetHashCode( ResourceMembership obj )
        {
            return obj.Id.ToInternalInt().Value;
        }

        #endregion IEqualityComparer<ResourceMembership> Members
    }

    public class ResourceListOverviewScheduleViewModel : ViewModel
    {
        private List<ResourceListOverviewIntervalViewModel> overviewIntervals;
        private DateTime windowStart;
        private DateTime windowEnd;

        private int maxCount;

        /// <summary>
        /// Ceiling takes the products m*n in order, 1, 2, 5, 10, 20, 50 and so on up to 500000, as
        /// its candidate scale tops.
        /// </summary>
        private static int[] ms = new[] { 1, 10, 100, 1000, 10000, 100000 };
        private static int[] ns = new[] { 1, 2, 5 };

        public ResourceListOverviewScheduleViewModel( ViewModel parent, IEnumerable<ResourceMembership> resources, DateTime selectedWindow )
        {
            // Each Available interval becomes +1 at its Start and -1 at its End, and changes at
            // the same time are summed into one Delta. For example, 8–12 and 10–16 give 8:+1,
            // 10:+1, 12:-1, 16:-1.
            var intervals = resources.EmptyIfNull()
                .SelectMany( r => r.Workdays.EmptyIfNull().SelectMany( wd => wd.Schedule.EmptyIfNull() ) ).Where( i => i.StandardType == ScheduleStandardIntervalType.Available ).SelectMany(
                i => new[] { new { Time = i.Start, Count = 1 }, new { Time = i.End, Count = -1 } } ).GroupBy( i => i.Time, ( k, v ) => new { Time = k, Delta = v.Sum( i => i.Count ) } ).OrderBy( i => i.Time ).ToList();
            overviewIntervals = new List<ResourceListOverviewIntervalViewModel>();
            // Fewer than two distinct times leave no span to emit, so the list stays empty.
            if ( intervals.Count > 1 )
            {
                int count = 0;
                for ( int i = 1; i < intervals.Count; i++ )
                {
                    // The running count, after the change at intervals[i-1], holds until
                    // intervals[i].Time, so the example gives 8–10 count 1, 10–12 count 2 and
                    // 12–16 count 1; spans with a count of zero are skipped.
                    count += intervals[i - 1].Delta;
                    if ( count > 0 )
                    {
                        overviewIntervals.Add( new ResourceListOverviewIntervalViewModel
                        {
                            Start = intervals[i - 1].Time,
                            End = intervals[i].Time,
                            Count = count,
                            Overview = this,
                        } );
                    }
                }
            }
            SetWindow( selectedWindow );
        }

        public void SetWindow( DateTime date )
        {
            windowStart = date;
            windowEnd = date.AddDays( 1.0 );
            // DefaultIfEmpty makes maxCount 0 when no span overlaps the window.
            maxCount = IntervalsInWindow.Select( i => i.Count ).DefaultIfEmpty().Max();
            RaisePropertyChangedEvent( "WindowStart", "WindowEnd", "IntervalsInWindow", "Ceiling" );
        }

        public IEnumerable<ResourceListOverviewIntervalViewModel> IntervalsInWindow
        {
            get
            {
                // Uses strict comparisons, so a span ending exactly at windowStart is left out.
                return overviewIntervals.Where( i => i.End > windowStart && i.Start < windowEnd );
            }
        }

        public int Ceiling
        {
            get
            {
                // Picks the first candidate strictly above maxCount: 0 gives 1, 2 gives 5, and 7
                // gives 10. A maxCount of 500000 or more leaves no candidate, and First then
                // throws.
                return ms.SelectMany( m => ns.Select( n => m * n ) ).First( d => d > maxCount );
            }
        }

        public DateTime WindowStart
        {
            get
            {
                return windowStart;
            }
        }

        public DateTime WindowEnd
        {
            get
            {
                return windowEnd;
            }
        }
    }

    public class ResourceListOverviewIntervalViewModel
    {
        public ResourceListOverviewScheduleViewModel Overview { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public int Count { get; set; }
    }
}
