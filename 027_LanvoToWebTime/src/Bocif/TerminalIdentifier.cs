namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TerminalIdentifier")]
    public class TerminalIdentifier {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", typeof(Identifier), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SerialNumber", typeof(int), Order=0)]
        public object Item;

        public TerminalIdentifier() {
        }
        
        public TerminalIdentifier(object item) {
            this.Item = item;
        }
    }
}
