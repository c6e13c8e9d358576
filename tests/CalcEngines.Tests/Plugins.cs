/*
 * Lets this assembly run inside the component server. Plugin publishes an instance over remoting
 * and registers it with the master only when its setup parameters include "calc". EngineProbe uses
 * the component manager it received in setup to reach the calc engine manager, then runs the
 * engine it gets against a Provider. Provider is a transparent proxy for the work pass interface:
 * it returns fixed intervals and records every transaction the engine adds. The line the probe
 * prints in secondStart is what the server fixture waits for.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using LanvoTo.Component.CalcEngines;
using LanvoTo.Contracts;
using PRITANEX.Shared.Items;
using Bocif = LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.Component;

namespace CalcEngines.Tests
{
    // Components the master loads from this assembly; they register only when the parameters name "calc".
    public abstract class Plugin : MarshalByRefObject, IComponentControl
    {
        readonly string m_name;
        protected IComponentManager m_cm;
        protected Plugin(string name) { m_name = name; }
        /// <summary>
        /// This overload has no parameters to check, so it never registers anything.
        /// </summary>
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            // The manager is stored before the parameter check, so it is kept even when the
            // component does not register.
            m_cm = cm;
            if (Array.IndexOf(parameters, "calc") < 0) return;
            // The object is marshalled under its own name before the master is told about it.
            System.Runtime.Remoting.RemotingServices.Marshal(this, m_name);
            master.registerComponent(this, Environment.MachineName, m_name);
        }
        public void start() { }
        public virtual void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return m_name; } }
        /// <summary>
        /// A null lease gives the published object an unlimited remoting lifetime, so it is not
        /// dropped between calls from the server.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }

    // Standing where the Bocif named-period service (038) will be; the editors only look it up at start.
    public class NamedPeriodStandIn : Plugin, Bocif.INamedPeriodService
    {
        public NamedPeriodStandIn() : base("LanvoTo.zalnebex.se/Bocif/INamedPeriodService") { }
        /// <summary>
        /// Every member throws NotSupportedException, so any call beyond looking the service up
        /// fails loudly.
        /// </summary>
        public Bocif.NamedPeriod[] GetNamedPeriods(Bocif.OrganizationIdentifier oid, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public Bocif.NamedPeriod GetNamedPeriod(Bocif.OrganizationIdentifier oid, Bocif.Identifier identifier, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public Bocif.NamedPeriod GetNamedPeriodByName(Bocif.OrganizationIdentifier oid, string name, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public Bocif.NamedPeriod CreateNamedPeriod(Bocif.OrganizationIdentifier oid, Bocif.NamedPeriod namedPeriod, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public void CreateNamedPeriods(Bocif.OrganizationIdentifier oid, Bocif.NamedPeriod[] namedPeriods, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public void UpdateNamedPeriod(Bocif.OrganizationIdentifier oid, Bocif.NamedPeriod namedPeriod, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public void DeleteNamedPeriod(Bocif.OrganizationIdentifier oid, Bocif.Identifier identifier, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
    }

    // Inside the server, as the Bocif calc-engine cache (038) will: asks the manager for an engine and runs it.
    public class EngineProbe : Plugin
    {
        public EngineProbe() : base("test/CalcEngines/Probe") { }
        // Registered last, so every component has started when this runs.
        public override void secondStart() { Console.WriteLine("Calc probe ready."); }
        /// <summary>
        /// Each tuple is (subtype, start hour, end hour) on EngineTests' day, so the probe builds
        /// the same intervals as the direct tests.
        /// </summary>
        public List<AccountTransaction> Calculate(CalcEngineConfig config, ActivityProgress activity, Tuple<int, double, double>[] intervals, Dictionary<string, List<int>> accounts)
        {
            // m_cm is assigned in setup, so this call works only after the server has set the
            // probe up.
            ICalcEngine engine = m_cm.getComponent<ICalcEngineManager>(CalcEngineManager.URI).GetCalcEngine(config);
            Provider provider = new Provider(Array.ConvertAll(intervals, i => EngineTests.Interval(i.Item1, i.Item2, i.Item3)));
            engine.Calculate(provider.Workpass, activity, accounts);
            return provider.Transactions;
        }
    }

    // A work pass that holds the given resulting intervals and collects the booked transactions.
    public class Provider : RealProxy
    {
        readonly ResultingInterval[] m_intervals;
        public readonly List<AccountTransaction> Transactions = new List<AccountTransaction>();
        /// <summary>
        /// The proxy is created for IContractWorkpassProvider; the engine sees only the transparent
        /// proxy that Workpass hands out.
        /// </summary>
        public Provider(params ResultingInterval[] intervals) : base(typeof(IContractWorkpassProvider)) { m_intervals = intervals; }
        /// <summary>
        /// Every access returns the transparent proxy for this instance, so all calls end up in
        /// Invoke.
        /// </summary>
        public IContractWorkpassProvider Workpass { get { return (IContractWorkpassProvider)GetTransparentProxy(); } }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object result = null;
            // Calls are dispatched by method name alone, so any overload with one of these names
            // takes the same branch.
            if (call.MethodName == "ResultingIntervals") result = m_intervals;
            else if (call.MethodName == "AddAccountTransaction") Transactions.Add((AccountTransaction)call.Args[0]);
            else return new ReturnMessage(new NotSupportedException(call.MethodName), call);
            // AddAccountTransaction also ends here, with a null result and no out arguments.
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
