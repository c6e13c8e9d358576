/*
 * Wires an overtime rule into the component framework and supplies a comparable key for overtime
 * intervals. RuleIntervalKey pairs an interval subtype with an optional reason, and its comparer
 * makes such keys usable in hashed collections. RuleOvertimeControl creates four sub-editors,
 * wraps each in a localized client interface and starts them. It then builds OvertimeRule
 * instances and a composite configuration editor from those same sub-editors. setup must run
 * before start or GetConfigurationEditor, because the editor and interface fields are first
 * assigned there.
 */
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using LanvoTo.Items.Rubberband;
using LanvoTo.Items;
using LanvoTo.Rule.Overtime.Base;

namespace LanvoTo.Rule.Overtime
{
    public class RuleIntervalKey
    {
        /// <summary>
        /// Together with ReasonId this forms the key. A null ReasonId counts as a distinct value
        /// rather than a wildcard.
        /// </summary>
        public int IntervalSubTypeId;
        public int? ReasonId;
    }

    public class RuleIntervalKeyComparer : IEqualityComparer<RuleIntervalKey>
    {
        /// <summary>
        /// The comparer keeps no state, so one shared instance serves every dictionary or set.
        /// </summary>
        public static readonly IEqualityComparer<RuleIntervalKey> Instance = new RuleIntervalKeyComparer();

        public static RuleIntervalKey GetKeyFromParameters(int intervalSubTypeId, int? reasonId)
        {
            return new RuleIntervalKey() { IntervalSubTypeId = intervalSubTypeId, ReasonId = reasonId };
        }

        /// <summary>
        /// Copies the same two fields as GetKeyFromParameters, so a key built from a config equals
        /// one built from the matching raw values.
        /// </summary>
        public static RuleIntervalKey GetKeyFromRuleIntervalConfig(RuleIntervalConfig r)
        {
            return new RuleIntervalKey() { IntervalSubTypeId = r.IntervalSubTypeId, ReasonId = r.ReasonId };
        }


        public bool Equals(RuleIntervalKey x, RuleIntervalKey y)
        {
            if (x.IntervalSubTypeId != y.IntervalSubTypeId) return false;
            // A key with a reason never equals one without. For example, (5, null) and (5, 0)
            // differ.
            if (x.ReasonId.HasValue != y.ReasonId.HasValue) return false;
            // When both reasons are set, their values decide equality. When neither is set, the
            // subtype match above is enough.
            if (x.ReasonId.HasValue && y.ReasonId.HasValue) { 
                if(x.ReasonId.Value != y.ReasonId.Value )
                    return false;
                return true;
            }
            return true;
        }

        public int GetHashCode(RuleIntervalKey obj)
        {
            // A missing reason hashes as 0, the same as reason 0. So (5, null) and (5, 0) both
            // hash to 5 ^ 0 = 5, and Equals tells them apart. XOR also makes (3, 5) and (5, 3)
            // share the hash 6.
            return (obj.IntervalSubTypeId.GetHashCode() ^ (obj.ReasonId.HasValue ? obj.ReasonId.Value.GetHashCode() : 0));
        }
    }

    public class RuleOvertimeControl : RuleControlBase
    {
        public static string URI = "LanvoTo.zalnebex.se/Rules/Overtime";
        /// <summary>
        /// Identifies this control to the base class. UriEditor and every sub-editor path are built
        /// on top of it.
        /// </summary>
        public static string URIComponentControl = URI + "/Component";

        SimpleClientEditor overtimeRuleIntervalEditor;
        SimpleClientInterface overtimeRuleIntervalInterface;

        SimpleClientEditor overtimeRuleRelativeIntervalEditor;
        SimpleClientInterface overtimeRuleRelativeIntervalInterface;
       
        SimpleClientEditor overtimeRuleIsolatedReasonEditor;
        SimpleClientInterface overtimeRuleIsolatedReasonInterface;        

        SimpleClientEditor overtimeRuleExcludeIntervalsEditor;
        SimpleClientInterface overtimeRuleExcludeIntervalsInterface;
         

        public RuleOvertimeControl()
            : base(URIComponentControl)
        {
            // Editor URIs become URIComponentControl + "/Editor" + "/Configuration/...", with
            // sub-editors nested under the composite's "/Configuration" path.
            UriEditor = URIComponentControl + "/Editor";
        }

        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier() { Name = "regel för Övertid", Uri = URIComponentControl };
        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            // These locals shadow the fields of the same names. They are only generators whose
            // Create results are stored in the fields below.
            var overtimeRuleIntervalEditor = new OvertimeRuleIntervalEditor();
            var overtimeRuleRelativeIntervalEditor = new OvertimeRuleRelativeIntervalEditor();

            var overtimeRuleExcludeIntervalsEditor = new OvertimeRuleExcludeListEditor();

            var overtimeRuleIsolatedReasonEditor = new OvertimeRuleIsolatedReasonEditor();
           
