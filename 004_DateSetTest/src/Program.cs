/*
 * Builds a registry of named date sets for public holidays, then runs enumeration tests against it
 * and against composed work-hour sets. Main installs a NamedDateSetCollection through
 * DateSetHelperSingleton before any set is declared or looked up by name. TestDeclareHolidays then
 * fills the registry from PublicHolidays over a range of years, and the view and office-worker
 * tests refer back to those sets by the same names. Each test method pairs TimeCollection windows
 * with a DateSet in TestEnumerate entries and hands the array to EnumerateTest.
 */
using System;

using PRITANEX.Shared.DateSet;

namespace DateSetTest {
  partial class Program {
    static int testNumber;

    static void Main(string[] args) {
      // Runs before any declaration. Declarations are made by constructing DateSetDeclare objects
      // and discarding them, so any lasting effect has to come from shared state such as this
      // singleton.
      DateSetHelperSingleton.Create(new NamedDateSetCollection());
      // The upper year is exclusive, so this declares movable holidays for 2000 through 2010,
      // eleven years in all.
      TestDeclareHolidays(2000, 2011);
      TestPeriod();
    }

    /// <summary>
    /// Single-year form. year1 is year + 1, so the loop below runs exactly once; for example, 2005
    /// gives one pass with year 2005.
    /// </summary>
    static void TestDeclareHolidays(int year) { TestDeclareHolidays(year, year + 1); }

