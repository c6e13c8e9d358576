/*
 * Plain data shapes for the rule's settings: a hidden id plus one header whose nullable ints are
 * reference ids, where null means unset.
 */
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Account.Rounding
{
    public enum AccountRoundingOperation
    {
        RoundMinutesNearast		,
        RoundMinutesUp			,
        RoundMinutesDown
    }

    public class AccountRoundingRuleConfiguration
    {
        public int dummyId;
				
        public AccountRoundingRuleConfigurationHeader Header;
    }
    public class AccountRoundingRuleConfigurationHeader
    {
        public string Description;

        public int? accountToRoundOff;

        public AccountRoundingOperation operation;

        /// <summary>
        /// A value of 0 or 1 turns rounding off.
        /// </summary>
        public int minutesToRoundTo;

        public int? transferAccount;

        public int? diffAccount;

        public int calcOrder;

        public int? IntervalSubTypeIdBorder;
    }
}
