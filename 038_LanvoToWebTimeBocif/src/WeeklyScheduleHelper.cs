/*
 * Converts a WeeklySchedule to and from the ScheduleEntry rows stored under a parent schedule id.
 * Create turns each entry that has attendance into one row, whose date set is built from the
 * attendance with breaks cut out, plus include and exclude lists of named periods. Get reverses
 * this: each row is parsed back into a day-of-week or named-period entry, with breaks rebuilt from
 * the gaps between the stored intervals. Named periods seen only in exclusion lists come back as
 * entries without attendance. The results are sorted with weekdays first.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif
{
	public class WeeklyScheduleHelper : ScheduleModelHelper
	{
		public override bool Create(PlannedSchedule plannedSchedule, int parentScheduleId, bool isNew, out ViewPeriod affectedPeriod)
		{
			WeeklySchedule schedule = (WeeklySchedule)plannedSchedule;
			affectedPeriod = null;
			// A schedule without entries returns false before any delete, so existing rows are
			// kept.
			if (schedule.Entries == null)
			{
				return false;
			}

			// An existing schedule is replaced as a whole: its rows and named-period references
			// are removed before new ones are written.
			if (!isNew)
			{
				Delete(parentScheduleId);
			}

			// Taken from every entry, including those without attendance, so that weekday rows can
			// exclude each named period even when it has no row of its own.
			List<NamedPeriod> specialEntries = schedule.Entries.Where(e => e.Item is NamedPeriod).Select(e=>(NamedPeriod)e.Item).ToList();
			foreach (var entry in schedule.Entries)
			{
				CreateEntry(entry, parentScheduleId, specialEntries);
			}

			AddNamedPeriodReferences(parentScheduleId, null, specialEntries.Select(s=>s.Name));

			return true;
		}

		private void CreateEntry(WeeklyScheduleEntry entry, int parentScheduleId, List<NamedPeriod> specialEntries)
		{
			if (entry.Attendance == null)
			{
				return;
			}

			// A weekday entry's Item is an int; any other Item is treated as a named period.
			var dayOfWeek = entry.Item is int ? (int?)(int)entry.Item : null;
			var namedPeriod = entry.Item as NamedPeriod;
			var periods = GetIntervals(entry).Select(e => e.ToTimePeriod(dayOfWeek)).ToList().ToArray();
			var mustInclude = dayOfWeek.HasValue ? null : new NamedPeriod[] { namedPeriod };
			// A weekday row includes nothing and excludes all named periods; a named-period row
			// includes its own period and excludes every other one.
			var mustNotInclude = dayOfWeek.HasValue ? specialEntries.ToArray() : specialEntries.Where(s => !NamedPeriodEquals(s, namedPeriod)).ToList().ToArray();

			var transformedSchedule = LanvoTo.Transformations.PeriodToDateSetConverter.Convert(
				 new PeriodSet
				 {
					 Periods = periods,
					 MustInclude = mustInclude,
					 MustNotInclude = mustNotInclude
				 });

			var scheduleEntry = QueryContext.Entities.ScheduleEntry.New();
			scheduleEntry.ParentScheduleId = parentScheduleId;
			scheduleEntry.DefaultIntervalSubTypeId = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true).GetId(ScheduleStandardIntervalType.WeeklySchedule);
			scheduleEntry.Schedule = transformedSchedule;
			scheduleEntry.Save();
		}

		private IEnumerable<DayInterval> GetIntervals(WeeklyScheduleEntry entry)
		{
			if (entry.Attendance == null)
			{
				return new DayInterval[0];
			}

			// Attendance 08:00–17:00 with breaks 10:00–10:15, 12:00–12:30 and 15:00–15:15 yields
			// 08:00–10:00, 10:15–12:00, 12:30–15:00 and 15:15–17:00, the four segments ParseEntry
			// rebuilds.
			return new[] { entry.Attendance.ToDayIntervalOrNull().Value }
				.SplitIntervals(entry.AmBreak.ToDayIntervalOrNull())
				.SplitIntervals(entry.LunchBreak.ToDayIntervalOrNull())
				.SplitIntervals(entry.PmBreak.ToDayIntervalOrNull());
		}

		private bool NamedPeriodEquals(NamedPeriod a, NamedPeriod b)
		{
			// Names decide when both are present; otherwise both ids must convert to internal ids,
			// or the periods cannot be compared and an exception is thrown.
			if (!string.IsNullOrEmpty(a.Name) && !string.IsNullOrEmpty(b.Name))
			{
				return a.Name == b.Name;
			}

			var aInternalId = LanvoTo.Transformations.IdentifierTransformations.ToInternalId(a.Id);
			var bInternalId = LanvoTo.Transformations.IdentifierTransformations.ToInternalId(b.Id);
			if (aInternalId.HasValue && bInternalId.HasValue)
			{
				return aInternalId.Value == bInternalId.Value;
			}

			throw new ArgumentException(Localization.GetText(Texts.UnableToCompareNamedPeriods));
		}

		public override void Delete(int parentScheduleId)
		{
			// References are removed first, then every entry row under the parent.
			DeleteNamedPeriodReferences(parentScheduleId);

			QueryContext.Entities.ScheduleEntry.Delete(o => o.ParentScheduleId == parentScheduleId);
		}

		public override PlannedSchedule GetEmpty()
		{
			return new WeeklySchedule();
		}

		public override PlannedSchedule Get(LanvoTo.Entities.Schedule schedule, Dictionary<int, ScheduleIntervalType> types)
		{
			// Used only as a set of named-period names: GetEntry adds every name found in a row's
			// exclusion list.
			Dictionary<string, object> specialPeriods = new Dictionary<string, object>();
			List<WeeklyScheduleEntry> entries =
				schedule.ScheduleEntryByParentSchedule.Select(s => GetEntry(s, specialPeriods)).ToList();

			// Names that have a row of their own are dropped, so only periods known solely from
			// exclusions get an attendance-less entry below, added in name order.
			foreach (var namedPeriodEntry in entries.Where(p => p.Item is NamedPeriod).Select(p => (NamedPeriod)p.Item))
			{
				specialPeriods.Remove(namedPeriodEntry.Name);
			}

			foreach (var namedPeriod in specialPeriods.Keys.OrderBy((a, b) => a.CompareTo(b)))
			{
				entries.Add(new WeeklyScheduleEntry { Item = new NamedPeriod { Name = namedPeriod } });
			}

			entries.Sort(EntryComparison);

			return new WeeklySchedule
			{
				RegisterBreaks = false,
				RegisterBreaksSpecified = true,
				Entries = entries.ToArray()
			};
		}

		private WeeklyScheduleEntry GetEntry(LanvoTo.Entities.ScheduleEntry scheduleEntry, Dictionary<string, object> specialPeriods)
		{
			var periodSet = LanvoTo.Transformations.DateSetToPeriodConverter.Convert(scheduleEntry.Schedule);
			// The first time period decides the entry's Item: its day of week if specified, else
			// the first included named period; a row that gives neither throws.
			var firstPeriod = periodSet.Periods.OfType<TimePeriod>().FirstOrNull();
			if (firstPeriod == null)
			{
				throw new ArgumentException(Localization.GetText(Texts.InvalidScheduleStructure));
			}

			object item = null;
			if (firstPeriod.DayOfWeekSpecified)
			{
				item = firstPeriod.DayOfWeek;
			}
			else if(periodSet.MustInclude.FirstOrNull() is NamedPeriod)
			{
				item = periodSet.MustInclude.FirstOrNull();
			}
			else
			{
				throw new ArgumentException(Localization.GetText(Texts.InvalidScheduleStructure));
			}

			if (periodSet.MustNotInclude != null)
			{
				foreach (var period in periodSet.MustNotInclude.OfType<NamedPeriod>())
				{
					specialPeriods[period.Name] = null;
				}
			}

			return ParseEntry(item, periodSet.Periods.OfType<TimePeriod>().Select(p => p.ToDayInterval()));
		}

		private static WeeklyScheduleEntry ParseEntry(object dayOfWeekOrNamedPeriod, IEnumerable<DayInterval> dayIntervals)
		{
			var result = new WeeklyScheduleEntry();
			result.Item = dayOfWeekOrNamedPeriod;

			// Segments are ordered by start so that each gap between neighbours maps to a break.
			var sorted = dayIntervals.OrderBy((a, b) => a.Start.CompareTo(b.Start)).ToList();
			switch (sorted.Count)
			{
				case 1:
					result.Attendance = sorted[0].ToWeeklyInterval();
					break;
				case 2:
					result.Attendance = DayInterval.FromStartEnd(sorted[0].Start, sorted[1].End).ToWeeklyInterval();
					result.LunchBreak = DayInterval.FromStartEnd(sorted[0].End, sorted[1].Start).ToWeeklyInterval();
					break;
				case 3:
					result.Attendance = DayInterval.FromStartEnd(sorted[0].Start, sorted[2].End).ToWeeklyInterval();
					// Three segments leave it unclear which break is missing: if the first segment
					// is longer than the last, lunch and a PM break are assumed, e.g. 08:00–12:00,
					// 12:30–15:00, 15:15–17:00 gives lunch 12:00–12:30 and PM 15:00–15:15;
					// otherwise AM and lunch breaks.
					if (sorted[0].End - sorted[0].Start > sorted[2].End - sorted[2].Start)
					{
						result.LunchBreak = DayInterval.FromStartEnd(sorted[0].End, sorted[1].Start).ToWeeklyInterval();
						result.PmBreak = DayInterval.FromStartEnd(sorted[1].End, sorted[2].Start).ToWeeklyInterval();
					}
					else
					{
						result.AmBreak = DayInterval.FromStartEnd(sorted[0].End, sorted[1].Start).ToWeeklyInterval();
						result.LunchBreak = DayInterval.FromStartEnd(sorted[1].End, sorted[2].Start).ToWeeklyInterval();
					}
					break;
				case 4:
					result.Attendance = DayInterval.FromStartEnd(sorted[0].Start, sorted[3].End).ToWeeklyInterval();
					result.AmBreak = DayInterval.FromStartEnd(sorted[0].End, sorted[1].Start).ToWeeklyInterval();
					result.LunchBreak = DayInterval.FromStartEnd(sorted[1].End, sorted[2].Start).ToWeeklyInterval();
					result.PmBreak = DayInterval.FromStartEnd(sorted[2].End, sorted[3].Start).ToWeeklyInterval();
					break;
				// Zero or more than four segments cannot be mapped to attendance and breaks.
				default:
					throw new ArgumentException(Localization.GetText(Texts.InvalidWeeklyScheduleIntervalCount));
			}

			return result;
		}

		private static int EntryComparison(WeeklyScheduleEntry a, WeeklyScheduleEntry b)
		{
			// When either side is a weekday, a named period is ranked as 100 so weekdays sort
			// before named periods.
			if((a.Item is int) || (b.Item is int))
			{
				int aValue = a.Item is int ? (int)a.Item : 100;
				int bValue = b.Item is int ? (int)b.Item : 100;
				return aValue.CompareTo(bValue);
			}

			// Between two named periods, those with attendance come first, then ordering is by
			// name.
			if(a.Attendance != null && b.Attendance == null)
			{
				return -1;
			}

			if(b.Attendance != null && a.Attendance == null)
			{
				return 1;
			}

			return ((NamedPeriod)a.Item).Name.CompareTo(((NamedPeriod)b.Item).Name);
		}

		public override LanvoTo.Entities.ScheduleModel Model
		{
			get { return LanvoTo.Entities.ScheduleModel.WeeklySchedule; }
		}

		public override Type Type
		{
			get { return typeof(WeeklySchedule); }
		}
	}
}
