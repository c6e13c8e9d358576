/*
 * Turns an organizational-unit query into a tree keyed by internal id; a null query gives null.
 * The query's top-level units become the SubUnits of a new, otherwise empty root unit, and each
 * unit's children come from its SubUnits.
 */
using LanvoTo.Transformations;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using PRITANEX.Collections;


namespace LanvoTo.WebTime.Bocif
{
    public static class OrganizationalUnitQueryExtensions
    {
        public static Tree<long, OrganizationalUnit> ToTree(
            this EntityHandler<OUOID, OrganizationalUnit, OrganizationalUnitResourceFilter>.EntityQuery query)
        {
            if (query == null)
            {
                return null;
            }
            OrganizationalUnit root = new OrganizationalUnit();
            root.SubUnits = query.GetResourceArray();
            return Tree<long, OrganizationalUnit>.Create(
                root,
                ou => IdentifierTransformations.ToInternalId(ou.Id) ?? long.MaxValue,
                ou => ou.SubUnits);
        }
    }
}
