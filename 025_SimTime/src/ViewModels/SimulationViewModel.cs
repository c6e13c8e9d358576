/*
 * Drives one simulated day of time registrations against a BocifModel. Once the login supplies a
 * model, LoadEmployeeGroupViewModel creates the group view model, and that enables the run
 * command. A run collects the groups' employee numbers and fetches that day's memberships. It then
 * builds an entry and an exit for each scheduled workday and spreads the pairs over worker
 * threads, which create the registrations and count successes and failures in shared counters.
 */
using M3.Presentation.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using SimTime.Framework;

namespace SimTime.ViewModels
{
    /// <summary>
    /// One simulation session: sign in, create employee groups, then register the groups' employees
    /// on their schedule for a day, each stamp moved by a random offset, sent by the admin workers.
    /// </summary>
    class SimulationViewModel : ViewModel
    {
        private readonly LoginViewModel _loginViewModel;
        private readonly SimulationSettingsViewModel _settings;
        private EmployeeGroupViewModel _employeeGroupViewModel;
        private readonly Random _random = new Random();
        private int _succeeded;
        private int _failed;

        public SimulationViewModel(ViewModel parent)
        {
            ParentModel = parent;
            _loginViewModel = new LoginViewModel(this);
            _settings = new SimulationSettingsViewModel(this);
            SimulationDate = DateTime.Today;
            // The command is available only after LoadEmployeeGroupViewModel has run and while no
            // work is busy.
            RunSimulationCommand = new DelegateCommand(OnRunSimulation, () => !IsBusy && _employeeGroupViewModel != null);
        }

        /// <summary>
        /// Called by the login once a model exists.
        /// </summary>
        public void LoadEmployeeGroupViewModel()
        {
            _employeeGroupViewModel = new EmployeeGroupViewModel(this, _loginViewModel.BocifModel);
            RaisePropertyChangedEvent("EmployeeGroupViewModel");
        }

        private void OnRunSimulation()
        {
            var day = SimulationDate.Date;
            // A set, so an employee who belongs to several groups still counts once as a filter in
            // BuildRegistrations.
            var numbers = new HashSet<string>(_employeeGroupViewModel.EmployeeGroups.SelectMany(g => g.Employees).Select(e => e.EmployeeNumber));
            // Counters are reset before the work starts, and the second delegate raises change
            // notifications for both totals.
            _succeeded = 0;
            _failed = 0;
            DoAsyncWork(() => RunDay(_loginViewModel.BocifModel, day, numbers), () => RaisePropertyChangedEvent("SucceededRegistrations", "FailedRegistrations"));
        }

        /// <summary>
        /// The registrations of one day: an entry at the first scheduled start and an exit at the
        /// last scheduled end of each workday of the given employees, moved by the random offset.
        /// </summary>
        public List<SimRegistration> BuildRegistrations(IEnumerable<ResourceMembership> memberships, ICollection<string> employeeNumbers)
        {
            var registrations = new List<SimRegistration>();
            // With registration on schedule turned off, the list is empty and RunDay's workers
            // send nothing.
            if (!_settings.RegisterOnSchedule)
                return registrations;
            foreach (var membership in memberships)
            {
                // Skips memberships that lack an employment, employee or workdays, and those whose
                // employee is not in the chosen groups.
                if (membership.Employment == null || membership.Employment.Employee == null || membership.Workdays == null
                    || !employeeNumbers.Contains(membership.Employment.Employee.EmployeeNumber))
                    continue;
                // Workdays without schedule entries are skipped, so Min and Max below never see an
                // empty sequence.
                foreach (var workday in membership.Workdays.Where(w => w.Schedule != null && w.Schedule.Length > 0))
                {
                    var employeeId = membership.Employment.Employee.Id;
                    // Always adds exactly two items per workday, entry first, and RunDay's pairing
                    // by index depends on this. Example: spans 08:00 to 12:00 and 13:00 to 17:00
                    // with offset 5 give an entry between 07:55 and 08:05 and an exit between
                    // 16:55 and 17:05, each offset drawn separately.
                    registrations.Add(new SimRegistration { EmployeeId = employeeId, RegistrationTime = workday.Schedule.Min(s => s.Start).AddMinutes(Offset()) });
                    registrations.Add(new SimRegistration { EmployeeId = employeeId, RegistrationTime = workday.Schedule.Max(s => s.End).AddMinutes(Offset()) });
                }
            }
            return registrations;
        }

        private int Offset()
        {
            // Random is not thread-safe, so draws go through a lock. The upper bound of Next is
            // exclusive, so a setting of 5 yields -5 to 5 minutes, while a negative setting makes
            // Next throw.
            lock (_random)
                return _random.Next(-_settings.RandomRegistrationOffset, _settings.RandomRegistrationOffset + 1);
        }

        private void RunDay(BocifModel model, DateTime day, ICollection<string> employeeNumbers)
        {
            var memberships = model.ResourceMemberships.GetAll(new ViewPeriod(day, day.AddDays(1)), "employment/employee|workday");
            // Entries and exits alternate per workday, so each pair is sent in order by one worker.
            var pairs = BuildRegistrations(memberships, employeeNumbers)
                .Select((r, i) => new { r, i }).GroupBy(x => x.i / 2, x => x.r).ToList();
            // Uses at least one worker, even when the setting is zero or negative.
            var workers = Math.Max(1, _settings.NumberOfAdminWorkers);
            var threads = Enumerable.Range(0, workers).Select(w => new Thread(() =>
            {
                // Pair keys are dealt round-robin: with 3 workers, worker 0 sends pairs 0, 3, 6
                // and so on. Both halves of a pair stay on one thread and keep their order.
                foreach (var pair in pairs.Where(p => p.Key % workers == w))
                {
                    var first = true;
                    foreach (var r in pair)
                    {
                        try
                        {
                            model.Registrations.Create(new Registration
                            {
                                Employee = new Employee { Id = r.EmployeeId },
                                Source = new RegistrationSource { Type = RegistrationSourceType.Web },
                                Time = r.RegistrationTime,
                                TimeSpecified = true,
                                Type = first ? RegistrationType.Entry : RegistrationType.Exit,
                                TypeSpecified = true
                            });
                            // Interlocked because several workers update the same counters.
                            Interlocked.Increment(ref _succeeded);
                        }
                        catch
                        {
                            // A failed create is only counted; the loop goes on, and the next item
                            // of the pair is still sent as an exit.
                            Interlocked.Increment(ref _failed);
                        }
                        first = false;
                    }
                }
            })).ToList();
            threads.ForEach(t => t.Start());
            // Joining every thread makes RunDay return only after all creates are done, so the
            // counts read afterwards are final.
            threads.ForEach(t => t.Join());
        }

        public LoginViewModel LoginViewModel
        {
            get { return _loginViewModel; }
        }

        public SimulationSettingsViewModel SimulationSettingsViewModel
        {
            get { return _settings; }
        }

        public EmployeeGroupViewModel EmployeeGroupViewModel
        {
            get { return _employeeGroupViewModel; }
        }

        public DateTime SimulationDate { get; set; }

        public ICommand RunSimulationCommand { get; private set; }

        public int SucceededRegistrations
        {
            get { return _succeeded; }
        }

        public int FailedRegistrations
        {
            get { return _failed; }
        }
    }
}
