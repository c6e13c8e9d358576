/*
 * Builds self-attest alerts from Workpass rows and mirrors the attest alert, selecting the same
 * fifteen columns through the workpass's resource, membership, employment and employee. Only the
 * fixed ErrorText and AlertType.SelfAttestViolation differ.
 */
using System;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif {
    public class SelfAttestViolation : WorkpassViolation {
        /// <summary>
        /// The resource comes from AlertEntityHandler.GetResourceFromWorkpass; the employment and
        /// employee are reached through it, and the column order defines the d indices from 0 to
        /// 14.
        /// </summary>
        public static EntityValues<Workpass.Operands> Values = new EntityValues<Workpass.Operands>(v => {
            var resource = AlertEntityHandler.GetResourceFromWorkpass(v);
            var employment = resource.Oid_ResourceMembershipOrNull.Oid_EmploymentOrNull;
            var employee = employment.EmpOrNull;
            return v.Id |
                v.AccountDate |
                v.Status |
                v.IsInvalid |
                v.ErrorText |
                resource.Oid_ResourceMembershipId |
                resource.Oid_OUId |
                employment.Id |
                employment.EmploymentNo |
                employee.Id |
                employee.FirstName |
                employee.MiddleName |
                employee.LastName |
                employee.LoginName |
                employee.Details;
        });

        /// <summary>
        /// Each value is cast by position, so a column added to or moved in Values shifts every
        /// index that follows it.
        /// </summary>
        public static TypeFactory<SelfAttestViolation> TypeFactory = new TypeFactory<SelfAttestViolation>(d => {
            return new SelfAttestViolation {
                Id = (int)d[0],
                AccountDate = (DateTime)d[1],
                Status = (WorkpassStatus)d[2],
                IsInvalid = (bool)d[3],
                ErrorText = "Saknar självattest",
                ResourceMembershipId = (int)d[5],
                OrganizationalUnitId = (int)d[6],
                EmploymentId = (int)d[7],
                EmploymentNo = (string)d[8],
                EmployeeId = (int)d[9],
                FirstName = (string)d[10],
                MiddleName = (string)d[11],
                LastName = (string)d[12],
                LoginName = (string)d[13],
                ContactInformation = GetContactInfo((string)d[14]),
                AlertType = AlertType.SelfAttestViolation
            };
        });
    }
}
