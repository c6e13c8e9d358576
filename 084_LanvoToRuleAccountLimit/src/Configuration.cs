/*
 * Plain fields deserialized from the rule's stored configuration; AccountLimitRule reads only
 * Header, where null account or subtype IDs switch the related behaviour off.
 */
namespace LanvoTo.Rule.Account.Limit
{
    public class AccountLimitRuleConfiguration
    {
        public int dummyId;
        public AccountLimitRuleConfigurationHeader Header;
    }

    public class AccountLimitRuleConfigurationHeader
    {
        public string Description = null;
        public int? accountToLimit = null;
        public int? transferAccount = null;
        public int? diffAccount = null;
        public bool maxLimit = false;
        public string limitXmlCoded;
        public int calcOrder = 0;
        public int? IntervalSubTypeIdBorder = null;
        public bool generateWarning = false;
    }
}
