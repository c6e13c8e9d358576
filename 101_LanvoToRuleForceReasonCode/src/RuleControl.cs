/*
 * Describes the forced reason code rule to the hosting rule framework. It supplies the rule's
 * identifying URIs, the contract types it lists, its localization resources and its configuration
 * editor. CreateRule builds a ForceReasonCodeRule with a text cache taken from the rule's own
 * resource manager.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using System.Resources;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.Force.ReasonCode
{
    public class RuleControl : RuleControlBase
    {
        public static string URI = "LanvoTo.zalnebex.se/Rules/Force.ReasonCode";
        public static string URIComponentControl = URI + "/Component";

        public RuleControl() : base(URIComponentControl)
        {
            // The editor URI is set in the constructor after the base receives the component URI,
            // and GetConfigurationEditor extends it with a configuration suffix.
            UriEditor = URIComponentControl + "/Editor";
        }

        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier()
            {
                Name = "regel för Tvingad orsakskod",
                Uri = URIComponentControl
            };
        }

        /// <summary>
        /// Four contract type identifiers are returned in a fixed order.
        /// </summary>
        public override ContractTypeIdentifier[] Contracts()
        {
            return new[]
            {
              new ContractTypeIdentifier()
                {
                    Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component"
                },
                new ContractTypeIdentifier()
                {
                    Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component"
                },
                new ContractTypeIdentifier()
                {
                    Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component"
                },
                new ContractTypeIdentifier()
                {
                    Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component"
                }
            };
        }

        /// <summary>
        /// Returning false tells the base that this rule needs no configuration.
        /// </summary>
        protected override bool IsRuleConfigurationNeeded()
        {
            return false;
        }

        public override IRule CreateRule(RuleConfig config)
        {
            return new ForceReasonCodeRule(config, GetLocalizedTextCache(ForceReasonCodeRuleTxt.ResourceManager.BaseName));
        }

        /// <summary>
        /// Both languages use the same resource manager, and the base class's resources follow
        /// after them.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource() { Language = "sv-SE", ResourceManger = ForceReasonCodeRuleTxt.ResourceManager };
            yield return new LanguageResource() { Language = "en-GB", ResourceManger = ForceReasonCodeRuleTxt.ResourceManager };

            foreach ( var item in base.GetLanguageResources() )
                yield return item;
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            var rm = new RuleEditor();
            var editor = rm.Create(UriEditor + "/Configuration");
            // The default text domain matches the base name used for the rule's text cache, so the
            // editor and the rule resolve texts from the same resources.
            editor.DefaultTextDomain = ForceReasonCodeRuleTxt.ResourceManager.BaseName;

            return editor;
        }

    }
}
