/*
 * Turns attendance that falls outside planned attendance into part-time overtime intervals,
 * limited to the time covered by schedule intervals of the configured part-time overtime subtype.
 * The constructor deserializes the configuration, remaps its subtype ids through the reference map
 * and gathers the reason ids of its interval configs. Evaluate then computes the extra attendance
 * with GetExtraAttendance and passes it to EvaluateExtraAttendance, whose new intervals are
 * appended to the input list. Each produced interval takes the reason id of the nearest
 * registration carrying one of the gathered reason ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Contracts;
using PRITANEX.Shared.DateSet;
using PRITANEX.Localization;
using LanvoTo.Rule.Base;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;

namespace LanvoTo.Rule.PartTimeOvertime
{
    public class PartTimeOvertimeRule : BaseRule, IRule
    {
        /// <summary>
        /// Regelkonfiguration.
        /// </summary>
        private PartTimeOvertimeRuleConfiguration configuration;

        /// <summary>
        /// Mappningsdictionary för alla ReasonId som regeln ansvarar för
        /// </summary>
        private Dictionary<int, int> ourReasonIds;

        /// <summary>
        /// The base is built with IntervalGroup.EmploymentSchedule before the configuration is read
        /// from base.config.
        /// </summary>
        public PartTimeOvertimeRule(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.EmploymentSchedule, config, textCache)
        {
            // Deserialisera konfigurationen
            this.configuration = DeSerialize<PartTimeOvertimeRuleConfiguration>(base.config.Config);

            // Subtype ids in the deserialized configuration are replaced by what GetMapFk returns
            // for them from the ScheduleIntervalTypeMap, so every later comparison uses the mapped
            // values.
            ReferenceMapCollection map = ReferenceMapCollection.Create(base.config.References);
            //Hämta representationen i den aktuella Driftmiljön
            this.configuration.Header.IntervalSubTypeIdAttendance = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdAttendance);
            this.configuration.Header.IntervalSubTypeIdPlannedAttendance = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdPlannedAttendance);
            this.configuration.Header.IntervalSubTypeIdPartTimeOvertime = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdPartTimeOvertime);
            this.configuration.Header.IntervalSubTypeIdFullTime = map.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdFullTime);

            this.ourReasonIds = new Dictionary<int, int>();
            foreach (RuleIntervalConfig rc in this.config.RuleIntervalConfigs)
            {
                // Interval configs without a reason id add nothing to the lookup.
                if (rc.ReasonId != null)
                {
                    // A reason id shared by several interval configs is stored once, since
                    // Dictionary.Add throws on a duplicate key; key and value are equal, so the
                    // dictionary serves only as a lookup set.
                    if (!this.ourReasonIds.ContainsKey(rc.ReasonId.Value))
                    {
                        this.ourReasonIds.Add(rc.ReasonId.Value, rc.ReasonId.Value);
                    }
                }
            }
        }



        /// <summary>
        /// The list passed in is extended in place and also returned. EvaluateExtraAttendance gets
        /// it before AddRange runs, so it reads only the intervals present on entry.
        /// </summary>
        public override List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            TimeCollection extraAttendance = GetExtraAttendance(resultingIntervals, period);

            // The intervals so far are the absence and attendance intervals the overtime is cut from.
            resultingIntervals.AddRange(
                EvaluateExtraAttendance(ref extraAttendance, resultingIntervals, registrations, effectiveScheduleIntervals, period));

            return resultingIntervals;
        }


        /// <summary>
        /// Beräkna övertiden
        /// Extra attendance är tiden för de intervall med typen attendance som inte har planerad närvaro
        /// </summary>
        public override TimeCollection GetExtraAttendance(List<ResultingInterval> resultingIntervals, TimeCollection period)
        {
            TimeCollection attendanceCollection = GetIntervals(resultingIntervals, configuration.Header.IntervalSubTypeIdAttendance);
            TimeCollection plannedCollection = GetIntervals(resultingIntervals, configuration.Header.IntervalSubTypeIdPlannedAttendance);
            // Example: attendance 08:00–17:00 and planned attendance 08:00–16:00 within a one-day
            // period leave 16:00–17:00 as extra attendance.
            TimeCollection extraAttendance = attendanceCollection.Intersect(plannedCollection.Inverse(period));

            return extraAttendance;
        }



        /// <summary>
        /// Evaluerar de övre tidsavgränsningarna 
        /// de nedre gränserna hanteras i heltid/deltid regeln
        /// </summary>
        public override List<ResultingInterval> EvaluateExtraAttendance(ref TimeCollection extraAttendance,
            List<ResultingInterval> absenceAndAttendanceIntervals,
            List<Registration> registrations,
            List<EffectiveScheduleInterval> effectiveScheduleIntervals,
            TimeCollection period)
        {
            List<ResultingInterval> toReturn = new List<ResultingInterval>();

            Dictionary<int, TimeCollection> scheduleIntervalLimits = new Dictionary<int, TimeCollection>();
            TimeCollection x;

            //Bygg upp alla enskilda schemaregler för att begränsa övertiden
            foreach (EffectiveScheduleInterval esi in effectiveScheduleIntervals)
            {
                // IntervalSubTypeIdPartTimeOvertime must be set or .Value throws
                // InvalidOperationException. Because only that one subtype is collected, the
                // dictionary holds at most one entry, and every matching schedule interval becomes
                // its own TimeEntry in that entry's collection.
                if (configuration.Header.IntervalSubTypeIdPartTimeOvertime.Value == esi.IntervalSubTypeId)
                {
                    if (!scheduleIntervalLimits.TryGetValue(esi.IntervalSubTypeId, out x))
                    {
                        x = new TimeCollection();
                        scheduleIntervalLimits.Add(esi.IntervalSubTypeId, x);
                    }
                    x.Add(new TimeEntry(esi.Start, esi.End));
                }
            }

            // Beräkna överskjutande
            TimeSpan overtimeToAdjustFor = TimeSpan.Zero;
            {
                TimeCollection attendanceCollection = null;
                // Generera intervaller för heltid och summera deras längd.
                if (configuration.Header.IntervalSubTypeIdFullTime != null)
                {
                    // Hämta in närvarointervallen och konvertera dem till TimeEntry.
                    attendanceCollection = new TimeCollection(
                        absenceAndAttendanceIntervals
                            .Where(r => r.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdFullTime.Value)
                                .Select(r => new TimeEntry(r.Start, r.End)).ToList().ToArray());

                    // Summera den totala tiden över dessa intervaller.
                    foreach (TimeEntry tei in attendanceCollection.List)
                    {
                        overtimeToAdjustFor += tei.D1.Subtract(tei.D0);
                    }
                }
            }

            TimeCollection plannedCollection = GetIntervals(toReturn, configuration.Header.IntervalSubTypeIdPlannedAttendance);

            TimeSpan toReturnPlannedAttendance = TimeSpan.Zero;
            foreach (TimeEntry tei in plannedCollection)
            {
                toReturnPlannedAttendance += tei.D1.Subtract(tei.D0);
            }

            //Extra attendance loopen är de intervall med typen attendance som inte har planerad närvaro
            foreach (KeyValuePair<int, TimeCollection> esi in scheduleIntervalLimits)
            {
                // Only extra attendance inside the part-time overtime schedule intervals becomes
                // overtime; e.g. extra 16:00–17:00 with a limit of 16:30–18:00 yields 16:30–17:00.
                TimeCollection extraAttendanceForLimit = extraAttendance.Intersect(esi.Value);

                // For each overtime piece the nearest registration with one of this rule's reason
                // ids is picked: one at or before the start is measured to the start, a later one
                // to the end. Example: for 10:00–12:00, registrations at 09:30 (30 min) and 12:15
                // (15 min) give 12:15; OrderBy keeps registration order on ties, and with no match
                // ReasonId stays null.
                foreach (TimeEntry entry in extraAttendanceForLimit)
                {
                    //Hitta absence registrationen
                    Registration absenceRegistration =
                        registrations.Where(r => r.ReasonId != null && ourReasonIds.ContainsKey((int)r.ReasonId))
                            .Select(r =>
                            {
                                if (r.Time <= entry.D0)
                                {
                                    return new { Distance = entry.D0.Subtract(r.Time), Registration = r };
                                }
                                else
                                {
                                    return new { Distance = r.Time.Subtract(entry.D1), Registration = r };
                                }
                            })
                        .OrderBy(a => a.Distance)
                        .Select(u => u.Registration)
                        .FirstOrDefault();

                    // Each piece becomes one interval with its own duration as Length, no standard
                    // type and the part-time overtime subtype as its subtype.
                    toReturn.Add(new ResultingInterval()
                    {
                        Start = entry.D0,
                        End = entry.D1,
                        IntervalSubTypeId = esi.Key,
                        Length = (TimeSpan?)(entry.D1.Subtract(entry.D0)),
                        IntervalStandardTypeId = null,
                        ReasonId = (object.ReferenceEquals(absenceRegistration, null) ? (int?)null : absenceRegistration.ReasonId)
                    });
                }

            }


            // The produced intervals are collected so extraAttendance can be cut down to the time
            // none of them covers; because the parameter is ref, the caller's variable receives
            // the reduced collection.
            TimeCollection aIntervals = new TimeCollection();
            foreach (ResultingInterval ri in toReturn)
            {
                aIntervals.Add(new TimeEntry(ri.Start, ri.End));
            }

            extraAttendance = extraAttendance.Intersect(aIntervals.Inverse(period));

            return toReturn;
        }

        #region Make base members internal implementations

        /// <summary>
        /// These explicit IRule implementations only forward to BaseRule and are reachable only
        /// through an IRule reference.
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
