/*
 * Bulk action that sets the weekly working hours on each selected employee's employment, starting
 * from ActionDate with no end. The hours text is turned into whole seconds once, on the calling
 * thread. The background loop then sends one employment update per employee and writes a success
 * or error line to the log for each one.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using PRITANEX.Localization;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;

    public class WeeklyWorkingHoursViewModel : BaseActionViewModel
    {
        public WeeklyWorkingHoursViewModel(BulkActionViewModel parent)
            : base(parent)
        {
            ActionDate = DateTime.Today;
            ActionTime =  "12:00";
            // The default target is "40:00"; read as 40 hours, this gives 144000 seconds below.
            WorkingHours = "40:00";
            RaisePropertyChangedEvent("RegistrationDate", "RegistrationTime");
        }

        public override void RunAction()
        {
            // The value is computed before the background work starts, and the cast to int drops
            // any fractional seconds.
            var workingHoursInSeconds = (int) TimeSpanFromString(WorkingHours).TotalSeconds;

            DoAsyncWork(() =>
            {
                foreach (var simpleEmployee in SelectedEmployees)
                {
                    // Only the id and the weekly hours are marked for sending;
                    // WeeklyWorkingHoursSpecified must be true for the value to be serialized.
                    Employment employment =new Employment()
                    {
                        Id = simpleEmployee.EmploymentId.ToIdentifierArray(),
                        EmploymentNumber = null,
                        IsCostCentreEnabledSpecified = false,
                        AutoReturnToCostCentreHomeSpecified = false,
                        Contract = null,
                        WeeklyWorkingHours = workingHoursInSeconds,
                        WeeklyWorkingHoursSpecified = true
                    };

                    // Each employee gets its own try, so one failed update does not stop the
                    // others.
                    try
                    {
                        // The period is open-ended, running from ActionDate to DateTime.MaxValue.
                        var period = ViewPeriod.FromDateTime(ActionDate, DateTime.MaxValue);
                        BocifModel.Current.GetEmploymentService().UpdateEmployment(OrganizationIdentifier.Default,
                            employment, period);
                        LogText += string.Format("Veckoarbetstid uppdaterad för {0}", simpleEmployee.Name) + Environment.NewLine;
                        RaisePropertyChangedEvent("Logtext");
                    }
                    catch (Exception ex)
                    {
                        LogText += string.Format("Fel vid uppatering av veckoarbetstid för {0} Error:{1}", simpleEmployee.Name, ex.Message) + Environment.NewLine;
                        RaisePropertyChangedEvent("Logtext");
                    }

                }
                
            });
        }

        /// <summary>
        /// Hours as text, converted by TimeSpanFromString only when RunAction is called.
        /// </summary>
        public String WorkingHours { get; set; }


    }
}
