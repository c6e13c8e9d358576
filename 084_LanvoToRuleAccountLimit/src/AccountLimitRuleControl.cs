/*
 * Registers the account-limit rule with the rule framework. It publishes the rule's URIs, language
 * resources and the contract types it applies to, and acts as factory for both AccountLimitRule
 * instances and their configuration editor. The editor URI is derived from the component URI in
 * the constructor, so GetConfigurationEditor relies on construction having run.
 */
using System.Collections.Generic;
using Zalnebex.LanvoTo.ComponentBase;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.Account.Limit
{
    public class AccountLimitRuleControl : RuleControlBase
    {
        public static string URI = "LanvoTo.zalnebex.se/Rules/Account.Limit";
        public static string URIComponentControl = URI + "/Component";

        public AccountLimitRuleControl() : base(URIComponentControl)
        {
            // UriEditor is static on RuleControlBase, so this assignment is shared by every rule
            // control that reads it.
            RuleControlBase.UriEditor = URIComponentControl + "/Editor";
        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // Both cultures point at the same resource manager. The base resources follow, and the
            // whole sequence is produced lazily on enumeration.
            yield return new LanguageResource
            {
                Language = "sv-SE",
                ResourceManger = AccountLimitRuleTxt.ResourceManager
            };
            yield return new LanguageResource
            {
                Language = "en-GB",
                ResourceManger = AccountLimitRuleTxt.ResourceManager
            };
            foreach (LanguageResource l in base.GetLanguageResources())
            {
                yield return l;
            }
        }

        protected override bool IsRuleConfigurationNeeded()
        {
            // Reports to the base class that this rule needs no configuration step.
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
                Name = "regel för konto varning",
                Uri = URIComponentControl
            };
        }

        public override ContractTypeIdentifier[] Contracts()
        {
            // The rule is offered only for these four contract component URIs.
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
            // The text cache is keyed by the resource manager's base name, the same text domain
            // the editor is given below.
            return new AccountLimitRule(config, base.GetLocalizedTextCache(AccountLimitRuleTxt.ResourceManager.BaseName));
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            var editor = new AccountLimitRuleEditor();
            // The editor is published under the editor URI with a /Configuration suffix.
            var configurationEditorPublicity = editor.Create(RuleControlBase.UriEditor + "/Configuration");
            configurationEditorPublicity.DefaultTextDomain = AccountLimitRuleTxt.ResourceManager.BaseName;
            return configurationEditorPublicity;
        }
    }
}
