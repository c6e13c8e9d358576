/*
 * Extension helpers that take the first element of a sequence (or null) and read the internal id
 * of an hourly interval's type.
 */
using System.Collections.Generic;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Import.TextFile
{
    public static class EnumerablExtensions
    {
        public static T FirstOrNull<T>(this IEnumerable<T> items) where T : class
        {
            if (items == null)
                return null;

            foreach(var item in items)
            {
                // Returns on the first pass, so an empty or null sequence ends in null.
                return item;
            }

            return null;
        }

        public static int GetIntervalTypeId(this HourlyScheduleInterval interval)
        {
            var item = (ScheduleIntervalType) interval.Item;

            return item.Id.ToInternalId().Value;
        }
    }
}
