/*
 * Defines three registration kinds: time and two unit variants.
 */
namespace LanvoTo.Component.CC3.FrameTypes
{
    /// <summary>
    /// Members default to 0, 1, 2, so reordering changes their values.
    /// </summary>
    public enum WorkSysRegType
    {
        Time,
        Unit1,
        Unit2
    }
}
