using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using master;
using TsMasterConfig;
using Xunit;
using Zalnebex.LanvoTo.Component;
using Database.Tests;

namespace Config.Tests
{
    public class ConfigurationTests
    {
        static Hosts Read(string file)
        {
            using (FileStream s = File.OpenRead(file))
                return (Hosts)new XmlSerializer(typeof(Hosts)).Deserialize(s);
        }

        [Fact]
        public void EditedConfigurationStartsTheServer()
        {
            string file = Ui.ShippedCopy("edited.xml");
            using (StandIn database = new StandIn())
            {
                MainForm form = Ui.Open(file);
                form.Page<TextBox>("Hosts", "portTextBox").Text = "10131";
                form.Page<TextBox>("Hosts", "httpPrefixTextBox").Text = "http://localhost:10132/webtime/rest";
                form.Page<TextBox>("Database", "connectionStringTextBox").Text = database.ConnectionString();
                ListBox components = form.Page<ListBox>("localhost", "componentsListBox");
                components.SelectedItem = components.Items.Cast<HostComponent>().Single(c => c.ComponentName == "LanvoTo.Component.Contracts");
                form.Page<LogLevelControl>("localhost", "logLevelControl").Level = LogLevel.Warn;
                Assert.True(form.Save(file), form.Status());

                Hosts saved = Read(file);
                Assert.Equal("http://localhost:10132/webtime/rest/", saved.m_httpPort);
                Assert.Equal(LogObject.Level.Warning, saved.m_hostComponents[0].m_component.Single(c => c.m_fileName == "LanvoTo.Component.Contracts.dll").m_logLevel);
                using (Process server = Process.Start(new ProcessStartInfo("mono", "WebTimeServer.exe -d -k" + Convert.ToBase64String(new byte[32]) + " edited.xml")
                    { WorkingDirectory = Ui.Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
                {
                    StringBuilder output = new StringBuilder();
                    DataReceivedEventHandler collect = (s, e) => { lock (output) output.AppendLine(e.Data); };
                    server.OutputDataReceived += collect;
                    server.ErrorDataReceived += collect;
                    server.BeginOutputReadLine();
                    server.BeginErrorReadLine();
                    System.Func<string> read = () => { lock (output) return output.ToString(); };
                    // The server with the Bocif server (038) enabled: REST starts on the edited prefix once every component started.
                    for (int i = 0; i < 900 && !server.HasExited && !read().Contains("HTTP Server REST started"); i++)
                        Thread.Sleep(100);
                    if (!server.HasExited)
                        server.Kill();
                    string text;
                    lock (output) text = output.ToString();
                    Assert.Contains("tcp port:10131", text);
                    Assert.Contains("Database connection string:" + database.ConnectionString(), text);
                    Assert.Contains("HTTP Server REST started for prefix http://localhost:10132/webtime/rest/", text);
                }
            }
        }

        [Fact]
        public void ComponentFoundInTheServerFolderIsEnabledWithItsParameters()
        {
            string file = Ui.ShippedCopy("components.xml");
            MainForm form = Ui.Open(file);
            ListBox components = form.Page<ListBox>("localhost", "componentsListBox");
            // The server folder holds the shipped components (one entry for each component class: 039 has three).
            Hosts shipped = Read(Path.Combine(Ui.Dir, "WebTimeServer.xml"));
            Assert.Equal(shipped.m_hostComponents[0].m_component.Select(c => Path.GetFileNameWithoutExtension(c.m_fileName)).OrderBy(n => n).ToArray(),
                components.Items.Cast<HostComponent>().Select(c => c.ComponentName).Distinct().OrderBy(n => n).ToArray());
            components.SelectedItem = components.Items.Cast<HostComponent>().Single(c => c.ComponentName == "LanvoTo.Component.Licensing");
            form.Page<CheckBox>("localhost", "enabledCheckBox").Checked = true;
            form.Page<TextBox>("localhost", "parametersTextBox").Text = "a;b";
            Assert.True(form.Save(file), form.Status());

            XMLComponent licensing = Read(file).m_hostComponents[0].m_component.Last();
            Assert.Equal("LanvoTo.Component.Licensing.dll", licensing.m_fileName);
            Assert.True(licensing.m_enabled);
            Assert.Equal("a;b", licensing.m_parameters);
            Assert.Equal(LogObject.LOG_ALL, licensing.m_logMask);
        }

        // Register on a prefix typed with its port but without the trailing slash goes past the port check, on to
        // http.sys with the host's user (which is Windows-only: here the registration reports its error).
        [Fact]
        public void PrefixWithPortButNoSlashIsRegistered()
        {
            MainForm form = Ui.Open(Ui.ShippedCopy("register.xml"));
            form.Page<TextBox>("Hosts", "httpPrefixTextBox").Text = "http://localhost:10132";
            string shown = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null)
                    return;
                timer.Stop();
                shown = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(box);
                box.Close();
            };
            timer.Start();
            form.Page<Button>("Hosts", "registerUrlPrefixButton").PerformClick();
            timer.Dispose();
            Assert.StartsWith("Error registering URI prefix.", shown);
        }

        // A field the page cannot read stops the save; the file stays as it was.
        [Theory]
        [InlineData("Mail", "textBoxPort", "25a")]
        [InlineData("Database", "connectionStringTextBox", "no connection string")]
        public void UnreadableFieldIsRefused(string page, string control, string text)
        {
            string file = Ui.ShippedCopy("refused.xml");
            string before = File.ReadAllText(file);
            MainForm form = Ui.Open(file);
            form.Page<TextBox>("Hosts", "httpPrefixTextBox").Text = "http://localhost:10134/";
            form.Page<TextBox>(page, control).Text = text;
            Assert.False(form.Save(file));
            Assert.StartsWith("Not saved: ", form.Status());
            Assert.Equal(before, File.ReadAllText(file));
        }

        // The level names 122 writes are the ones the server host reads.
        [Fact]
        public void LogLevelNamesOfTheProgramAreReadByTheServer()
        {
            string file = Ui.ShippedCopy("levels.xml");
            MainForm form = Ui.Open(file);
            foreach (HostComponent component in form.ConfigurationState.Hosts.Single().Components)
                component.LogLevel = (component.ComponentName.Contains("Payroll") ? LogLevel.Error : LogLevel.Warn).ToString();
            Assert.True(form.Save(file), form.Status());
            Assert.Equal(new[] { LogObject.Level.Serious, LogObject.Level.Warning },
                Read(file).m_hostComponents[0].m_component.Select(c => c.m_logLevel).Distinct().OrderBy(l => l).ToArray());
        }
    }
}
