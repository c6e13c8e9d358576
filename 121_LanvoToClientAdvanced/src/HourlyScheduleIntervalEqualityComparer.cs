/*
 * Compares hourly schedule intervals by value so they can be de-duplicated: start, end, length,
 * and the kind and id of the attached item must all match. The extensions reduce an item to a type
 * and an integer.
 */
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    public partial class HourlyScheduleIntervalEqualityComparer : IEqualityComparer<HourlyScheduleInterval>
    {
        private HourlyScheduleIntervalEqualityComparer()
        {

        }

        public bool Equals(HourlyScheduleInterval x, HourlyScheduleInterval y)
        {
            return x.Start == y.Start
                && x.End == y.End
                && x.Length == y.Length
                && x.GetItemType() == y.GetItemType()
                && x.GetItemId() == y.GetItemId();
        }
        public static IEqualityComparer<HourlyScheduleInterval> Instance = new HourlyScheduleIntervalEqualityComparer();
    }

    public static class HourlyScheduleIntervalExtensions
    {
        public static Type GetItemType(this HourlyScheduleInterval interval)
        {
            // Intervals without an item all report typeof(object), so they match one another.
            if (interval.Item == null)
                return typeof(object);
            return interval.Item.GetType();
        }

        public static int GetItemId(this HourlyScheduleInterval interval)
        {
            // A custom and a standard interval type sharing a number stay distinct, because Equals
            // compares the item type first.
            if (interval.Item is ScheduleIntervalType)
                return ((ScheduleIntervalType)interval.Item).Id.ToInternalInt().Value;
            if (interval.Item is ScheduleStandardIntervalType)
                return (int)((ScheduleStandardIntervalType)interval.Item);
            return 0;
        }
    }
}