            this.overtimeRuleIntervalEditor = overtimeRuleIntervalEditor.Create($"{UriEditor}/Configuration/Interval");
            this.overtimeRuleRelativeIntervalEditor = overtimeRuleRelativeIntervalEditor.Create($"{UriEditor}/Configuration/Interval.Relative");
            this.overtimeRuleExcludeIntervalsEditor = overtimeRuleExcludeIntervalsEditor.Create($"{UriEditor}/Configuration/Exclude");
            
            this.overtimeRuleIsolatedReasonEditor = overtimeRuleIsolatedReasonEditor.Create($"{UriEditor}/Configuration/Isolated.Reason");

            // The editors exist before base setup runs. The client interfaces are created and
            // registered only after it.
            base.setup(master, cm, logLevel, logMask);

            // Each interface wraps one sub-editor, is registered with the base for localization,
            // and is then set up with the same logging parameters as this control.
            base.AddLocalizedClientInterface(overtimeRuleIntervalInterface = new SimpleClientInterface(master, this.overtimeRuleIntervalEditor));            
            overtimeRuleIntervalInterface.setup(master, cm, logLevel, logMask);


            base.AddLocalizedClientInterface(overtimeRuleExcludeIntervalsInterface = new SimpleClientInterface(master, this.overtimeRuleExcludeIntervalsEditor));            
            overtimeRuleExcludeIntervalsInterface.setup(master, cm, logLevel, logMask);

            base.AddLocalizedClientInterface(overtimeRuleRelativeIntervalInterface = new SimpleClientInterface(master, this.overtimeRuleRelativeIntervalEditor));            
            overtimeRuleRelativeIntervalInterface.setup(master, cm, logLevel, logMask);

            base.AddLocalizedClientInterface(overtimeRuleIsolatedReasonInterface = new SimpleClientInterface(master, this.overtimeRuleIsolatedReasonEditor));
            overtimeRuleIsolatedReasonInterface.setup(master, cm, logLevel, logMask);            
        }

        override protected IEnumerable<LanguageResource> GetLanguageResources()
        {
            // The same two resource managers are registered for both sv-SE and en-GB, and the base
            // class's resources are yielded after them.
            yield return new LanguageResource() { Language = "sv-SE", ResourceManger = OvertimeRuleTxt.ResourceManager };            
            yield return new LanguageResource() { Language = "sv-SE", ResourceManger = OvertimeBaseRuleEnumsTxt.ResourceManager };
            yield return new LanguageResource() { Language = "en-GB", ResourceManger = OvertimeRuleTxt.ResourceManager };
            yield return new LanguageResource() { Language = "en-GB", ResourceManger = OvertimeBaseRuleEnumsTxt.ResourceManager };       
            foreach (var r in base.GetLanguageResources())
                yield return r;
        }

        public override void start()
        {
            // The base starts first, then the four interfaces in the order setup created them.
            // Each interface field must already be assigned by setup.
            base.start();
            overtimeRuleIntervalInterface.start();
            overtimeRuleExcludeIntervalsInterface.start();
            overtimeRuleRelativeIntervalInterface.start();
            overtimeRuleIsolatedReasonInterface.start();
        }

        public override ContractTypeIdentifier[] Contracts()
        {
            // A fresh array with three contract URIs is returned on every call.
            return new ContractTypeIdentifier[] {
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component"},
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component"},
                new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component" },
            };
        }

        public override IRule CreateRule(RuleConfig config)
        {            
            // Each rule gets the localized text cache looked up by the OvertimeRuleTxt base name.
            return new OvertimeRule(config, GetLocalizedTextCache(OvertimeRuleTxt.ResourceManager.BaseName));
        }

        override protected SimpleClientEditor GetConfigurationEditor()
        {
            var editorGenerator = new OvertimeRuleEditor();
            // Points every sub-editor at the OvertimeRuleTxt text domain before they are combined.
            // This line and the next three cover all four sub-editors.
            this.overtimeRuleIntervalEditor.DefaultTextDomain = OvertimeRuleTxt.ResourceManager.BaseName;
            this.overtimeRuleExcludeIntervalsEditor.DefaultTextDomain = OvertimeRuleTxt.ResourceManager.BaseName;  overtimeRuleRelativeIntervalEditor.DefaultTextDomain = OvertimeRuleTxt.ResourceManager.BaseName;
            this.overtimeRuleIsolatedReasonEditor.DefaultTextDomain = OvertimeRuleTxt.ResourceManager.BaseName;
            // The composite is registered at UriEditor + "/Configuration" and receives the
            // sub-editors in the order interval, exclude, relative interval, isolated reason.
            var editor= editorGenerator.Create(UriEditor + "/Configuration", overtimeRuleIntervalEditor, overtimeRuleExcludeIntervalsEditor,overtimeRuleRelativeIntervalEditor, overtimeRuleIsolatedReasonEditor);
            editor.DefaultTextDomain = OvertimeRuleTxt.ResourceManager.BaseName;
            return editor;
        }
         
    }
}
