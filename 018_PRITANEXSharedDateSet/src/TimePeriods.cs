/*
 * Turns input time ranges into the sub-ranges a schedule element selects. Each concrete
 * constructor fixes a unit length, a cycle length and two flags, and parses its argument into a
 * list of IntervalEntry positions and lengths. Enumerate then walks every entry of an input
 * TimeCollection and emits the matching slices, either clipped to that entry or, in lasso mode,
 * left whole, with an optional Merge at the end. The base Enumerate serves Sec, Min, Hour and Day,
 * while MSec, HMin, DHour, WDay, MDay, YDay, YWeek and YMonth override it to place positions
 * inside calendar minutes, hours, days, weeks, months or years. ExtendCalcPeriod widens a
 * calculation period by one cycle for cycled elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PRITANEX.Shared.DateSet
{
    /// <summary>
    /// XmlInclude lists each concrete subclass so XmlSerializer can write and read them through a
    /// TimeInterval-typed member; a new subclass needs its own entry here and a parameterless
    /// constructor.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(MDay))]
    [XmlInclude(typeof(YWeek))]
    [XmlInclude(typeof(YMonth))]
    [XmlInclude(typeof(Sec))]
    [XmlInclude(typeof(Min))]
    [XmlInclude(typeof(Hour))]
    [XmlInclude(typeof(Day))]
    [XmlInclude(typeof(WDay))]
    [XmlInclude(typeof(Month))]
    [XmlInclude(typeof(Year))]
    [XmlInclude(typeof(YDay))]
    [XmlInclude(typeof(Week))]
    [XmlInclude(typeof(MSec))]
    [XmlInclude(typeof(HMin))]
    [XmlInclude(typeof(DHour))]
    public abstract class TimeInterval : DateElement
    {
        /// <summary>
        /// Set by the constructors, exposed through IsAnchored and compared in Equals, but not read
        /// by any enumeration code here.
        /// </summary>
        private bool anchored;
        /// <summary>
        /// Length of one unit; for the single-argument Sec, Min, Hour and Day constructors it is
        /// multiplied by the argument's Pos in ProcessSingleArgument, so it then holds the whole
        /// span those elements emit per input entry.
        /// </summary>
        private TimeLen unitLen;
        /// <summary>
        /// Chooses between the cycled and plain branches of Enumerate and ExtendCalcPeriod, and
        /// between the long and short ToString forms.
        /// </summary>
        private bool cycle;
        /// <summary>
        /// Null for the single-argument Sec, Min, Hour and Day constructors; ToString,
        /// ExtendCalcPeriod and the base Enumerate read it only when the cycle flag is true.
        /// </summary>
        private TimeLen cycleLen;
        /// <summary>
        /// Filled by the derived constructors; Equals, Argument and every Enumerate read it
        /// directly, so an instance made with a parameterless constructor needs it set, for example
        /// by deserialization, before use.
        /// </summary>
        protected List<IntervalEntry> argumentIntervalList;

        public abstract string Name { get; }

        public List<IntervalEntry> ArgumentIntervalList
        {
            get { return argumentIntervalList; }
            set { argumentIntervalList = value; }
        }

        /// <summary>
        /// Parameterless constructor for XmlSerializer; every field keeps its default, including a
        /// null argument list.
        /// </summary>
        public TimeInterval()
        { }

        /// <summary>
        /// Stores the four settings only; the TSTimeSpan values go into TimeLen fields, and the
        /// argument list is left for the derived constructor to fill.
        /// </summary>
        public TimeInterval(
            bool anchored,
            TSTimeSpan unitLen,
            bool cycle,
            TSTimeSpan cycleLen)
        {
            this.anchored = anchored;
            this.unitLen = unitLen;
            this.cycle = cycle;
            this.cycleLen = cycleLen;
        }

        /// <summary>
        /// Equal only when Name, both flags and both lengths match and the argument lists hold
        /// equal IntervalEntry items in the same order; the same entries in a different order
        /// compare unequal.
        /// </summary>
        public override bool Equals(DateSet other)
        {
            if (other is TimeInterval &&
                Name.Equals((other as TimeInterval).Name) &&
                anchored == (other as TimeInterval).anchored &&
                unitLen == (other as TimeInterval).unitLen &&
                cycle == (other as TimeInterval).cycle &&
                cycleLen == (other as TimeInterval).cycleLen)
            {
                // Counts are compared first so the indexed loop below never reads past the end of
                // the other list.
                if (argumentIntervalList.Count !=
                    (other as TimeInterval).argumentIntervalList.Count) { return false; }

                for (int i = 0; i < argumentIntervalList.Count; i++)
                {
                    IntervalEntry iE1 = argumentIntervalList[i];
                    IntervalEntry iE2 = (other as TimeInterval).argumentIntervalList[i];
                    if (!iE1.Equals(iE2)) { return false; }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used by the single-argument Sec, Min, Hour and Day constructors. The argument must parse
        /// to exactly one entry, since zero or several both throw ArgumentOutOfRangeException. That
        /// entry's Pos then scales the unit length, so a Pos of 3 makes the unit three times its
        /// starting length.
        /// </summary>
        protected void ProcessSingleArgument(string argument)
        {
            ParseNumberList pN = new ParseNumberList(argument);
            if (pN.MatchList.Count != 1)
            { throw new ArgumentOutOfRangeException("argument", "No more than one value allowed."); }

            argumentIntervalList = pN.MatchList;
            IntervalEntry iE = argumentIntervalList[0];
            // After this line UnitLen is the full length that the plain branch of Enumerate cuts
            // from each input entry; the entry's Len is kept in the list but not used by that
            // branch.
            UnitLen *= iE.Pos;
        }

        //////////////////////////////////////////////////////////////////////////////////
        //  properties

        public bool IsAnchored { get { return anchored; } set { anchored = value; } }

        public bool IsCycle { get { return cycle; } set { cycle = value; } }

        public TimeLen UnitLen { get { return unitLen; } set { unitLen = value; } }

        public TimeLen CycleLen { get { return cycleLen; } set { cycleLen = value; } }

        /// <summary>
        /// Joins each entry's ToString with ", "; an empty list gives string.Empty, and entries a
        /// and b give "a, b".
        /// </summary>
        public string Argument
        {
            get
            {
                string output = string.Empty;
                foreach (IntervalEntry iE in argumentIntervalList)
                {
                    if (output == string.Empty)
                    { output = iE.ToString(); }
                    else
                    { output = output + ", " + iE.ToString(); }
                }
                return output;
            }
        }
       
        //////////////////////////////////////////////////////////////////////////////////
        //  public methods

        public override string ToString()
        {
            // Cycled elements append the cycle and unit lengths, each formatted with its label
            // string, after the argument text; plain ones show only Name(Argument).
            if (cycle) { return Name + "(" + Argument + ", "+cycleLen.ToString("Cycle len")+", "+unitLen.ToString("Unit len")+")"; }
            else { return Name + "(" + Argument + ")"; }
        }
        /// <summary>
        /// Produces the same text as ToString(); ident has no effect on the output.
        /// </summary>
        public override string ToString(string ident)
        {
            if (cycle) { return Name + "(" + Argument + ", " + cycleLen.ToString("Cycle len") + ", " + unitLen.ToString("Unit len") + ")"; }
            else { return Name + "(" + Argument + ")"; }
        }

        /// <summary>
        /// Delegates with extendEnd false, so only the start of each period can move.
        /// </summary>
        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod)
        { return ExtendCalcPeriod(inverse, calcPeriod, false); }

        /// <summary>
        /// Builds a new collection with one entry per input entry and leaves calcPeriod untouched.
        /// For cycled elements the start is taken back one cycle with CycleLen.Sub, and only in the
        /// non-inverse case with extendEnd set is the end pushed forward with CycleLen.Add. With a
        /// one-day cycle, [Jan 10, Jan 20) becomes [Jan 9, Jan 20), or [Jan 9, Jan 21) with
        /// extendEnd. Plain elements copy each entry unchanged.
        /// </summary>
        public override TimeCollection ExtendCalcPeriod(bool inverse, TimeCollection calcPeriod, bool extendEnd)
        {
            TimeCollection cps = new TimeCollection();
            foreach (TimeEntry cp in calcPeriod.List)
            {
                if (!inverse)
                {
                    if (cycle)
                    { cps.Add(new TimeEntry(CycleLen.Sub(cp.D0), extendEnd ? CycleLen.Add(cp.D1) : cp.D1)); }
                    else
                    { cps.Add(new TimeEntry(cp.D0, cp.D1)); }
                }
                else
                {
                    // The inverse path ignores extendEnd and moves only the start.
                    if (cycle)
                    { cps.Add(new TimeEntry(CycleLen.Sub(cp.D0), cp.D1)); }
                    else
                    { cps.Add(new TimeEntry(cp.D0, cp.D1)); }
                }
            }
            return cps;
        }

        /// <summary>
        /// Base enumeration for Sec, Min, Hour and Day. Cycled elements repeat the argument
        /// positions in every cycle laid over each input entry, and plain ones emit one unit-length
        /// slice per input entry. Entries anchored at the end are walked backwards from D1, the
        /// others forwards from D0.
        /// </summary>
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            TimeCollection output = new TimeCollection();
            if (IsCycle)
            {
                // Number of whole units per cycle, truncated by the int cast; with a one-day cycle
                // and a one-hour unit it is 24, so valid positions are 1 to 24 and anything else
                // throws below.
                int posLen = (int)(CycleLen / UnitLen);

                foreach (TimeEntry t0 in timeCollection.List)
                {
                    // End-anchored entries are filled from their end, laying cycles back from D1
                    // towards D0.
                    if (t0.IsEndAnchored)
                    {
                        DateTime peakT1 = t0.D1;
                        // tl is the start of the last cycle, one cycle length before the input
                        // end, and peakT1 is that cycle's end.
                        DateTime tl = CycleLen.Sub(peakT1);

                        DateTime t1 = t0.D0;
                        // Cycles step backwards until the current cycle ends at or before the
                        // input start. Example with a one-day cycle, a one-hour unit and an entry
                        // with Pos 23 and Len 1 over [Jan 1, Jan 3): the first pass uses cycle
                        // [Jan 2, Jan 3) and emits [Jan 2 22:00, 23:00), the second uses [Jan 1,
                        // Jan 2) and emits [Jan 1 22:00, 23:00), then peakT1 reaches Jan 1 and the
                        // loop stops.
                        while (t1 < peakT1)
                        {
                            foreach (IntervalEntry iE in argumentIntervalList)
                            {
                                // Positions are one-based, so Pos 1 starts at the cycle start. The
                                // range check runs for each entry in each cycle, so a bad position
                                // throws before anything is returned.
                                int posZeroBase = iE.Pos - 1;
                                if (posZeroBase < 0 || posZeroBase >= posLen)
                                { throw new ArgumentOutOfRangeException("posZeroBase"); }

                                // The slice starts posZeroBase units after the cycle start and is
                                // Len units long.
                                TimeLen tl1 = UnitLen * posZeroBase;
                                DateTime iEStart = tl1.Add(tl);
                                TimeLen tlunit = UnitLen * iE.Len;
                                TimeEntry t = new TimeEntry(iEStart, tlunit);

                                // sanity check
                                if (t.D1 < t1)
                                { continue; }
                                // Together with the test above, this drops slices that end before
                                // the input start or before the current cycle start.
                                if (t.D1 < tl)
                                { continue; }

                                // Unless lassoing, a slice that begins before the input start is
                                // cut to begin there; a slice that begins before the cycle start
                                // is cut to the cycle start whether or not lassoing.
                                if (t.D0 < t1 && !lassoOperation)
                                { t = new TimeEntry(t1, t.D1); }
                                if (t.D0 < tl)
                                { t = new TimeEntry(tl, t.D1); }
                                output.Add(t);
                            }
                            // Step one cycle back; peakT1 becomes the start of the cycle just
                            // handled, which is the end of the new one.
                            tl = CycleLen.Sub(tl);
                            peakT1 = CycleLen.Add(tl);
                        } // while (t1 < peakT1)
                    } // if (t0.IsEndAnchored)
                    else
                    {
                        // Start-anchored entries lay cycles forward from D0, with peakT0 the cycle
                        // start and peakT1 its end.
                        DateTime peakT0 = t0.D0;
                        DateTime peakT1 = CycleLen.Add(peakT0);

                        DateTime t1 = t0.D1;
                        // Cycles advance until one starts at or after the input end.
                        while (peakT0 < t1)
                        {
                            // Unless lassoing, the last cycle is cut at the input end, so slices
                            // are clipped there below. Example with a one-day cycle, a one-hour
                            // unit and an entry with Pos 3 and Len 2 over [Jan 1 00:00, Jan 2
                            // 12:00): the first cycle emits [Jan 1 02:00, 04:00), the second, cut
                            // to end at Jan 2 12:00, emits [Jan 2 02:00, 04:00), and a third
                            // starting Jan 3 is never entered.
                            if (t1 < peakT1 && !lassoOperation) { peakT1 = t1; }

                            foreach (IntervalEntry iE in argumentIntervalList)
                            {
                                // Same one-based position and range check as in the end-anchored
                                // branch.
                                int posZeroBase = iE.Pos - 1;
                                if (posZeroBase < 0 || posZeroBase >= posLen)
                                { throw new ArgumentOutOfRangeException("posZeroBase"); }

                                TimeLen tl1 = UnitLen * posZeroBase;
                                DateTime iEStart = tl1.Add(peakT0);
                                TimeLen tlunit = UnitLen * iE.Len;
                                TimeEntry t = new TimeEntry(iEStart, tlunit);

                                // sanity check
                                if (peakT1 < t.D0)
                                { continue; }

                                // Slices starting after peakT1 were dropped just above; the rest
                                // are cut to end no later than peakT1, which keeps a slice whose
                                // Len exceeds the remaining units inside its cycle.
                                if (peakT1 < t.D1)
                                { t = new TimeEntry(t.D0, peakT1); }
                                output.Add(t);
                            } // foreach (IntervalEntry iE in argumentIntervalList)
                            // Move to the next cycle; peakT1 is recomputed at full length and cut
                            // again at the top of the loop if needed.
                            peakT0 = CycleLen.Add(peakT0);
                            peakT1 = CycleLen.Add(peakT0);
                        } // while (peakT0 < t1)
                    } // else of if (t0.IsEndAnchored)
                } // foreach (TimeEntry t0 in timeCollection.List)
            }
            else
            {
                // Without a cycle each input entry yields exactly one slice of UnitLen, the length
                // set by ProcessSingleArgument.
                foreach (TimeEntry t0 in timeCollection.List)
                {
                    // first find the first time unit
                    TimeEntry t;
                    if (t0.IsEndAnchored)
                    {
                        // The slice ends at D1 and starts one unit earlier, cut to start no
                        // earlier than D0 unless lassoing; with a two-day unit and an end-anchored
                        // input [Jan 1, Jan 10) it is [Jan 8, Jan 10).
                        DateTime start = UnitLen.Sub(t0.D1);
                        t = new TimeEntry(start, t0.D1);
                        if (!lassoOperation && t.D0 < t0.D0) { t = new TimeEntry(t0.D0, t0.D1); }
                    }
                    else
                    {
                        // The slice starts at D0 and runs one unit, cut at D1 unless lassoing; a
                        // two-day unit over [Jan 1, Jan 10) gives [Jan 1, Jan 3), and over [Jan 1,
                        // Jan 2) gives [Jan 1, Jan 2), or [Jan 1, Jan 3) when lassoing.
                        t = new TimeEntry(t0.D0, UnitLen);
                        if (!lassoOperation && t0.D1 < t.D1) { t = new TimeEntry(t0.D0, t0.D1); }
                    }
                    output.Add(t);
                } // foreach (TimeEntry t0 in timeCollection.List)
            }

            // Merge runs only on request; otherwise the output keeps one slice per hit in the
            // order produced.
            if (mergeOperation) { output = output.Merge(); }
            return output;
        }
    }

    /// <summary>
    /// Seconds within each minute; anchored and cycled, with its own Enumerate that walks minutes
    /// and does not read CycleLen.
    /// </summary>
    [Serializable]
    public class MSec : TimeInterval
    {
        /// <summary>
        /// Parameterless constructor for XmlSerializer; the argument list and lengths arrive
        /// through the public properties.
        /// </summary>
        public MSec() { }

        public MSec(string argument)
            : base(true, new TSTimeSpan(1), true, new TSTimeSpan(1, 0))
        {
            // ParseNumberList gets two extra arguments here; the parsed list is stored as is and
            // UnitLen is not scaled.
            ParseNumberList pN = new ParseNumberList(argument, true, 60);
            argumentIntervalList = pN.MatchList;
        }

        public override string Name { get { return "MSec"; } }

        /// <summary>
        /// For every minute each input entry spans, places each argument entry Pos seconds past the
        /// minute start and Len seconds long, and keeps it if it overlaps the input entry.
        /// </summary>
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            TimeCollection output = new TimeCollection();
            foreach (TimeEntry t0 in timeCollection.List)
            {
                foreach (TimeEntry t in t0.MinuteList)
                {
                    foreach (IntervalEntry iE in argumentIntervalList)
                    {
                        // Pos is added directly, without the minus one used by the base Enumerate;
                        // with a minute starting at 10:05:00, Pos 15 and Len 10 give [10:05:15,
                        // 10:05:25).
                        DateTime iDS = t.D0.AddSeconds(iE.Pos);
                        DateTime iDE = iDS.AddSeconds(iE.Len);

                        // The comparisons are strict, so a slice that only touches the input entry
                        // at an end point is not kept.
                        bool contained = t0.D0 < iDE && t0.D1 > iDS;
                        if (contained)
                        {
                            TimeEntry iT;
                            // A slice wholly inside the input is rebuilt from UnitLen * Len rather
                            // than from iDE, so its end depends on UnitLen.
                            if (t0.D0 <= iDS && iDE <= t0.D1)
                            {
                                TimeLen tl = UnitLen * iE.Len;
                                iT = new TimeEntry(iDS, tl);
                            }
                            else
                            {
                                // A slice crossing an input boundary is kept whole when lassoing
                                // and otherwise cut to the overlap; with input [10:05:20,
                                // 10:06:00) the slice above becomes [10:05:20, 10:05:25).
                                if (lassoOperation)
                                {
                                    TimeLen tl = UnitLen * iE.Len;
                                    iT = new TimeEntry(iDS, tl);
                                }
                                else
                                {
                                    DateTime start = t0.D0 < iDS ? iDS : t0.D0;
                                    DateTime end = iDE < t0.D1 ? iDE : t0.D1;
                                    iT = new TimeEntry(start, end);
                                }
                            }
                            output.Add(iT);
                        } // if (contained)
                    } // foreach (IntervalEntry iE in argumentIntervalList)
                } // foreach (TimeEntry t in t0.MinuteList)
            } // foreach (TimeEntry t0 in timeCollection.List)

            // Optional Merge, as in the base method.
            if (mergeOperation) { return output.Merge(); }
            return output;
        } // public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
    }

    /// <summary>
    /// Minutes within each hour, built and enumerated the same way as MSec.
    /// </summary>
    [Serializable]
    public class HMin : TimeInterval
    {
        public HMin() { }

        public HMin(string argument)
            : base(true, new TSTimeSpan(1, 0), true, new TSTimeSpan(1, 0, 0))
        {
            ParseNumberList pN = new ParseNumberList(argument, true, 60);
            argumentIntervalList = pN.MatchList;
        }

        public override string Name { get { return "HMin"; } }

        /// <summary>
        /// Follows the MSec steps over the hours in HourList with minute offsets; an hour starting
        /// at 14:00 with Pos 30 and Len 15 gives [14:30, 14:45), kept whole inside the input, cut
        /// to the overlap unless lassoing, and dropped if it only touches or misses it.
        /// </summary>
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            TimeCollection output = new TimeCollection();
            foreach (TimeEntry t0 in timeCollection.List)
            {
                foreach (TimeEntry t in t0.HourList)
                {
                    foreach (IntervalEntry iE in argumentIntervalList)
                    {
                        DateTime iDS = t.D0.AddMinutes(iE.Pos);
                        DateTime iDE = iDS.AddMinutes(iE.Len);

                        bool contained = t0.D0 < iDE && t0.D1 > iDS;
                        if (contained)
                        {
                            TimeEntry iT;
                            if (t0.D0 <= iDS && iDE <= t0.D1)
                            {
                                TimeLen tl = UnitLen * iE.Len;
                                iT = new TimeEntry(iDS, tl);
                            }
                            else
                            {
                                if (lassoOperation)
                                {
                                    TimeLen tl = UnitLen * iE.Len;
                                    iT = new TimeEntry(iDS, tl);
                                }
                                else
                                {
                                    DateTime start = t0.D0 < iDS ? iDS : t0.D0;
                                    DateTime end = iDE < t0.D1 ? iDE : t0.D1;
                                    iT = new TimeEntry(start, end);
                                }
                            }
                            output.Add(iT);
                        } // if (contained)
                    } // foreach (IntervalEntry iE in argumentIntervalList)
                } // foreach (TimeEntry t in t0.HourList)
            } // foreach (TimeEntry t0 in timeCollection.List)

            if (mergeOperation) { return output.Merge(); }
            return output;
        } // public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
    }

    /// <summary>
    /// Hours within each day, built and enumerated the same way as MSec.
    /// </summary>
    [Serializable]
    public class DHour : TimeInterval
    {
        public DHour()
        { }

        public DHour(string argument)
            : base(true, new TSTimeSpan(1, 0, 0), true, new TSTimeSpan(1, 0, 0, 0))
        {
            // Parsed with 24 as the last value instead of the 60 used by MSec and HMin.
            ParseNumberList pN = new ParseNumberList(argument, true, 24);
            argumentIntervalList = pN.MatchList;
        }

        public override string Name { get { return "DHour"; } }

        /// <summary>
        /// Same steps as MSec over the days in DayList with hour offsets; a day starting at
        /// midnight with Pos 8 and Len 9 gives [08:00, 17:00).
        /// </summary>
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            TimeCollection output = new TimeCollection();
            foreach (TimeEntry t0 in timeCollection.List)
            {
                foreach (TimeEntry t in t0.DayList)
                {
                    foreach (IntervalEntry iE in argumentIntervalList)
                    {
                        DateTime iDS = t.D0.AddHours(iE.Pos);
                        DateTime iDE = iDS.AddHours(iE.Len);

                        bool contained = t0.D0 < iDE && t0.D1 > iDS;
                        if (contained)
                        {
                            TimeEntry iT;
                            if (t0.D0 <= iDS && iDE <= t0.D1)
                            {
                                TimeLen tl = UnitLen * iE.Len;
                                iT = new TimeEntry(iDS, tl);
                            }
                            else
                            {
                                if (lassoOperation)
                                {
                                    TimeLen tl = UnitLen * iE.Len;
                                    iT = new TimeEntry(iDS, tl);
                                }
                                else
                                {
                                    DateTime start = t0.D0 < iDS ? iDS : t0.D0;
                                    DateTime end = iDE < t0.D1 ? iDE : t0.D1;
                                    iT = new TimeEntry(start, end);
                                }
                            }
                            output.Add(iT);
                        } // if (contained)
                    } // foreach (IntervalEntry iE in argumentIntervalList)
                } // foreach (TimeEntry t in t0.DayList)
            } // foreach (TimeEntry t0 in timeCollection.List)

            if (mergeOperation) { return output.Merge(); }
            return output;
        } // public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
    }

    /// <summary>
    /// Days within each week, taken from the weeks in WeekList.
    /// </summary>
    [Serializable]
    public class WDay : TimeInterval
    {
        public WDay() { }

        /// <param name="argument">Single day of week (eg Monday) or range (eg Mon-Thu)</param>
        public WDay(string argument)
            : base(true, new TSTimeSpan(1, 0, 0, 0), true, new TSTimeSpan(1, 0, 0, 0, 0))
        {
            // ParseWeekDay turns the argument into IntervalEntry items holding a position and a
            // length.
            ParseWeekDay pW = new ParseWeekDay(argument);
            argumentIntervalList = pW.MatchList;
        }

        public override string Name { get { return "WDay"; } }
        
        /// <summary>
        /// Same overlap, whole-or-clip and lasso rules as MSec.Enumerate, but over the weeks each
        /// input entry spans, and unlike MSec, HMin and DHour one is subtracted from Pos.
        /// </summary>
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            TimeCollection output = new TimeCollection();
            foreach (TimeEntry t0 in timeCollection.List)
            {
                foreach (TimeEntry t in t0.WeekList)
                {
                    foreach (IntervalEntry iE in argumentIntervalList)
                    {
                        int zB1 = iE.Pos;
                        int len = iE.Len;
                        DateTime t1S = t.D0; // this is the week's start

                        // the spec is [Mon, Thu) = [00:00-00:00)
                        t1S = t1S.AddDays(zB1 - 1);

                        // The end is len days later, so Pos 1 with Len 4 covers the first four
                        // days of the week, midnight to midnight.
                        DateTime iDE = t1S.AddDays(len);

                        // Overlap is strict, as in MSec.Enumerate: a slice that only touches the
                        // input at an end point is left out.
                        bool contained = t0.D0 < iDE && t0.D1 > t1S;
                        if (contained)
                        {
                            TimeEntry iT;
                            if (t0.D0 <= t1S && iDE <= t0.D1)
                            {
                                TimeLen tl = UnitLen * len;
                                iT = new TimeEntry(t1S, tl);
                            }
                            else
                            {
                                if (lassoOperation)
                                {
                                    TimeLen tl = UnitLen * len;
                                    iT = new TimeEntry(t1S, tl);
                                }
                                else
                                {
                                    DateTime start = t0.D0 < t1S ? t1S : t0.D0;
                                    DateTime end = iDE < t0.D1 ? iDE : t0.D1;
                                    iT = new TimeEntry(start, end);
                                }
                            }
                            output.Add(iT);
                        } // if (contained)
                    } // foreach (IntervalEntry iE in argumentIntervalList)
                } // foreach (TimeEntry t in t0.WeekList)
            } // foreach (TimeEntry t0 in timeCollection.List)

            if (mergeOperation) { return output.Merge(); }
            return output;
        } // public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
    }

    /// <summary>
    /// Days within each month, resolved through DateFromDayOfMonth.
    /// </summary>
    [Serializable]
    public class MDay : TimeInterval
    {
        public MDay() { }

        /// <param name="argument">Argument represents a single day or a range.  If defined as negative, the position counts from the end of the month.</param>
        public MDay(string argument)
            : base(true, new TSTimeSpan(1, 0, 0, 0), true, new TSTimeSpan(0, 1, 0, 0, 0, 0))
        {
            // ParseNWeekDay is called here with false and 0, while YDay uses its one-argument
            // form.
            ParseNWeekDay pW = new ParseNWeekDay(argument, false, 0);
            argumentIntervalList = pW.MatchList;
        }

        public override string Name { get { return "MDay"; } }

        /// <summary>
        /// For each month in MonthList, resolves each entry to a date and emits Len days from it,
        /// keeping or clipping it as in MSec.Enumerate.
        /// </summary>
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            TimeCollection output = new TimeCollection();
            foreach (TimeEntry t0 in timeCollection.List)
            {
                foreach (TimeEntry t in t0.MonthList)
                {
                    foreach (IntervalEntry iE in argumentIntervalList)
                    {
                        int d = iE.Pos;
                        // wom stays -1 unless the entry carries a unit, in which case the unit
                        // value is passed along with the position.
                        int wom = -1;

                        if (iE.IsUnit)
                        {
                            wom = iE.Unit;
                        }

                        int len = iE.Len;
                        DateFromDayOfMonth dfdom = new DateFromDayOfMonth(t.D0.Year, t.D0.Month, d, wom);
                        // Entries for which DateFromDayOfMonth reports overflow are skipped for
                        // that month and emit nothing.
                        if (!dfdom.IsOverflow)
                        {
                            DateTime dt = dfdom.Date;
                            DateTime iDE = dt.AddDays(len);

                            // Overlap is strict, so a slice that only touches the input at an end
                            // point is dropped.
                            bool contained = t0.D0 < iDE && t0.D1 > dt;
                            if (contained)
                            {
                                TimeEntry iT;
                                if (t0.D0 <= dt && iDE <= t0.D1)
                                {
                                    TimeLen tl = UnitLen * len;
                                    iT = new TimeEntry(dt, tl);
                                }
                                else
                                {
                                    if (lassoOperation)
                                    {
                                        TimeLen tl = UnitLen * len;
                                        iT = new TimeEntry(dt, tl);
                                    }
                                    else
                                    {
                                        DateTime start = t0.D0 < dt ? dt : t0.D0;
                                        DateTime end = iDE < t0.D1 ? iDE : t0.D1;
                                        iT = new TimeEntry(start, end);
                                    }
                                }
                                output.Add(iT);
                            } // if (contained)
                        } // if (!dfdom.IsOverflow)
                    } // foreach (IntervalEntry iE in argumentIntervalList)
                } // foreach (TimeEntry t in t0.MonthList)
            } // foreach (TimeEntry t0 in timeCollection.List)

            if (mergeOperation) { return output.Merge(); }
            return output;
        } // public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
    }

    /// <summary>
    /// Days within each year, resolved through DateFromDayOfYear.
    /// </summary>
    [Serializable]
    public class YDay : TimeInterval
    {
        public YDay() { }

        /// <param name="argument">argument represents a single day or a range.  If defined as negative, the position counts from the end of the year.</param>
        public YDay(string argument)
            : base(true, new TSTimeSpan(1, 0, 0, 0), true, new TSTimeSpan(1, 0, 0, 0, 0, 0))
        {
            // Parsed with ParseNWeekDay's one-argument form.
            ParseNWeekDay pW = new ParseNWeekDay(argument);
            argumentIntervalList = pW.MatchList;
        }

        public override string Name { get { return "YDay"; } }

        /// <summary>
        /// Iterates the years each input entry touches, as ints from YearList, and resolves each
        /// entry with DateFromDayOfYear; unlike MDay there is no overflow check, so whatever Date
        /// returns is used.
        /// </summary>
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            TimeCollection output = new TimeCollection();
            foreach (TimeEntry t0 in timeCollection.List)
            {
                foreach (int year in t0.YearList)
                {
                    foreach (IntervalEntry iE in argumentIntervalList)
                    {
                        int d = iE.Pos;
                        int wom = -1;

                        if (iE.IsUnit)
                        {
                            wom = iE.Unit;
                        }

                        int len = iE.Len;
                        DateFromDayOfYear dfdom = new DateFromDayOfYear(year, d, wom);
                        DateTime dt = dfdom.Date;
                        // The slice runs len whole days from the resolved date.
                        DateTime iDE = dt.AddDays(len);

                        bool contained = t0.D0 < iDE && t0.D1 > dt;
                        if (contained)
                        {
                            TimeEntry iT;
                            if (t0.D0 <= dt && iDE <= t0.D1)
                            {
                                TimeLen tl = UnitLen * len;
                                iT = new TimeEntry(dt, tl);
                            }
                            else
                            {
                                if (lassoOperation)
                                {
                                    TimeLen tl = UnitLen * len;
                                    iT = new TimeEntry(dt, tl);
                                }
                                else
                                {
                                    DateTime start = t0.D0 < dt ? dt : t0.D0;
                                    DateTime end = iDE < t0.D1 ? iDE : t0.D1;
                                    iT = new TimeEntry(start, end);
                                }
                            }
                            output.Add(iT);
                        } // if (contained)
                    } // foreach (IntervalEntry iE in argumentIntervalList)
                } // foreach (int year in t0.YearList)
            } // foreach (TimeEntry t0 in timeCollection.List)

            if (mergeOperation) { return output.Merge(); }
            return output;
        } // public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
    }

    /// <summary>
    /// ISO weeks within each year.
    /// </summary>
    [Serializable]
    public class YWeek : TimeInterval
    {
        public YWeek() { }

        public YWeek(string argument)
            : base(true, new TSTimeSpan(1, 0, 0, 0, 0), true, new TSTimeSpan(1, 0, 0, 0, 0, 0))
        {
            // Parsed with ParseNumberList's one-argument form, with no range bound passed.
            ParseNumberList pN = new ParseNumberList(argument);
            argumentIntervalList = pN.MatchList;
        }

        public override string Name { get { return "YWeek"; } }

        /// <summary>
        /// For each year the input touches, Pos names a week of that year through ISO8601Week, and
        /// the slice spans Len weeks from its StartDay, kept or clipped as in MSec.Enumerate.
        /// </summary>
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            TimeCollection output = new TimeCollection();
            foreach (TimeEntry t0 in timeCollection.List)
            {
                foreach (int year in t0.YearList)
                {
                    foreach (IntervalEntry iE in argumentIntervalList)
                    {
                        int pos = iE.Pos;
                        int len = iE.Len;
                        ISO8601Week wk = new ISO8601Week(year, pos);
                        DateTime iDS = wk.StartDay;
                        // Len counts weeks, so Len 2 gives 14 days from the week's start day.
                        DateTime iDE = iDS.AddDays(len * 7);

                        bool contained = t0.D0 < iDE && t0.D1 > iDS;
                        if (contained)
                        {
                            TimeEntry iT;
                            if (t0.D0 <= iDS && iDE <= t0.D1)
                            {
                                TimeLen tl = UnitLen * len;
                                iT = new TimeEntry(iDS, tl);
                            }
                            else
                            {
                                if (lassoOperation)
                                {
                                    TimeLen tl = UnitLen * len;
                                    iT = new TimeEntry(iDS, tl);
                                }
                                else
                                {
                                    DateTime start = t0.D0 < iDS ? iDS : t0.D0;
                                    DateTime end = iDE < t0.D1 ? iDE : t0.D1;
                                    iT = new TimeEntry(start, end);
                                }
                            }
                            output.Add(iT);
                        } // if (contained)
                    } // foreach (IntervalEntry iE in argumentIntervalList)
                } // foreach (int year in t0.YearList)
            } // foreach (TimeEntry t0 in timeCollection.List)

            if (mergeOperation) { return output.Merge(); }
            return output;
        } // public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
    }

    /// <summary>
    /// Months within each year.
    /// </summary>
    [Serializable]
    public class YMonth : TimeInterval
    {
        public YMonth() { }

        public YMonth(string argument)
            : base(true, new TSTimeSpan(0, 1, 0, 0, 0, 0), true, new TSTimeSpan(1, 0, 0, 0, 0, 0))
        {
            // ParseMonth turns the argument into entries whose Pos is used as a month number
            // below.
            ParseMonth pM = new ParseMonth(argument);
            argumentIntervalList = pM.MatchList;
        }

        public override string Name { get { return "YMonth"; } }

        /// <summary>
        /// For each year touched, Pos is the month number and the slice runs Len months from its
        /// first day; the DateTime constructor throws ArgumentOutOfRangeException if Pos is outside
        /// 1 to 12.
        /// </summary>
        public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
        {
            TimeCollection output = new TimeCollection();
            foreach (TimeEntry t0 in timeCollection.List)
            {
                foreach (int year in t0.YearList)
                {
                    foreach (IntervalEntry iE in argumentIntervalList)
                    {
                        int pos = iE.Pos;
                        int len = iE.Len;
                        DateTime iDS = new DateTime(year, pos, 1);
                        // AddMonths lets a slice cross the year end: Pos 11 with Len 3 gives [Nov
                        // 1, Feb 1) of the next year.
                        DateTime iDE = iDS.AddMonths(len);

                        bool contained = t0.D0 < iDE && t0.D1 > iDS;
                        if (contained)
                        {
                            TimeEntry iT;
                            if (t0.D0 <= iDS && iDE <= t0.D1)
                            {
                                TimeLen tl = UnitLen * len;
                                iT = new TimeEntry(iDS, tl);
                            }
                            else
                            {
                                if (lassoOperation)
                                {
                                    TimeLen tl = UnitLen * len;
                                    iT = new TimeEntry(iDS, tl);
                                }
                                else
                                {
                                    DateTime start = t0.D0 < iDS ? iDS : t0.D0;
                                    DateTime end = iDE < t0.D1 ? iDE : t0.D1;
                                    iT = new TimeEntry(start, end);
                                }
                            }
                            output.Add(iT);
                        } // if (contained)
                    } // foreach (IntervalEntry iE in argumentIntervalList)
                } // foreach (int year in t0.YearList)
            } // foreach (TimeEntry t0 in timeCollection.List)

            if (mergeOperation) { return output.Merge(); }
            return output;
        } // public override TimeCollection Enumerate(TimeCollection timeCollection, bool mergeOperation, bool lassoOperation)
    }

    /// <summary>
    /// Second-based element with no Enumerate of its own: the base method handles it, in the plain
    /// branch for the one-argument constructor and the cycled branch for the two-argument one.
    /// </summary>
    [Serializable]
    public class Sec : TimeInterval
    {
        public Sec() { }

        /// <summary>
        /// create a repeating sec time interval
        /// </summary>
        /// <param name="argument">single second, comma seperated list of seconds, or range</param>
        public Sec(string argument)
            : base(false, new TSTimeSpan(1), false, null)
        {
            // Neither anchored nor cycled; the single entry's Pos scales the unit, so each input
            // entry yields one slice that many units long.
            ProcessSingleArgument(argument);
        }

        /// <summary>
        /// create a cycled Sec start second on the cycle" Sec argument defines range or set of seconds to begin at (1–60) on the specified cycle.
        /// </summary>
        /// <param name="argument">single second, comma seperated list of seconds, or range</param>
        /// <param name="cycleLen">  PnD nD is number of days in the cycle or PnM nM is number of months in the cycle or PnY nY is number of years in the cycle</param>
        public Sec(string cycleLen, string argument)
            : base(false, new TSTimeSpan(1), true, new ParseIso8601Duration(cycleLen).TsTimeSpan)
        {
            // The cycle length comes from the parsed ISO 8601 duration, the unit stays unscaled,
            // and the whole list is kept so the base Enumerate places every entry in each cycle.
            ParseNumberList pN = new ParseNumberList(argument);
            argumentIntervalList = pN.MatchList;
        }

        public override string Name { get { return "Sec"; } }
        
    }

    /// <summary>
    /// Minute-based counterpart of Sec, using the base Enumerate.
    /// </summary>
    [Serializable]
    public class Min : TimeInterval
    {
        public Min() { }

        /// <summary>
        /// create a repeating Min time interval
        /// </summary>
        /// <param name="argument">
        /// single minute, comma seperated list of minutes, or range
        /// </param>
        public Min(string argument)
            : base(false, new TSTimeSpan(1, 0), false, null)
        {
            // Same as the one-argument Sec constructor: exactly one entry, whose Pos scales the
            // unit.
            ProcessSingleArgument(argument);
        }

        /// <summary>
        /// create a repeating Min time interval
        /// </summary>
        /// <param name="argument">
        /// single minute, comma seperated list of minutes, or range
        /// </param>
        /// <param name="cycleLen">
        /// PnD nD is number of days in the cycle or PnM nM is number of months in the cycle or PnY nY is number of years in the cycle
        /// </param>
        public Min(string cycleLen, string argument)
            : base(false, new TSTimeSpan(1, 0), true, new ParseIso8601Duration(cycleLen).TsTimeSpan)
        {            
            // Same as the cycled Sec constructor, with the minute unit passed to the base.
            ParseNumberList pN = new ParseNumberList(argument);
            argumentIntervalList = pN.MatchList;
        }

        public override string Name { get { return "Min"; } }        
    }

    /// <summary>
    /// Hour-based counterpart of Sec, using the base Enumerate.
    /// </summary>
    [Serializable]
    public class Hour : TimeInterval
    {
        public Hour() { }

        /// <summary>
        /// create a repeating Hour time interval
        /// </summary>
        /// <param name="argument">
        /// single hour, comma seperated list of hours, or range
        /// </param>
        public Hour(string argument)
            : base(false, new TSTimeSpan(1, 0, 0), false, null)
        {
            // Same as the one-argument Sec constructor: exactly one entry, whose Pos scales the
            // unit.
            ProcessSingleArgument(argument);
        }

        /// <summary>
        /// create a repeating Hour time interval
        /// </summary>
        /// <param name="argument">
        /// single hour, comma seperated list of hours, or range
        /// </param>
        /// <param name="cycleLen">
        /// PnD nD is number of days in the cycle or PnM nM is number of months in the cycle or PnY nY is number of years in the cycle
        /// </param>
        public Hour(string cycleLen, string argument)
            : base(false, new TSTimeSpan(1, 0, 0), true, new ParseIso8601Duration(cycleLen).TsTimeSpan)
        {
            // Same as the cycled Sec constructor, with the hour unit passed to the base.
            ParseNumberList pN = new ParseNumberList(argument);
            argumentIntervalList = pN.MatchList;
        }

        public override string Name { get { return "Hour"; } }
    }
    
    /// <summary>
    /// Day-based counterpart of Sec, using the base Enumerate.
    /// </summary>
    [Serializable]
    public class Day : TimeInterval
    {
        public Day() {}

        /// <summary>
        /// create a repeating Day time interval
        /// </summary>
        /// <param name="argument">
        /// single day, comma seperated list of days, or range
        /// </param>
        public Day(string argument)
            : base(false, new TSTimeSpan(1, 0, 0, 0), false, null)
        {
            // Same as the one-argument Sec constructor: exactly one entry, whose Pos scales the
            // unit.
            ProcessSingleArgument(argument);
        }

        /// <summary>
        /// create a repeating Day time interval
        /// </summary>
        /// <param name="argument">
        /// single day, comma seperated list of days, or range
        /// </param>
        /// <param name="cycleLen">
        /// PnD nD is number of days in the cycle or PnM nM is number of months in the cycle or PnY nY is number of years in the cycle
        /// </param>
        public Day(string cycleLen, string argument)
            : base(false, new TSTimeSpan(1, 0, 0, 0), true, new ParseIso8601Duration(cycleLen).TsTimeSpan)
        {
            // Same as the cycled Sec constructor, with the day unit passed to the base.
            ParseNumberList pN = new ParseNumberList(argument);
            argumentIntervalList = pN.MatchList;
        }

        public override string Name { get { return "Day"; } }
    }    
}
