/*
 * Registers the account-coding rule as a component. setup builds a term editor and a client
 * interface that wraps it, which start and GetConfigurationEditor later use, so setup must run
 * first or those fields are still null. The control also provides Swedish and English text
 * resources, names the contracts the rule supports, creates AccountCodingRule instances from a
 * RuleConfig and builds the nested configuration editor.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.AccountCoding
{
    public class AccountCodingRuleControl : RuleControlBase
    {
        private SimpleClientEditor accountCodingRuleIntervalEditor;
        private SimpleClientInterface accountCodingRuleIntervalInterface;
        public static string URI = "LanvoTo.zalnebex.se/Rules/AccountCoding";
        public static string URIComponentControl = URI + "/Component";
        public AccountCodingRuleControl()
            : base(URIComponentControl)
        {
            // The editor URI extends the component URI with an Editor segment; setup and
            // GetConfigurationEditor append Configuration paths beneath it.
            UriEditor = URIComponentControl + "/Editor";
        }

        public override void setup(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
        {
            // The term editor is created before base.setup, so it already exists when the
            // interface that wraps it is registered just afterwards.
            AccountCodingRuleTermEditor acre = new AccountCodingRuleTermEditor();
            accountCodingRuleIntervalEditor = acre.Create(UriEditor + "/Configuration/Interval");

            base.setup(master, cm, logLevel, logMask);
            base.AddLocalizedClientInterface(accountCodingRuleIntervalInterface = new SimpleClientInterface(master, accountCodingRuleIntervalEditor));

            // The wrapped interface is set up with the same master, manager and logging settings
            // as the control.
            accountCodingRuleIntervalInterface.setup(master, cm, logLevel, logMask);
        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // Each resource manager is offered for both sv-SE and en-GB, and the base class
            // resources follow these.
            yield return new LanguageResource() { Language = "sv-SE", ResourceManger = AccountCodingRuleTxt.ResourceManager };
            yield return new LanguageResource() { Language = "en-GB", ResourceManger = AccountCodingRuleTxt.ResourceManager };
            yield return new LanguageResource() { Language = "sv-SE", ResourceManger = AccountCodingRuleEnumsTxt.ResourceManager };
            yield return new LanguageResource() { Language = "en-GB", ResourceManger = AccountCodingRuleEnumsTxt.ResourceManager };
            foreach (var i in base.GetLanguageResources())
            {
                yield return i;
            }
        }
        protected override bool IsRuleConfigurationNeeded()
        {
            return false;
        }
        public override void start()
        {
            base.start();
            accountCodingRuleIntervalInterface.start();
        }
        /// <summary>
        /// The identifier pairs a display name with the component URI that the constructor passes
        /// to the base class.
        /// </summary>
        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier() { Name = "regel för omkontering av konto", Uri = URIComponentControl};
        }

        /// <summary>
        /// Lists the four contract component URIs this rule can be used with.
        /// </summary>
        public override ContractTypeIdentifier[] Contracts()
        {
            return new ContractTypeIdentifier[] 
            {
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component" },
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component" },
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component" }
                ,new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component" }
            };
        }
        public override IRule CreateRule(RuleConfig config)
        {
            // Each rule gets a text cache keyed by the base name of the rule's own text resources.
            return new AccountCodingRule(config, this.GetLocalizedTextCache(AccountCodingRuleTxt.ResourceManager.BaseName));
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            AccountCodingRuleEditor editor = new AccountCodingRuleEditor();
            // The term editor gets the same default text domain as the outer editor before it is
            // nested inside it.
            this.accountCodingRuleIntervalEditor.DefaultTextDomain = AccountCodingRuleTxt.ResourceManager.BaseName;
            SimpleClientEditor result = editor.Create(UriEditor + "/Configuration", this.accountCodingRuleIntervalEditor);
            result.DefaultTextDomain = AccountCodingRuleTxt.ResourceManager.BaseName;
            return result;
        }

    }
}
