/*
 * Starts one component server per test class with this assembly loaded under the "calc" parameter,
 * then checks through remoting that the calc engine manager offers the basic engine. It also
 * checks that an engine created by the manager books through the probe, and that the engine's
 * control serves localized configuration editors and a menu entry. The fixture blocks until the
 * probe prints its ready line, so every fact runs against fully started components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.Tests;
using LanvoTo.CalcEngine.Basic;
using LanvoTo.Component.CalcEngines;
using LanvoTo.Contracts;
using PRITANEX.Shared.Items;
using Xunit;

namespace CalcEngines.Tests
{
    // The shipped components except licensing (no licence here) plus this assembly's stand-ins and probe,
    // in a Swedish locale (the editors localize for the caller's culture).
    public class CalcServer : IDisposable
    {
        public readonly Server Server;
        public CalcServer()
        {
            // The culture is set before the server is built, because the captions asserted below
            // are the Swedish ones.
            Environment.SetEnvironmentVariable("LANG", "sv_SE.UTF-8");
            // The server listens on port 10120. The filter drops the licensing assembly and
            // anything WithoutDatabase rejects, and the last argument loads this assembly with the
            // "calc" parameter that Plugin.setup looks for.
            Server = new Server(10120, f => f != "LanvoTo.Component.Licensing.dll" && Server.WithoutDatabase(f), "CalcEngines.Tests.dll;calc");
            Server.WaitFor("Calc probe ready.");
        }
        public void Dispose() { Server.Dispose(); }
    }

    public class ServerTests : IClassFixture<CalcServer>
    {
        const string Editor = "LanvoTo.zalnebex.se/CalcEngines/Basic/Component/Editor";
        readonly Server m_server;
        public ServerTests(CalcServer fixture) { m_server = fixture.Server; }

        [Fact]
        public void ManagerListsTheBasicEngineAndCreatesItFromAConfiguration()
        {
            // Single fails unless the manager offers exactly one engine type.
            CalcEngineTypeIdentifier type = m_server.Get<ICalcEngineManager>(CalcEngineManager.URI).GetCalcEngineTypes().Single();
            Assert.Equal("Grundläggande projektberäkningsmodell", type.Name);
            Assert.Equal(BasicCalcEngineControl.URIComponentControl, type.Uri);

            // Row 1 at factor 2 covers 9-11 and meets the 8-10 activity from 9 to 10, so 60
            // minutes x 2 = 120 are booked on account 100.
            List<AccountTransaction> booked = m_server.Get<EngineProbe>("test/CalcEngines/Probe").Calculate(EngineTests.Config(EngineTests.Xml(EngineTests.Row(1, "P", 2m))),
                EngineTests.Activity(8, 10), new[] { Tuple.Create(10, 9.0, 11.0) }, new Dictionary<string, List<int>> { { "P", new List<int> { 100 } } });
            Assert.Equal(new[] { "100 09:00-10:00 120" }, EngineTests.Booked(booked));
        }

        [Fact]
        public void ControlServesItsConfigurationEditor()
        {
            // A failed start of the control shows only in the server's output, so that output is
            // checked before its editors are queried.
            Assert.DoesNotContain("Basic/Component failed to start", m_server.Output);
            ItemDescription description = m_server.Get<IItemDescription>(Editor + "/Configuration").GetItemDescription();
            Assert.Equal(Editor + "/Configuration", description.Uri);
            Assert.Equal("Inställningar beräkningsmodell", description.Caption);
            // The configuration editor has a single group, and its descriptions must appear in
            // this order.
            Assert.Equal(new[] { "dummyId", "Description", "scheduleInterval2AccountReference", "timeAmountReferences" }, description.GroupList.Single().DescrList.Select(d => d.Key));
            Assert.Equal(new[] { Editor + "/Configuration/AccountReference", Editor + "/Configuration/TimeAmountReference" }, description.InlineListDetailed.Select(r => r.Uri));
            Assert.Contains(m_server.Get<IItemDescription>(Editor).GetItemDescription().InlineListDetailed, r => r.Uri == Editor + "/Configuration");
            MenuEntry entry = m_server.Get<IMenu>("LanvoTo.zalnebex.se/Menu").GetMenu().Single(e => e.Uri == Editor);
            // Text id, text domain and rights are joined into one string, so a single comparison
            // covers all three.
            Assert.Equal("Text_Editor_Menu LanvoTo.CalcEngine.Base.CalcEngineBaseTxt View,Edit,Create", entry.TextId + " " + entry.TextDomain + " " + string.Join(",", entry.RightsAttributes));
        }
    }
}
