/*
 * Builds fixed lists of date-set expressions and feeds them to the date-set library through
 * EnumerateTest. Each TestEnumerate pairs a TimeCollection holding one TimeEntry window with a
 * DateSet expression tree. The trees combine primitive sets (YMonth, Week, MDay, WDay, DateGreg)
 * through DateSetAnd, DateSetOr, DateSetNot, DateSetDuring and DateSetStarting. TestNamedDateSet
 * also binds expressions to names with DateSetDeclare and refers back to them with DateSetNamed.
 * None of the four methods returns a value or checks a result itself; each builds its array and
 * passes it to EnumerateTest.
 */
using System;
using PRITANEX.Shared.DateSet;

namespace DateSetTest
{
    partial class Program
    {
        /// <summary>
        /// Every case here shares the window from 1 Jan 2005 to 1 Jan 2009, so the outputs differ
        /// only by expression. The first five wrap DateSetDuring around a start month and one of
        /// several second operands: a month (aug to nov, and dec to feb, whose first month falls
        /// later in the calendar than its second), a Week, a DateGreg year, or a nested
        /// DateSetStarting. The last three apply DateSetStarting from October with Week("3"),
        /// Week("6") and the two-argument Week form.
        /// </summary>
        private static void TestPeter()
        {
            TestEnumerate[] tests = 
            {
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))}), 
                    new DateSetDuring(new YMonth("aug"),new YMonth("nov"))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1)) }), 
                    new DateSetDuring(new YMonth("dec"), new YMonth("feb"))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))  }), 
                        new DateSetDuring(new YMonth("oct"), new Week("5"))),
                        new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1)) }), 
                            new DateSetDuring(new YMonth("oct"), new DateGreg("2007"))),
                            new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1)) })  , 
                                new DateSetDuring(new YMonth("oct"), new DateSetStarting(new YMonth("oct"), new Week("5")))),
                                new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1)) }), 
                                    new DateSetStarting(new YMonth("oct"), new Week("3"))),
                                    new TestEnumerate(new TimeCollection(new TimeEntry[]{new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))}), 
                                        new DateSetStarting(new YMonth("oct"), new Week("6"))),
                                        new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2005, 1, 1), new DateTime(2009, 1, 1))}), 
                                            new DateSetStarting(new YMonth("oct"), new Week("P3W", "2")))
            };
        
            // All eight cases go through the same EnumerateTest call, so adding a case only needs
            // a new array entry.
            EnumerateTest(tests);

        }

        /// <summary>
        /// Declares four named sets over a 2004 to 2007 window and then intersects each name with
        /// WDay("we"). The list opens with a WDay("6") or WDay("we") case over the first half of
        /// January 2008.
        /// </summary>
        private static void TestNamedDateSet()
        {
            // The start operand intersects December with MDay("1mo"), and the end operand
            // intersects January with MDay("-1mo"). The negative spec is passed to MDay unchanged.
            DateSet decjan = new DateSetDuring(new DateSetAnd(new YMonth("dec"), new MDay("1mo")), new DateSetAnd(new YMonth("jan"), new MDay("-1mo")));

            // Same shape as decjan, but the months are given by number ("11" and "2") instead of
            // by abbreviation. Comparing this output with decjan's therefore covers both YMonth
            // spellings.
            DateSet novfeb = new DateSetDuring(new DateSetAnd(new YMonth("11"), new MDay("1mo")), new DateSetAnd(new YMonth("2"), new MDay("-1mo")));

            // The two YMonth specs differ only in a single versus a double slash. The variable
            // names label them exclusive and inclusive, and both are enumerated over the same
            // window so their results can be compared side by side.
            DateSet year_start_excl = new YMonth("5/6");
            DateSet year_start_incl = new YMonth("5//6");

            // The DateSetDeclare entries come before the DateSetNamed entries that use the same
            // strings ("DecJan", "NovFeb", "MajJuneExcl", "MajJuneIncl"). When editing, keep those
            // strings identical between declaration and use, and keep the declarations ahead of
            // their uses.
            TestEnumerate[] tests = 
            {
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2008, 1, 15))}), 
                    new DateSetOr(new WDay("6"),new WDay("we"))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2007, 1, 1)) }), 
                    new DateSetDeclare("MajJuneExcl", year_start_excl)),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2007, 1, 1)) }), 
                    new DateSetDeclare("MajJuneIncl", year_start_incl)),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2007, 1, 1)) }), 
                    new DateSetDeclare("DecJan", decjan)),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2007, 1, 1)) }), 
                    new DateSetDeclare("NovFeb", novfeb)),

                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2007, 1, 1)) }), 
                    new DateSetAnd(new DateSetNamed("DecJan"), new WDay("we"))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2007, 1, 1)) }), 
                    new DateSetAnd(new DateSetNamed("NovFeb"), new WDay("we"))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2007, 1, 1)) }), 
                    new DateSetAnd(new DateSetNamed("MajJuneExcl"), new WDay("we"))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2007, 1, 1)) }), 
                    new DateSetAnd(new DateSetNamed("MajJuneIncl"), new WDay("we")))
            };

            EnumerateTest(tests);

        }

        /// <summary>
        /// The first case repeats the opening case of TestNamedDateSet. Two pairs of DateSetAnd
        /// cases use the same operands in swapped order: DateGreg("2005") with Week("10"), and
        /// DateGreg("2005") with Week("P5W","1,3"). A result that depends on operand order would
        /// therefore show up as a mismatch between neighbouring outputs.
        /// </summary>
        private static void TestToImplement()
        {
            // Windows vary by case. The DateSetNot case runs from 2000 to 2007 inside
            // DateGreg("2000/2008") so that the excluded year 2003 falls within the window, and
            // the two 2008 cases starting in March use a window ending 31 Aug 2008.
            TestEnumerate[] tests = 
            {
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2008, 1, 15))}), 
                    new DateSetOr(new WDay("6"),new WDay("we"))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2008, 8, 31)) })  , 
                    new DateSetAnd(new DateGreg("2005"), new Week("10"))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2008, 8, 31)) })  , 
                    new DateSetAnd(new Week("10"), new DateGreg("2005"))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2008, 8, 31)) })  , 
                    new DateSetAnd(new Week("P5W","1,3"), new DateGreg("2005"))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2004, 1, 1), new DateTime(2008, 8, 31)) })  , 
                    new DateSetAnd(new DateGreg("2005"), new Week("P5W","1,3"))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2008, 3, 1), new DateTime(2008, 8, 31)) }),
                    new DateSetStarting(new YMonth("may"), new DateSetAnd(new WDay("we"), new Week("10")))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{ new TimeEntry(new DateTime(2008, 3, 1), new DateTime(2008, 8, 31)) }),
                    new DateSetDuring(new DateGreg("20080101/SINCE"), new DateSetAnd(new WDay("we"),new YMonth("jul")))),
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{new TimeEntry(new DateTime(2000, 1, 1), new DateTime(2007, 1, 1))}),
                    new DateSetAnd(new DateGreg("2000/2008"), new DateSetNot(new DateGreg("2003")))),

                    //{2003,2005}*{may,W02}
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{new TimeEntry(new DateTime(2003, 1, 1), new DateTime(2009, 1, 1))}),
                    new DateSetAnd(new DateSetOr(new DateGreg("2003"),new DateGreg("2005")), new DateSetOr(new YMonth("may"),new Week("2")) )),
                    //{2003,2005}*{may@W02}
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{new TimeEntry(new DateTime(2003, 1, 1), new DateTime(2009, 1, 1))}),
                    new DateSetAnd(new DateSetOr(new DateGreg("2003"),new DateGreg("2005")), new DateSetStarting(new YMonth("may"),new Week("2")))),
                    //2008*W03
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))}),
                    new DateSetAnd(new DateGreg("2008"),new Week("3"))),
                    //2008@W03
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))}),
                    new DateSetStarting(new DateGreg("2008"),new Week("3")))
                    
            };

            EnumerateTest(tests);

        }

        /// <summary>
        /// Repeats exactly the last four cases of TestToImplement, so those cases can be run
        /// without the rest of that list.
        /// </summary>
        private static void TestToImplement2()
        {
            // The first two cases use a 2003 to 2009 window that covers both years in the
            // DateSetOr. The last two keep one calendar year, so a DateSetAnd and a
            // DateSetStarting of the same operands can be compared directly.
            TestEnumerate[] tests = 
            {
                    //{2003,2005}*{may,W02}
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{new TimeEntry(new DateTime(2003, 1, 1), new DateTime(2009, 1, 1))}),
                    new DateSetAnd(new DateSetOr(new DateGreg("2003"),new DateGreg("2005")), new DateSetOr(new YMonth("may"),new Week("2")) )),
                    //{2003,2005}*{may@W02}
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{new TimeEntry(new DateTime(2003, 1, 1), new DateTime(2009, 1, 1))}),
                    new DateSetAnd(new DateSetOr(new DateGreg("2003"),new DateGreg("2005")), new DateSetStarting(new YMonth("may"),new Week("2")))),
                    //2008*W03
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))}),
                    new DateSetAnd(new DateGreg("2008"),new Week("3"))),
                    //2008@W03
                    new TestEnumerate(new TimeCollection(new TimeEntry[]{new TimeEntry(new DateTime(2008, 1, 1), new DateTime(2009, 1, 1))}),
                    new DateSetStarting(new DateGreg("2008"),new Week("3")))
                    
            };

            // Hands the four cases to the same EnumerateTest used by the other methods.
            EnumerateTest(tests);

        }


    }
}
