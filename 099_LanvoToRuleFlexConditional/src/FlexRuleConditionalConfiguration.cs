/*
 * Data shape the conditional flex rule deserializes its stored configuration into; it extends the
 * base flex interval with a date-set condition.
 */
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Flex.Base;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Rule.Flex.Conditional
{
	public class FlexRuleConditionalConfiguration 
	{
		public int? dummyId;
		public FlexRuleConfigurationHeader Header;
		public FlexRuleConditionalInterval[] flexIntervals;	
		public FlexRuleIntervalReason[] flexCancelationReasons;
		public FlexRuleIntervalReason[] flexSelectionReasons;
		public FlexRuleResultingIntervalsPaidByFlex[] resultingIntervalsPaidByFlex;

	}

	public class FlexRuleConditionalInterval : FlexRuleInterval
	{
		/// <summary>
		/// Date set checked against each planned interval's span before flex windows are added.
		/// </summary>
		public DateSet condition;
	}
}
