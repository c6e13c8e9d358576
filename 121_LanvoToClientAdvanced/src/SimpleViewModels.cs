/*
 * Lightweight display wrappers for the bulk-action views: a tree node for an organisational unit,
 * a selectable employee with its ids, and an account wrapper that exposes the id, the label and
 * the kind of account.
 */
namespace LanvoTo.Client.Advanced
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using PRITANEX.Localization;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;
    using MessageBox= System.Windows.MessageBox;

    public class SimpleOrganizationalUnitTreeViewModel
    {
        public SimpleOrganizationalUnitTreeViewModel()
        {
            Children = new List<object>();
        }

        public string Name { get; set; }

        /// <summary>
        /// Holds both child units and SimpleEmployeeViewModel entries, which is why it is typed as
        /// object.
        /// </summary>
        public List<object> Children { get; set; }

        public Visibility SelectButtonVisiblity
        {
            get
            {
                // Only direct children are checked, so a unit whose employees all sit in sub-units
                // still hides its select button.
                if (Children.OfType<SimpleEmployeeViewModel>().Any())
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }
    }

    public class SimpleEmployeeViewModel
    {
        public SimpleEmployeeViewModel(int employeeId, int employmentId, int resourcemembershipId,string name, string employeeNumber)
        {
            EmployeeId = employeeId;
            EmploymentId = employmentId;
            ResourcemembershipId = resourcemembershipId;
            // The display name joins name and number, for example "Name (1001)", while
            // EmployeeNumber still keeps the bare number.
            Name = string.Format("{0} ({1})", name, employeeNumber);
            EmployeeNumber = employeeNumber;
        }

        public int EmployeeId { get; set; }

        public int EmploymentId { get; set; }

        public int ResourcemembershipId { get; set; }

        public String Name { get; set; }

        public String EmployeeNumber { get; set; }
    }

    public class SimpleAccountViewModel
    {
        private Account _account;

        public SimpleAccountViewModel(Account account)
        {
            _account = account;
        }

        public int Id
        {
            get
            {
                // Exposes the account's internal integer id, the value that account balances are
                // matched against.
                return _account.Id.ToInternalInt().Value;
            }
        }

        public String Name
        {
            get
            {
                // The label is "Group - Name", so accounts with the same name in different groups
                // can be told apart.
                return _account.Group + " - " + _account.Name;
            }
        }

        /// <summary>
        /// Decided by the runtime type, and an account may be neither a time nor a unit account.
        /// </summary>
        public Boolean IsTimeAccount
        {
            get { return _account is TimeAccount; }
        }

        public Boolean IsUnitAccount
        {
            get { return _account is UnitAccount; }
        }
    }
}
