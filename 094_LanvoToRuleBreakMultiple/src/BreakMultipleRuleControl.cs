/*
 * Registers the multiple-break rule with the component framework. It names the rule, lists the
 * contracts it applies to, builds the rule object from a RuleConfig and supplies a configuration
 * editor with two child editors. setup must run before GetConfigurationEditor and start, because
 * it creates the interval and break-setting editors and wraps each one in a SimpleClientInterface.
 * start runs base first and then the two interfaces. The rule and all three editors take their
 * text from the same resource base name.
 */
using LanvoTo.Rule.Base;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Items.Rubberband;
using LanvoTo.Contracts;
using System;
using System.Collections.Generic;
using EnumsTxt = LanvoTo.Rule.Break.Multiple.BreakMultipleRuleEnumsTxt;
using Zalnebex.LanvoTo.ComponentBase;

namespace LanvoTo.Rule.Break.Multiple
{
    public class BreakMultipleRuleControl : RuleControlBase
    {
        /// <summary>
        /// All editor URIs derive from this one. The control's URI is
        /// ".../Break.Multiple/Component", and the interval editor's becomes
        /// ".../Component/Editor/Configuration/Interval".
        /// </summary>
        public static string URI = "LanvoTo.zalnebex.se/Rules/Break.Multiple";
        public static string URIComponentControl = URI + "/Component";

        private SimpleClientEditor breakRuleIntervalEditor = null;
        private SimpleClientInterface breakRuleIntervalInterface = null;

        private SimpleClientEditor breakMultipleRuleSettingEditor = null;
        private SimpleClientInterface breakMultipleRuleSettingInterface = null;

        public BreakMultipleRuleControl() :
            base(URIComponentControl)
        {
            // setup and GetConfigurationEditor extend this path to form the child and
            // configuration editor URIs.
            UriEditor = URIComponentControl + "/Editor";
        }
        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier()
            {
                Name = "regel för Rast(er)",
                Uri = URIComponentControl,
            };
        }
        /// <summary>
        /// The two child editors are created first and kept in fields, because
        /// GetConfigurationEditor needs them. Their client interfaces are added and set up only
        /// after base.setup.
        /// </summary>
        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            BreakRuleIntervalEditor tempVar = new BreakRuleIntervalEditor();
            breakRuleIntervalEditor = tempVar.Create(UriEditor + "/Configuration/Interval");
            BreakMultipleRuleSettingsEditor tempVar2 = new BreakMultipleRuleSettingsEditor();
            breakMultipleRuleSettingEditor = tempVar2.Create(UriEditor + "/Configuration/BreakSettings");
            base.setup(master, cm, logLevel, logMask);
            AddLocalizedClientInterface(breakRuleIntervalInterface = new SimpleClientInterface(master, breakRuleIntervalEditor));
            breakRuleIntervalInterface.setup(master, cm, logLevel, logMask);

            AddLocalizedClientInterface(breakMultipleRuleSettingInterface = new SimpleClientInterface(master, breakMultipleRuleSettingEditor));
            breakMultipleRuleSettingInterface.setup(master, cm, logLevel, logMask);
        }
        /// <summary>
        /// Both resource managers are offered under sv-SE and under en-GB. The base class's
        /// resources are yielded after these four entries.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource
            {
                Language = "sv-SE",
                ResourceManger = BreakMultipleRuleTxt.ResourceManager,
            };
            yield return new LanguageResource
            {
                Language = "en-GB",
                ResourceManger = BreakMultipleRuleTxt.ResourceManager,
            };
            yield return new LanguageResource
            {
                Language = "sv-SE",
                ResourceManger = EnumsTxt.ResourceManager,
            };
            yield return new LanguageResource
            {
                Language = "en-GB",
                ResourceManger = EnumsTxt.ResourceManager,
            };

            foreach (var item in base.GetLanguageResources())
            {
                yield return item;
            }
        }

        public override void start()
        {
            base.start();
            breakRuleIntervalInterface.start();
            breakMultipleRuleSettingInterface.start();
        }
        public override ContractTypeIdentifier[] Contracts()
        {
            var identity = new ContractTypeIdentifier()
            {
                Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component"
            };
            var standard = new ContractTypeIdentifier()
            {
                Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component",
            };
            var hourly = new ContractTypeIdentifier()
            {
                Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component",
            };
            // The rule is offered for three contracts, returned in the order standard, hourly,
            // identity.
            return new ContractTypeIdentifier[] { standard, hourly, identity };
        }
        public override IRule CreateRule(RuleConfig config)
        {
            // Each rule gets a text cache keyed by the rule resource base name, which is the same
            // domain the editors use.
            return new BreakMultipleRule(config, GetLocalizedTextCache(BreakMultipleRuleTxt.ResourceManager.BaseName));
        }
        protected override SimpleClientEditor GetConfigurationEditor()
        {
            BreakRuleEditor tempVar = new BreakRuleEditor();
            var result = tempVar.Create(UriEditor + "/Configuration", breakRuleIntervalEditor, breakMultipleRuleSettingEditor);
            result.DefaultTextDomain = BreakMultipleRuleTxt.ResourceManager.BaseName;
            // These lines dereference the child editors, so calling this before setup has created
            // them throws a NullReferenceException.
            breakRuleIntervalEditor.DefaultTextDomain = BreakMultipleRuleTxt.ResourceManager.BaseName;
            breakMultipleRuleSettingEditor.DefaultTextDomain = BreakMultipleRuleTxt.ResourceManager.BaseName;
            return result;
        }
    }
}
