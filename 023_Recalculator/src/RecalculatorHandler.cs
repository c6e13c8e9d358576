/*
 * Recalculates a batch of employees on a BackgroundWorker thread, one service update at a time
 * through the shared BocifModel.Current. With the parameterless constructor, the caller fills
 * EmployeesToRecalc and sets ViewPeriod before calling Start. Each employee gets up to five
 * identical update attempts. EmployeeCalculated fires on the worker thread after each attempt that
 * succeeds. An employee whose attempts all fail is skipped without notice.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace Recalculator
{
    /// <summary>
    /// Signature of EmployeeCalculated; e.Employee is the row just recalculated.
    /// </summary>
    public delegate void EmployeeCalculatedEventHandler(object sender, EmployeeCalculatedEventArgs e);

    public class RecalculatorHandler
    {
        /// <summary>
        /// With the two-argument constructor this is the caller's own list object; DoWork
        /// enumerates it, so it must not change while the worker runs.
        /// </summary>
        private List<RecalculatorEmployee> _employeesToRecalc;
        private BackgroundWorker _worker;
        private ViewPeriod _viewPeriod;

        /// <summary>
        /// Event when employee is calculated
        /// </summary>
        public event EmployeeCalculatedEventHandler EmployeeCalculated;

        /// <summary>
        /// Empty list and no view period yet; both must be supplied before Start.
        /// </summary>
        public RecalculatorHandler()
        {
            _employeesToRecalc = new List<RecalculatorEmployee>();
            _worker = new BackgroundWorker();
            _worker.DoWork += _worker_DoWork;

        }

        public RecalculatorHandler(List<RecalculatorEmployee> employeesToRecalc, ViewPeriod viewPeriod)
        {
            _employeesToRecalc = employeesToRecalc;
            _viewPeriod = viewPeriod;
            _worker = new BackgroundWorker();
            _worker.DoWork += _worker_DoWork;
        }

        #region Publicmethods
        /// <summary>
        /// Start calculating employees
        /// </summary>
        public void Start()
        {
            // RunWorkerAsync throws InvalidOperationException while this worker is still busy, so
            // a handler is started once per run; DoWork then runs on a thread-pool thread.
            _worker.RunWorkerAsync();
        }

        
        #endregion

        
        
        #region Privatemethods

        /// <summary>
        /// Do worker with update calls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Employees are updated strictly in list order, each request finishing before the next
            // starts.
            foreach (var empl in _employeesToRecalc)
            {
                try
                {
                    // The request carries only the Id, its text form, the handler's view period
                    // and the parameter recalculate=true.
                    BocifModel.Current.Employees.Update(new Employee
                                                            {
                                                                Id = empl.Id.ToIdentifierArray()
                                                            }, empl.Id.ToString(),
                                                        _viewPeriod, new Dictionary<string, string> {{"recalculate", "true"}});

                    // Raised on the worker thread; subscribers must marshal UI work themselves, as
                    // MainWindow.CalcComplete does.
                    EmployeeCalculated(this, new EmployeeCalculatedEventArgs()
                    {
                        Employee = empl
                    });
                }
                catch 
                {
                    // Any exception leads to the next identical attempt; the nesting allows five
                    // attempts per employee in total.
                    try
                    {
                        BocifModel.Current.Employees.Update(new Employee
                        {
                            Id = empl.Id.ToIdentifierArray()
                        }, empl.Id.ToString(),
                                                        _viewPeriod, new Dictionary<string, string> { { "recalculate", "true" } });

                        EmployeeCalculated(this, new EmployeeCalculatedEventArgs()
                        {
                            Employee = empl
                        });
                        // The one-second pause follows only a successful retry, never the first
                        // attempt or a failure.
                        Thread.Sleep(1000);
                    }
                    catch 
                    {
                        try
                        {
                            BocifModel.Current.Employees.Update(new Employee
                            {
                                Id = empl.Id.ToIdentifierArray()
                            }, empl.Id.ToString(),
                                                            _viewPeriod, new Dictionary<string, string> { { "recalculate", "true" } });

                            EmployeeCalculated(this, new EmployeeCalculatedEventArgs()
                            {
                                Employee = empl
                            });
                            Thread.Sleep(1000);
                        }
                        catch 
                        {
                            try
                            {
                                BocifModel.Current.Employees.Update(new Employee
                                {
                                    Id = empl.Id.ToIdentifierArray()
                                }, empl.Id.ToString(),
                                                                _viewPeriod, new Dictionary<string, string> { { "recalculate", "true" } });

                                EmployeeCalculated(this, new EmployeeCalculatedEventArgs()
                                {
                                    Employee = empl
                                });
                                Thread.Sleep(1000);
                            }
                            catch 
                            {
                                try
                                {
                                // Fifth and last attempt; if it fails too, the empty catch drops
                                // the employee unreported and the loop continues with the next
                                // one.
                                BocifModel.Current.Employees.Update(new Employee
                                {
                                    Id = empl.Id.ToIdentifierArray()
                                }, empl.Id.ToString(),
                                                                _viewPeriod, new Dictionary<string, string> { { "recalculate", "true" } });

                                EmployeeCalculated(this, new EmployeeCalculatedEventArgs()
                                {
                                    Employee = empl
                                });
                                Thread.Sleep(1000);
                                }
                                catch
                                {
                                }
                            }
                        }
                        
                    }
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Read by every update in DoWork, so it must be set before Start.
        /// </summary>
        public ViewPeriod ViewPeriod
        {
            get { return _viewPeriod; }
            set { _viewPeriod = value; }
        }

        /// <summary>
        /// Returns the live list, not a copy; MainWindow adds employees to it directly before
        /// Start.
        /// </summary>
        public List<RecalculatorEmployee> EmployeesToRecalc
        {
            get { return _employeesToRecalc; }
        }
        #endregion
    }
}
