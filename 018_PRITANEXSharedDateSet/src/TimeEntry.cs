/*
 * Holds a time span as a start instant d0 and an end instant d1, with inclusive, exclusive and
 * half-open overlap tests, gap distances, intersection, and subtraction done through
 * TimeCollection. It also slices the span into calendar-aligned years, months, ISO weeks, days,
 * hours and minutes, each list starting at the unit boundary on or before d0. Equality and hashing
 * use both endpoints. Neither constructor checks that d0 is not after d1.
 */
using System;

namespace PRITANEX.Shared.DateSet
{
  [Serializable]
  public struct TimeEntry
  {
    /// <summary>
    /// Both ends at MinValue; IsEmpty tests exactly this, so any entry built from two MinValue
    /// instants also counts as empty.
    /// </summary>
    public static readonly TimeEntry Empty = new TimeEntry(DateTime.MinValue, DateTime.MinValue);

    public TimeEntry(DateTime d0, DateTime d1)
    {
      this.d0 = d0;
      this.d1 = d1;
    }

    /// <summary>
    /// The end is whatever len.Add returns for d0.
    /// </summary>
    public TimeEntry(DateTime d0, TimeLen len)
    {
      this.d0 = d0;
      d1 = len.Add(d0);
    }

    /// <summary>
    /// Negative when d1 precedes d0, since nothing orders the endpoints.
    /// </summary>
    public TimeSpan Duration { get { return (d1.Subtract(d0)); } }

    public bool IsBackToBack(TimeEntry r)
    {
      // True only when one entry's start exactly equals the other's end, in either order;
      // overlapping but non-touching entries give false.
      if (d0==r.D1 || d1==r.D0)
        return true;
      return false;
    }

    public override string ToString()
    {
      String s = String.Format("<{0}, {1}>", this.d0.ToString(), D1.ToString());
      return (s);
    }

    /// <summary>
    /// Zero for a point within the inclusive bounds; otherwise the gap to the nearer endpoint, e.g.
    /// entry 10:00–12:00 and point 13:30 gives 1:30.
    /// </summary>
    public TimeSpan Distance(DateTime point)
    {
      if (IsIntersecting(point))
        return TimeSpan.Zero;
      if (point < D0)
        return D0.Subtract(point);
      else if (point >= D1)
        return point.Subtract(D1);
      throw(new InvalidProgramException());
    }

    /// <summary>
    /// The overlap test is half-open, so ranges that merely touch are caught by the equality check
    /// below and also give zero. Otherwise the gap runs from the earlier range's end to the later
    /// one's start, e.g. 10:00–12:00 against 14:00–15:00 gives 2:00.
    /// </summary>
    public TimeSpan Distance(DateTime d0, DateTime d1)
    {
      TimeEntry temp = new TimeEntry(d0, d1);
      if (IsIntersecting(temp))
        return TimeSpan.Zero;
      if ((D1==d0) || (D0==d1))
        return TimeSpan.Zero;
      if (D1 < d0)
        return d0.Subtract(D1);
      else
        return D0.Subtract(d1);
    }

    public bool IsEndAnchored{get { return (false); }}
    public bool IsEmpty{get { return (d0==DateTime.MinValue && d1==DateTime.MinValue); }}
    public DateTime D0{get { return d0; }}

    /// <summary>
    /// Endpoint-wise comparison, matching Equals and GetHashCode.
    /// </summary>
    public static bool operator==(TimeEntry l, TimeEntry r)
    {
      return (l.d0==r.d0 && l.d1==r.d1);
    }

    public static bool operator!=(TimeEntry l, TimeEntry r)
    {
      return (l==r)==false;
    }

    /// <summary>
    /// Both endpoints count as inside; the Exclusive variant below excludes them.
    /// </summary>
    public bool IsIntersecting(DateTime point)
    {
      if (point >= D0 && point <= D1)
        return true;
      return false;
    }

    public bool IsIntersectingExclusive(DateTime point)
    {
      if (point > D0 && point < D1)
        return true;
      return false;
    }

    /// <summary>
    /// Half-open: 10:00–12:00 and 12:00–14:00 do not intersect, because sharing only an endpoint is
    /// not overlap.
    /// </summary>
    public bool IsIntersecting(TimeEntry r)
    {
      if (D0 >= r.D1 || r.D0 >= D1)
        return false;
      return true;
    }

    /// <summary>
    /// Takes the later start and the earlier end. Overlap is not checked, so for disjoint inputs
    /// the result's start lies after its end.
    /// </summary>
    public TimeEntry Intersect (TimeEntry r)
    {
      DateTime d0= this.d0;
      DateTime d1= D1;
      if (this.d0 < r.D0)
        d0 = r.D0;
      if (D1 > r.D1)
        d1 = r.D1;
      return new TimeEntry(d0, d1);
    }

    /// <summary>
    /// Same construction as operator-: lop is intersected with rc.Inverse(tc), where tc wraps lop
    /// and rc wraps rop.
    /// </summary>
    public static TimeCollection Sub(TimeEntry lop, TimeEntry rop)
    {
      TimeCollection tc = new TimeCollection(new TimeEntry[] {lop});
      TimeCollection rc = new TimeCollection(new TimeEntry[] {rop});
      return tc.Intersect(rc.Inverse(tc));
    }

