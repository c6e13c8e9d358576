/*
 * Turns time inside flex schedule intervals into plus-flex and minus-flex resulting intervals.
 * Extra attendance and absence are both derived from earlier resulting intervals. Each is clipped
 * to the scheduled spans of every flex sub-type, and each piece is kept or dropped according to
 * nearby registrations whose reason IDs are configured as selection or cancelation reasons.
 * InitializeCancelationReasons must run after the reason arrays are set and before any evaluation,
 * because the evaluators read the dictionaries it builds. Both evaluators also narrow their ref
 * collection to the time they did not claim, so the caller gets back only the unclaimed remainder.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;

namespace LanvoTo.Rule.Flex.Base
{
    /// <summary>
    /// Holds the sub-type IDs to write for plus-flex and minus-flex results of one flex schedule
    /// sub-type; the evaluators read only IntervalSubTypePlusFlex and IntervalSubTypeMinusFlex.
    /// </summary>
    public class ResultingIntervalSubTypeId
    {
        public int intervalSubTypeId;
        public int IntervalSubTypePlusFlex;
        public int IntervalSubTypeMinusFlex;
    }

    public class FlexRuleBase : BaseRule, IRule
    {

        #region Properties

        protected FlexRuleConfigurationHeader Header { get; set; }
        protected FlexRuleInterval[] flexIntervals { get; set; }
        protected FlexRuleIntervalReason[] flexCancelationReasons { get; set; }
        protected FlexRuleIntervalReason[] flexSelectionReasons { get; set; }
        protected FlexRuleResultingIntervalsPaidByFlex[] flexRuleResultingIntervalsPaidByFlex { get; set; }
        /// <summary>
        /// Keyed by schedule interval sub-type ID. Only effective schedule intervals whose sub-type
        /// is a key count as flex time, and that key picks the plus or minus sub-type written to
        /// the result.
        /// </summary>
        protected Dictionary<int, ResultingIntervalSubTypeId> flexIntervalTypes = new Dictionary<int, ResultingIntervalSubTypeId>();
        /// <summary>
        /// Reason lookups by reason ID, split by isPlusFlex and by cancelation or selection; they
        /// stay null until InitializeCancelationReasons runs.
        /// </summary>
        private Dictionary<int, FlexRuleIntervalReason> cancelationPlusReasons;
        private Dictionary<int, FlexRuleIntervalReason> selectionPlusReasons;
        private Dictionary<int, FlexRuleIntervalReason> cancelationMinusReasons;
        private Dictionary<int, FlexRuleIntervalReason> selectionMinusReasons;
        /// <summary>
        /// Serves only as a set of resulting-interval sub-type IDs; each key maps to itself.
        /// </summary>
        private Dictionary<int, int> resultingIntervalsPaidByFlex;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes IntervalGroup.Flex to the base, so this rule reports the flex group.
        /// </summary>
        public FlexRuleBase(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.Flex, config, textCache)
        {
        }

        #endregion

        #region Initializations

        /// <summary>
        /// Builds the four reason lookups and the paid-by-flex set. Reasons without a reasonId are
        /// skipped, and on a duplicate ID the first reason in array order wins. The same ID can
        /// land in both a plus and a minus dictionary. When the paid-by-flex array is null the set
        /// is left empty.
        /// </summary>
        protected void InitializeCancelationReasons()
        {
            cancelationPlusReasons = new Dictionary<int, FlexRuleIntervalReason>();
            cancelationMinusReasons = new Dictionary<int, FlexRuleIntervalReason>();
            foreach (FlexRuleIntervalReason reason in flexCancelationReasons)
            {
                if (reason.reasonId != null && reason.isPlusFlex && !cancelationPlusReasons.ContainsKey(reason.reasonId.Value))
                {
                    cancelationPlusReasons.Add(reason.reasonId.Value, reason);
                }
            }

            foreach (FlexRuleIntervalReason reason in flexCancelationReasons)
            {
                if (reason.reasonId != null && !reason.isPlusFlex && !cancelationMinusReasons.ContainsKey(reason.reasonId.Value))
                {
                    cancelationMinusReasons.Add(reason.reasonId.Value, reason);
                }
            }

            selectionPlusReasons = new Dictionary<int, FlexRuleIntervalReason>();
            selectionMinusReasons = new Dictionary<int, FlexRuleIntervalReason>();
            foreach (FlexRuleIntervalReason reason in flexSelectionReasons)
            {
                if (reason.reasonId != null && reason.isPlusFlex && !selectionPlusReasons.ContainsKey(reason.reasonId.Value))
                {
                    selectionPlusReasons.Add(reason.reasonId.Value, reason);
                }
            }

            foreach (FlexRuleIntervalReason reason in flexSelectionReasons)
            {
                if (reason.reasonId != null && !reason.isPlusFlex && !selectionMinusReasons.ContainsKey(reason.reasonId.Value))
                {
                    selectionMinusReasons.Add(reason.reasonId.Value, reason);
                }
            }

            resultingIntervalsPaidByFlex = new Dictionary<int, int>();
            if (!object.ReferenceEquals(null, flexRuleResultingIntervalsPaidByFlex))
            {
                foreach (FlexRuleResultingIntervalsPaidByFlex resultingInterval in flexRuleResultingIntervalsPaidByFlex)
                {
                    if (resultingInterval.IntervalSubTypeIdResultingInterval != null &&
                        !resultingIntervalsPaidByFlex.ContainsKey(resultingInterval.IntervalSubTypeIdResultingInterval.Value))
                    {
                        resultingIntervalsPaidByFlex.Add(resultingInterval.IntervalSubTypeIdResultingInterval.Value,
                                                         resultingInterval.IntervalSubTypeIdResultingInterval.Value);
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Maps a position among count items to First, Last or Other; index 0 is tested first, so a
        /// single item is First. For example, with count 3, index 0 is First, 1 is Other and 2 is
        /// Last.
        /// </summary>
        protected IntervalSubTypeOrder Order(int indx, int count)
        {
            return indx == 0 ? IntervalSubTypeOrder.First
                   : indx == count - 1 ? IntervalSubTypeOrder.Last
                   : IntervalSubTypeOrder.Other;
        }

        #region Evaluation Methods

        /// <summary>
        /// Extra attendance is attendance not covered by attendance according to plan. For example,
        /// attendance 07:00–17:00 with plan 08:00–16:00 gives 07:00–08:00 and 16:00–17:00.
        /// </summary>
        public override TimeCollection GetExtraAttendance(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            TimeCollection attendanceSet = GetIntervals(resultingIntervals, Header.IntervalSubTypeIdAttendance);
            TimeCollection attendanceAccordingToPlan = GetIntervals(resultingIntervals, Header.IntervalSubTypeIdAttendanceAccordingToPlan);
            // Inverting within period and intersecting removes the planned part, and the sort
            // leaves the pieces in time order.
            TimeCollection intersectResultSet = attendanceSet.Intersect(attendanceAccordingToPlan.Inverse(period));
            intersectResultSet.Sort();

            return intersectResultSet;
        }

        /// <summary>
        /// Writes plus-flex intervals for extra attendance that falls inside flex schedule spans,
        /// then trims the ref argument to what was not claimed.
        /// </summary>
        public override List<ResultingInterval> EvaluateExtraAttendance(ref TimeCollection extraAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            List<ResultingInterval> resultingIntervals = new List<ResultingInterval>();

            // Groups the scheduled flex spans by sub-type, so each sub-type is intersected with
            // extra attendance once and its pieces get that sub-type's plus-flex ID.
            Dictionary<int, TimeCollection> flexEntries = new Dictionary<int, TimeCollection>();
            foreach (EffectiveScheduleInterval effective in effectiveScheduleIntervals)
            {
                if (flexIntervalTypes.ContainsKey(effective.IntervalSubTypeId))
                {
                    TimeCollection entry;
                    if (!flexEntries.TryGetValue(effective.IntervalSubTypeId, out entry))
                    {
                        entry = new TimeCollection();
                        flexEntries.Add(effective.IntervalSubTypeId, entry);
                    }

                    entry.Add(new TimeEntry(effective.Start, effective.End));
                }
            }

            foreach (KeyValuePair<int, TimeCollection> flexKvp in flexEntries)
            {
                // Each piece of this intersection is judged on its own against the nearest reason
                // registrations.
                TimeCollection flexEntry = extraAttendance.Intersect(flexKvp.Value);

                foreach (TimeEntry flexSubEntry in flexEntry)
                {
                    // The nearest registration is searched across all registrations, not only
                    // those inside the piece, so a far registration can still decide.
                    Registration closestCancelationReasonRegistrationPlusFlex = GetClosestRegistrationWithReason(registrations, cancelationPlusReasons, flexSubEntry);
                    Registration closestSelectionReasonRegistrationPlusFlex = GetClosestRegistrationWithReason(registrations, selectionPlusReasons, flexSubEntry);

                    // Only a cancelation reason was found. A whole-day cancelation drops the
                    // piece; otherwise the piece is dropped when the registration time lies on
                    // extra attendance within it.
                    if (closestCancelationReasonRegistrationPlusFlex != null && closestSelectionReasonRegistrationPlusFlex == null)
                    {
                        FlexRuleIntervalReason reason = cancelationPlusReasons[closestCancelationReasonRegistrationPlusFlex.ReasonId.Value];
                        if (reason.isWholeDay)
                        {
                            continue;
                        }
                        else
                        {
                            // Restricts extra attendance to the piece and checks whether the
                            // registration instant touches it.
                            if (extraAttendance.PartiallyValidDuring(new TimeCollection(flexSubEntry)).IsPointIntersecting(closestCancelationReasonRegistrationPlusFlex.Time))
                            {
                                continue;
                            }
                        }
                    }

                    // Both kinds were found, so the closer one decides. The comparison is strict,
                    // so a tie goes to the selection reason.
                    if (closestCancelationReasonRegistrationPlusFlex != null && closestSelectionReasonRegistrationPlusFlex != null)
                    {
                        var cancelDistance = flexSubEntry.Distance(closestCancelationReasonRegistrationPlusFlex.Time);
                        var selectDistance = flexSubEntry.Distance(closestSelectionReasonRegistrationPlusFlex.Time);
                        if (cancelDistance < selectDistance)
                        {
                            FlexRuleIntervalReason reason = cancelationPlusReasons[closestCancelationReasonRegistrationPlusFlex.ReasonId.Value];
                            if (reason.isWholeDay)
                            {
                                continue;
                            }
                            else
                            {
                                if (extraAttendance.PartiallyValidDuring(new TimeCollection(flexSubEntry)).IsPointIntersecting(closestCancelationReasonRegistrationPlusFlex.Time))
                                {
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // A whole-day selection keeps the piece. A non-whole-day selection
                            // keeps it only when its registration time touches the extra
                            // attendance in the piece.
                            FlexRuleIntervalReason reason = selectionPlusReasons[closestSelectionReasonRegistrationPlusFlex.ReasonId.Value];
                            if (!reason.isWholeDay)
                            {
                                if (!extraAttendance.PartiallyValidDuring(new TimeCollection(flexSubEntry)).IsPointIntersecting(closestSelectionReasonRegistrationPlusFlex.Time))
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    // Reached when no reason was found, when only a selection reason was found, or
                    // when a check above kept the piece.
                    int intervalSubType = flexIntervalTypes[flexKvp.Key].IntervalSubTypePlusFlex;

                    resultingIntervals.Add(new ResultingInterval()
                                               {
                                                   Start = flexSubEntry.D0,
                                                   End = flexSubEntry.D1,
                                                   IntervalSubTypeId = intervalSubType,
                                                   Length = flexSubEntry.D1.Subtract(flexSubEntry.D0),
                                                   IntervalStandardTypeId = null
                                               });
                }
            }

            // Collects the kept pieces so they can be removed from extraAttendance below.
            TimeCollection tempCache = new TimeCollection();
            foreach (ResultingInterval resultingInterval in resultingIntervals)
            {
                tempCache.Add(new TimeEntry(resultingInterval.Start, resultingInterval.End));
            }

            // Intersecting with the complement of the kept pieces inside period leaves only the
            // extra attendance no plus-flex interval claimed.
            extraAttendance = extraAttendance.Intersect(tempCache.Inverse(period));
            return resultingIntervals;
        }

        /// <summary>
        /// Chains GetExtraAttendance and EvaluateExtraAttendance, appends the new plus-flex
        /// intervals to the given list and returns that same list instance.
        /// </summary>
        private List<ResultingInterval> PlusFlex(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            TimeCollection extraAttendance = GetExtraAttendance(resultingIntervals, period);
            resultingIntervals.AddRange(EvaluateExtraAttendance(ref extraAttendance, registrations, effectiveScheduleIntervals, period));

            return resultingIntervals;
        }

        /// <summary>
        /// Absence is planned attendance not covered by attendance according to plan. For example,
        /// planned 08:00–16:00 with plan attendance 08:00–12:00 gives 12:00–16:00.
        /// </summary>
        public override TimeCollection GetAbsence(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            TimeCollection plannedAttendanceSet = GetIntervals(resultingIntervals, Header.IntervalSubTypeIdPlannedAttendance);
            TimeCollection attendanceAccordingToPlan = GetIntervals(resultingIntervals, Header.IntervalSubTypeIdAttendanceAccordingToPlan);
            TimeCollection intersectResultSet = plannedAttendanceSet.Intersect(attendanceAccordingToPlan.Inverse(period));
            intersectResultSet.Sort();

            return intersectResultSet;
        }

        public override TimeCollection GetPlannedAttendance(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            return GetIntervals(resultingIntervals, Header.IntervalSubTypeIdPlannedAttendance);
        }

        public override TimeCollection GetAttendanceToPlan(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            return GetIntervals(resultingIntervals, Header.IntervalSubTypeIdAttendanceAccordingToPlan);
        }

        /// <summary>
        /// Writes minus-flex intervals for absence inside flex spans. With no attendance according
        /// to plan it returns an empty list and leaves absence unchanged.
        /// </summary>
        public override List<ResultingInterval> EvaluateAbsence(List<ResultingInterval> resultingIntervals0, IWorkDay workDay, ref TimeCollection absence, TimeCollection attendanceAccordingToPlan, TimeCollection plannedAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            var resultingIntervals = new List<ResultingInterval>();
            if (attendanceAccordingToPlan.IsEmpty)
            {
                return resultingIntervals;
            }

            var flexEntries = new Dictionary<int, TimeCollection>();
            foreach (var effective in effectiveScheduleIntervals)
            {
                if (flexIntervalTypes.ContainsKey(effective.IntervalSubTypeId))
                {
                    TimeCollection entry;
                    if (!flexEntries.TryGetValue(effective.IntervalSubTypeId, out entry))
                    {
                        entry = new TimeCollection();
                        flexEntries.Add(effective.IntervalSubTypeId, entry);
                    }

                    entry.Add(new TimeEntry(effective.Start, effective.End));
                }
            }

            // Spans of earlier results whose sub-type is in the paid-by-flex set. Absence
            // overlapping them becomes minus flex whatever the registrations say.
            var resultingIntervals0Entries =
                new TimeCollection(
                    resultingIntervals0.Where((r) =>
                                              resultingIntervalsPaidByFlex.ContainsKey(r.IntervalSubTypeId)).Select(r =>
                                                                                                               new TimeEntry(
                                                                                                                   r.Start,
                                                                                                                   r.End))
                        .ToList().ToArray());

            foreach (var flexKvp in flexEntries)
            {
                var flexEntry = absence.Intersect(flexKvp.Value);

                foreach (var flexSubEntry in flexEntry)
                {
                    // Clips the paid-by-flex spans to this absence piece, so each span written
                    // below lies inside the piece.
                    var intersectWithResultingIntervals0Entries = resultingIntervals0Entries.Intersect(new TimeCollection(flexSubEntry));

                    if (!intersectWithResultingIntervals0Entries.IsEmpty)
                    {
                        foreach (var resultingIntervals0Entry in intersectWithResultingIntervals0Entries.List)
                        {
                            int intervalSubType = flexIntervalTypes[flexKvp.Key].IntervalSubTypeMinusFlex;

                            resultingIntervals.Add(new ResultingInterval()
                                                       {
                                                           Start = resultingIntervals0Entry.D0,
                                                           End = resultingIntervals0Entry.D1,
                                                           IntervalSubTypeId = intervalSubType,
                                                           Length = resultingIntervals0Entry.D0.Subtract(
                                                               resultingIntervals0Entry.D1),
                                                           IntervalStandardTypeId = null
                                                       });
                        }
                    }

                    // The part of the piece not covered by paid-by-flex spans is decided by
                    // registrations instead.
                    var restOfEntries = intersectWithResultingIntervals0Entries.Inverse(new TimeCollection(flexSubEntry));
                    foreach (var restOfEntry in restOfEntries.List)
                    {
                        // Takes the latest registration at or before the start of the remainder
                        // and the earliest one at or after its end.
                        var registrationBefore = registrations.Where((r) => r.Time <= restOfEntry.D0).OrderBy(
                            (a, b) => b.Time.CompareTo(a.Time)).FirstOrNull();
                        var registrationAfter = registrations.Where((r) => r.Time >= restOfEntry.D1).OrderBy(
                            (a, b) => a.Time.CompareTo(b.Time)).FirstOrNull();

                        FlexRuleIntervalReason selectionReason = null;
                        FlexRuleIntervalReason cancelationReason = null;

                        // The first match wins, in this order: cancelation after, selection after,
                        // cancelation before, selection before. For example, a selection reason
                        // after and a cancelation reason before yields selection, so the interval
                        // is written.
                        if (registrationAfter != null && (registrationAfter.ReasonId != null && cancelationMinusReasons.ContainsKey(registrationAfter.ReasonId.Value)))
                        {
                            cancelationReason = cancelationMinusReasons[registrationAfter.ReasonId.Value];
                        }
                        else if (registrationAfter != null && (registrationAfter.ReasonId != null && selectionMinusReasons.ContainsKey(registrationAfter.ReasonId.Value)))
                        {
                            selectionReason = selectionMinusReasons[registrationAfter.ReasonId.Value];
                        }
                        else if (registrationBefore != null && (registrationBefore.ReasonId != null && cancelationMinusReasons.ContainsKey(registrationBefore.ReasonId.Value)))
                        {
                            cancelationReason = cancelationMinusReasons[registrationBefore.ReasonId.Value];
                        }
                        else if (registrationBefore != null && (registrationBefore.ReasonId != null && selectionMinusReasons.ContainsKey(registrationBefore.ReasonId.Value)))
                        {
                            selectionReason = selectionMinusReasons[registrationBefore.ReasonId.Value];
                        }

                        // Only a matched cancelation reason suppresses the interval; a selection
                        // reason or no match both produce minus flex.
                        if (cancelationReason == null)
                        {
                            int intervalSubType = flexIntervalTypes[flexKvp.Key].IntervalSubTypeMinusFlex;

                            resultingIntervals.Add(new ResultingInterval()
                                                       {
                                                           Start = restOfEntry.D0,
                                                           End = restOfEntry.D1,
                                                           IntervalSubTypeId = intervalSubType,
                                                           Length = restOfEntry.D0.Subtract(restOfEntry.D1),
                                                           IntervalStandardTypeId = null
                                                       });
                        }
                    }
                }
            }

            // Removes every interval produced here from absence within period, so the ref argument
            // returns only unclaimed absence.
            absence = absence.Intersect(GetIntervals(resultingIntervals, (i) => true).Inverse(period));
            return resultingIntervals;
        }

        /// <summary>
        /// Returns true at the first registration that has a reason and whose zero-length entry at
        /// its time is back-to-back with entry. An empty list gives false.
        /// </summary>
        private bool RegistrationWithReasonCode(List<Registration> registrations, TimeEntry entry)
        {
            foreach (Registration reg in registrations)
            {
                if (entry.IsBackToBack(new TimeEntry(reg.Time, reg.Time)))
                {
                    if (reg.ReasonId != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps registrations whose reason ID is in reasons and orders them by distance to entry.
        /// It returns the nearest one, or null when none match.
        /// </summary>
        private Registration GetClosestRegistrationWithReason(List<Registration> registrations, Dictionary<int, FlexRuleIntervalReason> reasons, TimeEntry entry)
        {
            return
                registrations.Where((r) => r.ReasonId != null && reasons.ContainsKey(r.ReasonId.Value))
                .Select((r) => new { Distance = entry.Distance(r.Time), Registration = r })
                .OrderBy((a, b) => a.Distance.CompareTo(b.Distance)).Select((u) => u.Registration).FirstOrNull();
        }
        #endregion

        #region Implemented interface methods

        /// <summary>
        /// The explicit interface members forward to the BaseRule implementations.
        /// </summary>
        string IRule.GetId()
        {
            return base.GetId();
        }

        IntervalGroup IRule.GetIntervalGroup()
        {
            return base.GetIntervalGroup();
        }

        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> standardIntervalMap)
        {
            base.SetStandardIntervalMap(standardIntervalMap);
        }
        #endregion
    }
}
