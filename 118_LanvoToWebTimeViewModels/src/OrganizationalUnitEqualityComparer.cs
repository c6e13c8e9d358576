/*
 * Compares organizational units by their internal int id alone, so Distinct treats differing
 * instances with the same id as one unit.
 */
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class OrganizationalUnitEqualityComparer : IEqualityComparer<OrganizationalUnit>
    {
        public static readonly IEqualityComparer<OrganizationalUnit> Instance = new OrganizationalUnitEqualityComparer();

        public bool Equals(OrganizationalUnit x, OrganizationalUnit y)
        {
            // Both units must be non-null; other fields are ignored.
            return x.Id.ToInternalInt().Value == y.Id.ToInternalInt().Value;
        }

        public int GetHashCode(OrganizationalUnit obj)
        {
            // Hashing on the same id keeps equal units in the same bucket, which Distinct relies
            // on.
            return obj.Id.ToInternalInt().Value;
        }
    }
}
