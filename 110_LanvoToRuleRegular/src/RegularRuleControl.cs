/*
 * Describes the regular rule type to the rule framework. It builds its component URI from a base
 * URI, names the rule, lists the two contract component URIs it goes with, and creates a
 * RegularRule from any RuleConfig passed in.
 */
using System;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.Regular
{
    public class RegularRuleControl : RuleControlBase
    {
        public static string URI = "LanvoTo.zalnebex.se/Rules/Regular";

        /// <summary>
        /// Computed once during static initialization, so later changes to URI do not update it.
        /// </summary>
        public static string URIComponentControl = URI + "/Component";

        public RegularRuleControl() :base(URIComponentControl) 
        
        {
            // UriEditor is a static member of RuleControlBase, so constructing any control
            // overwrites one value shared by all control types.
            RuleControlBase.UriEditor = URIComponentControl + "/Editor";
        }

        public override RuleTypeIdentifier GetIdentifier()
        {
            var rule = new RuleTypeIdentifier();
            rule.Name = "Närvaroregel";
            rule.Uri = URIComponentControl;
            return rule;
        }

        /// <summary>
        /// A fresh array is built on each call, holding the standard and hourly contract component
        /// URIs.
        /// </summary>
        public override ContractTypeIdentifier[] Contracts()
        {
            var res = new[]{
              new ContractTypeIdentifier{Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component"},
              new ContractTypeIdentifier{Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component"},
            };

            return res;
        }

        public override IRule CreateRule(RuleConfig config)
        {
            return new RegularRule(config);
        }
    }

}
