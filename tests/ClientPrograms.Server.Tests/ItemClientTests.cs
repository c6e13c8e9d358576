/*
 * Drives the example item client's main form in-process against the fixture's server over
 * remoting. The test writes a connections file naming the server's TCP port, sets the process-wide
 * UserSession, and answers the logon dialog from a timer. It then opens the subsidiary register
 * from the server's menu and edits it through the detail editor's toolbar. Every result is checked
 * through the REST client, so the remoting path and the REST API must see the same data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using LanvoTo.WebTime.Bocif.Client;
using Xunit;
using ZenvoVo;

namespace ClientPrograms.Server.Tests
{
    // 059's item client as its example joins it (menu, tree and detail editor, UserSession over remoting) against the running server.
    [Collection("Client programs")]
    public class ItemClientTests
    {
        readonly Server server;
        /// <summary>
        /// Called before any control is created, since the test builds Windows Forms.
        /// </summary>
        public ItemClientTests(Server server) { this.server = server; Config.Tests.Display.Ensure(); }

        /// <summary>
        /// Depth-first, each parent before its children, so controls nested inside panels and
        /// splitters are found too.
        /// </summary>
        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control c in All(child))
                    yield return c;
            }
        }

        static void Click(Control editor, string action)
        {
            // Toolbar buttons are matched by tooltip text, and First throws if no button carries
            // the action; DoEvents lets the click's handlers and any posted messages run before
            // the test asserts.
            All(editor).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.ToolTipText == action).PerformClick();
            Application.DoEvents();
        }

        // A changed subsidiary saved with "Spara" is stored; "Ny" then "Spara" adds one.
        [Fact]
        public void Register_record_is_saved_and_a_new_one_added_over_remoting()
        {
            // Written next to the test binaries and overwritten on every run.
            string file = Path.Combine(Server.Dir, "connections-items.xml");
            ServerConnections connections = new ServerConnections();
            connections.Connections.Add(new ServerConnection { Name = "WebTime", HostName = "tcp://localhost:" + Server.TcpPort, AuthenicationMode = AuthenticationMode.StandAlone });
            using (XmlWriter writer = XmlWriter.Create(file))
                connections.Serialize(writer);
            // UserSession.Current is static, so it is set before the form exists; the form's first
            // request then uses this session.
            UserSession.Current = new UserSession(file, new RemotingUriResolver());
            // the logon dialog the form's first menu request opens, answered as the user does
            Timer logon = new Timer { Interval = 50 };
            // A Windows Forms timer ticks on the UI thread whenever messages are pumped, and the
            // modal dialog's own loop pumps them, so the handler runs while the dialog is showing.
            logon.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                // No modal form yet, so the timer keeps polling every 50 ms.
                if (dialog == null) return;
                // Stopped first so that a later tick cannot fill in a second dialog.
                logon.Stop();
                dialog.Controls.Find("userNameTextBox", true)[0].Text = Server.User;
                dialog.Controls.Find("passwordTextBox", true)[0].Text = Server.Password;
                ((Button)dialog.AcceptButton).PerformClick();
            };
            logon.Start();
            using (Form form = new ZenvoVoExample.MainForm())
            {
                form.Show();
                Application.DoEvents();
                // every entry of the server's menu has its name
                Assert.DoesNotContain(form.Menu.MenuItems.Cast<MenuItem>(), m => m.Text.Contains("@@UNKNOWN@@"));
                // Opens Organisation then Företag; Single fails if either text is missing or
                // appears twice.
                form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Organisation").MenuItems.Cast<MenuItem>().Single(m => m.Text == "Företag").PerformClick();
                Application.DoEvents();
                ItemDetailEditor detail = All(form).OfType<ItemDetailEditor>().Single();
                // The single empty text box is the organisation-number field: the fixture's only
                // subsidiary was created without one, and the assertion below reads it back as
                // Orgnr.
                All(detail).OfType<TextBox>().Single(t => t.Text == "").Text = "556677-8899";
                Click(detail, "Spara");
                Assert.Equal("556677-8899", new SubsidiaryClient(server.Client).GetAll().Single().Orgnr);

                Click(detail, "Ny");
                // A new record shows the placeholder <Namn> in its name box, which is how that
                // field is found.
                All(detail).OfType<TextBox>().Single(t => t.Text == "<Namn>").Text = "Filial Norr";
                Click(detail, "Spara");
                Assert.Contains("Filial Norr", new SubsidiaryClient(server.Client).GetAll().Select(s => s.Name));
                // After saving, the detail editor still shows the new record.
                Assert.Contains(All(detail).OfType<TextBox>(), t => t.Text == "Filial Norr");
            }
        }
    }
}
