/*
 * Maps the organizational-unit service onto the "organizationalunit" resource. Create rewrites the
 * unit's ParentUnit before posting. Reads take zero or one identifier. Descendants come from
 * reading the parent with a SubUnit include. Update and delete address one unit through its
 * identifier segment.
 */
using System;

namespace LanvoTo.WebTime.Bocif.Client
{
    public class OrganizationalUnitClient : ResourceClient<OrganizationalUnit>, IOrganizationalUnitService
    {
        public OrganizationalUnitClient(HttpClient client) : base(client, "organizationalunit")
        {
        }

        #region IOrganizationalUnitService

        // POST /Application232/organization/1/organizationalunit
        OrganizationalUnit IOrganizationalUnitService.CreateOrganizationalUnit(OrganizationIdentifier oid, Identifier parent, OrganizationalUnit ou, ViewPeriod period)
        {
            // ParentUnit is always overwritten: a parent with a non-empty Value becomes a stub
            // OrganizationalUnit holding only that identifier, while a null parent or empty Value
            // becomes a plain object. The object cast makes the null test a reference check.
            ou.ParentUnit = new OrganizationalUnitOrRoot() { Item = ((object)parent != null && !String.IsNullOrEmpty(parent.Value) ? new OrganizationalUnit() { Id = new Identifier[] { parent } } : new object()) };
            this.Post(oid, ou, period);
            return ou;
        }

        public OrganizationalUnit[] GetOrganizationalUnitsNoInclude(OrganizationIdentifier oid, Identifier[] ouids, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        OrganizationalUnit[] IOrganizationalUnitService.GetOrganizationalUnits(OrganizationIdentifier oid, Identifier[] ouids, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        // GET /Application232/organization/1/organizationalunit/1
        OrganizationalUnit[] IOrganizationalUnitService.GetOrganizationalUnitsWithInclude(OrganizationIdentifier oid, Identifier[] ouids, ViewPeriod period, string include)
        {
            // Only zero or one identifier is accepted; zero reads the whole collection.
            string identifier = this.GetIdentifierString(ouids);
            // A single result is wrapped in a one-item array so both branches return the same
            // shape.
            return identifier == null ? this.Get(oid, period, include) : new OrganizationalUnit[] { this.Get(oid, period, include, identifier) };
        }

        OrganizationalUnit[] IOrganizationalUnitService.GetOrganizationalUnitDescendants(OrganizationIdentifier oid, Identifier parent, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        OrganizationalUnit[] IOrganizationalUnitService.GetOrganizationalUnitDescendantsWithInclude(OrganizationIdentifier oid, Identifier parent, ViewPeriod period, string include)
        {
            // Without a parent all units in the view period are returned; with one, the parent is
            // read with its SubUnit tree and its sub-units are returned.
            if ((object)parent == null)
                return this.Get(oid, period, include);
            // SubUnit is appended to any caller include with a pipe, e.g. "Employee" becomes
            // "Employee|SubUnit", sent as i=Employee%7CSubUnit.
            return this.Get(oid, period, String.IsNullOrEmpty(include) ? "SubUnit" : include + "|SubUnit", GetIdentifierString(parent)).SubUnits;
        }

        // PUT /Application232/organization/1/organizationalunit/1
        void IOrganizationalUnitService.UpdateOrganizationalUnit(OrganizationIdentifier oid, Identifier ouid, OrganizationalUnit ou, ViewPeriod period)
        {
            // The unit's Id is replaced by ouid so the body and the URI name the same unit.
            ou.Id = new Identifier[] { ouid };
            this.Put(oid, ou, period, GetIdentifierString(ouid));
        }

        // DELETE /Application232/organization/1/organizationalunit/1
        void IOrganizationalUnitService.DeleteOrganizationalUnit(OrganizationIdentifier oid, Identifier ouid, ViewPeriod period)
        {
            // Unlike the employee delete, this keeps the view period, e.g.
            // organizationalunit/3?t=now.
            this.Delete(oid, period, GetIdentifierString(ouid));
        }

        #endregion
    }
}
