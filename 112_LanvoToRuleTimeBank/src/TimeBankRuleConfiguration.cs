/*
 * Holds the deserialized rule configuration: a header with the result subtype, group flags, order
 * and source choice, plus terms that each pair a source subtype with a multiplier.
 */
namespace LanvoTo.Rule.TimeBank
{
    public class TimeBankRuleConfiguration
    {
        public int dummyId;
        public TimeBankRuleConfigurationHeader Header;
        public TimeBankRuleTerm[] terms;
    }

    public class TimeBankRuleConfigurationHeader
    {
        public string Description;
        public int? IntervalSubTypeIdResult;
        public bool isSchemIntervalOvertimeBorder;
        public bool isSchemIntervalPartTimeOvertimeBorder;
        public int calcOrder;
        public bool intervalsFromEffectiveSchema;
    }

    public class TimeBankRuleTerm
    {
        public int dummyId;
        public int? IntervalSubTypeId;
        /// <summary>
        /// The multiplier is applied to whole source seconds, and the product is truncated to whole
        /// seconds.
        /// </summary>
        public decimal factor;
    }
}
