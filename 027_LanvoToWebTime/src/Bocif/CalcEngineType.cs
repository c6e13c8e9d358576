namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="CalcEngineType")]
    public class CalcEngineType {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Version;

        public CalcEngineType() {
        }
        
        public CalcEngineType(string name, string version) {
            this.Name = name;
            this.Version = version;
        }
    }
}
