/*
 * Drives a multi-threaded load run that posts generated time registrations to a web service and
 * shows live progress through bindable properties. Settings are read from and written to a
 * Regomatic.settings XML file, and the employee list is fetched from the service before a run can
 * start. Worker threads share one lock-protected cursor that walks every employee, first at the
 * start time and then at the end time, day after day from the start date. Counters updated with
 * Interlocked are pushed to the UI by a dispatcher timer, and a generation number lets Stop
 * followed by Start retire old workers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;

namespace Regomatic
{
    public class Registrator : ViewModel
    {
        /// <summary>
        /// Employees rotated through by the workers, holding only those with at least one
        /// employment once loaded.
        /// </summary>
        private List<Employee> employees = new List<Employee>();
        private string username;
        private string password;
        private string uri = "https://myserver/webtime/rest/";
        private TimeSpan startTime = TimeSpan.FromHours(8);
        private TimeSpan endTime = TimeSpan.FromHours(17);
        /// <summary>
        /// Half-width of the random offset applied to each registration time, so times fall within
        /// plus or minus this span.
        /// </summary>
        private TimeSpan jitter = TimeSpan.FromMinutes(10);
        /// <summary>
        /// Day zero of the generated calendar; each full In/Ut pass over all employees advances one
        /// day from here.
        /// </summary>
        private DateTime startDate = new DateTime(2010, 7, 1);
        /// <summary>
        /// Pause each worker takes after every request, whether it succeeded or failed.
        /// </summary>
        private TimeSpan delay = TimeSpan.FromMilliseconds(100);
        /// <summary>
        /// Number of worker threads created per start; read when Start runs, so changes apply to
        /// the next run.
        /// </summary>
        private int threadCount = 4;

        public ICommand LoadEmployeesCommand { get; private set; }
        public ICommand StartRegisteringCommand { get; private set; }
        public ICommand StopRegisteringCommand { get; private set; }
        public ICommand ResetProgressCommand { get; private set; }

        /// <summary>
        /// CanExecute guards keep the employee list from being reloaded while workers read it, and
        /// keep Start and Reset disabled until employees are loaded.
        /// </summary>
        public Registrator()
        {
            LoadEmployeesCommand = new DelegateCommand(
                OnLoadEmployees,
                () => !isRunning);

            StartRegisteringCommand = new DelegateCommand(
                OnStart,
                () => employees.Count > 0 && !isRunning);

            StopRegisteringCommand = new DelegateCommand(
                OnStop,
                () => isRunning);

            ResetProgressCommand = new DelegateCommand(
                OnReset,
                () => employees.Count > 0 && !isRunning);

            TryLoadSettings();
        }

        /// <summary>
        /// Any missing element or parse error throws and is swallowed, so values assigned before
        /// the failure stay and the rest keep their field defaults.
        /// </summary>
        void TryLoadSettings()
        {
            try
            {
                var element = XDocument.Load("Regomatic.settings").Element("Settings");
                Username = element.Element("Username").Value;
                Password = element.Element("Password").Value;
                Uri = element.Element("Uri").Value;
                StartTime = XmlConvert.ToTimeSpan(element.Element("StartTime").Value);
                EndTime = XmlConvert.ToTimeSpan(element.Element("EndTime").Value);
                Jitter = XmlConvert.ToTimeSpan(element.Element("Jitter").Value);
                Delay = XmlConvert.ToTimeSpan(element.Element("Delay").Value);
                // RoundtripKind keeps the DateTimeKind, matching how TrySaveSettings writes the
                // value.
                StartDate = XmlConvert.ToDateTime(element.Element("StartDate").Value, XmlDateTimeSerializationMode.RoundtripKind);
                ThreadCount = int.Parse(element.Element("ThreadCount").Value);
            }
            catch
            {
            }
        }

        public void TrySaveSettings()
        {
            try
            {
                var document = new XDocument();
                document.Add(
                    new XElement("Settings",
                        new XElement("Username", Username),
                        new XElement("Password", Password),
                        new XElement("Uri", Uri),
                        new XElement("StartTime", XmlConvert.ToString(StartTime)),
                        new XElement("EndTime", XmlConvert.ToString(EndTime)),
                        new XElement("Jitter", XmlConvert.ToString(Jitter)),
                        new XElement("Delay", XmlConvert.ToString(Delay)),
                        new XElement("StartDate", XmlConvert.ToString(StartDate, XmlDateTimeSerializationMode.RoundtripKind)),
                        new XElement("ThreadCount", ThreadCount.ToString())));
                document.Save("Regomatic.settings");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Credentials are passed only when a username is set; otherwise the client is built from
        /// the URI alone.
        /// </summary>
        private HttpClient GetHttpClient()
        {
            if (!String.IsNullOrEmpty(username))
                return new HttpClient(new Uri(uri), username, password);
            else
                return new HttpClient(new Uri(uri));
        }

        private void OnLoadEmployees()
        {
            // Employees without employments are dropped, so every rotation entry can be
            // registered.
            DoAsyncWork(
                () => new EmployeeClient(GetHttpClient()).GetAll("employment"),
                es => Employees = es.Where(e => e.Employments != null && e.Employments.Any()).ToList());
        }

        public string Username
        {
            get { return username; }
            set
            {
                username = value;
                RaisePropertyChangedEvent("Username");
            }
        }

        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                RaisePropertyChangedEvent("Password");
            }
        }

        public string Uri
        {
            get { return uri; }
            set
            {
                uri = value;
                RaisePropertyChangedEvent("Uri");
            }
        }

        public List<Employee> Employees
        {
            get { return employees; }
            set
            {
                employees = value;
                RaisePropertyChangedEvent("Employees");
            }
        }

        public TimeSpan StartTime
        {
            get { return startTime; }
            set
            {
                startTime = value;
                RaisePropertyChangedEvent("StartTime");
            }
        }

        public TimeSpan EndTime
        {
            get { return endTime; }
            set
            {
                endTime = value;
                RaisePropertyChangedEvent("EndTime");
            }
        }

        public TimeSpan Jitter
        {
            get { return jitter; }
            set
            {
                jitter = value;
                RaisePropertyChangedEvent("Jitter");
            }
        }

        public TimeSpan Delay
        {
            get { return delay; }
            set
            {
                delay = value;
                RaisePropertyChangedEvent("Delay");
            }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;
                RaisePropertyChangedEvent("StartDate");
            }
        }
        public int ThreadCount
        {
            get { return threadCount; }
            set
            {
                threadCount = value;
                RaisePropertyChangedEvent("ThreadCount");
            }
        }

        bool isRunning;
        public bool IsRunning
        {
            get { return isRunning; }
            private set
            {
                isRunning = value;
                RaisePropertyChangedEvent("IsRunning");
            }
        }

        public int SuccededRegistrations
        {
            get { return succeeded; }
        }

        public int FailedRegistrations
        {
            get { return failed; }
        }

        public int TotalRegistrations
        {
            get { return SuccededRegistrations + FailedRegistrations; }
        }

        /// <summary>
        /// Mean request time in milliseconds over all attempts, truncated; for example 4500 ms over
        /// 3 attempts gives "1500". Shows "∞" before any attempt.
        /// </summary>
        public String AverageTime
        {
            get
            {
                if (SuccededRegistrations + FailedRegistrations > 0)
                    return ((int)(totalTime / (SuccededRegistrations + FailedRegistrations))).ToString();
                else
                    return "∞";
            }
        }

        public String LastRegistration
        {
            get { return lastRegistration; }
        }

        TimeSpan lastElapsed = TimeSpan.Zero;
        int lastSucceeded = 0;

        /// <summary>
        /// The first read while running stores a baseline; later reads give the average since that
        /// baseline, e.g. 10 succeeded at 1 s and 60 at 6 s gives 50 / 5 = 10.
        /// </summary>
        public double RegistrationsPerSecond
        {
            get
            {
                var rps = 0.0;
                if (isRunning)
                {
                    var elapsed = throughputStopwatch.Elapsed;
                    var succeeded = this.succeeded;
                    if (lastElapsed != TimeSpan.Zero)
                        rps = (succeeded - lastSucceeded) / ((elapsed - lastElapsed).TotalSeconds);
                    else
                    {
                        // The baseline is never moved again during the run, so the figure is a
                        // running average rather than a recent rate.
                        lastElapsed = elapsed;
                        lastSucceeded = succeeded;
                    }
                }
                return rps;
            }
        }

        /// <summary>
        /// Resets the statistics but not the employee/day cursor, so a new run continues where the
        /// previous one stopped unless Reset is used.
        /// </summary>
        private void OnStart()
        {
            succeeded = 0;
            failed = 0;
            totalTime = 0;
            lastRegistration = null;

            StartTimer();

            var threads = new Thread[threadCount];
            for (int i = 0; i < threadCount; i++)
            {
                threads[i] = new Thread(Worker);
                threads[i].IsBackground = true;
            }

            // Incremented before any thread starts, so each new worker captures the new value and
            // workers from an earlier run see a mismatch and exit.
            generation++;
            IsRunning = true;

            for (int i = 0; i < threadCount; i++)
            {
                threads[i].Start();
            }
        }

        /// <summary>
        /// Workers notice the flag after finishing their current request and sleep; stopping the
        /// timer freezes the displayed counters.
        /// </summary>
        private void OnStop()
        {
            IsRunning = false;
            timer.Stop();
        }

        /// <summary>
        /// Returns the cursor to the first employee, the In pass and day zero, so the next run
        /// starts again at StartDate.
        /// </summary>
        private void OnReset()
        {
            lock (counterLock)
            {
                employeeCounter = 0;
                outFlipper = false;
                dayCounter = 0;
            }
        }


        DispatcherTimer timer;
        private void StartTimer()
        {
            // ApplicationIdle priority lets ticks run only when the UI has nothing more urgent to
            // do.
            timer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
            timer.Interval = TimeSpan.FromMilliseconds(100);
            var counter = 0;
            timer.Tick += (s, a) =>
            {
                RaisePropertyChangedEvent("SuccededRegistrations", "FailedRegistrations", "TotalRegistrations", "AverageTime", "LastRegistration");
                
                // With a 100 ms interval and the counter wrapping at 10, throughput is refreshed
                // about once a second while other statistics refresh every tick.
                if (counter == 0)
                    RaisePropertyChangedEvent("RegistrationsPerSecond");
                
                counter = (counter + 1) % 10;
            };
            lastElapsed = TimeSpan.Zero;
            throughputStopwatch = Stopwatch.StartNew();
            timer.Start();
        }

        private int failed;
        private int succeeded;
        private long totalTime;
        private string lastRegistration;

        private volatile int employeeCounter;
        private volatile bool outFlipper;
        private volatile int dayCounter;
        private volatile int generation;

        private object counterLock = new object();
        private Random random = new Random();

        private Stopwatch throughputStopwatch;

        /// <summary>
        /// Hands out the next employee in the rotation and builds a registration for the current
        /// day and direction.
        /// </summary>
        private Registration GetRegistration()
        {
            Employee employee;
            bool outFlipper;
            int employeeCounter;
            int dayCounter;
            int jitter;
            lock (counterLock)
            {
                employee = employees[this.employeeCounter++];

                // Snapshots are taken before the wrap-around below, so the registration uses the
                // direction and day of the pass this employee belongs to.
                outFlipper = this.outFlipper;
                employeeCounter = this.employeeCounter;
                dayCounter = this.dayCounter;
                // With the default 10 minutes this draws from -600000 up to 599999 ms, since the
                // upper bound of Random.Next is exclusive.
                jitter = random.Next(-(int)this.jitter.TotalMilliseconds, (int)this.jitter.TotalMilliseconds);

                // After the last employee, the In pass flips to Ut; after the Ut pass it flips
                // back and the day advances. With 3 employees: 0,1,2 In day 0; 0,1,2 Ut day 0;
                // 0,1,2 In day 1.
                if (this.employeeCounter >= employees.Count)
                {
                    this.employeeCounter = 0;
                    this.outFlipper = !this.outFlipper;

                    if (!this.outFlipper)
                        this.dayCounter++;
                }
            }

            // For day 2 from 1 July at the default start time this gives 3 July 08:00, then
            // shifted by the jitter.
            DateTime date = startDate.AddDays(dayCounter);
            DateTime registrationTime = date.Add(outFlipper ? endTime : startTime);
            registrationTime = registrationTime.Add(TimeSpan.FromMilliseconds(jitter));

            // The leading number is employeeCounter - 1, the zero-based index of the employee just
            // taken, since the counter was already incremented.
            lastRegistration = String.Format("{4}: {0}, {1} - {2} {3:yyyy-MM-dd HH:mm:ss}", employee.Name.LastName, employee.Name.FirstName, outFlipper ? "Ut" : "In", registrationTime, employeeCounter - 1);

            return new Registration
            {
                Employee = new Employee { Id = employee.Id },
                Source = new RegistrationSource { Type = RegistrationSourceType.Web },
                Time = registrationTime,
                TimeSpecified = true,
                Type = RegistrationType.Undefined,
                TypeSpecified = true
            };
        }

        /// <summary>
        /// Each worker owns its client and loops until the run stops or a newer run starts;
        /// per-thread rate is bounded by request time plus Delay.
        /// </summary>
        private void Worker()
        {
            var client = new RegistrationClient(GetHttpClient());
            var runGeneration = generation;
            while (isRunning && runGeneration == generation)
            {
                var sw = Stopwatch.StartNew();
                try
                {
                    client.Create(GetRegistration());
                    Interlocked.Increment(ref succeeded);
                }
                catch
                {
                    Interlocked.Increment(ref failed);
                }
                // Elapsed time is added for failures too, so AverageTime covers every attempt.
                Interlocked.Add(ref totalTime, sw.ElapsedMilliseconds);
                Thread.Sleep(delay);
            }
        }
    }
}
