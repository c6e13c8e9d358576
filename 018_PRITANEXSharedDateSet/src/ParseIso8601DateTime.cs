/*
 * Parses one ISO 8601 date-time (calendar, ordinal or week form, optionally with a time of day)
 * into a period from T0 to T1, where T1 is T0 advanced by a TSTimeSpan holding one unit of the
 * finest field given. ParseDateTime matches the text against three patterns, copies the captured
 * groups into the base class's fields and calls Convert, which reads them back through the base's
 * Is... flags and values. SINCE and UNTIL skip the patterns and set both ends to DateTime.MaxValue
 * or MinValue.
 */
using System;
using System.Text.RegularExpressions;

namespace PRITANEX.Shared.DateSet
{
	/// <summary>
	/// Summary description for ParseIso8601DateTime.
	/// </summary>
	public class ParseIso8601DateTime : ParseIso8601Base
	{
		private DateTime m_dateTime0;
		private DateTime m_dateTime1;

		public ParseIso8601DateTime(string iso)
		{
			ParseDateTime(iso);
		}

		public DateTime T0
		{
			get { return m_dateTime0; }
		}

		public DateTime T1
		{
			get { return m_dateTime1; }
		}

		public void ParseDateTime(string iso)
		{
			try
			{
				// The comparison is exact and case-sensitive, so a lower-case "since" falls
				// through to the patterns and fails there.
				bool IsSince = iso.Equals("SINCE");
				bool IsUntil = iso.Equals("UNTIL");
				if (IsUntil || IsSince)
				{
					if (IsUntil)
					{
						m_dateTime0 = m_dateTime1 = DateTime.MinValue;
					}
					else if (IsSince)
					{
						m_dateTime0 = m_dateTime1 = DateTime.MaxValue;
					}
					return;
				}

				// group: DatePart
				// group: Year
				// group: YearWeek
				// group: WeekDay
				// group: TimePart
				// group: Hour
				// group: Minute
				// group: Second

				string patternWeek =
					@"^(?'DatePart'(?'Year'\d{4})(W(?'YearWeek'\d{2})((?'WeekDay'\d{1})(?'TimePart'T(?'Hour'\d{2})((?'Minute'\d{2})(?'Second'\d{2})?)?)?)?)?)$";

				// Ordinal Date
				// group: DatePart
				// group: Year
				// group: YearDay
				// group: TimePart
				// group: Hour
				// group: Minute
				// group: Second
				string patternYearDay =
					@"^(?'DatePart'(?'Year'\d{4})((?'YearDay'\d{3})(?'TimePart'T(?'Hour'\d{2})((?'Minute'\d{2})(?'Second'\d{2})?)?)?)?)$";

				// Calender Date
				//  group: DatePart
				//  group: Year
				//  group: Month
				//  group: Day
				//  group: TimePart
				//  group: Hour
				//  group: Minute
				//  group: Second
				string patternYearMonthDay =
					@"^(?'DatePart'(?'Year'\d{4})((?'Month'\d{2})((?'Day'\d{2})(?'TimePart'T(?'Hour'\d{2})((?'Minute'\d{2})(?'Second'\d{2})?)?)?)?)?)$";

				// All three are matched, but the calendar pattern is checked first and wins ties:
				// a bare four-digit year fits all three and is read as a calendar year. Seven
				// digits fit only the ordinal pattern (year plus a three-digit day), six or eight
				// digits only the calendar one, and only the week pattern accepts W.
				Match matchYearMonthDay = Regex.Match(iso, patternYearMonthDay);
				Match matchYearDay = Regex.Match(iso, patternYearDay);
				Match matchWeek = Regex.Match(iso, patternWeek);

				if (matchYearMonthDay.Success)
				{
					if (!(matchYearMonthDay.Groups["DatePart"]).Success)
					{
						throw new ParseIsoDateException(
							"No valid DatePart found.");
					}
					year = GetGroup(matchYearMonthDay, "Year");
					month = GetGroup(matchYearMonthDay, "Month");
					day = GetGroup(matchYearMonthDay, "Day");
					hour = GetGroup(matchYearMonthDay, "Hour");
					minute = GetGroup(matchYearMonthDay, "Minute");
					second = GetGroup(matchYearMonthDay, "Second");
				}
				else if (matchWeek.Success)
				{
					year = GetGroup(matchWeek, "Year");
					week = GetGroup(matchWeek, "YearWeek");
					weekDay = GetGroup(matchWeek, "WeekDay");
					hour = GetGroup(matchWeek, "Hour");
					minute = GetGroup(matchWeek, "Minute");
					second = GetGroup(matchWeek, "Second");
				}
				else if (matchYearDay.Success)
				{
					year = GetGroup(matchYearDay, "Year");
					yearDay = GetGroup(matchYearDay, "YearDay");
					hour = GetGroup(matchYearDay, "Hour");
					minute = GetGroup(matchYearDay, "Minute");
					second = GetGroup(matchYearDay, "Second");
				}
				else
				{
					throw new ParseIsoDateException("No valid date found.");
				}
				Convert();
			}
			catch (Exception)
			{
				throw;
			}
		}

