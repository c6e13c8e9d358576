/*
 * Hosts the absence rule as a RuleControlBase component. setup builds five sub-editors and wraps
 * each in a SimpleClientInterface that is registered for localization and set up. start starts
 * those interfaces after the base, and GetConfigurationEditor joins the five editors into the
 * rule's configuration editor. Because the editor and interface fields are filled only in setup,
 * setup must run before start or GetConfigurationEditor. All URIs extend URI: the component adds
 * "/Component", the editors add "/Editor", and each sub-editor adds "/Configuration/" plus its own
 * name.
 */
using System.Collections.Generic;

using Zalnebex.LanvoTo.Component;
using static Zalnebex.LanvoTo.Component.LogObject;
using Zalnebex.LanvoTo.ComponentBase;

using LanvoTo.Contracts;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;


namespace LanvoTo.Rule.Absence
{
    public class AbsenceRuleControl : RuleControlBase
    {
        // Editorcontrols
        private SimpleClientEditor absenceRuleParttimeIntervalEditor;
        /// <summary>
        /// Each editor field pairs with the interface field serving it; all ten stay null until
        /// setup assigns them.
        /// </summary>
        private SimpleClientEditor absenceRuleContinuanceIntervalEditor;
        private SimpleClientEditor absenceRuleResultingIntervalsExcludingAbsenceEditor;
        private SimpleClientInterface absenceRuleParttimeIntervalInterface;
        private SimpleClientInterface absenceRuleContinuanceIntervalInterface;
        private SimpleClientInterface absenceRuleResultingIntervalsExcludingAbsenceInterface;
        private SimpleClientEditor absenceRulePartdayIntervalRuleEditor;
        private SimpleClientInterface absenceRulePartdayIntervalRuleInterface;
        private SimpleClientEditor absenceRulePlannedCalendarDayEditor;
        private SimpleClientInterface absenceRulePlannedCalendarDayInterface;        

        /// <summary>
        /// URIComponentControl is computed from URI once, when the static fields initialize, so a
        /// later change to URI does not reach it.
        /// </summary>
        public static string URI = "LanvoTo.zalnebex.se/Rules/Absence"; 
        public static string URIComponentControl = URI+"/Component";

        /// <summary>
        /// The base receives the component URI, and UriEditor extends it with "/Editor"; every
        /// sub-editor URI built in setup and the configuration editor URI start from that prefix.
        /// </summary>
        public AbsenceRuleControl() : base(URIComponentControl)
        {
            UriEditor = URIComponentControl + "/Editor";
        }

        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier() { Name = "regel för Frånvaro", Uri = URIComponentControl };
        }

        public override void setup(IMaster master, IComponentManager cm, Level logLevel, ulong logMask)
        {
            // Each factory is a fresh instance whose Create takes the sub-editor URI; for example,
            // the continuance editor gets UriEditor + "/Configuration/ContinuanceInterval".
            var parttimeIntervalEditor = new AbsenceRuleParttimeIntervalEditor();
            absenceRuleParttimeIntervalEditor = parttimeIntervalEditor.Create(UriEditor + "/Configuration/ParttimeInterval");
            var continuanceIntervalEditor = new AbsenceRuleContinuanceIntervalEditor();
            absenceRuleContinuanceIntervalEditor = continuanceIntervalEditor.Create(UriEditor + "/Configuration/ContinuanceInterval");
            var absenceRuleResultingIntervalsExcludingAbsence = new AbsenceRuleResultingIntervalsExcludingAbsence();
            absenceRuleResultingIntervalsExcludingAbsenceEditor = absenceRuleResultingIntervalsExcludingAbsence.Create(UriEditor + "/Configuration/ExcludingInterval");
            var absenceRulePardayIntervalRule = new AbsenceRulePartdayIntervalRule();
            absenceRulePartdayIntervalRuleEditor = absenceRulePardayIntervalRule.Create(UriEditor + "/Configuration/PartdayIntervalRule");
            var  plannedCalendarDay = new AbsenceRuleCalendarDayAbsenceEditor();
            absenceRulePlannedCalendarDayEditor = plannedCalendarDay.Create(UriEditor + "/Configuration/PlannedCalendarDay");

            // The editor fields are filled before base.setup runs, so anything reached from it
            // that reads them, such as GetConfigurationEditor, finds them set. The interfaces are
            // created only afterwards.
            base.setup(master, cm, logLevel, logMask);
            // Each interface is assigned inside the AddLocalizedClientInterface call and then set
            // up with this control's master, component manager and log settings; the same pattern
            // repeats for all five editors.
            AddLocalizedClientInterface(absenceRuleParttimeIntervalInterface = new SimpleClientInterface(master, absenceRuleParttimeIntervalEditor));
            absenceRuleParttimeIntervalInterface.setup(master, cm, logLevel, logMask);
            AddLocalizedClientInterface(absenceRuleContinuanceIntervalInterface = new SimpleClientInterface(master, absenceRuleContinuanceIntervalEditor));
            absenceRuleContinuanceIntervalInterface.setup(master, cm, logLevel, logMask);
            AddLocalizedClientInterface(absenceRuleResultingIntervalsExcludingAbsenceInterface = new SimpleClientInterface(master, absenceRuleResultingIntervalsExcludingAbsenceEditor));
            absenceRuleResultingIntervalsExcludingAbsenceInterface.setup(master, cm, logLevel, logMask);
            AddLocalizedClientInterface(absenceRulePartdayIntervalRuleInterface = new SimpleClientInterface(master, this.absenceRulePartdayIntervalRuleEditor));
            absenceRulePartdayIntervalRuleInterface.setup(master, cm, logLevel, logMask);
            AddLocalizedClientInterface(this.absenceRulePlannedCalendarDayInterface = new SimpleClientInterface(master, this.absenceRulePlannedCalendarDayEditor));
            absenceRulePlannedCalendarDayInterface.setup(master, cm, logLevel, logMask);
        }

