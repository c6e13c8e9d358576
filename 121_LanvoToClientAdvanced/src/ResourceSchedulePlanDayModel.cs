/*
 * One day of a resource's schedule plan. It keeps the day's date, a start equal to that date, the
 * given end, and only those planned intervals that overlap the 24 hours from the date. Date, Start
 * and End can be reassigned later. The interval list, however, is filtered once in the constructor
 * and is not recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using M3.Presentation;
using M3.Presentation.ViewModel;
using PRITANEX.Collections;
using System.Windows.Controls;
using PRITANEX.Localization;

namespace LanvoTo.Client.Advanced
{
    public class ResourceSchedulePlanDayModel : ViewModel
    {
        DateTime date;
        DateTime start;
        DateTime end;
        List<ResourceSchedulePlannedInterval> intervals;

        public ResourceSchedulePlanDayModel(ViewModel parent, DateTime date, DateTime end, List<ResourceSchedulePlannedInterval> intervals)
            : base(parent)
        {
            this.date = date;
            start = date;
            this.end = end;
            // The overlap test is strict. If date is midnight, an interval from 22:00 the previous
            // day to 02:00 is kept, while one ending exactly at that midnight is dropped. A null
            // list makes the LINQ query throw.
            this.intervals = (from i in intervals
                              where i.End > date && i.Start < date.AddDays(1)
                              select i).ToList();
        }

        public DateTime Date { get { return date; } set { date = value; } }
        public DateTime Start { get { return start; } set { start = value; } }
        public DateTime End { get { return end; } set { end = value; } }
        public List<ResourceSchedulePlannedInterval> Intervals { get { return intervals; } }
    }
}
