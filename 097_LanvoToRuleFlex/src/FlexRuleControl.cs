/*
 * Defines the Flex rule type as a component. setup builds four configuration sub-editors under
 * UriEditor, wraps each in a localized client interface, and start launches those interfaces after
 * the base component. GetConfigurationEditor then nests the same four editor objects inside one
 * FlexRuleEditor. Both start and GetConfigurationEditor read fields that setup fills, so setup
 * must run first. The class also supplies Swedish and English text resources, lists the contract
 * types the rule accepts, and creates FlexRule instances from a configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zalnebex.LanvoTo;
using ComponentBase = Zalnebex.LanvoTo.ComponentBase;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Rule.Base;
using LanvoTo.Rule.Flex.Base;

namespace LanvoTo.Rule.Flex {
	public class FlexRuleControl : RuleControlBase {
		/// <summary>
		/// Component URIs are built by appending path segments. For example, the editor URI is URI
		/// + "/Component/Editor", and each sub-editor adds a "/Configuration/..." segment to that.
		/// </summary>
		public static string URI = "LanvoTo.zalnebex.se/Rules/Flex";
		public static string URIComponentControl = URI + "/Component";
		public FlexRuleControl() : base(URIComponentControl) {
			// UriEditor is assigned here, after the base constructor has run, so it is already set
			// when setup builds the sub-editor paths from it.
			UriEditor = URIComponentControl + "/Editor";
		}
		override public Contracts.RuleTypeIdentifier GetIdentifier() {
			return new Contracts.RuleTypeIdentifier(){ Name="regel för Flex", Uri=URIComponentControl};
		}
		private LanvoTo.Items.Rubberband.SimpleClientEditor flexRuleIntervalEditor;
		private LanvoTo.Items.Rubberband.SimpleClientInterface flexRuleIntervalInterface;
		private LanvoTo.Items.Rubberband.SimpleClientEditor flexRuleCancelationEditor;
		private LanvoTo.Items.Rubberband.SimpleClientInterface flexRuleCancelationInterface;
		private LanvoTo.Items.Rubberband.SimpleClientEditor flexRuleSelectionEditor;
		private LanvoTo.Items.Rubberband.SimpleClientInterface flexRuleSelectionInterface;
		private LanvoTo.Items.Rubberband.SimpleClientEditor paidByFlexEditor;
		private LanvoTo.Items.Rubberband.SimpleClientInterface paidByFlexInterface;
		/// <summary>
		/// The four editors are created before base.setup and their client interfaces after it.
		/// Each interface is registered and then given its own setup call with the same master,
		/// component manager and log settings.
		/// </summary>
		override public void setup(Zalnebex.LanvoTo.Component.IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask) {
			FlexRuleIntervalEditor fre = new FlexRuleIntervalEditor();
			flexRuleIntervalEditor = fre.Create(UriEditor + "/Configuration/Interval");
			FlexBaseRuleCancelationReasonsEditor frc = new FlexBaseRuleCancelationReasonsEditor();
			flexRuleCancelationEditor = frc.Create(UriEditor + "/Configuration/CancelationReasons");
			FlexBaseRuleSelectionReasonsEditor frs = new FlexBaseRuleSelectionReasonsEditor();
			flexRuleSelectionEditor = frs.Create(UriEditor + "/Configuration/SelectionReasons");
			FlexBaseRuleResultingIntervalsPaidByFlexEditor frp = new FlexBaseRuleResultingIntervalsPaidByFlexEditor();
			paidByFlexEditor = frp.Create(UriEditor + "/Configuration/PaidByFlex");
			base.setup(master, cm, logLevel, logMask);
			this.AddLocalizedClientInterface(flexRuleIntervalInterface = new LanvoTo.Items.Rubberband.SimpleClientInterface(master, flexRuleIntervalEditor));
			flexRuleIntervalInterface.setup(master, cm, logLevel, logMask);
			this.AddLocalizedClientInterface(flexRuleCancelationInterface = new LanvoTo.Items.Rubberband.SimpleClientInterface(master, flexRuleCancelationEditor));
			flexRuleCancelationInterface.setup(master, cm, logLevel, logMask);
			this.AddLocalizedClientInterface(flexRuleSelectionInterface = new LanvoTo.Items.Rubberband.SimpleClientInterface(master, flexRuleSelectionEditor));
			flexRuleSelectionInterface.setup(master, cm, logLevel, logMask);
			this.AddLocalizedClientInterface(paidByFlexInterface = new LanvoTo.Items.Rubberband.SimpleClientInterface(master, paidByFlexEditor));
			paidByFlexInterface.setup(master, cm, logLevel, logMask);
		}
 		/// <summary>
 		/// Yields this rule's own texts and the shared Flex enum texts for sv-SE and for en-GB,
 		/// four entries in all. Whatever the base class yields is appended afterwards, so the local
 		/// resources come first in the sequence.
 		/// </summary>
 		protected override IEnumerable<ComponentBase.LanguageResource> GetLanguageResources() {
			yield return new ComponentBase.LanguageResource() {
 				Language = "sv-SE",
 				ResourceManger = FlexRuleTxt.ResourceManager,
 			};
			yield return new ComponentBase.LanguageResource() {
 				Language = "sv-SE",
 				ResourceManger = Base.FlexBaseRuleEnumsTxt.ResourceManager,
 			};
			yield return new ComponentBase.LanguageResource() {
 				Language = "en-GB",
 				ResourceManger = FlexRuleTxt.ResourceManager,
 			};
			yield return new ComponentBase.LanguageResource() {
 				Language = "en-GB",
 				ResourceManger = Base.FlexBaseRuleEnumsTxt.ResourceManager,
 			};
			foreach (var lr in base.GetLanguageResources()) yield return lr;
		}
		/// <summary>
		/// The base component starts first, then the four interfaces in the order setup created
		/// them. If this runs before setup, the interface fields are still null and the calls throw
		/// NullReferenceException.
		/// </summary>
		override public void start() {
 			base.start();
			flexRuleIntervalInterface.start();
			flexRuleCancelationInterface.start();
			flexRuleSelectionInterface.start();
			paidByFlexInterface.start();
		}
		/// <summary>
		/// Builds a new array of four contract identifiers on each call. Two of the four have no
		/// Name set.
		/// </summary>
		override public Contracts.ContractTypeIdentifier[] Contracts() {
			return new Contracts.ContractTypeIdentifier[]{
				new Contracts.ContractTypeIdentifier(){ Name="Kontrakt - Standard", Uri="LanvoTo.zalnebex.se/Contracts/Standard/Component"}, 
				new Contracts.ContractTypeIdentifier(){ Uri="LanvoTo.zalnebex.se/Contracts/Identity/Component"},
				new Contracts.ContractTypeIdentifier(){ Name="Kontrakt - Arbetstids förkortning", Uri="LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component"},
				new Contracts.ContractTypeIdentifier(){ Uri="LanvoTo.zalnebex.se/Contracts/Hourly/Component"}
			};
		}
		/// <summary>
		/// The new rule receives the localized text cache keyed by FlexRuleTxt's resource base
		/// name, which is the same text domain the editors default to.
		/// </summary>
		override public Contracts.IRule CreateRule(Contracts.RuleConfig config) {
			return new FlexRule(config, GetLocalizedTextCache(FlexRuleTxt.ResourceManager.BaseName));
		}
 		/// <summary>
 		/// Sets every sub-editor's default text domain before composing them, and gives the
 		/// composite the same domain. These are the same editor objects wrapped by the client
 		/// interfaces in setup, so the change also reaches them.
 		/// </summary>
 		override protected Items.Rubberband.SimpleClientEditor GetConfigurationEditor() {
			FlexRuleEditor i = new FlexRuleEditor();
			flexRuleCancelationEditor.DefaultTextDomain = FlexRuleTxt.ResourceManager.BaseName;
			flexRuleIntervalEditor.DefaultTextDomain = FlexRuleTxt.ResourceManager.BaseName;
			flexRuleSelectionEditor.DefaultTextDomain = FlexRuleTxt.ResourceManager.BaseName;
			paidByFlexEditor.DefaultTextDomain = FlexRuleTxt.ResourceManager.BaseName;
			Items.Rubberband.SimpleClientEditor cim = i.Create(UriEditor + "/Configuration", flexRuleIntervalEditor, flexRuleCancelationEditor, flexRuleSelectionEditor, paidByFlexEditor);
			cim.DefaultTextDomain = FlexRuleTxt.ResourceManager.BaseName;
			return cim;
		}
	}
}
