/*
 * Compares two byte arrays by content, treating two null arrays as equal and a single null as
 * unequal.
 */
namespace LanvoTo.WebTime.Bocif
{
    public static class ByteArrayExtensions
    {
        public static bool CompareTo(this byte[] a, byte[] b)
        {
            if (a == null && b == null)
            {
                return true;
            }
            if (a == null || b == null)
            {
                return false;
            }
            if (a.Length != b.Length)
            {
                return false;
            }

            // The lengths already match here, so b can be indexed with a's index, and the first
            // byte that differs ends the comparison.
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
