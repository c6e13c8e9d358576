using PRITANEX.Collections;
using M3.Remoting.Descriptors;
using PRITANEX.Shared.Orm;
using M3.Remoting.Marshall;
using LanvoTo.Entities;
using LanvoTo.Rights;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Common;
using LanvoTo.WebTime.Common.Common;
using entity = LanvoTo.Entities.OrganizationalUnit;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Identifies an organisational unit by its integer id; used as the key for statistics results.
    /// </summary>
    public class OrganizationalUnitKey
    {
        public int Id { get; set; }
    }
}
