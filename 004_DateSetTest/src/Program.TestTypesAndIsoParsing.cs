/*
 * Console test routines feed fixed sets of input strings to the DateSet parsers (week-day lists,
 * Gregorian interval expressions, ISO 8601 durations and ISO 8601 date-times) and print each
 * result or exception message. In the three routines after the week-day test, each input gets its
 * own try block, so a rejected string is reported and the loop moves on; an outer catch reports
 * anything else that escapes. TestNumber and TestEnumerate are small read-only holders: values go
 * in through the constructor and come back out through getters.
 */
using System;

using PRITANEX.Shared.DateSet;

namespace DateSetTest
{
   partial class Program
   {
      #region Classes used for test
      /// <summary>
      /// Definition of tests for numbers.
      /// </summary>
      private class TestNumber
      {
         #region Private items
         /// <summary>
         /// Raw text handed to the parser; stored as given, with no trimming or validation.
         /// </summary>
         private string t;
         private bool flgModulo;
         private int modulo;
         #endregion Private items

         #region Public constructors
         /// <summary>
         /// Creates a new instance.
         /// </summary>
         /// <param name="t">Property T.</param>
         /// <param name="flgModulo">Property FlgModulo.</param>
         /// <param name="modulo">Property Modulo.</param>
         public TestNumber(string t, bool flgModulo, int modulo)
         {
            this.t = t;
            this.flgModulo = flgModulo;
            this.modulo = modulo;
         }
         #endregion Public constructors

         #region Public properties
         /// <summary>
         /// The number to parse.
         /// </summary>
         public string T
         {
            get { return t; }
         }

         /// <summary>
         /// If true the parse routine uses a modulo modidier to
         /// expand a short number, e.g. 10 in the current century would give 2010.
         /// </summary>
         public bool FlgModulo
         {
            get { return flgModulo; }
         }

         /// <summary>
         /// The modidifer to use.
         /// </summary>
         public int Modulo
         {
            get { return modulo; }
         }
         #endregion Public properties
      }

      /// <summary>
      /// Holds a TimeCollection and a DateSet side by side; both references are kept exactly as
      /// passed, and neither property has a setter.
      /// </summary>
      public class TestEnumerate
      {
         private TimeCollection tc;
         private DateSet ds;
         public TestEnumerate(TimeCollection tc, DateSet ds)
         {
            this.tc = tc;
            this.ds = ds;
         }

         public TimeCollection TimeCollection
         {
            get { return tc; }
         }

         public DateSet DateSet
         {
            get { return ds; }
         }
      }
      #endregion Classes used for test

      #region Test routines
      private static void TestParseWeekDay()
      {
         // Unlike the other routines, there is no per-input try here, so an exception from any one
         // string ends the whole loop and is reported once by the outer catch.
         try
         {
            // Inputs cover empty and blank text, an unknown word, day lists given in and out of
            // order, a doubled comma, spaces around tokens, one bad token among valid ones, and
            // slash separators instead of commas.
            string[] s = new string[] { "", "    ", "hej", "mo", "mo,we", "mo,we,fr", "mo,tu,we,th,fr,sa,su",
               "th,we,sa,fr,mo,tu,su", "th,we,,sa,fr,mo,tu,su", " th ,we, sa, fr, mo, tu, su" ,
               "mo,tu,we,tx,fr,sa,su", "tu/th", "we//fr"  };
            foreach (string t in s)
            {
               ParseWeekDay pwd = new ParseWeekDay(t);
               Console.Write("{0}: ", t);
               // Makes the matches print separated by single spaces with no leading space, e.g.
               // "mo we fr".
               bool isFirst = true;
               // After "No match", the foreach below runs zero times and the WriteLine still ends
               // the line.
               if (pwd.MatchList.Count == 0)
               {
                  Console.Write("No match");
               }
               foreach (IntervalEntry ie in pwd.MatchList)
               {
                  // Going through object turns this into a runtime-checked cast; an entry that is
                  // not a NameEntry throws InvalidCastException, which ends this routine.
                  NameEntry ne = (NameEntry)(object)ie;
                  if (isFirst)
                  {
                     Console.Write("{0}", ne);
                  }
                  else
                  {
                     Console.Write(" {0}", ne);
                  }
                  isFirst = false;
               }
               Console.WriteLine();
            }
         }
         catch (Exception e)
         {
            Console.WriteLine("Exception: {0}", e.Message);
         }
      }
      /// <summary>
      /// Test of various high level calls.
      /// </summary>
      private static void TestDateGreg()
      {
         try
         {
            // Expressions join a start and an end with "/" or "//", and mix calendar dates, week
            // dates (W), ordinal days, durations (P…) and the UNTIL/SINCE keywords on either side.
            string[] Cmds = new string[] { "P2Y4W/2008", "UNTIL/SINCE", "20100512T123435/SINCE", "UNTIL/200805", "UNTIL//200805",
               "2008", "2008/2008", "2008//2008", "2008/P1W7DT12H", "2008/P1WT12H", "2008/P1W", "2008/P1Y", "2008//P1Y",
               "P1Y/2008", "P1Y//2008", "2008/2009", "2008//2009", "2008/P1M", "2008/P2M", "2008/P3M", "2008/P4M", "2008/P5M",
               "2008/P6M", "2008/P7M", "2008/P8M", "2008/P9M", "2008/P10M", "2008/P11M", "2008/P12M", "P1M/2008", "P1M//2008",
               "P1Y11M30DT23H59M59S/2008", "P1Y11M30DT23H59M50S/2008", "P1Y11M30DT23H59M/2008", "P1Y11M30D/2008",
               "P2Y/2008", "2006/P2Y", "1996W01/1999W34", "1996003/1997345", "1996003/2000W01", "200805/P3M5DT7H", "1995",
               "200805", "200805//200806", "200805/200806", "200812", "P2Y/2008", "2008/20080101T000001", "2008//20080101T000001" };
            foreach (string s in Cmds)
            {
               try
               {
                  DateGreg dg = new DateGreg(s);
                  // Prints the input, then the two bounds D0 and D1, separated by semicolons.
                  Console.WriteLine("{0}; {1}; {2}", s, dg.D0, dg.D1);
               }
               catch (Exception e)
               {
                  Console.WriteLine("{0}: {1}", s, e.Message);
               }
            }
         }
         catch (Exception e)
         {
            Console.WriteLine("Exception in TestDateGreg: {0}", e.Message);
         }
      }

