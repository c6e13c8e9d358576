/*
 * Wraps an OrganizationalUnit for display. Name is settable so BuildUnitTree can replace it with a
 * depth-indented label.
 */
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;

namespace SimTime.Framework
{
    class SimOrganizationalUnit
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public OrganizationalUnit Unit { get; set; }

        public SimOrganizationalUnit(OrganizationalUnit unit)
        {
            Name = unit.Name;
            Id = unit.Id.ToInternalIdentifier().Value;
            Unit = unit;
        }
    }
}
