/*
 * Null-tolerant accessors that walk from an Employee through its first employment to that
 * employment's first resource membership, then on to schedule or organizational unit data. They
 * return null wherever a link in that chain is missing. The other employee accessors call the
 * membership lookup again for each check instead of keeping its result. An internal identifier is
 * the first Identifier whose Source is null or empty.
 */
using System.Linq;
using LanvoTo.WebTime.Bocif;

namespace ExcelClient
{
    public static class EmployeeExtensions
    {
        public static ResourceMembership ResourceMembershipOrNull(this Employee employee)
        {
            // The Any() check guards First(), which throws on an empty sequence; an empty
            // membership list still yields null through FirstOrDefault.
            if (employee == null || employee.Employments == null
                || !employee.Employments.Any() ||
                employee.Employments.First().ResourceMemberships == null)
            {
                return null;
            }
            return employee.Employments.First().ResourceMemberships.FirstOrDefault();
        }

        public static PlannedSchedule AttendanceScheduleOrNull(this Employee employee)
        {
            if (ResourceMembershipOrNull(employee) == null || ResourceMembershipOrNull(employee).PlannedSchedule == null ||
                ResourceMembershipOrNull(employee).PlannedSchedule.Attendance == null) return null;
            return ResourceMembershipOrNull(employee).PlannedSchedule.Attendance.Item;

        }

        public static string OrganizationalUnitIdOrNull(this Employee e)
        {
            // Uses the same rule as ToInternalId: the unit's id is the entry with no Source.
            if (ResourceMembershipOrNull(e) == null || ResourceMembershipOrNull(e).OrganizationalUnit == null || ResourceMembershipOrNull(e).OrganizationalUnit.Id == null || ResourceMembershipOrNull(e).OrganizationalUnit.Id.FirstOrDefault(i => string.IsNullOrEmpty(i.Source)) == null) return null;
            return ResourceMembershipOrNull(e).OrganizationalUnit.Id.FirstOrDefault(i => string.IsNullOrEmpty(i.Source)).Value;
        }

        /// <summary>
        /// The membership's unit as a path of unit names separated by backslashes, the unit's own name last.
        /// </summary>
        public static string GetUnitPath(this ResourceMembership m)
        {
            // A null Path yields just the unit name; Path {"A","B"} with Name "C" gives A\B\C.
            return string.Join("\\", (m.OrganizationalUnit.Path ?? new string[0]).Concat(new[] { m.OrganizationalUnit.Name }));
        }

        public static bool IsNotNull(this object obj)
        {
            return obj != null;
        }

        public static string ToInternalId(this Identifier[] ids)
        {
            if (ids == null) return null;
            var internalId = ids.FirstOrDefault(i => string.IsNullOrEmpty(i.Source));
            if (internalId == null) return null;
            return internalId.Value; ;
        }
    }
}
