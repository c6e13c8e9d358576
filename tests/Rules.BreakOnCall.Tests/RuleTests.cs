using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Serialization;
using Components.Tests;
using LanvoTo.Component.Contracts;
using LanvoTo.Contracts;
using LanvoTo.Rule.Border;
using LanvoTo.Rule.Break;
using LanvoTo.Rule.Break.Multiple;
using LanvoTo.Rule.OnCall;
using LanvoTo.Rule.WorkTimeReduction;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;
using Xunit;
using ScheduleStandardIntervalType = LanvoTo.WebTime.Bocif.ScheduleStandardIntervalType;

namespace Rules.BreakOnCall.Tests
{
    // The contract manager from the shipped configuration, the stand-ins of this assembly, then the five rule components
    // the shipped configuration lists (not yet enabled there).
    public class RuleServer : IDisposable
    {
        public static readonly string[] Rules = { "LanvoTo.Rule.Border.dll", "LanvoTo.Rule.Break.dll", "LanvoTo.Rule.Break.Multiple.dll", "LanvoTo.Rule.OnCall.dll", "LanvoTo.Rule.WorkTimeReduction.dll" };
        public readonly Server Server = new Server(10157, f => f == "LanvoTo.Component.Contracts.dll",
            new[] { "Rules.BreakOnCall.Tests.dll;breakoncall" }.Concat(Rules.Select(r => r + ";")).ToArray());
        public RuleServer() { Server.WaitFor("BreakOnCall plugins started"); }
        public void Dispose() { Server.Dispose(); }
    }

    public class RuleTests : IClassFixture<RuleServer>
    {
        const string Contracts = "LanvoTo.zalnebex.se/Contracts/", Rules = "LanvoTo.zalnebex.se/Rules/";
        readonly Server m_server;
        public RuleTests(RuleServer fixture) { m_server = fixture.Server; }

        static readonly DateTime Day = new DateTime(2026, 1, 5);

        [Fact]
        public void ContractManagerListsTheRulesAndOffersEachToItsContractTypes()
        {
            string shipped = File.ReadAllText(Path.Combine(Server.Dir, "WebTimeServer.xml"));
            Assert.All(RuleServer.Rules, f => Assert.Contains("<m_fileName>" + f + "</m_fileName>", shipped));
            Assert.DoesNotContain("failed to start", m_server.Output);
            IContractManager manager = m_server.Get<IContractManager>(ContractManager.URI);
            Assert.Equal(new[] { "regel för Arbetstidsförkortning", "regel för Avstämning", "regel för Beredskap", "regel för Rast", "regel för Rast(er)" },
                manager.GetRuleTypes().Select(r => r.Name).OrderBy(n => n));
            string[] all = { "Border", "Break", "Break.Multiple", "OnCall", "WorkTimeReduction" };
            foreach (string contract in new[] { "Standard", "Identity", "Hourly" })
                Assert.Equal(all.Select(r => Rules + r + "/Component").OrderBy(u => u, StringComparer.Ordinal), RuleUris(manager, contract));
            Assert.Equal(new[] { Rules + "Border/Component", Rules + "WorkTimeReduction/Component" }, RuleUris(manager, "WorkTimeReduction"));
        }

        static IEnumerable<string> RuleUris(IContractManager manager, string contract)
        {
            return manager.GetRuleTypes(new ContractTypeIdentifier { Uri = Contracts + contract + "/Component" }).Select(r => r.Uri).OrderBy(u => u, StringComparer.Ordinal);
        }

