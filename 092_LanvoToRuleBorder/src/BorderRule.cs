/*
 * Produces accounting-period border intervals for a schedule. The constructor deserializes the
 * stored rule configuration and rewrites its referenced ids through the reference map, so every
 * later call works with the mapped ids. GetEffectiveSchedule checks that the planned intervals
 * share one resource membership. It then enumerates the configured date set over the requested
 * range and appends one border interval per generated period to the caller's list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanvoTo.Contracts;
using PRITANEX.Shared.Items;
using PRITANEX.Shared.DateSet;
using PRITANEX.Localization;
using PRITANEX.Collections;
using LanvoTo.Rule.Base;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Rule.Border
{
    public class BorderRule : BaseRule, IRule
    {
        BorderRuleConfiguration configuration;
        
        public BorderRule(RuleConfig config, LocalizedTextCache textCache)
            :base ( IntervalGroup.Inom_Avstamnings_Period, config, textCache)
        {
            // Deserialization must come first, because the remapping below edits this object in
            // place and later schedule calls read the edited values.
            this.configuration = DeSerialize<BorderRuleConfiguration>(this.config.Config);
            var referenceMap = ReferenceMapCollection.Create(this.config.References);
            
            // Replaces the stored interval sub-type id with the value GetMapFk returns for it from
            // the schedule-interval-type map.
            configuration.Header.IntervalSubTypeIdBorder = referenceMap.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdBorder);

            foreach (DateSet item in configuration.Header.borderRule.GetDateSetNamed())
            {
                // Only named date sets carry an id to remap; other DateSet kinds returned here
                // fail the as-cast and are left unchanged.
                var newNamedDateset = item as DateSetNamed;
                if (newNamedDateset != null)
                {
                    newNamedDateset.Id = referenceMap.GetMapFk(ReferenceMapCollection.NamedPeriodMap , newNamedDateset.Id);               
                }
            }


        }
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IWorkDayCollection plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            // Flattens the workday collection into its work passes and delegates to the enumerable
            // overload.
            return this.GetEffectiveSchedule(plannedSchedule.WorkPassList<EffectiveScheduleInterval>(), effectiveSchedule, from, to);      
        }

        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IEnumerable<EffectiveScheduleInterval> plannedSchedule, List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            // Initialize period

            TimeCollection periodInterval = new TimeCollection(from, to);

            // Keeps the first non-null membership id and ignores null ids. Example: 5, null, 5
            // passes; 5 then 7 throws; an empty schedule leaves null, so the borders get no
            // membership.
            int? resourceMemberShipId = null;
            foreach (EffectiveScheduleInterval item in plannedSchedule)
            {
                if (resourceMemberShipId == null)
                {
                    resourceMemberShipId = item.ResourceMembershipId;
                }

                if (resourceMemberShipId != item.ResourceMembershipId)
                {
                    if (item.ResourceMembershipId != null)
                    {
                        throw new NotImplementedException("One and only one Resourcemembership supported.");
                    }
                }
            }

            // Each period yielded for the range becomes one interval from D0 to D1. The explicit
            // cast throws InvalidOperationException while IntervalSubTypeIdBorder is null.
            effectiveSchedule.AddRange(configuration.Header.borderRule.Enumerate(periodInterval).List.Select(e => new EffectiveScheduleInterval()
            {
                Start = e.D0,
                End = e.D1,
                IntervalSubTypeId = (int)configuration.Header.IntervalSubTypeIdBorder,
                IntervalStandardTypeId = GetScheduleStandardIntervalTypeId(ScheduleStandardIntervalType.AccountingPeriodBorder),
                ResourceMembershipId = resourceMemberShipId,                
            }));

            // The passed-in list is extended and returned, not copied.
            return effectiveSchedule;
        }

        #region IRule Members

        /// <summary>
        /// These explicit IRule members forward to the BaseRule implementations.
        /// </summary>
        string IRule.GetId()
        {
            return GetId(); 
        }

        IntervalGroup IRule.GetIntervalGroup()
        {
            return GetIntervalGroup(); 
        }
        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> iDict)
        {
            SetStandardIntervalMap(iDict); 
        }


        #endregion
    }
}
