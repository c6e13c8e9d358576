using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;

using System.Windows.Input;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using M3.Presentation.ViewModel;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Media;

namespace LanvoTo.WebTime.ViewModels
{
    public class SimpleEmployeeViewModel : ViewModel
    {
        public SimpleEmployeeViewModel(Employee employee)
            : this(null, false, employee)
        {
         
        }
        public SimpleEmployeeViewModel(ViewModel parent, bool inheritWorker, Employee employee)
            : base(parent, inheritWorker)
        {
            this.employee = employee;
            ParseImage();
            ParseReasons();
            ParseCostCentres();
            ParseTimeBanks(employee);
        }
        public SimpleEmployeeViewModel(ViewModel parent, bool inheritWorker, Employee employee, RegistrationSourceType source)
            : base(parent, inheritWorker)
        {
            // Reason view models are built here, inside the base constructor, so
            // SubmitRegistration is read through its virtual override before any derived
            // constructor body has run. Each reason keeps whatever command that override returned
            // at this point.
            this.employee = employee;
            ParseImage();
            ParseReasons(source);
            ParseCostCentres();
            ParseTimeBanks(employee);
        }

        public void RefreshTimeBanks()
        {
            // The fetch runs through DoAsyncWork and the result is applied in the completion
            // callback, so TimeBanks is replaced only once the new balances have arrived.
            DoAsyncWork<Employee>(() =>
                {
                    return BocifModel.Current.Employees.Get("!", ViewPeriod.UntilNow, "employment/resourcemembership/accountbalance/account");
                },
           e =>
           {
               ParseTimeBanks(e);
           });
        }
        /// <summary>
        /// These return null here. The terminal and manual variants differ only in the source
        /// passed to the reason view models.
        /// </summary>
        public virtual ICommand CancelRegistration { get { return null; } }
        public virtual ICommand SubmitRegistration { get { return null; } }
        public virtual ICommand SubmitCostCentreRegistration { get { return null; } }


        protected Employee Employee { get { return employee; } }


        public Identifier Id
        {
            // First throws when no identifier has a null Source.
            get { return employee.Id.Where(i => i.Source == null).First(); }
        }
        public ResourceMembership ResourceMembership
        {
            get
            {
                // Returns null when there are no memberships, but First on Employments still
                // throws when there is no employment.
                if(!employee.Employments.First().ResourceMemberships.Any())
                    return null;
                return employee.Employments.First().ResourceMemberships.First();
            }
        }
        public Identifier ResourceId
        {
            // Unlike ResourceMembership, this throws when there is no membership or no identifier
            // with a null Source.
            get { return employee.Employments.First().ResourceMemberships.First().Id.Where(i => i.Source == null).First(); }
        }
        public Identifier EmploymentId
        {
            get
            {
                // Null-safe at every level. Unlike Id, an empty Source counts as well as a null
                // one.
                if (Employee.Employments == null || !Employee.Employments.Any() || Employee.Employments.First().Id == null) return null;
                return Employee.Employments.First().Id.FirstOrDefault(i => string.IsNullOrEmpty(i.Source));
            }
        }
        private void ParseReasons()
        {
            if (!DesignHelper.InDesignMode && Employee.Employments.Any() && Employee.Employments.First().Contract != null)
            {
                // Only groups whose function is Reason and that have a non-empty Reason are shown,
                // ordered by contract Position. With no employment or no contract, reasons stays
                // null and ReasonGroups returns null.
                reasons =
                    Employee.Employments.First().Contract.RegistrationReasons.EmptyIfNull()
                    .Where(r => r.ReasonGroup != null && r.ReasonGroup.Function == RegistrationReasonGroupFunction.Reason
                                && r.ReasonGroup.Reason != null && r.ReasonGroup.Reason.Length > 0)
                    .OrderBy(c => c.Position)
                    .Select(c => new RegistrationReasonGroupViewModel(c.ReasonGroup, SubmitRegistration))
                    .ToList();

            }
        }
        private void ParseCostCentres()
        {
            if (!DesignHelper.InDesignMode && Employee.Employments.Any()
                && Employee.Employments.First().ResourceMemberships != null)
            {
                // One cost centre per resource membership, sorted by its ToString text. Each item
                // receives this view model and the current SubmitCostCentreRegistration command.
                costCentres = Employee.Employments.First().ResourceMemberships
                    .Select(r => new CostCentreViewModel(this, r, SubmitCostCentreRegistration))
                    .OrderBy(c => c.ToString())
                    .ToList();

            }
        }
        private void ParseReasons(RegistrationSourceType source)
        {
            if (!DesignHelper.InDesignMode && Employee.Employments.Any() && Employee.Employments.First().Contract != null)
            {
                reasons =
                    Employee.Employments.First().Contract.RegistrationReasons.EmptyIfNull()
                    .Where(r => r.ReasonGroup != null && r.ReasonGroup.Function == RegistrationReasonGroupFunction.Reason
                                && r.ReasonGroup.Reason != null && r.ReasonGroup.Reason.Length > 0)
                    .OrderBy(c => c.Position)
                    .Select(c => new RegistrationReasonGroupViewModel(c.ReasonGroup, SubmitRegistration, source))
                    .ToList();
            }
        }


