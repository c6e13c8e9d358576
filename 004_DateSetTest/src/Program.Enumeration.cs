/*
 * Builds fixed batches of date-set expressions, each paired with a calculation period, and prints
 * the time intervals each expression yields inside its period. Each test method fills an array of
 * TestEnumerate objects, each holding a TimeCollection and a DateSet, and passes it to
 * EnumerateTest. EnumerateTest increments the shared testNumber counter and prints the expression
 * and the period. It then calls Enumerate on the DateSet, sorts the result and writes one numbered
 * line per interval. An InvalidOperationException from one case is printed, and the loop moves on
 * to the next case.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.DateSet;

namespace DateSetTest
{
    partial class Program
    {
        /// <summary>
        /// Runs ten cases over Week rhythms and DateGreg ranges. Cases 1 to 3 differ only in the
        /// starting week of 2000 and the second Week argument. Case 6 differs from case 7 only by
        /// the /SINCE suffix. Cases 7 to 9 differ only in start dates seven days apart, so their
        /// printed results can be compared side by side.
        /// </summary>
        private static void TestOrdinalEnumerate()
        {
            // The array length must equal the number of slots filled. An unfilled slot stays null,
            // and reading test.DateSet on it throws NullReferenceException, which the catch in
            // EnumerateTest does not handle.
            TestEnumerate[] list = new TestEnumerate[10];

            // Intersects a three-week rhythm with the union of two DateSetDuring ranges, each
            // bounded by weekday, hour and minute. The first range starts on a Friday and ends on
            // a Saturday. The period here ends on 2007-04-01, while cases 1 to 3 end on
            // 2007-03-31.
            list[0] = new TestEnumerate(
                new TimeCollection( new TimeEntry[] { new TimeEntry(new DateTime(2007, 1, 1), new DateTime(2007, 4, 1)) } ),
                new DateSetAnd(
                    new DateSetStarting(new DateGreg("2000W01/SINCE"), new Week("P3W", "3")),
                    new DateSetOr(
                        new DateSetDuring(new DateSetAnd(new WDay("fr"), new DHour("22"), new HMin("30")), new DateSetAnd(new WDay("sa"), new DHour("06"), new HMin("15"))),
                        new DateSetDuring(new DateSetAnd(new WDay("mo"), new DHour("10"), new HMin("30")), new DateSetAnd(new WDay("mo"), new DHour("17"), new HMin("45"))))));

            // Cases 1 to 3 share the weekday and hour filters and the period, so only the rhythm's
            // start week and its second Week argument change the output.
            list[1] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2007, 1, 1), new DateTime(2007, 3, 31)) }),
                new DateSetAnd(
                    new DateSetStarting(new DateGreg("2000W01/SINCE"), new Week("P3W", "3")),
                    new WDay("fr/sa"),
                    new DHour("22//06")));

            list[2] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2007, 1, 1), new DateTime(2007, 3, 31)) }),
                new DateSetAnd(
                    new DateSetStarting(new DateGreg("2000W02/SINCE"), new Week("P3W", "2")),
                    new WDay("fr/sa"),
                    new DHour("22//06")));

            list[3] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2007, 1, 1), new DateTime(2007, 3, 31)) }),
                new DateSetAnd(
                    new DateSetStarting(new DateGreg("2000W03/SINCE"), new Week("P3W", "1")),
                    new WDay("fr/sa"),
                    new DHour("22//06")));



            // Cases 4 and 5 share the 2002 to 2007 period. Case 4 uses a single slash in
            // "2003/200405", while case 5 uses a double slash and adds "2004//P26W", so the two
            // notations can be compared.
            list[4] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2002, 1, 1), new DateTime(2007, 3, 31)) }),
                new DateSetAnd(
                    new DateGreg("2003/200405"),
                    new DateGreg("2004"),
                    new DateGreg("2005")));

            list[5] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2002, 1, 1), new DateTime(2007, 3, 31)) }),
                new DateSetAnd(
                    new DateGreg("2003//200405"),
                    new DateGreg("2004"),
                    new DateGreg("2004//P26W")));

            list[6] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2007, 1, 1), new DateTime(2007, 3, 31)) }),
                new DateSetAnd(
                    new DateSetStarting(new DateGreg("20000103/SINCE"), new Week("P2W", "1")),
                    new WDay("fr/sa"),
                    new DHour("22//06")));

            // Same rhythm and filters as case 6, but the start date has no /SINCE suffix.
            list[7] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2007, 1, 1), new DateTime(2007, 3, 31)) }),
                new DateSetAnd(
                    new DateSetStarting(new DateGreg("20000103"), new Week("P2W", "1")),
                    new WDay("fr/sa"),
                    new DHour("22//06")));

            list[8] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2007, 1, 1), new DateTime(2007, 3, 31)) }),
                new DateSetAnd(
                    new DateSetStarting(new DateGreg("20000110"), new Week("P2W", "1")),
                    new WDay("fr/sa"),
                    new DHour("22//06")));

            list[9] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2007, 1, 1), new DateTime(2007, 3, 31)) }),
                new DateSetAnd(
                    new DateSetStarting(new DateGreg("20000117"), new Week("P2W", "1")),
                    new WDay("fr/sa"),
                    new DHour("22//06")));
         

            // Passes the batch without a name, so its header prints "No name".
            EnumerateTest(list);

        }

        /// <summary>
        /// Case 0 intersects six weekday-bounded DateSetDuring ranges with a DateSetNot that
        /// removes two dates in May 2008. Cases 1 and 2 print pieces of that expression on their
        /// own over the same period: three of the ranges without minutes, then the excluded dates.
        /// This lets each part be checked separately.
        /// </summary>
        private static void TestDuringEnumerate2()
        {
            TestEnumerate[] list = new TestEnumerate[3];

            list[0] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2008, 5, 1), new DateTime(2008, 6, 1)) }),
                new DateSetAnd(
                    new DateSetOr(
                        new DateSetDuring(new DateSetAnd(new WDay("mo"), new DHour("22"), new HMin("45")), new DateSetAnd(new WDay("tu"), new DHour("06"), new HMin("15"))),
                        new DateSetDuring(new DateSetAnd(new WDay("tu"), new DHour("21")), new DateSetAnd(new WDay("we"), new DHour("03"))),
                        new DateSetDuring(new DateSetAnd(new WDay("we"), new DHour("15")), new DateSetAnd(new WDay("we"), new DHour("22"))),
                        new DateSetDuring(new DateSetAnd(new WDay("th"), new DHour("06")), new DateSetAnd(new WDay("th"), new DHour("14"))),
                        new DateSetDuring(new DateSetAnd(new WDay("fr"), new DHour("23")), new DateSetAnd(new WDay("sa"), new DHour("07"))),
                        new DateSetDuring(new DateSetAnd(new WDay("su"), new DHour("08")), new DateSetAnd(new WDay("su"), new DHour("17")))),
                    new DateSetNot(
                        new DateSetOr(
                            new DateGreg("20080501"),
                            new DateGreg("20080511")))));

            list[1] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2008, 5, 1), new DateTime(2008, 6, 1)) }),
                        new DateSetOr(
                            new DateSetDuring(new DateSetAnd(new WDay("mo"), new DHour("22")), new DateSetAnd(new WDay("tu"), new DHour("06"))),
                            new DateSetDuring(new DateSetAnd(new WDay("tu"), new DHour("21")), new DateSetAnd(new WDay("we"), new DHour("03"))),
                            new DateSetDuring(new DateSetAnd(new WDay("we"), new DHour("15")), new DateSetAnd(new WDay("we"), new DHour("22")))));


            list[2] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2008, 5, 1), new DateTime(2008, 6, 1)) }),
                        new DateSetOr(
                            new DateGreg("20080501"),
                            new DateGreg("20080511")));

            EnumerateTest(list);

        }
        /// <summary>
        /// The two cases swap the DateSetDuring bounds. Case 0 runs from the aug/3mo point to the
        /// may/2mo point, within December 2007. Case 1 runs from may/2mo to aug/3mo, across 2005 to
        /// 2007, with its hour range ending at 16 instead of 17.
        /// </summary>
        private static void TestDuringEnumerate()
        {
            TestEnumerate[] list = new TestEnumerate[2];

            list[0] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2007, 12, 1), new DateTime(2007, 12, 31)) }),
                new DateSetAnd(
                    new DateSetDuring(
                        new DateSetAnd(
                            new YMonth("aug"),
                            new MDay("3mo")),
                        new DateSetAnd(
                            new YMonth("may"),
                            new MDay("2mo"))),
                    new WDay("fr"),
                    new DHour("8//17")));

            list[1] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] { new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2007, 12, 31)) }),
                new DateSetAnd(
                    new DateSetDuring(
                        new DateSetAnd(
                            new YMonth("may"),
                            new MDay("2mo")),
                        new DateSetAnd(
                            new YMonth("aug"),
                            new MDay("3mo"))),
                    new WDay("fr"),
                    new DHour("8//16")));

            EnumerateTest(list);

        }


        /// <summary>
        /// Both cases pass a TimeCollection with several entries. In case 0 the December 2007 entry
        /// lies inside the 2006 to 2008 entry. Case 1 has nine yearly windows from 21 to 28
        /// December and keeps weekdays, minus the 24th to 26th of each year.
        /// </summary>
        private static void TestSecondEnumerate()
        {
            TestEnumerate[] list = new TestEnumerate[2];

            list[0] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] {
                    new TimeEntry(new DateTime(2006, 1, 1), new DateTime(2008, 12, 31)),
                    new TimeEntry(new DateTime(2007, 12, 1), new DateTime(2007, 12, 31))}),
                new DateSetAnd(
                           new YMonth("may"),
                           new MDay("15/22"),
                           new DateSetOr(new WDay("we"), new WDay("fr")),
                           new DHour("8//16")));

            list[1] = new TestEnumerate(
                new TimeCollection(new TimeEntry[] {
                    new TimeEntry(new DateTime(2000,12,21), new DateTime(2000,12,28)),
                    new TimeEntry(new DateTime(2001,12,21), new DateTime(2001,12,28)),
                    new TimeEntry(new DateTime(2002,12,21), new DateTime(2002,12,28)),
                    new TimeEntry(new DateTime(2003,12,21), new DateTime(2003,12,28)),
                    new TimeEntry(new DateTime(2004,12,21), new DateTime(2004,12,28)),
                    new TimeEntry(new DateTime(2005,12,21), new DateTime(2005,12,28)),
                    new TimeEntry(new DateTime(2006,12,21), new DateTime(2006,12,28)),
                    new TimeEntry(new DateTime(2007,12,21), new DateTime(2007,12,28)),
                    new TimeEntry(new DateTime(2008,12,21), new DateTime(2008,12,28)) }),
                new DateSetAnd(
                           new WDay("mo,tu,we,th,fr"),
                           new DateSetNot(
                               new DateSetOr(
                                   new DateGreg("20001224//20001226"),
                                   new DateGreg("20011224//20011226"),
                                   new DateGreg("20021224//20021226"),
                                   new DateGreg("20031224//20031226"),
                                   new DateGreg("20041224//20041226"),
                                   new DateGreg("20051224//20051226"),
                                   new DateGreg("20061224//20061226"),
                                   new DateGreg("20071224//20071226"),
                                   new DateGreg("20081224//20081226")))));

 

            EnumerateTest(list);
        }

        
        /// <summary>
        /// Overload for batches that have no name; it delegates with the fixed label "No name".
        /// </summary>
        private static void EnumerateTest(TestEnumerate[] list)
        {
            EnumerateTest("No name", list);
        }

        /// <summary>
        /// Prints a header for the batch, then for each case the expression, the period and the
        /// sorted intervals that Enumerate returns. Each case runs in its own try block, so an
        /// InvalidOperationException affects only that case.
        /// </summary>
        private static void EnumerateTest(string testName, TestEnumerate[] list)
        {
            // nr numbers the cases within this batch, starting at 0. testNumber counts batches
            // across calls and is incremented before the header is printed, so the first batch
            // prints 1.
            int nr = 0;
            testNumber++;

            Console.WriteLine("<<<< {0} - {1} >>>>", testName, testNumber);

            DateSet ds;
            TimeCollection calcTime;
            TimeCollection res;
            int i;

            foreach (TestEnumerate test in list)
            {
                try
                {
                    ds = test.DateSet;
                    calcTime = test.TimeCollection;
                    Console.WriteLine("<<<-------------------- Start -------------------->>>");
                    // The format arguments are out of order on purpose to fill the text: name,
                    // batch number, case index, then the indented expression. Because nr++ is a
                    // post-increment, the first case prints index 0.
                    Console.WriteLine("Test {2} {3} - DateSet {1}:\r\n{0}", ds.ToString("  "), nr++, testName, testNumber);

                    Console.WriteLine("CalcPeriod: {0}", calcTime.ToString());
                    Console.WriteLine("             - - - Result - - -");

                    // Sorting in place before the loop makes the printed index i follow the sorted
                    // order rather than the order Enumerate produced.
                    res = ds.Enumerate(calcTime);
                    res.Sort();

                    // i restarts for each case. After the loop it holds the number of intervals
                    // printed, so zero means Enumerate returned an empty collection.
                    i = 0;
                    foreach (TimeEntry time in res.List)
                    {
                        Console.WriteLine("{0} {1}--{2}", i, time.D0.ToString(), time.D1.ToString());
                        i++;
                    }

                    if (i == 0)
                    {
                        Console.WriteLine("  - - -  No entries  - - -");
                    }

                }
                catch (InvalidOperationException exe)
                {
                    // Only InvalidOperationException is caught here. Any other exception leaves
                    // EnumerateTest and skips the rest of the batch.
                    Console.WriteLine("Exception:");
                    Console.WriteLine("{0}", exe.Message);
                }
            }
        }


        /// <summary>
        /// Nests three exclusive DateGreg ranges under DateSetAnd: the widest ISO range, the year
        /// 2008, and 1 December 2008 from 08:00 to 17:00. The calculation period spans
        /// DateTime.MinValue to DateTime.MaxValue, so every bound in the output comes from the
        /// ranges themselves.
        /// </summary>
        private static void Debug20090813()
        {
            DateSet ds = new DateSetAnd(
                new DateSetAnd(
                    DateElement.CreateDateGregExclusive(new ISODateString("00010101"), new ISODateString("99991231T235959")),
                    DateElement.CreateDateGregExclusive(new ISODateString("20080101"), new ISODateString("20090101"))),
                    DateElement.CreateDateGregExclusive(new ISODateString("20081201T080000"), new ISODateString("20081201T170000")));

            // A one-element batch, so only this expression is enumerated and printed.
            TestEnumerate[] list = new TestEnumerate[] {
                    new TestEnumerate( 
                        new TimeCollection(DateTime.MinValue, DateTime.MaxValue),
                        ds)
                };

            EnumerateTest(list);

        }

    }
}
