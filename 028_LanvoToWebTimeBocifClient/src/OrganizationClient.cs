/*
 * Maps the organization service onto the "organization" resource. Lists are read with server
 * settings included. A single organization is read under the fixed identifier "1", whatever oid
 * holds, and a new organization is posted to the collection.
 */
using System;

namespace LanvoTo.WebTime.Bocif.Client
{
    public class OrganizationClient : ResourceClient<Organization>, IOrganizationService
    {

        public OrganizationClient(HttpClient client) : base(client, "organization")
        {
        }

        #region IOrganizationService Members

        // GET /Application232/organization?t=nowuntilforever&i=setting/serversetting
        Organization[] IOrganizationService.GetOrganizations(ViewPeriod period)
        {
            // The cast selects the protected array overload over Get(string, ViewPeriod, string);
            // the include goes out as i=setting%2Fserversetting.
            return this.Get((OrganizationIdentifier)null, period, "setting/serversetting");
        }

         // GET /Application232/organization/1?t=nowuntilforever
        Organization IOrganizationService.GetOrganization(OrganizationIdentifier oid, ViewPeriod period)
        {
            // The path segment here is the literal "1" and oid is not consulted, e.g.
            // organization/1?t=nowuntilforever.
            return this.Get(oid, period, null, "1");
        }

        // GET /Application232/organization/1?t=nowuntilforever
        Organization IOrganizationService.GetOrganizationWithInclude(OrganizationIdentifier oid, ViewPeriod period, string include)
        {
            return this.Get(oid, period, include, "1");
        }        

        // POST /Application232/organization?t=20110328
        Organization IOrganizationService.CreateOrganization(Organization organization, ViewPeriod period)
        {
            // The call posts to the collection URI with only the view period; the method then
            // returns null, not the posted object.
            this.Post(null,organization, period);
            return null;
        }

        void IOrganizationService.UpdateOrganization(OrganizationIdentifier oid, Organization organization, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        void IOrganizationService.DeleteOrganization(OrganizationIdentifier oid)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
