/*
 * Parses an ISO 8601 duration such as P1Y2M10DT2H30M or P2W3D into a TSTimeSpan, which is exposed
 * through TsTimeSpan. ParseDuration fills the base class's fields from one of two patterns, and
 * Convert builds the span, using the week-based factory when the base reports a week.
 */
using System;
using System.Text.RegularExpressions;

namespace PRITANEX.Shared.DateSet
{
	/// <summary>
	/// Summary description for ParseIso8601Duration.
	/// </summary>
	public class ParseIso8601Duration : ParseIso8601Base
	{
		TSTimeSpan timeSpan;

		public ParseIso8601Duration(string iso)
		{
			ParseDuration(iso);
			Convert();
		}

		private void ParseDuration(string iso)
		{
			try
			{
				// Digit limits cap the parts: at most two digits for years, months, minutes and
				// seconds, and at most three for days and hours.
				string patternDelim =
					@"^P((?'Year'\d{1,2})Y)?((?'Month'\d{1,2})M)?((?'Day'\d{1,3})D)?(?'TimePart'T((?'Hour'\d{1,3})H)?((?'Minute'\d{1,2})M)?((?'Second'\d{1,2})S)?)?$";

				string patternWeek =
					@"^P((?'Year'\d{1,2})Y)?((?'Week'\d{1,2})W)?((?'Day'\d{1,3})D)?(?'TimePart'T((?'Hour'\d{1,3})H)?((?'Minute'\d{1,2})M)?((?'Second'\d{1,2})S)?)?$";

				// The month pattern is tried first. The week pattern can win only when the text
				// contains W, since without it both patterns accept the same strings. An M before
				// T means months, and an M after T means minutes.
				Match matchWeek = Regex.Match(iso, patternWeek);
				Match matchDelim = Regex.Match(iso, patternDelim);
				if (matchDelim.Success)
				{
					// Every part is optional, so "P" or "PT" alone still match; this check turns
					// such an empty duration into an error.
					if (!(matchDelim.Groups["Year"]).Success
						&& !(matchDelim.Groups["Month"]).Success
						&& !(matchDelim.Groups["Day"]).Success
						&& !(matchDelim.Groups["Hour"]).Success
						&& !(matchDelim.Groups["Minute"]).Success
						&& !(matchDelim.Groups["Second"]).Success)
					{
						throw new ParseIsoDateException(
							"No valid duration found.");
					}
					year = GetGroup(matchDelim, "Year");
					month = GetGroup(matchDelim, "Month");
					day = GetGroup(matchDelim, "Day");
					hour = GetGroup(matchDelim, "Hour");
					minute = GetGroup(matchDelim, "Minute");
					second = GetGroup(matchDelim, "Second");
				}
				else if (matchWeek.Success)
				{
					if (!(matchWeek.Groups["Year"]).Success
						&& !(matchWeek.Groups["Week"]).Success
						&& !(matchWeek.Groups["Day"]).Success
						&& !(matchWeek.Groups["Hour"]).Success
						&& !(matchWeek.Groups["Minute"]).Success
						&& !(matchWeek.Groups["Second"]).Success)
					{
						throw new ParseIsoDateException(
							"No valid duration found.");
					}
					year = GetGroup(matchWeek, "Year");
					week = GetGroup(matchWeek, "Week");
					day = GetGroup(matchWeek, "Day");
					hour = GetGroup(matchWeek, "Hour");
					minute = GetGroup(matchWeek, "Minute");
					second = GetGroup(matchWeek, "Second");
				}
				else
				{
					throw new ParseIsoDateException(
						"No valid duration found.");
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		private void Convert()
		{
			if (IsWeek)
			{
				timeSpan =
					TSTimeSpan.Create_YWDHMS(
						this.Year, this.Week, this.Day, this.Hour, this.Minute,
						this.Second);
			}
			else
			{
				timeSpan =
					new TSTimeSpan(
						this.Year, this.Month, this.Day, this.Hour, this.Minute,
						this.Second);
			}
		}

		public TSTimeSpan TsTimeSpan
		{
			get { return timeSpan; }
		}
	}
}
