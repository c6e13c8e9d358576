/*
 * Builds date sets for a syntax test, some parsed from text and some assembled through DateElement
 * factory methods with typed argument objects, then pairs each with a time range and hands them to
 * EnumerateTest. Parsed and factory-built forms of the same expression sit side by side so their
 * enumerations can be compared.
 */
using System;
using PRITANEX.Shared.DateSet;

namespace DateSetTest
{
    partial class Program
    {
        /// <summary>
        /// Test the syntax parameters
        /// </summary>
        private static void TestParameters()
        {
            {
                // The inner braces confine this value to its block; it is built only, never
                // enumerated.
                DateElement dx______________ = DateElement.CreateYDay(NumberNumberArgument.CreateNumberNumberArgument(25, 1));//works
            }

            // One YDay built from an array of three number pairs, against the single-pair form
            // above.
            YDay d1_Single______________ = DateElement.CreateYDay (NumberNumberArgument.CreateNumberNumberArgument (new NumberNumber[] { new NumberNumber(25, 1), new NumberNumber(26, 2), new NumberNumber(27, 3) }));
            MDay d2_Single______________ = DateElement.CreateMDay(NumberNumberArgument.CreateNumberNumberArgument(3, 1));
            MDay d3_Collections_________ = DateElement.CreateMDay(NumberNumberArgument.CreateNumberNumberArgument(new NumberNumber[] { new NumberNumber(1, 1), new NumberNumber(-1, 5) }));

            // Day 13 combined with Friday, written as strings that the constructors parse.
            DateSet d4_And = new DateSetAnd(new MDay("13"), new WDay("fr"));
            // The same 13-and-Friday set as d4, built from typed arguments instead of text.
            DateSet d5_And = new DateSetAnd(DateElement.CreateMDay(NumberArgument.CreateNumberArgument_Arg(13)),
                DateElement.CreateWDay(WeekDayArgument.CreateWeekDayArgument_Arg(WeekDayEnum.Fr)));
            // d6 and d7 both mean Monday, one parsed and one built; they get identical one-month
            // ranges below.
            DateSet d6_Parse    =               new WDay("mo");
            DateSet d7_NotParse =               DateElement.CreateWDay(WeekDayArgument.CreateWeekDayArgument_Arg(WeekDayEnum.Mo));

            // The And sets get a nine-year window, from 2000 to 2009, longer than the other
            // entries.
            TestEnumerate[] test = new TestEnumerate[] { 
                new TestEnumerate(new TimeCollection (new TimeEntry (new DateTime(2007, 1, 1), new DateTime (2007, 2, 1))), d7_NotParse),
                new TestEnumerate(new TimeCollection (new TimeEntry (new DateTime(2007, 1, 1), new DateTime (2007, 2, 1))), d6_Parse),
                new TestEnumerate(new TimeCollection (new TimeEntry (new DateTime(2007, 1, 1), new DateTime (2009, 1, 1))), d1_Single______________),
                new TestEnumerate(new TimeCollection (new TimeEntry (new DateTime(2007, 1, 1), new DateTime (2009, 1, 1))), d2_Single______________),
                new TestEnumerate(new TimeCollection (new TimeEntry (new DateTime(2007, 1, 1), new DateTime (2009, 1, 1))), d3_Collections_________),
                new TestEnumerate(new TimeCollection (new TimeEntry (new DateTime(2000, 1, 1), new DateTime (2009, 1, 1))), d4_And),
                new TestEnumerate(new TimeCollection (new TimeEntry (new DateTime(2000, 1, 1), new DateTime (2009, 1, 1))), d5_And)
            };
            EnumerateTest(test);
        }
    }
}
