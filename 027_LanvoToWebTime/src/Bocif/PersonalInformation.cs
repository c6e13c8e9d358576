namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="PersonalInformation")]
    public class PersonalInformation {
        
        [XmlElement(Order = 0, ElementName="Title")]
public string Title;

        [XmlElement(Order = 1, ElementName="HireDate", DataType="date")]
public System.DateTime HireDate;

                #region HireDateSpecified
        [XmlIgnore()]
public bool HireDateSpecified;

        #endregion

        [XmlElement(Order = 2, ElementName="TerminationDate", DataType="date")]
public System.DateTime TerminationDate;

                #region TerminationDateSpecified
        [XmlIgnore()]
public bool TerminationDateSpecified;

        #endregion

        [XmlElement(Order = 3, ElementName="NationalIdentityNumber")]
public string NationalIdentityNumber;

        [XmlElement(Order = 4, ElementName="Gender")]
public Gender Gender;

                #region GenderSpecified
        [XmlIgnore()]
public bool GenderSpecified;

        #endregion

        [XmlElement(Order = 5, ElementName="Location")]
public string Location;
        
        public PersonalInformation() {
        }
        
public PersonalInformation(string title, System.DateTime hireDate, bool hireDateSpecified, System.DateTime terminationDate, bool terminationDateSpecified, string nationalIdentityNumber, Gender gender, bool genderSpecified, string location) {
            this.Title = title;
            this.HireDate = hireDate;
            this.HireDateSpecified = hireDateSpecified;
            this.TerminationDate = terminationDate;
            this.TerminationDateSpecified = terminationDateSpecified;
            this.NationalIdentityNumber = nationalIdentityNumber;
            this.Gender = gender;
            this.GenderSpecified = genderSpecified;
            this.Location = location;
        }
    }
}
