/*
 * Registers the scheduled flex rule type with the component framework. It names the rule, lists
 * the contract types it applies to, and creates FlexScheduledRule instances with a localized text
 * cache. It also builds the configuration editor. In setup it creates three sub-editors, for
 * cancelation reasons, selection reasons and intervals paid by flex, and gives each its own client
 * interface. GetConfigurationEditor later embeds the three sub-editors in the main editor. setup
 * must run before start and GetConfigurationEditor, because both use the fields it fills.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.Rule.Flex.Base;

namespace LanvoTo.Rule.Flex.Scheduled
{
	public class FlexScheduledRuleControl : RuleControlBase
	{
		/// <summary>
		/// URIComponentControl is computed once, when the type is initialized, so a later change to
		/// URI does not update it.
		/// </summary>
		public static string URI = "LanvoTo.zalnebex.se/Rules/Flex.Scheduled";
		public static string URIComponentControl = URI + "/Component";

		SimpleClientEditor flexRuleCancelationEditor;
		SimpleClientInterface flexRuleCancelationInterface;
		SimpleClientEditor flexRuleSelectionEditor;
		SimpleClientInterface flexRuleSelectionInterface;
		SimpleClientEditor paidByFlexEditor;
		SimpleClientInterface paidByFlexInterface;

		public FlexScheduledRuleControl()
			: base(URIComponentControl)
		{
			// The editor paths built in setup and GetConfigurationEditor all sit under this path.
			UriEditor = URIComponentControl + "/Editor";
		}

		public override LanvoTo.Contracts.RuleTypeIdentifier GetIdentifier()
		{
			return new LanvoTo.Contracts.RuleTypeIdentifier { Name = "regel för Schemalagdflex", Uri = URIComponentControl };
		}

		public override void setup(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
		{
			// Each sub-editor path lies under the same /Configuration path that
			// GetConfigurationEditor gives the main editor.
			flexRuleCancelationEditor = new FlexBaseRuleCancelationReasonsEditor().Create(UriEditor + "/Configuration/CancelationReasons");
			flexRuleSelectionEditor = new FlexBaseRuleSelectionReasonsEditor().Create(UriEditor + "/Configuration/SelectionReasons");
			paidByFlexEditor = new FlexBaseRuleResultingIntervalsPaidByFlexEditor().Create(UriEditor + "/Configuration/PaidByFlex");

			base.setup(master, cm, logLevel, logMask);

			// Each sub-editor gets a localized client interface, set up with the same master,
			// manager and log settings as this control. start later starts all three.
			AddLocalizedClientInterface(flexRuleCancelationInterface = new SimpleClientInterface(master, flexRuleCancelationEditor));
			flexRuleCancelationInterface.setup(master, cm, logLevel, logMask);

			AddLocalizedClientInterface(flexRuleSelectionInterface = new SimpleClientInterface(master, flexRuleSelectionEditor));
			flexRuleSelectionInterface.setup(master, cm, logLevel, logMask);


			AddLocalizedClientInterface(paidByFlexInterface = new SimpleClientInterface(master, paidByFlexEditor));
			paidByFlexInterface.setup(master, cm, logLevel, logMask);
		}

		protected override IEnumerable<LanguageResource> GetLanguageResources()
		{
			// Both languages use the same resource manager, and the base class's resources are
			// yielded after this rule's own.
			yield return new LanguageResource { Language = "sv-SE", ResourceManger = FlexScheduledRuleTxt.ResourceManager };
			yield return new LanguageResource { Language = "en-GB", ResourceManger = FlexScheduledRuleTxt.ResourceManager };
			foreach (var lr in base.GetLanguageResources())
				yield return lr;
		}

		public override void start()
		{
			// The base starts first, then the three sub-editor interfaces. Calling start before
			// setup fails, because those fields are still null.
			base.start();
			flexRuleCancelationInterface.start();
			flexRuleSelectionInterface.start();
			paidByFlexInterface.start();
		}

		public override ContractTypeIdentifier[] Contracts()
		{
			// These are the contract types this rule can be attached to. Two of the entries carry
			// no Name.
			return new ContractTypeIdentifier[]
			{
				new ContractTypeIdentifier()
				{ Name = "Kontrakt - Standard", Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component" },

				new ContractTypeIdentifier(){ Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component" },
				new ContractTypeIdentifier()
				{ Name = "Kontrakt - Arbetstids förkortning", Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component" },
				new ContractTypeIdentifier(){ Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component" }
			};
		}

		public override IRule CreateRule(RuleConfig config)
		{
			// The text cache is keyed by the same resource base name that GetConfigurationEditor
			// sets as the editors' DefaultTextDomain.
			return new FlexScheduledRule(config, GetLocalizedTextCache(FlexScheduledRuleTxt.ResourceManager.BaseName));
		}

		protected override SimpleClientEditor GetConfigurationEditor()
		{
			var configurationEditor = new FlexScheduledRuleEditor();
			// The sub-editors get the rule's text domain before they are passed as children to the
			// main editor, which is created under /Configuration and given the same domain.
			flexRuleCancelationEditor.DefaultTextDomain = FlexScheduledRuleTxt.ResourceManager.BaseName;
			flexRuleSelectionEditor.DefaultTextDomain = FlexScheduledRuleTxt.ResourceManager.BaseName;
			paidByFlexEditor.DefaultTextDomain = FlexScheduledRuleTxt.ResourceManager.BaseName;

			var ret = configurationEditor.Create(UriEditor + "/Configuration", flexRuleCancelationEditor, flexRuleSelectionEditor, paidByFlexEditor);
			ret.DefaultTextDomain = FlexScheduledRuleTxt.ResourceManager.BaseName;
			return ret;
		}
	}
}
