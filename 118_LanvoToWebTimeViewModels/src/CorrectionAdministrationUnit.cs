/*
 * Wraps an organizational unit as a view model and exposes its name, the unit itself and its
 * internal int id.
 */
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionAdministrationUnit : ViewModel
    {
        private OrganizationalUnit unit;
        private int id;

        public CorrectionAdministrationUnit(ViewModel parent, OrganizationalUnit unit)
            : base(parent)
        {
            this.unit = unit;
            // The id is converted once here and needs a non-null unit. The attest view model
            // matches records on this id.
            this.id = unit.Id.ToInternalInt().Value;
        }

        public string Name
        {
            get
            {
                return this.unit.Name;
            }
        }

        public int Id
        {
            get
            {
                return this.id;
            }
        }

        public OrganizationalUnit Unit
        {
            get
            {
                return this.unit;
            }
        }
    }
}
