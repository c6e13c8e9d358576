/*
 * Small components loaded into the server from this assembly, each registering with the master
 * under a fixed service name so other components can find it. Plugin holds the shared lifecycle:
 * setup stores the parameters and registers, the other lifecycle calls do nothing, and a null
 * lease keeps remoted instances alive. The derived classes answer the licence check, the text
 * store, named periods, HTTP sign-in and in-memory subsidiary records. MenuUser adds a menu entry
 * at start. Members the tests do not use throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRITANEX.License;
using PRITANEX.Localization;
using PRITANEX.Shared.Remoting;
using Bocif = LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.Component;

namespace OrganizationItem.Tests
{
    // Small components the master loads from this assembly, standing where 037 and the Bocif services (038) will be.
    public abstract class Plugin : MarshalByRefObject, IComponentControl
    {
        readonly string m_name;
        protected string[] Parameters = new string[0];
        protected Plugin(string name) { m_name = name; }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { setup(master, cm, logLevel, logMask, new string[0]); }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            // Null becomes an empty array, so IsLicenseObjectValid can search without a check.
            Parameters = parameters ?? new string[0];
            // Registration happens in setup, so the component is reachable by name before start
            // runs.
            master.registerComponent(this, Environment.MachineName, m_name);
        }
        public virtual void start() { }
        public void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return m_name; } }
        /// <summary>
        /// A null lifetime service means the remoting lease never expires, so the object stays
        /// reachable for the whole run.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }

    // The licence runtime a test hands to LicenseRuntimeCaller: the licence objects named in the parameters are valid.
    public class LicenseStandIn : Plugin, ILicenseRuntime
    {
        /// <summary>
        /// Registers under the URI that LicenseRuntimeCaller uses.
        /// </summary>
        public LicenseStandIn() : base(LicenseRuntimeCaller.ServiceUri) { }
        /// <summary>
        /// A licence is valid only when its name is one of the parameters. For example, the single
        /// parameter "Delsystem: Projektsystemet" makes that licence valid and every other one
        /// invalid.
        /// </summary>
        public bool IsLicenseObjectValid(string name) { return Array.IndexOf(Parameters, name) >= 0; }
        public void LicenseObjectValid(int licenseId) { throw new NotSupportedException(); }
        public void LicenseObjectParameterEqualValid(int licenseId, int parameterId, object val) { throw new NotSupportedException(); }
        public void LicenseObjectParameterGreaterValid(int licenseId, int parameterId, object val) { throw new NotSupportedException(); }
        public void LicenseObjectParameterLessValid(int licenseId, int parameterId, object val) { throw new NotSupportedException(); }
        public void LicenseObjectValid(string name) { throw new NotSupportedException(); }
        public void LicenseObjectParameterEqualValid(string licenseName, string parameterName, object val) { throw new NotSupportedException(); }
        public void LicenseObjectParameterGreaterValid(string licenseName, string parameterName, object val) { throw new NotSupportedException(); }
        public void LicenseObjectParameterLessValid(string licenseName, string parameterName, object val) { throw new NotSupportedException(); }
        public int MaxUsers() { throw new NotSupportedException(); }
        public LicensedCustomer LicensedCustomer { get { throw new NotSupportedException(); } }
        public LicenseSystemPeriod LicensePeriod { get { throw new NotSupportedException(); } }
    }

    // The text store (038's LocalizedTextService): keeps the default texts per domain and language,
    // with one English translation as an edited text would be.
    public class TextStandIn : Plugin, ILocalizedTextProvider
    {
        /// <summary>
        /// Keyed by domain|language; each entry is its own copy of the texts.
        /// </summary>
        readonly Dictionary<string, Dictionary<string, string>> m_texts = new Dictionary<string, Dictionary<string, string>>();
        public TextStandIn() : base("LanvoTo.zalnebex.se/Bocif/ILocalizedTextService") { }
        public void AddDefaultText(string domain, string language, IDictionary<string, string> text)
        {
            lock (m_texts)
            {
                // Copies the dictionary, so later changes by the caller do not reach the store.
                Dictionary<string, string> d = new Dictionary<string, string>(text);
                // The en-GB set gets one text replaced, so a test can tell an English lookup from
                // the Swedish default.
                if (language == "en-GB" && text.ContainsKey("Text_Editor_Subsidiary_Menu")) d["Text_Editor_Subsidiary_Menu"] = "Organisation/Companies";
                // A later call for the same domain and language replaces the whole set.
                m_texts[domain + "|" + language] = d;
            }
        }
        public IDictionary<string, string> GetText(string domain)
        {
            Dictionary<string, string> d;
            // Looks up by the calling thread's UI culture; an unknown domain or language gives
            // null.
            lock (m_texts) m_texts.TryGetValue(domain + "|" + CultureInfo.CurrentUICulture.Name, out d);
            return d;
        }
    }

    public class NamedPeriodStandIn : Plugin, Bocif.INamedPeriodService
    {
        public NamedPeriodStandIn() : base("LanvoTo.zalnebex.se/Bocif/INamedPeriodService") { }
        /// <summary>
        /// Returns no periods; the other members throw.
        /// </summary>
        public Bocif.NamedPeriod[] GetNamedPeriods(Bocif.OrganizationIdentifier oid, Bocif.ViewPeriod period) { return new Bocif.NamedPeriod[0]; }
        public Bocif.NamedPeriod GetNamedPeriod(Bocif.OrganizationIdentifier oid, Bocif.Identifier identifier, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public Bocif.NamedPeriod GetNamedPeriodByName(Bocif.OrganizationIdentifier oid, string name, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public Bocif.NamedPeriod CreateNamedPeriod(Bocif.OrganizationIdentifier oid, Bocif.NamedPeriod namedPeriod, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public void CreateNamedPeriods(Bocif.OrganizationIdentifier oid, Bocif.NamedPeriod[] namedPeriods, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public void UpdateNamedPeriod(Bocif.OrganizationIdentifier oid, Bocif.NamedPeriod namedPeriod, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
        public void DeleteNamedPeriod(Bocif.OrganizationIdentifier oid, Bocif.Identifier identifier, Bocif.ViewPeriod period) { throw new NotSupportedException(); }
    }

    // HTTP sign-in (038's AuthenticationService): one user, anna/secret.
    public class AuthenticationStandIn : Plugin, IAuthenticationProvider
    {
        public AuthenticationStandIn() : base("LanvoTo.zalnebex.se/Bocif/AuthenticationService") { }
        /// <summary>
        /// Knows one user name and returns null for any other; the password is hashed with
        /// AuthenticationIdentity.HashPassword before going into the identity.
        /// </summary>
        public AuthenticationIdentity GetIdentity(string name) { return name == "anna" ? new AuthenticationIdentity("anna", AuthenticationIdentity.HashPassword("secret"), 7) : null; }
        public RestrictedIdentity GetRestrictedIdentity(string name, string type) { return null; }
        public string GetAuthenticationType(string name) { return null; }
        public bool IsInRole(string name, string role) { return false; }
        /// <summary>
        /// Handlers are accepted and dropped, so the event is never raised.
        /// </summary>
        public event IdentityUpdated IdentityUpdated { add { } remove { } }
    }

    // The subsidiaries in memory (038's ISubsidiaryService); a subsidiary named "fail" is refused.
    public class SubsidiaryStandIn : Plugin, Bocif.ISubsidiaryService
    {
        /// <summary>
        /// Starts with one head-office record with id 0; created records are numbered from 1
        /// upward.
        /// </summary>
        readonly List<Bocif.Subsidiary> m_list = new List<Bocif.Subsidiary>();
        int m_next = 1;
        public SubsidiaryStandIn() : base("LanvoTo.zalnebex.se/Bocif/ISubsidiaryService")
        {
            m_list.Add(new Bocif.Subsidiary { Id = new[] { new Bocif.Identifier("", "0") }, Name = "Huvudkontoret", Orgnr = "556000-0000" });
        }
        public Bocif.Subsidiary CreateSubsidiary(Bocif.OrganizationIdentifier oid, Bocif.Subsidiary subsidiary, Bocif.ViewPeriod period)
        {
            // The name fail lets a test make the service throw on purpose.
            if (subsidiary.Name == "fail") throw new InvalidOperationException("Subsidiary fail refused.");
            // Each new record gets the next number as its id, replacing any id the caller sent.
            subsidiary.Id = new[] { new Bocif.Identifier("", (m_next++).ToString()) };
            lock (m_list) m_list.Add(subsidiary);
            return subsidiary;
        }
        /// <summary>
        /// Returns every record whatever ids are asked for, as an array copied under the lock.
        /// </summary>
        public Bocif.Subsidiary[] GetSubsidiaries(Bocif.OrganizationIdentifier oid, Bocif.Identifier[] subsidiaryIds, Bocif.ViewPeriod period) { lock (m_list) return m_list.ToArray(); }
        public void UpdateSubsidiary(Bocif.OrganizationIdentifier oid, Bocif.Subsidiary subsidiary, Bocif.ViewPeriod period)
        {
            // Update and delete match on the value of the first identifier, so the caller must
            // send the id it received from create or get.
            lock (m_list) m_list[m_list.FindIndex(s => s.Id[0].Value == subsidiary.Id[0].Value)] = subsidiary;
        }
        public void DeleteSubsidiary(Bocif.OrganizationIdentifier oid, Bocif.Subsidiary subsidiary, Bocif.ViewPeriod period)
        {
            lock (m_list) m_list.RemoveAll(s => s.Id[0].Value == subsidiary.Id[0].Value);
        }
    }

    // Another component adding its own menu entry through ComponentBase.AddMenu at start.
    public class MenuUser : Zalnebex.LanvoTo.ComponentBase.ComponentBase, IComponentControl
    {
        public MenuUser() : base("test/MenuUser") { }
        /// <summary>
        /// Adds its entry after base.start has run; tests find it by the URI test/MenuUser.
        /// </summary>
        public override void start() { base.start(); AddMenu("Test/Egen post", "test/MenuUser", new[] { "View" }); }
    }
}
