namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ScheduleIntervalCategory")]
    public class ScheduleIntervalCategory {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Name;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=2)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ScheduleInterval", IsNullable=false)]
        public ScheduleIntervalType[] IntervalTypes;

        public ScheduleIntervalCategory() {
        }
        
        public ScheduleIntervalCategory(Identifier[] id, string name, ScheduleIntervalType[] intervalTypes) {
            this.Id = id;
            this.Name = name;
            this.IntervalTypes = intervalTypes;
        }
    }
}
