/*
 * Config type for the supplemental rule, adding nothing to RuleConfig.
 */
using LanvoTo.Contracts;

namespace LanvoTo.Rule.Supplemental
{
    public class RuleSupplementalConfig : RuleConfig
    {
        public RuleSupplementalConfig() : base() { }

    }
}
