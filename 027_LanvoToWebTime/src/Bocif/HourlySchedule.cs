namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HourlySchedule")]
    public class HourlySchedule : PlannedSchedule {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="ScheduleView")]
        public ViewPeriod ScheduleView;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Interval", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Order = 1, ElementName="Intervals")]
        public HourlyScheduleInterval[] Intervals;

        /// <remarks/>
        public HourlySchedule() {
        }

        /// <remarks/>
        public HourlySchedule(ViewPeriod scheduleView, HourlyScheduleInterval[] intervals) {
            this.ScheduleView = scheduleView;
            this.Intervals = intervals;
        }
    }
}
