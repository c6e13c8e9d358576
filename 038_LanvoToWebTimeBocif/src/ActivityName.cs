/*
 * Plain data holder pairing an activity id and name with a project name.
 */
namespace LanvoTo.WebTime.Bocif
{
    public class ActivityName
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string projectName { get; set; }
    }
}
