/*
 * Drives a modal dialog that lists employees as selectable rows and registers the chosen ones in a
 * personnel ledger. SetEmployees supplies the rows. A row is enabled only when its employment is
 * in effect on StartDate, and changing StartDate re-evaluates every row. Saving creates one
 * open-ended registration, starting on StartDate under the ledger given by Id, for each row that
 * is both selected and enabled. When the save finishes, the view model raises
 * PersonnelLedgerRegistrationsCreated and closes the window that Show opened, so Id and the rows
 * must be set before Show.
 */
using System;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public class AddEmployeesPersonnelLedgerViewModel : ViewModel
    {
        private OrganizationPersonnelLedgerViewModel _parent;
        /// <summary>
        /// The handler registered in the constructor keeps this in step with the shared view state,
        /// and GetOrganizationalUnit reads it.
        /// </summary>
        private SelectedOrganizationalUnit _organizationalUnit;
        private string _name;
        /// <summary>
        /// Defaults to the date part of the current time at construction, not at the time the
        /// dialog is shown.
        /// </summary>
        private DateTime _startDate = DateTime.Now.Date;
        /// <summary>
        /// Show sets this and OnEndSave clears it, so completion closes only a window this view
        /// model opened.
        /// </summary>
        private System.Windows.Window _window;
        /// <summary>
        /// SetEmployees appends to this collection without clearing it.
        /// </summary>
        private readonly BulkObservableCollection<EmployeeListItem> _employees = new BulkObservableCollection<EmployeeListItem>();
        private bool _selectAll;

        public event EventHandler PersonnelLedgerRegistrationsCreated;
        public System.Windows.Input.ICommand SaveCommand { get; private set; }

        public AddEmployeesPersonnelLedgerViewModel(OrganizationPersonnelLedgerViewModel parent)
            : base(parent, false)
        {
            _parent = parent;
            this.SaveCommand = new DelegateCommand(this.OnSave, () => IsValid);
            ViewState.RegisterOnChanged<SelectedOrganizationalUnit>(delegate(object s, ViewStateChangedEventArgs<SelectedOrganizationalUnit> a)
            {
                this._organizationalUnit = a.NewValue;
            });
        }

        private void OnSave()
        {
            // OnEndSave is passed as the follow-up to DoSave; it raises the event and closes the
            // window.
            this.DoAsyncWork(() => this.DoSave(), this.OnEndSave);
        }

        private void DoSave()
        {
            foreach (EmployeeListItem employee in this._employees)
            {
                // A row selected earlier and then disabled by a StartDate change is skipped here,
                // even though IsSelected stays true.
                if (employee.IsSelected && employee.IsEnabled)
                {
                    PersonnelLedgerRegistration ledgerRegistration = new PersonnelLedgerRegistration();
                    // The start time is flagged as specified and the end time as not, so each
                    // registration is open-ended from StartDate.
                    ledgerRegistration.Time = this._startDate;
                    ledgerRegistration.TimeSpecified = true;
                    ledgerRegistration.EndTime = DateTime.MaxValue;
                    ledgerRegistration.EndTimeSpecified = false;
                    // The ledger identifier is the first element of the array made from this view
                    // model's Id.
                    ledgerRegistration.PersonnelLedgerId = this.Id.ToIdentifierArray().First();
                    ledgerRegistration.Employee = new Employee() 
                    { 
                        Id = employee.Id.ToIdentifierArray() 
                    };

                    // Makes one Create call per employee; if a call throws, the loop stops and
                    // later employees are not registered.
                    BocifModel.Current.PersonnelLedgerRegistration.Create(ledgerRegistration);
                }
            }
        }

        private void OnEndSave()
        {
            if (PersonnelLedgerRegistrationsCreated != null)
            {
                PersonnelLedgerRegistrationsCreated(this, EventArgs.Empty);
            }
            if (_window != null)
            {
                _window.Close();
                _window = null;
            }
        }

        private OrganizationalUnit GetOrganizationalUnit()
        {
            OrganizationalUnit unit = new OrganizationalUnit();
            unit.Id = new Identifier[1];
            unit.Id[0] = new Identifier
            {
                Value = this._organizationalUnit.Id.ToString()
            };
            return unit;
        }

        public bool IsValid
        {
            get { return true; }
        }

        public void Reset()
        {
            // Clears the name and every row selection; SelectAll and StartDate keep their values.
            this.Name = "";
            foreach (EmployeeListItem employeeListItem in this._employees)
            {
                employeeListItem.IsSelected = false;
            }
        }

        public void Show()
        {
            _window = new AddEmployeesPersonnelLedgerWindow();
            _window.DataContext = this;
            // ShowDialog blocks until the window closes, which OnEndSave does after a save.
            _window.ShowDialog();
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChangedEvent("Name");
            }
        }

        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                // The field is set before the loop so that the rule below compares against the new
                // date.
                this._startDate = value;
                foreach (EmployeeListItem employee in this._employees)
                {
                    // A row is enabled when its employment has begun by StartDate and is deleted
                    // strictly after it; an unspecified bound is ignored. For example, an
                    // effective start on day 3 and a deletion on day 10 enable the row for start
                    // days 3 to 9 and disable it for day 2 or day 10.
                    employee.IsEnabled = (!employee.Employment.EffectiveStartDateSpecified || employee.Employment.EffectiveStartDate <= this.StartDate) && (!employee.Employment.DeletedSpecified || employee.Employment.Deleted > this.StartDate);
                }
                RaisePropertyChangedEvent("StartDate");
            }
        }

        public BulkObservableCollection<EmployeeListItem> Employees
        {
            get
            {
                return this._employees;
            }
        }

        public void SetEmployees(BulkObservableCollection<ResourceListModel> employees)
        {
            // Rows are ordered by last name and get the same enablement rule as the StartDate
            // setter.
            foreach (ResourceListModel employee in employees.OrderBy(g => g.LastName))
            {
                EmployeeListItem item = new EmployeeListItem(this, employee);
                item.IsEnabled = (!employee.Employment.EffectiveStartDateSpecified || employee.Employment.EffectiveStartDate <= this.StartDate) && (!employee.Employment.DeletedSpecified || employee.Employment.Deleted > this.StartDate);
                this._employees.Add(item);
            }
        }

        public bool SelectAll
        {
            get
            {
                return this._selectAll;
            }
            set
            {
                this._selectAll = value;
                foreach (EmployeeListItem employee in this._employees)
                {
                    // Disabled rows keep whatever selection they had.
                    if (employee.IsEnabled)
                    {
                        employee.IsSelected = this._selectAll;
                    }
                }
                RaisePropertyChangedEvent("SelectAll");
            }
        }

        public int Id
        {
            get;
            set;
        }

    }

    /// <summary>
    /// One selectable row wrapping an employee's id and employment; the names and number are read
    /// live from the employment.
    /// </summary>
    public class EmployeeListItem : ViewModel
    {
        public EmployeeListItem(ViewModel parent, ResourceListModel employee) : base(parent)
        {
            this.id = employee.EmployeeId;
            this.employment = employee.Employment;
            this.isSelected = false;
            this.isEnabled = true;
        }

        public string LastName
        {
            get
            {
                return this.employment.Employee.Name.LastName;
            }
        }

        public string FirstNames
        {
            get
            {
                // A middle name M and first name F give "M F"; with no middle name, only F is
                // returned.
                if (String.IsNullOrEmpty(this.employment.Employee.Name.MiddleName))
                {
                    return this.employment.Employee.Name.FirstName;
                }
                return this.employment.Employee.Name.MiddleName + " " + this.employment.Employee.Name.FirstName;
            }
        }

        public string EmployeeNumber
        {
            get
            {
                return this.employment.Employee.EmployeeNumber;
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                // Raises a change only when the value actually changes, whereas IsEnabled raises
                // on every set.
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    RaisePropertyChangedEvent("IsSelected");
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                this.isEnabled = value;
                RaisePropertyChangedEvent("IsEnabled");
            }
        }

        public Employment Employment
        {
            get
            {
                return this.employment;
            }
        }

        public int Id
        {
            get
            {
                return this.id;
            }
        }

        private int id;
        private Employment employment;
        private bool isSelected;
        private bool isEnabled;
    }
}
