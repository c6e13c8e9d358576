namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WorkdayIntervalViolationAlert))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Alert")]
    public abstract class Alert {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime Time;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public AlertLevel Level;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public AlertType AlertType;

        public Alert() {
        }
        
        public Alert(System.DateTime time, AlertLevel level, AlertType alertType) {
            this.Time = time;
            this.Level = level;
            this.AlertType = alertType;
        }
    }
}
