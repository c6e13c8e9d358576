namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="AlertSummary")]
    public class AlertSummary {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool HasViolation;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasViolationSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public AlertLevel CurrentMaxLevel;

        public AlertSummary() {
        }
        
        public AlertSummary(bool hasViolation, bool hasViolationSpecified, AlertLevel currentMaxLevel) {
            this.HasViolation = hasViolation;
            this.HasViolationSpecified = hasViolationSpecified;
            this.CurrentMaxLevel = currentMaxLevel;
        }
    }
}
