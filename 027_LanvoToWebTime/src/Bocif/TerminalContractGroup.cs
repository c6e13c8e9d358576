namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TerminalContractGroup")]
    public class TerminalContractGroup {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Contract Contract;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Resource", IsNullable=false)]
        public ResourceMembership[] Resources;

        /// <summary>Position of the group's OU among the terminal's OUs.</summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int IdCounter;

        public TerminalContractGroup() {
        }
        
        public TerminalContractGroup(Contract contract, ResourceMembership[] resources) {
            this.Contract = contract;
            this.Resources = resources;
        }
    }
}
