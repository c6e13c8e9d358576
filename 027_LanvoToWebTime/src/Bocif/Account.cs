using LanvoTo.WebTime.Bocif;
namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitAccount))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeAccount))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Account")]
    public class Account {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Id", Order = 0)]
        public Identifier[] Id;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Name")]
        public string Name;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="Description")]
        public string Description;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 3, ElementName="Group")]
        public string Group;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 4, ElementName="GroupDetails")]
        public AccountGroup GroupDetails;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 5, ElementName="Domain")]
        public string Domain;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 6, ElementName="StandardType")]
        public StandardAccountType StandardType;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StandardTypeSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 7, ElementName="IsPrivileged")]
        public bool IsPrivileged;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPrivilegedSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 8, ElementName="LockedByAttest")]
        public bool LockedByAttest;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedByAttestSpecified;

        /// <remarks/>
        public Account() {
        }

        /// <remarks/>
        public Account(Identifier[] id, string name, string description, string group, AccountGroup groupDetails, string domain, StandardAccountType standardType, bool standardTypeSpecified, bool isPrivileged, bool isPrivilegedSpecified, bool lockedByAttest, bool lockedByAttestSpecified) {
            this.Id = id;
            this.Name = name;
            this.Description = description;
            this.Group = group;
            this.GroupDetails = groupDetails;
            this.Domain = domain;
            this.StandardType = standardType;
            this.StandardTypeSpecified = standardTypeSpecified;
            this.IsPrivileged = isPrivileged;
            this.IsPrivilegedSpecified = isPrivilegedSpecified;
            this.LockedByAttest = lockedByAttest;
            this.LockedByAttestSpecified = lockedByAttestSpecified;
        }

        public virtual Account ShallowCopy(Account a) { throw new System.NotImplementedException("Account.ShallowCopy has to be overridden."); }
    }
}
