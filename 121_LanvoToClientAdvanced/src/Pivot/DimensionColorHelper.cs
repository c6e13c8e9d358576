/*
 * Hands out fixed colour strings by index from a static table of 24 entries.
 */
namespace LanvoTo.Client.Advanced.Pivot
{
    public class DimensionColorHelper
    {
        private static string[] colors =
            new[]
                {
                    "#FF9ECA80", "#FF4797CF", "#FFDD4B39", "#FFFAD165", "#FFA47AE2", "#FFC2C2C2", "#FFAC725E", "#FFFFAD46",
                    "#FF16A765", "#FF9FC6E7", "#FFFF7537", "#FFFBE983", "#FFF691B2", "#FFD06B64", "#FF9FE1E7",
                    "#FF9A9CFF", "#FFCABDBF", "#FFFA573C", "#FFB3DC6C", "#FFB99AFF", "#FF42D692", "#FFCCA6AC", "#FF92E1C0",
                    "#FFCD74E6"
                };



        /// <summary>
        /// No wrapping: an index outside 0 to 23 throws IndexOutOfRangeException, so callers must
        /// keep it in range.
        /// </summary>
        public static string GetColor(int index)
        {
            return colors[index];
        }
    }
}
