/*
 * Loads and shows the details of the employee chosen in the shared view state, once a salary
 * period is also known. A change of employee or period, the refresh command, or a finished edit
 * calls OnRefresh, which asks the employee service for the employee asynchronously. The reply goes
 * to OnEmployeeLoaded. A reply for an employee who is no longer selected is dropped. An empty
 * reply for the current view period triggers one retry over the unrestricted period. A loaded
 * employee rebuilds every child view model and attaches save handlers to the editable ones. No
 * employee, or an employee with no employments, clears them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Context model for organization employee detail view.
    /// </summary>
    public class OrganizationEmployeeDetailViewModel : ViewModel
    {
        private DateTime? periodStart;
        /// <summary>
        /// Only whether periodStart and periodEnd have a value is used, to gate CanRefresh. The
        /// query itself sends a ViewPeriod and not these dates.
        /// </summary>
        private DateTime? periodEnd;
        private int? selectedEmployeeId;
        private EmployeeViewModel employee;
        private EmployeePeriodViewModel employeePeriod;
        private EmployeeLoginViewModel employeeLogin;
        private List<EmploymentViewModel> employments;
        private ResourceMembershipViewModel primaryResourceMembership;
        private SecondaryResourceMembershipCollectionViewModel secondaryResourceMemberships;
        private PermissionCollectionViewModel permissions;
        private OnCallPeriodViewModel onCall;
        private EmployeePersonalInformationViewModel personalInformation;
        private EmployeeContactInformationViewModel contactInformation;
        /// <summary>
        /// Starts true and is set to true again whenever the selected employee changes. It goes
        /// back to false only after an employee has loaded. While it is true, the query adds a flag
        /// that depends on whether CurrentEmployee's id differs from the selection.
        /// </summary>
        private bool isEmployeeIdDirty = true;
        /// <summary>
        /// Command executed when the person service should be reinitialized
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructs a new organization employee detail view model.
        /// </summary>
        /// <param name="parent">The parent of the employee detail view</param>
        public OrganizationEmployeeDetailViewModel(ViewModel parent) :
            base(parent)
        {
            // The command runs the same refresh as the view state handlers. Its can-execute check
            // uses CanRefresh, so it stays disabled until an employee and both period bounds are
            // known.
            RefreshCommand = new DelegateCommand(() => OnRefresh(true), () => CanRefresh);
            ViewState.RegisterOnChanged<SalaryPeriodInterval>(OnSalaryPeriodChanged);
            ViewState.RegisterOnChanged<SelectedEmployeeChangedMessage>(OnSelectedEmployeeChanged);
        }

        /// <summary>
        /// Set salary period from message sent via system-wide view state
        /// storage
        /// </summary>
        /// <param name="sender">The sender of the message</param>
        /// <param name="args">The message</param>
        private void OnSalaryPeriodChanged(object sender, ViewStateChangedEventArgs<SalaryPeriodInterval> args)
        {
            // Both bounds come from the message. Refreshing here keeps the details in step with
            // the newly chosen period, or clears them if no employee is selected yet.
            periodStart = args.NewValue.Start;
            periodEnd = args.NewValue.End;
            OnRefresh(true);
        }

        private void OnSelectedEmployeeChanged(object sender, ViewStateChangedEventArgs<SelectedEmployeeChangedMessage> args)
        {
            selectedEmployeeId = args.NewValue.EmployeeId;
            // Marks the id dirty before refreshing so that the query can tell the request is for a
            // newly selected employee.
            isEmployeeIdDirty = true;
            OnRefresh(true);
        }
        
        private void OnRefresh(bool onViewPeriodNow)
        {
            if (CanRefresh)
            {
                // Reading Value is safe only because CanRefresh has just confirmed an employee is
                // selected. The copy is kept so that the reply can later be matched against the
                // selection at the time the reply arrives.
                var queriedId = selectedEmployeeId.Value;
                // The numeric id is sent as its decimal string, so employee 42 becomes the
                // identifier value "42".
                var employeeIdentifier = new EmployeeIdentifier { ItemElementName = EmployeeIdentifierType.Id, Item = new Identifier { Value = selectedEmployeeId.Value.ToString() } };
                // True asks for data valid now. False, used only by the retry in OnEmployeeLoaded,
                // asks for all time.
                var viewPeriod = onViewPeriodNow ? ViewPeriod.Now : ViewPeriod.Always;

                // Runs the service call off the UI thread and handles the result in the callback.
                // If the reply is empty on the unrestricted retry, the models are cleared only
                // when the same employee is still selected. Otherwise the first employee, or null,
                // goes to OnEmployeeLoaded, which drops stale replies and may retry.
                DoAsyncWork<Employee[]>(
                    () => BocifModel.Current.GetEmployeeService().GetEmployeesWithInclude(OrganizationIdentifier.Default,
                                                                                          new[] { employeeIdentifier },
                                                                                          viewPeriod,
                                                                                          "employment/contract|employment/resourcemembership/organizationalunit|employment/resourcemembership/plannedschedule|employment/resourcemembership/rightsgroup|permission/organizationalunit|employeeimage", isEmployeeIdDirty && CurrentEmployee.Id != null && !((object)CurrentEmployee.Id).ToString().Equals(selectedEmployeeId.Value.ToString())),
                    emps => { var first = emps.FirstOrDefault(); if (first != null || onViewPeriodNow) OnEmployeeLoaded(first, queriedId); else if (selectedEmployeeId == queriedId) ClearModels(); }
                );
            }
            else
            {
               
                // With no employee or no period, any previously shown details are removed rather
                // than left showing an old employee.
                ClearModels();
            }
        }
        
        private bool CanRefresh
        {
            get
            {
                // All three values are needed. Until a salary period message has arrived,
                // selecting an employee shows nothing.
                return selectedEmployeeId.HasValue && periodStart.HasValue && periodEnd.HasValue;
            }
        }

        
        private void OnEmployeeLoaded(Employee emp, int queriedId)
        {
            // Drops replies that are out of date. If employee 5 is requested and employee 7 is
            // selected before the reply arrives, the reply for 5 carries queriedId 5, which is not
            // 7, so it is ignored.
            if(selectedEmployeeId != queriedId || selectedEmployeeId==null)
                return;

            if (emp == null)
            {
                // The retry passes false, which asks for the unrestricted period. If that also
                // returns nothing, the models are cleared instead of retrying again.
                OnRefresh(false);
                return;
            }
            // Any non-null reply clears the dirty flag, including one that is then cleared below
            // because it has no employments.
            isEmployeeIdDirty = false;
            if (emp != null && emp.Employments != null && emp.Employments.Any())
            {
                var employeeId = emp.Id.ToInternalIdentifier();
                // Membership, secondary, and on-call models are built from the first employment in
                // the order the service returned them. That may differ from the
                // FromDate-descending order used for the Employments list.
                var employment = emp.Employments.First();
                Employee = new EmployeeViewModel(this, employeeId, emp);
                EmployeePeriod = new EmployeePeriodViewModel(this, employeeId, emp);
                EmployeeLogin = new EmployeeLoginViewModel(this, employeeId, emp.Login);
                PersonalInformation = new EmployeePersonalInformationViewModel(this, employeeId, emp.PersonalInformation, emp.Image);
                ContactInformation = new EmployeeContactInformationViewModel(this, employeeId, emp.ContactInformation);
                // The newest employment comes first, sorted by FromDate descending.
                Employments = emp.Employments
                                    .Select(e => new EmploymentViewModel(this, e))
                                    .OrderByDescending(e => e.FromDate)
                                    .ToList();
                // Only a membership that both marks IsPrimary as specified and sets it to true
                // counts as primary. If none does, PrimaryResourceMembership is null and saves
                // send no time correction update.
                var primaryMemberships = employment.ResourceMemberships.FirstOrDefault(r => r.IsPrimarySpecified && r.IsPrimary);
                PrimaryResourceMembership = primaryMemberships != null
                                                ? new ResourceMembershipViewModel(this, primaryMemberships, employment)
                                                : null;
                SecondaryResourceMemberships = new SecondaryResourceMembershipCollectionViewModel(this, employment, employment.ResourceMemberships);
                Permissions = new PermissionCollectionViewModel(this, employeeId, emp.Permissions);
                OnCall = new OnCallPeriodViewModel(this, employeeId, emp, employment, employment.ResourceMemberships);

                // Collects the models whose edits can trigger a reload. These are the employee,
                // the employee period, each employment, the primary membership, the secondary
                // items, and on-call. OfType drops nulls and models that are not editable. Login,
                // personal, contact, and permission models get no handler here.
                RegisterSaveEvents(new IEditableViewModel[] { Employee, EmployeePeriod }
                                            .Concat(Employments.OfType<IEditableViewModel>())
                                            .Concat(new[] { PrimaryResourceMembership }.OfType<IEditableViewModel>())
                                            .Concat(SecondaryResourceMemberships.OfType<IEditableViewModel>())
                                            .Concat(new[] { OnCall }.OfType<IEditableViewModel>()));
            }
            else
                ClearModels();
        }
        
        private void ClearModels()
        {
            // Setting each property through its setter raises a change notification for all ten,
            // so bound views empty themselves.
            Employee = null;
            EmployeePeriod = null;
            EmployeeLogin = null;
            PersonalInformation = null;
            ContactInformation = null;
            Employments = null;
            PrimaryResourceMembership = null;
            SecondaryResourceMemberships = null;
            Permissions = null;
            OnCall = null;
        }
    
        private void RegisterSaveEvents(IEnumerable<IEditableViewModel> models)
        {
            foreach (var editable in models)
            {
                // The handler is added on every load and never removed from older models. After a
                // save, the time correction view is told which primary membership changed and the
                // details are reloaded. When there is no primary membership, no time correction
                // update is sent.
                if (editable != null)
                    editable.EditingFinished += (s, a) => { if (primaryResourceMembership != null) ViewState.RaiseOnChanged(this, new TimeCorrectionUpdate(primaryResourceMembership.Id)); OnRefresh(true); };
            }
        }


        /// <summary>
        /// Employee view model
        /// </summary>
        public EmployeeViewModel Employee
        {
            get
            {
                return employee;
            }
            // Each private setter stores the new model and raises PropertyChanged under the
            // property name, which is how bound views learn about every reload or clear.
            private set
            {
                employee = value;
                RaisePropertyChangedEvent("Employee");
            }
        }
        
        /// <summary>
        /// Employee period view model
        /// </summary>
        public EmployeePeriodViewModel EmployeePeriod
        {
            get
            {
                return employeePeriod;
            }
            private set
            {
                employeePeriod = value;
                RaisePropertyChangedEvent("EmployeePeriod");
            }
        }

        /// <summary>
        /// Employee login view model
        /// </summary>
        public EmployeeLoginViewModel EmployeeLogin
        {
            get
            {
                return employeeLogin;
            }
            private set
            {
                employeeLogin = value;
                RaisePropertyChangedEvent("EmployeeLogin");
            }
        }

        /// <summary>
        /// Employee personal information view model
        /// </summary>
        public EmployeePersonalInformationViewModel PersonalInformation
        {
            get
            {
                return personalInformation;
            }
            private set
            {
                personalInformation = value;
                RaisePropertyChangedEvent("PersonalInformation");
            }
        }

        /// <summary>
        /// Employee contact information view model
        /// </summary>
        public EmployeeContactInformationViewModel ContactInformation
        {
            get
            {
                return contactInformation;
            }
            private set
            {
                contactInformation = value;
                RaisePropertyChangedEvent("ContactInformation");
            }
        }

        /// <summary>
        /// List of employments of the selected employee
        /// </summary>
        public List<EmploymentViewModel> Employments
        {
            get
            {
                return employments;
            }
            private set
            {
                employments = value;
                RaisePropertyChangedEvent("Employments");
            }
        }

        /// <summary>
        /// Primary resource membership of the selected employment
        /// </summary>
        public ResourceMembershipViewModel PrimaryResourceMembership
        {
            get
            {
                return primaryResourceMembership;
            }
            private set
            {
                primaryResourceMembership = value;
                RaisePropertyChangedEvent("PrimaryResourceMembership");
            }
        }

        /// <summary>
        /// Secondary resource memberships of the selected employment
        /// </summary>
        public SecondaryResourceMembershipCollectionViewModel SecondaryResourceMemberships
        {
            get
            {
                return secondaryResourceMemberships;
            }
            private set
            {
                secondaryResourceMemberships = value;
                RaisePropertyChangedEvent("SecondaryResourceMemberships");
            }
        }

        /// <summary>
        /// Employee permissions
        /// </summary>
        public PermissionCollectionViewModel Permissions
        {
            get
            {
                return permissions;
            }
            private set
            {
                permissions = value;
                RaisePropertyChangedEvent("Permissions");
            }
        }

        /// <summary>
        /// On-call periods for the first employment. Editing them also triggers the reload in
        /// RegisterSaveEvents.
        /// </summary>
        public OnCallPeriodViewModel OnCall
        {
            get
            {
                return onCall;
            }
            private set
            {
                onCall = value;
                RaisePropertyChangedEvent("OnCall");
            }
        }
    }
}
