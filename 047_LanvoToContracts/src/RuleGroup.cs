/*
 * Pairs an interval group with a rule Uri, the form IContract.GetCompatibleRules returns.
 */
using System;

namespace LanvoTo.Contracts {
    [Serializable]
    public class RuleGroup {
        public IntervalGroup IntervalGroup { get; set; }
        public string Uri { get; set; }
    }
}