      /// <summary>
      /// Test parsing of ISO data.
      /// </summary>
      private static void TestIsoDuration()
      {
         try
         {
            // Includes a bare "P", date-only and time-only parts, zero-padded fields, time units
            // written without the T separator (as in "P11H"), and strings that do not start with
            // P.
            string[] sa = new string[] {"P", "P1Y", "P3D", "P1Y3D", "PT11H24M37S", "PT11H24M", "PT11H37S", "PT24M37S", "PT37S", "PT11H24M37S", 
               "PT11H24M37S", "P08Y05M12DT11H24M37S", "P08Y", "P05M12DT11H24M37S", "P12D", "P11H", "P24M", "P37S", "PT11H", "PT24M", "PT37S" ,
               "P20Y12M12DT11H24M37S", "aPT1124", "T11"
            };
            foreach (string s in sa)
            {
               // Only these two exception types are handled per input; any other type skips the
               // remaining strings and lands in the outer catch.
               try
               {
                  ParseIso8601Duration duration = new ParseIso8601Duration(s);
                  // Argument {1} is the input and {0} the TimeSpan, so each line reads input ->
                  // span.
                  Console.WriteLine("D0: {1} -> {0}", duration.TsTimeSpan.ToString(), s);
               }
               catch (ArgumentOutOfRangeException e)
               {
                  Console.WriteLine("Exception parsing: <{1}> ->  {0}", e.Message, s);
               }
               catch (ParseIsoDateException e)
               {
                  Console.WriteLine("Exception parsing: <{1}> ->  {0}", e.Message, s);
               }
            }
         }
         catch (Exception e)
         {
            Console.WriteLine("Exception parsing: {0}", e.Message);
         }
      }

      /// <summary>
      /// Test parse of ISO 8601 date-time string combinations.
      /// </summary>
      private static void TestIsoDateTime()
      {
         try
         {
            // Covers the UNTIL/SINCE keywords, week dates with and without a weekday digit,
            // seven-digit ordinal dates, calendar dates truncated to month or year, a dangling
            // "T", and time-only strings.
            string[] sa = new string[] { "UNTIL", "SINCE", "1997W01", "1997W012", "1994W52", "1994W527", "2008W03T234515", 
               "2008W036", "2008W01", "2008W02", "2008W031T234515", "2008W034T234515", "2008W037T234515",
               "2008W031T2345", "2008W034T23", "2008W037", "2008017", "2008018T234515", "2008001T123434", "2008W024T121212",
               "20080512T", "20080512", "T112437", "20080512T112437", "20080512T1124", "20080512T11", "20080512", "200805", "2008", "T1124", "T11" };
            foreach (string s in sa)
            {
               try
               {
                  ParseIso8601DateTime date = new ParseIso8601DateTime(s);
                  // Both T0 and T1 are printed, so the start and end the parser derives from each
                  // input can be compared side by side.
                  Console.WriteLine("D0: {1} -> {0}, {2}", date.T0.ToString(), s, date.T1.ToString());
               }
               catch (ArgumentOutOfRangeException e)
               {
                  Console.WriteLine("Exception parsing: <{1}> ->  {0}", e.Message, s);
               }
               catch (ParseIsoDateException e)
               {
                  Console.WriteLine("Exception parsing: <{1}> ->  {0}", e.Message, s);
               }
            }
         }
         catch (Exception e)
         {
            Console.WriteLine("Exception parsing: {0}", e.Message);
         }
      }
      #endregion
   }
}
