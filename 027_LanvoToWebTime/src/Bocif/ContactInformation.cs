namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="ContactInformation")]
    public class ContactInformation {
        
        [XmlElement("Email", Order = 0)]
public string[] Email;

        [XmlElement("TelephoneNumber", Order = 1)]
public TelephoneNumber[] TelephoneNumber;

        [XmlElement("PostalAddress", Order = 2)]
public PostalAddress[] PostalAddress;
        
        public ContactInformation() {
        }
        
public ContactInformation(string[] email, TelephoneNumber[] telephoneNumber, PostalAddress[] postalAddress) {
            this.Email = email;
            this.TelephoneNumber = telephoneNumber;
            this.PostalAddress = postalAddress;
        }
    }
}
