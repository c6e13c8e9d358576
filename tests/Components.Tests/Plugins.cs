/*
 * Supplies plug-in components for the master to load from this assembly: contract, rule,
 * calculation-engine and payroll-system controls, plus a payroll service that lists configured
 * payroll systems. All derive from Plugin, which registers a component under its name only when
 * the setup parameters include "plugins" and otherwise does nothing. Each control exposes a fixed
 * type identifier whose Uri is also its component name, and its factory returns a minimal object
 * holding just the configuration it was given. The payroll service lists one system whose type
 * matches the file payroll control and one whose type no control here provides.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Payroll;
using Bocif = LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.Component;

namespace Components.Tests
{
    // Small plug-in components the master loads from this assembly; they register only when the parameters name "plugins".
    public abstract class Plugin : MarshalByRefObject, IComponentControl
    {
        /// <summary>
        /// The name the component registers under; the controls pass their identifier's Uri, the
        /// payroll service a fixed name.
        /// </summary>
        readonly string m_name;
        protected Plugin(string name) { m_name = name; }
        /// <summary>
        /// This overload takes no parameters, so it never registers.
        /// </summary>
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            // Registration is under the machine name and m_name; a null parameters array makes
            // Array.IndexOf throw.
            if (Array.IndexOf(parameters, "plugins") >= 0) master.registerComponent(this, Environment.MachineName, m_name);
        }
        /// <summary>
        /// The lifecycle calls have nothing to start or stop.
        /// </summary>
        public void start() { }
        public void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return m_name; } }
        /// <summary>
        /// A null lifetime service gives the remoted object an unlimited lease, so the master's
        /// proxy to it does not expire.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }

    public class HourlyContractControl : Plugin, IContractControl
    {
        /// <summary>
        /// Name, Uri and Version identify the contract type, and the Uri doubles as the component
        /// name.
        /// </summary>
        public static readonly ContractTypeIdentifier Id = new ContractTypeIdentifier { Name = "Hourly", Uri = "test/Contracts/Hourly", Version = "1" };
        public HourlyContractControl() : base(Id.Uri) { }
        public ContractTypeIdentifier GetIdentifier() { return Id; }
        /// <summary>
        /// The contract keeps only the configuration string, which GetId later returns.
        /// </summary>
        public IContract CreateContract(ContractConfig config) { return new TestContract(config.Config); }
    }

    public class SalariedContractControl : Plugin, IContractControl
    {
        /// <summary>
        /// Same shape as the hourly control under its own identifier, so the two contract types can
        /// be told apart.
        /// </summary>
        public static readonly ContractTypeIdentifier Id = new ContractTypeIdentifier { Name = "Salaried", Uri = "test/Contracts/Salaried", Version = "1" };
        public SalariedContractControl() : base(Id.Uri) { }
        public ContractTypeIdentifier GetIdentifier() { return Id; }
        public IContract CreateContract(ContractConfig config) { return new TestContract(config.Config); }
    }

    // An overtime rule that only the hourly contract takes.
    public class OvertimeRuleControl : Plugin, IRuleControl
    {
        public static readonly RuleTypeIdentifier Id = new RuleTypeIdentifier { Name = "Overtime", Uri = "test/Rules/Overtime", Version = "1" };
        public OvertimeRuleControl() : base(Id.Uri) { }
        public RuleTypeIdentifier GetIdentifier() { return Id; }
        /// <summary>
        /// The array holds the hourly control's shared static identifier itself, not a copy.
        /// </summary>
        public ContractTypeIdentifier[] Contracts() { return new[] { HourlyContractControl.Id }; }
        /// <summary>
        /// No rule instance is ever made; any call to create one throws.
        /// </summary>
        public IRule CreateRule(RuleConfig config) { throw new NotSupportedException(); }
    }

    public class BasicCalcEngineControl : Plugin, ICalcEngineControl
    {
        public static readonly CalcEngineTypeIdentifier Id = new CalcEngineTypeIdentifier { Name = "Basic", Uri = "test/CalcEngines/Basic", Version = "1" };
        public BasicCalcEngineControl() : base(Id.Uri) { }
        public CalcEngineTypeIdentifier GetIdentifier() { return Id; }
        /// <summary>
        /// The engine only stores the configuration string it is given.
        /// </summary>
        public ICalcEngine CreateCalcEngine(CalcEngineConfig config) { return new TestCalcEngine { Config = config.Config }; }
    }

    public class FilePayrollControl : Plugin, IPayrollSystemControl
    {
        /// <summary>
        /// The identifier Name "File" matches the Type of the "Monthly" system that PayrollService
        /// lists.
        /// </summary>
        public static readonly PayrollSystemTypeIdentifier Id = new PayrollSystemTypeIdentifier { Name = "File", Uri = "test/Payroll/File", Version = "1" };
        public FilePayrollControl() : base(Id.Uri) { }
        public PayrollSystemTypeIdentifier GetIdentifier() { return Id; }
        /// <summary>
        /// A payroll system comes back whatever definition is given; the editor call does nothing.
        /// </summary>
        public IPayrollSystem CreatePayrollSystem(Bocif.PayrollSystem payrollSystem) { return new TestPayrollSystem(); }
        public void CreatePayrollEditor(Bocif.PayrollSystem payrollSystem) { }
    }

    // The configured payroll systems, standing where the Bocif payroll service will be.
    public class PayrollService : Plugin, Bocif.IPayrollService
    {
        /// <summary>
        /// Registered under a fixed service name rather than a type identifier Uri.
        /// </summary>
        public PayrollService() : base("LanvoTo.zalnebex.se/Bocif/IPayrollService") { }
        /// <summary>
        /// The arguments are ignored; the "Legacy" system has Type "Retired", which no control here
        /// identifies.
        /// </summary>
        public Bocif.PayrollSystem[] GetPayrollSystems(Bocif.OrganizationIdentifier oid, Bocif.Identifier[] payrollSystemIds, Bocif.ViewPeriod period)
        {
            return new[] { new Bocif.PayrollSystem { Name = "Monthly", Type = "File" }, new Bocif.PayrollSystem { Name = "Legacy", Type = "Retired" } };
        }
        /// <summary>
        /// Only listing is supported; create, update and delete all throw.
        /// </summary>
        public Bocif.PayrollSystem CreatePayrollSystem(Bocif.OrganizationIdentifier oid, Bocif.PayrollSystem payrollSystem, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public void UpdatePayrollSystem(Bocif.OrganizationIdentifier oid, Bocif.PayrollSystem payrollSystem, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public void DeletePayrollSystem(Bocif.OrganizationIdentifier oid, Bocif.PayrollSystem payrollSystem, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Serializable and not a MarshalByRefObject, so it crosses remoting boundaries by value,
    /// taking Config with it.
    /// </summary>
    [Serializable]
    public class TestCalcEngine : ICalcEngine
    {
        /// <summary>
        /// The configuration string given to BasicCalcEngineControl.
        /// </summary>
        public string Config;
        public void Calculate(IContractWorkpassProvider provider, ActivityProgress activityProgress, Dictionary<string, List<int>> accountReferenceDictionary) { throw new NotSupportedException(); }
        public void CalculateTimeAmount(IContractWorkpassProvider provider, ActivityProgressTimeAmount activityProgress, Dictionary<string, List<int>> accountReferenceDictionary) { throw new NotSupportedException(); }
        public void SetStandardIntervalMap(Dictionary<Bocif.ScheduleStandardIntervalType, int> dictionary) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// As a MarshalByRefObject it is reached through a proxy from other domains; every property
    /// returns null and PayrollAction throws.
    /// </summary>
    public class TestPayrollSystem : MarshalByRefObject, IPayrollSystem
    {
        public Bocif.ViewPeriod SalaryPeriod { get { return null; } }
        public Bocif.Identifier[] OUId { get { return null; } }
        public OrganizationalUnitEntry[] OrganizationalUnitList { get { return null; } }
        public string PayrollAction(Bocif.Identifier[] ids, Bocif.ViewPeriod salaryPeriod) { throw new NotSupportedException(); }
    }

    // A contract that only knows the configuration it was made from (GetId).
    [Serializable]
    public class TestContract : IContract
    {
        readonly string m_config;
        public TestContract(string config) { m_config = config; }
        public string GetId() { return m_config; }
        /// <summary>
        /// This and every member below throw NotSupportedException, leaving GetId as the only
        /// usable call.
        /// </summary>
        public RuleGroup[] GetCompatibleRules() { throw new NotSupportedException(); }
        public IRule[] GetRule(IntervalGroup group) { throw new NotSupportedException(); }
        public ScheduleIntervalType[] GetIntervalsForGroup(IntervalGroup group) { throw new NotSupportedException(); }
        public int[] GetStandardIntervalsForGroup(IntervalGroup group) { throw new NotSupportedException(); }
        public int[] GetManualTransactionAccounts() { throw new NotSupportedException(); }
        public int[] GetProjectAccounts() { throw new NotSupportedException(); }
        public int[] GetCostCentreAccounts() { throw new NotSupportedException(); }
        public RegistrationOptions GetRegistrationOptions() { throw new NotSupportedException(); }
        public WorkDayOptions GetWorkDayOptions() { throw new NotSupportedException(); }
        public AccountPeriod GetAccountPeriodForTransaction(int accountId, DateTime transactionTime) { throw new NotSupportedException(); }
        public EffectiveScheduleInterval[] GetEffectiveSchedule(IContractScheduleProvider schduleProvider, DateTime from, DateTime to) { throw new NotSupportedException(); }
        public void CalculateWorkpass(List<object> helpers, IContractWorkpasProviderCollection contractWorkpassCollection, IWorkDayCollection workdayCollection, DateTime from, DateTime to, out DateTime? expiresAt, ref AttendanceStatus attendanceStatus, int employmentId) { throw new NotSupportedException(); }
        public void SetStandardIntervalMap(Dictionary<Bocif.ScheduleStandardIntervalType, int> map) { throw new NotSupportedException(); }
        public void CreateWorkpassProviders(IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, List<EffectiveScheduleInterval> intervals, List<Registration> registrations, List<AccountTransaction> manualTransactions, Bocif.ViewPeriod savePeriod, bool oncallWorkpass) { throw new NotSupportedException(); }
        public IWorkDayCollection CreateWorkDayCollection(IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, DateTime from, DateTime to, bool createEmpty, bool forceEmptyLastDay) { throw new NotSupportedException(); }
        public void PostWorkpassCreator(List<object> helpers, IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, IWorkDayCollection workdayCollection, DateTime from, DateTime to) { throw new NotSupportedException(); }
        public List<IContractWorkpassProvider> CostCentreCalculation(List<object> helpers, List<IContractWorkpassProvider> contractWorkpassList, IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, List<CostCentreRegistration> costCentreRegistrations, DateTime from, DateTime to) { throw new NotSupportedException(); }
    }
}
