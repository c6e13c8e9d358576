namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="SeasonalScheduleInterval")]
    public class SeasonalScheduleInterval {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("StandardType", typeof(ScheduleStandardIntervalType), Order = 0)]
        [System.Xml.Serialization.XmlElementAttribute("Type", typeof(ScheduleIntervalType), Order = 0)]
        public object Item;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="PeriodSet")]
        public PeriodSet PeriodSet;

        /// <remarks/>
        public SeasonalScheduleInterval() {
        }

        /// <remarks/>
        public SeasonalScheduleInterval(object item, PeriodSet periodSet) {
            this.Item = item;
            this.PeriodSet = periodSet;
        }
    }
}
