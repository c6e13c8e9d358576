/*
 * Exposes administration-membership operations as a Bocif service: listing the memberships of an
 * organizational unit, and creating, updating and deleting a membership. Each operation receives
 * the organization identifier and a view period along with its data. The constructor passes the
 * public static service URI to the base class, so the service is registered under the address that
 * field publishes.
 */
using System;
using LanvoTo.Bocif;

namespace LanvoTo.WebTime.Bocif
{
    public class AdministrationMembershipService : BocifService, IAdministrationMembershipService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IAdministrationMembershipService";
        public AdministrationMembershipService() : base(ServiceUri) { }

        public AdministrationMembership[] GetAdministrationMemberships(OrganizationIdentifier oid, Identifier organizationalUnit, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        public AdministrationMembership CreateAdministration(OrganizationIdentifier oid, AdministrationMembership membership, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        public void UpdateAdministrationMembership(OrganizationIdentifier oid, AdministrationMembership membership, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        public void DeleteAdministrationMembership(OrganizationIdentifier oid, AdministrationMembership membership, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

    }
}
