/*
 * Converts between the database's yyyymmdd date strings, hhmmss time strings and .NET DateTime and
 * TimeSpan values. Two sentinel strings map to the shared StartOfTime and EndOfTime bounds when
 * read, and missing dates are written back using those same bounds.
 */
using System;

namespace LanvoTo.CasaWin.Import {
  /// <summary>
  /// dates
  /// </summary>
  public class WebTimeDate {
    /// <summary>
    /// First and last dates used by the import.
    /// </summary>
    public static DateTime StartOfTime = new DateTime(1900, 1, 1);
    public static DateTime EndOfTime = new DateTime (9999, 12, 31);
  }

  /// <summary>
  /// Date conversions from string as it appears in the database to C#-types
  /// </summary>
  public class ConvertCasaWinDate {
    public ConvertCasaWinDate () {
    }


    public static DateTime CasaWinDate2DateTime (string date) {
      // 1900 - 01 - 01 är start
      if (date.CompareTo ("19000101") == 0) {
        return WebTimeDate.StartOfTime;
      }
        // 99999999 är slut
      else if (date.CompareTo ("99999999") == 0) {
        return WebTimeDate.EndOfTime;
      }
      // Any other value must begin with a four-digit year, two-digit month and two-digit day, so a
      // shorter or non-numeric string throws.
      int year = Int32.Parse (date.Substring (0, 4));
      int month = Int32.Parse (date.Substring (4, 2));
      int day = Int32.Parse (date.Substring (6, 2));
      return new DateTime (year, month, day);
    }
    public static TimeSpan HourMinuteSeconds (string dbTime) {
      int hour = 0;
      int minute = 0;
      int second = 0;
      string tim = dbTime.Trim ();
      try {
        // Missing trailing fields stay zero, so "0830" yields 8:30:00 and an empty string yields
        // zero.
        if (tim.Length >= 2) {
          hour = Int32.Parse (tim.Substring (0, 2));
        }
        if (tim.Length >= 4) {
          minute = Int32.Parse (tim.Substring (2, 2));
        }
        if (tim.Length >= 6) {
          second = Int32.Parse (tim.Substring (4, 2));
        }
        return new TimeSpan (hour, minute, second);
      } catch (Exception exc) {
        Console.WriteLine ("Unable to parse HourMinuteSeconds: {0}", exc.Message);
      }
      return new TimeSpan (0, 0, 0);
    }

    // Transform a DateTime to string in the form yyyymmdd
    private static String CasaWinDate (DateTime d) {
      return String.Format ("{0:D4}{1:D2}{2:D2}",
                            d.Year,
                            d.Month,
                            d.Day);
    }

    /// <summary>
    /// A null start means unbounded, giving "19000101".
    /// </summary>
    public static String DateTime2CasaWinDateFrom (DateTime? from) {
      if (from.HasValue)
        return CasaWinDate (from.Value);
      else
        return CasaWinDate (WebTimeDate.StartOfTime);
    }

    /// <summary>
    /// A null end gives "99991231", which differs from the "99999999" sentinel read above.
    /// </summary>
    public static String DateTime2CasaWinDateTo (DateTime? to) {
      if (to.HasValue)
        return CasaWinDate (to.Value);
      else
        return CasaWinDate (WebTimeDate.EndOfTime);
    }
  }
}
