/*
 * Opens the installation page and checks the status text it shows before and after an uninstall
 * click, on a host without the Windows service control manager.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using TsMasterConfig;
using Xunit;

namespace Config.Tests
{
    // The Windows service control manager is not here: the page shows what the calls report.
    public class InstallationTests
    {
        /// <summary>
        /// Pumps the message loop for up to 100 times 100 ms while the label is empty or still
        /// shows `other`, and returns the text even on timeout so the assertion shows it.
        /// </summary>
        static string WaitForStatus(Label status, string other)
        {
            for (int i = 0; i < 100 && (status.Text == "" || status.Text == other); i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            return status.Text;
        }

        [Fact]
        public void ServiceControlReportsWhatFailsHere()
        {
            MainForm form = Ui.Open(Ui.ShippedCopy("install.xml"));
            Label status = form.Page<Label>("Installation", "statusLabel");
            // With null as `other`, only an empty label counts as still waiting.
            Assert.Equal("The service is not installed.", WaitForStatus(status, null));
            form.Page<Button>("Installation", "uninstallButton").PerformClick();
            // The page shows the NotImplementedException message, so the uninstall call fails with
            // that exception here.
            Assert.Equal(new NotImplementedException().Message, WaitForStatus(status, "The service is not installed."));
        }
    }
}
