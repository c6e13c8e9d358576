/*
 * Holds minutes per hour and a running accumulated rest for work-time reduction.
 */
namespace LanvoTo.Rule.Helpers
{
    public class WorkTimeReductionStatus
    {
        public int MinutesPerHour { get; set; }
        public double MinutesPerHourRest { get; set; }
        public double CurrentAcumulatedRest { get; set; }
    }
}
