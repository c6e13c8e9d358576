using LanvoTo.WebTime.Bocif;
namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TimeAccount")]
    public class TimeAccount : Account {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Resolution")]
        public TimeAccountResolution Resolution;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResolutionSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Limits")]
        public TimeAccountLimits Limits;

        /// <remarks/>
        public TimeAccount() {
        }

        /// <remarks/>
        public TimeAccount(TimeAccountResolution resolution, bool resolutionSpecified, TimeAccountLimits limits) {
            this.Resolution = resolution;
            this.ResolutionSpecified = resolutionSpecified;
            this.Limits = limits;
        }

        public override Account ShallowCopy(Account a) {
            TimeAccount ta = a as TimeAccount;
            TimeAccount b = new TimeAccount();
            b.Id = ta.Id;
            b.Description = ta.Description;
            b.Domain = ta.Domain;
            b.Group = ta.Group;
            b.GroupDetails = ta.GroupDetails;
            b.IsPrivileged = ta.IsPrivileged;
            b.IsPrivilegedSpecified = ta.IsPrivilegedSpecified;
            b.Name = ta.Name;
            b.Resolution = ta.Resolution;
            b.ResolutionSpecified = ta.ResolutionSpecified;
            b.Limits = ta.Limits;
            b.StandardType = ta.StandardType;
            b.StandardTypeSpecified = ta.StandardTypeSpecified;
            return b;
        }
    }
}
