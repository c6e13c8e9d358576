/*
 * Wraps BaseRule as an IRule whose interval group is fixed to NoGroup. Each explicit IRule member
 * forwards to the BaseRule method of the same name, so callers holding the interface reach the
 * base behaviour unchanged.
 */
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Rule.Regular
{
    public class RegularRule : BaseRule, IRule
    {
        public RegularRule(RuleConfig config) :
            base(IntervalGroup.NoGroup, config)
        {            
        }

        string IRule.GetId()
        {
            return base.GetId();
        }

        IntervalGroup IRule.GetIntervalGroup()
        {
            return base.GetIntervalGroup();
        }

        /// <summary>
        /// The map is handed to the base as given; no copy or check happens here.
        /// </summary>
        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> standardIntervalMap)
        {
            base.SetStandardIntervalMap(standardIntervalMap);
        }


    }
}
