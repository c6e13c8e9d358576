/*
 * A RuleConfig subtype that adds no members of its own.
 */
namespace LanvoTo.Rule.Regular
{
    using LanvoTo.Contracts;
    public class RuleOnCall : RuleConfig
    {
        public RuleOnCall()
        {
        }
    }
}
