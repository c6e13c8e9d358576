using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using Components.Tests;
using PRITANEX.Shared.Items;
using Xunit;
using Zalnebex.LanvoTo.Component;

namespace OrganizationItem.Tests
{
    // The shipped components except licensing and the workpass generator (both need what is not here), with
    // this assembly's stand-ins for the licence runtime and the Bocif services (038's assembly left out when it
    // ships, so the stand-ins answer); the items served at <prefix>items/.
    public class OrgServer : IDisposable
    {
        public const string Prefix = "http://localhost:10243/webtime/rest/";
        public static bool Keep(string f) { return f != "LanvoTo.Component.Licensing.dll" && f != "LanvoTo.Component.Workpass.dll" && Server.WithoutDatabase(f); }
        public readonly Server Server = new Server(10240, Prefix, Keep, "OrganizationItem.Tests.dll;");
        public OrgServer() { Server.WaitFor("PayrollManager failed to go"); }
        public void Dispose() { Server.Dispose(); }
    }

    public class OrganizationItemTests : IClassFixture<OrgServer>
    {
        const string Menu = "LanvoTo.zalnebex.se/Menu", Subsidiary = "LanvoTo.zalnebex.se/RubberBand/Subsidiary", BaseParameters = "LanvoTo.zalnebex.se/RubberBand/Basparametrar";
        const string ProjectGroup = "Inställningar för projektinmatning", CostCentreGroup = "Inställningar för inmatning av kostnadsställe";
        readonly Server m_server;
        public OrganizationItemTests(OrgServer fixture) { m_server = fixture.Server; }

