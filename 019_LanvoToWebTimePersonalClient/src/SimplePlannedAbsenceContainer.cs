/*
 * Holds the display text for one planned-absence row: a time range and a name.
 */
namespace LanvoTo.WebTime.PersonalClient
{
    public class SimplePlannedAbsenceContainer
    {
        public string Time { get; set; }
        public string Name { get; set; }
    }
}
