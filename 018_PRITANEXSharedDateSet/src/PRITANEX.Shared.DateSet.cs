/*
 * Models holidays, ISO 8601 weeks, compact ISO date strings and named date sets for a date-set
 * engine. PublicHolidays builds each holiday in one of two ways: as a recurring DateSet expression
 * (a fixed month-day, or a weekday limited to a seven-day window), or as a single DateGreg offset
 * from Easter Sunday, which an Easter instance computes once for one year. DateSetCached wraps
 * another DateSet and answers queries from a single enumeration over 2000–2050. ISO8601Week turns
 * a year and week number, or a date, into a seven-day range. ISODateString and ISODurationString
 * format strings, and the holiday getters pass the date strings to CreateDateGreg.
 */
namespace PRITANEX.Shared.DateSet
{
	using PRITANEX.Collections;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Diagnostics;
	using System.Text.RegularExpressions;
	using System.Xml.Serialization;

	/// <summary>
	/// Every property builds a new object on each read. The fixed-date ones are DateSet expressions
	/// that do not depend on the year, while the Easter-based ones are DateGreg values for the year
	/// passed to the constructor.
	/// </summary>
	public class PublicHolidays
	{
		/// <summary>
		/// Computed once per instance; every movable-feast property reads Easter Sunday from it.
		/// </summary>
		private Easter easter;

		/// <summary>
		/// The Easter constructor throws when the year is outside 1585–2099, so no instance exists
		/// for such years.
		/// </summary>
		public PublicHolidays (int year)
		{
			easter = new Easter (year);
		}


