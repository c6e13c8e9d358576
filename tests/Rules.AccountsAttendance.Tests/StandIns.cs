/*
 * Supplies the components the rule controls look up on the server: a named-period service and
 * three contract types, each registered with the master under its URI. It also registers the
 * localized names of two enums the rule editors list. Every class derives from StandIn, which
 * registers only when setup is given the parameter "standins", and registers the enum names before
 * the component itself. Register is public, so a master can also be fed directly, as the
 * in-process master of the flex and overtime tests is fed with NamedPeriods.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.Component;
using Availability = LanvoTo.Contracts.Availability;

namespace Rules.AccountsAttendance.Tests
{
    // What the rule controls find in the server beside them: the enum names 039's editors register, the named-period
    // service 038 publishes and the four contract types 043-046 offer (none of them in the build yet).
    public abstract class StandIn : MarshalByRefObject, IComponentControl
    {
        readonly string m_name;
        protected StandIn(string name) { m_name = name; }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
        /// <summary>
        /// Only the five-argument overload registers; the four-argument one does nothing.
        /// Array.IndexOf returns -1 when "standins" is absent, and then nothing is registered at
        /// all.
        /// </summary>
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            if (Array.IndexOf(parameters, "standins") >= 0) Register(master);
        }
        public void Register(IMaster master)
        {
            RegisterEnumNames();
            // Registered under the machine name and the URI the derived class's constructor passed
            // in.
            master.registerComponent(this, Environment.MachineName, m_name);
        }
        public void start() { }
        public void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return m_name; } }
        /// <summary>
        /// A null lease keeps the remoting object alive for as long as the process runs, so calls
        /// from the server do not find it disconnected.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        // The names 039's RubberBandHelper registers for the two enums the rule editors list.
        public static void RegisterEnumNames()
        {
            LocalizedEnum.RegisterType(new Dictionary<ScheduleStandardIntervalType, string> {
                { ScheduleStandardIntervalType.Unknown, "Övrigt" }, { ScheduleStandardIntervalType.Absence, "Frånvaro" },
                { ScheduleStandardIntervalType.PlannedAttendence, "Planerad närvaro" }, { ScheduleStandardIntervalType.Overtime, "Övertid" } });
            LocalizedEnum.RegisterType(new Dictionary<Availability, string> {
                { Availability.Available, "Tillgänglig" }, { Availability.AvailableOutside, "Tillgänglig(ute)" },
                { Availability.NotAvailable, "Ej anträffbar" }, { Availability.Unknown, "Okänt" } });
        }
    }

    public class NamedPeriods : StandIn, INamedPeriodService
    {
        public NamedPeriods() : base("LanvoTo.zalnebex.se/Bocif/INamedPeriodService") { }
        /// <summary>
        /// Listing periods answers with no periods; every other member throws
        /// NotSupportedException.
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
        protected ContractStandIn(string type) : base("LanvoTo.zalnebex.se/Contracts/" + type + "/Component")
        {
            // The base constructor has already set the name, so Uri is the full URI, e.g.
            // "LanvoTo.zalnebex.se/Contracts/Hourly/Component" for HourlyContract.
            m_id = new ContractTypeIdentifier { Name = type, Uri = name, Version = "1" };
        }
        public ContractTypeIdentifier GetIdentifier() { return m_id; }
        public IContract CreateContract(ContractConfig config) { throw new NotSupportedException(); }
    }

    public class StandardContract : ContractStandIn { public StandardContract() : base("Standard") { } }
    public class IdentityContract : ContractStandIn { public IdentityContract() : base("Identity") { } }
    public class HourlyContract : ContractStandIn { public HourlyContract() : base("Hourly") { } }
}
