/*
 * Registers the automatic attest rule type with the rule framework. It names the type and its
 * URIs, lists the contracts it applies to, supplies its language resources, and builds both rule
 * instances and the configuration editor. setup creates the interval child editor first.
 * GetConfigurationEditor later nests that editor under the configuration editor, so setup must run
 * before the configuration editor is requested.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using PRITANEX.Shared.Items;
using System.ComponentModel;
using System.Resources;
using Zalnebex.LanvoTo.ComponentBase;
using Zalnebex.LanvoTo.Component;
using static Zalnebex.LanvoTo.Component.LogObject;

namespace LanvoTo.Rule.Automatic.Attest
{
    public class AutoAttestRuleControl : RuleControlBase
    {
		/// <summary>
		/// Base URI. The component, editor, configuration and interval editor URIs are all built by
		/// appending path segments to it, so changing it moves all of them.
		/// </summary>
		public static string URI = "LanvoTo.zalnebex.se/Rules/Automatic.Attest";
        public static string URIComponentControl = URI + "/Component";

		private SimpleClientEditor intervalRuleEditor;
		private SimpleClientInterface intervalRuleInterface;



		public AutoAttestRuleControl()
            : base(AutoAttestRuleControl.URIComponentControl)
        {
            // UriEditor is assigned through the class name, so every instance writes the same
            // shared value. It becomes URIComponentControl plus "/Editor".
            AutoAttestRuleControl.UriEditor = AutoAttestRuleControl.URIComponentControl + "/Editor";
        }


        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier()
            {
                Name = "regel för avvikelseattest",
                Uri = AutoAttestRuleControl.URIComponentControl
            };
        }

		/// <summary>
		/// GetConfigurationEditor passes intervalRuleEditor in as a child editor, so this field
		/// must be set before that method runs. That is why it is created here, ahead of
		/// base.setup.
		/// </summary>
		public override void setup(IMaster master, IComponentManager cm, Level logLevel, ulong logMask)
		{
            IntervalRuleEditor ire = new IntervalRuleEditor();
			// The path resolves to URI + "/Component/Editor/Configuration/AttestInterval". That is
			// one level below the configuration editor URI used in GetConfigurationEditor.
			intervalRuleEditor = ire.Create(AutoAttestRuleControl.UriEditor + "/Configuration/AttestInterval");

			base.setup(master, cm, logLevel, logMask);

			// The interface wraps the interval editor and is set up with the same master,
			// component manager and log settings as this control.
			intervalRuleInterface = new SimpleClientInterface(master, intervalRuleEditor);
			intervalRuleInterface.setup(master, cm, logLevel, logMask);
		}

		protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // The same resource manager is registered for both languages. The enum texts follow,
            // and the base class resources are yielded last.
            yield return new LanguageResource { Language = "sv-SE", ResourceManger = AutomaticAttestRuleTxt.ResourceManager };
            yield return new LanguageResource { Language = "en-GB", ResourceManger = AutomaticAttestRuleTxt.ResourceManager };

			yield return new LanguageResource { Language = "sv-SE", ResourceManger = AutomaticAttestRuleEnumsTxt.ResourceManager };
			yield return new LanguageResource { Language = "en-GB", ResourceManger = AutomaticAttestRuleEnumsTxt.ResourceManager };

            foreach (var resource in base.GetLanguageResources())
            {
                yield return resource;
            }
        }

        public override ContractTypeIdentifier[] Contracts()
        {
            return new ContractTypeIdentifier[] {
				new ContractTypeIdentifier{Uri="LanvoTo.zalnebex.se/Contracts/Standard/Component"},
				new ContractTypeIdentifier{Uri="LanvoTo.zalnebex.se/Contracts/Identity/Component"},
                new ContractTypeIdentifier{Uri="LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component"},
				new ContractTypeIdentifier{Uri="LanvoTo.zalnebex.se/Contracts/Hourly/Component"}

			};
        }

        public override IRule CreateRule(RuleConfig config)
        {
            // A new rule is built on each call. Its text cache is looked up by the resource base
            // name, which is the same name later used as the editor's DefaultTextDomain.
            return new AutomaticAttestRule(config, this.GetLocalizedTextCache(AutomaticAttestRuleTxt.ResourceManager.BaseName));
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            AutomaticAttestRuleEditor ctr = new AutomaticAttestRuleEditor();
            var editor = ctr.Create(AutoAttestRuleControl.UriEditor + "/Configuration", intervalRuleEditor);
            editor.DefaultTextDomain = AutomaticAttestRuleTxt.ResourceManager.BaseName;
            return editor;
        }

        protected override bool IsRuleConfigurationNeeded()
        {
            return false;
        }
	}
}
