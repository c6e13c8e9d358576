namespace PRITANEX.Shared.Items
{
    public enum DateType
    {
        /// <summary>
        /// Marks whether a date opens or closes an interval, or stands alone.
        /// </summary>
        IntervalStart = 0,
        IntervalEnd = 1,
        NotAnInterval = 2,
        // Single dates and months in the payroll selections (072-081).
        DateTime = NotAnInterval, FullDateAndTime = NotAnInterval, DateOnly = NotAnInterval, DATE = NotAnInterval, YearMonth = NotAnInterval,
        // A single date and time (payroll selection, 064).
        DateAndTime = NotAnInterval,
        // Single dates in the payroll selections (066, 067).
        Date = NotAnInterval,
        Paydate = NotAnInterval,
        OnlyDate = NotAnInterval
    }
}
