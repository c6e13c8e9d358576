using System;
using System.Globalization;
using ExcelClient;
using Microsoft.Office.Interop.Excel;

namespace ExcelClientExample
{
    /// <summary>
    /// ExcelClientExample server-uri user password [unit-id from to]: fills the sheet with the unit's employees
    /// (all employees without a unit) for the period and prints it.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Application application = new ApplicationClass();
            var automation = (IWebTimeAutomation)new ThisAddIn(application).RequestComAddInAutomationService();
            automation.SetCredentials(args[0], args[1], args[2]);
            string unit = args.Length > 3 ? args[3] : null;
            DateTime? from = args.Length > 4 ? DateTime.Parse(args[4], CultureInfo.InvariantCulture) : (DateTime?)null;
            DateTime? to = args.Length > 5 ? DateTime.Parse(args[5], CultureInfo.InvariantCulture) : (DateTime?)null;
            automation.ShowEmployeeList(unit, true, from, to);
            var sheet = (Worksheet)application.ActiveSheet;
            for (int row = 0; sheet.GetValue(0, row) != null || sheet.GetValue(0, row + 1) != null; row++)
            {
                for (int column = 0; sheet.GetValue(column, row) != null || sheet.GetValue(column + 1, row) != null; column++)
                    Console.Write((sheet.GetValue(column, row) ?? "") + "\t");
                Console.WriteLine();
            }
            return 0;
        }
    }
}
