/*
 * Helpers that convert DayInterval values to and from weekly entry intervals and TimePeriod, and
 * subtract a break range from a sequence of intervals. Conversions outward anchor the time of day
 * on DateTime.MinValue, and conversions back keep only TimeOfDay, so any date part is dropped.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.WebTime.Bocif
{
	public static class DayIntervalExtensions
	{
		public static TimeSpan LengthOrZero(this DayInterval? interval)
		{
			// A missing interval counts as zero length.
			if (!interval.HasValue)
			{
				return TimeSpan.Zero;
			}

			return interval.Value.Length;
		}

		public static IEnumerable<DayInterval> SplitIntervals(this IEnumerable<DayInterval> intervals, DayInterval? split)
		{
			foreach (var interval in intervals)
			{
				// Kept unchanged when there is no split, or when the split only touches or misses
				// it: splitting 13:00–17:00 by 12:00–13:00 leaves 13:00–17:00.
				if (!split.HasValue || split.Value.End <= interval.Start || split.Value.Start >= interval.End)
				{
					// whole interval is there
					yield return interval;
					continue;
				}

				if (split.Value.Start <= interval.Start && split.Value.End >= interval.End)
				{
					// whole interval is removed
					continue;
				}

				// A split strictly inside cuts the interval in two, e.g. 08:00–17:00 minus
				// 12:00–13:00 yields 08:00–12:00 and 13:00–17:00.
				if (split.Value.End < interval.End && split.Value.Start > interval.Start)
				{
					// interval cut in the middle.
					yield return DayInterval.FromStartEnd(interval.Start, split.Value.Start);
					yield return DayInterval.FromStartEnd(split.Value.End, interval.End);
					continue;
				}

				if (split.Value.Start <= interval.Start)
				{
					// cut beginning
					yield return DayInterval.FromStartEnd(split.Value.End, interval.End);
					continue;
				}

				// cut end
				yield return DayInterval.FromStartEnd(interval.Start, split.Value.Start);
				continue;
			}
		}

		public static DayInterval? ToDayIntervalOrNull(this WeeklyScheduleEntryInterval interval)
		{
			if (interval == null)
			{
				return null;
			}

			return DayInterval.FromStartEnd(interval.Start.TimeOfDay, interval.End.TimeOfDay);
		}

		public static TimePeriod ToTimePeriod(this DayInterval interval, int? dayOfWeek)
		{
			// A null day of week is stored as 0 with the specified flag false.
			return new TimePeriod(DateTime.MinValue.Add(interval.Start), DateTime.MinValue.Add(interval.End), dayOfWeek ?? 0, dayOfWeek.HasValue);
		}

		public static DayInterval ToDayInterval(this TimePeriod period)
		{
			return DayInterval.FromStartEnd(period.Start.TimeOfDay, period.End.TimeOfDay);
		}

		public static WeeklyScheduleEntryInterval ToWeeklyInterval(this DayInterval interval)
		{
			return new WeeklyScheduleEntryInterval { Start = DateTime.MinValue.Add(interval.Start), End = DateTime.MinValue.Add(interval.End) };
		}
	}
}
