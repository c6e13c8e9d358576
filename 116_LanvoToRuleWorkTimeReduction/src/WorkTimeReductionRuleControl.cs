/*
 * Registers the work time reduction rule with the rule host. It gives the rule's identifier and
 * URI, its language resources, and the contracts it declares. It also creates rule instances and
 * builds the configuration editor. Every URI it hands out extends the same base URI with a path
 * suffix.
 */
using System;
using System.Collections.Generic;

using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.WorkTimeReduction
{
    public class WorkTimeReductionRuleControl : RuleControlBase
    {
        public static string URI = "LanvoTo.zalnebex.se/Rules/WorkTimeReduction";
        /// <summary>
        /// The identifier, the base constructor and the editor URI all derive from this component
        /// URI.
        /// </summary>
        public static string URIComponentControl = URI + "/Component";

        public WorkTimeReductionRuleControl()
            : base(URIComponentControl)
        {
            UriEditor = URIComponentControl + "/Editor";
        }

        public override RuleTypeIdentifier GetIdentifier()
        {
            // Pairs a fixed Swedish display name with the component URI.
            var identifier = new RuleTypeIdentifier
            {
                Name = "regel för Arbetstidsförkortning",
                Uri = URIComponentControl
            };

            return identifier;
        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // Both languages point at the same resource manager, so localization depends on that
            // manager's culture resources.
            yield return new LanguageResource() {Language = "sv-SE", ResourceManger = WorkTimeReductionRuleTxt.ResourceManager};
            yield return new LanguageResource() {Language = "en-GB", ResourceManger = WorkTimeReductionRuleTxt.ResourceManager};

            // The rule's own resources are yielded before the base class's resources.
            foreach (var languageResource in base.GetLanguageResources())
                yield return languageResource;
        }

        public override ContractTypeIdentifier[] Contracts()
        {
            return new[]
                {
                    new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component" },
                    new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component" },
                    new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component" },
                    new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component" },
                };
        }

        public override IRule CreateRule(RuleConfig config)
        {
            // Each call builds a new rule with a text cache for this rule's resource base name.
            return new WorkTimeReductionRule(config, GetLocalizedTextCache(WorkTimeReductionRuleTxt.ResourceManager.BaseName));
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            WorkTimeReductionRuleEditor ruleEditor = new WorkTimeReductionRuleEditor();
            SimpleClientEditor editor = ruleEditor.Create(UriEditor + "/Configuration");
            // Points the editor's default text lookups at this rule's resources.
            editor.DefaultTextDomain = WorkTimeReductionRuleTxt.ResourceManager.BaseName;
            return editor;
        }
    }
}