    public static TimeCollection operator- (TimeEntry lop, TimeEntry rop)
    {
      TimeCollection tc = new TimeCollection(new TimeEntry[] {lop});
      TimeCollection rc = new TimeCollection(new TimeEntry[] {rop});
      return tc.Intersect(rc.Inverse(tc));
    }

    /// <summary>
    /// Starts at 1 January of d0's year and adds each year whose 1 January falls before D1. For
    /// example, 2019-06-01 to 2021-01-01 gives 2019 and 2020. The quit flag stops stepping before
    /// AddYears would go past DateTime.MaxValue and throw.
    /// </summary>
    public System.Collections.Generic.List<int> YearList { 
      get {
        System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
        DateTime temp = new DateTime(d0.Year, 1, 1);
        bool quit=false;
        while (temp < D1 && quit==false){
          list.Add(temp.Year);
          if (temp > DateTime.MaxValue.AddYears(-1))
            quit = true;
          else
            temp=temp.AddYears(1);
        }
        return (list);
      }
    }

    public System.Collections.Generic.List<TimeEntry> MonthList { 
      get {
        System.Collections.Generic.List<TimeEntry> list = new System.Collections.Generic.List<TimeEntry>();
        // The first slice starts on the 1st of d0's month, so it can begin before D0.
        DateTime temp = new DateTime(d0.Year, d0.Month, 1);
        bool quit=false;
        while (temp < D1 && quit==false){
          list.Add(new TimeEntry(temp, new TimeLen(0, 1, 0, 0, 0, 0)));
          if (temp > DateTime.MaxValue.AddMonths(-1))
            quit = true;
          else
            temp=temp.AddMonths(1);
        }
        return (list);
      }
    }

    public System.Collections.Generic.List<TimeEntry> WeekList { 
      get {
        System.Collections.Generic.List<TimeEntry> list = new System.Collections.Generic.List<TimeEntry>();
        DateTime temp = d0;
        // Steps back to the start day of d0's ISO 8601 week, then advances seven days at a time.
        ISO8601Week isoTemp = new ISO8601Week(temp);
        temp = isoTemp.StartDay;

        bool quit=false;
        while (temp < D1 && quit==false){
          list.Add(new TimeEntry(temp, new TimeLen(1, 0, 0, 0, 0)));
          if (temp > DateTime.MaxValue.AddDays(-7))
            quit = true;
          else
            temp=temp.AddDays(7);
        }
        return (list);
      }
    }

    public System.Collections.Generic.List<TimeEntry> DayList { 
      get {
        System.Collections.Generic.List<TimeEntry> list = new System.Collections.Generic.List<TimeEntry>();
        // Truncates d0 to midnight, so the first day slice can begin before D0.
        DateTime temp = new DateTime(d0.Year, d0.Month, d0.Day);
        bool quit=false;
        while (temp < D1 && quit==false){
          list.Add(new TimeEntry(temp, new TimeLen(0, 0, 1, 0, 0, 0)));
          if (temp > DateTime.MaxValue.AddDays(-1))
            quit = true;
          else
            temp=temp.AddDays(1);
        }
        return (list);
      }
    }

    public System.Collections.Generic.List<TimeEntry> HourList { 
      get {
        System.Collections.Generic.List<TimeEntry> list = new System.Collections.Generic.List<TimeEntry>();
        // Day & time part of d0
        DateTime temp = new DateTime(d0.Year, d0.Month, d0.Day, d0.Hour, 0,0);
        bool quit=false;
        while (temp < D1 && quit==false){
          list.Add(new TimeEntry(temp, new TimeLen(0, 0, 1, 0, 0)));
          if (temp > DateTime.MaxValue.AddHours(-1))
            quit = true;
          else
            temp=temp.AddHours(1);
        }
        return (list);
      }
    }

    public System.Collections.Generic.List<TimeEntry> MinuteList { 
      get {
        System.Collections.Generic.List<TimeEntry> list = new System.Collections.Generic.List<TimeEntry>();
        // Day & time part of d0
        DateTime temp = new DateTime(d0.Year, d0.Month, d0.Day, d0.Hour, d0.Minute, 0);
        bool quit=false;
        while (temp < D1 && quit==false){
          list.Add(new TimeEntry(temp, new TimeLen(0, 0, 0, 1, 0)));
          if (temp > DateTime.MaxValue.AddMinutes(-1))
            quit = true;
          else
            temp=temp.AddMinutes(1);
        }
        return (list);
      }
    }

    public DateTime D1
    {
      get { return d1; }
    }

    public override bool Equals(object obj)
    {
      // False for null and for any other type.
      if (!(obj is TimeEntry))
        return false;
      TimeEntry r = (TimeEntry) obj;
      if (d0==r.d0 && d1==r.d1)
        return true;
      return false;
    }

    public override int GetHashCode()
    {
      // XOR of the two endpoint hashes, so swapped endpoints collide and every zero-length entry
      // hashes to 0.
      return d0.GetHashCode() ^ d1.GetHashCode();
    }

    private DateTime d0;
    private DateTime d1;
  }
}
