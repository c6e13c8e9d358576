/*
 * Turns a conditional flex configuration into extra flex intervals around planned schedule
 * intervals. The constructor deserializes the stored configuration and fills absent reason and
 * paid-by-flex arrays with empty ones. It then remaps every stored id through the rule's
 * references and registers each configured interval with the base rule. GetEffectiveSchedule
 * groups the configured intervals by parent subtype and walks the planned days. For each matching
 * planned interval whose position and date-set condition fit, it appends a start window and an end
 * window to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Flex.Base;
using ResultingIntervalSubTypeId = LanvoTo.Rule.Flex.Base.ResultingIntervalSubTypeId;

namespace LanvoTo.Rule.Flex.Conditional
{
    public class FlexConditionalRule : FlexRuleBase
    {
		/// <summary>
		/// Deserialized configuration. ReMapReferences rewrites its header, intervals and reasons
		/// in place, and the constructor shares these same objects with the base rule fields.
		/// </summary>
		private FlexRuleConditionalConfiguration configuration;

		public FlexConditionalRule(LanvoTo.Contracts.RuleConfig config, PRITANEX.Localization.LocalizedTextCache textCache) : base(config, textCache)
		{
			this.configuration = this.DeSerialize<FlexRuleConditionalConfiguration>(this.config.Config);
			// Absent arrays become empty ones here, before ReMapReferences runs, because its
			// foreach loops over these arrays would throw on null.
			if (ReferenceEquals(this.configuration.flexCancelationReasons, null))
			{
				this.configuration.flexCancelationReasons = new FlexRuleIntervalReason[0];
			}
			this.flexCancelationReasons = this.configuration.flexCancelationReasons;
			if (ReferenceEquals(this.configuration.flexSelectionReasons, null))
			{
				this.configuration.flexSelectionReasons = new FlexRuleIntervalReason[0];
			}

			this.flexSelectionReasons = this.configuration.flexSelectionReasons;
			if (ReferenceEquals(this.configuration.resultingIntervalsPaidByFlex, null))
			{
				this.configuration.resultingIntervalsPaidByFlex = new FlexRuleResultingIntervalsPaidByFlex[0];
			}
			this.flexRuleResultingIntervalsPaidByFlex = this.configuration.resultingIntervalsPaidByFlex;
			// Remapping must come before the loop below so that the flexIntervalTypes keys, and
			// the intervals handed to the base rule, carry the mapped ids rather than the stored
			// ones.
			ReMapReferences();
			this.Header = this.configuration.Header;
			List<FlexRuleInterval> intervals = new List<FlexRuleInterval>();
			foreach (FlexRuleConditionalInterval flexIntervalRule in this.configuration.flexIntervals)
			{
				intervals.Add(flexIntervalRule);
				// Only the first interval with a given flex subtype registers its plus and minus
				// subtypes; later duplicates are still added to the interval list but leave this
				// entry unchanged. A missing plus or minus subtype falls back to the flex subtype
				// itself.
				if (!this.flexIntervalTypes.ContainsKey(flexIntervalRule.IntervalSubTypeIdFlex.Value))
				{
					this.flexIntervalTypes.Add(flexIntervalRule.IntervalSubTypeIdFlex.Value, new ResultingIntervalSubTypeId(){intervalSubTypeId = flexIntervalRule.IntervalSubTypeIdFlex.Value, IntervalSubTypePlusFlex = flexIntervalRule.IntervalSubTypeIdPlusFlex.HasValue ? flexIntervalRule.IntervalSubTypeIdPlusFlex.Value : flexIntervalRule.IntervalSubTypeIdFlex.Value, IntervalSubTypeMinusFlex = flexIntervalRule.IntervalSubTypeIdMinusFlex.HasValue ? flexIntervalRule.IntervalSubTypeIdMinusFlex.Value : flexIntervalRule.IntervalSubTypeIdFlex.Value});
				}
			}
			this.flexIntervals = intervals.ToArray();
			this.InitializeCancelationReasons();
		}

		/// <summary>
		/// Rewrites each stored id in place with what GetMapFk returns for it from the map built
		/// from config.References. Header subtypes, interval subtypes and paid-by-flex intervals
		/// use the schedule interval type map, the condition's named date sets use the named period
		/// map, and both reason lists use the registration reason map.
		/// </summary>
		protected void ReMapReferences()
		{
			var idMapping = ReferenceMapCollection.Create(this.config.References);
			this.configuration.Header.IntervalSubTypeIdPlannedAttendance = idMapping.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdPlannedAttendance);
			this.configuration.Header.IntervalSubTypeIdAttendance = idMapping.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdAttendance);
			this.configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan = idMapping.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, this.configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan);
			foreach (var flexSubTypeId in this.configuration.flexIntervals)
			{
				flexSubTypeId.IntervalSubTypeIdFlex = idMapping.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, flexSubTypeId.IntervalSubTypeIdFlex);
				flexSubTypeId.IntervalSubTypeIdParent = idMapping.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, flexSubTypeId.IntervalSubTypeIdParent);
				flexSubTypeId.IntervalSubTypeIdMinusFlex = idMapping.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, flexSubTypeId.IntervalSubTypeIdMinusFlex);
				flexSubTypeId.IntervalSubTypeIdPlusFlex = idMapping.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, flexSubTypeId.IntervalSubTypeIdPlusFlex);
                // Only elements that are DateSetNamed carry an id to remap; other date sets are
                // left as they are.
                foreach( var dss in flexSubTypeId.condition.GetDateSetNamed() ) {
                    if(dss is DateSetNamed ) {
                        ((DateSetNamed)dss).Id = idMapping.GetMapFk(ReferenceMapCollection.NamedPeriodMap,((DateSetNamed)dss).Id); 
                    }
                }
			}

			foreach (var reason in configuration.flexCancelationReasons)
			{
				reason.reasonId = idMapping.GetMapFk(ReferenceMapCollection.RegistrationReasonMap, reason.reasonId);
			}
            foreach (var reason in configuration.flexSelectionReasons)
			{
				reason.reasonId = idMapping.GetMapFk(ReferenceMapCollection.RegistrationReasonMap, reason.reasonId);
			}
			foreach (var reasonPlus in configuration.resultingIntervalsPaidByFlex)
			{
				reasonPlus.IntervalSubTypeIdResultingInterval = idMapping.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, reasonPlus.IntervalSubTypeIdResultingInterval);
			}
		}

		/// <summary>
		/// Returns the same list it was given, with the new flex windows appended; the from and to
		/// arguments are not read here.
		/// </summary>
		public override List<LanvoTo.Contracts.EffectiveScheduleInterval> GetEffectiveSchedule(LanvoTo.Contracts.IWorkDayCollection plannedSchedule, List<LanvoTo.Contracts.EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
		{
			// Groups configured intervals by parent subtype so each planned interval finds its
			// candidates with one lookup; several configured intervals may share one parent.
			Dictionary<int, List<FlexRuleConditionalInterval>> parentChildDictionary = new Dictionary<int, List<FlexRuleConditionalInterval>>();
			List<FlexRuleConditionalInterval> conditionalIntervalsList;
			foreach (FlexRuleConditionalInterval interval in this.configuration.flexIntervals)
			{
				if (!parentChildDictionary.ContainsKey(interval.IntervalSubTypeIdParent.Value))
				{
					parentChildDictionary.Add(interval.IntervalSubTypeIdParent.Value, new List<FlexRuleConditionalInterval>());
				}
				conditionalIntervalsList = parentChildDictionary[interval.IntervalSubTypeIdParent.Value];
				conditionalIntervalsList.Add(interval);

			}
			int i;
			var parentsIds = parentChildDictionary.Select(pair => pair.Key).ToList();
			foreach (var candDay in plannedSchedule.WorkDayList(parentsIds))
			{
				// i counts only the intervals of this day whose subtype is a configured parent,
				// and Order turns it, together with the day's count, into the position flags of
				// the current interval.
				i = 0;
				foreach (LanvoTo.Contracts.EffectiveScheduleInterval interval in candDay.List<LanvoTo.Contracts.EffectiveScheduleInterval>())
				{
					if (parentChildDictionary.ContainsKey(interval.IntervalSubTypeId))
					{
						var order = Order(i, candDay.Count);
						i++;
						conditionalIntervalsList = parentChildDictionary[interval.IntervalSubTypeId];

						foreach (FlexRuleConditionalInterval activeInterval in conditionalIntervalsList)
						{

							FlexRuleRange beforeStart = new FlexRuleRange(activeInterval.StartInterval);
							FlexRuleRange beforeEnd = new FlexRuleRange(activeInterval.EndInterval);

							// A configured interval applies when its order flags and the current
							// position share Single, First or Last; other shared bits do not
							// count.
							if ((activeInterval.intervalOrder & order & IntervalSubTypeOrder.Single) != 0 ||
							    (activeInterval.intervalOrder & order & IntervalSubTypeOrder.First) != 0 ||
							    (activeInterval.intervalOrder & order & IntervalSubTypeOrder.Last) != 0)
							{

								TimeCollection nieIntervals = new TimeCollection(interval.Start, interval.End);
								// The date-set condition is evaluated over the planned interval's
								// span; an empty result means the condition does not cover this
								// interval, and nothing is added.
								TimeCollection cInterval = activeInterval.condition.Enumerate(nieIntervals, false, false);
								if (!cInterval.IsEmpty)
								{
									// The start window runs from Start minus PlusFlex to Start
									// plus MinusFlex, so Start 08:00 with PlusFlex 30 min and
									// MinusFlex 15 min gives 07:30 to 08:15. It is skipped when
									// both values are zero.
									if (beforeStart.PlusFlex.Ticks != 0 || beforeStart.MinusFlex.Ticks != 0)
									{
										effectiveSchedule.Add(new LanvoTo.Contracts.EffectiveScheduleInterval()
										{
											Start = interval.Start.Subtract(beforeStart.PlusFlex),
											End = interval.Start.Add(beforeStart.MinusFlex),
											ResourceMembershipId = interval.ResourceMembershipId,
											IntervalSubTypeId = activeInterval.IntervalSubTypeIdFlex.Value
										});
									}

									// The end window mirrors the start, running from End minus
									// MinusFlex to End plus PlusFlex, so End 17:00 with MinusFlex
									// 15 min and PlusFlex 30 min gives 16:45 to 17:30.
									if (beforeEnd.MinusFlex.Ticks != 0 || beforeEnd.PlusFlex.Ticks != 0)
									{
										effectiveSchedule.Add(new LanvoTo.Contracts.EffectiveScheduleInterval()
										{
											Start = interval.End.Subtract(beforeEnd.MinusFlex),
											End = interval.End.Add(beforeEnd.PlusFlex),
											ResourceMembershipId = interval.ResourceMembershipId,
											IntervalSubTypeId = activeInterval.IntervalSubTypeIdFlex.Value
										});
									}
								}
							}
						}
					}
				}
			}
			return effectiveSchedule;
		}
	}
}
