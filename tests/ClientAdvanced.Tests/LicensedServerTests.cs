using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Database.Tests;
using Server.Tests;
using LanvoTo.Client.Advanced;
using LanvoTo.Entities;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using master;
using PRITANEX.Shared.Orm;
using TsMasterConfig;
using Xunit;
using Activity = LanvoTo.WebTime.Bocif.Activity;
using Project = LanvoTo.WebTime.Bocif.Project;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// The server host from the shipped configuration with this assembly's licence runtime (LicenseStandIn) loaded in
    /// place of the licensing entry, as a test may, so that 121's sign-in gets past the licence-guarded organization.
    /// </summary>
    public sealed class LicensedServer : IDisposable
    {
        public const string Prefix = "http://localhost:11501/webtime/rest/";
        public readonly string Password = ServiceUser.GeneratePassword();
        readonly StandIn standIn = new StandIn();
        readonly ServerProcess server;

        public LicensedServer()
        {
            server = Start(standIn, Password, 11500, Prefix, "", components =>
            {
                components.RemoveAll(x => x.m_fileName == "LanvoTo.Component.Licensing.dll" || x.m_fileName == "LanvoTo.Component.Workpass.dll");
                components.Insert(0, new XMLComponent { m_enabled = true, m_fileName = "ClientAdvanced.Tests.dll", m_logLevel = Zalnebex.LanvoTo.Component.LogObject.Level.Info, m_parameters = "" });
            });
        }

        // The server host from the shipped configuration on the stand-in holding the service user 122 creates, at the TCP
        // port and REST prefix given with its components changed, started with the options once REST is up (else its output
        // is thrown and the stand-in disposed).
        public static ServerProcess Start(StandIn standIn, string password, int port, string prefix, string options, Action<List<XMLComponent>> components)
        {
            ServiceUser.Create(new LanvoToDataContext(new MsSqlDatabase(), standIn.ConnectionString()), "webTime Service", "service", password);
            var serializer = new XmlSerializer(typeof(Hosts));
            Hosts hosts;
            using (FileStream s = File.OpenRead(Path.Combine(ServerProcess.Dir, "WebTimeServer.xml")))
                hosts = (Hosts)serializer.Deserialize(s);
            hosts.m_databaseConnectionString = standIn.ConnectionString();
            hosts.m_tcpPort = port;
            hosts.m_tcpPortSpecified = true;
            hosts.m_httpPort = prefix;
            components(hosts.m_hostComponents[0].m_component);
            string file = Path.Combine(ServerProcess.Dir, "client121-" + port + ".xml");
            using (FileStream s = File.Create(file))
                serializer.Serialize(s, hosts);
            var server = new ServerProcess(options + file);
            // REST starts after the default texts are seeded, which takes the stand-in most of a minute.
            bool started = false;
            for (int i = 0; i < 3 && !started; i++)
                started = server.WaitFor("HTTP Server REST started for prefix " + prefix);
            if (started)
                return server;
            string output = server.Output;
            server.Dispose();
            standIn.Dispose();
            throw new InvalidOperationException(output);
        }

        public void Dispose()
        {
            BocifModel.Clear();
            server?.Dispose();
            standIn.Dispose();
        }
    }

    [Collection("Signed in")]
    public class LicensedServerTests : IClassFixture<LicensedServer>
    {
        readonly LicensedServer server;

        public LicensedServerTests(LicensedServer server)
        {
            this.server = server;
            BocifModel.Create(new BocifModelSettings { Uri = new Uri(LicensedServer.Prefix), Username = "service", Password = server.Password });
        }

        internal static void Wait(M3.Presentation.ViewModel.ViewModel model)
        {
            for (int i = 0; i < 600 && model.IsBusy; i++)
                Thread.Sleep(100);
            Assert.Null(model.Exception);
        }

        // Signed in, the organization carries the licence, which shows the licensed views.
        [Fact]
        public void SignIn_WithALicence_ReadsTheOrganizationAndShowsTheLicensedViews()
        {
            Assert.NotNull(BocifModel.Current);
            Assert.StartsWith("Lanvo" + Environment.NewLine + "Max aktiva användare: 100", new LicenceWindowViewModel(null).Message);
            Assert.True(LicenseViewModel.Current.HasProjectReporting);
            Assert.True(LicenseViewModel.Current.HasPersonnelLedger);
        }

        // A unit's basics: the edit saved by 121's model is the unit's name on the server from today.
        [Fact]
        public void UnitBasics_EditedAndSaved_AreTheUnitsOnTheServer()
        {
            var service = BocifModel.Current.GetOrganizationalUnitService();
            service.CreateOrganizationalUnit(OrganizationIdentifier.Default, null, new OrganizationalUnit { Name = "Lager", Subsidiary = new Subsidiary { Name = "AB", Orgnr = "556000-0000" } }, new ViewPeriod(new DateTime(2026, 1, 1), null));
            OrganizationalUnit unit = BocifModel.Current.OrganizationalUnits.GetAll(ViewPeriod.Now, "subsidiary|costcentre").Single(u => u.Name == "Lager");

            var basics = new OrganizationalUnitBasicsViewModel(null, unit.Id.ToInternalIdentifier(), unit);
            Wait(basics);
            basics.BeginEdit();
            basics.Name = "Butik";
            basics.Save();
            Wait(basics);
            Assert.False(basics.IsEditing);
            Assert.Equal("Butik", BocifModel.Current.OrganizationalUnits.Get(unit.Id.ToInternalIdentifier().Value, ViewPeriod.Now).Name);
            Assert.Equal("Lager", BocifModel.Current.OrganizationalUnits.Get(unit.Id.ToInternalIdentifier().Value, new ViewPeriod(new DateTime(2026, 2, 1), new DateTime(2026, 2, 2))).Name);
        }

        // The project detail's save (ProjectDetailViewModel holds 119's ProjectViewModel, a WPF type, and does not
        // load under Mono): the project read as its refresh reads it, sent back renamed with its activity tree as the save sends it.
        [Fact]
        public void ProjectDetail_EditedAndSaved_IsTheProjectOnTheServer()
        {
            BocifModel.Current.GetOrganizationalUnitService().CreateOrganizationalUnit(OrganizationIdentifier.Default, null, new OrganizationalUnit { Name = "Projekt", Subsidiary = new Subsidiary { Name = "AB", Orgnr = "556000-0000" } }, new ViewPeriod(new DateTime(2026, 1, 1), null));
            OrganizationalUnit unit = BocifModel.Current.OrganizationalUnits.GetAll(ViewPeriod.Now, null).Single(u => u.Name == "Projekt");
            BocifModel.Current.Project.Create(new Project { Name = "Bygge", TerminalCode = "71", OrganizationalUnit = new OrganizationalUnit { Id = unit.Id } });
            // The project list's query: the unit with its projects.
            string id = BocifModel.Current.OrganizationalUnits.Get(unit.Id.ToInternalIdentifier().Value, ViewPeriod.Now, "project;includeparentouprojects=true").Projects.Single(p => p.Name == "Bygge").Id.ToInternalInt().ToString();
            Project loaded = BocifModel.Current.Project.Get(id, "activity/project");

            Func<Activity, Activity> convert = null;
            convert = a => new Activity { Id = a.Id, WbsCode = a.WbsCode, ActivityItem = a.ActivityItem, SubActivities = (a.SubActivities ?? new Activity[0]).Select(convert).ToArray() };
            BocifModel.Current.Project.Update(new Project { Id = loaded.Id, Name = "Husbygge", Description = "Etapp 1", TerminalCode = "72", Activities = loaded.Activities.Select(convert).ToArray() }, id, ViewPeriod.Always);

            Project saved = BocifModel.Current.Project.Get(id, "activity/project");
            Assert.Equal(new[] { "Husbygge", "Etapp 1", "72" }, new[] { saved.Name, saved.Description, saved.TerminalCode });
            // The tree is the one read, kept by id; its root activity is the project's and bears its new name.
            Assert.Equal(loaded.Activities.Flatten(a => a.SubActivities).Select(a => a.Value.Id.ToInternalInt()), saved.Activities.Flatten(a => a.SubActivities).Select(a => a.Value.Id.ToInternalInt()));
            Assert.Equal("Husbygge", saved.Activities.Single().Name);
        }

        // Exports: an employee export saved as FileExportWindowViewModel's save sends it is listed and opens again
        // in its editor with its file (the server stored only the types 121 does not edit).
        [Fact]
        public void FileExport_SavedAndListed_OpensInItsEditor()
        {
            var model = (EmployeeFileExportViewModel)FileExportViewModel.FromFileExportType(null, LanvoTo.WebTime.Bocif.ExportType.Employee);
            model.Name = "Personal";
            model.FileName = "personal.xml";
            ((LanvoTo.Export.File.IFileExport)model.FileExport).SerializeDetails();
            BocifModel.Current.FileExport.Create(new LanvoTo.WebTime.Bocif.FileExport { Name = model.FileExport.Name, Type = model.ExportType, TypeSpecified = true, Details = model.FileExport.Details });

            LanvoTo.WebTime.Bocif.FileExport stored = BocifModel.Current.FileExport.GetAll().Single(e => e.Name == "Personal");
            var opened = FileExportViewModel.FromFileExport(null, BocifModel.Current.FileExport.Get(stored.Id.ToInternalInt().ToString()));
            Assert.Equal("personal.xml", Assert.IsType<EmployeeFileExportViewModel>(opened).FileName);
        }

        // An export sent again with its id, as its window's second save sends it, is updated and not stored twice.
        [Fact]
        public void FileExport_SentAgainWithItsId_IsUpdated()
        {
            var export = new LanvoTo.WebTime.Bocif.FileExport { Name = "Lönefil", Type = LanvoTo.WebTime.Bocif.ExportType.Employee, TypeSpecified = true, Details = "" };
            BocifModel.Current.FileExport.Create(export);
            export.Id = BocifModel.Current.FileExport.GetAll().Single(e => e.Name == "Lönefil").Id;
            export.Name = "Lönefil 2";
            BocifModel.Current.FileExport.Update(export, export.Id.ToInternalIdentifier().ToString());
            Assert.Equal(new[] { "Lönefil 2" }, BocifModel.Current.FileExport.GetAll().Where(e => e.Name.StartsWith("Lönefil")).Select(e => e.Name));
        }

        // Reports: the rights-group report as the reports view asks for it, saved as the PDF the viewer is started on.
        [Fact]
        public void RightsGroupReport_IsSavedAsAPdf()
        {
            Report report = BocifModel.Current.GetReportService().GetReport(OrganizationIdentifier.Default, "rightsgroup", string.Empty, ViewPeriod.Now);
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(LanvoTo.Client.Advanced.ReportHelper.SaveReport(report)), 0, 4));
        }

        // The settings workspace lists the server's menu (039), reached through ItemServices' resolver over REST.
        [Fact]
        public void Settings_ListTheServersMenu()
        {
            Assert.Contains(new SettingsViewModel(null).Entries, e => e.Uri == "LanvoTo.zalnebex.se/RubberBand/Subsidiary");
        }
    }
}
