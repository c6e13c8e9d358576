/*
 * Holds one violating workpass flattened together with its resource membership, employment and
 * employee data. Values lists 16 operands for the query to fetch, and TypeFactory reads them back
 * by position 0 to 15, so the two must keep the same order. The two ConvertToWorkpassViolation
 * overloads build the same shape from attest and self attest rows, keeping one entry per Id and
 * setting the error text and level supplied by the caller.
 */
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using PRITANEX.License;
using PRITANEX.Shared.DateSet;
using LanvoTo.Bocif.Server;
using LanvoTo.Component.Reports;
using LanvoTo.Component;
using LanvoTo.Bocif;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class WorkpassViolation
    {
        public int Id;
        public DateTime AccountDate;
        public WorkpassStatus Status;
        public bool IsInvalid;
        public string ErrorText;
        public WorkdayViolationLevel ViolationLevel;

        public int ResourceMembershipId;
        public int OrganizationalUnitId;

        public int EmploymentId;
        public string EmploymentNo;

        public int EmployeeId;
        public string FirstName;
        public string MiddleName;
        public string LastName;
        public string LoginName;
        public ContactInformation ContactInformation;

		public AlertType AlertType;

		/// <summary>
		/// The order here fixes the indexes TypeFactory reads. employee.Details comes last at 15
		/// and is parsed into ContactInformation.
		/// </summary>
		public static EntityValues<Workpass.Operands> Values = new EntityValues<Workpass.Operands>(v =>
		{
			// The employment and employee are reached through OrNull navigations from the resource
			// returned by AlertEntityHandler.GetResourceFromWorkpass.
			var resource = AlertEntityHandler.GetResourceFromWorkpass(v);
			var employment = resource.Oid_ResourceMembershipOrNull.Oid_EmploymentOrNull;
			var employee = employment.EmpOrNull;
			return (ValueOperand)v.Id | v.AccountDate | v.Status | v.IsInvalid | v.ErrorText | v.ViolationLevel |
				resource.Oid_ResourceMembershipId | resource.Oid_OUId |
				employment.Id | employment.EmploymentNo |
				employee.Id | employee.FirstName | employee.MiddleName | employee.LastName | employee.LoginName | employee.Details;
		});

		/// <summary>
		/// Each cast must match the operand type at that index. Rows built here always get
		/// AlertType.Violation, unlike the converters, which copy AlertType from the source row.
		/// </summary>
		public static TypeFactory<WorkpassViolation> TypeFactory = new TypeFactory<WorkpassViolation>(d => new WorkpassViolation()
		{
			Id = (int)d[0],
			AccountDate = (DateTime)d[1],
			Status = (WorkpassStatus)d[2],
			IsInvalid = (bool)d[3],
			ErrorText = (string)d[4],
			ViolationLevel = (WorkdayViolationLevel)d[5],

			ResourceMembershipId = (int)d[6],
			OrganizationalUnitId = (int)d[7],

			EmploymentId = (int)d[8],
			EmploymentNo = (string)d[9],

			EmployeeId = (int)d[10],
			FirstName = (string)d[11],
			MiddleName = (string)d[12],
			LastName = (string)d[13],
			LoginName = (string)d[14],
			ContactInformation = GetContactInfo((string)d[15]),
			AlertType = AlertType.Violation
		});

		/// <summary>
		/// This deserializes the employee details XML into contact and personal information and
		/// returns only the contact part.
		/// </summary>
		public static ContactInformation GetContactInfo(string xml)
		{
			ContactInformation contactInformation;
			PersonalInformation personalInformation;
			EmployeeEntityHandler.DeserializeEmployeeDetails(xml, out contactInformation, out personalInformation);
			return contactInformation;
		}

		/// <summary>
		/// The result is built lazily, so nothing runs until it is enumerated. Distinct on Id
		/// yields one record per workpass even when the source repeats it. errorText and
		/// violationLevel replace whatever the source row carries, and every other field is copied
		/// across unchanged.
		/// </summary>
		public static IEnumerable<WorkpassViolation> ConvertToWorkpassViolation(IEnumerable<AttestViolation> violations, string errorText, WorkdayViolationLevel violationLevel)
		{
		    foreach (var o in violations.Distinct(y=>y.Id))
		    {
				yield return new WorkpassViolation()
				{
                    Id = o.Id,
                    AccountDate = o.AccountDate,
                    Status = o.Status,
					IsInvalid = o.IsInvalid,
					ErrorText = errorText,
					ViolationLevel = violationLevel,

					ResourceMembershipId = o.ResourceMembershipId,
					OrganizationalUnitId = o.OrganizationalUnitId,

					EmploymentId = o.EmploymentId,
					EmploymentNo = o.EmploymentNo,

					EmployeeId = o.EmployeeId,
					FirstName = o.FirstName,
					MiddleName = o.MiddleName,
					LastName = o.LastName,
					LoginName = o.LoginName,
					ContactInformation = o.ContactInformation,
					AlertType = o.AlertType
				};
		    }
		}

		/// <summary>
		/// This does the same mapping as the AttestViolation overload, applied to self attest rows.
		/// </summary>
		public static IEnumerable<WorkpassViolation> ConvertToWorkpassViolation(IEnumerable<SelfAttestViolation> violations, string errorText, WorkdayViolationLevel violationLevel)
		{
			foreach (var o in violations.Distinct(y => y.Id))
			{
				yield return new WorkpassViolation()
				{
					Id = o.Id,
					AccountDate = o.AccountDate,
					Status = o.Status,
					IsInvalid = o.IsInvalid,
					ErrorText = errorText,
					ViolationLevel = violationLevel,

					ResourceMembershipId = o.ResourceMembershipId,
					OrganizationalUnitId = o.OrganizationalUnitId,

					EmploymentId = o.EmploymentId,
					EmploymentNo = o.EmploymentNo,

					EmployeeId = o.EmployeeId,
					FirstName = o.FirstName,
					MiddleName = o.MiddleName,
					LastName = o.LastName,
					LoginName = o.LoginName,
					ContactInformation = o.ContactInformation,
					AlertType = o.AlertType
				};
			}
		}
	}
}
