/*
 * Registers the on-call rule as a component: it publishes the rule's URI and display name, the
 * contract components it applies to, its localized text and its configuration editors, and creates
 * OnCallRule instances from a rule config. setup must run before start and GetConfigurationEditor,
 * because it creates the two sub-editors and their client interfaces that those methods use. The
 * sub-editors are built before base.setup, while the client interfaces are added and set up after
 * it.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Items.Rubberband;
using Zalnebex.LanvoTo.ComponentBase;

namespace LanvoTo.Rule.OnCall
{
    public class OnCallRuleControl : RuleControlBase
    {
        /// <summary>
        /// The component URI and all editor URIs below are derived from this base.
        /// </summary>
        public static String URI = "LanvoTo.zalnebex.se/Rules/OnCall";
        public static String URIComponentControl = URI + "/Component";

        private SimpleClientEditor onCallRuleIntervalEditor;

        private SimpleClientInterface onCallRuleIntervalInterface;

        private SimpleClientEditor onCallRuleQualifyingIntervalEditor;

        private SimpleClientInterface onCallRuleQualifyingIntervalInterface;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanvoTo.Rule.OnCall.OnCallRuleControl"/> class.
        /// </summary>
        public OnCallRuleControl()
            : base(OnCallRuleControl.URIComponentControl)
        {
            // Assigns a static member of RuleControlBase, so the value is shared by every control
            // deriving from it; setup and GetConfigurationEditor build editor URIs from it.
            RuleControlBase.UriEditor = OnCallRuleControl.URIComponentControl + "/Editor";
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier
            {
                Name = "regel för Beredskap",
                Uri = OnCallRuleControl.URIComponentControl,
            };
        }

        /// <summary>
        /// Setup the specified master, component manager, log level and log mask.
        /// </summary>
        /// <param name="master">Master.</param>
        /// <param name="cm">Component manager.</param>
        /// <param name="logLevel">Log level.</param>
        /// <param name="logMask">Log mask.</param>
        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, UInt64 logMask)
        {
            // Setup all interfaces that we have.
            OnCallRuleIntervalEditor intervalEditor = new OnCallRuleIntervalEditor();
            // Sub-editor URIs sit under the editor's Configuration path, which the main editor in
            // GetConfigurationEditor uses itself.
            this.onCallRuleIntervalEditor = intervalEditor.Create(RuleControlBase.UriEditor + "/Configuration/Interval");

            OnCallRuleQuilifyingIntervalEditor qualifyingIntervalEditor = new OnCallRuleQuilifyingIntervalEditor();
            this.onCallRuleQualifyingIntervalEditor = qualifyingIntervalEditor.Create(RuleControlBase.UriEditor + "/Configuration/Qualifying.Interval");

            base.setup(master, cm, logLevel, logMask);

            // Each interface wraps its sub-editor, is registered with the base for localization,
            // then set up with the same master and logging settings.
            base.AddLocalizedClientInterface(this.onCallRuleIntervalInterface = new SimpleClientInterface(master, this.onCallRuleIntervalEditor));
            this.onCallRuleIntervalInterface.setup(master, cm, logLevel, logMask);

            base.AddLocalizedClientInterface(this.onCallRuleQualifyingIntervalInterface = new SimpleClientInterface(master, this.onCallRuleQualifyingIntervalEditor));
            this.onCallRuleQualifyingIntervalInterface.setup(master, cm, logLevel, logMask);
            

        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {

            // Both entries share the resource manager of OnCallRuleTxt and differ only in the
            // Language tag; the base's resources are yielded after them.
            LanguageResource languageResource_sv_SE = new LanguageResource { Language = "sv-SE", ResourceManger = OnCallRuleTxt.ResourceManager };
            yield return languageResource_sv_SE;

            LanguageResource languageResource_en_GB = new LanguageResource { Language = "en-GB", ResourceManger = OnCallRuleTxt.ResourceManager };
            yield return languageResource_en_GB;


            foreach (LanguageResource resource in base.GetLanguageResources())
            {
                yield return resource;
            }
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        public override void start()
        {
            // The base starts first, then both interfaces; calling this before setup would find
            // the interface fields still null.
            base.start();

            this.onCallRuleIntervalInterface.start();
            this.onCallRuleQualifyingIntervalInterface.start();
        }

        /// <summary>
        /// Contracts this instance.
        /// </summary>
        public override ContractTypeIdentifier[] Contracts()
        {
            // The rule is offered for these three contract components, matched by URI.
            return new ContractTypeIdentifier[] 
                {
                    new ContractTypeIdentifier
                    {
                        Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component"
                    },
                    new ContractTypeIdentifier
                    {
                        Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component"
                    },
                    new ContractTypeIdentifier
                    {
                        Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component"
                    },
                    
                };
        }

        /// <summary>
        /// Creates the rule.
        /// </summary>
        /// <returns>The rule.</returns>
        /// <param name="config">Config.</param>
        public override IRule CreateRule(RuleConfig config)
        {
            // The text cache is looked up by the resource manager's base name, the same text
            // domain the editors are given.
            return new OnCallRule(config, this.GetLocalizedTextCache(OnCallRuleTxt.ResourceManager.BaseName));
        }

        /// <summary>
        /// Gets the configuration editor.
        /// </summary>
        /// <returns>The configuration editor.</returns>
        protected override SimpleClientEditor GetConfigurationEditor()
        {
            OnCallRuleEditor ruleEditor = new OnCallRuleEditor();

            // The sub-editors get the rule's text domain before being passed to the main editor,
            // which gets it too.
            this.onCallRuleIntervalEditor.DefaultTextDomain = OnCallRuleTxt.ResourceManager.BaseName;
            this.onCallRuleQualifyingIntervalEditor.DefaultTextDomain = OnCallRuleTxt.ResourceManager.BaseName;

            SimpleClientEditor simpleClientEditor = ruleEditor.Create(RuleControlBase.UriEditor + "/Configuration", this.onCallRuleIntervalEditor, this.onCallRuleQualifyingIntervalEditor);
            simpleClientEditor.DefaultTextDomain = OnCallRuleTxt.ResourceManager.BaseName;

            return simpleClientEditor;

        }
    }
}
