/*
 * Drives time registration for the signed-in employee. The constructor starts a lookup of the
 * current employee; once an id returns, OnRefresh fetches that employee with the contract's reason
 * groups and rebuilds groups. Reasons then lists an in/out entry followed by those groups.
 * RegisterCommand turns the chosen IRegistrationReasonSource into a Registration sent to the
 * registration service, then announces the change through ViewState.
 */
namespace LanvoTo.Client.Advanced {
    using System; 
    using System.Collections.Generic;
    using System.Linq; 
    using System.Windows.Input;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;


    public class RegistrationViewModel : ViewModel {

        /// <summary>
        /// Null until the current-employee lookup returns an id; it gates OnRefresh and Reasons.
        /// </summary>
        private int? employeeId;
        private List<RegistrationReasonGroupViewModel> groups = new List<RegistrationReasonGroupViewModel>();


        public RegistrationViewModel(ViewModel parent) : base(parent) {
            RegisterCommand = new DelegateCommand<IRegistrationReasonSource>(OnRegister);

            OnGetEmployeeNumber();
        }
        
        private void OnGetEmployeeNumber() {
            // Identifies the employee by the CurrentEmployee kind instead of by a number.
            var employeeIdentifier = new EmployeeIdentifier { ItemElementName = EmployeeIdentifierType.CurrentEmployee, Item = new object() };
            DoAsyncWork(
                () => BocifModel.Current.GetEmployeeService().GetEmployeesWithInclude(OrganizationIdentifier.Default, new[] { employeeIdentifier }, ViewPeriod.Now, null).FirstOrDefault(),
                (e) => {
                    // No employee, or an id that converts to null, leaves employeeId unset, so no
                    // refresh runs.
                    if (e != null) {
                        employeeId = e.Id.ToInternalInt();
                        if (employeeId != null) {
                            OnRefresh();
                        }
                    }
                });
        }

        /// <summary>
        /// Does nothing before employeeId is known; the include path asks for employment, contract,
        /// contract reason, reason group and reason in one call.
        /// </summary>
        public void OnRefresh() {
            if (employeeId != null) { 
                DoAsyncWork(
                    () => BocifModel.Current.GetEmployeeService().GetEmployeesWithInclude(OrganizationIdentifier.Default, new[] { new EmployeeIdentifier { Item = employeeId.ToIdentifier(), ItemElementName=EmployeeIdentifierType.Id } }, ViewPeriod.Now, "employment/contract/contractreason/registrationreasongroup/registrationreason"), 
                    (e) => OnRefreshComplete(e.FirstOrDefault())
                );
            }
        }

        private void OnRefreshComplete(Employee employee) {
            // Any missing link, such as an empty Employments list, leaves groups as it was and
            // raises no change; only the first employment's contract is read.
            if (employee != null && employee.Employments != null && employee.Employments.Any() && employee.Employments.First().Contract != null && employee.Employments.First().Contract.RegistrationReasons != null) {
                // Sorts by the contract entry's Position, then drops entries whose group is
                // missing or is not a Registration group.
                this.groups = employee.Employments.First().Contract.RegistrationReasons.OrderBy(r => r.Position).Where(r => r.ReasonGroup != null && r.ReasonGroup.Function == RegistrationReasonGroupFunction.Registration).Select(r => new RegistrationReasonGroupViewModel(this, r.ReasonGroup)).ToList();
                // Reasons is computed on each read, so the view picks up the new groups only on
                // this notification.
                RaisePropertyChangedEvent("Reasons");
            }

        }
        

        private void OnRegister(IRegistrationReasonSource source) {
            // The in/out entry supplies a null Reason; the source type marks the registration as
            // made from the application.
            var registration = new Registration {
                Employee = new Employee { Id = employeeId.ToIdentifierArray() },
                Reason = source.RegistrationReason,
                Source = new RegistrationSource { Type = RegistrationSourceType.Application }
            };

            DoAsyncWork(() => BocifModel.Current.GetRegistrationService().CreateRegistration(OrganizationIdentifier.Default, null, registration, ViewPeriod.Now), OnRegistrationComplete);
        }

        /// <summary>
        /// Sends a TimeCorrectionUpdate with no payload so ViewState listeners learn a registration
        /// was created.
        /// </summary>
        private void OnRegistrationComplete() {
            ViewState.RaiseOnChanged(this, new TimeCorrectionUpdate(null));
        }

        public IEnumerable<object> Reasons {
            get {
                // Groups are only listed after the id is known; until a refresh finds the
                // contract's reason groups, only the in/out entry is listed.
                if (employeeId != null) {
                    yield return new InOutRegistrationReasonViewModel(this);
                    foreach (var group in this.groups) {
                        yield return group;
                    }
                }
            }
        }
        
        public ICommand RegisterCommand { get; private set; }

    }
}
