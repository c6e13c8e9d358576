/*
 * Builds a fixed list of date-set enumeration cases and hands them to EnumerateTest in one call.
 * Each case pairs a TimeCollection holding a single TimeEntry, with a start and an end DateTime,
 * with one date-set expression. That expression is a tree of DateSetAnd, DateSetOr, DateSetNot,
 * DateSetStarting, DateSetDuring and DateSetDuringExclusive nodes, whose leaves are selectors
 * built from short text arguments. Nothing is enumerated or checked here: TestTypFall only
 * assembles the data and passes the whole array on.
 */
using System;
using PRITANEX.Shared.DateSet;

namespace DateSetTest
{
    partial class Program
    {
        /// <summary>
        /// Takes no input and returns nothing; its only effect is the single EnumerateTest call at
        /// its end. Every TestEnumerate is created fresh on each call, so no expression object is
        /// shared between cases or between runs. To add a case, append another TestEnumerate to the
        /// array. Each TimeEntry here starts before it ends, for example 2008-01-01 to 2009-01-01,
        /// or 2007-04-01 to 2007-12-01, which is eight months.
        /// </summary>
        static void TestTypFall()
        {
            // Holds 39 cases, built mostly as small variations of one another so their outputs can
            // be compared side by side. The first three differ only in the weekday branch: a
            // single WDay("we"), then an Or with "tu", then an Or with "th". Several groups keep
            // the first DateSetStarting argument and change only the second Week argument, for
            // example "1,3,10", "4//9" and "2". Others put Min("30") first instead of last among
            // the same DateSetAnd operands, or keep one expression and move the window start from
            // 2005-01-01 to 2007-10-01. Some cases appear more than once unchanged, such as
            // DateSetDuring(YMonth("dec"), YMonth("feb"))), so the array does not hold unique
            // entries.
            TestEnumerate[] all = new TestEnumerate[]{
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 3, 1), new DateTime(2008, 8, 31))),
                    new DateSetStarting(
                        new YMonth("may"), new DateSetAnd(
                            new WDay("we"),
                            new Week("10")))
                    ),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 3, 1), new DateTime(2008, 8, 31))),
                    new DateSetStarting(
                        new YMonth("may"), new DateSetAnd(
                            new DateSetOr(
                                new WDay("we"),
                                new WDay("tu")),
                            new Week("10")))
                    ),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 3, 1), new DateTime(2008, 8, 31))),
                    new DateSetStarting(
                        new YMonth("may"), new DateSetAnd(
                            new DateSetOr(
                                new WDay("we"),
                                new WDay("th")),
                            new Week("10")))
                    ),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2007, 1, 1), new DateTime(2007, 4, 1))),
                    new DateSetAnd(
                        new DateSetStarting(
                            new DateGreg("2000W01/SINCE"),
                            new Week("P3W", "3")),
                        new DateSetOr(
                            new DateSetDuringExclusive(
                                new DateSetAnd(
                                    new WDay("fr"),
                                    new DHour("22"),
                                    new HMin("30")),
                                new DateSetAnd(
                                    new WDay("sa"),
                                    new DHour("06"),
                                    new HMin("15"))
                                ),
                            new DateSetDuringExclusive(
                                new DateSetAnd(
                                    new WDay("mo"),
                                    new DHour("10"),
                                    new HMin("30")),
                                new DateSetAnd(
                                    new WDay("mo"),
                                    new DHour("17"),
                                    new HMin("45"))))
                        )),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetDuringExclusive(
                        new DateSetAnd(
                            new WDay("mo"),
                            new DHour("8"),
                            new HMin("0"),
                            new MSec("0")),
                        new DateSetAnd(
                            new WDay("mo"),
                            new DHour("17"),
                            new HMin("0"),
                            new MSec("0"))
                        )),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetDuring(
                        new DateSetAnd(
                            new YMonth("may"),
                            new MDay("2mo")),
                        new Week("10")
                        )),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new DateSetDuring(
                            new DateSetAnd(
                                new YMonth("may"),
                                new MDay("2mo")),
                            new Week("10")),
                        new Week("P10W", "1,3,10")
                        )),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new DateSetAnd(
                            new YMonth("may/dec"),
                            new Week("10")),
                        new Week("P10W", "1,3,10")
                        )),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new DateSetAnd(
                            new YMonth("may/dec"),
                            new Week("10")),
                        new Week("P10W", "4//9")
                        )),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new DateSetAnd(
                            new YMonth("may/dec"),
                            new Week("10")),
                        new Week("P10W", "2")
                        )),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new DateGreg("2007W01/SINCE"),
                        new Week("P3W", "1"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetAnd(
                        new DateGreg("2007"),
                        new YMonth("oct"),
                        new MDay("10//13"),
                        new DHour("8"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetDuring(
                        new YMonth("dec"),
                        new YMonth("feb"))),
                new TestEnumerate(
                    new TimeCollection(
                    new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetDuring(
                        new DateSetAnd(
                            new YMonth("dec"),
                            new MDay("1mo")),
                        new DateSetAnd(
                            new YMonth("jan"),
                            new MDay("-1mo")))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2007, 4, 1), new DateTime(2007, 12, 1))),
                    new DateSetOr(
                        new DateGreg("200705"),
                        new YMonth("jun"),
                        new MDay("1//10"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2007, 1, 1), new DateTime(2008, 1, 1))),
                    new DateSetNot(
                        new DateGreg("UNTIL/SINCE"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2007, 4, 1), new DateTime(2007, 12, 1))),
                    new DateSetOr(new DateGreg("2007"),
                        new YMonth("oct"),
                        new MDay("10//13"),
                        new DHour("8"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new DateGreg("2007W01/SINCE"),
                        new Week("P3W", "2"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new DateGreg("2007W01/SINCE"),
                        new Week("P3W", "3"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2007, 4, 1), new DateTime(2007, 12, 1))),
                    new DateSetOr(new DateGreg("200705"),
                        new YMonth("jun"),
                        new MDay("1//10"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2007, 4, 1), new DateTime(2007, 12, 1))),
                    new DateSetOr(new DateGreg("200705"),
                        new YMonth("oct"),
                        new MDay("10//13"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2007, 4, 1), new DateTime(2007, 12, 1))),
                    new DateSetOr(new DateGreg("200705"),
                        new YMonth("oct"),
                        new MDay("10//13"),
                        new Sec("15"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetAnd(
                        new DateGreg("2007"),
                        new YMonth("oct"),
                        new MDay("10//13"),
                        new DHour("8"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetAnd(
                        new DateGreg("2007"),
                        new YMonth("oct"),
                        new MDay("10//13"),
                        new DHour("8"),
                        new Min("30"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetAnd(
                        new DateGreg("2007/SINCE"),
                        new Min("8"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetAnd(
                        new Min("30"),
                        new DateGreg("2007"),
                        new YMonth("oct"),
                        new MDay("10//13"),
                        new DHour("8"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetAnd(
                        new Min("30"),
                        new DateGreg("2007"),
                        new YMonth("oct"),
                        new MDay("1//3"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2007, 10, 1), new DateTime(2009, 1, 1))),
                    new DateSetAnd(
                        new Min("30"),
                        new DateGreg("2007"),
                        new YMonth("oct"),
                        new MDay("1//3"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetAnd(
                        new DateSetOr(
                            new DateGreg("2005"),
                            new DateGreg("2007")),
                        new YMonth("oct"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new DateSetAnd(
                            new DateSetOr(
                                new DateGreg("2005"),
                                new DateGreg("2007")),
                            new YMonth("oct")),
                        new Day("P10D", "9"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new YMonth("oct"),
                        new Week("P3W", "2"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new YMonth("oct"),
                        new Day("P10D", "3,9"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2000, 1, 1), new DateTime(2009, 1, 1))),
                    new YWeek("-1")),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetDuring(
                        new YMonth("aug"),
                        new YMonth("nov"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetDuring(
                        new YMonth("aug"),
                        new YWeek("-1"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetDuring(
                    new YMonth("dec"),
                    new YMonth("feb"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new DateGreg("2007W01/SINCE"),
                        new Week("P3W", "1"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new DateGreg("2007W01/SINCE"),
                        new Week("P3W", "2"))),
                new TestEnumerate(
                    new TimeCollection(
                        new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),
                    new DateSetStarting(
                        new DateGreg("2007W01/SINCE"),
                        new Week("P3W", "3"))) 
            };
            // Passes the whole array in one call, so every case built above reaches EnumerateTest
            // together, in the order written. Adding, removing or reordering entries changes only
            // what this call receives; nothing else in TestTypFall depends on the array's length
            // or contents.
            EnumerateTest(all);
        }
    }
}
