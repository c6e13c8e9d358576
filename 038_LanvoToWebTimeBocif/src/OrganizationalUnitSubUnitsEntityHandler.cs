/*
 * Supplies an entity handler for organizational sub-units whose query yields no results. GetQuery
 * returns one static query instance that every handler shares, and that query returns the same
 * empty array on every call.
 */
using System.Collections.Generic;

namespace LanvoTo.WebTime.Bocif
{
    public class OrganizationalUnitSubUnitsEntityHandler : ManagedEntityHandler<object, OrganizationalUnit, ResourceFilter>
    {
        public override EntityQuery GetQuery()
        {
            return QueryInstance;
        }

        public class OrganizationalUnitSubUnitEntityQuery : EntityQuery
        {
            protected override IEnumerable<KeyValuePair<object, OrganizationalUnit>> GetResultsInternal()
            {
                return empty;
            }

            /// <summary>
            /// A single zero-length array is shared, so returning results allocates nothing.
            /// </summary>
            static readonly KeyValuePair<object, OrganizationalUnit>[] empty = new KeyValuePair<object, OrganizationalUnit>[0];
        }

        static readonly OrganizationalUnitSubUnitEntityQuery QueryInstance = new OrganizationalUnitSubUnitEntityQuery();
    }
}
