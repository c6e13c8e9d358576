/*
 * Registration tab that lets the employee post a clock registration, optionally with a reason, or
 * a cost centre registration, both asynchronously. Both commands are created lazily and share one
 * completion handler that shows the success notification. Each resets its selection state right
 * after starting the request rather than after it finishes. The server clock shown is the
 * parent's.
 */
using System;
using System.Windows.Input;
using PRITANEX.Collections;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.WebTime.PersonalClient
{
    public class RegisterViewModel : ManualClientEmployeeViewModel
    {
        private Employee employee;
        private ICommand submitRegistration;
        private ICommand submitCostCentreRegistration;
        private PersonalClientViewModel parent;
        private bool costCentreIsSelected;

        public RegisterViewModel(PersonalClientViewModel parent, bool inheritWorker, Employee employee)
            : base(parent, inheritWorker, employee)
        {
            this.employee = employee;
            this.parent = parent;
        }

        private void OnSubmitRegistration(Identifier reasonIdentifier)
        {
            // The employee is referenced only by the inherited Id. With a null reason identifier
            // the registration is sent without a reason; otherwise the reason is referenced by
            // that identifier alone. The source marks it as a terminal registration named after
            // the application title.
            var registration = new Registration()
            {
                Employee = new Employee()
                {
                    Id = new Identifier[] { Id }
                },
                Source = new RegistrationSource()
                {
                    Type = RegistrationSourceType.Terminal,
                    Name = SR.GetString("Text-ApplicationTitle")
                },
                Reason = reasonIdentifier != null ? new RegistrationReason()
                {
                    Id = new Identifier[] { reasonIdentifier }
                } : null
            };

            DoAsyncWork(() => BocifModel.Current.Registrations.Create(registration), OnRegistrationCompleted);

            // Deselect all registration reasons
            if (ReasonGroups != null)
            {
                // Deselection runs right after the request is started, so the reason groups are
                // cleared even if the registration later fails.
                foreach (RegistrationReasonGroupViewModel group in ReasonGroups)
                {
                    group.IsSelected = false;
                }
            }
        }

        private void OnSubmitCostCentreRegistration(Identifier resourceId)
        {
            // The cost centre is chosen by the resource membership id alone; no other field of the
            // membership is filled in.
            var costCentreRegistration = new CostCentreRegistration()
            {
                Employee = new Employee()
                {
                    Id = new Identifier[] { Id }
                },
                ResourceMembership = new ResourceMembership()
                {
                    Id=new Identifier[]{resourceId}
                }
            };

            DoAsyncWork(() => BocifModel.Current.CostCentreRegistration.Create(costCentreRegistration), OnRegistrationCompleted);

            // Cleared right after the request starts, raising CostCentreIsSelected for bound views
            // before the server answers.
            CostCentreIsSelected = false;
        }

        void OnRegistrationCompleted()
        {
            ViewService.GetService<INotificationService>().DisplayNotification(SR.GetString("Text-RegistrationSuccessful"));
        }

        /// <summary>
        /// Created on first access and then cached, so bindings always get the same command
        /// instance; its parameter is the reason identifier, which may be null.
        /// </summary>
        public override ICommand SubmitRegistration
        {
            get
            {
                if (submitRegistration == null)
                {
                    submitRegistration = new DelegateCommand<Identifier>(OnSubmitRegistration);
                }
                return submitRegistration;
            }
        }

        public override ICommand SubmitCostCentreRegistration
        {
            get
            {
                if (submitCostCentreRegistration == null)
                {
                    submitCostCentreRegistration = new DelegateCommand<Identifier>(OnSubmitCostCentreRegistration);
                }
                return submitCostCentreRegistration;
            }
        }

        public string Title
        {
            // Looked up on every read, so it follows the current localization settings.
            get { return SR.GetString("Text-Register"); }
        }

        /// <summary>
        /// Delegates to the parent, so this tab shows the same clock as the others.
        /// </summary>
        public ServerClockViewModel ServerClock
        {
            get
            {
                return parent.ServerClock;
            }
        }

        public bool CostCentreIsSelected
        {
            get { return costCentreIsSelected; }
            set
            {
                costCentreIsSelected = value;
                this.RaisePropertyChangedEvent("CostCentreIsSelected");
            }
        }

        public bool HasCostCentreLicence
        {
            get
            {
                // Read from the shared licence state on every access.
                return LicenseViewModel.Current.HasCostCentreReporting;
            }
            set
            {
                costCentreIsSelected = value;
                this.RaisePropertyChangedEvent("CostCentreIsSelected");
            }
        }


    }
}
