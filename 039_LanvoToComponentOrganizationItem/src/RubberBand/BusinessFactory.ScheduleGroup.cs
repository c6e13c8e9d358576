/*
 * Declares a named group that holds an array of schedule interval types.
 */
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
  public class ScheduleIntervalCategory2
  {
    public string Name;
    public ScheduleIntervalType[] SubTypes;
  }
}
