/*
 * Defines a CategoryView subclass whose markup is loaded when constructed.
 */
namespace LanvoTo.Client.Advanced {
    public partial class OrganizationPersonnelLedgerView : CategoryView {
        public OrganizationPersonnelLedgerView() {
            // Without this call, the markup-declared content and named elements are never created.
            InitializeComponent();
        }
    }
}
