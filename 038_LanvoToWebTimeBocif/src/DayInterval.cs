/*
 * Value type for a time-of-day span held as offsets from midnight, whose Length is End minus
 * Start.
 */
using System;

namespace LanvoTo.WebTime.Bocif
{
	public struct DayInterval
	{
		public static DayInterval FromStartEnd(TimeSpan start, TimeSpan end)
		{
			// A reversed pair collapses to zero length, e.g. 10:00 to 09:00 gives 10:00–10:00;
			// FromStartDuration makes no such check.
			if (end < start)
			{
				return new DayInterval { Start = start, End = start };
			}
			return new DayInterval { Start = start, End = end };
		}

		public static DayInterval FromStartDuration(TimeSpan start, TimeSpan duration)
		{
			return new DayInterval { Start = start, End = start + duration };
		}

		public TimeSpan Start { get; private set; }
		public TimeSpan End { get; private set; }

		public TimeSpan Length
		{
			get { return End - Start; }
		}
	}
}
