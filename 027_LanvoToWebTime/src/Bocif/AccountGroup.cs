namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="AccountGroup")]
    public class AccountGroup {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Id", Order = 0)]
        public Identifier[] Id;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Name")]
        public string Name;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="Domain")]
        public string Domain;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("TimeAccount", typeof(TimeAccount), Order = 3)]
        [System.Xml.Serialization.XmlElementAttribute("UnitAccount", typeof(UnitAccount), Order = 3)]
        public Account[] Items;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Order = 4, ElementName="SubGroups")]
        public AccountGroup[] SubGroups;

        /// <remarks/>
        public AccountGroup() {
        }

        /// <remarks/>
        public AccountGroup(Identifier[] id, string name, string domain, Account[] items, AccountGroup[] subGroups) {
            this.Id = id;
            this.Name = name;
            this.Domain = domain;
            this.Items = items;
            this.SubGroups = subGroups;
        }
    }
}
