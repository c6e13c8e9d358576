using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Bocif;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using PRITANEX.Logger;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    public class EagerCalculationService : BocifService
    {

        private System.Type employmentType;
        private System.Type workdayIntervalType;
        private System.Type settingsType;
        private SortedList<DateTime, object> expiryList;
        private Thread worker;
        private bool isRunning;
        private static Log log = LogHandler.CreateLogger("calc.eager");

        const int queueTicks = 100;
        const int eagerTicks = 1000;
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/Services/EagerCalculationService";

        private void CreateNamedDateSets()
        {
            List<NamedDateSet> savedNamedPeriods = DataContext.NamedDateSet.Load().ToList();
            // First check if the list we have matches new (with year 2049 we assume list is ok)
            if (savedNamedPeriods.Where(o => o.Name.EndsWith("2049")).Count() <= 5) {
                IEnumerable<NamedPeriod> allPeriods = (new StandardDateSetsHelper(2000, 2050, new System.Globalization.CultureInfo("sv"))).GetNamedPeriods();
                // Names ending in a letter, a digit, then 2 or 0 and two more digits count as
                // year-specific; all others are updated in place below.
                var yearsToMatch = new System.Text.RegularExpressions.Regex(@"[a-öA-Ö]\d[20]\d{2}$");
                var periodsWithYearsInName = allPeriods.Where(o => yearsToMatch.IsMatch(o.Name));
                var periodSetsWithoutYearsInName = allPeriods.Where(o => !yearsToMatch.IsMatch(o.Name));
                // Year-specific periods are only inserted when no saved period has the same name,
                // so running again adds no duplicates.
                foreach (var namedPeriod in periodsWithYearsInName) {
                    if (!savedNamedPeriods.Where(o => o.Name == namedPeriod.Name).Any()) {
                        // A failed save is ignored so one bad period does not stop the rest from
                        // being seeded.
                        try {
                            NamedDateSet set = DataContext.NamedDateSet.New();
                            set.Category = NamedPeriodCategory.Standard.ToEntity();
                            set.Name = namedPeriod.Name;
                            // Year-specific periods are stored already marked deleted.
                            set.IsDeleted = true;
                            set.DateSet = PeriodToDateSetConverter.Convert(namedPeriod.PeriodSet);
                            set.Save();
                        } catch (Exception) {
                        }
                    }
                }
                foreach (var namedPeriod in periodSetsWithoutYearsInName) {
                    NamedDateSet set = DataContext.NamedDateSet.LoadForUpdate(o => o.Name == namedPeriod.Name).FirstOrNull();
                    if (set != null) {
                        // Nested named periods are stored by id, so their names must already exist
                        // in the database.
                        set.DateSet = TransformdNamesToId(PeriodToDateSetConverter.Convert(namedPeriod.PeriodSet));
                        set.Save();
                    }
                }
            }
        }

        // Copy from DateSetConverter for namedDateSets with years in names (so they can use older dateSets so there is compability with routes using older names
        private PRITANEX.Shared.DateSet.DateSet TransformdNamesToId(PRITANEX.Shared.DateSet.DateSet dateSet)
        {
            // Every named reference must resolve; one unknown name throws and stops the whole
            // conversion.
            List<DateSetNamed> namedPeriods = dateSet.GetDateSetNamed();

            if (namedPeriods.Count > 0) {
                var names = namedPeriods
                    .Where(n => !n.Id.HasValue && !string.IsNullOrEmpty(n.Name))
                    .Select(n => n.Name).ToList();

                var periodsFromDb = DataContext.NamedDateSet.LoadDirect(v => (v.Name | v.Id),
                    o => o.Name.In(names)).ToList();

                // IndexDistinct keys by name, so each name maps to a single id.
                var periodsDict = periodsFromDb.IndexDistinct(k => k.Key);

                foreach (var p in namedPeriods) {
                    if (!periodsDict.ContainsKey(p.Name)) {
                        throw ResourceDoesNotExistException.ForName<NamedPeriod>(p.Name);
                    }
                    // The id replaces the name, so the set keeps pointing at the period after a
                    // rename.
                    p.Id = periodsDict[p.Name].Value;
                    p.Name = null;
                }
            }
            return dateSet;
        }
        //End of copy

        public EagerCalculationService()
            : base(ServiceUri)
        {
            this.employmentType = Resource.Employment.GetType();
            this.workdayIntervalType = Resource.WorkdayInterval.GetType();
            this.settingsType = Resource.Setting.GetType();
            this.expiryList = new SortedList<DateTime, object>();
        }

        protected override void OnStart()
        {
        }

        private object workerLock = new object();
        private bool isEnabled = true;
        private int sleepTicks = 1000;

        /// <summary>
        /// The expiry list is filled before subscribing so notifications add to an already loaded
        /// list.
        /// </summary>
        protected override void OnSecondStart()
        {
            IntitializeExpiryList();

            Notify.Subscribe(Resource.Employment, OnNotify);
            Notify.Subscribe(Resource.Setting, OnNotify);

            UpdateRunStatusFromSettings();

            CreateNamedDateSets();
        }

        private void UpdateRunStatusFromSettings()
        {
            ThreadPool.QueueUserWorkItem(o => {
                using (Principal.ImpersonateSystem()) {
                    var settingsService = getAllComponents<IBocifService<Settings>>().FirstOrNull();
                    if (settingsService != null) {
                        // The lock and isRunning check keep repeated settings notifications from
                        // starting a second worker.
                        lock (this) {
                            if (!isRunning) {
                                StartWorker();
                            }
                        }
                    }
                }
            });
        }

        private void StartWorker()
        {
            log.Info("Starting eager calculation worker.");
            isRunning = true;
            worker = new Thread(RecalculationWorker);
            worker.IsBackground = true;
            worker.Start();
        }

        private void StopWorker()
        {
            log.Info("Stopping eager calulation worker.");
            // The worker exits only after finishing its current sleep and tick.
            isRunning = false;
        }

        private void IntitializeExpiryList()
        {
            lock (expiryList) {
                var expiryTimes = DataContext.PlannedIntervalPeriod.LoadDirect(
                    v => v.ExpiresAt, null, null, null, v => v.ExpiresAt).ToList();

                foreach (var t in expiryTimes) {
                    AddExpiry(t);
                }
            }
        }

        private void OnNotify(NotificationEventArgs args, object state)
        {
            if (args.Resource == employmentType && args.Operation == ResourceOperation.Update &&
                args.SubResource == workdayIntervalType) {

                OnRecalculated(args.ResourceId);

            } else if (args.Resource == settingsType) {

                UpdateRunStatusFromSettings();

            }
        }

        private void AddNextExpiry()
        {
            var expiryTime = DataContext.PlannedIntervalPeriod.LoadDirect(
                v => v.ExpiresAt,
                o => o.ExpiresAt > DateTime.Now, s => s.ExpiresAt.Ascending(), 1).FirstOrNull();

            AddExpiry(expiryTime);
        }

        private void OnRecalculated(int employmentId)
        {
            var expiryTime = DataContext.PlannedIntervalPeriod.LoadDirect(
                v => v.ExpiresAt,
                o => o.Oid_EmploymentId == employmentId, null, 1).FirstOrNull();

            AddExpiry(expiryTime);
        }

        private void AddExpiry(DateTime? time)
        {
            if (time.HasValue) {
                lock (expiryList) {
                    // Seconds are dropped and a minute added, so 08:15:42 becomes 08:16:00 and a
                    // period is never handled before it expires; sub-second parts stay.
                    var rounded = time.Value.Subtract(TimeSpan.FromSeconds(time.Value.Second)).AddMinutes(1);
                    if (!expiryList.ContainsKey(rounded)) {
                        expiryList.Add(rounded, null);
                    }
                }
            }
        }

        private void RecalculateTick()
        {
            bool didRecalculateExpired = false;

            if (isEnabled) {

                DateTime expiryTime;
                DateTime now;
                lock (expiryList) {
                    now = DateTime.Now;
                    // SortedList keeps keys ascending, so every expired entry is removed from the
                    // front; an empty list yields MaxValue, which ends the loop.
                    while ((expiryTime = expiryList.Select(l => new DateTime?(l.Key)).FirstOrNull() ?? DateTime.MaxValue) < now) {
                        expiryList.Remove(expiryTime);
                        didRecalculateExpired = true;
                    }
                }

                // An empty list also triggers the check, so today is verified even when no expiry
                // is known.
                if (didRecalculateExpired || expiryList.Count == 0) {
                    var today = DateTime.Today;
                    log.Info("Verifying calculation expiry.");
                    var period = new ViewPeriod(today, today.AddDays(1));
                    using (QueryContext.Create(this, OrganizationIdentifier.Default, period)) {
                        WorkpassCalculator.EnsurePeriod(period, true);
                        QueryContext.Commit();
                    }
                }

            }

            // The queue is only worked on ticks that did not just recalculate expired periods.
            if (!didRecalculateExpired) {
                var period = new ViewPeriod(DateTime.MinValue, DateTime.MaxValue);
                using (QueryContext.Create(this, OrganizationIdentifier.Default, period)) {
                    if (!WorkpassCalculator.EnsureCalcQueue()) {
                        // Nothing to do, check for eager calculations when the next expiry is due.
                        AddNextExpiry();
                        // A short sleep follows an empty queue and the longer one follows work
                        // done.
                        sleepTicks = queueTicks;
                    } else {
                        sleepTicks = eagerTicks;
                    }
                    QueryContext.Commit();
                }
            }

        }

        private void RecalculationWorker()
        {
            using (Principal.ImpersonateSystem()) {
                // The worker lock lets only one worker loop run at a time.
                lock (workerLock) {
                    while (isRunning) {

                        Thread.Sleep(sleepTicks);

                        try {
                            RecalculateTick();
                        } catch (Exception ex) {
                            log.Warn("Error during eager recalculation tick.", ex);
                        }
                    }
                }
            }
        }

    }
}
