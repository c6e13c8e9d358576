/*
 * Selects whether an import covers schedules, time transactions, or both.
 */
namespace LanvoTo.Import.TextFile
{
    public enum ImportType
    {
        ScheduleOnly,
        TimeTransactionOnly,
        All
    }
}
