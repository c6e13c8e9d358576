/*
 * Identifies one organizational unit by Id, keying each statistics result.
 */
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.Bocif
{
    public class OrganizationalUnitKey
    {
        public int Id { get; set; }
    }
}
