/*
 * Registers the part-time overtime rule as a component. It supplies the rule's identifier, the
 * contract URIs it applies to, its language resources and a configuration editor, and creates a
 * PartTimeOvertimeRule for each RuleConfig passed to CreateRule. The component URI, the editor URI
 * and the editor's configuration URI are all built from the static URI by appending path segments.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using LanvoTo.Items.Rubberband;
using PRITANEX.Localization;

namespace LanvoTo.Rule.PartTimeOvertime
{
    public class PartTimeOvertimeRuleControl : RuleControlBase
    {
        /// <summary>
        /// URIComponentControl is URI with /Component appended, and the constructor appends /Editor
        /// to it for UriEditor.
        /// </summary>
        public static String URI = "LanvoTo.zalnebex.se/Rules/PartTimeOvertime";
        public static String URIComponentControl = URI + "/Component";

        public PartTimeOvertimeRuleControl() : base(URIComponentControl) 
        {
            UriEditor = URIComponentControl + "/Editor";
        }

        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier() 
            { 
                Name = "regel för mertid", 
                Uri = URIComponentControl,
            };
        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, UInt64 logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }


        /// <summary>
        /// The Swedish and English entries use the same ResourceManager, and the base class
        /// resources follow them. Being an iterator, nothing here runs until the sequence is
        /// enumerated.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource()               //SWEDISH
            {
                Language = "sv-SE",
                ResourceManger = PartTimeOvertimeRuleTxt.ResourceManager
            };
            yield return new LanguageResource()               //ENGLISH
            {
                Language = "en-GB",
                ResourceManger = PartTimeOvertimeRuleTxt.ResourceManager
            };
            foreach (LanguageResource item in GetBaseLanguages())
            {
                yield return item;
            }
        }

        /// <summary>
        /// Lets the iterator above reach the base implementation through an ordinary method instead
        /// of a base access inside its body.
        /// </summary>
        private IEnumerable<LanguageResource> GetBaseLanguages()
        {
            return base.GetLanguageResources();
        }

        public override void start()
        {
            base.start();
        }


        /// <summary>
        /// The rule is offered for three contract types, each identified by its component URI.
        /// </summary>
        public override ContractTypeIdentifier[] Contracts()
        {
            return new ContractTypeIdentifier[]
            {
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component" },
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component" },
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component" }
            };
        }

        /// <summary>
        /// Each call builds a new rule with a text cache taken from the base class for this rule's
        /// resource base name.
        /// </summary>
        public override IRule CreateRule(RuleConfig config)
        {
            return new PartTimeOvertimeRule(config, base.GetLocalizedTextCache(PartTimeOvertimeRuleTxt.ResourceManager.BaseName));
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            PartTimeOvertimeRuleEditor editor = new PartTimeOvertimeRuleEditor();

            // The editor is created under UriEditor plus /Configuration and draws its texts from
            // the same resource base name as the rule's text cache.
            SimpleClientEditor rule = editor.Create(UriEditor + "/Configuration");
            rule.DefaultTextDomain = PartTimeOvertimeRuleTxt.ResourceManager.BaseName;
            return rule;
        }
    }
}
