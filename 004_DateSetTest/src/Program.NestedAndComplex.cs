/*
 * Builds calendar rule expressions from the DateSet types and passes each, paired with a time
 * window, to EnumerateTest. Leaf rules for weekday, hour, minute, month and day are combined with
 * DateSetOr, DateSetAnd, DateSetStarting and DateSetDuringExclusive. Some composites are given
 * string names through DateSetDeclare, and the same strings are then used in DateSetNamed
 * references. Each TestEnumerate pairs one expression with a TimeCollection holding a single
 * TimeEntry between two DateTime values. The three methods share no state: each builds its own
 * array and makes one EnumerateTest call.
 */
namespace DateSetTest
{
    using PRITANEX.Shared.DateSet;
    using System;

    partial class Program
    {
        /// <summary>
        /// Builds a chain of declared sets in which later sets refer to earlier ones only by name,
        /// then enumerates them and their intersections over windows ranging from one day to eighty
        /// years.
        /// </summary>
        private static void TestNestle()
        {
            // Union of six single-weekday rules, Monday through Saturday, with no Sunday entry.
            DateSetOr workDay = new DateSetOr(new WDay("mo"),
                                        new WDay("tu"),
                                        new WDay("we"),
                                        new WDay("th"),
                                        new WDay("fr"),
                                        new WDay("sa"));
            // The string "workDay" given here is the one the DateSetNamed("workDay") operands in
            // shiftWork and shiftWorkB use.
            DateSetDeclare dsdWorkDay = new DateSetDeclare("workDay", workDay);


            DateSet shiftStart = new DateGreg("2005W01/SINCE");
            DateSetDeclare dsdShiftStart = new DateSetDeclare("shiftStart", shiftStart);


            // The anchor is a named reference to "shiftStart", not the shiftStart object itself,
            // so this set is tied to that declaration only by the string.
            DateSet shiftSchemaA = new DateSetStarting(new DateSetNamed("shiftStart"), new Week("P3W", "1"));
            DateSetDeclare dsdShiftSchemaA = new DateSetDeclare("shiftSchemaA", shiftSchemaA);


            // Intersection of the schema with the weekday union, with both operands given as named
            // references.
            DateSet shiftWork = new DateSetAnd(new DateSetNamed("shiftSchemaA"), new DateSetNamed("workDay"));
            DateSetDeclare dsdShiftWork = new DateSetDeclare("shiftWork", shiftWork);

            // Same shape as shiftSchemaA, with the same named anchor but different period and
            // selection strings for Week.
            DateSet shiftSchemaB = new DateSetStarting(new DateSetNamed("shiftStart"), new Week("P5W", "2,4"));
            DateSetDeclare dsdShiftSchemaB = new DateSetDeclare("shiftSchemaB", shiftSchemaB);


            DateSet shiftWorkB = new DateSetAnd(new DateSetNamed("shiftSchemaB"), new DateSetNamed("workDay"));
            DateSetDeclare dsdShiftWorkB = new DateSetDeclare("shiftWorkB", shiftWorkB);


            // Each branch starts at an anchor made of a weekday and an hour, and on Tuesday and
            // Wednesday also a minute, then runs for a given length. The lengths stay close to one
            // another: 480 minutes equals the 8 hours used on the other days, while 500 minutes is
            // 20 minutes longer.
            DateSet workHoursMoFr = new DateSetOr(
                                            new DateSetStarting(new DateSetAnd(new WDay("mo"), new DHour("8")), new Hour("8")),
                                            new DateSetStarting(new DateSetAnd(new WDay("tu"), new DHour("12"), new HMin("15")), new Min("480")),
                                            new DateSetStarting(new DateSetAnd(new WDay("we"), new DHour("16"), new HMin("45")), new Min("500")),
                                            new DateSetStarting(new DateSetAnd(new WDay("th"), new DHour("20")), new Hour("8")),
                                            new DateSetStarting(new DateSetAnd(new WDay("fr"), new DHour("23")), new Hour("8"))
                                            );
            DateSetDeclare dsdWorkHoursMoFr = new DateSetDeclare("workHoursMoFr", workHoursMoFr);

            // Covers the same five weekdays as workHoursMoFr, but each range is bounded by an end
            // anchor instead of a length. The Thursday and Friday ranges end on the following
            // weekday.
            DateSet workHoursMoFr_During = new DateSetOr(
              new DateSetDuringExclusive(new DateSetAnd(new WDay("mo"), new DHour("8"), new HMin("23")), new DateSetAnd(new WDay("mo"), new DHour("16"), new HMin("12"))),
              new DateSetDuringExclusive(new DateSetAnd(new WDay("tu"), new DHour("12"), new HMin("24")), new DateSetAnd(new WDay("tu"), new DHour("20"), new HMin("39"))),
              new DateSetDuringExclusive(new DateSetAnd(new WDay("we"), new DHour("16"), new HMin("25")), new DateSetAnd(new WDay("we"), new DHour("23"), new HMin("12"))),
              new DateSetDuringExclusive(new DateSetAnd(new WDay("th"), new DHour("20"), new HMin("26")), new DateSetAnd(new WDay("fr"), new DHour("4"), new HMin("12"))),
              new DateSetDuringExclusive(new DateSetAnd(new WDay("fr"), new DHour("23"), new HMin("27")), new DateSetAnd(new WDay("sa"), new DHour("7"), new HMin("12")))
            );

            // Declared under its own name so the test array can intersect shiftWork with either
            // the length-based or the range-based form.
            DateSetDeclare dsdWorkHoursMoFr_During = new DateSetDeclare("workHoursMoFr_During", workHoursMoFr_During);



            // Unlike the other named sets used below, WhitMondays has no DateSetDeclare in this
            // method.
            DateSet WhitMondays = new DateSetNamed("WhitMondays");


            // Intersection of two Starting sets. One is anchored on a month-day rule intersected
            // with June and has a length of one day. The other is anchored on a year-day rule
            // intersected with the 2005 date and has a length of fifty years.
            DateSet shiftSYN = new DateSetAnd(new DateSetStarting(new DateSetAnd(new MDay("6"), new YMonth("jun")), new Day("1")),
                                                new DateSetStarting(new DateSetAnd(new YDay("1"), new DateGreg("2005")), new Year("50")));


            // The same expressions are run over windows of different widths so their results can
            // be compared. For example, shiftSYN runs over 80, 1 and 15 years. shiftWork with
            // workHoursMoFr runs over four years, one month, two days and one day. February 2008
            // is run with both the length-based and the range-based working hours.
            TestEnumerate[] test = new TestEnumerate[]{
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2005, 4, 1))),  new DateSetAnd( new DateSetNamed("shiftWorkB"), new DateSetNamed("workHoursMoFr"))),
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2000, 1, 1), new DateTime(2010, 1, 1))),  WhitMondays),
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2000, 1, 1), new DateTime(2080, 1, 1))),  shiftSYN),
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),  shiftSYN),
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2000, 1, 1), new DateTime(2015, 1, 1))),  shiftSYN),
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))),  new DateSetAnd( new DateSetNamed("shiftWork"), new DateSetNamed("workHoursMoFr"))),

                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2008, 4, 1), new DateTime(2008, 5, 1))),  new DateSetAnd( new DateSetNamed("shiftWork"), new DateSetNamed("workHoursMoFr"))),
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2008, 2, 13), new DateTime(2008, 2, 15))),  new DateSetAnd( new DateSetNamed("shiftWork"), new DateSetNamed("workHoursMoFr"))),
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2008, 2, 7), new DateTime(2008, 2, 8))),  new DateSetAnd( new DateSetNamed("shiftWork"), new DateSetNamed("workHoursMoFr"))),

                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))),  new DateSetAnd( new DateSetNamed("shiftWork"), new DateSetNamed("workHoursMoFr_During"))),
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2008, 2, 1), new DateTime(2008, 3, 1))),  new DateSetAnd( new DateSetNamed("shiftWork"), new DateSetNamed("workHoursMoFr"))),
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2008, 2, 1), new DateTime(2008, 3, 1))),  new DateSetAnd( new DateSetNamed("shiftWork"), new DateSetNamed("workHoursMoFr_During"))),
                                                      };

            EnumerateTest(test);
        }

        /// <summary>
        /// Intersects two May-anchored Starting sets that differ only in their day rule, and
        /// enumerates the result over two years.
        /// </summary>
        private static void TestComplex2()
        {
            DateSet a1, a2;
            // a1 and a2 share the same May anchor; a1 takes a plain day count, while a2 takes a
            // period string with a selection list.
            a1 = new DateSetStarting(new YMonth("may"), new Day("20"));
            a2 = new DateSetStarting(new YMonth("may"), new Day("P5D", "1,3"));

            DateSet ds2, ds1;
            // ds1 is the expression that goes into the test array below.
            ds1 = new DateSetAnd(a1, a2);
            ds2 = new DateSetStarting(new DateSetAnd(new MDay("1mo"), new YMonth("may")), new Day("20"));
            DateSet ds3 = new DateSetAnd(ds2, new DateSetStarting(new DateSetAnd(new MDay("1mo"), new YMonth("may")), new Day("P5D", "1,3")));

            TestEnumerate[] test = new TestEnumerate[]{
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2007, 1, 1))),
                                                                            ds1)
                                                      };
            EnumerateTest(test);

        }

        /// <summary>
        /// Builds nested Starting and And combinations of May, month-day and day rules, varying
        /// operand order and nesting depth. It then enumerates the three-level nested set over
        /// growing windows.
        /// </summary>
        private static void TestComplex()
        {
            // The inner intersection of a periodic day rule with a plain day rule.
            DateSet andD20d13 = new DateSetAnd(
              new Day("P5D", "1,3"),
              new Day("20"));

            // The same two operands as andD20d13 in reversed order.
            DateSet andD13d20 = new DateSetAnd(
              new Day("20"),
              new Day("P5D", "1,3"));

            // These four sets cover both operand orders of the anchor intersection combined with
            // both operand orders of the inner day intersection.
            DateSet startingMyD203 = new DateSetStarting(
              new DateSetAnd(new YMonth("may"), new MDay("3mo")),
              andD20d13);

            DateSet startingMyD203a = new DateSetStarting(
              new DateSetAnd(new YMonth("may"), new MDay("3mo")),
              andD13d20);

            DateSet startingMD3My20 = new DateSetStarting(
              new DateSetAnd(new MDay("3mo"), new YMonth("may")),
              andD20d13);

            DateSet startingMD3My20a = new DateSetStarting(
              new DateSetAnd(new MDay("3mo"), new YMonth("may")),
              andD13d20);

            DateSet startingMy20 = new DateSetStarting(
              new YMonth("may"),
              new Day("20"));


            // Intersects two May-anchored Starting sets, where the second set's length is itself
            // an intersection of the periodic rule with a 40-day rule.
            DateSet andMyD2013 = new DateSetAnd(
              new DateSetStarting(
                new YMonth("may"),
                new Day("20")),
              new DateSetStarting(
                new YMonth("may"),
                new DateSetAnd(
                  new Day("P5D", "1,3"),
                  new Day("40"))));

            DateSet startingMDMy20 = new DateSetStarting(
              new DateSetAnd(new MDay("1mo"),
                             new YMonth("may")),
              new Day("20"));

            // Same structure as andMyD2013, but each anchor is a month-day rule intersected with
            // May instead of May alone.
            DateSet andMyD20 = new DateSetAnd(
              new DateSetStarting(new DateSetAnd(new MDay("1mo"),
                                                 new YMonth("may")),
                                  new Day("20")),
              new DateSetStarting(new DateSetAnd(new MDay("1mo"),
                                                 new YMonth("may")),
                                  new DateSetAnd(
                                    new Day("P5D", "1,3"),
                                    new Day("40"))));

            // Three nested Starting levels: the May-anchored 20-day set anchors the periodic day
            // rule, and that result in turn anchors the outermost 40-day rule.
            DateSet stD13M40Day20May = new DateSetStarting(
              new DateSetStarting(
                new DateSetStarting(
                  new YMonth("may"),
                  new Day("20")),
                new Day("P5D", "1,3")),
              new Day("40"));

            // The top-level type here is DateSetStarting, with the May anchor and an intersected
            // day rule as its length.
            DateSet andD13M40My20 = new DateSetStarting(
              new YMonth("may"),
              new DateSetAnd(
                new Day("P5D", "1,3"),
                new Day("40")));

            // One expression run over windows of seven months, nineteen months and four years, all
            // starting on 1 January 2005, so later windows contain the earlier ones.
            TestEnumerate[] test = new TestEnumerate[]{
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2005, 8, 1))), stD13M40Day20May),
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2006, 8, 1))), stD13M40Day20May),
                                                          new TestEnumerate(new TimeCollection(new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))), stD13M40Day20May)

                                                      };
            EnumerateTest(test);
        }
    }
}
