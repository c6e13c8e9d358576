/*
 * Registers the rule with the host component. It names the rule and its URIs, lists the contract
 * components it goes with, supplies language resources, creates rule instances from stored
 * configuration and builds the configuration editor. setup must run before GetConfigurationEditor,
 * because setup creates the reason-account list editor that the configuration editor nests as its
 * child.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using PRITANEX.Localization;
using Zalnebex.LanvoTo.ComponentBase;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Rule.Base;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.CalledIn.PieceWork
{
    public class CalledInPieceWorkRuleControl : RuleControlBase
    {
        /// <summary>
        /// The static URI fields are initialized before any instance exists, so UriEditor is always
        /// the component URI followed by /Editor, and both editor URIs built below sit under it.
        /// </summary>
        public CalledInPieceWorkRuleControl()
            : base(URIComponentControl)
        {
            UriEditor = URIComponentControl + "/Editor";
        }

        public static string URI = "LanvoTo.zalnebex.se/Rules/CalledIn.PieceWork";
        public static string URIComponentControl = URI + "/Component";

        /// <summary>
        /// Created in setup and reused in GetConfigurationEditor; it stays null until setup has
        /// run.
        /// </summary>
        private SimpleClientEditor calledInPieceWorkRuleReasonListEditor;
        private SimpleClientInterface calledPieceWorkInRuleReasonListInterface;

        public override RuleTypeIdentifier GetIdentifier()
        {
            // Skapa en RuleTypeIdentifier per regel i komponenten
            return new RuleTypeIdentifier { Name = "regel för inställelse (ersättning per gång)", Uri = URIComponentControl };
        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            // Editor eller editorer.

            CalledInPieceWorkRuleReasonAccountEditor calledInPieceWorkRuleReasonAccountEditor = new CalledInPieceWorkRuleReasonAccountEditor();
            // Built before base.setup runs, so the field is already set if the base setup path
            // asks for the configuration editor.
            calledInPieceWorkRuleReasonListEditor = calledInPieceWorkRuleReasonAccountEditor.Create(
                UriEditor + "/Configuration/ReasonAccountList");

            base.setup(master, cm, logLevel, logMask);

            // The assignment inside the argument stores the interface in the field and registers
            // it for localization in one step. The interface is then set up with the same master,
            // manager and log settings as the control.
            AddLocalizedClientInterface(calledPieceWorkInRuleReasonListInterface = new SimpleClientInterface(master, calledInPieceWorkRuleReasonListEditor));
            calledPieceWorkInRuleReasonListInterface.setup(master, cm, logLevel, logMask);
        }

        /// <summary>
        /// Both languages share one resource manager, and the base class's resources are yielded
        /// after them.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource { Language = "sv-SE", ResourceManger = CalledInPieceWorkRuleTxt.ResourceManager };
            yield return new LanguageResource { Language = "en-GB", ResourceManger = CalledInPieceWorkRuleTxt.ResourceManager };
            foreach (var v in base.GetLanguageResources()) { yield return v; }
        }

        public override ContractTypeIdentifier[] Contracts()
        {
            return new ContractTypeIdentifier[] {
                new ContractTypeIdentifier { Uri="LanvoTo.zalnebex.se/Contracts/Standard/Component"},
                new ContractTypeIdentifier { Uri="LanvoTo.zalnebex.se/Contracts/Identity/Component"},
                new ContractTypeIdentifier { Uri="LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component"},
                new ContractTypeIdentifier { Uri="LanvoTo.zalnebex.se/Contracts/Hourly/Component"}
            };
        }

        /// <summary>
        /// Returns a new instance of this rule
        /// </summary>
        /// <param name="config">The stored rule configuration</param>
        /// <returns>A new instance of this rule configured with parameter config</returns>
        public override IRule CreateRule(RuleConfig config)
        {
            // skapa ny instans av regeln används i schemaläggningsverket
            return new CalledInPieceWorkRule(config, base.GetLocalizedTextCache(CalledInPieceWorkRuleTxt.ResourceManager.BaseName));

        }

        /// <summary>
        /// Gives the child list editor this rule's text domain before nesting it under UriEditor
        /// plus /Configuration, so its labels resolve from the same resources as the rule.
        /// </summary>
        protected override SimpleClientEditor GetConfigurationEditor()
        {
            // Skapa editor för konfiguration av regeln
            CalledInPieceWorkRuleEditor e = new CalledInPieceWorkRuleEditor();
            calledInPieceWorkRuleReasonListEditor.DefaultTextDomain = CalledInPieceWorkRuleTxt.ResourceManager.BaseName;
            SimpleClientEditor editor = e.Create(UriEditor + "/Configuration", calledInPieceWorkRuleReasonListEditor);

            return editor;
        }
    }
}
