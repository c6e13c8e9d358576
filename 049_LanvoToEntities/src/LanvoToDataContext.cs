/*
 * Bundles 111 typed tables, one for each entity type named below, behind a single subclass of the
 * ORM's DataContext. The constructor passes the database and connection string to the base class,
 * then builds each table by calling the inherited CreateTable with the entity's static Op member
 * and stores the result in a private field. Read-only properties named after the entity types hand
 * those fields back to callers, so code reads a table as context.Account or context.Registration.
 * GetMetadataStream gives the base class the XML metadata resource embedded in this assembly. The
 * fields are the only state added here, and only the constructor writes them.
 */
namespace LanvoTo.Entities
{
  /// <summary>
  /// Adds exactly two things to the inherited DataContext: a source for the metadata stream and a
  /// fixed set of typed tables. Every field below is one table, and none is assigned outside the
  /// constructor, so after construction the set of tables cannot change.
  /// </summary>
  public class LanvoToDataContext : PRITANEX.Shared.Orm.DataContext
  {
    /// <summary>
    /// Each field's type pairs an entity with that entity's nested Operands type. The same pair
    /// appears as the type arguments of the matching CreateTable call and as the matching
    /// property's type. The fields are not readonly, but the constructor is the only code here that
    /// writes them.
    /// </summary>
    private PRITANEX.Shared.Orm.DataTable<Account, Account.Operands> account;
    /// <summary>
    /// There are no using directives, so every ORM type is spelled out with its full
    /// PRITANEX.Shared.Orm namespace, while the entity types resolve by simple name because they
    /// share this class's namespace.
    /// </summary>
    private PRITANEX.Shared.Orm.DataTable<AccountDomain, AccountDomain.Operands> accountDomain;
    private PRITANEX.Shared.Orm.DataTable<AccountExternalId, AccountExternalId.Operands> accountExternalId;
    private PRITANEX.Shared.Orm.DataTable<AccountGroup, AccountGroup.Operands> accountGroup;
    private PRITANEX.Shared.Orm.DataTable<AccountLedger, AccountLedger.Operands> accountLedger;
    private PRITANEX.Shared.Orm.DataTable<AccountPeriod, AccountPeriod.Operands> accountPeriod;
    private PRITANEX.Shared.Orm.DataTable<AccountTransaction, AccountTransaction.Operands> accountTransaction;
    private PRITANEX.Shared.Orm.DataTable<Activity, Activity.Operands> activity;
    private PRITANEX.Shared.Orm.DataTable<ActivityAccountAssignment, ActivityAccountAssignment.Operands> activityAccountAssignment;
    private PRITANEX.Shared.Orm.DataTable<ActivityItem, ActivityItem.Operands> activityItem;
    private PRITANEX.Shared.Orm.DataTable<ActivityRelationship, ActivityRelationship.Operands> activityRelationship;
    private PRITANEX.Shared.Orm.DataTable<ActivityResourceMembershipAssignment, ActivityResourceMembershipAssignment.Operands> activityResourceMembershipAssignment;
    private PRITANEX.Shared.Orm.DataTable<ActivityResourceRequirement, ActivityResourceRequirement.Operands> activityResourceRequirement;
    private PRITANEX.Shared.Orm.DataTable<ActivityResourceRequirementCompencyAssignment, ActivityResourceRequirementCompencyAssignment.Operands> activityResourceRequirementCompencyAssignment;
    private PRITANEX.Shared.Orm.DataTable<AttestLedger, AttestLedger.Operands> attestLedger;
    private PRITANEX.Shared.Orm.DataTable<RalnerelInstance, RalnerelInstance.Operands> ralnerelInstance;
    private PRITANEX.Shared.Orm.DataTable<RalnerelInstance2Account, RalnerelInstance2Account.Operands> ralnerelInstance2Account;
    private PRITANEX.Shared.Orm.DataTable<RalnerelInstance2IntervalSubType, RalnerelInstance2IntervalSubType.Operands> ralnerelInstance2IntervalSubType;
    private PRITANEX.Shared.Orm.DataTable<RalnerelInstance2NamedDateSet, RalnerelInstance2NamedDateSet.Operands> ralnerelInstance2NamedDateSet;
    private PRITANEX.Shared.Orm.DataTable<RalnerelInstance2RegistrationReason, RalnerelInstance2RegistrationReason.Operands> ralnerelInstance2RegistrationReason;
    private PRITANEX.Shared.Orm.DataTable<RalnerelIntervalRule, RalnerelIntervalRule.Operands> ralnerelIntervalRule;
    private PRITANEX.Shared.Orm.DataTable<CalcEngine2IntervalSubType, CalcEngine2IntervalSubType.Operands> calcEngine2IntervalSubType;
    private PRITANEX.Shared.Orm.DataTable<CalcEngineInstance, CalcEngineInstance.Operands> calcEngineInstance;
    private PRITANEX.Shared.Orm.DataTable<CalcQueue, CalcQueue.Operands> calcQueue;
    private PRITANEX.Shared.Orm.DataTable<Company, Company.Operands> company;
    private PRITANEX.Shared.Orm.DataTable<CompanyExternalId, CompanyExternalId.Operands> companyExternalId;
    private PRITANEX.Shared.Orm.DataTable<Competency, Competency.Operands> competency;
    private PRITANEX.Shared.Orm.DataTable<Contract, Contract.Operands> contract;
    private PRITANEX.Shared.Orm.DataTable<Contract2Account, Contract2Account.Operands> contract2Account;
    private PRITANEX.Shared.Orm.DataTable<Contract2IntervalSubType, Contract2IntervalSubType.Operands> contract2IntervalSubType;
    private PRITANEX.Shared.Orm.DataTable<Contract2NamedDateSet, Contract2NamedDateSet.Operands> contract2NamedDateSet;
    private PRITANEX.Shared.Orm.DataTable<Contract2ReasonGroup, Contract2ReasonGroup.Operands> contract2ReasonGroup;
    private PRITANEX.Shared.Orm.DataTable<Contract2RegistrationReason, Contract2RegistrationReason.Operands> contract2RegistrationReason;
    private PRITANEX.Shared.Orm.DataTable<ContractExternalId, ContractExternalId.Operands> contractExternalId;
    private PRITANEX.Shared.Orm.DataTable<CostCentre, CostCentre.Operands> costCentre;
    private PRITANEX.Shared.Orm.DataTable<CostCentreRegistration, CostCentreRegistration.Operands> costCentreRegistration;
    private PRITANEX.Shared.Orm.DataTable<DefaultAccountType, DefaultAccountType.Operands> defaultAccountType;
    private PRITANEX.Shared.Orm.DataTable<DefaultIntervalSubType, DefaultIntervalSubType.Operands> defaultIntervalSubType;
    private PRITANEX.Shared.Orm.DataTable<EmpGroup2OURoleAssignment, EmpGroup2OURoleAssignment.Operands> empGroup2OURoleAssignment;
    private PRITANEX.Shared.Orm.DataTable<Employee2OURoleAssignment, Employee2OURoleAssignment.Operands> employee2OURoleAssignment;
    private PRITANEX.Shared.Orm.DataTable<EmployeeExternalId, EmployeeExternalId.Operands> employeeExternalId;
    private PRITANEX.Shared.Orm.DataTable<EmployeeGroup, EmployeeGroup.Operands> employeeGroup;
    private PRITANEX.Shared.Orm.DataTable<EmployeeGroupExternalId, EmployeeGroupExternalId.Operands> employeeGroupExternalId;
    private PRITANEX.Shared.Orm.DataTable<EmployeeGroupMembership, EmployeeGroupMembership.Operands> employeeGroupMembership;
    private PRITANEX.Shared.Orm.DataTable<EmployeeHistory, EmployeeHistory.Operands> employeeHistory;
    private PRITANEX.Shared.Orm.DataTable<EmployeeImage, EmployeeImage.Operands> employeeImage;
    private PRITANEX.Shared.Orm.DataTable<EmployeeOID, EmployeeOID.Operands> employeeOID;
    private PRITANEX.Shared.Orm.DataTable<EmployeeProjectAssignment, EmployeeProjectAssignment.Operands> employeeProjectAssignment;
    private PRITANEX.Shared.Orm.DataTable<Employment, Employment.Operands> employment;
    private PRITANEX.Shared.Orm.DataTable<EmploymentExternalId, EmploymentExternalId.Operands> employmentExternalId;
    private PRITANEX.Shared.Orm.DataTable<EmploymentOID, EmploymentOID.Operands> employmentOID;
    private PRITANEX.Shared.Orm.DataTable<EventLog, EventLog.Operands> eventLog;
    private PRITANEX.Shared.Orm.DataTable<ExternalSystem, ExternalSystem.Operands> externalSystem;
    private PRITANEX.Shared.Orm.DataTable<FileExport, FileExport.Operands> fileExport;
    private PRITANEX.Shared.Orm.DataTable<ImportScheduleInterval, ImportScheduleInterval.Operands> importScheduleInterval;
    private PRITANEX.Shared.Orm.DataTable<ImportSystem, ImportSystem.Operands> importSystem;
    private PRITANEX.Shared.Orm.DataTable<IntervalSubType, IntervalSubType.Operands> intervalSubType;
    private PRITANEX.Shared.Orm.DataTable<IntervalType, IntervalType.Operands> intervalType;
    private PRITANEX.Shared.Orm.DataTable<Message, Message.Operands> message;
    private PRITANEX.Shared.Orm.DataTable<NamedDateSet, NamedDateSet.Operands> namedDateSet;
    private PRITANEX.Shared.Orm.DataTable<NamedDateSetExternalId, NamedDateSetExternalId.Operands> namedDateSetExternalId;
    private PRITANEX.Shared.Orm.DataTable<Note, Note.Operands> note;
    private PRITANEX.Shared.Orm.DataTable<OnCall, OnCall.Operands> onCall;
    /// <summary>
    /// Where a type name starts with two capitals, only the first letter is lowered for the field,
    /// so OUAdministrationMembership is stored in oUAdministrationMembership. Using the same rule
    /// for a new entity keeps the field, the constructor call and the property easy to match by
    /// eye.
    /// </summary>
    private PRITANEX.Shared.Orm.DataTable<OUAdministrationMembership, OUAdministrationMembership.Operands> oUAdministrationMembership;
    private PRITANEX.Shared.Orm.DataTable<OUExternalId, OUExternalId.Operands> oUExternalId;
    private PRITANEX.Shared.Orm.DataTable<OUHistory, OUHistory.Operands> oUHistory;
    private PRITANEX.Shared.Orm.DataTable<OUOID, OUOID.Operands> oUOID;
    private PRITANEX.Shared.Orm.DataTable<PayrollAccountCode, PayrollAccountCode.Operands> payrollAccountCode;
    private PRITANEX.Shared.Orm.DataTable<PayrollSystem, PayrollSystem.Operands> payrollSystem;
    private PRITANEX.Shared.Orm.DataTable<PayrollTransaction, PayrollTransaction.Operands> payrollTransaction;
    private PRITANEX.Shared.Orm.DataTable<PersonnelLedger, PersonnelLedger.Operands> personnelLedger;
    private PRITANEX.Shared.Orm.DataTable<PersonnelLedgerRegistration, PersonnelLedgerRegistration.Operands> personnelLedgerRegistration;
    private PRITANEX.Shared.Orm.DataTable<PlannedIntervalPeriod, PlannedIntervalPeriod.Operands> plannedIntervalPeriod;
    private PRITANEX.Shared.Orm.DataTable<PlannedIntervals, PlannedIntervals.Operands> plannedIntervals;
    private PRITANEX.Shared.Orm.DataTable<Project, Project.Operands> project;
    private PRITANEX.Shared.Orm.DataTable<ProjectReporting, ProjectReporting.Operands> projectReporting;
    private PRITANEX.Shared.Orm.DataTable<ReasonGroup, ReasonGroup.Operands> reasonGroup;
    private PRITANEX.Shared.Orm.DataTable<Registration, Registration.Operands> registration;
    private PRITANEX.Shared.Orm.DataTable<RegistrationReason, RegistrationReason.Operands> registrationReason;
    private PRITANEX.Shared.Orm.DataTable<RegistrationReasonExternalId, RegistrationReasonExternalId.Operands> registrationReasonExternalId;
    private PRITANEX.Shared.Orm.DataTable<RegistrationSource, RegistrationSource.Operands> registrationSource;
    private PRITANEX.Shared.Orm.DataTable<ResourceMembership, ResourceMembership.Operands> resourceMembership;
    private PRITANEX.Shared.Orm.DataTable<ResourceMembershipExternalId, ResourceMembershipExternalId.Operands> resourceMembershipExternalId;
    private PRITANEX.Shared.Orm.DataTable<ResourceMembershipOID, ResourceMembershipOID.Operands> resourceMembershipOID;
    private PRITANEX.Shared.Orm.DataTable<ResultingIntervals, ResultingIntervals.Operands> resultingIntervals;
    private PRITANEX.Shared.Orm.DataTable<Role, Role.Operands> role;
    private PRITANEX.Shared.Orm.DataTable<RoleAttribute, RoleAttribute.Operands> roleAttribute;
    private PRITANEX.Shared.Orm.DataTable<RoleExternalId, RoleExternalId.Operands> roleExternalId;
    private PRITANEX.Shared.Orm.DataTable<RoleGrantedAttribute, RoleGrantedAttribute.Operands> roleGrantedAttribute;
    private PRITANEX.Shared.Orm.DataTable<SalaryPeriods, SalaryPeriods.Operands> salaryPeriods;
    private PRITANEX.Shared.Orm.DataTable<Schedule, Schedule.Operands> schedule;
    private PRITANEX.Shared.Orm.DataTable<Schedule2NamedDateSet, Schedule2NamedDateSet.Operands> schedule2NamedDateSet;
    private PRITANEX.Shared.Orm.DataTable<ScheduleEntry, ScheduleEntry.Operands> scheduleEntry;
    private PRITANEX.Shared.Orm.DataTable<ScheduleExternalId, ScheduleExternalId.Operands> scheduleExternalId;
    private PRITANEX.Shared.Orm.DataTable<ScheduleIntervalType2IntervalSubType, ScheduleIntervalType2IntervalSubType.Operands> scheduleIntervalType2IntervalSubType;
    private PRITANEX.Shared.Orm.DataTable<ScheduleSwap, ScheduleSwap.Operands> scheduleSwap;
    private PRITANEX.Shared.Orm.DataTable<Settings, Settings.Operands> settings;
    private PRITANEX.Shared.Orm.DataTable<SystemParameters, SystemParameters.Operands> systemParameters;
    private PRITANEX.Shared.Orm.DataTable<Terminal, Terminal.Operands> terminal;
    private PRITANEX.Shared.Orm.DataTable<TerminalAppVer, TerminalAppVer.Operands> terminalAppVer;
    private PRITANEX.Shared.Orm.DataTable<TerminalExternalId, TerminalExternalId.Operands> terminalExternalId;
    private PRITANEX.Shared.Orm.DataTable<TerminalOSVer, TerminalOSVer.Operands> terminalOSVer;
    private PRITANEX.Shared.Orm.DataTable<TerminalType, TerminalType.Operands> terminalType;
    private PRITANEX.Shared.Orm.DataTable<Text, Text.Operands> text;
    private PRITANEX.Shared.Orm.DataTable<TimePlan, TimePlan.Operands> timePlan;
    private PRITANEX.Shared.Orm.DataTable<TimePlanEmployee, TimePlanEmployee.Operands> timePlanEmployee;
    private PRITANEX.Shared.Orm.DataTable<TimePlanFavorite, TimePlanFavorite.Operands> timePlanFavorite;
    private PRITANEX.Shared.Orm.DataTable<TimePlanFavoriteInterval, TimePlanFavoriteInterval.Operands> timePlanFavoriteInterval;
    private PRITANEX.Shared.Orm.DataTable<TimePlanInterval, TimePlanInterval.Operands> timePlanInterval;
    private PRITANEX.Shared.Orm.DataTable<TimeZone, TimeZone.Operands> timeZone;
    /// <summary>
    /// Adding another entity takes three edits kept in step: a field here, a CreateTable call in
    /// the constructor and a getter below. A field with no CreateTable call keeps its default null,
    /// and its property then returns null to callers instead of failing during construction.
    /// </summary>
    private PRITANEX.Shared.Orm.DataTable<Workpass, Workpass.Operands> workpass;
    
