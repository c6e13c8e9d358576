/*
 * Models date-set expressions as a tree that is evaluated against TimeCollections of calculation
 * periods, together with small string-builder classes that produce the argument text for date
 * element constructors. DateGreg is the concrete leaf holding a fixed start and end.
 * DateSetDeclare registers its expression under a name in a shared singleton registry when it is
 * constructed. DateSetNamed refers to a set by name and, unless a set was assigned to it directly,
 * fetches the target from that registry each time it is used. DateSetNAry holds an ordered operand
 * list and recurses into it for ids, name collection, text and equality, and DateSetAnd intersects
 * its operands one after another. The base class funnels LassoList, ListIntersect and the short
 * Enumerate overloads into the three-argument Enumerate, which subclasses override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace PRITANEX.Shared.DateSet
{
    /// <summary>
    /// Root of the expression tree. Subclasses must implement ExtendCalcPeriod, and any subclass
    /// that is enumerated must override the three-argument Enumerate, because every list-producing
    /// overload here ends up in that method.
    /// </summary>
    [XmlInclude(typeof(DateElement))]
    [XmlInclude(typeof(DateSetDuring))]
    [XmlInclude(typeof(DateSetDuringExclusive))]
    [XmlInclude(typeof(DateSetMeeting))]
    [XmlInclude(typeof(DateSetNamed))]
    [XmlInclude(typeof(DateSetAnd))]
    [XmlInclude(typeof(DateSetFinishing))]
    [XmlInclude(typeof(DateSetDuringInclusive))]
    [XmlInclude(typeof(DateSetDuringInclusiveList))]
    [XmlInclude(typeof(DateSetOr))]
    [XmlInclude(typeof(DateSetNot))]
    [XmlInclude(typeof(DateSetStarting))]
    [Serializable]
    public abstract class DateSet : IEquatable<DateSet>// To allow the DateSet class to be serialized to XML, we need to declare all sub-classes using the XmlInclude tags above
    {
        /// <summary>
        /// Evaluates the effect of a given DateSet on a calculation period. The effect is a 
        /// change of the length of the calculation period so that the calculation period
        /// matches the given DateSet. The new calculation period is returned.
        /// </summary>
        /// <param name="inverse">
        /// If false (normal mode) then the calculation period is extended so that it begins
        /// and/or ends when the given DateSet begins and/or ends. If two DateSets are included 
        /// in the calculation, only the earliest begin/end will cause the date set to be included.
        /// If true (inverse mode) then the calculation period is effected so that it does not
        /// begin/end when the given DateSet begins and/or ends. If two DateSets are included 
        /// in the calculation, only the latest begin/end will cause the date set to be excluded.
        /// </param>
        /// <param name="calcPeriod">
        /// TimeCollection containing one or multiple calculation periods
        /// </param>
        /// <returns>
        /// New TimeCollection, derived from the source containing re-sized calculation 
        /// periods, depending on the DateSet type and value of the second parameter.
        /// </returns>
        public abstract TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd);

        /// <summary>
        /// Default constructor, needed for the serialization.
        /// </summary>
        public DateSet()
        {
        }

        public virtual TimeCollection LassoList(TimeCollection window)
        {
            // Lasso results are merged unless the caller asks otherwise.
            return LassoList(window, true);
        }
        public virtual TimeCollection LassoList(TimeCollection window, bool mergeResult)
        {
            // Lasso mode: Enumerate is asked not to merge but to keep whole ranges. For a DateGreg
            // spanning 10–20 and a window entry 15–25, this yields 10–20, whereas ListIntersect
            // yields 15–20. Any merging is done below, once.
            TimeCollection retVal = Enumerate(window, false, true);
            if (mergeResult)
            {
                retVal = retVal.Merge();
            }
            return retVal;
        }
        public virtual TimeCollection ListIntersect(TimeCollection window)
        {
            // Intersection results are merged unless the caller asks otherwise.
            return ListIntersect(window, true);
        }
        public virtual TimeCollection ListIntersect(TimeCollection window, bool mergeResult)
        {
            // Non-lasso mode: each hit is clipped to the window entry it overlaps.
            TimeCollection retVal = Enumerate(window, false, false);
            if (mergeResult)
            {
                retVal = retVal.Merge();
            }
            return retVal;
        }
        public virtual TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod)
        {
            // With extendEnd false, DateGreg's normal mode only moves period starts earlier and
            // leaves the ends of the periods unchanged.
            return ExtendCalcPeriod(inverse, calcPeriod, false);
        }

        public virtual TimeCollection Enumerate(TimeCollection timeCollection)
        {
            // Defaults to merging on and lasso off. DateSetNamed forwards to this overload on the
            // set it refers to, so that set is always enumerated with these two flags.
            return Enumerate(timeCollection, true, false);
        }

        public virtual TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            // The message includes the runtime type, so a subclass that does not override
            // Enumerate fails with its own type name in the exception.
            string msg = string.Format("Method Enumerate(TimeCollection, mergeOperation, lassoOperation) not implemented for type {0}",  this.GetType().ToString());
            throw new NotImplementedException(msg);
        }

        public virtual string ToStringNoResolve()
        {
            // Default text; types whose ToString resolves named references override this to avoid
            // that resolution.
            return this.ToString();
        }

        public virtual string ToString(string indent)
        {
            // The base yields only the indent itself, so a subclass that does not override this
            // contributes just whitespace to indented output.
            return indent;
        }

        /// <summary>
        /// This is used to Compare two DateSets logically for parsing.
        /// </summary>
        /// <param name="ds">Type of Dateset being passed in</param>
        /// <returns>True if succeeds and False if fails</returns>
        public virtual bool Compare(DateSet ds)
        {
            // The base never reports a match; only overrides can return true.
            return false;
        }
        
        /// <summary>
        /// No-op for leaves; DateSetNamed fills in its id and containers forward the call to their
        /// operands.
        /// </summary>
        public virtual void UpdateNamedDateSetId()
        {
        }

        /// <summary>
        /// No-op here; only DateSetNamed overrides it, so this does not recurse through containers.
        /// </summary>
        public virtual void UpdateNamedDateSetName()
        {
        }

        public virtual List<DateSetNamed> GetDateSetNamed()
        {
            // Returns a fresh empty list, not null, so callers can AddRange the result of any node
            // without checks.
            return new List<DateSetNamed>();
        }

        public virtual bool Equals(DateSet other)
        {
            // Types that do not override this throw. Because it is a separate overload, it does
            // not replace object.Equals.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Leaf base for date elements. Its ExtendCalcPeriod throws, so only subclasses are meant to be
    /// evaluated. Its static factories turn argument wrappers into concrete element objects.
    /// </summary>
    [XmlInclude(typeof(DateGreg))]
    [XmlInclude(typeof(TimeInterval))]
    [Serializable]
    public class DateElement : DateSet
    {
        public DateElement()
        {
        }

        // Since the class DateElement is "virtual", it has no implementation of the function ExtendCalcPeriod.
        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd)
        {
            throw new NotImplementedException();
        }

        #region create new objects
        public static DateGreg CreateDateGreg(ISODateString isoDate)
        {
            // The ISO text goes unchanged to DateGreg, which parses it with ParseIso8601.
            return new DateGreg(isoDate.ISOString);
        }

        public static DateGreg CreateDateGregInclusive(ISODateString isoDateFrom, ISODateString isoDateTo)
        {
            // The six public Inclusive/Exclusive overloads differ only in which side is a date and
            // which is a duration. Each casts both parts to ISOBase and uses the private helper
            // below.
            return CreateDateGreg((ISOBase)isoDateFrom, (ISOBase)isoDateTo, true);
        }

        public static DateGreg CreateDateGregExclusive(ISODateString isoDateFrom, ISODateString isoDateTo)
        {
            return CreateDateGreg((ISOBase)isoDateFrom, (ISOBase)isoDateTo, false);
        }

        public static DateGreg CreateDateGregInclusive(ISODateString isoDateFrom, ISODurationString isoDuration)
        {
            return CreateDateGreg((ISOBase)isoDateFrom, (ISOBase)isoDuration, true);
        }

        public static DateGreg CreateDateGregExclusive(ISODateString isoDateFrom, ISODurationString isoDuration)
        {
            return CreateDateGreg((ISOBase)isoDateFrom, (ISOBase)isoDuration, false);
        }

        public static DateGreg CreateDateGregInclusive(ISODurationString isoDuration, ISODateString isoDateTo)
        {
            return CreateDateGreg((ISOBase)isoDuration, (ISOBase)isoDateTo, true);
        }

        public static DateGreg CreateDateGregExclusive(ISODurationString isoDuration, ISODateString isoDateTo)
        {
            return CreateDateGreg((ISOBase)isoDuration, (ISOBase)isoDateTo, false);
        }

        private static DateGreg CreateDateGreg(ISOBase isoDateFrom, ISOBase isoDateTo, bool inclusive)
        {
            string strISOTP;
            // Builds a single period string of the form from, separator, to, then parses it. For a
            // start date and duration "P1D" in inclusive mode, the result is the start text
            // followed by ParseIso8601.SeparatorInclusive and "P1D".
            strISOTP = isoDateFrom.ISOString;
            // The flag only chooses which of the two ParseIso8601 separators joins the parts;
            // interpreting the bounds is left to the parser.
            if (inclusive)
            {
                strISOTP += ParseIso8601.SeparatorInclusive;
            }
            else
            {
                strISOTP += ParseIso8601.SeparatorExclusive;
            }
            strISOTP += isoDateTo.ISOString;
            return new DateGreg(strISOTP);
        }

        public static MSec CreateMSec(NumberArgument arg)
        {
            // The factories below wrap the argument's text into the matching constructor. Checking
            // the format of that text happens inside those constructors.
            return new MSec(arg.Argument);
        }

        public static HMin CreateHMin(NumberArgument arg)
        {
            return new HMin(arg.Argument);
        }

        public static DHour CreateDHour(NumberArgument arg)
        {
            return new DHour(arg.Argument);
        }

        public static WDay CreateWDay(WeekDayArgument arg)
        {
            return new WDay(arg.Argument);
        }

        public static MDay CreateMDay(NumberArgument arg)
        {
            return new MDay(arg.Argument);
        }

        public static MDay CreateMDay(NumberStringArgument arg)
        {
            // MDay accepts three argument shapes (plain number, number with string, number with
            // number). Each is passed on as text in the same way.
            return new MDay(arg.Argument);
        }

        public static MDay CreateMDay(NumberNumberArgument arg)
        {
            return new MDay(arg.Argument);
        }

        public static YDay CreateYDay(NumberStringArgument arg)
        {
            return new YDay(arg.Argument);
        }

        public static YDay CreateYDay(NumberNumberArgument arg)
        {
            return new YDay(arg.Argument);
        }

        public static YWeek CreateYWeek(NumberArgument arg)
        {
            return new YWeek(arg.Argument);
        }

        public static YMonth CreateYMonth(MonthArgument arg)
        {
            return new YMonth(arg.Argument);
        }

        public static Sec CreateSec(NumberArgument arg)
        {
            return new Sec(arg.Argument);
        }

        public static Sec CreateSec(ISODurationString duration, NumberArgument arg)
        {
            // The duration overloads pass the ISO duration text next to the number text, to the
            // two-argument constructor.
            return new Sec(duration.ISOString, arg.Argument);
        }

        public static Min CreateMin(NumberArgument arg)
        {
            return new Min(arg.Argument);
        }

        public static Min CreateMin(ISODurationString duration, NumberArgument arg)
        {
            return new Min(duration.ISOString, arg.Argument);
        }

        public static Hour CreateHour(NumberArgument arg)
        {
            return new Hour(arg.Argument);
        }

        public static Hour CreateHour(ISODurationString duration, NumberArgument arg)
        {
            return new Hour(duration.ISOString, arg.Argument);
        }

        public static Day CreateDay(NumberArgument arg)
        {
            return new Day(arg.Argument);
        }

        public static Day CreateDay(ISODurationString duration, NumberArgument arg)
        {
            return new Day(duration.ISOString, arg.Argument);
        }

        public static Week CreateWeek(NumberArgument arg)
        {
            return new Week(arg.Argument);
        }

        public static Week CreateWeek(ISODurationString duration, NumberArgument arg)
        {
            return new Week(duration.ISOString, arg.Argument);
        }

        public static Month CreateMonth(NumberArgument arg)
        {
            return new Month(arg.Argument);
        }

        public static Month CreateMonth(ISODurationString duration, NumberArgument arg)
        {
            return new Month(duration.ISOString, arg.Argument);
        }

        public static Year CreateYear(NumberArgument arg)
        {
            return new Year(arg.Argument);
        }

        public static Year CreateYear(ISODurationString duration, NumberArgument arg)
        {
            return new Year(duration.ISOString, arg.Argument);
        }
        #endregion create new objects
    }
    /// <summary>
    /// Holds argument text that is fixed at construction; the field starts as an empty string
    /// before the constructor assigns it.
    /// </summary>
    public class StringArgument
    {
        private string argument = string.Empty;
        public StringArgument(string arg)
        {
            argument = arg;
        }

        public string Argument
        {
            get { return argument; }
        }

        public static StringArgument CreateStringArgument_Arg(string arg)
        {
            return new StringArgument(arg);
        }

        public static StringArgument CreateStringArgument_Args(params string[] args)
        {
            // Joins the items with ", " (comma and space), and an empty array yields an empty
            // string. Because the check uses the length of the text built so far, leading empty
            // items add no separator: ("", "Mon") becomes "Mon".
            string strArg = string.Empty;
            foreach (string arg in args)
            {
                if (strArg.Length == 0)
                {
                    strArg += arg;
                }
                else
                {
                    strArg += ", " + arg;
                }
            }
            return new StringArgument(strArg);
        }

        protected static StringArgument CreateStringArgument_FromTo(string from, string to, bool inclusive)
        {
            // Protected so the month and weekday builders can reuse the from/separator/to format
            // for plain strings.
            string strArg = from + (inclusive ? ParseIso8601.SeparatorInclusive : ParseIso8601.SeparatorExclusive) + to;
            return new StringArgument(strArg);
        }
    }

    public class MonthArgument : StringArgument
    {
        public MonthArgument(string arg) : base(arg) { }

        public static MonthArgument CreateMonthArgument_Arg(int monthNo)
        {
            // The month number is turned into a name by DateNamesAbbreviation; numbers outside its
            // range are handled by that class.
            DateNamesAbbreviation dates = new DateNamesAbbreviation();
            return new MonthArgument(dates.MonthNo2Name(monthNo));
        }

        public static MonthArgument CreateMonthArgument_Args(params int[] monthNos)
        {
            // Joins names with "," and no space, unlike the string overload further down, which
            // joins with ", ".
            string strArg = string.Empty;
            MonthArgument subArg;
            foreach (int arg in monthNos)
            {
                subArg = CreateMonthArgument_Arg(arg);
                if (strArg.Length == 0)
                {
                    strArg = subArg.Argument;
                }
                else
                {
                    strArg = strArg + "," + subArg.Argument;
                }
            }
            return new MonthArgument(strArg);
        }

        public static MonthArgument CreateMonthArgument_FromToInclusive(int fromMonthNo, int toMonthNo)
        {
            return CreateMonthArgument_FromTo(fromMonthNo, toMonthNo, true);
        }

        public static MonthArgument CreateMonthArgument_FromToExclusive(int fromMonthNo, int toMonthNo)
        {
            return CreateMonthArgument_FromTo(fromMonthNo, toMonthNo, false);
        }

        private static MonthArgument CreateMonthArgument_FromTo(int fromMonthNo, int toMonthNo, bool inclusive)
        {
            // Both month numbers are converted to names before they are joined with the inclusive
            // or exclusive separator.
            DateNamesAbbreviation dates = new DateNamesAbbreviation();
            string from = dates.MonthNo2Name(fromMonthNo);
            string to = dates.MonthNo2Name(toMonthNo);

            string strArg = from + (inclusive ? ParseIso8601.SeparatorInclusive : ParseIso8601.SeparatorExclusive) + to;
            return new MonthArgument(strArg);
        }

        public static MonthArgument CreateMonthArgument_Arg(string month)
        {
            // The text is stored as given, without converting or checking the month name.
            return new MonthArgument(month);
        }

        public static MonthArgument CreateMonthArgument_Args(params string[] months)
        {
            // Reuses StringArgument's ", " join, so joining names from strings and from numbers
            // gives differently spaced text.
            StringArgument subArg = StringArgument.CreateStringArgument_Args(months);
            return new MonthArgument(subArg.Argument);
        }

        public static MonthArgument CreateMonthArgument_FromToInclusive(string from, string to)
        {
            return CreateMonthArgument_FromTo(from, to, true);
        }

        public static MonthArgument CreateMonthArgument_FromToExclusive(string from, string to)
        {
            return CreateMonthArgument_FromTo(from, to, false);
        }

        private static MonthArgument CreateMonthArgument_FromTo(string from, string to, bool inclusive)
        {
            // Reuses StringArgument's from/separator/to format and rewraps the text as a
            // MonthArgument.
            StringArgument subArg = StringArgument.CreateStringArgument_FromTo(from, to, inclusive);
            return new MonthArgument(subArg.Argument);
        }
    }

    /// <summary>
    /// Weekday text built either from names taken verbatim or from ISO day numbers converted to
    /// names.
    /// </summary>
    public class WeekDayArgument : StringArgument
    {
        public WeekDayArgument(string arg) : base(arg) { }

        public static WeekDayArgument CreateWeekDayArgument_Arg(string weekDay)
        {
            return new WeekDayArgument(weekDay);
        }

        public static WeekDayArgument CreateWeekDayArgument_Arg(int isoDayOfWeek)
        {
            DateNamesAbbreviation dates = new DateNamesAbbreviation();
            // The ISO day number is mapped to a name by DateNamesAbbreviation.
            return new WeekDayArgument(dates.IsoDayNo2DayName(isoDayOfWeek));
        }

        public static WeekDayArgument CreateWeekDayArgument_Arg(WeekDayEnum weekDay)
        {
            // The enum value is cast to int and treated as an ISO day number, so WeekDayEnum
            // values must match that numbering.
            return CreateWeekDayArgument_Arg((int)weekDay);
        }

        public static WeekDayArgument CreateWeekDayArgument_Args(params int[] isoDaysOfWeek)
        {
            // Joins with "," and no space, like the numeric month builder.
            string strArg = string.Empty;
            WeekDayArgument subArg;
            foreach (int arg in isoDaysOfWeek)
            {
                subArg = CreateWeekDayArgument_Arg(arg);
                if (strArg.Length == 0)
                {
                    strArg = subArg.Argument;
                }
                else
                {
                    strArg = strArg + "," + subArg.Argument;
                }
            }
            return new WeekDayArgument(strArg);
        }

        public static WeekDayArgument CreateWeekDayArgument_Args(params string[] weekDays)
        {
            // The string overload joins with ", " through StringArgument.
            StringArgument subArg = StringArgument.CreateStringArgument_Args(weekDays);
            return new WeekDayArgument(subArg.Argument);
        }

        public static WeekDayArgument CreateWeekDayArgument_FromToInclusive(string from, string to)
        {
            return CreateWeekDayArgument_FromTo(from, to, true);
        }

        public static WeekDayArgument CreateWeekDayArgument_FromToExclusive(string from, string to)
        {
            return CreateWeekDayArgument_FromTo(from, to, false);
        }

        private static WeekDayArgument CreateWeekDayArgument_FromTo(string from, string to, bool inclusive)
        {
            // Same from/separator/to format as the month builder, applied to the weekday strings
            // unchanged.
            StringArgument subArg = StringArgument.CreateStringArgument_FromTo(from, to, inclusive);
            return new WeekDayArgument(subArg.Argument);
        }
    }

    /// <summary>
    /// Text for a numbered occurrence of a weekday, built from a count and an ISO day number.
    /// </summary>
    public class NumberNumberArgument
    {
        private string argument;
        public NumberNumberArgument(string s)
        {
            argument = s;
        }

        public string Argument
        {
            get { return argument; }
        }

        public static NumberNumberArgument CreateNumberNumberArgument(int dayInXOfISOWeekNo, int ISOdayOfWeek)
        {
            DateNamesAbbreviation dates = new DateNamesAbbreviation();
            // The second number is converted to a day name before formatting.
            string dayName = dates.IsoDayNo2DayName(ISOdayOfWeek);
            // D2 pads the count to at least two digits: (3, day) gives "03" followed by the day
            // name, and 123 stays "123".
            string arg = string.Format("{0:D2}{1}", dayInXOfISOWeekNo, dayName);
            return new NumberNumberArgument(arg);
        }

        public static NumberNumberArgument CreateNumberNumberArgument(NumberNumber arg)
        {
            // NumberNumber.Name is an int, used here as the ISO day number.
            return CreateNumberNumberArgument(arg.Number, arg.Name);
        }

        public static NumberNumberArgument CreateNumberNumberArgument(params NumberNumber[] args)
        {
            // Items are joined with ", ". A call with exactly one NumberNumber binds to the
            // single-value overload above rather than to this params overload.
            string strArg = string.Empty;
            NumberNumberArgument subArg;
            foreach (NumberNumber arg in args)
            {
                subArg = CreateNumberNumberArgument(arg);
                if (strArg.Length == 0)
                {
                    strArg = subArg.Argument;
                }
                else
                {
                    strArg = strArg + ", " + subArg.Argument;
                }
            }
            return new NumberNumberArgument(strArg);
        }
    }

    /// <summary>
    /// Three-digit numeric text, optionally followed by a string suffix, and lists or ranges of
    /// such values.
    /// </summary>
    public class NumberStringArgument
    {
        private string argument;
        public NumberStringArgument(string s)
        {
            argument = s;
        }

        public string Argument
        {
            get { return argument; }
        }

        public static NumberStringArgument CreateNumberStringArgument_FromToInclusive(int from, int to)
        {
            // Delegates to NumberArgument so ranges use the same D3 padding and separators.
            NumberArgument subArg = NumberArgument.CreateNumberArgument_FromToInclusive(from, to);
            return new NumberStringArgument(subArg.Argument);
        }

        public static NumberStringArgument CreateNumberStringArgument_FromToExclusive(int from, int to)
        {
            NumberArgument subArg = NumberArgument.CreateNumberArgument_FromToExclusive(from, to);
            return new NumberStringArgument(subArg.Argument);
        }

        public static NumberStringArgument CreateNumberStringArgument_NArg(int n)
        {
            // D3 pads to three digits: 7 gives "007".
            return new NumberStringArgument(string.Format("{0:D3}", n));
        }

        public static NumberStringArgument CreateNumberStringArgument_NArgs(params int[] ns)
        {
            // Lists are built by NumberArgument, joined with ", ".
            NumberArgument subArg = NumberArgument.CreateNumberArgument_Args(ns);
            return new NumberStringArgument(subArg.Argument);
        }

        public static NumberStringArgument CreateNumberStringArgument_NSArg(NumberString nStr)
        {
            return CreateNumberStringArgument_NSArg(nStr.Number, nStr.Name);
        }


        public static NumberStringArgument CreateNumberStringArgument_NSArg(int n, string str)
        {
            // The number is padded and the string appended directly: (5, "X") gives "005X".
            return new NumberStringArgument(string.Format("{0:D3}{1}", n, str));
        }

        public static NumberStringArgument CreateNumberStringArgument_NSArgs(NumberString[] nStrs)
        {
            // Takes a plain array rather than params; a null array throws when the foreach starts.
            // Items are joined with ", ".
            string strArg = string.Empty;
            foreach (NumberString nStr in nStrs)
            {
                if (strArg.Length == 0)
                {
                    strArg = string.Format("{0:D3}{1}", nStr.Number, nStr.Name);
                }
                else
                {
                    strArg += ", " + string.Format("{0:D3}{1}", nStr.Number, nStr.Name);
                }
            }
            return new NumberStringArgument(strArg);
        }
    }

    /// <summary>
    /// Immutable pair of ints. The second value is exposed as Name and is read as an ISO day number
    /// by NumberNumberArgument.
    /// </summary>
    public class NumberNumber
    {
        private int n;
        int name;
        public NumberNumber(int n, int name)
        {
            this.n = n;
            this.name = name;
        }
        public int Number
        {
            get { return n; }
        }
        public int Name
        {
            get { return name; }
        }
    }
    /// <summary>
    /// Immutable pair of a number and a string suffix, consumed by NumberStringArgument.
    /// </summary>
    public class NumberString
    {
        private int n;
        private string name;
        public NumberString(int n, string name)
        {
            this.n = n;
            this.name = name;
        }
        public int Number
        {
            get { return n; }
        }
        public string Name
        {
            get { return name; }
        }
    }

    /// <summary>
    /// Three-digit numeric text, or lists and ranges of such values.
    /// </summary>
    public class NumberArgument
    {
        private string argument;
        public NumberArgument(string s)
        {
            argument = s;
        }

        public string Argument
        {
            get { return argument; }
        }

        public static NumberArgument CreateNumberArgument_Arg(int a)
        {
            return new NumberArgument(string.Format("{0:D3}", a));
        }

        public static NumberArgument CreateNumberArgument_Args(params int[] args)
        {
            // Each value is padded with D3 and joined with ", ": (1, 20) gives "001, 020".
            string strArg = string.Empty;
            foreach (int arg in args)
            {
                if (strArg.Length == 0)
                {
                    strArg += string.Format("{0:D3}", arg);
                }
                else
                {
                    strArg = strArg + ", " + string.Format("{0:D3}", arg);
                }
            }
            return new NumberArgument(strArg);
        }

        public static NumberArgument CreateNumberArgument_FromToInclusive(int from, int to)
        {
            return CreateNumberArgument_FromTo(from, to, true);
        }

        public static NumberArgument CreateNumberArgument_FromToExclusive(int from, int to)
        {
            return CreateNumberArgument_FromTo(from, to, false);
        }

        private static NumberArgument CreateNumberArgument_FromTo(int from, int to, bool inclusive)
        {
            // Both ends are padded: (1, 12, true) gives "001", SeparatorInclusive, "012".
            string strArg = string.Format("{0:D3}{1}{2:D3}", from, (inclusive ? ParseIso8601.SeparatorInclusive : ParseIso8601.SeparatorExclusive), to);
            return new NumberArgument(strArg);
        }
    }

    // ISO date: "YYYY-MM-DDTHH:MM:SS/YYYY-MM-DDTHH:MM:SS" 
    [Serializable]
    public class DateGreg : DateElement
    {
        public enum GregBorder
        {
            Border_None = 0,
            Border_Since,
            Border_Until
        };

        /// <summary>
        /// Start and end of the period; Length, equality and evaluation all read these two fields.
        /// </summary>
        private DateTime m_t0;
        private DateTime m_t1;

        public DateGreg()
        {
            // The parameterless form, used by XmlSerializer, spans the full DateTime range until
            // Start and End are set.
            m_t0 = DateTime.MinValue;
            m_t1 = DateTime.MaxValue;
        }

        public DateGreg(string isoDateStr)
        {
            // Both bounds come from ParseIso8601, so the period string format is defined entirely
            // by that parser.
            ParseIso8601 iso = new ParseIso8601(isoDateStr);
            m_t0 = iso.D0;
            m_t1 = iso.D1;
        }

        public DateTime Start
        {
            get { return m_t0; }
            set { m_t0 = value; }
        }
        public DateTime End
        {
            get { return m_t1; }
            set { m_t1 = value; }
        }
        public TimeSpan Length
        {
            // End minus Start; for a default instance this is the whole DateTime range.
            get { return m_t1.Subtract(m_t0); }
        }
        public override bool Equals(DateSet other)
        {
            // Equal only to another DateGreg with the same start and end. A null argument fails
            // the "is" test and yields false.
            if (other is DateGreg && m_t0 == (other as DateGreg).m_t0 && m_t1 == (other as DateGreg).m_t1)
            {
                return true;
            }
            return false;
        }

        public string D0
        {
            // Uses DateTime.ToString with the current culture, so the text of ToString varies with
            // culture.
            get { return m_t0.ToString(); }
        }

        public string D1
        {
            get { return m_t1.ToString(); }
        }

        public override string ToString()
        {
            return "DateGreg(" + D0 + ", " + D1 + ")";
        }

        public override string ToString(string ident)
        {
            // The indent is ignored; the result is the same single line as ToString().
            return "DateGreg(" + D0 + ", " + D1 + ")";
        }

        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod)
        {
            return ExtendCalcPeriod(inverse, calcPeriod, false);
        }
        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd)
        {
            // firstTime covers everything before this period's start, and lastTime everything
            // after its end. The inverse branch checks the period against these two spans.
            TimeEntry time = new TimeEntry(m_t0, m_t1);
            TimeEntry firstTime = new TimeEntry(DateTime.MinValue, time.D0);
            TimeEntry lastTime = new TimeEntry(time.D1, DateTime.MaxValue);
            TimeCollection calcPeriodResult = new TimeCollection();
            foreach (TimeEntry t in calcPeriod.List)
            {
                if (!inverse)
                {
                    // Normal mode: the start becomes the earlier of the two starts, and the end
                    // moves to this period's end only when extendEnd is set and the period ends
                    // earlier. For this period at 5–15 and t at 10–12, the result is 5–12, or 5–15
                    // with extendEnd.
                    calcPeriodResult.Add(new TimeEntry((time.D0 < t.D0 ? time.D0 : t.D0), (extendEnd && t.D1 < time.D1 ? time.D1 : t.D1)));
                }
                else
                {
                    // Inverse mode can add zero, one or two entries for each t, depending on
                    // whether TimeEntry.IsIntersecting reports overlap with the span before or
                    // after this period. A t meeting neither condition is dropped from the result.
                    if (time.IsIntersecting(firstTime))
                    {
                        // firstTime starts at DateTime.MinValue, so this test fails only when t
                        // also starts at MinValue; the new entry then runs from MinValue to t's
                        // end.
                        if (firstTime.D0 < t.D0)
                        {
                            calcPeriodResult.Add(new TimeEntry(firstTime.D0, t.D1));
                        }
                    }

                    if (time.IsIntersecting(lastTime))
                    {
                        // lastTime starts at this period's end, so this entry is added only when t
                        // begins after that end. It runs from this period's end to t's end.
                        if (lastTime.D0 < t.D0)
                        {
                            calcPeriodResult.Add(new TimeEntry(lastTime.D0, t.D1));
                        }
                    }
                }
            }
            return calcPeriodResult;
        }

        public TimeEntry TimeEntry
        {
            // Builds a new TimeEntry on each read, so changing it does not change Start or End.
            get { return new TimeEntry(m_t0, m_t1); }
        }

        /// <summary>
        /// Evaluates a TimeCollection containing calculation periods. If the calculation 
        /// period intersects the DateSet, the calculation period segment from the DateSet
        /// will be enumerated (kept) in the new calculation period if mergeOperation is
        /// set to false. If mergeOperation is set to true, the calculation segment will be
        /// merged and then enumerated.
        /// </summary>
        /// <param name="timeCollection">
        /// TimeCollection containing one or multiple calculation periods.
        /// </param>
        /// <param name="mergeOperation">
        /// If this parameter is set to true, merge operations will be performed on the result.
        /// </param>
        /// <param name="lassoOperation">
        /// If this parameter is set to true, the whole range of the DateGreg is added for
        /// each intersecting calculation period instead of the intersection only.
        /// </param>
        /// <returns>
        /// TimeCollection containing the intersecting calculation segment of DateGreg and the calculation periods.
        /// </returns>
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            TimeCollection triggerPeriods = new TimeCollection();

            // The period is built once and compared with every entry of the window.
            TimeEntry dateRange = new TimeEntry(m_t0, m_t1);

            foreach (TimeEntry calcPeriodEntry in timeCollection.List) 
            {
                // Entries that do not overlap contribute nothing, so an empty window or one with
                // no overlap gives an empty collection.
                if (calcPeriodEntry.IsIntersecting(dateRange))
                {
                    if (lassoOperation)
                    {
                        // Each overlapping window entry adds another copy of the full range, so
                        // two hits add the same range twice unless the result is merged.
                        triggerPeriods.Add(dateRange);
                    }
                    else
                    {
                        // Non-lasso mode keeps only the overlapping part of the window entry.
                        triggerPeriods.Add((dateRange).Intersect(calcPeriodEntry));
                    }
                }
            }

            if (mergeOperation)
            {
                return (triggerPeriods).Merge();
            }
            else
            {
                return triggerPeriods;
            }
        }
    }

    /// <summary>
    /// Reference a DateSet defined by a name.
    /// </summary>
    [Serializable]
    public class DateSetDeclare : DateSet
    {
        /// <summary>
        /// name is the key used in the shared registry, and m_expression is the set stored under
        /// it.
        /// </summary>
        private string name;
        private DateSet m_expression;

        public DateSetDeclare(string name, DateSet ds)
        {
            this.name = name;
            m_expression = ds;
            // Constructing a declaration registers it as a side effect: the expression is stored
            // in the shared singleton registry under this name, where DateSetNamed looks it up.
            DateSetHelperSingleton helper = DateSetHelperSingleton.Create();
            helper.NamedDateSet.SetNamedDateSet(this.name, m_expression);
        }

        public string Name
        {
            get { return name; }
        }

        public DateSet Expression
        {
            get { return m_expression; }
        }

        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd)
        {
            // A declaration is not itself evaluated; it throws for any call.
            throw new NotImplementedException("ExtendCalcPeriod - DateSetDeclare");
        }

        public override void UpdateNamedDateSetId()
        {
            // Forwards to the expression. UpdateNamedDateSetName is not overridden, so name
            // updates do not pass through a declaration.
            m_expression.UpdateNamedDateSetId();
        }

        public override List<DateSetNamed> GetDateSetNamed()
        {
            List<DateSetNamed> result = new List<DateSetNamed>();
            // Collects the named references inside the expression, not the declaration's own name.
            result.AddRange(m_expression.GetDateSetNamed());
            return result;
        }

        public override string ToStringNoResolve()
        {
            return "DateSetDeclare(" + name + "=" + m_expression.ToStringNoResolve() + ")";
        }

        public override string ToString()
        {
            return "DateSetDeclare(" + name + "=" + m_expression.ToString() + ")";
        }

        public override string ToString(string indent)
        {
            // Multi-line form: the expression is indented two more spaces and the lines end with
            // CRLF.
            return indent + "DateSetDeclare(" + name + "=\r\n" +
                m_expression.ToString(indent + "  ") + "\r\n" + indent + ")";
        }

        public override bool Equals(DateSet other)
        {
            // Both names and expressions must match. The expressions are compared through the
            // DateSet overload, which throws for expression types that do not override it.
            if (other is DateSetDeclare && name.Equals((other as DateSetDeclare).name) && m_expression.Equals((other as DateSetDeclare).m_expression))
            {
                return true;
            }
            return false;
        }

    }

    /// <summary>
    /// Refer a DateSet defined by a name.
    /// </summary>
    [Serializable]
    public class DateSetNamed : DateSet
    {
        /// <summary>
        /// Stays null until UpdateNamedDateSetId or the Id setter assigns it.
        /// </summary>
        private int? id;
        private string name;

        /// <summary>
        /// Set through ResolveDateSet and checked before the public ResolvedPeriods field.
        /// </summary>
        private DateSet resolvedDateSet;

        /// <summary>
        /// Public fallback target, used when resolvedDateSet is null.
        /// </summary>
        public DateSet ResolvedPeriods;


        public DateSetNamed()
        { }

        public DateSetNamed(string name)
        {
            this.name = name;
        }

        private DateSet GetDateSet()
        {
            // Lookup order: the directly resolved set, then ResolvedPeriods, then the shared
            // registry. The registry result is not stored, so each call repeats the lookup.
            if (resolvedDateSet != null)
            {
                return resolvedDateSet;
            } if (ResolvedPeriods != null)
            {
                return ResolvedPeriods;
            }
            DateSetHelperSingleton helper = DateSetHelperSingleton.Create();
            return helper.NamedDateSet.GetNamedDateSet(this);
        }

        public void ResolveDateSet(DateSet ds)
        {
            resolvedDateSet = ds;
        }

        public override void UpdateNamedDateSetId()
        {
            // The id is fetched only once; renaming later does not refresh it unless Id is cleared
            // first.
            if (!id.HasValue)
            {
                id = DateSetHelperSingleton.Create().NamedDateSet.GetNamedDateSetId(name);
            }
        }

        public override void UpdateNamedDateSetName()
        {
            if (id.HasValue == false)
            {
                // An id is required, so call UpdateNamedDateSetId or set Id beforehand, or this
                // throws ArgumentNullException.
                throw new ArgumentNullException();
            }
            // Overwrites the current name with the name the registry holds for the id.
            this.Name = DateSetHelperSingleton.Create().NamedDateSet.GetNamedDateSetName((int)id);
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int? Id
        {
            get { return id; }
            set { id = value; }
        }

        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd)
        {
            // Evaluation is delegated to whichever set GetDateSet finds at the moment of the call.
            return GetDateSet().ExtendCalcPeriod(inverse, calcPeriod, extendEnd);
        }

        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            if (mergeOperation)
            {
                // The target is enumerated through its single-argument overload, and the result is
                // merged again here when mergeOperation is set.
                return GetDateSet().Enumerate(timeCollection).Merge();
            }
            else
            {
                return GetDateSet().Enumerate(timeCollection);
            }
        }

        public override List<DateSetNamed> GetDateSetNamed()
        {
            // Returns only this reference; the set it resolves to is not searched for further
            // named references.
            return new List<DateSetNamed>() { this };
        }


        public override string ToString()
        {
            // Resolves the target before printing; ToStringNoResolve prints only the name and
            // needs no target.
            return "DateSetNamed(" + GetDateSet().ToString() + ")";
        }

        public override string ToStringNoResolve()
        {
            return "DateSetNamed(" + name + ")";
        }

        public override string ToString(string indent)
        {
            // Prints the name in quotes, then the resolved target indented two more spaces.
            return "DateSetNamed('" + Name.ToString() + "'\r\n" + indent + GetDateSet().ToString(indent + "  ") + "\r\n" + indent + ")";
        }

        public override bool Equals(DateSet other)
        {
            // Equality is by name only. A null or empty name never compares equal, not even with
            // itself.
            if (other is DateSetNamed && !string.IsNullOrEmpty(name) && 
                !string.IsNullOrEmpty((other as DateSetNamed).name) && name.Equals((other as DateSetNamed).name))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Handle manipulation of multiple operands. 
    /// </summary>
    [XmlInclude(typeof(DateSetAnd))]
    [XmlInclude(typeof(DateSetOr))]
    [Serializable]
    public abstract class DateSetNAry : DateSet
    {
        /// <summary>
        /// Operands in insertion order; the order counts for equality and for the text output.
        /// </summary>
        protected List<DateSet> m_expressions;

        public DateSetNAry()
        {
            // Starts with an empty list so Add and XmlSerializer can fill it.
            m_expressions = new List<DateSet>();
        }

        public DateSetNAry(params DateSet[] dateSetList)
        {
            m_expressions = new List<DateSet>();
            // The params array is copied into a new list, so later changes to the array do not
            // affect the operands.
            m_expressions.AddRange(dateSetList);
        }

        public override bool Equals(DateSet other)
        {
            // OperatorName must match, so a DateSetAnd never equals a DateSetOr with the same
            // operands.
            if (other is DateSetNAry && this.OperatorName.Equals((other as DateSetNAry).OperatorName))
            {
                if (m_expressions.Count != (other as DateSetNAry).m_expressions.Count)
                {
                    return false;
                }
                // The comparison is pairwise and order-sensitive: And(a, b) does not equal And(b,
                // a).
                for (int i = 0; i < m_expressions.Count; i++)
                {
                    DateSet ds = m_expressions[i];
                    DateSet dsOther = (other as DateSetNAry).m_expressions[i];
                    if (!ds.Equals(dsOther))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public void Add(DateSet item)
        {
            m_expressions.Add(item);
        }

        public void Add(string named)
        {
            // Adds a reference by name, resolved later through DateSetNamed.
            m_expressions.Add(new DateSetNamed(named));
        }

        public void Add(DateSetDeclare ds)
        {
            // Adds only a named reference to the declaration; its expression was already
            // registered when the declaration was constructed.
            this.Add(ds.Name);
        }

        protected virtual string OperatorName
        {
            // Subclasses override this; it drives both equality and the text output.
            get { return "DateSetNAry"; }
        }

        public List<DateSet> Expressions
        {
            // Allow the list to be set for purposes of serialising/deserialising a DateSet from/to Xml files.
            get { return m_expressions; }
            // Replaces the whole list, as XmlSerializer does on load.
            set { m_expressions = value; }
        }

        public override void UpdateNamedDateSetId()
        {
            // Assigns ids to every named reference anywhere below this node, depth first.
            foreach (DateSet ds in m_expressions)
            {
                ds.UpdateNamedDateSetId();
            }
        }

        public override List<DateSetNamed> GetDateSetNamed()
        {
            // Flattens the named references of all operands in operand order; duplicates are kept.
            List<DateSetNamed> result = new List<DateSetNamed>();
            foreach (DateSet ds in m_expressions)
            {
                result.AddRange(ds.GetDateSetNamed());
            }
            return result;
        }

        public override string ToStringNoResolve()
        {
            string result = string.Empty;
            foreach (DateSet ds in m_expressions)
            {
                // If the first operand produces empty text, the next one is not preceded by ", ".
                if (string.IsNullOrEmpty(result))
                {
                    result = ds.ToStringNoResolve();
                }
                else
                {
                    result = result + ", " + ds.ToStringNoResolve();
                }
            }
            return OperatorName + "(" + result + ")";
        }

        public override string ToString()
        {
            string result = string.Empty;
            foreach (DateSet ds in m_expressions)
            {
                if (string.IsNullOrEmpty(result))
                {
                    // Same join as ToStringNoResolve, but named operands resolve their targets.
                    result = ds.ToString();
                }
                else
                {
                    result = result + ", " + ds.ToString();
                }
            }
            return OperatorName + "(" + result + ")";
        }

        public override string ToString(string indent)
        {
            string seperator = string.Empty;
            foreach (DateSet ds in m_expressions)
            {
                if (string.IsNullOrEmpty(seperator))
                {
                    // Each operand goes on its own line, indented two more spaces. Every line
                    // after the first is prefixed with the indent and ", ".
                    seperator = indent + ds.ToString(indent + "  ") + "\r\n";
                }
                else
                {
                    seperator = seperator + indent + ", " + ds.ToString(indent + "  ") + "\r\n";
                }
            }
            return OperatorName + "(\r\n" + seperator + indent + ")";
        }
    }

    /// <summary>
    /// Handle AND operation
    /// </summary>
    [Serializable]
    public class DateSetAnd : DateSetNAry
    {
        public DateSetAnd()
        {

        }
        /// <summary>
        /// Convenience form for a binary AND.
        /// </summary>
        public DateSetAnd(DateSet l, DateSet r) : base(new DateSet[] { l, r })
        {

        }

        public DateSetAnd(params DateSet[] dateSetList) : base(dateSetList)
        {

        }

        protected override string OperatorName
        {
            get { return "DateSetAnd"; }
        }

        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd)
        {
            TimeCollection result = new TimeCollection();
            TimeCollection ret;
            foreach (DateSet ds in m_expressions)
            {
                // Each operand extends the same input periods independently; nothing is fed from
                // one operand to the next.
                ret = ds.ExtendCalcPeriod(inverse, calcPeriod, extendEnd);
                result.Add(ret);
            }
            // All extended periods are gathered into one collection and merged.
            return result.Merge();
        }

        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            TimeCollection result = new TimeCollection();
            bool first = true;

            // The operands are rebuilt through AndEvalOrder.CreateNAryAnd and sorted by the
            // AndEvalOrder comparer. The sorted order decides which operand seeds the result and
            // which ones narrow it.
            List<DateSet> changedExpressions = AndEvalOrder.CreateNAryAnd(m_expressions);
            changedExpressions.Sort(new AndEvalOrder());
            foreach (DateSet expression in changedExpressions)
            {
                // TimeIntervals (non-anchored) cannot be and-ed.
                TimeInterval ti = expression as TimeInterval;
                // The check runs as each operand is reached, so an unanchored interval throws
                // before it is enumerated.
                if (ti != null && !ti.IsAnchored)
                {
                    throw new InvalidOperationException("Operator DateSetAnd doesn't support Un-Anchored TimeInterval operands.");
                }

                // The first operand seeds the result by enumerating the whole window. If the seed
                // is empty, the check below returns at once.
                if (result.IsEmpty && first != false)
                {
                    result = expression.Enumerate(timeCollection, mergeOperation, lassoOperation);
                    first = false;
                }
                else
                {
                    // The running result is merged before it is used as the left-hand side of the
                    // intersection.
                    TimeCollection lhsOperandMerged = result.Merge();
                    TimeCollection rhsOperandMerged;
                    if (lassoOperation)
                    {
                        // In lasso mode, each operand enumerates the original window so it reports
                        // whole ranges, which are then cut by the intersection below.
                        rhsOperandMerged = expression.Enumerate(timeCollection, mergeOperation, lassoOperation);
                    }
                    else
                    {
                        // Otherwise, each operand searches only inside the running result, which
                        // narrows the search step by step.
                        rhsOperandMerged = expression.Enumerate(lhsOperandMerged, mergeOperation, lassoOperation);
                    }
                    rhsOperandMerged = rhsOperandMerged.Merge();
                    // For example, with A giving 1–10 and B giving 4–6 inside it, the result
                    // becomes 4–6.
                    result = lhsOperandMerged.Intersect(rhsOperandMerged);
                }
                if (result.IsEmpty)
                {
                    // Stops as soon as the result is empty, so the remaining operands are never
                    // evaluated, and the empty collection is returned.
                    return result;
                }
            }
            if (mergeOperation)
            {
                // Each step's result came from Intersect; the final merge happens only on request.
                return result.Merge();
            }
            return result;
        }
    }
}
