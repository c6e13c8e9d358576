/*
 * Runs a three-step workflow whose steps must happen in order. Connecting creates the shared
 * BocifModel.Current and fills the unit combobox. Fetching loads into _employees, for the picked
 * dates, either every employee or those under the chosen unit, and these become the grid's rows.
 * Recalculating hands the ticked rows to RecalculatorHandler background workers. CalcComplete
 * forwards each completion they report to the UI thread for the current ResultWindow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif.Client;

namespace Recalculator
{

    public partial class MainWindow
    {
        /// <summary>
        /// Rows of the employee grid, set as its ItemsSource; Select All and the Recalculate filter
        /// both read IsSelected on these same objects.
        /// </summary>
        private List<RecalculatorEmployee> _employees;
        private bool _isAllSelected;
        /// <summary>
        /// Window opened by the latest Recalculate click; CalcComplete adds results to it.
        /// </summary>
        private ResultWindow _resultWindow;
        private List<OuUnit> _units;

        
        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            tbServiceUri.Text = "http://localhost:10003/webtime/rest/";
            tbUser.Text = "sysadm";
        }

        #region Buttonactions

        /// <summary>
        /// Connect to bocif
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConnectToBocif_OnClick(object sender, RoutedEventArgs e)
        {
            // Rebuilt on every click; the first entry's Id "-1" is what BtnGetEmployees_OnClick
            // treats as all units.
            _units = new List<OuUnit>() { new OuUnit() { Name = "Alla", Id = "-1"} };

            // Once the units have loaded, a second click neither signs in again nor reloads the
            // units; after a failed load the model is created again with the current credentials.
            if (BocifModel.Current == null || cbUnit.ItemsSource == null)
            {
                // new Uri throws on malformed text, and creating the model or reading units can
                // fail. Each failure only shows its message, and the button keeps its earlier
                // text.
                try
                {
                    //####### Skapa BOCIF-Model
                    BocifModel.Create(new BocifModelSettings
                    {
                        IdentificationType = IdentificationType.BasicAuthentication,
                        Password = tbpassword.Password,
                        Username = tbUser.Text,
                        Uri = new Uri(tbServiceUri.Text)
                    });

                    OrganizationalUnit[] ouUnits = BocifModel.Current.OrganizationalUnits.GetAll();
                    FlattenOuTree(ouUnits);

                    cbUnit.ItemsSource = _units;
                    cbUnit.IsEnabled = true;
                    cbUnit.SelectedIndex = 0;
                    
                    cbUnit.UpdateLayout();
                    
                    btnConnectToBocif.Content = "Connected";
                    btnConnectToBocif.Foreground = new SolidColorBrush(Colors.Green);
                    
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Flatten ou-tree for combobox
        /// </summary>
        /// <param name="unit"></param>
        private void FlattenOuTree(IEnumerable<OrganizationalUnit> unit)
        {
            foreach (OrganizationalUnit ou in unit)
            {
                // Pre-order walk: roots A (with subunits B and C) and D give A, B, C, D after the
                // first entry. The Id is kept as the text of the internal integer, like the "-1"
                // of the first entry.
                _units.Add(new OuUnit
                {
                    Name = ou.Name, 
                    Id = ou.Id.ToInternalInt().Value.ToString()
                });

                if (ou.SubUnits != null && ou.SubUnits.Any())
                {
                    FlattenOuTree(ou.SubUnits);
                }
            }
        }

        /// <summary>
        /// Flatten employee from ou-tree
        /// </summary>
        /// <param name="unit"></param>
        private void FlattenOuEmployees(IEnumerable<OrganizationalUnit> unit)
        {
            foreach (OrganizationalUnit ou in unit)
            {
                // One row per resource membership, so an employee with memberships in several
                // visited units is added once for each.
                foreach (ResourceMembership membership in ou.Resources)
                {
                    _employees.Add(new RecalculatorEmployee
                    {
                        Id = membership.Employment.Employee.Id.ToInternalInt().Value,
                        Name = membership.Employment.Employee.Name.LastName + ", " + membership.Employment.Employee.Name.FirstName,
                        IsSelected = false
                    });
                }

                if (ou.SubUnits != null && ou.SubUnits.Any())
                {
                    FlattenOuEmployees(ou.SubUnits);
                }
            }
        }

        /// <summary>
        /// Get employees from organization
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnGetEmployees_OnClick(object sender, RoutedEventArgs e)
        {
            var viewperiod = new ViewPeriod(dpStartDate.SelectedDate, dpEndDate.SelectedDate);
            // A start after the end only shows a message; _employees and the grid keep their
            // previous contents.
            if (viewperiod.Start > viewperiod.End)
            {
                MessageBox.Show("Fixa datumet..");
                return;
            }
            // SelectedValue is compared as a string with the "-1" Id of the first combobox entry.
            if ((string) cbUnit.SelectedValue == "-1")
            {
                // All employees in the view period, sorted by the "LastName, FirstName" text shown
                // in the grid.
                _employees =
                    BocifModel.Current.Employees.GetAll(viewperiod)
                              .Select(o => new RecalculatorEmployee()
                                  {
                                      Id = o.Id.ToInternalInt().Value,
                                      Name = o.Name.LastName+", "+o.Name.FirstName,
                                      IsSelected = false
                                  })
                              .OrderBy(o => o.Name)
                              .ToList();

                dgEmployees.ItemsSource = _employees;
            }
            else
            {
                _employees = new List<RecalculatorEmployee>();
                // The path names the membership, employment and employee chain that
                // FlattenOuEmployees reads from each unit.
                var ou = BocifModel.Current.OrganizationalUnits.Get((string) cbUnit.SelectedValue, viewperiod,
                                                                    "resourcemembership/employment/employee");
                FlattenOuEmployees(new[] {ou});
                _employees = _employees.OrderBy(o => o.Name).ToList();
                dgEmployees.ItemsSource = _employees;
            }
            // New rows start unticked, so the next Select All click ticks all of them.
            _isAllSelected = false;
        }

        /// <summary>
        /// Start recalculating selected employees
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRecalculate_OnClick(object sender, RoutedEventArgs e)
        {
            _resultWindow = new ResultWindow();
            _resultWindow.Show();

            var viewperiod = new ViewPeriod(dpStartDate.SelectedDate, dpEndDate.SelectedDate);
            // Only ticked rows are sent; with none ticked the single handler gets an empty list
            // and the window stays at zero.
            var employeesToCalc = _employees.Where(o => o.IsSelected).ToList();
            //Less than 10, dont do anything fancy
            if (employeesToCalc.Count() <= 10)
            {
                var handler = new RecalculatorHandler(employeesToCalc, viewperiod);
                // Subscribing before Start ensures no completion raised by the worker is missed.
                handler.EmployeeCalculated += (o, args) => CalcComplete(args.Employee);
                handler.Start();
            }
            else
            {
                // Each handler owns its own list and worker, so handlers that receive employees
                // run in parallel.
                var handlers = new List<RecalculatorHandler>();

                for (int i = 0; i < 5; i++)
                {
                    handlers.Add(new RecalculatorHandler
                                     {
                                         ViewPeriod = viewperiod
                                     });
                }

                int count = 0;
                // Each pass moves the first remaining employee to handlers[count] and advances
                // count, which wraps to 0 on reaching 4. With 11 employees, handlers 0 to 2 get
                // three each and handler 3 gets two.
                while (employeesToCalc.Any())
                {
                    if (count == 4)
                        count = 0;
                    handlers[count].EmployeesToRecalc.Add(employeesToCalc[0]);
                    employeesToCalc.Remove(employeesToCalc[0]);
                    count++;
                }

                foreach (var handler in handlers.Where(o => o.EmployeesToRecalc.Any()))
                {
                    handler.EmployeeCalculated += (o, args) => CalcComplete(args.Employee);
                    handler.Start();
                }
            }
        }

        /// <summary>
        /// Call this when an employee is calculated
        /// </summary>
        /// <param name="employee"></param>
        private void CalcComplete(RecalculatorEmployee employee)
        {
            // Handlers raise completions on worker threads; BeginInvoke queues the window update
            // on the UI thread without making the worker wait.
            Dispatcher.BeginInvoke((Action) (() => _resultWindow.AddEmployee(employee)));
        }


        /// <summary>
        /// Select or deselect all employees in the grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSelectAll_OnClick(object sender, RoutedEventArgs e)
        {
            // Sets every row to the opposite of the stored toggle state, regardless of each row's
            // current value.
            if (_isAllSelected)
            {
                foreach (RecalculatorEmployee em in _employees)
                {
                    em.IsSelected = false;
                }
                _isAllSelected = false;
            }
            else
            {
                foreach (RecalculatorEmployee em in _employees)
                {
                    em.IsSelected = true;
                }
                _isAllSelected = true;
            }
            // RecalculatorEmployee raises no change notifications, so the grid only shows the new
            // IsSelected values after this refresh.
            dgEmployees.Items.Refresh();
        }
        #endregion
    }
}