    /// <summary>
    /// Declares each holiday under its own name and adds it to category unions (RedDays,
    /// DaysBeforeRedDays, DaysAfterRedDays) and to per-holiday unions. After the loop it declares
    /// those unions by name. If year0 is not below year1, the loop never runs, ph stays null, and
    /// the unions are declared empty.
    /// </summary>
    static void TestDeclareHolidays(int year0, int year1) {
      {
        int year = year0;
        PublicHolidays ph=null;
        DateSetOr RedDays = new DateSetOr(),
          DaysBeforeRedDays = new DateSetOr(),
          DaysAfterRedDays = new DateSetOr(),
            HolyThursdays=new DateSetOr(),
            GoodFridays=new DateSetOr(),
            EasterEves=new DateSetOr(),
            EasterDays=new DateSetOr(),
            EasterMondays=new DateSetOr(),
            DaysAfterEaster=new DateSetOr(),
            DaysBeforeAscensionDay=new DateSetOr(),
            AscensionDays=new DateSetOr(),
            DaysAfterAscensionsDay=new DateSetOr(),
            WhitSaturdays=new DateSetOr(),
            WhitSundays = new DateSetOr(),
            WhitMondays = new DateSetOr(),
            DaysAfterWhitMondays = new DateSetOr();
          // Years run from year0 up to but not including year1, and a fresh PublicHolidays is
          // built for each.
          while(year<year1){ 
          ph = new PublicHolidays(year);
          // Fixed-date holidays are declared only on the first pass and under names without a
          // year. Each of these names is therefore declared once, however many years are covered.
          if (year == year0) {
            new DateSetDeclare("NewYearsDay", ph.NewYearsDay);
            RedDays.Add(ph.NewYearsDay);
            new DateSetDeclare("DayAfterNewYearsDay", ph.DayAfterNewYearsDay);
            DaysAfterRedDays.Add(ph.DayAfterNewYearsDay);
            new DateSetDeclare("TwelfNight", ph.TwelfthNight);
            DaysBeforeRedDays.Add(ph.TwelfthNight);
            new DateSetDeclare("Epiphany", ph.Epiphany);
            RedDays.Add(ph.Epiphany);
            new DateSetDeclare("DayAfterEpiphany", ph.DayAfterEpiphany);
            DaysAfterRedDays.Add(ph.DayAfterEpiphany);
          }
          // Movable holidays get the year appended, for example HolyThursday2000, so every pass
          // declares distinct names. Each date also goes into one category union and into its own
          // per-holiday union.
          new DateSetDeclare("HolyThursday" + year.ToString(), ph.HolyThursday);
          DaysBeforeRedDays.Add(ph.HolyThursday);
          HolyThursdays.Add(ph.HolyThursday);
          new DateSetDeclare("GoodFriday" + year.ToString(), ph.GoodFriday);
          RedDays.Add(ph.GoodFriday);
          GoodFridays.Add(ph.GoodFriday);

          new DateSetDeclare("EasterEve" + year.ToString(), ph.EasterEve);
          DaysBeforeRedDays.Add(ph.EasterEve);
          EasterEves.Add(ph.EasterEve);
          new DateSetDeclare("EasterDay" + year.ToString(), ph.EasterDay);
          RedDays.Add(ph.EasterDay);
          EasterDays.Add(ph.EasterDay);
          new DateSetDeclare("EasterMonday" + year.ToString(), ph.EasterMonday);
          RedDays.Add(ph.EasterMonday);
          EasterMondays.Add(ph.EasterMonday);
          new DateSetDeclare("DayAfterEaster" + year.ToString(), ph.DayAfterEaster);
          DaysAfterRedDays.Add(ph.DayAfterEaster);
          DaysAfterEaster.Add(ph.DayAfterEaster);
          // The first-pass-only rule also covers the two May holidays, which are declared without
          // a year suffix.
          if (year == year0) {
            new DateSetDeclare("WalpurgisNight", ph.WalpurgisNight);
            DaysBeforeRedDays.Add(ph.WalpurgisNight);
            new DateSetDeclare("FirstMay", ph.FirstMay);
            RedDays.Add(ph.FirstMay);
          }
          new DateSetDeclare("DayBeforeAscensionDay" + year.ToString(), ph.DayBeforeAscensionDay);
          DaysBeforeRedDays.Add(ph.DayBeforeAscensionDay);
          DaysBeforeAscensionDay.Add(ph.DayBeforeAscensionDay);
          new DateSetDeclare("AscensionDay" + year.ToString(), ph.AscensionDay);
          RedDays.Add(ph.AscensionDay);
          AscensionDays.Add(ph.AscensionDay);
          new DateSetDeclare("DayAfterAscensionDay" + year.ToString(), ph.DayAfterAscensionDay);
          DaysAfterRedDays.Add(ph.DayAfterAscensionDay);
          DaysAfterAscensionsDay.Add(ph.DayAfterAscensionDay);

          new DateSetDeclare("WhitSaturday" + year.ToString(), ph.WhitSaturDay);
          DaysBeforeRedDays.Add(ph.WhitSaturDay);
          WhitSaturdays.Add(ph.WhitSaturDay);
          new DateSetDeclare("WhitSunday" + year.ToString(), ph.WhitSunDay);
          RedDays.Add(ph.WhitSunDay);
          WhitSundays.Add(ph.WhitSunDay);
          new DateSetDeclare("WhitMonday" + year.ToString(), ph.WhitMonDay);
          RedDays.Add(ph.WhitMonDay);
          WhitMondays.Add(ph.WhitMonDay);
          new DateSetDeclare("DayAfterWhitMonDay" + year.ToString(), ph.DayAfterWhitMonDay);
          DaysAfterRedDays.Add(ph.DayAfterWhitMonDay);
          DaysAfterWhitMondays.Add(ph.DayAfterWhitMonDay);
          // The remaining fixed-date holidays, from the national day to New Year's Eve, are
          // declared once, on the first pass.
          if (year == year0) {
            new DateSetDeclare("DayBeforeNationalDay", ph.DayBeforeNationalDay);
            DaysBeforeRedDays.Add(ph.DayBeforeNationalDay);
            new DateSetDeclare("NationalDay", ph.NationalDay);
            RedDays.Add(ph.NationalDay);
            new DateSetDeclare("DayAfterNationalDay", ph.DayAfterNationalDay);
            DaysAfterRedDays.Add(ph.DayAfterNationalDay);
            new DateSetDeclare("MidsummerEve", ph.MidsummerEve);
            DaysBeforeRedDays.Add(ph.MidsummerEve);
            new DateSetDeclare("MidsummerDay", ph.MidsummerDay);
            RedDays.Add(ph.MidsummerDay);
            new DateSetDeclare("DayBeforeAllHallowsDay", ph.DayBeforeAllHallowsDay);
            DaysBeforeRedDays.Add(ph.DayBeforeAllHallowsDay);
            new DateSetDeclare("AllHallowsDay", ph.AllHallowsDay);
            RedDays.Add(ph.AllHallowsDay);
            new DateSetDeclare("ChristmasEve", ph.ChristmasEve);
            DaysBeforeRedDays.Add(ph.ChristmasEve);
            new DateSetDeclare("ChristmasDay", ph.ChristmasDay);
            RedDays.Add(ph.ChristmasDay);
            new DateSetDeclare("BoxingDay", ph.BoxingDay);
            RedDays.Add(ph.BoxingDay);
            new DateSetDeclare("DayAfterChristmas", ph.DayAfterChristmas);
            DaysAfterRedDays.Add(ph.DayAfterChristmas);
            new DateSetDeclare("NewYearsEve", ph.NewYearsEve);
            DaysBeforeRedDays.Add(ph.NewYearsEve);
          }
          // Advancing here ends the loop once year reaches year1.
          year++;
}
        // The unions are declared after the loop, so each holds the dates added in every pass
        // before it is registered under a plain name.
        new DateSetDeclare("RedDays",  RedDays); 
        new DateSetDeclare("DaysBeforeRedDays",  DaysBeforeRedDays);
        new DateSetDeclare("DaysAfterRedDays",  DaysAfterRedDays );
        new DateSetDeclare("HolyThursdays", HolyThursdays);
        new DateSetDeclare("GoodFridays", GoodFridays);
        new DateSetDeclare("EasterEves", EasterEves);
        new DateSetDeclare("EasterDays", EasterDays);
        new DateSetDeclare("EasterMondays",  EasterMondays);
        new DateSetDeclare("DaysAfterEaster",  DaysAfterEaster);
        new DateSetDeclare("DaysBeforeAscensionDay",  DaysBeforeAscensionDay);
        new DateSetDeclare("AscensionDays",  AscensionDays);
        new DateSetDeclare("DaysAfterAscensionsDay",  DaysAfterAscensionsDay);
        new DateSetDeclare("WhitSaturdays", WhitSaturdays);
        new DateSetDeclare("WhitSundays",  WhitSundays);
        new DateSetDeclare("WhitMondays",  WhitMondays);
      }
    }

