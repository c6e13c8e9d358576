/*
 * Fields that the rule's XML configuration is deserialized into: a header holding the result
 * account, the borders and the operation, plus the ordered terms.
 */
namespace LanvoTo.Rule.AccountCoding
{
    public class AccountCodingRuleConfiguration
    {
        public int dummyId;
        public AccountCodingRuleConfigurationHeader Header;
        public AccountCodingRuleTerm[] terms;
    }

    public class AccountCodingRuleConfigurationHeader
    {
        public string Description;
        public int? resultAccountId;
        public int? ruleActivatingRegistrationReasonCode;
        /// <summary>
        /// Both border strings hold xs:duration text that the rule parses with
        /// XmlConvert.ToTimeSpan.
        /// </summary>
        public string borderValueXMLCoded;
        public AccountCodingOperation operation;
        public int accountCodingOrder;
        public bool addResultAccountIfNotZero;
        public string startBorderValueXMLCoded;
    }
}
