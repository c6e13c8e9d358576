/*
 * Builds the update messages for an employee, the primary resource membership and, where needed,
 * the employment from the edited collections, all for the same view period. Every payload is
 * assembled before DoAsyncWork, so the work lambda only sends them and reads none of the view
 * model's collections. The employee and membership updates are always sent; the employment update
 * is sent only when absence types exist.
 */
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// The rest of OrganizationCorrectionViewModel: sending an edit of the viewing period. The
    /// employee carries the registrations, cost-centre and personnel-ledger registrations; the
    /// primary membership carries the day notes and manual transactions, the schedule
    /// substitutions and the hourly attendance and supplement schedule; the employment carries
    /// the hourly absence schedule. The edit ends (OnEndSave) when all are sent, or stays open
    /// with the error (OnSaveError).
    /// </summary>
    public partial class OrganizationCorrectionViewModel
    {
        protected void BeginSaveResources()
        {
            var viewPeriod = new ViewPeriod(this.ViewPeriodStart, this.ViewPeriodEnd);
            // Dummy cost-centre rows are left out; all other rows of the three lists are sent.
            var employee = new Employee
            {
                Id = this._employeeId.ToIdentifierArray(),
                Registrations = this.Registrations.Select(r => r.GetRegistration()).ToArray(),
                CostCentreRegistrations = this.CostCentreRegistrations.Where(c => !c.IsDummy).Select(c => c.GetRegistration()).ToArray(),
                PersonnelLedgerRegistrations = this.PersonnelLedgerRegistrations.Select(p => p.GetRegistration()).ToArray()
            };
            // Only substitution rows marked IsStart are sent, each through its Substitution.
            var resource = new ResourceMembership
            {
                Id = this._primaryResourceId.ToIdentifierArray(),
                Workdays = new[]
                {
                    new Workday
                    {
                        // All notes and manual transactions go into a single Workday.
                        Notes = this.Notes.Select(n => n.GetNote()).ToArray(),
                        ManualTransactions = this.ManualTransactions.Select(m => m.GetTransaction()).ToArray()
                    }
                },
                PlannedSchedule = new ResourcePlannedSchedule
                {
                    Substitutions = this.ScheduleSubstitutions.Where(s => s.IsStart).Select(s => s.Substitution).ToArray()
                }
            };
            // Without attendance periods, the current attendance schedule and the history are left
            // unset.
            if (this._attendanceSchedulePeriods != null)
            {
                // One copy of PlannedSchedule serves both calls, so the schedule and the history
                // come from the same intervals.
                var planned = this.PlannedSchedule.ToList();
                resource.PlannedSchedule.Attendance = this._attendanceSchedulePeriods.GetCurrentSchedule(planned);
                resource.History = this._attendanceSchedulePeriods.GetHistory(planned);
            }
            // Supplement intervals are added only when there is at least one; otherwise
            // AttendanceSupplement stays unset.
            var supplement = this.PlannedSchedule.Where(p => p.Group == ScheduleIntervalGroup.Supplement).Select(p => p.Interval).ToArray();
            if (supplement.Any())
                resource.PlannedSchedule.AttendanceSupplement = new ScheduleCollection(new HourlySchedule { Intervals = supplement });
            Employment employment = null;
            // With no absence types, employment stays null and no employment update is made.
            if (this.AbsenceIntervalTypes != null && this.AbsenceIntervalTypes.Types.Any())
            {
                employment = new Employment
                {
                    Id = this._employmentId.ToIdentifierArray(),
                    PlannedSchedule = new EmploymentPlannedSchedule
                    {
                        Absence = new ScheduleCollection(new HourlySchedule
                        {
                            Intervals = this.PlannedSchedule.Where(p => p.Group == ScheduleIntervalGroup.Absence).Select(p => p.Interval).ToArray()
                        })
                    }
                };
            }

            DoAsyncWork(
                () =>
                {
                    // The updates are sent in this order, each keyed by the id's string form. An
                    // exception from one Update skips the updates after it.
                    BocifModel.Current.Employees.Update(employee, this._employeeId.ToString(), viewPeriod);
                    BocifModel.Current.ResourceMemberships.Update(resource, this._primaryResourceId.ToString(), viewPeriod);
                    if (employment != null)
                        BocifModel.Current.Employments.Update(employment, this._employmentId.ToString(), viewPeriod);
                },
                this.OnEndSave,
                this.OnSaveError);
        }
    }
}
