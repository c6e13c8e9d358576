/*
 * Defines a WPF window whose only code loads its layout from XAML.
 */
namespace LanvoTo.Client.Advanced {

    /// <summary>
    /// AddEmployeesPersonnelLedgerWindow
    /// </summary>
    public partial class AddEmployeesPersonnelLedgerWindow : System.Windows.Window {

        public AddEmployeesPersonnelLedgerWindow() {
            // Named controls from the XAML stay null until this call runs.
            InitializeComponent();
        }
    }
}
