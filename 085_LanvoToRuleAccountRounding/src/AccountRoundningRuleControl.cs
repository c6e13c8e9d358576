/*
 * Plugs the account rounding rule into the rule component framework. The constructor sets the
 * component URI and derives the editor URI from it. GetConfigurationEditor appends a further
 * suffix and passes it to AccountRoundingRuleEditor.Create. CreateRule turns each stored
 * RuleConfig into a new AccountRoundningRule. GetIdentifier and Contracts describe the rule type
 * by its name and by the four contract component URIs listed.
 */
using System;

using Zalnebex.LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using Logging = Zalnebex.LanvoTo.Component.LogObject;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Account.Rounding
{
    public class AccountRoundningRuleControl : RuleControlBase
    {
        public static string URI = "LanvoTo.zalnebex.se/Rules/Account.Rounding";
        public static string URIComponentControl = URI + "/Component";

        public AccountRoundningRuleControl() : base(URIComponentControl)
        {
            // UriEditor is set after the base constructor runs and derives from the component URI,
            // so the editor sits under the component's path.
            UriEditor = URIComponentControl + "/Editor";
        }

        public override void setup(IMaster master, IComponentManager cm, Logging.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        protected override bool IsRuleConfigurationNeeded()
        {
            return false;
        }

        public override void start()
        {
            base.start();
        }

        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier
            {
                Name = "regel för kontoavrundning",
                Uri = URIComponentControl

            };
        }
        
        /// <summary>
        /// Returns a new array on each call, holding four contract component URIs.
        /// </summary>
        public override ContractTypeIdentifier[] Contracts()
        {
            return new ContractTypeIdentifier[]
            {
                new ContractTypeIdentifier 
                {
                    Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component"
                }, 
                new ContractTypeIdentifier 
                {                	
                    Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component"
                },
                new ContractTypeIdentifier 
                {                	
                    Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component"
                },
                new ContractTypeIdentifier 
                {                	
                    Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component"
                }
            };
        }

        public override IRule CreateRule(RuleConfig config)
        {
            // Each call builds a separate rule, which deserializes and remaps its own copy of the
            // configuration.
            return new AccountRoundningRule(config);
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            AccountRoundingRuleEditor accountEditor = new AccountRoundingRuleEditor();
            return accountEditor.Create(UriEditor + "/Configuration");
        }
    }
}
