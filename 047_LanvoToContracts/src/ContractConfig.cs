/*
 * Holds a contract's serializable setup: name, Uri, raw config text, reference lists, rule
 * configurations and a salary period date set. ContractReferenceConfig groups Value and Id pairs
 * by category, and each RuleConfig can carry its own references.
 */
using System;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Contracts {
    [Serializable]
    public class ContractConfig {

        public string Name { get; set; }
        public string Uri { get; set; }
        public string Config { get; set; }
        public ContractReferenceConfig References { get; set; }
        public RuleConfig[] RuleConfigs { get; set; }
        public PRITANEX.Shared.DateSet.DateSet SalaryPeriod { get; set; }

        public ContractConfig() {

        }
        /// <summary>
        /// Chains to the three-argument constructor with null rule configs, so RuleConfigs stays
        /// null, not empty; no constructor sets Name, References or SalaryPeriod.
        /// </summary>
        public ContractConfig(string uri, string config)
            : this(uri, config, null) {
        }
        public ContractConfig(string uri, string config, RuleConfig[] ruleConfigs) {
            this.Uri = uri;
            this.Config = config;
            this.RuleConfigs = ruleConfigs;
        }


    }

    [Serializable]
    public class ContractReferenceConfig {
        public ContractReference[] NamedPeriods { get; set; }
        public ContractReference[] ScheduleIntervals { get; set; }
        public ContractReference[] Accounts { get; set; }
        public ContractReference[] RegistrationReasons { get; set; }

    }

    [Serializable]
    public class ContractReference {
        public int Value { get; set; }
        public int Id { get; set; }
    }


}
