/*
 * Registers the time-bank account rule type with the component host and supplies its configuration
 * editor and rule instances. setup builds the term and unit-term child editors, runs the base
 * setup, then wraps each child editor in a localized client interface. start starts the base first
 * and then both interfaces, so setup must run before start. GetConfigurationEditor combines the
 * two child editors into the main configuration editor. CreateRule builds a TimeBankAccountRule
 * with a text cache looked up by the same resource base name that the editors use as their text
 * domain.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using Zalnebex.LanvoTo.ComponentBase;
using System.IO;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using LanvoTo.Rule.Base;
using Zalnebex.LanvoTo.Component;
using static Zalnebex.LanvoTo.Component.LogObject;
using System.Collections;

namespace LanvoTo.Rule.TimeBank.Account
{
    public class TimeBankRuleControl : LanvoTo.Rule.Base.RuleControlBase
    {
        public static string URI = "LanvoTo.zalnebex.se/Rules/TimeBank.Account";
        /// <summary>
        /// Computed once during static initialization, which runs in textual order, so URI is
        /// already set; a later assignment to URI does not change this value.
        /// </summary>
        public static string URIComponentControl = URI + "/Component";

        SimpleClientEditor timeBankRuleIntervalEditor;
        SimpleClientInterface timeBankRuleIntervalInterface;

        SimpleClientEditor timeBankRuleUnitTermEditor;
        SimpleClientInterface timeBankRuleUnitTermInterface;

        public TimeBankRuleControl()
            : base(URIComponentControl)
        {
            UriEditor = URIComponentControl + "/Editor";
        }

        public override void setup(IMaster master, IComponentManager cm, Level logLevel, ulong logMask)
        {
            TimeBankRuleTermEditor termEditor = new TimeBankRuleTermEditor();
            // Both child editor URIs are nested under UriEditor, which the constructor derives
            // from URIComponentControl; the field named for intervals holds the term editor.
            timeBankRuleIntervalEditor = termEditor.Create(UriEditor + "/Configuration/Interval");

            TimeBankRuleUnitTermEditor unitTermEditor = new TimeBankRuleUnitTermEditor();
            timeBankRuleUnitTermEditor = unitTermEditor.Create(UriEditor + "/Configuration/UnitAccount");

            base.setup(master, cm, logLevel, logMask);

            // Each interface is registered first, then set up with the same master, component
            // manager and log settings as the control itself.
            this.AddLocalizedClientInterface(timeBankRuleIntervalInterface = new SimpleClientInterface(master, timeBankRuleIntervalEditor));
            timeBankRuleIntervalInterface.setup(master, cm, logLevel, logMask);

            this.AddLocalizedClientInterface(timeBankRuleUnitTermInterface = new SimpleClientInterface(master, timeBankRuleUnitTermEditor));
            timeBankRuleUnitTermInterface.setup(master, cm, logLevel, logMask);
        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // Both cultures are given the same resource manager, so the text each receives depends
            // on that manager's culture lookup; the base class's resources are yielded after these
            // two.
            yield return new LanguageResource { Language = "sv-SE", ResourceManger = TimeBankAccountRuleTxt.ResourceManager };
            yield return new LanguageResource { Language = "en-GB", ResourceManger = TimeBankAccountRuleTxt.ResourceManager };

            foreach (LanguageResource lr in base.GetLanguageResources())
            {
                yield return lr;
            }
        }

        protected override bool IsRuleConfigurationNeeded()
        {
            return false;
        }

        public override void start()
        {
            base.start();
            timeBankRuleIntervalInterface.start();
            timeBankRuleUnitTermInterface.start();
        }

        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier { Name = "regel för Tidbank från konto", Uri = URIComponentControl };
        }

        public override ContractTypeIdentifier[] Contracts()
        {
            return new ContractTypeIdentifier[] {
                new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component" },
                new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component" },
                new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component" },
                new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component" }
            };
        }

        public override IRule CreateRule(RuleConfig config)
        {
            return new TimeBankAccountRule(config, GetLocalizedTextCache(TimeBankAccountRuleTxt.ResourceManager.BaseName));
        }

        // Konfigurerings gränssnitt för regeln

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            // Reads both child editor fields, so it depends on setup having created them; each
            // gets the rule's resource base name as its default text domain before being passed to
            // the main editor.
            TimeBankRuleEditor configEditor = new TimeBankRuleEditor();

            timeBankRuleIntervalEditor.DefaultTextDomain = TimeBankAccountRuleTxt.ResourceManager.BaseName;
            timeBankRuleUnitTermEditor.DefaultTextDomain = TimeBankAccountRuleTxt.ResourceManager.BaseName;

            SimpleClientEditor editor = configEditor.Create(UriEditor + "/Configuration",
                timeBankRuleIntervalEditor, timeBankRuleUnitTermEditor);
            editor.DefaultTextDomain = TimeBankAccountRuleTxt.ResourceManager.BaseName;

            return editor;
        }
    }
}
