/*
 * Bulk action that creates one clock registration of the chosen type for each selected employee at
 * the chosen date and time. The type is read on the calling thread. The registrations are then
 * created in background work, and each success or error is appended to the shared log. A failed
 * create for one employee is logged and the loop continues with the rest.
 */
#region using

using System;
using M3.Presentation;
using M3.Presentation.ViewModel;
using PRITANEX.Collections;
using PRITANEX.Localization;
using System.Windows.Controls;
using LanvoTo.WebTime.Bocif;
using System.Windows;
using LanvoTo.WebTime.ViewModels;
using Identifier = LanvoTo.WebTime.Bocif.Identifier;
using Registration = LanvoTo.WebTime.Bocif.Registration;
using System.Runtime.CompilerServices;
using LanvoTo.WebTime.DataModels;

#endregion

namespace LanvoTo.Client.Advanced
{
    public class TimeRegistrationViewModel:BaseActionViewModel
    {
        public TimeRegistrationViewModel(BulkActionViewModel parent)
            : base(parent)
        {
            // Defaults to today at 12:00.
            ActionDate = DateTime.Today;
            ActionTime = "12:00";
            RaisePropertyChangedEvent("RegistrationDate", "RegistrationTime");
        }

        public override void RunAction()
        {
            // Read before the background work starts, so it uses the type chosen at the moment of
            // the click. It throws if no type has been selected.
            string type = (string)SelectedRegistrationType.Tag;
            this.DoAsyncWork(() =>
                {
                    foreach (SimpleEmployeeViewModel simpleEmployee in SelectedEmployees)
                    {
                        // Time is ActionDate plus the parsed ActionTime, so today plus "12:00"
                        // gives today at noon. A malformed ActionTime throws while this object is
                        // built. That is outside the try, so the run ends for the remaining
                        // employees without a log line.
                        var reg = new Registration
                                          {
                                              Employee =
                                                  new LanvoTo.WebTime.Bocif.Employee
                                                      {Id = simpleEmployee.EmployeeId.ToIdentifierArray()},
                                              IsDeleted = false,
                                              IsDeletedSpecified = true,
                                              Type = ParseRegistrationType(type),
                                              TypeSpecified = true,
                                              Time = ActionDate.Add(TimeSpan.Parse(ActionTime)),
                                              TimeSpecified = true
                                          };
                        try
                        {
                            BocifModel.Current.Registrations.Create(reg);
                            LogText = LogText + string.Format("Registrering skapad för {0}", simpleEmployee.Name) + Environment.NewLine;
                            RaisePropertyChangedEvent("Logtext");
                        }
                        catch (Exception ex)
                        {
                            LogText = LogText + string.Format("Fel vid skapade av registrering för {0} Error:{1}", simpleEmployee.Name, ex.Message) + Environment.NewLine;
                            RaisePropertyChangedEvent("Logtext");
                            
                        }
                    }
                });
        }

        /// <summary>
        /// "0" maps to Step, "1" to Exit and "2" to Entry. Any other value, including null, also
        /// gives Entry.
        /// </summary>
        private RegistrationType ParseRegistrationType(string type)
        {
            switch (type)
            {
                case "0":
                    return RegistrationType.Step;
                case "1":
                    return RegistrationType.Exit;
                case "2":
                    return RegistrationType.Entry;
            }
            return RegistrationType.Entry;
        }

        // Announced, so the bulk actions' Kör is offered once it is chosen.
        public ComboBoxItem SelectedRegistrationType
        {
            get { return _selectedRegistrationType; }
            set { _selectedRegistrationType = value; RaisePropertyChangedEvent("SelectedRegistrationType"); }
        }
        private ComboBoxItem _selectedRegistrationType;
    }
}
