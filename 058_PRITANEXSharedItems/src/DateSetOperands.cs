/*
 * Bit flags for date-set operand kinds that combine with bitwise OR. All is the union of the six
 * single flags (63), and the later members are aliases of existing values.
 */
namespace PRITANEX.Shared.Items
{
    using System;

    [Flags]
    public enum DateSetOperands
    {
        None = 0,
        Named = 1,
        TimeOfDay = 2,
        Weekday = 4,
        Absolute = 8,
        Period = 16,
        Interval = 32,
        All = Named | TimeOfDay | Weekday | Absolute | Period | Interval,
        NamedDateSet = Named,
        WeekDay = Weekday,
        Date = Absolute,
        IntervalSet = Interval,
        all = All
    }
}
