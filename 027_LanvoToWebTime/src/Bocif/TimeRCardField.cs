namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TimeRCardField")]
    public class TimeRCardField {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int Start;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int Length;

        public TimeRCardField() {
        }
        
        public TimeRCardField(int start, int length) {
            this.Start = start;
            this.Length = length;
        }
    }
}
