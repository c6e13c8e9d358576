/*
 * Prepares absence state for the workpass calculation from the contract's rules and from stored
 * planned intervals, registrations, workpasses and employments read through QueryContext.Entities.
 * Two methods push open-ended absence intervals into the contract's AbsenceRule: one takes them
 * from the planned schedule, the other from the previous workpass. The rule is changed in place,
 * so later use of that rule sees the added intervals. A third method builds a fresh AbsenceStatus
 * with sick days, calendar sick days, qualifying-period state and waiting time. The last two split
 * schedule periods into runs and pad a contract sequence with filler contracts that have no
 * Contract.
 */
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.DateSet;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using LanvoTo.Component;
using LanvoTo.Component.Organization;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Rule.Absence;
using LanvoTo.Rule.Absence.Sick;
using LanvoTo.Rule.Helpers;
using LanvoTo.Rule.WorkTimeReduction;
using LanvoTo.Import;
using system = global::System;

using QueryContext = LanvoTo.WebTime.Bocif.QueryContext;
using PRITANEX.Shared.Orm;

using WorkpassStatus = LanvoTo.Entities.WorkpassStatus;
using RegistrationDirection = LanvoTo.Entities.RegistrationDirection;

namespace LanvoTo.WebTime.Bocif
{
    public partial class WorkpassCalculator
    {
        /// <summary>
        /// Adds the latest planned absence interval before calcStart to the contract's absence
        /// rule. This happens only if the interval is still open, its subtype is one of the
        /// contract's absence interval types, and the employee has no registration since it
        /// started.
        /// </summary>
        private void GetExtraAbsenceIntervals(int resourceMembershipId, DateTime calcStart, EmploymentContract contract)
        {
            if (contract.Contract == null)
            {
                return;
            }
            // Only the first rule of the Absence group is used, cast to AbsenceRule.
            AbsenceRule absenceRule = (AbsenceRule)contract.Contract.GetRule(IntervalGroup.Absence).FirstOrNull();
            if (absenceRule == null)
            {
                return;
            }
            // Distinct removes repeated interval types, so each subtype is compared once in the
            // loop below.
            List<LanvoTo.Contracts.ScheduleIntervalType> intervals = contract.Contract.GetIntervalsForGroup(IntervalGroup.Absence).Distinct().ToList();
            if (!intervals.Any())
            {
                return;
            }
            // The provider is built for the current employment and the given resource membership,
            // so only that membership's plan is searched.
            ContractScheduleProvider planProvider = new ContractScheduleProvider(_employmentId, resourceMembershipId, dateSetProvider, _stats);
            var test = DateSetHelperSingleton.Create(new NamedDateSetHelper(planProvider));
            // Looks back two years from calcStart and sorts by Start, newest first, then keeps the
            // first interval starting before calcStart. With intervals starting on 1 March and 10
            // March and calcStart on 5 March, the 1 March interval is chosen.
            var plannedInterval =
                        planProvider.GetPlannedAbsenceIntervals(calcStart.AddYears(-2), calcStart)
                            .OrderBy(delegate(EffectiveScheduleInterval a, EffectiveScheduleInterval b)
                            {
                                return b.Start.CompareTo(a.Start);
                            }).Where(o => o.Start < calcStart).FirstOrNull();
            // Only an interval with End equal to DateTime.MaxValue, an absence with no end date,
            // is carried into the calculation.
            if (plannedInterval == null || plannedInterval.End != DateTime.MaxValue)
                return;

            foreach (var inter in intervals)
            {
                // The first matching subtype decides the outcome, and both paths below leave the
                // loop.
                if (plannedInterval.IntervalSubTypeId == inter.IntervalSubTypeId)
                {
                    // Looks for any non-deleted registration strictly after the interval start and
                    // strictly before calcStart. If one is found, the employee has registered time
                    // since the absence began, and the interval is not added.
                    var Registration = QueryContext.Entities.Registration.Load(o => o.EmpId == _employeeId & o.Deleted == false 
                        & o.Time > plannedInterval.Start & o.Time < calcStart, TableLock.None, r => r.Time.Descending()).FirstOrNull();
                    if (Registration != null)
                        break;
                    absenceRule.AddExternalAbsenceInterval(plannedInterval);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the given status unchanged. Its effect is to add open-ended intervals to the
        /// absence rule for each continuous-absence interval found on the most recent earlier
        /// workpass.
        /// </summary>
        private AbsenceStatus GetContinuousAbsenceStatus(AbsenceStatus status, int resourceMembershipId, DateTime calcStart, EmploymentContract contract)
        {
            if(contract.Contract == null)
            {
                return status;
            }
            AbsenceRule absenceRule = (AbsenceRule)contract.Contract.GetRule(IntervalGroup.Absence).FirstOrNull();
            if(absenceRule == null)
            {
                return status;
            }
            // The subtypes that count as continuous absence come from the rule itself. If there
            // are none, the database is not queried.
            IEnumerable<int?> absenceIntervalTypes = absenceRule.GetIntervalTypesForCountiuousAbsence();
            if(!absenceIntervalTypes.Any())
            {
                return status;
            }
            // Loads non-deleted workpasses of the membership whose range ended before calcStart,
            // newest range end first, together with their resulting intervals.
            Workpass previousWorkpass = QueryContext.Entities.Workpass
                .Load(o => o.ResourceMembershipId == resourceMembershipId &
                    o.RangeEnd.IsNotNull() &
                    o.RangeEnd < calcStart &
                    o.Status != WorkpassStatus.Deleted,
                    s => s.RangeEnd.Descending(),
                    i => i.ResultingIntervalsByWorkPass).OrderBy(delegate(Workpass a, Workpass b)
                    {
                        // The loaded list is sorted again by AccountDate, newest first, so the
                        // workpass chosen is the one with the latest account date.
                        return b.AccountDate.Value.CompareTo(a.AccountDate.Value);
                    }).FirstOrNull();
            if(previousWorkpass != null)
            {
                // Each resulting interval of a continuous type adds its own external interval. The
                // break below only stops the search over types for that one resulting interval.
                foreach(ResultingIntervals resultInt in previousWorkpass.ResultingIntervalsByWorkPass)
                {
                    foreach (int? absenceIntervalType in absenceIntervalTypes)
                    {
                        if (resultInt.IntervalSubTypeId == absenceIntervalType)
                        {
                            // The new interval starts where the resulting interval ended and has
                            // no end, so the absence continues from the previous workpass into
                            // this calculation.
                            EffectiveScheduleInterval eSI = new EffectiveScheduleInterval
                            {
                                End = DateTime.MaxValue,
                                Start = resultInt.To,
                                IntervalSubTypeId = resultInt.IntervalSubTypeId,
                                IntervalStandardTypeId = resultInt.DefaultIntervalSubTypeId,
                                IsSwap = false,
                                IsInvoluntarySwap = false,
                                ResourceMembershipId = null
                            };
                            absenceRule.AddExternalAbsenceInterval(eSI);
                            break;
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Builds a new AbsenceStatus from the contract's sick and absence rules and the
        /// membership's stored workpasses. It fills part-day sick intervals, sick day dates,
        /// calendar sick days, the sick day count, the first and last sick days, the
        /// qualifying-period flag and the waiting time.
        /// </summary>
        private AbsenceStatus GetSickStatus(int resourceMembershipId, DateTime calcStart, EmploymentContract contract)
        {
            AbsenceStatus newAbsenceStatus = new AbsenceStatus();
            if (contract.Contract == null)
            {
                return newAbsenceStatus;
            }
            AbsenceSickRule absenceSickRule = (AbsenceSickRule)contract.Contract.GetRule(IntervalGroup.AbsenceSick).FirstOrNull();
            if (absenceSickRule == null)
            {
                return newAbsenceStatus;
            }
            AbsenceRule absenceRule = (AbsenceRule)contract.Contract.GetRule(IntervalGroup.Absence).FirstOrNull();
            if (absenceRule == null)
            {
                return newAbsenceStatus;
            }
            // The part-day absence rules are copied into the status only when the configuration
            // list exists.
            var partdayAbsenceIntervals = absenceRule.Configuration.partdayAbsenceIntervalRule;
            if (!(object.ReferenceEquals(partdayAbsenceIntervals, null)))
            {
                foreach (PartDayAbsenceIntervalRule partday in partdayAbsenceIntervals)
                {

                    // IntervalSubTypeId is nullable, and .Value requires each part-day rule to
                    // have one.
                    newAbsenceStatus.PartDayAbsenSick.Add(new AbsenceStatus.PartDayAbsenceSickInterval()
                    {
                        reasonId = partday.reasonId,
                        IntervalSubTypeId = partday.IntervalSubTypeId.Value
                    });
                }
            }

            // Collects the configured sick interval subtypes that have a value. Every later query
            // uses this set to tell sick intervals from the others.
            var intervalTypes = new List<int>();
            var sickIntervals = absenceSickRule.Configuration.absenceSickIntervals.ToList();
            foreach(var sicki in sickIntervals)
            {
                if(sicki.IntervalSubTypeIdInterval.HasValue)
                {
                    intervalTypes.Add(sicki.IntervalSubTypeIdInterval.Value);
                }
            }
            // The Header's NewSicknessAfter value is used below both as the size of the look-back
            // window in days and as the threshold for the count of days in the else branch.
            int qualifyingDays = absenceSickRule.Configuration.Header.NewSicknessAfter;
            var standardTypes = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(false);


            Sort<PlannedIntervals.Operands> plannedSort = new Sort<PlannedIntervals.Operands>(o => o.From.Descending());
            PRITANEX.Shared.Orm.Predicate<PlannedIntervals.Operands> plannedFilter = new PRITANEX.Shared.Orm.Predicate<PlannedIntervals.Operands>(o => o.ResourceMembershipId == resourceMembershipId & o.IntervalSubTypeId.In(intervalTypes));
            // Loads only the single newest planned sick interval of the membership, ordered by
            // From descending.
            PlannedIntervals lastPlannedInterval = QueryContext.Entities.PlannedIntervals.Load(plannedFilter,
                plannedSort, 1).FirstOrNull();
            if (lastPlannedInterval == null)
            {
                // With no planned sick interval at all, a fresh empty status is returned, without
                // the part-day entries gathered above.
                return new AbsenceStatus();
            }

            System.TimeSpan plannedSickTime = new System.TimeSpan();
            var waitingTimeIntervalType = absenceSickRule.GetIntervalSubType(AbsenceSickInterval.AbsenceSick100pctKarensdayInsteadyPay);

            ViewPeriod fullPeriod = GetFullCalculationPeriod(_invalidPeriod, out DateTime? locked, out bool internalLock);
            // All non-deleted workpasses of the membership that have an account date and at least
            // one sick resulting interval, oldest first.
            List<Workpass> allSickWorkpasses = QueryContext.Entities.Workpass.Load(o => o.ResourceMembershipId == resourceMembershipId & o.AccountDate.IsNotNull() & o.Status != WorkpassStatus.Deleted)
                .Where(w => w.ResultingIntervalsByWorkPass.Any(r => intervalTypes.Contains(r.IntervalSubTypeId))).OrderBy(delegate(Workpass a, Workpass b)
                    {
                        return a.AccountDate.Value.CompareTo(b.AccountDate.Value);
                    }).ToList();

            if (allSickWorkpasses.Count() > 0)
            {
                for (int swpI = 0; swpI < allSickWorkpasses.Count; swpI++)
                {
                    // One date is added per workpass, so two workpasses on the same day give that
                    // date twice.
                    newAbsenceStatus.SickDayDate.Add(allSickWorkpasses[swpI].AccountDate.Value.Date);
                }
            }

            // These are workpasses near calcStart that have an interval that is neither a sick
            // type nor the Standard type. With calcStart on the 20th and qualifyingDays of 3, a
            // range must end on or after the 16th and the account date must be on or before the
            // 20th.
            List<Workpass> newWorkpasses = QueryContext.Entities.Workpass.Load(
                    q => q.ResourceMembershipId == resourceMembershipId &&
                    q.RangeEnd >= calcStart.AddDays(-qualifyingDays - 1) &&
                    q.AccountDate <= calcStart &&
                    q.Status != WorkpassStatus.Deleted).Where(q => 
                    q.ResultingIntervalsByWorkPass.Any(o => intervalTypes.Contains(o.IntervalSubTypeId) == false && o.IntervalSubTypeId != standardTypes.GetId(ScheduleStandardIntervalType.Standard))).ToList();

            // Without such workpasses the status is marked not sick with zero sick days in the
            // else branch below.
            if (newWorkpasses.Any())
            {

                    newAbsenceStatus.IsInQualifyingPeriod = true;
                    // The workpasses walked below lie between calcStart minus qualifyingDays and
                    // calcStart, are filtered the same way, and are ordered newest account date
                    // first.
                    List<Workpass> workpasses = QueryContext.Entities.Workpass
                        .Load(
                            p => p.ResourceMembershipId == resourceMembershipId &&
                            p.RangeEnd < calcStart &&
                            p.AccountDate >= (calcStart.AddDays(-qualifyingDays)) &&
                            p.Status != WorkpassStatus.Deleted).Where(p => 
                            p.ResultingIntervalsByWorkPass.Any(o => intervalTypes.Contains(o.IntervalSubTypeId) == false && o.IntervalSubTypeId != standardTypes.GetId(ScheduleStandardIntervalType.Standard))).OrderBy(delegate(Workpass a, Workpass b)
                            {
                                return b.AccountDate.Value.CompareTo(a.AccountDate.Value);
                            }).ToList();

                    // previousAbsent holds the last workpass of the previous date group.
                    // startingRound is true only for the first group. first is true when the
                    // previous group took the first branch, and it resets absenceAmount.
                    Workpass previousAbsent = null;
                    Workpass currentWorkpass = null;
                    Boolean startingRound = true;
                    Boolean first = true;
                    Boolean looping = true;
                    int absenceAmount = 0;
                    List<Workpass> tempWorkpasses = null;

                    // Each pass handles one account date. The inner loop advances i over further
                    // workpasses with the same date, so currentWorkpass ends as the last workpass
                    // of that date.
                    for (int i = 0; i < workpasses.Count; i++)
                    {
                        if (first == true)
                        {
                            absenceAmount = 0;
                        }
                        looping = false;
                        while (true)
                        {
                            currentWorkpass = workpasses[i];
                            // The classification is made once per date group, from its first
                            // workpass that has resulting intervals.
                            if (looping == false && currentWorkpass.ResultingIntervalsByWorkPass.Any())
                            {

                                ResultingIntervals lastResultingInterval = currentWorkpass.ResultingIntervalsByWorkPass.OrderBy(delegate (ResultingIntervals a, ResultingIntervals b)
                                {
                                    return b.To.CompareTo(a.To);
                                }).First();


                                // der skal findes et interval, som ikke er default intervaller. Default intervaller skal kun findes, hvis den dag er en fridag.
                                looping = currentWorkpass.ResultingIntervalsByWorkPass.Any(o => intervalTypes.Contains(o.IntervalSubTypeId) == false && o.IntervalSubTypeId != standardTypes.GetId(ScheduleStandardIntervalType.Standard));

                                if (looping)
                                {
                                    // Sick time is summed only for days before calcStart's date,
                                    // and intervals with no Length are skipped.
                                    if (currentWorkpass.AccountDate.Value.Date < calcStart.Date)
                                    {
                                        List<ResultingIntervals> resultingPlanedSickIntervals = currentWorkpass.ResultingIntervalsByWorkPass
                                            .Where(x => intervalTypes.Contains(x.IntervalSubTypeId)).ToList();
                                        foreach (ResultingIntervals resPlanedSickInt in resultingPlanedSickIntervals)
                                        {
                                            if (resPlanedSickInt.Length != null)
                                            {
                                                plannedSickTime = plannedSickTime + resPlanedSickInt.Length.Value;
                                            }
                                        }
                                    }
                                }
                            }

                            // The group ends at the end of the list or when the next workpass has
                            // a different date.
                            if (i >= (workpasses.Count) - 1)
                            {
                                break;
                            }
                            if (workpasses[(i + 1)].AccountDate.Value.Date != (currentWorkpass.AccountDate.Value.Date))
                            {
                                break;
                            }
                            i++;
                        }
                        if (looping)
                        {
                            newAbsenceStatus.CalendarSickDays.Add(currentWorkpass.AccountDate.Value.Date); //Add date to calendar
                            // FirstSickDay is overwritten for each such group. Because the list
                            // runs newest first, it ends as the oldest date reached.
                            newAbsenceStatus.FirstSickDay = currentWorkpass.AccountDate.Value.Date;
                            if (startingRound != true)
                            {
                                if (first == true)
                                {
                                    // Days between the previous group's date and this one are
                                    // filled in. With a previous date of the 10th and a current
                                    // date of the 7th, the difference is 3 days and the 8th and
                                    // 9th are checked, each counted only if the current workpass
                                    // has a sick interval.
                                    TimeSpan diffDays = (previousAbsent.AccountDate.Value.Date) - (currentWorkpass.AccountDate.Value.Date);
                                    for (int ia = 1; ia < diffDays.Days; ia++)
                                    {
                                        DateTime absence = currentWorkpass.AccountDate.Value.Date;
                                        absence = absence.AddDays(ia);
                                        if (currentWorkpass.ResultingIntervalsByWorkPass.Any(f => intervalTypes.Contains(f.IntervalSubTypeId)))
                                        {
                                            newAbsenceStatus.CalendarSickDays.Add(absence); //Add date to calendar
                                            newAbsenceStatus.SickDay = newAbsenceStatus.SickDay + 1;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                newAbsenceStatus.IsSick = true;
                            }

                            // The group's own date counts as a sick day only if its workpass has a
                            // sick interval.
                            if (currentWorkpass.ResultingIntervalsByWorkPass.Any(x => intervalTypes.Contains(x.IntervalSubTypeId)))
                            {
                                newAbsenceStatus.SickDay = newAbsenceStatus.SickDay + 1;
                            }
                            first = true;
                            // LastSickDay is set once, from the newest planned sick interval's
                            // From.
                            if (newAbsenceStatus.LastSickDay == DateTime.MinValue)
                            {
                                newAbsenceStatus.LastSickDay = lastPlannedInterval.From;
                            }
                        }
                        else
                        {
                            TimeSpan diffDays = new TimeSpan();
                            if (startingRound == true)
                            {
                                newAbsenceStatus.IsSick = false;
                            }
                            else
                            {
                                // Days missing between the two groups are added to the count. From
                                // the 10th to the 7th, 2 days are added before the 1 for the
                                // current day.
                                diffDays = (previousAbsent.AccountDate.Value.Date) - (currentWorkpass.AccountDate.Value.Date);
                                if (diffDays.Days > 1)
                                {
                                    absenceAmount = absenceAmount + (diffDays.Days - 1);
                                }
                            }
                            absenceAmount = absenceAmount + 1;
                            // Once the count reaches qualifyingDays the walk stops. If no sick day
                            // has been counted, the qualifying-period flag is cleared first.
                            if (absenceAmount >= qualifyingDays)
                            {
                                if (newAbsenceStatus.SickDay != 0)
                                {
                                    break;
                                }
                                newAbsenceStatus.IsInQualifyingPeriod = false;
                                break;
                            }
                            else
                            {
                                first = false;
                            }
                        }

                        // If the count is still short, older workpasses before calcStart minus
                        // qualifyingDays are loaded, oldest first, and appended so that the walk
                        // can continue.
                        if (i == workpasses.Count && absenceAmount < qualifyingDays)
                        {
                            //hvis man ikke er kommet ud af disse, skal der flere lukkes ind for at se om der kommer en arbedsdag mellem.
                            tempWorkpasses = QueryContext.Entities.Workpass.Load(o => o.ResourceMembershipId == resourceMembershipId &&
                            o.RangeEnd >= calcStart.AddDays(-qualifyingDays - 1) &&
                            o.AccountDate < calcStart.AddDays(-qualifyingDays) &&
                            o.Status != WorkpassStatus.Deleted).Where(o => 
                            o.ResultingIntervalsByWorkPass.Any(f => intervalTypes.Contains(f.IntervalSubTypeId) == false && f.IntervalSubTypeId != standardTypes.GetId(ScheduleStandardIntervalType.Standard))).OrderBy(delegate (Workpass a, Workpass b)
                            {
                                return a.AccountDate.Value.CompareTo(b.AccountDate.Value);
                            }).ToList();

                            workpasses.AddRange(tempWorkpasses);
                        }

                        // The next group compares its date with this group's workpass.
                        startingRound = false;
                        previousAbsent = currentWorkpass;
                    }
            }
            else
            {
                newAbsenceStatus.IsSick = false;
                newAbsenceStatus.SickDay = 0;
            }
            // The count is lowered by one when positive, so a count of 3 is stored as 2.
            if (newAbsenceStatus.SickDay > 0)
            {
                newAbsenceStatus.SickDay = newAbsenceStatus.SickDay - 1;
            }
            System.TimeSpan waitingTime = System.TimeSpan.Zero;
            bool hasWaitingTime = false;
            DateTime calcStartDay = calcStart.AddDays(-newAbsenceStatus.SickDay);

            // Uses the employment record valid at calcStart: From empty or not after it, and To
            // empty or after it.
            var empl = QueryContext.Entities.Employment.Load(o => o.Oid_EmploymentId == _employmentId & (o.From.IsNull() | o.From <= calcStart) & (o.To.IsNull() | o.To > calcStart)).FirstOrNull();
            if (empl != null)
            {
                // WeeklyWorkingHours is divided by five and read as seconds. A value of 144000
                // gives 28800 seconds, which is eight hours per day.
                System.TimeSpan dailyTime = System.TimeSpan.FromSeconds((double)(empl.WeeklyWorkingHours / 5));
                hasWaitingTime = dailyTime > System.TimeSpan.Zero;
                waitingTime = dailyTime;
                // While sick with a positive day count, the waiting time is one day's time less
                // the sick time summed before calcStart.
                if (newAbsenceStatus.SickDay > 0 && newAbsenceStatus.IsSick)
                    waitingTime = dailyTime - plannedSickTime;
            }

            newAbsenceStatus.WaitingTime = waitingTime;
            newAbsenceStatus.HasWaitingTime = hasWaitingTime;

            return newAbsenceStatus;
        }
        /// <summary>
        /// Turns schedule periods into plain RegularSchedulePeriods that carry only a Period.
        /// Adjacent periods with equal absence, attendance and supplement ids are joined into one
        /// run. Gaps at the start or end of the given period are only logged.
        /// </summary>
        private List<RegularSchedulePeriod> AddNullSchedulePeriods(TimeEntry period, List<RegularSchedulePeriod> schedulePeriods)
        {
            List<RegularSchedulePeriod> nullSchedulePeriods = new List<RegularSchedulePeriod>();
            if (schedulePeriods.Count > 0)
            {
                RegularSchedulePeriod previousInterval = null;

                // Both bounds start at the period start. The first loop pass replaces them without
                // adding anything.
                DateTime start = period.D0;
                DateTime end = period.D0;

                foreach (RegularSchedulePeriod schedulePeriod in schedulePeriods)
                {
                    // A period joins the current run when it starts exactly where the previous one
                    // ended and has the same three ids. For example, 8–12 and 12–16 with the same
                    // ids become 8–16.
                    if (previousInterval != null &&
                        previousInterval.Period.D1 == schedulePeriod.Period.D0 &&
                        previousInterval.Absence.Id == schedulePeriod.Absence.Id &&
                        previousInterval.Attendence.Id == schedulePeriod.Attendence.Id &&
                        previousInterval.Supplement.Id == schedulePeriod.Supplement.Id)
                    {
                        end = schedulePeriod.Period.D1;

                        previousInterval = schedulePeriod;
                        continue;
                    }

                    if (previousInterval != null)
                    {
                        // A run is added when the next period breaks it, unless its bounds are
                        // equal.
                        if (start != end)
                        {
                            nullSchedulePeriods.Add(new RegularSchedulePeriod()
                            {
                                Period = new TimeEntry(start, end)
                            });
                        }
                    }
                    else if (start < schedulePeriod.Period.D0)
                    {
                        // Only a gap before the first schedule period is logged. Gaps between
                        // later runs are neither logged nor filled.
                        log.Warn("AddNullSchedulePeriods: no schedule was found for period({0} - {1}) and employee:{2}", start, schedulePeriod.Period.D0, _employmentId);
                    }
                    previousInterval = schedulePeriod;
                    start = schedulePeriod.Period.D0;
                    end = schedulePeriod.Period.D1;
                }

                // The last run is always added, even when its start equals its end.
                nullSchedulePeriods.Add(new RegularSchedulePeriod()
                {
                    Period = new TimeEntry(start, end)
                });

                // A gap between the last run's end and the period end is logged, not filled.
                if (end < period.D1)
                {
                    log.Warn("AddNullSchedulePeriods: no schedule was found for period({0} - {1}) and employee:{2}", end, period.D1, _employmentId);
                }
            }
            else
            {
                // With no schedule periods, one run covers the whole given period.
                nullSchedulePeriods.Add(new RegularSchedulePeriod() { Period = new TimeEntry(period.D0, period.D1) });
            }

            // The result is sorted by start time.
            return nullSchedulePeriods.OrderBy(delegate(RegularSchedulePeriod a, RegularSchedulePeriod b)
                    {
                        return a.Period.D0.CompareTo(b.Period.D0);
                    }).ToList();
        }
        /// <summary>
        /// Yields the contracts with filler contracts around them. A filler goes before the first
        /// contract when it starts after the calculation period start. Another goes after the last
        /// contract when it ends more than a day before the period's StartDate. Fillers have no
        /// Contract, which the absence methods above handle by returning early. An empty input
        /// yields nothing. This is a lazy iterator. Count, ElementAt, First and Last
        /// enumerate the source again, so the source should give the same sequence on every pass.
        /// </summary>
        private IEnumerable<EmploymentContract> AddNullContracts(IEnumerable<EmploymentContract> contracts, ViewPeriod calculationPeriod)
        {
            DateTime tempDate;

            // i marks the phases in order: -2 for the leading filler, -1 for the contracts, then
            // the last index for the trailing filler. Each check holds when it is reached, given a
            // source that stays the same.
            int i = -2;
            if (!contracts.Any())
            {
                yield break;
            }

            if (i == -2)
            {
                // With a period start of 1 January and a first contract from 10 January, the
                // filler runs from 1 to 9 January.
                if (contracts.First().From > calculationPeriod.Start)
                {
                    tempDate = contracts.First().From;
                    yield return new EmploymentContract
                    {
                        From = calculationPeriod.Start,
                        To = tempDate.AddDays(-1),
                    };
                }

                i = -1;
            }

            if(i == -1)
            {
                // Each contract is yielded by index. ElementAt and Count re-enumerate the source
                // on every step.
                while(i < contracts.Count() - 1)
                {
                    i++;
                    yield return contracts.ElementAt(i);
                }
                i = contracts.Count() - 1;
            }

            if (i == contracts.Count() - 1)
            {
                // With a last contract ending 1 March and a period start of 5 March, 1 March is
                // before 4 March, so a filler from 2 to 4 March is yielded.
                if (contracts.Last().To < calculationPeriod.Start.AddDays(-1))
                {
                    tempDate = contracts.Last().To.AddDays(1);
                    yield return new EmploymentContract
                    {
                        From = tempDate,
                        To = calculationPeriod.Start.AddDays(-1),
                    };
                }

                i = contracts.Count();
            }

            yield break;
        }
    }
}
