using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using LanvoTo.Client.Advanced;
using LanvoTo.WebTime.Bocif;
using Xunit;

namespace ConsoleClients.Tests
{
    // The programs read their input files from the current directory; these tests change it, so they run one at a time.
    [Collection("CurrentDirectory")]
    public class ConsoleClientsTests : IDisposable
    {
        private readonly string _oldDir = Directory.GetCurrentDirectory();
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "consoleclients-" + Guid.NewGuid().ToString("N"));

        public ConsoleClientsTests()
        {
            Directory.CreateDirectory(_dir);
            Directory.SetCurrentDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_oldDir);
            Directory.Delete(_dir, true);
        }

        private static object Call(object target, Type type, string method, params object[] args)
        {
            return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(target, args);
        }

        private static T Field<T>(object target, Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(target);
        }

        // 026: the journal dump gives one registration per distinct line, in file order.
        [Fact]
        public void JournalReplayReadsOneRegistrationPerDistinctLine()
        {
            File.WriteAllLines("JournalContentDump.txt", new[] { "17,2010-03-01 07:58", "17,2010-03-01 07:58", "17,2010-03-01 16:02", "4,2010-03-01 08:10" });
            var type = typeof(TimeRJournalRegTool.Program);
            Field<List<TimeRJournalRegTool.JournalRegistration>>(null, type, "_registrations").Clear();

            Call(null, type, "FindFiles");

            var regs = Field<List<TimeRJournalRegTool.JournalRegistration>>(null, type, "_registrations");
            Assert.Equal(new[] { "17", "17", "4" }, regs.Select(r => r.EmpId));
            Assert.Equal(new DateTime(2010, 3, 1, 16, 2, 0), regs[1].RegistrationTime);
        }

        // 022 "Zalnebex": projects are the distinct lines of projekt.txt; each XML element becomes an
        // activity whose item is named by the element name with '_' read as a space, children kept in order.
        [Fact]
        public void ZalnebexBuildsActivityTreeFromXml()
        {
            File.WriteAllLines("projekt.txt", new[] { "P1", "P2", "P1" });
            File.WriteAllText("aktiviteter.xml", "<root><Bygg_Hus><Grund/><Tak/></Bygg_Hus><Resa/></root>");
            var import = new ProjectBatchMaker.ZalnebexImport();
            var type = typeof(ProjectBatchMaker.ZalnebexImport);
            Call(import, type, "FindFiles");
            Assert.Equal(new[] { "P1", "P2" }, Field<List<string>>(import, type, "_projects"));

            Field<List<ActivityItem>>(import, type, "_activityItems").AddRange(
                new[] { "Bygg Hus", "Grund", "Tak", "Resa" }.Select(n => new ActivityItem { Name = n }));
            var root = Field<XDocument>(import, type, "_activities").Root;
            var activities = root.Elements().Select(e => (Activity)Call(import, type, "CreateActivity", e)).ToList();

            Assert.Equal(new[] { "Bygg Hus", "Resa" }, activities.Select(a => a.ActivityItem.Name));
            Assert.Equal(new[] { "Grund", "Tak" }, activities[0].SubActivities.Select(a => a.ActivityItem.Name));
            Assert.Empty(activities[1].SubActivities);
        }

        // An element with no item of its name (none created, or created under another name) stops the tree.
        [Fact]
        public void ZalnebexActivityWithoutItemThrows()
        {
            var import = new ProjectBatchMaker.ZalnebexImport();
            var type = typeof(ProjectBatchMaker.ZalnebexImport);
            Field<List<ActivityItem>>(import, type, "_activityItems").Add(new ActivityItem { Name = "Resa" });

            var ex = Assert.Throws<TargetInvocationException>(() => Call(import, type, "CreateActivity", new XElement("Bygg_Hus")));
            Assert.IsType<InvalidOperationException>(ex.InnerException);
        }

        // A second run finds the items of the first as well as those it created: the tree still builds.
        [Fact]
        public void ZalnebexActivityWithItemNamedTwiceBuilds()
        {
            var import = new ProjectBatchMaker.ZalnebexImport();
            var type = typeof(ProjectBatchMaker.ZalnebexImport);
            Field<List<ActivityItem>>(import, type, "_activityItems").AddRange(
                new[] { "Resa", "Resa" }.Select(n => new ActivityItem { Name = n }));

            var activity = (Activity)Call(import, type, "CreateActivity", new XElement("Resa"));
            Assert.Equal("Resa", activity.ActivityItem.Name);
        }

        // 022 "Prinotia": each combination line "project,activity,subactivity" adds its project once and
        // its two activities (trimmed, upper-cased) to those of the activity file, each once.
        [Fact]
        public void PrinotiaCollectsProjectsAndActivities()
        {
            File.WriteAllLines("PrinotiaProjektkombinationer.txt", new[] { "p1, montage ,el", "P1,Montage,VVS", "p2,resa,el" });
            File.WriteAllLines("PrinotiaAktiviteter.txt", new[] { " Resa", "Planering" });
            var import = new ProjectBatchMaker.PrinotiaImport();
            var type = typeof(ProjectBatchMaker.PrinotiaImport);

            Call(import, type, "FindFiles");

            Assert.Equal(new[] { "P1", "P2" }, Field<List<string>>(import, type, "_projects"));
            Assert.Equal(new[] { "RESA", "PLANERING", "MONTAGE", "EL", "VVS" }, Field<List<string>>(import, type, "_activities"));
        }

        // 022 finds the root unit by name anywhere in the unit tree through the Flatten it uses.
        [Fact]
        public void FlattenReachesNestedUnitsInPreOrder()
        {
            var units = new[]
            {
                new OrganizationalUnit { Name = "A", SubUnits = new[] { new OrganizationalUnit { Name = "A1" }, new OrganizationalUnit { Name = "A2", SubUnits = new[] { new OrganizationalUnit { Name = "A2x" } } } } },
                new OrganizationalUnit { Name = "B" }
            };

            var flat = units.Flatten(u => u.SubUnits).ToList();

            Assert.Equal(new[] { "A", "A1", "A2", "A2x", "B" }, flat.Select(p => p.Value.Name));
            Assert.Equal(2, flat[3].Key.Depth);
            Assert.Equal(1, flat[4].Key.Position);
        }
    }
}
