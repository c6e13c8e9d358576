/*
 * Exercises the DateSet library from a console run. Each Test method builds sets or parsers from
 * fixed inputs and prints what they give. The enumeration tests pair a TimeCollection range with a
 * set in TestEnumerate objects and hand the whole array to EnumerateTest, so a new case is one
 * more array entry. TestDateSet prints sets through ToString without enumerating them. The parser
 * tests build ParseNumberList, ParseMonth or ParseNWeekDay from each input string and write its
 * MatchList on one line. The methods share no fields, so they can be called in any order.
 */
using System;

using PRITANEX.Shared.DateSet;

namespace DateSetTest {
  partial class Program {

    /// <summary>
    /// Builds the same whole-month span two ways, once as one list entry and once split in the
    /// middle of the month. Both are enumerated over the same ranges so that their output can be
    /// compared line by line.
    /// </summary>
    static void TestPeriod()
    {
      DateSet p1 = new DateSetDuringInclusive(new MDay("1"), new MDay("-1"));
      // p2 uses the list form for the span from day 1 to day -1, the same bounds given to p1.
      DateSet p2 = new DateSetDuringInclusiveList(new MDay("1"), new MDay("-1"));

      // p3 ends on the 15th and p4 starts on the 16th, so together they cover the same days as p2,
      // but as two periods per month instead of one.
      DateSet p3 = new DateSetDuringInclusiveList(new MDay("1"), new MDay("15"));
      // In February 2008, a leap year, day -1 is the 29th, so p4 runs from 16 to 29 February in
      // the full-year cases.
      DateSet p4 = new DateSetDuringInclusiveList(new MDay("16"), new MDay("-1"));

      // p4 covers the 16th to the last day and is listed before p3, which covers the 1st to the
      // 15th. The list is therefore not in calendar order.
      DateSet top1 = new DateSetList(p4, p3);
      // top2 wraps the single p2 in a DateSetList, so it has the same outer type as top1 and
      // differs only in how the month is split.
      DateSet top2 = new DateSetList(p2);

      // Each set is run over a full year and over a range that starts and ends mid-month, so the
      // first and last periods are cut short.
      TestEnumerate[] tu = {
                             new TestEnumerate(
                               new TimeCollection(new DateTime(2008,1,1), new DateTime(2009,1,1)),
                               top1
                               ),
                          new TestEnumerate(
                               new TimeCollection(new DateTime(2008,1,15), new DateTime(2008,12,15)),
                               top1
                               ),

                         new TestEnumerate(
                               new TimeCollection(new DateTime(2008,1,1), new DateTime(2009,1,1)),
                               top2
                               ),
                         new TestEnumerate(
                               new TimeCollection(new DateTime(2008,1,15), new DateTime(2008,12,15)),
                               top2
                               )
                        };

      EnumerateTest(tu);
    }

