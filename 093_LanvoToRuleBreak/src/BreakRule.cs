/*
 * Builds and checks break and pause intervals for work days from one deserialized configuration
 * whose interval sub-type ids the constructor remaps once through the reference map.
 * GetEffectiveSchedule walks each work day: it splits a single planned attendance interval around
 * a first pause, a break and a second pause, or labels the gaps between two to four attendance
 * intervals as pause or break. It reports each change to the day through ToRemove and ToAdd and
 * calls AfterEnumeration after each day it finishes. PreProcessRegistrations can insert
 * registrations at the edges of planned breaks when breaks need not be registered. Evaluate then
 * turns reason-less absences inside the break and flex window into break intervals, padding a
 * short one up to the configured minimum with a filler interval.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using LanvoTo.Contracts;
using LanvoTo.Items;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using System.Xml;

namespace LanvoTo.Rule.Break
{
    /// <summary>
    /// Rule for the BreakRule interval group; every method reads the same configuration object, so
    /// the id remapping done in the constructor must finish before any of them runs.
    /// </summary>
    public class BreakRule : BaseRule, IRule
    {
        /// <summary>
        /// Deserialized rule settings; header sub-type ids are nullable and are replaced in place
        /// by mapped values in the constructor.
        /// </summary>
        BreakRuleConfiguration configuration;

        /// <summary>
        /// Selects the side ExistRegistration searches: After means strictly later than the point,
        /// Before means strictly earlier.
        /// </summary>
        private enum RegistrationExistMode { Before, After };

        public BreakRule(RuleConfig config, PRITANEX.Localization.LocalizedTextCache textCache)
            : base(IntervalGroup.BreakRule, config, textCache)
        {
            // The raw config text is deserialized first, so the mapping below works on the stored
            // ids rather than on live values.
            this.configuration = base.DeSerialize<BreakRuleConfiguration>(this.config.Config);

            // The map is built from the rule's own reference list and is used only within this
            // constructor.
            var map = ReferenceMapCollection.Create(this.config.References);

            // Each header sub-type id is replaced by what GetMapFk returns for the
            // ScheduleIntervalTypeMap; later comparisons in this class use only these replaced
            // values.
            configuration.Header.IntervalSubTypeIdBreak = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdBreak);
            configuration.Header.IntervalSubTypeIdFirstPause = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdFirstPause);
            configuration.Header.IntervalSubTypeIdSecondPause = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdSecondPause);
            configuration.Header.IntervalSubTypeIdPlannedAttendance = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdPlannedAttendance);
            configuration.Header.IntervalSubTypeIdPlannedFlex = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdPlannedFlex);
            configuration.Header.IntervalSubTypeIdBreakFiller = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdBreakFiller);

            // Per-interval attendance ids go through the same type map, and named date sets inside
            // each condition go through the NamedPeriodMap.
            foreach (BreakRuleInterval breakRuleInterval in configuration.Intervals)
            {
                breakRuleInterval.IntervalSubTypeIdPlannedAttendance = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, breakRuleInterval.IntervalSubTypeIdPlannedAttendance);
                foreach (DateSet ds in breakRuleInterval.condition.GetDateSetNamed())
                {
                    // GetDateSetNamed yields DateSet values, so the cast filters out any entry
                    // that isn't a DateSetNamed, and only those get their Id remapped.
                    DateSetNamed dsn = ds as DateSetNamed;
                    if (dsn != null)
                        dsn.Id = map.GetMapFk(ReferenceMapCollection.NamedPeriodMap, dsn.Id);
                }
            }
        }

        /// <summary>
        /// Header flags that allow planning of the first pause, second pause and break when a day
        /// has none planned; any one of them set enables the splitting branch below.
        /// </summary>
        bool PlanFirstPause { get { return configuration.Header.planFirstPauseIfNotPlanned; } }
        bool PlanSecondPause { get { return configuration.Header.planSecondPauseIfNotPlanned; } }
        bool PlanBreak { get { return configuration.Header.planBreakIfNotPlanned; } }

        /// <summary>
        /// Returns the new interval list for all days; intervals that are not planned attendance,
        /// break or pause are copied straight into it, while attendance is rebuilt or copied after
        /// the pause/break handling for its day.
        /// </summary>
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IWorkDayCollection plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            List<EffectiveScheduleInterval> ret = new List<EffectiveScheduleInterval>();

            // XmlConvert.ToTimeSpan parses XML duration text such as PT2H and throws a
            // FormatException on text it can't parse, so a bad header stops the whole method
            // before any day is touched.
            TimeSpan firstPauseAfter = XmlConvert.ToTimeSpan(configuration.Header.firstPauseAfter);
            TimeSpan secondPauseAfter = XmlConvert.ToTimeSpan(configuration.Header.secondPauseAfter);
            TimeSpan breakAfter = XmlConvert.ToTimeSpan(configuration.Header.breakAfter);

            TimeSpan firstPauseLength = XmlConvert.ToTimeSpan(configuration.Header.firstPauseLength);
            TimeSpan secondPauseLength = XmlConvert.ToTimeSpan(configuration.Header.secondPauseLength);
            TimeSpan breakLength = XmlConvert.ToTimeSpan(configuration.Header.breakLength);

            // Days are handled independently; ret collects output across all of them in day order.
            foreach (IWorkDay workDay in plannedSchedule.WorkDayList(null))
            {
                // Get planed attendance, breaks and other intervals
                List<EffectiveScheduleInterval> plannedAttendance = new List<EffectiveScheduleInterval>();
                // Despite its name, this list gathers the break and pause intervals already
                // planned for the day; an empty list is what allows new ones to be planned.
                List<EffectiveScheduleInterval> attendance = new List<EffectiveScheduleInterval>();
                // Each interval lands in exactly one list: planned attendance first, then break or
                // pause, otherwise straight into ret.
                foreach (EffectiveScheduleInterval sc in workDay.List<EffectiveScheduleInterval>())
                {
                    // The planned attendance test uses .Value, so this method throws if that header
                    // sub-type has no mapped value. The break and filler checks elsewhere are
                    // only done in Evaluate.
                    if (sc.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdPlannedAttendance.Value)
                    {
                        plannedAttendance.Add(sc);
                        continue;
                    }
                    // These header ids are nullable and compared with lifted equality, so a header
                    // id with no value matches no interval here.
                    if (sc.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdBreak || 
                        sc.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdFirstPause ||
                        sc.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdSecondPause)
                    {
                        attendance.Add(sc);
                        continue;
                    }
                    ret.Add(sc);
                }

                // No attendance - do nothing
                if (plannedAttendance.Count == 0)
                    continue;

                // Both lists are ordered by start time because the branches below take attendance
                // intervals by index and measure gaps between neighbours.
                plannedAttendance.Sort(new Comparison<EffectiveScheduleInterval>((x, y) => { return x.Start.CompareTo(y.Start); }));
                attendance.Sort(new Comparison<EffectiveScheduleInterval>((x, y) => { return x.Start.CompareTo(y.Start); }));


                // If no breaks are planned and breaks and/or pauses are to be planned if not planned
                if (attendance.Count == 0 && (PlanBreak || PlanFirstPause || PlanSecondPause))
                {
                    // Splitting case: one attendance block is removed and replaced by pieces.
                    // Example with 08:00–17:00, first pause after 2h for 15 min, break after 4h
                    // for 45 min, second pause after 7h for 15 min: attendance 08:00–10:00, pause
                    // 10:00–10:15, attendance 10:15–12:00, break 12:00–12:45, attendance
                    // 12:45–15:00, pause 15:00–15:15, attendance 15:15–17:00.
                    if (plannedAttendance.Count == 1)
                    {
                        EffectiveScheduleInterval pa = plannedAttendance[0];
                        // The original block is only removed from the day, not added to ret; ret
                        // gets the new pieces instead.
                        workDay.ToRemove(pa);
                        DateTime orgStart = pa.Start;
                        DateTime start = pa.Start;
                        DateTime orgEnd = pa.End;
                        DateTime end = pa.End;
                        // Total length of the block; each optional piece is planned only when this
                        // strictly exceeds its offset plus its length.
                        TimeSpan interval = end.Subtract(pa.Start);

                        // The first pause is measured from start, which still equals orgStart at
                        // this point.
                        if (PlanFirstPause && interval > firstPauseAfter + firstPauseLength)
                        {
                            EffectiveScheduleInterval esi = new EffectiveScheduleInterval()
                            {
                                Start = start,
                                End = start.Add(firstPauseAfter),
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdPlannedAttendance.Value,
                                ResourceMembershipId = pa.ResourceMembershipId,
                                IntervalStandardTypeId = pa.IntervalStandardTypeId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                            // Pause and break pieces carry no IntervalStandardTypeId; only
                            // attendance pieces copy it from the original block.
                            esi = new EffectiveScheduleInterval()
                            {
                                Start = start.Add(firstPauseAfter),
                                End = start.Add(firstPauseAfter).Add(firstPauseLength),
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdFirstPause.Value,
                                ResourceMembershipId = pa.ResourceMembershipId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                            // start moves to the end of the pause so the next attendance piece
                            // begins there.
                            start = start.Add(firstPauseAfter).Add(firstPauseLength);
                        }

                        // The break and second pause offsets are counted from orgStart, not from
                        // the moving start, so each offset is relative to the original block
                        // start.
                        if (PlanBreak && interval > breakAfter + breakLength)
                        {
                            EffectiveScheduleInterval esi = new EffectiveScheduleInterval()
                            {
                                Start = start,
                                End = orgStart.Add(breakAfter),
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdPlannedAttendance.Value,
                                ResourceMembershipId = pa.ResourceMembershipId,
                                IntervalStandardTypeId = pa.IntervalStandardTypeId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                            esi = new EffectiveScheduleInterval()
                            {
                                Start = orgStart.Add(breakAfter),
                                End = orgStart.Add(breakAfter).Add(breakLength),
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdBreak.Value,
                                ResourceMembershipId = pa.ResourceMembershipId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                            // Next attendance piece starts right after the break.
                            start = orgStart.Add(breakAfter).Add(breakLength);
                        }

                        // Same scheme for the second pause; its attendance piece fills from the
                        // current start up to orgStart plus secondPauseAfter.
                        if (PlanSecondPause && interval > secondPauseAfter + secondPauseLength)
                        {
                            EffectiveScheduleInterval esi = new EffectiveScheduleInterval()
                            {
                                Start = start,
                                End = orgStart.Add(secondPauseAfter),
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdPlannedAttendance.Value,
                                ResourceMembershipId = pa.ResourceMembershipId,
                                IntervalStandardTypeId = pa.IntervalStandardTypeId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                            esi = new EffectiveScheduleInterval()
                            {
                                Start = orgStart.Add(secondPauseAfter),
                                End = orgStart.Add(secondPauseAfter).Add(secondPauseLength),
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdSecondPause.Value,
                                ResourceMembershipId = pa.ResourceMembershipId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                            start = orgStart.Add(secondPauseAfter).Add(secondPauseLength);
                        }

                        {
                            // The closing attendance piece runs from wherever start ended up to
                            // the original end; with no pieces planned it reproduces the original
                            // block.
                            EffectiveScheduleInterval esi = new EffectiveScheduleInterval()
                            {
                                Start = start,
                                End = orgEnd,
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdPlannedAttendance.Value,
                                ResourceMembershipId = pa.ResourceMembershipId,
                                IntervalStandardTypeId = pa.IntervalStandardTypeId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                        }

                        // The day is finished here, so the generic copy at the end of the loop is
                        // skipped for it.
                        workDay.AfterEnumeration();
                        continue;
                    }
                    // Two attendance blocks: the gap between them becomes a break only if their
                    // lengths differ by less than two hours and breaks may be planned.
                    if (plannedAttendance.Count == 2)
                    {
                        EffectiveScheduleInterval pa0 = plannedAttendance[0];
                        EffectiveScheduleInterval pa1 = plannedAttendance[1];

                        TimeSpan d0 = pa0.End - pa0.Start;
                        TimeSpan d1 = pa1.End - pa1.Start;

                        // Example: 08:00–12:00 (4h) and 13:00–16:00 (3h) differ by 1h, which is
                        // under the limit, so a break starts at 12:00.
                        if (ApproximatelyEqual(d0, d1, new TimeSpan(2, 0, 0)) && PlanBreak)
                        {
                            // The break lasts breakLength when that is strictly shorter than the
                            // gap, else it fills the gap: a 45 min break in a 1h gap ends at
                            // 12:45, a 1h break ends at 13:00.
                            EffectiveScheduleInterval esi = new EffectiveScheduleInterval()
                            {
                                Start = pa0.End,
                                End = (breakLength < pa1.Start.Subtract(pa0.End))
                                ? pa0.End.Add(breakLength)
                                : pa1.Start,
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdBreak.Value,
                                ResourceMembershipId = pa0.ResourceMembershipId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                            // The existing attendance blocks are kept unchanged; only the break is
                            // new.
                            ret.AddRange(plannedAttendance);
                            workDay.AfterEnumeration();
                            continue; // process next workDay
                        }

                        // No breaks. Give up.
                        ret.AddRange(plannedAttendance);
                        workDay.AfterEnumeration();
                        continue; // process next workDay
                    }

                    // Three blocks: the larger of the two gaps becomes the break and the smaller
                    // one a pause, first or second depending on its position.
                    if (plannedAttendance.Count == 3)
                    {
                        EffectiveScheduleInterval pa0 = plannedAttendance[0];
                        EffectiveScheduleInterval pa1 = plannedAttendance[1];
                        EffectiveScheduleInterval pa2 = plannedAttendance[2];

                        TimeSpan d01 = pa1.Start - pa0.End;
                        TimeSpan d12 = pa2.Start - pa1.End;

                        // Example: gaps of 45 min then 15 min give break first, then second pause;
                        // 15 min then 45 min give first pause, then break.
                        if (d01 > d12)
                        {
                            EffectiveScheduleInterval esi = new EffectiveScheduleInterval()
                            {
                                Start = pa0.End,
                                End = pa1.Start,
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdBreak.Value,
                                ResourceMembershipId = pa0.ResourceMembershipId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                            esi = new EffectiveScheduleInterval()
                            {
                                Start = pa1.End,
                                End = pa2.Start,
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdSecondPause.Value,
                                ResourceMembershipId = pa0.ResourceMembershipId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                        }
                        else if (d01 < d12)
                        {
                            EffectiveScheduleInterval esi = new EffectiveScheduleInterval()
                            {
                                Start = pa0.End,
                                End = pa1.Start,
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdFirstPause.Value,
                                ResourceMembershipId = pa0.ResourceMembershipId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                            esi = new EffectiveScheduleInterval()
                            {
                                Start = pa1.End,
                                End = pa2.Start,
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdBreak.Value,
                                ResourceMembershipId = pa1.ResourceMembershipId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                        }
                        else
                        {
                            // Equal gaps give no way to pick the break, so the whole computation
                            // stops with an exception.
                            throw new ArgumentException("Kan ej planera rast, kan ej skilja paus och rast åt.");
                        }
                        ret.AddRange(plannedAttendance);
                        workDay.AfterEnumeration();
                        continue; // process next workDay
                    }

                    // Four blocks: the middle gap must be strictly longer than both outer gaps; it
                    // becomes the break and the outer gaps become first and second pause.
                    if (plannedAttendance.Count == 4)
                    {
                        EffectiveScheduleInterval pa0 = plannedAttendance[0];
                        EffectiveScheduleInterval pa1 = plannedAttendance[1];
                        EffectiveScheduleInterval pa2 = plannedAttendance[2];
                        EffectiveScheduleInterval pa3 = plannedAttendance[3];

                        TimeSpan d01 = pa1.Start - pa0.End;
                        TimeSpan d12 = pa2.Start - pa1.End;
                        TimeSpan d23 = pa3.Start - pa2.End;

                        if (d12 > d01 && d12 > d23)
                        {
                            EffectiveScheduleInterval esi = new EffectiveScheduleInterval()
                            {
                                Start = pa0.End,
                                End = pa1.Start,
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdFirstPause.Value,
                                ResourceMembershipId = pa0.ResourceMembershipId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                            esi = new EffectiveScheduleInterval()
                            {
                                Start = pa1.End,
                                End = pa2.Start,
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdBreak.Value,
                                ResourceMembershipId = pa1.ResourceMembershipId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                            esi = new EffectiveScheduleInterval()
                            {
                                Start = pa2.End,
                                End = pa3.Start,
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdSecondPause.Value,
                                ResourceMembershipId = pa0.ResourceMembershipId
                            };
                            ret.Add(esi);
                            workDay.ToAdd(esi);
                        }
                        else
                        {
                            // Any other gap pattern, including ties with the middle gap, throws.
                            throw new ArgumentException("Kan ej planera rast, kan ej skilja paus och rast åt.");
                        }
                        ret.AddRange(plannedAttendance);
                        workDay.AfterEnumeration();
                        continue; // process next workDay
                    }
                    // Reached only when no pause or break is planned, some planning flag is set
                    // and there are more than four attendance blocks.
                    throw new ArgumentException("Kan ej planera paus och rast då det finns fler än 4 planerade närvarointervall.");
                }

                // Breaks planned or nothing to plan.
                // Copy intervals to output set.
                ret.AddRange(plannedAttendance); 
                // Reached when pauses or breaks already exist or no planning flag is set; both
                // lists are copied unchanged. Days with no planned attendance leave earlier
                // through the continue above, so their break and pause intervals don't reach ret.
                ret.AddRange(attendance);
                workDay.AfterEnumeration();
            }

            return ret;
        }


        /// <summary>
        /// True when the absolute difference of the two durations is strictly less than limit; the
        /// two branches cover ts1 below ts0 and ts1 at or above ts0. Example: 4h and 3h with a 2h
        /// limit give true, 5h and 3h give false.
        /// </summary>
        private bool ApproximatelyEqual(TimeSpan ts0, TimeSpan ts1, TimeSpan limit)
        {
            if (ts1 < ts0 && ts0.Subtract(ts1) < limit)
                return true;
            if (ts1 >= ts0 && ts1.Subtract(ts0) < limit)
                return true;
            return false;
        }


        /// <summary>
        /// Only acts when there are registrations and the header says breaks need not be
        /// registered; otherwise the list is left untouched.
        /// </summary>
        public override void PreProcessRegistrations(List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            if (registrations.Count == 0)
                return;

            if (configuration.Header.hasToRegisterBreak)
                return;

            TimeCollection breakIntervals = GetBreakIntervals(effectiveScheduleIntervals);
            TimeCollection flexIntervals = GetFlexIntervals(effectiveScheduleIntervals);

            // The window combines flex intervals picked by PartiallyValidDuring against planned
            // breaks with the breaks themselves, then merged; Evaluate builds the same window.
            TimeCollection breaks = flexIntervals.PartiallyValidDuring(breakIntervals).Union(breakIntervals).Merge();
            TimeCollection attendance = RegistrationAttendance(registrations);
            TimeCollection hits = attendance.Intersect(breaks);
            // For each entry of hits that Equals reports as equal to an entry of the window, every
            // planned break intersecting that entry and having registrations strictly before its
            // start and strictly after its end gets two new registrations, at its start and at its
            // end.
            foreach (TimeEntry bar in hits.List)
            {
                foreach (TimeEntry te in breaks.List)
                {
                    if (te.Equals(bar))
                    {
                        foreach (TimeEntry te0 in breakIntervals)
                        {
                            if (ExistRegistration(RegistrationExistMode.After, registrations, te0.D1)
                                && ExistRegistration(RegistrationExistMode.Before, registrations, te0.D0)
                                && te0.IsIntersecting(te))
                            {
                                registrations.Add(new Registration() { Direction = RegistrationDirection.Arrival, Time = te0.D0 });
                                registrations.Add(new Registration() { Direction = RegistrationDirection.Arrival, Time = te0.D1 });
                            }
                        }
                    }
                }
            }

            // New registrations were appended at the end, so the list is re-sorted by time for
            // later steps that rely on order.
            registrations.Sort(new Comparison<Registration>((a, b) => { return a.Time.CompareTo(b.Time); }));

        }

        /// <summary>
        /// True when at least one registration lies strictly after point (After) or strictly before
        /// it (Before); a registration exactly at point doesn't count, and an empty list gives
        /// false.
        /// </summary>
        private bool ExistRegistration(RegistrationExistMode registrationExistMode, List<Registration> registrations, DateTime point)
        {
            Registration reg = registrations
                .Where(r => (registrationExistMode == RegistrationExistMode.After) ? point < r.Time : point > r.Time)
                .FirstOrNull();

            if (object.ReferenceEquals(reg, null))
                return false;

            return true;
        }

        /// <summary>
        /// Collects the start and end of each interval with the break sub-type; with no break id
        /// configured, the result is an empty collection.
        /// </summary>
        private TimeCollection GetBreakIntervals(List<EffectiveScheduleInterval> effectiveScheduleIntervals)
        {
            TimeCollection ret = new TimeCollection();

            if (configuration.Header.IntervalSubTypeIdBreak.HasValue)
            {
                ret = new TimeCollection(
                    effectiveScheduleIntervals
                        .Where(i => i.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdBreak)
                        .Select(i => { return new TimeEntry(i.Start, i.End); }).ToList().ToArray()
                        );
            }

            return ret;
        }

        /// <summary>
        /// Same as GetBreakIntervals for the planned-flex sub-type; the HasValue check guards the
        /// .Value used in the filter.
        /// </summary>
        private TimeCollection GetFlexIntervals(List<EffectiveScheduleInterval> effectiveScheduleIntervals)
        {
            TimeCollection ret = new TimeCollection();

            if (configuration.Header.IntervalSubTypeIdPlannedFlex.HasValue)
            {
                ret = new TimeCollection(
                    effectiveScheduleIntervals
                        .Where(i => i.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdPlannedFlex.Value)
                        .Select(i => { return new TimeEntry(i.Start, i.End); }).ToList().ToArray()
                        );
            }

            return ret;
        }

        /// <summary>
        /// Both filler and break sub-type ids must be configured; otherwise this throws before
        /// looking at registrations, even for an empty list.
        /// </summary>
        public override List<ResultingInterval> Evaluate(IWorkDay workDay, List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            if (!configuration.Header.IntervalSubTypeIdBreakFiller.HasValue)
                throw new RuleConfigurationException("Schemaintervall för rastutfyllnad saknas i rastregeln.");

            if (!configuration.Header.IntervalSubTypeIdBreak.HasValue)
                throw new RuleConfigurationException("Schemaintervall för rast saknas i rastregeln.");

            // Without registrations, or without any break or flex window below, the input list is
            // returned unchanged.
            if (registrations.Count == 0)
                return resultingIntervals;

            TimeCollection breakIntervals = GetBreakIntervals(effectiveScheduleIntervals); // Räknas inte med i nedan sista steg

            TimeCollection flexIntervals = GetFlexIntervals(effectiveScheduleIntervals); // Vi ska bara göra sista utfyllandet om det finns överlappande flex eller rast, eller bara flex

            // Same window as in PreProcessRegistrations; only absences that intersect it are
            // treated as breaks.
            TimeCollection fi = flexIntervals.PartiallyValidDuring(breakIntervals).Union(breakIntervals).Merge();

            if (fi.List.Count == 0)
                return resultingIntervals;

            //------------------------------------------------------------------------

            TimeCollection absence = RegistrationAttendance(registrations).Inverse(period);
            TimeCollection registrationsErasedByFlexPatch = new TimeCollection();

            // Each absence gap inside the period counts only if exactly two registrations sit on
            // its edges and both lack a ReasonId; a registration with a reason, or two
            // registrations at the same edge time, rule the gap out.
            foreach (TimeEntry te in absence)
            {
                List<Registration> l = registrations.Where(r => (r.Time == te.D0 ||  r.Time == te.D1) && !r.ReasonId.HasValue).ToList();
                if (l.Count == 2)
                    registrationsErasedByFlexPatch.Add(te);
            }

            // Keeps the parts of those gaps that fall inside the window.
            TimeCollection breaksErasedByFlexPatch = registrationsErasedByFlexPatch.Intersect(fi);

            // No registered break inside the window: when registrations exist on both sides of the
            // first window entry and breaks must be registered, the missing break registration is
            // a configuration error.
            if (breaksErasedByFlexPatch.List.Count == 0)
            {
                // fi holds at least one entry here, since an empty fi returned earlier.
                TimeEntry te = fi.List.FirstOrNull();

                if (ExistRegistration(RegistrationExistMode.After, registrations, te.D1)
                    && ExistRegistration(RegistrationExistMode.Before, registrations, te.D0))
                {
                    if (configuration.Header.hasToRegisterBreak)
                        throw new RuleConfigurationException("Rast registrering saknas.");
                }
            }
            else if (breaksErasedByFlexPatch.List.Count >= 1)
            {
                // Each registered break is handled only if there are registrations both strictly
                // before and strictly after it.
                foreach (TimeEntry theBreak in breaksErasedByFlexPatch.List)
                {
                    if (ExistRegistration(RegistrationExistMode.After, registrations, theBreak.D1)
                     && ExistRegistration(RegistrationExistMode.Before, registrations, theBreak.D0))
                    {

                        TimeSpan durationOfIssue = theBreak.D1 - theBreak.D0;
                        // Parsed with XmlConvert inside the loop, so an unparseable minimum fails
                        // only once a registered break is reached.
                        TimeSpan minimumBreakLength = XmlConvert.ToTimeSpan(configuration.Header.minimumBreakLength);
                        // Short break: the gap is widened by the missing amount. Example:
                        // registered 12:00–12:20 with a 30 min minimum gives needToPatch of 10
                        // min.
                        if (durationOfIssue < minimumBreakLength)
                        {
                            TimeSpan needToPatch = TimeSpan.Zero;

                            needToPatch = minimumBreakLength.Subtract(durationOfIssue);

                            // The two edge registrations are taken in time order, so the
                            // start-side registration is tried before the end-side one.
                            List<Registration> thisBreaksRegistrations = registrations.Where(r => r.Time == theBreak.D1 || r.Time == theBreak.D0).ToList();
                            thisBreaksRegistrations.Sort(new Comparison<Registration>((a, b) => { return a.Time.CompareTo(b.Time); }));

                            // The padding must stay within the merged window containing this
                            // absence.
                            TimeEntry someFlex = fi.List.Where(f => f.IsIntersecting(theBreak)).FirstOrNull();

                            // Set once one edge has been moved; only one edge is moved per break,
                            // because each successful branch ends the loop with break.
                            bool update = false;

                            foreach (Registration r in thisBreaksRegistrations)
                            {
                                // End side: the end registration moves later by needToPatch, but
                                // only if the new time stays strictly before the window end.
                                if (r.Time == theBreak.D1 && r.Time + needToPatch < someFlex.D1)
                                {
                                    update = true;
                                    r.Time = r.Time + needToPatch;

                                    // Filler covers the added stretch after the registered break
                                    // end.
                                    resultingIntervals.Add(new ResultingInterval()
                                    {
                                        Start = theBreak.D1,
                                        End = r.Time,
                                        Length = needToPatch,
                                        IntervalSubTypeId = configuration.Header.IntervalSubTypeIdBreakFiller.Value
                                    });

                                    // The break interval spans the widened range, while its Length
                                    // keeps the registered absence length.
                                    resultingIntervals.Add(new ResultingInterval()
                                    {
                                        Start = theBreak.D0,
                                        End = r.Time,
                                        Length = theBreak.D1 - theBreak.D0,
                                        IntervalSubTypeId = configuration.Header.IntervalSubTypeIdBreak.Value
                                    });

                                    break;
                                }
                                // Start side: allowed when the moved time stays at or after the
                                // window start. Example: window from 11:30, registration at 12:00
                                // moves to 11:50, giving filler 11:50–12:00 and break 11:50–12:20
                                // with Length 20 min.
                                if (r.Time == theBreak.D0 && someFlex.D0 <= (r.Time - needToPatch))
                                {
                                    update = true;
                                    r.Time = r.Time - needToPatch;

                                    resultingIntervals.Add(new ResultingInterval()
                                    {
                                        Start = r.Time,
                                        End = theBreak.D0,
                                        Length = needToPatch,
                                        IntervalSubTypeId = configuration.Header.IntervalSubTypeIdBreakFiller.Value
                                    });

                                    resultingIntervals.Add(new ResultingInterval()
                                    {
                                        Start = r.Time,
                                        End = theBreak.D1,
                                        Length = theBreak.D1 - theBreak.D0,
                                        IntervalSubTypeId = configuration.Header.IntervalSubTypeIdBreak.Value
                                    });

                                    break;
                                }
                            }

                            // Neither edge could be moved within the window, so this throws
                            // instead of emitting a short break.
                            if (!update)
                                throw new RuleConfigurationException("Oväntat fall i rastregeln: Hittar inte registreringen att uppdatera vid rastutfyllnad.");

                        }
                        else
                        {
                            // Rast någon gång
                            resultingIntervals.Add(new ResultingInterval()
                            {
                                Start = theBreak.D0,
                                End = theBreak.D1,
                                Length = theBreak.D1 - theBreak.D0,
                                IntervalSubTypeId = configuration.Header.IntervalSubTypeIdBreak.Value
                            });
                        }
                    }
                }
            }
           // Returns the same list object it received, with any new intervals appended.
           return resultingIntervals;
        }

        /// <summary>
        /// Explicit IRule members forward to the base class implementations.
        /// </summary>
        string IRule.GetId() { return base.GetId(); }
        IntervalGroup IRule.GetIntervalGroup() { return base.GetIntervalGroup(); }
        void IRule.SetStandardIntervalMap(Dictionary<WebTime.Bocif.ScheduleStandardIntervalType, int> a) { base.SetStandardIntervalMap(a); }
    }
}