		/// <summary>
		/// A one-day set starting where month-day 1 and month 1 both match, that is 1 January of
		/// every year. The other fixed-date properties repeat this pattern with other day and month
		/// values.
		/// </summary>
		public DateSet NewYearsDay 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("1"), new YMonth("1")), new Day("1"));
			}
		}

		public DateSet DayAfterNewYearsDay 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("2"), new YMonth("1")), new Day("1"));
			}
		}


		public DateSet TwelfthNight 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("5"), new YMonth("1")), new Day("1"));
			}
		}

		public DateSet Epiphany 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("6"), new YMonth("1")), new Day("1"));
			}
		}

		public DateSet DayAfterEpiphany 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("7"), new YMonth("1")), new Day("1"));
			}
		}



		/// <summary>
		/// The Easter-based properties delegate to Easter, which offsets Easter Sunday by −3 to +2
		/// days.
		/// </summary>
		public DateGreg HolyThursday 
		{
			get {return easter.HolyThursday;}
		}

		public DateGreg GoodFriday 
		{
			get {return easter.GoodFriday;}
		}

		public DateGreg EasterEve 
		{
			get {return easter.EasterEve;}
		}

		public DateGreg EasterDay 
		{
			get {return easter.EasterDay;}
		}

		public DateGreg EasterMonday 
		{
			get {return easter.EasterMonday;}
		}

		public DateGreg DayAfterEaster 
		{
			get {return easter.DayAfterEaster;}
		}



		public DateSet WalpurgisNight 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("30"), new YMonth("4")), new Day("1"));
			}
		}


		public DateSet FirstMay 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("1"), new YMonth("5")), new Day("1"));
			}
		}





		/// <summary>
		/// These properties take offsets from Easter Sunday: 38, 39 and 40 days for the Ascension
		/// group and 48 to 51 for the Whit days. For 2024, Easter on 31 March plus 39 days gives 9
		/// May.
		/// </summary>
		public DateGreg DayBeforeAscensionDay
		{
			get 
			{
				DateTime d =easter.EasterDayDateTime.AddDays(38);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}

		public DateGreg AscensionDay
		{
			get 
			{
				DateTime d =easter.EasterDayDateTime.AddDays(39);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}

		public DateGreg DayAfterAscensionDay
		{
			get 
			{
				DateTime d =easter.EasterDayDateTime.AddDays(40);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}


		/// <summary>
		/// For 2024, 31 March plus 48 days gives 18 May, and plus 49 gives 19 May for WhitSunDay.
		/// </summary>
		public DateGreg WhitSaturDay 
		{
			get 
			{
				DateTime d =easter.EasterDayDateTime.AddDays(48);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}

		public DateGreg WhitSunDay 
		{
			get 
			{
				DateTime d =easter.EasterDayDateTime.AddDays(49);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}

		/// <summary>
		/// A DateGreg is returned through a DateSet-typed property here; it is still one date in
		/// the constructor's year.
		/// </summary>
		public DateSet WhitMonDay
		{
			get 
			{
				DateTime d =easter.EasterDayDateTime.AddDays(50);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}

		public DateSet DayAfterWhitMonDay
		{
			get 
			{
				DateTime d =easter.EasterDayDateTime.AddDays(51);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}


		public DateSet DayBeforeNationalDay 
		{
			get
			{
				// Intersects a one-day set on 5 June with a second DateSetStarting built from
				// year-day 1 of 2005 and Year("50"), so only the days both sets share remain. The
				// next two properties use 6 and 7 June with the same second operand.
				return new DateSetAnd (
					new DateSetStarting (new DateSetAnd(new MDay("5"), new YMonth("jun")), new Day("1")),
					new DateSetStarting (new DateSetAnd(new YDay("1"), new DateGreg("2005")), new Year("50")));
			}
		}



		public DateSet NationalDay 
		{
			get
			{
				return new DateSetAnd (
					new DateSetStarting (new DateSetAnd(new MDay("6"), new YMonth("jun")), new Day("1")),
					new DateSetStarting (new DateSetAnd(new YDay("1"), new DateGreg("2005")), new Year("50")));
			}
		}


		public DateSet DayAfterNationalDay 
		{
			get
			{
				return new DateSetAnd (
					new DateSetStarting (new DateSetAnd(new MDay("7"), new YMonth("6")), new Day("1")),
					new DateSetStarting (new DateSetAnd(new YDay("1"), new DateGreg("2005")), new Year("50")));
			}
		}


		public DateSet MidsummerEve 
		{
			get
			{
				// Friday from 00:00 up to, but not including, Saturday 00:00, which covers the
				// whole Friday.
				DateSetAnd fr = new DateSetAnd(new WDay("fr"), new DHour("0"), new HMin("0"));

                // Intersected with 19–25 June inclusive. Those seven consecutive days always
                // contain exactly one Friday, so the result is one day per year; in 2024 that is
                // 21 June.
                return new DateSetAnd (
					new DateSetDuringExclusive(
					fr,
					new DateSetAnd(new WDay("sa"), new DHour("0"),new HMin("0"))),
					new DateSetDuringInclusive(
					new DateSetAnd(new MDay("19"), new YMonth("jun")),
					new DateSetAnd(new MDay("25"), new YMonth("jun"))));
			}
		}


		public DateSet MidsummerDay 
		{
			get
			{
				// Same construction for the Saturday inside 20–26 June; in 2024 this gives 22
				// June.
				DateSetAnd sa = new DateSetAnd(new WDay("sa"), new DHour("0"), new HMin("0"));

                return new DateSetAnd ( 
					new DateSetDuringExclusive(
						sa,
						new DateSetAnd(new WDay("su"), new DHour("0"), new HMin("0"))),
					new DateSetDuringInclusive(
						new DateSetAnd(new MDay("20"), new YMonth("jun")),
						new DateSetAnd(new MDay("26"), new YMonth("jun"))));
			}
		}





		public DateSet DayBeforeAllHallowsDay 
		{
			get
			{
				// The window runs from 30 October to 5 November and crosses the month boundary;
				// its seven days hold exactly one Friday.
				DateSetAnd fr = new DateSetAnd(new WDay("fr"), new DHour("0"), new HMin("0"));


				return new DateSetAnd (
					new DateSetDuringExclusive(
						fr,
						new DateSetAnd(new WDay("sa"), new DHour("0"), new HMin("0"))),
					new DateSetDuringInclusive(
						new DateSetAnd(new MDay("30"), new YMonth("10")),
						new DateSetAnd(new MDay("5"), new YMonth("11"))));
			}
		}




		public DateSet AllHallowsDay 
		{
			get
			{
				// Saturday within 31 October to 6 November; in 2024 this gives 2 November.
				DateSetAnd sa = new DateSetAnd(new WDay("sa"), new DHour("0"), new HMin("0"));
                                
                return new DateSetAnd ( 
					new DateSetDuringExclusive(
						sa,
						new DateSetAnd(new WDay("su"), new DHour("0"),new HMin("0"))),
					new DateSetDuringInclusive(
						new DateSetAnd(new MDay("31"), new YMonth("10")),
						new DateSetAnd(new MDay("6"), new YMonth("11"))));
			}
		}









		public DateSet ChristmasEve 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("24"), new YMonth("12")), new Day("1"));
			}
		}

		public DateSet ChristmasDay 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("25"), new YMonth("12")), new Day("1"));
			}
		}

		public DateSet BoxingDay 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("26"), new YMonth("12")), new Day("1"));
			}

		}

		public DateSet DayAfterChristmas 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("27"), new YMonth("12")), new Day("1"));
			}
		}


		public DateSet NewYearsEve 
		{
			get
			{
				return new DateSetStarting (new DateSetAnd(new MDay("31"), new YMonth("12")), new Day("1"));
			}
		}

	}





	/// <summary>
	/// Computes the Gregorian Easter Sunday once, in the constructor, and exposes nearby days as
	/// DateGreg values built from yyyyMMdd strings.
	/// </summary>
	public class Easter
	{
		private DateTime easterDay;
        private int year;


		public Easter(int year)
		{
            this.year = year;
            // Years outside the range throw a plain Exception before any arithmetic is done.
            if (year < 1585 || year > 2099)
                throw new Exception("Easter not possible to calcualte before year 1585 or after year 2099.");
/*
            1. Use the remainder of dividing the year by 19.
            2. Use the year divided by 100
            3. Use the century divided by 4 to calculate the Gregorian Leap Correction.
            4. Use the century's remainder of dividing 100 by 4.
            5. Calculate the Metonic Cycle data.
            6. Find the first Paschal Full Moon to use.
            7. Advance it to the Sunday.
*/
            int yearRes = year % 19 + 1;
            // All divisions below are integer divisions. For 2024, yearRes is 2024 % 19 + 1 = 11
            // and this value is 20 + 1 = 21.
            int yearDiv100 = year / 100 + 1;
            // For 2024: 3 * 21 / 4 − 12 = 15 − 12 = 3.
            int gregCorrDiv4 = 3 * yearDiv100 / 4 - 12;
            // For 2024: (8 * 21 + 5) / 25 − 5 = 6 − 5 = 1.
            int metCDiv25 = (8 * yearDiv100 + 5) / 25 - 5;
            // Its remainder mod 7 aligns day numbers with weekdays. For 2024: 10120 / 4 − 3 − 10 =
            // 2517.
            int sunday = 5 * year / 4 - gregCorrDiv4 - 10;
            // For 2024: (121 + 20 + 1 − 3) % 30 = 139 % 30 = 19.
            int fullMoonSour = (11 * yearRes + 20 + metCDiv25 - gregCorrDiv4) % 30;
            // In C#, % keeps the sign of the dividend, so a negative remainder is shifted into the
            // range 0–29.
            if (fullMoonSour < 0)
                fullMoonSour += 30;
            // Raises the value 24, and the value 25 only when yearRes > 11, by one.
            if ((fullMoonSour == 25 && yearRes > 11) || fullMoonSour == 24)
                fullMoonSour += 1;
            // A day number counted from March, kept at 21 or more. For 2024: 44 − 19 = 25.
            int firstPFull = 44 - fullMoonSour;
            if (firstPFull < 21)
                firstPFull += 30;
            // Advance to the Paschal Full Moon Sunday                                                                      
            firstPFull = firstPFull + 7 - (sunday + firstPFull) % 7;
            int month;
            int day;
            // The advance above adds 1 to 7 days, so Sunday falls strictly after the full moon.
            // For 2024: 25 + 7 − (2517 + 25) % 7 = 31, which gives 31 March. For 2025 the result
            // is 51, which is over 31 and gives 20 April.
            if (firstPFull > 31)
            {
                month = 4;
                day = firstPFull - 31;
            }
            else
            {
                month = 3;
                day = firstPFull;
            }
            easterDay = new DateTime(year, month, day);
		}


		/// <summary>
		/// PublicHolidays reads this raw DateTime to apply the Ascension and Whit offsets.
		/// </summary>
		public DateTime EasterDayDateTime
		{
			get {return easterDay;}
		}


		/// <summary>
		/// For 2024, 31 March minus 3 days formats as "20240328" before CreateDateGreg parses it.
		/// </summary>
		public DateGreg HolyThursday 
		{
			get 
			{
				DateTime d =easterDay.AddDays(-3);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}

		public DateGreg GoodFriday 
		{
			get 
			{
				DateTime d =easterDay.AddDays(-2);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}

		public DateGreg EasterEve 
		{
			get 
			{
				DateTime d =easterDay.AddDays(-1);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}

		public DateGreg EasterDay 
		{
			get 
			{
				DateTime d =easterDay.AddDays(0);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}

		public DateGreg EasterMonday 
		{
			get 
			{
				DateTime d =easterDay.AddDays(1);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}





		public DateGreg DayAfterEaster 
		{
			get 
			{
				DateTime d =easterDay.AddDays(2);
				return DateElement.CreateDateGreg(ISODateString.DP_YMD(d.Year, d.Month, d.Day));
			}
		}



	}





	/// <summary>
	/// Wraps a DateSet and serves queries from one enumeration of the base set over 2000-01-01 to
	/// 2050-12-31. Results therefore only come from what that enumeration returned for the preload
	/// range.
	/// </summary>
	public class DateSetCached : DateSet
	{
		/// <summary>
		/// Two lazily built forms of the same enumeration: a tree for single-range queries and a
		/// flat collection for multi-range ones. volatile makes the unlocked null checks see a
		/// fully assigned reference.
		/// </summary>
		private volatile TimeIntervalTree treeResult = null;
		private volatile TimeCollection listResult = null;


		private DateSet baseSet;
		private string name;

		private static readonly DateTime preloadRangeStart = new DateTime (2000, 1, 1);
		private static readonly DateTime preloadRangeEnd =  new DateTime (2050, 12, 31);

		/// <summary>
		/// A single lock guards both caches, so building one blocks a caller building the other.
		/// </summary>
		private object enumerationLock = new object ();

		public DateSetCached (DateSet baseSet, string name)
		{
			this.baseSet = baseSet;
			this.name = name;
		}

		public string Name 
		{
			get 
			{
				return name;
			}
		}


		/// <summary>
		/// mergeOperation and lassoOperation are not used. A collection with exactly one range
		/// takes the tree path; any other count, including zero, goes through the list's Intersect.
		/// </summary>
		public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
		{
			TimeCollection returnTimeCollection;
			if (timeCollection.List.Count ==1)
			{
				EnsureTree();
				returnTimeCollection = new TimeCollection();
				TimeEntry range = timeCollection.List[0];
				// Each hit is clipped to the query bounds. For example, a cached 08:00–17:00
				// interval queried with 12:00–20:00 yields 12:00–17:00.
				returnTimeCollection.List.AddRange (treeResult.Intersect (range.D0, range.D1).Select (
					i => new TimeEntry (i.Start < range.D0 ? range.D0 : i.Start, i.End > range.D1 ? range.D1 : i.End)));
			}
			else
			{
				EnsureList();
				returnTimeCollection = listResult.Intersect (timeCollection);
			}
			return returnTimeCollection;
		}

		/// <summary>
		/// Double-checked locking: the outer check skips the lock once the tree exists, and the
		/// inner check stops a thread that waited on the lock from enumerating a second time.
		/// </summary>
		private void EnsureTree()
		{
			if (treeResult == null)
			{
				lock (enumerationLock)
				{
					if (treeResult == null)
					{
						// Enumerates the whole preload range with mergeOperation true and
						// lassoOperation false, the same call EnsureList makes.
						List<TimeEntry > list = baseSet.Enumerate(new TimeCollection (preloadRangeStart, preloadRangeEnd), true, false).List;
						treeResult = new TimeIntervalTree (list.Select (
							i => new TreeInterval () {Start = i.D0, End = i.D1}));
					}
				}
			}
		}

		private void EnsureList()
		{
			if (listResult == null)
			{
				lock (enumerationLock)
				{
					if (listResult == null)
					{
						listResult = baseSet.Enumerate (
							new TimeCollection (preloadRangeStart, preloadRangeEnd), true, false);
					}
				}
			}
		}

		/// <summary>
		/// Returns calcPeriod unchanged, whatever inverse and extendEnd are.
		/// </summary>
		public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd)
		{
			return calcPeriod;
		}



		/// <summary>
		/// Because of the Conditional attribute, calls to this method compile only when DEBUG is
		/// defined. It compares a tree-path result with the list path for the same range and throws
		/// InvalidOperationException on any difference; as a side effect it builds the list cache.
		/// </summary>
		[Conditional("DEBUG")]
		private void AssertValidTree(TimeCollection treeResult, TimeCollection range)
		{
			EnsureList();
			if (!Compare (treeResult, listResult.Intersect (range)))
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Order matters: the collections are equal only when they have the same count and each
		/// index has identical D0 and D1. The first difference writes one console line and returns
		/// false.
		/// </summary>
		private static bool Compare (TimeCollection a, TimeCollection b)
		{
			if (a.List.Count != b.List.Count)
			{
				Console.WriteLine ("Number of intervals differ in tree vs. list evaluation.");
				return false;
			}
			for (int i = 0; i < a.List.Count; i++)
			{
				if (a.List[i].D0 != b.List[i].D0 || a.List[i].D1 != b.List[i].D1)
				{
					Console.WriteLine ("Interval differ in tree vs. list evaluation.");
					return false;
				}
			}
			return true;
		}
	}









	// light weight class
	[Serializable]
	[XmlInclude (typeof(OrdinalUnit))]
	public class OrdinalNumber
	{
		/// <summary>
		/// Equals(OrdinalNumber) compares only this value, and ToString prints it as, for example,
		/// "&lt;3&gt;".
		/// </summary>
		private int pos;

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor; here Pos starts at 0.
		/// </summary>
		public OrdinalNumber ()
		{
		}

		public OrdinalNumber (int pos)
		{
			this.pos = pos;
		}

		public int Pos 
		{
			get {return pos;}
			set {pos = value;}
		}


		/// <summary>
		/// This is an overload, not an override of object.Equals, so code using default equality
		/// still compares references. A null argument throws NullReferenceException.
		/// </summary>
		public bool Equals(OrdinalNumber other)
		{
			return pos == other.pos;
		}

		public override string ToString ()
		{
			return "<" + pos.ToString() + ">";
		}
	}


	/// <summary>
	/// Adds a unit to the position; ToString gives, for example, "&lt;3, 2&gt;" for position 3 and
	/// unit 2.
	/// </summary>
	[Serializable]
	public class OrdinalUnit : OrdinalNumber
	{
		private int unit;

		public OrdinalUnit ()
		{
		}


		public OrdinalUnit (int ordinalNumber, int unit) : base (ordinalNumber)
		{
			this.unit = unit;
		}
 
		public int Unit
		{
			get {return unit;}
			set {unit = value;}
		}

		/// <summary>
		/// This overload is chosen only when the argument's static type is OrdinalUnit; it requires
		/// both unit and position to match.
		/// </summary>
		public bool Equals(OrdinalUnit other)
		{
			return unit == other.unit && base.Equals (other);
		}

		public override string ToString ()
		{
			return "<" + Pos.ToString() + ", " + unit.ToString () + ">";
		}
	}


	/// <summary>
	/// Pairs an ordinal with a length. The constructor used decides whether the ordinal is plain or
	/// carries a unit, and XmlInclude lets XmlSerializer handle NameEntry wherever IntervalEntry is
	/// declared.
	/// </summary>
	[Serializable]
	[XmlInclude (typeof(NameEntry))]
	public class IntervalEntry
	{
		private OrdinalNumber n;
		private int len;

		/// <summary>
		/// The ordinal stays null until OrdinalNumber is set, and Pos, Equals and ToString all
		/// dereference it.
		/// </summary>
		public IntervalEntry ()
		{
		}

		public IntervalEntry (int n, int len)
		{
			this.n = new OrdinalNumber (n);
			this.len = len;
		}


		public IntervalEntry (int n, int unit, int len)
		{
			this.n = new OrdinalUnit (n, unit);
			this.len = len;
		}


		/// <summary>
		/// When both ordinals carry units, unit and position are compared. Otherwise
		/// OrdinalNumber.Equals compares position only, so an OrdinalUnit(3, 2) and a plain 3 with
		/// the same Len count as equal.
		/// </summary>
		public bool Equals(IntervalEntry other)
		{
			OrdinalUnit u = n as OrdinalUnit;
			OrdinalUnit ou = other.n as OrdinalUnit;
			bool sameOrdinal = (u != null && ou != null) ? u.Equals (ou) : n.Equals (other.n);
			if (sameOrdinal && len == other.Len)
				return true;
			else
				return false;
		}


		public bool IsUnit
		{
			get 
			{
				if  (! (n is OrdinalUnit))
					return false;
				else
					return true;
			}
		}


		/// <summary>
		/// Throws a plain Exception for a plain ordinal; check IsUnit first.
		/// </summary>
		public int Unit
		{
			get 
			{
				if (n is OrdinalUnit)
				{
					OrdinalUnit o = (OrdinalUnit) n;
					return o.Unit;
				}
				else
					throw new Exception ("No OrdinalUnit.");
			}
		}

	
		public int Pos
		{
			get {return n.Pos;}
		}


		public int Len
		{
			get {return len;}
			set {len = value;}
		}
		


		public OrdinalNumber OrdinalNumber
		{
			get {return n;}
			set {n = value;}
		}


		/// <summary>
		/// For example, IntervalEntry(3, 2, 5) prints "&lt;&lt;3, 2&gt;, 5&gt;".
		/// </summary>
		public override string ToString ()
		{
			return "<" + n.ToString() + ", " + len.ToString () + ">";
		}
	}


	// light weight class
	[Serializable]
	public class NameEntry : IntervalEntry
	{
		private string name;


		public NameEntry ()
		{
		}



		public NameEntry (string name, int n, int len) : base(n, len)
		{
			this.name = name;
		}

		public NameEntry (string name, int n, int unit, int len) : base(n, unit, len)
		{
			this.name = name;
		}


		public string Name 
		{
			get {return name;}
			set {name = value;}
		}



		/// <summary>
		/// Calls name.Equals, so this instance needs a non-null name; the ordinal and length are
		/// compared through IntervalEntry.Equals.
		/// </summary>
		public bool Equals(NameEntry other)
		{
			if (name.Equals (other.name) && base.Equals (other))
				return true;
			else
				return false;
		}



		public override string ToString ()
		{
			// For example, NameEntry("x", 3, 5) prints "<x, <<3>, 5>>".
			return "<" + name + ", " + base.ToString () + ">";
		}

	}

    public class NrOfxIny
    {
        public static int WeeksInYear(int year)
        {
            // Returns 0 for every year.
            return 0;
        }



    }




	/// <summary>
	/// A week stored as start and end dates, built either from a year and week number or from any
	/// date inside the week. Init loads the calendar and week rules from a culture, and the helpers
	/// throw unless the rules are FirstFourDayWeek with Monday first.
	/// </summary>
	public class ISO8601Week
	{
		private DateTime startDay;
		private DateTime endDay;
		private System.Globalization.Calendar isoCalender;
		private CalendarWeekRule calenderWeekRule;
		private DayOfWeek firstDayOfWeek;

		/// <summary>
		/// A year has 53 weeks when 1 January is a Thursday, or is a Wednesday in a leap year. Both
		/// 2015 (Thursday) and 2020 (leap year, Wednesday) give 53.
		/// </summary>
		public static int NrOfWeeksInYear (int year, CalendarWeekRule cwr, DayOfWeek firstDayOfWeek)
		{
			if (cwr != CalendarWeekRule.FirstFourDayWeek || firstDayOfWeek != DayOfWeek.Monday)
				throw new Exception ("Unsupported week rules.");

			bool isLeap = DateTime.IsLeapYear (year);
			DayOfWeek d = new DateTime (year, 1, 1).DayOfWeek;

			if (d == DayOfWeek.Thursday || (isLeap && d == DayOfWeek.Wednesday))
				return 53;
			else
				return 52;
		}



		public static int WeekNr (int year, int month, int day, Calendar calendar, CalendarWeekRule cwr, DayOfWeek firstDayOfWeek)
		{
			return WeekNr(new DateTime (year, month, day), calendar, cwr, firstDayOfWeek);
		}


		public static int WeekNr (DateTime d, Calendar calendar, CalendarWeekRule cwr, DayOfWeek firstDayOfWeek)
		{
			if (cwr != CalendarWeekRule.FirstFourDayWeek || firstDayOfWeek != DayOfWeek.Monday)
				throw new Exception ("Unsupported week rules.");
			// GetWeekOfYear gives 53 for late-December days that this rule places in the next
			// year's week 1, so week 53 is re-checked against 1 January of the following year.
			int wnr= calendar.GetWeekOfYear (d, cwr, firstDayOfWeek);
			// 2024-12-30 first gives 53, but 2025-01-01 gives 1, so the method returns 1.
			// 2020-12-31 gives 53, and 2021-01-01 also gives 53, so 53 is kept.
			if (wnr == 53)
			{
				DateTime d2 = new DateTime (d.Year + 1, 1, 1);
				return calendar.GetWeekOfYear (d2, cwr, firstDayOfWeek);
			}
			else
				return wnr;
		}







		/// <summary>
		/// Init must run first, because SetStartEnd reads the calendar fields it sets.
		/// </summary>
		public ISO8601Week (int year, int weekNo)
		{
			Init();
			SetStartEnd (year, weekNo);
		}
		
		public ISO8601Week (DateTime dayInWeek)
		{
			Init();
			WeekNr (dayInWeek, isoCalender, calenderWeekRule, firstDayOfWeek);
            DateTime d = dayInWeek.Date;
            // .Date drops the time of day, then the date is moved back by DayDiff's count; endDay
            // is six days later, and both are at midnight.
            startDay = d.AddDays(-DayDiff(firstDayOfWeek, DayOfWeek.Monday, d.DayOfWeek));
            endDay = startDay.AddDays(6);
		}


		public DateTime StartDay
		{
			get {return startDay;}
		}

		public DateTime EndDay
		{
			get {return endDay;}
		}

		
		private void Init()
		{
			// The culture supplies the calendar, the first weekday and the week rule. WeekNr and
			// DayDiff throw unless these are FirstFourDayWeek and Monday.
			CultureInfo cultureInfo = new CultureInfo (1053);
			isoCalender = cultureInfo.Calendar;
			firstDayOfWeek = cultureInfo.DateTimeFormat.FirstDayOfWeek;
			calenderWeekRule = cultureInfo.DateTimeFormat.CalendarWeekRule;
		}

		/// <summary>
		/// Throws unless the week starts on Monday; note the arguments are handed to DiffDayOfWeek
		/// in the order (d1, d0).
		/// </summary>
		private int DayDiff(DayOfWeek firstDayOfWeek, DayOfWeek d0, DayOfWeek d1)
		{
			if (firstDayOfWeek == DayOfWeek.Monday)
				return ConvertDateTime2DateSet.DiffDayOfWeek(d1, d0);
			else
				throw new Exception ("Only monday is supported as first day of week.");
		}



        private void SetStartEnd(int year, int week)
        {
            // 4 January is the anchor and must be in week 1; otherwise IOS8601WeekException is
            // thrown.
            DateTime d = new DateTime(year, 1, 4);
            int w = WeekNr(d, isoCalender, calenderWeekRule, firstDayOfWeek);
            if (w != 1)
                throw new IOS8601WeekException("Den fjärde januari är inte vecka 1. (Felaktigt antagande.)"); 
            w = week;
            // A week below 1 counts back from the end of the year: in a 52-week year, −1 becomes
            // 52 + (−1) + 1 = 52.
            if (w < 1)
            {
                int nrOfWeeks = NrOfWeeksInYear(year, calenderWeekRule, firstDayOfWeek);
                w = nrOfWeeks + w + 1;
            }
            // This lands on 4 January's weekday in the target week. For 2024 week 10, 4 January
            // plus 63 days is Thursday 7 March, and the step back gives Monday 4 March.
            d = d.AddDays((w-1) * 7);
            startDay = d.AddDays(-DayDiff(firstDayOfWeek, DayOfWeek.Monday, d.DayOfWeek));
            endDay = startDay.AddDays(6);
        }

	}






	/// <summary>
	/// Thrown by SetStartEnd when 4 January is not week 1.
	/// </summary>
	public class IOS8601WeekException : ApplicationException
	{
		public IOS8601WeekException(string message) : base(message)
		{
		}
	}








    public class ISOBase
    {
        private string isoDateString;
        public ISOBase(string iso)
        {
            isoDateString = iso;
        }

        public string ISOString
        {
            get { return isoDateString; }
        }

    }

    public class ISODateString : ISOBase
    {
        public ISODateString(string iso)
            : base(iso)
        { }

        /// <summary>
        /// D4 and D2 pad with zeros but never truncate. DP_YMD(2024, 3, 31) gives "20240331", and
        /// DP_YMDTHM(2024, 3, 31, 9, 5) gives "20240331T0905".
        /// </summary>
        public static ISODateString DP_Y(int year)
        {
            return new ISODateString(string.Format("{0:D4}", year));
        }

        public static ISODateString DP_YM(int year, int month)
        {
            return new ISODateString(string.Format("{0:D4}{1:D2}", year, month));
        }

        public static ISODateString DP_YMD(int year, int month, int day)
        {
            return new ISODateString(string.Format("{0:D4}{1:D2}{2:D2}", year, month, day));
        }

        public static ISODateString DP_YMDTH(int year, int month, int day, int hour)
        {
            return new ISODateString(string.Format("{0:D4}{1:D2}{2:D2}T{3:D2}", year, month, day, hour));
        }

        public static ISODateString DP_YMDTHM(int year, int month, int day, int hour, int minute)
        {
            return new ISODateString(string.Format("{0:D4}{1:D2}{2:D2}T{3:D2}{4:D2}", year, month, day, hour, minute));
        }

        public static ISODateString DP_YMDTHMS(int year, int month, int day, int hour, int minute, int second)
        {
            return new ISODateString(string.Format("{0:D4}{1:D2}{2:D2}T{3:D2}{4:D2}{5:D2}", year, month, day, hour, minute, second));
        }

        /// <summary>
        /// Week forms use a literal W. For example, DP_YWD(2024, 10, 1) gives "2024W101", with the
        /// weekday as a single digit.
        /// </summary>
        public static ISODateString DP_YW(int year, int week)
        {
            return new ISODateString(string.Format("{0:D4}W{1:D2}", year, week));
        }

        public static ISODateString DP_YWD(int year, int week, int dayOfWeek)
        {
            return new ISODateString(string.Format("{0:D4}W{1:D2}{2:D1}", year, week, dayOfWeek));
        }

        public static ISODateString DP_YWDTH(int year, int week, int dayOfWeek, int hour)
        {
            return new ISODateString(string.Format("{0:D4}W{1:D2}{2:D1}T{3:D2}", year, week, dayOfWeek, hour));
        }

        public static ISODateString DP_YWDTHM(int year, int week, int dayOfWeek, int hour, int minute)
        {
            return new ISODateString(string.Format("{0:D4}W{1:D2}{2:D1}T{3:D2}{4:D2}", year, week, dayOfWeek, hour, minute));
        }

        public static ISODateString DP_YWDTHMS(int year, int week, int dayOfWeek, int hour, int minute, int second)
        {
            return new ISODateString(string.Format("{0:D4}W{1:D2}{2:D1}T{3:D2}{4:D2}{5:D2}", year, week, dayOfWeek, hour, minute, second));
        }

    }




    public class ISODurationString : ISOBase
    {
        public ISODurationString(string iso)
            : base(iso)
        { }

        /// <summary>
        /// Each value is padded to at least two digits, so DP_PYMD(1, 2, 3) gives "P01Y02M03D". The
        /// T separates minutes from months: DP_PMin(30) gives "PT30M" while DP_PM(30) gives "P30M".
        /// </summary>
        public static ISODurationString DP_PY(int year)
        {
            return new ISODurationString(string.Format("P{0:D2}Y", year));
        }

        public static ISODurationString DP_PM(int month)
        {
            return new ISODurationString(string.Format("P{0:D2}M", month));
        }

        public static ISODurationString DP_PW(int week)
        {
            return new ISODurationString(string.Format("P{0:D2}W", week));
        }

        public static ISODurationString DP_PD(int day)
        {
            return new ISODurationString(string.Format("P{0:D2}D", day));
        }

        public static ISODurationString DP_PH(int hour)
        {
            return new ISODurationString(string.Format("PT{0:D2}H", hour));
        }

        public static ISODurationString DP_PMin(int minute)
        {
            return new ISODurationString(string.Format("PT{0:D2}M", minute));
        }

        public static ISODurationString DP_PS(int second)
        {
            return new ISODurationString(string.Format("PT{0:D2}S", second));
        }

        public static ISODurationString DP_PYM(int year, int month)
        {
            return new ISODurationString(string.Format("P{0:D2}Y{1:D2}M", year, month));
        }

        public static ISODurationString DP_PYMD(int year, int month, int day)
        {
            return new ISODurationString(string.Format("P{0:D2}Y{1:D2}M{2:D2}D", year, month, day));
        }

        public static ISODurationString DP_PYMDTH(int year, int month, int day, int hour)
        {
            return new ISODurationString(string.Format("P{0:D2}Y{1:D2}M{2:D2}DT{3:D2}H", year, month, day, hour));
        }

        public static ISODurationString DP_PYMDTHM(int year, int month, int day, int hour, int minute)
        {
            return new ISODurationString(string.Format("P{0:D2}Y{1:D2}M{2:D2}DT{3:D2}H{4:D2}M", year, month, day, hour, minute));
        }

        public static ISODurationString DP_PYMDTHMS(int year, int month, int day, int hour, int minute, int second)
        {
            return new ISODurationString(string.Format("P{0:D2}Y{1:D2}M{2:D2}DT{3:D2}H{4:D2}M{5:D2}S", year, month, day, hour, minute, second));
        }
    }



	/// <summary>
	/// Keeps three maps: name to set, plus id to name and name to id. Sets and ids are registered
	/// in separate calls, so a name may have a set but no id. Adding a duplicate key throws
	/// ArgumentException from Dictionary.Add.
	/// </summary>
	public class NamedDateSetCollection : INamedDateSet
	{
        private Dictionary<string, DateSet> collection;
        private Dictionary<int, string> id2Name;
        private Dictionary<string, int> name2Id;

		public NamedDateSetCollection()
		{
            collection = new Dictionary<string, DateSet>();
            id2Name = new Dictionary<int, string>();
            name2Id = new Dictionary<string, int>();
		}

		public void SetNamedDateSet (string name, DateSet dateSet)
		{
            collection.Add(name, dateSet);
		}

		public IEnumerable<string> GetSetNames ()
		{
			// Returns the live Keys view; adding or removing sets while it is being enumerated
			// throws InvalidOperationException.
			return collection.Keys;
		}

		public DateSet GetNamedDateSet (string name)
		{
			// Throws KeyNotFoundException for an unknown name.
			return collection[name];
		}

        public DateSet GetNamedDateSet(DateSetNamed namedDateSet)
        {
            string name = namedDateSet.Name;
            // When Id has a value it takes priority over Name, and the id must already be
            // registered.
            if (namedDateSet.Id.HasValue)
                name = id2Name[(int)namedDateSet.Id];
            return collection[name];
        }

        /// <summary>
        /// Writes both id maps together; GetNamedDateSet(DateSetNamed) and Rename rely on them
        /// matching.
        /// </summary>
        public void SetNamedDateSetId(string name, int id)
        {
            name2Id.Add(name, id);
            id2Name.Add(id, name);
        }

        public int? GetNamedDateSetId(string name)
        {
            if (name2Id.ContainsKey(name))
                return name2Id[name];
            return null;
        }

        /// <summary>
        /// The name must have both a set and an id, or KeyNotFoundException is thrown before
        /// anything changes. Renaming a name to itself passes the check and re-adds the same
        /// entries.
        /// </summary>
        public void Rename(string oldName, string newName)
        {
            DateSet d = collection[oldName];
            int id = name2Id[oldName];
            if (oldName != newName && (collection.ContainsKey(newName) || name2Id.ContainsKey(newName)))
                throw new ArgumentException("A date set with this name already exists.", "newName");
            collection.Remove(oldName);
            name2Id.Remove(oldName);
            id2Name.Remove(id);
            // The set and its id are re-added under the new name. If newName is already in use,
            // the check above throws before the old entries are removed.
            SetNamedDateSet(newName, d);
            SetNamedDateSetId(newName, id);
        }

        public string GetNamedDateSetName(int id)
        {
            return id2Name[id];
        }
    }





    public class ParseIso8601Base
    {
        /// <summary>
        /// A leading 'P' selects the duration parser and anything else the date-time parser. An
        /// empty string throws IndexOutOfRangeException.
        /// </summary>
        public static ParseIso8601Base CreateParser(string iso)
        {
            if (iso[0] == 'P')
                return new ParseIso8601Duration(iso);
            else
                return new ParseIso8601DateTime(iso);
        }

        /// <summary>
        /// Starts as true until a caller changes it.
        /// </summary>
        private bool inclusive = true;

        protected string GetGroup(Match regEx, string groupName)
        {
            // A group name that did not take part in the match, or is not defined in the pattern,
            // yields an unsuccessful group, so the method returns null.
            if (regEx.Groups[groupName].Success)
                return regEx.Groups[groupName].Value;
            return null;
        }


        public bool IsInclusive
        {
            get { return inclusive; }
            set { inclusive = value; }
        }



        #region fields

        /// <summary>
        /// Raw captured digit strings, where null means the component is absent. They are protected
        /// so derived parsers can fill them.
        /// </summary>
        protected string year;
        protected string month;
        protected string week;
        protected string weekDay;
        protected string yearDay;
        protected string day;
        protected string hour;
        protected string minute;
        protected string second;

        #endregion


        #region helper methods

        protected bool IsYear
        {
            get { return year != null; }
        }

        /// <summary>
        /// An absent component returns 0, which looks the same as an explicit zero; use the
        /// matching Is property to tell them apart. The same holds for every getter below.
        /// int.Parse throws on non-digits or on values beyond the int range.
        /// </summary>
        protected int Year
        {
            get
            {
                if (!IsYear)
                    return 0;
                return int.Parse(year);
            }
        }

        protected bool IsMonth
        {
            get { return month != null; }
        }

        protected int Month
        {
            get
            {
                if (!IsMonth)
                    return 0;
                return int.Parse(month);
            }
        }

        protected bool IsWeek
        {
            get { return week != null; }
        }

        protected int Week
        {
            get
            {
                if (!IsWeek)
                    return 0;
                return int.Parse(week);
            }
        }

        protected bool IsWeekDay
        {
            get { return weekDay != null; }
        }

        protected int WeekDay
        {
            get
            {
                if (!IsWeekDay)
                    return 0;
                return int.Parse(weekDay);
            }
        }

        protected bool IsYearDay
        {
            get { return yearDay != null; }
        }

        protected int YearDay
        {
            get
            {
                if (!IsYearDay)
                    return 0;
                return int.Parse(yearDay);
            }
        }

        protected bool IsDay
        {
            get { return day != null; }
        }

        protected int Day
        {
            get
            {
                if (!IsDay)
                    return 0;
                return int.Parse(day);
            }
        }

        protected bool IsHour
        {
            get { return hour != null; }
        }

        protected int Hour
        {
            get
            {
                if (!IsHour)
                    return 0;
                return int.Parse(hour);
            }
        }

        protected bool IsMinute
        {
            get { return minute != null; }
        }

        protected int Minute
        {
            get
            {
                if (!IsMinute)
                    return 0;
                return int.Parse(minute);
            }
        }

        protected bool IsSecond
        {
            get { return second != null; }
        }

        protected int Second
        {
            get
            {
                if (!IsSecond)
                    return 0;
                return int.Parse(second);
            }
        }

        #endregion
    }
}
