namespace LanvoTo.WebTime.Bocif {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ContractReferenceCollection")]
    public class ContractReferenceCollection {
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0, ElementName="NamedPeriodReferences")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public NamedPeriodReference[] NamedPeriodReferences;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1, ElementName="ScheduleIntervalTypeReferences")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public ScheduleIntervalTypeReference[] ScheduleIntervalTypeReferences;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=2, ElementName="AccountReferences")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AccountReference[] AccountReferences;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=3, ElementName="RegistrationReasonReferences")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public RegistrationReasonReference[] RegistrationReasonReferences;
        
        public ContractReferenceCollection() {
        }
        
        public ContractReferenceCollection(NamedPeriodReference[] namedPeriodReferences, ScheduleIntervalTypeReference[] scheduleIntervalTypeReferences, AccountReference[] accountReferences, RegistrationReasonReference[] registrationReasonReferences) {
            this.NamedPeriodReferences = namedPeriodReferences;
            this.ScheduleIntervalTypeReferences = scheduleIntervalTypeReferences;
            this.AccountReferences = accountReferences;
            this.RegistrationReasonReferences = registrationReasonReferences;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="NamedPeriodReference")]
    public class NamedPeriodReference {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Value")]
        public int Value;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValueSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="NamedPeriod")]
        public NamedPeriod NamedPeriod;
        
        public NamedPeriodReference() {
        }
        
        public NamedPeriodReference(int value, bool valueSpecified, NamedPeriod namedPeriod) {
            this.Value = value;
            this.ValueSpecified = valueSpecified;
            this.NamedPeriod = namedPeriod;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ScheduleIntervalTypeReference")]
    public class ScheduleIntervalTypeReference {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Value")]
        public int Value;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValueSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="ScheduleIntervalType")]
        public ScheduleIntervalType ScheduleIntervalType;
        
        public ScheduleIntervalTypeReference() {
        }
        
        public ScheduleIntervalTypeReference(int value, bool valueSpecified, ScheduleIntervalType scheduleIntervalType) {
            this.Value = value;
            this.ValueSpecified = valueSpecified;
            this.ScheduleIntervalType = scheduleIntervalType;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="AccountReference")]
    public class AccountReference {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Value")]
        public int Value;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValueSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("TimeAccount", typeof(TimeAccount), Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("UnitAccount", typeof(UnitAccount), Order=1)]
        public Account Item;
        
        public AccountReference() {
        }
        
        public AccountReference(int value, bool valueSpecified, Account item) {
            this.Value = value;
            this.ValueSpecified = valueSpecified;
            this.Item = item;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="RegistrationReasonReference")]
    public class RegistrationReasonReference {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Value")]
        public int Value;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValueSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="RegistrationReason")]
        public RegistrationReason RegistrationReason;
        
        public RegistrationReasonReference() {
        }
        
        public RegistrationReasonReference(int value, bool valueSpecified, RegistrationReason registrationReason) {
            this.Value = value;
            this.ValueSpecified = valueSpecified;
            this.RegistrationReason = registrationReason;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ContractRule")]
    public class ContractRule {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Type")]
        public string Type;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="Options")]
        public string Options;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="References")]
        public ContractReferenceCollection References;
        
        [System.Xml.Serialization.XmlElementAttribute("RuleInterval", Order=5)]
        public ContractRuleInterval[] RuleInterval;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6, ElementName="IsActive")]
        public bool IsActive;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsActiveSpecified;
        
        public ContractRule() {
        }
        
        public ContractRule(Identifier[] id, string name, string type, string options, ContractReferenceCollection references, ContractRuleInterval[] ruleInterval, bool isActive, bool isActiveSpecified) {
            this.Id = id;
            this.Name = name;
            this.Type = type;
            this.Options = options;
            this.References = references;
            this.RuleInterval = ruleInterval;
            this.IsActive = isActive;
            this.IsActiveSpecified = isActiveSpecified;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ContractRuleInterval")]
    public class ContractRuleInterval {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="ScheduleInterval")]
        public ScheduleIntervalType ScheduleInterval;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="ScheduleStandardInterval")]
        public ScheduleStandardIntervalType ScheduleStandardInterval;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScheduleStandardIntervalSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("TimeAccount", typeof(TimeAccount), Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("UnitAccount", typeof(UnitAccount), Order=2)]
        public Account Item;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="RegistrationReason")]
        public RegistrationReason RegistrationReason;
        
        public ContractRuleInterval() {
        }
        
        public ContractRuleInterval(ScheduleIntervalType scheduleInterval, ScheduleStandardIntervalType scheduleStandardInterval, bool scheduleStandardIntervalSpecified, Account item, RegistrationReason registrationReason) {
            this.ScheduleInterval = scheduleInterval;
            this.ScheduleStandardInterval = scheduleStandardInterval;
            this.ScheduleStandardIntervalSpecified = scheduleStandardIntervalSpecified;
            this.Item = item;
            this.RegistrationReason = registrationReason;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="EmploymentPlannedSchedule")]
    public class EmploymentPlannedSchedule {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Absence")]
        public ScheduleCollection Absence;
        
        public EmploymentPlannedSchedule() {
        }
        
        public EmploymentPlannedSchedule(ScheduleCollection absence) {
            this.Absence = absence;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="AttendanceStatus")]
    public class AttendanceStatus {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Availability")]
        public Availability Availability;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="IntervalType")]
        public ScheduleIntervalType IntervalType;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="ExpectedChange")]
        public AttendanceStatusChange ExpectedChange;
        
        public AttendanceStatus() {
        }
        
        public AttendanceStatus(Availability availability, ScheduleIntervalType intervalType, AttendanceStatusChange expectedChange) {
            this.Availability = availability;
            this.IntervalType = intervalType;
            this.ExpectedChange = expectedChange;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="AttendanceStatusChange")]
    public class AttendanceStatusChange {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="TimeOfChange")]
        public System.DateTime TimeOfChange;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Availability")]
        public Availability Availability;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="IntervalType")]
        public ScheduleIntervalType IntervalType;
        
        public AttendanceStatusChange() {
        }
        
        public AttendanceStatusChange(System.DateTime timeOfChange, Availability availability, ScheduleIntervalType intervalType) {
            this.TimeOfChange = timeOfChange;
            this.Availability = availability;
            this.IntervalType = intervalType;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ResourceMembership")]
    public class ResourceMembership {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Employment")]
        public Employment Employment;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="OrganizationalUnit")]
        public OrganizationalUnit OrganizationalUnit;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="IsPrimary")]
        public bool IsPrimary;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPrimarySpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="IsAttestationDelegated")]
        public bool IsAttestationDelegated;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsAttestationDelegatedSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5, ElementName="IsPayrollDelegated")]
        public bool IsPayrollDelegated;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPayrollDelegatedSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6, ElementName="PersonalRights")]
        public PersonalRights PersonalRights;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7, ElementName="DelegatedRights")]
        public DelegatedRights DelegatedRights;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8, ElementName="RightsFromPrimary")]
        public DelegatedRights RightsFromPrimary;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9, ElementName="PlannedSchedule")]
        public ResourcePlannedSchedule PlannedSchedule;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=10, ElementName="AccountBalance")]
        [System.Xml.Serialization.XmlArrayItemAttribute("UnitTransaction", typeof(UnitAccountBalance), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(TimeAccountBalance), IsNullable=false)]
        public AccountBalance[] AccountBalance;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11, ElementName="WorkdayAdministrationSummary")]
        public WorkdayIntervalAdministrationSummary WorkdayAdministrationSummary;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=12, ElementName="Workdays")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Workday[] Workdays;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13, ElementName="Created")]
        public System.DateTime Created;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreatedSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14, ElementName="Deleted")]
        public System.DateTime Deleted;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeletedSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15, ElementName="History")]
        public ResourceHistory History;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=16, ElementName="ActivityProgresses")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Progress", IsNullable=false)]
        public ActivityProgress[] ActivityProgresses;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=17, ElementName="OnCalls")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public OnCall[] OnCalls;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18, ElementName="IsOnCallEnabled")]
        public bool IsOnCallEnabled;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsOnCallEnabledSpecified;
        
        public ResourceMembership() {
        }
        
        public ResourceMembership(Identifier[] id, Employment employment, OrganizationalUnit organizationalUnit, bool isPrimary, bool isPrimarySpecified, bool isAttestationDelegated, bool isAttestationDelegatedSpecified, bool isPayrollDelegated, bool isPayrollDelegatedSpecified, PersonalRights personalRights, DelegatedRights delegatedRights, DelegatedRights rightsFromPrimary, ResourcePlannedSchedule plannedSchedule, AccountBalance[] accountBalance, WorkdayIntervalAdministrationSummary workdayAdministrationSummary, Workday[] workdays, System.DateTime created, bool createdSpecified, System.DateTime deleted, bool deletedSpecified, ResourceHistory history, ActivityProgress[] activityProgresses, OnCall[] onCalls, bool isOnCallEnabled, bool isOnCallEnabledSpecified) {
            this.Id = id;
            this.Employment = employment;
            this.OrganizationalUnit = organizationalUnit;
            this.IsPrimary = isPrimary;
            this.IsPrimarySpecified = isPrimarySpecified;
            this.IsAttestationDelegated = isAttestationDelegated;
            this.IsAttestationDelegatedSpecified = isAttestationDelegatedSpecified;
            this.IsPayrollDelegated = isPayrollDelegated;
            this.IsPayrollDelegatedSpecified = isPayrollDelegatedSpecified;
            this.PersonalRights = personalRights;
            this.DelegatedRights = delegatedRights;
            this.RightsFromPrimary = rightsFromPrimary;
            this.PlannedSchedule = plannedSchedule;
            this.AccountBalance = accountBalance;
            this.WorkdayAdministrationSummary = workdayAdministrationSummary;
            this.Workdays = workdays;
            this.Created = created;
            this.CreatedSpecified = createdSpecified;
            this.Deleted = deleted;
            this.DeletedSpecified = deletedSpecified;
            this.History = history;
            this.ActivityProgresses = activityProgresses;
            this.OnCalls = onCalls;
            this.IsOnCallEnabled = isOnCallEnabled;
            this.IsOnCallEnabledSpecified = isOnCallEnabledSpecified;
        }
        
        public string GetCostCentre(string noValueValue) {
            if (((this.OrganizationalUnit != null) 
                        && ((this.OrganizationalUnit.CostCentre != null) 
                        && !(string.IsNullOrEmpty(this.OrganizationalUnit.CostCentre.Name))))) {
                return this.OrganizationalUnit.CostCentre.Name;
            }
            return noValueValue;
        }

        /// <summary>
        /// Returns true if this membership is the primary membership, and false otherwise.
        /// </summary>
        public bool IsHomeCostCentre {
            get {
                return this.IsPrimarySpecified && this.IsPrimary;
            }
        }

        /// <summary>
        /// Every account transaction of the membership's workday intervals (the payroll statistics read them).
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public AccountTransaction[] AccountTransactions {
            get {
                System.Collections.Generic.List<AccountTransaction> all = new System.Collections.Generic.List<AccountTransaction>();
                if (this.Workdays != null)
                    foreach (Workday wd in this.Workdays)
                        if (wd.WorkdayIntervals != null)
                            foreach (WorkdayInterval wi in wd.WorkdayIntervals)
                                if (wi.AccountTransactions != null)
                                    all.AddRange(wi.AccountTransactions);
                return all.ToArray();
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PersonalRights")]
    public class PersonalRights {
        
        [System.Xml.Serialization.XmlElementAttribute("Rights", typeof(RightsGroup), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("None", typeof(object), Order=0)]
        public object Item;
        
        public PersonalRights() {
        }
        
        public PersonalRights(object item) {
            this.Item = item;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="RightsGroup")]
    public class RightsGroup {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=2, ElementName="Usages")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Usage", IsNullable=false)]
        public RightsGroupUsage[] Usages;
        
        [System.Xml.Serialization.XmlElementAttribute("Granted", Order=3)]
        public RightsAttribute[] Granted;
        
        [System.Xml.Serialization.XmlElementAttribute("Denied", Order=4)]
        public RightsAttribute[] Denied;
        
        public RightsGroup() {
        }
        
        public RightsGroup(Identifier[] id, string name, RightsGroupUsage[] usages, RightsAttribute[] granted, RightsAttribute[] denied) {
            this.Id = id;
            this.Name = name;
            this.Usages = usages;
            this.Granted = granted;
            this.Denied = denied;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="DelegatedRights")]
    public class DelegatedRights {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Rights")]
        public RightsGroup Rights;
        
        public DelegatedRights() {
        }
        
        public DelegatedRights(RightsGroup rights) {
            this.Rights = rights;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ResourcePlannedSchedule")]
    public class ResourcePlannedSchedule {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Attendance")]
        public ScheduleCollection Attendance;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="AttendanceSupplement")]
        public ScheduleCollection AttendanceSupplement;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=2, ElementName="Substitutions")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public ScheduleSubstitution[] Substitutions;
        
        public ResourcePlannedSchedule() {
        }
        
        public ResourcePlannedSchedule(ScheduleCollection attendance, ScheduleCollection attendanceSupplement, ScheduleSubstitution[] substitutions) {
            this.Attendance = attendance;
            this.AttendanceSupplement = attendanceSupplement;
            this.Substitutions = substitutions;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ScheduleSubstitution")]
    public class ScheduleSubstitution {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Start")]
        public System.DateTime Start;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="End")]
        public System.DateTime End;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Reason")]
        public ScheduleSubstitutionReason Reason;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReasonSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="Attendance")]
        public ScheduleCollection Attendance;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="AttendanceSupplement")]
        public ScheduleCollection AttendanceSupplement;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5, ElementName="ResourceReplacedWith")]
        public ResourceMembership ResourceReplacedWith;
        
        public ScheduleSubstitution() {
        }
        
        public ScheduleSubstitution(System.DateTime start, bool startSpecified, System.DateTime end, bool endSpecified, ScheduleSubstitutionReason reason, bool reasonSpecified, ScheduleCollection attendance, ScheduleCollection attendanceSupplement, ResourceMembership resourceReplacedWith) {
            this.Start = start;
            this.StartSpecified = startSpecified;
            this.End = end;
            this.EndSpecified = endSpecified;
            this.Reason = reason;
            this.ReasonSpecified = reasonSpecified;
            this.Attendance = attendance;
            this.AttendanceSupplement = attendanceSupplement;
            this.ResourceReplacedWith = resourceReplacedWith;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="AccountBalance")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeAccountBalance))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitAccountBalance))]
    public abstract class AccountBalance {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="OrganizationalUnit")]
        public OrganizationalUnit OrganizationalUnit;

        public AccountBalance() {
        }
        
        public AccountBalance(OrganizationalUnit organizationalUnit) {
            this.OrganizationalUnit = organizationalUnit;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="TimeAccountBalance")]
    public class TimeAccountBalance : AccountBalance {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Account")]
        public TimeAccount Account;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="duration", Order=1, ElementName="BalanceForward")]
        public string BalanceForward;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="duration", Order=2, ElementName="Balance")]
        public string Balance;
        
        public TimeAccountBalance() {
        }
        
        public TimeAccountBalance(TimeAccount account, string balanceForward, string balance) {
            this.Account = account;
            this.BalanceForward = balanceForward;
            this.Balance = balance;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="UnitAccountBalance")]
    public class UnitAccountBalance : AccountBalance {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Account")]
        public UnitAccount Account;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="BalanceForward")]
        public long BalanceForward;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Balance")]
        public long Balance;
        
        public UnitAccountBalance() {
        }
        
        public UnitAccountBalance(UnitAccount account, long balanceForward, long balance) {
            this.Account = account;
            this.BalanceForward = balanceForward;
            this.Balance = balance;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="WorkdayIntervalAdministrationSummary")]
    public class WorkdayIntervalAdministrationSummary {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Approval")]
        public WorkdayIntervalApprovalSummary Approval;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="SelfAttest")]
        public WorkdayIntervalSelfAttestSummary SelfAttest;
        
        [System.Xml.Serialization.XmlElementAttribute("Attest", Order=2)]
        public WorkdayIntervalAttestSummary[] Attest;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="Payroll")]
        public WorkdayIntervalPayrollSummary Payroll;
        
        public WorkdayIntervalAdministrationSummary() {
        }
        
        public WorkdayIntervalAdministrationSummary(WorkdayIntervalApprovalSummary approval, WorkdayIntervalSelfAttestSummary selfAttest, WorkdayIntervalAttestSummary[] attest, WorkdayIntervalPayrollSummary payroll) {
            this.Approval = approval;
            this.SelfAttest = selfAttest;
            this.Attest = attest;
            this.Payroll = payroll;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="WorkdayIntervalApprovalSummary")]
    public class WorkdayIntervalApprovalSummary {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Approved")]
        public int Approved;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Unapproved")]
        public int Unapproved;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Approvable")]
        public int Approvable;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="Unapprovable")]
        public int Unapprovable;
        
        public WorkdayIntervalApprovalSummary() {
        }
        
        public WorkdayIntervalApprovalSummary(int approved, int unapproved, int approvable, int unapprovable) {
            this.Approved = approved;
            this.Unapproved = unapproved;
            this.Approvable = approvable;
            this.Unapprovable = unapprovable;
        }
    }
}
