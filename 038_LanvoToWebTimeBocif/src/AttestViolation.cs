/*
 * Builds attest alerts from Workpass rows. Values chooses fifteen columns, following the
 * workpass's resource to its membership, employment and employee, and TypeFactory reads them back
 * by position. It sets a fixed ErrorText and AlertType.AttestViolation.
 */
using System;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif {
	public class AttestViolation : WorkpassViolation {
		/// <summary>
		/// The order of the columns sets the indices used by TypeFactory, from v.Id at d[0] to
		/// employee.Details at d[14].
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
		/// ErrorText is set to a fixed text rather than read from the row, and contact information
		/// is derived from the Details column.
		/// </summary>
		public static TypeFactory<AttestViolation> TypeFactory = new TypeFactory<AttestViolation>(d => {
			return new AttestViolation {
				Id = (int)d[0],
				AccountDate = (DateTime)d[1],
				Status = (WorkpassStatus)d[2],
				IsInvalid = (bool)d[3],
				ErrorText = "Saknar attest",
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
				AlertType = AlertType.AttestViolation
			};
		});
    }
}
