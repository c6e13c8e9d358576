/*
 * Registers the time-generating rule as a component. It publishes the rule's URIs, language
 * resources, configuration editor, display identifier and contract types, and it creates rule
 * instances. The editor URIs are all built from URIComponentControl. One resource manager's
 * BaseName serves both as the editor's text domain and as the key for the rule's localized text
 * cache.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.DateSet;

using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;

using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.TimeGenerating
{
    class TimeGeneratingRuleControl : RuleControlBase
    {
        /// <summary>
        /// URIComponentControl appends "/Component". The constructor appends "/Editor" to that to
        /// get UriEditor, and GetConfigurationEditor appends "/Configuration" to UriEditor.
        /// </summary>
        public static String URI = "LanvoTo.zalnebex.se/Rules/TimeGeneratingRule";
        public static String URIComponentControl = URI + "/Component";

        public TimeGeneratingRuleControl()
            : base(URIComponentControl) // Gemsamt publica uri för kontroll och editor
        {
            UriEditor = URIComponentControl + "/Editor";
        }

        // IComponent Members
        #region IComponent Members

        // start and stop
        #region BackgroundWork

        // setup
        public override void setup(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        /// <summary>
        /// Yields sv-SE and then en-GB, both backed by the same TimeGeneratingRuleTxt resource
        /// manager, followed by whatever the base class yields. Being an iterator, nothing runs
        /// until it is enumerated.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource()
            {
                Language = "sv-SE",
                ResourceManger = TimeGeneratingRuleTxt.ResourceManager
            };
            yield return new LanguageResource()
            {
                Language = "en-GB",
                ResourceManger = TimeGeneratingRuleTxt.ResourceManager
            };
            foreach (LanguageResource languageResource in base.GetLanguageResources())
            {
                yield return languageResource;
            }
        }

        protected override bool IsRuleConfigurationNeeded()
        {
            return false;
        }

        // start
        public override void start()
        {
            base.start();
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {

            TimeGeneratingRuleEditor editor = new TimeGeneratingRuleEditor();
            SimpleClientEditor result = editor.Create(UriEditor + "/Configuration");
            result.DefaultTextDomain = TimeGeneratingRuleTxt.ResourceManager.BaseName;
            return result;
        }

        #endregion
        #endregion

        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier() { Name = "regel för generering av tid", Uri = TimeGeneratingRuleControl.URIComponentControl };
        }

        /// <summary>
        /// Declares the four contract types, by component URI, that this rule type is tied to.
        /// </summary>
        public override ContractTypeIdentifier[] Contracts()
        {
            return new ContractTypeIdentifier[]
            { 
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component" },
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component" },
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component" },
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component" }
            };
        }

        public override IRule CreateRule(RuleConfig config)
        {
            // Each call builds a new rule from the given config. Its text cache is looked up by
            // the same BaseName used as the editor's text domain.
            return new TimeGeneratingRule(config, GetLocalizedTextCache(TimeGeneratingRuleTxt.ResourceManager.BaseName));
        }

    }
}
