/*
 * Before any test of the class runs, the static constructor gives Windows Forms a display by
 * starting Xvfb when DISPLAY is unset. The test then makes a LandeNia run and publishes its single
 * output file through the main window's text boxes and button. Finally it opens the browser window
 * on the target folder to read the file back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LanvoTo.Payroll;
using Xunit;
using static Payroll.Tests.Data;

namespace Payroll.Tests
{
    // 126's window (under an Xvfb started here when there is no DISPLAY) publishes the payroll
    // file a run wrote and its browser shows it.
    public class ProgramTests
    {
        static Process s_xvfb;

        /// <summary>
        /// Display numbers 80 to 88 are drawn at random, and the loop waits up to 100 × 100 ms, ten
        /// seconds, for the X socket file before DISPLAY is pointed at it.
        /// </summary>
        static ProgramTests()
        {
            if (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            int display = 80 + new Random().Next(9);
            // The shell ends the Xvfb when this process ends and its input closes.
            s_xvfb = Process.Start(new ProcessStartInfo("sh", "-c \"Xvfb :" + display + " -nolisten tcp 2>/dev/null & read x; kill $!\"") { UseShellExecute = false, RedirectStandardInput = true });
            for (int i = 0; i < 100 && !File.Exists("/tmp/.X11-unix/X" + display); i++)
                Thread.Sleep(100);
            Environment.SetEnvironmentVariable("DISPLAY", ":" + display);
        }

        /// <summary>
        /// Searches the whole control tree; Single throws when the name is missing or appears
        /// twice.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control { return (T)form.Controls.Find(name, true).Single(); }

        [Fact]
        public void PublishesTheRunsFileAndShowsIt()
        {
            using (Run run = new Run())
            {
                IPayrollSystem sys = new LanvoTo.Payroll.LandeNia.LandeNiaPayrollService(Data.System("Lon", Options(Period.Start, Period.End), Code("110", Attendance, LanvoTo.WebTime.Bocif.PayrollAccountCodeUnit.DecimalHour)), new Memberships(Unit()), null);
                Assert.Contains("klart", sys.PayrollAction(Id(50), Period));
                // The run must have written exactly one payroll file anywhere under its directory.
                string written = Directory.GetFiles(run.Dir, "*_Lon.txt", SearchOption.AllDirectories).Single();
                string target = Path.Combine(run.Dir, "out");
                Directory.CreateDirectory(target);

                // The forms are created from their assembly-qualified type names and shown before
                // their controls are used.
                Form main = (Form)Activator.CreateInstance(Type.GetType("WinAppPayrollTest.frmMain, WinAppPayrollTest"));
                main.Show();
                Find<TextBox>(main, "txtFromPath").Text = Path.GetDirectoryName(written);
                Find<TextBox>(main, "txtFromFile").Text = Path.GetFileName(written);
                Find<TextBox>(main, "txtToPath").Text = target;
                Find<TextBox>(main, "txtToFile").Text = "lon.txt";
                Find<Button>(main, "cmdPublish").PerformClick();
                Assert.Equal("PublishFile: True", Find<TextBox>(main, "txtResult").Text);
                // Publishing the same file a second time must report False.
                Find<Button>(main, "cmdPublish").PerformClick();
                Assert.Equal("PublishFile: False", Find<TextBox>(main, "txtResult").Text);

                Form browser = (Form)Activator.CreateInstance(Type.GetType("WinAppPayrollTest.frmBrowser, WinAppPayrollTest"));
                browser.Show();
                Find<TextBox>(browser, "txtPath").Text = target;
                ListBox files = Find<ListBox>(browser, "lstFiles");
                // Setting txtPath fills the list with the one published file, and selecting that
                // file shows its content.
                Assert.Equal(new object[] { "lon.txt" }, files.Items.Cast<object>().ToArray());
                files.SelectedIndex = 0;
                Assert.Contains("1001,,110,000008.00,20240108,20240108,,,", Find<TextBox>(browser, "txtContent").Text);
                browser.Close();
                main.Close();
            }
        }
    }
}
