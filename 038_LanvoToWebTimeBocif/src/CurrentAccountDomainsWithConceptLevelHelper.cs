/*
 * Builds a lookup from concept level to a resource that describes an account domain, its root
 * account group and that group's time accounts. Domains that have a concept level are loaded
 * first. Their ids then drive two more loads, one for the groups and one for the accounts in those
 * domains, so all data arrives in three queries instead of a set per domain. Each domain is then
 * converted by the private mapper, which filters the shared group and account lists down to that
 * domain.
 */
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Bocif;
using LanvoTo.Component;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public static class CurrentAccountDomainsWithConceptLevelHelper
    {
        public static Dictionary<int, AccountDomain> CurrentAccountDomainsWithConceptLevel()
        {
            var domains = QueryContext.Entities.AccountDomain.Load(d => d.ConceptLevel.IsNotNull(),
                                                                   i => i.AccountGroupOrNullByAccountDomain)
                                      .ToList();

            // With no matching domains, the two follow-up loads are skipped and an empty
            // dictionary is returned, never null.
            if (domains.Count == 0)
                return new Dictionary<int, AccountDomain>();

            // Both loads use the same array of domain ids. Groups match on their own domain id,
            // and accounts match through their group's domain id.
            var groups = QueryContext.Entities.AccountGroup.Load(g => g.AccountDomainId.In(domains.Select(d => d.Id.Value).ToList().ToArray()),
                                                                 i => i.AccountDomainOrNull)
                                     .ToList();
            var accounts = QueryContext.Entities.Account.Load(a => a.AccountGroup.AccountDomainId.In(domains.Select(d => d.Id.Value).ToList().ToArray()))
                                       .ToList();

            var result = new Dictionary<int, AccountDomain>();

            foreach (var domain in domains)
            {
                // ConceptLevel.Value cannot fail here because the first query kept only domains
                // whose concept level is not null. Dictionary.Add throws ArgumentException on a
                // repeated key, so levels 1, 2, 2 fail on the third domain.
                result.Add(domain.ConceptLevel.Value, CurrentAccountDomainToResource(domain, groups, accounts));
            }

            return result;
        }

        /// <summary>
        /// Maps one domain entity to its resource. The group and account lists may span all loaded
        /// domains. Only the first group whose domain id matches becomes the root, so accounts of
        /// any further groups in the same domain are not included.
        /// </summary>
        private static AccountDomain CurrentAccountDomainToResource(LanvoTo.Entities.AccountDomain accountDomainEntity,
                                                                    IEnumerable<LanvoTo.Entities.AccountGroup> accountGroups, IEnumerable<LanvoTo.Entities.Account> accounts)
        {
            var standardTypes = EnumCache.Get<StandardAccountTypeEnumHandler>(true);

            var rootAccountGroup = accountGroups != null
                                   ? accountGroups.Where(g => g.AccountDomainId == accountDomainEntity.Id)
                                                  .Select(g => new AccountGroup
                                                               {
                                                                   Id = g.Id.ToIdentifierArray(),
                                                                   Name = g.Name,
                                                                   Domain = g.AccountDomain.Name
                                                               }).FirstOrNull()
                                   : null;

            // A domain without groups still gets a root group named after the domain, with no Id
            // and an empty Items array, so callers always find a group and an item list.
            if (rootAccountGroup == null)
            {
                rootAccountGroup = new AccountGroup
                                   {
                                       Name = accountDomainEntity.Name,
                                       Domain = accountDomainEntity.Name,
                                       Items = new Account[] {}
                                   };
            }
            else
            {
                // Accounts are matched by turning the root group's identifier array back into an
                // internal id. Accounts measured in number of attachments are left out.
                rootAccountGroup.Items = accounts.Where(a => a.AccountGroupId == rootAccountGroup.Id.ToInternalId() &&
                                                             a.Unit != LanvoTo.Entities.AccountUnit.NumberOfAttachments)
                                                 .Select(a =>
                                                         {
                                                             var ta = new TimeAccount();
                                                             ta.Id = a.Id.ToIdentifierArray();
                                                             ta.Name = a.Name;
                                                             ta.Description = a.Description;
                                                             ta.Domain = accountDomainEntity.Name;
                                                             ta.Group = rootAccountGroup.Name;
                                                             // GroupDetails carries only the root group's Id; the
                                                             // group name is copied separately into Group.
                                                             ta.GroupDetails = new AccountGroup { Id = rootAccountGroup.Id };
                                                             ta.IsPrivileged = a.IsPrivileged;
                                                             ta.IsPrivilegedSpecified = true;
                                                             ta.LockedByAttest = a.LockedByAttest;
                                                             ta.LockedByAttestSpecified = true;

                                                             // Only the Day unit maps to day resolution, and
                                                             // every other remaining unit becomes Hour.
                                                             ta.Resolution = (a.Unit == LanvoTo.Entities.AccountUnit.Day)
                                                                             ? TimeAccountResolution.Day
                                                                             : TimeAccountResolution.Hour;

                                                             ta.ResolutionSpecified = true;

                                                             // The default account type id is looked up in the
                                                             // cached standard-type handler and cast to the enum.
                                                             // Accounts without one get NONE.
                                                             ta.StandardType = a.DefaultAccountTypeId.HasValue
                                                                               ? (StandardAccountType)standardTypes.GetValue(a.DefaultAccountTypeId.Value)
                                                                               : StandardAccountType.NONE;

                                                             ta.StandardTypeSpecified = true;

                                                             return ta;
                                                         })
                                                 .ToList()
                                                 .ToArray();
            }

            // ConceptLevel falls back to 0 with ConceptLevelSpecified false when the entity has
            // none. Called from the public method, this branch is not reached, because null levels
            // were filtered out.
            var resource = new AccountDomain
                           {
                               Name = accountDomainEntity.Name,
                               AllowMultipleAccountAssignmentsToActivityFromDomain =
                                   accountDomainEntity.AllowMultipleAccountAssignmentsToActivityFromDomain,
                               AllowMultipleAccountAssignmentsToActivityFromDomainSpecified = true,
                               ConceptLevel =
                                   accountDomainEntity.ConceptLevel.HasValue
                                   ? accountDomainEntity.ConceptLevel.Value
                                   : 0,
                               ConceptLevelSpecified = accountDomainEntity.ConceptLevel.HasValue,
                               RootAccountGroup = rootAccountGroup,
                               Id = accountDomainEntity.Id.ToIdentifierArray()
                           };

            return resource;
        }
    }
}
