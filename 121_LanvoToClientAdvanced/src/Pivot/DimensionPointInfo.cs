/*
 * Carries a point's id, display name and the key that indexes it.
 */
namespace LanvoTo.Client.Advanced.Pivot
{
    public class DimensionPointInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public object Key { get; set; }
    }
}