		private void Convert()
		{
			TSTimeSpan timeSpan = new TSTimeSpan();
			if (!IsYear)
			{
				throw new ParseIsoDateException(
					"ISO-8601 date format without year.");
			}
			// This is set only when a single day is fixed (day of year, week day or month day);
			// time-of-day fields are read only then.
			bool yearSpecified = false;
			int cYear = this.Year;
			int cMonth = 1;
			int cDay = 1;
			int cWeek = 1;
			int cWeekDay = 1;
			int cYearDay = 1;
			// Each path below calls exactly one Inc method on timeSpan, for the finest field
			// present, so T1 ends up T0 plus one year, month, week, day, hour, minute or second.
			if (IsYearDay)
			{
				cYearDay = YearDay;
				DateTime cStart = new DateTime(cYear, 1, 1);
				System.TimeSpan finalSpan =
					new System.TimeSpan(cYearDay, 0, 0, 0);
				// Day n of the year is 1 January plus n days minus one. For example, day 32 gives
				// 2 February minus one day, which is 1 February.
				DateTime finalDateTime = cStart.Add(finalSpan).AddDays(-1.0);
				cMonth = finalDateTime.Month;
				cDay = finalDateTime.Day;
				yearSpecified = true;
			}
			else if (IsWeek)
			{
				cWeek = this.Week;
				ISO8601Week iso8601Week = new ISO8601Week(cYear, cWeek);
				DateTime weekStart = iso8601Week.StartDay;
				if (IsWeekDay)
				{
					cWeekDay = WeekDay;
					int lastDayOfWeek =
						ConvertDateTime2DateSet.DiffDayOfWeek(
							ConvertDateTime2DateSet.IsoWeekDayNumber2DayOfWeek(
								cWeekDay),
							weekStart.DayOfWeek);
					weekStart = weekStart.AddDays(lastDayOfWeek);
					yearSpecified = true;
				}
				else
				{
					timeSpan.IncWeek();
				}
				// Year, month and day are all read back from the computed date, which may lie in a
				// different calendar year than the one parsed.
				cYear = weekStart.Year;
				cMonth = weekStart.Month;
				cDay = weekStart.Day;
			}
			else if (IsMonth)
			{
				cMonth = this.Month;
				if (IsDay)
				{
					cDay = this.Day;
					yearSpecified = true;
				}
				else
				{
					timeSpan.IncMonth();
				}
			}
			else
			{
				timeSpan.IncYear();
			}
			int cHour = 0;
			int cMinute = 0;
			int cSecond = 0;
			if (yearSpecified)
			{
				if (IsHour)
				{
					cHour = this.Hour;
					if (IsMinute)
					{
						cMinute = Minute;
						if (IsSecond)
						{
							cSecond = Second;
							timeSpan.IncSecond();
						}
						else
						{
							timeSpan.IncMinute();
						}
					}
					else
					{
						timeSpan.IncHour();
					}
				}
				else
				{
					timeSpan.IncDay();
				}
			}
			// For example, a year and month alone give T0 at midnight on the first of that month,
			// with only IncMonth applied for T1.
			m_dateTime0 =
				new DateTime(cYear, cMonth, cDay, cHour, cMinute, cSecond);
			m_dateTime1 = timeSpan.Add(m_dateTime0);
		}
	}
}
