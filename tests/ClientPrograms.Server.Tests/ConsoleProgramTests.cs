/*
 * Runs two console executables as child processes under mono against the shared server fixture,
 * then checks both what they print and what they created. Run gives each program a fresh temporary
 * working folder filled with the named input files and feeds its prompt answers on stdin. It
 * returns stdout followed by stderr, and the folder is removed afterwards even when the run fails.
 * The assertions then read projects back through the REST clients, or read registrations straight
 * from the database, so the fixture's server and database must already be up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;
using Xunit;

namespace ClientPrograms.Server.Tests
{
    // 022 and 026 run under mono from a folder holding their input files, answering their prompts on stdin.
    [Collection("Client programs")]
    public class ConsoleProgramTests
    {
        /// <summary>
        /// Injected by xUnit from the collection fixture, so every test in this class talks to the
        /// same running server and database.
        /// </summary>
        readonly Server server;
        public ConsoleProgramTests(Server server) { this.server = server; }

        /// <summary>
        /// files alternates names and contents: index 0 is a file name, index 1 its text, and so
        /// on; an odd count makes files[i + 1] throw.
        /// </summary>
        static string Run(string exe, string input, params string[] files)
        {
            string dir = Path.Combine(Path.GetTempPath(), "clientprograms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                for (int i = 0; i < files.Length; i += 2) File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
                // The executable path is quoted so a folder with spaces stays one argument;
                // redirecting the streams requires UseShellExecute to be off.
                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Server.Dir, exe) + "\"") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                // MONO_IOMAP=all lets mono match file names regardless of letter case and path
                // separator.
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (Process p = Process.Start(start))
                {
                    p.StandardInput.Write(input);
                    // Closing stdin after the answers gives the program end-of-input, so an
                    // unexpected extra prompt does not block forever.
                    p.StandardInput.Close();
                    // stderr is drained asynchronously while stdout is read to the end; reading
                    // the two one after the other could deadlock if the child filled the stderr
                    // pipe while the test waited on stdout.
                    var error = p.StandardError.ReadToEndAsync();
                    string output = p.StandardOutput.ReadToEnd();
                    // Allows two minutes; a hung program fails the test here instead of stalling
                    // the run.
                    Assert.True(p.WaitForExit(120000));
                    return output + error.Result;
                }
            }
            finally { Directory.Delete(dir, true); }
        }

        /// <summary>
        /// Lists projects valid from today, with their unit and two levels of activity items
        /// expanded so the tests can compare the names in the activity tree.
        /// </summary>
        Project[] Projects() { return new ProjectClient(server.Client).GetAll(new ViewPeriod(DateTime.Today, null), "organizationalunit|activity/activityitem|activity/activity/activityitem"); }

        // 022's two imports create their projects with activity trees (the first as the root) under the named unit.
        [Fact]
        public void Batch_maker_creates_projects_from_both_input_formats()
        {
            // The login answers are the REST prefix, the user and the password, each on its own
            // line.
            string login = Server.Prefix + "\n" + Server.User + "\n" + Server.Password + "\n";
            // 1 selects the first import format, which reads projekt.txt and aktiviteter.xml; the
            // lines after the login answer its later prompts, ending with the unit name and an
            // empty line.
            string output = Run("ProjectBatchMaker.exe", "1\n" + login + "500\n100\nKlienter\n\n",
                "projekt.txt", "Z1\nZ2\nZ1\n", "aktiviteter.xml", "<root><Bygg_Hus><Grund/><Tak/></Bygg_Hus><Resa/></root>");
            Assert.True(output.Contains("Skapat projekt : Z2"), output);
            Project z2 = Projects().Single(p => p.Name == "Z2");
            // The server keeps the first activity of a new project as its root, with its tree.
            Assert.Equal(new[] { "Bygg Hus" }, z2.Activities.Select(a => a.ActivityItem.Name));
            // XML element names become activity names with underscores turned into spaces:
            // Bygg_Hus comes back as "Bygg Hus".
            Assert.Equal(new[] { "Grund", "Tak" }, z2.Activities[0].SubActivities.Select(a => a.ActivityItem.Name));

            // Choice 2 reads comma-separated project, activity and subactivity lines: the three
            // lines yield project P1 (upper-cased from p1) with MONTAGE as its only top-level
            // activity and EL and VVS under it.
            output = Run("ProjectBatchMaker.exe", "2\n" + login + "Klienter\n\n",
                "PrinotiaProjektkombinationer.txt", "p1,montage,el\np1,montage,vvs\np1,frakt,el\n", "PrinotiaAktiviteter.txt", "Planering\n");
            Assert.True(output.Contains("Skapat projekt: P1"), output);
            Project p1 = Projects().Single(p => p.Name == "P1");
            Assert.Equal(new[] { "MONTAGE" }, p1.Activities.Select(a => a.ActivityItem.Name));
            Assert.Equal(new[] { "EL", "VVS" }, p1.Activities[0].SubActivities.Select(a => a.ActivityItem.Name));
        }

        // 026 replays a journal dump, one registration per distinct line (read from the database: an employee's
        // registrations are listed over REST through their calculated workpass).
        [Fact]
        public void Journal_replay_writes_one_registration_per_distinct_line()
        {
            string login = Server.Prefix + "\n" + Server.User + "\n" + Server.Password + "\n";
            string output = Run("TimeRJournalRegTool.exe", login, "JournalContentDump.txt",
                server.EmployeeId + ",2026-12-01 07:58\n" + server.EmployeeId + ",2026-12-01 07:58\n" + server.EmployeeId + ",2026-12-01 16:02\n");
            Assert.True(output.Contains("Klar!"), output);
            var data = new LanvoTo.Entities.LanvoToDataContext(new PRITANEX.Shared.Orm.MsSqlDatabase(), server.Database.ConnectionString());
            // The times are sorted before comparing, so the check does not depend on the order in
            // which rows are loaded.
            Assert.Equal(new[] { new DateTime(2026, 12, 1, 7, 58, 0), new DateTime(2026, 12, 1, 16, 2, 0) }, data.Registration.Load(r => r.EmpId == int.Parse(server.EmployeeId)).Select(r => r.Time).OrderBy(t => t));
        }
    }
}
