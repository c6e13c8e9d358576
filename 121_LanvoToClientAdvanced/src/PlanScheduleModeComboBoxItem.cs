 

/*
 * Pairs a PlanScheduleMode with display text. ToString returns that text, so a combo box lists the
 * description.
 */
namespace LanvoTo.Client.Advanced
{
    public class PlanScheduleModeComboBoxItem
    {
        public string Description { get; set; }
        public PlanScheduleMode Mode { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
