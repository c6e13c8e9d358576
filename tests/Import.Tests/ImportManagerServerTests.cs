/*
 * Starts a Server from Components.Tests with the import component, the text-file plug-in and this
 * test assembly, whose StandIn components register only when they receive "imports" and a folder.
 * The test drops a CSV file into that folder and waits for the log line of the employee lookup. It
 * checks that the file was moved to the archive, then sends two configuration updates through
 * IImportSystemManager: the first restarts the system, the second sets IsActive to false and stops
 * it without a new start. Each run uses its own temp folder with an archive subfolder.
 */
using System;
using System.IO;
using Components.Tests;
using LanvoTo.Import;
using LanvoTo.WebTime.Bocif;
using Xunit;

namespace Import.Tests
{
	/// <summary>036 in the server: the stored import system starts with the server, its scheduled run fires, a
	/// configuration change restarts it.</summary>
	public class ImportManagerServerTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "importsrv-" + Guid.NewGuid().ToString("N"));

		public ImportManagerServerTests() { Directory.CreateDirectory(Path.Combine(dir, "archive")); }
		public void Dispose() { Directory.Delete(dir, true); }

		[Fact]
		public void StoredSystemStartsRunsOnScheduleAndRestartsOnChange()
		{
			// The shipped WebTimeServer.xml must list both import assemblies by file name, the
			// same assemblies the test starts below.
			string shipped = File.ReadAllText(Path.Combine(Server.Dir, "WebTimeServer.xml"));
			Assert.Contains("<m_fileName>LanvoTo.Component.Import.dll</m_fileName>", shipped);
			Assert.Contains("<m_fileName>LanvoTo.Import.TextFile.dll</m_fileName>", shipped);

			// Listed but not enabled until 038 ships: started here as the shipped entries are, beside the stand-ins.
			using (var server = new Server(10231, f => false, "LanvoTo.Component.Import.dll;", "LanvoTo.Import.TextFile.dll;", "Import.Tests.dll;imports;" + dir))
			{
				// WaitFor waits for the given text in the log. server.Output is passed as the
				// failure message, so a failing run shows the whole log.
				Assert.True(server.WaitFor("Import system instance Textfil of type TextFile Import started"), server.Output);

				// The header row, the period row and a schedule row for employee 999. The
				// Employees component knows nobody and logs each lookup, so the line "Employee
				// lookup @999" proves the file was read and parsed.
				File.WriteAllLines(Path.Combine(dir, "import.txt"), new[] { "0,webTime", "1,20260302,20260302", "2,20260302,999,0800,1600,08:00,1" });
				Assert.True(server.WaitFor("Employee lookup @999"), server.Output);
				// Once the file has been picked up it is gone from the folder, and exactly one
				// copy sits in archive.
				Assert.False(File.Exists(Path.Combine(dir, "import.txt")));
				Assert.Single(Directory.GetFiles(Path.Combine(dir, "archive")));

				var manager = server.Get<IImportSystemManager>("LanvoTo.zalnebex.se/ImportSystemManager");
				// Stored builds the same configuration that ImportSystems returns, yet passing it
				// as an Update is still expected to restart the system.
				var changed = ImportSystems.Stored(dir, dir);
				manager.ConfigurationUpdated(changed, ImportSystemUpdateType.Update);
				Assert.True(server.WaitFor("Restarting import system Textfil due to configuration change"), server.Output);
				Assert.Contains("Import system Textfil stopped", server.Output);

				// Deactivated: stopped and not started again.
				changed.IsActive = false;
				manager.ConfigurationUpdated(changed, ImportSystemUpdateType.Update);
				// Polls every 100 ms, at most 300 times (about 30 seconds), until a second
				// "stopped" line appears.
				for (int i = 0; i < 300 && System.Text.RegularExpressions.Regex.Matches(server.Output, "Import system Textfil stopped").Count < 2; i++)
					System.Threading.Thread.Sleep(100);
				// The extra half second gives any further start time to reach the output before
				// the counts are checked.
				System.Threading.Thread.Sleep(500);
				Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(server.Output, "Import system Textfil stopped").Count);
				// Exactly two starts: the first at server start and one after the first update.
				// The deactivating update adds none.
				Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(server.Output, "Import system instance Textfil of type TextFile Import started").Count);
				Assert.False(server.Output.Contains("failed to start"), server.Output);
			}
		}
	}
}
