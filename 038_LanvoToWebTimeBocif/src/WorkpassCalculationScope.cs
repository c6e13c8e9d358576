/*
 * Holds the employee, employment and primary resource-membership ids, view period, schedule end
 * date, look-ahead flag, absence and work-time-reduction status, and invalid-workpass policy as
 * settable properties, with no logic of its own.
 */
using System;

using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Rule.Helpers;

namespace LanvoTo.WebTime.Bocif
{
  public class WorkpassCalculationScope
  {
    public int EmployeeId { get; set; }
    public int EmploymentId { get; set; }
    public int PrimaryResourceMembershipId { get; set; }
    public ViewPeriod Period { get; set; }
    public DateTime ScheduleEndDate { get; set; }
    public bool IsRemoveLookaHeadActive { get; set; }
    public AbsenceStatus AbsenceStatus { get; set; }
    public WorkTimeReductionStatus WorkTimeReductionStatus { get; set; }
    public InvalidWorkpassPolicy Policy { get; set; }
  }
}
