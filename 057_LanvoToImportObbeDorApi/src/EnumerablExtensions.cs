namespace LanvoTo.Import.ObbeDorApi
{
    using System.Collections.Generic;
    using LanvoTo.Transformations;
    using LanvoTo.WebTime.Bocif;
    //
    // Summary:
    //     Contains extension methods
    public static class EnumerablExtensions
    {
        /// <summary>
        /// Returns first item or null if none
        /// </summary>
        /// <typeparam name="T">class type</typeparam>
        /// <param name="items">enumarable</param>
        /// <returns>found item</returns>
        public static T FirstOrNull<T>(this IEnumerable<T> items)
            where T : class
        {
            // A null sequence returns null instead of throwing, so callers can pass an unset
            // collection straight in.
            if (items == null) return null;

            // Only the first element is read, so a lazy sequence is never enumerated past it.
            foreach (var i in items)
            {
                return i;
            }

            // An empty sequence returns null. A null first element also returns null, so the two
            // cases look the same to the caller.
            return null;
        }

        /// <summary>
        /// Returns the internal id of the interval's type. Item is assumed to hold a
        /// ScheduleIntervalType.
        /// </summary>
        public static int GetIntervalTypeId(this HourlyScheduleInterval interval)
        {
            // Throws if interval.Item is not a ScheduleIntervalType, and again if ToInternalId
            // yields no value for the Id.
            return (((ScheduleIntervalType) interval.Item).Id).ToInternalId().Value;
        }

    }
}
