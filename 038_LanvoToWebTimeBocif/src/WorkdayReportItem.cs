/*
 * Pairs a workday with an employee as one report item.
 */
namespace LanvoTo.WebTime.Bocif
{
    public class WorkdayReportItem
    {
        public Workday    Workday{get;set;}
        public Employee    Employee{get;set;}
    }
}
