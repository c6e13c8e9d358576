namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="EmployeeLogin")]
    public class EmployeeLogin {
        
        [XmlElement(Order = 0, ElementName="LoginName")]
public string LoginName;

        [XmlElement(Order = 1, ElementName="LoginPassword")]
public string LoginPassword;
        
        public EmployeeLogin() {
        }
        
public EmployeeLogin(string loginName, string loginPassword) {
            this.LoginName = loginName;
            this.LoginPassword = loginPassword;
        }
    }
}
