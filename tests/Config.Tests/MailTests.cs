/*
 * Runs an aiosmtpd process as a class fixture that stores every received mail in a temporary
 * maildir. The tests fill the mail page, click its Test button, wait for the message box that
 * reports the result, and count the files in the maildir's "new" folder before and after.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TsMasterConfig;
using Xunit;

namespace Config.Tests
{
    // The SMTP server of the README (aiosmtpd from Debian's python3-aiosmtpd) on a localhost port,
    // keeping what it receives in a maildir with the envelope's sender and recipients.
    public sealed class SmtpServer : IDisposable
    {
        public const int Port = 10135;
        /// <summary>
        /// A new GUID per fixture keeps the maildir of each run apart from the others.
        /// </summary>
        public readonly string Maildir = Path.Combine(Path.GetTempPath(), "config-tests-maildir-" + Guid.NewGuid().ToString("N"));
        readonly Process m_process;

        public SmtpServer()
        {
            // Uses the absolute interpreter path when it exists and otherwise leaves the lookup to
            // PATH.
            string python = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
            m_process = Process.Start(new ProcessStartInfo(python, "-m aiosmtpd -n -l localhost:" + Port + " -c aiosmtpd.handlers.Mailbox " + Maildir)
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            // The maildir appearing is taken as the sign the server is up; the wait gives up after
            // 100 times 100 ms, about 10 seconds.
            for (int i = 0; i < 100 && !Directory.Exists(Maildir); i++)
                Thread.Sleep(100);
        }

        public string[] Messages
        {
            // Before the first delivery there is no "new" folder, so an empty array is returned
            // instead of throwing.
            get { return Directory.Exists(Path.Combine(Maildir, "new")) ? Directory.GetFiles(Path.Combine(Maildir, "new")).Select(File.ReadAllText).ToArray() : new string[0]; }
        }

        public void Dispose()
        {
            // The process is killed only while it still runs, and the maildir is then deleted with
            // everything in it.
            if (!m_process.HasExited) m_process.Kill();
            m_process.Dispose();
            if (Directory.Exists(Maildir)) Directory.Delete(Maildir, true);
        }
    }

    public class MailTests : IClassFixture<SmtpServer>
    {
        readonly SmtpServer m_smtp;
        public MailTests(SmtpServer smtp) { m_smtp = smtp; }

        // Clicks "Test" and waits for the message box the test mail ends with; returns its caption and text.
        static string[] TestMail(MainForm form)
        {
            form.Page<Button>("Mail", "buttonTest").PerformClick();
            for (int i = 0; i < 300; i++)
            {
                Application.DoEvents();
                // The box is found by its type name among the open forms, and its text is read
                // from a non-public field, because the form's Text holds only the caption.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                    // The box is closed through Invoke on the form's own thread, which ends the
                    // modal box before the test goes on.
                    box.Invoke(new MethodInvoker(box.Close));
                    return new[] { box.Text, text };
                }
                Thread.Sleep(100);
            }
            // After 300 times 100 ms, about 30 seconds, a marker pair is returned so the assertion
            // fails with a readable value.
            return new[] { "no message box", null };
        }

        static MainForm MailPage(string name, int port)
        {
            MainForm form = Ui.Open(Ui.ShippedCopy(name));
            form.Page<TextBox>("Mail", "textBoxSmtpServer").Text = "localhost";
            form.Page<TextBox>("Mail", "textBoxPort").Text = port.ToString();
            form.Page<TextBox>("Mail", "textBoxFrom").Text = "config@example.se";
            return form;
        }

        [Fact]
        public void SavedSettingsSendTheTestMail()
        {
            MainForm form = MailPage("mail.xml", SmtpServer.Port);
            Assert.True(form.Save(Path.Combine(Ui.Dir, "mail.xml")), form.Status());
            MailSettings saved = form.ConfigurationState.MailSettings;
            // Server, port and sender are compared as one array, so one assertion reports all
            // three saved values.
            Assert.Equal(new object[] { "localhost", SmtpServer.Port, "config@example.se" }, new object[] { saved.SmtpServer, saved.Port, saved.From });
            Assert.Contains("<m_smtpServer>localhost</m_smtpServer>", File.ReadAllText(Path.Combine(Ui.Dir, "mail.xml")));

            int before = m_smtp.Messages.Length;
            // A successful send shows an empty caption, and the text names the recipient, which is
            // the sender address set on the page.
            Assert.Equal(new[] { "", "Mail send successfull to config@example.se" }, TestMail(form));
            // Exactly one new file appears, so the test mail went out once.
            Assert.Equal(before + 1, m_smtp.Messages.Length);
            string mail = m_smtp.Messages.Single(m => m.Contains("config@example.se"));
            Assert.Contains("X-MailFrom: config@example.se", mail);
            Assert.Contains("X-RcptTo: config@example.se", mail);
            Assert.Contains("Subject: This is a mail setup test from Webtime.", mail);
        }

        [Fact]
        public void UnreachableServerIsReported()
        {
            int before = m_smtp.Messages.Length;
            // One port above the fixture's, the send fails: the box caption is "Error" and no
            // message is added to the maildir.
            string[] box = TestMail(MailPage("mail-error.xml", SmtpServer.Port + 1));
            Assert.Equal("Error", box[0]);
            Assert.Equal(before, m_smtp.Messages.Length);
        }
    }
}
