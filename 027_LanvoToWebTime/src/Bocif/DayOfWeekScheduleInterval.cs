namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="DayOfWeekScheduleInterval")]
    public class DayOfWeekScheduleInterval {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="time", Order = 0, ElementName="Start")]
        public System.DateTime Start;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="time", Order = 1, ElementName="End")]
        public System.DateTime End;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="duration", Order = 2, ElementName="Length")]
        public string Length;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 3, ElementName="DayOfWeek")]
        public int DayOfWeek;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DayOfWeekSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("StandardType", typeof(ScheduleStandardIntervalType), Order = 4)]
        [System.Xml.Serialization.XmlElementAttribute("Type", typeof(ScheduleIntervalType), Order = 4)]
        public object Item;

        /// <remarks/>
        public DayOfWeekScheduleInterval() {
        }

        /// <remarks/>
        public DayOfWeekScheduleInterval(System.DateTime start, System.DateTime end, string length, int dayOfWeek, bool dayOfWeekSpecified, object item) {
            this.Start = start;
            this.End = end;
            this.Length = length;
            this.DayOfWeek = dayOfWeek;
            this.DayOfWeekSpecified = dayOfWeekSpecified;
            this.Item = item;
        }
    }
}
