/*
 * Wraps a ContractRuleInterval together with a nullable integer id in one editable record.
 */
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Rule.Base
{
    public class ContractRuleIntervalWithId
    {
        public int? dummyId;
        public ContractRuleInterval ContractRuleInterval;
    }
}
