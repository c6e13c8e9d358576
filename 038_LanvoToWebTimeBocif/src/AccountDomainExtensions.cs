/*
 * Turns an account domain entity into its web resource, copying its id, name, multiple-assignment
 * flag and concept level, and, by default, listing the domain's account groups.
 */
using System.Linq;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public static class AccountDomainExtensions
    {
        /// <summary>
        /// The domain as a resource; with descendants its account groups are listed in Groups.
        /// </summary>
        public static AccountDomain ToResource(this LanvoTo.Entities.AccountDomain domain, bool includeDescendants = true)
        {
            // The multiple-assignment flag is always marked as specified. ConceptLevelSpecified
            // follows whether the entity has a level, so a missing level is sent as 0 with
            // Specified false and a real 0 stays distinguishable.
            var resource = new AccountDomain
            {
                Id = domain.Id.ToIdentifierArray(),
                Name = domain.Name,
                AllowMultipleAccountAssignmentsToActivityFromDomain = domain.AllowMultipleAccountAssignmentsToActivityFromDomain,
                AllowMultipleAccountAssignmentsToActivityFromDomainSpecified = true,
                ConceptLevel = domain.ConceptLevel ?? 0,
                ConceptLevelSpecified = domain.ConceptLevel.HasValue
            };
            if (includeDescendants)
            {
                // Each group carries only its id, its name and the owning domain's name, so
                // nothing is nested below the groups.
                resource.Groups = domain.AccountGroupByAccountDomain
                    .Select(g => new AccountGroup { Id = g.Id.ToIdentifierArray(), Name = g.Name, Domain = domain.Name })
                    .ToArray();
            }
            return resource;
        }
    }
}
