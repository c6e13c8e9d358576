/*
 * One term: a source account, its order, factor, usage and optional counterpart account.
 */
namespace LanvoTo.Rule.AccountCoding
{
    public class AccountCodingRuleTerm
    {
        public int dummyId;
        public int order;
        public int? accountId;
        public decimal factor;
        public AccountCodingTermUsage usage;
        public int? accountIdCounterPart;
    }
}