        // Each control makes its rule from a configuration whose exported ids (2, 3, 5) the references map to local ones
        // (102, 103, 105), and from the configuration its editor gives a new rule; its configuration editor is served
        // under its URI with fields of its configuration class and texts from its resources.
        [Theory]
        [InlineData("Border")]
        [InlineData("Break")]
        [InlineData("Break.Multiple")]
        [InlineData("OnCall")]
        [InlineData("WorkTimeReduction")]
        public void ControlCreatesItsRuleAndServesItsEditor(string name)
        {
            List<Registration> registrations = new List<Registration> { new Registration { Time = Day.AddHours(8) }, new Registration { Time = Day.AddHours(17) } };
            List<EffectiveScheduleInterval> lunch = new List<EffectiveScheduleInterval> { Interval(102, Day.AddHours(12), Day.AddHours(13)) };
            TimeCollection day = new TimeCollection(Day, Day.AddDays(1));
            Type configType;
            switch (name)
            {
                case "Border":
                {
                    configType = typeof(BorderRuleConfiguration);
                    IRule rule = Create(new BorderRuleControl(), new BorderRuleConfiguration { Header = new BorderRuleConfigurationHeader {
                        IntervalSubTypeIdBorder = 2, borderRule = new DateSetNamed { Id = 5, ResolvedPeriods = new MDay("1") } } });
                    rule.SetStandardIntervalMap(new Dictionary<ScheduleStandardIntervalType, int> { { ScheduleStandardIntervalType.AccountingPeriodBorder, 26 } });
                    List<EffectiveScheduleInterval> borders = rule.GetEffectiveSchedule(new EffectiveScheduleInterval[0], new List<EffectiveScheduleInterval>(), new DateTime(2026, 1, 1), new DateTime(2026, 3, 1));
                    Assert.Equal(new[] { "2026-01-01 102 26", "2026-02-01 102 26" }, borders.Select(b => string.Format("{0:yyyy-MM-dd} {1} {2}", b.Start, b.IntervalSubTypeId, b.IntervalStandardTypeId)));
                    // The editor leaves the date rule empty, which the rule does not take.
                    Assert.Throws<NullReferenceException>(() => Create(new BorderRuleControl(), new BorderRuleEditor().Create("e", null).NewDefaultValues(null)));
                    break;
                }
                case "Break":
                {
                    configType = typeof(BreakRuleConfiguration);
                    BreakRuleConfiguration config = (BreakRuleConfiguration)new LanvoTo.Rule.Break.BreakRuleEditor().Create("e", null).NewDefaultValues(null);
                    Create(new BreakRuleControl(), config);
                    config.Header.IntervalSubTypeIdBreak = 2;
                    config.Intervals = new[] { new BreakRuleInterval { IntervalSubTypeIdPlannedAttendance = 3, condition = new DateSetNamed { Id = 5 } } };
                    // A break not registered is registered at its edges when there is attendance around it.
                    Create(new BreakRuleControl(), config).PreProcessRegistrations(registrations, lunch, day);
                    Assert.Equal(new[] { 8, 12, 13, 17 }, registrations.Select(r => r.Time.Hour));
                    break;
                }
                case "Break.Multiple":
                {
                    configType = typeof(BreakMultipleRuleConfiguration);
                    BreakMultipleRuleConfiguration config = (BreakMultipleRuleConfiguration)new LanvoTo.Rule.Break.Multiple.BreakRuleEditor().Create("e", null, null).NewDefaultValues(null);
                    // The editor gives a new rule no Intervals, which the rule's constructor walks.
                    Assert.Throws<NullReferenceException>(() => Create(new BreakMultipleRuleControl(), config));
                    config.Intervals = new[] { new BreakMultipleRuleInterval { IntervalSubTypeIdPlannedAttendance = 3, condition = new DateSetNamed { Id = 5 } } };
                    config.BreakSettings[0].registrateMode = RegistrateMode.NotAllowed;
                    config.BreakSettings[0].IntervalSubTypeIdBreak = 2;
                    Create(new BreakMultipleRuleControl(), config).PreProcessRegistrations(registrations, lunch, day);
                    Assert.Equal(new[] { 8, 12, 13, 17 }, registrations.Select(r => r.Time.Hour));
                    break;
                }
                case "OnCall":
                {
                    configType = typeof(OnCallRuleConfiguration);
                    IRule empty = Create(new OnCallRuleControl(), new OnCallRuleEditor().Create("e", null, null).NewDefaultValues(null));
                    List<EffectiveScheduleInterval> planned = new List<EffectiveScheduleInterval> { Interval(102, Day.AddHours(20), Day.AddHours(32)) };
                    Assert.Empty(empty.GetEffectiveSchedule(planned, new List<EffectiveScheduleInterval>(), Day, Day.AddDays(2)));
                    OnCallRule rule = (OnCallRule)Create(new OnCallRuleControl(), new OnCallRuleConfiguration { Header = new OnCallRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = 3 },
                        Intervals = new[] { new OnCallRuleInterval { IntervalSubTypeId = 2 } }, DisqualifyingIntervals = new[] { new DisqualifyingInterval { IntervalSubTypeId = 3 } } });
                    // On-call time over midnight is split per day and, less the disqualifying results, reported.
                    List<EffectiveScheduleInterval> effective = rule.GetEffectiveSchedule(planned, new List<EffectiveScheduleInterval>(), Day, Day.AddDays(2));
                    Assert.Equal(new[] { "20-24 102 1", "0-8 102 1" }, effective.Select(e => string.Format("{0}-{1} {2} {3}", e.Start.Hour, e.End == Day.AddDays(1) ? 24 : e.End.Hour, e.IntervalSubTypeId, e.IntervalStandardTypeId)));
                    rule.SetPeriodResultingIntervals(new List<ResultingInterval> { new ResultingInterval { IntervalSubTypeId = 103, Start = Day.AddHours(21), End = Day.AddHours(22) } });
                    List<ResultingInterval> result = rule.Evaluate(new List<ResultingInterval>(), registrations, effective, new TimeCollection(Day, Day.AddDays(2)));
                    Assert.Equal(new[] { "20-21 102", "22-24 102", "0-8 102" }, result.Select(r => string.Format("{0}-{1} {2}", r.Start.Hour, r.End == Day.AddDays(1) ? 24 : r.End.Hour, r.IntervalSubTypeId)));
                    break;
                }
                default:
                {
                    configType = typeof(WorkTimeReductionRuleConfiguration);
                    WorkTimeReductionRuleConfiguration config = (WorkTimeReductionRuleConfiguration)new WorkTimeReductionRuleEditor().Create("e").NewDefaultValues(null);
                    Assert.Null(((WorkTimeReductionRule)Create(new WorkTimeReductionRuleControl(), config)).Configuration.Header.IntervalSubTypeIdReferenceHours);
                    config.Header.IntervalSubTypeIdReferenceHours = 2;
                    config.Header.IntervalSubTypeIdQualifyingHours = 3;
                    config.Header.IntervalSubTypeIdReusltingHours = 5;
                    // The host (038) reads the mapped ids to build the day's status.
                    WorkTimeReductionRuleConfigurationHeader header = ((WorkTimeReductionRule)Create(new WorkTimeReductionRuleControl(), config)).Configuration.Header;
                    Assert.Equal(new int?[] { 102, 103, 105 }, new[] { header.IntervalSubTypeIdReferenceHours, header.IntervalSubTypeIdQualifyingHours, header.IntervalSubTypeIdReusltingHours });
                    break;
                }
            }

