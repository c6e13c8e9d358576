/*
 * Adds three private helpers to the workpass calculator: two that move the boundaries of a
 * calculation window around sick absence, and one that derives work-time reduction rates.
 * FindPrevPeriodSickAbsenseEvent can pull start back to just after the latest earlier workpass
 * that carries an absence interval type. FindNextPeriodSickAbsenseEvent decides whether a sick
 * period reaches into the window and, if so, walks forward until enough non-sick days have passed.
 * Otherwise it returns the earliest of fullPeriodEnd, the next registration or the next planned
 * absence start. All three read the shared QueryContext and the calculator's employment,
 * membership and employee id fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;

using LanvoTo.Entities;
using LanvoTo.Contracts;
using LanvoTo.Rule.Absence.Sick;
using LanvoTo.Rule.OnCall;
using LanvoTo.Rule.Absence;
using LanvoTo.Rule.WorkTimeReduction;
using LanvoTo.Rule.Helpers;
using LanvoTo.Bocif;
using LanvoTo.Payroll;

using WorkpassStatus = LanvoTo.Entities.WorkpassStatus;
using RegistrationDirection = LanvoTo.Entities.RegistrationDirection;

namespace LanvoTo.WebTime.Bocif
{
	public partial class WorkpassCalculator
	{
        /// <summary>
        /// Returns start unchanged when no contract is in force at start, when the contract has no
        /// absence standard intervals, or when the latest earlier workpass has none of them.
        /// Otherwise it returns one second after that workpass's RangeEnd, but never earlier than
        /// fullPeriodStart. Example: start day 5 00:00 and a matching workpass ending day 3 17:00
        /// give day 3 17:00:01; with fullPeriodStart day 4 the result is day 4.
        /// </summary>
        private DateTime FindPrevPeriodSickAbsenseEvent(DateTime fullPeriodStart, DateTime start)
        {
            // The one-second window only serves to pick the contract in force at the instant
            // start.
            var period = new ViewPeriod(start, start.AddSeconds(1)); // should be enough, but doesn't matter anyways
            var employment = QueryContext.ContractCache.GetContractsForEmployment(_employmentId, period).FirstOrNull();
            if (employment == null || employment.Contract == null)
            {
                return start;
            }

            // Distinct absence subtype ids from the contract; an empty list means no workpass can
            // match, so start is kept.
            var stdIntervals = employment.Contract.GetStandardIntervalsForGroup(IntervalGroup.Absence).Distinct().ToList();

            if (!stdIntervals.Any())
            {
                return start;
            }

            EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(false);

            {
                // Ordering by RangeEnd descending makes FirstOrNull return the most recently
                // finished workpass.
                var order = new Sort<Workpass.Operands>(
                    o =>
                    {
                        return o.RangeEnd.Descending();
                    }
                );

                // Only this single newest normal, non-cancelled workpass of the employment ending
                // before start is examined; older ones are not searched when it carries no absence
                // interval.
                var ResultingIntervalC = QueryContext.Entities.Workpass .Load(
                        o => (o.RangeEnd.IsNotNull()) & (o.RangeEnd < start) & (o.ResourceMembership.Oid_EmploymentId == _employmentId)
                                & (o.Type == WorkpassType.Normal) & (o.Status != WorkpassStatus.Cancelled)
                    , order, null).FirstOrNull();
                if (ResultingIntervalC != null)
                {
                    // The first resulting interval whose DefaultIntervalSubTypeId equals any
                    // absence type settles the answer and returns at once.
                    foreach (var ResultingInterval in ResultingIntervalC.ResultingIntervalsByWorkPass)
                    {
                        foreach (var intervalType in stdIntervals)
                        {
                            if (ResultingInterval.DefaultIntervalSubTypeId == intervalType)
                            {
                                // The query already limits RangeEnd to non-null values before
                                // start, so this guards the nullable read.
                                if (ResultingIntervalC.RangeEnd.HasValue && ResultingIntervalC.RangeEnd.Value < start)
                                {
                                    start = ResultingIntervalC.RangeEnd.Value.AddSeconds(1);
                                }

                                // Clamp so the window never extends before the full calculation
                                // period.
                                if (start < fullPeriodStart)
                                {
                                    start = fullPeriodStart;
                                }

                                return start;
                            }
                        }
                    }
                }
               
            }

            return start;
            
        }

        /// <summary>
        /// Picks the contract in force at end and looks for a sick rule. If a sick period is
        /// detected, end moves to the RangeEnd of the last sick workpass before a gap of qualifying
        /// days. Without a sick rule, or with no workpass in the window, the next-event search at
        /// the bottom runs instead.
        /// </summary>
        private DateTime FindNextPeriodSickAbsenseEvent(DateTime fullPeriodEnd, DateTime start, DateTime end)
        {
            var period = new ViewPeriod(end, end.AddSeconds(1)); // should be enough, but doesn't matter anyways
            var employment = QueryContext.ContractCache.GetContractsForEmployment(_employmentId, period).FirstOrNull();
            if (employment == null || employment.Contract == null)
            {
                return end;
            }

            // A schedule provider is built for this employment and wrapped into
            // DateSetHelperSingleton before any planned-absence lookup below uses it.
            var contractScheduleProvider = new ContractScheduleProvider(_employmentId, _resourceMembershipId, dateSetProvider, _stats);
            DateSetHelperSingleton.Create(new NamedDateSetHelper(contractScheduleProvider));

            // Only the first sick rule of the contract is considered, and it is cast to
            // AbsenceSickRule.
            var sickRuleC = employment.Contract.GetRule(IntervalGroup.Sickrule).FirstOrNull();
            if (sickRuleC != null)
            {
                var sickRule = (AbsenceSickRule) sickRuleC;

                //first we need to check if there are any workpasses on feature with sick reason

                List<int> intervalTypes = sickRule.GetIntervalSubTypes().Distinct().ToList(); // intervals that resolve into sick or insurance payments sick ans sick days

                List<AbsenceSickRuleInterval> intervals = sickRule.Configuration.absenceSickIntervals.ToList();

                // NewSicknessAfter is used twice: as the look-back in days before the first
                // workpass, and as the number of days without sick intervals that closes the
                // period.
                int qualifyingDays = sickRule.Configuration.Header.NewSicknessAfter;

                 // Earliest finished, normal, non-cancelled workpass whose AccountDate lies in
                 // [start, end]; no interval type is filtered here, and the sickness test comes
                 // later.
                 var comingSickWorkPass =
                    QueryContext.Entities.Workpass.Load(o => (o.ResourceMembershipId == _resourceMembershipId
                                                             & ((o.AccountDate >= start & o.AccountDate <= end) | (o.AccountDate >= start & o.AccountDate <= end) )
                                                        & o.RangeEnd.IsNotNull() & o.Type == WorkpassType.Normal & o.Status != WorkpassStatus.Cancelled
                                                        ))
                        .OrderBy((a, b) => a.AccountDate.Value.CompareTo(b.AccountDate.Value)).FirstOrNull();
                // With no workpass in the window this block is skipped and the next-event search
                // runs.
                if (comingSickWorkPass != null)
                {
                    bool found = false;
                    // Example: first workpass on day 10 at 14:00 with qualifyingDays 3 gives day 7
                    // 00:00; if start is day 8, startTime becomes day 8.
                    var startTime = comingSickWorkPass.AccountDate.Value.Date.AddDays(-qualifyingDays);
                    if (startTime < start)
                    {
                        startTime = start;
                    }

                    // Newest workpass with AccountDate in either window; any hit marks the sick
                    // period as continuing in the else branch.
                    var month =
                        QueryContext.Entities.Workpass.Load(o => (o.ResourceMembershipId == _resourceMembershipId
                                                             & ((o.AccountDate >= startTime & o.AccountDate <= comingSickWorkPass.AccountDate.Value.Date) | (o.AccountDate >= start & o.AccountDate <= end))
                                                        & o.RangeEnd.IsNotNull() & o.Type == WorkpassType.Normal & o.Status != WorkpassStatus.Cancelled
                                                        ))
                        .OrderBy((a, b) => b.AccountDate.Value.CompareTo(a.AccountDate.Value)).FirstOrNull();
                    // Without such a workpass, sickness in the look-back window is inferred from
                    // whole-day absence registrations first, then from planned absences.
                    if (month == null)
                    {
                        // found the day, need to check day before
                        var absrule = (AbsenceRule)employment.Contract.GetRule(IntervalGroup.Absence).FirstOrNull();
                        if (absrule != null)
                        {
                            // Collects the configured sick and whole-day sick subtype ids; if both
                            // are null the list stays empty and no registration can match.
                            var intervalsIds = new List<int>();
                            if (sickRule.Configuration.Header.IntervalSubTypeIdAbsenceSick != null)
                            {
                                intervalsIds.Add(sickRule.Configuration.Header.IntervalSubTypeIdAbsenceSick.Value);
                            }
                            if (sickRule.Configuration.Header.IntervalSubTypeIdAbsenceSickWholeDay != null)
                            {
                                intervalsIds.Add(sickRule.Configuration.Header.IntervalSubTypeIdAbsenceSickWholeDay.Value);
                            }
                            
                            // Whole-day absence registrations of the employee from startTime up to
                            // the start of the first workpass's day, ascending by time.
                            var regisrtations =
                            QueryContext.Entities.Registration.Load(o => o.EmpId == _employeeId &
                                             o.Time >= startTime & o.Time < comingSickWorkPass.AccountDate.Value & o.Direction == RegistrationDirection.WholeDayAbsence &
                                             ((o.Time >= startTime & o.Time < comingSickWorkPass.AccountDate.Value.Date) ),
                                             new Sort<LanvoTo.Entities.Registration.Operands>(s => s.Time.Ascending()), 1, null, null).ToList();

                            foreach (var registration in regisrtations)
                            {
                                // ReasonId is read with .Value, and only the first interval the
                                // absence rule maps from the reason is compared.
                                var interval = absrule.GetIntervalFromReason(registration.ReasonId.Value);
                                if (interval.Any())
                                {
                                    var firstInterval = interval[0];
                                    if (intervalsIds.Contains(firstInterval.IntervalSubTypeId))
                                    {
                                        // previous day was sick according to absense on schedule
                                        end = comingSickWorkPass.AccountDate.Value;
                                        found = true;
                                        break;
                                    }
                                 }
            
                            }
                        }

                        // Planned absences are checked only when no sick registration matched.
                        if (!found && absrule != null)
                        {
                            // no sick registratino found
                            // check planned absences

                            // get planned absences tags

                            var plannedAbsensesData = new Dictionary<int, int>();

                            var plannedAbsences = contractScheduleProvider.GetPlannedAbsenceIntervals(startTime, end);
                            
                            // The dictionary works as a set of absence subtype ids; ContainsKey
                            // keeps Add from throwing on a repeated id.
                            var types = absrule.GetIntervalsForGroup(IntervalGroup.Absence);
                            foreach (var scheduleIntervalType in types)
                            {
                                if (!plannedAbsensesData.ContainsKey(scheduleIntervalType.IntervalSubTypeId))
                                {
                                    plannedAbsensesData.Add(scheduleIntervalType.IntervalSubTypeId, scheduleIntervalType.IntervalSubTypeId);
                                }
                            }

                            foreach (var p in plannedAbsences)
                            {
                                if (plannedAbsensesData.ContainsKey(p.IntervalSubTypeId))
                                { // we have candidate
                                    // A planned absence qualifies only if it ends inside
                                    // [startTime, end].
                                    if (p.End >= startTime && p.End <= end) 
                                    {
                                        // accepted
                                        end = comingSickWorkPass.AccountDate.Value;
                                        found = true;
                                        break;
                                    }
                                }
                            }

                        }

                    }
                    else
                    {
                        end = comingSickWorkPass.AccountDate.Value; // end of sick period !!!!!
                        found = true;
                    }

                    // Once a sick period is confirmed, scan the workpasses from start to find
                    // where the sickness stops.
                    if (found)
                    {
                        // Only normal workpasses of this membership are loaded here, in ascending
                        // AccountDate order, which the day grouping below relies on.
                        var workpasses = QueryContext.Entities.Workpass
                            .Load(a =>
                                    a.AccountDate >= start & a.AccountDate <= end &
                                    a.ResourceMembershipId == _resourceMembershipId &
                                    a.Type == WorkpassType.Normal).OrderBy((a, b) => a.AccountDate.Value.CompareTo(b.AccountDate.Value)).ToList();

                        // Holds the last workpass of the current day group; its RangeEnd becomes
                        // the boundary when that day is sick.
                        Workpass lastWorkPass = null;
                        DateTime lastResultingIntervalTo = end; // in case no failed event found till endInclusive = to end of requested period
                        // The index i is also advanced inside the inner loop, so each outer pass
                        // handles one calendar day.
                        for (int i = 0; i < workpasses.Count; i++)
                        { // go throug workpasses in ascending order
                            bool deviated = false;
                            while (true)
                            { // when workpasses with the same date - check all of them
                                lastWorkPass = workpasses[i];
                                // Once a day is marked deviated, the remaining workpasses of that
                                // day are skipped over without being checked.
                                if (!deviated && lastWorkPass.ResultingIntervalsByWorkPass.Any())
                                {
                                    // last interval to is used
                                    DateTime lastIntervalTo =
                                        lastWorkPass.ResultingIntervalsByWorkPass.OrderBy((a, b) => b.To.CompareTo(a.To)).First().To;
                                    // A day counts as sick if any resulting interval has a subtype
                                    // that the sick rule resolves into.
                                    deviated = lastWorkPass.ResultingIntervalsByWorkPass.Any(o => intervalTypes.Contains(o.IntervalSubTypeId));
                                }

                                // Dates are compared by calendar day, so workpasses at different
                                // times on one day form a single group.
                                if (i < workpasses.Count - 1 && workpasses[i + 1].AccountDate.Value.Date == lastWorkPass.AccountDate.Value.Date)
                                { // next workpass is on the same day -> check as well
                                    i++;
                                    continue;
                                }
                                else
                                {
                                    break; // that's it for the day
                                }
                            }

                            // A sick day moves the boundary to the RangeEnd of the last workpass
                            // of that day.
                            if (deviated)
                                lastResultingIntervalTo = lastWorkPass.RangeEnd.Value;
                            else
                            {
                                // TimeSpan.Days truncates. Example: boundary day 10 17:00 and a
                                // non-sick workpass on day 13 08:00 give 2 + 1 = 3, so with
                                // qualifyingDays 3 the scan stops and day 10 17:00 is kept. Before
                                // any sick day the reference is end, which is not earlier than any
                                // loaded AccountDate, so days is at most 1.
                                int days = (lastWorkPass.AccountDate.Value - lastResultingIntervalTo).Days + 1;
                                if (days >= qualifyingDays)
                                    break;
                            }

                            // On reaching the last loaded workpass, every later normal workpass of
                            // the membership is appended. The for loop re-reads Count, so the scan
                            // continues past end until the gap rule breaks or the list runs out.
                            if (i == workpasses.Count - 1)
                            {
                                // last workpass, add ones later on same day, even on different day after period end
                                var otherWorkpasses = QueryContext.Entities.Workpass
                                .Load(
                                    a =>
                                        a.AccountDate > lastWorkPass.AccountDate.Value &
                                        a.ResourceMembershipId == _resourceMembershipId &
                                        a.Type == WorkpassType.Normal).OrderBy((a, b) => a.AccountDate.Value.CompareTo(b.AccountDate.Value)).ToList();
                                workpasses.AddRange(otherWorkpasses);
                            }
                        }
                        // Result is the RangeEnd of the last sick day found, or end if no day in
                        // the scan was sick.
                        end = lastResultingIntervalTo;
                        return end;
                    }
                }
            }

            // The next event starts at fullPeriodEnd and is pulled earlier by the next
            // registration and by planned absence starts.
            var nextEventStart = fullPeriodEnd;
            // The earliest registration of the employee strictly after end, sorted ascending by
            // time.
            var nextRegistration = QueryContext.Entities.Registration.Load(o => o.EmpId == _employeeId & o.Time > end,
                new Sort<LanvoTo.Entities.Registration.Operands>(s => s.Time.Ascending()), 1, null, null).FirstOrNull();
            if (nextRegistration != null && nextRegistration.Time < nextEventStart)
            {
                nextEventStart = nextRegistration.Time;
            }

            if (employment != null)
            {
                var absenceRule = employment.Contract.GetRule(IntervalGroup.Absence).FirstOrNull();
                if (absenceRule != null)
                {
                    var plannedAbsenceTypes = new Dictionary<int, int>();
                    // The planned-absence search window is clipped to the employment's From and To
                    // dates.
                    var periodFrom = end >= employment.From ? end : employment.From;
                    var periodTo = nextEventStart <= employment.To ? nextEventStart : employment.To;
                    // Equal bounds mean an empty window, so no planned absences are fetched.
                    if (periodTo != periodFrom)
                    {
                        var plannedAbsences = contractScheduleProvider.GetPlannedAbsenceIntervals(periodFrom, periodTo);
                        var types = absenceRule.GetIntervalsForGroup(IntervalGroup.Absence);
                        foreach (var scheduleIntervalType in types)
                        {
                            if (!plannedAbsenceTypes.ContainsKey(scheduleIntervalType.IntervalSubTypeId))
                            {
                                plannedAbsenceTypes.Add(scheduleIntervalType.IntervalSubTypeId, scheduleIntervalType.IntervalSubTypeId);
                            }
                        }

                        foreach (var p in plannedAbsences)
                        {
                            // Keeps the earliest absence-type start strictly between end and the
                            // current candidate.
                            if (plannedAbsenceTypes.ContainsKey(p.IntervalSubTypeId) && p.Start > end && p.Start < nextEventStart)
                            {
                                nextEventStart = p.Start;
                            }
                        }
                    }
                }
            }

            return nextEventStart;
        }

        /// <summary>
        /// Returns an empty status when there is no contract, no reduction rule, or any of the
        /// reference, qualifying or resulting subtype ids is missing. Otherwise MinutesPerHour is
        /// the reduction length divided by the period length, times 60, split into whole minutes
        /// and a fractional rest. Example: period 38h and reduction 2h give 3.157…, so 3 minutes
        /// with rest 0.157. The rest is then accumulated over recent qualifying hours, keeping only
        /// its fraction.
        /// </summary>
        private LanvoTo.Rule.Helpers.WorkTimeReductionStatus GetWorkTimeReductionStatus(int resourceMembershipId, DateTime calcStart, EmploymentContract contract)
        {
            if (contract.Contract == null)
            {
                return new WorkTimeReductionStatus();
            }
            var rule = (WorkTimeReductionRule)contract.Contract.GetRule(IntervalGroup.WorkTimeReduction).FirstOrNull();
            if (rule == null)
            {
                return new WorkTimeReductionStatus();
            }

            if (!rule.Configuration.Header.IntervalSubTypeIdReferenceHours.HasValue || !rule.Configuration.Header.IntervalSubTypeIdQualifyingHours.HasValue || !rule.Configuration.Header.IntervalSubTypeIdReusltingHours.HasValue)
            {
                return new WorkTimeReductionStatus();
            }
            var referanceHoursIntervalId = rule.Configuration.Header.IntervalSubTypeIdReferenceHours.Value;
            var qualifyingHoursIntervalId = rule.Configuration.Header.IntervalSubTypeIdQualifyingHours.Value;

            // Both lengths are stored as XML Schema durations, such as PT38H, and parsed with
            // XmlConvert.
            var refTimeSpan = XmlConvert.ToTimeSpan(rule.Configuration.Header.periodLengthXMLCoded);
            var redTimeSpan = XmlConvert.ToTimeSpan(rule.Configuration.Header.timeReductionXMLCoded);
            // Zero remainder means the reduction is a whole multiple of the period, for example
            // 80h over 40h, which gives 120 minutes per hour with no rest to carry.
            if (redTimeSpan.TotalMinutes % refTimeSpan.TotalMinutes == 0)
            {
                // specific case where there is no rest
               
                return new WorkTimeReductionStatus {MinutesPerHourRest = 0, MinutesPerHour = (int)(redTimeSpan.TotalMinutes / refTimeSpan.TotalMinutes) * 60};
            }
            var minPH = (redTimeSpan.TotalMinutes / refTimeSpan.TotalMinutes) * 60;

            var status = new WorkTimeReductionStatus();

            status.MinutesPerHour = (int)Math.Truncate(minPH);
            status.MinutesPerHourRest = minPH - status.MinutesPerHour;

            // Loads finished, normal, non-cancelled workpasses after the contract start that have
            // a qualifying-hours interval, newest RangeEnd first. At most 60 are kept, and they
            // are then reordered newest AccountDate first.
            var workpasses = QueryContext.Entities.Workpass
                    .Load(o => o.ResourceMembershipId == resourceMembershipId & o.AccountDate > contract.From
                         & o.RangeEnd.IsNotNull() & o.RangeEnd < calcStart & o.Type == WorkpassType.Normal &
                        o.Status != WorkpassStatus.Cancelled & o.ResultingIntervalsOrNullByWorkPass.IntervalSubTypeId == qualifyingHoursIntervalId,
                        new Sort<Workpass.Operands>(s => s.RangeEnd.Descending()),
                        new Include<Workpass.Operands>(i => i.ResultingIntervalsByWorkPass)).Take(60).OrderBy((a, b) => b.AccountDate.Value.CompareTo(a.AccountDate.Value)).ToList();

           // With no history, one full reference period's worth of rest is added. Example: 0.157 ×
           // 38h = 5.98, which is above 1, so it is cut to 0.98.
           if (workpasses.Count == 0)
           {
                // no work passes no refs - interval just on input
                status.CurrentAcumulatedRest += status.MinutesPerHourRest * refTimeSpan.TotalHours;

              
                // The test is strictly greater than 1, so an accumulated value of exactly 1 is
                // kept as it is.
                if (status.CurrentAcumulatedRest> 1)
                {
                    status.CurrentAcumulatedRest -= Math.Truncate(status.CurrentAcumulatedRest);
                }

                
                return status;
                
              }
            else
            {
                var workPassesWithRefs = new List<Workpass>();
                //check reference
               var refHours =refTimeSpan;
                // Walks workpasses newest first and subtracts their reference-hours intervals from
                // the period length. The workpass that drives the remainder below zero is still
                // included. Example: 38h with 8h per workpass includes five workpasses, since 38 −
                // 40 = −2.
                foreach (var workpass in workpasses)
                {
                    workPassesWithRefs.Add(workpass); // all checked

                    TimeSpan refInIntervals = (workpass.ResultingIntervalsByWorkPass.Where(o => o.IntervalSubTypeId == referanceHoursIntervalId)).Select(o=>o.Length.Value).Sum();
                    
                    refHours = refHours.Subtract(refInIntervals);
                    
                    if(refHours.TotalHours < 0)
                    {
                        break; // reference for this WP consumed
                    }
                }

                // so find reference for all workpasses
                foreach (var workpass in workPassesWithRefs)
                {
                    // Each included workpass adds rest × qualifying hours. Example: 0.157 × 8h =
                    // 1.256, which exceeds 1 and is cut to 0.256 before the next workpass.
                    TimeSpan qualifyingInIntervals = (workpass.ResultingIntervalsByWorkPass.Where(o => o.IntervalSubTypeId == qualifyingHoursIntervalId)).Select(o => o.Length.Value).Sum();

                    status.CurrentAcumulatedRest += status.MinutesPerHourRest*qualifyingInIntervals.TotalHours;

                    if (status.CurrentAcumulatedRest > 1)
                    {
                        status.CurrentAcumulatedRest -= Math.Truncate(status.CurrentAcumulatedRest);
                    }
                }
              }

            return status;
        }
    }

}
