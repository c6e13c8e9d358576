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
        // Other names of Info, Inquiry, Personal and System (the counts of 038's MyMessagesStatus read those).
        InfoMessage = Info,
        InquiryMessage = Inquiry,
        PersonalMessage = Personal,
        SystemMessage = System,
        TypeWork = 11,
    }
}
