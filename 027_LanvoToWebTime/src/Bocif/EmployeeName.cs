namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="EmployeeName")]
    public class EmployeeName {
        
        [XmlElement(Order = 0, ElementName="FirstName")]
public string FirstName;

        [XmlElement(Order = 1, ElementName="MiddleName")]
public string MiddleName;

        [XmlElement(Order = 2, ElementName="LastName")]
public string LastName;
        
        public EmployeeName() {
        }
        
public EmployeeName(string firstName, string middleName, string lastName) {
            this.FirstName = firstName;
            this.MiddleName = middleName;
            this.LastName = lastName;
        }
    }
}
