namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ShiftWeekSchedule")]
    public class ShiftWeekSchedule : PlannedSchedule {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Period")]
        public ShiftWeekPeriod Period;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Order = 1, ElementName="MustInclude")]
        public NamedPeriod[] MustInclude;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Order = 2, ElementName="MustNotInclude")]
        public NamedPeriod[] MustNotInclude;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("DayOfWeekInterval", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Order = 3, ElementName="Intervals")]
        public DayOfWeekScheduleInterval[] Intervals;

        /// <remarks/>
        public ShiftWeekSchedule() {
        }

        /// <remarks/>
        public ShiftWeekSchedule(ShiftWeekPeriod period, NamedPeriod[] mustInclude, NamedPeriod[] mustNotInclude, DayOfWeekScheduleInterval[] intervals) {
            this.Period = period;
            this.MustInclude = mustInclude;
            this.MustNotInclude = mustNotInclude;
            this.Intervals = intervals;
        }
    }
}
