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
    [XmlType(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="OrganizationLicensing")]
    public class OrganizationLicensing
    {
        [XmlElement(Order = 0, ElementName="Period")]
        public LanvoTo.WebTime.Bocif.ViewPeriod Period;
        [XmlElement(Order = 1, ElementName="EmployeeLimit")]
        public int EmployeeLimit;
        [XmlIgnore]
        public bool EmployeeLimitSpecified;
        [XmlElement(Order = 2, ElementName="ProjectReporting")]
        public bool ProjectReporting;
        [XmlIgnore]
        public bool ProjectReportingSpecified;
        [XmlElement(Order = 3, ElementName="CostCentreReporting")]
        public bool CostCentreReporting;
        [XmlIgnore]
        public bool CostCentreReportingSpecified;
        [XmlElement(Order = 4, ElementName="Customer")]
        public string Customer;
        [XmlElement(Order = 5, ElementName="ActiveUsers")]
        public int ActiveUsers;
        [XmlIgnore]
        public bool ActiveUsersSpecified;
        [XmlElement(Order = 6, ElementName="InactiveUsers")]
        public int InactiveUsers;
        [XmlIgnore]
        public bool InactiveUsersSpecified;
        [XmlElement(Order = 7, ElementName="SchedulePlan")]
        public bool SchedulePlan;
        [XmlIgnore]
        public bool SchedulePlanSpecified;
        [XmlElement(Order = 8, ElementName="PersonnelLedger")]
        public bool PersonnelLedger;
        [XmlIgnore]
        public bool PersonnelLedgerSpecified;
        
        public OrganizationLicensing()
        {
        }

        public OrganizationLicensing(LanvoTo.WebTime.Bocif.ViewPeriod period, int employeeLimit, bool employeeLimitSpecified, bool projectReporting, bool projectReportingSpecified, bool costCentreReporting, bool costCentreReportingSpecified, string customer, int activeUsers, bool activeUsersSpecified, int inactiveUsers, bool inactiveUsersSpecified, bool schedulePlan, bool schedulePlanSpecified, bool personnelLedger, bool personnelLedgerSpecified)
        {
            this.Period = period;
            this.EmployeeLimit = employeeLimit;
            this.EmployeeLimitSpecified = employeeLimitSpecified;
            this.ProjectReporting = projectReporting;
            this.ProjectReportingSpecified = projectReportingSpecified;
            this.CostCentreReporting = costCentreReporting;
            this.CostCentreReportingSpecified = costCentreReportingSpecified;
            this.Customer = customer;
            this.ActiveUsers = activeUsers;
            this.ActiveUsersSpecified = activeUsersSpecified;
            this.InactiveUsers = inactiveUsers;
            this.InactiveUsersSpecified = inactiveUsersSpecified;
            this.SchedulePlan = schedulePlan;
            this.SchedulePlanSpecified = schedulePlanSpecified;
            this.PersonnelLedger = personnelLedger;
            this.PersonnelLedgerSpecified = personnelLedgerSpecified;
        }
    }
}
