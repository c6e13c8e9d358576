/*
 * Supplies the components the break and on-call rules need on the test server: four contract
 * types, a named-period service and the localized names of ScheduleStandardIntervalType. Each
 * derives from Plugin, which registers with the master only when setup's parameters contain
 * "breakoncall". OrganizationEnums overrides setup to register the enum names instead of itself.
 * NamedPeriodService prints a line at secondStart, and the test fixture waits for that line before
 * any test runs.
 */
using System;
using System.Linq;
using LanvoTo.Items.Rubberband;
using LanvoTo.Contracts;
using LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.Component;

namespace Rules.BreakOnCall.Tests
{
    // Components the master loads from this assembly; they register only when the parameters name "breakoncall".
    public abstract class Plugin : MarshalByRefObject, IComponentControl
    {
        readonly string m_name;
        protected Plugin(string name) { m_name = name; }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
        /// <summary>
        /// Virtual so that OrganizationEnums can replace the registration; the four-argument
        /// overload never registers.
        /// </summary>
        public virtual void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            if (Array.IndexOf(parameters, "breakoncall") >= 0) master.registerComponent(this, Environment.MachineName, m_name);
        }
        public void start() { }
        /// <summary>
        /// Virtual so that NamedPeriodService can announce that the second start phase was reached.
        /// </summary>
        public virtual void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return m_name; } }
        public override object InitializeLifetimeService() { return null; }
    }

    // The four contract types the rules name, standing where 044/045/046/005 will be.
    public abstract class ContractControl : Plugin, IContractControl
    {
        readonly ContractTypeIdentifier m_id;
        protected ContractControl(string type) : base("LanvoTo.zalnebex.se/Contracts/" + type + "/Component")
        { m_id = new ContractTypeIdentifier { Name = type, Uri = name }; }
        public ContractTypeIdentifier GetIdentifier() { return m_id; }
        public IContract CreateContract(ContractConfig config) { throw new NotSupportedException(); }
    }
    public class StandardContract : ContractControl { public StandardContract() : base("Standard") { } }
    public class IdentityContract : ContractControl { public IdentityContract() : base("Identity") { } }
    public class WorkTimeReductionContract : ContractControl { public WorkTimeReductionContract() : base("WorkTimeReduction") { } }
    public class HourlyContract : ContractControl { public HourlyContract() : base("Hourly") { } }

    // The organization items (039) register the enum texts the rules' shared interval editor lists.
    public class OrganizationEnums : Plugin
    {
        public OrganizationEnums() : base("OrganizationEnums") { }
        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            // Enum.GetValues lists one entry per named member, so members sharing a value would
            // repeat a key and make ToDictionary throw; Distinct keeps one of them. Each text is
            // the value's ToString, not a translated word.
            if (Array.IndexOf(parameters, "breakoncall") >= 0)
                LocalizedEnum.RegisterType(Enum.GetValues(typeof(ScheduleStandardIntervalType)).Cast<ScheduleStandardIntervalType>().Distinct().ToDictionary(v => v, v => v.ToString()));
        }
    }

    // The named-period service the rule editors resolve at start (the Bocif server's, 038); the editors here ask it nothing.
    public class NamedPeriodService : Plugin, INamedPeriodService
    {
        public NamedPeriodService() : base("LanvoTo.zalnebex.se/Bocif/INamedPeriodService") { }
        /// <summary>
        /// RuleServer's constructor waits for exactly this text, so the two must match.
        /// </summary>
        public override void secondStart() { Console.WriteLine("BreakOnCall plugins started"); }
        /// <summary>
        /// Every member throws NotSupportedException, so any call made to this service fails at
        /// once.
        /// </summary>
        public NamedPeriod[] GetNamedPeriods(OrganizationIdentifier oid, ViewPeriod period) { throw new NotSupportedException(); }
        public NamedPeriod GetNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { throw new NotSupportedException(); }
        public NamedPeriod GetNamedPeriodByName(OrganizationIdentifier oid, string name, ViewPeriod period) { throw new NotSupportedException(); }
        public NamedPeriod CreateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period) { throw new NotSupportedException(); }
        public void CreateNamedPeriods(OrganizationIdentifier oid, NamedPeriod[] namedPeriods, ViewPeriod period) { throw new NotSupportedException(); }
        public void UpdateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period) { throw new NotSupportedException(); }
        public void DeleteNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { throw new NotSupportedException(); }
    }
}
