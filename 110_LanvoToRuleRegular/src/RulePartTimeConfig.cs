/*
 * A RuleConfig subtype with only an empty public constructor.
 */
namespace LanvoTo.Rule.Regular
{
    using LanvoTo.Contracts;
    using LanvoTo.Rule.Base;
    using LanvoTo.WebTime.Bocif;

    public class RulePartTimeConfig : RuleConfig
    {
        public RulePartTimeConfig()
        {
        }
    }
}
