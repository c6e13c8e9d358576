using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using System.CodeDom.Compiler;
namespace LanvoTo.WebTime.Bocif
{
    
    
    [GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Organization")]
    [XmlRoot(Namespace="http://www.lanvoto.se/2008/webTime")]
    public class Organization
    {
        [XmlElement("Id", Order = 0)]
        public Identifier[] Id;
        [XmlElement(Order = 1, ElementName="Name")]
        public string Name;
        [XmlElement(Order = 2, ElementName="Licensing")]
        public OrganizationLicensing Licensing;
        [XmlElement(Order = 3, ElementName="Settings")]
        public Settings Settings;
        [XmlElement(Order = 4, ElementName="Schedules")]
        public OrganizationScheduleCollection Schedules;
        [XmlArray(Order = 5, ElementName="Accounts")]
        [XmlArrayItem(IsNullable=false)]
        public AccountGroup[] Accounts;
        [XmlArray(Order = 6, ElementName="AccountDomains")]
        [XmlArrayItem("Domain", IsNullable=false)]
        public AccountDomain[] AccountDomains;
        [XmlElement(Order = 7, ElementName="Contracts")]
        public ContractCollection Contracts;
        [XmlElement(Order = 8, ElementName="PayrollSystems")]
        public PayrollSystemCollection PayrollSystems;
        [XmlElement(Order = 9, ElementName="ImportSystems")]
        public ImportSystemCollection ImportSystems;
        [XmlArray(Order = 10, ElementName="RightsGroups")]
        [XmlArrayItem(IsNullable=false)]
        public RightsGroup[] RightsGroups;
        [XmlArray(Order = 11, ElementName="Subsidiaries")]
        [XmlArrayItem(IsNullable=false)]
        public Subsidiary[] Subsidiaries;
        [XmlArray(Order = 12, ElementName="Units")]
        [XmlArrayItem(IsNullable=false)]
        public OrganizationalUnit[] Units;
        [XmlArray(Order = 13, ElementName="EffectiveRights")]
        [XmlArrayItem("Right", IsNullable=false)]
        public RightsAttribute[] EffectiveRights;
        
        public Organization()
        {
        }

        public Organization(Identifier[] id, string name, OrganizationLicensing licensing, Settings settings, OrganizationScheduleCollection schedules, AccountGroup[] accounts, AccountDomain[] accountDomains, ContractCollection contracts, PayrollSystemCollection payrollSystems, ImportSystemCollection importSystems, RightsGroup[] rightsGroups, Subsidiary[] subsidiaries, OrganizationalUnit[] units, RightsAttribute[] effectiveRights)
        {
            this.Id = id;
            this.Name = name;
            this.Licensing = licensing;
            this.Settings = settings;
            this.Schedules = schedules;
            this.Accounts = accounts;
            this.AccountDomains = accountDomains;
            this.Contracts = contracts;
            this.PayrollSystems = payrollSystems;
            this.ImportSystems = importSystems;
            this.RightsGroups = rightsGroups;
            this.Subsidiaries = subsidiaries;
            this.Units = units;
            this.EffectiveRights = effectiveRights;
        }
    }
}
