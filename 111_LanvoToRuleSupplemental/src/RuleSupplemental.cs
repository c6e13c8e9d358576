/*
 * Rule bound to the IntervalSupplemental interval group; its explicit IRule members just forward
 * id, interval group and standard interval map calls to BaseRule.
 */
using System.Collections.Generic;

using LanvoTo.Contracts;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.Supplemental
{
    public class RuleSupplemental : BaseRule, IRule
    {
        public RuleSupplemental(RuleConfig config) :
            base(IntervalGroup.IntervalSupplemental, config) { }

        /// <summary>
        /// Explicit implementations are reachable only through an IRule reference.
        /// </summary>
        string IRule.GetId()
        {
            return base.GetId();
        }

        IntervalGroup IRule.GetIntervalGroup()
        {
            return base.GetIntervalGroup();
        }

        void IRule.SetStandardIntervalMap(Dictionary<WebTime.Bocif.ScheduleStandardIntervalType, int> map)
        {
            base.SetStandardIntervalMap(map);
        }
    }


}
