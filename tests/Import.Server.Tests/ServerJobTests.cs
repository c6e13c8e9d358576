/*
 * Starts one job server for the whole test collection, after storing a service user, an employee
 * and an active text-file import system that polls a temporary folder. The tests call the server
 * over remoting and over HTTP with basic authentication as the service user: they read the
 * localized menu, add, change and delete a register item, check the published register editors,
 * and change the import system so that it restarts. The server's output is both the signal the
 * tests wait on and the failure message, and it is saved to a log file when the collection ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using LanvoTo.Entities;
using LanvoTo.Import.TextFile;
using PRITANEX.Shared.Items;
using Server.Jobs;
using TsMasterConfig;
using Xunit;
using Bocif = LanvoTo.WebTime.Bocif;

namespace Import.Server.Tests
{
    // The shipped server with the Bocif server (038) on the database stand-in: the service user (as 122 creates it),
    // employee 100 (Identity contract, hourly schedules, unit "Lager") and one active text-file import system (056)
    // polling a folder every second are stored before the start.
    public class ImportJobServer : IDisposable
    {
        /// <summary>
        /// A new folder for each server start, whose archive subfolder is made before the import
        /// system is stored.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "importjobs-" + Guid.NewGuid().ToString("N"));
        public readonly JobServer Server;
        /// <summary>
        /// Set inside the storing callback, so it is filled in only once the JobServer constructor
        /// has run that callback.
        /// </summary>
        public Staff.Employee Anna;

        public ImportJobServer()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "archive"));
            Server = new JobServer(10392, 10393, "Import.Server.Tests.dll", c =>
            {
                ServiceUser.Create(c, "webTime Service", "service", "secret");
                Anna = new Staff(c).Add("100", "Anna", "Berg");
                ImportSystem system = c.ImportSystem.New();
                system.Name = "Textfil";
                system.Uri = "LanvoTo.zalnebex.se/TextFileImport";
                system.Config = Config();
                system.Active = true;
                system.Save();
            });
            // Tests may only start once the HTTP item server is up, so the constructor blocks on
            // this output line, with 120 passed as the limit.
            Server.WaitFor("HTTP Server Items started", 120);
        }

        // The configuration polls every second from now (a new one each call, so storing it is a change).
        public string Config()
        {
            // XmlConvert writes the one-second interval as the xs:duration PT1S, and
            // PollStartSpecified must be true or XmlSerializer leaves PollStart out.
            var config = new TextFileImportConfiguration
            {
                FilePath = Folder, FileName = "import.txt", ArchivePath = Path.Combine(Folder, "archive"),
                PollInterval = XmlConvert.ToString(TimeSpan.FromSeconds(1)), PollStart = DateTime.Now, PollStartSpecified = true,
                ScheduleIntervalAttendance = "Arbete - Normal", ScheduleIntervalBreak = "Rast - rast",
            };
            var w = new StringWriter();
            new XmlSerializer(typeof(TextFileImportConfiguration)).Serialize(w, config);
            return w.ToString();
        }

        // Drops the file and waits for the run that takes it to complete.
        public void Import(params string[] lines)
        {
            // Completions are counted before the file is dropped, so only a run that finishes
            // afterwards counts; the loop below waits at most 600 × 100 ms, or 60 seconds.
            int runs = Count("Textfil: Update completed.");
            File.WriteAllLines(Path.Combine(Folder, "import.txt"), lines);
            for (int i = 0; i < 600 && Count("Textfil: Update completed.") == runs; i++) System.Threading.Thread.Sleep(100);
            Assert.True(Count("Textfil: Update completed.") > runs, Server.Output);
        }

        /// <summary>
        /// Splitting on the text gives one more piece than it has occurrences, so output holding
        /// the text twice splits into three pieces and returns 2.
        /// </summary>
        int Count(string text) { return Server.Output.Split(new[] { text }, StringSplitOptions.None).Length - 1; }

        public void Dispose()
        {
            // The output is saved to a log file next to the server before the server is disposed,
            // and the polled folder is then deleted with its archive.
            File.WriteAllText(Path.Combine(JobServer.Dir, "importjobs-10392.log"), Server.Output);
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// xUnit creates one ImportJobServer for all classes in this collection, disposes it after the
    /// last one, and does not run the collection's tests in parallel.
    /// </summary>
    [CollectionDefinition("Import jobs")]
    public class ImportJobs : ICollectionFixture<ImportJobServer> { }

    [Collection("Import jobs")]
    public class ServerJobTests
    {
        const string Menu = "LanvoTo.zalnebex.se/Menu", Subsidiary = "LanvoTo.zalnebex.se/RubberBand/Subsidiary", BaseParameters = "LanvoTo.zalnebex.se/RubberBand/Basparametrar";
        readonly ImportJobServer m_fixture;
        readonly JobServer m_server;
        public ServerJobTests(ImportJobServer fixture) { m_fixture = fixture; m_server = fixture.Server; }

        /// <summary>
        /// Sends a GET, or a POST of the body serialized as XML, with the service user's basic
        /// credentials; an error status raises a WebException, and its response is returned instead
        /// so the test can check the status.
        /// </summary>
        HttpWebResponse Call(string path, string language = "sv-SE", string encoding = null, object body = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_server.Prefix + "items/" + path);
            request.Headers["Accept-Language"] = language;
            if (encoding != null) request.Headers["Accept-Encoding"] = encoding;
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("service:secret"));
            if (body != null)
            {
                request.Method = "POST";
                using (Stream s = request.GetRequestStream()) new XmlSerializer(body.GetType()).Serialize(s, body);
            }
            try { return (HttpWebResponse)request.GetResponse(); }
            catch (WebException exc) when (exc.Response != null) { return (HttpWebResponse)exc.Response; }
        }

        /// <summary>
        /// Disposes the response after reading and decompresses the body first when the server
        /// answered with gzip.
        /// </summary>
        static T Read<T>(HttpWebResponse response)
        {
            using (response)
            {
                Stream s = response.GetResponseStream();
                if (response.Headers["Content-Encoding"] == "gzip") s = new GZipStream(s, CompressionMode.Decompress);
                return (T)new XmlSerializer(typeof(T)).Deserialize(s);
            }
        }

        T Get<T>(string path, string language = "sv-SE") { return Read<T>(Call(path, language)); }

        // A reply that must be OK; otherwise the TSException it carries is the failure's message.
        void Ok(HttpWebResponse response)
        {
            if (response.StatusCode == HttpStatusCode.OK) { response.Dispose(); return; }
            // Only the last 6000 characters of the server output are added; Math.Max keeps
            // Substring from starting below 0 when the output is shorter.
            Assert.Fail(response.StatusCode + ": " + Read<TSException>(response).Text + "\n" + m_server.Output.Substring(Math.Max(0, m_server.Output.Length - 6000)));
        }

        /// <summary>
        /// Throws if the value under key is not a string value.
        /// </summary>
        static string Text(Item item, string key) { return ((TSValueData<string>)item.ValueList[key]).CurrentVal; }

        // The menu over remoting and over HTTP, with the entry the text-file import (056) added.
        [Fact]
        public void MenuOverRemotingAndHttp()
        {
            // m_server.Get reaches the menu component over remoting, while the HTTP calls below
            // pass the interface and method as i and m in the query.
            List<MenuEntry> menu = m_server.Get<IMenu>(Menu).GetMenu();
            Assert.Contains(menu, e => e.Uri == Subsidiary && e.TextId == "Text_Editor_Subsidiary_Menu");
            Assert.Contains(menu, e => e.Uri == "LanvoTo.zalnebex.se/TextFileImport/Editor");
            // Entry names follow the Accept-Language header: Swedish text for sv-SE, and for en-GB
            // only that some name is given.
            Assert.Equal("Organisation/Företag", Get<List<MenuEntry>>(Menu + "?i=imenu&m=getmenu").Single(e => e.Uri == Subsidiary).Name);
            Assert.NotEmpty(Get<List<MenuEntry>>(Menu + "?i=imenu&m=getmenu", "en-GB").Single(e => e.Uri == Subsidiary).Name);
        }

        // A register read and changed over HTTP through 038's services; a refused call is a TSException.
        [Fact]
        public void RegisterItemsOverHttpThroughTheBocifServices()
        {
            Assert.Equal("Dotterföretag/filialer", Get<ItemDescription>(Subsidiary + "?i=iitemdescription&m=getitemdescription").Caption);
            // A new item is fetched from the server as a template, filled in and posted back.
            Item item = Get<Item>(Subsidiary + "?i=iitem&m=new");
            item.ValueList["Name"] = new TSString("Filial Norr");
            Ok(Call(Subsidiary + "?i=iitem&m=add", body: item));
            Item stored = Get<List<Item>>(Subsidiary + "?i=iitem&m=getitems").Single(i => Text(i, "Name") == "Filial Norr");
            // The count is taken while the added item still exists, so after the delete it must be
            // one lower.
            int count = Get<int>(Subsidiary + "?i=iitem&m=getitemscount");

            stored.ValueList["Name"] = new TSString("Filial Syd");
            Ok(Call(Subsidiary + "?i=iitem&m=update", body: stored));
            Assert.Contains("Filial Syd", Get<List<Item>>(Subsidiary + "?i=iitem&m=getitems").Select(i => Text(i, "Name")));
            // The rename must also show in the company entities the server keeps.
            Assert.Contains("Filial Syd", m_fixture.Server.Entities.Company.Load().Select(c => c.Name));

            Ok(Call(Subsidiary + "?i=iitem&m=delete", body: stored));
            Assert.Equal(count - 1, Get<int>(Subsidiary + "?i=iitem&m=getitemscount"));

            Item nameless = Get<Item>(Subsidiary + "?i=iitem&m=new");
            nameless.ValueList["Name"] = new TSString("");
            // An empty name is refused with status 500, and because gzip was asked for, the error
            // body comes compressed and Read unpacks it.
            HttpWebResponse refused = Call(Subsidiary + "?i=iitem&m=add", encoding: "gzip", body: nameless);
            Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
            Assert.Equal("gzip", refused.Headers["Content-Encoding"]);
            Assert.NotEmpty(Read<TSException>(refused).Text);
        }

        // Every register entry of the menu opens a published editor; without a licence the project and
        // cost-centre settings are hidden.
        [Fact]
        public void RegistersReachableAndUnlicensedSettingsHidden()
        {
            // Each register URI in the menu must resolve through the component manager to exactly
            // one component that describes items.
            Zalnebex.LanvoTo.Component.IComponentManager cm = m_server.Get<Zalnebex.LanvoTo.Component.IComponentManager>("TsComponentManager");
            List<MenuEntry> registers = m_server.Get<IMenu>(Menu).GetMenu().Where(e => e.Uri.StartsWith("LanvoTo.zalnebex.se/RubberBand/")).ToList();
            // The URIs found become the failure message if fewer than 20 registers are listed.
            Assert.True(registers.Count >= 20, string.Join("\n", registers.Select(e => e.Uri)));
            foreach (MenuEntry entry in registers)
                Assert.IsAssignableFrom<IItemDescription>(cm.getComponents(entry.Uri).Single());
            List<string> groups = Get<ItemDescription>(BaseParameters + "?i=iitemdescription&m=getitemdescription").GroupList.Select(g => g.GroupName).ToList();
            Assert.NotEmpty(groups);
            Assert.DoesNotContain("Inställningar för projektinmatning", groups);
            Assert.DoesNotContain("Inställningar för inmatning av kostnadsställe", groups);
            // No component may have logged a failure while the server started.
            Assert.DoesNotContain(" failed to ", m_server.Output);
        }

        // The stored import system starts with the server and a change stored through 038 restarts it (its
        // scheduled run takes the dropped file in TextFileImportServerTests).
        [Fact]
        public void StoredImportSystemStartsAndRestartsOnChange()
        {
            Assert.True(m_server.WaitFor("Import system instance Textfil of type TextFile Import started"), m_server.Output);
            // Signing in comes before the service calls made over remoting below.
            m_server.SignIn("service", "secret");
            var service = m_server.Get<Bocif.IBocifService<Bocif.ImportSystem>>("LanvoTo.zalnebex.se/Bocif/Services/IImportSystemService");
            // The one import system stored at the start must be the only one listed.
            Bocif.ImportSystem stored = service.GetAll(Bocif.OrganizationIdentifier.Default, Bocif.ViewPeriod.Now, null).Single();
            Assert.Equal("TextFile Import", stored.Type);
            // Config() sets a new PollStart on each call, so the stored options differ and the
            // update counts as a change.
            stored.Options = m_fixture.Config();
            service.Update(Bocif.OrganizationIdentifier.Default, stored, stored.Id[0].Value, Bocif.ViewPeriod.Now);
            Assert.True(m_server.WaitFor("Restarting import system Textfil due to configuration change"), m_server.Output);
            // The restart first stops the running instance, so its stop message follows the
            // restart message.
            Assert.True(m_server.WaitFor("Import system Textfil stopped"), m_server.Output);
        }
    }
}
