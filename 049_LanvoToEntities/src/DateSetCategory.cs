/*
 * Names the kinds of date set, numbered 0 to 12 with no gaps; Unknown takes zero, so an unset
 * value reads as Unknown.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public enum DateSetCategory
    {
        Unknown = 0,
        Calendar = 1,
        WorkDays = 2,
        VacationDays = 3,
        Rules = 4,
        SpecialDays = 5,
        Schedule = 6,
        // Names the server business layer (038) uses.
        Activity = 7,
        Company = 8,
        Membership = 9,
        Public = 10,
        ResourceMembership = 11,
        Unit = 12,
    }
}