    /// <summary>
    /// Overrides the protected member through which the base class obtains its metadata Stream.
    /// typeof(LanvoToDataContext) fixes the assembly at compile time, so a subclass declared in
    /// another assembly still reads the XML from this one. GetType() would look in the subclass's
    /// assembly instead. No instance field is read, so the result is the same even if the method
    /// runs before the constructor body has created any table.
    /// </summary>
    protected override System.IO.Stream GetMetadataStream()
    {
      // The argument is a manifest resource name and must match the embedded XML's name exactly,
      // including its namespace and folder parts. If the assembly holds no resource of that name,
      // GetManifestResourceStream returns null and that null is passed on unchanged. Renaming or
      // moving the embedded resource therefore breaks the lookup without any compile error.
      return typeof(LanvoToDataContext).Assembly.GetManifestResourceStream("LanvoTo.Entities.MetaData.TS_Metadata.xml");
    }
    /// <summary>
    /// Base construction runs first with the same database and connectionString, before any table
    /// exists. This constructor checks neither argument itself. The body then creates all 111
    /// tables one after another and stores each in its field. If any CreateTable call throws,
    /// construction stops at that call and no context object reaches the caller.
    /// </summary>
    public LanvoToDataContext(PRITANEX.Shared.Orm.Database database, string connectionString) : 
        base(database, connectionString)
    {
      // Op is reached through the full name LanvoTo.Entities.Account because, in an expression
      // inside this class, the simple name Account binds to the Account property below, whose type
      // is the table rather than the entity. Account.Op would then look for Op on the table type.
      // The type arguments are not affected, because in a type position only types are looked up,
      // so Account and Account.Operands there mean the entity and its nested type. Every call in
      // this constructor qualifies Op for the same reason.
      this.account = this.CreateTable<Account, Account.Operands>(LanvoTo.Entities.Account.Op);
      // Each call passes only its own entity's types and Op value, and no call reads a field set
      // by an earlier one. The calls run in the same order as the field declarations.
      this.accountDomain = this.CreateTable<AccountDomain, AccountDomain.Operands>(LanvoTo.Entities.AccountDomain.Op);
      this.accountExternalId = this.CreateTable<AccountExternalId, AccountExternalId.Operands>(LanvoTo.Entities.AccountExternalId.Op);
      this.accountGroup = this.CreateTable<AccountGroup, AccountGroup.Operands>(LanvoTo.Entities.AccountGroup.Op);
      this.accountLedger = this.CreateTable<AccountLedger, AccountLedger.Operands>(LanvoTo.Entities.AccountLedger.Op);
      this.accountPeriod = this.CreateTable<AccountPeriod, AccountPeriod.Operands>(LanvoTo.Entities.AccountPeriod.Op);
      this.accountTransaction = this.CreateTable<AccountTransaction, AccountTransaction.Operands>(LanvoTo.Entities.AccountTransaction.Op);
      this.activity = this.CreateTable<Activity, Activity.Operands>(LanvoTo.Entities.Activity.Op);
      this.activityAccountAssignment = this.CreateTable<ActivityAccountAssignment, ActivityAccountAssignment.Operands>(LanvoTo.Entities.ActivityAccountAssignment.Op);
      this.activityItem = this.CreateTable<ActivityItem, ActivityItem.Operands>(LanvoTo.Entities.ActivityItem.Op);
      this.activityRelationship = this.CreateTable<ActivityRelationship, ActivityRelationship.Operands>(LanvoTo.Entities.ActivityRelationship.Op);
      this.activityResourceMembershipAssignment = this.CreateTable<ActivityResourceMembershipAssignment, ActivityResourceMembershipAssignment.Operands>(LanvoTo.Entities.ActivityResourceMembershipAssignment.Op);
      this.activityResourceRequirement = this.CreateTable<ActivityResourceRequirement, ActivityResourceRequirement.Operands>(LanvoTo.Entities.ActivityResourceRequirement.Op);
      // This long name appears four times in the statement: the field, both type arguments and the
      // qualified owner of Op. All four have to refer to the same entity. The assignment compiles
      // only when CreateTable's result fits the field's declared type, so a mismatch in the type
      // arguments shows up at build time.
      this.activityResourceRequirementCompencyAssignment = this.CreateTable<ActivityResourceRequirementCompencyAssignment, ActivityResourceRequirementCompencyAssignment.Operands>(LanvoTo.Entities.ActivityResourceRequirementCompencyAssignment.Op);
      this.attestLedger = this.CreateTable<AttestLedger, AttestLedger.Operands>(LanvoTo.Entities.AttestLedger.Op);
      // Traced for RalnerelInstance2Account two calls below: the field ralnerelInstance2Account
      // receives the table, the property RalnerelInstance2Account hands it out, and the qualified
      // LanvoTo.Entities.RalnerelInstance2Account.Op keeps the property of that name from
      // capturing the Op lookup. The digit is simply part of each identifier.
      this.ralnerelInstance = this.CreateTable<RalnerelInstance, RalnerelInstance.Operands>(LanvoTo.Entities.RalnerelInstance.Op);
      this.ralnerelInstance2Account = this.CreateTable<RalnerelInstance2Account, RalnerelInstance2Account.Operands>(LanvoTo.Entities.RalnerelInstance2Account.Op);
      this.ralnerelInstance2IntervalSubType = this.CreateTable<RalnerelInstance2IntervalSubType, RalnerelInstance2IntervalSubType.Operands>(LanvoTo.Entities.RalnerelInstance2IntervalSubType.Op);
      this.ralnerelInstance2NamedDateSet = this.CreateTable<RalnerelInstance2NamedDateSet, RalnerelInstance2NamedDateSet.Operands>(LanvoTo.Entities.RalnerelInstance2NamedDateSet.Op);
      this.ralnerelInstance2RegistrationReason = this.CreateTable<RalnerelInstance2RegistrationReason, RalnerelInstance2RegistrationReason.Operands>(LanvoTo.Entities.RalnerelInstance2RegistrationReason.Op);
      this.ralnerelIntervalRule = this.CreateTable<RalnerelIntervalRule, RalnerelIntervalRule.Operands>(LanvoTo.Entities.RalnerelIntervalRule.Op);
      // The CalcEngine and CalcQueue tables follow the Ralnerel group, so the call sequence is not
      // strictly alphabetical. Nothing in this class relies on the sequence beyond keeping it
      // level with the field list.
      this.calcEngine2IntervalSubType = this.CreateTable<CalcEngine2IntervalSubType, CalcEngine2IntervalSubType.Operands>(LanvoTo.Entities.CalcEngine2IntervalSubType.Op);
      this.calcEngineInstance = this.CreateTable<CalcEngineInstance, CalcEngineInstance.Operands>(LanvoTo.Entities.CalcEngineInstance.Op);
      this.calcQueue = this.CreateTable<CalcQueue, CalcQueue.Operands>(LanvoTo.Entities.CalcQueue.Op);
      this.company = this.CreateTable<Company, Company.Operands>(LanvoTo.Entities.Company.Op);
      this.companyExternalId = this.CreateTable<CompanyExternalId, CompanyExternalId.Operands>(LanvoTo.Entities.CompanyExternalId.Op);
      this.competency = this.CreateTable<Competency, Competency.Operands>(LanvoTo.Entities.Competency.Op);
      this.contract = this.CreateTable<Contract, Contract.Operands>(LanvoTo.Entities.Contract.Op);
      this.contract2Account = this.CreateTable<Contract2Account, Contract2Account.Operands>(LanvoTo.Entities.Contract2Account.Op);
      this.contract2IntervalSubType = this.CreateTable<Contract2IntervalSubType, Contract2IntervalSubType.Operands>(LanvoTo.Entities.Contract2IntervalSubType.Op);
      this.contract2NamedDateSet = this.CreateTable<Contract2NamedDateSet, Contract2NamedDateSet.Operands>(LanvoTo.Entities.Contract2NamedDateSet.Op);
      this.contract2ReasonGroup = this.CreateTable<Contract2ReasonGroup, Contract2ReasonGroup.Operands>(LanvoTo.Entities.Contract2ReasonGroup.Op);
      this.contract2RegistrationReason = this.CreateTable<Contract2RegistrationReason, Contract2RegistrationReason.Operands>(LanvoTo.Entities.Contract2RegistrationReason.Op);
      this.contractExternalId = this.CreateTable<ContractExternalId, ContractExternalId.Operands>(LanvoTo.Entities.ContractExternalId.Op);
      this.costCentre = this.CreateTable<CostCentre, CostCentre.Operands>(LanvoTo.Entities.CostCentre.Op);
      this.costCentreRegistration = this.CreateTable<CostCentreRegistration, CostCentreRegistration.Operands>(LanvoTo.Entities.CostCentreRegistration.Op);
      this.defaultAccountType = this.CreateTable<DefaultAccountType, DefaultAccountType.Operands>(LanvoTo.Entities.DefaultAccountType.Op);
      this.defaultIntervalSubType = this.CreateTable<DefaultIntervalSubType, DefaultIntervalSubType.Operands>(LanvoTo.Entities.DefaultIntervalSubType.Op);
      // EmpGroup2OURoleAssignment and Employee2OURoleAssignment are separate entity types with
      // separate tables. Their names share a suffix, but nothing in this class links the two.
      this.empGroup2OURoleAssignment = this.CreateTable<EmpGroup2OURoleAssignment, EmpGroup2OURoleAssignment.Operands>(LanvoTo.Entities.EmpGroup2OURoleAssignment.Op);
      this.employee2OURoleAssignment = this.CreateTable<Employee2OURoleAssignment, Employee2OURoleAssignment.Operands>(LanvoTo.Entities.Employee2OURoleAssignment.Op);
      this.employeeExternalId = this.CreateTable<EmployeeExternalId, EmployeeExternalId.Operands>(LanvoTo.Entities.EmployeeExternalId.Op);
      this.employeeGroup = this.CreateTable<EmployeeGroup, EmployeeGroup.Operands>(LanvoTo.Entities.EmployeeGroup.Op);
      this.employeeGroupExternalId = this.CreateTable<EmployeeGroupExternalId, EmployeeGroupExternalId.Operands>(LanvoTo.Entities.EmployeeGroupExternalId.Op);
      this.employeeGroupMembership = this.CreateTable<EmployeeGroupMembership, EmployeeGroupMembership.Operands>(LanvoTo.Entities.EmployeeGroupMembership.Op);
      this.employeeHistory = this.CreateTable<EmployeeHistory, EmployeeHistory.Operands>(LanvoTo.Entities.EmployeeHistory.Op);
      this.employeeImage = this.CreateTable<EmployeeImage, EmployeeImage.Operands>(LanvoTo.Entities.EmployeeImage.Op);
      this.employeeOID = this.CreateTable<EmployeeOID, EmployeeOID.Operands>(LanvoTo.Entities.EmployeeOID.Op);
      this.employeeProjectAssignment = this.CreateTable<EmployeeProjectAssignment, EmployeeProjectAssignment.Operands>(LanvoTo.Entities.EmployeeProjectAssignment.Op);
      // Employment, EmploymentExternalId and EmploymentOID each get their own table, created in
      // that order. No table is passed into another's CreateTable call, so any link between them
      // is not expressed in this constructor.
      this.employment = this.CreateTable<Employment, Employment.Operands>(LanvoTo.Entities.Employment.Op);
      this.employmentExternalId = this.CreateTable<EmploymentExternalId, EmploymentExternalId.Operands>(LanvoTo.Entities.EmploymentExternalId.Op);
      this.employmentOID = this.CreateTable<EmploymentOID, EmploymentOID.Operands>(LanvoTo.Entities.EmploymentOID.Op);
      this.eventLog = this.CreateTable<EventLog, EventLog.Operands>(LanvoTo.Entities.EventLog.Op);
      this.externalSystem = this.CreateTable<ExternalSystem, ExternalSystem.Operands>(LanvoTo.Entities.ExternalSystem.Op);
      this.fileExport = this.CreateTable<FileExport, FileExport.Operands>(LanvoTo.Entities.FileExport.Op);
      this.importScheduleInterval = this.CreateTable<ImportScheduleInterval, ImportScheduleInterval.Operands>(LanvoTo.Entities.ImportScheduleInterval.Op);
      this.importSystem = this.CreateTable<ImportSystem, ImportSystem.Operands>(LanvoTo.Entities.ImportSystem.Op);
      // IntervalSubType gets its own table here, separate from the entity types whose names end in
      // 2IntervalSubType, such as Contract2IntervalSubType. Each of those is built by its own call
      // with its own Op.
      this.intervalSubType = this.CreateTable<IntervalSubType, IntervalSubType.Operands>(LanvoTo.Entities.IntervalSubType.Op);
      this.intervalType = this.CreateTable<IntervalType, IntervalType.Operands>(LanvoTo.Entities.IntervalType.Op);
      this.message = this.CreateTable<Message, Message.Operands>(LanvoTo.Entities.Message.Op);
      this.namedDateSet = this.CreateTable<NamedDateSet, NamedDateSet.Operands>(LanvoTo.Entities.NamedDateSet.Op);
      this.namedDateSetExternalId = this.CreateTable<NamedDateSetExternalId, NamedDateSetExternalId.Operands>(LanvoTo.Entities.NamedDateSetExternalId.Op);
      this.note = this.CreateTable<Note, Note.Operands>(LanvoTo.Entities.Note.Op);
      this.onCall = this.CreateTable<OnCall, OnCall.Operands>(LanvoTo.Entities.OnCall.Op);
      // The two-capital rule shows here: the field is oUAdministrationMembership, while the type
      // arguments, the Op owner and the property all keep OUAdministrationMembership unchanged.
      this.oUAdministrationMembership = this.CreateTable<OUAdministrationMembership, OUAdministrationMembership.Operands>(LanvoTo.Entities.OUAdministrationMembership.Op);
      this.oUExternalId = this.CreateTable<OUExternalId, OUExternalId.Operands>(LanvoTo.Entities.OUExternalId.Op);
      this.oUHistory = this.CreateTable<OUHistory, OUHistory.Operands>(LanvoTo.Entities.OUHistory.Op);
      this.oUOID = this.CreateTable<OUOID, OUOID.Operands>(LanvoTo.Entities.OUOID.Op);
      this.payrollAccountCode = this.CreateTable<PayrollAccountCode, PayrollAccountCode.Operands>(LanvoTo.Entities.PayrollAccountCode.Op);
      this.payrollSystem = this.CreateTable<PayrollSystem, PayrollSystem.Operands>(LanvoTo.Entities.PayrollSystem.Op);
      this.payrollTransaction = this.CreateTable<PayrollTransaction, PayrollTransaction.Operands>(LanvoTo.Entities.PayrollTransaction.Op);
      this.personnelLedger = this.CreateTable<PersonnelLedger, PersonnelLedger.Operands>(LanvoTo.Entities.PersonnelLedger.Op);
      this.personnelLedgerRegistration = this.CreateTable<PersonnelLedgerRegistration, PersonnelLedgerRegistration.Operands>(LanvoTo.Entities.PersonnelLedgerRegistration.Op);
      this.plannedIntervalPeriod = this.CreateTable<PlannedIntervalPeriod, PlannedIntervalPeriod.Operands>(LanvoTo.Entities.PlannedIntervalPeriod.Op);
      this.plannedIntervals = this.CreateTable<PlannedIntervals, PlannedIntervals.Operands>(LanvoTo.Entities.PlannedIntervals.Op);
      this.project = this.CreateTable<Project, Project.Operands>(LanvoTo.Entities.Project.Op);
      this.projectReporting = this.CreateTable<ProjectReporting, ProjectReporting.Operands>(LanvoTo.Entities.ProjectReporting.Op);
      this.reasonGroup = this.CreateTable<ReasonGroup, ReasonGroup.Operands>(LanvoTo.Entities.ReasonGroup.Op);
      this.registration = this.CreateTable<Registration, Registration.Operands>(LanvoTo.Entities.Registration.Op);
      this.registrationReason = this.CreateTable<RegistrationReason, RegistrationReason.Operands>(LanvoTo.Entities.RegistrationReason.Op);
      this.registrationReasonExternalId = this.CreateTable<RegistrationReasonExternalId, RegistrationReasonExternalId.Operands>(LanvoTo.Entities.RegistrationReasonExternalId.Op);
      this.registrationSource = this.CreateTable<RegistrationSource, RegistrationSource.Operands>(LanvoTo.Entities.RegistrationSource.Op);
      this.resourceMembership = this.CreateTable<ResourceMembership, ResourceMembership.Operands>(LanvoTo.Entities.ResourceMembership.Op);
      this.resourceMembershipExternalId = this.CreateTable<ResourceMembershipExternalId, ResourceMembershipExternalId.Operands>(LanvoTo.Entities.ResourceMembershipExternalId.Op);
      this.resourceMembershipOID = this.CreateTable<ResourceMembershipOID, ResourceMembershipOID.Operands>(LanvoTo.Entities.ResourceMembershipOID.Op);
      // PlannedIntervals, ResultingIntervals, SalaryPeriods and SystemParameters have plural names
      // but are each one entity type passed as the first type argument. Each maps to exactly one
      // table here.
      this.resultingIntervals = this.CreateTable<ResultingIntervals, ResultingIntervals.Operands>(LanvoTo.Entities.ResultingIntervals.Op);
      this.role = this.CreateTable<Role, Role.Operands>(LanvoTo.Entities.Role.Op);
      this.roleAttribute = this.CreateTable<RoleAttribute, RoleAttribute.Operands>(LanvoTo.Entities.RoleAttribute.Op);
      this.roleExternalId = this.CreateTable<RoleExternalId, RoleExternalId.Operands>(LanvoTo.Entities.RoleExternalId.Op);
      this.roleGrantedAttribute = this.CreateTable<RoleGrantedAttribute, RoleGrantedAttribute.Operands>(LanvoTo.Entities.RoleGrantedAttribute.Op);
      this.salaryPeriods = this.CreateTable<SalaryPeriods, SalaryPeriods.Operands>(LanvoTo.Entities.SalaryPeriods.Op);
      this.schedule = this.CreateTable<Schedule, Schedule.Operands>(LanvoTo.Entities.Schedule.Op);
      this.schedule2NamedDateSet = this.CreateTable<Schedule2NamedDateSet, Schedule2NamedDateSet.Operands>(LanvoTo.Entities.Schedule2NamedDateSet.Op);
      this.scheduleEntry = this.CreateTable<ScheduleEntry, ScheduleEntry.Operands>(LanvoTo.Entities.ScheduleEntry.Op);
      this.scheduleExternalId = this.CreateTable<ScheduleExternalId, ScheduleExternalId.Operands>(LanvoTo.Entities.ScheduleExternalId.Op);
      this.scheduleIntervalType2IntervalSubType = this.CreateTable<ScheduleIntervalType2IntervalSubType, ScheduleIntervalType2IntervalSubType.Operands>(LanvoTo.Entities.ScheduleIntervalType2IntervalSubType.Op);
      this.scheduleSwap = this.CreateTable<ScheduleSwap, ScheduleSwap.Operands>(LanvoTo.Entities.ScheduleSwap.Op);
      // Settings needs the same qualification as every other call. Inside this class the bare name
      // Settings in an expression means the Settings property, not the entity type.
      this.settings = this.CreateTable<Settings, Settings.Operands>(LanvoTo.Entities.Settings.Op);
      this.systemParameters = this.CreateTable<SystemParameters, SystemParameters.Operands>(LanvoTo.Entities.SystemParameters.Op);
      this.terminal = this.CreateTable<Terminal, Terminal.Operands>(LanvoTo.Entities.Terminal.Op);
      this.terminalAppVer = this.CreateTable<TerminalAppVer, TerminalAppVer.Operands>(LanvoTo.Entities.TerminalAppVer.Op);
      this.terminalExternalId = this.CreateTable<TerminalExternalId, TerminalExternalId.Operands>(LanvoTo.Entities.TerminalExternalId.Op);
      this.terminalOSVer = this.CreateTable<TerminalOSVer, TerminalOSVer.Operands>(LanvoTo.Entities.TerminalOSVer.Op);
      this.terminalType = this.CreateTable<TerminalType, TerminalType.Operands>(LanvoTo.Entities.TerminalType.Op);
      this.text = this.CreateTable<Text, Text.Operands>(LanvoTo.Entities.Text.Op);
      this.timePlan = this.CreateTable<TimePlan, TimePlan.Operands>(LanvoTo.Entities.TimePlan.Op);
      this.timePlanEmployee = this.CreateTable<TimePlanEmployee, TimePlanEmployee.Operands>(LanvoTo.Entities.TimePlanEmployee.Op);
      this.timePlanFavorite = this.CreateTable<TimePlanFavorite, TimePlanFavorite.Operands>(LanvoTo.Entities.TimePlanFavorite.Op);
      this.timePlanFavoriteInterval = this.CreateTable<TimePlanFavoriteInterval, TimePlanFavoriteInterval.Operands>(LanvoTo.Entities.TimePlanFavoriteInterval.Op);
      this.timePlanInterval = this.CreateTable<TimePlanInterval, TimePlanInterval.Operands>(LanvoTo.Entities.TimePlanInterval.Op);
      // TimeZone here is the entity in LanvoTo.Entities, not System.TimeZone. This file has
      // no using directive for System, so the name resolves to the entity type. Adding that using
      // directive would make the name ambiguous.
      this.timeZone = this.CreateTable<TimeZone, TimeZone.Operands>(LanvoTo.Entities.TimeZone.Op);
      // This is the last table created. Once this assignment finishes, every field holds its
      // CreateTable result, so all the properties below can be used as soon as the caller receives
      // the object.
      this.workpass = this.CreateTable<Workpass, Workpass.Operands>(LanvoTo.Entities.Workpass.Op);
    }
    
