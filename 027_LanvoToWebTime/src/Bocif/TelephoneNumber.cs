namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="TelephoneNumber")]
    public class TelephoneNumber {
        
        [XmlElement(Order = 0, ElementName="CountryCode")]
public int CountryCode;

                #region CountryCodeSpecified
        [XmlIgnore()]
public bool CountryCodeSpecified;

        #endregion

        [XmlElement(Order = 1, ElementName="Number")]
public string Number;

        [XmlAttribute(AttributeName="Type")]
public TelephoneNumberType Type;

                #region TypeSpecified
        [XmlIgnore()]
public bool TypeSpecified;

        #endregion
        
        public TelephoneNumber() {
        }
        
public TelephoneNumber(int countryCode, bool countryCodeSpecified, string number, TelephoneNumberType type, bool typeSpecified) {
            this.CountryCode = countryCode;
            this.CountryCodeSpecified = countryCodeSpecified;
            this.Number = number;
            this.Type = type;
            this.TypeSpecified = typeSpecified;
        }
    }
}