        public static HttpWebResponse Call(string prefix, string path, string language = "sv-SE", string encoding = null, object body = null, string user = "anna:secret")
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(prefix + "items/" + path);
            if (language != null) request.Headers["Accept-Language"] = language;
            if (encoding != null) request.Headers["Accept-Encoding"] = encoding;
            if (user != null) request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(user));
            if (body != null)
            {
                request.Method = "POST";
                using (Stream s = request.GetRequestStream()) new XmlSerializer(body.GetType()).Serialize(s, body);
            }
            try { return (HttpWebResponse)request.GetResponse(); }
            catch (WebException exc) when (exc.Response != null) { return (HttpWebResponse)exc.Response; }
        }

        public static T Read<T>(HttpWebResponse response)
        {
            using (response)
            {
                Stream s = response.GetResponseStream();
                if (response.Headers["Content-Encoding"] == "gzip") s = new GZipStream(s, CompressionMode.Decompress);
                return (T)new XmlSerializer(typeof(T)).Deserialize(s);
            }
        }

        T Get<T>(string path, string language = "sv-SE") { return Read<T>(Call(OrgServer.Prefix, path, language)); }

        static string Text(Item item, string key) { return ((TSValueData<string>)item.ValueList[key]).CurrentVal; }

        // The menu over remoting holds the registers' entries and the one another component added.
        [Fact]
        public void ClientGetsTheMenuOverRemoting()
        {
            List<MenuEntry> menu = m_server.Get<IMenu>(Menu).GetMenu();
            Assert.Contains(menu, e => e.Uri == Subsidiary && e.TextId == "Text_Editor_Subsidiary_Menu");
            Assert.Contains(menu, e => e.Uri == "test/MenuUser" && e.Name == "Test/Egen post");
        }

        // The same menu over HTTP, in the caller's language.
        [Fact]
        public void MenuOverHttpInSwedishAndEnglish()
        {
            Assert.Equal("Organisation/Företag", Get<List<MenuEntry>>(Menu + "?i=imenu&m=getmenu").Single(e => e.Uri == Subsidiary).Name);
            Assert.Equal("Organisation/Companies", Get<List<MenuEntry>>(Menu + "?i=imenu&m=getmenu", "en-GB").Single(e => e.Uri == Subsidiary).Name);
        }

        // A register's description and its records through the Bocif service, read and changed.
        [Fact]
        public void RegisterItemsOverHttp()
        {
            Assert.Equal("Dotterföretag/filialer", Get<ItemDescription>(Subsidiary + "?i=iitemdescription&m=getitemdescription").Caption);
            Assert.Contains("Huvudkontoret", Get<List<Item>>(Subsidiary + "?i=iitem&m=getitems").Select(i => Text(i, "Name")));

            Item item = Get<Item>(Subsidiary + "?i=iitem&m=new");
            item.ValueList["Name"] = new TSString("Filial Norr");
            using (HttpWebResponse added = Call(OrgServer.Prefix, Subsidiary + "?i=iitem&m=add", body: item)) Assert.Equal(HttpStatusCode.OK, added.StatusCode);
            Item stored = Get<List<Item>>(Subsidiary + "?i=iitem&m=getitems").Single(i => Text(i, "Name") == "Filial Norr");
            int count = Get<int>(Subsidiary + "?i=iitem&m=getitemscount");

            stored.ValueList["Name"] = new TSString("Filial Syd");
            using (HttpWebResponse updated = Call(OrgServer.Prefix, Subsidiary + "?i=iitem&m=update", body: stored)) Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
            Assert.Contains("Filial Syd", Get<List<Item>>(Subsidiary + "?i=iitem&m=getitems").Select(i => Text(i, "Name")));

            using (HttpWebResponse deleted = Call(OrgServer.Prefix, Subsidiary + "?i=iitem&m=delete", body: stored)) Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
            Assert.Equal(count - 1, Get<int>(Subsidiary + "?i=iitem&m=getitemscount"));
        }

        // A refused call comes back as a TSException; gzip when the client accepts it.
        [Fact]
        public void FailingCallGivesTSExceptionAndRepliesAreGzipped()
        {
            Item item = Get<Item>(Subsidiary + "?i=iitem&m=new");
            item.ValueList["Name"] = new TSString("fail");
            HttpWebResponse refused = Call(OrgServer.Prefix, Subsidiary + "?i=iitem&m=add", body: item);
            Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
            // TSException keeps the message of what the service call threw (the reflection wrapper's).
            Assert.Equal("Exception has been thrown by the target of an invocation.", Read<TSException>(refused).Text);

            HttpWebResponse zipped = Call(OrgServer.Prefix, Menu + "?i=imenu&m=getmenu", encoding: "gzip");
            Assert.Equal("gzip", zipped.Headers["Content-Encoding"]);
            Assert.NotEmpty(Read<List<MenuEntry>>(zipped));
        }

        // Every menu entry of 039's registers opens a published editor.
        [Fact]
        public void RegistersArePublishedAndReachableByTheirMenuEntries()
        {
            IComponentManager cm = m_server.Get<IComponentManager>("TsComponentManager");
            List<MenuEntry> registers = m_server.Get<IMenu>(Menu).GetMenu().Where(e => e.Uri != "test/MenuUser").ToList();
            Assert.True(registers.Count >= 20, string.Join("\n", registers.Select(e => e.Uri + " " + e.TextId + " " + e.Name)));
            foreach (MenuEntry entry in registers)
                Assert.IsAssignableFrom<IItemDescription>(cm.getComponents(entry.Uri).Single());
            Assert.DoesNotContain("SimpleClientComponent failed to start", m_server.Output);
        }

        // The registration reason group register's get by Id (as a contract's reason group reference loads it) gives that group.
        [Fact]
        public void RegistrationReasonGroupGetByIdGivesThatGroup()
        {
            var groups = new[] { "1", "2", "3" }.Select(id => new LanvoTo.WebTime.Bocif.RegistrationReasonGroup { Id = new[] { new LanvoTo.WebTime.Bocif.Identifier(null, id) } }).ToArray();
            var selected = new LanvoTo.WebTime.Bocif.RegistrationReasonGroup { Id = new[] { new LanvoTo.WebTime.Bocif.Identifier(null, "2") } };
            Assert.Same(groups[1], LanvoTo.Component.Organization.Items.RubberBand.EditorRegistrationReasonGroupList.IteratorPredicate(selected, groups).Single());
        }

        // Without the project and cost-centre licences their settings are hidden, with a language or without one.
        [Theory, InlineData("sv-SE"), InlineData(null)]
        public void UnlicensedSettingsAreHidden(string language)
        {
            List<string> groups = Get<ItemDescription>(BaseParameters + "?i=iitemdescription&m=getitemdescription", language).GroupList.Select(g => g.GroupName).ToList();
            Assert.DoesNotContain(ProjectGroup, groups);
            Assert.DoesNotContain(CostCentreGroup, groups);
            Assert.NotEmpty(groups);
        }

        [Fact]
        public void LicensedProjectSettingsShow()
        {
            const string prefix = "http://localhost:10245/webtime/rest/";
            using (Server licensed = new Server(10244, prefix, OrgServer.Keep, "OrganizationItem.Tests.dll;Delsystem: Projektsystemet"))
            {
                Assert.True(licensed.WaitFor("PayrollManager failed to go"), licensed.Output);
                List<string> groups = Read<ItemDescription>(Call(prefix, BaseParameters + "?i=iitemdescription&m=getitemdescription")).GroupList.Select(g => g.GroupName).ToList();
                Assert.Contains(ProjectGroup, groups);
                Assert.DoesNotContain(CostCentreGroup, groups);
            }
        }

        // What the items endpoint refuses: no sign-in, an unknown interface, method or component.
        [Fact]
        public void BadRequestsAreRefused()
        {
            using (HttpWebResponse r = Call(OrgServer.Prefix, Menu + "?i=imenu&m=getmenu", user: null)) Assert.Equal(HttpStatusCode.Unauthorized, r.StatusCode);
            using (HttpWebResponse r = Call(OrgServer.Prefix, Menu + "?i=iother&m=getmenu")) Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode);
            using (HttpWebResponse r = Call(OrgServer.Prefix, Menu + "?i=imenu&m=clear")) Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode);
            using (HttpWebResponse r = Call(OrgServer.Prefix, "test/none?i=iitem&m=getitems")) Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode);
            using (HttpWebResponse r = Call(OrgServer.Prefix, Subsidiary + "?i=iitem&m=getitems", encoding: "br")) Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode);
        }
    }
}
