namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="WorkdayIntervalViolationAlert")]
    public class WorkdayIntervalViolationAlert : Alert {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ResourceMembership Resource;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public WorkdayInterval WorkdayInterval;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=2)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Employee[] Attestant;

        public WorkdayIntervalViolationAlert() {
        }
        
        public WorkdayIntervalViolationAlert(ResourceMembership resource, WorkdayInterval workdayInterval, Employee[] attestant) {
            this.Resource = resource;
            this.WorkdayInterval = workdayInterval;
            this.Attestant = attestant;
        }
    }
}
