/*
 * Defines the shape of the scheduled flex rule's serialized settings: a header of interval
 * sub-type ids and three arrays of reasons and paid-by-flex intervals.
 */
namespace LanvoTo.Rule.Flex.Scheduled
{
	public class FlexScheduledRuleConfiguration
	{
		public int? dummyId;

		public FlexScheduledRuleConfigurationHeader Header;
		public LanvoTo.Rule.Flex.Base.FlexRuleIntervalReason[] flexCancelationReasons;
		public LanvoTo.Rule.Flex.Base.FlexRuleIntervalReason[] flexSelectionReasons;
		public LanvoTo.Rule.Flex.Base.FlexRuleResultingIntervalsPaidByFlex[] resultingIntervalsPaidByFlex;
	}

	public class FlexScheduledRuleConfigurationHeader : LanvoTo.Rule.Flex.Base.FlexRuleConfigurationHeader
	{
		/// <summary>
		/// The rule constructor reads all three with .Value after remapping, so each must hold a
		/// mapped id or construction fails.
		/// </summary>
		public int? IntervalSubTypeIdFlexPlanned;
		public int? IntervalSubTypeIdPlusFlex;
		public int? IntervalSubTypeIdMinusFlex;
	}
}
