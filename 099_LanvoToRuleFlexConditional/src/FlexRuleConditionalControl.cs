/*
 * Registers the conditional flex rule as a component. It names the rule, lists the contract
 * components it works with, supplies Swedish and English texts, builds the rule from a stored
 * configuration and assembles the configuration editor from four sub-editors. setup must run
 * before start and before GetConfigurationEditor, because it creates the sub-editors and client
 * interfaces that both use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using PRITANEX.Localization;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Flex.Base;
using LanvoTo.Rule.Base;
using System.Resources;

namespace LanvoTo.Rule.Flex.Conditional
{
	public class FlexRuleConditionalControl : RuleControlBase
	{
		/// <summary>
		/// Base URI; the component, editor and sub-editor URIs are all built by appending path
		/// segments to it.
		/// </summary>
		public static string URI = "LanvoTo.zalnebex.se/Rules/FlexConditional";
		public static string URIComponentControl = URI + "/Component";


		private SimpleClientEditor flexRuleIntervalEditor ;
		private SimpleClientInterface flexRuleIntervalInterface;

		private SimpleClientEditor flexRuleCancelationEditor ;
		private SimpleClientInterface flexRuleCancelationInterface;

		private SimpleClientEditor flexRuleSelectionEditor ;
		private SimpleClientInterface flexRuleSelectionInterface;

		private SimpleClientEditor paidByFlexEditor ;
		private SimpleClientInterface paidByFlexInterface;

		/// <summary>
		/// UriEditor is the component URI plus an editor segment, and setup and
		/// GetConfigurationEditor build every sub-editor URI from it.
		/// </summary>
		public FlexRuleConditionalControl() : base(URIComponentControl)
		{
			UriEditor = URIComponentControl + "/Editor";
		}

		/// <summary>
		/// Display name and URI that identify this rule type; the URI is the same component URI
		/// passed to the base constructor.
		/// </summary>
		public override RuleTypeIdentifier GetIdentifier()
		{
			return new RuleTypeIdentifier()
			{
				Name = "regel för datumstyrd Flex",
				Uri = URIComponentControl
			};
		}

		/// <summary>
		/// The sub-editors are created before base.setup and their client interfaces after it. Each
		/// interface is registered as a localized client interface and set up with the same master,
		/// manager and logging settings.
		/// </summary>
		public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
		{
			FlexRuleConditionalIntervalEditor flexEditorConditional = new FlexRuleConditionalIntervalEditor();
			flexRuleIntervalEditor = flexEditorConditional.Create(UriEditor + "/Configuration/Interval");


			FlexBaseRuleCancelationReasonsEditor flexCancelationEditorConditional = new FlexBaseRuleCancelationReasonsEditor();
			flexRuleCancelationEditor = flexCancelationEditorConditional.Create(UriEditor + "/Configuration/CancelationReasons");

			FlexBaseRuleSelectionReasonsEditor flexSelectionEditorConditional = new FlexBaseRuleSelectionReasonsEditor();
			flexRuleSelectionEditor = flexSelectionEditorConditional.Create(UriEditor + "/Configuration/SelectionReasons");

			FlexBaseRuleResultingIntervalsPaidByFlexEditor paidByFlexEditorConditional = new FlexBaseRuleResultingIntervalsPaidByFlexEditor();
			paidByFlexEditor = paidByFlexEditorConditional.Create(UriEditor + "/Configuration/PaidByFlex");

			base.setup(master, cm, logLevel, logMask);
			
			AddLocalizedClientInterface(flexRuleIntervalInterface = new SimpleClientInterface(master, this.flexRuleIntervalEditor));
			flexRuleIntervalInterface.setup(master, cm, logLevel, logMask);

			AddLocalizedClientInterface(flexRuleCancelationInterface = new SimpleClientInterface(master, this.flexRuleCancelationEditor));
			flexRuleCancelationInterface.setup(master, cm, logLevel, logMask);

			AddLocalizedClientInterface(flexRuleSelectionInterface = new SimpleClientInterface(master, this.flexRuleSelectionEditor));
			flexRuleSelectionInterface.setup(master, cm, logLevel, logMask);

			AddLocalizedClientInterface(paidByFlexInterface = new SimpleClientInterface(master, this.paidByFlexEditor));
			paidByFlexInterface.setup(master, cm, logLevel, logMask);
		}

		/// <summary>
		/// Yields this rule's texts and the shared enum texts for each of two languages, then
		/// everything the base control supplies.
		/// </summary>
		protected override IEnumerable<LanguageResource> GetLanguageResources()
		{
			yield return new LanguageResource()
			{
				Language = "sv-SE",
				ResourceManger = FlexConditionalRuleTxt.ResourceManager
			};
			yield return new LanguageResource()
			{
				Language = "sv-SE",
				ResourceManger = FlexBaseRuleEnumsTxt.ResourceManager
			};
			yield return new LanguageResource()
			{
				Language = "en-GB",
				ResourceManger = FlexConditionalRuleTxt.ResourceManager
			};
			yield return new LanguageResource()
			{
				Language = "en-GB",
				ResourceManger = FlexBaseRuleEnumsTxt.ResourceManager
			};
			foreach (LanguageResource lr in base.GetLanguageResources()) yield return lr;
		}

		/// <summary>
		/// Starts the base control first, then each sub-editor interface created in setup; the
		/// interface fields are null until setup has run.
		/// </summary>
		public override void start()
		{
			base.start();
			this.flexRuleIntervalInterface.start();
			this.flexRuleCancelationInterface.start();
			this.flexRuleSelectionInterface.start();
			this.paidByFlexInterface.start();
			
		}

		/// <summary>
		/// Contract components this rule may be combined with; two of the entries carry no display
		/// name.
		/// </summary>
		public override ContractTypeIdentifier[] Contracts()
		{
			return new ContractTypeIdentifier[]
				{
					new ContractTypeIdentifier() {Name = "Kontrakt - Standard", Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component"},
					new ContractTypeIdentifier() {Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component"},
					new ContractTypeIdentifier() {Name = "Kontrakt - Arbetstids förkortning", Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component"},
					new ContractTypeIdentifier() {Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component"}
				};
		}

		/// <summary>
		/// Each call builds a new rule instance from the given configuration, with a text cache for
		/// this rule's resource base name.
		/// </summary>
		public override IRule CreateRule(RuleConfig config)
		{
			return new FlexConditionalRule(config, GetLocalizedTextCache(FlexConditionalRuleTxt.ResourceManager.BaseName));
		}

		/// <summary>
		/// Points every sub-editor and the combined editor at this rule's resource base name so
		/// their labels resolve from its texts; the sub-editor fields are null until setup has run.
		/// </summary>
		protected override SimpleClientEditor GetConfigurationEditor()
		{
			FlexRuleConditionalEditor editor = new FlexRuleConditionalEditor();			
			flexRuleCancelationEditor.DefaultTextDomain = FlexConditionalRuleTxt.ResourceManager.BaseName;
			flexRuleIntervalEditor.DefaultTextDomain = FlexConditionalRuleTxt.ResourceManager.BaseName;
			flexRuleSelectionEditor.DefaultTextDomain = FlexConditionalRuleTxt.ResourceManager.BaseName;
			paidByFlexEditor.DefaultTextDomain = FlexConditionalRuleTxt.ResourceManager.BaseName;
			SimpleClientEditor configurationEditor = editor.Create(UriEditor + "/Configuration", flexRuleIntervalEditor, flexRuleCancelationEditor, flexRuleSelectionEditor, paidByFlexEditor);
			configurationEditor.DefaultTextDomain = FlexConditionalRuleTxt.ResourceManager.BaseName;
			return configurationEditor;
		}
	}
}
