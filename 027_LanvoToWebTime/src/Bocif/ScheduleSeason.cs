namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ScheduleSeason")]
    public class ScheduleSeason {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Name")]
        public string Name;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("NamedPeriod", typeof(NamedPeriod), Order =1)]
        [System.Xml.Serialization.XmlElementAttribute("Period", typeof(CalendarPeriod), Order =1)]
        public object Item;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Interval", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Order = 2, ElementName="Intervals")]
        public SeasonalScheduleInterval[] Intervals;

        /// <remarks/>
        public ScheduleSeason() {
        }

        /// <remarks/>
        public ScheduleSeason(string name, object item, SeasonalScheduleInterval[] intervals) {
            this.Name = name;
            this.Item = item;
            this.Intervals = intervals;
        }
    }
}
