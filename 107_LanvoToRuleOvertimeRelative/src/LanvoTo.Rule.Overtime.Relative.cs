/*
 * Computes and applies a relative overtime rule. GetEffectiveSchedule takes one resource
 * membership's planned attendance, builds time windows just before and just after each planned
 * pass, and emits schedule intervals where each configured interval's date-set condition falls
 * outside planned attendance but inside those windows. Evaluate then takes attendance that lies
 * outside planned attendance, matches it against those emitted intervals per sub type, and returns
 * the matches as resulting intervals. Sub type and named period ids in the configuration are
 * remapped once in the constructor, so every later comparison uses the mapped ids.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.Rule.Overtime.Base;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;

namespace LanvoTo.Rule.Overtime.Relative
{
    public class OvertimeRelativeRule : BaseRule, IRule
    {
        /// <summary>
        /// Deserialized rule settings, whose sub type ids and named period ids are replaced with
        /// mapped ids during construction and then only read.
        /// </summary>
        OvertimeRelativeRuleConfiguration configuration;

        public OvertimeRelativeRule(RuleConfig config) : base(IntervalGroup.Flex, config) {
            configuration = DeSerialize<OvertimeRelativeRuleConfiguration>(this.config.Config);

            // The reference map translates the ids stored in the configuration into the ids used
            // by schedule intervals; without this, the sub type comparisons below would not match.
            ReferenceMapCollection rm = ReferenceMapCollection.Create(this.config.References);
            configuration.Header.IntervalSubTypeIdAttendance = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdAttendance);
            configuration.Header.IntervalSubTypeIdPlannedAttendance = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdPlannedAttendance);
            configuration.Header.IntervalSubTypeIdFullTime = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdFullTime);

            foreach (OvertimeRelativeRuleInterval oi in configuration.Intervals){
                oi.IntervalSubTypeIdPlannedAttendance = rm.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, oi.IntervalSubTypeIdPlannedAttendance);
                // Only entries that are DateSetNamed get their Id remapped; other entries are left
                // as they are.
                foreach(DateSet ds in oi.condition.GetDateSetNamed()){
                    DateSetNamed cds = ds as DateSetNamed;
                    if(cds != null){
                        cds.Id = rm.GetMapFk(ReferenceMapCollection.NamedPeriodMap, cds.Id);
                    }
                }
            }
        }

        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IWorkDayCollection plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to) {
            // Flattens the work days into their work passes and uses the overload below.
            return GetEffectiveSchedule(plannedSchedule.WorkPassList<EffectiveScheduleInterval>(), effectiveSchedule, from, to);
        }

        /// <summary>
        /// Emits, for each configured interval, the part of its condition's time within the period
        /// that lies outside planned attendance and inside the range windows around it.
        /// </summary>
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IEnumerable<EffectiveScheduleInterval> plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to){
            TimeCollection period = new TimeCollection(from, to);
            TimeCollection peridoWithMargin = new TimeCollection();
            // Holds the first non-null membership id seen; every emitted interval carries it, and
            // it stays null if no planned interval has one.
            int? resourceMembershipId = null;
            foreach(EffectiveScheduleInterval es in plannedSchedule){
                if(!resourceMembershipId.HasValue){ resourceMembershipId = es.ResourceMembershipId; } // Get the first resourceMembershipId
                // Intervals without a membership id are ignored here, while a second, different id
                // aborts the whole calculation.
                if((resourceMembershipId != es.ResourceMembershipId) && es.ResourceMembershipId.HasValue){
                    throw new NotImplementedException("One and only one Resourcemembership supported.");
                }
                // When no planned attendance sub type is configured, nothing counts as planned, so
                // there are no range windows and nothing is emitted.
                if((es.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdPlannedAttendance) && configuration.Header.IntervalSubTypeIdPlannedAttendance.HasValue){
                    // Despite its name, this collects only the planned attendance passes, with no
                    // margin added.
                    peridoWithMargin.Add(new TimeEntry(es.Start, es.End));
                }
            }

            foreach(OvertimeRelativeRuleInterval i in configuration.Intervals){   // Foreach row in the rule-definition
                // The returned margin collection limits the emitted intervals to the range windows.
                TimeCollection margin = CreateRelativeOvertimeIntervals(peridoWithMargin, i );

                TimeCollection dateSetTime = i.condition.Enumerate(period);

                // The condition's time that overlaps planned attendance; its inverse within the
                // period is the unplanned time.
                TimeCollection withinPlan = dateSetTime.Intersect(peridoWithMargin);
                TimeCollection outsidePlan = dateSetTime.Intersect(withinPlan.Inverse(period));
                // Windows are clipped to the period because the window before the first pass or
                // after the last one can reach outside it.
                TimeCollection realOutsideplanned = outsidePlan.Intersect(margin).Intersect(period);

                foreach(TimeEntry te in realOutsideplanned.List){
                    // Each configured interval needs a planned attendance sub type id; otherwise
                    // reading Value throws.
                    effectiveSchedule.Add(new EffectiveScheduleInterval(){Start = te.D0, End = te.D1, IntervalSubTypeId = i.IntervalSubTypeIdPlannedAttendance.Value, IntervalStandardTypeId= null, ResourceMembershipId = resourceMembershipId});
                }
            }

            return effectiveSchedule;
        }

        private TimeCollection CreateRelativeOvertimeIntervals(TimeCollection plannedIntervals, OvertimeRelativeRuleInterval overtimeInterval){
            // D0 is the gap between a planned pass and its window and D1 is the window's length,
            // both read from XML duration strings.
            Range range = new Range(overtimeInterval.range);  // Decode the range (we need TimeSpan objects to operate on dateTimes)
            TimeCollection periodWithMargin = new TimeCollection();

            foreach(TimeEntry interval in plannedIntervals){
                // The window before the pass ends D0 before the pass starts and is D1 long.
                periodWithMargin.Add(new TimeEntry(interval.D0.Subtract(range.D0).Subtract(range.D1), interval.D0.Subtract(range.D0)));
                // The window after the pass starts D0 after the pass ends and is D1 long; windows
                // of neighbouring passes can overlap planned time, which the caller removes again.
                periodWithMargin.Add(new TimeEntry(interval.D1.Add(range.D0), interval.D1.Add(range.D0).Add(range.D1)));
            }

            return periodWithMargin;
        }


        public override List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period) {
            TimeCollection extraAttendance = GetExtraAttendance(resultingIntervals, period);
            // Extra attendance is passed by reference, so it is reduced by what this rule uses;
            // the reduced value is then discarded.
            resultingIntervals.AddRange(EvaluateExtraAttendance(ref extraAttendance, registrations, effectiveScheduleIntervals, period));
            return resultingIntervals;
        }

        public override TimeCollection GetExtraAttendance(List<ResultingInterval> resultingIntervals, TimeCollection period){
            TimeCollection attendanceAll = GetIntervals(resultingIntervals, configuration.Header.IntervalSubTypeIdAttendance);
            TimeCollection attendancePlanned = GetIntervals(resultingIntervals, configuration.Header.IntervalSubTypeIdPlannedAttendance);
            // Attendance of the attendance sub type that is not covered by planned attendance
            // within the period; for example, attendance 07:00–18:00 with a plan of 08:00–17:00
            // gives 07:00–08:00 and 17:00–18:00.
            TimeCollection attendanceExtra = attendanceAll.Intersect(attendancePlanned.Inverse(period));


            return attendanceExtra;
        }

        public override List<ResultingInterval> EvaluateExtraAttendance(ref TimeCollection extraAttendance, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period) {
            List<ResultingInterval> resultingIntervals = new List<ResultingInterval>();
            // Maps each configured interval's sub type id to its interval; when several intervals
            // share an id, the first one is kept, and a null id makes the cast throw.
            Dictionary<int, OvertimeRelativeRuleInterval> ruleIntervals = new Dictionary<int, OvertimeRelativeRuleInterval>();
            foreach(OvertimeRelativeRuleInterval i in configuration.Intervals){
                if(!ruleIntervals.ContainsKey((int) i.IntervalSubTypeIdPlannedAttendance)){
                    ruleIntervals.Add(i.IntervalSubTypeIdPlannedAttendance.Value,i);
                }
            }
            // Groups the effective schedule intervals by sub type, but only the sub types this
            // rule emits in GetEffectiveSchedule.
            Dictionary<int, TimeCollection> dict = new Dictionary<int, TimeCollection>();
            foreach(EffectiveScheduleInterval es in effectiveScheduleIntervals){
                TimeCollection tc; 
                if(ruleIntervals.ContainsKey(es.IntervalSubTypeId)){
                    if(!dict.TryGetValue(es.IntervalSubTypeId, out tc)){
                        tc = new TimeCollection();
                        dict.Add(es.IntervalSubTypeId, tc);
                    }
                    tc.Add(new TimeEntry(es.Start, es.End));
                }
            }

            foreach(KeyValuePair<int, TimeCollection> kvp in dict){
                // extraAttendance is not reduced inside this loop, so when schedules of two sub
                // types overlap, the same extra time is reported under both.
                TimeCollection intersect = extraAttendance.Intersect(kvp.Value);
                foreach(TimeEntry te in intersect){
                    resultingIntervals.Add(new ResultingInterval(){Start = te.D0, End = te.D1, IntervalSubTypeId = kvp.Key, Length= (te.D1.Subtract(te.D0)), IntervalStandardTypeId = null});
                }

            }

            // remove used extraAttendance...
            TimeCollection remove = new TimeCollection();
            foreach(ResultingInterval ri in resultingIntervals){
                remove.Add(new TimeEntry(ri.Start, ri.End));
            }

            // Removes all time reported above from extraAttendance, so a caller holding the
            // reference sees only the time that was not matched.
            extraAttendance = extraAttendance.Intersect(remove.Inverse(period));

            return resultingIntervals;
        }


        #region IRule
        // We need to define interface functions, so we can call base methods with the same name from an interface pointer
        string IRule.GetId () { return base.GetId(); }
        IntervalGroup IRule.GetIntervalGroup(){ return base.GetIntervalGroup(); }
        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> standardIntervalMap) { base.SetStandardIntervalMap(standardIntervalMap); }
        #endregion
    }
}
