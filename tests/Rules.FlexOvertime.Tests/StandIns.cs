/*
 * Server components that register only when their parameters contain "standins". StandIn does the
 * setup and registration, and derived classes supply the name and the service interface.
 * NamedPeriods answers named-period lookups with an empty list and prints the start-up line the
 * server tests wait for. ContractStandIn gives each contract type an identifier and a component
 * uri built from the type name, but cannot create contracts.
 */
using System;
using System.Linq;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.Component;

namespace Rules.FlexOvertime.Tests
{
    // What the rule controls find in the server beside them, stood in for here (no 038, 039 or 043-046 loaded): the enum names 039's editors
    // register, the named-period service of the Bocif server (038) and the four contract types of 043-046 and 005.
    // They register only when the parameters name "standins" (this file is linked into Rules.TimeBank.Tests too).
    public abstract class StandIn : MarshalByRefObject, IComponentControl
    {
        readonly string m_name;
        protected StandIn(string name) { m_name = name; }
        /// <summary>
        /// The overload without parameters never registers, so only a setup call that names
        /// "standins" makes the component visible.
        /// </summary>
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            if (Array.IndexOf(parameters, "standins") >= 0) Register(master);
        }
        public void Register(IMaster master)
        {
            // 039's RubberBandHelper registers these names before any rule editor lists them.
            LocalizedEnum.RegisterType(Enum.GetValues(typeof(ScheduleStandardIntervalType)).Cast<ScheduleStandardIntervalType>().Distinct().ToDictionary(v => v, v => v.ToString()));
            // Registers under the local machine name and the name given to the constructor, so
            // lookups by that uri reach this object.
            master.registerComponent(this, Environment.MachineName, m_name);
        }
        public void start() { }
        /// <summary>
        /// Virtual so NamedPeriods can print its start-up line during the second start phase.
        /// </summary>
        public virtual void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return m_name; } }
        /// <summary>
        /// Returning null gives the remoted object an unlimited lifetime, so the server's proxy to
        /// it does not expire during a long test run.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }

    public class NamedPeriods : StandIn, INamedPeriodService
    {
        public NamedPeriods() : base("LanvoTo.zalnebex.se/Bocif/INamedPeriodService") { }
        /// <summary>
        /// ServerTests waits for this exact text in the server output.
        /// </summary>
        public override void secondStart() { Console.WriteLine("Rule stand-ins started"); }
        /// <summary>
        /// An empty array stands for an organization without named periods; every other member
        /// throws NotSupportedException.
        /// </summary>
        public NamedPeriod[] GetNamedPeriods(OrganizationIdentifier oid, ViewPeriod period) { return new NamedPeriod[0]; }
        public NamedPeriod GetNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { throw new NotSupportedException(); }
        public NamedPeriod GetNamedPeriodByName(OrganizationIdentifier oid, string name, ViewPeriod period) { throw new NotSupportedException(); }
        public NamedPeriod CreateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period) { throw new NotSupportedException(); }
        public void CreateNamedPeriods(OrganizationIdentifier oid, NamedPeriod[] namedPeriods, ViewPeriod period) { throw new NotSupportedException(); }
        public void UpdateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period) { throw new NotSupportedException(); }
        public void DeleteNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { throw new NotSupportedException(); }
    }

    public abstract class ContractStandIn : StandIn, IContractControl
    {
        readonly ContractTypeIdentifier m_id;
        /// <summary>
        /// The component name is the full contract uri, for example
        /// "LanvoTo.zalnebex.se/Contracts/Hourly/Component".
        /// </summary>
        protected ContractStandIn(string type) : base("LanvoTo.zalnebex.se/Contracts/" + type + "/Component")
        {
            // name already holds the uri here, because the base constructor runs before this body.
            m_id = new ContractTypeIdentifier { Name = type, Uri = name };
        }
        public ContractTypeIdentifier GetIdentifier() { return m_id; }
        /// <summary>
        /// Only the type's identity is offered; asking for a contract throws.
        /// </summary>
        public IContract CreateContract(ContractConfig config) { throw new NotSupportedException(); }
    }

    public class StandardContract : ContractStandIn { public StandardContract() : base("Standard") { } }
    public class IdentityContract : ContractStandIn { public IdentityContract() : base("Identity") { } }
    public class WorkTimeReductionContract : ContractStandIn { public WorkTimeReductionContract() : base("WorkTimeReduction") { } }
    public class HourlyContract : ContractStandIn { public HourlyContract() : base("Hourly") { } }
}