        /// <summary>
        /// Being an iterator, this runs only when enumerated. It yields this rule's Swedish and
        /// English entries before the base entries, and both point to the same AbsenceRuleTxt
        /// resource manager.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource() { Language = "sv-SE", ResourceManger = AbsenceRuleTxt.ResourceManager };
            yield return new LanguageResource() { Language = "en-GB", ResourceManger = AbsenceRuleTxt.ResourceManager };
            foreach (var item in base.GetLanguageResources())
            {
                yield return item;
            }
        }

        public override void start()
        {
            // The base starts first, then the five interfaces in an order that differs from setup.
            // Calling start before setup would throw on the still-null interface fields.
            base.start();
            absenceRuleParttimeIntervalInterface.start();
            absenceRuleContinuanceIntervalInterface.start();
            absenceRulePartdayIntervalRuleInterface.start();
            this.absenceRulePlannedCalendarDayInterface.start();
            absenceRuleResultingIntervalsExcludingAbsenceInterface.start();
        }

        public override LanvoTo.Contracts.ContractTypeIdentifier[] Contracts()
        {
           // Returns a new array of four contract URIs on each call.
           return new[] 
            {
                new ContractTypeIdentifier{ Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component"} ,
                new ContractTypeIdentifier{ Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component"} ,                
                new ContractTypeIdentifier{ Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component"} ,                
                new ContractTypeIdentifier{ Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component"} ,                
            };
        }

        public override IRule CreateRule(RuleConfig config)
        {
            // The text cache is keyed by the AbsenceRuleTxt BaseName, the same value used below as
            // DefaultTextDomain for every editor.
            return new AbsenceRule(config, GetLocalizedTextCache(AbsenceRuleTxt.ResourceManager.BaseName));
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {

            // A new AbsenceRuleEditor is built on each call, but the five sub-editors are the
            // objects created in setup, so the assignments below write to the same objects every
            // time.
            var editor = new AbsenceRuleEditor();
            absenceRuleContinuanceIntervalEditor.DefaultTextDomain = AbsenceRuleTxt.ResourceManager.BaseName;
            absenceRulePartdayIntervalRuleEditor.DefaultTextDomain = AbsenceRuleTxt.ResourceManager.BaseName;
            absenceRulePlannedCalendarDayEditor.DefaultTextDomain = AbsenceRuleTxt.ResourceManager.BaseName;
            absenceRuleResultingIntervalsExcludingAbsenceEditor.DefaultTextDomain = AbsenceRuleTxt.ResourceManager.BaseName;
            absenceRuleParttimeIntervalEditor.DefaultTextDomain = AbsenceRuleTxt.ResourceManager.BaseName;
            // The sub-editors are passed by position in an order unlike setup's, so this order
            // must match the parameter order of AbsenceRuleEditor.Create.
            var res = editor.Create(UriEditor + "/Configuration", absenceRuleContinuanceIntervalEditor, absenceRuleParttimeIntervalEditor, absenceRulePlannedCalendarDayEditor, absenceRulePartdayIntervalRuleEditor, absenceRuleResultingIntervalsExcludingAbsenceEditor);
            res.DefaultTextDomain = AbsenceRuleTxt.ResourceManager.BaseName;
            return res;
        }
    }
}
