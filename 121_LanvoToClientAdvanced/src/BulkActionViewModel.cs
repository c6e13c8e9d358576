/*
 * Drives the bulk-change screen. It loads organizational units with their employees in the
 * background and builds them into a tree. The user adds employees to SelectedEmployees one at a
 * time or a whole unit at once, and removes them one at a time. Choosing an action type creates
 * the matching BaseActionViewModel subclass. The run command hands off to that object, which reads
 * the selected employees back through its parent.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation;
using M3.Presentation.ViewModel;
using PRITANEX.Collections;
using PRITANEX.Localization;
using System.Windows.Controls;
using LanvoTo.WebTime.Bocif;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;

#endregion

namespace LanvoTo.Client.Advanced
{
    public class BulkActionViewModel : ViewModel
    {
        /// <summary>
        /// Stays null until the background load finishes, so OrganizationalUnits returns null for
        /// the first moments the screen is shown.
        /// </summary>
        private List<object> _organizationalUnits;
        private ComboBoxItem _actionType;

        public BulkActionViewModel(ViewModel parent)
            : base(parent)
        {
            SelectedEmployees = new ObservableCollection<SimpleEmployeeViewModel>();

            SelectUnitEmployeesCommand = new DelegateCommand<SimpleOrganizationalUnitTreeViewModel>(OnSelectUnitEmployees);
            SelectEmployeeCommand = new DelegateCommand<SimpleEmployeeViewModel>(OnSelectEmployee);
            RemoveEmployeeCommand = new DelegateCommand<SimpleEmployeeViewModel>(OnRemoveEmployee);
            RunActionCommand = new DelegateCommand(OnRunAction);

            // The first delegate fetches the units along the given expansion path and the second
            // one receives its result. The tree is built from that result, and the change is then
            // announced so the bound tree view reloads.
            this.DoAsyncWork(() => BocifModel.Current.OrganizationalUnits.GetAll(ViewPeriod.Now, "resourcemembership/employment/employee"),
                (result) =>
                {
                    _organizationalUnits = CreateOuTree(result);
                    RaisePropertyChangedEvent("OrganizationalUnits");
                });
        }

        private void OnRunAction()
        {
            // If no action type has been chosen yet, running does nothing.
            if (ActionTypeViewModel != null)
                ActionTypeViewModel.RunAction();
        }


        private void OnRemoveEmployee(SimpleEmployeeViewModel emp)
        {
            SelectedEmployees.Remove(emp);
        }

        private void OnSelectEmployee(SimpleEmployeeViewModel emp)
        {
            // The Contains check stops the same employee from being listed twice when it is picked
            // again.
            if (!SelectedEmployees.Contains(emp))
                SelectedEmployees.Add(emp);
        }

        private void OnSelectUnitEmployees(SimpleOrganizationalUnitTreeViewModel unit)
        {

            // OfType keeps only direct employee children and skips sub-unit nodes. Selecting a
            // unit therefore does not add employees of its sub-units.
            foreach (var emp in unit.Children.OfType<SimpleEmployeeViewModel>())
            {
                if (!SelectedEmployees.Contains(emp))
                    SelectedEmployees.Add(emp);
            }

            RaisePropertyChangedEvent("SelectedEmployees");
        }

        /// <summary>
        /// Recursive. Each unit node gets its primary-membership employees first, then one child
        /// node per sub-unit. For example, unit A with two primary employees and sub-unit B gives
        /// A.Children = [e1, e2, B]. Resources without an Employment, or that are not primary, are
        /// left out.
        /// </summary>
        private List<object> CreateOuTree(IEnumerable<OrganizationalUnit> organizationalUnits)
        {
            List<object> ouList = new List<object>();
            foreach (OrganizationalUnit ou in organizationalUnits)
            {
                SimpleOrganizationalUnitTreeViewModel SOUTVM = new SimpleOrganizationalUnitTreeViewModel();
                SOUTVM.Name = ou.Name;
                SOUTVM.Children.AddRange(ou.Resources.Where(o => o.Employment != null && o.IsPrimary).Select(o => new SimpleEmployeeViewModel(o.Employment.Employee.Id.ToInternalInt().Value, o.Employment.Id.ToInternalInt().Value,o.Id.ToInternalInt().Value, o.Employment.Employee.Name.Format(), o.Employment.Employee.EmployeeNumber)));

                if (ou.SubUnits != null && ou.SubUnits.Any())
                    SOUTVM.Children.AddRange(CreateOuTree(ou.SubUnits));

                ouList.Add(SOUTVM);
            }
            return ouList;
        }

        public string Name
        {
            get { return "Massändringar"; }
        }

        public List<object> OrganizationalUnits
        {
            get { return _organizationalUnits; }
        }

        public ComboBoxItem ActionType
        {
            get
            {
                return _actionType;
            }
            set
            {
                _actionType = value;
                // The tags "0" to "3" map to time registration, manual transaction, initial
                // account value and weekly working hours. Any other tag, including a null Tag,
                // falls back to time registration. The value itself must not be null, because Tag
                // is read from it. Each selection creates a new action object, so entries and the
                // log from the previous action are dropped.
                switch ((string)_actionType.Tag)
                {
                    case "0":
                        ActionTypeViewModel = new TimeRegistrationViewModel(this);
                        break;
                    case "1":
                        ActionTypeViewModel = new ManualTransactionViewModel(this);
                        break;
                    case "2":
                        ActionTypeViewModel = new InitialAccountValueViewModel(this);
                        break;
                    case "3":
                        ActionTypeViewModel = new WeeklyWorkingHoursViewModel(this);
                        break;
                    default:
                        ActionTypeViewModel = new TimeRegistrationViewModel(this);
                        break;
                }

                RaisePropertyChangedEvent("ActionTypeViewModel");
            }
        }

        /// <summary>
        /// The setter raises no notification. Changes reach the UI through the ActionType setter,
        /// which raises "ActionTypeViewModel".
        /// </summary>
        public BaseActionViewModel ActionTypeViewModel { get; set; }
        /// <summary>
        /// The same collection is read by every action through
        /// BaseActionViewModel.SelectedEmployees.
        /// </summary>
        public ObservableCollection<SimpleEmployeeViewModel> SelectedEmployees { get; set; }

        public ICommand SelectUnitEmployeesCommand { get; set; }
        public ICommand SelectEmployeeCommand { get; set; }
        public ICommand RemoveEmployeeCommand { get; set; }
        public ICommand RunActionCommand { get; set; }
    }
}
