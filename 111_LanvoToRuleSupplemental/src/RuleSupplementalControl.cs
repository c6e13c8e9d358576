/*
 * Control component that describes the supplemental rule to its host: it publishes the rule's
 * component URI and display identifier, lists the contract types the rule applies to, and creates
 * RuleSupplemental instances from a given config.
 */
using System;
using LanvoTo.Contracts;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.Supplemental
{
    public class RuleSupplementalControl : RuleControlBase
    {
        public static string URI = "LanvoTo.zalnebex.se/Rules/Supplemental";
        public static string URIComponentControl = URI + "/Component";

        public RuleSupplementalControl() : base(RuleSupplementalControl.URIComponentControl)
        {
            // UriEditor is set through the RuleControlBase type, so each construction of this
            // control sets it to the component URI plus "/Editor".
            RuleControlBase.UriEditor = URIComponentControl + "/Editor";
        }

        public override RuleTypeIdentifier GetIdentifier()
        {
            RuleTypeIdentifier r = new RuleTypeIdentifier
            {
                Name = "regel för Tillägg",
                Uri = RuleSupplementalControl.URIComponentControl
            };
            return r;
        }

        public override ContractTypeIdentifier[] Contracts()
        {
            return new ContractTypeIdentifier[] {
                new ContractTypeIdentifier
                {
                    Name = "Standard Kontrakt",
                    Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component"
                },
                new ContractTypeIdentifier
                {
                    Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component"
                }
            };
        }

        /// <summary>
        /// The config is passed through unchanged; any RuleConfig is accepted.
        /// </summary>
        public override IRule CreateRule(RuleConfig config)
        {
            return new RuleSupplemental(config);
        }
    }
}
