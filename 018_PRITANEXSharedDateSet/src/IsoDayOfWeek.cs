namespace PRITANEX.Shared.DateSet
{
    /// <summary>ISO 8601 weekday numbers: Monday = 1 ... Sunday = 7.</summary>
    public enum IsoDayOfWeek
    {
        ISO_Monday = 1,
        ISO_Tuesday = 2,
        ISO_Wednesday = 3,
        ISO_Thursday = 4,
        ISO_Friday = 5,
        ISO_Saturday = 6,
        ISO_Sunday = 7
    }

    /// <summary>Weekdays by their DateSet abbreviations, numbered as ISO weekdays.</summary>
    public enum WeekDayEnum
    {
        Mo = 1,
        Tu = 2,
        We = 3,
        Th = 4,
        Fr = 5,
        Sa = 6,
        Su = 7
    }
}
