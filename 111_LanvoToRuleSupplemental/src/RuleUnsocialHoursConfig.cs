/*
 * Config class that adds nothing to RuleConfig and only calls its base constructor.
 */
using LanvoTo.Contracts;

namespace LanvoTo.Rule.Supplemental
{
    public class RuleUnsocialHoursConfig : RuleConfig
    {
        public RuleUnsocialHoursConfig() : base() { }

    }
}
