namespace LanvoTo.WebTime.Bocif {
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="Employee")]
    public class Employee {
        
        [XmlElement("Id", Order = 0)]
public Identifier[] Id;

        [XmlElement(Order = 1, ElementName="Name")]
public EmployeeName Name;

        [XmlElement(Order = 2, ElementName="Login")]
public EmployeeLogin Login;

        [XmlElement(Order = 3, ElementName="EmployeeNumber")]
public string EmployeeNumber;

        [XmlElement(Order = 4, ElementName="Identification")]
public string Identification;

        [XmlElement(Order = 5, ElementName="PersonalInformation")]
public PersonalInformation PersonalInformation;

        [XmlElement(Order = 6, ElementName="ContactInformation")]
public ContactInformation ContactInformation;

        [XmlElement(Order = 7, ElementName="Image")]
public EmployeeImage Image;

        [XmlElement(Order = 8, ElementName="Signature")]
public string Signature;

        [XmlArray(Order = 9, ElementName="Employments")]
        [XmlArrayItem(IsNullable = false)]
public Employment[] Employments;

        [XmlArray(Order = 10, ElementName="Groups")]
        [XmlArrayItem(IsNullable = false)]
public EmployeeGroup[] Groups;

        [XmlArray(Order = 11, ElementName="Permissions")]
        [XmlArrayItem(IsNullable = false)]
public Permission[] Permissions;

        [XmlArray(Order = 12, ElementName="Administration")]
        [XmlArrayItem("Administrator", IsNullable = false)]
public AdministrationMembership[] Administration;

        [XmlArray(Order = 13, ElementName="Registrations")]
        [XmlArrayItem(IsNullable = false)]
public Registration[] Registrations;

        [XmlArray(Order = 14, ElementName="CostCentreRegistrations")]
        [XmlArrayItem(IsNullable = false)]
public CostCentreRegistration[] CostCentreRegistrations;

        [XmlElement(Order = 15, ElementName="Created")]
public System.DateTime Created;

                #region CreatedSpecified
        [XmlIgnore()]
public bool CreatedSpecified;

        #endregion

        [XmlElement(Order = 16, ElementName="Deleted")]
public System.DateTime Deleted;

                #region DeletedSpecified
        [XmlIgnore()]
public bool DeletedSpecified;

        #endregion

        [XmlElement(Order = 17, ElementName="History")]
public EmployeeHistory History;

        [XmlArray(Order = 18, ElementName="PersonnelLedgerRegistrations")]
        [XmlArrayItem(IsNullable = false)]
public PersonnelLedgerRegistration[] PersonnelLedgerRegistrations;
        
        public Employee() {
        }
        
public Employee(Identifier[] id, EmployeeName name, EmployeeLogin login, string employeeNumber, string identification, PersonalInformation personalInformation, ContactInformation contactInformation, EmployeeImage image, string signature, Employment[] employments, EmployeeGroup[] groups, Permission[] permissions, AdministrationMembership[] administration, Registration[] registrations, CostCentreRegistration[] costCentreRegistrations, System.DateTime created, bool createdSpecified, System.DateTime deleted, bool deletedSpecified, EmployeeHistory history, PersonnelLedgerRegistration[] personnelLedgerRegistrations) {
            this.Id = id;
            this.Name = name;
            this.Login = login;
            this.EmployeeNumber = employeeNumber;
            this.Identification = identification;
            this.PersonalInformation = personalInformation;
            this.ContactInformation = contactInformation;
            this.Image = image;
            this.Signature = signature;
            this.Employments = employments;
            this.Groups = groups;
            this.Permissions = permissions;
            this.Administration = administration;
            this.Registrations = registrations;
            this.CostCentreRegistrations = costCentreRegistrations;
            this.Created = created;
            this.CreatedSpecified = createdSpecified;
            this.Deleted = deleted;
            this.DeletedSpecified = deletedSpecified;
            this.History = history;
            this.PersonnelLedgerRegistrations = personnelLedgerRegistrations;
        }

        public override string ToString() {
            if (EmployeeNumber != null && Name != null) {
                return String.Format("{0} {1} {2} {3} ",
                    (String.IsNullOrEmpty(EmployeeNumber) ? "##" : EmployeeNumber),
                    (String.IsNullOrEmpty(Name.FirstName) ? "" : Name.FirstName),
                    (String.IsNullOrEmpty(Name.MiddleName) ? "" : Name.MiddleName),
                    (String.IsNullOrEmpty(Name.LastName) ? "" : Name.LastName));
            }

            return "## Ej möjligt att identifiera personen";
        }
    }
}