    /// <summary>
    /// Looks up the set declared as TwelfNight by name, so TestDeclareHolidays must have declared
    /// it first. The window from 2003-01-01 to 2011-01-01 falls within the years that Main
    /// declares.
    /// </summary>
    static void TestViewHolidays2() {
      TestEnumerate[] test =
        {new TestEnumerate(new TimeCollection(new TimeEntry[] {new TimeEntry(new DateTime(2003,1,1),new DateTime(2011,1,1))}),
       new DateSetNamed("TwelfNight")),
        };

      EnumerateTest(test);
    }

    /// <summary>
    /// Enumerates the union of the three category sets, found by name, over 2003 to 2011. This
    /// covers every holiday together with the days marked before and after it.
    /// </summary>
    static void TestViewHolidays() {
      TestEnumerate[] test =
        {new TestEnumerate(new TimeCollection(new TimeEntry[] {new TimeEntry(new DateTime(2003,1,1),new DateTime(2011,1,1))}),
      new DateSetOr(new DateSetNamed("DaysBeforeRedDays"),new DateSetNamed("RedDays"),new DateSetNamed("DaysAfterRedDays"))),
        };

      EnumerateTest(test);
    }

    /// <summary>
    /// Two explicit intervals written as ISO 8601 start/duration strings. The first starts at 22:00
    /// on 14 Feb 2010 and lasts 8 hours, ending at 06:00 on the 15th. The second starts at 16:00 on
    /// 15 Feb 2010 and lasts 8 h 30 min, ending at 00:30 on the 16th. The query window opens on
    /// 2010-02-15, so the first interval begins before it.
    /// </summary>
    static void TestWorkHour() {
      DateSet WorkDay = new DateSetOr(
        new DateGreg("20100214T2200/PT8H"),
        new DateGreg("20100215T1600/PT8H30M"));

      TestEnumerate[] test = {
        new TestEnumerate(new TimeCollection(new TimeEntry[] {new TimeEntry(new DateTime(2010,2,15), new DateTime(2010,3,1))}),
         WorkDay)
      };

      EnumerateTest(test);
    }

