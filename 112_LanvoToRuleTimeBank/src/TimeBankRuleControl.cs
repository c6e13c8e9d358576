/*
 * Registers the time-bank rule type, supplies its localized texts and contract identifiers, builds
 * the configuration editors and creates a TimeBankRule for each rule configuration. setup must run
 * before start and before GetConfigurationEditor, because it creates the term editor and its
 * client interface, which both of those use.
 */
using System;
using System.Collections.Generic;

using Zalnebex.LanvoTo.Component;
using static Zalnebex.LanvoTo.Component.LogObject;
using Zalnebex.LanvoTo.ComponentBase;

namespace LanvoTo.Rule.TimeBank
{
    using LanvoTo.Contracts;
    using LanvoTo.Items.Rubberband;
    using LanvoTo.Rule.Base;

    public class TimeBankRuleControl : RuleControlBase
    {
        /// <summary>
        /// These hide the base URIs. The component URI is URI plus "/Component", and the editor
        /// URIs are built beneath it.
        /// </summary>
        public new static string URI = "LanvoTo.zalnebex.se/Rules/TimeBank";
        public new static string URIComponentControl = URI + "/Component";
        
        private SimpleClientEditor timeBankRuleIntervalEditor;

        public TimeBankRuleControl() : base(URIComponentControl)
        {
            UriEditor = URIComponentControl + "/Editor";
        }

        public override void setup(IMaster master, IComponentManager cm, Level logLevel, ulong logMask)
        {
            // The term editor is created before base.setup and its interface after it; the
            // interface is then set up with the same master, manager and log settings.
            this.timeBankRuleIntervalEditor = new TimeBankRuleTermEditor().Create(UriEditor + "/Configuration/Interval");

            base.setup(master, cm, logLevel, logMask);

            this.AddLocalizedClientInterface(this.timeBankRuleIntervalInterface = new SimpleClientInterface(master, this.timeBankRuleIntervalEditor));
            this.timeBankRuleIntervalInterface.setup(master, cm, logLevel, logMask);
        }
        /// <summary>
        /// Both cultures share one resource manager, followed by whatever the base class supplies.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource
            {
                Language = "sv-SE",
                ResourceManger = TimeBankRuleTxt.ResourceManager
            };

            yield return new LanguageResource
            {
                Language = "en-GB",
                ResourceManger = TimeBankRuleTxt.ResourceManager
            };

            foreach (var resource in base.GetLanguageResources())
            {
                yield return resource;
            }
        }

        override public ContractTypeIdentifier[] Contracts()
        {
            // A new array of four contract component identifiers is built on each call.
            return new ContractTypeIdentifier[] {
                new ContractTypeIdentifier {                    
                    Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component"},
                new ContractTypeIdentifier {
                    Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component"},
                new ContractTypeIdentifier {
                    Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component"},
                new ContractTypeIdentifier {
                    Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component"},
            };
        }

        override public RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier
            {
                Name = "regel för Tidbank",
                Uri = URIComponentControl
            };
        }

        override public IRule CreateRule(RuleConfig config)
        {
            // The text cache passed to the rule is looked up by this rule's resource base name.
            return new TimeBankRule(config, GetLocalizedTextCache(TimeBankRuleTxt.ResourceManager.BaseName));
        }

        public override void start()
        {
            base.start();

            // This throws if setup has not yet assigned the interface.
            this.timeBankRuleIntervalInterface.start();
        }

        private SimpleClientInterface timeBankRuleIntervalInterface;
        protected override SimpleClientEditor GetConfigurationEditor()
        {
            // The text domain is set on the shared term editor, which is then nested in the main
            // configuration editor under .../Editor/Configuration.
            this.timeBankRuleIntervalEditor.DefaultTextDomain = TimeBankRuleTxt.ResourceManager.BaseName;

            var configInterface = new TimeBankRuleEditor().Create(UriEditor + "/Configuration", this.timeBankRuleIntervalEditor);
            configInterface.DefaultTextDomain = TimeBankRuleTxt.ResourceManager.BaseName;

            return configInterface;
        }
    }
}
