/*
 * Gives typed access to the organization view's layout settings, each property reading and writing
 * one fixed key in Preferences and supplying a default when the key has no value. Grid sizes are
 * kept as invariant strings through one shared GridLengthConverter, so "0.4*" is a star weight of
 * 0.4 and "200" is 200 pixels. Tab indexes, expander states and the schedule flag are stored as
 * plain ints and bools, and OrganizationViewModel reaches all of them through the static Instance.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using LanvoTo.WebTime.ViewModels;

    public class OrganizationPreferences
    {
        /// <summary>
        /// One converter serves every grid property, since GetLength and SetLength are static.
        /// </summary>
        private static readonly GridLengthConverter converter = new GridLengthConverter();

        /// <summary>
        /// No state is held on the object; every property goes straight to Preferences, so any
        /// instance would see the same values.
        /// </summary>
        public static readonly OrganizationPreferences Instance = new OrganizationPreferences();

        public GridLength OrganizationHeight
        {
            // The defaults 0.4* and 0.6* split the available height 40/60 between the organization
            // grid and the employee grid.
            get { return GetLength("OrganizationView_OrganizationGridHeight", "0.4*"); }
            set { SetLength("OrganizationView_OrganizationGridHeight", value); }
        }

        public GridLength EmployeeHeight
        {
            get { return GetLength("OrganizationView_EmployeeGridHeight", "0.6*"); }
            set { SetLength("OrganizationView_EmployeeGridHeight", value); }
        }

        public GridLength OrganizationTreeWidth
        {
            // With no star, "200" converts to a fixed width of 200 pixels.
            get { return GetLength("OrganizationView_OrganizationTreeGridWidth", "200"); }
            set { SetLength("OrganizationView_OrganizationTreeGridWidth", value); }
        }

        public int OrganizationRightPaneIndex
        {
            // Default 0 selects the first tab when nothing has been stored yet.
            get { return Preferences.GetValueOrDefault("OrganizationView_OrganizationRightPaneIndex", 0); }
            set { Preferences.SetValue("OrganizationView_OrganizationRightPaneIndex", value); }
        }

        public int OrganizationBottomPaneIndex
        {
            get { return Preferences.GetValueOrDefault("OrganizationView_OrganizationBottomPaneIndex", 0); }
            set { Preferences.SetValue("OrganizationView_OrganizationBottomPaneIndex", value); }
        }

        public int OrganizationSelectProjectPaneIndex
        {
            get { return Preferences.GetValueOrDefault("OrganizationView_OrganizationSelectProjectPaneIndex", 0); }
            set { Preferences.SetValue("OrganizationView_OrganizationSelectProjectPaneIndex", value); }
        }

        public bool OrganizationTopExpanded
        {
            get { return Preferences.GetValueOrDefault("OrganizationView_OrganizationTopExpanded", true); }
            set { Preferences.SetValue("OrganizationView_OrganizationTopExpanded", value); }
        }

        public bool OrganizationBottomExpanded
        {
            get { return Preferences.GetValueOrDefault("OrganizationView_OrganizationBottomExpanded", true); }
            set { Preferences.SetValue("OrganizationView_OrganizationBottomExpanded", value); }
        }


        public bool ShowScheduleView
        {
            // The schedule view is off by default, which keeps
            // OrganizationViewModel.ScheduleViewModel null until this is set to true.
            get { return Preferences.GetValueOrDefault("OrganizationView_ShowScheduleView", false); }
            set { Preferences.SetValue("OrganizationView_ShowScheduleView", value); }
        }

        private static GridLength GetLength(string key, string defaultValue)
        {
            // The stored string is parsed with the invariant culture; a value the converter cannot
            // read throws rather than falling back to the default.
            return (GridLength)converter.ConvertFromInvariantString(
                Preferences.GetValueOrDefault(key, defaultValue));
        }

        private static void SetLength(string key, GridLength value)
        {
            // Writing with the invariant culture lets values like "0.4*" round-trip regardless of
            // the user's decimal separator.
            Preferences.SetValue(key, converter.ConvertToInvariantString(value));
        }
    }
}
