namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="HourlyScheduleInterval")]
    public class HourlyScheduleInterval {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Start")]
        public System.DateTime Start;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="End")]
        public System.DateTime End;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="duration", Order = 2, ElementName="Length")]
        public string Length;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("StandardType", typeof(ScheduleStandardIntervalType), Order = 3)]
        [System.Xml.Serialization.XmlElementAttribute("Type", typeof(ScheduleIntervalType), Order = 3)]
        public object Item;

        /// <remarks/>
        public HourlyScheduleInterval() {
        }

        /// <remarks/>
        public HourlyScheduleInterval(System.DateTime start, System.DateTime end, string length, object item) {
            this.Start = start;
            this.End = end;
            this.Length = length;
            this.Item = item;
        }
    }
}
