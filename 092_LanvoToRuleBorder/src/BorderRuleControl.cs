/*
 * Registers the border rule as a component. It publishes the rule's identity and contract URIs,
 * creates BorderRule instances with a text cache built from the BorderRuleTxt resources, and
 * supplies the configuration editor. The editor URI is derived from the component URI in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Contracts;
using PRITANEX.Localization;
using LanvoTo.Rule.Base;
using LanvoTo.Items.Rubberband;
using Zalnebex.LanvoTo.ComponentBase;

namespace LanvoTo.Rule.Border
{
    public class BorderRuleControl : RuleControlBase
    {
        /// <summary>
        /// The static URIs are initialized before any instance exists, so the base constructor
        /// receives the full component URI.
        /// </summary>
        public BorderRuleControl() : base(URIComponentControl)
        {
            UriEditor = URIComponentControl + "/Editor";
        }
        /// <summary>
        /// URI must stay declared above URIComponentControl: static fields initialize in textual
        /// order, and reordering them would build the component URI from null, giving just
        /// "/Component".
        /// </summary>
        public static string URI = "LanvoTo.zalnebex.se/Rules/Border";

        public static string URIComponentControl = URI + "/Component";

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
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
            return new RuleTypeIdentifier()
            {
                Name = "regel för Avstämning",
                Uri = URIComponentControl
            };
        }

        /// <summary>
        /// Returns a new array of four contract identifiers on each call.
        /// </summary>
        public override ContractTypeIdentifier[] Contracts()
        {            
            return new[] {
                new ContractTypeIdentifier(){Uri =  "LanvoTo.zalnebex.se/Contracts/Standard/Component"},                                                          
                new ContractTypeIdentifier(){Uri =  "LanvoTo.zalnebex.se/Contracts/Identity/Component"},                                                          
                new ContractTypeIdentifier(){Uri =  "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component"},       
                new ContractTypeIdentifier(){Uri =  "LanvoTo.zalnebex.se/Contracts/Hourly/Component"},       
            };
        }

        public override IRule CreateRule(RuleConfig config)
        {

            // The text cache is keyed by the same resource base name that GetLanguageResources and
            // the editor's DefaultTextDomain use.
            return new BorderRule(config, GetLocalizedTextCache(BorderRuleTxt.ResourceManager.BaseName));
        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // Both cultures map to the same resource manager, and the rule's own entries are
            // yielded before the base class's.
            yield return new LanguageResource() { Language = "sv-SE", ResourceManger = BorderRuleTxt.ResourceManager };
            yield return new LanguageResource() { Language = "en-GB", ResourceManger = BorderRuleTxt.ResourceManager };

            foreach (var item in base.GetLanguageResources())
            {
                yield return item;
            }

            yield break;
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            var e = new BorderRuleEditor();
            var item = e.Create(UriEditor + "/Configuration", timeBankRuleIntervalEditor);
            // Makes the border resources the default text domain for the editor's TextId entries.
            item.DefaultTextDomain = BorderRuleTxt.ResourceManager.BaseName;
            return item;

        }
        SimpleClientEditor timeBankRuleIntervalEditor;
    }
}
