using LanvoTo.WebTime.Bocif;
namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="UnitAccount")]
    public class UnitAccount : Account {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Limits")]
        public UnitAccountLimits Limits;

        /// <remarks/>
        public UnitAccount() {
        }

        /// <remarks/>
        public UnitAccount(UnitAccountLimits limits) {
            this.Limits = limits;
        }

        public override Account ShallowCopy(Account a) {
            UnitAccount ua = a as UnitAccount;
            UnitAccount b = new UnitAccount();
            // Since we don't know how many time there has
            // been assigned/spent, we can't set the limits
            b.Id = ua.Id;
            b.Description = ua.Description;
            b.Domain = ua.Domain;
            b.Group = ua.Group;
            b.GroupDetails = ua.GroupDetails;
            b.IsPrivileged = ua.IsPrivileged;
            b.IsPrivilegedSpecified = ua.IsPrivilegedSpecified;
            b.Name = ua.Name;
            b.StandardType = ua.StandardType;
            b.StandardTypeSpecified = ua.StandardTypeSpecified;
            return b;
        }
    }
}