    /// <summary>
    /// Models an office schedule with two sets of weekday hours that skips holidays. Each day is an
    /// exclusive span from one weekday-hour-minute point to a later point on the same weekday, for
    /// example Monday 08:15 to 16:45. The five days are then ORed into a working week.
    /// </summary>
    static void TestWinterSummerOfficeWorker() {
      DateSet WinterMonday=
          new DateSetDuringExclusive(
          new DateSetAnd(new WDay("mo"),new DHour("8"),new HMin("15")),
          new DateSetAnd(new WDay("mo"),new DHour("16"),new HMin("45"))),
        WinterTuesday =
          new DateSetDuringExclusive(
          new DateSetAnd(new WDay("tu"), new DHour("8"), new HMin("15")),
          new DateSetAnd(new WDay("tu"), new DHour("16"), new HMin("45"))),
        WinterWednesday =
          new DateSetDuringExclusive(
          new DateSetAnd(new WDay("we"), new DHour("8"), new HMin("15")),
          new DateSetAnd(new WDay("we"), new DHour("16"), new HMin("45"))),
        WinterThursday =
          new DateSetDuringExclusive(
          new DateSetAnd(new WDay("th"), new DHour("8"), new HMin("14")),
          new DateSetAnd(new WDay("th"), new DHour("16"), new HMin("45"))),
        WinterFriday =
          new DateSetDuringExclusive(
          new DateSetAnd(new WDay("fr"), new DHour("8"), new HMin("15")),
          new DateSetAnd(new WDay("fr"), new DHour("16"), new HMin("45")));
      DateSet WinterWorkdays = new DateSetOr(
          WinterMonday,WinterTuesday ,WinterWednesday ,WinterThursday ,WinterFriday);
      // Built the same way as the winter week; Friday ends at 15:00 instead of 16:45.
      DateSet SummerMonday =
          new DateSetDuringExclusive(
          new DateSetAnd(new WDay("mo"), new DHour("8"), new HMin("15")),
          new DateSetAnd(new WDay("mo"), new DHour("16"), new HMin("45"))),
        SummerTuesday =
          new DateSetDuringExclusive(
          new DateSetAnd(new WDay("tu"), new DHour("8"), new HMin("15")),
          new DateSetAnd(new WDay("tu"), new DHour("16"), new HMin("45"))),
        SummerWednesday =
          new DateSetDuringExclusive(
          new DateSetAnd(new WDay("we"), new DHour("8"), new HMin("15")),
          new DateSetAnd(new WDay("we"), new DHour("16"), new HMin("45"))),
        SummerThursday =
          new DateSetDuringExclusive(
          new DateSetAnd(new WDay("th"), new DHour("8"), new HMin("16")),
          new DateSetAnd(new WDay("th"), new DHour("16"), new HMin("45"))),
        SummerFriday =
          new DateSetDuringExclusive(
          new DateSetAnd(new WDay("fr"), new DHour("8"), new HMin("15")),
          new DateSetAnd(new WDay("fr"), new DHour("15"), new HMin("00")));
      DateSet SummerWorkdays = new DateSetOr(
          SummerMonday, SummerTuesday, SummerWednesday, SummerThursday, SummerFriday);
      DateSet Workdays, SummerSeason, SummerPeriod;
        // SummerPeriod runs from the May boundary to the August boundary. SummerSeason takes the
        // same two boundaries with start and end swapped.
        SummerPeriod=new DateSetDuring(
            new DateSetAnd(new YMonth("may"),new MDay("3mo")),
            new DateSetAnd(new YMonth("aug"),new MDay("1mo"))
            );
        SummerSeason = new DateSetDuring(
            new DateSetAnd(new YMonth("aug"), new MDay("1mo")),
            new DateSetAnd(new YMonth("may"), new MDay("3mo"))
            );
        // A moment counts as a workday when it falls in SummerSeason within the WinterWorkdays
        // hours, or in SummerPeriod within the SummerWorkdays hours. In both cases it must also
        // not be in the set declared as RedDays by TestDeclareHolidays.
        Workdays = new DateSetOr(
            new DateSetAnd(SummerSeason, WinterWorkdays, new DateSetNot(new DateSetNamed("RedDays"))),
            new DateSetAnd(SummerPeriod, SummerWorkdays, new DateSetNot(new DateSetNamed("RedDays")))
            );
      // The first window, 1–21 May 2007, and the third, August to the end of 2007, each cross one
      // of the season boundaries. The second runs from January past the May boundary to mid June,
      // so all three check the switch between the two sets of hours.
      TestEnumerate[] test = {
        new TestEnumerate(new TimeCollection(new TimeEntry[] {new TimeEntry(new DateTime(2007,5,1),new DateTime(2007,5,21))}),
         Workdays),
         new TestEnumerate(new TimeCollection(new TimeEntry[] {new TimeEntry(new DateTime(2007,1,1),new DateTime(2007,6,15))}),
         Workdays),
         new TestEnumerate(new TimeCollection(new TimeEntry[] {new TimeEntry(new DateTime(2007,8,1),new DateTime(2008,1,1))}),
         Workdays)
      };

      // All three windows are enumerated against the same Workdays set in one call.
      EnumerateTest(test);
    }

  }
}