    /// <summary>
    /// Builds weekday-bound office hours and two daily intervals, one that stays inside a day and
    /// one that crosses midnight, and enumerates the two daily intervals.
    /// </summary>
    static void TestWorkHourEnumerate()
    {
      DateSet s1, s2;
      TestEnumerate[] tu;

      // Holds one interval for each weekday from Monday to Friday. Both ends of each interval AND
      // a weekday with an hour and a minute, so the interval starts and stops on that weekday
      // only.
      DateSet[] tmon = {
                         new DateSetDuringExclusive(
                           new DateSetAnd(new WDay("mo"),new DHour("8"), new HMin("15")),
                           new DateSetAnd(new WDay("mo"),new DHour("16"), new HMin("45"))
                           ),
                         new DateSetDuringExclusive(
                           new DateSetAnd(new WDay("tu"),new DHour("8"), new HMin("15")),
                           new DateSetAnd(new WDay("tu"),new DHour("16"), new HMin("45"))
                           ),
                         new DateSetDuringExclusive(
                           new DateSetAnd(new WDay("we"),new DHour("8"), new HMin("15")),
                           new DateSetAnd(new WDay("we"),new DHour("16"), new HMin("45"))
                           ),
                         new DateSetDuringExclusive(
                           new DateSetAnd(new WDay("th"),new DHour("8"), new HMin("14")),
                           new DateSetAnd(new WDay("th"),new DHour("16"), new HMin("45"))
                           ),
                         new DateSetDuringExclusive(
                           new DateSetAnd(new WDay("fr"),new DHour("8"), new HMin("15")),
                           new DateSetAnd(new WDay("fr"),new DHour("16"), new HMin("45"))
                           )
                       };

      // DateSetOr joins the five weekday intervals into one set that matches any of them.
      DateSet whours = new DateSetOr(tmon);

      // Both ends are combined with DateSetAnd, giving 8:15 and 16:45 rather than whole hours.
      s1 = new DateSetDuringExclusive(
                    new DateSetAnd(new DHour("8"), new HMin("15")),
                    new DateSetAnd(new DHour("16"), new HMin("45"))
                    );

      // The end hour 5 comes before the start hour 22, so each match runs past midnight into the
      // next day.
      s2 = new DateSetDuringExclusive(
                    new DateSetAnd(new DHour("22"), new HMin("15")),
                    new DateSetAnd(new DHour("5"), new HMin("45"))
                    );

      // Only s1 and s2 are enumerated here, over nine days in May 2008.
      tu = new TestEnumerate[]{
                                new TestEnumerate(
                                  new TimeCollection(new DateTime(2008,5,1), new DateTime(2008,5,10)),
                                  s1
                                  ),
                                new TestEnumerate(
                                  new TimeCollection(new DateTime(2008,5,1), new DateTime(2008,5,10)),
                                  s2
                                  )
                              };

      // Both cases share the same nine-day range, so the daytime results of s1 and the overnight
      // results of s2 can be compared day by day.
      EnumerateTest(tu);
    }

    /// <summary>
    /// The ranges are kept short for the minute and second sets so that their output stays small,
    /// for example ten minutes for MSec.
    /// </summary>
    static void TestFirstEnumerate() {
      // Each entry tests one field set on its own, going from seconds (MSec) through minutes,
      // hours, weekdays, month days and year days to weeks (YWeek) and months (YMonth). Several
      // specs repeat over shifted ranges to show how the range edges cut matches. For example,
      // YMonth("may") runs over ranges that start on 30 April, 1 May or 5 May and end on 28 May,
      // 31 May or 1 June. The first WDay("we/fr") case and the last YMonth case use
      // TimeCollections built from two TimeEntry ranges. The WDay pair overlaps through May 2008,
      // while the YMonth pair lies a year apart.
      TestEnumerate[] tu = {
                          new TestEnumerate(
                            new TimeCollection(new DateTime(2008,5,1,9,0,0), new DateTime(2008,5,1,9,10,00)),
                            new MSec("15//45")
                            ),

                          new TestEnumerate(
                           new TimeCollection(new DateTime(2008,5,1,9,0,0), new DateTime(2008,5,2,15,0,0)),
                           new HMin("15,45")
                           ),

                          new TestEnumerate(
                            new TimeCollection(new DateTime(2008,5,1), new DateTime(2008,5,3)),
                            new DHour("8")
                            ),

                          new TestEnumerate(
                            new TimeCollection(new DateTime(2008,5,1), new DateTime(2008,5,3)),
                            new DHour("8,9")
                            ),

                          new TestEnumerate(
                            new TimeCollection(new DateTime(2008,5,1), new DateTime(2008,5,3)),
                            new DHour("8,10,15")
                            ),

                          new TestEnumerate(
                            new TimeCollection(new DateTime(2008,5,1), new DateTime(2008,5,3)),
                            new DHour("8/16")
                            ),

                          new TestEnumerate(
                            new TimeCollection(new DateTime(2008,5,1), new DateTime(2008,5,3)),
                            new DHour("8//16")
                            ),

                          new TestEnumerate(
                            new TimeCollection(new DateTime(2008,5,1), new DateTime(2008,5,3)),
                            new DHour("22//06")
                            ),

                          new TestEnumerate(
                            new TimeCollection(new DateTime(2008,4,1), new DateTime(2008,4,30)),
                            new DHour("22//06")
                            ),
                                          
                          new TestEnumerate(
                            new TimeCollection(
                              new TimeEntry(new DateTime(2008,3,1), new DateTime(2008,5,31)),
                              new TimeEntry(new DateTime(2008,5,1), new DateTime(2008,5,31))
                              ),
                            new WDay("we/fr")
                            ),

                          new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2008,5,1), new DateTime(2008,5,29)
                              ),
                            new WDay("we/fr")
                            ),

