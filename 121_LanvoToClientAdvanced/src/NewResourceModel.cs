/*
 * Backs a modal dialog that creates an employee from one typed name, an employee number, and the
 * chosen contract and schedule. The name is split into first, middle and last parts on every
 * change. The save command, gated by IsValid, builds one employment with one primary membership in
 * the unit last reported by the view state and passes it to the employee service. When that call
 * completes, ResourceCreated is raised, the name and number fields are cleared, and the window is
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using PRITANEX.Localization;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced {
    public class NewResourceModel : ViewModel {

        /// <summary>
        /// Two accepted forms, "Last, First Middle" and "First Middle Last". For "Last, First
        /// Middle" the groups are last "Last", first "First" and mid "Middle". For "First Middle
        /// Last" the lazy middle group grows until the final word can end the string, giving first
        /// "First", mid "Middle" and last "Last". A single word such as "Solo" matches neither
        /// form, because the second needs whitespace after the first word.
        /// </summary>
        const string nameRegexPattern = @"^(?<last>[\w\s-]*),\s*(?<first>[\w-]+)\s*(?<mid>[\w\s-]*)?|(?<first>[\w-]+)\s+(?<mid>[\w\s-]*?)?\s*(?<last>[\w-]+)$";

        OrganizationResourceViewModel parent;
        ContractSelectorModel contracts;
        ScheduleSelectorModel schedules;
        SelectedOrganizationalUnit organizationalUnit;
        string name, employeeNumber;
        DateTime dueDate, minimumDueDate;
        string firstName, middleName, lastName;
        Window window;

        public ICommand SaveCommand { get; private set; }
        public event EventHandler ResourceCreated;

        public NewResourceModel(OrganizationResourceViewModel parent) : base(parent) {
            this.parent = parent;
            contracts = new ContractSelectorModel(this);
            contracts.SelectFirst();
            schedules = new ScheduleSelectorModel(this, true);
            schedules.SelectFirst();
            // The due date starts at today, so GetViewPeriod uses a dated period unless the date
            // is set to DateTime.MinValue.
            dueDate = DateTime.Today;
            SaveCommand = new DelegateCommand(OnSave, () => IsValid);
            // The unit is captured only from view-state changes. GetOrganizationalUnit and
            // GetSubsidiary read it during saving, so they expect one to have been received;
            // RefreshMinimumDueDate skips its lookup while none has.
            ViewState.RegisterOnChanged<SelectedOrganizationalUnit>((s, a) => organizationalUnit = a.NewValue);
        }

        ViewPeriod GetViewPeriod() {
            if (dueDate != DateTime.MinValue) {
                return new ViewPeriod(dueDate, null);
            } else {
                return new ViewPeriod(null, null);
            }
        }

        void OnSave() {
            Employee employee = new Employee() {
                Name = new EmployeeName() {
                    FirstName = firstName,
                    MiddleName = middleName,
                    LastName = lastName
                },
                EmployeeNumber = employeeNumber,
                Employments = new Employment[] { 
                    new Employment() {
                        // The employee number doubles as the employment number.
                        EmploymentNumber = employeeNumber,
                        Subsidiary = GetSubsidiary(),
                        Contract = GetContract(),
                        ResourceMemberships = new ResourceMembership[] {
                            new ResourceMembership() {
                                // The single membership is marked primary, with the selected
                                // attendance schedule and an empty hourly schedule as its
                                // supplement.
                                OrganizationalUnit = GetOrganizationalUnit(),
                                IsPrimary = true,
                                IsPrimarySpecified = true,
                                PlannedSchedule = new ResourcePlannedSchedule() {
                                    Attendance = new ScheduleCollection() {
                                        Item = schedules.Current.GetReference()
                                    },
                                    AttendanceSupplement = new ScheduleCollection() {
                                        Item = new HourlySchedule()
                                    }
                                }
                            }
                        }
                    }
                }
            };
            // Computed before the background work starts, so it reflects the due date at the
            // moment of saving.
            ViewPeriod viewPeriod = GetViewPeriod();
            DoAsyncWork(() => {
                BocifModel.Current.GetEmployeeService().CreateEmployee(OrganizationIdentifier.Default, null, employee, viewPeriod);
            }, () => {
                OnEndSave();
            });
        }

        void OnEndSave() {
            if (ResourceCreated != null) {
                ResourceCreated(this, EventArgs.Empty);
            }
            // Resetting Name to an empty string also clears the parsed first, middle and last
            // names through ParseName, ready for the next entry.
            Name = string.Empty;
            EmployeeNumber = string.Empty;
            if (window != null) {
                window.Close();
                window = null;
            }
        }

        public void Show() {
            schedules.Refresh();
            contracts.Refresh();
            RefreshMinimumDueDate();
            window = new NewResourceWindow();
            window.DataContext = this;
            window.ShowDialog();
        }

        OrganizationalUnit GetOrganizationalUnit() {
            return new OrganizationalUnit() {
                Id = new Identifier[] { 
                    new Identifier() { 
                        // The unit's id is sent as its string form in a single identifier.
                        Value = organizationalUnit.Id.ToString() 
                    } 
                }
            };
        }

        Subsidiary GetSubsidiary() {
            return new Subsidiary() { 
                Name = organizationalUnit.Subsidiary 
            };
        }

        Contract GetContract() {
            return new Contract() {
                Id = new Identifier[] { 
                    contracts.Current.Id 
                }
            };
        }

        public bool IsValid {
            get {
                // A name that did not parse, such as "Solo", leaves the last name empty, so saving
                // stays disabled until the name has at least two parts.
                return
                    !string.IsNullOrEmpty(firstName) &&
                    !string.IsNullOrEmpty(lastName) &&
                    !string.IsNullOrEmpty(employeeNumber) &&
                    Contracts.Current != null;
            }
        }

        public ContractSelectorModel Contracts {
            get {
                return contracts;
            }
        }

        public ScheduleSelectorModel Schedules { 
            get {
                return schedules;
            }
        }

        public string Name {
            get {
                return name;
            }
            set {
                name = value;
                ParseName();
                RaisePropertyChangedEvent("Name", "FirstName", "MiddleName", "LastName");
            }
        }

        /// <summary>
        /// On a failed match the whole text becomes the first name and the other parts are emptied,
        /// so no parts from earlier input remain.
        /// </summary>
        void ParseName() {
            var match = nameRegex.Match(name);
            if (match.Success) {
                firstName = match.Groups["first"].Value;
                middleName = match.Groups["mid"].Value;
                lastName = match.Groups["last"].Value;
            } else {
                firstName = name;
                middleName = string.Empty;
                lastName = string.Empty;
            }
        }

        static Regex nameRegex = new Regex(nameRegexPattern, RegexOptions.Compiled);

        public string FirstName {
            get {
                return firstName;
            }
        }

        public string MiddleName {
            get {
                return middleName;
            }
        }

        public string LastName {
            get {
                return lastName;
            }
        }

        public string EmployeeNumber {
            get {
                return employeeNumber;
            }
            set {
                employeeNumber = value;
                RaisePropertyChangedEvent("EmployeeNumber");
            }
        }

        /// <summary>
        /// Loads the unit over all time and uses the time of its creation event as the lower bound;
        /// a missing unit, history or creation event yields DateTime.MinValue. With no unit
        /// received, the previous minimum is kept. Setting the minimum leaves DueDate unchanged.
        /// </summary>
        void RefreshMinimumDueDate() {
            if (organizationalUnit != null) {
                Identifier[] id = organizationalUnit.Id.ToIdentifierArray();
                DoAsyncWork(() => {
                    return BocifModel.Current.GetOrganizationalUnitService().GetOrganizationalUnitsWithInclude(OrganizationIdentifier.Default, id, ViewPeriod.Always, string.Empty).FirstOrDefault();
                }, ou => MinimumDueDate = (ou != null && ou.History != null ? ou.History.Items.GetEventTime<HistoricCreateEvent>() : null).GetValueOrDefault(DateTime.MinValue));
            }
        }

        public DateTime DueDate {
            get {
                return dueDate;
            }
            set {
                dueDate = value;
                RaisePropertyChangedEvent("DueDate");
            }
        }

        public DateTime MinimumDueDate {
            get {
                return minimumDueDate;
            }
            set {
                minimumDueDate = value;
                RaisePropertyChangedEvent("MinimumDueDate");
            }
        }
    }
}
