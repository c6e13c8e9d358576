/*
 * Groups static helpers for restarting the client, listing the supported cultures and seeding
 * default preferences. Seeding writes only while the first-startup flag is true or missing. It
 * stores the main window's column visibility, display order and widths, plus its window geometry
 * and topmost state. It then clears the flag so later calls leave user changes alone, and records
 * the current UI culture name as the language.
 */
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using LanvoTo.WebTime.ViewModels;

namespace AttendenceClient.Framework
{
    /// <summary>
    /// Common used methods.
    /// </summary>
    public static class AppHelper
    {
        /// <summary>
        /// Restart the application.
        /// </summary>
        public static void RestartApp()
        {
            // The new process is started before shutdown is requested, so the current instance is
            // still alive while the replacement launches; Shutdown does not wait for it.
            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Available cultures (currently "sv-SE" and "en-GB")
        /// </summary>
        public static IEnumerable<CultureInfo> GetAvailableLanguages()
        {
            // Each enumeration builds fresh CultureInfo objects lazily, one per yield.
            yield return new CultureInfo("sv-SE");
            yield return new CultureInfo("en-GB");
        }

        /// <summary>
        /// Check if application preferences exists, if not create default application preferences
        /// </summary>
        public static void CreatePreferencesIfNotExists()
        {
            // Check if application has startuped before
            if (Preferences.GetValueOrDefault<bool>("Attendance_IsFirstStartup", true))
            {
                // MainWindow items view state
                Preferences.SetValue("Attendance_IsColumnNameVisible", true);
                Preferences.SetValue("Attendance_IsColumnUnitVisible", true);
                Preferences.SetValue("Attendance_IsColumnEmployeeNumberVisible", true);
                // Among the visibility keys, the organizational tree column is the only one hidden
                // by default.
                Preferences.SetValue("Attendance_IsColumnOrganizationalTreeVisible", false);
                Preferences.SetValue("Attendance_IsColumnHideEmployeeVisible", true);
                Preferences.SetValue("Attendance_IsColumnNationalIdentityNumberVisible", true);
                Preferences.SetValue("Attendance_IsColumnEmployeeProjectVisible", true);
                Preferences.SetValue("Attendance_IsColumnEmployeeCostCentreVisible", true);
                Preferences.SetValue("Attendance_IsColumnEmployeeLatestRegistrationVisible", true);

                // MainWindow column indices
                Preferences.SetValue("Attendance_ColumnStatusIndex", 0);
                // Indices run contiguously from 0 to 9 over ten columns with status first, in a
                // different order from the visibility keys above.
                Preferences.SetValue("Attendance_ColumnNameIndex", 1);
                Preferences.SetValue("Attendance_ColumnEmployeeNumberIndex", 2);
                Preferences.SetValue("Attendance_ColumnUnitIndex", 3);
                Preferences.SetValue("Attendance_ColumnOrganizationalTreeIndex", 4);
                Preferences.SetValue("Attendance_ColumnNationalIdentityNumberIndex", 5);
                Preferences.SetValue("Attendance_ColumnHideEmployeeIndex", 6);
                Preferences.SetValue("Attendance_ColumnEmployeeProjectIndex", 7);
                Preferences.SetValue("Attendance_ColumnEmployeeCostCentreIndex", 8);
                Preferences.SetValue("Attendance_ColumnEmployeeLatestRegistrationIndex", 9);

                // MainWindow items column width
                Preferences.SetValue("Attendance_ColumnStatusWidth", 60);
                // Widths are stored as ints, while the window geometry below is stored as strings,
                // so readers must request the matching type.
                Preferences.SetValue("Attendance_ColumnNameWidth", 120);
                Preferences.SetValue("Attendance_ColumnUnitWidth", 100);
                Preferences.SetValue("Attendance_ColumnEmployeeNumberWidth", 100);
                Preferences.SetValue("Attendance_ColumnOrganizationalTreeWidth", 100);
                Preferences.SetValue("Attendance_ColumnHideEmployeeWidth", 30);
                Preferences.SetValue("Attendance_ColumnEmployeeProjectWidth", 100);
                Preferences.SetValue("Attendance_ColumnEmployeeCostCentreWidth", 100);
                Preferences.SetValue("Attendance_ColumnEmployeeLatestRegistrationWidth", 100);

                // MainWindow position and size
                Preferences.SetValue("Attendance_WindowWidth", "800");
                Preferences.SetValue("Attendance_WindowHeight", "620");
                Preferences.SetValue("Attendance_WindowPostitionTop", "10");
                Preferences.SetValue("Attendance_WindowPostitionLeft", "10");

                Preferences.SetValue("Attendance_AlwaysOnTop", false);

                // Do not create default values if this application has startuped before
                Preferences.SetValue("Attendance_IsFirstStartup", false);

                // Set default language
                Preferences.SetValue("Client_Language", Thread.CurrentThread.CurrentUICulture.Name);
            }
        }
    }
}
