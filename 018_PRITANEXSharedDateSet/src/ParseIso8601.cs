/*
 * Turns an interval expression into a start D0 and end D1. The text is split once on "//" or else
 * "/", each part goes to ParseIso8601Base.CreateParser, and the resulting date-time parsers (T0,
 * T1) and duration parsers (TsTimeSpan) are combined case by case: date to date, date plus
 * duration, or duration back from a date. A lone part has to be a date-time, and two durations
 * throw. ParseIso8601DateTime maps UNTIL and SINCE to DateTime.MinValue and MaxValue, which
 * IsUntil and IsSince test.
 */
using System;

namespace PRITANEX.Shared.DateSet
{
	/// <summary>
	/// Summary description for ParseIso8601.
	/// </summary>
	public class ParseIso8601
	{
		private const string splitInclusive = "//";
		private const string splitExlusive = "/";
		private const string since = "SINCE";
		private const string until = "UNTIL";

		public static string SeparatorInclusive
		{
			get { return splitInclusive; }
		}

		public static string SeparatorExclusive
		{
			get { return splitExlusive; }
		}

		private DateTime d0;
		private DateTime d1;

		public ParseIso8601(string iso)
		{
			ParseIso8601Base p0 = null;
			ParseIso8601Base p1 = null;
			// The "//" test has to come first, because IndexOf("/") would also find the first
			// slash of "//" and leave a stray slash at the start of the second part.
			int split = iso.IndexOf(splitInclusive);
			if (split != -1)
			{
				string t0 = iso.Substring(0, split);
				split += splitInclusive.Length;
				string t1 = iso.Substring(split);
				p0 = ParseIso8601Base.CreateParser(t0);
				p1 = ParseIso8601Base.CreateParser(t1);
			}
			else if ((split = iso.IndexOf(splitExlusive)) != -1)
			{
				string t0 = iso.Substring(0, split);
				split += splitExlusive.Length;
				string t1 = iso.Substring(split);
				p0 = ParseIso8601Base.CreateParser(t0);
				p1 = ParseIso8601Base.CreateParser(t1);
				// Only this form clears IsInclusive, so further down the second date contributes
				// its start T0 as the end instead of its end T1.
				p1.IsInclusive = false;
			}
			else
			{
				p0 = ParseIso8601Base.CreateParser(iso);
			}
			if (p1 == null)
			{
				ParseIso8601DateTime p0DateTime = p0 as ParseIso8601DateTime;
				if (p0DateTime == null)
				{
					throw new ParseIsoDateException(
						"At least one of the expressions has to specify a specific date.");
				}
				d0 = p0DateTime.T0;
				d1 = p0DateTime.T1;
			}
			else if (p0 is ParseIso8601DateTime && p1 is ParseIso8601DateTime)
			{
				d0 = ((ParseIso8601DateTime)p0).T0;
				if (p1.IsInclusive)
				{
					d1 = ((ParseIso8601DateTime)p1).T1;
				}
				else
				{
					d1 = ((ParseIso8601DateTime)p1).T0;
				}
			}
			else if (p0 is ParseIso8601DateTime && p1 is ParseIso8601Duration)
			{
				ParseIso8601Duration p1Duration = (ParseIso8601Duration)p1;
				TSTimeSpan timeSpan = p1Duration.TsTimeSpan;
				d0 = ((ParseIso8601DateTime)p0).T0;
				d1 = timeSpan.Add(d0);
			}
			else if (p0 is ParseIso8601Duration && p1 is ParseIso8601DateTime)
			{
				ParseIso8601Duration p0Duration = (ParseIso8601Duration)p0;
				TSTimeSpan timeSpan = p0Duration.TsTimeSpan;
				// The end is settled first because the start is derived from it by subtracting the
				// duration.
				if (p1.IsInclusive)
				{
					d1 = ((ParseIso8601DateTime)p1).T1;
				}
				else
				{
					d1 = ((ParseIso8601DateTime)p1).T0;
				}
				d0 = timeSpan.Sub(d1);
			}
			else if (p0 is ParseIso8601Duration && p1 is ParseIso8601Duration)
			{
				throw new ParseIsoDateException(
					"At least one of the expressions has to specify a specific date.");
			}
		}

		public DateTime D0
		{
			get { return d0; }
		}

		public DateTime D1
		{
			get { return d1; }
		}

		public bool IsUntil
		{
			get { return d0 == DateTime.MinValue; }
		}

		public bool IsSince
		{
			get { return d1 == DateTime.MaxValue; }
		}
	}
}
