/*
 * Extension methods that turn report values into display strings: employee names, durations, times
 * of day, account labels and activity labels with optional project and terminal codes, plus a
 * helper that drops a trailing CR LF from a StringBuilder. They keep no state, and the
 * scheduled-time report below uses Format, FormatTimeOfDay and TrimNewLine.
 */
using System;
using System.Linq;
using System.Text;
using PRITANEX.Collections;
using LanvoTo.Bocif;
using LanvoTo.Component;
using LanvoTo.Component.Reports;
using LanvoTo.Rule.Helpers;
using LanvoTo.Transformations;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif {
    public static class ReportExtensions {
		/// <summary>
		/// Builds "Last, Middle First" and skips the last or middle part when it is null or empty.
		/// The first name is appended as is, so a name with only a last name ends in ", ". A null
		/// name returns null.
		/// </summary>
		public static string Format(this EmployeeName name) {
            if (name == null) {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            if (!String.IsNullOrEmpty(name.LastName)) {
                sb.Append(name.LastName + ", ");
            }

            if (!String.IsNullOrEmpty(name.MiddleName)) {
                sb.Append(name.MiddleName + " ");
            }

            sb.Append(name.FirstName);

            return sb.ToString();
        }

        /// <summary>
        /// Zero gives an empty string. Decimal gives hours to two places (1h30m → "1.50"), and any
        /// other format gives hours:minutes (1h30m → "1:30"). For negative values the sign goes in
        /// front of the absolute parts, because (int) of -0.5 hours is 0 and would drop it: -30
        /// minutes → "-0:30".
        /// </summary>
        public static string Format(this TimeSpan timespan, ReportDurationFormat durationFormat) {
            if (timespan == TimeSpan.Zero) {
                return String.Empty;
            }

            if (durationFormat == ReportDurationFormat.Decimal) {
                if (timespan.Ticks >= 0) {
                    return String.Format("{0:0.00}", timespan.TotalHours);
                } else {
                    return String.Format("-{0:0.00}", Math.Abs(timespan.TotalHours));
                }
            }

            if (timespan.Ticks >= 0) {
                return String.Format("{0:0}:{1:00}", (int)timespan.TotalHours, timespan.Minutes);
            } else {
                return String.Format("-{0:0}:{1:00}", (int)Math.Abs(timespan.TotalHours), Math.Abs(timespan.Minutes));
            }
        }

        /// <summary>
        /// Same output as Format, except that zero is shown as "0.00" or "0:00" instead of an empty
        /// string.
        /// </summary>
        public static string FormatWithZero(this TimeSpan timespan, ReportDurationFormat durationFormat) {
            if (durationFormat == ReportDurationFormat.Decimal) {
                if (timespan.Ticks >= 0) {
                    return String.Format("{0:0.00}", timespan.TotalHours);
                } else {
                    return String.Format("-{0:0.00}", Math.Abs(timespan.TotalHours));
                }
            }

            if (timespan.Ticks >= 0) {
                return String.Format("{0:0}:{1:00}", (int)timespan.TotalHours, timespan.Minutes);
            } else {
                return String.Format("-{0:0}:{1:00}", (int)Math.Abs(timespan.TotalHours), Math.Abs(timespan.Minutes));
            }
        }

		public static string FormatTimeOfDay(this DateTime dateTime) {
			// The hours are the time of day's TotalHours, which stays below 24, padded to two
			// digits: 8:05 → "08:05".
			return String.Format("{0:00}:{1:00}", (int)dateTime.TimeOfDay.TotalHours, Math.Abs(dateTime.TimeOfDay.Minutes));
		}

		public static string FormatNameWithDomain(this Account account) {
            return "[" + account.Domain + "] " + account.Group + " - " + account.Name;
        }

        public static string FormatName(this Account account) {
            return account.Group + " - " + account.Name;
        }

        public static string FormatShortName(this Account account) {
            return account.Name;
        }

        public static StringBuilder TrimNewLine(this StringBuilder sb) {
			// Removes only a complete trailing CR LF pair and keeps a lone trailing CR or LF. The
			// builder is changed in place and returned.
			if (sb.Length > 1 && (sb[sb.Length - 2] == '\r' && sb[sb.Length - 1] == '\n')) {  // TrimEnd('\r').TrimEnd('\n'); does not work.
				sb.Length -= 2;
			}

            return sb;
        }

        public static string FormatName(this Activity activity) {

            // A null activity, or one with no name, gives the localized unknown-activity text.
            if (activity == null || String.IsNullOrEmpty(activity.Name)) {
                return Localization.GetText(Texts.Report_UnknownActivity);
            }

            StringBuilder sb = new StringBuilder();

            // Project code P1, project Alpha, activity code A7 and activity Design give "[P1:
            // Alpha] A7: Design". Without codes the result is "[Alpha] Design".
            if (activity.Project != null) {
                if (!String.IsNullOrEmpty(activity.Project.TerminalCode)) {
                    sb.AppendFormat("[{0}: {1}] ", activity.Project.TerminalCode, activity.Project.Name);
                } else {
                    sb.AppendFormat("[{0}] ", activity.Project.Name);
                }
            }

            if (!String.IsNullOrEmpty(activity.TerminalCode)) {
                sb.AppendFormat("{0}: {1}", activity.TerminalCode, activity.Name);
            } else { 
                sb.AppendFormat("{0}", activity.Name);
            }

            return sb.ToString();
        }
    }
}
