namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="PostalAddress")]
    public class PostalAddress {
        
        [XmlElement(Order = 0, ElementName="Line1")]
public string Line1;

        [XmlElement(Order = 1, ElementName="Line2")]
public string Line2;

        [XmlElement(Order = 2, ElementName="PostalCode")]
public string PostalCode;

        [XmlElement(Order = 3, ElementName="City")]
public string City;

        [XmlElement(Order = 4, ElementName="Region")]
public string Region;

        [XmlElement(Order = 5, ElementName="Country")]
public string Country;

        [XmlAttribute(AttributeName="Type")]
public PostalAddressType Type;

                #region TypeSpecified
        [XmlIgnore()]
public bool TypeSpecified;

        #endregion
        
        public PostalAddress() {
        }
        
public PostalAddress(string line1, string line2, string postalCode, string city, string region, string country, PostalAddressType type, bool typeSpecified) {
            this.Line1 = line1;
            this.Line2 = line2;
            this.PostalCode = postalCode;
            this.City = city;
            this.Region = region;
            this.Country = country;
            this.Type = type;
            this.TypeSpecified = typeSpecified;
        }
    }
}
