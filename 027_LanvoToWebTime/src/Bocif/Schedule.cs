namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Schedule")]
    public class Schedule {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Employee Employee;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public ViewPeriod View;
        
        [System.Xml.Serialization.XmlElementAttribute("Workday", Order=2)]
        public Workday[] Workday;

        public Schedule() {
        }
        
        public Schedule(Employee employee, ViewPeriod view, Workday[] workday) {
            this.Employee = employee;
            this.View = view;
            this.Workday = workday;
        }
    }
}