        public String Name { get { return String.Format("{0} {1}", employee.Name.FirstName, employee.Name.LastName); } }
        public String FirstName { get { return employee.Name.FirstName; } }
        public String LastName { get { return employee.Name.LastName; } }
        public String EmployeeNumber { get { return employee.EmployeeNumber; } }

        public void ParseTimeBanks(Employee emp)
        {
            // In design mode the TimeBanks getter returns designer data, so nothing is parsed.
            if (!DesignHelper.InDesignMode)
                this.TimeBanks = TimeBankViewModel.Create(emp).ToList();
        }
        public String Signature { get { return employee.Signature; } }

        /// <summary>
        /// Any decode failure leaves image null, so a corrupt photo shows as no photo rather than
        /// breaking construction.
        /// </summary>
        private void ParseImage()
        {
            if (employee.Image != null && employee.Image.Image != null)
                try
                {
                    image = BitmapFrame.Create(new MemoryStream(employee.Image.Image));
                }
                catch { image = null; }
            else
                image = null;
        }
        public bool HasImage { get { return image != null; } }
        public ImageSource Image { get { return image; } }
        public ImageBrush ImageBrush 
        { 
            get 
            {
                if (HasImage)
                {
                    // A new brush is built on every read. Freezing makes it read-only and usable
                    // from other threads.
                    var brush = new ImageBrush(image);
                    brush.Stretch = Stretch.UniformToFill;
                    brush.Freeze();
                    return brush;
                }
                else
                    return null;
            }
        }

        public IEnumerable<RegistrationReasonGroupViewModel> ReasonGroups { get { return DesignHelper.InDesignMode ? RegistrationReasonGroupViewModel.GetDesignerData() : reasons; } }
        public IEnumerable<TimeBankViewModel> TimeBanks 
        {
            get
            {
                return DesignHelper.InDesignMode ? TimeBankViewModel.GetDesignerData() : timeBanks;
            }
            protected set
            {
                timeBanks = value;
                // HasTimeBanks is derived from timeBanks, so both names are raised or bindings to
                // HasTimeBanks would keep the old value.
                RaisePropertyChangedEvent("TimeBanks", "HasTimeBanks");
            }
        }
        public IEnumerable<CostCentreViewModel> CostCentres { get { return costCentres; } }
        /// <summary>
        /// A null list counts as no time banks.
        /// </summary>
        public bool HasTimeBanks { get { return timeBanks.EmptyIfNull().Any(); } }
        public bool HasCostCentres { get { return costCentres != null && costCentres.Any(); } }

        private IEnumerable<TimeBankViewModel> timeBanks;
        private List<RegistrationReasonGroupViewModel> reasons;
        private List<CostCentreViewModel> costCentres;

        private Employee employee;
        private ImageSource image = null;
    }

    public class TerminalClientEmployeeViewModel : SimpleEmployeeViewModel
    {
        public TerminalClientEmployeeViewModel(ViewModel parent, bool inheritWorker, Employee employee)
            : base(parent, inheritWorker, employee, RegistrationSourceType.TerminalClient)
        {
        }
    }

    public class ManualClientEmployeeViewModel : SimpleEmployeeViewModel
    {
        public ManualClientEmployeeViewModel(ViewModel parent, bool inheritWorker, Employee employee)
            : base(parent, inheritWorker, employee, RegistrationSourceType.ManualClient)
        {
        }
    }
}
