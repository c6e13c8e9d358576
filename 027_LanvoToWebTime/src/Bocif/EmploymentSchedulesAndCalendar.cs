namespace LanvoTo.WebTime.Bocif {
	using System;
	using System.Web.Services;
	using System.Diagnostics;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	using System.ComponentModel;
	
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Employment")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class Employment {
		[System.Xml.Serialization.XmlElementAttribute("Id", Order = 0)]
		public Identifier[] Id;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Employee")]
		public Employee Employee;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="EmploymentNumber")]
		public string EmploymentNumber;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 3, ElementName="EffectiveStartDate")]
		public System.DateTime EffectiveStartDate;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool EffectiveStartDateSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 4, ElementName="Subsidiary")]
		public Subsidiary Subsidiary;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 5, ElementName="Contract")]
		public Contract Contract;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 6, ElementName="PlannedSchedule")]
		public EmploymentPlannedSchedule PlannedSchedule;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 7, ElementName="Attendance")]
		public AttendanceStatus Attendance;
		
		[System.Xml.Serialization.XmlArrayAttribute(Order = 8, ElementName="ResourceMemberships")]
		[System.Xml.Serialization.XmlArrayItemAttribute("Resource", IsNullable=false)]
		public ResourceMembership[] ResourceMemberships;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 9, ElementName="Created")]
		public System.DateTime Created;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool CreatedSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 10, ElementName="Deleted")]
		public System.DateTime Deleted;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DeletedSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 11, ElementName="History")]
		public EmploymentHistory History;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 12, ElementName="IsCostCentreEnabled")]
		public bool IsCostCentreEnabled;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool IsCostCentreEnabledSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 13, ElementName="AutoReturnToCostCentreHome")]
		public bool AutoReturnToCostCentreHome;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool AutoReturnToCostCentreHomeSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 14, ElementName="WeeklyWorkingHours")]
		public int WeeklyWorkingHours;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool WeeklyWorkingHoursSpecified;
		
		public Employment() {
		}
		
		public Employment(Identifier[] id, Employee employee, string employmentNumber, System.DateTime effectiveStartDate, bool effectiveStartDateSpecified, Subsidiary subsidiary, Contract contract, EmploymentPlannedSchedule plannedSchedule, AttendanceStatus attendance, ResourceMembership[] resourceMemberships, System.DateTime created, bool createdSpecified, System.DateTime deleted, bool deletedSpecified, EmploymentHistory history, bool isCostCentreEnabled, bool isCostCentreEnabledSpecified, bool autoReturnToCostCentreHome, bool autoReturnToCostCentreHomeSpecified, int weeklyWorkingHours, bool weeklyWorkingHoursSpecified) {
			this.Id = id;
			this.Employee = employee;
			this.EmploymentNumber = employmentNumber;
			this.EffectiveStartDate = effectiveStartDate;
			this.EffectiveStartDateSpecified = effectiveStartDateSpecified;
			this.Subsidiary = subsidiary;
			this.Contract = contract;
			this.PlannedSchedule = plannedSchedule;
			this.Attendance = attendance;
			this.ResourceMemberships = resourceMemberships;
			this.Created = created;
			this.CreatedSpecified = createdSpecified;
			this.Deleted = deleted;
			this.DeletedSpecified = deletedSpecified;
			this.History = history;
			this.IsCostCentreEnabled = isCostCentreEnabled;
			this.IsCostCentreEnabledSpecified = isCostCentreEnabledSpecified;
			this.AutoReturnToCostCentreHome = autoReturnToCostCentreHome;
			this.AutoReturnToCostCentreHomeSpecified = autoReturnToCostCentreHomeSpecified;
			this.WeeklyWorkingHours = weeklyWorkingHours;
			this.WeeklyWorkingHoursSpecified = weeklyWorkingHoursSpecified;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Subsidiary")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class Subsidiary {
		[System.Xml.Serialization.XmlElementAttribute("Id", Order = 0)]
		public Identifier[] Id;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Name")]
		public string Name;
		
		[System.Xml.Serialization.XmlArrayAttribute(Order = 2, ElementName="Employments")]
		[System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public Employment[] Employments;
		
		[System.Xml.Serialization.XmlArrayAttribute(Order = 3, ElementName="Units")]
		[System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public OrganizationalUnit[] Units;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 4, ElementName="Orgnr")]
		public string Orgnr;
		
		public Subsidiary() {
		}
		
		public Subsidiary(Identifier[] id, string name, Employment[] employments, OrganizationalUnit[] units, string orgnr) {
			this.Id = id;
			this.Name = name;
			this.Employments = employments;
			this.Units = units;
			this.Orgnr = orgnr;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="Contract")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class Contract {
		[System.Xml.Serialization.XmlElementAttribute("Id", Order = 0)]
		public Identifier[] Id;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Name")]
		public string Name;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="Type")]
		public string Type;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 3, ElementName="Options")]
		public string Options;
		
		[System.Xml.Serialization.XmlArrayAttribute(Order = 4, ElementName="RegistrationReasons")]
		[System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public ContractReasonGroup[] RegistrationReasons;
		
		[System.Xml.Serialization.XmlArrayAttribute(Order = 5, ElementName="ManualTransactionAccountGroups")]
		[System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public AccountGroup[] ManualTransactionAccountGroups;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 6, ElementName="References")]
		public ContractReferenceCollection References;
		
		[System.Xml.Serialization.XmlArrayAttribute(Order = 7, ElementName="Rules")]
		[System.Xml.Serialization.XmlArrayItemAttribute("Rule", IsNullable=false)]
		public ContractRule[] Rules;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 8, ElementName="IsHidden")]
		public bool IsHidden;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool IsHiddenSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 9, ElementName="SickFirstDayIntervalSubType")]
		public int SickFirstDayIntervalSubType;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SickFirstDayIntervalSubTypeSpecified;
		
		public Contract() {
		}
		
		public Contract(Identifier[] id, string name, string type, string options, ContractReasonGroup[] registrationReasons, AccountGroup[] manualTransactionAccountGroups, ContractReferenceCollection references, ContractRule[] rules, bool isHidden, bool isHiddenSpecified, int sickFirstDayIntervalSubType, bool sickFirstDayIntervalSubTypeSpecified) {
			this.Id = id;
			this.Name = name;
			this.Type = type;
			this.Options = options;
			this.RegistrationReasons = registrationReasons;
			this.ManualTransactionAccountGroups = manualTransactionAccountGroups;
			this.References = references;
			this.Rules = rules;
			this.IsHidden = isHidden;
			this.IsHiddenSpecified = isHiddenSpecified;
			this.SickFirstDayIntervalSubType = sickFirstDayIntervalSubType;
			this.SickFirstDayIntervalSubTypeSpecified = sickFirstDayIntervalSubTypeSpecified;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ContractReasonGroup")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class ContractReasonGroup {
		[System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Position")]
		public int Position;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PositionSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="ReasonGroup")]
		public RegistrationReasonGroup ReasonGroup;
		
		public ContractReasonGroup() {
		}
		
		public ContractReasonGroup(int position, bool positionSpecified, RegistrationReasonGroup reasonGroup) {
			this.Position = position;
			this.PositionSpecified = positionSpecified;
			this.ReasonGroup = reasonGroup;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="RegistrationReasonGroup")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class RegistrationReasonGroup {
		[System.Xml.Serialization.XmlElementAttribute("Id", Order = 0)]
		public Identifier[] Id;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Name")]
		public string Name;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="Text")]
		public string Text;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 3, ElementName="Function")]
		public RegistrationReasonGroupFunction Function;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool FunctionSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute("Reason", Order = 4)]
		public RegistrationReason[] Reason;
		
		public RegistrationReasonGroup() {
		}
		
		public RegistrationReasonGroup(Identifier[] id, string name, string text, RegistrationReasonGroupFunction function, bool functionSpecified, RegistrationReason[] reason) {
			this.Id = id;
			this.Name = name;
			this.Text = text;
			this.Function = function;
			this.FunctionSpecified = functionSpecified;
			this.Reason = reason;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="RegistrationReason")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class RegistrationReason {
		[System.Xml.Serialization.XmlElementAttribute("Id", Order = 0)]
		public Identifier[] Id;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Code")]
		public string Code;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="Group")]
		public string Group;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 3, ElementName="Position")]
		public int Position;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PositionSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 4, ElementName="Text")]
		public string Text;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 5, ElementName="Description")]
		public string Description;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 6, ElementName="DatePrompt")]
		public RegistrationDatePrompt DatePrompt;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DatePromptSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 7, ElementName="Usage")]
		public RegistrationUsage Usage;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool UsageSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 8, ElementName="PlanningSchedule")]
		public ScheduleIntervalType PlanningSchedule;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 9, ElementName="SubstitutionSchedule")]
		public ScheduleCollection SubstitutionSchedule;
		
		public RegistrationReason() {
		}
		
		public RegistrationReason(Identifier[] id, string code, string group, int position, bool positionSpecified, string text, string description, RegistrationDatePrompt datePrompt, bool datePromptSpecified, RegistrationUsage usage, bool usageSpecified, ScheduleIntervalType planningSchedule, ScheduleCollection substitutionSchedule) {
			this.Id = id;
			this.Code = code;
			this.Group = group;
			this.Position = position;
			this.PositionSpecified = positionSpecified;
			this.Text = text;
			this.Description = description;
			this.DatePrompt = datePrompt;
			this.DatePromptSpecified = datePromptSpecified;
			this.Usage = usage;
			this.UsageSpecified = usageSpecified;
			this.PlanningSchedule = planningSchedule;
			this.SubstitutionSchedule = substitutionSchedule;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="ScheduleCollection")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class ScheduleCollection {
		[System.Xml.Serialization.XmlElementAttribute("CustomSchedule", typeof(CustomSchedule), Order = 0)]
		[System.Xml.Serialization.XmlElementAttribute("HourlySchedule", typeof(HourlySchedule), Order = 0)]
		[System.Xml.Serialization.XmlElementAttribute("SeasonalSchedule", typeof(SeasonalSchedule), Order = 0)]
		[System.Xml.Serialization.XmlElementAttribute("ShiftWeekSchedule", typeof(ShiftWeekSchedule), Order = 0)]
		[System.Xml.Serialization.XmlElementAttribute("WeeklySchedule", typeof(WeeklySchedule), Order = 0)]
		public PlannedSchedule Item;
		
		public ScheduleCollection() {
		}
		
		public ScheduleCollection(PlannedSchedule item) {
			this.Item = item;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(HourlySchedule))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(WeeklySchedule))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(ShiftWeekSchedule))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(SeasonalSchedule))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomSchedule))]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PlannedSchedule")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class PlannedSchedule {
		[System.Xml.Serialization.XmlElementAttribute("Id", Order = 0)]
		public Identifier[] Id;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Name")]
		public string Name;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="IsShared")]
		public bool IsShared;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool IsSharedSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 3, ElementName="IsOnCall")]
		public bool IsOnCall;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool IsOnCallSpecified;
		
		[System.Xml.Serialization.XmlArrayAttribute(Order = 4, ElementName="IntervalTypes")]
		[System.Xml.Serialization.XmlArrayItemAttribute("ScheduleInterval", IsNullable=false)]
		public ScheduleIntervalType[] IntervalTypes;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 5, ElementName="IsHidden")]
		public bool IsHidden;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool IsHiddenSpecified;
		
		public PlannedSchedule() {
		}
		
		public PlannedSchedule(Identifier[] id, string name, bool isShared, bool isSharedSpecified, bool isOnCall, bool isOnCallSpecified, ScheduleIntervalType[] intervalTypes, bool isHidden, bool isHiddenSpecified) {
			this.Id = id;
			this.Name = name;
			this.IsShared = isShared;
			this.IsSharedSpecified = isSharedSpecified;
			this.IsOnCall = isOnCall;
			this.IsOnCallSpecified = isOnCallSpecified;
			this.IntervalTypes = intervalTypes;
			this.IsHidden = isHidden;
			this.IsHiddenSpecified = isHiddenSpecified;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="CustomSchedule")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class CustomSchedule : PlannedSchedule {
		[System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="CustomDateSet")]
		public string CustomDateSet;
		
		public CustomSchedule() {
		}
		
		public CustomSchedule(string customDateSet) {
			this.CustomDateSet = customDateSet;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="WeeklySchedule")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class WeeklySchedule : PlannedSchedule {
		[System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="RegisterBreaks")]
		public bool RegisterBreaks;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool RegisterBreaksSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute("Entries", Order = 1)]
		public WeeklyScheduleEntry[] Entries;
		
		public WeeklySchedule() {
		}
		
		public WeeklySchedule(bool registerBreaks, bool registerBreaksSpecified, WeeklyScheduleEntry[] entries) {
			this.RegisterBreaks = registerBreaks;
			this.RegisterBreaksSpecified = registerBreaksSpecified;
			this.Entries = entries;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="WeeklyScheduleEntry")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class WeeklyScheduleEntry {
		[System.Xml.Serialization.XmlElementAttribute("DayOfWeek", typeof(int), Order = 0)]
		[System.Xml.Serialization.XmlElementAttribute("NamedPeriod", typeof(NamedPeriod), Order = 0)]
		public object Item;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Attendance")]
		public WeeklyScheduleEntryInterval Attendance;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="AmBreak")]
		public WeeklyScheduleEntryInterval AmBreak;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 3, ElementName="LunchBreak")]
		public WeeklyScheduleEntryInterval LunchBreak;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 4, ElementName="PmBreak")]
		public WeeklyScheduleEntryInterval PmBreak;
		
		public WeeklyScheduleEntry() {
		}
		
		public WeeklyScheduleEntry(object item, WeeklyScheduleEntryInterval attendance, WeeklyScheduleEntryInterval amBreak, WeeklyScheduleEntryInterval lunchBreak, WeeklyScheduleEntryInterval pmBreak) {
			this.Item = item;
			this.Attendance = attendance;
			this.AmBreak = amBreak;
			this.LunchBreak = lunchBreak;
			this.PmBreak = pmBreak;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="NamedPeriod")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class NamedPeriod {
		[System.Xml.Serialization.XmlElementAttribute("Id", Order = 0)]
		public Identifier[] Id;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Name")]
		public string Name;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="Category")]
		public NamedPeriodCategory Category;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool CategorySpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 3, ElementName="IsDeleted")]
		public bool IsDeleted;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool IsDeletedSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 4, ElementName="PeriodSet")]
		public PeriodSet PeriodSet;
		
		public NamedPeriod() {
		}
		
		public NamedPeriod(Identifier[] id, string name, NamedPeriodCategory category, bool categorySpecified, bool isDeleted, bool isDeletedSpecified, PeriodSet periodSet) {
			this.Id = id;
			this.Name = name;
			this.Category = category;
			this.CategorySpecified = categorySpecified;
			this.IsDeleted = isDeleted;
			this.IsDeletedSpecified = isDeletedSpecified;
			this.PeriodSet = periodSet;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="PeriodSet")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class PeriodSet {
		[System.Xml.Serialization.XmlArrayAttribute(Order = 0, ElementName="Periods")]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(TimePeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(ShiftWeekPeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(CalendarPeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(DateTimePeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(NamedPeriod), IsNullable=false)]
		public object[] Periods;
		
		[System.Xml.Serialization.XmlArrayAttribute(Order = 1, ElementName="MustInclude")]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(CalendarPeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(TimePeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(ShiftWeekPeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(DateTimePeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(NamedPeriod), IsNullable=false)]
		public object[] MustInclude;
		
		[System.Xml.Serialization.XmlArrayAttribute(Order = 2, ElementName="MustNotInclude")]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(ShiftWeekPeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(CalendarPeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(NamedPeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(DateTimePeriod), IsNullable=false)]
		[System.Xml.Serialization.XmlArrayItemAttribute(typeof(TimePeriod), IsNullable=false)]
		public object[] MustNotInclude;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 3, ElementName="CustomExpression")]
		public string CustomExpression;
		
		public PeriodSet() {
		}
		
		public PeriodSet(object[] periods, object[] mustInclude, object[] mustNotInclude, string customExpression) {
			this.Periods = periods;
			this.MustInclude = mustInclude;
			this.MustNotInclude = mustNotInclude;
			this.CustomExpression = customExpression;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="CalendarPeriod")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class CalendarPeriod {
		[System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Start")]
		public CalendarEvent Start;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Duration")]
		public CalendarDuration Duration;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="End")]
		public CalendarEvent End;
		
		public CalendarPeriod() {
		}
		
		public CalendarPeriod(CalendarEvent start, CalendarDuration duration, CalendarEvent end) {
			this.Start = start;
			this.Duration = duration;
			this.End = end;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="CalendarEvent")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class CalendarEvent {
		[System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Index")]
		public int Index;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="IndexOrder")]
		public CalendarEventIndexOrder IndexOrder;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 2, ElementName="Unit")]
		public CalendarEventUnit Unit;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 3, ElementName="Interval")]
		public CalendarEventInterval Interval;
		
		public CalendarEvent() {
		}
		
		public CalendarEvent(int index, CalendarEventIndexOrder indexOrder, CalendarEventUnit unit, CalendarEventInterval interval) {
			this.Index = index;
			this.IndexOrder = indexOrder;
			this.Unit = unit;
			this.Interval = interval;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="CalendarEventUnit")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class CalendarEventUnit {
		[System.Xml.Serialization.XmlElementAttribute("DayOfWeek", typeof(int), Order = 0)]
		[System.Xml.Serialization.XmlElementAttribute("AnyDayOfWeek", typeof(object), Order = 0)]
		public object Item;
		
		public CalendarEventUnit() {
		}
		
		public CalendarEventUnit(object item) {
			this.Item = item;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="CalendarEventInterval")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class CalendarEventInterval {
		[System.Xml.Serialization.XmlElementAttribute("Year", typeof(int), Order = 0)]
		[System.Xml.Serialization.XmlElementAttribute("AnyMonth", typeof(object), Order = 0)]
		[System.Xml.Serialization.XmlElementAttribute("AnyYear", typeof(object), Order = 0)]
		[System.Xml.Serialization.XmlElementAttribute("Month", typeof(int), Order = 0)]
		[System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
		public object Item;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1)]
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public CalendarEventType ItemElementName;
		
		public CalendarEventInterval() {
		}
		
		public CalendarEventInterval(object item, CalendarEventType itemElementName) {
			this.Item = item;
			this.ItemElementName = itemElementName;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="CalendarDuration")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class CalendarDuration {
		[System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Count")]
		public int Count;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="Unit")]
		public CalendarDurationUnit Unit;
		
		public CalendarDuration() {
		}
		
		public CalendarDuration(int count, CalendarDurationUnit unit) {
			this.Count = count;
			this.Unit = unit;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="DateTimePeriod")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
	[System.Serializable()]
	public class DateTimePeriod {
		[System.Xml.Serialization.XmlElementAttribute(Order = 0, ElementName="Start")]
		public System.DateTime Start;
		
		[System.Xml.Serialization.XmlElementAttribute(Order = 1, ElementName="End")]
		public System.DateTime End;
		
		public DateTimePeriod() {
		}
		
		public DateTimePeriod(System.DateTime start, System.DateTime end) {
			this.Start = start;
			this.End = end;
		}
	}
}
