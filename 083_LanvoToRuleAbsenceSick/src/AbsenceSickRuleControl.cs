/*
 * Registers the sick-absence rule type with the component framework. Its URI is the base for the
 * rule's editor URIs. During setup it builds two sub-editors, one for day intervals and one for
 * unsocial-hours intervals, and wraps each in a localized client interface. GetConfigurationEditor
 * later nests both sub-editors in the main configuration editor. CreateRule turns a stored
 * RuleConfig into an AbsenceSickRule with a localized text cache, and the class also declares the
 * contracts and language resources the rule uses.
 */
using System.Collections.Generic;
using System.Resources;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Absence.Sick
{
    public class AbsenceSickRuleControl : LanvoTo.Rule.Base.RuleControlBase
    {
        public static string URI = "LanvoTo.zalnebex.se/Rules/Absence.Sick";
        /// <summary>
        /// The editor URI and both sub-editor URIs are built from this value, so changing it moves
        /// every address below it.
        /// </summary>
        public static string URIComponentControl = URI + "/Component";

        SimpleClientEditor sickRuleIntervalEditor;
        SimpleClientInterface sickRuleIntervalInterface;
        SimpleClientEditor sickRuleUnsocialIntervalEditor;
        SimpleClientInterface sickRuleUnsocialIntervalInterface;

        public AbsenceSickRuleControl()
            : base(URIComponentControl)
        {
            UriEditor = URIComponentControl + "/Editor";
        }

        public override LanvoTo.Contracts.RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier { Name = "regel för sjukfrånvaro", Uri = URIComponentControl };
        }

        /// <summary>
        /// GetConfigurationEditor dereferences both editor fields, so they must be assigned before
        /// anything calls it. Each client interface is set up with the same master, component
        /// manager and log settings as the control.
        /// </summary>
        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            var unusocialEditorBuilder = new AbsenceSickRuleUnsocialHoursIntervalEditor();
            sickRuleUnsocialIntervalEditor = unusocialEditorBuilder.Create(UriEditor + "/Configuration/UnsocialInterval");
            var intervalEditorBuilder = new AbsenceSickRuleIntervalEditor();
            sickRuleIntervalEditor = intervalEditorBuilder.Create(UriEditor + "/Configuration/Interval");
           

            base.setup(master, cm, logLevel, logMask);

            AddLocalizedClientInterface(sickRuleIntervalInterface = new SimpleClientInterface(master, sickRuleIntervalEditor));
            sickRuleIntervalInterface.setup(master, cm, logLevel, logMask);
            AddLocalizedClientInterface(sickRuleUnsocialIntervalInterface = new SimpleClientInterface(master, sickRuleUnsocialIntervalEditor));
            sickRuleUnsocialIntervalInterface.setup(master, cm, logLevel, logMask);
        }
        /// <summary>
        /// Both languages are mapped to the same two resource managers, and this rule's resources
        /// are yielded before those of the base class.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource { Language = "sv-SE", ResourceManger = AbsenceSickRuleTxt.ResourceManager };
            yield return new LanguageResource { Language = "en-GB", ResourceManger = AbsenceSickRuleTxt.ResourceManager };
            yield return new LanguageResource { Language = "sv-SE", ResourceManger = AbsenceSickRuleEnumsTxt.ResourceManager };
            yield return new LanguageResource { Language = "en-GB", ResourceManger = AbsenceSickRuleEnumsTxt.ResourceManager };

            foreach (var resource in base.GetLanguageResources())
            {
                yield return resource;
            }
        }

        /// <summary>
        /// Four contract URIs are declared for this rule: standard, identity, work-time reduction
        /// and hourly.
        /// </summary>
        public override ContractTypeIdentifier[] Contracts()
        {
            return new ContractTypeIdentifier[]
                      {
                          new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component" },
                          new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component" },
                          new ContractTypeIdentifier {Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component" },
                          new ContractTypeIdentifier {Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component" },
                      };
        }


        public override IRule CreateRule(RuleConfig config)
        {
            // The text cache is looked up by the BaseName of the main text resource, the same
            // domain given to the editors.
            return new AbsenceSickRule(config, GetLocalizedTextCache(AbsenceSickRuleTxt.ResourceManager.BaseName));
        }

        /// <summary>
        /// Each call creates a new main editor but reuses the two sub-editors built in setup,
        /// setting their text domain before passing them in as children.
        /// </summary>
        protected override SimpleClientEditor GetConfigurationEditor()
        {
            var editorFactory = new AbsenceSickRuleEditor();
            sickRuleIntervalEditor.DefaultTextDomain = AbsenceSickRuleTxt.ResourceManager.BaseName;
            sickRuleUnsocialIntervalEditor.DefaultTextDomain = AbsenceSickRuleTxt.ResourceManager.BaseName;
            var editor = editorFactory.Create(UriEditor + "/Configuration", sickRuleIntervalEditor, sickRuleUnsocialIntervalEditor);
            editor.DefaultTextDomain = AbsenceSickRuleTxt.ResourceManager.BaseName;

            return editor;
        }
    }
}
