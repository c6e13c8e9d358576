/*
 * Answers the employment and contract lookups of a Hogia run from an array of memberships held in
 * memory. Each employment read builds one employment per membership. It reuses that membership's
 * id, number and employee, lists the membership below the employment, and flags the membership's
 * unit as an attest unit. Contracts come back empty. Every create, update, delete or plain
 * employment read throws NotSupportedException, so a run that needs those calls fails at once.
 */
using System;
using System.Linq;
using LanvoTo.WebTime.Bocif;

namespace Payroll.Tests
{
    // The Bocif employment and contract services as Hogia's run uses them: the employments of the unit,
    // their memberships hanging below, and no contracts.
    public class Employments : MarshalByRefObject, IEmploymentService, IContractService
    {
        readonly ResourceMembership[] m_members;
        public Employments(ResourceMembership[] members) { m_members = members; }
        public Employment[] GetEmploymentsWithInclude(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period, string include)
        {
            // The flag is set on the membership objects that were passed in, so it stays set on
            // them after the call.
            return m_members.Select(r => { r.OrganizationalUnit.IsAttestUnit = true; return new Employment { Id = r.Employment.Id, EmploymentNumber = r.Employment.EmploymentNumber, Employee = r.Employment.Employee, ResourceMemberships = new[] { r } }; }).ToArray();
        }
        /// <summary>
        /// The payroll request flag is ignored, so both overloads give the same result.
        /// </summary>
        public Employment[] GetEmploymentsWithInclude(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period, string include, bool isPayrollRequest) { return GetEmploymentsWithInclude(oid, ids, period, include); }
        public Employment CreateEmployment(OrganizationIdentifier oid, Employment employment, ViewPeriod period) { throw new NotSupportedException(); }
        public Employment[] GetEmployments(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period) { throw new NotSupportedException(); }
        public Employment[] GetEmployments(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period, bool isPayrollRequest) { throw new NotSupportedException(); }
        public void UpdateEmployment(OrganizationIdentifier oid, Employment employment, ViewPeriod period) { throw new NotSupportedException(); }
        public void DeleteEmployment(OrganizationIdentifier oid, Identifier id, ViewPeriod period) { throw new NotSupportedException(); }
        /// <summary>
        /// Returns an empty array rather than throwing, so a run that asks for contracts simply
        /// finds none.
        /// </summary>
        public Contract[] GetContracts(OrganizationIdentifier oid, Identifier[] ids, ViewPeriod period) { return new Contract[0]; }
        public Contract CreateContract(OrganizationIdentifier oid, Contract contract, ViewPeriod period) { throw new NotSupportedException(); }
        public void UpdateContract(OrganizationIdentifier oid, Contract contract, ViewPeriod period) { throw new NotSupportedException(); }
        public void DeleteContract(OrganizationIdentifier oid, Identifier id, ViewPeriod period) { throw new NotSupportedException(); }
    }
}
