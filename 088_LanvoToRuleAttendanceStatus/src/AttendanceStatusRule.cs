/*
 * Computes a person's current and expected attendance status for a single period from their time
 * registrations, their effective schedule intervals and the current time. The constructor
 * deserializes the rule's configuration and remaps its interval subtype ids through the contract's
 * reference map. It then builds a lookup from interval subtype to availability.
 * PreProcessRegistrations fills or updates the caller's AttendanceStatus, choosing one of three
 * branches by where the current time falls relative to the period. It also consults the contract's
 * absence-definition rule to turn registration reason ids into interval subtypes.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using PRITANEX.Localization;
using LanvoTo.Rule.Base;
using ScheduleStandardIntervalType = LanvoTo.WebTime.Bocif.ScheduleStandardIntervalType;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Rule.Attendance.Status
{
    /// <summary>
    /// Exposes the base rule's id, group and standard-interval map through explicit IRule members,
    /// and adds status calculation for the AttendanceStatus interval group.
    /// </summary>
    public class AttendanceStatusRule : BaseRule, IRule
    {
        /// <summary>
        /// Deserialized settings whose subtype ids are replaced by their remapped values during
        /// construction.
        /// </summary>
        protected AttendanceStatusRuleConfiguration configuration;
        /// <summary>
        /// Lookup from remapped interval subtype id to the availability it implies; subtypes
        /// without an entry fall back to a fixed availability chosen by each branch of
        /// PreProcessRegistrations.
        /// </summary>
        private Dictionary<int, Availability> availabilityMap;

        public AttendanceStatusRule(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.AttendanceStatus, config, textCache)
        {
            // Remapping has to happen before the availability map is built, because the map keys
            // must be the remapped subtype ids that schedule intervals carry.
            configuration = DeSerialize<AttendanceStatusRuleConfiguration>(this.config.Config);
            ReMapReferences();
            availabilityMap = new Dictionary<int, Availability>();
            // Entries with a null subtype id are skipped, and for duplicate subtype ids the first
            // entry wins; later duplicates are ignored rather than throwing.
            if (configuration.intervalsubtype2AttendanceStatus != null)
                foreach (var st2Status in configuration.intervalsubtype2AttendanceStatus)
                    if (st2Status.IntervalSubTypeId != null)
                        if (!availabilityMap.ContainsKey(st2Status.IntervalSubTypeId.Value))
                            availabilityMap.Add(st2Status.IntervalSubTypeId.Value, st2Status.Status);
        }

        /// <summary>
        /// Rewrites the planned-attendance subtype id and every status entry's subtype id in place,
        /// using the schedule-interval-type map built from the rule's references, so later
        /// comparisons with schedule intervals use the same ids.
        /// </summary>
        protected void ReMapReferences()
        {
            ReferenceMapCollection rmc = ReferenceMapCollection.Create(config.References);

            configuration.Header.IntervalSubTypeIdPlannedAttendance = rmc.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                configuration.Header.IntervalSubTypeIdPlannedAttendance);

            if (configuration.intervalsubtype2AttendanceStatus != null)
            {
                foreach (var s in configuration.intervalsubtype2AttendanceStatus)
                {
                    s.IntervalSubTypeId = rmc.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, s.IntervalSubTypeId);
                }
            }
        }
        /// <summary>
        /// Updates attendanceStatus by reference and creates it when null. Branches: before the
        /// period (predict the next change), during it or up to ten hours after its end (derive
        /// status from registrations or absences), and later than that (derive from absences only).
        /// </summary>
        public override void PreProcessRegistrations(List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals,
            TimeCollection period, DateTime currentTime, ref AttendanceStatus attendanceStatus)
        {
            // An existing status whose last registration is already after the period end is left
            // untouched, so newer data is not overwritten.
            if (attendanceStatus != null)
                if (attendanceStatus.LastRegistrationDate > period.List[0].D1)
                    return;
            // Only a single date range is supported; the first range supplies the start ds and end
            // de used below.
            if (period.List.Count != 1)
                throw new ArgumentException();
            if (attendanceStatus == null)
                attendanceStatus = new AttendanceStatus();

            DateTime ds = period.List[0].D0;
            DateTime de = period.List[0].D1;
            // Planned attendance is the intervals whose subtype equals the configured
            // planned-attendance subtype, sorted by start so the first element is the earliest.
            List<EffectiveScheduleInterval> plannedAttendance = effectiveScheduleIntervals.Where(e => e.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdPlannedAttendance).OrderBy((a, b) => a.Start.CompareTo(b.Start)).ToList();
            // Absences with a finite end; the next line collects absences whose End is
            // DateTime.MaxValue, i.e. open-ended ones. Both are sorted by start and use IsAbsence
            // to classify subtypes.
            List<EffectiveScheduleInterval> fixedAbsence = effectiveScheduleIntervals.Where(e => IsAbsence(e.IntervalSubTypeId) && e.End != DateTime.MaxValue).OrderBy((a, b) => a.Start.CompareTo(b.Start)).ToList();
            List<EffectiveScheduleInterval> fixedAbsences = effectiveScheduleIntervals.Where(e => IsAbsence(e.IntervalSubTypeId) && e.End == DateTime.MaxValue).OrderBy((a, b) => a.Start.CompareTo(b.Start)).ToList();
            // Maps a registration reason id to the interval subtype that an absence definition
            // assigns it; for duplicate reason ids the first definition wins.
            Dictionary<int, int> reasonIdStatus = new Dictionary<int, int>();
            // Without an absence-definition rule in the contract this map stays empty, so a
            // registration reason can never decide the status.
            IRule ruleAbsenceDefinition = config.Contract.GetRule(IntervalGroup.AbsenceDefinition).FirstOrNull();
            if (ruleAbsenceDefinition != null)
            {
                var definitions = ruleAbsenceDefinition.GetIntervals();
                foreach (var def in definitions)
                {
                    if (def.ReasonId != null)
                        if (!reasonIdStatus.ContainsKey(def.ReasonId.Value))
                            reasonIdStatus.Add(def.ReasonId.Value, def.IntervalSubTypeId);
                }
            }

            // Before the period starts only the expected fields are predicted, and only if there
            // is planned attendance; current availability is not touched here.
            if (currentTime < ds)
            {
                if (plannedAttendance.Count > 0)
                {
                    DateTime? expectedChange = null;
                    int? expectedIntervalSubTypeId = null;
                    Availability expectedAvailability = Availability.NotAvailable;

                    var nextAttendance = plannedAttendance.FirstOrNull();
                    // Only the earliest absence of each kind is checked against the next
                    // attendance, not every absence.
                    var fixedAbsenceAtNextAttendance = fixedAbsence.FirstOrNull();
                    var fixedAbsencesAtNextAttendance = fixedAbsences.FirstOrNull();
                    expectedChange = nextAttendance.Start;
                    // A finite absence covering the start of the next attendance wins. Example:
                    // attendance starts 09:00, absence 08:00–12:00 gives 08:00 <= 09:00 and 12:00
                    // > 09:00, so the absence's mapped availability is expected. If its subtype
                    // has no mapping, availability stays NotAvailable and the subtype stays null.
                    if ((fixedAbsenceAtNextAttendance != null) && (fixedAbsenceAtNextAttendance.Start <= nextAttendance.Start) && (fixedAbsenceAtNextAttendance.End > nextAttendance.Start))
                    {
                        if (availabilityMap.ContainsKey(fixedAbsenceAtNextAttendance.IntervalSubTypeId))
                        {
                            expectedAvailability = availabilityMap[fixedAbsenceAtNextAttendance.IntervalSubTypeId];
                            expectedIntervalSubTypeId = fixedAbsenceAtNextAttendance.IntervalSubTypeId;
                        }
                    }
                    else if ((fixedAbsencesAtNextAttendance != null) && (fixedAbsencesAtNextAttendance.Start <= nextAttendance.Start))
                    {
                        if (availabilityMap.ContainsKey(fixedAbsencesAtNextAttendance.IntervalSubTypeId))
                        {
                            expectedAvailability = availabilityMap[fixedAbsencesAtNextAttendance.IntervalSubTypeId];
                            expectedIntervalSubTypeId = fixedAbsencesAtNextAttendance.IntervalSubTypeId;
                        }
                    }
                    else
                    {
                        // No covering absence, so the person is expected to become available at
                        // the start of the next planned attendance.
                        expectedAvailability = Availability.Available;
                        expectedIntervalSubTypeId = nextAttendance.IntervalSubTypeId;
                    }

                    // An existing prediction is kept unless it lies before this period's start and
                    // predicts NotAvailable; only then is it replaced. Otherwise a valid earlier
                    // prediction would be lost.
                    if (!attendanceStatus.ExpectedChange.HasValue)
                    {
                        attendanceStatus.ExpectedChange = expectedChange;
                        attendanceStatus.ExpectedIntervalSubTypeId = expectedIntervalSubTypeId;
                        attendanceStatus.ExpectedAvailability = expectedAvailability;
                    }
                    else if (attendanceStatus.ExpectedChange.HasValue)
                        if (attendanceStatus.ExpectedChange.Value < ds)
                            if (attendanceStatus.ExpectedAvailability == Availability.NotAvailable)
                            {
                                attendanceStatus.ExpectedChange = expectedChange;
                                attendanceStatus.ExpectedIntervalSubTypeId = expectedIntervalSubTypeId;
                                attendanceStatus.ExpectedAvailability = expectedAvailability;
                            }
                }
            }
            else if ((currentTime >= ds && currentTime < de) || ((currentTime >= ds) && (ds == de)) || ((currentTime >= ds) && (currentTime < de.AddHours(10))))
            {
                if (registrations.Count > 0)
                {
                    var lastRegistration = registrations[registrations.Count - 1];
                    // Registrations are read as alternating in/out pairs: an odd count means the
                    // last one opened a presence that is still running.
                    if ((registrations.Count % 2) == 1) //Daar zitten we dus
                    {
                        // The first planned attendance containing the current time; the next line
                        // looks at any schedule interval containing it.
                        var currentPlannedAttendance = plannedAttendance.Where(e => (e.Start <= currentTime) && (e.End > currentTime)).FirstOrNull();
                        var currentUnPlannedAttendance = effectiveScheduleIntervals.Where(e => (e.Start <= currentTime) && (e.End > currentTime)).FirstOrNull();

                        EffectiveScheduleInterval nextPeriod = null;
                        if (currentPlannedAttendance != null)
                        {
                            // The next interval is searched first among later planned attendance,
                            // then finite absences, then any schedule interval, each starting
                            // after now and after the current interval's end.
                            nextPeriod = plannedAttendance.Where(o => (o.Start >= currentPlannedAttendance.End) && (o.Start > currentTime)).FirstOrNull();
                            if (nextPeriod == null)
                                nextPeriod = fixedAbsence.Where(o => (o.Start >= currentUnPlannedAttendance.End) && (o.Start > currentTime)).FirstOrNull();
                            if ((nextPeriod == null) && (currentUnPlannedAttendance != null))
                                nextPeriod = effectiveScheduleIntervals.Where(o => (o.Start >= currentUnPlannedAttendance.End) && (o.Start > currentTime)).FirstOrNull();
                        }

                        // Present during planned attendance: available now, with a change expected
                        // at that attendance's end.
                        if (currentPlannedAttendance != null)
                        {
                            attendanceStatus.Availability = Availability.Available;
                            attendanceStatus.IntervalSubtypeId = currentPlannedAttendance.IntervalSubTypeId;
                            attendanceStatus.ExpectedChange = currentPlannedAttendance.End;
                            attendanceStatus.ExpectedAvailability = Availability.UnAvailableEndsToday;
                            attendanceStatus.ExpectedIntervalSubTypeId = (nextPeriod == null) ? null : nextPeriod.IntervalSubTypeId as int?;
                        }
                        else if (currentUnPlannedAttendance != null)
                        {
                            attendanceStatus.Availability = Availability.Available;
                            attendanceStatus.IntervalSubtypeId = currentUnPlannedAttendance.IntervalSubTypeId;
                            // Present outside planned attendance: the change is expected at the
                            // start of the next interval, or at the end of the current one when
                            // none follows.
                            attendanceStatus.ExpectedChange = (nextPeriod == null) ? currentUnPlannedAttendance.End : nextPeriod.Start;
                            attendanceStatus.ExpectedAvailability = Availability.Available;
                            attendanceStatus.ExpectedIntervalSubTypeId = (nextPeriod == null) ? null : nextPeriod.IntervalSubTypeId as int?;
                        }
                        else
                        {
                            // Present with no covering interval at all: available, with nothing
                            // predicted.
                            attendanceStatus.Availability = Availability.Available;
                            attendanceStatus.IntervalSubtypeId = null;
                            attendanceStatus.ExpectedChange = null;
                            attendanceStatus.ExpectedAvailability = Availability.NotAvailable;
                            attendanceStatus.ExpectedIntervalSubTypeId = null;
                        }
                    }
                    else if ((registrations.Count % 2) == 0) //Registration - nullen
                    {
                        // If the closing registration carries a reason that an absence definition
                        // maps to a subtype, that subtype decides availability, defaulting to
                        // UnAvailableEndsToday. The early return leaves the expected fields as
                        // they were.
                        if (lastRegistration.ReasonId != null)
                            if (reasonIdStatus.ContainsKey(lastRegistration.ReasonId.Value))
                            {
                                int st = reasonIdStatus[lastRegistration.ReasonId.Value];
                                if (availabilityMap.ContainsKey(st))
                                {
                                    attendanceStatus.Availability = availabilityMap[st];
                                    attendanceStatus.IntervalSubtypeId = st;
                                }
                                else
                                {
                                    attendanceStatus.Availability = Availability.UnAvailableEndsToday;
                                    attendanceStatus.IntervalSubtypeId = st;
                                }
                                return;
                            }
                        // Otherwise the person is unavailable for today, and the next planned
                        // attendance after the last registration, if any, becomes the expected
                        // change back to Available.
                        var nextPlannedAttendance = plannedAttendance.Where(e => e.Start > lastRegistration.Time).OrderBy((a, b) => a.Start.CompareTo(b.Start)).FirstOrNull();
                        attendanceStatus.Availability = Availability.UnAvailableEndsToday;
                        attendanceStatus.IntervalSubtypeId = null;

                        if (nextPlannedAttendance != null)
                        {
                            attendanceStatus.ExpectedChange = nextPlannedAttendance.Start;
                            attendanceStatus.ExpectedAvailability = Availability.Available;
                            attendanceStatus.ExpectedIntervalSubTypeId = configuration.Header.IntervalSubTypeIdPlannedAttendance;
                        }
                    }
                }
                else //Registraties zijn leeg
                {
                    // With no registrations, finite absences are checked first and open-ended ones
                    // only when there are none. Containment uses strict bounds, so an absence
                    // starting exactly now does not count.
                    if (fixedAbsence.Count > 0)
                    {
                        var currentPlannedAttendance = fixedAbsence.Where(e => (e.Start < currentTime) && (currentTime < e.End)).FirstOrNull();
                        if (currentPlannedAttendance != null)
                        {
                            if (availabilityMap.ContainsKey(currentPlannedAttendance.IntervalSubTypeId))
                            {
                                attendanceStatus.Availability = availabilityMap[currentPlannedAttendance.IntervalSubTypeId];
                                attendanceStatus.IntervalSubtypeId = currentPlannedAttendance.IntervalSubTypeId;

                            }
                            else
                            {
                                attendanceStatus.Availability = Availability.NotAvailable;
                                attendanceStatus.IntervalSubtypeId = currentPlannedAttendance.IntervalSubTypeId;
                            }
                            // The absence's end is predicted as the change, but the predicted
                            // availability is still NotAvailable with no subtype.
                            attendanceStatus.ExpectedChange = currentPlannedAttendance.End;
                            attendanceStatus.ExpectedAvailability = Availability.NotAvailable;
                            attendanceStatus.ExpectedIntervalSubTypeId = null;

                        }
                        else
                        {
                            attendanceStatus.Availability = Availability.NotAvailable;
                            attendanceStatus.IntervalSubtypeId = null;
                            attendanceStatus.ExpectedChange = null;
                            attendanceStatus.ExpectedAvailability = Availability.NotAvailable;
                            attendanceStatus.ExpectedIntervalSubTypeId = null;
                        }
                    }
                    else if (fixedAbsences.Count > 0)
                    {
                        var currentAbsence = fixedAbsences.Where(e => (e.Start < currentTime) && (currentTime < e.End)).FirstOrNull();
                        if (currentAbsence != null)
                        {
                            if (availabilityMap.ContainsKey(currentAbsence.IntervalSubTypeId))
                            {
                                attendanceStatus.Availability = availabilityMap[currentAbsence.IntervalSubTypeId];
                                attendanceStatus.IntervalSubtypeId = currentAbsence.IntervalSubTypeId;
                            }
                            else
                            {
                                attendanceStatus.Availability = Availability.NotAvailable;
                                attendanceStatus.IntervalSubtypeId = currentAbsence.IntervalSubTypeId;
                            }
                            // An open-ended absence has no meaningful end, so no change is
                            // predicted.
                            attendanceStatus.ExpectedChange = null;
                            attendanceStatus.ExpectedAvailability = Availability.NotAvailable;
                            attendanceStatus.ExpectedIntervalSubTypeId = null;
                        }
                        else
                        {
                            attendanceStatus.Availability = Availability.NotAvailable;
                            attendanceStatus.IntervalSubtypeId = null;
                            attendanceStatus.ExpectedChange = null;
                            attendanceStatus.ExpectedAvailability = Availability.NotAvailable;
                            attendanceStatus.ExpectedIntervalSubTypeId = null;
                        }
                    }
                    else
                    {
                        // No registrations and no absences: unavailable, yet a return to Available
                        // under the planned-attendance subtype is predicted at the current time
                        // itself.
                        attendanceStatus.Availability = Availability.UnAvailableEndsToday;
                        attendanceStatus.IntervalSubtypeId = null;
                        attendanceStatus.ExpectedChange = currentTime;
                        attendanceStatus.ExpectedAvailability = Availability.Available;
                        attendanceStatus.ExpectedIntervalSubTypeId = configuration.Header.IntervalSubTypeIdPlannedAttendance;
                    }
                }
            }
            else
            {
                // More than ten hours after a non-empty period ended, the earliest finite absence
                // is used without checking whether it contains the current time; failing that, the
                // earliest open-ended absence.
                if (fixedAbsence.Count > 0)
                {
                    var currentPlannedAttendance = fixedAbsence[0];
                    if (availabilityMap.ContainsKey(currentPlannedAttendance.IntervalSubTypeId))
                    {
                        attendanceStatus.Availability = availabilityMap[currentPlannedAttendance.IntervalSubTypeId];
                        attendanceStatus.IntervalSubtypeId = currentPlannedAttendance.IntervalSubTypeId;
                    }
                    else
                    {
                        attendanceStatus.Availability = Availability.UnAvailableEndsToday;
                        attendanceStatus.IntervalSubtypeId = currentPlannedAttendance.IntervalSubTypeId;
                    }
                    attendanceStatus.ExpectedChange = currentPlannedAttendance.End;
                    attendanceStatus.ExpectedAvailability = Availability.NotAvailable;
                    attendanceStatus.ExpectedIntervalSubTypeId = null;
                }
                else if (fixedAbsences.Count > 0)
                {
                    var currentAbsence = fixedAbsences[0];
                    if (availabilityMap.ContainsKey(currentAbsence.IntervalSubTypeId))
                    {
                        attendanceStatus.Availability = availabilityMap[currentAbsence.IntervalSubTypeId];
                        attendanceStatus.IntervalSubtypeId = currentAbsence.IntervalSubTypeId;
                    }
                    else
                    {
                        attendanceStatus.Availability = Availability.UnAvailableEndsToday;
                        attendanceStatus.IntervalSubtypeId = currentAbsence.IntervalSubTypeId;
                    }
                    attendanceStatus.ExpectedChange = currentAbsence.End;
                    attendanceStatus.ExpectedAvailability = Availability.NotAvailable;
                    attendanceStatus.ExpectedIntervalSubTypeId = null;
                }
                else
                {
                    // With no absences only the current fields are reset; the expected fields keep
                    // their previous values.
                    attendanceStatus.Availability = Availability.UnAvailableEndsToday;
                    attendanceStatus.IntervalSubtypeId = null;
                }
            }
        }

        /// <summary>
        /// The explicit IRule members below delegate to the base class implementations of the same
        /// names.
        /// </summary>
        string IRule.GetId()
        {
            return GetId();
        }

        IntervalGroup IRule.GetIntervalGroup()
        {
            return GetIntervalGroup();
        }

        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> standardMap)
        {
            SetStandardIntervalMap(standardMap);
        }
    }

    /// <summary>
    /// Shape of the JSON-style rule configuration read by DeSerialize in the constructor.
    /// </summary>
    public class AttendanceStatusRuleConfiguration
    {
        public int? dummyId;
        public AttendanceStatusRuleConfigurationHeader Header;
        /// <summary>
        /// Per-subtype availability entries; a null array is tolerated both by remapping and by map
        /// building.
        /// </summary>
        public IntervalSubType2AttendanceStatus[] intervalsubtype2AttendanceStatus;
    }

    public class AttendanceStatusRuleConfigurationHeader
    {
        public string Description;
        /// <summary>
        /// Subtype marking planned attendance in schedule intervals; also reported as the expected
        /// subtype when a return to attendance is predicted.
        /// </summary>
        public int? IntervalSubTypeIdPlannedAttendance;
    }

    /// <summary>
    /// One configuration entry pairing an interval subtype with the availability it implies;
    /// entries with a null subtype id are ignored.
    /// </summary>
    public class IntervalSubType2AttendanceStatus
    {
        public int? dummyId;
        public int? IntervalSubTypeId;
        public Availability Status;
    }
}
