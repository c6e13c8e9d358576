/*
 * Builds named date sets for Swedish public holidays over a range of years and exports them as XML
 * period definitions. BasicDateSets declares per-year movable feasts, and the fixed-date holidays
 * of the first year, inside nested DateSetOr unions. Those unions are grouped as days off, days
 * before and days after holidays. DateSetNoView wraps a set to mark it. GetNamedPeriods unwraps
 * such a set, serializes the inner set and passes the mark on as a flag.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.CasaWin.Import
{
    /// <summary>
    /// Holds another DateSet unchanged and only marks it. GetNamedPeriods checks for this type to
    /// decide the no-view flag, then serializes the inner set in its place.
    /// </summary>
    public class DateSetNoView : DateSet
    {
        private DateSet expression;
        public DateSetNoView(DateSet ds)
        {
            expression = ds;
        }
        public DateSet Expresseion
        {
            get
            {
                return expression;
            }
        }
        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Declares a name whose set is the given set wrapped in DateSetNoView. TestDeclareHolidays
    /// uses it for every per-year movable feast.
    /// </summary>
    public class DateSetDeclareNoView : DateSetDeclare
    {
        public DateSetDeclareNoView(string name, DateSet ds):
            base(name, new DateSetNoView(ds))
        {
        }
    }

    /// <summary>
    /// Builds the holiday date sets for years year0 up to, but not including, year1 while it is
    /// being constructed. After that it serves them through NamedDateSets and GetNamedPeriods.
    /// </summary>
    public class BasicDateSets
    {
        private int year0, year1;
        private NamedDateSetCollection namedDateSets;
        /// <summary>
        /// Created from namedDateSets in the constructor before any holiday declaration is built.
        /// </summary>
        private DateSetHelperSingleton helper;
        private Dictionary<string, string> dayNamesSwe;
        /// <summary>
        /// Points at the same dictionary as dayNamesSwe. Every declared name is looked up through
        /// it, so declarations get the mapped display text rather than the English keys.
        /// </summary>
        private Dictionary<string, string> dN;

        public BasicDateSets(int year0, int year1)
        {
            // Must run before dN is assigned, and dN must be set before TestDeclareHolidays
            // indexes it. Otherwise the lookups there fail on a null dictionary.
            InitDayNames();
            this.year0 = year0;
            this.year1 = year1;
            namedDateSets = new NamedDateSetCollection();
            helper=DateSetHelperSingleton.Create(namedDateSets);
            dN = dayNamesSwe;
            this.TestDeclareHolidays(year0, year1);
        }
        public NamedDateSetCollection NamedDateSets
        {
            get
            {
                return namedDateSets;
            }
        }

        /// <summary>
        /// Returns one NamedPeriod per name in NamedDateSets, in the order GetSetNames returns
        /// them. The period's set is the XML form of the named DateSet.
        /// </summary>
        public WebTime.Bocif.NamedPeriod[] GetNamedPeriods()
        {
            List<WebTime.Bocif.NamedPeriod> l = new List<WebTime.Bocif.NamedPeriod>();
            // One serializer for the DateSet type is built once and reused for every name.
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(
                typeof(DateSet));

            foreach(string p in NamedDateSets.GetSetNames())
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                DateSet ds = NamedDateSets.GetNamedDateSet(p);
                bool isNoView = false;
                // A NoView wrapper is replaced by its inner expression before serializing. Only
                // the flag passed to NamedPeriod records that it was wrapped.
                if (ds is DateSetNoView)
                {
                    ds = (ds as DateSetNoView).Expresseion;
                    isNoView = true;
                }
                serializer.Serialize(stream, ds);
                l.Add(new WebTime.Bocif.NamedPeriod(null, p, WebTime.Bocif.NamedPeriodCategory.Unknown,
                    true, isNoView, true,
                    new WebTime.Bocif.PeriodSet(null, null, null,
                    System.Text.Encoding.UTF8.GetString(
                        stream.GetBuffer(), 0, (int)stream.Position)
                        )));
            }
            return l.ToArray();
        }



        /// <summary>
        /// Fills a DateSetOr per movable feast with one NoView declaration per year. Each
        /// declaration is named with the display text plus the year. Fixed-date holidays and their
        /// eves and following days are declared only once, from the first year, with no year
        /// suffix. Afterwards each per-feast union is declared under its plural name and added to
        /// daysOff, daysBefore or daysAfter. Those three are finally declared as the red-day,
        /// day-before and day-after groups.
        /// </summary>
        private void TestDeclareHolidays(int year0, int year1)
        {
            int y=year0;
            PRITANEX.Shared.DateSet.PublicHolidays ph=null;
            DateSetOr
                daysOff=new DateSetOr(),
                daysBefore=new DateSetOr(),
                daysAfter=new DateSetOr(),
                holyThursdays=new DateSetOr(),
                goodFridays = new DateSetOr(),
                easterEvess = new DateSetOr(),
                easterDays = new DateSetOr(),
                easterMondayss = new DateSetOr(),
                daysAfterEaster = new DateSetOr(),
                daysBeforeAscensionDays = new DateSetOr(),
                ascensionDays = new DateSetOr(),
                daysAfterAscensionDay = new DateSetOr(),
                whitSaturdays = new DateSetOr(),
                whitSundays = new DateSetOr(),
                whitMondays = new DateSetOr(),
                daysAfterWhitMonday = new DateSetOr()
                ;
            // The upper bound is exclusive: with year0 = Y and year1 = Y + 2 the loop covers Y and
            // Y + 1. If year1 is not greater than year0 the body never runs, and every union stays
            // empty.
            for(;y<year1;y++)
            {
                ph = new PRITANEX.Shared.DateSet.PublicHolidays(y);
                // Fixed-date holidays are taken only from the year0 PublicHolidays instance. Later
                // years add movable feasts only.
                if (y == year0)
                {
                    daysOff.Add(new DateSetDeclare(dN["NewYearsDay"], ph.NewYearsDay));
                    daysAfter.Add(new DateSetDeclare(dN["DayAfterNewYearsDay"], ph.DayAfterNewYearsDay));
                    daysBefore.Add(new DateSetDeclare(dN["TwelfNight"], ph.TwelfthNight));
                    daysOff.Add(new DateSetDeclare(dN["Epiphany"], ph.Epiphany));
                    daysAfter.Add(new DateSetDeclare(dN["DayAfterEpiphany"], ph.DayAfterEpiphany));
                }
                // The year suffix keeps each year's name distinct. It also separates it from the
                // plural name declared after the loop, even where singular and plural keys map to
                // the same text. For example, HolyThursday and HolyThursdays share a display text,
                // but only the per-year name ends in Y.
                holyThursdays.Add(new DateSetDeclareNoView(dN["HolyThursday"] + y.ToString(), ph.HolyThursday));
                goodFridays.Add(new DateSetDeclareNoView(dN["GoodFriday"] + y.ToString(), ph.GoodFriday));
                easterEvess.Add(new DateSetDeclareNoView(dN["EasterEve"] + y.ToString(), ph.EasterEve));
                easterDays.Add(new DateSetDeclareNoView(dN["EasterDay"] + y.ToString(), ph.EasterDay));
                easterMondayss.Add(new DateSetDeclareNoView(dN["EasterMonday"] + y.ToString(), ph.EasterMonday));
                daysAfterEaster.Add(new DateSetDeclareNoView(dN["DayAfterEaster"] + y.ToString(), ph.DayAfterEaster));
                if (y == year0)
                {
                    daysBefore.Add(new DateSetDeclare(dN["WalpurgisNight"], ph.WalpurgisNight));
                    daysOff.Add(new DateSetDeclare(dN["FirstMay"], ph.FirstMay));
                }
                daysBeforeAscensionDays.Add(new DateSetDeclareNoView(dN["DayBeforeAscensionDay"] + y.ToString(), ph.DayBeforeAscensionDay));
                ascensionDays.Add(new DateSetDeclareNoView(dN["AscensionDay"] + y.ToString(), ph.AscensionDay));
                daysAfterAscensionDay.Add(new DateSetDeclareNoView(dN["DayAfterAscensionDay"] + y.ToString(), ph.DayAfterAscensionDay));
                whitSaturdays.Add(new DateSetDeclareNoView(dN["WhitSaturday"] + y.ToString(), ph.WhitSaturDay));
                whitSundays.Add(new DateSetDeclareNoView(dN["WhitSunday"] + y.ToString(), ph.WhitSunDay));
                whitMondays.Add(new DateSetDeclareNoView(dN["WhitMonday"] + y.ToString(), ph.WhitMonDay));
                daysAfterWhitMonday.Add(new DateSetDeclareNoView(dN["DayAfterWhitMonDay"] + y.ToString(), ph.DayAfterWhitMonDay));
                if (y == year0)
                {
                    daysBefore.Add(new DateSetDeclare(dN["DayBeforeNationalDay"], ph.DayBeforeNationalDay));
                    daysOff.Add(new DateSetDeclare(dN["NationalDay"], ph.NationalDay));
                    daysAfter.Add(new DateSetDeclare(dN["DayAfterNationalDay"], ph.DayAfterNationalDay));
                    daysBefore.Add(new DateSetDeclare(dN["MidsummerEve"], ph.MidsummerEve));
                    daysOff.Add(new DateSetDeclare(dN["MidsummerDay"], ph.MidsummerDay));
                    daysBefore.Add(new DateSetDeclare(dN["DayBeforeAllHallowsDay"], ph.DayBeforeAllHallowsDay));
                    daysOff.Add(new DateSetDeclare(dN["AllHallowsDay"], ph.AllHallowsDay));
                    daysBefore.Add(new DateSetDeclare(dN["ChristmasEve"], ph.ChristmasEve));
                    daysOff.Add(new DateSetDeclare(dN["ChristmasDay"], ph.ChristmasDay));
                    daysOff.Add(new DateSetDeclare(dN["BoxingDay"], ph.BoxingDay));
                    daysAfter.Add(new DateSetDeclare(dN["DayAfterChristmas"], ph.DayAfterChristmas));
                    daysBefore.Add(new DateSetDeclare(dN["NewYearsEve"], ph.NewYearsEve));
                }
            }
            // Each per-feast union is nested into daysOff under its own plural name, so the
            // red-day group contains the feast groups rather than the individual per-year
            // declarations.
            daysOff.Add(new DateSetDeclare(dN["GoodFridays"], goodFridays));
            daysOff.Add(new DateSetDeclare(dN["EasterDays"], easterDays));
            daysOff.Add(new DateSetDeclare(dN["EasterMondays"], easterMondayss));
            daysOff.Add(new DateSetDeclare(dN["AscensionDays"], ascensionDays));
            daysOff.Add(new DateSetDeclare(dN["WhitSundays"], whitSundays));
            daysOff.Add(new DateSetDeclare(dN["WhitMondays"], whitMondays));
            // Built last, after every member has been added to daysOff.
            DateSetDeclare dmy = new DateSetDeclare(dN["RedDays"],daysOff);

            // Holy Thursdays, Easter Eves, the days before Ascension Day and Whit Saturdays make
            // up the day-before group together with the fixed eves added in the loop.
            daysBefore.Add(new DateSetDeclare(dN["HolyThursdays"], holyThursdays));
            daysBefore.Add(new DateSetDeclare(dN["EasterEves"], easterEvess));
            daysBefore.Add(new DateSetDeclare(dN["DaysBeforeAscensionDay"], daysBeforeAscensionDays));
            daysBefore.Add(new DateSetDeclare(dN["WhitSaturdays"], whitSaturdays));
            DateSetDeclare dbmy = new DateSetDeclare(dN["DaysBeforeRedDays"], daysBefore);
            // The days after Easter, Whit Monday and Ascension Day join the fixed following days
            // in the day-after group.
            daysAfter.Add(new DateSetDeclare(dN["DaysAfterEaster"], daysAfterEaster));
            daysAfter.Add(new DateSetDeclare(dN["DaysAfterWhitMonday"],daysAfterWhitMonday));
            daysAfter.Add(new DateSetDeclare(dN["DaysAfterAscensionsDay"],daysAfterAscensionDay));
            DateSetDeclare damy = new DateSetDeclare(dN["DaysAfterRedDays"],daysAfter);

        }

        /// <summary>
        /// Uses the English keys themselves as names and plain DateSetDeclare throughout. Each
        /// per-year movable feast is added directly to both its per-feast union and the matching
        /// days-off, before or after union, instead of being nested through plural declarations.
        /// The final declarations are created without being kept in variables.
        /// </summary>
        private void TestDeclareHolidaysOrg(int year0, int year1)
        {
            int y = year0;
            PRITANEX.Shared.DateSet.PublicHolidays ph = null;
            DateSetOr
                daysOff = new DateSetOr(),
                daysBefore = new DateSetOr(),
                daysAfter = new DateSetOr(),
                holyThursdays = new DateSetOr(),
                goodFridays = new DateSetOr(),
                easterEvess = new DateSetOr(),
                easterDays = new DateSetOr(),
                easterMondayss = new DateSetOr(),
                daysAfterEaster = new DateSetOr(),
                daysBeforeAscensionDays = new DateSetOr(),
                ascensionDays = new DateSetOr(),
                daysAfterAscensionDay = new DateSetOr(),
                whitSaturdays = new DateSetOr(),
                whitSundays = new DateSetOr(),
                whitMondays = new DateSetOr(),
                daysAfterWhitMonday = new DateSetOr()
                ;
            for (; y < year1; y++)
            {
                ph = new PRITANEX.Shared.DateSet.PublicHolidays(y);
                if (y == year0)
                {
                    daysOff.Add(new DateSetDeclare("NewYearsDay", ph.NewYearsDay));
                    daysAfter.Add(new DateSetDeclare("DayAfterNewYearsDay", ph.DayAfterNewYearsDay));
                    daysBefore.Add(new DateSetDeclare("TwelfNight", ph.TwelfthNight));
                    daysOff.Add(new DateSetDeclare("Epiphany", ph.Epiphany));
                    daysAfter.Add(new DateSetDeclare("DayAfterEpiphany", ph.DayAfterEpiphany));
                }
                // The same declaration object is added to two unions, so both share one instance.
                DateSetDeclare ds = new DateSetDeclare("HolyThursday" + y.ToString(), ph.HolyThursday);
                daysBefore.Add(ds);
                holyThursdays.Add(ds);
                ds = new DateSetDeclare("GoodFriday" + y.ToString(), ph.GoodFriday);
                daysOff.Add(ds);
                goodFridays.Add(ds);
                ds = new DateSetDeclare("EasterEve" + y.ToString(), ph.EasterEve);
                daysBefore.Add(ds);
                easterEvess.Add(ds);
                ds = new DateSetDeclare("EasterDay" + y.ToString(), ph.EasterDay);
                daysOff.Add(ds);
                easterDays.Add(ds);
                ds = new DateSetDeclare("EasterMonday" + y.ToString(), ph.EasterMonday);
                daysOff.Add(ds);
                easterMondayss.Add(ds);
                ds = new DateSetDeclare("DayAfterEaster" + y.ToString(), ph.DayAfterEaster);
                daysAfter.Add(ds);
                daysAfterEaster.Add(ds);
                if (y == year0)
                {
                    daysBefore.Add(new DateSetDeclare("WalpurgisNight", ph.WalpurgisNight));
                    daysOff.Add(new DateSetDeclare("FirstMay", ph.FirstMay));
                }
                ds = new DateSetDeclare("DayBeforeAscensionDay" + y.ToString(), ph.DayBeforeAscensionDay);
                daysBefore.Add(ds);
                daysBeforeAscensionDays.Add(ds);
                ds = new DateSetDeclare("AscensionDay" + y.ToString(), ph.AscensionDay);
                daysOff.Add(ds);
                ascensionDays.Add(ds);
                ds = new DateSetDeclare("DayAfterAscensionDay" + y.ToString(), ph.DayAfterAscensionDay);
                daysAfter.Add(ds);
                daysAfterAscensionDay.Add(ds);
                ds = new DateSetDeclare("WhitSaturday" + y.ToString(), ph.WhitSaturDay);
                daysBefore.Add(ds);
                whitSaturdays.Add(ds);
                ds = new DateSetDeclare("WhitSunday" + y.ToString(), ph.WhitSunDay);
                daysOff.Add(ds);
                whitSundays.Add(ds);
                ds = new DateSetDeclare("WhitMonday" + y.ToString(), ph.WhitMonDay);
                daysOff.Add(ds);
                whitMondays.Add(ds);
                ds = new DateSetDeclare("DayAfterWhitMonDay" + y.ToString(), ph.DayAfterWhitMonDay);
                daysAfter.Add(ds);
                daysAfterWhitMonday.Add(ds);
                if (y == year0)
                {
                    daysBefore.Add(new DateSetDeclare("DayBeforeNationalDay", ph.DayBeforeNationalDay));
                    daysOff.Add(new DateSetDeclare("NationalDay", ph.NationalDay));
                    daysAfter.Add(new DateSetDeclare("DayAfterNationalDay", ph.DayAfterNationalDay));
                    daysBefore.Add(new DateSetDeclare("MidsummerEve", ph.MidsummerEve));
                    daysOff.Add(new DateSetDeclare("MidsummerDay", ph.MidsummerDay));
                    daysBefore.Add(new DateSetDeclare("DayBeforeAllHallowsDay", ph.DayBeforeAllHallowsDay));
                    daysOff.Add(new DateSetDeclare("AllHallowsDay", ph.AllHallowsDay));
                    daysBefore.Add(new DateSetDeclare("ChristmasEve", ph.ChristmasEve));
                    daysOff.Add(new DateSetDeclare("ChristmasDay", ph.ChristmasDay));
                    daysOff.Add(new DateSetDeclare("BoxingDay", ph.BoxingDay));
                    daysAfter.Add(new DateSetDeclare("DayAfterChristmas", ph.DayAfterChristmas));
                    daysBefore.Add(new DateSetDeclare("NewYearsEve", ph.NewYearsEve));
                }
            }

            new DateSetDeclare("RedDays", daysOff);
            new DateSetDeclare("DaysBeforeRedDays", daysBefore);
            new DateSetDeclare("DaysAfterRedDays", daysAfter);
            new DateSetDeclare("HolyThursdays", holyThursdays);
            new DateSetDeclare("GoodFridays", goodFridays);
            new DateSetDeclare("EasterEves", easterEvess);
            new DateSetDeclare("EasterDays", easterDays);
            new DateSetDeclare("EasterMondays",easterMondayss);
            new DateSetDeclare("DaysAfterEaster",daysAfterEaster);
            new DateSetDeclare("DaysBeforeAscensionDay",daysBeforeAscensionDays);
            new DateSetDeclare("AscensionDays", ascensionDays);
            new DateSetDeclare("DaysAfterAscensionsDay",daysAfterAscensionDay);
            new DateSetDeclare("WhitSaturdays",whitSaturdays);
            new DateSetDeclare("WhitSundays", whitSundays);
            new DateSetDeclare("WhitMondays",whitMondays);
        }

        /// <summary>
        /// Maps English keys to Swedish display names for TestDeclareHolidays. A key used there but
        /// missing here makes the indexer throw KeyNotFoundException during construction, so a new
        /// holiday needs an entry here first.
        /// </summary>
        private void InitDayNames()
        {
            dayNamesSwe = new Dictionary<string, string>{
                {"RedDays", "Röda dagar"},
                {"NewYearsDay", "Nyårsdagen"},
                {"DayAfterNewYearsDay", "Dagen efter nyårsdagen"},
                {"TwelfNight", "Trettondagsafton"},
                {"Epiphany", "Trettondagen"},
                {"DayAfterEpiphany", "Dagen efter trettondagen"},
                {"WalpurgisNight", "Valborgsmässoafton"},
                {"FirstMay", "Första maj"},
                {"DayBeforeNationalDay", "Dagen före nationaldagen"},
                {"NationalDay", "Nationaldagen"},
                {"DayAfterNationalDay", "Dagen efter nationaldagen"},
                {"MidsummerEve", "Midsommarafton"},
                {"MidsummerDay", "Midsommardagen"},
                {"DayBeforeAllHallowsDay", "Dagen före allhelgonadagen"},
                {"AllHallowsDay", "Allhelgonadagen"},
                {"ChristmasEve", "Julafton"},
                {"ChristmasDay", "Juldagen"},
                {"BoxingDay", "Annandag jul"},
                {"DayAfterChristmas", "Dagen efter jul"},
                {"NewYearsEve", "Nyårsafton"},
                {"HolyThursday", "Skärtorsdag"},
                {"GoodFriday", "Långfredag"},
                {"EasterEve", "Påskafton"},
                {"EasterDay", "Påskdagen"},
                {"EasterMonday", "Annandagen påsk"},
                {"DayAfterEaster", "Dag efter påsk"},
                {"DayBeforeAscensionDay", "Dagen före Kristi himmelsfärdsdag"},
                {"AscensionDay", "Kristi himmelsfärdsdagen"},
                {"DayAfterAscensionDay", "Dagen efter Kristi himmelsfärdsdag"},
                {"WhitSaturday", "Pingstaftonen"},
                {"WhitSunday", "Pingstdagen"},
                {"WhitMonday", "Annandag pingst"},
                {"DayAfterWhitMonDay", "Dagen efter pingst"},
                {"DaysAfterWhitMonday", "Dag efter pingst"},
                {"DaysBeforeRedDays", "Dag före röda dagar"},
                {"DaysAfterRedDays", "Dag efter röda dagar"},
                {"HolyThursdays", "Skärtorsdag"},
                {"GoodFridays", "Långfredag"},
                {"EasterEves", "Påskafton"},
                {"EasterDays", "Påskdagen"},
                {"EasterMondays", "Annandag påsk"},
                {"DaysAfterEaster", "Dag efter påsk"},
                {"DaysBeforeAscensionDay", "Dag före Kristi himmelsfärdsdag"},
                {"AscensionDays", "Kristi himmelsfärdsdag"},
                {"DaysAfterAscensionsDay", "Dag efter Kristi himmelsfärdsdag"},
                {"WhitSaturdays", "Pingstafton"},
                {"WhitSundays", "Pingstdagen"},
                {"WhitMondays", "Annandag pingst"}
            };
        }
    }
}
