/*
 * Registers the attendance-status rule as a component: it names itself by URI, declares the
 * contracts it serves, creates rule instances from a RuleConfig and supplies two editors. In setup
 * the child editor for interval-subtype-to-status rows is built first and kept in a field, then
 * wrapped in its own localized client interface. GetConfigurationEditor later nests that same
 * child editor inside the top-level configuration editor, so setup must run before it and before
 * start.
 */
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using PRITANEX.Collections;
using PRITANEX.Shared.Items;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.Attendance.Status
{
    public class AttendanceStatusRuleControl : RuleControlBase
    {
        /// <summary>
        /// URIComponentControl is built from URI during static initialization, so URI must stay
        /// declared above it.
        /// </summary>
        public static string URI = "LanvoTo.zalnebex.se/Rules/Attendance.Status";
        public static string URIComponentControl = URI + "/Component";

        private SimpleClientEditor attendanceStatusRuleIntervalSubType2StatusEditor;
        private SimpleClientInterface attendanceStatusRuleIntervalSubType2StatusInterface;

        /// <summary>
        /// UriEditor becomes URIComponentControl + "/Editor"; the top-level editor lives at
        /// UriEditor + "/Configuration" and the child editor one level below that.
        /// </summary>
        public AttendanceStatusRuleControl() : base(URIComponentControl)
        {
            UriEditor = URIComponentControl + "/Editor";
        }

        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier
                       {
                           Name = "regel för Närvaro status",
                           Uri = URIComponentControl
                       };
        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            // This local factory shadows the field of the same name; the field receives the
            // created editor, not the factory.
            var attendanceStatusRuleIntervalSubType2StatusEditor = new AttendanceStatusRuleIntervalSubType2StatusEditor();
            this.attendanceStatusRuleIntervalSubType2StatusEditor = attendanceStatusRuleIntervalSubType2StatusEditor.Create(UriEditor + "/Configuration/Schemainterval2AttendanceStatus");

            base.setup(master, cm, logLevel, logMask);

            // The interface is stored in its field inside the call and is then set up with the
            // same master, manager and log settings as the control itself.
            AddLocalizedClientInterface(attendanceStatusRuleIntervalSubType2StatusInterface = new SimpleClientInterface(master, this.attendanceStatusRuleIntervalSubType2StatusEditor));
            attendanceStatusRuleIntervalSubType2StatusInterface.setup(master, cm, logLevel, logMask);
        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // Both cultures point at the same resource manager, and the base resources are yielded
            // after these two.
            yield return new LanguageResource
            {
                Language = "sv-SE",
                ResourceManger = AttendanceStatusRuleTxt.ResourceManager
            };

            yield return new LanguageResource
            {
                Language = "en-GB",
                ResourceManger = AttendanceStatusRuleTxt.ResourceManager
            };

            foreach (var tl in base.GetLanguageResources())
                yield return tl;
        }

        public override void start()
        {
            base.start();
            // The child interface starts after the control; its field stays null until setup has
            // run.
            attendanceStatusRuleIntervalSubType2StatusInterface.start();
        }

        public override ContractTypeIdentifier[] Contracts()
        {
            return new[]
                       {
                           new ContractTypeIdentifier {Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component"},
                           new ContractTypeIdentifier {Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component"},
                           new ContractTypeIdentifier {Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component"},
                           new ContractTypeIdentifier {Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component"}
                       };
        }

        public override IRule CreateRule(RuleConfig config)
        {
            return new AttendanceStatusRule(config, GetLocalizedTextCache(AttendanceStatusRuleTxt.ResourceManager.BaseName));
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            var attendanceStatusRuleEditor = new AttendanceStatusRuleEditor();
            // The shared child editor gets the same text domain as the top-level editor returned
            // below, so its TextIds resolve against AttendanceStatusRuleTxt as well.
            attendanceStatusRuleIntervalSubType2StatusEditor.DefaultTextDomain = AttendanceStatusRuleTxt.ResourceManager.BaseName;

            var ret = attendanceStatusRuleEditor.Create(UriEditor + "/Configuration", attendanceStatusRuleIntervalSubType2StatusEditor);
            ret.DefaultTextDomain = AttendanceStatusRuleTxt.ResourceManager.BaseName;
            return ret;
        }
    }
}
