/*
 * Turns an organizational unit hierarchy into a matching tree of view models by building each
 * child recursively, with the new instance as the child's parent. A unit with no sub units gets no
 * child list.
 */
using M3.Presentation.ViewModel;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;

namespace Planner
{
    public class OrganizationalUnitViewModel : M3.Presentation.ViewModel.ViewModel
    {
        public OrganizationalUnitViewModel(M3.Presentation.ViewModel.ViewModel parent) : base(parent) { }

        public OrganizationalUnitViewModel(M3.Presentation.ViewModel.ViewModel parent, OrganizationalUnit unit)
            : base(parent)
        {
            Name = unit.Name;
            Id = unit.Id.ToInternalInt().Value;
            // SubUnits stays null, not empty, when the source has no sub units, so readers of the
            // tree must check for null.
            if (unit.SubUnits != null && unit.SubUnits.Any())
            {
                SubUnits = new List<OrganizationalUnitViewModel>();
                foreach (var subUnit in unit.SubUnits)
                {
                    // The recursion passes this as parent, so each child view model is attached to
                    // its own parent node.
                    SubUnits.Add(new OrganizationalUnitViewModel(this, subUnit));
                }
            }
        }

        public string Name { get; set; }

        public int Id { get; set; }

        public List<OrganizationalUnitViewModel> SubUnits { get; set; }
    }
}
