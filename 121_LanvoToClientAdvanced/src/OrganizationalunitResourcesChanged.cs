using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Sent when the employee list has loaded a unit's memberships; carries those memberships.
    /// </summary>
    public class OrganizationalunitResourcesChanged
    {
        public List<ResourceMembership> Resources { get; set; }
    }
}
