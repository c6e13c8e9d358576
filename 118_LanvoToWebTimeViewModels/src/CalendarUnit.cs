/*
 * CalendarUnit pairs a display Name with an integer Index, and can also carry an event type or a
 * duration unit, to fill calendar pickers. Its static factories build fixed option lists: numbered
 * weeks, days of month and days of year, localized weekday and month names, a ten-year window,
 * start/end choices and duration units. Localized names are looked up through
 * Localization.GetString on each call, and every call returns new instances. ToString returns
 * Name, so a bound list shows the label.
 */
using System;
using System.Collections.Generic;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
	public class CalendarUnit
	{
		public CalendarUnit() { }
		public CalendarUnit(string name, int index)
		{
			Name = name;
			Index = index;
		}
		public CalendarUnit(string name, int index, CalendarDurationUnit duration)
		{
			Name = name;
			Index = index;
			Duration = duration;
		}
		public CalendarUnit(string name, int index, CalendarEventType eventType)
		{
			Name = name;
			Index = index;
			EventType = eventType;
		}

		/// <summary>
		/// Name and Index are set only by the constructors. EventType and Duration can still be
		/// changed afterwards, and keep their enum default when the constructor used does not set
		/// them.
		/// </summary>
		public string Name { get; private set; }
		public int Index { get; private set; }
		public CalendarEventType EventType { get; set; }
		public CalendarDurationUnit Duration { get; set; }
		public override string ToString()
		{
			return Name;
		}

		#region Statics
		/// <summary>
		/// Yields lazily, so each enumeration creates new units 1 to 52, with Index equal to the
		/// number shown.
		/// </summary>
		public static IEnumerable<CalendarUnit> GetNumericalWeeksInYear()
		{
			for (int i = 1; i <= 52; i++)
			{
				yield return new CalendarUnit(i.ToString(), i);
			}
			yield break;
		}

		public static IEnumerable<CalendarUnit> GetNumericalDaysInMonth()
		{
			for (int i = 1; i <= 31; i++)
			{
				yield return new CalendarUnit(i.ToString(), i);
			}
			yield break;
		}

		/// <summary>
		/// Indexes run up to 365 and every unit is tagged DayOfYear. With includeZero true there
		/// are 366 units (0 to 365); with false there are 365 (1 to 365).
		/// </summary>
		public static IEnumerable<CalendarUnit> GetNumericalDaysInYear(bool includeZero)
		{
			int from = includeZero ? 0 : 1;
			for (int i = from; i <= 365; i++)
			{
				yield return new CalendarUnit(i.ToString(), i, CalendarEventType.DayOfYear);
			}
			yield break;
		}

		/// <summary>
		/// Index 0 is a general "the day" entry, and Monday to Sunday take 1 to 7. These values
		/// therefore do not match System.DayOfWeek, where Sunday is 0.
		/// </summary>
		public static IEnumerable<CalendarUnit> GetDaysWithSuffix()
		{
			return new[]
				{
					new CalendarUnit(Localization.GetString("Text-TheDay"), 0),
					new CalendarUnit(Localization.GetString("Text-Day-TheMonday"), 1),
					new CalendarUnit(Localization.GetString("Text-Day-TheTuesday"), 2),
					new CalendarUnit(Localization.GetString("Text-Day-TheWednesday"), 3),
					new CalendarUnit(Localization.GetString("Text-Day-TheThursday"), 4),
					new CalendarUnit(Localization.GetString("Text-Day-TheFriday"), 5),
					new CalendarUnit(Localization.GetString("Text-Day-TheSaturday"), 6),
					new CalendarUnit(Localization.GetString("Text-Day-TheSunday"), 7)
				};
		}

		public static IEnumerable<CalendarUnit> GetDays()
		{
			return new[]
				{
					new CalendarUnit(Localization.GetString("Text-Day-Monday"), 1),
					new CalendarUnit(Localization.GetString("Text-Day-Tuesday"), 2),
					new CalendarUnit(Localization.GetString("Text-Day-Wednesday"), 3),
					new CalendarUnit(Localization.GetString("Text-Day-Thursday"), 4),
					new CalendarUnit(Localization.GetString("Text-Day-Friday"), 5),
					new CalendarUnit(Localization.GetString("Text-Day-Saturday"), 6),
					new CalendarUnit(Localization.GetString("Text-Day-Sunday"), 7)
				};
		}

		public static IEnumerable<CalendarUnit> GetMonths()
		{
			return new[]
				{
					new CalendarUnit(Localization.GetString("Text-January"), 1, CalendarEventType.Month),
					new CalendarUnit(Localization.GetString("Text-February"), 2, CalendarEventType.Month),
					new CalendarUnit(Localization.GetString("Text-March"), 3, CalendarEventType.Month),
					new CalendarUnit(Localization.GetString("Text-April"), 4, CalendarEventType.Month),
					new CalendarUnit(Localization.GetString("Text-May"), 5, CalendarEventType.Month),
					new CalendarUnit(Localization.GetString("Text-June"), 6, CalendarEventType.Month),
					new CalendarUnit(Localization.GetString("Text-July"), 7, CalendarEventType.Month),
					new CalendarUnit(Localization.GetString("Text-August"), 8, CalendarEventType.Month),
					new CalendarUnit(Localization.GetString("Text-September"), 9, CalendarEventType.Month),
					new CalendarUnit(Localization.GetString("Text-October"), 10, CalendarEventType.Month),
					new CalendarUnit(Localization.GetString("Text-November"), 11, CalendarEventType.Month),
					new CalendarUnit(Localization.GetString("Text-December"), 12, CalendarEventType.Month)
				};
		}

		/// <summary>
		/// The window starts one year back. If the current year is Y, the units run Y-1 through
		/// Y+8, with Index equal to the year. It is recomputed from DateTime.Today on each
		/// enumeration.
		/// </summary>
		public static IEnumerable<CalendarUnit> GetYears()
		{
			var lastYear = DateTime.Today.Year - 1;

			for (int i = 0; i < 10; i++)
			{
				yield return new CalendarUnit(Convert.ToString(lastYear + i), lastYear + i);
			}
			yield break;
		}

		/// <summary>
		/// The two relative entries use negative indexes (-1, -2) so they cannot clash with months
		/// (1 to 12) or years. The result is built eagerly: 2 relative entries, then 12 months,
		/// then 10 years, 24 units in all.
		/// </summary>
		public static IEnumerable<CalendarUnit> GetMonthAndYearsForCalendarPeriodEditor()
		{
			var list = new List<CalendarUnit>();
			list.Add(new CalendarUnit(Localization.GetString("Text-TheMonth"), -1, CalendarEventType.CurrentMonth));
			list.Add(new CalendarUnit(Localization.GetString("Text-TheYear"), -2, CalendarEventType.CurrentYear));
			list.AddRange(GetMonths());
			list.AddRange(GetYears());
			return list;
		}

		public static IEnumerable<CalendarUnit> GetStartAndEnd()
		{
			return new[]
				{
					new CalendarUnit(Localization.GetString("Text-TheBeginning"), 0),
					new CalendarUnit(Localization.GetString("Text-TheEnd"), 1)
				};
		}

		/// <summary>
		/// Index is only the position in the list; the Duration field holds the unit the choice
		/// stands for.
		/// </summary>
		public static IEnumerable<CalendarUnit> GetCalendarMesurments()
		{
			return new[]
				{
					new CalendarUnit(Localization.GetString("Text-Days"), 0, CalendarDurationUnit.Day),
					new CalendarUnit(Localization.GetString("Text-Weeks"), 1, CalendarDurationUnit.Week),
					new CalendarUnit(Localization.GetString("Text-Months"), 2, CalendarDurationUnit.Month),
					new CalendarUnit(Localization.GetString("Text-Years"), 3, CalendarDurationUnit.Year)
				};
		}

		#endregion
	}
}
