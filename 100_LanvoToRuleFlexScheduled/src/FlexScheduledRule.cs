/*
 * Builds a scheduled flex rule from a serialized configuration. It deserializes the settings,
 * replaces missing reason and paid-by-flex arrays with empty ones, and translates every stored id
 * through the rule's reference map. It then passes the results to the base class's reason lists,
 * header and flex interval type table. The constructor's order matters: the arrays must be
 * non-null before ReMapReferences loops over them, and remapping must finish before the ids are
 * read.
 */
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.Rule.Flex.Base;

namespace LanvoTo.Rule.Flex.Scheduled
{
	public class FlexScheduledRule : FlexRuleBase
	{
		protected FlexScheduledRuleConfiguration configuration;
		
		public FlexScheduledRule(LanvoTo.Contracts.RuleConfig config, PRITANEX.Localization.LocalizedTextCache textCache) : base(config, textCache)
		{
			configuration = DeSerialize<FlexScheduledRuleConfiguration>(this.config.Config);

			// A null array becomes empty so that ReMapReferences can loop over it and the base
			// field is never null. The base field shares this same array, so elements remapped
			// later are seen there too.
			if (configuration.flexCancelationReasons == null)
				configuration.flexCancelationReasons = new FlexRuleIntervalReason[] {};
			flexCancelationReasons = configuration.flexCancelationReasons;

			if (configuration.flexSelectionReasons == null)
				configuration.flexSelectionReasons = new FlexRuleIntervalReason[] { };
			flexSelectionReasons = configuration.flexSelectionReasons;

			if (configuration.resultingIntervalsPaidByFlex == null)
				configuration.resultingIntervalsPaidByFlex = new FlexRuleResultingIntervalsPaidByFlex[] { };
			flexRuleResultingIntervalsPaidByFlex = configuration.resultingIntervalsPaidByFlex;

			// Must run before the flexIntervalTypes entry is built, because that entry copies the
			// ids by value and would otherwise keep the unmapped ones.
			ReMapReferences();
			Header = configuration.Header;

			// Links the planned flex sub-type to its plus and minus sub-types. Each .Value throws
			// InvalidOperationException if that id is null after remapping.
			flexIntervalTypes.Add(configuration.Header.IntervalSubTypeIdFlexPlanned.Value, new ResultingIntervalSubTypeId()
			{
				intervalSubTypeId = configuration.Header.IntervalSubTypeIdFlexPlanned.Value,
				IntervalSubTypePlusFlex = configuration.Header.IntervalSubTypeIdPlusFlex.Value,
				IntervalSubTypeMinusFlex = configuration.Header.IntervalSubTypeIdMinusFlex.Value,
			});

			// Runs last, after the cancelation reasons have been remapped and handed to the base.
			InitializeCancelationReasons();
		}

		/// <summary>
		/// Overwrites each stored id in place with the key that config.References maps it to.
		/// Header sub-type ids and paid-by-flex intervals go through the schedule interval type
		/// map, and reason ids go through the registration reason map.
		/// </summary>
		protected void ReMapReferences()
		{
			var referenceCollection = ReferenceMapCollection.Create(config.References);
			configuration.Header.IntervalSubTypeIdPlannedAttendance = referenceCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdPlannedAttendance);
			configuration.Header.IntervalSubTypeIdAttendance = referenceCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdAttendance);
			configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan = referenceCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan);

			configuration.Header.IntervalSubTypeIdFlexPlanned = referenceCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdFlexPlanned);
			configuration.Header.IntervalSubTypeIdMinusFlex = referenceCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdMinusFlex);
			configuration.Header.IntervalSubTypeIdPlusFlex = referenceCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, configuration.Header.IntervalSubTypeIdPlusFlex);

			// The array elements themselves are changed, so the arrays held by the base class see
			// the new reason ids too.
			foreach (var reasoncancel in configuration.flexCancelationReasons)
				reasoncancel.reasonId = referenceCollection.GetMapFk(ReferenceMapCollection.RegistrationReasonMap, reasoncancel.reasonId);

			foreach (var reason in configuration.flexSelectionReasons)
				reason.reasonId = referenceCollection.GetMapFk(ReferenceMapCollection.RegistrationReasonMap, reason.reasonId);

			foreach (var resultingPair in configuration.resultingIntervalsPaidByFlex)
				resultingPair.IntervalSubTypeIdResultingInterval = referenceCollection.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, resultingPair.IntervalSubTypeIdResultingInterval);
		}
	}
}
