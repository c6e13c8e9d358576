/*
 * Starts the ten rule controls once per test process inside an in-process master and checks how
 * each one creates rules and serves its configuration editor. Controls builds everything lazily:
 * it writes a minimal hosts file, creates the master, registers NamedPeriods, then sets up and
 * starts each control in Parts order. Because of that order, All[i] always belongs to Parts[i],
 * and the tests walk both arrays by the same index. Other tests reach rules through Create, which
 * serializes a configuration object to XML. It wraps that XML in a RuleConfig whose exported ids
 * 1..9 map to local ids 101..109.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Serialization;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using master;
using Rules.FlexOvertime.Tests;
using PRITANEX.Shared.Items;
using Xunit;
using Zalnebex.LanvoTo.Component;

namespace Rules.TimeBank.Tests
{
    // The ten rule controls set up and started one after the other in one master of this process, as the server's
    // component manager does with each assembly it loads.
    public static class Controls
    {
        /// <summary>
        /// Exposes the master's protected m_cm, so controls can be set up and queried against the
        /// master's component manager without a running server.
        /// </summary>
        class InProcessMaster : Master
        {
            public InProcessMaster(string file) : base(file, new GeneralOptions(false, false, null)) { }
            public ComponentManager Cm { get { return m_cm; } }
        }

        // control type, configuration class (none for the thin 110/111), the interval group its rule registers under
        public static readonly Tuple<Type, Type, IntervalGroup>[] Parts =
        {
            Tuple.Create(typeof(LanvoTo.Rule.CalledIn.CalledInRuleControl), typeof(LanvoTo.Rule.CalledIn.CalledInRuleConfiguration), IntervalGroup.CalledIn),
            Tuple.Create(typeof(LanvoTo.Rule.CalledIn.PieceWork.CalledInPieceWorkRuleControl), typeof(LanvoTo.Rule.CalledIn.PieceWork.CalledInPieceWorkRuleConfiguration), IntervalGroup.CalledInPieceWork),
            Tuple.Create(typeof(LanvoTo.Rule.Force.ReasonCode.RuleControl), typeof(LanvoTo.Rule.Force.ReasonCode.RuleConfiguration), IntervalGroup.ForceReasonCode),
            Tuple.Create(typeof(LanvoTo.Rule.Identity.IdentityRuleControl), typeof(LanvoTo.Rule.Identity.IdentityRuleConfiguration), IntervalGroup.Attendence),
            Tuple.Create(typeof(LanvoTo.Rule.Regular.RegularRuleControl), (Type)null, IntervalGroup.NoGroup),
            Tuple.Create(typeof(LanvoTo.Rule.Supplemental.RuleSupplementalControl), (Type)null, IntervalGroup.Supplemental),
            Tuple.Create(typeof(LanvoTo.Rule.TimeBank.TimeBankRuleControl), typeof(LanvoTo.Rule.TimeBank.TimeBankRuleConfiguration), IntervalGroup.TimeBank),
            Tuple.Create(typeof(LanvoTo.Rule.TimeBank.Account.TimeBankRuleControl), typeof(LanvoTo.Rule.TimeBank.Account.TimeBankRuleConfiguration), IntervalGroup.TimeBankFromAccount),
            Tuple.Create(typeof(LanvoTo.Rule.TimeGenerating.TimeGeneratingRuleConfiguration).Assembly.GetType("LanvoTo.Rule.TimeGenerating.TimeGeneratingRuleControl"), typeof(LanvoTo.Rule.TimeGenerating.TimeGeneratingRuleConfiguration), IntervalGroup.TimeGenerating),
            Tuple.Create(typeof(LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleControl), typeof(LanvoTo.Rule.UnsocialWorkingHours.UnsocialWorkingHoursRuleConfiguration), IntervalGroup.InconvenientHours),
        };

        /// <summary>
        /// Lazy runs this setup once, on the first read of Cm or All, and every test class shares
        /// the result. With the default thread-safe mode, a setup that throws caches its exception,
        /// so every later read rethrows it.
        /// </summary>
        static readonly Lazy<Tuple<IComponentManager, RuleControlBase[]>> s_started = new Lazy<Tuple<IComponentManager, RuleControlBase[]>>(() =>
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "timebank-master.xml");
            // The hosts document turns database validation off and lists one localhost host with
            // an empty component list. The master therefore holds only what this setup registers.
            File.WriteAllText(file, "<Hosts><m_validateDatabase>false</m_validateDatabase><m_hostComponents><HostComponents>" +
                "<m_host><m_uri>localhost</m_uri></m_host><m_component /></HostComponents></m_hostComponents></Hosts>");
            var master = new InProcessMaster(file);
            // Registered into the master before any control is set up or started.
            new NamedPeriods().Register(master);
            var controls = new List<RuleControlBase>();
            foreach (var part in Parts)
            {
                // Needs a public parameterless constructor. The TimeGenerating entry is looked up
                // by name, and a null type from that lookup would make CreateInstance throw here.
                var control = (RuleControlBase)Activator.CreateInstance(part.Item1);
                // Each control is set up against the same master and component manager, then
                // started, before the next one. A control that throws aborts the whole setup, and
                // none are kept.
                control.setup(master, master.Cm, LogObject.Level.Info, 0);
                control.start();
                controls.Add(control);
            }
            return Tuple.Create((IComponentManager)master.Cm, controls.ToArray());
        });

        public static IComponentManager Cm { get { return s_started.Value.Item1; } }
        public static RuleControlBase[] All { get { return s_started.Value.Item2; } }

        // The rule the started control of that type creates from the configuration (exported ids as in Config).
        public static IRule Create(Type control, object configuration)
        {
            // A type that is not in Parts gives -1, and All[-1] then throws
            // IndexOutOfRangeException.
            int i = Array.FindIndex(Parts, p => p.Item1 == control);
            // URIComponentControl is a public static field, hence GetValue(null). The same URI
            // becomes the RuleConfig's Uri, so the rule's id matches its control.
            return All[i].CreateRule(Config((string)Parts[i].Item1.GetField("URIComponentControl").GetValue(null), Xml(configuration)));
        }

        public static string Xml(object configuration)
        {
            StringWriter writer = new StringWriter();
            // Serializes with the runtime type, so derived configuration classes keep their own
            // fields. A null configuration throws at GetType.
            new XmlSerializer(configuration.GetType()).Serialize(writer, configuration);
            return writer.ToString();
        }

        // Exported ids 1..9 of each kind stand for local id 100 more.
        public static RuleConfig Config(string uri, string xml, params RuleIntervalConfig[] intervals)
        {
            // One shared map serves all four reference kinds. For example, exported 3 maps to
            // local 103 whether it names a named period, schedule interval, account or
            // registration reason.
            ContractReference[] map = Enumerable.Range(1, 9).Select(v => new ContractReference { Value = v, Id = v + 100 }).ToArray();
            return new RuleConfig { Uri = uri, Config = xml, RuleIntervalConfigs = intervals,
                References = new ContractReferenceConfig { NamedPeriods = map, ScheduleIntervals = map, Accounts = map, RegistrationReasons = map } };
        }
    }

    public class RuleControlTests
    {
        // Each control creates its rule from the configuration XML its editor gives a new rule (114 refuses it: its
        // date set starts unset) and refuses an empty one (the serializer reads nothing; the thin 110/111 read no configuration); it serves its configuration
        // editor under its URI, fields naming its configuration class, with the texts of its resources.
        [Fact]
        public void EachControlCreatesItsRuleAndServesItsConfigurationEditor()
        {
            // This private base-class field holds the control's editor description. It stays null
            // for the thin controls that have no configuration class.
            FieldInfo configurationEditor = typeof(RuleControlBase).GetField("simpleClientConfigurationEditor", BindingFlags.NonPublic | BindingFlags.Instance);
            RuleControlBase[] controls = Controls.All;
            for (int i = 0; i < controls.Length; i++)
            {
                var part = Controls.Parts[i];
                string uri = (string)part.Item1.GetField("URIComponentControl").GetValue(null);
                Assert.Equal(uri, controls[i].GetIdentifier().Uri);
                var editorDescription = (SimpleClientEditor)configurationEditor.GetValue(controls[i]);
                if (part.Item2 == null)
                {
                    Assert.Null(editorDescription);
                    // A control without a configuration class still builds its rule from an empty
                    // XML string and keeps its registered interval group.
                    Assert.Equal(part.Item3, controls[i].CreateRule(Controls.Config(uri, "")).GetIntervalGroup());
                    continue;
                }

                // Asks the editor for the values it offers a new rule, then serializes them as the
                // client would send them.
                object newConfiguration = editorDescription.NewDefaultValues(null);
                Assert.IsType(part.Item2, newConfiguration);
                RuleConfig config = Controls.Config(uri, Controls.Xml(newConfiguration));
                if (part.Item2 == typeof(LanvoTo.Rule.TimeGenerating.TimeGeneratingRuleConfiguration))
                    Assert.Throws<NullReferenceException>(() => controls[i].CreateRule(config));
                else
                {
                    IRule rule = controls[i].CreateRule(config);
                    Assert.Equal(part.Item3, rule.GetIntervalGroup());
                    Assert.Equal(uri, rule.GetId());
                }
                Assert.Throws<InvalidOperationException>(() => controls[i].CreateRule(Controls.Config(uri, "")));

                // Single() requires exactly one component registered under the editor path.
                var editor = (IItemDescription)Controls.Cm.getComponents(uri + "/Editor/Configuration").Single();
                ItemDescription description;
                CultureInfo culture = CultureInfo.CurrentUICulture;
                CultureInfo.CurrentUICulture = new CultureInfo("sv-SE");   // the client's language, as a remote call carries it
                try { description = editor.GetItemDescription(); }
                finally { CultureInfo.CurrentUICulture = culture; }
                Assert.Equal(uri + "/Editor/Configuration", description.Uri);
                List<ValueDescription> fields = description.GroupList.SelectMany(g => g.DescrList).ToList();
                string[] lists = description.InlineList.Concat(description.InlineListDetailed).Select(c => c.KeyValueList).ToArray();
                // Every field key that is not a key-value list must resolve, dot by dot, to a
                // chain of public fields starting at the configuration class. For example,
                // "Header.calcOrder" goes Header, then calcOrder on Header's field type. Any
                // missing step yields null, and the key fails the check.
                Assert.DoesNotContain(fields.Select(f => f.Key).Except(lists),
                    key => key.Split('.').Aggregate(part.Item2, (t, name) => t == null || t.GetField(name) == null ? null : t.GetField(name).FieldType) == null);
                // The rule's own texts (XxxTxt.resources) hold every label text id its editor names.
                Assembly assembly = part.Item1.Assembly;
                // Exactly one manifest resource per rule assembly may end in Txt.resources. Its
                // name minus ".resources" is the base name ResourceManager expects.
                string texts = assembly.GetManifestResourceNames().Single(n => n.EndsWith("Txt.resources"));
                ResourceManager resources = new ResourceManager(texts.Substring(0, texts.Length - ".resources".Length), assembly);
                // Texts are looked up in the invariant (neutral) resources, so a label id counts
                // only if the neutral set defines it.
                Assert.DoesNotContain(fields, f => !string.IsNullOrEmpty(f.LabelTextId) && string.IsNullOrEmpty(resources.GetString(f.LabelTextId, CultureInfo.InvariantCulture)));
                // The description was built under sv-SE, so the Save action's label comes out in
                // Swedish.
                Assert.Contains(description.ActionList, a => a.Group == ActionDescription.ActionGroup.Save && a.Label == "Spara");
            }
        }
    }
}
