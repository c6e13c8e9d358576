using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public enum MessageCategory
    {
        /// <summary>
        /// System is 0 and is the default.
        /// </summary>
        System = 0,
        Personal = 1,
        Inquiry = 2,
        Info = 3,
        // Names the server business layer (038) uses.
        AbsenceRequest = 4,
        AbsenceState = 5,
        DailyWorkCategory = 6,
        InfoMessage = 7,
        InquiryMessage = 8,
        PersonalMessage = 9,
        SystemMessage = 10,
        TypeWork = 11,
    }
}
