/*
 * Names the units an account can be measured in, numbered 1 to 16 with no zero member, so a
 * default value of zero matches no name.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public enum AccountUnit
    {
        Time = 1,
        Quantity = 2,
        Days = 3,
        // Names the server business layer (038) uses.
        AmountWithDecimals = 4,
        Boolean = 5,
        Custom = 6,
        Day = 7,
        Hour = 8,
        Hours = 9,
        Minute = 10,
        None = 11,
        Number = 12,
        NumberOfAttachments = 13,
        TimePeriod = 14,
        Unit = 15,
        Units = 16,
    }
}
