/*
 * Holds a break's start and end as TimeSpan values.
 */
using System;

namespace LanvoTo.Client.Advanced
{
    public class PlanScheduleBreakInterval
    {
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }
    }
}