            string uri = Rules + name + "/Component/Editor/Configuration";
            ItemDescription editor = m_server.Get<IItemDescription>(uri).GetItemDescription();
            Assert.Equal(uri, editor.Uri);
            List<ValueDescription> fields = editor.GroupList.SelectMany(g => g.DescrList).ToList();
            Assert.Contains("Header.Description", fields.Select(f => f.Key));
            // Every field names a field of the configuration class, and every label text id has its text.
            ResourceManager texts = Texts(configType);
            Assert.Empty(fields.Where(f => f.Key.Split('.').Aggregate(configType, (t, part) => t == null || t.GetField(part) == null ? null : t.GetField(part).FieldType) == null).Select(f => f.Key));
            Assert.Empty(fields.Where(f => !string.IsNullOrEmpty(f.LabelTextId) && string.IsNullOrEmpty(texts.GetString(f.LabelTextId))).Select(f => f.LabelTextId));
        }

        // A break setting that leaves too little of the day after it plans nothing; the day keeps its attendance as planned.
        [Fact]
        public void BreakThatDoesNotFitLeavesTheAttendanceWithItsLength()
        {
            IRule rule = Create(new BreakMultipleRuleControl(), new BreakMultipleRuleConfiguration {
                Header = new BreakMultipleRuleConfigurationHeader { IntervalSubTypeIdPlannedAttendance = 3 },
                Intervals = new BreakMultipleRuleInterval[0],
                BreakSettings = new[] { new BreakMultipleSetting { IntervalSubTypeIdBreak = 2, planBreakIfNotPlanned = true, breakAfter = "PT4H", breakLength = "PT30M", minimumPlannedTimeAfterBreak = "PT1H" } } });
            EffectiveScheduleInterval attendance = Interval(103, Day.AddHours(8), Day.AddHours(13));
            attendance.Length = TimeSpan.FromHours(4);
            List<EffectiveScheduleInterval> effective = rule.GetEffectiveSchedule(new PlannedDay(attendance), new List<EffectiveScheduleInterval>(), Day, Day.AddDays(1));
            Assert.Equal(new[] { "8-13 103 04:00:00" }, effective.Select(e => string.Format("{0}-{1} {2} {3}", e.Start.Hour, e.End.Hour, e.IntervalSubTypeId, e.Length)));
        }

