/*
 * Provides the shared once-per-process setup the rule tests depend on, plus a test of each
 * control's rule creation and configuration editor. Controls lazily writes a minimal master
 * configuration, starts an in-process master and registers named periods. It then sets up and
 * starts every control in Parts order, so index i of All always belongs to Parts[i], and the other
 * test classes index All by that order. References and Config build the RuleConfig that every
 * CreateRule call receives.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using master;
using PRITANEX.Shared.Items;
using Xunit;
using Zalnebex.LanvoTo.Component;


namespace Rules.AccountsAttendance.Tests
{
    // The seven rule controls set up and started one after the other in one master of this process, as the
    // server's component manager does with each assembly it loads.
    public static class Controls
    {
        /// <summary>
        /// Exists to expose m_cm of Master, which every control receives at setup and the editor
        /// test uses to look up published components.
        /// </summary>
        class InProcessMaster : Master
        {
            public InProcessMaster(string file) : base(file, new GeneralOptions(false, false, null)) { }
            public ComponentManager Cm { get { return m_cm; } }
        }

        // control type, configuration class, a configuration XML, the interval group its rule registers under
        public static readonly Tuple<Type, Type, string, IntervalGroup>[] Parts =
        {
            Tuple.Create(typeof(LanvoTo.Rule.Account.Limit.AccountLimitRuleControl), typeof(LanvoTo.Rule.Account.Limit.AccountLimitRuleConfiguration),
                "<AccountLimitRuleConfiguration><Header><accountToLimit>1</accountToLimit><limitXmlCoded>PT8H</limitXmlCoded></Header></AccountLimitRuleConfiguration>", IntervalGroup.AccountLimit),
            Tuple.Create(typeof(LanvoTo.Rule.Account.Rounding.AccountRoundningRuleControl), typeof(LanvoTo.Rule.Account.Rounding.AccountRoundingRuleConfiguration),
                "<AccountRoundingRuleConfiguration><Header><accountToRoundOff>1</accountToRoundOff></Header></AccountRoundingRuleConfiguration>", IntervalGroup.AccountRounding),
            Tuple.Create(typeof(LanvoTo.Rule.AccountCoding.AccountCodingRuleControl), typeof(LanvoTo.Rule.AccountCoding.AccountCodingRuleConfiguration),
                "<AccountCodingRuleConfiguration><Header><resultAccountId>1</resultAccountId></Header><terms /></AccountCodingRuleConfiguration>", IntervalGroup.AccountCoding),
            Tuple.Create(typeof(LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalControl), typeof(LanvoTo.Rule.AccountToResultingInterval.AccountToResultingIntervalConfiguration),
                "<AccountToResultingIntervalConfiguration><map><AccountToResultingIntervalMap><accountId>1</accountId><IntervalSubTypeId>2</IntervalSubTypeId></AccountToResultingIntervalMap></map></AccountToResultingIntervalConfiguration>", IntervalGroup.Account2ResultingInterval),
            Tuple.Create(typeof(LanvoTo.Rule.Attendance.Status.AttendanceStatusRuleControl), typeof(LanvoTo.Rule.Attendance.Status.AttendanceStatusRuleConfiguration),
                "<AttendanceStatusRuleConfiguration><Header><IntervalSubTypeIdPlannedAttendance>2</IntervalSubTypeIdPlannedAttendance></Header></AttendanceStatusRuleConfiguration>", IntervalGroup.AttendanceStatus),
            Tuple.Create(typeof(LanvoTo.Rule.Automatic.Attest.AutoAttestRuleControl), typeof(LanvoTo.Rule.Automatic.Attest.RuleConfiguration),
                "<RuleConfiguration><IntervalRules><IntervalRule><intervalSubtypeId>2</intervalSubtypeId></IntervalRule></IntervalRules></RuleConfiguration>", IntervalGroup.AutomaticAttest),
            Tuple.Create(typeof(LanvoTo.Rule.Automatic.Registration.RuleControl), typeof(LanvoTo.Rule.Automatic.Registration.RuleConfiguration),
                "<RuleConfiguration><Header><IntervalSubTypeIdPlannedAttendance>2</IntervalSubTypeIdPlannedAttendance></Header></RuleConfiguration>", IntervalGroup.AutomaticRegistration),
        };

        /// <summary>
        /// Lazy runs the factory once, on the first read of Cm or All, even when several test
        /// classes reach it concurrently. An exception thrown by the factory is cached and rethrown
        /// on every later access.
        /// </summary>
        static readonly Lazy<Tuple<IComponentManager, RuleControlBase[]>> s_started = new Lazy<Tuple<IComponentManager, RuleControlBase[]>>(() =>
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rules-master.xml");
            // The file is written into the test output directory before the master reads it; it
            // turns database validation off and lists a single localhost host with no components.
            File.WriteAllText(file, "<Hosts><m_validateDatabase>false</m_validateDatabase><m_hostComponents><HostComponents>" +
                "<m_host><m_uri>localhost</m_uri></m_host><m_component /></HostComponents></m_hostComponents></Hosts>");
            var master = new InProcessMaster(file);
            new NamedPeriods().Register(master);
            var controls = new List<RuleControlBase>();
            foreach (var part in Parts)
            {
                var control = (RuleControlBase)Activator.CreateInstance(part.Item1);
                // Each control is set up with the master, its component manager and log level
                // Info, and is started before the next control is created.
                control.setup(master, master.Cm, LogObject.Level.Info, 0);
                control.start();
                controls.Add(control);
            }
            return Tuple.Create((IComponentManager)master.Cm, controls.ToArray());
        });

        public static IComponentManager Cm { get { return s_started.Value.Item1; } }
        public static RuleControlBase[] All { get { return s_started.Value.Item2; } }

        // Every exported id 1..3 of each kind stands for local id 100 more.
        public static ContractReferenceConfig References()
        {
            // One array serves all four reference kinds, so an account, subtype, period or reason
            // with exported value 2 resolves to 102 in each case.
            ContractReference[] map = Enumerable.Range(1, 3).Select(v => new ContractReference { Value = v, Id = v + 100 }).ToArray();
            return new ContractReferenceConfig { NamedPeriods = map, ScheduleIntervals = map, Accounts = map, RegistrationReasons = map };
        }

        public static RuleConfig Config(string uri, string xml, IContract contract = null)
        {
            // No interval configurations are supplied, and the contract is null unless a test
            // passes one.
            return new RuleConfig { Uri = uri, Config = xml, References = References(), RuleIntervalConfigs = new RuleIntervalConfig[0], Contract = contract };
        }
    }

    public class RuleControlTests
    {
        // Each control creates its rule from a configuration XML (an empty one is refused by the
        // serializer, which every rule here reads first) and serves its configuration editor under its URI.
        [Fact]
        public void EachControlCreatesItsRuleAndServesItsConfigurationEditor()
        {
            RuleControlBase[] controls = Controls.All;
            for (int i = 0; i < controls.Length; i++)
            {
                var part = Controls.Parts[i];
                // Reads each control type's public static URIComponentControl field;
                // GetValue(null) works only because the field is static.
                string uri = (string)part.Item1.GetField("URIComponentControl").GetValue(null);
                Assert.Equal(uri, controls[i].GetIdentifier().Uri);

                IRule rule = controls[i].CreateRule(Controls.Config(uri, part.Item3));
                // The sample XML from Parts must yield a rule that registers under the interval
                // group listed beside it and reports the control's URI as its id.
                Assert.Equal(part.Item4, rule.GetIntervalGroup());
                Assert.Equal(uri, rule.GetId());
                Assert.Throws<InvalidOperationException>(() => controls[i].CreateRule(Controls.Config(uri, "")));

                // The configuration editor is published under the rule editor's URI + "/Configuration".
                var editor = (IItemDescription)Controls.Cm.getComponents(uri + "/Editor/Configuration").Single();
                ItemDescription description;
                CultureInfo culture = CultureInfo.CurrentUICulture;
                CultureInfo.CurrentUICulture = new CultureInfo("sv-SE");   // the client's language, as a remote call carries it
                // The finally block restores the UI culture, so later tests run under the original
                // one even if GetItemDescription throws.
                try { description = editor.GetItemDescription(); }
                finally { CultureInfo.CurrentUICulture = culture; }
                // Every field is a field path of the configuration class (child lists are keyed by their list name).
                string[] keys = description.GroupList.SelectMany(g => g.DescrList)
                    .Select(d => d.Key).Except(description.InlineList.Concat(description.InlineListDetailed).Select(c => c.KeyValueList)).ToArray();
                Assert.NotEmpty(keys);
                foreach (string key in keys)
                {
                    Type type = part.Item2;
                    // Each dot-separated segment must be a public field of the current type, and
                    // that field's type is then searched for the next segment. For example, a key
                    // Header.accountToLimit needs a public Header field whose type has a public
                    // accountToLimit field.
                    foreach (string name in key.Split('.'))
                    {
                        FieldInfo field = type.GetField(name);
                        Assert.True(field != null, part.Item2.Name + " has no field " + key);
                        type = field.FieldType;
                    }
                }
                // Under the sv-SE UI culture, the description must offer a Save-group action whose
                // label is the text expected for that culture.
                Assert.Contains(description.ActionList, a => a.Group == ActionDescription.ActionGroup.Save && a.Label == "Spara");
            }
        }
    }
}
