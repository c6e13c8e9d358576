namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TimePeriod")]
    public class TimePeriod {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="time", Order = 0, ElementName="Start")]
        public System.DateTime Start;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="time", Order = 1, ElementName="End")]
        public System.DateTime End;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="DayOfWeek")]
        public int DayOfWeek;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DayOfWeekSpecified;

        /// <remarks/>
        public TimePeriod() {
        }

        /// <remarks/>
        public TimePeriod(System.DateTime start, System.DateTime end, int dayOfWeek, bool dayOfWeekSpecified) {
            this.Start = start;
            this.End = end;
            this.DayOfWeek = dayOfWeek;
            this.DayOfWeekSpecified = dayOfWeekSpecified;
        }
    }
}
