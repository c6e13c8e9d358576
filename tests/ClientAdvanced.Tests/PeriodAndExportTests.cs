/*
 * Checks, without a server, that a viewing period raised through ViewState reaches a schedule plan
 * made before the raise, and that the employee file export built by FileExportViewModel's factory
 * writes its file and reports its progress in the view model's ExportStatus. An export with no
 * data, and an export type the factory does not accept, are checked as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanvoTo.Client.Advanced;
using LanvoTo.Export.File;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// The viewing period broadcast to the views; file exports through 051.
    /// </summary>
    public class PeriodAndExportTests
    {
        [Fact]
        public void ViewingPeriod_Broadcast_GivesTheSchedulePlanOneDayPerDayOfThePeriod()
        {
            // The plan is made before the period is raised so that it exists to receive the
            // broadcast.
            var plan = new OrganizationSchedulePlanViewModel(null);
            var start = new DateTime(2026, 3, 1);
            // End is exclusive and seven days after Start, so seven days are expected: offsets 0
            // to 6, with the last day ending exactly at End.
            ViewState.RaiseOnChanged(this, new SalaryPeriodInterval { Start = start, End = start.AddDays(7) });
            Assert.Equal(start, plan.ViewPeriodStart);
            Assert.Equal(Enumerable.Range(0, 7).Select(i => start.AddDays(i)), plan.Days.Select(d => d.DayStart));
            Assert.Equal(start.AddDays(7), plan.Days.Last().DayEnd);
        }

        [Fact]
        public void EmployeeExport_WritesTheFileAndShowsTheExportsMessages()
        {
            // The factory returns the base type, so the result is cast to the employee model in
            // order to reach its typed export.
            var model = (EmployeeFileExportViewModel)FileExportViewModel.FromFileExportType(null, ExportType.Employee);
            // A fresh GUID in the name keeps separate runs from colliding in the shared temp
            // folder.
            string file = Path.Combine(Path.GetTempPath(), "employees-" + Guid.NewGuid().ToString("N") + ".xml");
            model.FileName = file;
            var export = (EmployeeExport)model.FileExport;
            // The file name set on the view model is expected to reach the export's own details.
            Assert.Equal(file, export.EmployeeExportDetails.FileName);
            // One employee is given, so the written file is expected to hold exactly one line.
            export.Data = new List<Employee> { new Employee { EmployeeNumber = "17", Name = new EmployeeName { FirstName = "Anna", LastName = "Berg" } } };
            try
            {
                export.RunExport();
                // ExportStatus is passed as the failure message, so a failed export shows the
                // reason it reported.
                Assert.True(File.Exists(file), model.ExportStatus);
                Assert.Contains("Export done.", model.ExportStatus);
                Assert.Single(File.ReadAllLines(file));
            }
            finally
            {
                // Deletion sits in finally so the temp file is removed even when an assertion
                // fails; File.Delete does not throw when the file is absent.
                File.Delete(file);
            }
        }

        [Fact]
        public void Export_WithoutData_SaysSoAndAnUnknownTypeHasNoEditor()
        {
            // No Data is set on this export, so the test expects a status message instead of a
            // file.
            var model = (EmployeeFileExportViewModel)FileExportViewModel.FromFileExportType(null, ExportType.Employee);
            ((EmployeeExport)model.FileExport).RunExport();
            Assert.Contains("Ingen data att exportera.", model.ExportStatus);
            // This type has no editor, so the factory is expected to throw rather than return
            // null.
            Assert.Throws<ArgumentOutOfRangeException>(() => FileExportViewModel.FromFileExportType(null, ExportType.ADInformation));
        }
    }
}
