namespace LanvoTo.WebTime.Bocif {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "EmployeeGroupIdentifier")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class EmployeeGroupIdentifier {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public LanvoTo.WebTime.Bocif.Identifier Item;
        
        public EmployeeGroupIdentifier() {
        }
        
        public EmployeeGroupIdentifier(LanvoTo.WebTime.Bocif.Identifier item) {
            this.Item = item;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "EmployeeIdentifier")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class EmployeeIdentifier {
        
        [System.Xml.Serialization.XmlElementAttribute("EmployeeNumber", typeof(string), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Id", typeof(LanvoTo.WebTime.Bocif.Identifier), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CurrentEmployee", typeof(object), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Identification", typeof(string), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Name", typeof(string), Order=0)]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public LanvoTo.WebTime.Bocif.EmployeeIdentifierType ItemElementName;
        
        public EmployeeIdentifier() {
        }
        
        public EmployeeIdentifier(object item, LanvoTo.WebTime.Bocif.EmployeeIdentifierType itemElementName) {
            this.Item = item;
            this.ItemElementName = itemElementName;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "OrganizationalUnitStatistics")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OrganizationalUnitStatistics {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="ResourceCount")]
        public int ResourceCount;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResourceCountSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="PrimaryResourceCount")]
        public int PrimaryResourceCount;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrimaryResourceCountSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="EmployeeGroupCount")]
        public int EmployeeGroupCount;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EmployeeGroupCountSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="TerminalCount")]
        public int TerminalCount;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TerminalCountSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="SubUnitCount")]
        public int SubUnitCount;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SubUnitCountSpecified;
        
        public OrganizationalUnitStatistics() {
        }
        
        public OrganizationalUnitStatistics(int resourceCount, bool resourceCountSpecified, int primaryResourceCount, bool primaryResourceCountSpecified, int employeeGroupCount, bool employeeGroupCountSpecified, int terminalCount, bool terminalCountSpecified, int subUnitCount, bool subUnitCountSpecified) {
            this.ResourceCount = resourceCount;
            this.ResourceCountSpecified = resourceCountSpecified;
            this.PrimaryResourceCount = primaryResourceCount;
            this.PrimaryResourceCountSpecified = primaryResourceCountSpecified;
            this.EmployeeGroupCount = employeeGroupCount;
            this.EmployeeGroupCountSpecified = employeeGroupCountSpecified;
            this.TerminalCount = terminalCount;
            this.TerminalCountSpecified = terminalCountSpecified;
            this.SubUnitCount = subUnitCount;
            this.SubUnitCountSpecified = subUnitCountSpecified;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "OrganizationalUnitIdentifier")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OrganizationalUnitIdentifier {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public LanvoTo.WebTime.Bocif.Identifier Item;
        
        public OrganizationalUnitIdentifier() {
        }
        
        public OrganizationalUnitIdentifier(LanvoTo.WebTime.Bocif.Identifier item) {
            this.Item = item;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "OrganizationIdentifier")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OrganizationIdentifier {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", typeof(LanvoTo.WebTime.Bocif.Identifier), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Name", typeof(string), Order=0)]
        public object Item;
        
        public OrganizationIdentifier() {
        }
        
        public OrganizationIdentifier(object item) {
            this.Item = item;
        }
        
        public static OrganizationIdentifier Default {
            get {
                return new OrganizationIdentifier() { Item = new LanvoTo.WebTime.Bocif.Identifier() { Value = "1" } };
            }
        }
        
        public static OrganizationIdentifier FromId(int id) {
            return new OrganizationIdentifier() { Item = new LanvoTo.WebTime.Bocif.Identifier() { Value = id.ToString() } };
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "ImportScheduleInterval")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ImportScheduleInterval {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public LanvoTo.WebTime.Bocif.Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="IsActive")]
        public bool IsActive;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsActiveSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="ScheduleIntervalType")]
        public LanvoTo.WebTime.Bocif.ScheduleIntervalType ScheduleIntervalType;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="Description")]
        public string Description;
        
        public ImportScheduleInterval() {
        }
        
        public ImportScheduleInterval(LanvoTo.WebTime.Bocif.Identifier[] id, bool isActive, bool isActiveSpecified, LanvoTo.WebTime.Bocif.ScheduleIntervalType scheduleIntervalType, string name, string description) {
            this.Id = id;
            this.IsActive = isActive;
            this.IsActiveSpecified = isActiveSpecified;
            this.ScheduleIntervalType = scheduleIntervalType;
            this.Name = name;
            this.Description = description;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "ImportSystem")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ImportSystem {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public LanvoTo.WebTime.Bocif.Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="IsActive")]
        public bool IsActive;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsActiveSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="Type")]
        public string Type;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="Options")]
        public string Options;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5, ElementName="State")]
        public string State;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=6, ElementName="ScheduleIntervals")]
        [System.Xml.Serialization.XmlArrayItemAttribute("ScheduleInterval", IsNullable=false)]
        public LanvoTo.WebTime.Bocif.ImportScheduleInterval[] ScheduleIntervals;
        
        public ImportSystem() {
        }
        
        public ImportSystem(LanvoTo.WebTime.Bocif.Identifier[] id, bool isActive, bool isActiveSpecified, string name, string type, string options, string state, LanvoTo.WebTime.Bocif.ImportScheduleInterval[] scheduleIntervals) {
            this.Id = id;
            this.IsActive = isActive;
            this.IsActiveSpecified = isActiveSpecified;
            this.Name = name;
            this.Type = type;
            this.Options = options;
            this.State = state;
            this.ScheduleIntervals = scheduleIntervals;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "ImportSystemType")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ImportSystemType {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Version")]
        public string Version;
        
        public ImportSystemType() {
        }
        
        public ImportSystemType(string name, string version) {
            this.Name = name;
            this.Version = version;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "ImportSystemCollection")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ImportSystemCollection {
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0, ElementName="ImportSystemTypes")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public LanvoTo.WebTime.Bocif.ImportSystemType[] ImportSystemTypes;
        
        [System.Xml.Serialization.XmlElementAttribute("ImportSystem", Order=1)]
        public LanvoTo.WebTime.Bocif.ImportSystem[] ImportSystem;
        
        public ImportSystemCollection() {
        }
        
        public ImportSystemCollection(LanvoTo.WebTime.Bocif.ImportSystemType[] importSystemTypes, LanvoTo.WebTime.Bocif.ImportSystem[] importSystem) {
            this.ImportSystemTypes = importSystemTypes;
            this.ImportSystem = importSystem;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "PayrollAccountCode")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PayrollAccountCode {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public LanvoTo.WebTime.Bocif.Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="IsActive")]
        public bool IsActive;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsActiveSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Account")]
        public LanvoTo.WebTime.Bocif.Account Account;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="Code")]
        public string Code;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="Description")]
        public string Description;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5, ElementName="Unit")]
        public LanvoTo.WebTime.Bocif.PayrollAccountCodeUnit Unit;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UnitSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6, ElementName="RoundOffRule")]
        public LanvoTo.WebTime.Bocif.PayrollAccountCodeRoundOffRule RoundOffRule;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RoundOffRuleSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7, ElementName="Grouping")]
        public LanvoTo.WebTime.Bocif.PayrollAccountCodeGrouping Grouping;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GroupingSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8, ElementName="Period")]
        public LanvoTo.WebTime.Bocif.PayrollAccountCodePeriod Period;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PeriodSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9, ElementName="CostCentreMode")]
        public LanvoTo.WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode CostCentreMode;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CostCentreModeSpecified;
        
        public PayrollAccountCode() {
        }
        
        public PayrollAccountCode(LanvoTo.WebTime.Bocif.Identifier[] id, bool isActive, bool isActiveSpecified, LanvoTo.WebTime.Bocif.Account account, string code, string description, LanvoTo.WebTime.Bocif.PayrollAccountCodeUnit unit, bool unitSpecified, LanvoTo.WebTime.Bocif.PayrollAccountCodeRoundOffRule roundOffRule, bool roundOffRuleSpecified, LanvoTo.WebTime.Bocif.PayrollAccountCodeGrouping grouping, bool groupingSpecified, LanvoTo.WebTime.Bocif.PayrollAccountCodePeriod period, bool periodSpecified, LanvoTo.WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode costCentreMode, bool costCentreModeSpecified) {
            this.Id = id;
            this.IsActive = isActive;
            this.IsActiveSpecified = isActiveSpecified;
            this.Account = account;
            this.Code = code;
            this.Description = description;
            this.Unit = unit;
            this.UnitSpecified = unitSpecified;
            this.RoundOffRule = roundOffRule;
            this.RoundOffRuleSpecified = roundOffRuleSpecified;
            this.Grouping = grouping;
            this.GroupingSpecified = groupingSpecified;
            this.Period = period;
            this.PeriodSpecified = periodSpecified;
            this.CostCentreMode = costCentreMode;
            this.CostCentreModeSpecified = costCentreModeSpecified;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "PayrollSystem")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PayrollSystem {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public LanvoTo.WebTime.Bocif.Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="IsActive")]
        public bool IsActive;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsActiveSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3, ElementName="Type")]
        public string Type;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="Options")]
        public string Options;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=5, ElementName="AccountCodes")]
        [System.Xml.Serialization.XmlArrayItemAttribute("AccountCode", IsNullable=false)]
        public LanvoTo.WebTime.Bocif.PayrollAccountCode[] AccountCodes;
        
        public PayrollSystem() {
        }
        
        public PayrollSystem(LanvoTo.WebTime.Bocif.Identifier[] id, bool isActive, bool isActiveSpecified, string name, string type, string options, LanvoTo.WebTime.Bocif.PayrollAccountCode[] accountCodes) {
            this.Id = id;
            this.IsActive = isActive;
            this.IsActiveSpecified = isActiveSpecified;
            this.Name = name;
            this.Type = type;
            this.Options = options;
            this.AccountCodes = accountCodes;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "PayrollSystemType")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PayrollSystemType {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Version")]
        public string Version;
        
        public PayrollSystemType() {
        }
        
        public PayrollSystemType(string name, string version) {
            this.Name = name;
            this.Version = version;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "PayrollSystemCollection")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PayrollSystemCollection {
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0, ElementName="PayrollSystemTypes")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public LanvoTo.WebTime.Bocif.PayrollSystemType[] PayrollSystemTypes;
        
        [System.Xml.Serialization.XmlElementAttribute("PayrollSystem", Order=1)]
        public LanvoTo.WebTime.Bocif.PayrollSystem[] PayrollSystem;
        
        public PayrollSystemCollection() {
        }
        
        public PayrollSystemCollection(LanvoTo.WebTime.Bocif.PayrollSystemType[] payrollSystemTypes, LanvoTo.WebTime.Bocif.PayrollSystem[] payrollSystem) {
            this.PayrollSystemTypes = payrollSystemTypes;
            this.PayrollSystem = payrollSystem;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "ContractRuleType")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ContractRuleType {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Version")]
        public string Version;
        
        public ContractRuleType() {
        }
        
        public ContractRuleType(string name, string version) {
            this.Name = name;
            this.Version = version;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "ContractType")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ContractType {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0, ElementName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Version")]
        public string Version;
        
        public ContractType() {
        }
        
        public ContractType(string name, string version) {
            this.Name = name;
            this.Version = version;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "SalaryInterval")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SalaryInterval {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=0, ElementName="Start")]
        public System.DateTime Start;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=1, ElementName="End")]
        public System.DateTime End;
        
        public SalaryInterval() {
        }
        
        public SalaryInterval(System.DateTime start, System.DateTime end) {
            this.Start = start;
            this.End = end;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "SalaryPeriod")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SalaryPeriod {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public LanvoTo.WebTime.Bocif.Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="Period")]
        public LanvoTo.WebTime.Bocif.CalendarPeriod Period;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=3, ElementName="Intervals")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public LanvoTo.WebTime.Bocif.SalaryInterval[] Intervals;
        
        public SalaryPeriod() {
        }
        
        public SalaryPeriod(LanvoTo.WebTime.Bocif.Identifier[] id, string name, LanvoTo.WebTime.Bocif.CalendarPeriod period, LanvoTo.WebTime.Bocif.SalaryInterval[] intervals) {
            this.Id = id;
            this.Name = name;
            this.Period = period;
            this.Intervals = intervals;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "ContractCollection")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ContractCollection {
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0, ElementName="SalaryPeriods")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public LanvoTo.WebTime.Bocif.SalaryPeriod[] SalaryPeriods;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1, ElementName="ContractTypes")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public LanvoTo.WebTime.Bocif.ContractType[] ContractTypes;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=2, ElementName="RuleTypes")]
        [System.Xml.Serialization.XmlArrayItemAttribute("RuleType", IsNullable=false)]
        public LanvoTo.WebTime.Bocif.ContractRuleType[] RuleTypes;
        
        [System.Xml.Serialization.XmlElementAttribute("Contract", Order=3)]
        public LanvoTo.WebTime.Bocif.Contract[] Contract;
        
        public ContractCollection() {
        }
        
        public ContractCollection(LanvoTo.WebTime.Bocif.SalaryPeriod[] salaryPeriods, LanvoTo.WebTime.Bocif.ContractType[] contractTypes, LanvoTo.WebTime.Bocif.ContractRuleType[] ruleTypes, LanvoTo.WebTime.Bocif.Contract[] contract) {
            this.SalaryPeriods = salaryPeriods;
            this.ContractTypes = contractTypes;
            this.RuleTypes = ruleTypes;
            this.Contract = contract;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "AccountDomain")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AccountDomain {
        
        [System.Xml.Serialization.XmlElementAttribute("Id", Order=0)]
        public LanvoTo.WebTime.Bocif.Identifier[] Id;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1, ElementName="Name")]
        public string Name;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2, ElementName="AllowMultipleAccountAssignmentsToActivityFromDomain")]
        public bool AllowMultipleAccountAssignmentsToActivityFromDomain;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowMultipleAccountAssignmentsToActivityFromDomainSpecified;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=3, ElementName="Groups")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public LanvoTo.WebTime.Bocif.AccountGroup[] Groups;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4, ElementName="RootAccountGroup")]
        public LanvoTo.WebTime.Bocif.AccountGroup RootAccountGroup;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5, ElementName="ConceptLevel")]
        public int ConceptLevel;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConceptLevelSpecified;
        
        public AccountDomain() {
        }
        
        public AccountDomain(LanvoTo.WebTime.Bocif.Identifier[] id, string name, bool allowMultipleAccountAssignmentsToActivityFromDomain, bool allowMultipleAccountAssignmentsToActivityFromDomainSpecified, LanvoTo.WebTime.Bocif.AccountGroup[] groups, LanvoTo.WebTime.Bocif.AccountGroup rootAccountGroup, int conceptLevel, bool conceptLevelSpecified) {
            this.Id = id;
            this.Name = name;
            this.AllowMultipleAccountAssignmentsToActivityFromDomain = allowMultipleAccountAssignmentsToActivityFromDomain;
            this.AllowMultipleAccountAssignmentsToActivityFromDomainSpecified = allowMultipleAccountAssignmentsToActivityFromDomainSpecified;
            this.Groups = groups;
            this.RootAccountGroup = rootAccountGroup;
            this.ConceptLevel = conceptLevel;
            this.ConceptLevelSpecified = conceptLevelSpecified;
        }
        
        public static readonly string ReservedTimeAccountDomain = "ReservedAccountDomain - WebtimeTimeAccounts";
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("M3.ServiceTypeGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime", TypeName = "OrganizationScheduleCollection")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OrganizationScheduleCollection {
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0, ElementName="NamedPeriods")]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public LanvoTo.WebTime.Bocif.NamedPeriod[] NamedPeriods;
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1, ElementName="Intervals")]
        [System.Xml.Serialization.XmlArrayItemAttribute("ScheduleInterval", IsNullable=false)]
        public LanvoTo.WebTime.Bocif.ScheduleIntervalType[] Intervals;
        
        [System.Xml.Serialization.XmlElementAttribute("CustomSchedule", typeof(LanvoTo.WebTime.Bocif.CustomSchedule), Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("HourlySchedule", typeof(LanvoTo.WebTime.Bocif.HourlySchedule), Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("SeasonalSchedule", typeof(LanvoTo.WebTime.Bocif.SeasonalSchedule), Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("ShiftWeekSchedule", typeof(LanvoTo.WebTime.Bocif.ShiftWeekSchedule), Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("WeeklySchedule", typeof(LanvoTo.WebTime.Bocif.WeeklySchedule), Order=2)]
        public LanvoTo.WebTime.Bocif.PlannedSchedule[] Items;
        
        public OrganizationScheduleCollection() {
        }
        
        public OrganizationScheduleCollection(LanvoTo.WebTime.Bocif.NamedPeriod[] namedPeriods, LanvoTo.WebTime.Bocif.ScheduleIntervalType[] intervals, LanvoTo.WebTime.Bocif.PlannedSchedule[] items) {
            this.NamedPeriods = namedPeriods;
            this.Intervals = intervals;
            this.Items = items;
        }
    }
}