        internal static IRule Create(IRuleControl control, object configuration)
        {
            StringWriter xml = new StringWriter();
            new XmlSerializer(configuration.GetType()).Serialize(xml, configuration);
            ContractReference[] none = new ContractReference[0];
            return control.CreateRule(new RuleConfig {
                Config = xml.ToString(),
                RuleIntervalConfigs = new RuleIntervalConfig[0],
                References = new ContractReferenceConfig {
                    ScheduleIntervals = new[] { 2, 3, 5 }.Select(v => new ContractReference { Value = v, Id = 100 + v }).ToArray(),
                    NamedPeriods = new[] { new ContractReference { Value = 5, Id = 105 } },
                    Accounts = none, RegistrationReasons = none } });
        }

        static EffectiveScheduleInterval Interval(int subType, DateTime start, DateTime end)
        {
            return new EffectiveScheduleInterval { IntervalSubTypeId = subType, Start = start, End = end };
        }

        // The rule's own texts, the resources its controls hand the text caches (XxxRuleTxt).
        static ResourceManager Texts(Type configType)
        {
            string txt = configType.FullName.Replace("Configuration", "Txt");
            return new ResourceManager(txt, configType.Assembly);
        }
    }

    // One day of planned intervals, as a contract hands its work days to a rule.
    class PlannedDay : IWorkDayCollection, IWorkDay
    {
        readonly List<IWorkPass> m_passes;
        public PlannedDay(params IWorkPass[] passes) { m_passes = passes.ToList(); }
        public IEnumerable<IWorkDay> WorkDayList(List<int> subTypeIdList) { return WorkDayList(); }
        public IEnumerable<IWorkDay> WorkDayList() { return new[] { this }; }
        public IEnumerable<T> WorkPassList<T>() where T : IWorkPass { return List<T>(); }
        public bool IsEmpty { get; set; }
        public bool IsComplete { get { return false; } }
        public bool IsViolated { get { return false; } }
        public bool IsPartMissing { get { return false; } }
        public bool HasBorderIntervalWorkPass { get { return false; } }
        public bool HasOnlyBorderIntervalWorkPass { get { return false; } }
        public bool HasForcedCalculation { get; set; }
        public bool HasOnlyManualTransactions { get { return false; } }
        public IEnumerable<T> List<T>() where T : IWorkPass { return m_passes.OfType<T>().ToList(); }
        public void ToAdd(IWorkPass interval) { m_passes.Add(interval); }
        public void ToRemove(IWorkPass interval) { m_passes.Remove(interval); }
        public void AfterEnumeration() { }
        public T GetFirstOrNull<T>() where T : IWorkPass { return List<T>().FirstOrDefault(); }
        public T GetLastOrNull<T>() where T : IWorkPass { return List<T>().LastOrDefault(); }
        public int Count { get { return m_passes.Count; } }
        public DateTime AccountDate { get { return m_passes[0].Start.Date; } }
        public void SetStatus(WorkpassStatus status, ViolationLevel violationLevel, string violationDescription) { throw new NotSupportedException(); }
        public void SetViolationStatus(ViolationType violationType, ViolationLevel violationLevel, string violationDescription) { throw new NotSupportedException(); }
        public void SetRegistrationDirection(DateTime registrationTime, RegistrationDirection direction) { throw new NotSupportedException(); }
    }
}