    /// <summary>
    /// Gives read-only access to the table built in the constructor. The property shares its name
    /// with the entity type, which is why expressions in this class must qualify entity members
    /// with the namespace. There is no setter, so callers can use the table through this property
    /// but cannot put a different one in its place.
    /// </summary>
    public PRITANEX.Shared.Orm.DataTable<Account, Account.Operands> Account
    {
      get
      {
        return this.account;
      }
    }
    
    /// <summary>
    /// Like every getter here, this one does nothing beyond returning the field: no lazy creation,
    /// no lock and no null check. Each read returns what the constructor stored.
    /// </summary>
    public PRITANEX.Shared.Orm.DataTable<AccountDomain, AccountDomain.Operands> AccountDomain
    {
      get
      {
        return this.accountDomain;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<AccountExternalId, AccountExternalId.Operands> AccountExternalId
    {
      get
      {
        return this.accountExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<AccountGroup, AccountGroup.Operands> AccountGroup
    {
      get
      {
        return this.accountGroup;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<AccountLedger, AccountLedger.Operands> AccountLedger
    {
      get
      {
        return this.accountLedger;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<AccountPeriod, AccountPeriod.Operands> AccountPeriod
    {
      get
      {
        return this.accountPeriod;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<AccountTransaction, AccountTransaction.Operands> AccountTransaction
    {
      get
      {
        return this.accountTransaction;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Activity, Activity.Operands> Activity
    {
      get
      {
        return this.activity;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ActivityAccountAssignment, ActivityAccountAssignment.Operands> ActivityAccountAssignment
    {
      get
      {
        return this.activityAccountAssignment;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ActivityItem, ActivityItem.Operands> ActivityItem
    {
      get
      {
        return this.activityItem;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ActivityRelationship, ActivityRelationship.Operands> ActivityRelationship
    {
      get
      {
        return this.activityRelationship;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ActivityResourceMembershipAssignment, ActivityResourceMembershipAssignment.Operands> ActivityResourceMembershipAssignment
    {
      get
      {
        return this.activityResourceMembershipAssignment;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ActivityResourceRequirement, ActivityResourceRequirement.Operands> ActivityResourceRequirement
    {
      get
      {
        return this.activityResourceRequirement;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ActivityResourceRequirementCompencyAssignment, ActivityResourceRequirementCompencyAssignment.Operands> ActivityResourceRequirementCompencyAssignment
    {
      get
      {
        return this.activityResourceRequirementCompencyAssignment;
      }
    }
    
    /// <summary>
    /// The getters follow the same order as the fields and the CreateTable calls. Keeping the three
    /// lists aligned makes a missing or mismatched entry easy to spot.
    /// </summary>
    public PRITANEX.Shared.Orm.DataTable<AttestLedger, AttestLedger.Operands> AttestLedger
    {
      get
      {
        return this.attestLedger;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RalnerelInstance, RalnerelInstance.Operands> RalnerelInstance
    {
      get
      {
        return this.ralnerelInstance;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RalnerelInstance2Account, RalnerelInstance2Account.Operands> RalnerelInstance2Account
    {
      get
      {
        return this.ralnerelInstance2Account;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RalnerelInstance2IntervalSubType, RalnerelInstance2IntervalSubType.Operands> RalnerelInstance2IntervalSubType
    {
      get
      {
        return this.ralnerelInstance2IntervalSubType;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RalnerelInstance2NamedDateSet, RalnerelInstance2NamedDateSet.Operands> RalnerelInstance2NamedDateSet
    {
      get
      {
        return this.ralnerelInstance2NamedDateSet;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RalnerelInstance2RegistrationReason, RalnerelInstance2RegistrationReason.Operands> RalnerelInstance2RegistrationReason
    {
      get
      {
        return this.ralnerelInstance2RegistrationReason;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RalnerelIntervalRule, RalnerelIntervalRule.Operands> RalnerelIntervalRule
    {
      get
      {
        return this.ralnerelIntervalRule;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<CalcEngine2IntervalSubType, CalcEngine2IntervalSubType.Operands> CalcEngine2IntervalSubType
    {
      get
      {
        return this.calcEngine2IntervalSubType;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<CalcEngineInstance, CalcEngineInstance.Operands> CalcEngineInstance
    {
      get
      {
        return this.calcEngineInstance;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<CalcQueue, CalcQueue.Operands> CalcQueue
    {
      get
      {
        return this.calcQueue;
      }
    }
    
    /// <summary>
    /// Callers reach each table only through these properties. The backing fields are private, so a
    /// derived class also has to go through the getter.
    /// </summary>
    public PRITANEX.Shared.Orm.DataTable<Company, Company.Operands> Company
    {
      get
      {
        return this.company;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<CompanyExternalId, CompanyExternalId.Operands> CompanyExternalId
    {
      get
      {
        return this.companyExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Competency, Competency.Operands> Competency
    {
      get
      {
        return this.competency;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Contract, Contract.Operands> Contract
    {
      get
      {
        return this.contract;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Contract2Account, Contract2Account.Operands> Contract2Account
    {
      get
      {
        return this.contract2Account;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Contract2IntervalSubType, Contract2IntervalSubType.Operands> Contract2IntervalSubType
    {
      get
      {
        return this.contract2IntervalSubType;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Contract2NamedDateSet, Contract2NamedDateSet.Operands> Contract2NamedDateSet
    {
      get
      {
        return this.contract2NamedDateSet;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Contract2ReasonGroup, Contract2ReasonGroup.Operands> Contract2ReasonGroup
    {
      get
      {
        return this.contract2ReasonGroup;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Contract2RegistrationReason, Contract2RegistrationReason.Operands> Contract2RegistrationReason
    {
      get
      {
        return this.contract2RegistrationReason;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ContractExternalId, ContractExternalId.Operands> ContractExternalId
    {
      get
      {
        return this.contractExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<CostCentre, CostCentre.Operands> CostCentre
    {
      get
      {
        return this.costCentre;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<CostCentreRegistration, CostCentreRegistration.Operands> CostCentreRegistration
    {
      get
      {
        return this.costCentreRegistration;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<DefaultAccountType, DefaultAccountType.Operands> DefaultAccountType
    {
      get
      {
        return this.defaultAccountType;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<DefaultIntervalSubType, DefaultIntervalSubType.Operands> DefaultIntervalSubType
    {
      get
      {
        return this.defaultIntervalSubType;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EmpGroup2OURoleAssignment, EmpGroup2OURoleAssignment.Operands> EmpGroup2OURoleAssignment
    {
      get
      {
        return this.empGroup2OURoleAssignment;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Employee2OURoleAssignment, Employee2OURoleAssignment.Operands> Employee2OURoleAssignment
    {
      get
      {
        return this.employee2OURoleAssignment;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EmployeeExternalId, EmployeeExternalId.Operands> EmployeeExternalId
    {
      get
      {
        return this.employeeExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EmployeeGroup, EmployeeGroup.Operands> EmployeeGroup
    {
      get
      {
        return this.employeeGroup;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EmployeeGroupExternalId, EmployeeGroupExternalId.Operands> EmployeeGroupExternalId
    {
      get
      {
        return this.employeeGroupExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EmployeeGroupMembership, EmployeeGroupMembership.Operands> EmployeeGroupMembership
    {
      get
      {
        return this.employeeGroupMembership;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EmployeeHistory, EmployeeHistory.Operands> EmployeeHistory
    {
      get
      {
        return this.employeeHistory;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EmployeeImage, EmployeeImage.Operands> EmployeeImage
    {
      get
      {
        return this.employeeImage;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EmployeeOID, EmployeeOID.Operands> EmployeeOID
    {
      get
      {
        return this.employeeOID;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EmployeeProjectAssignment, EmployeeProjectAssignment.Operands> EmployeeProjectAssignment
    {
      get
      {
        return this.employeeProjectAssignment;
      }
    }
    
    /// <summary>
    /// Because the property and type names match, caller code reads context.Employment as the
    /// table, while LanvoTo.Entities.Employment names the entity type.
    /// </summary>
    public PRITANEX.Shared.Orm.DataTable<Employment, Employment.Operands> Employment
    {
      get
      {
        return this.employment;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EmploymentExternalId, EmploymentExternalId.Operands> EmploymentExternalId
    {
      get
      {
        return this.employmentExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EmploymentOID, EmploymentOID.Operands> EmploymentOID
    {
      get
      {
        return this.employmentOID;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<EventLog, EventLog.Operands> EventLog
    {
      get
      {
        return this.eventLog;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ExternalSystem, ExternalSystem.Operands> ExternalSystem
    {
      get
      {
        return this.externalSystem;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<FileExport, FileExport.Operands> FileExport
    {
      get
      {
        return this.fileExport;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ImportScheduleInterval, ImportScheduleInterval.Operands> ImportScheduleInterval
    {
      get
      {
        return this.importScheduleInterval;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ImportSystem, ImportSystem.Operands> ImportSystem
    {
      get
      {
        return this.importSystem;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<IntervalSubType, IntervalSubType.Operands> IntervalSubType
    {
      get
      {
        return this.intervalSubType;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<IntervalType, IntervalType.Operands> IntervalType
    {
      get
      {
        return this.intervalType;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Message, Message.Operands> Message
    {
      get
      {
        return this.message;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<NamedDateSet, NamedDateSet.Operands> NamedDateSet
    {
      get
      {
        return this.namedDateSet;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<NamedDateSetExternalId, NamedDateSetExternalId.Operands> NamedDateSetExternalId
    {
      get
      {
        return this.namedDateSetExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Note, Note.Operands> Note
    {
      get
      {
        return this.note;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<OnCall, OnCall.Operands> OnCall
    {
      get
      {
        return this.onCall;
      }
    }
    
    /// <summary>
    /// The property keeps the type's two leading capitals, OUAdministrationMembership, even though
    /// its backing field lowers only the first letter.
    /// </summary>
    public PRITANEX.Shared.Orm.DataTable<OUAdministrationMembership, OUAdministrationMembership.Operands> OUAdministrationMembership
    {
      get
      {
        return this.oUAdministrationMembership;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<OUExternalId, OUExternalId.Operands> OUExternalId
    {
      get
      {
        return this.oUExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<OUHistory, OUHistory.Operands> OUHistory
    {
      get
      {
        return this.oUHistory;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<OUOID, OUOID.Operands> OUOID
    {
      get
      {
        return this.oUOID;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<PayrollAccountCode, PayrollAccountCode.Operands> PayrollAccountCode
    {
      get
      {
        return this.payrollAccountCode;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<PayrollSystem, PayrollSystem.Operands> PayrollSystem
    {
      get
      {
        return this.payrollSystem;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<PayrollTransaction, PayrollTransaction.Operands> PayrollTransaction
    {
      get
      {
        return this.payrollTransaction;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<PersonnelLedger, PersonnelLedger.Operands> PersonnelLedger
    {
      get
      {
        return this.personnelLedger;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<PersonnelLedgerRegistration, PersonnelLedgerRegistration.Operands> PersonnelLedgerRegistration
    {
      get
      {
        return this.personnelLedgerRegistration;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<PlannedIntervalPeriod, PlannedIntervalPeriod.Operands> PlannedIntervalPeriod
    {
      get
      {
        return this.plannedIntervalPeriod;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<PlannedIntervals, PlannedIntervals.Operands> PlannedIntervals
    {
      get
      {
        return this.plannedIntervals;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Project, Project.Operands> Project
    {
      get
      {
        return this.project;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ProjectReporting, ProjectReporting.Operands> ProjectReporting
    {
      get
      {
        return this.projectReporting;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ReasonGroup, ReasonGroup.Operands> ReasonGroup
    {
      get
      {
        return this.reasonGroup;
      }
    }
    
    /// <summary>
    /// Once construction is complete, a null here can only come from CreateTable returning null,
    /// because nothing else in this class writes the field.
    /// </summary>
    public PRITANEX.Shared.Orm.DataTable<Registration, Registration.Operands> Registration
    {
      get
      {
        return this.registration;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RegistrationReason, RegistrationReason.Operands> RegistrationReason
    {
      get
      {
        return this.registrationReason;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RegistrationReasonExternalId, RegistrationReasonExternalId.Operands> RegistrationReasonExternalId
    {
      get
      {
        return this.registrationReasonExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RegistrationSource, RegistrationSource.Operands> RegistrationSource
    {
      get
      {
        return this.registrationSource;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ResourceMembership, ResourceMembership.Operands> ResourceMembership
    {
      get
      {
        return this.resourceMembership;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ResourceMembershipExternalId, ResourceMembershipExternalId.Operands> ResourceMembershipExternalId
    {
      get
      {
        return this.resourceMembershipExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ResourceMembershipOID, ResourceMembershipOID.Operands> ResourceMembershipOID
    {
      get
      {
        return this.resourceMembershipOID;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ResultingIntervals, ResultingIntervals.Operands> ResultingIntervals
    {
      get
      {
        return this.resultingIntervals;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Role, Role.Operands> Role
    {
      get
      {
        return this.role;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RoleAttribute, RoleAttribute.Operands> RoleAttribute
    {
      get
      {
        return this.roleAttribute;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RoleExternalId, RoleExternalId.Operands> RoleExternalId
    {
      get
      {
        return this.roleExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<RoleGrantedAttribute, RoleGrantedAttribute.Operands> RoleGrantedAttribute
    {
      get
      {
        return this.roleGrantedAttribute;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<SalaryPeriods, SalaryPeriods.Operands> SalaryPeriods
    {
      get
      {
        return this.salaryPeriods;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Schedule, Schedule.Operands> Schedule
    {
      get
      {
        return this.schedule;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Schedule2NamedDateSet, Schedule2NamedDateSet.Operands> Schedule2NamedDateSet
    {
      get
      {
        return this.schedule2NamedDateSet;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ScheduleEntry, ScheduleEntry.Operands> ScheduleEntry
    {
      get
      {
        return this.scheduleEntry;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ScheduleExternalId, ScheduleExternalId.Operands> ScheduleExternalId
    {
      get
      {
        return this.scheduleExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ScheduleIntervalType2IntervalSubType, ScheduleIntervalType2IntervalSubType.Operands> ScheduleIntervalType2IntervalSubType
    {
      get
      {
        return this.scheduleIntervalType2IntervalSubType;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<ScheduleSwap, ScheduleSwap.Operands> ScheduleSwap
    {
      get
      {
        return this.scheduleSwap;
      }
    }
    
    /// <summary>
    /// Inside this class, Settings in an expression refers to this property. Any member added here
    /// that needs the entity's static members has to write LanvoTo.Entities.Settings, as the
    /// constructor does.
    /// </summary>
    public PRITANEX.Shared.Orm.DataTable<Settings, Settings.Operands> Settings
    {
      get
      {
        return this.settings;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<SystemParameters, SystemParameters.Operands> SystemParameters
    {
      get
      {
        return this.systemParameters;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Terminal, Terminal.Operands> Terminal
    {
      get
      {
        return this.terminal;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<TerminalAppVer, TerminalAppVer.Operands> TerminalAppVer
    {
      get
      {
        return this.terminalAppVer;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<TerminalExternalId, TerminalExternalId.Operands> TerminalExternalId
    {
      get
      {
        return this.terminalExternalId;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<TerminalOSVer, TerminalOSVer.Operands> TerminalOSVer
    {
      get
      {
        return this.terminalOSVer;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<TerminalType, TerminalType.Operands> TerminalType
    {
      get
      {
        return this.terminalType;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<Text, Text.Operands> Text
    {
      get
      {
        return this.text;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<TimePlan, TimePlan.Operands> TimePlan
    {
      get
      {
        return this.timePlan;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<TimePlanEmployee, TimePlanEmployee.Operands> TimePlanEmployee
    {
      get
      {
        return this.timePlanEmployee;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<TimePlanFavorite, TimePlanFavorite.Operands> TimePlanFavorite
    {
      get
      {
        return this.timePlanFavorite;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<TimePlanFavoriteInterval, TimePlanFavoriteInterval.Operands> TimePlanFavoriteInterval
    {
      get
      {
        return this.timePlanFavoriteInterval;
      }
    }
    
    public PRITANEX.Shared.Orm.DataTable<TimePlanInterval, TimePlanInterval.Operands> TimePlanInterval
    {
      get
      {
        return this.timePlanInterval;
      }
    }
    
    /// <summary>
    /// The type arguments here name the entity TimeZone, just as the constructor call does. To
    /// callers, context.TimeZone is this table.
    /// </summary>
    public PRITANEX.Shared.Orm.DataTable<TimeZone, TimeZone.Operands> TimeZone
    {
      get
      {
        return this.timeZone;
      }
    }
    
    /// <summary>
    /// This is the last accessor. A property for a new table belongs alongside these and returns
    /// the field that its constructor call assigns.
    /// </summary>
    public PRITANEX.Shared.Orm.DataTable<Workpass, Workpass.Operands> Workpass
    {
      get
      {
        return this.workpass;
      }
    }
  }
}
