namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TimeRTimeZone")]
    public class TimeRTimeZone {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string TimeZone;

        public TimeRTimeZone() {
        }
        
        public TimeRTimeZone(string name, string timeZone) {
            this.Name = name;
            this.TimeZone = timeZone;
        }
    }
}
