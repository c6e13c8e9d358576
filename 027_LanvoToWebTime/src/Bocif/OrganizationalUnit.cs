namespace LanvoTo.WebTime.Bocif {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.lanvoto.se/2008/webTime")]
    [XmlType(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName="OrganizationalUnit")]
    public class OrganizationalUnit {
        
        [XmlElement("Id", Order = 0)]
public Identifier[] Id;

        [XmlElement(Order = 1, ElementName="Name")]
public string Name;

        [XmlElement(Order = 2, ElementName="ParentUnit")]
public OrganizationalUnitOrRoot ParentUnit;

        [XmlArray(Order = 3, ElementName="Path")]
        [XmlArrayItem("Name", IsNullable = false)]
public string[] Path;

        [XmlElement(Order = 4, ElementName="IsAttestUnit")]
public bool IsAttestUnit;

                #region IsAttestUnitSpecified
        [XmlIgnore()]
public bool IsAttestUnitSpecified;

        #endregion

        [XmlElement(Order = 5, ElementName="IsSelfAttestUnit")]
public bool IsSelfAttestUnit;

                #region IsSelfAttestUnitSpecified
        [XmlIgnore()]
public bool IsSelfAttestUnitSpecified;

        #endregion

        [XmlElement(Order = 6, ElementName="IsPayrollUnit")]
public bool IsPayrollUnit;

                #region IsPayrollUnitSpecified
        [XmlIgnore()]
public bool IsPayrollUnitSpecified;

        #endregion

        [XmlElement(Order = 7, ElementName="Subsidiary")]
public Subsidiary Subsidiary;

        [XmlElement(Order = 8, ElementName="CostCentre")]
public CostCentre CostCentre;

        [XmlArray(Order = 9, ElementName="Resources")]
        [XmlArrayItem("Resource", IsNullable = false)]
public ResourceMembership[] Resources;

        [XmlArray(Order = 10, ElementName="Administration")]
        [XmlArrayItem("Administrator", IsNullable = false)]
public AdministrationMembership[] Administration;

        [XmlElement(Order = 11, ElementName="WorkdayIntervalAdministrationSummary")]
public WorkdayIntervalAdministrationSummary WorkdayIntervalAdministrationSummary;

        [XmlArray(Order = 12, ElementName="EmployeeGroups")]
        [XmlArrayItem(IsNullable = false)]
public EmployeeGroup[] EmployeeGroups;

        [XmlArray(Order = 13, ElementName="Permissions")]
        [XmlArrayItem(IsNullable = false)]
public Permission[] Permissions;

        [XmlArray(Order = 14, ElementName="Projects")]
        [XmlArrayItem(IsNullable = false)]
public Project[] Projects;

        [XmlArray(Order = 15, ElementName="Terminals")]
        [XmlArrayItem(IsNullable = false)]
public TimeRTerminal[] Terminals;

        [XmlArray(Order = 16, ElementName="SubUnits")]
        [XmlArrayItem(IsNullable = false)]
public OrganizationalUnit[] SubUnits;

        [XmlElement(Order = 17, ElementName="Statistics")]
public OrganizationalUnitStatistics Statistics;

        [XmlArray(Order = 18, ElementName="EffectiveRights")]
        [XmlArrayItem("Right", IsNullable = false)]
public RightsAttribute[] EffectiveRights;

        [XmlElement(Order = 19, ElementName="Created")]
public System.DateTime Created;

                #region CreatedSpecified
        [XmlIgnore()]
public bool CreatedSpecified;

        #endregion

        [XmlElement(Order = 20, ElementName="Deleted")]
public System.DateTime Deleted;

                #region DeletedSpecified
        [XmlIgnore()]
public bool DeletedSpecified;

        #endregion

        [XmlElement(Order = 21, ElementName="History")]
public OrganizationalUnitHistory History;
        
        public OrganizationalUnit() {
        }
        
public OrganizationalUnit(Identifier[] id, string name, OrganizationalUnitOrRoot parentUnit, string[] path, bool isAttestUnit, bool isAttestUnitSpecified, bool isSelfAttestUnit, bool isSelfAttestUnitSpecified, bool isPayrollUnit, bool isPayrollUnitSpecified, Subsidiary subsidiary, CostCentre costCentre, ResourceMembership[] resources, AdministrationMembership[] administration, WorkdayIntervalAdministrationSummary workdayIntervalAdministrationSummary, EmployeeGroup[] employeeGroups, Permission[] permissions, Project[] projects, TimeRTerminal[] terminals, OrganizationalUnit[] subUnits, OrganizationalUnitStatistics statistics, RightsAttribute[] effectiveRights, System.DateTime created, bool createdSpecified, System.DateTime deleted, bool deletedSpecified, OrganizationalUnitHistory history) {
            this.Id = id;
            this.Name = name;
            this.ParentUnit = parentUnit;
            this.Path = path;
            this.IsAttestUnit = isAttestUnit;
            this.IsAttestUnitSpecified = isAttestUnitSpecified;
            this.IsSelfAttestUnit = isSelfAttestUnit;
            this.IsSelfAttestUnitSpecified = isSelfAttestUnitSpecified;
            this.IsPayrollUnit = isPayrollUnit;
            this.IsPayrollUnitSpecified = isPayrollUnitSpecified;
            this.Subsidiary = subsidiary;
            this.CostCentre = costCentre;
            this.Resources = resources;
            this.Administration = administration;
            this.WorkdayIntervalAdministrationSummary = workdayIntervalAdministrationSummary;
            this.EmployeeGroups = employeeGroups;
            this.Permissions = permissions;
            this.Projects = projects;
            this.Terminals = terminals;
            this.SubUnits = subUnits;
            this.Statistics = statistics;
            this.EffectiveRights = effectiveRights;
            this.Created = created;
            this.CreatedSpecified = createdSpecified;
            this.Deleted = deleted;
            this.DeletedSpecified = deletedSpecified;
            this.History = history;
        }

        public override string ToString() {
            return Name;
        }
    }
}
