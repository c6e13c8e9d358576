namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ScheduleDuration")]
    public class ScheduleDuration {
        
        [System.Xml.Serialization.XmlElementAttribute("CalendarDuration", Order=0)]
        public CalendarDuration Item;

        public ScheduleDuration() {
        }
        
        public ScheduleDuration(CalendarDuration item) {
            this.Item = item;
        }
    }
}
