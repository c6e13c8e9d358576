using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// The hash codes of the two comparers, from the same parts their Equals compares.
    /// </summary>
    public partial class HourlyScheduleIntervalEqualityComparer
    {
        public int GetHashCode(HourlyScheduleInterval obj)
        {
            return obj.Start.GetHashCode() ^ obj.End.GetHashCode() ^ (obj.Length ?? string.Empty).GetHashCode() ^ obj.GetItemType().GetHashCode() ^ obj.GetItemId();
        }
    }

    public partial class WorkdayIntervalComparer
    {
        public int GetHashCode(WorkdayInterval obj)
        {
            return obj.Time.GetHashCode();
        }
    }
}
