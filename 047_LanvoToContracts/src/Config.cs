/*
 * Holds one rule's serializable setup: its Uri and raw config text, reference lists, per-interval
 * account settings and owning contract; ConfigFuleFlex adds no members.
 */
using System;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Contracts {
    [Serializable]
    public class RuleConfig {
        public string Uri { get; set; }
        public string Config { get; set; }
        public ContractReferenceConfig References { get; set; }
        public RuleIntervalConfig[] RuleIntervalConfigs { get; set; }
        public IContract Contract { get; set; }
    }

    [Serializable]
    public class ConfigFuleFlex : RuleConfig { }
}
