namespace LanvoTo.Client.Advanced
{
    using System.Windows;
    using PRITANEX.Collections;
    using PRITANEX.Localization;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.ViewModels;

    /// <summary>
    /// Die Art der Planung.
    /// </summary>
    public enum PlanScheduleMode
    {
        /// <summary>
        /// Neue Anwesenheit.
        /// </summary>
        NewAttendance = 0,

        /// <summary>
        /// Planungsänderung - ist nur möglich, wenn zu einem Zeitbereich ein einzelner und gleichartiger Planungseintrag gefunden wurde.
        /// </summary>
        ScheduleChange = 1,

        /// <summary>
        /// Die Beschäftigung hat an diesem Tag natürlich frei.
        /// </summary>
        NoWorkday = 2,

        /// <summary>
        /// Neue Abwesenheit.
        /// </summary>
        NewAbsence = 3
    }

    /// <summary>
    /// What a schedule is used for: attendance, absence, or supplement.
    /// </summary>
    public enum ScheduleUsage
    {
        Attendance = 0,

        Absence = 1,

        Supplement = 2
    }
}
