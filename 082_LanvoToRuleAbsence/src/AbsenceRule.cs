/*
 * Turns a serialized absence configuration into per-day absence results, splitting a work day's
 * absence among planned absence types, registration reason codes and improper absence. The
 * constructor deserializes the configuration, remaps its ids and builds lookup dictionaries keyed
 * by interval subtype. GetEffectiveSchedule must run first: it fills the shared _absenceRuleHelper
 * with planned intervals. EvaluateAbsencePlanned then reads scheduled absence from that helper and
 * divides absence time by percent budgets. EvaluateAbsenceRegistration assigns what is left to
 * reason codes or improper absence and may add an open-ended continuing interval to the same
 * helper. PostWorkpassCreator separately creates extra workpass providers for days inside long
 * gaps between real workpasses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;
using ScheduleIntervalType = LanvoTo.Contracts.ScheduleIntervalType;
using PRITANEX.Localization;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;
using LanvoTo.Rule.Absence.Sick;
using LanvoTo.Rule.Helpers ;

namespace LanvoTo.Rule.Absence
{
    /// <summary>
    /// Absence rule for the NonOvertime interval group. It keeps per-calculation state in
    /// _absenceRuleHelper and extraInterval, so one instance should see its calls in order:
    /// schedule building first, then evaluation for each day.
    /// </summary>
    public class AbsenceRule : BaseRule, IRule
    {
        /// <summary>
        /// Holds the deserialized configuration after ReMapReferences has rewritten its ids. The
        /// constructor also changes part-time percents in it to fractions, so readers of the
        /// Configuration property see those changed values.
        /// </summary>
        protected AbsenceRuleConfiguration configuration = null;

        /// <summary>
        /// Used as a set, with each key equal to its value. It holds every reason id that this rule
        /// claims, from rule interval configs and from part-day rules. A registration counts for
        /// this rule only if its reason is in here.
        /// </summary>
        private Dictionary<int, int> ourReasonIds;
        protected AbsenceRuleConfigurationHeader Header { get; set; }
        private AbsenceRuleHelper _absenceRuleHelper;
        /// <summary>
        /// Maps an interval subtype to the first reason id configured for it. Rule interval configs
        /// are read before part-day rules, so on a clash the rule interval config wins.
        /// </summary>
        private Dictionary<int, int?> mapIntervalSubtyp2ReasonId;
        /// <summary>
        /// The percent values held here are fractions after the constructor runs, e.g. a configured
        /// 50 is stored as 0.5.
        /// </summary>
        private Dictionary<int, ParttimeAbsence> partTimeAbsenceDictionary;
        /// <summary>
        /// Maps a subtype to the subtype that continues it. A null value means the interval
        /// continues with its own subtype.
        /// </summary>
        private Dictionary<int, int?> continuanceIntervals;
        private Dictionary<int, PlannedAbsenceCalendarDay> plannedAbsenceCalendarDays;
        /// <summary>
        /// Used as a set of subtypes whose resulting intervals count as attendance, not absence,
        /// when absence is computed.
        /// </summary>
        private Dictionary<int, int> excludingIntervals;
        /// <summary>
        /// Holds at most one interval handed in from outside. It is added to the schedule on the
        /// next GetEffectiveSchedule call and then cleared.
        /// </summary>
        private EffectiveScheduleInterval extraInterval;

        /// <summary>
        /// The dictionaries built here all take the first entry per subtype and skip null subtypes,
        /// except excludingIntervals, which throws ArgumentException when a subtype appears twice.
        /// </summary>
        public AbsenceRule(RuleConfig config, PRITANEX.Localization.LocalizedTextCache textCache)
            : base(IntervalGroup.NonOvertime, config, textCache)
        {
            // Deserialization has to come first because ReMapReferences rewrites ids inside this
            // object. The dictionaries below are built afterwards, so their keys are the mapped
            // ids.
            this.configuration = DeSerialize<AbsenceRuleConfiguration>(this.config.Config);

            ReMapReferences();
            Header = configuration.Header;

            mapIntervalSubtyp2ReasonId = new Dictionary<int, int?>();
            // First entry per subtype wins. A config without a ReasonId does not claim the
            // subtype, so a later config with a reason for the same subtype can still be added.
            foreach (RuleIntervalConfig cfg in this.config.RuleIntervalConfigs)
            {
                if (!mapIntervalSubtyp2ReasonId.ContainsKey(cfg.IntervalSubTypeId))
                {
                    if (cfg.ReasonId.HasValue)
                        mapIntervalSubtyp2ReasonId.Add(cfg.IntervalSubTypeId, cfg.ReasonId);
                }
            }

            ourReasonIds = new Dictionary<int, int>();
            foreach (RuleIntervalConfig cfg in this.config.RuleIntervalConfigs)
            {
                if (cfg.ReasonId != null)
                    if (!ourReasonIds.ContainsKey(cfg.ReasonId.Value))
                        ourReasonIds.Add(cfg.ReasonId.Value, cfg.ReasonId.Value);
            }

            // Part-day rules add their reasons to the claimed set. They add a subtype-to-reason
            // mapping only for subtypes that no rule interval config has mapped yet.
            if (configuration.partdayAbsenceIntervalRule != null)
            {
                foreach (var part in configuration.partdayAbsenceIntervalRule)
                {
                    if (part.reasonId != null)
                    {
                        if (!ourReasonIds.ContainsKey(part.reasonId.Value))
                        {
                            ourReasonIds.Add(part.reasonId.Value, part.reasonId.Value);
                        }
                    }
                    if (part.IntervalSubTypeId != null && !mapIntervalSubtyp2ReasonId.ContainsKey(part.IntervalSubTypeId.Value))
                    {
                        if (part.reasonId != null)
                        {
                            mapIntervalSubtyp2ReasonId.Add(part.IntervalSubTypeId.Value, part.reasonId);
                        }
                    }
                }
            }



            partTimeAbsenceDictionary = new Dictionary<int, ParttimeAbsence>();
            if (configuration.parttimeAbsenc != null)
            {
                foreach (var item in configuration.parttimeAbsenc)
                {
                    if (item.IntervalSubTypeId != null)
                    {
                        if (!partTimeAbsenceDictionary.ContainsKey(item.IntervalSubTypeId.Value))
                        {
                            // Converts the percent to a fraction, e.g. 75 becomes 0.75, while null
                            // stays null. Only the first item per subtype is converted, because
                            // later duplicates never reach this branch.
                            item.percent = item.percent == null ? (decimal?)null : item.percent.Value / 100;
                            partTimeAbsenceDictionary.Add(item.IntervalSubTypeId.Value, item);
                        }
                    }
                }
            }


            continuanceIntervals = new Dictionary<int, int?>();
            if (configuration.continuanceIntervals != null)
            {
                foreach (ContinuanceIntervals ci in configuration.continuanceIntervals)
                {
                    if (ci.IntervalSubTypeId != null)
                    {
                        if (!continuanceIntervals.ContainsKey(ci.IntervalSubTypeId.Value))
                        {
                            // The stored continuation may be null. Readers then fall back to the
                            // key itself, as GetIntervalTypesForCountiuousAbsence does.
                            continuanceIntervals.Add(ci.IntervalSubTypeId.Value, ci.IntervalSubTypeIdContinuanceInterval);
                        }
                    }

                }
            }

            plannedAbsenceCalendarDays = new Dictionary<int, PlannedAbsenceCalendarDay>();
            if (configuration.plannedAbsenceCalendarDays != null)
            {
                foreach (PlannedAbsenceCalendarDay p in configuration.plannedAbsenceCalendarDays)
                {
                    if (p.IntervalSubTypeId != null)
                    {
                        if (!plannedAbsenceCalendarDays.ContainsKey(p.IntervalSubTypeId.Value))
                        {
                            plannedAbsenceCalendarDays.Add(p.IntervalSubTypeId.Value, p);
                        }
                    }
                }
            }

            excludingIntervals = new Dictionary<int, int>();
            if (configuration.excludingIntervals != null)
            {
                foreach (ResultingIntervalsExcludingAbsence rie in configuration.excludingIntervals)
                {
                    if (rie.IntervalSubTypeId != null)
                    {
                        // Dictionary.Add throws here when two entries share a subtype id, unlike
                        // the ContainsKey-guarded loops above.
                        excludingIntervals.Add(rie.IntervalSubTypeId.Value, rie.IntervalSubTypeId.Value);
                    }
                }
            }

        }

        /// <summary>
        /// Builds a ReferenceMapCollection from config.References and passes every stored foreign
        /// key through GetMapFk. Interval subtypes, reason ids and account ids each use their own
        /// map. Each value is overwritten in place, so this must run exactly once, before anything
        /// reads the ids.
        /// </summary>
        protected void ReMapReferences()
        {
            ReferenceMapCollection rm = ReferenceMapCollection.Create(config.References);
            this.configuration.Header.IntervalSubTypeIdPlannedAttendance = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdPlannedAttendance);
            this.configuration.Header.IntervalSubTypeIdAttendance = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdAttendance);
            this.configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan);
            this.configuration.Header.IntervalSubTypeIdImproperAbsence = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdImproperAbsence);

            if (this.configuration.continuanceIntervals != null)
                foreach (ContinuanceIntervals ci in this.configuration.continuanceIntervals)
                {
                    ci.IntervalSubTypeId = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, ci.IntervalSubTypeId);
                    ci.IntervalSubTypeIdContinuanceInterval = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, ci.IntervalSubTypeIdContinuanceInterval);
                }

            if (this.configuration.parttimeAbsenc != null)
                foreach (ParttimeAbsence at in this.configuration.parttimeAbsenc)
                {
                    at.IntervalSubTypeId = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, at.IntervalSubTypeId);
                    at.IntervalSubTypeIdAbsenceLeft = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, at.IntervalSubTypeIdAbsenceLeft);

                }

            if (this.configuration.plannedAbsenceCalendarDays != null)
                foreach (PlannedAbsenceCalendarDay im in this.configuration.plannedAbsenceCalendarDays)
                {
                    im.IntervalSubTypeId = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, im.IntervalSubTypeId);
                    im.IntervalSubTypeIdNext = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, im.IntervalSubTypeIdNext);
                }

            // Part-day rules are the only entries that carry reason and account ids. Those are
            // mapped through the registration-reason map and the account map, not the
            // interval-type map.
            if (this.configuration.partdayAbsenceIntervalRule != null)
                foreach (PartDayAbsenceIntervalRule r in this.configuration.partdayAbsenceIntervalRule)
                {
                    r.IntervalSubTypeId = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, r.IntervalSubTypeId);
                    r.reasonId = rm.GetMapFk(ReferenceMapCollection.RegistrationReasonMap, r.reasonId);
                    r.accountId = rm.GetMapFk(ReferenceMapCollection.AccountMap, r.accountId);
                }


            if (this.configuration.excludingIntervals != null)
                foreach (ResultingIntervalsExcludingAbsence sei in this.configuration.excludingIntervals)
                {
                    sei.IntervalSubTypeId = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, sei.IntervalSubTypeId);
                }
        }

        /// <summary>
        /// Returns the configured rule intervals plus one synthetic RuleIntervalConfig for each
        /// part-day rule that has both an account and a subtype. Rules lacking either one are left
        /// out.
        /// </summary>
        public override RuleIntervalConfig[] GetIntervals()
        {
            // Copies the configured array into a new list, so adding the synthetic entries never
            // changes config.RuleIntervalConfigs.
            List<RuleIntervalConfig> intervals = new List<RuleIntervalConfig>(this.config.RuleIntervalConfigs);
            if (configuration.partdayAbsenceIntervalRule != null)
            {
                foreach (var item in configuration.partdayAbsenceIntervalRule)
                {
                    if (item.accountId != null && item.IntervalSubTypeId != null)
                    {
                        RuleIntervalConfig cf = new RuleIntervalConfig();
                        cf.AccountId = item.accountId.Value;
                        // The standard type comes from the rule's ScheduleStandardInterval through
                        // the base GetScheduleStandardIntervalTypeId. It may be null, which
                        // RuleIntervalConfig accepts here.
                        cf.IntervalStandardTypeId = GetScheduleStandardIntervalTypeId(item.ScheduleStandardInterval);
                        cf.IntervalSubTypeId = item.IntervalSubTypeId.Value;
                        cf.ReasonId = item.reasonId;
                        intervals.Add(cf);
                    }
                }
            }
            return intervals.ToArray();
        }

        /// <summary>
        /// Returns a fresh helper to the caller. It is not the _absenceRuleHelper instance that
        /// this rule fills in GetEffectiveSchedule.
        /// </summary>
        public override object CreateRuleHelper()
        {
            return new AbsenceRuleHelper();
        }

        /// <summary>
        /// Adds planned intervals that fall in the range, plus any pending external interval, to
        /// effectiveSchedule. Each one is also registered in a new AbsenceRuleHelper, whose ongoing
        /// intervals are appended at the end. The same list is returned after being changed in
        /// place.
        /// </summary>
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IEnumerable<EffectiveScheduleInterval> plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            // Intervals already in the effective schedule always get their standard type from
            // interval2Default when the subtype is mapped, overwriting any value they had. Planned
            // intervals below are filled only when their standard type is null.
            foreach (var i in effectiveSchedule)
            {
                if (interval2Default.ContainsKey(i.IntervalSubTypeId))
                {
                    i.IntervalStandardTypeId = interval2Default[i.IntervalSubTypeId];
                }
            }

            // A new helper on every call drops all state from the previous calculation. Start and
            // End are fixed bounds, and ResetCalcPeriod then receives the requested range.
            _absenceRuleHelper = new AbsenceRuleHelper();
            _absenceRuleHelper.Start = new DateTime(2010, 1, 1);
            _absenceRuleHelper.End = new DateTime(2016, 1, 1);

            _absenceRuleHelper.ResetCalcPeriod(from, to);


            foreach (EffectiveScheduleInterval i in plannedSchedule)
            {
                if (i.IntervalStandardTypeId == null && interval2Default.ContainsKey(i.IntervalSubTypeId))
                    i.IntervalStandardTypeId = interval2Default[i.IntervalSubTypeId];

                // Only Start is cut to whole minutes, e.g. 08:00:30.500 becomes 08:00:00. End is
                // left as it is.
                if (i.Start.Second != 0 || i.Start.Millisecond != 0)
                {
                    i.Start = new DateTime(i.Start.Year, i.Start.Month, i.Start.Day, i.Start.Hour, i.Start.Minute, 0);
                }

                // An open-ended interval (End equal to DateTime.MaxValue) is taken only if it
                // starts at or after from. A bounded one is taken if it overlaps: it ends after
                // from and starts no later than to. For example, with from at midnight, an
                // interval from 22:00 the evening before to 02:00 is taken, but one ending exactly
                // at midnight is not.
                if ((from <= i.Start && i.End == DateTime.MaxValue) || (from < i.End && i.Start <= to && i.End != DateTime.MaxValue))
                {

                    // Part-time subtypes pass their fractional percent to the helper, which may be
                    // null. Every other subtype is added at full weight.
                    if (partTimeAbsenceDictionary.ContainsKey(i.IntervalSubTypeId))
                    {
                        _absenceRuleHelper.Add(i, partTimeAbsenceDictionary[i.IntervalSubTypeId].percent);
                    }
                    else
                    {
                        _absenceRuleHelper.Add(i);
                    }

                    effectiveSchedule.Add(i);
                }
            }


            // The pending external interval is handled like a planned one but without the range
            // check. Clearing it afterwards means it is added on only one call.
            if (extraInterval != null)
            {
                if (interval2Default.ContainsKey(extraInterval.IntervalSubTypeId))
                {
                    extraInterval.IntervalStandardTypeId = interval2Default[extraInterval.IntervalSubTypeId];
                }
                if (partTimeAbsenceDictionary.ContainsKey(extraInterval.IntervalSubTypeId))
                {
                    _absenceRuleHelper.Add(extraInterval, partTimeAbsenceDictionary[extraInterval.IntervalSubTypeId].percent);
                }
                else
                {
                    _absenceRuleHelper.Add(extraInterval);
                }

                effectiveSchedule.Add(extraInterval);
                extraInterval = null;
            }

            // GetOnGoing is asked only after every interval for this call has been added, so it
            // sees the complete set.
            effectiveSchedule.AddRange(_absenceRuleHelper.GetOnGoing(plannedSchedule));
            return effectiveSchedule;
        }

        /// <summary>
        /// Keeps only the latest-starting interval handed in before the next GetEffectiveSchedule
        /// call. An interval with the same or an earlier start than the one already held is
        /// ignored.
        /// </summary>
        public void AddExternalAbsenceInterval(EffectiveScheduleInterval interval)
        {
            if (extraInterval == null || extraInterval.Start < interval.Start)
            {
                extraInterval = interval;
            }
        }

        /// <summary>
        /// Maps each configured interval to a ScheduleIntervalType, using -1 when no standard type
        /// is set. The second delegate leaves out the improper-absence subtype, so that subtype is
        /// never reported for a group.
        /// </summary>
        public override ScheduleIntervalType[] GetIntervalsForGroup(IntervalGroup group)
        {
            return GetIntervalsForGroup<ScheduleIntervalType>
            (
                group,
                delegate(RuleIntervalConfig cfg)
                {
                    return new ScheduleIntervalType()
                    {
                        IntervalStandardTypeId = cfg.IntervalStandardTypeId.HasValue ? cfg.IntervalStandardTypeId.Value : -1,
                        IntervalSubTypeId = cfg.IntervalSubTypeId,
                    };
                },
                delegate(RuleIntervalConfig cfg)
                {
                    return cfg.IntervalSubTypeId != Header.IntervalSubTypeIdImproperAbsence;
                }
            );
        }

        /// <summary>
        /// Absence is the planned-attendance intervals (held in scheduledAbsence) minus the
        /// attendance-according-to-plan intervals, clipped to period. Excluding intervals count as
        /// attendance. When none of them are present, a single planned interval with a shorter
        /// Length than its span has its unpaid gap handled specially, so the gap is not reported as
        /// absence.
        /// </summary>
        public override TimeCollection GetAbsence(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            TimeCollection scheduledAbsence, plannedAttendance, exceptingIntervalsCollection;
            scheduledAbsence = GetIntervals(resultingIntervals, Header.IntervalSubTypeIdPlannedAttendance);
            plannedAttendance = GetIntervals(resultingIntervals, Header.IntervalSubTypeIdAttendanceAccordingToPlan);

            if (excludingIntervals.Count > 0)
            {
                // Every resulting interval whose subtype is in excludingIntervals is added to
                // attendance, so time spent in those intervals is never counted as absence.
                exceptingIntervalsCollection = new TimeCollection(resultingIntervals.Where(i => excludingIntervals.ContainsKey(i.IntervalSubTypeId)).Select(i => new TimeEntry(i.Start, i.End)).ToList().ToArray());
                if (!exceptingIntervalsCollection.IsEmpty)
                {
                    plannedAttendance = plannedAttendance.Union(exceptingIntervalsCollection);

                }
                else
                {
                    // Picks planned intervals whose Length is shorter than their span, meaning
                    // they include unpaid time. Example: 08:00–17:00 with Length 8h gives
                    // wholedply = 1h. The special handling applies only when exactly one such
                    // interval exists.
                    List<ResultingInterval> sched = resultingIntervals.Where(i => i.IntervalSubTypeId == Header.IntervalSubTypeIdPlannedAttendance && i.Length != null && i.Length < i.End.Subtract(i.Start)).ToList();
                    if (sched.Count == 1)
                    {
                        ResultingInterval r = sched[0];
                        TimeSpan wholedply = r.End.Subtract(r.Start).Subtract(r.Length.Value);
                        if (plannedAttendance.IsEmpty)
                        {
                            // With no attendance at all, the planned interval is rebuilt as two
                            // parts with the gap in the middle. For 08:00–17:00 with Length 8h,
                            // halfway is 4h, giving 08:00–12:00 and 13:00–17:00. Unlike
                            // GetPlannedAttendance, the half is not rounded to whole minutes here.
                            scheduledAbsence = new TimeCollection();
                            TimeSpan halfway = TimeSpan.FromMinutes(r.Length.Value.TotalMinutes / 2);
                            scheduledAbsence.Add(new TimeEntry(r.Start, r.Start.Add(halfway)));
                            scheduledAbsence.Add(new TimeEntry(r.Start.Add(halfway).Add(wholedply), r.End));
                        }
                        else
                        {
                            // The uncovered parts of the planned time are walked in list order,
                            // and up to wholedply of them is added to attendance, so the unpaid
                            // gap is taken from time not worked. Example: planned 08:00–17:00 with
                            // Length 8h, attendance 08:00–10:00 and 14:00–17:00. The uncovered
                            // part 10:00–14:00 gives 10:00–11:00 to attendance, leaving
                            // 11:00–14:00 as absence.
                            TimeCollection reverseAttendancePlan = plannedAttendance.Inverse(scheduledAbsence);


                            TimeSpan sumWholeDply = TimeSpan.Zero;
                            foreach (TimeEntry rep in reverseAttendancePlan.List)
                            {
                                if (sumWholeDply >= wholedply)
                                {
                                    break;
                                }
                                TimeSpan addingDply = TimeSpan.Zero;
                                // Adds at most the part of wholedply still missing. A long gap is
                                // therefore cut, and later gaps get nothing once the sum is
                                // reached.
                                if (rep.Duration > wholedply - sumWholeDply)
                                {
                                    addingDply = wholedply - sumWholeDply;
                                }
                                else
                                {
                                    addingDply = rep.Duration;
                                }
                                plannedAttendance.Add(new TimeEntry(rep.D0, rep.D0.Add(addingDply)));
                                sumWholeDply += addingDply;
                            }

                        }

                    }
                }
            }

            // Complement keeps the planned time not covered by attendance within period. The
            // result is sorted so later steps can walk it in time order.
            TimeCollection absence = scheduledAbsence.Complement(plannedAttendance, period);
            absence.Sort();
            return absence;
        }

        /// <summary>
        /// Returns planned attendance. A single planned interval with unpaid time is split into two
        /// parts, and the gap goes where an excepting interval lies if possible. Otherwise the
        /// planned-attendance intervals are returned as they are.
        /// </summary>
        public override TimeCollection GetPlannedAttendance(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            TimeCollection plannedAttendance = null;
            List<ResultingInterval> sched = resultingIntervals.Where(i => i.IntervalSubTypeId == Header.IntervalSubTypeIdPlannedAttendance && i.Length != null && i.Length < i.End.Subtract(i.Start)).ToList();
            if (sched.Count == 1)
            {
                ResultingInterval r = sched[0];
                // Half of Length is rounded to whole minutes with Math.Round's default to-even
                // rule. Example: Length 7h45 is 465 minutes, half is 232.5, which rounds to 232
                // minutes.
                TimeSpan halfway = TimeSpan.FromMinutes(Math.Round(r.Length.Value.TotalMinutes / 2, 0));
                TimeSpan wholedply = r.End.Subtract(r.Start).Subtract(r.Length.Value);

                TimeCollection acc = GetIntervals(resultingIntervals, Header.IntervalSubTypeIdAttendanceAccordingToPlan);
                TimeCollection exceptingIntervalsCollection = new TimeCollection(resultingIntervals.Where(i => excludingIntervals.ContainsKey(i.IntervalSubTypeId)).Select(i => new TimeEntry(i.Start, i.End)).ToList().ToArray());

                // The gap is placed in the middle unless there is attendance and exactly one
                // excepting interval to anchor it.
                if (acc.IsEmpty || exceptingIntervalsCollection.IsEmpty || exceptingIntervalsCollection.List.Count != 1)
                {
                    plannedAttendance = new TimeCollection();
                    plannedAttendance.Add(new TimeEntry(r.Start, r.Start.Add(halfway)));
                    plannedAttendance.Add(new TimeEntry(r.Start.Add(halfway).Add(wholedply), r.End));

                }
                else
                {
                    TimeEntry excepted = exceptingIntervalsCollection.List[0];
                    DateTime exceptedFrom = excepted.D0;
                    // If the excepting interval lies strictly inside the planned one, the gap
                    // starts at the excepting start when the gap still fits before the planned
                    // end. Otherwise it ends at the excepting end, and failing that it starts at
                    // halfway. Example: planned 08:00–17:00, 1h gap, excepting 12:00–12:30 gives
                    // 08:00–12:00 and 13:00–17:00.
                    if (r.Start < excepted.D0 && excepted.D1 < r.End)
                    {
                        if (excepted.D0.Add(wholedply) < r.End)
                        {
                            exceptedFrom = excepted.D0;

                        }
                        else if (r.Start < excepted.D1.Subtract(wholedply))
                        {
                            exceptedFrom = excepted.D1.Subtract(wholedply);
                        }
                        else
                        {
                            exceptedFrom = r.Start.Add(halfway);
                        }

                        plannedAttendance = new TimeCollection();
                        plannedAttendance.Add(new TimeEntry(r.Start, exceptedFrom));
                        plannedAttendance.Add(new TimeEntry(exceptedFrom.Add(wholedply), r.End));

                    }
                    else
                    {
                        plannedAttendance = new TimeCollection();
                        plannedAttendance.Add(new TimeEntry(r.Start, r.Start.Add(halfway)));
                        plannedAttendance.Add(new TimeEntry(r.Start.Add(halfway).Add(wholedply), r.End));
                    }

                }

            }
            else
            {
                plannedAttendance = GetIntervals(resultingIntervals, Header.IntervalSubTypeIdPlannedAttendance);
            }

            return plannedAttendance;
        }

        /// <summary>
        /// Attendance according to plan is returned without change. The period argument is not
        /// used.
        /// </summary>
        public override TimeCollection GetAttendanceToPlan(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            return GetIntervals(resultingIntervals, Header.IntervalSubTypeIdAttendanceAccordingToPlan);
        }


        /// <summary>
        /// Groups the given intervals by subtype into time collections. Only subtypes that have a
        /// default standard type in interval2Default are kept.
        /// </summary>
        private Dictionary<int, TimeCollection> GetPlannedAbsence(List<EffectiveScheduleInterval> effectiveScheduleIntervals)
        {
            Dictionary<int, TimeCollection>
                map = new Dictionary<int, TimeCollection>();

            foreach (EffectiveScheduleInterval p in effectiveScheduleIntervals)
            {
                if (interval2Default.ContainsKey(p.IntervalSubTypeId))
                {
                    TimeCollection c;
                    if (!map.TryGetValue(p.IntervalSubTypeId, out c))
                    {
                        c = new TimeCollection();
                        map.Add(p.IntervalSubTypeId, c);
                    }

                    c.Add(new TimeEntry(p.Start, p.End));
                }
            }
            return map;
        }




        /// <summary>
        /// For each absence entry, looks for the registration nearest before its start and the one
        /// nearest after its end. A registration is used only if its reason id is claimed by this
        /// rule, and the closer one wins. Each matched entry becomes a ResultingInterval with the
        /// interval type tied to that reason. Matched entries are removed from absence through the
        /// ref parameter.
        /// </summary>
        private List<ResultingInterval> GetAbsenceReasonFromRegistrations(ref TimeCollection absence, List<Registration> registrations, TimeCollection period)
        {
            List<ResultingInterval> result = new List<ResultingInterval>();
            TimeCollection absenceRemovedIfItHasARegWithReasonCode = new TimeCollection();

            // Sorting first makes the results come out in time order.
            absence.Sort();
            foreach (TimeEntry absenceEntry in absence)
            {
                Registration reg = null;

                // l0 holds registrations at or before the entry start and l1 those at or after its
                // end. Each is ordered so its first element is the one nearest the entry. Note the
                // crossed names: reg1 comes from l0 (before) and reg0 from l1 (after).
                List<Registration> l0 = registrations.Where
                    (
                        delegate(Registration r)
                        {
                            return r.Time <= absenceEntry.D0;
                        }
                     ).OrderBy
                    (
                        delegate(Registration a, Registration b)
                        {
                            return RegistrationComparerReverse.Instance.Compare(a, b);
                        }
                    ).ToList();

                List<Registration> l1 = registrations.Where
                   (
                       delegate(Registration r)
                       {
                           return r.Time >= absenceEntry.D1;
                       }
                    ).OrderBy
                   (
                       delegate(Registration a, Registration b)
                       {
                           return RegistrationComparer.Instance.Compare(a, b);

                       }
                   ).ToList();

                Registration reg0 = l1.FirstOrNull();
                Registration reg1 = l0.FirstOrNull();

                if (reg1 != null)
                {
                    // A registration without a reason, or with a reason this rule does not claim,
                    // is ignored. The other side can still match.
                    if (reg1.ReasonId == null || !ourReasonIds.ContainsKey(reg1.ReasonId.Value))
                    {
                        reg1 = null;
                    }

                }
                if (reg0 != null)
                {
                    if (reg0.ReasonId == null || !ourReasonIds.ContainsKey(reg0.ReasonId.Value))
                    {
                        reg0 = null;
                    }

                }

                if (reg0 != null && reg1 != null)
                {
                    // Uses TimeEntry.Distance to compare the two. The strict comparison means a
                    // tie goes to the registration before the entry.
                    if (absenceEntry.Distance(reg0.Time) < absenceEntry.Distance(reg1.Time))
                    {
                        reg = reg0;
                    }
                    else
                    {
                        reg = reg1;
                    }
                }
                else if (reg0 != null)
                {
                    reg = reg0;
                }
                else if (reg1 != null)
                {
                    reg = reg1;
                }

                if (reg != null)
                {
                    ScheduleIntervalType[] ss = GetIntervalFromReason(reg.ReasonId.Value);
                    // A reason must map to exactly one interval type, counting both base configs
                    // and part-day rules. None or several throw a configuration exception for the
                    // whole evaluation.
                    if (ss.Length != 1)
                    {
                        throw new RuleConfigurationException(localizedTextCache.GetText("RunTimeText_ReasonCodeNotAssignedAccountAndInterval"));
                    }
                    ScheduleIntervalType scheduleInterval = ss[0];
                    ResultingInterval item = new ResultingInterval
                    {
                        Start = absenceEntry.D0,
                        End = absenceEntry.D1,
                        IntervalSubTypeId = scheduleInterval.IntervalSubTypeId,
                        Length = absenceEntry.D1 - absenceEntry.D0,
                        IntervalStandardTypeId = scheduleInterval.IntervalStandardTypeId,
                        ReasonId = reg.ReasonId,

                    };
                    result.Add(item);
                    absenceRemovedIfItHasARegWithReasonCode.Add(absenceEntry);

                }

            }
            // Intersecting absence with the inverse of the matched entries within period removes
            // exactly the entries that got a reason and keeps the rest.
            TimeCollection newAbsence = absence.Intersect(absenceRemovedIfItHasARegWithReasonCode.Inverse(period));
            absence = newAbsence;
            return result;
        }


        /// <summary>
        /// Returns null for a null id or for a subtype with no configured reason, so callers can
        /// assign the result to ReasonId directly.
        /// </summary>
        private int? GetReasonIdFromInterval(int? intervalId)
        {
            if (intervalId != null)
            {
                if (!mapIntervalSubtyp2ReasonId.ContainsKey(intervalId.Value))
                    return null;
                return mapIntervalSubtyp2ReasonId[intervalId.Value];
            }
            return null;
        }

        /// <summary>
        /// For each continuance entry, yields its continuation subtype, or the key itself when the
        /// continuation is null.
        /// </summary>
        public IEnumerable<int?> GetIntervalTypesForCountiuousAbsence()
        {
            return continuanceIntervals.Select(o => new int?(o.Value.HasValue ? o.Value.Value : o.Key));
        }

        /// <summary>
        /// Adds to the base result one entry per part-day rule with this reason, using -1 when the
        /// rule has no standard type. Two or more entries make GetAbsenceReasonFromRegistrations
        /// throw.
        /// </summary>
        public override ScheduleIntervalType[] GetIntervalFromReason(int reasonId)
        {
            List<ScheduleIntervalType> l = new List<ScheduleIntervalType>(base.GetIntervalFromReason(reasonId));
            if (configuration.partdayAbsenceIntervalRule != null)
            {
                foreach (var item in configuration.partdayAbsenceIntervalRule)
                {
                    if (item.reasonId != null && item.reasonId.Value == reasonId)
                    {
                        int? tt = GetScheduleStandardIntervalTypeId(item.ScheduleStandardInterval);
                        ScheduleIntervalType sit = new ScheduleIntervalType()
                                    {
                                        IntervalStandardTypeId = tt.HasValue ? tt.Value : -1,
                                        IntervalSubTypeId = item.IntervalSubTypeId.Value,
                                    };
                        l.Add(sit);
                    }
                }
            }

            return l.ToArray();
        }

        /// <summary>
        /// Does nothing unless an improper-absence subtype is configured. Otherwise it marks the
        /// work day as an error once for every resulting interval of that subtype, with the
        /// interval's start and end times in the message.
        /// </summary>
        public override void Validate(IWorkDay workDay, List<ResultingInterval> resultingIntervals)
        {
            if (!Header.IntervalSubTypeIdImproperAbsence.HasValue)
                return;
            foreach (ResultingInterval r in resultingIntervals)
            {
                if (r.IntervalSubTypeId == Header.IntervalSubTypeIdImproperAbsence.Value)
                {
                    string errorText = string.Format("Otillåten frånvaro {0}-{1}", r.Start.ToShortTimeString(), r.End.ToShortTimeString());
                    workDay.SetStatus(WorkpassStatus.Error, ViolationLevel.Normal, errorText);
                }
            }
        }

        /// <summary>
        /// Builds a seconds budget for each scheduled-absence subtype: the smaller of the scheduled
        /// length and planned attendance, times the percent. Example: scheduled 8h, planned 7h30,
        /// percent 0.5 gives 27000 × 0.5 = 13500 seconds. Subtypes without a part-time entry or
        /// percent use 1.
        /// </summary>
        private Dictionary<int, AbsenceTime> Absencetime(bool excludeWholeDayAbsence, TimeSpan plannedAttendance, Dictionary<int, TimeCollection> scheduledAbsence)
        {
            Dictionary<int, AbsenceTime> absenceTime = new Dictionary<int, AbsenceTime>();
            foreach (KeyValuePair<int, TimeCollection> v in scheduledAbsence)
            {
                TimeSpan scheduledAbsenceLength = v.Value.Duration;

                ParttimeAbsence pa = null;
                if (!partTimeAbsenceDictionary.TryGetValue(v.Key, out pa))
                    pa = null;

                decimal percent = object.ReferenceEquals(pa, null) ? 1 : pa.percent.HasValue ? pa.percent.Value : 1;
                // A subtype is left out only when whole-day absence is excluded, its percent is 1
                // and its scheduled length covers all planned attendance. Partial or shorter
                // absences always get a budget.
                if (!excludeWholeDayAbsence || percent < 1 || scheduledAbsenceLength < plannedAttendance)
                {
                    // The decimal product is cast to int, which drops fractional seconds.
                    int total = (int)(((scheduledAbsenceLength < plannedAttendance ? (decimal)scheduledAbsenceLength.TotalSeconds : (decimal)plannedAttendance.TotalSeconds) * percent));
                    if (Header.roundToMinute)
                    {
                        TimeSpan sec = TimeSpan.FromSeconds(total);
                        // Rounds to the nearest minute with Math.Round's to-even rule. Example:
                        // 13530 seconds is 225.5 minutes, which becomes 226 minutes, or 13560
                        // seconds.
                        TimeSpan roundedSec = TimeSpan.FromMinutes(Math.Round(sec.TotalMinutes, 0));
                        total = (int)roundedSec.TotalSeconds;
                    }
                    absenceTime.Add(v.Key,
                        new AbsenceTime
                        {
                            intervalSubTypeId = v.Key,
                            percent = percent,
                            plannedAbsenceLengthDuring = scheduledAbsenceLength < plannedAttendance ? scheduledAbsenceLength : plannedAttendance,
                            total = total,
                            used = 0,
                            intervalSubTypeIdAbsenceLeft = pa == null ? null : pa.IntervalSubTypeIdAbsenceLeft,
                        });
                }

            }
            return absenceTime;
        }



        /// <summary>
        /// Splits the day's absence among planned absence subtypes using the helper filled in
        /// GetEffectiveSchedule, and continues an ongoing continuous absence if there is one.
        /// Covered time is removed from absence through the ref parameter. The absenceStatus object
        /// is changed in place so the next day's call can see the state.
        /// </summary>
        public override List<ResultingInterval> EvaluateAbsencePlanned(object absenceStatus, IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan, TimeCollection plannedAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            IContractWorkpassProvider cwp = workDay.GetFirstOrNull<IContractWorkpassProvider>();
            LanvoTo.Rule.Helpers.AbsenceStatus status = absenceStatus as LanvoTo.Rule.Helpers.AbsenceStatus;

            // A new helper here has no scheduled intervals, so without an earlier
            // GetEffectiveSchedule call nothing is matched against planned absence.
            if (_absenceRuleHelper == null)
            {
                _absenceRuleHelper = new AbsenceRuleHelper();
            }
            // The ordering is ascending by time, so this is the earliest registration. Only
            // whether any registration exists matters: any registration ends the continuous
            // absence and closes open intervals at the account date.
            Registration lastReg = registrations.OrderBy(delegate(Registration a, Registration b) { return a.Time.CompareTo(b.Time); }).FirstOrNull();
            if (!object.ReferenceEquals(lastReg, null))
            {
                status.IsInContinuousAbsence = false;
                status.ContinuousAbsenceIntervalSubTypeId = 0;
                _absenceRuleHelper.CloseOpenAbenceInterval(workDay.AccountDate, effectiveScheduleIntervals, cwp, delegate(int id) { return interval2Default[id]; });
            }

            // The evaluation window runs from the day after the last evaluated absence day to the
            // end of this period. LastAbsenceDay is then moved to one second past this period, so
            // the next day's window starts there.
            TimeCollection someOpenEval = period;
            if (status.LastAbsenceDay != DateTime.MinValue)
            {
                someOpenEval = new TimeCollection(status.LastAbsenceDay, period.List[0].D1);
            }
            status.LastAbsenceDay = period.List[0].D1.AddSeconds(1);
            // A whole-day planned absence in the window closes open intervals before the earlier
            // of its start and the account date.
            AbsencePeriod e = _absenceRuleHelper.ExistPlannedAbsenceWholeDay(someOpenEval);
            if (e != null)
            {
                DateTime closeAllOpenBefore = e.D0 < workDay.AccountDate ? e.D0 : workDay.AccountDate;
                _absenceRuleHelper.CloseOpenAbenceInterval(closeAllOpenBefore, effectiveScheduleIntervals, cwp, delegate(int id) { return interval2Default[id]; });

            }


            _absenceRuleHelper.CloseAllButLastOpenAbsence(workDay.AccountDate, effectiveScheduleIntervals, cwp, delegate(int id) { return interval2Default[id]; });



            Dictionary<int, TimeCollection> interval2Absence = _absenceRuleHelper.GetScheduledAbsence(period);
            // Whole-day absence is excluded only when the header option is set and there is some
            // attendance according to plan.
            bool excludeWholeDayAbsence = Header.attendanceOverridesPlannedAbsence ? !attendanceAccordingToPlan.IsEmpty : false;
            // Works on a copy so MatchPlannedAbsence can shrink it while absence itself stays
            // intact until the final intersection.
            TimeCollection totalAbsence = new TimeCollection(absence.List.ToArray());
            Dictionary<int, AbsenceTime> interval2Percent = Absencetime(excludeWholeDayAbsence, plannedAttendance.Duration, interval2Absence);
            List<ResultingInterval> result = MatchPlannedAbsence(ref totalAbsence, interval2Absence, interval2Percent, period);
            List<ResultingInterval> resIntervals = new List<ResultingInterval>();
            TimeCollection absenceNotMatchedByPlannedAbsence = new TimeCollection(totalAbsence.List.ToArray());
            // Absence not taken by any planned absence is given the continuous-absence subtype
            // while a continuous absence is active, with -1 standard type when that subtype has no
            // default.
            if (!absenceNotMatchedByPlannedAbsence.IsEmpty && !object.ReferenceEquals(status, null) && status.IsInContinuousAbsence)
            {
                foreach (TimeEntry at in absenceNotMatchedByPlannedAbsence.List)
                {
                    resIntervals.Add(new ResultingInterval()
                    {
                        Start = at.D0,
                        End = at.D1,
                        IntervalSubTypeId = status.ContinuousAbsenceIntervalSubTypeId,
                        Length = at.D1.Subtract(at.D0),
                        IntervalStandardTypeId = interval2Default.ContainsKey(status.ContinuousAbsenceIntervalSubTypeId) ? interval2Default[status.ContinuousAbsenceIntervalSubTypeId] : -1,
                        ReasonId = GetReasonIdFromInterval(status.ContinuousAbsenceIntervalSubTypeId),
                    });

                }
            }
            resIntervals.AddRange(result);
            // Removes from absence every span now covered by any produced interval, leaving only
            // what registrations or improper absence must explain.
            absence = absence.Intersect(GetIntervals(resIntervals, i => true).Inverse(period));
            return resIntervals;
        }


        /// <summary>
        /// Assigns absence to reasons from registrations, and the rest to the improper-absence
        /// subtype. If the latest interval of a continuing subtype has no planned attendance after
        /// it, an open-ended interval is added to the helper and the provider so the absence
        /// carries on into later days. This relies on _absenceRuleHelper already existing.
        /// </summary>
        public override List<ResultingInterval> EvaluateAbsenceRegistration(object sickStatus, IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan, TimeCollection plannedAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {

            IContractWorkpassProvider workpassProvider = workDay.GetFirstOrNull<IContractWorkpassProvider>();
            TimeCollection regNonOverlapping = new TimeCollection(absence.List.ToArray());
            List<ResultingInterval> resultingIntervals = GetAbsenceReasonFromRegistrations(ref regNonOverlapping, registrations, period);
            List<ResultingInterval> result = new List<ResultingInterval>();
            TimeCollection stilltOpenAbsence = regNonOverlapping;
            if (!stilltOpenAbsence.IsEmpty)
            {
                // Unmatched absence uses the improper-absence subtype, or 0 when none is
                // configured, with standard type -1.
                ScheduleIntervalType intervalCode = new ScheduleIntervalType() { IntervalStandardTypeId = -1, IntervalSubTypeId = Header.IntervalSubTypeIdImproperAbsence.HasValue ? Header.IntervalSubTypeIdImproperAbsence.Value : 0 };
                stilltOpenAbsence.Sort();
                TimeSpan plannedAttendanceSchedule = PlannedAttendanceDuration(effectiveScheduleIntervals);
                foreach (TimeEntry e in stilltOpenAbsence.List)
                {
                    TimeSpan length = e.D1.Subtract(e.D0);
                    // Lengths are capped by the planned attendance still left, in time order.
                    // Example: 8h planned and open entries of 5h and 4h give lengths 5h and 3h.
                    // The Start and End of each entry are kept as they are.
                    if (plannedAttendanceSchedule < length)
                    {
                        length = plannedAttendanceSchedule;
                    }
                    plannedAttendanceSchedule = plannedAttendanceSchedule.Subtract(length);

                    ResultingInterval res = new ResultingInterval()
                    {
                        Start = e.D0,
                        End = e.D1,
                        IntervalSubTypeId = intervalCode.IntervalSubTypeId,
                        Length = length,
                        IntervalStandardTypeId = intervalCode.IntervalStandardTypeId

                    };
                    result.Add(res);

                }

            }


            result.AddRange(resultingIntervals);
            // Orders by End descending, so this is the latest-ending interval whose subtype has a
            // continuance entry.
            ResultingInterval lastInterval = result.Where(r => continuanceIntervals.ContainsKey(r.IntervalSubTypeId)).OrderBy(delegate(ResultingInterval a, ResultingInterval b) { return b.End.CompareTo(a.End); }).FirstOrNull();

            if (!object.ReferenceEquals(lastInterval, null))
            {
                // Only non-empty attendance according to plan that starts at or after that
                // interval's end counts. Any such attendance means the absence did not continue.
                TimeCollection attendanceAfterContinuingInterval = new TimeCollection(attendanceAccordingToPlan.List.Where(e => lastInterval.End <= e.D0 && e.D0 != e.D1).ToList().ToArray());
                if (attendanceAfterContinuingInterval.IsEmpty)
                {
                    // The open interval uses the continuation subtype, or the interval's own
                    // subtype when none is set. Its standard type is read from interval2Default,
                    // which must contain that subtype.
                    int intervalSubTypId = continuanceIntervals[lastInterval.IntervalSubTypeId].HasValue ? continuanceIntervals[lastInterval.IntervalSubTypeId].Value : lastInterval.IntervalSubTypeId;
                    EffectiveScheduleInterval esi = new EffectiveScheduleInterval
                    {
                        End = DateTime.MaxValue,
                        Start = lastInterval.End,
                        IntervalSubTypeId = intervalSubTypId,
                        IntervalStandardTypeId = interval2Default[intervalSubTypId],
                        IsSwap = false,
                        IsInvoluntarySwap = false,
                        ResourceMembershipId = null,
                    };
                    _absenceRuleHelper.Add(esi);
                    if (workpassProvider != null)
                    {
                        workpassProvider.AddScheduleInterval(esi);
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Sums each planned-attendance interval's Length, using its full span when Length is null.
        /// Requires the planned-attendance subtype to be configured.
        /// </summary>
        private TimeSpan PlannedAttendanceDuration(List<EffectiveScheduleInterval> effectiveScheduleIntervals)
        {
            TimeSpan r = TimeSpan.Zero;
            foreach (TimeSpan v in effectiveScheduleIntervals.Where(e => e.IntervalSubTypeId == Header.IntervalSubTypeIdPlannedAttendance.Value).Select(e => e.Length == null ? e.End.Subtract(e.Start) : e.Length.Value).ToList())
            {
                r = r + v;
            }

            return r;
        }

        /// <summary>
        /// Checks that partial percents sum to at most 1 and that at most one subtype is at 100
        /// percent. Partial subtypes keep their own percent, and the single full one gets the
        /// remainder. Example: partials 0.3 and 0.2 plus one full subtype give the full one 0.5.
        /// </summary>
        private Dictionary<int, decimal> VerifyAndSetPercent(List<int> intervals, Dictionary<int, AbsenceTime> absenceTimePercent)
        {
            decimal sumPartial = intervals.Where(i => absenceTimePercent[i].percent < 1).Select(i => absenceTimePercent[i].percent).Sum();
            if (sumPartial > 1)
            {
                throw new RuleConfigurationException(localizedTextCache.GetText("RunTimeText_AbsenceExceeds100Percent"));
            }
            int numberOf100PercentAbsence = intervals.Where(i => absenceTimePercent[i].percent == 1).Count();
            if (numberOf100PercentAbsence > 1)
            {
                throw new RuleConfigurationException(localizedTextCache.GetText("RunTimeText_OnlyOne_100Percent_AbsenceintervalAllowed"));

            }
            Dictionary<int, decimal> interval2Percent = new Dictionary<int, decimal>();
            foreach (int i in intervals.Where(i => absenceTimePercent[i].percent < 1))
            {
                interval2Percent.Add(i, absenceTimePercent[i].percent);
            }
            int? first100 = intervals.Where(i => absenceTimePercent[i].percent == 1).Select(i => (int?)i).FirstOrNull();
            if (first100.HasValue)
            {
                interval2Percent.Add(first100.Value, 1 - sumPartial);
            }

            return interval2Percent;
        }
        /// <summary>
        /// Same rules as the overload above, but subtypes missing from absenceTimePercent are
        /// skipped instead of causing a lookup failure.
        /// </summary>
        private Dictionary<int, decimal> VerifyAndSetPercent(List<IntervalUsage> intervals, Dictionary<int, AbsenceTime> absenceTimePercent)
        {
            decimal sumPartial = intervals.Where(i => absenceTimePercent.ContainsKey(i.intervalSubtype) && absenceTimePercent[i.intervalSubtype].percent < 1).Select(i => absenceTimePercent[i.intervalSubtype].percent).Sum();
            if (sumPartial > 1)
            {
                throw new RuleConfigurationException(localizedTextCache.GetText("RunTimeText_AbsenceExceeds100Percent"));
            }
            int numberOf100PercentAbsence = intervals.Where(i => absenceTimePercent.ContainsKey(i.intervalSubtype) && absenceTimePercent[i.intervalSubtype].percent == 1).Count();
            if (numberOf100PercentAbsence > 1)
            {
                throw new RuleConfigurationException(localizedTextCache.GetText("RunTimeText_OnlyOne_100Percent_AbsenceintervalAllowed"));

            }
            Dictionary<int, decimal> interval2Percent = new Dictionary<int, decimal>();
            foreach (IntervalUsage i in intervals.Where(i => absenceTimePercent.ContainsKey(i.intervalSubtype) && absenceTimePercent[i.intervalSubtype].percent < 1))
            {
                interval2Percent.Add(i.intervalSubtype, absenceTimePercent[i.intervalSubtype].percent);
            }
            int? first100 = intervals.Where(i => absenceTimePercent.ContainsKey(i.intervalSubtype) && absenceTimePercent[i.intervalSubtype].percent == 1).Select(i => (int?)i.intervalSubtype).FirstOrNull();
            if (first100.HasValue)
            {
                interval2Percent.Add(first100.Value, 1 - sumPartial);
            }

            return interval2Percent;
        }

        /// <summary>
        /// Matches each absence entry against planned-absence subtypes that have a budget, cuts it
        /// into segments by overlapping subtypes and hands out time inside each segment. Partial
        /// subtypes come first, then the main subtype takes the rest. Leftover budgets with an
        /// AbsenceLeft subtype become extra intervals. Used time is removed from absence.
        /// </summary>
        private List<ResultingInterval> MatchPlannedAbsence(ref TimeCollection absence, Dictionary<int, TimeCollection> plannedAbsence, Dictionary<int, AbsenceTime> absenceTimePercent, TimeCollection period)
        {
            List<ResultingInterval> result = new List<ResultingInterval>();
            TimeCollection usedAbsence = new TimeCollection();
            List<AbsenceInterval> matchedAbsence = new List<AbsenceInterval>();
            foreach (TimeEntry a in absence.List)
            {
                TimeCollection tmp = new TimeCollection(new TimeEntry[] { a });
                AbsenceInterval abi = new AbsenceInterval(a);
                matchedAbsence.Add(abi);
                // Only subtypes that kept a budget in Absencetime take part, so whole-day absences
                // left out there are never matched.
                foreach (KeyValuePair<int, TimeCollection> pair in plannedAbsence.Where(i => absenceTimePercent.ContainsKey(i.Key)).Select(i => i))
                {
                    TimeCollection common = pair.Value.Intersect(tmp);
                    foreach (TimeEntry e in common.List)
                    {
                        abi.Add(pair.Key, e);
                    }
                }
            }
            ProcessMatchedAbsence(matchedAbsence);
            Dictionary<int, DateTime> offsetStarTime = new Dictionary<int, DateTime>();

            foreach (AbsenceInterval ai in matchedAbsence)
            {
                foreach (KeyValuePair<TimeEntry, List<IntervalUsage>> partTimeEntry in ai.intervalSubParts)
                {

                    Dictionary<int, decimal> interval2Percent = VerifyAndSetPercent(partTimeEntry.Value, absenceTimePercent);

                    // The subtype with the largest share in the segment is the main one, which is
                    // the 100 percent subtype when present because it gets the remainder. It is
                    // skipped in the partial loop and fills the rest of the segment afterwards.
                    int firstOrNul100 =
                        partTimeEntry.Value
                            .Select(
                                    i =>
                                    new
                                    {
                                        intervalSubtype = i.intervalSubtype,
                                        percent = interval2Percent.ContainsKey(i.intervalSubtype)
                                            ? interval2Percent[i.intervalSubtype]
                                            : 0
                                    }).OrderBy((a, b) => b.percent.CompareTo(a.percent)).Select(a => a.intervalSubtype)
                            .FirstOrNull();


                    TimeSpan workpassPart = partTimeEntry.Key.D1 - partTimeEntry.Key.D0;
                    DateTime partStart = partTimeEntry.Key.D0;
                    {
                        foreach (IntervalUsage pc in partTimeEntry.Value)
                        {
                            int a = pc.intervalSubtype;
                            if (a == firstOrNul100)
                                continue;
                            // A partial subtype takes time only while its budget is not used up.
                            // Its pieces are placed one after another from the segment start.
                            if (absenceTimePercent[a].used < absenceTimePercent[a].total)
                            {

                                absenceTimePercent[a].totalAbsenceProcessed += (int)workpassPart.TotalSeconds;

                                int totalAbsenceTime = absenceTimePercent[a].total - absenceTimePercent[a].used;
                                // The remaining budget is cut down to whole minutes, e.g. 5430
                                // seconds becomes 5400, and then capped at the segment length.
                                totalAbsenceTime = totalAbsenceTime - totalAbsenceTime % 60;
                                TimeSpan part = TimeSpan.FromSeconds(totalAbsenceTime);
                                if (part > workpassPart)
                                {
                                    part = workpassPart;
                                }
                                absenceTimePercent[a].used += (int)part.TotalSeconds;

                                result.Add(new ResultingInterval()
                                {
                                    Start = partStart,
                                    End = partStart + part,
                                    IntervalSubTypeId = a,
                                    Length = part,
                                    IntervalStandardTypeId = -1,
                                    ReasonId = GetReasonIdFromInterval(a)
                                });
                                // Remembers where each subtype's last piece ended. Leftover budget
                                // is placed from there further below.
                                if (!offsetStarTime.ContainsKey(a))
                                {
                                    offsetStarTime.Add(a, partStart + part);
                                }
                                else
                                {
                                    offsetStarTime[a] = partStart + part;
                                }

                                usedAbsence.Add(new TimeEntry(partStart, partStart + part));
                                partStart = partStart + part;
                            }

                        }
                        // This uses the main subtype's key directly, so the main subtype must have
                        // an entry in absenceTimePercent.
                        absenceTimePercent[firstOrNul100].totalAbsenceProcessed += (int)workpassPart.TotalSeconds;
                    }
                    // The main subtype gets the rest of the segment, capped by its remaining
                    // budget. Example: segment 08:00–12:00, partial A with 1h left gets
                    // 08:00–09:00, and main B gets 09:00–12:00 unless B has less budget left.
                    TimeSpan timeLeftofplannedAbsence = partTimeEntry.Key.D1 - partStart;
                    if (absenceTimePercent.ContainsKey(firstOrNul100))
                    {
                        if (absenceTimePercent[firstOrNul100].used + timeLeftofplannedAbsence.TotalSeconds > absenceTimePercent[firstOrNul100].total)
                        {
                            timeLeftofplannedAbsence = TimeSpan.FromSeconds(absenceTimePercent[firstOrNul100].total - absenceTimePercent[firstOrNul100].used);
                        }

                        absenceTimePercent[firstOrNul100].used += (int)timeLeftofplannedAbsence.TotalSeconds;
                    }
                    result.Add(new ResultingInterval()
                    {
                        Start = partStart,
                        End = partStart + timeLeftofplannedAbsence,
                        IntervalSubTypeId = firstOrNul100,
                        Length = timeLeftofplannedAbsence,
                        IntervalStandardTypeId = -1,
                        ReasonId = GetReasonIdFromInterval(firstOrNul100),
                    });

                    if (!offsetStarTime.ContainsKey(firstOrNul100))
                    {
                        offsetStarTime.Add(firstOrNul100, partStart + timeLeftofplannedAbsence);
                    }
                    else
                    {
                        offsetStarTime[firstOrNul100] = partStart + timeLeftofplannedAbsence;

                    }
                    usedAbsence.Add(new TimeEntry(partStart, partStart + timeLeftofplannedAbsence));
                }

            }
            // Period must hold exactly one entry. Its start is used when a subtype placed nothing
            // in this call.
            if (period.List.Count != 1)
                throw new ArgumentException("Argument period expected to contain one TimeEntry");
            DateTime periodStart = period.List[0].D0;
            foreach (AbsenceTime notused in absenceTimePercent.Values)
            {
                // Unused budget of a subtype with an AbsenceLeft subtype becomes one interval of
                // that subtype. Example: total 4h, used 2h30, last piece ended 10:30 gives
                // 10:30–12:00.
                if (notused.intervalSubTypeIdAbsenceLeft != null && notused.total > notused.used)
                {
                    DateTime useFrom = periodStart;
                    if (offsetStarTime.ContainsKey(notused.intervalSubTypeId))
                        useFrom = offsetStarTime[notused.intervalSubTypeId];

                    TimeSpan length = TimeSpan.FromSeconds(notused.total - notused.used);
                    result.Add(new ResultingInterval()
                    {
                        Start = useFrom,
                        End = useFrom + length,
                        IntervalSubTypeId = notused.intervalSubTypeIdAbsenceLeft.Value,
                        Length = length,
                        IntervalStandardTypeId = -1,
                        ReasonId = GetReasonIdFromInterval(notused.intervalSubTypeIdAbsenceLeft.Value),

                    });
                }
            }


            // Takes away only the time actually given to a subtype. Leftover-budget intervals are
            // not taken away, because they may lie outside the actual absence.
            absence = absence.Complement(usedAbsence, period);

            return result;


        }

        /// <summary>
        /// For each absence interval, collects the start and end points of its merged matched parts
        /// and sorts them. It makes a segment between each pair of neighbouring points and records
        /// which subtypes overlap each segment, dropping segments with none. Example: A 08:00–12:00
        /// and B 10:00–14:00 give 08–10 [A], 10–12 [A,B], 12–14 [B].
        /// </summary>
        private void ProcessMatchedAbsence(List<AbsenceInterval> matchedAbsence)
        {
            // Declared outside the loop, so each subtype has one shared IntervalUsage whose
            // entries collect segments from every absence interval.
            Dictionary<int, IntervalUsage> dictionIntervalUsage = new Dictionary<int, IntervalUsage>();
            foreach (AbsenceInterval ai in matchedAbsence)
            {
                SortedList<DateTime, int> sortAllPart = new SortedList<DateTime, int>();
                foreach (TimeCollection c in ai.matchedParts.Values)
                {
                    TimeCollection merge = c.Merge();
                    foreach (TimeEntry te in merge.List)
                    {
                        // Only the keys are used. The stored 0 or 1 is never read, and a point
                        // already present keeps its first value.
                        if (!sortAllPart.ContainsKey(te.D0))
                        {
                            sortAllPart.Add(te.D0, 0);
                        }
                        if (!sortAllPart.ContainsKey(te.D1))
                        {
                            sortAllPart.Add(te.D1, 1);
                        }
                    }
                }

                SortedList<TimeEntry, List<int>> newCreated = new SortedList<TimeEntry, List<int>>(TimeEntryComparer.Instance);
                DateTime? last = null;
                foreach (DateTime d in sortAllPart.Keys)
                {
                    if (!last.HasValue)
                    {
                        last = d;
                    }
                    else
                    {
                        newCreated.Add(new TimeEntry(last.Value, d), new List<int>());
                        last = d;
                    }
                }
                foreach (KeyValuePair<TimeEntry, List<int>> p in newCreated)
                {
                    foreach (KeyValuePair<int, TimeCollection> matched in ai.matchedParts)
                    {
                        if (!matched.Value.Intersect(new TimeCollection(new TimeEntry[] { p.Key })).IsEmpty)
                        {
                            if (!p.Value.Contains(matched.Key))
                            {
                                p.Value.Add(matched.Key);
                            }
                        }
                    }
                }

                ai.intervalSubParts = new SortedList<TimeEntry, List<IntervalUsage>>(TimeEntryComparer.Instance);
                foreach (KeyValuePair<TimeEntry, List<int>> p in newCreated)
                {
                    if (p.Value.Count != 0)
                    {
                        List<IntervalUsage> usageValues = new List<IntervalUsage>();
                        foreach (int typeId in p.Value)
                        {
                            IntervalUsage iu = null;
                            if (!dictionIntervalUsage.TryGetValue(typeId, out iu))
                            {
                                dictionIntervalUsage.Add(typeId, iu = new IntervalUsage(typeId));
                            }
                            iu.entries.Add(p.Key);
                            usageValues.Add(iu);
                        }
                        ai.intervalSubParts.Add(p.Key, usageValues);

                    }

                }

            }
        }

        /// <summary>
        /// Per-subtype record of the segments a subtype takes part in. entries grows as segments
        /// are assigned, and TotalCnt reports how many.
        /// </summary>
        class IntervalUsage
        {

            public int intervalSubtype;
            int cnt;
            public List<TimeEntry> entries;
            public IntervalUsage(int intervalSubtype)
            {
                this.intervalSubtype = intervalSubtype;
                this.entries = new List<TimeEntry>();
                this.cnt = 0;
            }
            public int UsedCnt
            {
                get
                {
                    return cnt;
                }
            }

            public int TotalCnt
            {
                get
                {
                    return entries.Count;
                }
            }

        }



        /// <summary>
        /// One actual absence entry with its matches. matchedParts holds the overlap per subtype,
        /// and intervalSubParts holds the segments built by ProcessMatchedAbsence.
        /// </summary>
        class AbsenceInterval
        {
            public TimeEntry actualAbsence;
            public Dictionary<int, TimeCollection> matchedParts;
            public SortedList<TimeEntry, List<IntervalUsage>> intervalSubParts;

            public AbsenceInterval(TimeEntry actualAbsence)
            {
                this.actualAbsence = actualAbsence;
                this.matchedParts = new Dictionary<int, TimeCollection>();

            }
            /// <summary>
            /// Creates the subtype's collection on first use and appends the overlap, so several
            /// overlaps per subtype are kept.
            /// </summary>
            public void Add(int intervalSubtype, TimeEntry matchedInterval)
            {
                TimeCollection tmp;
                if (!matchedParts.TryGetValue(intervalSubtype, out tmp))
                {
                    tmp = new TimeCollection();
                    matchedParts.Add(intervalSubtype, tmp);
                }
                tmp.Add(matchedInterval);
            }
        }

        /// <summary>
        /// Budget record per subtype. total and used are in seconds, and percent is a fraction.
        /// </summary>
        class AbsenceTime
        {

            public int intervalSubTypeId;
            public decimal percent;
            public TimeSpan plannedAbsenceLengthDuring;
            public int total;
            public int totalAbsenceProcessed;
            public int used;
            public int? intervalSubTypeIdAbsenceLeft;
        }

        /// <summary>
        /// Walks providers in order, treating only those with real resulting intervals as anchors.
        /// Between two anchors 36h or more apart it creates providers at evenly spaced times, each
        /// marked with the planned calendar-day absences active at that moment. After the loop it
        /// does the same from the last anchor up to the next planned schedule or past the last
        /// non-anchor day. Only providers that got intervals are returned.
        /// </summary>
        public override List<IContractWorkpassProvider> PostWorkpassCreator(object helper, IWorkDayCollection workDayCollection, IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, DateTime from, DateTime to, object extraHelper)
        {
            TimeSpan delta = TimeSpan.FromHours(36);
            IAbsenceQueries sickQueries = extraHelper as IAbsenceQueries;
            DateTime accountTimeLastSickNote = DateTime.MinValue;
            IContractWorkpassProvider _prevCWP = null;
            IContractWorkpassProvider _prevSickCWP = null;

            List<IContractWorkpassProvider> newSickProvider = new List<IContractWorkpassProvider>();
            foreach (IContractWorkpassProvider p in contractWorkpassCollection.Items)
            {
                // Providers sharing the previous provider's account time are skipped, so only the
                // first one per account time is examined.
                if (object.ReferenceEquals(_prevCWP, null) || _prevCWP.AccountTime != p.AccountTime)
                {
                    // Empty, manual, border, deleted-only or interval-free providers are not
                    // anchors. They only push forward the latest such account time, which decides
                    // whether trailing days are filled.
                    if (p.IsEmptyWorkday || p.IsFromManualTransaction || HasOnlyDeletedRegistrations(p) || p.IsFromBorderInterval || !p.ResultingIntervals().Any())
                    {
                        if (p.AccountTime > accountTimeLastSickNote)
                        {
                            accountTimeLastSickNote = p.AccountTime;
                        }
                    }
                    else
                    {
                        // Before the first anchor, if that anchor lies after from's date, the
                        // provider for the previous planned schedule stands in as the earlier
                        // anchor.
                        if (object.ReferenceEquals(_prevCWP, null) && from.Date < p.AccountTime.Date)
                        {
                            _prevCWP = GetPrevPlannedScheduleProvider(providerCreator, sickQueries, from);
                        }

                        if (!object.ReferenceEquals(_prevCWP, null) && p.AccountTime.Subtract(_prevCWP.AccountTime) >= delta)
                        {
                            List<IContractWorkpassProvider> fakeProvider = new List<IContractWorkpassProvider>();
                            Dictionary<int, TimeCollection> interval2SickAbsence = GetAbsence(p, _prevCWP.AccountTime.AddHours(-12), p.AccountTime.AddHours(12));
                            // deltaDays counts whole calendar days strictly between the anchors,
                            // and everyDays divides the full gap into deltaDays + 1 steps.
                            // Example: Monday 08:00 to Thursday 08:00 gives deltaDays 2 and 259200
                            // / 3 seconds = 24h, creating Tuesday 08:00 and Wednesday 08:00.
                            int deltaDays = (int)Math.Truncate((p.AccountTime.Date.Subtract(_prevCWP.AccountTime.Date).Subtract(TimeSpan.FromDays(1)).TotalDays));
                            int dy = (int)Math.Floor((p.AccountTime.Subtract(_prevCWP.AccountTime)).TotalSeconds);
                            TimeSpan everyDays = TimeSpan.FromSeconds(dy / (deltaDays + 1));
                            if (deltaDays > 0)
                            {

                                DateTime temp = _prevCWP.AccountTime;


                                for (int i = 0; i < deltaDays; i++)
                                {
                                    temp = temp.Add(everyDays);
                                    // Only times from from onwards and before the current time get
                                    // providers. The trailing block below also requires times no
                                    // later than to.
                                    if (temp >= from && temp < DateTime.Now)
                                    {
                                        IContractWorkpassProvider newProvider = providerCreator.CreateContractWorkpassProvider(temp);
                                        fakeProvider.Add(newProvider);

                                    }
                                }
                                foreach (var k in interval2SickAbsence)
                                {
                                    foreach (var cp in fakeProvider)
                                    {
                                        // Each provider gets a 4-hour, zero-length interval for
                                        // every planned calendar-day subtype whose merged time
                                        // contains its account time.
                                        if (k.Value.IsPointIntersecting(cp.AccountTime))
                                        {
                                            cp.AddResultingInterval(new ResultingInterval()
                                            {
                                                Start = cp.AccountTime,
                                                End = cp.AccountTime.AddHours(4),
                                                Length = TimeSpan.FromHours(0),
                                                IntervalSubTypeId = k.Key,
                                                ReasonId = GetReasonIdFromInterval(k.Key),
                                            });
                                        }
                                    }
                                }
                            }

                            foreach (var prun in fakeProvider)
                            {
                                if (!object.ReferenceEquals(prun.ResultingIntervals().FirstOrNull(), null))
                                {
                                    newSickProvider.Add(prun);
                                }
                            }

                        }
                        // Both trackers move to the latest anchor. _prevSickCWP is used after the
                        // loop for the trailing days.
                        _prevCWP = p;
                        _prevSickCWP = p;
                    }
                }

            }

            // When no anchor was found but non-anchor days exist, the previous planned schedule
            // serves as the starting anchor.
            if (object.ReferenceEquals(_prevSickCWP, null) && accountTimeLastSickNote != DateTime.MinValue)
                _prevSickCWP = GetPrevPlannedScheduleProvider(providerCreator, sickQueries, from);

            if (!object.ReferenceEquals(_prevSickCWP, null) && !_prevSickCWP.IsEmptyWorkday && accountTimeLastSickNote != DateTime.MinValue)
            {
                List<ResultingInterval> resIntervals = new List<ResultingInterval>();
                // The end of the trailing range is the start of the next planned schedule after
                // the anchor, if there is one. Otherwise it is one day past the whole days from
                // the anchor to the last non-anchor day. Example: anchor Monday 08:00 and last
                // non-anchor Wednesday 09:00 give 2 days + 1, so Thursday 08:00.
                ViewPeriod nvp = sickQueries.NextPlannedScheduleInterval(_prevSickCWP.RangeEnd);
                DateTime restOfDaysTime;
                if (!object.ReferenceEquals(nvp, null))
                {
                    resIntervals = sickQueries.GetPeriodResultingIntervals(nvp.Start, nvp.End, false, true);
                    restOfDaysTime = nvp.Start;
                }
                else
                {
                    restOfDaysTime = _prevSickCWP.AccountTime.AddDays((accountTimeLastSickNote.Subtract(_prevSickCWP.AccountTime).Days) + 1);
                }
                if (restOfDaysTime.Subtract(_prevSickCWP.AccountTime) >= delta)
                {
                    Dictionary<int, TimeCollection> interval2SickAbsence = GetAbsence(_prevSickCWP, _prevSickCWP.AccountTime.AddHours(-12), restOfDaysTime.AddHours(12));
                    DateTime start = _prevSickCWP.AccountTime;
                    DateTime end = restOfDaysTime;
                    List<IContractWorkpassProvider> fakeProvider = new List<IContractWorkpassProvider>();
                    // Continuing intervals of the anchor are matched with the next schedule's
                    // intervals through Common. Each subtype found is set to cover the whole
                    // trailing range, replacing any time GetAbsence found for it.
                    List<ResultingInterval> calendarDays = Common(GetCalendarDays(_prevSickCWP), resIntervals);

                    foreach (ResultingInterval v in calendarDays)
                    {
                        if (interval2SickAbsence.ContainsKey(v.IntervalSubTypeId))
                        {
                            interval2SickAbsence[v.IntervalSubTypeId] = new TimeCollection(new TimeEntry(start, end));
                        }
                        else
                        {
                            interval2SickAbsence.Add(v.IntervalSubTypeId, new TimeCollection(new TimeEntry(start, end)));
                        }

                    }

                    if (interval2SickAbsence.Any())
                    {
                        int deltaDays = (int)Math.Truncate((restOfDaysTime.Date.Subtract(_prevSickCWP.AccountTime.Date).Subtract(TimeSpan.FromDays(1)).TotalDays));
                        int dy = (int)Math.Floor((restOfDaysTime.Subtract(_prevSickCWP.AccountTime)).TotalSeconds);
                        TimeSpan everyDays = TimeSpan.FromSeconds(dy / (deltaDays + 1));
                        if (deltaDays > 0)
                        {

                            DateTime temp = _prevSickCWP.AccountTime;


                            for (int i = 0; i < deltaDays; i++)
                            {
                                temp = temp.Add(everyDays);
                                if (temp >= from && temp <= to && temp < DateTime.Now)
                                {
                                    IContractWorkpassProvider newProvider = providerCreator.CreateContractWorkpassProvider(temp);
                                    fakeProvider.Add(newProvider);

                                }
                            }
                            foreach (var k in interval2SickAbsence)
                            {
                                foreach (var cp in fakeProvider)
                                {
                                    if (k.Value.IsPointIntersecting(cp.AccountTime))
                                    {
                                        cp.AddResultingInterval(new ResultingInterval()
                                        {
                                            Start = cp.AccountTime,
                                            End = cp.AccountTime.AddHours(4),
                                            Length = TimeSpan.FromHours(0),
                                            IntervalSubTypeId = k.Key,
                                            ReasonId = GetReasonIdFromInterval(k.Key),
                                        });
                                    }
                                }
                            }
                        }

                        foreach (var prun in fakeProvider)
                        {
                            if (!object.ReferenceEquals(prun.ResultingIntervals().FirstOrNull(), null))
                            {
                                newSickProvider.Add(prun);
                            }
                        }
                    }
                }

            }

            return newSickProvider;

        }

        /// <summary>
        /// Builds a provider for the planned schedule before from. It starts at the earliest of the
        /// period start and its intervals' starts and holds all of that period's resulting
        /// intervals. Returns null when there is no previous period or no interval list.
        /// </summary>
        private IContractWorkpassProvider GetPrevPlannedScheduleProvider(IContractWorkpassProviderCreator providerCreator, IAbsenceQueries sickQueries, DateTime from)
        {
            IContractWorkpassProvider _prevSickCWP = null;
            List<ResultingInterval> resIntervals = new List<ResultingInterval>();
            ViewPeriod pvp = sickQueries.PrevPlannedScheduleInterval(from);
            if (!object.ReferenceEquals(pvp, null))
            {
                resIntervals = sickQueries.GetPeriodResultingIntervals(pvp.Start, pvp.End, true, false);
                if (!object.ReferenceEquals(resIntervals, null))
                {
                    DateTime minDay = pvp.Start;
                    foreach (ResultingInterval ri in resIntervals)
                    {
                        if (minDay > ri.Start)
                        {
                            minDay = ri.Start;
                        }
                    }
                    _prevSickCWP = providerCreator.CreateContractWorkpassProvider(minDay);
                    foreach (ResultingInterval ri in resIntervals)
                    {
                        _prevSickCWP.AddResultingInterval(ri);

                    }
                }
            }
            return _prevSickCWP;
        }


        /// <summary>
        /// Collects schedule intervals in the window whose subtype is a planned calendar-day
        /// subtype, grouped by subtype, then merged and sorted, so overlapping pieces give one
        /// continuous span per subtype.
        /// </summary>
        private Dictionary<int, TimeCollection> GetAbsence(IContractWorkpassProvider provider, DateTime d0, DateTime d1)
        {
            Dictionary<int, TimeCollection> interv2time = new Dictionary<int, TimeCollection>();
            List<EffectiveScheduleInterval> usedIntervals = provider.GetScheduleIntervals(d0, d1).Where(e => plannedAbsenceCalendarDays.ContainsKey(e.IntervalSubTypeId)).ToList();
            foreach (var esi in usedIntervals)
            {
                TimeCollection tc = null;
                if (!interv2time.TryGetValue(esi.IntervalSubTypeId, out tc))
                {
                    tc = new TimeCollection();
                    interv2time.Add(esi.IntervalSubTypeId, tc);
                }
                tc.Add(new TimeEntry(esi.Start, esi.End));
            }
            Dictionary<int, TimeCollection> newMerged = new Dictionary<int, TimeCollection>();
            foreach (var v in interv2time)
            {
                TimeCollection merged = v.Value.Merge();
                merged.Sort();
                newMerged.Add(v.Key, merged);
            }
            return newMerged;
        }


        /// <summary>
        /// Returns the provider's resulting intervals whose continuation subtype exists and is
        /// itself a planned calendar-day subtype.
        /// </summary>
        private List<ResultingInterval> GetCalendarDays(IContractWorkpassProvider provider)
        {
            List<ResultingInterval> intervals = new List<ResultingInterval>();
            foreach (var v in provider.ResultingIntervals())
            {
                if (continuanceIntervals.ContainsKey(v.IntervalSubTypeId) && continuanceIntervals[v.IntervalSubTypeId] != null && plannedAbsenceCalendarDays.ContainsKey(continuanceIntervals[v.IntervalSubTypeId].Value))
                {
                    intervals.Add(v);
                }
            }
            return intervals;
        }

        /// <summary>
        /// For each interval in l1, picks in this order: the l2 interval of its continuation
        /// subtype, the l2 interval of its own subtype when it has no continuation, or the l2
        /// interval of its planned next subtype. Failing those, and only when before-and-after
        /// absence is not demanded, it adds a copy relabelled with the continuation, own or next
        /// subtype. Only the first l2 interval per subtype is used.
        /// </summary>
        private List<ResultingInterval> Common(List<ResultingInterval> l1, List<ResultingInterval> l2)
        {
            List<ResultingInterval> result = new List<ResultingInterval>();

            Dictionary<int, ResultingInterval> someMap = new Dictionary<int, ResultingInterval>();
            if (l2 != null)
            {
                foreach (var e in l2)
                {
                    if (!someMap.ContainsKey(e.IntervalSubTypeId))
                    {
                        someMap.Add(e.IntervalSubTypeId, e);
                    }
                }
            }
            foreach (var e in l1)
            {
                if (continuanceIntervals.ContainsKey(e.IntervalSubTypeId) && continuanceIntervals[e.IntervalSubTypeId] != null)
                {
                    if (someMap.ContainsKey(continuanceIntervals[e.IntervalSubTypeId].Value))
                    {
                        result.Add(someMap[continuanceIntervals[e.IntervalSubTypeId].Value]);
                        continue;
                    }
                }
                // && binds tighter than ||, so this reads: the continuance entry exists and is
                // null, or there is no continuance entry at all.
                if (continuanceIntervals.ContainsKey(e.IntervalSubTypeId) && continuanceIntervals[e.IntervalSubTypeId] == null || !continuanceIntervals.ContainsKey(e.IntervalSubTypeId))
                {
                    if (someMap.ContainsKey(e.IntervalSubTypeId))
                    {
                        result.Add(someMap[e.IntervalSubTypeId]);
                        continue;
                    }
                }
                if (plannedAbsenceCalendarDays.ContainsKey(e.IntervalSubTypeId) &&
                    plannedAbsenceCalendarDays[e.IntervalSubTypeId].IntervalSubTypeIdNext != null
                  && someMap.ContainsKey(plannedAbsenceCalendarDays[e.IntervalSubTypeId].IntervalSubTypeIdNext.Value))
                {
                    result.Add(someMap[plannedAbsenceCalendarDays[e.IntervalSubTypeId].IntervalSubTypeIdNext.Value]);

                }
                else if (plannedAbsenceCalendarDays.ContainsKey(e.IntervalSubTypeId) && !plannedAbsenceCalendarDays[e.IntervalSubTypeId].demandAbsenceBeforeAndAfter)
                {
                    if (continuanceIntervals.ContainsKey(e.IntervalSubTypeId) && continuanceIntervals[e.IntervalSubTypeId] != null)
                    {
                        result.Add(new ResultingInterval()
                        {
                            Start = e.Start,
                            End = e.End,
                            IntervalSubTypeId = continuanceIntervals[e.IntervalSubTypeId].Value,
                            IntervalStandardTypeId = e.IntervalStandardTypeId,
                            Length = e.Length,
                            ReasonId = e.ReasonId,

                        });
                    }
                    else if (continuanceIntervals.ContainsKey(e.IntervalSubTypeId))
                    {

                        result.Add(new ResultingInterval()
                        {
                            Start = e.Start,
                            End = e.End,
                            IntervalSubTypeId = e.IntervalSubTypeId,
                            IntervalStandardTypeId = e.IntervalStandardTypeId,
                            Length = e.Length,
                            ReasonId = e.ReasonId,

                        });
                    }
                    else if (plannedAbsenceCalendarDays[e.IntervalSubTypeId].IntervalSubTypeIdNext != null)
                    {
                        result.Add(new ResultingInterval()
                        {
                            Start = e.Start,
                            End = e.End,
                            IntervalSubTypeId = plannedAbsenceCalendarDays[e.IntervalSubTypeId].IntervalSubTypeIdNext.Value,
                            IntervalStandardTypeId = e.IntervalStandardTypeId,
                            Length = e.Length,
                            ReasonId = e.ReasonId,

                        });

                    }
                    else
                    {
                        result.Add(new ResultingInterval()
                        {
                            Start = e.Start,
                            End = e.End,
                            IntervalSubTypeId = e.IntervalSubTypeId,
                            IntervalStandardTypeId = e.IntervalStandardTypeId,
                            Length = e.Length,
                            ReasonId = e.ReasonId,

                        });
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Exposes the configuration after remapping and after part-time percents became fractions.
        /// </summary>
        public AbsenceRuleConfiguration Configuration
        {
            get { return configuration; }
        }





        #region IRule Members

        /// <summary>
        /// The explicit IRule members only forward to the base implementation.
        /// </summary>
        string IRule.GetId()
        {
            return base.GetId();
        }
        IntervalGroup IRule.GetIntervalGroup()
        {
            return base.GetIntervalGroup();
        }

        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> interval2Default)
        {
            base.SetStandardIntervalMap(interval2Default);
        }

        #endregion
    }
}
