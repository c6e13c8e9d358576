/*
 * Builds named date sets for Easter- and Whitsun-related days over a range of years, labelled in
 * Swedish or English, and exports named sets as XML text. The constructor fills both name tables,
 * picks one by culture, and then declares one wrapped set per holiday per year. It groups these
 * per holiday into DateSetOr sets, and groups those into holiday, eve and day-after sets.
 * GetNamedPeriods walks NamedDateSets, unwraps any DateSetNoView it finds and serializes each set
 * into a NamedPeriod.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using LanvoTo.WebTime.Bocif;
using System.Xml.Serialization;
using System.IO;
namespace PRITANEX.Shared.DateSet
{
    public class StandardDateSetsHelper
    {
        /// <summary>
        /// Wraps another DateSet so GetNamedPeriods can tell these sets apart by type, serialize
        /// the inner expression, and flag the period with isOut = true.
        /// </summary>
        class DateSetNoView:DateSet
        {
            /// <summary>
            /// The wrapped set, read back through Expresseion when exporting.
            /// </summary>
            private DateSet expression;
            public DateSetNoView(DateSet ds)
            {
                this.expression = ds;
            }
            public DateSet Expresseion
            {
                get { return expression; }
            }
            /// <summary>
            /// Calculations that ask a wrapped set to extend its period fail here with
            /// NotSupportedException instead of delegating to the inner set.
            /// </summary>
            public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd)
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Declares a name for a set after wrapping it in DateSetNoView, so every per-year holiday
        /// declared through it carries the wrapper.
        /// </summary>
        class DateSetDeclareNoView:DateSetDeclare
        {
            public DateSetDeclareNoView(string name, DateSet ds):base(name, new DateSetNoView(ds))
            {
            }
        }
        /// <summary>
        /// year0 is inclusive and year1 exclusive; see DeclareHolidays.
        /// </summary>
        public StandardDateSetsHelper(int year0, int year1, CultureInfo language)
        {
            // Must run first: it creates the dictionaries the switch assigns to _defaultNames.
            // Without it _defaultNames would be null and DeclareHolidays would throw.
            InitDayNames();
            _namedDateSets = new NamedDateSetCollection();
            _helper = DateSetHelperSingleton.Create(_namedDateSets);
            // Only "en" selects English names. Both "sv" and every other language fall back to
            // Swedish, so a German culture ("de") gets Swedish labels.
            switch (language.TwoLetterISOLanguageName)
            {
                case "sv":
                    _defaultNames = _dayNamesSwe;
                    break;
                case "en":
                    _defaultNames = _dayNamesEng;
                    break;
                default:
                    _defaultNames = _dayNamesSwe;
                    break;
            }
            // Runs last because every declared name is looked up in _defaultNames.
            this.DeclareHolidays(year0, year1);
        }
        public PRITANEX.Shared.DateSet.NamedDateSetCollection NamedDateSets
        {
            get
            {
                return _namedDateSets;
            }
        }
        /// <summary>
        /// Returns one NamedPeriod per name in NamedDateSets, in GetSetNames order, each holding
        /// the set's XML serialization as UTF-8 text.
        /// </summary>
        public NamedPeriod[] GetNamedPeriods()
        {
            List<NamedPeriod> np = new List<NamedPeriod>();

            // One serializer for the base DateSet type is built once and reused for every set in
            // the loop.
            XmlSerializer ser = new XmlSerializer(typeof(DateSet));
            foreach (string name in NamedDateSets.GetSetNames())
            {
                System.IO.MemoryStream ms = new MemoryStream();
                DateSet ds = NamedDateSets.GetNamedDateSet(name);
                bool isOut = false;
                // Wrapped per-year sets are serialized through their inner expression, since the
                // wrapper itself is only a marker; isOut records that the set was wrapped.
                if (ds is DateSetNoView)
                {
                    ds = (ds as DateSetNoView).Expresseion;
                    isOut = true;
                }
                    
                ser.Serialize(ms, ds);
                // GetBuffer returns the stream's whole internal buffer, which can be longer than
                // the data written. Position marks the end of the serialized XML, so only bytes
                // 0..Position are decoded.
                np.Add(new NamedPeriod(null, name, NamedPeriodCategory.Unknown, true, isOut, true, new PeriodSet(null, null, null, Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Position))));
            }

            return np.ToArray();
        }

        /// <summary>
        /// Creates one DateSetOr per holiday kind, fills them year by year, then nests them in
        /// three groups: holidays (Good Friday, Easter Day, Easter Monday, Ascension, Whit Sunday,
        /// Whit Monday), eves (Holy Thursday, Easter Eve, day before Ascension, Whit Saturday) and
        /// days after (Easter, Whit Monday, Ascension).
        /// </summary>
        private void DeclareHolidays(int year0, int year1)
        {
            DateSetOr holidays = new DateSetOr();
            DateSetOr holidayEves = new DateSetOr();
            DateSetOr daysAfterHolidays = new DateSetOr();
            DateSetOr holyThursdays = new DateSetOr();
            DateSetOr goodFridays = new DateSetOr();
            DateSetOr easterEves = new DateSetOr();
            DateSetOr easterDays = new DateSetOr();
            DateSetOr easterMondays = new DateSetOr();
            DateSetOr daysAfterEaster = new DateSetOr();
            DateSetOr daysBeforeAscensionDay = new DateSetOr();
            DateSetOr ascensionDays = new DateSetOr();
            DateSetOr daysAfterAscensionsDay = new DateSetOr();
            DateSetOr whitSaturdays = new DateSetOr();
            DateSetOr whitSundays = new DateSetOr();
            DateSetOr whitMondays = new DateSetOr();
            DateSetOr daysAfterWhitMonday = new DateSetOr();

            // year1 is exclusive: year0 = 2020 and year1 = 2023 adds entries for 2020, 2021 and
            // 2022. If year0 >= year1, every per-holiday set stays empty.
            for (int i = year0; i < year1; i++)
            {
                PublicHolidays ph = new PublicHolidays(i);
                // Per-year names are the localized name plus the year, for example
                // "GoodFriday2021" in English or "Långfredag2021" in Swedish. The year suffix
                // keeps each year's name distinct. Each key must exist in both dictionaries, or
                // the lookup throws KeyNotFoundException.
                holyThursdays.Add(new DateSetDeclareNoView( _defaultNames["HolyThursday"]+i.ToString(), ph.HolyThursday));
                goodFridays.Add(new DateSetDeclareNoView(_defaultNames["GoodFriday"] + i.ToString(), ph.GoodFriday));
                easterEves.Add(new DateSetDeclareNoView(_defaultNames["EasterEve"] + i.ToString(), ph.EasterEve));
                easterDays.Add(new DateSetDeclareNoView(_defaultNames["EasterDay"] + i.ToString(), ph.EasterDay));
                easterMondays.Add(new DateSetDeclareNoView(_defaultNames["EasterMonday"] + i.ToString(), ph.EasterMonday));
                daysAfterEaster.Add(new DateSetDeclareNoView(_defaultNames["DayAfterEaster"] + i.ToString(), ph.DayAfterEaster));
                daysBeforeAscensionDay.Add(new DateSetDeclareNoView(_defaultNames["DayBeforeAscensionDay"] + i.ToString(), ph.DayBeforeAscensionDay));
                ascensionDays.Add(new DateSetDeclareNoView(_defaultNames["AscensionDay"] + i.ToString(), ph.AscensionDay));
                daysAfterAscensionsDay.Add(new DateSetDeclareNoView(_defaultNames["DayAfterAscensionDay"] + i.ToString(), ph.DayAfterAscensionDay));
                whitSaturdays.Add(new DateSetDeclareNoView(_defaultNames["WhitSaturday"] + i.ToString(), ph.WhitSaturDay));
                whitSundays.Add(new DateSetDeclareNoView(_defaultNames["WhitSunday"] + i.ToString(), ph.WhitSunDay));
                whitMondays.Add(new DateSetDeclareNoView(_defaultNames["WhitMonday"] + i.ToString(), ph.WhitMonDay));
                daysAfterWhitMonday.Add(new DateSetDeclareNoView(_defaultNames["DayAfterWhitMonDay"] + i.ToString(), ph.DayAfterWhitMonDay));
            }
            // The group-level sets use plain DateSetDeclare, not the wrapper, so GetNamedPeriods
            // reports them with isOut = false.
            holidays.Add(new DateSetDeclare(_defaultNames["GoodFridays"], goodFridays));
            holidays.Add(new DateSetDeclare(_defaultNames["EasterDays"], easterDays));
            holidays.Add(new DateSetDeclare(_defaultNames["EasterMondays"], easterMondays));
            holidays.Add(new DateSetDeclare(_defaultNames["AscensionDays"], ascensionDays));
            holidays.Add(new DateSetDeclare(_defaultNames["WhitSundays"], whitSundays));
            holidays.Add(new DateSetDeclare(_defaultNames["WhitMondays"], whitMondays));

            holidayEves.Add(new DateSetDeclare(_defaultNames["HolyThursdays"], holyThursdays));
            holidayEves.Add(new DateSetDeclare(_defaultNames["EasterEves"], easterEves));
            holidayEves.Add(new DateSetDeclare(_defaultNames["DaysBeforeAscensionDay"], daysBeforeAscensionDay));
            holidayEves.Add(new DateSetDeclare(_defaultNames["WhitSaturdays"], whitSaturdays));


            // The lookup keys must match dictionary spellings exactly, including
            // "DaysAfterAscensionsDay" and the mixed-case "DayAfterWhitMonDay" used in the loop.
            daysAfterHolidays.Add(new DateSetDeclare(_defaultNames["DaysAfterEaster"], daysAfterEaster));
            daysAfterHolidays.Add(new DateSetDeclare(_defaultNames["DaysAfterWhitMonday"], daysAfterWhitMonday));
            daysAfterHolidays.Add(new DateSetDeclare(_defaultNames["DaysAfterAscensionsDay"], daysAfterAscensionsDay));

        }

        /// <summary>
        /// Both tables share the same key set, so switching language never changes which keys
        /// DeclareHolidays can look up. Only the display text differs.
        /// </summary>
        private void InitDayNames()
        {
            // Several singular and plural keys map to the same Swedish text (for example
            // "HolyThursday" and "HolyThursdays"). The per-year names stay distinct only because
            // they add the year.
            _dayNamesSwe = new Dictionary<string, string>()
            {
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
                {"WhitMondays", "Annandag pingst"},
            };
            // The English table maps each key to itself, so English names equal the keys.
            _dayNamesEng = new Dictionary<string, string>()
            {
                {"HolyThursday", "HolyThursday"},
                {"GoodFriday", "GoodFriday"},
                {"EasterEve", "EasterEve"},
                {"EasterDay", "EasterDay"},
                {"EasterMonday", "EasterMonday"},
                {"DayAfterEaster", "DayAfterEaster"},
                {"DayBeforeAscensionDay", "DayBeforeAscensionDay"},
                {"AscensionDay", "AscensionDay"},
                {"DayAfterAscensionDay", "DayAfterAscensionDay"},
                {"WhitSaturday", "WhitSaturday"},
                {"WhitSunday", "WhitSunday"},
                {"WhitMonday", "WhitMonday"},
                {"DayAfterWhitMonDay", "DayAfterWhitMonDay"},
                {"DaysAfterWhitMonday", "DaysAfterWhitMonday"},
                {"HolyThursdays", "HolyThursdays"},
                {"GoodFridays", "GoodFridays"},
                {"EasterEves", "EasterEves"},
                {"EasterDays", "EasterDays"},
                {"EasterMondays", "EasterMondays"},
                {"DaysAfterEaster", "DaysAfterEaster"},
                {"DaysBeforeAscensionDay", "DaysBeforeAscensionDay"},
                {"AscensionDays", "AscensionDays"},
                {"DaysAfterAscensionsDay", "DaysAfterAscensionsDay"},
                {"WhitSaturdays", "WhitSaturdays"},
                {"WhitSundays", "WhitSundays"},
                {"WhitMondays", "WhitMondays"},

            };

        }
        private NamedDateSetCollection _namedDateSets;
        private DateSetHelperSingleton _helper;
        private Dictionary<string, string> _dayNamesEng;
        private Dictionary<string, string> _dayNamesSwe;
        /// <summary>
        /// Points at one of the two tables above, chosen in the constructor. It is never copied.
        /// </summary>
        private Dictionary<string, string> _defaultNames;

    }
}
