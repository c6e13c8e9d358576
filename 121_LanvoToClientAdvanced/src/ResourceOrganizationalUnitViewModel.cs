/*
 * Wraps an organizational unit for display, exposing its name, its cost centre's name and its full
 * path.
 */
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
    public class ResourceOrganizationalUnitViewModel : ViewModel
    {
        private OrganizationalUnit unit;

        public ResourceOrganizationalUnitViewModel( ViewModel parent, OrganizationalUnit unit ) : base( parent, true )
        {
            this.unit = unit;
        }

        public string ShortName
        {
            get
            {
                return unit.Name;
            }
        }

        public string CostCentre
        {
            get
            {
                // Null when the unit has no cost centre.
                return unit.CostCentre == null ? null : unit.CostCentre.Name;
            }
        }

        public string FullName
        {
            get
            {
                // Joins the ancestor path and the unit's own name, so path ["A","B"] with name "C"
                // gives "A → B → C".
                return string.Join( " → ", unit.Path.Concat( new[] { unit.Name } ) );
            }
        }
    }
}
