namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ScheduleEvent")]
    public class ScheduleEvent {
        
        [System.Xml.Serialization.XmlElementAttribute("CalendarEvent", Order=0)]
        public CalendarEvent Item;

        public ScheduleEvent() {
        }
        
        public ScheduleEvent(CalendarEvent item) {
            this.Item = item;
        }
    }
}
