/*
 * Creates or updates a service login that belongs to an administrator rights group, along with
 * that group and its grants. Create runs three steps inside one transaction, in this order: the
 * rights group, the employee, then the permission that links them. Commit is reached only if all
 * three succeed. Each step first loads an existing row and reuses or updates it, so repeated calls
 * do not add duplicates.
 */
namespace TsMasterConfig
{
	using System;
	using LanvoTo.WebTime.Bocif;
	using System.Collections.Generic;
	using System.Security.Cryptography;
	using System.Text;
	using LanvoTo.Entities;
	using PRITANEX.Shared.Orm;


	public class ServiceUser
	{
		private static string passwordTab = "abcdefghijklmnopqrstuvwzyzABCDEFGHIJKLMNOPQRSTUVWXYZ01234567890123456789";
		private static string adminRightsGroupName = "Systemadministratör";

		public static void Create(LanvoToDataContext dataContext, string displayName, string loginName, string password)
		{
			using (dataContext.Database.BeginTransaction())
			{
				int rightsGroupId = CreateAdminRightsGroup(dataContext);
				int employeeId = CreateEmployee(dataContext, displayName, loginName, password);
				CreateEmployeePermission(dataContext, employeeId, rightsGroupId);
				dataContext.Database.Commit();
			}
		}

		public static void EnsureAdminRightsGroup(LanvoToDataContext dataContext)
		{
			using (dataContext.Database.BeginTransaction())
			{
				CreateAdminRightsGroup(dataContext);
				dataContext.Database.Commit();
			}
		}

		/// <summary>
		/// Matches an assignment with no organizational unit and reuses it if found; returns its
		/// Id.
		/// </summary>
		private static int CreateEmployeePermission(LanvoToDataContext dataContext, int employeeOid, int rightsGroupId)
		{
			Employee2OURoleAssignment assignment = dataContext.Employee2OURoleAssignment.LoadSingleOrNullForUpdate(
				ra => ra.Oid_EmpId == employeeOid & ra.Oid_OUId.IsNull() & ra.RoleId == rightsGroupId
			);

			if (assignment == null)
			{
				assignment = dataContext.Employee2OURoleAssignment.New();
				assignment.Oid_EmpId = employeeOid;
				assignment.Oid_OUId = null;
				assignment.RoleId = rightsGroupId;
				assignment.Save();
			}
			return assignment.Id.Value;
		}

		/// <summary>
		/// Finds the account by FirstName equal to displayName and an empty LastName. A null
		/// password stores a null hash.
		/// </summary>
		private static int CreateEmployee(LanvoToDataContext dataContext, string displayName, string loginName, string password)
		{
			EmployeeOID employee = dataContext.EmployeeOID.LoadSingleOrNullForUpdate(
				e => e.FirstName == displayName & e.LastName == String.Empty
			);
			byte[] passwordHash = password != null ? GetPasswordHash(password) : null;

			if (employee == null)
			{
				employee = dataContext.EmployeeOID.New();
				employee.FirstName = displayName;
				employee.LastName = String.Empty;
				employee.LoginName = loginName;
				employee.Password = passwordHash;
				employee.Save();

				// Create empty EmployeeHistory, as ClockingOid will not run without it
				LanvoTo.Entities.EmployeeHistory h = employee.EmployeeHistoryByOid_EmpId.New();
				h.EmpNo = "0";
				h.Save();
			}
			else
			{
				employee.LoginName = loginName;
				employee.Password = passwordHash;
				employee.Save();
			}

			return employee.Id.Value;
		}

		private static byte[] GetPasswordHash(string password)
		{
			SHA256Managed hasher = new SHA256Managed();
			return hasher.ComputeHash(UTF8Encoding.UTF8.GetBytes(password));
		}

		/// <summary>
		/// Makes sure there is one RoleAttribute per RightsAttribute value, then that the role
		/// exists. An existing role has its grants deleted and re-added, so afterwards the role
		/// holds a non-denied grant for every enum value.
		/// </summary>
		private static int CreateAdminRightsGroup(LanvoToDataContext dataContext)
		{
			Dictionary<RightsAttribute, int> rightsFlags = new Dictionary<RightsAttribute, int>();
			foreach (RightsAttribute flag in Enum.GetValues(typeof(RightsAttribute)))
			{
				RoleAttribute ra = dataContext.RoleAttribute.LoadSingleOrNull(
					r => r.Name == flag.ToString()
				);
				if (ra == null)
				{
					ra = dataContext.RoleAttribute.New();
					ra.Name = flag.ToString();
					ra.Save();
				}
				rightsFlags.Add(flag, ra.Id.Value);
			}

			Role role = dataContext.Role.LoadSingleOrNullForUpdate(
				r => r.Name == adminRightsGroupName
			);
			if (role == null)
			{
				role = dataContext.Role.New();
				role.Name = adminRightsGroupName;
				role.Usage = RoleUsage.Timescort;	// role is a rights group, not a period type
				role.Save();
			}
			else
			{
				// Delete old grants
				dataContext.RoleGrantedAttribute.Delete(rg => rg.RoleId == role.Id.Value);
			}

			foreach (var flag in rightsFlags)
			{
				RoleGrantedAttribute rg = dataContext.RoleGrantedAttribute.New();
				rg.RoleId = role.Id.Value;
				rg.AttributeId = flag.Value;
				rg.Denied = false;
				rg.Save();
			}

			return role.Id.Value;
		}

		/// <summary>
		/// Produces eight characters in the pattern "abc-de-f", drawn from passwordTab with a
		/// cryptographic random generator.
		/// </summary>
		public static string GeneratePassword()
		{
			using (RandomNumberGenerator rnd = RandomNumberGenerator.Create())
			{
				return new string(new char[] {
					NextPasswordChar(rnd),
					NextPasswordChar(rnd),
					NextPasswordChar(rnd),
					'-',
					NextPasswordChar(rnd),
					NextPasswordChar(rnd),
					'-',
					NextPasswordChar(rnd)
				});
			}
		}

		private static char NextPasswordChar(RandomNumberGenerator rnd)
		{
			byte[] buffer = new byte[4];
			rnd.GetBytes(buffer);
			// Four random bytes form a uint, and the remainder modulo the table length selects the
			// character.
			return passwordTab[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)passwordTab.Length)];
		}
	}
}
