/*
 * Distinguishes an incremental synchronization from a full one.
 */
namespace LanvoTo.Import.TextFile
{
    public enum SyncType
    {
        Incremental,
        Full
    }
}