                          new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2008,5,1), new DateTime(2008,5,31)
                              ),
                            new WDay("mo,fr")
                            ),

                          new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2007,1,1), new DateTime(2009,1,1)
                              ),
                              new MDay("-1mo,-1tu,-1we,-1th,-1fr,-1sa,-1su")
                            ),                         

                          new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2007,1,1), new DateTime(2009,1,1)
                              ),
                              new MDay("5mo,5tu,5we,5th,5fr,5sa,5su")
                            ),

                          new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2008,5,1), new DateTime(2008,5,31)),
                              new MDay("1mo,2mo,3mo,4mo")
                            ),

                          new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2007,1,1), new DateTime(2009,1,1)
                              ),
                              new MDay("1,29,30,31")
                            ),

                          new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2000,1,1), new DateTime(2008,7,31)
                              ),
                            new YDay("210/220")
                          ),

                         new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2000,1,1), new DateTime(2008,7,31)
                              ),
                              new YDay("-1mo,-1tu,-1we,-1th,-1fr,-1sa,-1su")
                            ),
                          
                         new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2000,1,1), new DateTime(2008,7,31)
                              ),
                              new YDay("1mo,2mo")
                            ),
                       
                          new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2000,1,1), new DateTime(2008,7,31)
                              ),
                              new YDay("-1")
                            
                            ),

                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2000,1,1), new DateTime(2008,7,31)
                              ),
                              new YDay("-31,-360")
                              
                            ),

                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,6,7), new DateTime(2008,7,31)
                              ),
                              new YDay("23")
                              
                            ),
                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,6,7), new DateTime(2008,7,31)
                              ),
                              new YDay("2mo")
                              
                            ),

                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,6,7), new DateTime(2008,7,31)
                              ),
                              new YWeek("23")
                              
                            ),

                        new TestEnumerate(
                          new TimeCollection(
                            new DateTime(2006,6,7), new DateTime(2008,7,31)
                            ),
                            new YWeek("15/20")
                            ),

                        new TestEnumerate(
                           new TimeCollection(
                             new DateTime(2006,6,7), new DateTime(2008,7,31)
                             ),
                             new YWeek("15//20")
                             ),

                         new TestEnumerate(
                           new TimeCollection(
                             new DateTime(2006,6,15), new DateTime(2008,7,31)
                             ),
                             new YWeek("23,24,28")
                             ),
                             
                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,6,15), new DateTime(2007,7,31)
                              ),
                              new YMonth("may")
                              
                            ),

                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,1,1), new DateTime(2006,12,31)
                              ),
                              new YMonth("jan,mar,may,jul,sep,nov")
                              
                            ),

                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,1,1), new DateTime(2007,1,1)
                              ),
                              new YMonth("jan,mar,may,jul,sep,nov")
                              
                            ),


                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,4,30), new DateTime(2006,5,28)
                              ),
                              new YMonth("may")
                              
                            ),

                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,5,1), new DateTime(2006,5,31)
                              ),
                              new YMonth("may")
                              
                            ),

                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,5,5), new DateTime(2006,6,1)
                              ),
                              new YMonth("may")
                              
                            ),
                            
                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,5,1), new DateTime(2006,5,28)
                              ),
                              new YMonth("may")
                              
                            ),
                            
                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,5,1), new DateTime(2006,5,31)
                              ),
                              new YMonth("may")
                              
                            ),
                            
                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,5,1), new DateTime(2006,6,1)
                              ),
                              new YMonth("may")
                              
                            ),

                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,5,15), new DateTime(2008,7,31)
                              ),
                              new YMonth("may/aug")
                              
                            ),

                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,5,1), new DateTime(2006,6,1)
                              ),
                              new YMonth("may/aug")
                              
                            ),

                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,5,1), new DateTime(2006,6,1)
                              ),
                              new YMonth("may,jun")
                              
                            ),
                            
                        new TestEnumerate(
                            new TimeCollection(
                              new DateTime(2006,5,1), new DateTime(2006,6,15)
                              ),
                              new YMonth("may,jun")
                              
                            ),
                        
                        new TestEnumerate(
                            new TimeCollection(
                              new TimeEntry(new DateTime(2006,5,1), new DateTime(2006,6,15)),
                              new TimeEntry(new DateTime(2007,5,1), new DateTime(2007,6,15))
                              ),
                              new YMonth("may,jun")
                              
                            )
                      };
          
      // Every case above goes to EnumerateTest in a single call, in the order listed.
      EnumerateTest(tu);
    }

    /// <summary>
    /// Prints each set through ToString with a two-space argument instead of enumerating it. The
    /// output is therefore the set's own text form, and no TimeCollection is involved.
    /// </summary>
    static void TestDateSet()
    {
      PRITANEX.Shared.DateSet.DateSet yd = new YDay("234");
      // The first spec is a bare day number. The ones after it put a weekday suffix on 23, in the
      // same suffix form as the -1mo style specs that TestFirstEnumerate enumerates.
      Console.WriteLine("YearDay: {0}", yd.ToString("  "));

      yd = new YDay("23mo");
      Console.WriteLine("YearDay: {0}", yd.ToString("  "));

      yd = new YDay("23tu");
      Console.WriteLine("YearDay: {0}", yd.ToString("  "));

      yd = new YDay("23we");
      Console.WriteLine("YearDay: {0}", yd.ToString("  "));

      yd = new YDay("23sa");
      Console.WriteLine("YearDay: {0}", yd.ToString("  "));

      yd = new YDay("23su");
      Console.WriteLine("YearDay: {0}", yd.ToString("  "));

      // The start is in August and the end in May, so each period wraps past the year end.
      // Summertime below swaps the two ends.
      PRITANEX.Shared.DateSet.DateSet wintertime = new DateSetDuring(
        new DateSetAnd(
          new MDay("2mo"),
          new YMonth("aug")
          ),
        new DateSetAnd(
          new MDay("3mo"),
          new YMonth("may")
          )
        );

      // DateSetDeclare attaches the name WinterTime to the set. Only this named wrapper is
      // printed, not wintertime on its own.
      PRITANEX.Shared.DateSet.DateSet wt =
        new DateSetDeclare("WinterTime", wintertime);

      Console.WriteLine("WinterTime: {0}", wt.ToString("  "));

      // The start is in May and the end in August, so unlike wintertime these periods stay within
      // one calendar year.
      PRITANEX.Shared.DateSet.DateSet summertime = new DateSetDuring(
        new DateSetAnd(
          new MDay("3mo"),
          new YMonth("may")
          ),
        new DateSetAnd(
          new MDay("2mo"),
          new YMonth("aug")
          )
        );

      PRITANEX.Shared.DateSet.DateSet st =
        new DateSetDeclare("SummerTime", summertime);

      Console.WriteLine("SummerTime: {0}", st.ToString("  "));

      // Monday 22 to Tuesday 06 crosses midnight between two different weekdays.
      PRITANEX.Shared.DateSet.DateSet workpass = new DateSetDuring(
        new DateSetAnd(
        new WDay("mo"),
        new DHour("22")
        ),
        new DateSetAnd(
        new WDay("tu"),
        new DHour("06")
        )
        );

      // workpass is printed directly, with no DateSetDeclare around it, so no name is given to it.
      Console.WriteLine("WorkPass: {0}", workpass.ToString("  "));

      // The start is week 1 of 2008, with a five-week period, and the Week set uses "1,3".
      PRITANEX.Shared.DateSet.DateSet wvecka1a3 = new DateSetStarting(
        new DateGreg("2008W01"),
        new Week("P5W", "1,3")
        );

      PRITANEX.Shared.DateSet.DateSet ws =
        new DateSetDeclare("Skiftvecka-1_3", wvecka1a3);

      Console.WriteLine("Skiftvecka-1_3: {0}", ws.ToString("  "));

      // This combines the two sets with DateSetAnd, so only what both contain is printed.
      PRITANEX.Shared.DateSet.DateSet swork = new DateSetAnd(summertime, workpass);

      // swork takes summertime itself, not the declared wrapper st.
      Console.WriteLine("Schema sommar: {0}", swork.ToString("  "));

      // Likewise this takes wvecka1a3 rather than ws, and joins the week rotation with workpass so
      // that only what both contain remains.
      PRITANEX.Shared.DateSet.DateSet vecka1a3work =
        new DateSetAnd(wvecka1a3, workpass);

      Console.WriteLine("Skift vecka 1 och 3: {0}", vecka1a3work.ToString("  "));

      // Three single dates are combined with DateSetOr. Each is given in yyyyMMdd form.
      PRITANEX.Shared.DateSet.DateSet julvecka = new DateSetOr(
        new DateGreg("20081224"),
        new DateGreg("20081225"),
        new DateGreg("20081226")
        );

      // The three dates are consecutive days, 24 to 26 December 2008, so the output shows how
      // DateSetOr prints adjacent single days.
      Console.WriteLine("Jul-2008: {0}", julvecka.ToString("  "));
    }

    /// <summary>
    /// The outer catch ends the whole run on any exception other than ParseNumberListException.
    /// That one is caught per entry, so the remaining inputs still print.
    /// </summary>
    static void TestParseNumberList()
    {
      try {
        // The empty, blank and "hej" inputs are kept on purpose so that rejection shows in the
        // output. The modulo cases with 12 pair forward ranges (10/12) with ranges that wrap
        // (8/7). The last entry repeats the one before it with spaces added.
        TestNumber[] tn = {
                        new TestNumber("", false, 0),
                        new TestNumber("    ", false, 0),
                        new TestNumber("hej", false, 0),
                        new TestNumber("1", false, 0),
                        new TestNumber("1/5", false, 0),
                        new TestNumber("1//5", false, 0),
                        new TestNumber("10/15", false, 0),
                        new TestNumber("10//15", false, 0),
                        new TestNumber("10//12", true, 12 ),
                        new TestNumber("10/12", true, 12 ),
                        new TestNumber("8//7", true, 12 ),
                        new TestNumber("8/7", true, 12 ),
                        new TestNumber("1,2,3,4,5,6",true,12 ),
                        new TestNumber("1,2", false, 0 ),
                        new TestNumber("1,2,-345,-12", false, 0 ),
                        new TestNumber("1,2,3,4,5,6,7,8,9,100,200,240",false,0),
                        new TestNumber(" 1 , 2 , 3 , 4 , 5, 6, 7, 8, 9 , 100 , 200 , 240 ", false, 0)
                      };
        ParseNumberList l;
        // first records whether the next entry is the first on its line. It is reset for each
        // input below.
        bool first;

        // Each TestNumber carries the input text, a modulo flag and a modulo value, and all three
        // go unchanged to ParseNumberList.
        foreach (TestNumber t in tn) {
          try {
            // Construction sits inside the per-entry try, so a rejected input prints its own error
            // line and the loop moves on.
            l = new ParseNumberList(t.T, t.FlgModulo, t.Modulo);
            // The input is echoed only after parsing succeeds. A rejected input shows up only in
            // the exception line.
            Console.Write("{0}: ", t.T);
            // first must be set back to true for every input. Without it, the first entry of the
            // next input would be printed with a leading space.
            first = true;

            // An empty result still prints "No match" followed by a newline, so every input gets
            // exactly one output line.
            if (l.MatchList.Count == 0) {
              Console.Write("No match");
            }

            // Each IntervalEntry is printed through its own ToString, so the format of a single
            // number or a range comes from that class.
            foreach (IntervalEntry i in l.MatchList) {
              // The first flag puts a single space between entries and none before the first one.
              if (first) {
                Console.Write("{0}", i);
              } else {
                Console.Write(" {0}", i);
              }

              first = false;
            }

            Console.WriteLine();
          } catch (ParseNumberListException e) {
            Console.WriteLine("Exception in parsing {0}. {1}", t.T, e.Message);
          }
        }
      } catch ( Exception e) {
        Console.WriteLine("Exception: {0}", e.Message);
      }
    }

    /// <summary>
    /// Feeds month names, month ranges and month lists to ParseMonth and prints each match as a
    /// NameEntry, with one line per input.
    /// </summary>
    static void TestParseMonth()
    {
      try {

        // The blank, "hej" and "march" inputs check how non-month text is handled. The dec/jan,
        // nov/feb and feb/jan pairs give ranges that cross the year end. Each range form appears
        // with both "/" and "//".
        string[] ta = {                   
                      "",
                      "    ",
                      "hej",
                      "jan",
                      "jan/jan",
                      "jan/dec",
                      "jan/feb",
                      "jan/mar",
                      "dec/jan",           
                      "nov/jan",            
                      "nov/feb",
                      "feb/jan",
                      "jan//jan",
                      "jan//dec",
                      "jan//feb",
                      "jan//mar",
                      "dec//jan",           
                      "nov//jan",            
                      "nov//feb",
                      "feb//jan",
                      "feb,mar",
                      "apr,aug,nov",
                      "jun,dec,jan,feb,mar,may,nov",
                      "jan,feb,mar,apr,may,jun,jul,aug,sep,oct,nov,dec ",
                      "jan,oct,nov",
                      "  jan,feb,mar, apr ,may, jun , jul, aug ,sep ,oct,nov ,dec ",
                      "jan,feb,march,apr,may,jun,jul,aug,sep,oct,nov,dec"
                      };

        foreach (string s in ta) {
          // There is no try around each entry here. The first input that throws ends the loop
          // through the outer catch, and no later entry is printed.
          ParseMonth m = new ParseMonth(s);
          // The input is echoed only after ParseMonth has been built. An input that throws
          // therefore leaves no partial line in front of the Exception line.
          Console.Write("{0}: ", s);
          bool first = true;

          // An input with no matches still prints No match and then the newline below, so every
          // input that parses yields exactly one line.
          if (m.MatchList.Count == 0) {
            Console.Write("No match");
          }

          foreach (IntervalEntry i in m.MatchList) {
            // The cast throws InvalidCastException if an entry is not a NameEntry. The outer catch
            // takes it and stops the remaining inputs.
            NameEntry w = (NameEntry) i;

            if (first) {
              Console.Write("{0}", w);
            } else {
              Console.Write(" {0}", w);
            }

            first = false;
          }

          Console.WriteLine();
        }

      } catch (Exception e) {
        // Only the message is printed, without the input that caused it. The last input echoed
        // before it shows how far the list got.
        Console.WriteLine("Exception: {0}", e.Message);
      }
    }

    /// <summary>
    /// Feeds ParseNWeekDay lists of numbers with and without weekday suffixes, ranges in both
    /// separator forms, negative values and entries padded with spaces, and prints each MatchList
    /// on one line.
    /// </summary>
    static void TestParseNWeekDay()
    {
      try {

        // The first entry contains "4tx", and another has an empty item between two commas. Counts
        // such as 55 and 65 lie beyond any month.
        string[] ta = {                   
                      "1mo,2tu,3we,4tx,5fr,6sa,7su",
                      "",
                      "    ",
                      "hej",
                      "1mo",
                      "17",
                      "17,23",
                      "17,27,345,356,360",
                      "17/23",
                      "17//23",
                      " 17 ",
                      " 17 , 23 ",
                      "2mo,3we",
                      "2mo,-3we,2fr",
                      "1mo,2tu,3we,4th,5fr,6sa,7su",
                      "2th,4we,55sa,65fr,4mo,5tu,6su",
                      "1th,2we,,3sa,4fr,5mo,6tu,7su",
                      " -1th ,-2we, -3sa, -4fr, -5mo, -6tu, -7su"
                      };

        // As in TestParseMonth, there is no try around each entry. If the first input, which
        // contains 4tx, makes the constructor throw, the outer catch ends the run and none of the
        // other inputs print.
        foreach (string s in ta) {
          ParseNWeekDay m = new ParseNWeekDay(s);
          Console.Write("{0}: ", s);
          bool first = true;

          // Inputs that parse without throwing but give no entries, possibly the blank ones, print
          // No match so that their line is not empty.
          if (m.MatchList.Count == 0) {
            Console.Write("No match");
          }

          // Entries are printed as IntervalEntry with no cast. Unlike TestParseMonth, any entry
          // type that ParseNWeekDay produces is accepted here.
          foreach (IntervalEntry i in m.MatchList) {
            if (first) {
              Console.Write("{0}", i);
            } else {
              Console.Write(" {0}", i);
            }

            first = false;
          }

          Console.WriteLine();
        }

      } catch (Exception e) {
        // As in the other parser tests, only the message is printed and the loop does not resume.
        Console.WriteLine("Exception: {0}", e.Message);
      }
    }
  }
}
