/*
 * Works out which administration levels apply to a set of workday intervals: approval, self
 * attest, payroll and the distinct attest units. It can build them from per-interval summaries,
 * from full administration records, or from a single type. Attest units are deduplicated by
 * internal id through OrganizationalUnitEqualityComparer and wrapped as
 * CorrectionAdministrationUnit view models under the given parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class AdministrationLevels
    {
        /// <summary>
        /// A level counts only when some non-null summary has a nonzero count in either direction.
        /// For example, two summaries that both list unit 7 with counts produce a single unit, and
        /// units are sorted by name.
        /// </summary>
        public static AdministrationLevels FromWorkdayAdministrationSummary(ViewModel parent, IEnumerable<WorkdayIntervalAdministrationSummary> summary)
        {
            return new AdministrationLevels()
            {
                Approval = summary.Any(s => s != null && s.Approval != null && (s.Approval.Approved > 0 || s.Approval.Unapproved > 0)),
                SelfAttest = summary.Any(s => s != null && s.SelfAttest != null && (s.SelfAttest.Attested > 0 || s.SelfAttest.Unattested > 0)),
                Attest = summary
                    .Where(s => s != null && s.Attest != null)
                    .SelectMany(s => s.Attest
                        .Where(a => a.Attested > 0 || a.Unattested > 0).Select(a => a.OrganizationalUnit))
                    .Distinct(OrganizationalUnitEqualityComparer.Instance)
                    .OrderBy(ou => ou.Name)
                    .Select(ou => new CorrectionAdministrationUnit(parent, ou))
                    .ToList(),
                Payroll = summary.Any(s => s != null && s.Payroll != null && (s.Payroll.Processed > 0 || s.Payroll.Unprocessed > 0))
            };
        }

        /// <summary>
        /// Here the mere presence of a non-null part counts. Attest units come out with the longest
        /// Path first.
        /// </summary>
        public static AdministrationLevels FromWorkdayAdministration(ViewModel parent, IEnumerable<WorkdayIntervalAdministration> administration)
        {
            return new AdministrationLevels()
            {
                Approval = administration.Any(a => a != null && a.Approval != null),
                SelfAttest = administration.Any(a => a != null && a.SelfAttest != null),
                Attest = administration
                    .Where(a => a != null && a.Attest != null)
                    .SelectMany(a => a.Attest.Select(att => att.OrganizationalUnit))
                    .Distinct(OrganizationalUnitEqualityComparer.Instance)
                    .OrderByDescending(ou => ou.Path.Length)
                    .Select(ou => new CorrectionAdministrationUnit(parent, ou))
                    .ToList(),
                Payroll = administration.Any(a => a != null && a.Payroll != null)
            };
        }

        /// <summary>
        /// Gives exactly one level. In the results for other types, Attest stays null rather than
        /// empty.
        /// </summary>
        public static AdministrationLevels FromType(ViewModel parent, AdministrationType type, CorrectionAdministrationUnit unit)
        {
            switch (type)
            {
                case AdministrationType.Approval:
                    return new AdministrationLevels() { Approval = true };
                case AdministrationType.SelfAttest:
                    return new AdministrationLevels() { SelfAttest = true };
                case AdministrationType.Attest:
                    // An attest level needs both the wrapper and the unit it wraps.
                    if (unit == null || unit.Unit == null)
                    {
                        throw new ArgumentNullException("unit");
                    }
                    return new AdministrationLevels() { Attest = new CorrectionAdministrationUnit[] { unit } };
                case AdministrationType.Payroll:
                    return new AdministrationLevels() { Payroll = true };
                default:
                    // Any type not listed above throws ArgumentException.
                    throw new ArgumentException();
            }
        }

        public bool Approval { get; set; }

        public bool SelfAttest { get; set; }

        public IEnumerable<CorrectionAdministrationUnit> Attest { get; set; }

        public bool Payroll { get; set; }
    }
}
